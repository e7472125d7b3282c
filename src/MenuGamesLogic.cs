/*
 * Menu whose public methods hide the object named Panel and load another scene: the Menu scene, or
 * either of two game scenes.
 */
using UnityEngine;

public class MenuGamesLogic : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // GetKey is true on every frame the key is held, not just the first.
        if (Input.GetKey(KeyCode.Escape))
        {
            GotoMenu();
        }
	}

    public void GotoMenu()
    {
        GameObject.Find("Panel").SetActive(false);
        Application.LoadLevel("Menu");
    }

    public void GotoAngryQBox()
    {
        GameObject.Find("Panel").SetActive(false);
        Application.LoadLevel("AngryQBox");
    }

    public void GotoPuzzleQBox()
    {
        GameObject.Find("Panel").SetActive(false);
        Application.LoadLevel("PuzzleQBoxScene");
    }
}
