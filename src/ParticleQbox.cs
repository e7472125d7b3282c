/*
 * PlayAndDie starts a coroutine that destroys this object 1.5 seconds later.
 */
using UnityEngine;
using System.Collections;

public class ParticleQbox : MonoBehaviour {

	public void PlayAndDie()
	{
		StartCoroutine(ImGonaDie());
	}
	
	private IEnumerator ImGonaDie()
	{
		yield return new WaitForSeconds(1.5f);
		Destroy(this.gameObject);
		
	}
}
