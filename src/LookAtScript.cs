using UnityEngine;

public class LookAtScript : MonoBehaviour {
	public string targetTag;
	public Transform target;
	private GameScript game;
	
	// Use this for initialization
	void Start () {
		game = GameObject.Find("GameManager").GetComponent<GameScript>();
		// In split-screen the script disables itself, so no target is looked up.
		if (!game.splitscreen) {
			target = GameObject.FindWithTag(targetTag).transform;
		} else {
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(target) {
			transform.LookAt(target.position);
		}
	}
}
