/*
 * Eases a hinge's local z rotation to a target over a third of a second in Update. NextRotation
 * turns by 90 degrees and FixRotation snaps to the nearest 45; both are ignored while easing, and
 * ForceRotation jumps at once.
 */
using UnityEngine;

public class Hinge : MonoBehaviour {

	bool lerping;
	float startLerp;
	Vector3 startAngle;
	Vector3 endAngle;

	void Start () 
	{
	
	}	

	void Update ()
	{
		if (lerping)
		{
			// Scaled by 3 so progress reaches 1 after 1/3 s; the clamp makes the last frame land
			// exactly on endAngle.
			float progress = (Time.time - startLerp) * 3;
			if (progress > 1)
			{
				progress = 1;
				lerping = false;
			}
			transform.localEulerAngles = Vector3.Lerp(startAngle, endAngle, progress);
		}
	}

	public void NextRotation(bool rotatesLeft){

		if (!lerping)
		{
			float rot = -90.0f;
			if (rotatesLeft)
				rot = 90.0f;
			startLerp = Time.time;
			lerping = true;
			startAngle = transform.localEulerAngles;
			endAngle = new Vector3(0,0,this.transform.localEulerAngles.z + rot);
		}
	}

	public void FixRotation()
	{
		if (!lerping)
		{
			startAngle = transform.localEulerAngles;
			// A z of 100 gives 100/45 = 2.22, which rounds to 2, so the target is 90.
			int roundAngle = ((int)Mathf.Round(startAngle.z / 45.0f)) * 45;
			endAngle = new Vector3(0,0,roundAngle);
			startLerp = Time.time;
			lerping = true;
		}
	}

	public void SetRotation(float value)
	{
		startLerp = Time.time;
		startAngle = transform.localEulerAngles;
		endAngle = new Vector3(0,0,value);
	}
	
	public void ForceRotation(float value)
	{
		// Cancels easing so Update cannot overwrite the forced angle.
		lerping = false;
		Vector3 newAngle = new Vector3(0,0,value);
		startAngle = newAngle;
		endAngle = newAngle;
		transform.localEulerAngles = newAngle;
	}
	
}
