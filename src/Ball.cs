using UnityEngine;
using System.Collections;

public class Ball : MonoBehaviour {

	private Rigidbody rig;
	public float magnitude;
	public float maxMagnitude = 5;
	private GameScript game;
	public GameObject ballHitEffectPlayer;
	public GameObject ballHitEffectWall;

	public bool multiplayerMode;
	private Vector3 lastPosition;
	private Quaternion lastRotation;

	public float increasingSpeed = 0.03f;
	private bool pushForce;
	public Vector3 pushSpeed;
	private Vector3 pS;
	private bool destroyTimer;
	public GameObject destroyEffect;

	public bool positive;
	public TrailRenderer tRen;
	public MeshRenderer ren;
	public Color positiveColor;
	public Color negativeColor;
	public Color p2Color;

	void Start () {
		rig = GetComponent<Rigidbody>();
		game = GameObject.Find("GameManager").GetComponent<GameScript>();
		rig.AddForce(transform.forward * 100);
		// Matched by the decrement in DestroyTimer, so game.balls counts the live balls.
		game.balls++;
		if(multiplayerMode){
			if(Network.isClient){
				// On a client this script stops updating, and the ball follows the server's
				// UpdateMovement calls instead.
				enabled = false;
			}
		}
	}

	void Update () {
		
		//Keep track of position in multiplayer mode
		if(multiplayerMode){
			// Sends only after 0.2 units of movement or a 2 degree turn, to limit RPC traffic.
			if(Vector3.Distance(transform.position, lastPosition) >= 0.2f){
				lastPosition = transform.position;
				GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.position, transform.rotation, rig.velocity);
			}
			
			//Also keep track of rotation
			if(Quaternion.Angle(transform.rotation, lastRotation) >= 2){
				lastRotation = transform.rotation;
				GetComponent<NetworkView>().RPC("UpdateMovement", RPCMode.Others, transform.position, transform.rotation, rig.velocity);
			}
		}else{
			//Normal (Non-Multiplayer) Mode
			if(!game.splitscreen){
				if(positive){
					ren.materials[1].color = positiveColor;
					tRen.material.SetColor("_TintColor", positiveColor);
				}else{
					ren.materials[1].color = negativeColor;
					tRen.material.SetColor("_TintColor", negativeColor);
				}
			}
		}
		
		//As the game goes on make the maxMagnitude increase over time
		if(Network.isServer || game.splitscreen){
			// Grows by increasingSpeed per second: at 0.03, after 100 seconds 5 becomes 8.
			maxMagnitude += Time.deltaTime*increasingSpeed;
		}
		
		if(Network.isServer || Network.isClient || game.splitscreen){
			if(game.gameOver){
				StartCoroutine(DestroyTimer(0.01f)); //Kill the ball shortly after this has fired..
			}
		}
		
		//Logic that decides whether or not to use drag to distort the ball if it is going too fast
		if(magnitude > 25){
			// Above speed 25 drag is 7, otherwise 0; the checks avoid rewriting drag every frame.
			if(rig.drag == 0){
				rig.drag = 7;
			}
		}else{
			if(rig.drag != 0){
				rig.drag = 0;
			}
		}
		
		//Logic that automatically destroys this ball if it hasn't moved for a while
		if(magnitude < 0.5f){
			if(destroyTimer == false){
				// Started by name so StopCoroutine("DestroyTimer") can cancel it; a ball below 0.5
				// for 10 seconds is destroyed.
				StartCoroutine("DestroyTimer", 10f);
				destroyTimer = true;
			}
		}else{
			if(destroyTimer){
				StopCoroutine("DestroyTimer");
				destroyTimer = false;
			}
		}
		
	}

	void FixedUpdate(){
		//Set the magnitude equal to velocity
		magnitude = rig.velocity.magnitude;
		//Logic that adds velocity to the ball to make sure it is at the set max magnitude
		if(magnitude < game.maxMagnitude){
			// Single player aims for game.maxMagnitude; server and splitscreen use this ball's
			// growing maxMagnitude.
			if(!Network.isServer){
				if(!Network.isClient){
					if(!game.splitscreen){
						// Each physics step scales x and z by 1.1 while below the target, e.g. 4
						// becomes 4.4; y is left alone.
						rig.velocity = new Vector3(rig.velocity.x * 1.1f, rig.velocity.y, rig.velocity.z * 1.1f);
					}
				}
			}
		}
		if(magnitude < maxMagnitude){
			if(Network.isServer || game.splitscreen){
				rig.velocity = new Vector3(rig.velocity.x * 1.1f, rig.velocity.y, rig.velocity.z * 1.1f);
			}
		}
		//1-axis lock code
		if(rig.velocity.y > 1){
			rig.velocity = new Vector3(rig.velocity.x, 0, rig.velocity.z);
		}
		//Logic that adds the push force continuously if on one of the 2 trigger zones that push you along the x
		if(pushForce){
			rig.AddForce(pS*Time.deltaTime);
		}
	}
	
	void OnCollisionEnter(Collision other) {
		//Gotta love dem particles
		if(other.transform.tag == "Player"){
			// Any Player hit makes the ball positive, which Update paints in single player.
			positive = true;
			Instantiate(ballHitEffectPlayer, transform.position, transform.rotation);
		}else{
			Instantiate(ballHitEffectWall, transform.position, transform.rotation);
		}
		if(Network.isServer || Network.isClient || game.splitscreen){
			if(other.transform.name == "Player1"){
				ren.materials[1].color = Color.cyan;
				tRen.material.SetColor("_TintColor", Color.cyan);
			}
			if(other.transform.name == "Player2"){
				ren.materials[1].color = p2Color;
				tRen.material.SetColor("_TintColor", p2Color);
			}
		}
	}
	
	void OnTriggerStay (Collider other){
		if(other.tag == "Push" || other.tag == "Push2"){
			//Not in client mode
			if(!pushForce && !Network.isClient){
				// Restarting the timer caps each push at 0.4 seconds; if the ball is still inside,
				// the next OnTriggerStay starts another one.
				StopCoroutine("DisablePushForce");
				StartCoroutine("DisablePushForce", 0.4f);
				if(other.tag == "Push"){
					pS = new Vector3(pushSpeed.x, pushSpeed.y, pushSpeed.z);
				}
				if(other.tag == "Push2"){
					// Push2 pushes the opposite way along z.
					pS = new Vector3(pushSpeed.x, pushSpeed.y, -pushSpeed.z);
				}
				pushForce = true;
			}
		}
	}
	
	void OnTriggerExit (Collider other){
		if(other.tag == "Push" || other.tag == "Push2"){
			pushForce = false;
		}
	}

	//Disable the push trigger force
	IEnumerator DisablePushForce(float wait){
		yield return new WaitForSeconds(wait);
		pushForce = false;
	}

	//Destroy this ball
	IEnumerator DestroyTimer(float wait){
		yield return new WaitForSeconds(wait);
		Instantiate(destroyEffect, transform.position, Quaternion.identity);
		game.balls--;
		Destroy(gameObject);
	}
	
	//Network function that keeps positions update across the network
	[RPC]
	void UpdateMovement(Vector3 pos, Quaternion rot, Vector3 vel){
		transform.position = pos;
		transform.rotation = rot;
		// If an update arrives before Start, the Rigidbody is fetched here and that update's
		// velocity is dropped.
		if(rig == null){
			rig = GetComponent<Rigidbody>();
		}else{
			rig.velocity = vel;
		}
	}

}
