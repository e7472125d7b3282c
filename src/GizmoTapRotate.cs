/*
 * Drag handle that aims one hinge at the cursor and undoes the move when it brings that hinge into
 * a blocked range against the other hinge. It starts hidden; SetChildGizmosEnabled shows it, and
 * dragging only acts while it is visible and rotateAll is false. Pressing caches the model and
 * releasing snaps the box's hinges, both skipped in selection mode.
 */
using UnityEngine;

public class GizmoTapRotate : MonoBehaviour {

	public GameObject parentHinge;
	public GameObject uncleHinge;
	public GameObject parentObject;
	public bool rotatesLeft = false;
	public bool rotateAll = false;
	public bool rotateUpper = false;

	MeshRenderer meshRenderer;
	Quaternion validRotation;

	void Awake()
	{
		meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.enabled = false;

		if (!parentHinge)
		{
			Debug.Log("Setea el Parent Hinge en el editor");
		}
		
		if (!parentObject)
		{
			Debug.Log("Setea el Parent Object en el editor");
		}
		validRotation = parentHinge.transform.rotation;
	}

	void Update()
	{
		
	}	
	
	void OnMouseOver()
	{
	}
	
	void OnMouseExit()
	{
	}
	
	void OnMouseDown()
	{
		if( !GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().GetSelectionMode() )
		{
			GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().SaveCachedModel();
		}	
	}
	
	void OnMouseUp()
	{
		if( !GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().GetSelectionMode() )
		{
		parentObject.GetComponent<MainBox>().FixRotation();
		}	
	}

	void OnMouseDrag()
	{
		if( !GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().GetSelectionMode())
		{

			if (meshRenderer.enabled && !rotateAll){

				Vector3 curMouseWorld 	= 	Camera.main.ScreenToWorldPoint(Input.mousePosition);
				Quaternion wantedRotation = Quaternion.LookRotation(parentHinge.transform.position - curMouseWorld, Vector3.back);


				// The previous rotation is saved first so that a blocked angle can be restored.
				validRotation = parentHinge.transform.rotation;
				parentHinge.transform.rotation = wantedRotation;
				// Only the z angle of the look rotation is kept, shifted by -45 degrees.
				parentHinge.transform.eulerAngles = new Vector3( 0, 0, parentHinge.transform.eulerAngles.z - 45);

				// Both eulerAngles.z values lie in 0..360, so the difference ranges over
				// -360..360. For Hinge2, uncle at 10 and parent at 50 gives -40, which falls in
				// (-90, 0) and is reverted; other hinges use the mirrored ranges.
				float rotAngle = uncleHinge.transform.eulerAngles.z - parentHinge.transform.eulerAngles.z;

				if (parentHinge.name == "Hinge2")
				{
					if((rotAngle < 0 && rotAngle > -90) || rotAngle > 275){
						parentHinge.transform.rotation = validRotation;
					}

				}else{

					if((rotAngle > 0 && rotAngle < 90) || rotAngle < -275 ){
						parentHinge.transform.rotation = validRotation;
					}

				}
				Debug.Log ("Angulos: " + (uncleHinge.transform.eulerAngles.z - parentHinge.transform.eulerAngles.z).ToString()); 
			}
		}
	}
	
	public void SetChildGizmosEnabled(bool enabled)
	{
		// In selection mode the handle is hidden and unclickable, whatever enabled is.
		if( !GameObject.Find("GameLogic").GetComponent<GameEditorLogic>().GetSelectionMode())
		{

			GetComponent<MeshRenderer>().enabled = enabled;
			GetComponent<Collider2D>().enabled = enabled;
		} else {
			GetComponent<MeshRenderer>().enabled = false;
			GetComponent<Collider2D>().enabled = false;
		}
	}
	
}
