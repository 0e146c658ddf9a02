using UnityEngine;
using System.Collections;

/// <summary>
/// Moves along its local up axis and explodes on the first raycast hit or when touching a push
/// trigger; otherwise it removes itself after 2 seconds.
/// </summary>
public class Projectile : MonoBehaviour {

    public float speed = 20;
    public GameObject[] explosion;
    public int explosionID;

    void Start () {
        StartCoroutine(DestroyTimer(2));
    }
	
	void Update () {
        Vector3 lastPosition = transform.position;
        transform.Translate(Vector3.up * Time.deltaTime * speed);

        // RAYCAST
        Vector3 fwd = transform.TransformDirection(Vector3.up);

        RaycastHit hit;
        // The ray runs from where the shot was last frame to 0.55 ahead of where it is now, so a fast
        // shot does not pass through thin colliders between frames, whatever the frame rate.
        if (Physics.Raycast(lastPosition, fwd, out hit, Vector3.Distance(lastPosition, transform.position) + 0.55f))
        {
            DestroyProjectile(hit.point);
        }
    }

    IEnumerator DestroyTimer(float wait)
    {
        yield return new WaitForSeconds(wait);
        Destroy(this.gameObject);
    }

    void OnTriggerStay(Collider other)
    {
        // Push triggers from either player destroy the shot, which is how a push deflects incoming
        // fire.
        if (other.tag == "Push" || other.tag == "Push2")
        {
            DestroyProjectile(transform.position);
        }
    }

    void DestroyProjectile(Vector3 pos)
    {
        Instantiate(explosion[explosionID], pos, transform.rotation);
        Destroy(this.gameObject);
    }

}
