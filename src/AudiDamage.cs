/*
 * Shows crash damage on a car by switching which child renderers are visible and lowering a shared
 * condition value. On its first active frame, Update finds the CarAU_DI child, maps renderer names
 * into SpotsNumbers slots and shows only the intact layer. OnCollisionEnter stores a strong enough
 * hit in fields. A later Update settles that hit by subtracting condition and calling OnMeshForce,
 * which picks two panels by mesh name, raises their counters in BrokenSpots and swaps layers once
 * a counter passes 7. Update also breaks both panels when the car is upside down and restores
 * everything when condition is exactly 100.
 */
using UnityEngine;

public class AudiDamage : MonoBehaviour
{
	/// <summary>
	/// Shared state from the ControlCenter object; Update reads mainMenu and CarCondition from it,
	/// and settled hits lower CarCondition.
	/// </summary>
	private mManager mmn;
	
	public MeshFilter[] optionalMeshList;
	private MeshFilter[] meshfilters;
	private MeshRenderer[] meshrenderers;
	private Transform AudiDetails;
	
	/// <summary>
	/// Damage counters; only slots 0 and 1 are raised, a value of 8 or more marks that panel as
	/// broken, and the upside-down check sets both to 10.
	/// </summary>
	private int[] BrokenSpots = new int[5];
	/// <summary>
	/// Maps fixed slots to indexes in meshrenderers: slots 0–7 and 24 form the intact layer, and
	/// slots 8–14, 15–18 and 19–23 form the damaged layers. A name that is not found leaves its
	/// slot at 0, so that slot points at the first renderer.
	/// </summary>
	private int[] SpotsNumbers = new int[27];	
		
	/// <summary>
	/// Speed when a qualifying hit happened; a value above 0.1 marks a hit that Update still has to
	/// settle.
	/// </summary>
	public float Stricked_;
	public float Angular_;	
	public float maxCollisionStrength = 20f;
	public float YforceDamp = 1f;
	
	public Vector3 originPos_;
	public float force_;
	public float CheckTime;
	
	public int TouchesScore;
	private float sqrDemRange;
	
	private int scanned;
	public Vector3 posBeforeCollision;
	// Use this for initialization	
	
