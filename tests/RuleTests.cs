/*
 * Checks single rules directly: hinge easing, position snapping, level data versions, box size
 * wrapping, the play-area check and spot matching by angle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
	[Fact]
	public void HingeEasesToTheNearest45Degrees()
	{
		GameObject go = new GameObject("Hinge1");
		Hinge hinge = go.AddComponent<Hinge>();
		go.transform.localEulerAngles = new Vector3(0, 0, 100);
		hinge.FixRotation();
		Engine.Frames(30);
		// 100 eases to the nearest multiple of 45, which is 90. Two NextRotation calls then add 45
		// twice, giving 180.
		Assert.Equal(90f, go.transform.localEulerAngles.z, 2);
		hinge.NextRotation(true);
		hinge.NextRotation(true);
		Engine.Frames(30);
		Assert.Equal(180f, go.transform.localEulerAngles.z, 2);
	}

	[Fact]
	public void PositionsSnapToTenths()
	{
		// Each axis rounds to one decimal: 1.27 to 1.3, -0.24 to -0.2, 0.04 to 0.
		Assert.Equal(new Vector3(1.3f, -0.2f, 0f), Utils.NormalizePositionFifths(new Vector3(1.27f, -0.24f, 0.04f)));
	}
}

public class DataAndBoxRuleTests
{
	[Fact]
	public void LevelDataOfAnotherVersionIsOverwrittenAndItsOwnIsRead()
	{
		Play.Start("Menu");
		string path = System.IO.Path.Combine(Play.Data, "LevelData.dat");
		System.IO.File.WriteAllText(path, "{\"version\":2, \"currentLevel\":5, \"level1\":3}");
		// A file with version 2 is replaced by defaults written with version 1. A version 1 file
		// is read as is, with unset stars staying 0.
		LevelData.Load();
		Assert.Equal(1, LevelData.currentLevel);
		Assert.Equal(1, SimpleJSON.JSON.Parse(System.IO.File.ReadAllText(path))["version"].AsInt);
		System.IO.File.WriteAllText(path, "{\"version\":1, \"currentLevel\":5, \"level1\":3}");
		LevelData.Load();
		Assert.Equal((5, 3, 0), (LevelData.currentLevel, LevelData.stars[0], LevelData.stars[1]));
	}

	[Fact]
	public void BoxSizesWrapToZeroAndSetTheDepth()
	{
		Play.Start("Editor");
		Play.Run("call GameLogic GameEditorLogic OpenModel Tower", "frames 1");
		MainBox box = Player.Find("qBox(Clone)").GetComponent<MainBox>();
		box.ChangeSize(3);
		Assert.Equal(-0.3f, box.transform.localPosition.z, 3);
		// With no argument, size 3 wraps to 0 and scale 0.99. An out-of-range size of 7 also gives
		// 0.
		box.ChangeSize();
		Assert.Equal((0, 0.99f), (box.GetSize(), box.transform.localScale.x));
		box.ChangeSize(7);
		Assert.Equal(0, box.GetSize());
	}

	[Fact]
	public void TheWholeSceneCheckRemovesOnlyBoxesOutsideThePlayArea()
	{
		Play.Start("Editor");
		Play.Run("call GameLogic GameEditorLogic OpenModel Tower", "frames 1");
		GameEditorLogic logic = Play.Get<GameEditorLogic>("GameLogic");
		Player.Find("qBox(Clone)").transform.position = new Vector3(20, 0, 0);
		Assert.False(logic.CheckBoxInPlayArea());
		// The out-of-area box is only gone after a frame, and the check then passes with two boxes
		// left.
		Engine.Frame();
		Assert.Equal(2, Play.Boxes().Length);
		Assert.True(logic.CheckBoxInPlayArea());
	}

	[Fact]
	public void APieceWithOtherAnglesDoesNotTakeASpot()
	{
		Play.Start("PuzzleQBoxScene");
		Play.Run("call GridLevel UICenterOnChild CenterOn ItemLevel(Clone)#0", "call PuzzleQBoxLogic PuzzleQBoxLogic PlayPressed", "frames 1");
		// Dropped near a spot at about (-1.497, -0.495), a piece with different angles snaps to x
		// -2 without taking the spot, so the counter stays 2.
		Play.Run("mouse 900 300", "down", "send ItemTexture(Clone)#1 OnPress true", "frames 15", "mouse 397 346", "frames 1", "up", "frames 1");
		Assert.Equal("2", Play.Get<UILabel>("Count").text);
		Assert.Equal(-2f, Player.Find("qBox(Clone)").transform.position.x, 3);
	}
}
