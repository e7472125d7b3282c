/*
 * Runs one level of a cannon-and-boxes game as a state machine held in gameState. Centering a
 * level in the selection grid loads that level's box list for a preview. PlayPressed then builds
 * the boxes and starts a chain of camera tweens; their finish callbacks move the state on to
 * Launching, where a mouse press fires one box from the cannon. Box halves report breaks through
 * DestroyBox, which clears loosingLive and declares a win once no level box is left. PlayPressed
 * during CanMove charges a life for a shot that broke nothing and ends the round in Lose at zero
 * lives.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class AngryQBoxLogic : MonoBehaviour
{
	/// <summary>
	/// Usual path: SelectLevel, then ShowModel after PlayPressed, Launching once the camera is back
	/// at the cannon, Launched on firing and CanMove once the camera reaches the model. From
	/// CanMove, PlayPressed loops back to Launching through the cannon tween, or the round ends in
	/// Win or Lose.
	/// </summary>
	enum GameState {SelectLevel, ShowModel, Launching,Launched,CanMove,Win, Lose,Result}
	private GameState gameState;
	private int currentLevel; 
	/// <summary>
	/// Set true when the cannon is armed and false by any break, so PlayPressed can tell whether
	/// the last shot hit nothing.
	/// </summary>
	private bool loosingLive = false;
	private string currentLevelName;
	
	/// <summary>
	/// Starts at -1 so that assigning 0 in Start counts as a change and refreshes the three life
	/// icons.
	/// </summary>
	private int _lives = -1;
	public GameObject itemLevelInst;
	public GameObject qboxInst;
	public GameObject particlesInst;
	
	public AudioClip audioButton;
	public AudioClip audioWrong;
	public AudioClip audioSuccess;
	public AudioClip audioSuccessLow;
	public AudioClip audioTap;
	public AudioClip audioCannon;
	public AudioClip audioBreak;
	public AudioClip audioWin;
	public AudioClip audioLoose;
	
	
	public Material[] materials;
	
	/// <summary>
	/// Holds level boxes only; this list reaching zero in DestroyBox is the win condition.
	/// </summary>
	private List<GameObject>  qboxes = new List<GameObject>();
	/// <summary>
	/// Fired boxes are kept here only so RemoveBoxes can destroy them; they never count toward a
	/// win.
	/// </summary>
	private List<GameObject>  cannonballs= new List<GameObject>();
	/// <summary>
	/// Index k holds the grid item for level k+1, the same index as LevelData.stars[k].
	/// </summary>
	private List<GameObject> itemLevels = new List<GameObject>();
	/// <summary>
	/// The lower half of the most recently fired box.
	/// </summary>
	private GameObject cannonball=null;
	/// <summary>
	/// The camera tweens change only x; y and z stay at these two values.
	/// </summary>
	private float cameraZ=-67.1f;
	private float cameraY=8.35f;
	
	// CONTROL PANELS
	private GameObject goPanel;
	private GameObject winLoosePanel;
	private GameObject music;
	private GameObject playButton;
	
	
	private SmoBoxPanel smoBoxPanel;
	
	// TWEEN CAM
	private TweenPosition tweenCamera;
	
	// Use this for initialization
	void Start ()
	{
		gameState = GameState.SelectLevel;
		InitGridLevels();
		goPanel= GameObject.Find("Panel");
		winLoosePanel = GameObject.Find("WinPanel");
		music = GameObject.Find("Music");
		playButton = GameObject.Find("PlayButton");
		smoBoxPanel = GameObject.Find("SmoBoxPanel").GetComponent<SmoBoxPanel>();
		
		playButton.SetActive(false);
		
		PrepareSelection();
		lives = 0;
		
	}
	
	private int lives
	{
		get { return _lives; }
		set
		{
			// The icons are touched only on a change; icon k shows gold when lives is at least k,
			// so lives 2 lights Live1 and Live2.
			if (value != _lives)
			{
				_lives = value;
				GameObject.Find("Live1").transform.FindChild("Gold").gameObject.SetActive(lives>0);
				GameObject.Find("Live2").transform.FindChild("Gold").gameObject.SetActive(lives>1);
				GameObject.Find("Live3").transform.FindChild("Gold").gameObject.SetActive(lives>2);
			}
		}
	}
	
	void Update ()
	{
		
		if (gameState == GameState.Launching)
		{
			// GetMouseButton reports a held button, but the state leaves Launching in the same
			// frame, so one arming fires exactly one shot.
			if (Input.GetMouseButton(0))
			{
				LanzaBola();
				MoveCameraToModel();
				gameState = GameState.Launched;
			}
		}
		if (gameState == GameState.Launched || gameState == GameState.CanMove)
		{
			CheckCannonballStopped();
		}
		
	}
	
	/// <summary>
	/// CameraViewDrag polls this every frame, so panning is possible only after the camera has
	/// reached the model.
	/// </summary>
	public bool CanMove()
	{
		if (gameState == GameState.CanMove)
		{
			return true;
		}
		else{
			return false;
		}
	}
	
	public void PlayPressed()
	{
		Debug.Log("ESTADO::::::: "+gameState.ToString());
		// The three checks run in sequence in one call, and no branch sets a state that a later
		// check matches, so one press takes at most one branch.
		if (gameState==GameState.SelectLevel)
		{
			PreparePlayArea();
			gameState=GameState.ShowModel;
		}
		
		
		if (gameState==GameState.Win || gameState==GameState.Lose)
		{
			gameState=GameState.SelectLevel;
			PrepareSelection();
		}
		
	
		if (gameState == GameState.CanMove)
		{
			// If loosingLive is still true, no box broke since the cannon was armed, so the shot
			// costs one life; two such misses from 3 lives leave 1.
			if (loosingLive)
			{
				lives--;
				NGUITools.PlaySound(audioWrong, 1f,1f);
			}
			// This is the only place Lose is set; with lives left, the camera returns to the
			// cannon and that tween's finish callback re-arms it.
			if (lives==0)
			{
				gameState=GameState.Lose;
				PrepareWinLoosePanel(Localization.Get("LEVEL_FAIL"));
				music.GetComponent<AudioSource>().Stop();
				NGUITools.PlaySound(audioLoose,1f,1f);
			}else
			{
			MoveCameraToCannon();
			playButton.SetActive(false);}
		}
		
		
	}
	
	public void GoBack()
	{
		switch(gameState)
		{
		case GameState.SelectLevel:
			
			// In selection, going back loads the scene named MenuGames.
			Application.LoadLevel("MenuGames");
			break;
			
		default:
			// Leaving a round does not destroy its boxes; LoadCurrentLevelModel removes them on
			// the next play. Setting SelectLevel also keeps pending camera callbacks from
			// re-arming the cannon or enabling CanMove.
			playButton.SetActive(false);
			PrepareSelection();
			lives=0;
			gameState = GameState.SelectLevel;
			break;
		}
		
	}
	
	void PrepareSelection()
	{
		// Returns the UI to the level grid; the play button stays hidden until OnCenterCallback
		// runs again.
		music.GetComponent<AudioSource>().Stop();
		goPanel.SetActive(true);
		winLoosePanel.SetActive(false);
		playButton.SetActive(false);
	}
	
	void PreparePlayArea()
	{
		music.GetComponent<AudioSource>().Play();
		goPanel.SetActive(false);
		LoadCurrentLevelModel();
		MoveCamera();
		playButton.SetActive(false);
		// Each new play starts with 3 lives; the tween MoveCamera just started ends in
		// MoveCameraFinished.
		lives=3;
		
		
	}
	
	void PrepareWinLoosePanel(string message)
	{
		// One panel serves both outcomes; showing the play button lets PlayPressed take its
		// Win/Lose branch back to selection.
		playButton.SetActive(true);
		winLoosePanel.SetActive(true);
		winLoosePanel.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = message;
	}
	
	void InitGridLevels()
	{
		UIGrid gridSel = GameObject.Find("Grid").GetComponent<UIGrid>();
		GameObject goGrid =GameObject.Find("Grid");
		goGrid.GetComponent<UICenterOnChild>().onCenter=OnCenterCallback;
		
		LevelData.Load();
		
		// One grid item is made per entry in LevelData.names after LevelData.Load; item i shows
		// level number i+1 and the star count LevelData.stars[i].
		for (int i = 0; i < LevelData.names.Length; i++)
		{
			var go = (GameObject)Instantiate(itemLevelInst);
			itemLevels.Add(go);
			
			go.transform.parent = goGrid.transform;
			go.GetComponent<ItemLevelLogic>().SetLevelNumber(i+1);
			go.GetComponent<ItemLevelLogic>().SetGoldenQBox(LevelData.stars[i]);
			go.GetComponent<ItemLevelLogic>().SetLevelName(LevelData.names[i]);
			go.transform.localScale=Vector3.one;
			gridSel.Reposition();
		}
		
	}
	
	/// <summary>
	/// PARAMETROS DEL NIVEL : definicion del nivel
	/// </summary>
	public void OnCenterCallback (GameObject goCentered)
	{
		goCentered.GetComponent<ItemLevelLogic>().SetCurrent();
		currentLevel = goCentered.GetComponent<ItemLevelLogic>().GetLevel();
		
		// Comprobamos que no se pueda pulsar en un nivel superior al actual
		if (currentLevel > LevelData.currentLevel)
		{
			// For example, with 2 as the highest unlocked level and item 5 centered, currentLevel
			// becomes 2, the view recenters on itemLevels[1], and the rest of the method works on
			// that item.
			currentLevel = LevelData.currentLevel;
			goPanel.transform.FindChild("LevelPanel").FindChild("Scroll View").gameObject.GetComponent<UIScrollView>().centerOnChild.CenterOn(itemLevels[currentLevel-1].transform);
			goCentered=itemLevels[currentLevel-1];
		}
		
		currentLevelName = goCentered.GetComponent<ItemLevelLogic>().GetLevelName();
		
		JSONArray json;
		TextAsset textLevel;
		// The text asset Levels/<level name> holds a JSON array of box objects; the preview uses
		// only position x and y, the two hinge angles and the scale.
		textLevel = Resources.Load<TextAsset>("Levels/"+currentLevelName);
		smoBoxPanel.Clear();
		json = JSON.Parse(textLevel.text).AsArray;
		
		foreach(JSONClass jo in json)
		{
			smoBoxPanel.AddBox(jo["positionx"].AsFloat,jo["positiony"].AsFloat,jo["hinge1Angle"].AsFloat,jo["hinge2Angle"].AsFloat,jo["scale"].AsInt);
		}
		// The preview is parented under the centered grid item.
		smoBoxPanel.SetParent(goCentered.transform);
		playButton.SetActive(true);
		

	}
	
	public void LoadCurrentLevelModel()
	{
		// Clears the boxes and cannonballs of any earlier attempt so that repeat plays don't stack
		// models.
		RemoveBoxes();
		GameObject qbox;
		JSONArray json;
		TextAsset textLevel;
		textLevel = Resources.Load<TextAsset>("Levels/"+currentLevelName);
		
		json = JSON.Parse(textLevel.text).AsArray;
		foreach(JSONClass jo in json)
		{	
			qbox = Instantiate(qboxInst) as GameObject;
			qboxes.Add(qbox);
			// ChangeSize also sets z from the size, but the full position assigned next replaces
			// it with positionz from the JSON.
			qbox.GetComponent<MainBoxDummy>().ChangeSize(jo["scale"].AsInt);
			qbox.transform.localPosition = new Vector3(jo["positionx"].AsFloat,jo["positiony"].AsFloat,jo["positionz"].AsFloat);
			qbox.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().ForceRotation(jo["hinge1Angle"].AsFloat);
			qbox.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().ForceRotation(jo["hinge2Angle"].AsFloat);
			
			qbox.GetComponent<MainBoxDummy>().ChangeTexture(
				GetMaterialUpByName(jo["material"]),
				GetMaterialLowByName(jo["material"]));
			
		}
		
		// Shifts the model so its lowest edge rests at y -7 and its leftmost box sits at x =
		// ModelDistance(), the point MoveCamera aims at.
		PlaceBoxesInGround(ModelDistance());
		
		// Activar las físicas
		foreach(GameObject qbox1 in qboxes)
		{
			
		GameObject qboxLow = qbox1.transform.FindChild("Hinge1").transform.FindChild("Triangle1").gameObject;
		GameObject qboxUp = qbox1.transform.FindChild("Hinge2").transform.FindChild("Triangle2").gameObject;
	
		qboxLow.GetComponent<Rigidbody2D>().isKinematic=false;
		// Zero gravity keeps the model halves floating in place until BoxTriangleDummy turns
		// gravity on after a hit faster than 0.05.
		qboxLow.GetComponent<Rigidbody2D>().gravityScale=0f;
		qboxLow.GetComponent<PolygonCollider2D>().isTrigger=false;
			
		qboxUp.GetComponent<Rigidbody2D>().isKinematic=false;
		qboxUp.GetComponent<Rigidbody2D>().gravityScale=0f;
		qboxUp.GetComponent<PolygonCollider2D>().isTrigger=false;
		
		}
	}
	
	void LanzaBola()
	{
		
		// play sound
		NGUITools.PlaySound(audioCannon,1f,1f);
		
		// Make a game object
		GameObject qbox;
		qbox = Instantiate(qboxInst) as GameObject;
		cannonballs.Add(qbox);
		// The fired box is size 1 and black, and each half gets durability 200 against the field
		// initializer of 20, so it outlasts impacts that break model boxes.
		qbox.GetComponent<MainBoxDummy>().ChangeSize(1);
		// put in position
		qbox.transform.localPosition = GameObject.Find("CannonPunta").transform.position;
		
		// Particulas del cannon
		GameObject particlesCannon;
		// The muzzle particles are placed at the shot's start and destroyed by ParticleQbox 1.5
		// seconds later.
		particlesCannon = Instantiate(particlesInst) as GameObject;
		
		particlesCannon.transform.localPosition = qbox.transform.localPosition;
		particlesCannon.GetComponent<ParticleSystem>().Play();
		particlesCannon.GetComponent<ParticleQbox>().PlayAndDie();
		qbox.GetComponent<MainBoxDummy>().ChangeTexture(
			GetMaterialUpByName("black"),
			GetMaterialLowByName("black"));
		
		
		GameObject qboxLow = qbox.transform.FindChild("Hinge1").transform.FindChild("Triangle1").gameObject;
		GameObject qboxUp = qbox.transform.FindChild("Hinge2").transform.FindChild("Triangle2").gameObject;
	
		qboxLow.GetComponent<Rigidbody2D>().isKinematic=false;
		qboxLow.GetComponent<PolygonCollider2D>().isTrigger=false;
		qboxLow.GetComponent<BoxTriangleDummy>().durability=200;
		
		qboxUp.GetComponent<Rigidbody2D>().isKinematic=false;
		qboxUp.GetComponent<PolygonCollider2D>().isTrigger=false;
		qboxUp.GetComponent<BoxTriangleDummy>().durability=200;
		
		float angleCannon = GameObject.Find("Cannon").transform.localEulerAngles.z;
        // The direction is (0,1500) rotated by the cannon's z angle minus 90 degrees: angle 0
        // gives (1500,0) along +x, and angle 90 gives (0,1500) straight up. Both halves get the
        // same force so they leave together.
        Vector2 vel = Quaternion.Euler (0,0,angleCannon-90) * new Vector2 (0,1500);
		qboxLow.GetComponent<Rigidbody2D>().AddForce(vel);
		qboxUp.GetComponent<Rigidbody2D>().AddForce(vel);
		cannonball = qboxLow;
	}
	
	Material GetMaterialLowByName(string name)
	{
		Material retMat = null;
		// Returns the last material in materials whose name equals name, or null if none does;
		// GetMaterialUpByName matches the same way.
		foreach(Material mat in materials)
		{
			if (mat.name == name)
			{
				retMat = mat;
			}
		}
		return retMat;
	}
	
	
	Material GetMaterialUpByName(string name)
	{
		Material retMat = null;
		foreach(Material mat in materials)
		{
			if (mat.name == name)
			{
				retMat = mat;
			}
		}
		return retMat;
	}
	
	
	
	#region Camera Move
	
	private void MoveCamera()
	{
		// The opening pan goes from the cannon at x 0 to the model over 2 seconds; its finish
		// handler pans straight back, so the player sees the target before the first shot.
		tweenCamera = Camera.main.GetComponent<TweenPosition>();
		tweenCamera.from = new Vector3(0.0f,cameraY,cameraZ);
		tweenCamera.to = new Vector3(ModelDistance(),cameraY,cameraZ);
		tweenCamera.ResetToBeginning();
		tweenCamera.duration=2.0f;
		tweenCamera.style = UITweener.Style.Once;
		// Each Move method adds its own finish handler and each handler removes itself, so only
		// the tween just started triggers it.
		tweenCamera.AddOnFinished(MoveCameraFinished);
		tweenCamera.PlayForward();
	}
	
	private void MoveCameraToModel()
	{
		tweenCamera.from = Camera.main.transform.position;
		tweenCamera.to = new Vector3(ModelDistance(),cameraY,cameraZ);
		tweenCamera.ResetToBeginning();
		// The tween starts from wherever the camera is now, so it also works right after a drag.
		tweenCamera.duration=1.6f;
		tweenCamera.style = UITweener.Style.Once;
		tweenCamera.AddOnFinished(MoveCameraToModelFinished);
		tweenCamera.PlayForward();
	}
	
	private void MoveCameraToCannon()
	{
		tweenCamera.from = Camera.main.transform.position;
		tweenCamera.to = new Vector3(0.0f,cameraY,cameraZ);
		tweenCamera.ResetToBeginning();
		// This short return trip ends in MoveCameraToCannonFinished, which arms the cannon.
		tweenCamera.duration=0.6f;
		tweenCamera.style = UITweener.Style.Once;
		tweenCamera.AddOnFinished(MoveCameraToCannonFinished);
		tweenCamera.PlayForward();
	}
	
	private int  ModelDistance()
	{
		// The model's x offset grows by 2 per level: level 1 gives 12 and level 3 gives 16.
		return 10+ currentLevel*2;
	}
	
	private void MoveCameraFinished()
	{
		// Eliminar el evento y volver a colocar la cámara
		tweenCamera.RemoveOnFinished(new EventDelegate(MoveCameraFinished));
		MoveCameraToCannon();
	}
	
	private void MoveCameraToCannonFinished()
	{
		// If the player went back to selection, or the last box broke, during the tween, the
		// cannon must not be re-armed.
		if (gameState!=GameState.SelectLevel && gameState!=GameState.Win)
		{
			gameState = GameState.Launching;
			tweenCamera.RemoveOnFinished(new EventDelegate(MoveCameraToCannonFinished));
			loosingLive = true;
		}
		else
		{
			tweenCamera.RemoveOnFinished(new EventDelegate(MoveCameraToCannonFinished));
		}
	}
	
	private void MoveCameraToModelFinished()
	{
		if (gameState != GameState.SelectLevel)
		{
			// On Win or Lose the state is kept, but the play button still appears so PlayPressed
			// can leave.
			if (gameState!=GameState.Win && gameState != GameState.Lose)
			{
		 		gameState = GameState.CanMove;
			}
			playButton.SetActive(true);
			tweenCamera.RemoveOnFinished(new EventDelegate(MoveCameraToModelFinished));
		}
		else
		{
			tweenCamera.RemoveOnFinished(new EventDelegate(MoveCameraToModelFinished));
		}
	}
	
	private void CameraFollow()
	{
		tweenCamera.from = Camera.main.transform.localPosition;
		tweenCamera.to = new Vector3(cannonball.transform.localPosition.x-4,Camera.main.transform.localPosition.y,Camera.main.transform.localPosition.z);
		tweenCamera.duration=1.0f;
		tweenCamera.style = UITweener.Style.Once;
		tweenCamera.PlayForward();
	}
	
	#endregion
	
	private void CheckCannonballStopped()
	{
		if (cannonball && cannonball.GetComponent<Rigidbody2D>().velocity==Vector2.zero)
		{
			
			
			Debug.Log("BOLA PARADA!!!!!!");
			
		}
		
	}
	
	private void RemoveBoxes()
	{
		foreach(GameObject qb in qboxes)
		{
			// Unity destroys objects at the end of the frame; the lists are cleared at once so
			// that no later loop sees them.
			Destroy(qb);
		}
		qboxes.Clear();
		
		foreach(GameObject ball in cannonballs)
		{
			Destroy(ball);
		}
		cannonballs.Clear();
	}

	public void DestroyBox(GameObject box)
	{
		// BoxTriangleDummy calls this with the box root, the grandparent of the broken half.
		NGUITools.PlaySound(audioBreak,1f,1f);
		
		GameObject breakparticle;
		breakparticle = Instantiate(particlesInst) as GameObject;
		breakparticle.transform.localPosition = box.transform.FindChild("Hinge1").transform.FindChild("Triangle1").position;
		breakparticle.GetComponent<ParticleSystem>().Play();
		breakparticle.GetComponent<ParticleQbox>().PlayAndDie();
		
		
		
		// Remove finds nothing for a fired box, so a fired box is destroyed without changing the
		// win count; any break, including a fired box's, clears loosingLive.
		qboxes.Remove(box);
		Destroy(box);
		loosingLive=false;
		// No award once the attempt is won, lost or left, if another box breaks after that.
		if (qboxes.Count==0 && gameState != GameState.Win && gameState != GameState.Lose && gameState != GameState.SelectLevel)
		{
			gameState=GameState.Win;
			PrepareWinLoosePanel(Localization.Get("LEVEL_CLEAR"));
			// Stars keep the most lives left in a win, 1 to 3, stored at index currentLevel-1.
			LevelData.stars[currentLevel-1]=Mathf.Max(LevelData.stars[currentLevel-1],lives);
			itemLevels[currentLevel-1].GetComponent<ItemLevelLogic>().SetGoldenQBox(LevelData.stars[currentLevel-1]);
			// Only a win of the highest unlocked level unlocks the next one.
			if (currentLevel==LevelData.currentLevel)
				LevelData.currentLevel++;
			// Saves after both the stars and the unlocked level have been updated.
			LevelData.Save();
			music.GetComponent<AudioSource>().Stop();
			NGUITools.PlaySound(audioWin,1f,1f);
		}
	}
	
	/// <summary>
	/// minY and minX start above any edge, so the lowest edge and the leftmost box are found
	/// whatever their sign.
	/// </summary>
	private void PlaceBoxesInGround(float distanceX)
	{
		float minY =float.MaxValue;
		float minX =float.MaxValue;
		float thisY=0.0f;
		
		foreach(GameObject box in qboxes)
		{
			// The lowest point comes from both halves' collider bounds on every box, while the
			// leftmost box is judged by its position, not its collider.
			thisY = box.transform.FindChild("Hinge1").transform.FindChild("Triangle1").gameObject.GetComponent<PolygonCollider2D>().bounds.min.y;
			if (thisY< minY)
			{
				minY= thisY;
			}
			thisY = box.transform.FindChild("Hinge2").transform.FindChild("Triangle2").gameObject.GetComponent<PolygonCollider2D>().bounds.min.y;
			
			if (thisY<minY)
			{
				minY=thisY;
			}
			
			if (box.transform.localPosition.x<minX)
			{
				minX = box.transform.localPosition.x;
			}
		}
		
		// Example: a lowest edge at -3.5 and a leftmost box at x 2, with distanceX 16, give diffY
		// -3.5 and diffX 14.
		float diffY = -7-minY;
		float diffX = distanceX-minX;
		
		
		// One shift applied to every box keeps their layout relative to each other.
		foreach(GameObject box in qboxes)
		{
			box.transform.localPosition = new Vector3(box.transform.localPosition.x+diffX,box.transform.localPosition.y+diffY,box.transform.localPosition.z);
		}
	}
}
