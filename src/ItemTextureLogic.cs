/*
 * Texture item in a scrolling list. A press held 0.2 s without the cursor moving 20 px vertically
 * clears box selection, applies the item's materials and marks the texture scroll view as pressed.
 * Moving 20 px or more cancels that for the rest of the press, so scrolling does not pick a
 * texture. A release without a drag also applies the materials.
 */
using UnityEngine;

public class ItemTextureLogic : MonoBehaviour {

	public Material materialUp;
	public Material materialDown;
	public AudioClip audioClick;

	float timeClicked;
	bool dragging;
	bool clicked;
	float clickFrom;
	bool canCreateBox;

	// Use this for initialization
	void Start () {

		gameObject.GetComponent<BoxCollider>().size = new Vector3(90, 90, 0);
	
	}
	
	// Update is called once per frame
	void Update () {

		if (clicked) {
			float timePassed= Time.time - timeClicked;
			if (timePassed >= 0.2f){
				if (Mathf.Abs(Input.mousePosition.y - clickFrom) < 20 && canCreateBox){
					Debug.Log ("TEXTURA CLICKADA PARA PONER EN GRID");
					GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().UnselectBoxes();
					GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().ChangeTexture(materialDown,materialUp);
					GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().textureScrollViewPressed = true;
					NGUITools.PlaySound(audioClick, GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().fxVolume, 1.0f);
					// Cleared so the hold action fires only once per press.
					clicked = false; 
					Debug.Log ("HASTA " + Input.mousePosition.y );

				}


			}
			if (canCreateBox )
			{
				if (Mathf.Abs(Input.mousePosition.y - clickFrom) >= 20)
					canCreateBox = false;
			}
		}
	
	}




	void OnDragStart()
	{
		dragging = true;

	}
	void OnDragEnd()
	{
	}

	void OnPress(bool isPresed )
	{
		if (isPresed)
		{
			timeClicked = Time.time;
			canCreateBox = true;
			clickFrom = Input.mousePosition.y;
			clicked = true;
			Debug.Log ("DESDE " + Input.mousePosition.y);
		}
		else
		{
			clicked = false;
			if(!dragging )
			{
				GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().ChangeTexture(materialDown,materialUp);
			}
			else
			{
				// Reset here so that the next tap can apply the texture again.
				dragging = false;
			}
		}
	}

}