	void Start ()
	{
		mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (mmn.mainMenu) {
			return;
		}
		
		// While either panel is broken and the car is not fully repaired, the rest of Update is
		// skipped, including settling a pending hit.
		if (BrokenSpots[1] > 7 || BrokenSpots[0] > 7) {
			if (mmn.CarCondition < 100) {
				return;
			}
		}

		if (BrokenSpots[1] < 8 || BrokenSpots[0] < 8) {
			
			if (scanned!=0) {
				// A roll between 160 and 200 degrees counts as upside down, so both panels are
				// marked broken and, of the damaged layers, only slots 8–14 stay shown.
				if (transform.rotation.eulerAngles.z > 160 && transform.rotation.eulerAngles.z < 200) {
					BrokenSpots[1] = 10;
					BrokenSpots[0] = 10;
							
					for(int sn=8;sn<15;sn++) 
					{		meshrenderers[SpotsNumbers[sn]].enabled =true;	}		  
					
					//1Righfront 4lefttop 5left bottom 6 right
					meshrenderers[SpotsNumbers[0]].enabled =false;
					meshrenderers[SpotsNumbers[1]].enabled =false;
					meshrenderers[SpotsNumbers[5]].enabled =false;
					meshrenderers[SpotsNumbers[6]].enabled =false;
					  
					meshrenderers[SpotsNumbers[2]].enabled =false;
					meshrenderers[SpotsNumbers[3]].enabled =false;
					meshrenderers[SpotsNumbers[24]].enabled =false;
					meshrenderers[SpotsNumbers[7]].enabled =false;
					  
					for (int sn=15;sn<24;sn++) 	{
						meshrenderers[SpotsNumbers[sn]].enabled =false;}
				}
			}
		}	
		
	// The renderer scan runs once, on the first frame outside the main menu, and that frame does
	// nothing else.
	if (scanned==0) {
		
	if (optionalMeshList.Length>0) meshfilters = optionalMeshList; else
		meshfilters = GetComponentsInChildren <MeshFilter>();
	AudiDetails = transform.FindChild("CarAU_DI");
	meshrenderers = AudiDetails.GetComponentsInChildren <MeshRenderer>();
			
	//name整理
	for (int ni=0;ni<meshrenderers.Length;ni++) {
		//1st layer
		if (meshrenderers[ni].name =="Object05") SpotsNumbers[0]=ni;
		if (meshrenderers[ni].name =="Layer0") SpotsNumbers[1]=ni;
		if (meshrenderers[ni].name =="Object08") SpotsNumbers[2]=ni;
		if (meshrenderers[ni].name =="Object09") SpotsNumbers[3]=ni;
		if (meshrenderers[ni].name =="Object13") SpotsNumbers[4]=ni;
		if (meshrenderers[ni].name =="Object14") SpotsNumbers[5]=ni;
		if (meshrenderers[ni].name =="Object15") SpotsNumbers[6]=ni;
		if (meshrenderers[ni].name =="Object16") SpotsNumbers[7]=ni;
		//2nd
		if (meshrenderers[ni].name =="L_ayer0") SpotsNumbers[8]=ni;
		if (meshrenderers[ni].name =="O_bject05") SpotsNumbers[9]=ni;
		if (meshrenderers[ni].name =="O_bject08") SpotsNumbers[10]=ni;
		if (meshrenderers[ni].name =="O_bject09") SpotsNumbers[11]=ni;
		if (meshrenderers[ni].name =="O_bject16") SpotsNumbers[12]=ni;
		if (meshrenderers[ni].name =="Ob_ject14") SpotsNumbers[13]=ni;
		if (meshrenderers[ni].name =="Ob_ject15") SpotsNumbers[14]=ni;
		//3rd
		if (meshrenderers[ni].name =="Lay_er0") SpotsNumbers[15]=ni;
		if (meshrenderers[ni].name =="Obj_ect05") SpotsNumbers[16]=ni;
		if (meshrenderers[ni].name =="Obj_ect14") SpotsNumbers[17]=ni;
		if (meshrenderers[ni].name =="Obj_ect15") SpotsNumbers[18]=ni;
		//4th
		if (meshrenderers[ni].name =="Ob_ject05") SpotsNumbers[19]=ni;
		if (meshrenderers[ni].name =="La_yer0") SpotsNumbers[20]=ni;
		if (meshrenderers[ni].name =="Ob_ject16") SpotsNumbers[21]=ni;
		if (meshrenderers[ni].name =="Ob_ject09") SpotsNumbers[22]=ni;
		if (meshrenderers[ni].name =="Ob_ject08") SpotsNumbers[23]=ni;
		//lid
		if (meshrenderers[ni].name =="Object10") SpotsNumbers[24]=ni;
	}
		
		// Start with only the intact layer visible.
		for (int sn=8;sn<24;sn++) {
			meshrenderers[SpotsNumbers[sn]].enabled =false;
		}
		
	scanned =1; 
	return;
	}
	
	// A pending hit is settled at least 0.02 s after it happened, once the car has nearly stopped,
	// spins faster than 10 rad/s, or 1.5 s have passed.
	if (Time.time-CheckTime>0.02f && Stricked_>0.1f) {
			if (rigidbody.velocity.magnitude < 0.4f || rigidbody.angularVelocity.magnitude>10 || Time.time-CheckTime>1.5f) {
				TouchesScore++;
				
				// Damage applies only inside the 1.5 s window; for example, force_ 0.6 removes
				// 0.6·0.6·25 = 9 condition points, and because 0.6 exceeds 0.58 a nearly stopped
				// car is moved back to posBeforeCollision.
				if (Time.time-CheckTime<1.5f && force_ > 0.25f) {
				OnMeshForce (originPos_, force_);
				mmn.CarCondition -= (force_*force_*25);
				if (force_>0.58f && rigidbody.velocity.magnitude<0.14f) transform.position = new Vector3(posBeforeCollision.x, posBeforeCollision.y, posBeforeCollision.z);
				}
				Stricked_ =0;
				CheckTime=0;
		}
	}	
	
		// Condition of exactly 100 with any recorded damage clears the counters and shows the
		// intact layer again.
		if (mmn.CarCondition==100 && (BrokenSpots[0]+BrokenSpots[1]+BrokenSpots[2]+BrokenSpots[3]+BrokenSpots[4])>0) {
		
			for(int sn=0;sn<5;sn++) BrokenSpots[sn]=0;
			for (int sn=0;sn<8;sn++) {		meshrenderers[SpotsNumbers[sn]].enabled =true;	}
			
			meshrenderers[SpotsNumbers[24]].enabled =true;	
			
			for(int sn=8;sn<24;sn++) 
			{
				meshrenderers[SpotsNumbers[sn]].enabled =false;
			}
	}
	}
	
