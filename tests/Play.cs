using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Starts a scene as the player does, in a fresh data folder, and runs the player's commands.</summary>
public static class Play
{
	public static string Data;

	public static void Start(string scene)
	{
		Scenes.Register();
		Data = Directory.CreateTempSubdirectory("qbox").FullName;
		Application.persistentDataPath = Data;
		Utils.cachedJSONScene = string.Empty;
		LevelData.currentLevel = PuzzleData.currentLevel = 1;
		Array.Clear(LevelData.stars);
		Array.Clear(PuzzleData.stars);
		WebCamTexture.source = null;
		Localization.language = "English";
		Assert.True(Engine.LoadScene(scene));
		Engine.Frames(2);
	}

	public static string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines)
			Player.Execute(line, output);
		return output.ToString();
	}

	public static T Get<T>(string path) { return Player.Find(path).GetComponent<T>(); }

	/// <summary>The qBoxes in the scene, in the order they were made.</summary>
	public static GameObject[] Boxes() { return Engine.Roots.Where(o => o.name == "qBox(Clone)").ToArray(); }
}
