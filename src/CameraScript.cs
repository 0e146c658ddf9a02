using UnityEngine;

public class CameraScript : MonoBehaviour {
	
	//Camera location stuff..
	public Transform camLocation1; //Server
	/// <summary>
	/// The client eases to this location, the server to camLocation1.
	/// </summary>
	public Transform camLocation2; //Client (Server opposite of this cam location)
	private GameScript game;
	public PaintScript paint;
	public MeshRenderer tex1;
	public MeshRenderer tex2;
	
	private bool updateLocation = true;
	
	void Start(){
		game = GameObject.Find("GameManager").GetComponent<GameScript>();
	}
	
	void Update () {
		//Normal (Non-Multiplayer) Mode 
		if (updateLocation == true){
			if(!Network.isServer){
				if(!Network.isClient){
					// Single player only moves the camera while no menu is shown.
					if(!game.splitscreen && !game.showMenu && !game.showMultiplayerMenu && !game.showSettings && !game.showCredits && !game.showGJLeaderboards){
						//Disable the animation component so I can change the FOV with a button and lerp the camera to the correct camLocation
						GetComponent<Animator>().enabled = false;
						// Factor deltaTime*4.5 covers about 7.5% of the remaining gap per frame at
						// 60 fps, so the move slows near the target.
						transform.position = Vector3.Lerp(transform.position, camLocation1.position, Time.deltaTime*4.5f);
						transform.rotation = Quaternion.Lerp(transform.rotation, camLocation1.rotation, Time.deltaTime*4.5f);
					}
				}
			}
		}
		
		//Multiplayer Server Mode
		if (updateLocation == true){
			if(Network.isServer){
				GetComponent<Animator>().enabled = false;
				transform.position = Vector3.Lerp(transform.position, camLocation1.position, Time.deltaTime*4.5f);
				transform.rotation = Quaternion.Lerp(transform.rotation, camLocation1.rotation, Time.deltaTime*4.5f);
				//If it is the server then set the server texture as the one to paint on
				paint.tex = tex1.material.mainTexture as Texture2D;
			}
		}
		
		//Multiplayer Client Mode
		if (updateLocation == true){
			if(Network.isClient){
				GetComponent<Animator>().enabled = false;
				transform.position = Vector3.Lerp(transform.position, camLocation2.position, Time.deltaTime*4.5f);
				transform.rotation = Quaternion.Lerp(transform.rotation, camLocation2.rotation, Time.deltaTime*4.5f);
				//If it is the client then set the client texture as the one to paint on
				paint.tex = tex2.material.mainTexture as Texture2D;
			}
		}
	}

}
