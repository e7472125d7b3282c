/*
 * Sizes and skins a box made of two hinged triangle halves, Hinge1/Triangle1 below and
 * Hinge2/Triangle2 above. A size index from 0 to 3 picks the box's scale, its z depth, and the
 * scale and offset of the cube inside each half. Rotation requests go to both Hinge components.
 * ChangeSize ends by calling SetZByScale and FixRotation, so a resize also resets depth and
 * rotation.
 */
using UnityEngine;

public class MainBoxDummy : MonoBehaviour {

	/// <summary>
	/// The size index runs from 0 to 3 and is 0 until ChangeSize runs.
	/// </summary>
	private int scale;
	private float[] scales;
	
	
	void Awake ()
	{
		// Only sizes 1 and 3 read this table; ChangeSize gives sizes 0 and 2 scales of 0.99 and
		// 1.99 instead.
		scales = new float[4];
		scales[0]=1.0f;
		scales[1]=1.0f;
		scales[2]=2.0f;
		scales[3]=2.0f;
	}
	
	public void SetQBoxColliders(bool enabled)
	{
		this.transform.FindChild("Hinge1").FindChild("Triangle1").GetComponent<PolygonCollider2D>().enabled=enabled;
		this.transform.FindChild("Hinge2").FindChild("Triangle2").GetComponent<PolygonCollider2D>().enabled=enabled;
	}
	
	
	public void NextRotation(bool rotatesLeft)
	{
		this.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().NextRotation(rotatesLeft);
		this.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().NextRotation(rotatesLeft);	
	}
	
	public void FixRotation()
	{
		this.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().FixRotation();
		this.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().FixRotation();	
	}
	
	public int GetSize()
	{
		return scale;
	}
	
	public void ChangeSize(int value=-1)
	{
		
		// A value of -1 steps to the next size and wraps 3 to 0; an explicit value of 4 or more
		// also becomes 0.
		if (value==-1)
		{	
			scale++;
		} else
		{
			scale=value;
		}
		if (scale >=4)
		{
			scale=0;
		}
		
		
		if (scale==0)
		{	
			this.gameObject.transform.localScale = new Vector3(0.99f,0.99f,1f);
			
			
		}else
		if (scale==2)
		{	
			this.gameObject.transform.localScale = new Vector3(1.99f,1.99f,1f);
			
			
		}
		
		else
		{
			this.gameObject.transform.localScale = new Vector3(scales[scale],scales[scale],1f);	
		
			
		}
		SetZByScale();
		FixRotation();
	}
	
	
	
	public void SetZByScale()
	{
		float z=0.0f;
		
		
		// These defaults are the values for size 0.
		Vector3 triScale = new Vector3(0.5f,1f,0.5f);
		Vector3 triScalePos = new Vector3(0.0f,0.0f,1.01f);
	
		
		// Each size step moves the box 0.1 further toward negative z and adds 0.09 to the cube's y
		// scale; size 2 gives z -0.2, a y scale of 1.18 and a cube offset of 1.19.
		if (scale==1)
		{
			z= -0.1f;
			triScale = new Vector3(0.5f,1.09f,0.5f);
			triScalePos = new Vector3(-0.01f,-0.01f,1.1f);

		}
		if (scale==2)
		{
			z= -0.2f;
			triScale = new Vector3(0.5f,1.18f,0.5f);
			triScalePos = new Vector3(0.0f,0.0f,1.19f);
		}
		if (scale==3)
		{
			z= -0.3f;
			triScale = new Vector3(0.5f,1.27f,0.5f);
			
			triScalePos = new Vector3(-0.01f,-0.01f,1.28f);
		}
		
		this.transform.localPosition = new Vector3(this.transform.localPosition.x,this.transform.localPosition.y,z);
		this.transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("Cube_Low").transform.localScale = triScale;
		this.transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("Cube_High").transform.localScale = triScale;
		
		this.transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("Cube_Low").transform.localPosition = triScalePos;
		this.transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("Cube_High").transform.localPosition = triScalePos;
		
	}
	
	
	public void ChangeTexture(Material matDown, Material matUp)
	{
		Debug.Log(matDown.ToString()+"  ------  "+matUp.ToString());
		// matDown goes to the lower half and matUp to the upper half.
		this.transform.FindChild("Hinge1").FindChild("Triangle1").GetComponent<MeshRenderer>().material = matDown;
		this.transform.FindChild("Hinge2").FindChild("Triangle2").GetComponent<MeshRenderer>().material = matUp;
	}
}
