/*
 * Keeps per-level star counts and the current level in static fields and stores them as JSON in a
 * file under the persistent data path. getJSON builds the object that Save writes, and Load reads
 * it back. If the file is missing or its version differs, Load writes the in-memory values to the
 * file instead.
 */
using UnityEngine;
using SimpleJSON;

using System.IO;

[System.Serializable]
public static class LevelData {

	public static int currentLevel = 1;
	/// <summary>
	/// Sized to match the 13 entries of names, since getJSON and Load index stars by each name's
	/// position.
	/// </summary>
	public static int[] stars = new int[13];
	public static string[] names = {"Cake","Flag","Tree","Parachute","Dragon","Elephant","Cow","Man","Monster","Comet","Ship","Fish","Plane"};
	
	private static string filename = "LevelData.dat";
	private static int version = 1;
	
	public static JSONClass getJSON() {
		
		JSONClass jo = new JSONClass();
		
		jo["version"].AsInt = version;
		jo["currentLevel"].AsInt = currentLevel;
		
		for(int i=0;i<names.Length;i++) {
			jo["level"+(i+1)].AsInt = stars[i];
		}
		
		
		return jo;
	}
	

	public static void Load() {
		string path = Path.Combine(Application.persistentDataPath,filename);
		
		if(File.Exists(path)) {
			string fileContents = File.ReadAllText(path);
			
			
			JSONNode json = JSON.Parse(fileContents);
			Debug.Log("version es: "+json["version"]);
			
			if(json["version"].AsInt != version) {
				Debug.Log("reseteando datos de guardado");
				Save();
				return;
			}
			
			currentLevel = json["currentLevel"].AsInt;
			for(int i=1;i<=names.Length;i++) {
				Debug.Log("stars"+(i-1)+" = "+json["level"+i].AsInt);
				stars[i-1] = json["level"+i].AsInt;
			}
			
		} else {
			Save();
		}
	}
	
	public static void Save() {
		string path = Path.Combine(Application.persistentDataPath,filename);
		File.WriteAllText(path, LevelData.getJSON().ToString());
	}

}
