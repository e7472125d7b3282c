/*
 * Turns a scroll item into a box request. A press held at least 0.2 s with under 20 px of vertical
 * movement writes the piece's hinge angles, scale and correct position into GamePuzzleLogic and
 * sets newBoxToAdd. Moving 20 px or more during the press treats it as a scroll and cancels the
 * request.
 */
using UnityEngine;

public class ItemTexturePuzzleLogic : MonoBehaviour {

	public AudioClip audioClick;
	float timeClicked;
	bool dragging = false;
	bool clicked = false;
	float clickFrom;
	bool canCreateBox;

	public float correctX;
	public float correctY;

	void Start () {
		GetComponent<BoxCollider>().size = new Vector3(90, 90, 0);
	}

	void Update () {
		if (clicked){
			float time = Time.time - timeClicked;
			if (time >= 0.2f){
				float diff = Mathf.Abs(Input.mousePosition.y - clickFrom);
				// Example: a press at y 300 with the pointer at 310 after 0.25 s gives a diff of
				// 10, so a box is requested. Clearing clicked makes one press produce at most one
				// request.
				if (diff < 20 && canCreateBox){
					GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().newBoxToAdd = true;
                    GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().newBoxAngle2 = transform.FindChild("SmoBox").FindChild("Hinge2").localEulerAngles;
                    GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().newBoxAngle1 = transform.FindChild("SmoBox").FindChild("Hinge1").localEulerAngles;
                    GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().newBoxScale = transform.FindChild("SmoBox").localScale.x;
					GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().newBoxCorrectX = correctX;
					GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().newBoxCorrectY = correctY;
					NGUITools.PlaySound(audioClick, GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().fxVolume, 1.0f);
					clicked = false;
                    GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>().newBox = gameObject;

                }
			}
			// This check runs every frame from the press, so even a brief 20 px move before 0.2 s
			// rules out a request for this press.
			if (canCreateBox){
				if (Mathf.Abs(Input.mousePosition.y - clickFrom) >= 20){
					canCreateBox = false;
				}
			}

		}	
	}


     void OnDragStart () {
        dragging = true;
	}

     void OnDragEnd () {
	}

	void OnPress(bool isPresed) {
		if (isPresed){
			timeClicked = Time.time;
			canCreateBox = true;
			clickFrom = Input.mousePosition.y;
			clicked = true;
			Debug.Log("DESDE " + Input.mousePosition.y.ToString());
		} else { 
			clicked = false;
			if (!dragging){
				return;
			}
			dragging = false;
		}
	}

	/// <summary>
	/// Stores the hinge angles crossed, with Hinge1 getting euler2; GamePuzzleLogic crosses them
	/// back when it builds the box.
	/// </summary>
	public void SetRotationsAndScale(Vector3 euler1, Vector3 euler2, float  scale){
		transform.FindChild("SmoBox").FindChild("Hinge1").localEulerAngles = euler2;
		transform.FindChild("SmoBox").FindChild("Hinge2").localEulerAngles = euler1;
		transform.FindChild("SmoBox").localScale = new Vector3(scale, scale, 1);
		Debug.Log("SCALE: " + scale.ToString());
    }

	public void SetCorrectSpot(float x, float y){
		correctX = x;
		correctY = y;
	}

}
