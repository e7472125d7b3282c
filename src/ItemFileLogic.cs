/*
 * On release, opens the model named by the child Filename label through GameEditorLogic.
 */
using UnityEngine;

public class ItemFileLogic : MonoBehaviour {

	public	ModelType		modelType;

	void OnPress(bool isPressed)
	{
		if (!isPressed)
		{
			GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().OpenModel(transform.FindChild("Filename").gameObject.GetComponent<UILabel>().text, false);
		}
	}
}
