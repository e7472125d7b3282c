/*
 * Plays puzzle levels by moving the pointer, holding list items and calling logic methods, then
 * checks the remaining-spot counter, the piece list, wins, losses and saved stars. Also checks the
 * credits scene. StartLevel centres a list item and presses play, and Drop turns a world point
 * into screen pixels around the screen centre (512, 384).
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The puzzle and the credits. Level 1's two spots are at (-1.995, 0) and (-0.995, 0).</summary>
public class PuzzleTests
{
	/// <summary>
	/// Count shows the number of spots still empty.
	/// </summary>
	static string Count() { return Play.Get<UILabel>("Count").text; }
	static int Pieces() { return Player.Find("UI Root/UIMain/Scroll View/Grid").GetComponent<UIGrid>().GetChildList().Count; }
	/// <summary>
	/// Rounds to three decimals so exact Vector2 equality works on snapped positions.
	/// </summary>
	static Vector2 At() { Vector3 p = Play.Boxes()[0].transform.position; return new Vector2(Mathf.Round(p.x * 1000) / 1000, Mathf.Round(p.y * 1000) / 1000); }

	static void StartLevel(int item)
	{
		Play.Start("PuzzleQBoxScene");
		// Setting level 10 after Start makes later items playable.
		PuzzleData.currentLevel = 10;
		Play.Run("call GridLevel UICenterOnChild CenterOn ItemLevel(Clone)#" + item, "call PuzzleQBoxLogic PuzzleQBoxLogic PlayPressed", "frames 1");
	}

	/// <summary>Holds the first piece of the list and lets it go with the pointer at that world point.</summary>
	static void Drop(float x, float y)
	{
		// Example: Drop(-0.4, -0.4) moves the pointer to (481.28, 353.28). The item is held for 15
		// frames so the hold turns into a drag instead of a tap.
		Play.Run("mouse 900 300", "down", "send ItemTexture(Clone)#0 OnPress true", "frames 15", "mouse " + (512 + x * 76.8f) + " " + (384 + y * 76.8f), "frames 1", "up", "frames 1", "send ItemTexture(Clone)#0 OnPress false", "frames 1");
	}

	[Fact]
	public void TheListPreviewsWithItsObjectiveAndLocks()
	{
		Play.Start("PuzzleQBoxScene");
		Assert.Equal("level10", Play.Get<UILabel>("ItemLevel(Clone)#9/LevelName").text);
		Play.Run("call GridLevel UICenterOnChild CenterOn ItemLevel(Clone)#7", "frames 1");
		// The preview for centred item #7 shows "level1" and a two-spot objective.
		Assert.Equal("level1", Player.Find("SmoBoxPanel").transform.parent.FindChild("LevelName").GetComponent<UILabel>().text);
		Assert.Equal(2, Player.Find("SmoBoxObjective").transform.childCount);
		Assert.True(Player.Find("PlayButton").activeSelf);
	}

	[Fact]
	public void PlayListsThePiecesSizesTheAreaAndCountsTheSpots()
	{
		StartLevel(0);
		Assert.Equal(2, Pieces());
		Assert.Equal("2", Count());
		// The play area is scaled to 2.98 for this level.
		Assert.Equal(2.98f, Player.Find("PlayArea").transform.localScale.x, 3);
		Assert.Empty(Play.Boxes());
	}

	[Fact]
	public void APieceFollowsSnapsReturnsAndRedrags()
	{
		StartLevel(0);
		// With no piece in hand the add button changes nothing.
		Play.Run("call GamePuzzleLogic GamePuzzleLogic AddBoxPressed", "frames 1");
		// A drop at (3, 3) is too far from any spot, so the piece returns to the list.
		Drop(3, 3);
		Assert.Equal(2, Pieces());
		Assert.Empty(Play.Boxes());
		Drop(-0.4f, -0.4f);
		Assert.Equal(new Vector2(-0.995f, 0), At());
		Assert.Equal("1", Count());
		Assert.Equal(1, Pieces());
		string move = "qBox(Clone)/Hinge1/Triangle1/Move1Collider";
		// Dragging 23 px, about 0.3 units, puts the piece near -0.6955 while held. Releasing snaps
		// it back to its spot and the counter stays 1.
		Play.Run("mouse 474 346", "send " + move + " OnMouseDown", "mouse 497 346", "send " + move + " OnMouseDrag", "frames 1");
		Assert.InRange(At().x, -0.75f, -0.65f);
		Play.Run("send " + move + " OnMouseUp", "frames 1");
		Assert.Equal(new Vector2(-0.995f, 0), At());
		Assert.Equal("1", Count());
	}

	[Fact]
	public void AllFilledWinsSavesStarsAndUnlocks()
	{
		StartLevel(0);
		// Lowering the current level to 1 makes this win unlock level 2 and write the stars to
		// PuzzleData.dat.
		PuzzleData.currentLevel = 1;
		Drop(-1.4f, -0.4f);
		Drop(-0.4f, -0.4f);
		Assert.Equal("0", Count());
		Assert.Equal("¡Nivel superado!", Play.Get<UILabel>("WinPanel/Label").text);
		SimpleJSON.JSONNode saved = SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(Play.Data, "PuzzleData.dat")));
		Assert.Equal(3, saved["level1"].AsInt);
		Assert.Equal(2, saved["currentLevel"].AsInt);
		Assert.True(Play.Get<UISprite>("ItemLevel(Clone)#0/GoldZone/GoldBox3/Gold").enabled);
		// Winning level 1 again unlocks no more.
		Play.Run("call PuzzleQBoxLogic PuzzleQBoxLogic PlayPressed", "call GridLevel UICenterOnChild CenterOn ItemLevel(Clone)#0", "call PuzzleQBoxLogic PuzzleQBoxLogic PlayPressed", "frames 1");
		// Filling level 1 again shows the win panel but leaves the current level at 2.
		Drop(-1.4f, -0.4f);
		Drop(-0.4f, -0.4f);
		Assert.True(Player.Find("WinPanel").activeSelf);
		Assert.Equal(2, PuzzleData.currentLevel);
	}

	[Fact]
	public void HelpPlacesAPieceForALifeAndPastZeroLoses()
	{
		StartLevel(5);
		// Each help request fills one spot, removes one piece and costs a life. The fourth request
		// in a row goes past zero lives and loses.
		Play.Run("call PuzzleQBoxLogic PuzzleQBoxLogic AskForHelp", "frames 1");
		Assert.Equal("3", Count());
		Assert.Equal(3, Pieces());
		Assert.False(Player.Find("Live3/Gold").activeSelf);
		Play.Run("call PuzzleQBoxLogic PuzzleQBoxLogic AskForHelp", "call PuzzleQBoxLogic PuzzleQBoxLogic AskForHelp", "frames 1");
		Assert.Equal("1", Count());
		Play.Run("call PuzzleQBoxLogic PuzzleQBoxLogic AskForHelp", "frames 1");
		Assert.Equal("¡Has perdido!", Play.Get<UILabel>("WinPanel/Label").text);
		Assert.True(Player.Find("WinPanel").activeSelf);
	}

	[Fact]
	public void HelpShowsThePanelGoBackLeavesAndTheAreaTaps()
	{
		StartLevel(0);
		// Send returns true, so the play area handles a press here.
		Assert.True(Engine.Send(Player.Find("PlayArea"), "OnMouseDown", null));
		Play.Run("call GamePuzzleLogic GamePuzzleLogic HideHelp", "frames 40");
		Assert.False(Player.Find("UIHelp").activeSelf);
		Assert.Equal(-409f, Play.Get<UISprite>("UIMain").leftAnchor.absolute);
		// The first GoBack returns to the level panel and empties the piece list. The second loads
		// MenuGames.
		Play.Run("call PuzzleQBoxLogic PuzzleQBoxLogic GoBack", "frames 1");
		Assert.True(Player.Find("Panel").activeSelf);
		Assert.Equal(0, Pieces());
		Play.Run("call PuzzleQBoxLogic PuzzleQBoxLogic GoBack", "frames 1");
		Assert.Equal("MenuGames", Application.loadedLevelName);
	}

	[Fact]
	public void CreditsScrollAndLoopAndAClickLeaves()
	{
		Play.Start("Credits");
		UILabel title = Play.Get<UILabel>("line_3");
		Assert.Equal(("Design and code", 28), (title.text, title.fontSize));
		Assert.Equal(new Color(1, 200 / 255f, 0), title.color);
		Transform credits = Player.Find("Credits").transform;
		float y = credits.localPosition.y;
		Play.Run("frames 60");
		// The credits rise 100 units in 60 frames. By 600 frames later they have looped back below
		// that height.
		Assert.Equal(y + 100, credits.localPosition.y, 1);
		Play.Run("frames 600");
		Assert.True(credits.localPosition.y < y + 100);
		// Any press leaves for the menu.
		Play.Run("down", "frames 1");
		Assert.Equal("Menu", Application.loadedLevelName);
	}
}
