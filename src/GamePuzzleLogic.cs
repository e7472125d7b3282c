/*
 * Runs a shape-matching puzzle. OpenModel reads a list of boxes from JSON and stores each box's
 * centred position, hinge angles and scale as a HotSpot. It also turns each box into an item in
 * the scroll grid, then removes the boxes so the board starts empty. Picking an item sets
 * newBoxToAdd; Update then builds the box and lets it follow the pointer. On release the box snaps
 * to a fifth-unit grid and to a matching free HotSpot, and boxes dropped outside PlayArea go back
 * to the scroll. CheckSpotsCount shows how many HotSpots are still free and passes that count to
 * PuzzleQBoxLogic.DidIWon.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;
using System.IO;


public class GamePuzzleLogic : MonoBehaviour {

	/// <summary>
	/// Normal waits for input; DeployingBox means deployedBox follows the pointer until the left
	/// button is released.
	/// </summary>
	public enum State { Normal, DeployingBox };
	public State state;

	public GameObject qboxInst;
	public GameObject ModalDialog;
	public Material[] materials;
	public Material[] capturedMaterialsUp;
	public Texture2D defaultTexture;

	public float fxVolume;
	public AudioClip audioButton;
	public AudioClip audioBeep;
	public AudioClip audioCorrect;
	public AudioClip audioWrong;
	public AudioClip audioSuccess;
	public AudioClip audioSuccessLow;
	public AudioClip audioTap;

	string filenameToDelete;

	/// <summary>
	/// Box being placed in DeployingBox state; AddBox sets it and Update clears it on release.
	/// </summary>
	GameObject deployedBox;
    GameObject spotLight;

    float startZoomLerp;
	float start3DLerp;

	bool lerping3D;
	float cachedOrtographicSize;

	List<GameObject> qboxes = new List<GameObject>();
	ParticleSystem particles;
	/// <summary>
	/// Time of the last ShowParticles call; Update stops the particles particlesDuration seconds
	/// later.
	/// </summary>
	float particlesStartTime;

	int defaultBoxSize;
	Material defaultMaterialDown;
	Material defaultMaterialUp;
	float particlesDuration = 0.5f;

    /// <summary>
    /// Solution slots built by OpenModel. A slot's filled flag is set when a box snaps to it and
    /// cleared when that box is dragged away.
    /// </summary>
    List<HotSpot> hotSpots = new List<HotSpot>();
    /// <summary>
    /// Request and piece data written by a scroll item; Update consumes them with AddBox on the
    /// next frame spent in Normal state.
    /// </summary>
    public bool newBoxToAdd = false;
    public Vector3 newBoxAngle1;
    public Vector3 newBoxAngle2;
    public float newBoxScale;
    public float newBoxCorrectX;
    public float newBoxCorrectY;
    /// <summary>
    /// Scroll item that raised the pending request; removeItemFromScroll destroys it.
    /// </summary>
    public GameObject newBox;
    /// <summary>
    /// Slot found by the last successful IsFreeSpot call, read straight after by AddBoxToHelp.
    /// </summary>
    HotSpot cachedFreeSpot;

	public int GetDefaultSize(){
		return defaultBoxSize;
	}

	public void SetDefaultSize(int value){
		defaultBoxSize = value;
	}

	void Awake () {
		// Set the language of the game
		fxVolume = 1f;
		state = State.Normal;

		particles = GameObject.Find("CubeLostParticles").GetComponent<ParticleSystem>();


		Localization.language = "Spanish";

		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.orientation = ScreenOrientation.LandscapeRight;

        spotLight = GameObject.Find("Spotlight");
        spotLight.SetActive(false);
	}

	void Start () {
    }

    void Update () {
        // A request is only taken in Normal state, so a box already being deployed is finished
        // first.
        if (state == State.Normal && newBoxToAdd)
        {
            state = State.DeployingBox;
            newBoxToAdd = false;
            AddBox();
        }

		if (state == State.DeployingBox){
			Vector3 mouseScreenPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
			Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(mouseScreenPosition);
			deployedBox.transform.localPosition = mouseWorldPosition;
            // Offsets the box half a unit left and up from the pointer with z zeroed, e.g. a
            // pointer at (3, 2) puts the box at (2.5, 2.5).
            deployedBox.transform.localPosition = new Vector3(deployedBox.transform.localPosition.x -0.5f, deployedBox.transform.localPosition.y + 0.5f, 0f); 
            deployedBox.GetComponent<MainPuzzleBox>().SetZByScale();

			if (Input.GetMouseButtonUp(0)){
                // A drop outside PlayArea makes CheckBoxInPlayArea put the piece back in the
                // scroll and destroy the box, so no snapping happens.
                if (CheckBoxInPlayArea(deployedBox))
                {
                    // Grid snap comes first; the hotspot snap then reads the grid-snapped position
                    // back from the transform.
                    deployedBox.transform.position = Utils.NormalizePositionFifths(deployedBox.transform.localPosition);
                    deployedBox.transform.position = SnapToHotSpots(deployedBox);
                    deployedBox.GetComponent<MainPuzzleBox>().SetZByScale();
                    deployedBox.GetComponent<MainPuzzleBox>().FixRotation();
                }
                deployedBox = null;
				state = State.Normal;

				NGUITools.PlaySound(audioTap, fxVolume, 1.0f);
			}
		}

		// Checked every frame, so the particles stop half a second after ShowParticles starts
		// them.
		if (Time.time > particlesStartTime + particlesDuration){
			particles.Stop();
		}
	}

    /// <summary>
    /// Returns the position of the first unfilled HotSpot whose rounded scale and rounded hinge z
    /// angles equal the box's and which lies less than 0.5 away on both x and y. It marks that spot
    /// filled and links it to the box; with no match it returns the current position. Example: a
    /// box at (2.2, 3.4) snaps to a spot at (2, 3), but not to one at (2, 2.8), since 0.6 is not
    /// under 0.5. Both paths refresh the free count.
    /// </summary>
    public Vector3 SnapToHotSpots(GameObject box)
    {
        Vector3 curPosition = box.transform.localPosition;
        foreach (HotSpot spot in hotSpots)
        {
            if (spot.filled)
            {
                continue;
            }

            if (Mathf.RoundToInt(box.transform.localScale.x) != spot.scale)
            {
                continue;
            }

            if (spot.angle1 != Mathf.RoundToInt(box.transform.FindChild("Hinge1").localEulerAngles.z))
            {
                continue;
            }

            if (spot.angle2 != Mathf.RoundToInt(box.transform.FindChild("Hinge2").localEulerAngles.z))
            {
                continue;
            }
            if ((Mathf.Abs(spot.x - curPosition.x) < 0.5f && Mathf.Abs(spot.y - curPosition.y) < 0.5f))
            {
                spot.filled = true;
                Debug.Log("SNAPPED!!!");
                box.GetComponent<MainPuzzleBox>().spot = spot;
                CheckSpotsCount();
                return new Vector3(spot.x, spot.y, curPosition.z);
            }
        }
        CheckSpotsCount();
        return curPosition;
    }

    /// <summary>
    /// Counts the HotSpots still unfilled, e.g. 5 spots with 3 filled gives 2, shows that number in
    /// the Count label and hands it to DidIWon.
    /// </summary>
    private void CheckSpotsCount()
    {
        int count = hotSpots.Count;
        foreach (HotSpot spot in hotSpots)
        {
            if (spot.filled)
            {
                count--;
            }
        }

        GameObject.Find("Count").GetComponent<UILabel>().text = count.ToString();
        GameObject.Find("PuzzleQBoxLogic").GetComponent<PuzzleQBoxLogic>().DidIWon(count);
    }

	/// <summary>
	/// Given a box, tests only that box; given none, tests every box in qboxes. Only x and y
	/// matter, because z is taken from the bounds centre. Each box outside is turned back into a
	/// scroll item and destroyed, and the result says whether all tested boxes were inside.
	/// </summary>
	public bool CheckBoxInPlayArea(GameObject box = null){
        GameObject playArea = GameObject.Find("PlayArea");
        Bounds bounds = playArea.GetComponent<MeshRenderer>().bounds;

		if (box != null){
			if (!bounds.Contains(new Vector3(box.transform.localPosition.x, box.transform.localPosition.y, bounds.center.z))){
				addItemToScroll(box);
				RemoveBox(box);
				return false;
			}
			return true;
		}

		bool allBoxesInside = true;

		// Removal waits until after the loop because RemoveBox edits qboxes, and changing a List
		// during foreach throws.
		List<GameObject> boxesToDelete = new List<GameObject>();
		foreach (GameObject go in qboxes){
			if (!bounds.Contains(new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, bounds.center.z))){
				addItemToScroll(go);
				boxesToDelete.Add(go);
				allBoxesInside = false;
			}
		}
		foreach (GameObject go in boxesToDelete){
			RemoveBox(go);
		}
		return allBoxesInside;
	}

	void SetQBoxesColliders(bool active){
		foreach (GameObject go in qboxes){
			go.GetComponent<MainPuzzleBox>().SetQBoxColliders(active);
		}
	}


	public void HideHelp(){
		GameObject.Find("UIHelp").SetActive(false);
		GameObject.Find("UILogic").GetComponent<UIPuzzleLogic>().ShowInterface();
    }

	/// <summary>
	/// Builds the box for the pending scroll item. The hinge angles are crossed over because the
	/// item stored them crossed in SetRotationsAndScale, so the two swaps cancel and each hinge
	/// gets its own angle back.
	/// </summary>
	public void AddBox(){
		NGUITools.PlaySound(audioButton, fxVolume, 1.0f);
        GameObject newInstance = (GameObject)Instantiate(qboxInst);

        // The item scale is rounded before use, e.g. 2.4 becomes size 2.
        newInstance.GetComponent<MainPuzzleBox>().ChangeSize(Mathf.RoundToInt(newBoxScale));
        newInstance.GetComponent<MainPuzzleBox>().correctX = newBoxCorrectX;
        newInstance.GetComponent<MainPuzzleBox>().correctY = newBoxCorrectY;
        newInstance.transform.FindChild("Hinge1").localEulerAngles = newBoxAngle2;
        newInstance.transform.FindChild("Hinge2").localEulerAngles = newBoxAngle1;
        newInstance.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().ForceRotation(newBoxAngle2.z);
        newInstance.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().ForceRotation(newBoxAngle1.z);

        // Destroys the item held in newBox.
        removeItemFromScroll();
		qboxes.Add(newInstance);
		deployedBox = newInstance;
	}

    /// <summary>
    /// Places the first scroll item whose correct position matches a free HotSpot straight onto
    /// that spot, then removes the item. Matching uses exact float equality, which holds because
    /// OpenModel copies the same centred positions into both the items and the HotSpots. At most
    /// one item is placed per call.
    /// </summary>
    public void AddBoxToHelp()
    {
        UIGrid scroll = GameObject.Find("Grid").GetComponent<UIGrid>();

        foreach (Transform child in scroll.GetChildList())
        {
            Debug.Log(child);
            if (IsFreeSpot(child.gameObject.GetComponent<ItemTexturePuzzleLogic>().correctX, child.GetComponent<ItemTexturePuzzleLogic>().correctY))
            {
                Debug.Log(" SIIIIIIH ");
                GameObject newInstance = (GameObject)Instantiate(qboxInst);
                newInstance.GetComponent<MainPuzzleBox>().ChangeSize(Mathf.RoundToInt(child.FindChild("SmoBox").localScale.x));
                newInstance.GetComponent<MainPuzzleBox>().correctX = child.GetComponent<ItemTexturePuzzleLogic>().correctX;
                newInstance.GetComponent<MainPuzzleBox>().correctY = child.GetComponent<ItemTexturePuzzleLogic>().correctY;
                newInstance.transform.localPosition = new Vector3(child.GetComponent<ItemTexturePuzzleLogic>().correctX, child.GetComponent<ItemTexturePuzzleLogic>().correctY);
                newInstance.transform.FindChild("Hinge1").localEulerAngles = child.FindChild("SmoBox").FindChild("Hinge2").localEulerAngles;
                newInstance.transform.FindChild("Hinge2").localEulerAngles = child.FindChild("SmoBox").FindChild("Hinge1").localEulerAngles;
                newInstance.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().ForceRotation(child.FindChild("SmoBox").FindChild("Hinge2").localEulerAngles.z);
                newInstance.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().ForceRotation(child.FindChild("SmoBox").FindChild("Hinge1").localEulerAngles.z);
                qboxes.Add(newInstance);

                Debug.Log("SNAPPED WITH HELP!!!");
                // cachedFreeSpot was set by the IsFreeSpot call in the condition above.
                newInstance.GetComponent<MainPuzzleBox>().spot = cachedFreeSpot;
                CheckSpotsCount();

                scroll.RemoveChild(child);
                Destroy(child.gameObject);
                scroll.repositionNow = true;
                break;
            }
        }
    }

    /// <summary>
    /// Returns whether any unfilled HotSpot sits exactly at (x, y). As a side effect it marks every
    /// such spot filled and caches the last one in cachedFreeSpot.
    /// </summary>
    bool IsFreeSpot(float x, float y)
    {
        bool ret = false;
        foreach (HotSpot spot in hotSpots)
        {
            if (spot.x == x && spot.y == y & !spot.filled)
            {
                spot.filled = true;
                cachedFreeSpot = spot;
                ret = true;
            }
        }

        return ret;
    }

	/// <summary>
	/// Removes and destroys the scroll item stored in newBox, which must already be set;
	/// ItemTexturePuzzleLogic sets it when it raises a request.
	/// </summary>
	void removeItemFromScroll() {
		UIGrid scroll = GameObject.Find("Grid").GetComponent<UIGrid>();
		scroll.RemoveChild(newBox.transform);
		Destroy (newBox);
		newBox = null;
		scroll.repositionNow = true;
	}

	/// <summary>
	/// Clones the ItemTexture template under Grid with the box's hinge angles, scale and correct
	/// position, so the piece can be deployed again later.
	/// </summary>
	void addItemToScroll(GameObject qbox){
		UIGrid scroll = GameObject.Find("Grid").GetComponent<UIGrid>();
		GameObject gridGo = GameObject.Find("Grid");
		GameObject ItemTexture = GameObject.Find("ItemTexture");
		GameObject newItemTexture = (GameObject)Instantiate(ItemTexture);
		newItemTexture.GetComponent<ItemTexturePuzzleLogic>().SetRotationsAndScale(qbox.transform.FindChild("Hinge1").localEulerAngles, qbox.transform.FindChild("Hinge2").localEulerAngles, qbox.transform.localScale.x);
		newItemTexture.GetComponent<ItemTexturePuzzleLogic>().correctX = qbox.GetComponent<MainPuzzleBox>().correctX;
		newItemTexture.GetComponent<ItemTexturePuzzleLogic>().correctY = qbox.GetComponent<MainPuzzleBox>().correctY;
		newItemTexture.transform.parent = gridGo.transform;
		// Reparenting keeps the world scale, so the local scale is reset to one.
		newItemTexture.transform.localScale = Vector3.one;
		scroll.repositionNow = true;
	}

	public void AddBoxPressed(){
		// Only a piece in hand can be deployed; Update moves deployedBox.
		if (deployedBox != null){
			state = State.DeployingBox;
		}
	}

	/// <summary>
	/// Plays the beep even when no box is given. Given a box, it shows particles at it, drops it
	/// from qboxes and destroys it.
	/// </summary>
	public void RemoveBox(GameObject goToDelete = null){
		NGUITools.PlaySound(audioBeep, fxVolume, 1.0f);

		if(goToDelete != null){
			ShowParticles(goToDelete);
			qboxes.Remove(goToDelete);
			Destroy(goToDelete);
		}
	}

	void ShowParticles(GameObject go){
		Vector3 origin = go.transform.FindChild("Hinge1").FindChild("Triangle1").gameObject.GetComponent<MeshRenderer>().bounds.center;
		Vector3 extreme =  go.transform.FindChild("Hinge2").FindChild("Triangle2").gameObject.GetComponent<MeshRenderer>().bounds.center;
		// Places the particles halfway between the two triangles' centres.
		Vector3 center = origin + (extreme - origin) * 0.5f;
		GameObject.Find("CubeLostParticles").transform.localPosition = center;
		particles.Play();
		particlesStartTime = Time.time;
	}

	int CountQboxBySize(int size){
		int count = 0;
		foreach (GameObject go in qboxes){
			if (go.GetComponent<MainPuzzleBox>().GetSize() == size){
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Destroys every box and empties the list; HotSpots and scroll items are left untouched.
	/// </summary>
	public void RemoveBoxes() {
		foreach (GameObject go in qboxes){
			Destroy(go);
		}
		qboxes.Clear();

	}

	// A model can also be opened from the cached scene JSON instead of local storage or resources.
	public void OpenModel(string modelName, bool isCached = false){
		RemoveBoxes();
		GameObject boxInstance;
		JSONArray nodes;

		// Source order: the cached scene text, else a file of that name under persistentDataPath,
		// else the Puzzles/ resource.
		if (isCached) {
			nodes = JSON.Parse (Utils.cachedJSONScene).AsArray;
		} else {
			string fullPath = Path.Combine(Application.persistentDataPath, modelName);

			if (File.Exists(fullPath)) {
				string jsonString = System.IO.File.ReadAllText(fullPath);
				nodes = JSON.Parse(jsonString).AsArray;
			} else {
				Debug.Log ("loading: Puzzles/" + modelName);
				TextAsset textAsset = Resources.Load<TextAsset>("Puzzles/" + modelName);
				nodes = JSON.Parse(textAsset.text).AsArray;
			}
		}


		// A zero-size Bounds is replaced by the first triangle's bounds, so the origin is not
		// pulled into the total.
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		foreach(JSONClass node in nodes){
			boxInstance = (GameObject)Instantiate(qboxInst);
			qboxes.Add(boxInstance);
			boxInstance.GetComponent<MainPuzzleBox>().ChangeSize(node["scale"].AsInt);
			boxInstance.transform.localPosition = new Vector3(node["positionx"].AsFloat, node["positiony"].AsFloat, node["positionz"].AsFloat);
			boxInstance.transform.FindChild("Hinge1").localEulerAngles = new Vector3(0, 0, node["hinge1Angle"].AsFloat);
			boxInstance.transform.FindChild("Hinge2").localEulerAngles = new Vector3(0, 0, node["hinge2Angle"].AsFloat);
			boxInstance.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().ForceRotation(node["hinge1Angle"].AsFloat);
			boxInstance.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().ForceRotation(node["hinge2Angle"].AsFloat);

            //Encapsulate bounds for resize play area
            Debug.Log(bounds);
            if (bounds.size == Vector3.zero){
				bounds =  boxInstance.transform.FindChild("Hinge1").FindChild("Triangle1").gameObject.GetComponent<MeshRenderer>().bounds;
			}
            bounds.Encapsulate(boxInstance.transform.FindChild("Hinge1").FindChild("Triangle1").gameObject.GetComponent<MeshRenderer>().bounds);
			bounds.Encapsulate(boxInstance.transform.FindChild("Hinge2").FindChild("Triangle2").gameObject.GetComponent<MeshRenderer>().bounds);
		}

		//Center model on
		foreach(GameObject go in qboxes){
			float realX = go.transform.localPosition.x;
			float realY = go.transform.localPosition.y;
			float realZ = go.transform.localPosition.z;
			// Moves the model so the bounds centre lands at x = -1, y = 0. For example, with the
			// centre at (3, 2) a box at (4, 5) moves to (0, 3).
			go.transform.localPosition = new Vector3(realX - bounds.center.x - 1, realY - bounds.center.y, realZ);
		}

        //Set playarea bounds
        GameObject.Find("PlayArea").transform.localScale = new Vector3(bounds.size.x, bounds.size.y, 1f);
        // The texture scale follows the area size, so the texture repeats in step with the area
        // instead of stretching.
        GameObject.Find("PlayArea").GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(bounds.size.x, bounds.size.y);

        UIGrid scroll = GameObject.Find("Grid").GetComponent<UIGrid>();
		GameObject gridGo = GameObject.Find("Grid");
		GameObject ItemTexture = GameObject.Find("ItemTexture");

		// Set item's model texture
		GameObject newItemTexture;
		foreach (GameObject go in qboxes) {
			newItemTexture = (GameObject)Instantiate (ItemTexture);
			newItemTexture.GetComponent<ItemTexturePuzzleLogic> ().SetRotationsAndScale (go.transform.FindChild ("Hinge1").localEulerAngles, go.transform.FindChild ("Hinge2").localEulerAngles, go.transform.localScale.x);
			// Correct positions are the centred positions, the same values the HotSpots below
			// receive.
			newItemTexture.GetComponent<ItemTexturePuzzleLogic> ().correctX = go.transform.localPosition.x;
			newItemTexture.GetComponent<ItemTexturePuzzleLogic> ().correctY = go.transform.localPosition.y;
			newItemTexture.transform.parent = gridGo.transform;
			newItemTexture.transform.localScale = Vector3.one;
			scroll.Reposition ();
		}
        // HotSpots store the rounded angles and scale that SnapToHotSpots compares against.
        hotSpots.Clear();
        foreach (GameObject go in qboxes)
        {
            HotSpot hotspot = new HotSpot();
            hotspot.x = go.transform.localPosition.x;
            hotspot.y = go.transform.localPosition.y;
            hotspot.angle1 = Mathf.RoundToInt(go.transform.FindChild("Hinge1").localEulerAngles.z);
            hotspot.angle2 = Mathf.RoundToInt(go.transform.FindChild("Hinge2").localEulerAngles.z);
            hotspot.scale = Mathf.RoundToInt(go.transform.localScale.x);
            hotSpots.Add(hotspot);
        }


        // The boxes now live only in the scroll items and the HotSpots, so the board starts empty
        // and the count shows every spot free.
        RemoveBoxes();
        CheckSpotsCount();
	}

    /// <summary>
    /// Restores PlayArea to unit scale and unit texture scale, undoing the sizing done by
    /// OpenModel.
    /// </summary>
    public void ResetPlayAreaSize()
    {
        GameObject.Find("PlayArea").transform.localScale = Vector3.one;
        GameObject.Find("PlayArea").GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1f, 1f);
    }
}
