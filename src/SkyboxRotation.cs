/*
 * Spins this object around its vertical axis at speed degrees per second.
 */
using UnityEngine;

public class SkyboxRotation : MonoBehaviour {

    public float speed = 5;

    void Start () {
	
	}
	
	void Update () {
        transform.Rotate(Vector3.up * Time.deltaTime * speed);
	}
}
