/*
 * Same collision-to-damage pipeline as the other damage components, for twelve renderers found by
 * name under a named child: SpotsNumbers slots 0–4 are intact parts and 5–11 damaged variants,
 * hidden at scan time. Impacts resolve within 1.1 s, and the rollover test uses 160–200 degrees.
 * Hit area 1 raises BrokenSpots[0] and area 0 raises BrokenSpots[1]. A repair at exactly 100
 * condition brings back slots 0–4.
 */
using UnityEngine;

public class GDamage : MonoBehaviour {

	private mManager mmn;

	public MeshFilter[] optionalMeshList;


	private MeshRenderer[] meshrenderers;
	private Transform McLarenDetails;


	public float Stricked_, Angular_;
	public Vector3 originPos_;
	public float force_;
	public float CheckTime;
	public float maxCollisionStrength = 20;
	public float YforceDamp = 1;

	public Vector3 posBeforeCollision;

	float sqrDemRange;
	int scanned;

	int[] BrokenSpots = new int[5];
	/// <summary>
	/// Only slots 0–11 are filled, and a name that is not found leaves its slot at 0.
	/// </summary>
	int[] SpotsNumbers = new int[60];

	int HitArea;
	public int TouchesScore;

	void Start()
	{
		mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
	}

	void Update()
	{
		if (mmn.mainMenu)
			return;
		// Rollover marks both counters broken, costs 14 condition and shows the combined damaged
		// look (slots 5, 7, 8, 10, 11). Counters at 10 keep it from firing again until a repair.
		if (BrokenSpots[1] < 8  || BrokenSpots[0]<8)
		{
			if(scanned != 0)
			{
				if( transform.rotation.eulerAngles.z >160)
				{
					if(transform.rotation.eulerAngles.z < 200)
					{
							BrokenSpots[1] = 10;
							BrokenSpots[0] = 10;

							mmn.CarCondition -= 14;

							for (int i = 0; i < 5; i++)
								meshrenderers [SpotsNumbers[i]].enabled = false;
							for (int i = 5; i < 12; i++)
								meshrenderers [SpotsNumbers [i]].enabled = true;

							meshrenderers [SpotsNumbers [6]].enabled = false;
							meshrenderers [SpotsNumbers [9]].enabled = false;
					}
				}
			}
		}

		// One-time scan. meshrenderers is only set here, which is why the rollover test checks
		// scanned first.
		if (scanned == 0) {
			
			McLarenDetails = transform.FindChild ("mcLaren");
			
			meshrenderers = McLarenDetails.GetComponentsInChildren<MeshRenderer> ();
			
			for (int i = 0; i < meshrenderers.Length; i++) {
				
				if (meshrenderers [i].name == "bonnet_ok")
					SpotsNumbers [0] = i;
				
				if (meshrenderers [i].name == "bump_front")
					SpotsNumbers [1] = i;
				
				if (meshrenderers [i].name == "chassis")
					SpotsNumbers [2] = i;
				
				if (meshrenderers [i].name == "stukladole")
					SpotsNumbers [3] = i;
				
				if (meshrenderers [i].name == "bump_rear")
					SpotsNumbers [4] = i;
				
				if (meshrenderers [i].name == "bump_rear_")
					SpotsNumbers [5] = i;

				if (meshrenderers [i].name == "chassis_")
					SpotsNumbers [6] = i;
				
				if (meshrenderers [i].name == "stukladole_")
					SpotsNumbers [7] = i;
				
				if (meshrenderers [i].name == "bumpfront")
					SpotsNumbers [8] = i;
				
				if (meshrenderers [i].name == "chssis")
					SpotsNumbers [9] = i;

				if (meshrenderers [i].name == "bonnetok")
					SpotsNumbers [10] = i;
				
				if (meshrenderers [i].name == "cassis_")
					SpotsNumbers [11] = i;
				
			}

			for (int i = 5; i < 12; i++)
						meshrenderers [SpotsNumbers[i]].enabled = false;

			scanned = 1;
			return;
		}
		
		if (Time.time - CheckTime > 0.02f && Stricked_ > 0.1f) {
			// Same resolution as the other components, but with a 1.1 s timeout. A hit resolved by
			// that timeout does no damage.
			if(rigidbody.velocity.magnitude < 0.4f || rigidbody.angularVelocity.magnitude > 10 || Time.time-CheckTime > 1.1f)
			{
				TouchesScore += 1;

				if(Time.time-CheckTime < 1.1f && force_ > 0.25f)
				{
					OnMeshForce(originPos_, force_);
					mmn.CarCondition -= force_*force_*25;
					if(force_ > 0.58f)
					{
						if(rigidbody.velocity.magnitude < 0.14f)
						{
							transform.position = new Vector3(posBeforeCollision.x, posBeforeCollision.y, posBeforeCollision.z);
						}
					}
				}

				Stricked_ = 0;
				CheckTime = 0;
			}
		}

		// Repair shows slots 0–4 and hides 5–11.
		if (mmn.CarCondition == 100 && ((BrokenSpots [0] + BrokenSpots [1] + BrokenSpots [2] + BrokenSpots [3] + BrokenSpots [4])>0))
		{
			for(int i = 0; i < 5; i++)
				BrokenSpots[i] =0;

			for(int i = 0; i < 5; i++)
				meshrenderers [SpotsNumbers [i]].enabled = true;
			for (int i = 5; i < 12; i++)
				meshrenderers [SpotsNumbers [i]].enabled = false;
		}
	}

