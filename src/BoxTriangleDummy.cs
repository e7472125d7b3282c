/*
 * Each triangle half loses durability equal to each collision's relative speed and starts falling
 * after a hit faster than 0.05. Below zero it passes its box to DestroyBox; from 20, hits of 12
 * then 9 leave -1.
 */
using UnityEngine;

public class BoxTriangleDummy : MonoBehaviour {

	public GameObject parent;

	private Vector3 screenPoint;
	private Vector3 offset;
	public bool colliding = false;	
	public float durability=20;
	void Awake ()
	{
	}
	
		
	public void resetRenderer()
	{
		this.transform.renderer.material.color = Color.white;
	}
	
	void OnCollisionEnter2D(Collision2D col)
	{
		durability -= col.relativeVelocity.magnitude;
		if (col.relativeVelocity.magnitude > 0.05)
		{
			this.rigidbody2D.gravityScale= 1f;
		}
		
		if (this.durability<0)
		{
			GameObject.Find("GameLogic").GetComponent<AngryQBoxLogic>().DestroyBox(this.transform.parent.parent.gameObject);
		}
	}
}
