/*
 * Spawns three kinds of objects around its own position, each on its own timer. After firing, each
 * timer is reset to a random delay between its min and max rate. Single-player spawns obj1 and
 * obj2 items, the obj2 ones at a random scale that grows over time, plus obj3 items whose interval
 * slowly shrinks. Multiplayer spawns only obj3 items once the game has started: locally in
 * splitscreen, and with Network.Instantiate on the server.
 */
using UnityEngine;

public class ObjectSpawner : MonoBehaviour {
	public bool multiplayerMode;
	public GameObject[] obj1;
	public GameObject[] obj2;
	public GameObject[] obj3;
	private int spawnAmount;
	// Type 1: Normal ball
	public float spawnRateMin = 5;
	public float spawnRateMax = 10;
	private float nextSpawn = 10;
	// Type 2: Bombs
	public float spawnRateMin2 = 8;
	public float spawnRateMax2 = 15;
	private float nextSpawn2 = 10;
	public float avarageSize = 0.2f;
	// Type 3: Power Ups
	public float spawnRateMin3 = 20;
	public float spawnRateMax3 = 30;
	private float nextSpawn3 = 25;
	public GameScript game;
	public int objs3 = 1;
	public bool active = false;
	
	void Start () {
		// The first spawns wait the full max delay: with the defaults 10, 15 and 30 seconds.
		nextSpawn = Time.time + spawnRateMax;
		nextSpawn2 = Time.time + spawnRateMax2;
		nextSpawn3 = Time.time + spawnRateMax3;
	}
	
	// Update is called once per frame
	void Update () {
		if (active == false && game.gameStarted == true && multiplayerMode == true) {
			active = true;
		}
		if (nextSpawn < Time.time && game.gameOver != true && multiplayerMode == false) {
			// x varies by plus or minus 3 around the spawner and z from -2 to 4.2, so the area is
			// shifted toward positive z.
			Vector3 spPos = new Vector3(transform.position.x + Random.Range (-3f, 3f), transform.position.y , transform.position.z + Random.Range (-2f, 4.2f));
			GameObject clone = Instantiate(obj1[0], spPos, transform.rotation) as GameObject;
			nextSpawn = Time.time + Random.Range (spawnRateMin,spawnRateMax);
		}
		if (nextSpawn2 < Time.time && game.gameOver != true && multiplayerMode == false) {
			Vector3 spPos = new Vector3(transform.position.x + Random.Range (-3f, 3f), transform.position.y , transform.position.z + Random.Range (-2f, 4.2f));
			GameObject clone = Instantiate(obj2[0], spPos, transform.rotation) as GameObject;
			// At the starting avarageSize of 0.2 the scale is between 0.1 and 0.4; at the 1.2 cap,
			// between 1.1 and 1.4.
			float randomSize = Random.Range (avarageSize - 0.1f, avarageSize + 0.2f);
			Vector3 objSize = new Vector3(randomSize, randomSize, randomSize);
			clone.transform.localScale = objSize;
			nextSpawn2 = Time.time + Random.Range (spawnRateMin2,spawnRateMax2);
		}
		if (nextSpawn3 < Time.time && game.gameOver != true) {
			if(multiplayerMode == false || (game.splitscreen == true && active == true)){
				Vector3 spPos;
				if(game.splitscreen) {
					spPos = new Vector3(transform.position.x + Random.Range (-3f, 3f), transform.position.y , transform.position.z + Random.Range (-4.2f, 4.2f));
					// objs3 is the exclusive upper bound of the obj3 index: at 1 only obj3[0]
					// spawns; at 2, index 0 or 1 does. Splitscreen sets 2 at once, single-player
					// after the second spawn.
					if(objs3 != 2){
						objs3 = 2;
					}
				} else {
					spPos = new Vector3(transform.position.x + Random.Range (-3f, 3f), transform.position.y , transform.position.z + Random.Range (-3f, 4.2f));
				}
				// The rotation combines the spawner's x and z components with y and w taken from
				// two separate random rotations.
				Instantiate(obj3[Random.Range(0,objs3)], spPos, new Quaternion(transform.rotation.x, Random.rotation.y, transform.rotation.z, Random.rotation.w));
				spawnAmount ++;
				if(spawnAmount == 2){
					objs3 = 2;
				}
				nextSpawn3 = Time.time + Random.Range (spawnRateMin3,spawnRateMax3);
			}
		}
		if (nextSpawn3 < Time.time && game.gameOver != true && active == true && multiplayerMode == true && Network.isServer) {
			if(objs3 != 2){
				objs3 = 2;
			}
			Vector3 spPos = new Vector3(transform.position.x + Random.Range (-3f, 3f), transform.position.y , transform.position.z + Random.Range (-4.2f, 4.2f));
			// Network.Instantiate in group 0 creates the item on every peer, not only the server.
			Network.Instantiate(obj3[Random.Range (0,objs3)], spPos, new Quaternion(transform.rotation.x, Random.rotation.y, transform.rotation.z, Random.rotation.w), 0);
			spawnAmount ++;
			nextSpawn3 = Time.time + Random.Range (spawnRateMin3,spawnRateMax3);
		}
		if(spawnRateMin3 > 5 && multiplayerMode == false){
			// At 0.045 per second, spawnRateMin3 falls from 20 to 5 in about 333 seconds and
			// spawnRateMax3 from 30 to 10 in about 444.
			spawnRateMin3 -= Time.deltaTime * 0.045f;
		}
		if(spawnRateMax3 > 10 && multiplayerMode == false){
			spawnRateMax3 -= Time.deltaTime * 0.045f;
		}
		if (avarageSize < 1.2f && multiplayerMode == false) {
			// Growing 0.002 per second, avarageSize takes 500 seconds to go from 0.2 to 1.2.
			avarageSize += Time.deltaTime * 0.002f;
		}
	}
}
