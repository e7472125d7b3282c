/*
 * MainBoxData is a plain snapshot of a box that getJSON writes as flat keys, with position split
 * into three floats. MainBox drives a box of two triangles hung on Hinge1 and Hinge2. It steps a
 * size index 0..3, records its material name, shows or hides its rotate gizmos and selection
 * highlight, and sends rotations to each Hinge. Awake takes the default size from GameEditorLogic,
 * which also snaps the hinges and calls MoveFloor, then sets gizmosVisible and turns the highlight
 * off.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class MainBoxData
{
	public int scale;
	public string material;
	public Vector3 position;
	public float hinge1Angle;
	public float hinge2Angle;

	public JSONClass getJSON()
	{
		JSONClass jsonClass = new JSONClass();
		jsonClass["scale"].AsInt 		= scale;
		jsonClass["material"]			= material;
		jsonClass["positionx"].AsFloat	= position.x;
		jsonClass["positiony"].AsFloat	= position.y;
		jsonClass["positionz"].AsFloat	= position.z;
		jsonClass["hinge1Angle"].AsFloat = hinge1Angle;
		jsonClass["hinge2Angle"].AsFloat = hinge2Angle;

		return jsonClass;
	}
}


public class MainBox : MonoBehaviour {
	
	bool 		gizmosVisible;
	int 		scale = 0;
	float[] 	scales;
	bool		_selected;
	string  	material = "none";

	GameEditorLogic gameLogic;


	
	void Awake()
	{ 
		// Indexed by scale, but only entries 1 and 3 are read, since ChangeSize uses fixed 0.99
		// and 1.99 for sizes 0 and 2.
		scales = new float[] {1, 1 , 2, 2};
		// gameLogic must be set before ChangeSize, because ChangeSize ends in FixRotation, which
		// calls gameLogic.MoveFloor.
		gameLogic = GameObject.Find("GameLogic").GetComponent<GameEditorLogic>();
		ChangeSize( gameLogic.GetDefaultSize());
		
		gizmosVisible = true;

		SetGizmosEnabled(true);
		SetSelectionColor(Color.cyan, false);
	}

	public bool selected{


		get {
			return _selected;
		}
		set {
			// Only a real change touches the highlight renderers and mesh colours.
			if(value != selected){
				SetSelectionColor(Color.cyan, value);
				_selected = value;
			}		
		}
	}

	public MainBoxData GetSerializableData()
	{
		MainBoxData data 	= new MainBoxData();
		data.scale	 		= this.scale;
		data.material	 	= this.material;
		// Position is stored in parent space, and the hinge angles are local z angles.
		data.position 		= transform.localPosition;
		data.hinge1Angle 	= transform.FindChild("Hinge1").localEulerAngles.z;
		data.hinge2Angle 	= transform.FindChild("Hinge2").localEulerAngles.z;


		return data;
	}

	void SetSelectionColor(Color color, bool enabled)
	{
		this.transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("Selection").gameObject.renderer.enabled = enabled;
		this.transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("Selection").gameObject.renderer.enabled = enabled;

		if (enabled)
		{
			Mesh mesh = this.transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("Selection").gameObject.GetComponent<MeshFilter>().mesh;
			Vector3[] verts = mesh.vertices;
			// One colour array sized to Triangle1's Selection mesh is reused for Triangle2, so
			// both meshes need the same vertex count for Unity to accept it.
			Color[] colors = new Color[ verts.Length ];
			
			for( int i=0; i < verts.Length; i++ )
			{
				colors[i] = color;	
			}
			
			mesh.colors = colors;
		
			mesh = this.transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("Selection").gameObject.GetComponent<MeshFilter>().mesh;
			mesh.colors = colors;
		}
	}
	
	void Start () {
	}
	
	void Update ()
	{
	
	}

	/// <summary>
	/// Returns gizmo visibility rather than the selected flag; GizmoMoveController uses it to
	/// choose rotating over moving.
	/// </summary>
	public bool Selected()
	{
		return gizmosVisible;
	}
	
	public void	SwitchParentGizmos()
	{

		gameLogic.UnselectBoxes(this.gameObject);
		selected = true;
		// Visible gizmos are hidden and the box deselected; hidden gizmos are shown and the box
		// selected. UnselectBoxes is called first either way.
		if (gizmosVisible)
		{
			gizmosVisible = false;
			SetGizmosEnabled(false);
			selected = false;
		}
		else
		{
			gizmosVisible = true;
			SetGizmosEnabled(true);
			selected = true;
		}
		
	}


	public void SetQBoxColliders(bool enabled)
	{
		this.transform.FindChild("Hinge1").FindChild("Triangle1").GetComponent<PolygonCollider2D>().enabled = enabled;
		this.transform.FindChild("Hinge2").FindChild("Triangle2").GetComponent<PolygonCollider2D>().enabled = enabled;

	}
	
	//Gizmos
	public void SetGizmosEnabled(bool enabled)
	{
		// While physics is active nothing changes, not even gizmosVisible. In selection mode the
		// rotate gizmos stay hidden, but the triangles still receive enabled.
		if( !gameLogic.physicsActived )
		{
			gizmosVisible =  enabled;
		if( !GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().GetSelectionMode())
		{
				this.transform.FindChild("RotLeftGizmo").gameObject.GetComponent<MeshRenderer>().enabled = enabled;
				this.transform.FindChild("RotRightGizmo").gameObject.GetComponent<MeshRenderer>().enabled = enabled;
		} else {
				this.transform.FindChild("RotLeftGizmo").gameObject.GetComponent<MeshRenderer>().enabled = false;
				this.transform.FindChild("RotRightGizmo").gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
			this.transform.FindChild("Hinge1").FindChild("Triangle1").GetComponent<BoxTriangle>().SetGizmosEnabled(enabled);
			this.transform.FindChild("Hinge2").FindChild("Triangle2").GetComponent<BoxTriangle>().SetGizmosEnabled(enabled);
		}
	}

	public void NextRotation( bool rotatesLeft ){

		this.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().NextRotation(rotatesLeft);
		this.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().NextRotation(rotatesLeft);
	}

	public void FixRotation(){
		this.transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().FixRotation();
		this.transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().FixRotation();
		
		gameLogic.MoveFloor();

	}

	public int GetSize()
	{
		return this.scale;
	}

	public void ChangeSize( int value=-1)
	{
	// -1 steps to the next size and wraps 3 back to 0; an explicit value of 4 or more also becomes
	// 0. For example, scale 3 with no argument becomes 4, then 0, giving localScale 0.99.
	if (value==-1)
		scale++;
	else
		scale = value;
		Debug.Log("scale "+scale);
		if (scale >= 4)
			scale = 0;

		if (scale == 0){
			this.gameObject.transform.localScale = new Vector3(0.99f,0.99f, 1.0f);
		}
		else if (scale == 2)
		{
			this.gameObject.transform.localScale = new Vector3(1.99f, 1.99f, 1.0f);
		}
		else
		{
			this.gameObject.transform.localScale = new Vector3(scales[scale], scales[scale], 1.0f);
		}

		SetZByScale();
		FixRotation();
	}

	/// <summary>
	/// Sets z and the child cube sizes from a per-size table, each step lowering z by 0.1. Scale 2
	/// gives z -0.2, cube y scale 1.18 at local z 1.19, and TriangleBack at 2.375; scale 0 uses the
	/// defaults.
	/// </summary>
	public void SetZByScale( ){

		float z = 0.0f;
		Vector3 newScale = new Vector3(0.50f, 1.00f, 0.5f);
		Vector3 newPos = new Vector3(0,0, 1.01f);
		float triangleBack = 2.02f;

		if (scale == 1){
			z = -0.1f;
			newScale = new Vector3(0.5f, 1.09f, 0.5f);
			newPos = new Vector3(-0.01f, -0.01f, 1.1f);
			triangleBack = 2.2f;
		}
		if (scale == 2){
			z = -0.2f;
			newScale = new Vector3(0.5f, 1.18f, 0.5f);
			newPos = new Vector3(0, 0, 1.19f);
			triangleBack = 2.375f;
		}
		if (scale == 3){
			z = -0.3f;
			newScale = new Vector3(0.5f, 1.27f, 0.5f);
			newPos = new Vector3(-0.01f, -0.01f, 1.28f);
			triangleBack = 2.56f;
		}
		
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, z);

		
		Transform cubeLow = this.transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("Cube_Low");
		Transform cubeHigh = this.transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("Cube_High");
		// Only Cube_Low is null-checked; Cube_High is assumed to be present with it.
		if (cubeLow)
		{
			cubeLow.localScale = newScale;
			cubeHigh.localScale = newScale;
			cubeLow.localPosition = newPos;
			cubeHigh.localPosition = newPos;

			this.transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("TriangleBack").localPosition = new Vector3(0, 0, triangleBack );
			this.transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("TriangleBack").localPosition = new Vector3(0, 0 , triangleBack );
		}
	}
	
	public void SetMeshEnabled( bool value )
	{
		MeshRenderer meshLow = this.transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("Cube_Low").gameObject.GetComponent<MeshRenderer>();
		MeshRenderer meshHigh = this.transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("Cube_High").gameObject.GetComponent<MeshRenderer>();

		meshLow.enabled = value;
		meshHigh.enabled = value;
	}


	public void ChangeTexture( Material matUp, Material matDown )
	{
		// Only the Hinge1 material name is kept, and that is what GetSerializableData saves.
		material = matDown.name;
		Debug.Log(matDown.ToString() + "  ------  " + matUp.ToString()); 
		transform.FindChild("Hinge1").FindChild("Triangle1").GetComponent<MeshRenderer>().material = matDown;
		transform.FindChild("Hinge2").FindChild("Triangle2").GetComponent<MeshRenderer>().material = matUp;
		transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("TriangleBack").GetComponent<MeshRenderer>().material = matDown;
		transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("TriangleBack").GetComponent<MeshRenderer>().material = matUp;

	}
	
}
