/*
 * Runs the puzzle game's level selection and play through a small state machine. The level grid is
 * built from PuzzleData, and centring a level loads its JSON boxes into two preview panels. Play
 * opens the level in GamePuzzleLogic with three lives. DidIWon or AskForHelp then end the round on
 * a win or when help runs out. Results update the stored stars and unlocked level through
 * PuzzleData, and the Play button on the result panel returns to selection.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class PuzzleQBoxLogic : MonoBehaviour {    
    enum GameState { SelectLevel, Playing, Win, Lose, Result };
    GameState gameState;

    // GUI
    int currentLevel;
    GameObject goPanel, winLoosePanel, music, playButton;
    SmoBoxPanel smoBoxPanel, smoBoxObjective;
    GameObject uiMain;
    GamePuzzleLogic gamePuzzleLogic;
    public GameObject itemLevelInst;
    List<GameObject> itemLevels = new List<GameObject>();
    string currentLevelName;
    int _lives;
    public AudioClip audioWin, audioLoose;

    /// <summary>
    /// The setter refreshes the three gold icons only when the value changes. Example: setting 2
    /// shows gold on Live1 and Live2 and hides it on Live3; at -1 all three are hidden.
    /// </summary>
    int lives
    {
        get
        {
            return _lives;
        }

        set
        {
            if (value != _lives)
            {
                _lives = value;
                GameObject.Find("Live1").transform.FindChild("Gold").gameObject.SetActive(lives > 0);
                GameObject.Find("Live2").transform.FindChild("Gold").gameObject.SetActive(lives > 1);
                GameObject.Find("Live3").transform.FindChild("Gold").gameObject.SetActive(lives > 2);
            }
        }
    }


	// Use this for initialization
    void Start()
    {
    
        gameState = GameState.SelectLevel;

        // juego...
        InitGridLevels();

        // gui
        goPanel = GameObject.Find("Panel");
        // These lookups are by scene object name, so each named object must exist when Start runs.
        uiMain = GameObject.Find("UIMain");
        winLoosePanel = GameObject.Find("WinPanel");
        music = GameObject.Find("Music");
        playButton = GameObject.Find("PlayButton");
        smoBoxPanel = GameObject.Find("SmoBoxPanel").GetComponent<SmoBoxPanel>();
        smoBoxObjective = GameObject.Find("SmoBoxObjective").GetComponent<SmoBoxPanel>();
        gamePuzzleLogic = GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>();
        playButton.SetActive(false);

        PrepareSelection();
    }

    /// <summary>
    /// From selection this leaves for the MenuGames scene. From any other state it tears down the
    /// boxes, music and grid items and shows the level panel again.
    /// </summary>
    public void GoBack()
    {
        switch (gameState)
        {
            case GameState.SelectLevel:
                Application.LoadLevel("MenuGames");
                break;
            default:
               
                gamePuzzleLogic.RemoveBoxes();
                music.GetComponent<AudioSource>().Stop();
                VaciaItems();
                gameState = GameState.SelectLevel;

                uiMain.SetActive(false);
                goPanel.SetActive(true);
                
           
                gamePuzzleLogic.ResetPlayAreaSize();

                break;
        }
    }

    /// <summary>
    /// Every child of the Grid object is detached from the UIGrid and destroyed, and the grid is
    /// flagged to reposition.
    /// </summary>
    private void VaciaItems()
    {
        UIGrid grid = GameObject.Find("Grid").GetComponent<UIGrid>();

        foreach (Transform child in grid.GetChildList())
        {
            grid.RemoveChild(child);
            Destroy(child.gameObject);
            grid.repositionNow = true;
        }
    }

    /// <summary>
    /// A press during play does nothing. The first check switches to Playing, so the second check
    /// cannot also fire on the same press.
    /// </summary>
    public void PlayPressed()
    {
        Debug.Log("ESTADO::::::: " + gameState);
        if (gameState == GameState.SelectLevel)
        {
            PreparePlayArea();
            gameState = GameState.Playing;
        }

        if (gameState == GameState.Win || gameState == GameState.Lose)
        {
            gameState = GameState.SelectLevel;
            PrepareSelection();
        }
      
    }

    void PrepareSelection()
    {
        uiMain.SetActive(false);
        music.GetComponent<AudioSource>().Stop();
        goPanel.transform.localPosition = Vector3.zero;
        goPanel.SetActive(true);
        winLoosePanel.SetActive(false);
        playButton.SetActive(false);
    }

    /// <summary>
    /// Lives are reset to 3 before the level named by the last centred item is opened for play.
    /// </summary>
    void PreparePlayArea()
    {        
        music.GetComponent<AudioSource>().Play();
        uiMain.SetActive(true);       
        goPanel.SetActive(false);
        lives = 3;
        LoadCurrentLevelModel();
        playButton.SetActive(false);
        gamePuzzleLogic.OpenModel(currentLevelName, false);
    }

    void QuitPlayArea()
    {
        uiMain.SetActive(false);
        gamePuzzleLogic.RemoveBoxes();
        gamePuzzleLogic.ResetPlayAreaSize();
        
    }

    /// <summary>
    /// Clears the grid, hides the play area and shows the message. The Play button is re-enabled so
    /// PlayPressed can return to selection.
    /// </summary>
    void PrepareWinLoosePanel(string message)
    {
        VaciaItems();
       
        playButton.SetActive(true);
        QuitPlayArea();        
        winLoosePanel.SetActive(true);
        winLoosePanel.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = message;
    }

    /// <summary>
    /// Builds one item per level in PuzzleData order, with level numbers starting at 1 and the
    /// stored star count at the same index.
    /// </summary>
    void InitGridLevels()
    {
        UIGrid grid = GameObject.Find("GridLevel").GetComponent<UIGrid>();
		GameObject goUIGridLevel = GameObject.Find("GridLevel");
		goUIGridLevel.GetComponent<UICenterOnChild>().onCenter=new UICenterOnChild.OnCenterCallback(OnCenterCallback);
        GameObject go;
        PuzzleData.Load();
        for (int i = 0; i < PuzzleData.names.Length; i++)
        {
           
            go = (GameObject)Instantiate(itemLevelInst);
            itemLevels.Add(go);
            go.transform.parent = goUIGridLevel.transform;
            go.GetComponent<ItemLevelLogic>().SetLevelNumber(i + 1);
            go.GetComponent<ItemLevelLogic>().SetGoldenQBox(PuzzleData.stars[i]);
            go.GetComponent<ItemLevelLogic>().SetLevelName(PuzzleData.names[i]);
            go.transform.localScale = Vector3.one;               
            grid.Reposition();           
        }       
    }

	/// <summary>
	/// Centring a level above PuzzleData.currentLevel is clamped to that level, and the scroll view
	/// is re-centred on it. This is why currentLevel is treated as the highest unlocked level,
	/// counted from 1.
	/// </summary>
	public void OnCenterCallback(GameObject goCentered)
    {
		goCentered.GetComponent<ItemLevelLogic>().SetCurrent();

		currentLevel = goCentered.GetComponent<ItemLevelLogic>().GetLevel();
        if (currentLevel > PuzzleData.currentLevel)
        {          

            currentLevel = PuzzleData.currentLevel;            

            GameObject goScroll = goPanel.transform.FindChild("LevelPanel").FindChild("Scroll View").gameObject;           
            goScroll.GetComponent<UIScrollView>().centerOnChild.CenterOn(itemLevels[currentLevel -1].transform);
            goCentered =itemLevels[currentLevel -1];
        }
                   
        
        currentLevelName = goCentered.GetComponent<ItemLevelLogic>().GetLevelName();

        // The level file is a JSON array in Resources/Puzzles. Each node adds the same box to both
        // the preview panel and the objective panel.
        TextAsset textLevel = Resources.Load<TextAsset>("Puzzles/" + currentLevelName);
        smoBoxPanel.Clear();
        smoBoxObjective.Clear();
        JSONArray nodes = JSON.Parse(textLevel.text).AsArray;
        foreach (JSONClass node in nodes)
        {           
            smoBoxPanel.AddBox(node["positionx"].AsFloat, node["positiony"].AsFloat, node["hinge1Angle"].AsFloat, node["hinge2Angle"].AsFloat, node["scale"].AsInt );
            smoBoxObjective.AddBox(node["positionx"].AsFloat, node["positiony"].AsFloat, node["hinge1Angle"].AsFloat, node["hinge2Angle"].AsFloat, node["scale"].AsInt);

        }

		smoBoxPanel.SetParent(goCentered.transform);
        playButton.SetActive(true);


    }

    public void LoadCurrentLevelModel()
    {
        

    }

    /// <summary>
    /// Each request costs one life and adds a helper box. Going from 3 lives, three requests leave
    /// 0. The fourth request reaches -1 and ends the round as a loss.
    /// </summary>
    public void AskForHelp()
    {
        lives--;
        if (lives == -1)
        {
            gameState = GameState.Lose;

            PrepareWinLoosePanel(Localization.Get("LEVEL_FAIL"));
            music.GetComponent<AudioSource>().Stop();
            NGUITools.PlaySound(audioLoose);           
           
        }
        else
        {
            gamePuzzleLogic.AddBoxToHelp();
        }

    }

    /// <summary>
    /// The state check means a second call with zero boxes after a win does not award stars or
    /// unlock a level again.
    /// </summary>
    public void DidIWon(int boxesLeft)
    {
        if (boxesLeft == 0 && gameState != GameState.Win)
        {
            gameState = GameState.Win;
            PrepareWinLoosePanel(Localization.Get("LEVEL_CLEAR"));
            // The stars saved are the most lives left in a win, 0 to 3.
            PuzzleData.stars[currentLevel - 1] = Mathf.Max(PuzzleData.stars[currentLevel - 1], lives);
            itemLevels[currentLevel - 1].GetComponent<ItemLevelLogic>().SetGoldenQBox(PuzzleData.stars[currentLevel - 1]);
            // Only a win of the highest unlocked level unlocks the next one.
            if (currentLevel == PuzzleData.currentLevel)
                PuzzleData.currentLevel++;
            PuzzleData.Save();
            music.GetComponent<AudioSource>().Stop();
            NGUITools.PlaySound(audioWin);
          
        }
    }


  
}
