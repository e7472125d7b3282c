/*
 * Slides the main UI panel and its show button in opposite directions over half a second by
 * interpolating their left anchors each frame. HideInterface and ShowInterface only set a flag and
 * a start time, and Update does the animation. When time runs out it snaps both anchors to their
 * end values.
 */
using UnityEngine;

public class UIPuzzleLogic : MonoBehaviour
{

    int uiMainAnchorShown = -409;
    int uiMainAnchorHidden = 430;

    int uiShowButtonShown = -58;
    int uiShowButtonHidden = 341;
    

    /// <summary>
    /// Hiding and showing share this start time.
    /// </summary>
    float startHideTime;
    float hideTime = 0.5f;
    bool hiding, showing;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (hiding)
        {
            // Example: a quarter second into hiding, UIMain sits at -409 + 839 × 0.5 = 10.5, and
            // ShowButton sits at 341 − 399 × 0.5 = 141.5.
            float tiempoDesdeInicio = Time.time - startHideTime;
            if (tiempoDesdeInicio > hideTime)
            {
                hiding = false;
                GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1, uiMainAnchorHidden);
                GameObject.Find("ShowButton").GetComponent<UISprite>().leftAnchor.Set(1, uiShowButtonShown);
            }
            else
            {
                float value = uiMainAnchorShown + (uiMainAnchorHidden - uiMainAnchorShown) * tiempoDesdeInicio / hideTime;
                GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1, value);



                value = uiShowButtonHidden - (uiShowButtonHidden - uiShowButtonShown) * tiempoDesdeInicio / hideTime;
                GameObject.Find("ShowButton").GetComponent<UISprite>().leftAnchor.Set(1, value);
            }


        }
        // Neither method clears the other flag, so if both are set in one frame, both blocks write
        // the anchors and the showing block's values are applied last.
        if (showing)
        {

            float tiempoDesdeInicio = Time.time - startHideTime;
            if (tiempoDesdeInicio > hideTime)
            {
                showing = false;
                GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1, uiMainAnchorShown);
                GameObject.Find("ShowButton").GetComponent<UISprite>().leftAnchor.Set(1, uiShowButtonHidden);
            }
            else
            {
                // This runs the hiding path in reverse: UIMain moves from 430 back to -409, and
                // ShowButton moves from -58 to 341.
                float value = uiMainAnchorHidden - (uiMainAnchorHidden - uiMainAnchorShown) * tiempoDesdeInicio / hideTime;
                GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1, value);
                value = uiShowButtonShown +(uiShowButtonHidden - uiShowButtonShown) * tiempoDesdeInicio / hideTime;
                GameObject.Find("ShowButton").GetComponent<UISprite>().leftAnchor.Set(1, value);
            }

        }
    }

    public void HideInterface()
    {
        Debug.Log("hide");
        hiding = true;
        startHideTime = Time.time;
    }
    public void ShowInterface()
    {
        Debug.Log("show");
        showing = true;
        startHideTime = Time.time;
    }

}
