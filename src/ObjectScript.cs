/*
 * Moves a physics object during play and removes it once the game is over. After its first floor
 * contact it is pushed by speed each physics step while below maxMagnitude. While it sits in a
 * Push or Push2 trigger and is pushable, it gets an extra push. A Damage trigger replaces it with
 * a ball prefab that is added to the Player's balls list. Collisions can spawn an effect at up to
 * three contact points.
 */
using UnityEngine;
using System.Collections;

public class ObjectScript : MonoBehaviour {
	public GameObject ball;
	public Vector3 speed;
	private Rigidbody rig;
	public bool movingDisabled = false;
	public bool canMove = false;
	private GameScript game;
	public float maxMagnitude;
	public bool pushable;
	private bool pushForce;
	public Vector3 pushSpeed;
	private Vector3 pS;
	public GameObject collisionEffect;
	public float magnitude;
	
	void Start () {
		rig = GetComponent<Rigidbody>();
		game = GameObject.Find("GameManager").GetComponent<GameScript>();
	}
	
	// Update is called once per frame
	void Update () {
		if (game.gameOver) {
			Destroy (this.gameObject);
		}
		magnitude = rig.velocity.magnitude;
	}
	void FixedUpdate() {
		// canMove is set only by a floor collision, so the object does not drive itself while
		// still in the air.
		if (canMove == true && movingDisabled == false) {
			if(maxMagnitude > rig.velocity.magnitude){
				// The cap is checked before the force is added, so velocity can end a little above
				// maxMagnitude.
				rig.AddForce (speed * Time.deltaTime);
			}
		}
		if(pushForce == true && pushable == true){
			rig.AddForce (pS * Time.deltaTime);
		}
	}
	
	void OnCollisionEnter(Collision other) {
		if (other.transform.tag == "Floor" && movingDisabled == false) {
			canMove = true;
		}
		if(collisionEffect){
			Instantiate(collisionEffect, other.contacts[0].point, transform.rotation);
			if(other.contacts.Length > 1){
				Instantiate(collisionEffect, other.contacts[1].point, transform.rotation);
			}
			if(other.contacts.Length > 2){
				Instantiate(collisionEffect, other.contacts[2].point, transform.rotation);
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.transform.tag == "Damage" && ball != null){
			GameObject clone = Instantiate (ball, transform.position, transform.rotation) as GameObject;
			GameObject.Find("Player").GetComponent<Player>().balls.Add(clone.transform);
			Destroy (this.gameObject);
		}
	}
	
	void OnTriggerStay(Collider other) {
		if (other.transform.tag == "Push" || other.transform.tag == "Push2") {
			if(pushForce == false && pushable == true){
				StopCoroutine("DisablePushForce");
				// Each push lasts at most 0.4 seconds even inside the trigger. The next
				// OnTriggerStay then starts a new one, since pushForce is false again.
				StartCoroutine("DisablePushForce", 0.4f);
				if(other.transform.tag == "Push"){
					pS = new Vector3(pushSpeed.x, pushSpeed.y, pushSpeed.z);
				}
				if(other.transform.tag == "Push2"){
					// Push2 reverses only the z component of pushSpeed.
					pS = new Vector3(pushSpeed.x, pushSpeed.y, -pushSpeed.z);
				}
				pushForce = true;
			}
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.transform.tag == "Push" || other.transform.tag == "Push2") {
			pushForce = false;
		}
	}
	
	IEnumerator DisablePushForce(float wait){
		yield return new WaitForSeconds(wait);
		pushForce = false;
	}
	IEnumerator DestroyObject(float wait){
		yield return new WaitForSeconds(wait);
		Destroy(this.gameObject);
	}
}
