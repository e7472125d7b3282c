/*
 * Static helpers that snap positions to grids, a cached scene string, and a texture enum in
 * GameConfig.
 */
using UnityEngine;
using SimpleJSON;

public static class Utils
{
	public static string cachedJSONScene = string.Empty;
	
	public static Vector3 NormalizePosition(Vector3 pos) {
		
		return new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}
	
	/// <summary>
	/// Rounds each axis to the nearest 0.1, so 1.23 becomes 1.2.
	/// </summary>
	public static Vector3 NormalizePositionFifths(Vector3 pos) {
		
		return new Vector3(Mathf.Round(pos.x * 10)/10f, Mathf.Round(pos.y * 10)/10f, Mathf.Round(pos.z * 10)/10f);
	}
	
	/// <summary>
	/// Rounds to multiples of 0.2: 1.33 times 5 is 6.65, which rounds to 7 and gives 1.4.
	/// </summary>
	public static Vector3 NormalizePositionFifthsOK(Vector3 pos) {
		
		Debug.Log(pos.x + " ---> " + (Mathf.Round(pos.x * 5)/5f));
		Debug.Log(pos.y + " ---> " + (Mathf.Round(pos.y * 5)/5f));
		
		return new Vector3(Mathf.Round(pos.x * 5)/5f, Mathf.Round(pos.y * 5)/5f, Mathf.Round(pos.z * 5)/5f);
	}
	
	public static bool QBoxInPlayArea(GameObject QBox) {
		
		return false;
		
	}
	
	public static bool QBoxInDropArea(GameObject QBox) {
		
		return false;
		
	}
	
}

public static class GameConfig {
	
	/// <summary>
	/// Members are numbered from 0 in order, with the four basic colors first.
	/// </summary>
	public enum Textures : int {
		
		basic_blue,
		basic_pink,
		basic_red,
		basic_yellow,
		
		tex_1,
		tex_2,
		tex_3,
		tex_4,
		tex_5,
		tex_6,
		tes_7
	}
	
}
