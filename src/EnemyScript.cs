/*
 * Controls an enemy cannon that falls in, lands, turns toward a player and fires until it is
 * destroyed. The target is the nearer of Player1 and Player2 in networked or split-screen games,
 * chosen once at start, and Player otherwise. The server or an offline game does the landing,
 * firing and destruction, and the server mirrors them through the CannonLand and CannonShoot RPCs
 * and Network calls. A cannon that has not landed within eight seconds explodes. One light
 * material's color shows falling, landing and damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyScript : MonoBehaviour {
	private Rigidbody rig;
	public Transform cannon;
	public Transform shootLoc;
	private Transform target;
	public List<Transform> player;
	public int lightID;
	public GameObject projectile;
	public ParticleEmitter landingEffect;
	public GameObject explosionEffect;
	public float health = 100;
	public float hitDamage = 50;
	public float colorRedSpeed = 0.5f;
	private bool canShoot;
	public MeshRenderer mr;
	public Color color1;
	public Color color2;
	public Color color3;
	private Color color4;
	private float floatC1;
	private float floatC2;
	private bool usecolor3;
	private AudioSource au;
	private GameScript game;

	void Start () {
		game = GameObject.Find("GameManager").GetComponent<GameScript>();
		if (Network.isServer == true || Network.isClient == true || game.splitscreen == true) {
			player.Add(GameObject.Find("Player1").transform);
			player.Add(GameObject.Find("Player2").transform);
			FindClosestPlayer ();
		} else {
			target = GameObject.Find("Player").transform;
		}

		rig = GetComponent<Rigidbody>();
		// Started by name so landing can cancel it with StopCoroutine("Explosion").
		StartCoroutine("Explosion", 8.0f);
		au = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Squared distances rank the same as real ones without a square root. With an empty list,
	/// target keeps its previous value.
	/// </summary>
	Transform FindClosestPlayer(){
		float distance = Mathf.Infinity;

		if (player.Count > 0) {
			foreach (Transform tt in player) {
				Vector3 diff = tt.transform.position - transform.position;
				float curDistance = diff.sqrMagnitude;
				if (curDistance < distance) {
					target = tt.transform;
					distance = curDistance;
				}
			}
		}

		return target;
	}

	void Update () {

		if (target) {
			// Aims only after landing, turning a fraction of the way each frame.
			if(rig.isKinematic == true && cannon) {
				Quaternion rotation = Quaternion.LookRotation(target.transform.position - transform.position);
				cannon.rotation = Quaternion.Slerp(cannon.rotation, rotation, Time.deltaTime * 1.5f);
			}
		}
		if (shootLoc) {
			Vector3 forward = shootLoc.TransformDirection(Vector3.up);
		}

		// Each shot clears canShoot, and Reload sets it again after 1.5 to 3 seconds. The first
		// shot waits for the Reload started on landing.
		if (canShoot && projectile && shootLoc) {
			if (Network.isServer == true) {
				GetComponent<NetworkView>().RPC("CannonShoot", RPCMode.All, shootLoc.position, shootLoc.rotation);
				StartCoroutine(Reload(Random.Range(1.5f, 3)));
				canShoot = false;
			} else if (!Network.isClient) {
				Instantiate(projectile, shootLoc.position, shootLoc.rotation);
				StartCoroutine(Reload(Random.Range(1.5f, 3)));
				canShoot = false;
			}
		}

		// && binds tighter than ||, so the enemy is removed at zero or less health, at game over
		// in single player, or at multiplayer game over before a start. Only a single-player kill
		// sets game.score.
		if (health <= 0f || game.gameOver == true && game.multiplayer == false || game.gameOver == true && game.multiplayer == true && game.gameStarted == false) {
			if (Network.isClient == false) {
				if (health <= 0) {
					if (game.multiplayer == false) {
						game.score = true;
					}
				}
				if (Network.isServer) {
					Network.Instantiate (explosionEffect, transform.position, transform.rotation, 0);
					Network.Destroy (gameObject);
				} else {
					Instantiate (explosionEffect, transform.position, transform.rotation);
					Destroy (gameObject);
				}
			}
		}
		// While falling, pitch rises and floatC2 grows 0.12 per second, blending color1 to color2
		// in about 8.3 seconds. color4 keeps the last falling color.
		if (rig.isKinematic == false) {
			au.pitch += Time.deltaTime * 0.2f;
			if (floatC2 < 1f) {
				floatC2 += Time.deltaTime * 0.12f;
			}
			mr.materials[lightID].color = Color.Lerp(color1, color2, floatC2);
			color4 = mr.materials[lightID].color;
		} else {
			// After landing, floatC1 climbs 1 per second from color4 toward color3. Once it
			// reaches 1, or a hit clears usecolor3, the blend starts from color2 and floatC1 stops
			// rising, so hits leave the light shifted back.
			if (floatC1 < 1f && usecolor3 == true) {
				floatC1 += Time.deltaTime * 1;
			}
			if (floatC1 >= 1) {
				usecolor3 = false;
			}
			if (usecolor3 == true) {
				mr.materials[lightID].color = Color.Lerp(color4, color3, floatC1);
			} else {
				mr.materials[lightID].color = Color.Lerp(color2, color3, floatC1);
			}
		}
	}

	IEnumerator Reload (float wait) {
		yield return new WaitForSeconds(wait);
		canShoot = true;
	}

	IEnumerator Explosion (float wait) {
		yield return new WaitForSeconds(wait);
		if (Network.isServer) {
			Network.Instantiate (explosionEffect, transform.position, transform.rotation, 0);
			Network.Destroy (gameObject);
		} else if (!Network.isClient) {
			Instantiate(explosionEffect, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter (Collision other)
	{
		if(other.contacts[0].thisCollider.name == "FloorDetector" && other.transform.tag == "Floor"){
			if (Network.isServer) {
				GetComponent<NetworkView>().RPC("CannonLand", RPCMode.All);
			} else {
				if (!Network.isClient) {
					rig.isKinematic = true;
					landingEffect.Emit (); 
					StartCoroutine (Reload (1.5f));
					usecolor3 = true;
					StopCoroutine ("Explosion");
					au.Stop ();
				}
			}
		}
		// Rocks hurt only above speed 10, scaled by x scale: 0.6 gives 0.6 / 1.2 * 100 = 50 damage
		// and 0.5 off floatC1.
		if (other.transform.name == "Rock1(Clone)") {
			if(other.transform.GetComponent<Rigidbody>().velocity.magnitude > 10){
				health -= (other.transform.localScale.x /1.2f)*100;
				floatC1 -= other.transform.localScale.x /1.2f;
			}
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Damage") {
			health -= hitDamage;
			floatC1 -= colorRedSpeed;
			usecolor3 = false;
		}
	}

	/// <summary>
	/// Applies on every peer the landing effects that an offline game runs directly in
	/// OnCollisionEnter.
	/// </summary>
	[RPC]
	void CannonLand ()
	{
		rig.isKinematic = true;
		landingEffect.Emit();  
		StartCoroutine(Reload(1.5f));
		usecolor3 = true;
		StopCoroutine("Explosion");
		au.Stop();
	}

	[RPC]
	void CannonShoot (Vector3 pos, Quaternion rot)
	{
		Instantiate(projectile, pos, rot);
	}
}
