using UnityEngine;

/// <summary>
/// Records whether a Game Jolt user is signed in when this object starts.
/// </summary>
public class GamejoltScript : MonoBehaviour
{

    public bool isSignedIn;
	// Use this for initialization
	void Start ()
	{
        isSignedIn = GameJolt.API.Core.MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    
}
