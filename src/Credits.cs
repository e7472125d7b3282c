/*
 * Builds a credits list from a text resource, one label per line stacked downward, then scrolls
 * the whole list upward every frame and restarts it below the screen once it has passed. A line
 * reads as text, font size, red, green, blue, with color values from 0 to 255. Escape or a mouse
 * click returns to the Menu scene.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
    public GameObject labelSource;
    public string textFile = "Credits";   
    public float fSpeed = 100.0f;             // how fast it scrolls
    /// <summary>
    /// Running y offset for the next label, then the total list height plus padding, used by Update
    /// as the scroll limit.
    /// </summary>
    float lastPosY;
    // Use this for initialization
    void Start()
    {
        TextAsset _textFile = Resources.Load<TextAsset>(textFile);
        int _line = 1;
        foreach (string sLine in _textFile.text.Split('\n'))
        {
            GameObject _goText = (GameObject) Instantiate(labelSource);
            _goText.transform.parent = this.transform;
            _goText.transform.localScale = Vector3.one;
            _goText.transform.localPosition = new Vector3(0, lastPosY, 0);
            _goText.name = "line_"+_line;
            
            UILabel _lblText = _goText.GetComponent<UILabel>();
            _lblText.depth = _line+100;
            _line++;
            // Example: "Thanks,30,255,0,0" gives a 30 point label in color (1, 0, 0).
            string[] _arg = sLine.Split(',');
            if (_arg.Length > 1)
            {
                _lblText.fontSize = int.Parse(_arg[1]);
            }
            if (_arg.Length >= 5)
            {
                float r = int.Parse(_arg[2])/255.0f;
                float g = int.Parse(_arg[3])/255.0f;
                float b = int.Parse(_arg[4])/255.0f;
                _lblText.color = new Color(r,g,b);
            }
            // The placeholder measures a single line's height at this font size before the real
            // text is set.
            _lblText.text = "MMM";
            lastPosY = lastPosY - _lblText.height;
            _lblText.text = _arg[0];
        }
        lastPosY = lastPosY - Screen.height/1.7f;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || (Input.GetMouseButtonDown(0)))
        {
            Application.LoadLevel("Menu");
        }
        float _posY = transform.localPosition.y + Time.deltaTime * fSpeed;
        // Moves up at fSpeed units per second until the list has scrolled its full length, then
        // jumps back below the screen.
        if (_posY < System.Math.Abs(lastPosY))
        {
            transform.localPosition = new Vector3(0, _posY, 0f);
        }
        else
        {
            transform.localPosition = new Vector3(0, -(Screen.height / 1.6f), 0f);
        }
    }
}
