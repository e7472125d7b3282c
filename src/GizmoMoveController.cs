/*
 * Lets a gizmo on a box be tapped, dragged to move the box, or dragged to turn both of the box's
 * hinges. OnMouseDown stores the cursor's grab offset, its screen depth, its starting angle and
 * both hinges' z angles. OnMouseDrag reads these to move or rotate. OnMouseUp toggles the box's
 * gizmos on a press shorter than 0.2 s. Then, in move mode outside selection mode, it snaps the
 * position through Utils.NormalizePositionFifths; in rotate mode it snaps the hinges.
 * MainBox.Selected() picks the mode: hidden gizmos mean move, shown gizmos mean rotate. The press,
 * drag and release handlers do nothing while GameEditorLogic._3Dactive is set.
 */
using UnityEngine;

public class GizmoMoveController : MonoBehaviour {

	private	Vector3 screenPoint;
	private Vector3 offset;
	
	public GameObject parentObject;

	private MainBox	mainBox;
	
	private Vector3 	 			curPosition;
	private Vector3					screenClickPosition;
	private float					startClick;

	GameEditorLogic gameLogic;

	GameObject hinge1;
	GameObject hinge2;
	float hinge1Offset;
	float hinge2Offset;
	Vector3 mouseStartRot;
	float angleStartRot;

	void Awake()
	{
		// The owning box is the grandparent, or the great-grandparent when the grandparent is not
		// tagged MainBox; the MainBox component, Hinge1 and Hinge2 are all looked up on it.
		if (!parentObject)
		{
			parentObject = this.transform.parent.parent.gameObject;
			if( parentObject.tag != "MainBox" )
			{	
				parentObject = this.transform.parent.parent.parent.gameObject;
			}	
		}	
		mainBox = parentObject.GetComponent<MainBox>();

		gameLogic = GameObject.Find("GameLogic").GetComponent<GameEditorLogic>();

		hinge1 = parentObject.transform.FindChild("Hinge1").gameObject;
		hinge2 = parentObject.transform.FindChild("Hinge2").gameObject;

	}
	
	void OnMouseOver()
	{
	}
	
	void OnMouseExit()
	{
	}
	
	void OnMouseDown()
	{
		if (!gameLogic._3Dactive)
		{
			gameLogic.SaveCachedModel();
			// Keeping the box's screen depth makes ScreenToWorldPoint land on the box's plane, and
			// offset keeps the grab point, so the box's centre does not jump to the cursor.
			screenPoint = Camera.main.WorldToScreenPoint(parentObject.transform.position);
			screenClickPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
			offset = parentObject.transform.position - Camera.main.ScreenToWorldPoint(screenClickPosition);
			startClick = Time.time;

			hinge1Offset = hinge1.transform.eulerAngles.z;
			hinge2Offset = hinge2.transform.eulerAngles.z;
			mouseStartRot = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Cursor angle around the box centre, in degrees; a cursor straight above the centre
			// gives 90.
			angleStartRot = Mathf.Atan2(mouseStartRot.y - parentObject.transform.position.y, mouseStartRot.x - parentObject.transform.position.x) * Mathf.Rad2Deg;
		}
	}
	
	void OnMouseUp()
	{
		if (!gameLogic._3Dactive)
		{
			if (!mainBox.Selected())
			{
				gameLogic.SetDefaultSize(mainBox.GetSize());

				//Check if it's been clicked for a short period to make it selected
				if( Time.time - startClick < 0.2f ) {

					NGUITools.PlaySound(gameLogic.audioTap);
					parentObject.GetComponent<MainBox>().SwitchParentGizmos();
				} else {

					NGUITools.PlaySound(gameLogic.audioTap);
					gameLogic.UnselectBoxes(this.gameObject);
				}

				if(!gameLogic.GetSelectionMode())
				{	
					Vector3 curScreenMouse = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
					curPosition = Utils.NormalizePositionFifths(Camera.main.ScreenToWorldPoint(curScreenMouse)+offset);

					// The delta is taken before the box moves, so the other selected objects shift
					// by the same snapped amount.
					GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().MoveSelected( curPosition - parentObject.transform.position );				

					parentObject.transform.position = curPosition;
					gameLogic.CheckBoxInPlayArea();
				}

			} else {

				//Check if it's been clicked for a short period to make it selected
				if( Time.time - startClick < 0.2f ) {

					NGUITools.PlaySound(gameLogic.audioTap);
					parentObject.GetComponent<MainBox>().SwitchParentGizmos();
				}

				parentObject.GetComponent<MainBox>().FixRotation();

			}
		}
	}



	void OnMouseDrag()
	{
		if( !gameLogic.GetSelectionMode() && !gameLogic._3Dactive)
		{	
				if (!mainBox.Selected())
				{
					Vector3 curScreenMouse 	= 	new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
					curPosition 			= 	Camera.main.ScreenToWorldPoint(curScreenMouse) + offset;
					GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().MoveSelected(curPosition - parentObject.transform.position );
					parentObject.transform.position = curPosition;
				} else {

					Vector3 curMouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);

					float curAngleRot = Mathf.Atan2(curMouseWorld.y - parentObject.transform.position.y, curMouseWorld.x - parentObject.transform.position.x) * Mathf.Rad2Deg;
					// Both hinges turn by the angle the cursor has swept: pressed at 0 and now at
					// 30, a hinge that began at 45 is set to 75.
					hinge1.transform.eulerAngles = new Vector3(0,0, hinge1Offset + curAngleRot-angleStartRot);
					hinge2.transform.eulerAngles = new Vector3(0,0, hinge2Offset + curAngleRot-angleStartRot);

				}
		}
	}
	
	void Update()
	{
		
	}
}
