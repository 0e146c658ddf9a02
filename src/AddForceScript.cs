/*
 * Detaches the object, then gives its Rigidbody one randomly picked force and torque, each
 * multiplied by its strength.
 */
using UnityEngine;

public class AddForceScript : MonoBehaviour {

	public Vector3[] force;
	public Vector3[] torque;
	public float strength = 1;
	public float strengthTorque = 1;
	private Rigidbody rig;
	
	void Start(){
		
		transform.parent = null; //Un-parent the item
		
		//Add Force!
		rig = GetComponent<Rigidbody>();
		// Integer Random.Range excludes its upper bound, so any index is valid, but force and
		// torque each need at least one entry.
		rig.AddForce(force[Random.Range(0,force.Length)] * strength);
		
		//Add Torque!
		rig.AddTorque(torque[Random.Range(0,torque.Length)] * strengthTorque);
	}
}
