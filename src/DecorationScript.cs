/*
 * Spins the object once with a random torque per axis, then eases it toward target each frame.
 */
using UnityEngine;

public class DecorationScript : MonoBehaviour {
	public Transform target;
	public float speed;
	private Rigidbody rig;
	
	void Start () {
		rig = GetComponent<Rigidbody>();
		Vector3 rotArea = new Vector3(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
		rig.AddTorque(rotArea * 40000);
	}

	void Update () {
		transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * speed);
	}
}