	public void OnCollisionEnter(Collision collision)		
	{
		
		Vector3 actualForce = 				
				collision.relativeVelocity;
		actualForce.y *= YforceDamp;
			
			// Vector from the first contact point to the car's position, used to weight the hit by
			// how head-on it is.
			Vector3 directionalForce = (transform.position - collision.contacts[0].point);
			
			// Hits with a speed of 3.6 or less, and hits while Stricked_ is 0.2 or more, are
			// ignored.
			if (actualForce.magnitude>3.6f && Stricked_<0.2f) {
				
			// Fallback position moved half the contact offset further away on X and Z; a car at x
			// 10 hit at x 12 gets x 9.
			posBeforeCollision = new Vector3(transform.position.x+(transform.position.x - collision.contacts[0].point.x)/2,transform.position.y, transform.position.z+(transform.position.z - collision.contacts[0].point.z)/2);
			
			
            float dot =
            actualForce.magnitude *
            Vector3.Dot(
            collision.contacts[0].normal, directionalForce.normalized);
			
			TouchesScore++;	
			
			originPos_= collision.contacts[0].point;			
			// Impact along the contact normal divided by maxCollisionStrength; a dot of 12 with
			// the default of 20 gives 0.6.
			force_ = dot / maxCollisionStrength;
			Stricked_ = rigidbody.velocity.magnitude;
			Angular_ = rigidbody.angularVelocity.magnitude;			
			CheckTime = Time.time;
			}

	} 
	
