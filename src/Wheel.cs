using UnityEngine;

/// <summary>
/// One wheel of a car, on a child object of the body that holds the Rigidbody. Each physics step it
/// casts its suspension ray, pushes the body up with a spring and a damper, spins under the drive,
/// brake and friction torques, and pushes the body along and across its heading with tyre forces
/// that grow with slip and are capped by load times grip.
/// </summary>
public class Wheel : MonoBehaviour
{
	public float radius = 0.34f;
	public float suspensionTravel = 0.2f;
	public float suspensionRate = 45000f;
	public float damping = 4500f;
	public float inertia = 2.2f;
	public float grip = 1.5f;
	// Slip ratio (along) and side speed over forward speed (across) at which the tyre force peaks.
	public float peakSlipRatio = 0.1f;
	public float peakSlipAngle = 0.15f;
	public float brakeFrictionTorque = 4000f;
	public float handbrakeFrictionTorque = 0f;
	public float maxSteeringAngle = 28f;

	public float brake;
	public float handbrake;
	public float steering;
	public float driveTorque;
	public float driveFrictionTorque;
	public float drivetrainInertia;
	public float suspensionForceInput;

	public float angularVelocity;
	public float slipRatio;
	public float slipVelo;
	public float compression;

	private Rigidbody body;

	void Start ()
	{
		Transform t = transform;
		while (t != null && t.rigidbody == null)
		{
			t = t.parent;
		}
		if (t != null)
		{
			body = t.rigidbody;
		}
	}

	void FixedUpdate ()
	{
		if (body == null)
		{
			return;
		}
		float dt = Time.deltaTime;
		float totalInertia = inertia + drivetrainInertia;

		// Drive, then the brakes and the drivetrain's friction, which slow the spin but never reverse it.
		angularVelocity += driveTorque * dt / totalInertia;
		float frictionSpin = (brake * brakeFrictionTorque + handbrake * handbrakeFrictionTorque + Mathf.Abs(driveFrictionTorque)) * dt / totalInertia;
		angularVelocity = Mathf.Abs(angularVelocity) <= frictionSpin ? 0f : angularVelocity - Mathf.Sign(angularVelocity) * frictionSpin;

		Vector3 up = body.transform.up;
		RaycastHit hit;
		if (!Physics.Raycast(transform.position, -up, out hit, radius + suspensionTravel))
		{
			compression = 0f;
			slipRatio = 0f;
			slipVelo = 0f;
			return;
		}

		// Suspension: 0 fully out, 1 fully in. Past fully in the spring goes on as a bump stop.
		float travel = 1f - (hit.distance - radius) / suspensionTravel;
		float newCompression = Mathf.Clamp01(travel);
		float load = suspensionRate * travel * suspensionTravel + damping * (newCompression - compression) * suspensionTravel / dt + suspensionForceInput;
		compression = newCompression;
		if (load < 0f)
		{
			load = 0f;
		}
		body.AddForceAtPosition(up * load, transform.position);

		// The heading, turned by the steering, laid on the ground.
		Vector3 heading = body.transform.rotation * Quaternion.Euler(0f, steering * maxSteeringAngle, 0f) * Vector3.forward;
		Vector3 forward = (heading - hit.normal * Vector3.Dot(heading, hit.normal)).normalized;
		Vector3 side = Vector3.Cross(hit.normal, forward);

		Vector3 groundVelo = body.GetPointVelocity(hit.point);
		float forwardVelo = Vector3.Dot(groundVelo, forward);
		float sideVelo = Vector3.Dot(groundVelo, side);
		float slip = angularVelocity * radius - forwardVelo;
		// Near standstill slip is taken over 1 m/s so that the ratio stays finite.
		float speedScale = Mathf.Max(Mathf.Abs(forwardVelo), 1f);
		float maxForce = load * grip;
		float forwardForce = 0f;
		float sideForce = 0f;
		if (maxForce > 0f)
		{
			// Forces that grow with slip up to the peak, solved over the step (implicitly), so that
			// this wheel's share of the car and its spin never overshoot.
			float share = load / 9.81f;
			float spinResponse = radius * radius / totalInertia + 1f / share;
			forwardForce = slip * maxForce / (peakSlipRatio * speedScale + maxForce * spinResponse * dt);
			sideForce = -sideVelo * maxForce / (peakSlipAngle * speedScale + maxForce * dt / share);
			float total = Mathf.Sqrt(forwardForce * forwardForce + sideForce * sideForce);
			if (total > maxForce)
			{
				forwardForce *= maxForce / total;
				sideForce *= maxForce / total;
			}
			slip -= forwardForce * spinResponse * dt;
			sideVelo += sideForce * dt / share;
		}
		slipRatio = slip / speedScale;
		slipVelo = Mathf.Sqrt(slip * slip + sideVelo * sideVelo);

		angularVelocity -= forwardForce * radius * dt / totalInertia;
		body.AddForceAtPosition(forward * forwardForce + side * sideForce, hit.point);
	}
}
