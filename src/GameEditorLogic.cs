/*
 * Runs a box-building editor scene: the user drops instances of a box prefab onto a 2D play area,
 * resizes and retextures them, runs a 2D physics simulation, and switches to an animated 3D view
 * with mirrored reflections. The qboxes list is the shared record that stats, the floor height,
 * saving and undo all read. Utils.cachedJSONScene holds a JSON snapshot that is restored on start,
 * on undo and when physics is turned off. Update polls the add buttons, moves a new box under the
 * pointer until the mouse button is released, and drives the zoom and 3D transitions. Awake must
 * find and cache the scene objects before anything else runs.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Nearly every scene reference is looked up by name with GameObject.Find, so renaming or
/// deactivating one of those objects makes the matching call return null and the chained
/// GetComponent or transform access throw.
/// </summary>
public class GameEditorLogic : MonoBehaviour
{
	/// <summary>
	/// Normal waits for input. DeployingBox makes Update move deployedBox under the pointer until
	/// mouse button 0 is released.
	/// </summary>
	public enum State
	{
		Normal,
		DeployingBox}
	;
	public State state = State.Normal;
	/// <summary>
	/// While true, the triangles' rigidbodies are dynamic, and AddBox, RemoveBox, ChangeSize and
	/// the add buttons in Update make no changes to the boxes.
	/// </summary>
	public bool physicsActived = false;
	/// <summary>
	/// switch3D flips this when a transition starts. Update reads it to choose the transition's
	/// direction, and MoveFloor does nothing while it is true.
	/// </summary>
	public bool _3Dactive = false;
	public bool draggingOnPhysics = false;
	/// <summary>
	/// AddBox and OpenModel clone this prefab. The code expects each clone to have MainBox and the
	/// children Hinge1/Triangle1 and Hinge2/Triangle2.
	/// </summary>
	public GameObject qboxInst;
	/// <summary>
	/// Prefab for the entries InitModelListPanel builds. SaveModelConfirm clones the scene object
	/// "ItemFile" instead.
	/// </summary>
	public GameObject itemFileInst;

	/// <summary>
	/// ShowModal clones this prefab for each confirmation dialog.
	/// </summary>
	public GameObject ModalDialog;
	GameObject deleteAllButton;
	GameObject cubeMapButton;
	
	
	/// <summary>
	/// The one live dialog. ShowModal refuses to open a second while this is set. Unity's bool
	/// conversion makes it false again after Destroy.
	/// </summary>
	GameObject uiModal;
	/// <summary>
	/// DeleteFile sets this, and DeleteFileConfirm and RemoveListPanel read it only after the user
	/// confirms.
	/// </summary>
	string filenameToDelete;
	
	/// <summary>
	/// Update polls these every frame. Each button's index is the box size it selects (0–3).
	/// </summary>
	UIButton addBoxButton0;
	UIButton addBoxButton1;
	UIButton addBoxButton2;
	UIButton addBoxButton3;

	/// <summary>
	/// The box that follows the pointer. AddBox sets it and the mouse-up handling in Update clears
	/// it.
	/// </summary>
	GameObject deployedBox;

	/// <summary>
	/// Lower-face materials. The entries named empty1low to empty4low get their textures from PNG
	/// files loaded in InitTextureScrollView.
	/// </summary>
	public Material[] materials;
	/// <summary>
	/// Upper-face materials for those four entries, indexed 0–3 in the same order.
	/// GetMaterialUpByName finds them by name.
	/// </summary>
	public Material[] capturedMaterialsUp;
	/// <summary>
	/// ChangeCubeMap uses indexes 0 to 4, so this array needs at least five entries.
	/// </summary>
	public Material[] cubeMaps;
	/// <summary>
	/// ChangeGrid cycles floorMaterials in 3D and gridTextures in 2D.
	/// </summary>
	public Material[] floorMaterials;
	public Texture[] gridTextures;
	/// <summary>
	/// Load returns this shared texture when no PNG file exists.
	/// </summary>
	public Texture2D defaultTexture;

	/// <summary>
	/// Applied to "suelo" when leaving 3D (whiteMaterial) and entering it (noMaterial).
	/// </summary>
	public Material whiteMaterial;
	public Material noMaterial;
	
	/// <summary>
	/// Every PlaySound call passes this volume. SwitchFX sets it to 0 or 1.
	/// </summary>
	public float fxVolume = 1.0f;

	/// <summary>
	/// Every box the user currently has in the scene.
	/// </summary>
	List<GameObject> qboxes = new List<GameObject>();
	/// <summary>
	/// Mirrored copies made by CreateReflections at the end of entering 3D. DeleteReflections
	/// destroys them.
	/// </summary>
	List<GameObject> qboxesReflect = new List<GameObject>();

	/// <summary>
	/// The four stats rows from InitStatsPanel, one per box size 0–3.
	/// </summary>
	List<ItemQboxStats> itemQboxStats = new List<ItemQboxStats> ();

	public AudioClip audioButton;
	public AudioClip audioBeep;
	public AudioClip audioCorrect;
	public AudioClip audioWrong;
	public AudioClip audioSuccess;
	public AudioClip audioSuccessLow;
	public AudioClip audioTap;
	

	/// <summary>
	/// These are cached because GameObject.Find only returns active objects. Once hidden with
	/// SetActive(false), they could not be found again to be reactivated.
	/// </summary>
	GameObject spotLight;
	GameObject showStorageButton;
	GameObject showInfoButton;
	GameObject undoButton;
	GameObject showButton;
	GameObject selectButton;
	
	GameObject qBoxWaterMark;

	
	/// <summary>
	/// When true, the size buttons resize the selected boxes instead of deploying a new one.
	/// </summary>
	bool selectionMode;
	/// <summary>
	/// Update eases the camera's orthographic size from oldZoomSize to newZoomSize over one third
	/// of a second after startZoomLerp.
	/// </summary>
	float oldZoomSize = 5;
	float newZoomSize = 5;
	float startZoomLerp = 0f;
	
	/// <summary>
	/// The 3D transition lasts two seconds from start3DLerp. lerping3D stays true until it
	/// finishes.
	/// </summary>
	float start3DLerp = 0f;
	bool lerping3D = false;
	
	/// <summary>
	/// The orthographic size captured when 3D is entered. Both halves of the transition scale from
	/// it.
	/// </summary>
	float cachedOrtographicSize = 0f;

	ParticleSystem particles;
	/// <summary>
	/// Update stops the particles once this many seconds have passed since particlesStartTime.
	/// </summary>
	float particlesDuration = 0.5f;
	float particlesStartTime;

	/// <summary>
	/// Box size 0–3 used for new boxes. AddSize and SubstractSize clamp it to that range.
	/// </summary>
	int defaultBoxSize = 0;
	/// <summary>
	/// Materials for new boxes. ChangeTexture sets them, and InitTextureScrollView gives them
	/// initial values.
	/// </summary>
	Material defaultMaterialDown;
	Material defaultMaterialUp;

	/// <summary>
	/// Counts HideHelp calls. Calls 1 to 4 step through the help pages.
	/// </summary>
	int helpAdvance = 0;
	
	bool musicEnabled = true;
	bool fxEnabled = true;

	//semáforo del mouse
	public bool textureScrollViewPressed = false;

	public int GetDefaultSize ()
	{
		return defaultBoxSize;
	}

	public void SetDefaultSize (int value)
	{
		defaultBoxSize = value;
	}

	/// <summary>
	/// Both branches hide every box's gizmos. Only the button sprite differs.
	/// </summary>
	public void SetSelectionMode (bool value)
	{
		selectionMode = value;
	
		if (selectionMode == true) {
			selectButton.transform.FindChild ("Sprite").gameObject.GetComponent<UISprite> ().spriteName = "selection";
			UnselectBoxes (null);
		} else {
			selectButton.transform.FindChild ("Sprite").gameObject.GetComponent<UISprite> ().spriteName = "move";
			
			UnselectBoxes (null);
		}
	}

	public bool GetSelectionMode ()
	{
		return selectionMode;
	}

	/// <summary>
	/// UI-facing toggle. The sprite and gizmo changes happen in SetSelectionMode.
	/// </summary>
	public void switchSelectionMode ()
	{
		SetSelectionMode (!selectionMode);
	}
	
	// Use this for initialization
	void Awake ()
	{
		// Resets the fields here because the serialized values set in the scene would otherwise
		// override their declared initial values.
		fxVolume = 1.0f;

		oldZoomSize = 5;
		newZoomSize = 5;
	
		// Each of these objects must be active when the scene loads. Otherwise Find returns null
		// and GetComponent throws.
		addBoxButton0 = GameObject.Find ("AddBoxButton0").GetComponent<UIButton> ();
		addBoxButton1 = GameObject.Find ("AddBoxButton1").GetComponent<UIButton> ();
		addBoxButton2 = GameObject.Find ("AddBoxButton2").GetComponent<UIButton> ();
		addBoxButton3 = GameObject.Find ("AddBoxButton3").GetComponent<UIButton> ();

		showStorageButton = GameObject.Find ("ShowStorageButton");
		showInfoButton = GameObject.Find ("ShowInfoButton");
		undoButton = GameObject.Find ("UndoButton");
		showButton = GameObject.Find ("ShowButton");
		selectButton = GameObject.Find ("SelectionButton");
		qBoxWaterMark = GameObject.Find ("QBoxWatermark");

		// Hidden only after its reference is cached, so switch3D can show it again.
		qBoxWaterMark.SetActive (false);
		
		state = State.Normal;
		
		particles = GameObject.Find ("CubeLostParticles").GetComponent<ParticleSystem> ();
	
		musicEnabled = true;
		fxEnabled = true;

		selectionMode = false;

		//Locale
		Localization.language = "Spanish";

		// InitStatsPanel ends in CalculateStats and MoveFloor. With no boxes, minimumY stays
		// 10000, so the floor is parked at y 9999.5 until a box exists.
		InitTextureScrollView ();
		InitStatsPanel ();
		InitModelListPanel ();

		// Only landscape orientations are allowed, and AutoRotation switches between those two.
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;		
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
			
		Screen.orientation = ScreenOrientation.AutoRotation;

		spotLight = GameObject.Find ("Spotlight");
		// Cached first and then deactivated. The 3D transition and ChangeCubeMap turn it back on
		// through this reference.
		spotLight.SetActive (false);

		// Starting from 0 means the HideHelp call below advances to page 1, showing sp_11 and lb_1
		// and scaling the page 2 and 3 objects to zero.
		helpAdvance = 0;
		HideHelp(); //to init sp_11 and lb_1
		
		deleteAllButton = GameObject.Find ("DeleteAllButton");
		cubeMapButton = GameObject.Find ("CubeMapButton");
			
		// Only offered in 3D. switch3D shows and hides it.
		cubeMapButton.SetActive(false);
			
		// Tiles the play-area texture 40 times in each direction.
		GameObject.Find ("PlayArea").GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (40, 40);

		// Must follow the Find of selectButton, because SetSelectionMode changes that button's
		// sprite.
		SetSelectionMode (false);
	}


	/// <summary>
	/// Start runs after every Awake, so the boxes can be rebuilt here. A non-empty cache is loaded
	/// and then written back from the rebuilt boxes. Because the cache is a static member, it
	/// survives the LoadLevel in GoBack, so returning from the menu restores the scene.
	/// </summary>
	void Start ()
	{
		if (Utils.cachedJSONScene != string.Empty) {
			OpenModel (string.Empty, true);
			SaveCachedModel ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//zoom
		float i = (Time.time - startZoomLerp) * 3;
			
		// The lerp factor reaches 1 after a third of a second. For example, with old 5, new 4 and
		// 0.1 s elapsed, i is 0.3 and the size is 4.7. Once it is clamped, old takes the target
		// value so later frames hold steady.
		if (i > 1) {
			i = 1;
			oldZoomSize = newZoomSize;
		}
			
		// Written every frame. While the 3D transition runs, the code below overwrites it in the
		// same frame.
		GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographicSize = oldZoomSize + (newZoomSize - oldZoomSize) * i;
			
		//3D lerping
		if (lerping3D == true) {
			// Keeps Parquet 0.5 above the floor every frame of the transition, so reflections
			// created at the end mirror about that height.
			float floorPosY = GameObject.Find ("suelo").transform.localPosition.y;
			GameObject.Find ("Parquet").transform.localPosition = new Vector3 (0, floorPosY+0.5f, 0);
			
			// The first second shrinks the current projection and the second second grows the new
			// one.
			float elapsedTime = Time.time - start3DLerp;
			
			if (elapsedTime < 1.0f) {
				if (_3Dactive == true) {
					// Entering 3D with a cached size of 5 gives 1 + (5 − 2.5) = 3.5 at 0.5 s,
					// ending at 1. Leaving 3D, the field of view falls from 60 toward 1, reaching
					// 30.5 at 0.5 s.
					GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographicSize = (1 + (cachedOrtographicSize - (cachedOrtographicSize * elapsedTime)));
				} else {
					GameObject.Find ("Main Camera").GetComponent<Camera> ().fieldOfView = (60 - (59 * elapsedTime));
				}
			} else {
				// Runs once. Clamping to 2 makes the formulas below land exactly on field of view
				// 60 or the cached orthographic size, and clearing lerping3D ends the transition.
				if (elapsedTime >= 2.0f) {
					elapsedTime = 2.0f;
					lerping3D = false;
					// Final step of leaving 3D: switch back to orthographic, drop the reflections,
					// put the floor under the boxes again and hide the box meshes.
					if (_3Dactive == false) {
						GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographic = true;
						
						DeleteReflections ();
						
						MoveFloor ();
						
						spotLight.SetActive (false);
						SetBoxesMeshEnabled (false);
					} else {
						// Reflections are made only at the end, when the floor and Parquet have
						// settled.
						CreateReflections ();
						
						spotLight.SetActive (true);
					}
				}
				// From 1 s to 2 s this setup is applied again every frame. Each step sets a fixed
				// value, so repeating it does no harm.
				if (_3Dactive == true) {
					GameObject.Find ("Background").renderer.enabled = false;
					GameObject.Find ("PlayArea").renderer.enabled = false;

					GameObject.Find ("suelo").GetComponent<MeshRenderer> ().material = noMaterial;

					GameObject.Find ("Camera3DDrag").GetComponent<Camera3DController> ().enabled = true;
					
					GameObject.Find ("PlayArea").GetComponent<BoxCollider2D> ().enabled = false;
					
					// Box colliders are off in 3D so clicks reach Camera3DController instead of
					// the boxes.
					SetQBoxesColliders (false);
					
					UnselectBoxes (null);

					//pivote de la mascara
					GameObject.Find ("3DMask").transform.localPosition = new Vector3 (0, 0, -7f);

					GameObject.Find ("Main Camera").GetComponent<Camera> ().clearFlags = CameraClearFlags.Skybox;
						
					GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographic = false;
						
					// Grows from 0 at 1 s to 60 at 2 s.
					GameObject.Find ("Main Camera").GetComponent<Camera> ().fieldOfView = 60 * (elapsedTime - 1);
					GameObject.Find ("Main Camera").transform.localPosition = new Vector3 (0, floorPosY+4.5f, -15);

						
				} else {
					GameObject.Find ("Background").renderer.enabled = true;
					GameObject.Find ("PlayArea").renderer.enabled = true;
							
					GameObject.Find ("suelo").GetComponent<MeshRenderer> ().material = whiteMaterial;
						
					GameObject.Find ("Camera3DDrag").GetComponent<Camera3DController> ().enabled = false;
					GameObject.Find ("PlayArea").GetComponent<BoxCollider2D> ().enabled = true;
					// Clears any rotation the 3D camera control left on CameraSpin before the 2D
					// view returns.
					GameObject.Find ("CameraSpin").transform.localEulerAngles = Vector3.zero;
						
					SetQBoxesColliders (true);

					DeleteReflections ();

					GameObject.Find ("3DMask").transform.localPosition = new Vector3 (0, 18f, -7f);
					
					
					GameObject.Find ("Main Camera").GetComponent<Camera> ().clearFlags = CameraClearFlags.Nothing;
						
					GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographic = true;
						
					// Grows from 0 at 1 s back to the orthographic size cached when 3D was
					// entered.
					GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographicSize = cachedOrtographicSize * (elapsedTime - 1);
				}
			}
		}
			
			
			
		// Add requests are handled only when idle, in 2D, with physics off. The snapshot is taken
		// before the new box exists, so undo returns to the layout before it. In selection mode a
		// press only caches the model and sets the default size, and it repeats every frame the
		// button stays held.
		if ((State.Normal == state) && (physicsActived == false) && (_3Dactive == false)) {
			if (addBoxButton0.state == UIButtonColor.State.Pressed) {
				SaveCachedModel ();
				SetDefaultSize (0);
				
				if (selectionMode == false) {
					state = State.DeployingBox;
					
					AddBox ();
				}
			}
				
			if (addBoxButton1.state == UIButtonColor.State.Pressed) {
				SaveCachedModel ();
				SetDefaultSize (1);
				if (selectionMode == false) {
					
					state = State.DeployingBox;
					
					AddBox ();
				}
			}
				
			if (addBoxButton2.state == UIButtonColor.State.Pressed) {
				SaveCachedModel ();
				SetDefaultSize (2);
				if (selectionMode == false) {
					
					state = State.DeployingBox;
					
					AddBox ();
				}
			}
				
			if (addBoxButton3.state == UIButtonColor.State.Pressed) {
				SaveCachedModel ();
				SetDefaultSize (3);
				if (selectionMode == false) {
					
					state = State.DeployingBox;
					
					AddBox ();
				}
			}
				
			// Set from outside this class when a texture tile is pressed. It is cleared here
			// whether or not a box was deployed.
			if (textureScrollViewPressed == true) {
				if (selectionMode == false) {
					state = State.DeployingBox;
					
					AddBox ();
				}
				
				textureScrollViewPressed = false;
				
			}	
				
		}
			
		//box deployment
		if (state == State.DeployingBox) {
			//pasamos de la resolucion de pantalla a world point
			deployedBox.transform.localPosition = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0));
			//hacemos un ajuste a la caja para que quede en la parte mas baja a la derecha
			deployedBox.transform.localPosition = new Vector3 (deployedBox.transform.localPosition.x - 0.5f, deployedBox.transform.localPosition.y + 0.5f, 0);
				
			deployedBox.GetComponent<MainBox> ().SetZByScale ();
				
			// On release the box stays only if it is inside the play area. CheckBoxInPlayArea
			// removes it otherwise.
			if (Input.GetMouseButtonUp (0)) {
				if (CheckBoxInPlayArea (deployedBox) == true) {
					// Snaps the box with Utils.NormalizePositionFifths, then recomputes Z for the
					// snapped position.
					deployedBox.transform.position = Utils.NormalizePositionFifths (deployedBox.transform.localPosition);
					deployedBox.GetComponent<MainBox> ().SetZByScale ();
						
					deployedBox.GetComponent<MainBox> ().FixRotation ();
						
					deployedBox.GetComponent<MainBox> ().SwitchParentGizmos ();
					deployedBox.GetComponent<MainBox> ().SwitchParentGizmos ();
						
		
					// Box meshes stay hidden in 2D. SetBoxesMeshEnabled(true) shows them for 3D.
					deployedBox.GetComponent<MainBox> ().SetMeshEnabled (false);
					
				
				}
				// Cleared on every release, whether the box was kept or destroyed. The stats and
				// floor are then recomputed.
				deployedBox = null;
				
				state = State.Normal;
				
				NGUITools.PlaySound (audioTap, fxVolume, 1f);
					
				CalculateStats ();
			}
		}
		
		// Particles fired by ShowParticles run for particlesDuration seconds.
		if (Time.time > particlesStartTime + particlesDuration) {
			particles.Stop ();
		}
		
		// update masks positions
		UpdateMasks ();
	}
	
	/// <summary>
	/// With a box, only its x and y are tested. Z is replaced by the bounds' centre so depth is
	/// ignored. A box outside is passed to RemoveBox. With no argument, every box is tested, and
	/// the ones outside are collected first so RemoveBox can change qboxes without changing the
	/// list being enumerated.
	/// </summary>
	public bool CheckBoxInPlayArea (GameObject box = null)
	{
		Bounds playAreaBounds = GameObject.Find ("PlayArea").GetComponent<MeshRenderer> ().bounds;
		
		//Uno solamente
		if (box != null) {
			if (playAreaBounds.Contains (new Vector3 (box.transform.localPosition.x, box.transform.localPosition.y, playAreaBounds.center.z)) == false) {
				RemoveBox (box);
				return false;
			}

		    MoveFloor ();
			return true;
		}
			
		//Todos los qboxes
		bool allOk = true;
		List<GameObject> gosToDelete = new List<GameObject> ();
		
		foreach (GameObject i_go in qboxes) {
			if (playAreaBounds.Contains (new Vector3 (i_go.transform.localPosition.x, i_go.transform.localPosition.y, playAreaBounds.center.z)) == false) {
				gosToDelete.Add (i_go);
				allOk = false;
			}
		}
		
		foreach (GameObject i_go in gosToDelete) {
			RemoveBox (i_go);
		}

		MoveFloor ();
		return allOk;
	}
	
	
	/// <summary>
	/// Passing null, or any object that is not in qboxes, hides the gizmos of every box.
	/// </summary>
	public void UnselectBoxes (GameObject sender = null)
	{
		foreach (GameObject i_go in qboxes) {
			if (i_go != sender)
				i_go.GetComponent<MainBox> ().SetGizmosEnabled (false);
		}
	}

	/// <summary>
	/// Clears the group-selection flag, which is separate from the gizmo state. RemoveBox and
	/// ChangeTexture treat either one as a selection.
	/// </summary>
	public void UnGroupselectBoxes ()
	{
		foreach (GameObject i_go in qboxes) {
			i_go.GetComponent<MainBox> ().selected = false;
		}
	}

	
	void SetBoxesMeshEnabled (bool value)
	{
		foreach (GameObject i_go in qboxes) {
			i_go.GetComponent<MainBox> ().SetMeshEnabled (value);
		}
	}
	
	/// <summary>
	/// These only pass the call on to each box's MainBox.
	/// </summary>
	void SetQBoxesColliders (bool active)
	{
		foreach (GameObject i_go in qboxes) {
			i_go.GetComponent<MainBox> ().SetQBoxColliders (active);
		}
	}
	
	/// <summary>
	/// Each call advances one page. Set scales the named objects to 1 to show them or 0 to hide
	/// them, so they stay active and GameObject.Find can still reach them. The fourth call
	/// deactivates UIHelp and shows the main interface. Later calls match no case and do nothing.
	/// </summary>
	public void HideHelp ()
	{
		Action<string[], int> Set = delegate(string[] list, int value) {
			foreach (string objectName in list) {
				GameObject.Find (objectName).transform.localScale = new Vector3 (value, value, value);
			}
		};
		this.helpAdvance = this.helpAdvance + 1;
		switch (this.helpAdvance) {
		case 1:
			Set (new string[]{ "sp_11", "lb_1" }, 1);
			Set (new string[]{ "sp_21", "sp_22", "sp_23", "sp_24", "sp_25", "sp_26", "lb_21", "lb_22", "lb_23", "lb_24" }, 0);
			Set (new string[]{ "sp_31", "sp_32", "sp_33", "lb_31", "lb_32", "lb_33" }, 0);
			break;
		case 2:
			Set (new string[]{ "sp_11", "lb_1" }, 0);
			Set (new string[]{ "sp_21", "sp_22", "sp_23", "sp_24", "sp_25", "sp_26", "lb_21", "lb_22", "lb_23", "lb_24" }, 1);
			break;
		case 3:
			Set (new string[]{ "sp_21", "sp_22", "sp_23", "sp_24", "sp_25", "sp_26", "lb_21", "lb_22", "lb_23", "lb_24" }, 0);
			Set (new string[]{ "sp_31", "sp_32", "sp_33", "lb_31", "lb_32", "lb_33" }, 1);
			break;
		case 4:
			GameObject.Find ("UIHelp").SetActive (false);
			GameObject.Find ("UILogic").GetComponent<UILogic> ().ShowInterface ();
			break;
		}
	}
	
	
	/// <summary>
	/// Turning physics on caches the current layout first and then makes each box's triangles
	/// dynamic, solid bodies. Turning it off does not undo the simulation box by box. It destroys
	/// every box and rebuilds the layout from that cache.
	/// </summary>
	public void SwitchPhysics ()
	{
		NGUITools.PlaySound (audioButton, fxVolume, 1f);
		UnselectBoxes (null);
		
		physicsActived = !physicsActived;
		
		if (physicsActived == true) {
			SetQBoxesColliders (true);
		} else {
			SetQBoxesColliders (false);
		}
	
		if (physicsActived == true) {
			SaveCachedModel ();
		
			// This object is not a box, so every gizmo is hidden.
			UnselectBoxes (this.gameObject);
			UnGroupselectBoxes ();
			
			GameObject.Find ("PhysicsButton").transform.FindChild ("Sprite").gameObject.GetComponent<UISprite> ().spriteName = "2D";
			//Physic mode ActiveRagdoll! ^^
			foreach (GameObject i_gameObject in qboxes) {
				GameObject Hinge1_Triangle1 = i_gameObject.transform.FindChild ("Hinge1").FindChild ("Triangle1").gameObject;
				GameObject Hinge2_Triangle2 = i_gameObject.transform.FindChild ("Hinge2").FindChild ("Triangle2").gameObject;
				
				Hinge1_Triangle1.GetComponent<Rigidbody2D> ().isKinematic = !physicsActived;
				Hinge1_Triangle1.GetComponent<PolygonCollider2D> ().isTrigger = !physicsActived;
				
				Hinge2_Triangle2.GetComponent<Rigidbody2D> ().isKinematic = !physicsActived;
				Hinge2_Triangle2.GetComponent<PolygonCollider2D> ().isTrigger = !physicsActived;
				
				// The move colliders are disabled during simulation. Turning physics off rebuilds
				// each box from the prefab instead of re-enabling them.
				Hinge1_Triangle1.transform.FindChild ("Move1Collider").gameObject.GetComponent<PolygonCollider2D> ().enabled = false; 
				Hinge2_Triangle2.transform.FindChild ("Move2Collider").gameObject.GetComponent<PolygonCollider2D> ().enabled = false;
			}
			
		}
		
		
		if (physicsActived == false) {
			GameObject.Find ("PhysicsButton").transform.FindChild ("Sprite").gameObject.GetComponent<UISprite> ().spriteName = "gravity";
		
			// Replaces the simulated boxes with the snapshot taken when physics was turned on.
			RemoveBoxes ();
			OpenModel (string.Empty, true);
			
			SetBoxesMeshEnabled (true);
		}
	}
	
	/// <summary>
	/// The new box gets the current default size and materials, is added to qboxes, and becomes
	/// deployedBox for Update to move. With physics on, only the sound plays.
	/// </summary>
	public void AddBox ()
	{
		NGUITools.PlaySound (audioButton, fxVolume, 1f);
		if (physicsActived == false) {
			GameObject.Find ("GameLogic").GetComponent<GameEditorLogic> ().UnselectBoxes (this.gameObject);
		
			GameObject qbox = (GameObject)Instantiate (qboxInst);
			qbox.GetComponent<MainBox> ().ChangeSize (defaultBoxSize);
			qbox.GetComponent<MainBox> ().ChangeTexture (defaultMaterialUp, defaultMaterialDown);
			qboxes.Add (qbox);
			deployedBox = qbox;
		}
	}
	
	/// <summary>
	/// Outside selection mode this sets the deploy state and the size but does not create a box,
	/// because deployedBox is set only by AddBox. In selection mode it resizes the selected boxes.
	/// The other three size handlers work the same way.
	/// </summary>
	public void AddBoxSize0Pressed ()
	{
	
		if (selectionMode == false) {
			state = State.DeployingBox;
			defaultBoxSize = 0;
		} else {
			ChangeSize (0);
		}
	}
	
	public void AddBoxSize1Pressed ()
	{
	
		if (selectionMode == false) {
			state = State.DeployingBox;
			defaultBoxSize = 1;
		} else {
			ChangeSize (1);
		}
	}
	
	public void AddBoxSize2Pressed ()
	{
	
		if (selectionMode == false) {
			state = State.DeployingBox;
			defaultBoxSize = 2;
		} else {
			ChangeSize (2);
		}
	}
	
	public void AddBoxSize3Pressed ()
	{
		
		if (selectionMode == false) {
			state = State.DeployingBox;
			defaultBoxSize = 3;
		} else {
			ChangeSize (3);
		}
	}
	
	/// <summary>
	/// With null, every box flagged by either Selected() or selected is removed. The boxes are
	/// collected first, then removed, so qboxes is not changed while it is being enumerated. With
	/// physics on nothing is removed, but the sound plays and the stats refresh.
	/// </summary>
	public void RemoveBox (GameObject goToDelete = null)
	{
		NGUITools.PlaySound (audioBeep, fxVolume, 1f);
		
		if (physicsActived == false) {
			if (goToDelete == null) {
				List<GameObject> gosToDelete = new List<GameObject> ();
				
				foreach (GameObject i_go in qboxes) {					
					if ((i_go.GetComponent<MainBox> ().Selected () == true) || (i_go.GetComponent<MainBox> ().selected == true)) {
						gosToDelete.Add (i_go);
					}
				}
				
				foreach (GameObject i_go in gosToDelete) {
					// The scene has one particle system, so when several boxes go at once it plays
					// at the last box's position.
					ShowParticles (i_go);
					qboxes.Remove (i_go);
					Destroy (i_go);
				}
			} else {
				ShowParticles (goToDelete);
				qboxes.Remove (goToDelete);
				Destroy (goToDelete);
			}
		}
		
		CalculateStats ();
	}
	
	/// <summary>
	/// Places the particles halfway between the centres of the two triangles' rendered bounds and
	/// restarts the stop timer that Update checks.
	/// </summary>
	void ShowParticles (GameObject go)
	{
		Vector3 bounds1 = go.transform.FindChild ("Hinge1").FindChild ("Triangle1").gameObject.GetComponent<MeshRenderer> ().bounds.center;
		Vector3 bounds2 = go.transform.FindChild ("Hinge2").FindChild ("Triangle2").gameObject.GetComponent<MeshRenderer> ().bounds.center;
	
		// Particles appear halfway between the two triangle centres.
		GameObject.Find ("CubeLostParticles").transform.localPosition = bounds1 + (bounds2 - bounds1) * 0.5f;

		particles.Play ();
		particlesStartTime = Time.time;
	}
	
	
	/// <summary>
	/// The materials become the defaults for future boxes even when no box is selected. This method
	/// takes (down, up), but MainBox.ChangeTexture here receives (up, down).
	/// </summary>
	public void ChangeTexture (Material matDown = null, Material matUp = null)
	{
		defaultMaterialDown = matDown;
		defaultMaterialUp = matUp;
	
		foreach (GameObject i_go in qboxes) {
			if ((i_go.GetComponent<MainBox> ().Selected ()) || (i_go.GetComponent<MainBox> ().selected)) {
			
				NGUITools.PlaySound (audioSuccessLow, fxVolume, 1f);
				ShowParticles (i_go);
			
				i_go.GetComponent<MainBox> ().ChangeTexture (matUp, matDown);
			}
		}
	}
	
	/// <summary>
	/// Only boxes whose Selected() returns true are resized. The group-selection flag is not
	/// checked.
	/// </summary>
	void ChangeSize (int size)
	{
		NGUITools.PlaySound (audioButton, fxVolume, 1f);
		if (physicsActived == false) {
			foreach (GameObject i_go in qboxes) {
				if (i_go.GetComponent<MainBox> ().Selected () == true) {
					i_go.GetComponent<MainBox> ().ChangeSize (size);
				}
			}
		}

		MoveFloor ();
	}
	
	/// <summary>
	/// Clamped before it is applied. At 3, AddSize keeps 3 and resizes the selected boxes to 3
	/// again.
	/// </summary>
	public void AddSize ()
	{		
		defaultBoxSize++;
		if (defaultBoxSize > 3)
			defaultBoxSize = 3;
		ChangeSize (defaultBoxSize);
	}
	
	public void SubstractSize ()
	{
		defaultBoxSize--;
		if (defaultBoxSize < 0)
			defaultBoxSize = 0;
		ChangeSize (defaultBoxSize);
	}
	
	/// <summary>
	/// Pause keeps the playback position, so Play resumes from there. The 0.3 grey dims the button
	/// while music is off.
	/// </summary>
	public void SwitchMusic ()
	{
		NGUITools.PlaySound (audioButton, fxVolume, 1f);

		musicEnabled = !musicEnabled;
		
		if (musicEnabled == true) {
			GameObject.Find ("Music").GetComponent<AudioSource> ().Play ();
			GameObject.Find ("MusicButton").GetComponent<UIButtonColor> ().defaultColor = Color.white;
		} else {
			GameObject.Find ("Music").GetComponent<AudioSource> ().Pause ();
			GameObject.Find ("MusicButton").GetComponent<UIButtonColor> ().defaultColor = new Color (0.3f, 0.3f, 0.3f, 1f);
		}
		
	}
	
	/// <summary>
	/// The click sound plays before the toggle, so it uses the old volume.
	/// </summary>
	public void SwitchFX ()
	{
		NGUITools.PlaySound (audioButton, fxVolume, 1f);
		
		fxEnabled = !fxEnabled;
		
		if (fxEnabled == true) {
			GameObject.Find ("FXButton").GetComponent<UIButtonColor> ().defaultColor = Color.white;
			fxVolume = 1.0f;
		} else {
			GameObject.Find ("FXButton").GetComponent<UIButtonColor> ().defaultColor = new Color (0.3f, 0.3f, 0.3f, 1f);
			fxVolume = 0.0f;
		}
	}
	
	/// <summary>
	/// Maps the scrollbar's 0–1 to sizes 10–1, so 0.5 gives 5.5. Setting old and new to the same
	/// value makes the change immediate, with no easing.
	/// </summary>
	public void SetZoom ()
	{
		oldZoomSize = 10 - GameObject.Find ("ZoomScroll").GetComponent<UIScrollBar> ().value * 9;
		newZoomSize = 10 - GameObject.Find ("ZoomScroll").GetComponent<UIScrollBar> ().value * 9;
	}
	
	/// <summary>
	/// Starts from the size shown now and eases one step toward the target. For example, 2.4 would
	/// become 1.4 and is clamped to 2. ZoomOut likewise clamps at 10.
	/// </summary>
	public void ZoomIn ()
	{
		oldZoomSize = GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographicSize;
		newZoomSize = oldZoomSize - 1;
		if (newZoomSize < 2)
			newZoomSize = 2;
			
		startZoomLerp = Time.time;
	}
	
	public void ZoomOut ()
	{
		oldZoomSize = GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographicSize;
		newZoomSize = oldZoomSize + 1;
		if (newZoomSize > 10)
			newZoomSize = 10;
			
		startZoomLerp = Time.time;
	}
	
	
	/// <summary>
	/// The snapshot is written before the scene is unloaded so Start can restore it when the player
	/// returns.
	/// </summary>
	public void GoBack ()
	{
		//Guardamos la partida actual en cache
		SaveCachedModel ();
		
		Application.LoadLevel ("Menu");
	}
	
	/// <summary>
	/// Undo clears the scene and reloads the last snapshot. SaveCachedModel never writes a snapshot
	/// with zero boxes. An empty cache, or one equal to the empty-array text checked here, leaves
	/// the scene empty.
	/// </summary>
	public void PerformUndo ()
	{
		RemoveBoxes ();
		
		//Load model from cache
		if ((Utils.cachedJSONScene != string.Empty) && (Utils.cachedJSONScene != "[  ]")) {
			OpenModel (string.Empty, true);
		}
	}
	
	/// <summary>
	/// Ignored while a transition runs or when there are no boxes. Physics is turned off first,
	/// which rebuilds the boxes from the cache. This method only sets the flags, the UI and the
	/// start time. Update animates the camera and does the final scene setup.
	/// </summary>
	public void switch3D ()
	{
		if (lerping3D == false) {
			if (qboxes.Count > 0) {
				if (physicsActived == true) {
					SwitchPhysics ();
				}
				
				NGUITools.PlaySound (audioButton, fxVolume, 1f);
				
				if (_3Dactive == false) {
						
					showStorageButton.SetActive (false);
					showInfoButton.SetActive (false);
					undoButton.SetActive (false);
					showButton.SetActive (false);

					qBoxWaterMark.SetActive (true);
					_3Dactive = true;
								
					deleteAllButton.SetActive (false);
					cubeMapButton.SetActive(true);
						
						
					lerping3D = true;
					// Meshes are shown before the transition so the boxes are visible as the
					// camera changes.
					SetBoxesMeshEnabled (true);
						
						
					start3DLerp = Time.time;
						
					// Cached before Update starts shrinking the orthographic size, because both
					// halves of the transition scale from it.
					cachedOrtographicSize = GameObject.Find ("Main Camera").GetComponent<Camera> ().orthographicSize;
						
					GameObject.Find ("Main Camera").GetComponent<Camera> ().fieldOfView = 48;
						
					GameObject.Find ("UILogic").GetComponent<UILogic> ().HideInterface ();
					GameObject.Find ("UILogic").GetComponent<UILogic> ().HideInfoRage ();
						
					UnGroupselectBoxes ();
						
					GameObject.Find ("3DButton").transform.FindChild ("Sprite").gameObject.GetComponent<UISprite> ().spriteName = "2Dtxt";
				} else {
					_3Dactive = false;
						
						
					showStorageButton.SetActive (true);
					showInfoButton.SetActive (true);
					undoButton.SetActive (true);
					showButton.SetActive (true);
								
						
					deleteAllButton.SetActive (true);
					cubeMapButton.SetActive(false);
					qBoxWaterMark.SetActive(false);
						
						
					lerping3D = true;
					start3DLerp = Time.time;
						
					// Field of view starts at 60, matching the value the shrink formula in Update
					// starts from.
					GameObject.Find ("Main Camera").GetComponent<Camera> ().fieldOfView = 60;
					
						
					GameObject.Find ("UILogic").GetComponent<UILogic> ().ShowInterface ();
					GameObject.Find ("3DButton").transform.FindChild ("Sprite").gameObject.GetComponent<UISprite> ().spriteName = "3Dtxt";
				
						
				}
			}
		}
	}

	
	/// <summary>
	/// Each mask is scaled by the zoom target and placed at its UI group's world centre times that
	/// zoom, offset by the camera position, so it follows the UI as the view zooms and pans. The
	/// info mask follows whichever of UIInfo and UIStorage has the greater local x.
	/// </summary>
	void UpdateMasks ()
	{
		//MAIN UI
		Bounds mainUIbounds = NGUIMath.CalculateAbsoluteWidgetBounds (GameObject.Find ("UIMain").transform);
		GameObject mask = GameObject.Find ("UIMainMask");
		mask.transform.localScale = new Vector3 (newZoomSize, newZoomSize, 1f);
		mask.transform.localPosition = new Vector3 (mainUIbounds.center.x * newZoomSize, 0, -1) + new Vector3 (Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, 0);

		//ZOOM BAR
		mainUIbounds = NGUIMath.CalculateAbsoluteWidgetBounds (GameObject.Find ("UIZoom").transform);
		mask = GameObject.Find ("UIZoomMask");
		mask.transform.localScale = new Vector3 (newZoomSize, newZoomSize, 1f);
		mask.transform.localPosition = new Vector3 (mainUIbounds.center.x * newZoomSize, mainUIbounds.center.y * newZoomSize, -1) + new Vector3 (Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, 0);

		//INFO PANEL
		if(GameObject.Find("UIInfo").transform.localPosition.x>GameObject.Find("UIStorage").transform.localPosition.x)
			mainUIbounds = NGUIMath.CalculateAbsoluteWidgetBounds (GameObject.Find ("UIInfo").transform);
		else
			mainUIbounds = NGUIMath.CalculateAbsoluteWidgetBounds (GameObject.Find ("UIStorage").transform);
		
		mask = GameObject.Find ("UIInfoMask");
		mask.transform.localScale = new Vector3 (newZoomSize, newZoomSize, 1f);
		mask.transform.localPosition = new Vector3 (mainUIbounds.center.x * newZoomSize, 0, -1) + new Vector3 (Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, 0);
	}
	
	/// <summary>
	/// Adds one tile per material. The four entries named empty1low to empty4low get their low and
	/// up textures from Load(n, "low"/"up"). Their upper material is capturedMaterialsUp[n−1].
	/// Every other material serves as both its upper and lower face. The defaults come afterward
	/// from the template ItemTexture object, which stays in the scene.
	/// </summary>
	void InitTextureScrollView ()
	{
		UIGrid uiGridListTextures = GameObject.Find ("Grid").GetComponent<UIGrid> ();
		GameObject goListTextures = GameObject.Find ("Grid");
		GameObject go_ItemTexture = GameObject.Find ("ItemTexture");
	
		GameObject go_ItemTexture_Instance;
		foreach (Material i_material in materials) {
			
			Texture2D tex1up = null;
			Texture2D tex2low = null;
		
			Material capturedMaterialUp = null;
		
			if (i_material.name == "empty1low") {
				tex2low = Load (1, "low");
				tex1up = Load (1, "up");
			
				i_material.mainTexture = tex2low;
				capturedMaterialsUp [0].mainTexture = tex1up;
				capturedMaterialUp = capturedMaterialsUp [0];
			}
		
			if (i_material.name == "empty2low") {
				tex2low = Load (2, "low");
				tex1up = Load (2, "up");
			
				i_material.mainTexture = tex2low;
				capturedMaterialsUp [1].mainTexture = tex1up;
				capturedMaterialUp = capturedMaterialsUp [1];
			}
		
			if (i_material.name == "empty3low") {
				tex2low = Load (3, "low");
				tex1up = Load (3, "up");
			
				i_material.mainTexture = tex2low;
				capturedMaterialsUp [2].mainTexture = tex1up;
				capturedMaterialUp = capturedMaterialsUp [2];
			}
		
			if (i_material.name == "empty4low") {
				tex2low = Load (4, "low");
				tex1up = Load (4, "up");
			
				i_material.mainTexture = tex2low;
				capturedMaterialsUp [3].mainTexture = tex1up;
				capturedMaterialUp = capturedMaterialsUp [3];
			}
		
			go_ItemTexture_Instance = (GameObject)Instantiate (go_ItemTexture);
			// A Texture2D converts to true when it is non-null. Load always returns a file texture
			// or defaultTexture, so this branch is taken for the four captured materials while
			// defaultTexture is assigned.
			if (tex2low) {
				go_ItemTexture_Instance.GetComponent<UITexture> ().mainTexture = tex2low;
				go_ItemTexture_Instance.transform.FindChild ("ItemTexturein").gameObject.GetComponent<UITexture> ().mainTexture = tex1up;
				go_ItemTexture_Instance.GetComponent<ItemTextureLogic> ().materialDown = i_material;
				go_ItemTexture_Instance.GetComponent<ItemTextureLogic> ().materialUp = capturedMaterialUp;

			} else {
				go_ItemTexture_Instance.GetComponent<UITexture> ().mainTexture = i_material.mainTexture;
				go_ItemTexture_Instance.transform.FindChild ("ItemTexturein").gameObject.GetComponent<UITexture> ().mainTexture = i_material.mainTexture;
				go_ItemTexture_Instance.GetComponent<ItemTextureLogic> ().materialUp = i_material;
				go_ItemTexture_Instance.GetComponent<ItemTextureLogic> ().materialDown = i_material;
			}
			go_ItemTexture_Instance.transform.parent = goListTextures.transform;
			go_ItemTexture_Instance.transform.localScale = Vector3.one;
			// Repositions the grid after each added tile.
			uiGridListTextures.Reposition ();
		}
	
		defaultMaterialDown = go_ItemTexture.GetComponent<ItemTextureLogic> ().materialDown;
		defaultMaterialUp = go_ItemTexture.GetComponent<ItemTextureLogic> ().materialUp;
	}
	
	
	/// <summary>
	/// Creates four rows cloned from "ItemQBox" with sizes 0–3, each labelled with its box type.
	/// Their order in itemQboxStats matches those sizes. The closing CalculateStats fills in the
	/// counts.
	/// </summary>
	void InitStatsPanel ()
	{
		UIGrid uiGridStats = GameObject.Find ("GridSP").GetComponent<UIGrid> ();
		GameObject goStats = GameObject.Find ("GridSP");
		GameObject go_ItemQboxStats = GameObject.Find ("ItemQBox");
	
		//ItemQboxStats mini
		GameObject go_ItemQboxStats_Instance = (GameObject)Instantiate (go_ItemQboxStats);
		go_ItemQboxStats_Instance.transform.parent = goStats.transform;
		
		go_ItemQboxStats_Instance.transform.FindChild ("qBoxTypeText").gameObject.GetComponent<UILabel> ().text = "qBox prisma interior";
		go_ItemQboxStats_Instance.transform.localScale = Vector3.one;
		go_ItemQboxStats_Instance.GetComponent<ItemQboxStats>().size = 0;
		
		itemQboxStats.Add (go_ItemQboxStats_Instance.GetComponent<ItemQboxStats> ());
		
		uiGridStats.Reposition ();
		
		
		
		//ItemQboxStats med upside
		go_ItemQboxStats_Instance = (GameObject)Instantiate (go_ItemQboxStats);			
		go_ItemQboxStats_Instance.transform.parent = goStats.transform;

		go_ItemQboxStats_Instance.transform.FindChild ("qBoxTypeText").gameObject.GetComponent<UILabel> ().text = "qBox prisma exterior";
		go_ItemQboxStats_Instance.transform.localScale = Vector3.one;
		go_ItemQboxStats_Instance.GetComponent<ItemQboxStats>().size = 1;
		
		itemQboxStats.Add (go_ItemQboxStats_Instance.GetComponent<ItemQboxStats> ());
	
		uiGridStats.Reposition ();
		
		
		
		//ItemqboxStats big
		go_ItemQboxStats_Instance = (GameObject)Instantiate (go_ItemQboxStats);
		go_ItemQboxStats_Instance.transform.parent = goStats.transform;
		
		go_ItemQboxStats_Instance.transform.FindChild ("qBoxTypeText").gameObject.GetComponent<UILabel> ().text = "qBox grande interior";
		go_ItemQboxStats_Instance.transform.localScale = Vector3.one;
		go_ItemQboxStats_Instance.GetComponent<ItemQboxStats>().size = 2;
		
		itemQboxStats.Add (go_ItemQboxStats_Instance.GetComponent<ItemQboxStats> ());
		
		uiGridStats.Reposition ();
	
	
				
		//ItemQboxStats big upside
		go_ItemQboxStats_Instance = (GameObject)Instantiate (go_ItemQboxStats);
		go_ItemQboxStats_Instance.transform.parent = goStats.transform;
		
		go_ItemQboxStats_Instance.transform.FindChild ("qBoxTypeText").gameObject.GetComponent<UILabel> ().text = "qBox grande exterior";
		go_ItemQboxStats_Instance.transform.localScale = Vector3.one;
		go_ItemQboxStats_Instance.GetComponent<ItemQboxStats>().size = 3;
		
		itemQboxStats.Add (go_ItemQboxStats_Instance.GetComponent<ItemQboxStats> ());
	
		uiGridStats.Reposition ();
	

		CalculateStats ();
	}
	
	/// <summary>
	/// For each row, counts the boxes whose MainBox size equals the row's size, so the work grows
	/// with rows times boxes. The floor is moved afterward.
	/// </summary>
	void CalculateStats ()
	{
		int count;	
		foreach (ItemQboxStats itemStats in itemQboxStats) {
			count = CountQboxBySize (itemStats.size);
			itemStats.transform.FindChild ("Count").gameObject.GetComponent<UILabel> ().text = count.ToString ();
		}

		MoveFloor ();
	}

	/// <summary>
	/// Puts the floor 0.5 below the lowest collider bottom of any triangle. If the lowest bottom is
	/// −2.3, the floor goes to −2.8. It stays put in 3D so the reflections keep matching it.
	/// </summary>
	public void MoveFloor ()
	{
		if (_3Dactive == false) {
			float minimumY = 10000f;
			foreach (GameObject go in qboxes) {
				float localMin = go.transform.FindChild ("Hinge1").FindChild ("Triangle1").gameObject.GetComponent<PolygonCollider2D> ().bounds.min.y;
				if (localMin < minimumY)
					minimumY = localMin;
				localMin = go.transform.FindChild ("Hinge2").FindChild ("Triangle2").gameObject.GetComponent<PolygonCollider2D> ().bounds.min.y;
				if (localMin < minimumY)
					minimumY = localMin;
			}

			GameObject.Find ("suelo").transform.localPosition = new Vector3 (0, minimumY - 0.5f, 0.88f);
		}
	}
	
	/// <summary>
	/// Returns 0 when no box has that size.
	/// </summary>
	int CountQboxBySize (int size)
	{
		int result = 0;
		foreach (GameObject go in qboxes) {
			if (go.GetComponent<MainBox> ().GetSize () == size)
				result++;
		}
		
		return result;
	}
	
	/// <summary>
	/// Only the first character of the search text is used, uppercased. The scroll view centres on
	/// each label that starts with it in turn, so the last match ends up centred. Each label's
	/// parent's grandparent must carry a UIScrollView with centerOnChild set.
	/// </summary>
	public void OnFindText ()
	{
		UIGrid uiGridModelFileList = GameObject.Find ("GridMLP").GetComponent<UIGrid> ();
		
		UILabel[] modelLabels = uiGridModelFileList.transform.GetComponentsInChildren<UILabel> ();
		
		String searchText = GameObject.Find ("FileName").GetComponent<UILabel> ().text;
		if (string.IsNullOrEmpty (searchText))
			return;
		String fileNameToFind = searchText.ToUpper ().Substring (0, 1);
		
		foreach (UILabel i_modelLabel in modelLabels) {
			Debug.Log (i_modelLabel.text);
			if (i_modelLabel.text.ToUpper ().StartsWith (fileNameToFind) == true) {
				Transform t_btnModel = i_modelLabel.transform.parent;
				
				Debug.Log (t_btnModel.parent);
				Debug.Log (t_btnModel.parent.parent);
				Debug.Log (t_btnModel.parent.parent.gameObject);
				Debug.Log (t_btnModel.parent.parent.gameObject.GetComponent<UIScrollView> ().centerOnChild);
			
				t_btnModel.parent.parent.gameObject.GetComponent<UIScrollView> ().centerOnChild.CenterOn(t_btnModel);
			}
		}
	}
	
	/// <summary>
	/// User models are the .txt files in persistentDataPath, listed with their extension. Included
	/// models are TextAssets under Resources/Models, listed by asset name without extension.
	/// OpenModel looks a name up in that same order.
	/// </summary>
	void InitModelListPanel ()
	{
		UIGrid uiGridModelFileList = GameObject.Find ("GridMLP").GetComponent<UIGrid> ();
		GameObject goModelFileList = GameObject.Find ("GridMLP");
	
		//User models
		DirectoryInfo dir = new DirectoryInfo (Application.persistentDataPath);
		FileInfo[] info = dir.GetFiles ();
		foreach (FileInfo f in info) {
			if (f.Extension == ".txt") {
				GameObject goModelFile = (GameObject)Instantiate (itemFileInst);
			
				goModelFile.transform.parent = goModelFileList.transform;
			
				goModelFile.transform.FindChild ("Filename").gameObject.GetComponent<UILabel> ().text = f.Name;
				goModelFile.transform.localScale = Vector3.one;
				goModelFile.GetComponent<ItemFileLogic> ().modelType = ModelType.User;
				uiGridModelFileList.Reposition ();
			
				
			}
		}
	
	
		//Included models
		var loadedObjects = Resources.LoadAll<TextAsset> ("Models");
		foreach (TextAsset m_textAsset in loadedObjects) {
			Debug.Log (m_textAsset.name);
			
			GameObject goModelFile = (GameObject)Instantiate (itemFileInst);
			
			goModelFile.transform.parent = goModelFileList.transform;
			
			goModelFile.transform.FindChild ("Filename").gameObject.GetComponent<UILabel> ().text = m_textAsset.name;
			goModelFile.transform.localScale = Vector3.one;
			goModelFile.GetComponent<ItemFileLogic> ().modelType = ModelType.Included;
			uiGridModelFileList.Reposition ();
		}
	}
	
	/// <summary>
	/// Removes every list entry whose label equals filenameToDelete, so duplicate labels all go.
	/// </summary>
	void RemoveListPanel ()
	{
		UIGrid uiGridModelFileList = GameObject.Find ("GridMLP").GetComponent<UIGrid> ();
	
	
		List<Transform> vTransform = uiGridModelFileList.GetChildList ();
		foreach (Transform child in vTransform) {
			if (child.FindChild ("Filename").gameObject.GetComponent<UILabel> ().text == filenameToDelete) {
				uiGridModelFileList.RemoveChild (child);
				Destroy (child.gameObject);
			}
		}
	
		uiGridModelFileList.Reposition ();
	}
	
	/// <summary>
	/// Reads persistentDataPath/fileName + i + lowup + ".png", so Load(2, "up") reads
	/// textura2up.png. LoadImage replaces the 2×2 starting size with the image's own size. A
	/// missing file returns the shared defaultTexture, not a copy.
	/// </summary>
	public Texture2D Load (int i, string lowup, int width = 2, string fileName = "textura")
	{
		if (File.Exists (Application.persistentDataPath + "/" + fileName + i + lowup + ".png")) {
			byte[] dataByte = System.IO.File.ReadAllBytes (Application.persistentDataPath + "/" + fileName + i + lowup + ".png");
			
			Texture2D tex = new Texture2D (width, width);
			tex.LoadImage (dataByte);
			
			Debug.Log ("read pic " + Application.persistentDataPath + "/" + fileName + i + lowup + ".png");
			return tex;
		} else {
			return defaultTexture;
		}
	}
	
	/// <summary>
	/// Each box is cloned, flipped vertically by negating its y scale and placed mirrored about
	/// Parquet's height: y' = 2p − y. With Parquet at −1.5, a box at 0.5 lands at −3.5. The cube
	/// and back-face children copy the original's local scale and position.
	/// </summary>
	void CreateReflections ()
	{
		foreach (GameObject go in qboxes) {
			GameObject go_instance = Instantiate (go) as GameObject;
			qboxesReflect.Add (go_instance);
			
			go_instance.GetComponent<MainBox> ().SwitchParentGizmos ();
			
			go_instance.transform.localScale = new Vector3 (go.transform.localScale.x, -go.transform.localScale.y, go.transform.localScale.z);
			
			Transform tLow_1 = go.transform.FindChild ("Hinge1").FindChild ("Triangle1").FindChild ("Cube_Low");
			Transform tLow_2;
			
			Transform tHigh_1 = go.transform.FindChild ("Hinge2").FindChild ("Triangle2").FindChild ("Cube_High");
			Transform tHigh_2 = go_instance.transform.FindChild ("Hinge2").FindChild ("Triangle2").FindChild ("Cube_High");
			
		
			
			tLow_2 = go_instance.transform.FindChild ("Hinge1").FindChild ("Triangle1").FindChild ("Cube_Low");
			
			tLow_2.localScale = new Vector3(tLow_1.localScale.x, tLow_1.localScale.y, tLow_1.localScale.z);
			tHigh_2.localScale = new Vector3(tHigh_1.localScale.x, tHigh_1.localScale.y, tHigh_1.localScale.z);
			
			tLow_2.localPosition = new Vector3(tLow_1.localPosition.x, tLow_1.localPosition.y, tLow_1.localPosition.z);
			tHigh_2.localPosition = new Vector3(tHigh_1.localPosition.x, tHigh_1.localPosition.y, tHigh_1.localPosition.z);
			
		
			go_instance.transform.FindChild ("Hinge1").FindChild ("Triangle1").FindChild ("TriangleBack").localPosition = go.transform.FindChild ("Hinge1").FindChild ("Triangle1").FindChild ("TriangleBack").localPosition;
			go_instance.transform.FindChild ("Hinge2").FindChild ("Triangle2").FindChild ("TriangleBack").localPosition = go.transform.FindChild ("Hinge2").FindChild ("Triangle2").FindChild ("TriangleBack").localPosition;
			
			
			go_instance.transform.localPosition = new Vector3 (go.transform.localPosition.x, 2*GameObject.Find("Parquet").transform.localPosition.y - go.transform.localPosition.y, go.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// The list is cleared so later calls do not try to destroy the same objects again.
	/// </summary>
	void DeleteReflections ()
	{
		foreach (GameObject go in qboxesReflect) {
			Destroy (go);
		}
	
		qboxesReflect.Clear ();
	}
	
	/// <summary>
	/// The list is emptied now, while Destroy removes the objects at the end of the frame. With no
	/// boxes, the closing stats update parks the floor at 9999.5.
	/// </summary>
	public void RemoveBoxes ()
	{
		foreach (GameObject go in qboxes) {
			Destroy (go);
		}
	
		qboxes.Clear ();
		
		DeleteReflections ();
	
		CalculateStats ();
	}
	
	/// <summary>
	/// Only boxes with the group-selection flag move.
	/// </summary>
	public void MoveSelected (Vector3 deltaPosition)
	{
		foreach (GameObject go in qboxes) {
			if (go.GetComponent<MainBox> ().selected == true) {
				go.transform.position = go.transform.position + deltaPosition;
			}
		}
	}
	
	public void FileNameChanged ()
	{
		UILabel modelName = GameObject.Find ("FileName").GetComponent<UILabel> ();
	}
	
	/// <summary>
	/// Confirming calls SaveModelConfirm. Declining only closes the dialog.
	/// </summary>
	public void SaveModel ()
	{
		//Confirm and overwrite
		ShowModal (Localization.Get ("CONFIRM_SAVE"), new DialogDelegate (SaveModelConfirm), new DialogDelegate (DestroyModal));
	}
	
	
	//call by delegate
	public void DestroyModal ()
	{
		// Safe to call when no dialog is open. SaveCachedModel calls it on every save.
		if (uiModal) {
			Destroy (uiModal);
		}
	}
	
	
	//modelType and modelName
	//	-User --> modelName: xx.txt
	//	-Incl --> modelName: xx
	public void OpenModel (string modelName, bool isCached = false)
	{
		//desactivamos la simulación
		if (physicsActived == true) {
			// Turning physics off first reloads the cache. The RemoveBoxes call below then clears
			// those boxes before the requested model loads.
			SwitchPhysics ();
		}

		RemoveBoxes ();
		GameObject qbox;
		
		JSONArray jsonArray;
		
		// The cache wins when isCached is true. Otherwise the name is looked up first as a file in
		// persistentDataPath (user names include .txt), then as a TextAsset under
		// Resources/Models, so it must match one of the two.
		if (isCached == true) {
			jsonArray = JSON.Parse (Utils.cachedJSONScene).AsArray;
		} else {		
			string path = Path.Combine (Application.persistentDataPath, modelName);
			
			
			if (File.Exists (path)) {
				string fileContent = File.ReadAllText (path);
				jsonArray = JSON.Parse (fileContent).AsArray;
			} else {
				Debug.Log ("loading: Models/" + modelName);
				TextAsset file = Resources.Load<TextAsset> ("Models/" + modelName);
				jsonArray = JSON.Parse (file.text).AsArray;
			}
		}
		
		// Each element must be an object with the keys scale, positionx, positiony, positionz,
		// hinge1Angle, hinge2Angle and material.
		foreach (JSONClass i_node in jsonArray) {
			qbox = Instantiate (qboxInst) as GameObject;
			qboxes.Add (qbox);
			qbox.GetComponent<MainBox> ().SwitchParentGizmos ();
			
			qbox.GetComponent<MainBox> ().ChangeSize (i_node ["scale"].AsInt);
			qbox.GetComponent<MainBox> ().SetMeshEnabled (false);
	
			qbox.transform.localPosition = new Vector3 (i_node ["positionx"].AsFloat, i_node ["positiony"].AsFloat, i_node ["positionz"].AsFloat);
		
			// Hinge angles are set both as the transform's z rotation and through
			// Hinge.ForceRotation, after the texture is applied.
			qbox.transform.FindChild ("Hinge1").localEulerAngles = new Vector3 (0, 0, i_node ["hinge1Angle"].AsFloat);
			qbox.transform.FindChild ("Hinge2").localEulerAngles = new Vector3 (0, 0, i_node ["hinge2Angle"].AsFloat);
		
			// The one stored material name sets both faces. A captured lower name maps to its
			// upper counterpart in GetMaterialUpByName.
			qbox.GetComponent<MainBox> ().ChangeTexture (GetMaterialUpByName (i_node ["material"]), GetMaterialLowByName (i_node ["material"]));
		
			qbox.transform.FindChild ("Hinge1").gameObject.GetComponent<Hinge> ().ForceRotation (i_node ["hinge1Angle"].AsFloat);
			qbox.transform.FindChild ("Hinge2").gameObject.GetComponent<Hinge> ().ForceRotation (i_node ["hinge2Angle"].AsFloat);
		}
		
		CalculateStats ();

		// CalculateStats has just moved the floor under the loaded boxes, so the camera is placed
		// relative to its new height.
		float floorPosY = GameObject.Find ("suelo").transform.localPosition.y;
		GameObject.Find ("Main Camera").transform.localPosition = new Vector3 (0, floorPosY+4.5f, -15);
		
		//hacemos un centrado de las cajas cuando se carga un modelo
		//esto es para que el modelo no quede descentrado
		CenterBoxes ();
	}
	
	
	/// <summary>
	/// Joins the rendered bounds of each box's Triangle1. A default Bounds has zero extents, which
	/// marks that nothing has been added yet. minimumX starts at 0, so only negative x values lower
	/// it. With extents.x 4 and minimumX −1, the offset is −2 + 1 − 2 = −3. Every box shifts by
	/// that integer and is snapped with NormalizePositionFifths.
	/// </summary>
	void CenterBoxes ()
	{
		Bounds boundsQbox = new Bounds ();
	
		Debug.Log (boundsQbox.extents);
	
		float minimumX = 0f;
		
		foreach (GameObject qbox in qboxes) {
			
			if (boundsQbox.extents == Vector3.zero) {
				boundsQbox = qbox.transform.FindChild ("Hinge1").FindChild ("Triangle1").gameObject.GetComponent<MeshRenderer> ().bounds;
			} else {
				boundsQbox.Encapsulate (qbox.transform.FindChild ("Hinge1").FindChild ("Triangle1").gameObject.GetComponent<MeshRenderer> ().bounds);
			}
		
			if (qbox.transform.localPosition.x < minimumX)
				minimumX = qbox.transform.localPosition.x;
		}
	
		int offsetX = Mathf.RoundToInt (-Mathf.RoundToInt (boundsQbox.extents.x / 2) - minimumX - 2f);
	
		foreach (GameObject qbox in qboxes) {
			qbox.transform.localPosition = Utils.NormalizePositionFifths (new Vector3 (qbox.transform.localPosition.x + offsetX, qbox.transform.localPosition.y, qbox.transform.localPosition.z));
		}
	}
	
	/// <summary>
	/// Scans every entry, so the last material with a matching name wins. If none matches, the
	/// result is null.
	/// </summary>
	Material GetMaterialLowByName (string name)
	{
		Material i_material = null;
		foreach (Material mat in materials) {
			if (mat.name == name) {
				i_material = mat;
			}
		}
		
		return i_material;
	}
	
	/// <summary>
	/// The four captured lower names are renamed to empty1up to empty4up and searched for in
	/// capturedMaterialsUp. Any other name is searched for in materials, so an ordinary box uses
	/// the same material on both faces.
	/// </summary>
	Material GetMaterialUpByName (string name)
	{
		Material i_material = null;
		
		bool captureMaterial = false;
		
		if (name == "empty1low") {
			name = "empty1up";
			captureMaterial = true;
		}
		if (name == "empty2low") {
			name = "empty2up";
			captureMaterial = true;
		}
		if (name == "empty3low") {
			name = "empty3up";
			captureMaterial = true;
		}
		if (name == "empty4low") {
			name = "empty4up";
			captureMaterial = true;
		}
		
		
		foreach (Material mat in (captureMaterial) ? capturedMaterialsUp : materials) {
			if (mat.name == name) {
				i_material = mat;
			}
		}
		return i_material;
	}
	
	
	//call by delegate
	public void SaveCachedModel ()
	{		
		// Also closes any open dialog. The snapshot is replaced only when at least one box exists,
		// so deleting every box keeps the earlier snapshot for undo.
		Debug.Log ("saving");
		
		DestroyModal ();
		
		if (qboxes.Count > 0) {
			JSONArray jsonArray = new JSONArray ();
			
			foreach (GameObject go in qboxes) {
				jsonArray.Add (go.GetComponent<MainBox> ().GetSerializableData ().getJSON ());
			}
			
			Utils.cachedJSONScene = jsonArray.ToString ();
		}
	}
	
	
	//call by delegate
	void SaveModelConfirm ()
	{
		// Overwrites persistentDataPath/<label>.txt with every box's data. An empty label gives a
		// file named just .txt. A list entry cloned from the scene's ItemFile is added without
		// setting its model type, then the scene and the name label are cleared.
		Debug.Log ("saving");
		
		DestroyModal ();
		
		JSONArray jsonArray = new JSONArray ();
		
		foreach (GameObject go in qboxes) {
			jsonArray.Add (go.GetComponent<MainBox> ().GetSerializableData ().getJSON ());
		}
		
		
		//saving
		string filename = GameObject.Find ("FileName").GetComponent<UILabel> ().text;
		string path = Path.Combine (Application.persistentDataPath, filename + ".txt");
		
		Debug.Log (path);
		File.WriteAllText (path, jsonArray.ToString ());
		
		//we add the new model to our list
		
		UIGrid uiGridModelFileList = GameObject.Find ("GridMLP").GetComponent<UIGrid> ();
		GameObject goModelFileList = GameObject.Find ("GridMLP");
		GameObject itemFile = GameObject.Find ("ItemFile");
	
		GameObject goModelFile = (GameObject)Instantiate (itemFile);
	
		goModelFile.transform.parent = goModelFileList.transform;
	
		goModelFile.transform.FindChild ("Filename").gameObject.GetComponent<UILabel> ().text = filename + ".txt";
		goModelFile.transform.localScale = Vector3.one;
		uiGridModelFileList.Reposition ();
	
		RemoveBoxes ();
		
		GameObject.Find ("FileName").GetComponent<UILabel> ().text = string.Empty;
	}
	
	public void DeleteFile (GameObject itemFile)
	{
		// The name is held in filenameToDelete until the dialog is answered.
		filenameToDelete = itemFile.transform.FindChild ("Filename").gameObject.GetComponent<UILabel> ().text;
		ShowModal (Localization.Get ("WISH_DELETE") + " " + filenameToDelete, new DialogDelegate (DeleteFileConfirm), new DialogDelegate (DestroyModal));
	}
	
	void DeleteFileConfirm ()
	{
		// Included models have no file in persistentDataPath, so for them only the list entry is
		// removed.
		string path = System.IO.Path.Combine (Application.persistentDataPath, filenameToDelete);
		
		if (File.Exists (path)) {
			File.Delete (path);
		}
	
		RemoveListPanel ();
	
		DestroyModal ();
	}
	
	/// <summary>
	/// Only one dialog exists at a time. A second request is logged and dropped, and its delegates
	/// are never called. The dialog is parented to UI Root and centred.
	/// </summary>
	void ShowModal (string message, DialogDelegate onConfirm, DialogDelegate onDeny)
	{
		if (!uiModal) {
			
			uiModal = Instantiate (ModalDialog) as GameObject;
			uiModal.transform.parent = GameObject.Find ("UI Root").transform;
			uiModal.transform.FindChild ("Label").gameObject.GetComponent<UILabel> ().text = message;
			uiModal.transform.localScale = Vector3.one;
			uiModal.transform.localPosition = Vector3.zero;
			uiModal.GetComponent<UIModalDialogLogic> ().SetEventDelegates (onConfirm, onDeny);
		
		} else {
			Debug.Log ("ERROR: Modal already displayed");
		}
	}
	
	/// <summary>
	/// The next skybox is picked by the current material's name. Only the white case turns on black
	/// fog ending at 20 and sets the spotlight to 1.8. Every other case turns fog off and the light
	/// to 0. A name that matches no case changes nothing.
	/// </summary>
	public void ChangeCubeMap ()
	{
		NGUITools.PlaySound (audioButton, fxVolume, 1f);
		
		Material cubeMap = Camera.main.gameObject.GetComponent<Skybox> ().material;
		
		switch (cubeMap.name) {
		case "matCubeHeroes":
				
			RenderSettings.fog = false;
			spotLight.GetComponent<Light> ().intensity = 0f;
			Camera.main.gameObject.GetComponent<Skybox> ().material = cubeMaps [0];
			break;
			
		case "matCubeOut":
				
			RenderSettings.fog = false;
			spotLight.GetComponent<Light> ().intensity = 0f;
			Camera.main.gameObject.GetComponent<Skybox> ().material = cubeMaps [4];
			break;
			
		case "matCubeNiagara":
				
			RenderSettings.fog = false;
			spotLight.GetComponent<Light> ().intensity = 0f;
			Camera.main.gameObject.GetComponent<Skybox> ().material = cubeMaps [3];
			break;
			
		case "matCubeBlack":
				
			RenderSettings.fog = false;
			spotLight.GetComponent<Light> ().intensity = 0f;
			Camera.main.gameObject.GetComponent<Skybox> ().material = cubeMaps [2];
			break;
			
		case "matCubeWhite":
				
			RenderSettings.fogColor = Color.black;
			RenderSettings.fog = true;
			RenderSettings.fogEndDistance = 20f;
			spotLight.GetComponent<Light> ().intensity = 1.8f;
			Camera.main.gameObject.GetComponent<Skybox> ().material = cubeMaps [1];
			break;
		}
	}
	
	/// <summary>
	/// The index after the current texture is chosen and wraps past the end. With three textures,
	/// current index 2 gives 3, which wraps to 0. A texture not in the array also gives 0. In 3D,
	/// the floor's material is compared by mainTexture.
	/// </summary>
	public void ChangeGrid ()
	{
		NGUITools.PlaySound (audioButton, fxVolume, 1f);
		if (_3Dactive == true) {
			Material floorMat = GameObject.Find ("Parquet").renderer.material;
			
			int currentTexture = 0;
			for (int i = 0; i < floorMaterials.Length; i++) {
				if (floorMat.mainTexture == floorMaterials [i].mainTexture) {
					currentTexture = i + 1;
				}
			}
			
			if (currentTexture == floorMaterials.Length) {
				currentTexture = 0;
			}
			GameObject.Find ("Parquet").renderer.material = floorMaterials [currentTexture];
		} else {
			Texture gridTex = GameObject.Find ("PlayArea").renderer.material.mainTexture;
			
			int currentTexture = 0;
			for (int i = 0; i < gridTextures.Length; i++) {
				if (gridTex == gridTextures [i]) {
					currentTexture = i + 1;
				}
			}
			
			if (currentTexture == gridTextures.Length) {
				currentTexture = 0;
			}
			GameObject.Find ("PlayArea").renderer.material.mainTexture = gridTextures [currentTexture];
		}
	}
}
