/*
 * Each LateUpdate turns the object toward the target by the fraction deltaTime times damping of
 * the remaining angle. Any Rigidbody's rotation is frozen so that physics leaves the turning
 * alone.
 */
using UnityEngine;

public class SmoothLookAt : MonoBehaviour {
 
	public GameObject target;
	public float damping = 6.0f;
	public bool smooth = true;
 
	void Start() {
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody)
			rigidbody.freezeRotation = true;
	}
 
	void LateUpdate() {
		if (target && smooth) {
			Quaternion rotation = Quaternion.LookRotation(target.transform.position - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * damping);
		}
	}
 
	
}
