using UnityEngine;

/// <summary>
/// Each frame copies target's material colour into material slot mID of this renderer; mID must be
/// a valid slot index.
/// </summary>
public class GetColor : MonoBehaviour {

    MeshRenderer ren;
    public MeshRenderer target;
    public int mID;
	// Use this for initialization
	void Start () {
        ren = GetComponent<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
        if (target != null)
	    {
	        ren.materials[mID].color = target.material.color;
	    }

	}
}
