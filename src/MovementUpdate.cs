/*
 * Keeps an object's pose in step across the network. On the server, Update sends position and
 * rotation to the other peers once the object has moved 0.2 units or turned 2 degrees past the
 * last sent values, adding velocity when a Rigidbody exists. It also reports changes of the body's
 * kinematic state. Receivers apply the pose at once, or with smoothUpdate ease toward the latest
 * target each frame. localMovement switches all of this to local space.
 */
using UnityEngine;

public class MovementUpdate : MonoBehaviour {
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	private Rigidbody rig;
	public bool smoothUpdate;
	public bool localMovement;
	/// <summary>
	/// Stays false until the first movement RPC arrives, so a smoothing client does not ease toward
	/// the default zero pose.
	/// </summary>
	private bool canUpdate = false;
	private Vector3 newPos;
	private Quaternion newRot;
	/// <summary>
	/// Records the last kinematic state sent, so each change is sent once rather than every frame.
	/// </summary>
	private bool enabled1 = true;
	
	// Use this for initialization
	void Start () {
		if(GetComponent<Rigidbody>() != null){
			rig = GetComponent<Rigidbody>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(rig != null){
			if(localMovement == false){
				if(Vector3.Distance(transform.position, lastPosition) >= 0.2f){
					if(Network.isServer){
						// lastPosition only moves when a send happens, so small steps add up until
						// they total 0.2 units from the last sent point.
						lastPosition = transform.position;
						GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.position, transform.rotation, rig.velocity);
					}
				}
				// Position and rotation are checked separately, so a frame that crosses both
				// thresholds sends two RPCs.
				if(Quaternion.Angle(transform.rotation, lastRotation) >= 2f){
					if(Network.isServer){
						lastRotation = transform.rotation;
						GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.position, transform.rotation, rig.velocity);
					}
				}
			} else {
				if(Vector3.Distance(transform.localPosition, lastPosition) >= 0.2f){
					if(Network.isServer){
						lastPosition = transform.localPosition;
						GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.localPosition, transform.localRotation, rig.velocity);
					}
				}
				if(Quaternion.Angle(transform.localRotation, lastRotation) >= 2f){
					if(Network.isServer){
						lastRotation = transform.localRotation;
						GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.localPosition, transform.localRotation, rig.velocity);
					}
				}
			}
			if(!rig.isKinematic && enabled1){
				if(Network.isServer){
					// A non-kinematic body on the server makes remote copies non-kinematic and
					// switches them to smoothed updates.
					GetComponent<NetworkView>().RPC("UpdateRigidbody", RPCMode.Others, false, true);
					enabled1 = false;
				}
			}
			if(rig.isKinematic && !enabled1){
				if(Network.isServer){
					// Once the server's body is kinematic, remote copies become kinematic and go
					// back to direct placement.
					GetComponent<NetworkView>().RPC("UpdateRigidbody", RPCMode.Others, true, false);
					enabled1 = true;
				}
			}
		} else {
			if(localMovement == false){
				if(Vector3.Distance(transform.position, lastPosition) >= 0.2f){
					if(Network.isServer){
						lastPosition = transform.position;
						GetComponent<NetworkView>().RPC("UpdateMovement2", RPCMode.Others, transform.position, transform.rotation);
					}
				}
				if(Quaternion.Angle(transform.rotation, lastRotation) >= 2f){
					if(Network.isServer){
						lastRotation = transform.rotation;
						GetComponent<NetworkView>().RPC("UpdateMovement2", RPCMode.Others, transform.position, transform.rotation);
					}
				}
			} else {
				if(Vector3.Distance(transform.localPosition, lastPosition) >= 0.2f){
					if(Network.isServer){
						lastPosition = transform.localPosition;
						GetComponent<NetworkView>().RPC("UpdateMovement2", RPCMode.Others, transform.localPosition, transform.localRotation);
					}
				}
				if(Quaternion.Angle(transform.localRotation, lastRotation) >= 2f){
					if(Network.isServer){
						lastRotation = transform.localRotation;
						GetComponent<NetworkView>().RPC("UpdateMovement2", RPCMode.Others, transform.localPosition, transform.localRotation);
					}
				}
			}
		}
		if(Network.isClient){
			if(smoothUpdate && canUpdate){
				if(localMovement == false){
					// Lerp by deltaTime * 7 closes a share of the remaining gap each frame: at 100
					// fps that is 7 percent, an easing rather than a fixed speed.
					transform.position = Vector3.Lerp (transform.position, newPos, Time.deltaTime * 7);
					transform.rotation = Quaternion.Lerp (transform.rotation, newRot, Time.deltaTime * 7);
				} else {
					transform.localPosition = Vector3.Lerp (transform.localPosition, newPos, Time.deltaTime * 7);
					transform.localRotation = Quaternion.Lerp (transform.localRotation, newRot, Time.deltaTime * 7);
				}
			}
		}
	}
	
	[RPC]
	void UpdateMovement(Vector3 pos, Quaternion rot, Vector3 vel){
		// In smooth mode only the target pose is stored; the velocity argument is not applied.
		if(smoothUpdate){
			newPos = pos;
			newRot = rot;
			canUpdate = true;
		} else {
			if(localMovement == false){
				transform.position = pos;
				transform.rotation = rot;
			} else {
				transform.localPosition = pos;
				transform.localRotation = rot;
			}
			// If rig is not cached yet it is fetched, and this message's velocity is skipped;
			// later messages set it.
			if(rig == null){
				rig = GetComponent<Rigidbody>();
			} else {
				rig.velocity = vel;
			}
		}
	}
	
	[RPC]
	void UpdateMovement2(Vector3 pos, Quaternion rot){
		if(smoothUpdate){
			newPos = pos;
			newRot = rot;
			canUpdate = true;
		} else {
			if(localMovement == false){
				transform.position = pos;
				transform.rotation = rot;
			} else {
				transform.localPosition = pos;
				transform.localRotation = rot;
			}
		}
	}
	
	[RPC]
	void UpdateRigidbody(bool b1, bool b2){
		if(rig == null){
			rig = GetComponent<Rigidbody>();
		}
		rig.isKinematic = b1;
		smoothUpdate = b2;
	}
}
