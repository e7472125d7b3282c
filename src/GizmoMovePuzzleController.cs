/*
 * Drags a whole box through this gizmo. Pressing records the pointer offset, dragging makes the
 * box follow the pointer and frees any HotSpot it filled, and releasing snaps it through
 * GamePuzzleLogic and then checks every box against PlayArea.
 */
using UnityEngine;

public class GizmoMovePuzzleController : MonoBehaviour {
	Vector3 screenPoint;
	Vector3 offset;
	public GameObject parentObject;
	MainPuzzleBox mainBox;

	Vector3 curPosition;
	Vector3 screenClickPosition;

	GamePuzzleLogic gameLogic;

	void Awake(){
		// The box is the gizmo's great-grandparent.
		parentObject = transform.parent.parent.parent.gameObject;
		mainBox = parentObject.GetComponent<MainPuzzleBox>();
		gameLogic = GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>();
	}

	void OnMouseOver(){
	}

	void OnMouseExit(){
	}


	void OnMouseDown(){
		screenPoint = Camera.main.WorldToScreenPoint( parentObject.transform.position );

        screenClickPosition = new Vector3( Input.mousePosition.x, Input.mousePosition.y, screenPoint.z );

        // The offset keeps the grab point under the pointer, so the box does not jump on the first
        // drag frame; depth comes from the box's screen z.
        offset = parentObject.transform.position - Camera.main.ScreenToWorldPoint( screenClickPosition );
	}

	void OnMouseUp(){
		gameLogic.SetDefaultSize(mainBox.GetSize());
		NGUITools.PlaySound(gameLogic.audioTap, 1.0f, 1.0f);

        Vector3 newScreenPoint = new  Vector3( Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
		curPosition = Camera.main.ScreenToWorldPoint( newScreenPoint ) + offset;
        curPosition = Utils.NormalizePositionFifths(curPosition);


        // Snap to hotspots
        curPosition = gameLogic.SnapToHotSpots(parentObject);


        parentObject.transform.position = curPosition;

        gameLogic.CheckBoxInPlayArea();
    }

	void OnMouseDrag(){
        Vector3 newScreenPoint = new  Vector3( Input.mousePosition.x, Input.mousePosition.y, screenPoint.z );
		curPosition = Camera.main.ScreenToWorldPoint( newScreenPoint ) + offset;
		parentObject.transform.position = curPosition;

        // Release the hotspot this box was snapped to
        if (mainBox.spot != null)
        {
            mainBox.spot.filled = false;
            mainBox.spot = null;
        }
	}
}
