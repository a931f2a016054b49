using UnityEngine;

public class CameraLookat : MonoBehaviour {

    public Transform target;
	
	// Update is called once per frame
	void Update () {
        // Turns to face the target without ever moving.
        transform.LookAt(target);

	}
}