	public void OnMeshForce (Vector3 originPos, float force) 
	{
		
		for (int i= 0; i<meshfilters.Length; i++) {
		
			// Here force only tags the panel: 5 means untouched, and 52 or 55 selects one of the
			// two damageable panels; other meshes keep the last sqrDemRange that was set.
			force =5;
			Vector3[] originVertices = meshfilters[i].mesh.vertices;			
				
			float lastdemPos = 1000, lastdemNeg =0;
			
			int numPos = -1;
			int numNeg =-1;
			float PosFinal, NegFinal, PosRange, NegRange;
			PosFinal=NegFinal=PosRange=NegRange=0;

			if (meshfilters[i].name.Contains("Object16")) 
			{
				sqrDemRange = 88.3f;					
				
				force = 55;
			}
			
			if (meshfilters[i].name.Contains("Object15"))
			{
				sqrDemRange = 68.6f;				
				force =52;
			}
			
	for(int j=0; j<originVertices.Length; j ++)
	{		
			// Vertices are scaled by this car's localScale, then placed using the mesh transform's
			// rotation and position.
			Vector3 scaledVertices =  Vector3.Scale(originVertices[j], transform.localScale);
			Vector3 vertexWorldPosition = meshfilters[i].transform.position + (meshfilters[i].transform.rotation* scaledVertices);
			Vector3 vertexToOrigin = vertexWorldPosition- originPos;
			
	
			if (vertexToOrigin.sqrMagnitude-sqrDemRange < lastdemPos) {
			 PosFinal = vertexToOrigin.sqrMagnitude;
			 PosRange = sqrDemRange;
			 lastdemPos = vertexToOrigin.sqrMagnitude-sqrDemRange; 
			 numPos = j;
			}
			
			// lastdemNeg ends as the largest squared distance minus sqrDemRange, or 0 if no value
			// is larger.
			if (vertexToOrigin.sqrMagnitude-sqrDemRange > lastdemNeg) {
				lastdemNeg = vertexToOrigin.sqrMagnitude-sqrDemRange;
				numNeg = j;
				NegFinal = vertexToOrigin.sqrMagnitude;
				NegRange = sqrDemRange;
			}
			
	}		
			if (force!=5)
			{
				// Counts only when every vertex lies within about 158 units of the hit, the square
				// root of 25000 plus 68.6. The counter rises by force_ times 10, rounded, so 0.6
				// adds 6, and the layer swap runs only on the first rise above 7.
				if (force ==52 && lastdemNeg < 25000) 
				{
				
					int lastStatus = (BrokenSpots[0]>7)?1:0;
					
					BrokenSpots[0] += Mathf.RoundToInt(force_*10);
					if (BrokenSpots[0]>7&&lastStatus==0) {
					for (int sn=19;sn<24;sn++) 
					{	meshrenderers[SpotsNumbers[sn]].enabled =true;}//19-23 lid
					
					// Which damaged layer appears depends on whether the other panel is already
					// broken.
					if (BrokenSpots[1]<8) 
						{ for (int sn=15;sn<19;sn++) {	meshrenderers[SpotsNumbers[sn]].enabled =true;	}
						 //visible 15-18-lid								
						meshrenderers[SpotsNumbers[0]].enabled =false; //visible 15-18-lid->0,1,5,6,spots
						meshrenderers[SpotsNumbers[1]].enabled =false;
						meshrenderers[SpotsNumbers[5]].enabled =false;
						meshrenderers[SpotsNumbers[6]].enabled =false;
						} else 
						{for (int sn=8;sn<15;sn++){ meshrenderers[SpotsNumbers[sn]].enabled =true; }
						
												meshrenderers[SpotsNumbers[5]].enabled =false;
							meshrenderers[SpotsNumbers[6]].enabled =false;
							for (int sn=15;sn<24;sn++) 
							{meshrenderers[SpotsNumbers[sn]].enabled =false;}							
							//8-14-19-23lid
						}
						}
				}
				
				// Same handling for the other panel, with a limit of about 155 units.
				if (force ==55 && lastdemNeg < 24000) 
				{				
					int lastStatus = (BrokenSpots[1]>7)?1:0;
					
					BrokenSpots[1] += Mathf.RoundToInt(force_*10);
					
					if (BrokenSpots[1]>7 && lastStatus==0) {
						
					for (int sn=19;sn<24;sn++) 
					{	meshrenderers[SpotsNumbers[sn]].enabled =true;}
					
					if (BrokenSpots[0]<8) 
					{
					meshrenderers[SpotsNumbers[0]].enabled =false;
					meshrenderers[SpotsNumbers[1]].enabled =false;
					meshrenderers[SpotsNumbers[2]].enabled =false;
					meshrenderers[SpotsNumbers[3]].enabled =false;
					meshrenderers[SpotsNumbers[24]].enabled =false;
					meshrenderers[SpotsNumbers[7]].enabled =false;
					} else 
					{for (int sn=8;sn<15;sn++){ meshrenderers[SpotsNumbers[sn]].enabled =true; }
						
						meshrenderers[SpotsNumbers[2]].enabled =false;
						meshrenderers[SpotsNumbers[3]].enabled =false;
						meshrenderers[SpotsNumbers[24]].enabled =false;
						meshrenderers[SpotsNumbers[7]].enabled =false;
						
							for (int sn=15;sn<24;sn++) 
							{meshrenderers[SpotsNumbers[sn]].enabled =false;}							
							//8-14-19-23lid
						}						
						}
						
				}
			}
		
	}//for I


	}
}
