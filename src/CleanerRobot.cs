/*
 * Drives a cleaning robot that picks a random entry from target, slides along z to line up with
 * it, moves its magnet carriage along x, and switches on the SphericalGravity magnet. When the
 * magnet mesh hits Trash, the robot carries it back to its start position, releases everything
 * tagged Trash and resets. Update, OnCollisionEnter and four coroutines share drop, selectedObject
 * and the enabled flags as one state machine. Clients disable the component, so it runs only on
 * the server or offline.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CleanerRobot : MonoBehaviour {
	public List<Transform> target;
	public List<Transform> target2;
	public Transform magnetSystem;
	private Vector3 startPos;
	public bool drop;
	public SphericalGravity sg;
	/// <summary>
	/// -1 means nothing is chosen. DropMode sets 0 so the selectedObject &gt; -1 branch keeps
	/// running during the return trip.
	/// </summary>
	public int selectedObject = -1;
	public float movingSpeed = 5f;
	public float movingSpeedMagnet = 5f;
	/// <summary>
	/// enabled1 keeps ActiveMagnet from starting twice, enabled2 blocks new picks and pickups while
	/// a load is being released, enabled3 separates approaching from waiting on the magnet, and
	/// enabled4 lets only one MagnetMode run at a time.
	/// </summary>
	private bool enabled1 = true;
	public bool enabled2 = true;
	private bool enabled3 = true;
	private bool enabled4 = true;

	void Start () {
		startPos = magnetSystem.position;
		if (Network.isClient) {
			enabled = false;
		}
	}

	void Update () {
		// A new index is picked only when idle: not dropping, no flag cleared and nothing
		// selected.
		if (target.Count > 0 && drop == false && enabled1 && enabled2 && enabled3 && selectedObject == -1) {
			selectedObject = Random.Range(0, target.Count);
		}

		if (target.Count == 0 && drop == false) {
			drop = false;
			enabled1 = true;
			enabled2 = true;
			enabled3 = true;
			enabled4 = true;
			selectedObject = -1;
		}

		if (selectedObject > -1) {
			if (target.Count > 0) {
				if (selectedObject < target.Count) {
					// A destroyed target compares equal to null in Unity, so it is removed and the
					// cycle restarts. An index past the end, as after removals, restarts it too.
					if (target[selectedObject] == null) {
						target.RemoveAt(selectedObject);
						drop = false;
						enabled1 = true;
						enabled2 = true;
						enabled3 = true;
						enabled4 = true;
						selectedObject = -1;
					}
				} else {
					drop = false;
					enabled1 = true;
					enabled2 = true;
					enabled3 = true;
					enabled4 = true;
					selectedObject = -1;
				}
			}

			if (drop == false) {
				if (enabled3) {
					if (selectedObject < target.Count && selectedObject > -1 && target[selectedObject] != null) {
						Vector3 goingTo = new Vector3(transform.position.x, transform.position.y, target[selectedObject].position.z);

						// Lerp by Time.deltaTime * movingSpeed closes a fraction of the remaining
						// gap each frame, e.g. 5 at 60 fps covers about 8%, so the robot eases in
						// and the tolerances below are needed.
						transform.position = Vector3.Lerp (transform.position, goingTo, Time.deltaTime * movingSpeed);

						// The carriage moves in x only once the robot is within 0.5 in z. The
						// magnet is armed only inside 0.3 on both axes.
						if (Mathf.Abs ((transform.position - target [selectedObject].position).z) < 0.5f) {
							Vector3 goingTo1 = new Vector3 (target [selectedObject].position.x, magnetSystem.position.y, magnetSystem.position.z);
							magnetSystem.position = Vector3.Lerp (magnetSystem.position, goingTo1, Time.deltaTime * movingSpeedMagnet);
						}

						if (Mathf.Abs ((transform.position - target [selectedObject].position).z) < 0.3f) {
							if (Mathf.Abs ((magnetSystem.position - target [selectedObject].position).x) < 0.3f && enabled1) {
								// Started by name so that OnCollisionEnter can cancel it with
								// StopCoroutine("ActiveMagnet") before it switches the magnet on.
								StartCoroutine ("ActiveMagnet", 0.5f);
								enabled1 = false;
								enabled3 = false;
							}
						}

						enabled4 = true;
					}

				} else {
					// While the magnet is armed, a target more than 0.3 away in z or x makes
					// MagnetMode turn it off after 1.5 seconds and allow a new approach.
					if (target.Count > 0 && selectedObject < target.Count && target [selectedObject] != null) {
						if (Mathf.Abs ((transform.position - target [selectedObject].position).z) > 0.3f && enabled4 || Mathf.Abs ((magnetSystem.position - target [selectedObject].position).x) > 0.3f && enabled4) {
							StartCoroutine ("MagnetMode", 1.5f);
							enabled4 = false;
						}
					}
				}
			} else {
				
				// On the way back the carriage first returns in x, and only then does the robot
				// slide back in z.
				if (Mathf.Abs ((magnetSystem.position - startPos).x) > 0.1f) {
					Vector3 goingTo1 = new Vector3 (startPos.x, magnetSystem.position.y, magnetSystem.position.z);
					magnetSystem.position = Vector3.Lerp (magnetSystem.position, goingTo1, Time.deltaTime * movingSpeedMagnet);
				} else {
					Vector3 goingTo1 = new Vector3 (transform.position.x, transform.position.y, startPos.z);
					transform.position = Vector3.Lerp (transform.position, goingTo1, Time.deltaTime * movingSpeed);
				}

				// Within 0.15 of the start, every Trash child becomes non-kinematic so it falls
				// off, and DisableMagnet resets all state a second later. Clearing enabled2 stops
				// this from repeating meanwhile.
				if (Mathf.Abs ((transform.position - startPos).z) < 0.15f) {
					if (Mathf.Abs ((magnetSystem.position - startPos).x) < 0.15f && enabled2) {
						int nOP = magnetSystem.childCount;
						for (int i = 0; i < nOP; i++) {
							if (magnetSystem.GetChild (i) != null) {
								if (magnetSystem.GetChild (i).tag == "Trash") {
									magnetSystem.GetChild (i).GetComponent<Rigidbody>().isKinematic = false;
								}
							}
						}
						StartCoroutine (DisableMagnet (1f));
						enabled2 = false;
					}
				}
			}
		}
	}

	void OnCollisionEnter (Collision other)
	{
		// The trash is reparented two levels above the mesh and made kinematic so it rides along.
		// Pending magnet coroutines are cancelled, and DropMode starts the return one second
		// later.
		if(other.contacts[0].thisCollider.name == "MagnetMesh" && other.transform.tag == "Trash" && enabled2 && sg.active == true){
			other.transform.parent = other.contacts[0].thisCollider.transform.parent.parent;
			other.rigidbody.isKinematic = true;
			StartCoroutine(DropMode(1.0f));
			StopCoroutine("ActiveMagnet");
			StopCoroutine("MagnetMode");
			sg.active = false;
		}
	}

	IEnumerator ActiveMagnet (float wait) {
		yield return new WaitForSeconds(wait);
		sg.active = true;
	}

	IEnumerator DisableMagnet (float wait) {
		yield return new WaitForSeconds(wait);
		sg.active = false;
		drop = false;
		enabled1 = true;
		enabled2 = true;
		enabled3 = true;
		enabled4 = true;
		selectedObject = -1;
	}

	IEnumerator DropMode (float wait) {
		yield return new WaitForSeconds(wait);
		drop = true;
		// Keeps selectedObject above -1 so Update runs the return branch.
		selectedObject = 0;
	}

	IEnumerator MagnetMode (float wait) {
		yield return new WaitForSeconds(wait);
		sg.active = false;
		enabled1 = true;
		enabled3 = true;
		enabled4 = true;
	}
}
