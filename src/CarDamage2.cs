/*
 * Two components turn hard collisions into visible damage by switching which child meshes render.
 * A fast collision records the contact point, a normalized force and a hit area, and stamps
 * CheckTime. A later Update then resolves it, once the car nearly stops, spins fast or 1.5 s pass,
 * by lowering the shared manager's CarCondition and swapping mesh sets in OnMeshForce. Damage
 * builds up per area in BrokenSpots, and a CarCondition of exactly 100 clears it again.
 */
using UnityEngine;

/// <summary>
/// Uses four renderers under the child Dummy, by their order from GetComponentsInChildren: 0 alone
/// is intact, 1 shows area-0 damage, 2 shows area-1 damage, and 3 shows both or a rollover.
/// </summary>
public class CarDamage2 : MonoBehaviour {
	private Transform bumper;
	private mManager mmn;

	public MeshFilter[] optionalMeshList;

	/// <summary>
	/// Stricked_ holds the car's speed at impact. While it is nonzero an impact is pending, and
	/// while it stays at 0.2 or more new impacts are ignored.
	/// </summary>
	public float Stricked_, Angular_;
	public Vector3 originPos_;
	/// <summary>
	/// force_ is the impact strength divided by maxCollisionStrength. Above 0.25 it causes damage,
	/// and above 0.58 it may move the car back.
	/// </summary>
	public float force_;
	public float CheckTime;
	public float maxMoveDelta = 3;
	public float maxCollisionStrength = 20;
	public float YforceDamp = 1.1f;
	public float demolutionRange = 12.5f;
	public int TouchesScore;

	public float impactDirManipulator = 0.2f;

	/// <summary>
	/// The position pushed half the gap further away from the contact point in x and z, used to
	/// pull a stalled car free after a heavy hit.
	/// </summary>
	public Vector3 posBeforeCollision;

	float sqrDemRange;
	int scanned;

	/// <summary>
	/// BrokenSpots holds damage per hit area, and above 7 an area counts as broken. Only slots 0
	/// and 1 are raised here.
	/// </summary>
	int[] BrokenSpots = new int[5];
	int[] SpotsNumbers = new int[27];

	MeshRenderer[] meshrenderers;

	int HitArea;

	public void Start()
	{
		mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
		sqrDemRange = 86.22f;
	}

