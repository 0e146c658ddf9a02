using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulls rigidbodies tagged "Trash" that enter this trigger towards this object's position with a
/// constant force, whatever the distance.
/// </summary>
public class SphericalGravity : MonoBehaviour
{
    public bool active = true;
    public float acceleration = 10f;
    public List<Rigidbody> rig;
    Transform target;
    public float time = 1f;
    public bool limitedTime;

    void Start()
    {
        // The timer runs only once, from Start, so switching limitedTime on later has no effect.
        // After it expires, active stays false unless something else sets it.
        if(limitedTime)
            StartCoroutine(DisableGravity(time));
    }

    //Method used for gravity
    void FixedUpdate()
    {
        //If there are any rigidbodies and gravity is active
        if(rig.Count > 0 && active)
        {
            //For each rigidbody that is inside the force-collider
            for(int i = 0; i < rig.Count; i++)
            {
                //If the rigidbody regeristed is null
                if (rig[i] == null)
                {
                    //Remove the individual rigidbody from the list
                    rig.Remove(rig[i]);
                    //Check the same index again, as the next rigidbody has moved into it
                    i--;
                } else 
                {
                    //Transform Vector3 to a unit-vector when translating the force direction for cosistency.
                    rig[i].AddForce((transform.position - rig[i].transform.position).normalized * acceleration);
                }
            }
        }
    }

    //Method that is used if gravity is limited by time
    IEnumerator DisableGravity(float wait)
    {
        //Wait for the desired time
        yield return new WaitForSeconds(wait);
        //Set gravitiy to non-active
        active = false;
    }

    //Method that is used for when objects are entering the force-collider
    private void OnTriggerEnter(Collider other)
    {
        //If the colliding object has a rigidbody and the tag that is selected "Trash", apply the force to that object.
        if(other.GetComponent<Rigidbody>() != null && other.transform.tag == "Trash" && !rig.Contains(other.GetComponent<Rigidbody>()))
        {
            // The Contains check stops a body from being added twice, for example when it has
            // several colliders that each fire an enter event, which would double its pull.
            rig.Add(other.GetComponent<Rigidbody>());
        }
    }

    //Method that is used for when objects are leaving the force-collider
    private void OnTriggerExit(Collider other)
    {
        
        // Remove simply returns false for bodies that were never added, including untagged ones
        // and colliders without a rigidbody, so any exit can be passed in unchecked.
        rig.Remove(other.GetComponent<Rigidbody>());
    }
}
