/*
 * Tints a draggable puzzle triangle red while it overlaps another 2D trigger at the same depth,
 * and lets the mouse drag it across the XY plane. The trigger callbacks set the public colliding
 * flag and the tint together. Mouse-down records the grab offset that OnMouseDrag applies, and
 * mouse-down and mouse-up switch the editor logic's draggingOnPhysics flag on and off for the
 * length of a drag.
 */
using UnityEngine;

public class BoxTriangle : MonoBehaviour {

    public GameObject parent;
    Vector3 screenPoint, offset; // for OnMouseDown & OnMouseDrag
    public bool colliding;

	// Use this for initialization
	void Awake () {
       
        SetGizmosEnabled(false);
        colliding = false;
	}
	
	void Start () {
	}

    void Update()
    {

    }

    public void resetRenderer()
    {
        renderer.material.color = Color.white;

    }

    void OnTriggerEnter2D(Collider2D col)
    {

        string z1, z2;
        // Depths are compared as their default string forms, so an overlap counts only when the
        // two z values print the same text. Otherwise colour and flag stay as they were.
        z1 = transform.position.z.ToString();
        z2 = col.gameObject.transform.position.z.ToString();
      
        if (z1 == z2)
        {
            renderer.material.color = Color.red;
            colliding = true;
        }
    }

    void OnTriggerStay2D(Collider2D col)
    {
       

        string z1, z2;
        z1 = transform.position.z.ToString();
        z2 = col.gameObject.transform.position.z.ToString();

        if (z1 == z2)
        {
            renderer.material.color = Color.red;
            colliding = true;            
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {

        // Exit clears the tint and the flag with no depth check, even while another overlap is
        // still active. OnTriggerStay2D sets them again on the next physics step for a same-depth
        // collider that is still touching.
        renderer.material.color = Color.white;
        colliding = false;
    }

    public void SetGizmosEnabled(bool value)
    {
        gameObject.BroadcastMessage("SetChildGizmosEnabled", value, SendMessageOptions.DontRequireReceiver);
    }

    void OnMouseDown()
    {
        screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
        // The offset keeps the grabbed point under the cursor instead of snapping the object's
        // centre to it, and screenPoint.z keeps the drag at the same camera distance.
        offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));      
        GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().draggingOnPhysics = true;
    }

    void OnMouseUp()
    {
        GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().draggingOnPhysics = false;
    }

    void OnMouseDrag()
    {
        Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
        Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
        // Only x and y follow the mouse; the current z is kept, so depth-based overlap checks are
        // unaffected by dragging.
        transform.position = new Vector3(curPosition.x, curPosition.y, transform.position.z);
    }
}
