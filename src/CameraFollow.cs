/*
 * Each frame, places the camera at a fixed offset from the target (left, above and behind it) and
 * then turns the camera to face the target.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

    public Transform target;
    public float distanciaArriba;
    public float distanciaAtras;
    public float distanciaIzquierda;
	
	// Update is called once per frame
	void Update () {
        Vector3 posPlayer = target.position;

        transform.position = new Vector3(posPlayer.x - distanciaIzquierda, posPlayer.y + distanciaArriba, posPlayer.z - distanciaAtras);
        transform.LookAt(target);

	}
}