	// Callback for receiving contact points
	public void OnCollisionEnter (Collision collision) {
		
		Vector3 Velocityvec = collision.relativeVelocity;
		Velocityvec.y *= YforceDamp;
		
		Vector3 distance = transform.position-collision.contacts[0].point;
		
		if(Velocityvec.magnitude > 3.6f && Stricked_ < 0.2f)
		{
			
			posBeforeCollision = new Vector3(transform.position.x+(transform.position.x-collision.contacts[0].point.x)/2, 
			                                 transform.position.y, // ignoring y axis force
			                                 transform.position.z+(transform.position.z-collision.contacts[0].point.z)/2);
			
			float fvcoll = Velocityvec.magnitude * Vector3.Dot(collision.contacts[0].normal, distance.normalized);
			
			TouchesScore += 1;
			
			originPos_ = collision.contacts[0].point;
			
			force_ =  fvcoll/maxCollisionStrength;
			
			
			Stricked_ = rigidbody.velocity.magnitude;
			
			if(Vector3.Angle(Velocityvec, transform.forward) > 140 && Vector3.Angle(Velocityvec, transform.forward) < 200)
				HitArea = 0;
			else if( Vector3.Angle(Velocityvec, transform.forward) > -30 && Vector3.Angle(Velocityvec, transform.forward) < 30)
				HitArea =1;
			else
				HitArea = 2;			
			
			Angular_ = rigidbody.angularVelocity.magnitude;
			
			CheckTime = Time.time;
		}
	}

	public void OnMeshForce (Vector3 originPos, float force) {

		if (HitArea == 1) 
		{
			// second is 1 once counter 0 is already broken, so only its first crossing past 7
			// swaps meshes.
			int second = BrokenSpots [0] > 7?1:0;

			BrokenSpots [0] += Mathf.RoundToInt (force_ * 10);

			if (BrokenSpots [0] > 7 && second == 0)
			{
				// With counter 1 intact, the area-1 look is slots 0, 1, 5, 6, 7. With both broken,
				// it is the combined look also used after a rollover.
				if (BrokenSpots [1] < 8 )
				{
						for (int i = 5; i < 8; i++)
							meshrenderers [SpotsNumbers [i]].enabled = true;
						for (int i = 2; i < 5; i++)
							meshrenderers [SpotsNumbers [i]].enabled = false;
						for (int i = 8; i < 12; i++)
							meshrenderers [SpotsNumbers [i]].enabled = false;
						for (int i = 0; i < 2; i++)
							meshrenderers [SpotsNumbers [i]].enabled = true;
				}
				else
				{
				for (int i = 0; i < 5; i++)
					meshrenderers [SpotsNumbers[i]].enabled = false;
				for (int i = 5; i < 12; i++)
					meshrenderers [SpotsNumbers [i]].enabled = true;
				meshrenderers [SpotsNumbers [6]].enabled = false;
				meshrenderers [SpotsNumbers [9]].enabled = false;
				}
			}
		}
		
		if (HitArea == 0) 
		{
			int second = BrokenSpots [1] > 7?1:0;
			BrokenSpots [1] += Mathf.RoundToInt (force_ * 10);

			if (BrokenSpots [1] > 7 && second == 0)
			{
				// With counter 0 intact, the area-0 look is slots 3, 4, 8, 9, 10; otherwise the
				// combined look.
				if (BrokenSpots [0] < 8 )
				{

						for (int i = 8; i < 11; i++)
							meshrenderers [SpotsNumbers [i]].enabled = true;
						for (int i = 0; i < 3; i++)
							meshrenderers [SpotsNumbers [i]].enabled = false;
						for (int i = 5; i < 8; i++)
							meshrenderers [SpotsNumbers [i]].enabled = false;

						for (int i = 3; i < 5; i++)
							meshrenderers [SpotsNumbers [i]].enabled = true;
						meshrenderers [SpotsNumbers [11]].enabled = false;
				}
				else
				{
					for (int i = 0; i < 5; i++)
						meshrenderers [SpotsNumbers[i]].enabled = false;
					for (int i = 5; i < 12; i++)
						meshrenderers [SpotsNumbers [i]].enabled = true;
					meshrenderers [SpotsNumbers [6]].enabled = false;
					meshrenderers [SpotsNumbers [9]].enabled = false;
				}
				
			}
		}
	}
}
