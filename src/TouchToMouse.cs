using UnityEngine;

public class TouchToMouse : MonoBehaviour {
	//This script makes it so touch inputs mimic mouse inputs.

	// Update is called once per frame
	void Update () {
		// Only the Began phase sends OnMouseDown, so a held touch counts as one click.
		foreach (Touch touch in Input.touches){
			Ray ray = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit)){
				if(touch.phase == TouchPhase.Began){
					hit.transform.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
				}
			}
		}			
	}
}
