/*
 * Plays the GamePuzzleLogic tap sound whenever the play area's collider receives a mouse-down or
 * touch.
 */
using UnityEngine;

public class PlayPuzzleArea : MonoBehaviour {

    GamePuzzleLogic gameLogic;
	Vector3 cameraInitPoint, screenPoint, offset;

    
    // Use this for initialization
    void Awake () {
        gameLogic = GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>();

	}

    void OnMouseDown()
    {
        NGUITools.PlaySound(gameLogic.audioTap);
    }

	
}
