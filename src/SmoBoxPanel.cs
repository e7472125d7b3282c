/*
 * Builds a panel of box instances from a prefab and tracks them in a list so Clear can destroy
 * them all. SetParent moves the panel under a new parent and recenters it using the bounds of its
 * widgets.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmoBoxPanel : MonoBehaviour {
	
	public GameObject smoBoxInst;
	
	List<GameObject> smoBoxes = new List<GameObject>();
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetParent(Transform parent) {
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector3 center = bounds.center;
		Debug.Log(center);
		
		// Shifting by the negated bounds center puts the children's center on the parent's origin.
		transform.localPosition = new Vector3(-center.x, -center.y, 0);
	}
	
	public void AddBox(float x, float y, float angle1, float angle2, int scale) {
		int s = 0;
		// Scale codes 0 and 1 give factor 1, and 2 and 3 give factor 2; any other code leaves the
		// factor at 0.
		switch(scale) {
			case 0: s=1; break;
			case 1: s=1; break;
			case 2: s=2; break;
			case 3: s=2; break;
		}
		
		GameObject go = Instantiate(smoBoxInst) as GameObject;
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		go.transform.localScale = new Vector3(s,s,1);
		// Positions are in 16-unit steps, rounded to whole units, so x of 1.5 becomes 24.
		go.transform.localPosition = new Vector3(Mathf.RoundToInt(x*16f),Mathf.RoundToInt(y*16f),0);
		go.transform.FindChild("Hinge1").localEulerAngles = new Vector3(0,0,angle2);
		go.transform.FindChild("Hinge2").localEulerAngles = new Vector3(0,0,angle1);
		smoBoxes.Add(go);
	}
	
	public void Clear() {
		foreach(GameObject go in smoBoxes) {
			Destroy(go);
		}
		
		smoBoxes.Clear();
	}
	
}
