/*
 * Drives the cannon scene "AngryQBox" and the "MenuGames" scene through Play.Run text commands and
 * checks what they leave behind. The checks cover scene objects, UI labels and sprites, camera
 * position, and the JSON save file LevelData.dat. The static helpers wrap the common steps and
 * each adds the frames the step needs. Centre a level item, press play, aim, then fire is the
 * order every level test follows, and StartLevel1 bundles the first three.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The cannon game and the games menu.</summary>
public class CannonTests
{
	/// <summary>
	/// The "#n" suffix picks the n-th "ItemLevel(Clone)" from zero, so #12 is the item labelled
	/// "Level 13". One frame lets the centring take effect.
	/// </summary>
	static void Center(int item) { Play.Run("call Grid UICenterOnChild CenterOn ItemLevel(Clone)#" + item, "frames 1"); }
	static void PressPlay(int frames) { Play.Run("call GameLogic AngryQBoxLogic PlayPressed", "frames " + frames); }
	/// <summary>
	/// Mouse down for one frame, then release; the trailing frames give the shot time to fly and
	/// hit.
	/// </summary>
	static void Fire(int frames) { Play.Run("down", "frames 1", "up", "frames " + frames); }
	/// <summary>
	/// Sets only the z angle in degrees, since the cannon turns in the 2D plane: 60 aims up and to
	/// the right, 170 aims nearly straight back.
	/// </summary>
	static void Aim(float angle) { Player.Find("Cannon").transform.localEulerAngles = new Vector3(0, 0, angle); }
	static float CameraX() { return Player.Find("Main Camera").transform.position.x; }
	static bool Gold(string path) { return Player.Find(path + "/Gold").activeSelf; }
	/// <summary>
	/// The save is read fresh from disk each time, so a check sees what the game actually wrote,
	/// not what it holds in memory.
	/// </summary>
	static SimpleJSON.JSONNode Saved() { return SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(Play.Data, "LevelData.dat"))); }

	/// <summary>Breaks level 1's two boxes, the first made, as a hard hit does.</summary>
	static void BreakTargets()
	{
		// The two boxes are broken through the game logic's own DestroyBox; the frame after lets
		// the pending destruction and its win or loss checks run.
		foreach (GameObject box in Play.Boxes().Take(2).ToList())
			Play.Get<AngryQBoxLogic>("GameLogic").DestroyBox(box);
		Play.Run("frames 1");
	}

	static void StartLevel1()
	{
		Play.Start("AngryQBox");
		Center(0);
		// 170 frames gives the camera pan time to finish: after 60 frames the camera is still
		// between x 4 and 8, and after 170 it is back at 0.
		PressPlay(170);
	}

	[Fact]
	public void TheListPreviewsAndALockedLevelSnapsBack()
	{
		Play.Start("AngryQBox");
		Assert.Equal("Level 13", Play.Get<UILabel>("ItemLevel(Clone)#12/LevelNumber").text);
		Assert.Equal("Plane", Play.Get<UILabel>("ItemLevel(Clone)#12/LevelName").text);
		Assert.False(Play.Get<UISprite>("ItemLevel(Clone)#0/GoldZone/GoldBox1/Gold").enabled);
		Assert.False(Player.Find("PlayButton").activeSelf);
		Center(5);
		// Centring item 5 moves the preview panel under that item, which is "Cake".
		Assert.Equal("ItemLevel(Clone)", Player.Find("SmoBoxPanel").transform.parent.name);
		Assert.Equal("Cake", Player.Find("SmoBoxPanel").transform.parent.FindChild("LevelName").GetComponent<UILabel>().text);
		Assert.Equal(2, Player.Find("SmoBoxPanel").transform.childCount);
		Assert.Equal(1f, Play.Get<UIPanel>("ItemLevel(Clone)#0/GoldZone").alpha);
		Assert.True(Player.Find("PlayButton").activeSelf);
	}

	[Fact]
	public void PlayPutsTheModelOnTheGroundPansAndArms()
	{
		Play.Start("AngryQBox");
		Center(0);
		PressPlay(60);
		Assert.InRange(CameraX(), 4f, 8f);
		Play.Run("frames 110");
		Assert.Equal(0f, CameraX(), 3);
		Assert.Equal(12f, Play.Boxes().Min(b => b.transform.position.x), 3);
		Assert.Equal(-7f, Play.Boxes().Min(b => b.transform.FindChild("Hinge1").FindChild("Triangle1").GetComponent<PolygonCollider2D>().bounds.min.y), 3);
		Assert.True(Gold("Live1") && Gold("Live2") && Gold("Live3"));
		Assert.False(Player.Find("Panel").activeSelf);
		Fire(1);
		// Two target boxes plus the new shot make three.
		Assert.Equal(3, Play.Boxes().Length);
	}

	[Fact]
	public void AShotLeavesTheMuzzleAlongTheCannonAndTheCameraFollowsThenDrags()
	{
		StartLevel1();
		Aim(60);
		Fire(0);
		GameObject shot = Play.Boxes().Last();
		Assert.Equal("black", shot.GetComponent<MainBoxDummy>().transform.FindChild("Hinge1").FindChild("Triangle1").renderer.sharedMaterial.name);
		Vector2 velocity = shot.transform.FindChild("Hinge1").FindChild("Triangle1").rigidbody2D.velocity;
		// The shot's velocity direction, atan2(y, x) in degrees, must match the 60 degree aim to
		// the nearest degree.
		Assert.Equal(60f, Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg, 0);
		Play.Run("frames 100");
		Assert.Equal(12f, CameraX(), 3);
		// Each drag moves the mouse 1000 pixels to the right while pressed; three of them take the
		// camera from 12 to -10.
		for (int drag = 0; drag < 3; drag++)
			Play.Run("mouse 0 400", "down", "frames 1", "mouse 1000 400", "frames 1", "up", "frames 1");
		Assert.Equal(-10f, CameraX(), 3);
	}

	[Fact]
	public void FastHitsBreakEveryBoxAndWinSavesStarsAndUnlocks()
	{
		StartLevel1();
		// At the default aim a fast hit breaks both targets, leaving only the shot.
		Fire(40);
		Assert.Single(Play.Boxes());
		Assert.True(Player.Find("ParticleQbox(Clone)"));
		Assert.Equal("Level clear!", Play.Get<UILabel>("WinPanel/Label").text);
		Assert.Equal(3, Saved()["level1"].AsInt);
		Assert.Equal(2, Saved()["currentLevel"].AsInt);
		Assert.True(Play.Get<UISprite>("ItemLevel(Clone)#0/GoldZone/GoldBox3/Gold").enabled);
		Play.Run("frames 100");
		PressPlay(1);
		Assert.True(Player.Find("Panel").activeSelf);
		// Won again with a life less, level 1 keeps its three stars and unlocks no more.
		Center(0);
		PressPlay(170);
		// Aiming at 170 misses and costs a life; the next shot at 5 wins with Live3 gone.
		Aim(170);
		Fire(100);
		PressPlay(40);
		Aim(5);
		Fire(40);
		Assert.True(Player.Find("WinPanel").activeSelf && !Gold("Live3"));
		Assert.Equal(3, Saved()["level1"].AsInt);
		Assert.Equal(2, Saved()["currentLevel"].AsInt);
		Assert.True(Play.Get<UISprite>("ItemLevel(Clone)#0/GoldZone/GoldBox3/Gold").enabled);
	}

	[Fact]
	public void TheLastBoxBreakingAsTheCameraReturnsKeepsTheWin()
	{
		StartLevel1();
		Aim(170);
		Fire(100);
		PressPlay(1);
		BreakTargets();
		Play.Run("frames 40");
		Fire(1);
		Assert.Single(Play.Boxes());
		Assert.True(Player.Find("WinPanel").activeSelf);
	}

	[Fact]
	public void AShotThatBreaksNothingCostsALifeAndThreeLose()
	{
		StartLevel1();
		Aim(170);
		for (int shot = 1; shot <= 3; shot++)
		{
			Fire(100);
			PressPlay(40);
			// Live2 is still lit only after the first miss; after the second and third misses it
			// is off.
			Assert.Equal(shot < 2, Gold("Live2"));
		}
		Assert.Equal("You lost!", Play.Get<UILabel>("WinPanel/Label").text);
		Assert.False(Gold("Live1"));
		// Boxes that break after the loss win nothing.
		BreakTargets();
		Assert.Equal("You lost!", Play.Get<UILabel>("WinPanel/Label").text);
		// The loss must not move currentLevel past 1.
		Assert.Equal(1, LevelData.currentLevel);
	}

	[Fact]
	public void GoBackGoesFromPlayToTheListAndFromTheListToTheMenu()
	{
		StartLevel1();
		Play.Run("call GameLogic AngryQBoxLogic GoBack", "frames 1");
		Assert.True(Player.Find("Panel").activeSelf);
		Assert.False(Gold("Live1"));
		BreakTargets();
		Assert.False(Player.Find("WinPanel").activeSelf);
		Assert.Equal(1, LevelData.currentLevel);
		Play.Run("call GameLogic AngryQBoxLogic GoBack", "frames 1");
		Assert.Equal("MenuGames", Application.loadedLevelName);
	}

	[Theory]
	[InlineData("call MenuGamesLogic MenuGamesLogic GotoAngryQBox", "AngryQBox")]
	[InlineData("call MenuGamesLogic MenuGamesLogic GotoPuzzleQBox", "PuzzleQBoxScene")]
	[InlineData("call MenuGamesLogic MenuGamesLogic GotoMenu", "Menu")]
	[InlineData("key Escape down", "Menu")]
	public void TheGamesMenuLeadsToEachGameAndBack(string command, string scene)
	{
		Play.Start("MenuGames");
		// The Escape release runs for every row, but only the last row presses the key.
		Play.Run(command, "frames 1", "key Escape up");
		Assert.Equal(scene, Application.loadedLevelName);
	}
}
