/*
 * On any press event, press or release, asks GameEditorLogic to delete the parent item's file.
 */
using UnityEngine;

public class ItemFileDeleteLogic : MonoBehaviour {

	void OnPress(bool isPressed)
	{
		GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().DeleteFile( this.gameObject.transform.parent.gameObject );
	}


}
