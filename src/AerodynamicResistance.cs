/*
 * Each physics step pushes against the body's local velocity with a per-axis force that grows with
 * speed squared and keeps its sign, scaled by a factor from the manager's car index.
 */
using UnityEngine;

[RequireComponent( typeof(Rigidbody) )]
public class AerodynamicResistance : MonoBehaviour 
{
	private mManager mmn;
	

	public Vector3 coefficients = new Vector3(3, 4, 0.5f);
	void FixedUpdate ()
	{
		Vector3 localVelocity = transform.InverseTransformDirection( rigidbody.velocity );
		Vector3 absVelocity = new Vector3(Mathf.Abs(localVelocity.x), Mathf.Abs(localVelocity.y), Mathf.Abs(localVelocity.z) );

		mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();

		

		// Car index 4 gives factor 2 and index 5 gives 1.3.
		float resFact = 2 - (mmn.choosenCar - 4) * 0.7f;
		Vector3 localForce = Vector3.Scale( Vector3.Scale(localVelocity, absVelocity), -resFact*coefficients);
		rigidbody.AddForce( transform.TransformDirection( localForce ) );
	}
}
