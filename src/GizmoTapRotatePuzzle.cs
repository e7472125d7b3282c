/*
 * Turns one hinge of a box to follow the pointer while dragging, but only when this gizmo's
 * renderer is on and rotateAll is off. It refuses angles that bring the hinge too close to its
 * sibling hinge, and releasing calls FixRotation on the box.
 */
using UnityEngine;

public class GizmoTapRotatePuzzle : MonoBehaviour {

	public GameObject parentHinge;
	public GameObject uncleHinge;
	public GameObject parentObject;
	public bool rotatesLeft;
	public bool rotateAll;
	public bool rotateUpper;

	MeshRenderer meshRenderer;
    /// <summary>
    /// Rotation from before the current drag frame; it is put back when a new angle is refused.
    /// </summary>
    Quaternion validRotation;

	void Awake () {
		meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.enabled = false;
		if (!parentHinge){
			Debug.Log("Setea el Parent Hinge en el editor");
		}
		if (!parentObject){
			Debug.Log("Setea el Parent Object en el editor");
		}
        validRotation = parentHinge.transform.rotation;
	}

	void OnMouseUp () {
        parentObject.GetComponent<MainPuzzleBox>().FixRotation();
	}

	void OnMouseDrag(){
		if (meshRenderer.enabled && !rotateAll){
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            Quaternion targetRotation = Quaternion.LookRotation(parentHinge.transform.position - mousePos, Vector3.back);
            validRotation = parentHinge.transform.rotation;

            parentHinge.transform.rotation = targetRotation;

            // Keeps only the z angle, shifted by 45 degrees, so the hinge turns in the plane.
            parentHinge.transform.eulerAngles = new Vector3(0, 0, parentHinge.transform.eulerAngles.z - 45);



            // Example for Hinge2: a sibling at 100 and this hinge at 150 give -50, which lies
            // inside (-90, 0), so the previous rotation is put back. Hinge1 uses the mirrored
            // ranges.
            float differenceEulers = uncleHinge.transform.eulerAngles.z - parentHinge.transform.eulerAngles.z;

            if (parentHinge.name == "Hinge2")
            {
                if ( (differenceEulers < 0 && differenceEulers > -90) || (differenceEulers > 275))
                {
                    parentHinge.transform.rotation = validRotation;
                }

            }
            else
            {
                if ( (differenceEulers > 0 && differenceEulers < 90) || differenceEulers < -275)
                {
                    parentHinge.transform.rotation = validRotation;
                }

            }

            Debug.Log("Angulos: " + (uncleHinge.transform.eulerAngles.z - parentHinge.transform.eulerAngles.z).ToString());


		} else {
        }
	}

	public void SetChildGizmosEnabled(bool enabled){
		GetComponent<MeshRenderer>().enabled = enabled;
		GetComponent<Collider2D>().enabled = enabled;
	}


}
