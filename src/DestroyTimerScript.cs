/*
 * Destroys its own GameObject waitTime seconds after Start, one second by default.
 */
using UnityEngine;
using System.Collections;

public class DestroyTimerScript : MonoBehaviour {
	public float waitTime = 1f;

	void Start () {
		StartCoroutine(DestroyObj(waitTime));
	}

	IEnumerator DestroyObj (float wait)
	{
		yield return new WaitForSeconds(wait);
		Destroy(gameObject);
	}
}