	void Update()
	{
		if (mmn.mainMenu)
			return;

		// Rollover check: eulerAngles.z between 150 and 210 means the car is roughly upside down.
		// Setting both counters to 10 shows renderer 3 and costs 14 condition. It also makes this
		// test fail afterwards, so it fires once until a repair.
		if (BrokenSpots[1] < 8 || BrokenSpots[0]<8)
		{

			if(scanned != 0)
			{
				if( transform.rotation.eulerAngles.z >150)
				{
					if(transform.rotation.eulerAngles.z < 210)
					{
							BrokenSpots[1] = 10;
							BrokenSpots[0] = 10;

							mmn.CarCondition -= 14;

							for (int i = 3; i < 4; i++)
								meshrenderers [i].enabled = true;
							for (int i = 0; i < 3; i++)
								meshrenderers [i].enabled = false;
					}
				}
			}
		}
		
		if (scanned == 0) {
			
			// FindChild needs a child named Dummy, and its renderer order fixes the indices used
			// below.
			bumper = transform.FindChild ("Dummy");
			
			meshrenderers = bumper.GetComponentsInChildren<MeshRenderer> ();
			
			for (int i = 0; i < meshrenderers.Length; i++) {
				if (meshrenderers [i].name == "mashina")
					SpotsNumbers [0] = i;
				if (meshrenderers [i].name == "m_ashina")
					SpotsNumbers [1] = i;
				if (meshrenderers [i].name == "mashin_a")
					SpotsNumbers [2] = i;
				if (meshrenderers [i].name == "mas_hina")
					SpotsNumbers [3] = i;
				
			}
			
			scanned = 1;
			return;
		}
		
		// Waits at least 0.02 s after an impact that left the car moving, then resolves it once
		// speed drops below 0.4, angular speed passes 10 rad/s, or 1.5 s have passed.
		if (Time.time - CheckTime > 0.02f && Stricked_ > 0.1f) {
			if(rigidbody.velocity.magnitude < 0.4f || rigidbody.angularVelocity.magnitude > 10  || Time.time-CheckTime > 1.5f)
			{
				TouchesScore += 1;
				
				// An impact resolved by the 1.5 s timeout, or weaker than 0.25, is dropped without
				// damage. Example: force_ 0.4 costs 0.4 × 0.4 × 25 = 4 condition and adds round(4)
				// = 4 to its area, so two such hits break an area.
				if(Time.time-CheckTime < 1.5f && force_ > 0.25f)
				{
					OnMeshForce(originPos_, force_);
					mmn.CarCondition -= force_*force_*25;
					// A heavy hit that left the car almost still moves it to posBeforeCollision,
					// away from the contact.
					if(force_ > 0.58f) {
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
		
		// Repair: a condition of exactly 100 with any stored damage clears all counters and shows
		// renderer 0 alone.
		if (mmn.CarCondition == 100 && ((BrokenSpots [0] + BrokenSpots [1] + BrokenSpots [2] + BrokenSpots [3] + BrokenSpots [4])>0))
		{

			for(int i = 0; i < 5; i++)
				BrokenSpots[i] =0;

			for(int i = 0; i < 1; i++)
				meshrenderers [i].enabled = true;
			for(int i = 1; i < 4; i++)
				meshrenderers [i].enabled = false;
		}
	}
	
	
	
	// Callback for receiving contact points
	public void OnCollisionEnter (Collision collision) {

		Vector3 Velocityvec = collision.relativeVelocity;
		// YforceDamp scales the vertical part before both the 3.6 speed threshold and the force
		// use it.
		Velocityvec.y *= YforceDamp;


		Vector3 distance = transform.position-collision.contacts[0].point;

		if(Velocityvec.magnitude > 3.6f && Stricked_ < 0.2f)
		{

			// Example: car at x 10 and contact at x 12 give 10 + (10 − 12) / 2 = 9, half the gap
			// further away; y stays as it is.
			posBeforeCollision = new Vector3(transform.position.x+(transform.position.x-collision.contacts[0].point.x)/2, 
			                                 transform.position.y, // ignoring y axis force
			                                 transform.position.z+(transform.position.z-collision.contacts[0].point.z)/2);

			// Speed is weighted by how well the contact normal lines up with the direction from
			// contact to car. Relative speed 10 and a dot of 0.8 give 8, so force_ = 8 / 20 = 0.4.
			// A negative dot never passes the 0.25 damage test.
			float fvcoll = Velocityvec.magnitude * Vector3.Dot(collision.contacts[0].normal, distance.normalized);

			TouchesScore += 1;
			
			originPos_ = collision.contacts[0].point;
			
			force_ =  fvcoll/maxCollisionStrength;
			

			Stricked_ = rigidbody.velocity.magnitude;
			
			// Vector3.Angle returns 0 to 180, so area 0 means more than 140 degrees from forward
			// and area 1 means under 30; anything else is area 2, which changes no meshes.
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

		if (HitArea == 0) {
			
			// Records whether area 0 was already broken, so later hits there add damage but do not
			// redo the swap.
			bool NoRepaint = BrokenSpots [0] > 7;

			BrokenSpots [0] += Mathf.RoundToInt (force_ * 10);

			if (BrokenSpots [0] > 7 && NoRepaint == false)
			{
				// If area 1 is still intact, show renderer 1 alone; otherwise show renderer 3 for
				// both areas.
				if (BrokenSpots [1] < 8) 
				{
						for(int i = 1; i < 2; i++)
							meshrenderers [i].enabled = true;
						for(int i = 2; i < 4; i++)
							meshrenderers [i].enabled = false;
						meshrenderers [0].enabled = false;
				}
				else
				{
						for(int i = 3; i < 4; i++)
							meshrenderers [i].enabled = true;
						for(int i = 0; i < 3; i++)
							meshrenderers [i].enabled = false;
				}
			}

		}
		if (HitArea == 1) {

			// Mirror of area 0: show renderer 2 alone, or renderer 3 if area 0 is already broken.
			bool NorepairLeft = BrokenSpots [1] > 7;
			BrokenSpots [1] += Mathf.RoundToInt (force_ * 10);

			if (BrokenSpots [1] > 7 && NorepairLeft == false) {

				if (BrokenSpots [0] < 8) 
				{
						meshrenderers [2].enabled = true;
						for(int i = 0; i < 2; i++)
							meshrenderers [i].enabled = false;
						
						meshrenderers [3].enabled = false;
				}
				else
				{
						for(int i = 3; i < 4; i++)
							meshrenderers [i].enabled = true;
						for(int i = 0; i < 3; i++)
							meshrenderers [i].enabled = false;
				}
			
			}
		}
	}
}
/// <summary>
/// Same impact pipeline, but renderers are mapped by name into SpotsNumbers slots: 0–14 are the
/// intact set, 15–26 the area-1 set, 27–37 the area-0 set, and 38–49 further variants. It has no
/// rollover check.
/// </summary>
public class VWDamage : MonoBehaviour {
	private Transform VWDetails;
	private mManager mmn;
	
	public MeshFilter[] optionalMeshList;
	private MeshFilter[] meshfilters;
	
	public float Stricked_, Angular_;
	public Vector3 originPos_;
	public float force_;
	public float CheckTime;
	public float maxCollisionStrength = 20;
	public float YforceDamp = 1;
	public int TouchesScore;

	public Vector3 posBeforeCollision;

	float sqrDemRange;
	int scanned;
	
	int[] BrokenSpots = new int[5];
	/// <summary>
	/// A name that is not found leaves its slot at 0, so that slot addresses renderer 0.
	/// </summary>
	int[] SpotsNumbers = new int[53];
	
	MeshRenderer[] meshrenderers;
	
	int HitArea;
	
	void Start()
	{
		mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
	}
	
	void Update()
	{
		if (mmn.mainMenu)
			return;
		
		
		if (scanned == 0) {
			
			meshfilters = GetComponentsInChildren<MeshFilter> ();
			
			VWDetails = transform.FindChild ("Volskwagen");
			
			meshrenderers = VWDetails.GetComponentsInChildren<MeshRenderer> ();
			
			for (int i = 0; i < meshrenderers.Length; i++) {
				
				if (meshrenderers [i].name == "aluminium")
					SpotsNumbers [0] = i;
				if (meshrenderers [i].name == "backlght")
					SpotsNumbers [1] = i;
				if (meshrenderers [i].name == "black")
					SpotsNumbers [2] = i;
				if (meshrenderers [i].name == "body")
					SpotsNumbers [3] = i;
				if (meshrenderers [i].name == "chrome")
					SpotsNumbers [4] = i;
				if (meshrenderers [i].name == "glass")
					SpotsNumbers [5] = i;
				if (meshrenderers [i].name == "glassblk")
					SpotsNumbers [6] = i;
				if (meshrenderers [i].name == "headglas")
					SpotsNumbers [7] = i;
				if (meshrenderers [i].name == "nplate")
					SpotsNumbers [8] = i;
				
				if (meshrenderers [i].name == "plastbri")
					SpotsNumbers [9] = i;
				if (meshrenderers [i].name == "plastic")
					SpotsNumbers [10] = i;
				if (meshrenderers [i].name == "rearlght")
					SpotsNumbers [11] = i;
				if (meshrenderers [i].name == "braklght")
					SpotsNumbers [12] = i;
				if (meshrenderers [i].name == "Object01")
					SpotsNumbers [13] = i;
				if (meshrenderers [i].name == "headlght")
					SpotsNumbers [14] = i;
				
				if (meshrenderers [i].name == "aluminiu_m2")
					SpotsNumbers [15] = i;
				if (meshrenderers [i].name == "backlgh_t2")
					SpotsNumbers [16] = i;
				if (meshrenderers [i].name == "blac_k2")
					SpotsNumbers [17] = i;
				if (meshrenderers [i].name == "bod_y2")
					SpotsNumbers [18] = i;
				if (meshrenderers [i].name == "chrom_e2")
					SpotsNumbers [19] = i;
				if (meshrenderers [i].name == "glas_s2")
					SpotsNumbers [20] = i;
				if (meshrenderers [i].name == "glassbl_k2")
					SpotsNumbers [21] = i;
				if (meshrenderers [i].name == "nplat_e2")
					SpotsNumbers [22] = i;
				
				if (meshrenderers [i].name == "plastbr_i2")
					SpotsNumbers [23] = i;
				if (meshrenderers [i].name == "plasti_c2")
					SpotsNumbers [24] = i;
				if (meshrenderers [i].name == "rearlgh_t2")
					SpotsNumbers [25] = i;
				if (meshrenderers [i].name == "braklgh_t2")
					SpotsNumbers [26] = i;
				if (meshrenderers [i].name == "a_luminium")
					SpotsNumbers [27] = i;
				if (meshrenderers [i].name == "b_lack")
					SpotsNumbers [28] = i;
				if (meshrenderers [i].name == "b_ody")
					SpotsNumbers [29] = i;
				if (meshrenderers [i].name == "c_hrome")
					SpotsNumbers [30] = i;
				if (meshrenderers [i].name == "g_lass")
					SpotsNumbers [31] = i;
				if (meshrenderers [i].name == "g_lassblk")
					SpotsNumbers [32] = i;
				if (meshrenderers [i].name == "h_eadglas")
					SpotsNumbers [33] = i;
				if (meshrenderers [i].name == "n_plate")
					SpotsNumbers [34] = i;
				if (meshrenderers [i].name == "p_lastbri")
					SpotsNumbers [35] = i;
				
				if (meshrenderers [i].name == "p_lastic")
					SpotsNumbers [36] = i;
				if (meshrenderers [i].name == "h_eadlght")
					SpotsNumbers [37] = i;
				if (meshrenderers [i].name == "al_uminium")
					SpotsNumbers [38] = i;
				if (meshrenderers [i].name == "bl_ack")
					SpotsNumbers [39] = i;
				if (meshrenderers [i].name == "bo_dy")
					SpotsNumbers [40] = i;
				if (meshrenderers [i].name == "br_aklght")
					SpotsNumbers [41] = i;
				if (meshrenderers [i].name == "ch_rome")
					SpotsNumbers [42] = i;
				if (meshrenderers [i].name == "gl_ass")
					SpotsNumbers [43] = i;
				if (meshrenderers [i].name == "he_adglas")
					SpotsNumbers [44] = i;
				if (meshrenderers [i].name == "np_late")
					SpotsNumbers [45] = i;
				
				if (meshrenderers [i].name == "pl_astbri")
					SpotsNumbers [46] = i;
				if (meshrenderers [i].name == "pl_astic")
					SpotsNumbers [47] = i;
				if (meshrenderers [i].name == "re_arlght")
					SpotsNumbers [48] = i;
				if (meshrenderers [i].name == "ba_cklght")
					SpotsNumbers [49] = i;
				
			}
			
			// Hides every variant so only slots 0–14 render at the start.
			for (int i = 15; i < 50; i++)
				meshrenderers [SpotsNumbers[i]].enabled = false;
			scanned = 1;
			return;
		}
		
		if (Time.time - CheckTime > 0.02f && Stricked_ > 0.1f) {
			if(rigidbody.velocity.magnitude < 0.4f || rigidbody.angularVelocity.magnitude > 10  || Time.time-CheckTime > 1.5f)
			{
				TouchesScore += 1;
				
				if(Time.time-CheckTime < 1.5f && force_ > 0.25f)
				{
					OnMeshForce(originPos_, force_);
					mmn.CarCondition -= force_*force_*25;
					if(force_ > 0.58f) {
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
		
		if (mmn.CarCondition == 100 && ((BrokenSpots [0] + BrokenSpots [1] + BrokenSpots [2] + BrokenSpots [3] + BrokenSpots [4])>0))
		{
			for(int i = 0; i < 5; i++)
				BrokenSpots[i] =0;
			for (int i = 0; i < 15; i++)
				meshrenderers [SpotsNumbers [i]].enabled = true;
			for (int i = 15; i < 50; i++)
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
		
		if (HitArea == 0) 
		{
			// Second becomes 1 once either area is broken, so only the first area to break swaps
			// meshes.
			int Second = BrokenSpots [0] > 7 || BrokenSpots [1] > 7?1:0;
			
			BrokenSpots [0] += Mathf.RoundToInt (force_ * 10);
			
			if (BrokenSpots [0] > 7 && Second == 0)
			{
				// Shows the area-0 set and hides the intact slots except 1, 11 and 12, which stay
				// visible.
				for (int i = 27; i < 38; i++)
				{
					meshrenderers [SpotsNumbers [i]].enabled = true;
				}
				for (int i = 0; i < 15; i++) 
					if(i!=1 && i!=12 && i!=11)	
					meshrenderers [SpotsNumbers [i]].enabled = false;
			}
		}
		
		if (HitArea == 1) 
		{
			int Second = BrokenSpots [0] > 7 || BrokenSpots [1] > 7?1:0;
			
			BrokenSpots [1] += Mathf.RoundToInt (force_ * 10);

			if (BrokenSpots [1] > 7 && Second == 0)
			{
				// Shows the area-1 set and hides intact slots 0–12 except 7; slots 13 and 14 are
				// left as they were.
				for (int i = 15; i < 27; i++)
				{
					meshrenderers [SpotsNumbers [i]].enabled = true;
				}
				for (int i = 0; i < 13; i++) 
					if(i!=7)	
					meshrenderers [SpotsNumbers [i]].enabled = false;
			}
		}
	}
}
