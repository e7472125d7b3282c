/*
 * Dragging the background pans the main camera. A press plays a tap sound and calls UnselectBoxes
 * and UnGroupselectBoxes. Then, unless a box is being deployed, it stores the grab offset and the
 * camera's start position. Dragging sets the camera to that start minus the current x and y, and
 * release stops panning.
 */
using UnityEngine;

public class PlayArea : MonoBehaviour {

	Vector3 	cameraInitPoint;
	Vector3		screenPoint;
	Vector3		offset;

	GameEditorLogic gameLogic;

	bool movingPlayArea;
	
	void Awake(){
		gameLogic = GameObject.Find("GameLogic").GetComponent<GameEditorLogic>();
		movingPlayArea = false;
	}

	void OnMouseDown()
	{
		NGUITools.PlaySound(gameLogic.audioTap);
		gameLogic.UnselectBoxes(this.gameObject);
		gameLogic.UnGroupselectBoxes();


		if (gameLogic.state != GameEditorLogic.State.DeployingBox)
		{
			movingPlayArea = true;
			screenPoint = GameObject.Find("Camera").camera.WorldToScreenPoint(this.gameObject.transform.position);
			offset = gameObject.transform.position - GameObject.Find("Camera").camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
			cameraInitPoint = Camera.main.transform.position;
		}
	}
	
	void OnMouseUp()
	{
		movingPlayArea = false;
	}
	
	void OnMouseDrag()
	{
		if (movingPlayArea)
		{
			Vector3 curScreenMouse 	= 	new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
			Vector3 curPosition 	= 	GameObject.Find("Camera").camera.ScreenToWorldPoint(curScreenMouse) + offset;
			// z is left out so panning never changes the camera's depth.
			Camera.main.transform.position = cameraInitPoint - new Vector3(curPosition.x, curPosition.y, 0);
		}
	}
	
}
