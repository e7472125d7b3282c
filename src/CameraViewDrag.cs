/*
 * While the game logic reports CanMove, dragging with the left mouse button pans this object along
 * x. Each frame's pointer movement, in viewport units, is scaled by -10, and the x position is
 * clamped to between -10 and 56.
 */
using UnityEngine;

public class CameraViewDrag : MonoBehaviour {
	private Vector3 dragOrigin;
	private int drag = 0;
	private AngryQBoxLogic gameLogic;
	
	void Start()
	{
		gameLogic = GameObject.Find("GameLogic").GetComponent<AngryQBoxLogic>();
	}
	
	public void MouseControl()
	{
		//MOUSE
		if(Input.GetMouseButtonDown(0))
		{
			if(drag == 0)
			{
				drag = 1;
				//metemos la posicíón del tratado en origen
				dragOrigin = Input.mousePosition;
			}
		}
		
		if(drag == 1)
		{
			// Dragging right by a quarter of the screen width gives pos.x 0.25 and a move of -2.5.
			Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - dragOrigin) ;
			Vector3 move = new Vector3(pos.x * -10, 0, 0  );
			// Resetting the origin each frame makes every move cover only that frame's pointer
			// movement.
			dragOrigin = Input.mousePosition;
			this.transform.Translate(move, Space.World);
			
			if (this.transform.localPosition.x <-10)
			{
				this.transform.localPosition = new Vector3(-10,this.transform.localPosition.y,this.transform.localPosition.z);
			}
			if (this.transform.localPosition.x >56)
			{
				this.transform.localPosition = new Vector3(56,this.transform.localPosition.y,this.transform.localPosition.z);
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			drag = 0;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		if (gameLogic.CanMove())
		{
			MouseControl();
		}
	}
}
