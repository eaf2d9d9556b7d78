/*
 * Each late frame, moves the camera along a time-driven circle of radius distance around the
 * target on X and Z, keeping its height, then faces the target.
 */
using UnityEngine;

public class CamRotate : MonoBehaviour {

	public Transform target;	
	
	public float distance = 3f;
	public float speed = 0.5f;
	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate()
    {
        transform.position = new Vector3(target.position.x + Mathf.Sin(Time.time) * distance,
            transform.position.y, target.position.z + Mathf.Cos(Time.time) * distance);
        transform.LookAt(target.position);
    }

}
