/*
 * Loads each scene, runs 120 frames, and checks that it is still loaded and that its list has the
 * expected child count, or the number of roots when no list is named.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
	[Theory]
	[InlineData("Menu", null, 0)]
	[InlineData("MenuGames", "Panel", 3)]
	[InlineData("Credits", "Credits", 9)]
	[InlineData("Editor", "GridSP", 4)]
	[InlineData("Capture", "UI Root", 9)]
	[InlineData("AngryQBox", "Grid", 13)]
	[InlineData("PuzzleQBoxScene", "GridLevel", 10)]
	public void EachSceneStartsAndRunsTwoSeconds(string scene, string list, int count)
	{
		Play.Start(scene);
		Engine.Frames(120);
		Assert.Equal(scene, Application.loadedLevelName);
		Assert.Equal(count, list == null ? Engine.Roots.Count() : Player.Find(list).transform.childCount);
	}
}
