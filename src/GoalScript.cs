/*
 * Turns a ball reaching this goal into a score, in one of two modes. In single-player, a ball
 * collision while the game runs scores only if the ball's positive flag is set; the goal then
 * flashes its material and light, and Update fades both back. In multiplayer, trigger entries
 * score instead: the server sends a buffered RPC for the goal's player, and splitscreen calls the
 * same scoring methods directly.
 */
using UnityEngine;

public class GoalScript : MonoBehaviour {
	private GameScript game;
	private Color normalColor;
	public Color goalColorEffect;
	private MeshRenderer ren;
	public Light l;
	public bool multiplayerMode;
	public bool goalFP1;
	public bool goalFP2;
	public Spacestation station;
	private float colorIntensity = 1.0f;
	// Use this for initialization
	void Start () {
		game = GameObject.Find("GameManager").GetComponent<GameScript>();
		if (!multiplayerMode) {
			ren = GetComponent<MeshRenderer>();
			normalColor = ren.material.color;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!multiplayerMode) {
			if(colorIntensity < 1){
				// colorIntensity climbs 3 per second from 0, so the flash fades back to
				// normalColor in about a third of a second; at 0.5 the color is halfway.
				colorIntensity += Time.deltaTime * 3;
				ren.material.color = Color.Lerp (goalColorEffect, normalColor, colorIntensity);
			}
			if(l.intensity > 0){
				// From 4 the light reaches zero in about 0.8 seconds and may end slightly below
				// zero.
				l.intensity -= Time.deltaTime * 5;
			}
		}
	}
	
	void OnCollisionEnter(Collision other) {
		if (!multiplayerMode){
			if(game.gameOver != true){
				if(other.transform.tag == "Ball") {
					if(other.transform.GetComponent<Ball>().positive){
						game.score = true;
						colorIntensity = 0;
						l.intensity = 4;
						station.goalEffect = true;
						// Clearing the flag stops the same ball from scoring again on later
						// collisions.
						other.transform.GetComponent<Ball>().positive = false;
					}
				}
			}
		}
	}
	void OnTriggerEnter(Collider other) {
		if (multiplayerMode) {
			if(Network.isServer) {
				if(other.tag == "Ball") {
					if(goalFP1) {
						// AllBuffered also replays the score to peers that connect later.
						GetComponent<NetworkView>().RPC("ScoreForPlayer1", RPCMode.AllBuffered);
					}
					if(goalFP2) {
						GetComponent<NetworkView>().RPC("ScoreForPlayer2", RPCMode.AllBuffered);
					}
				}
			}
		}
		if (multiplayerMode && game.splitscreen) {
			if (other.tag == "Ball") {
				if(goalFP1) {
					ScoreForPlayer1();
				}
				if(goalFP2) {
					ScoreForPlayer2();
				}
			}
		}
	}
	
	[RPC]
	void ScoreForPlayer1() {
		game.pScores1 += 1;
		Instantiate(game.explosionEffect[1], game.explosionLocation[2].position, game.explosionLocation[2].rotation);
		Instantiate(game.explosionEffect[1], game.explosionLocation[3].position, game.explosionLocation[3].rotation);
	}
	
	[RPC]
	void ScoreForPlayer2() {
		game.pScores2 += 1;
		Instantiate(game.explosionEffect[2], game.explosionLocation[4].position, game.explosionLocation[4].rotation);
		Instantiate(game.explosionEffect[2], game.explosionLocation[5].position, game.explosionLocation[5].rotation);
	}
}
