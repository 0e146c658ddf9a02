/*
 * Acts as a kill zone that destroys objects entering its trigger and decrements game.balls for
 * each Ball. In multiplayer mode the server removes Ball and Object through Network.Destroy, a
 * game without a network removes them locally, and a client does nothing. Outside multiplayer mode
 * Trash and Enemy are removed too.
 */
using UnityEngine;

public class DestroyTrigger : MonoBehaviour {
	public CleanerRobot cleaner;
	public GameScript game;
	public bool multiplayerMode;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (multiplayerMode == true) {
			if (Network.isServer) {
				if (other.tag == "Ball" || other.tag == "Object") {
					Network.Destroy (other.gameObject);
					if (other.tag == "Ball") {
						game.balls--;
					}
				}
			} else {
				if (!Network.isClient) {
					if (other.tag == "Ball" || other.tag == "Object") {
						Destroy (other.gameObject);
						if (other.tag == "Ball") {
							game.balls--;
						}
					}
				}

			}
		} else {
			if (other.tag == "Ball" || other.tag == "Object" || other.tag == "Trash" || other.tag == "Enemy") {

				if (other.tag == "Ball") {
					game.balls--;
				}

				Destroy (other.gameObject);
			}
		}


	}
}
