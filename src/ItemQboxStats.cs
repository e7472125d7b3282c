using UnityEngine;

public class ItemQboxStats : MonoBehaviour {

	/// <summary>
	/// -1 stands for no size chosen.
	/// </summary>
	public int size = -1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
