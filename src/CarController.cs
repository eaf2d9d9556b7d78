/*
 * Runs a player car racing a scripted rival that flies along a loaded route, and carves a groove
 * into the terrain along the track as the car advances. Start backs up the terrain and pauses the
 * game. While paused with the menu closed, Update restores the terrain and calls LoadTrack, which
 * reads the track files through TakeFromFiles and precomputes crater profiles with Relief. During
 * the race, Update follows the car's progress, carves the terrain through DestroyTerrain, scores
 * penalties, ends the race through LevelFinish and turns keys into throttle, brake and steering
 * for Drivetrain and the wheels. FixedUpdate moves the rival, damps tilts and jumps, and pushes a
 * stuck car free, while OnGUI draws the timer, condition, score and gap. Most coordination runs
 * through fields shared with mmn, above all GameStatus, colorElement, choosenCar, choosenUFO and
 * CarCondition.
 */
using UnityEngine;
using System;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (Drivetrain))]
	
public class CarController : MonoBehaviour
{
	/// <summary>
	/// Start multiplies the rigidbody's inertia tensor by this once, so 1.5 makes the body 50%
	/// harder to spin on every axis.
	/// </summary>
	public float inertiaFactor = 1.5f;		
	public Wheel[] wheels;					// The vehicle's TyreS
	/// <summary>
	/// Start copies its local position into rigidbody.centerOfMass only when this is assigned;
	/// otherwise the physics default stays.
	/// </summary>
	public Transform centerOfMass;			// The vehicle's center of mass
	
	/// <summary>
	/// Set once per airborne spell in Update after more than 22 frames in the air, then applied
	/// every frame as a yaw velocity change; reset to 0 on landing or when the car drops.
	/// </summary>
	private float koefTorque1;				// An extra rotation & resistance
	
	/// <summary>
	/// Rises and falls in Update at the rates below, is clamped to 0..1 and is written to each
	/// wheel only while the car is under the speed cap.
	/// </summary>
	public float brake;						// Braking
	/// <summary>
	/// Ramped per frame, clamped per car (0.9 to 1.8) and multiplied by the shift fade before it
	/// reaches the drivetrain.
	/// </summary>
	public float throttle;					// Throttle (gas)
	/// <summary>
	/// A signed value kept apart from throttle: the back key lowers it below zero, and it is
	/// clamped per car to ±1.4 up to ±1.9.
	/// </summary>
	public float throttleInput;				// Throttle (gas)
	public float steering;					// Steering
	/// <summary>
	/// Ramps 0..1 at one unit per second with Space, or at psevdoHandbrake units per second while
	/// the scripted stop is active.
	/// </summary>
	public float handbrake;					// Handbrake/E-brake
	/// <summary>
	/// Counts how stuck or overturned the car is; above 150 the race ends with GameStatus 2, and it
	/// resets to 0 once the car moves well with a key held.
	/// </summary>
	public Int32 AbnormalCondition;
	
	/// <summary>
	/// The squared distance to the last carved point once the finish is in range, and 1000 until
	/// then; below 20 (about 4.47 units) the car is braked to the finish.
	/// </summary>
	public float nearFinish = 1000f;
	
	private Drivetrain drivetrain;
	
	/// <summary>
	/// With -1 the first shift fade is (Time.time + 1) / 0.8, which clamps to full throttle right
	/// away.
	/// </summary>
	public float lastShiftTime = -1f;			
	
	/// <summary>
	/// The steering ramp rate is 1 / (time + veloTime × speed); at 10 m/s turning in takes 1.2 +
	/// 0.1 × 10 = 2.2 s for a full unit.
	/// </summary>
	public float steerTime = 1.2f;
	public float veloSteerTime = 0.1f;
	public float steerReleaseTime = 0.6f;
	/// <summary>
	/// Defaults to 0, so releasing the wheel always runs at 1 / 0.6 ≈ 1.67 units per second,
	/// whatever the speed.
	/// </summary>
	public float veloSteerReleaseTime;
	public float steerCorrectionFactor = 4f;
	
	/// <summary>
	/// The car's positions over the last 10 frames, newest at index 0, shifted every running frame;
	/// VeloCar uses entries 0 and 1 only after entry 9 holds a height above zero.
	/// </summary>
	public Vector3[] lastSpeps = new Vector3[10];
	/// <summary>
	/// The same 10-entry history, but shifted only in frames where an arrow key is held; mvd_ sums
	/// it.
	/// </summary>
	public Vector3[] lastSteps = new Vector3[10];
	
	/// <summary>
	/// Set to 1 after the finish block has been placed once; FixedUpdate also keeps the rival at
	/// the higher hover offset while it is 1.
	/// </summary>
	public Int32 FinishNear ;
	/// <summary>
	/// 0 while progress follows raw traec points through nearest_; it becomes 1 when the nearest
	/// point index reaches 5, and from then on progress walks all_positions through lastCrossed and
	/// lastWritten.
	/// </summary>
	public Int32 diveInto ;
	/// <summary>
	/// The index into all_positions of the last carved point; it moves by one per forward or
	/// backward step.
	/// </summary>
	public Int32 lastCrossed ;
	/// <summary>
	/// Counts forward steps in the all_positions walk and falls again when the car goes backward;
	/// it also indexes the per-track special zones.
	/// </summary>
	public Int32 lastWritten ;
	
	/// <summary>
	/// Indexes into marshrut records (6 floats each) nearest to the rival; it only moves forward,
	/// searching at most 99 records ahead.
	/// </summary>
	public  Int32 lastUFOspot ;
	/// <summary>
	/// Becomes 1 when the car rises above 19.5; FixedUpdate raises it while it corrects the car and
	/// clears it after 18 steps or once pitch falls under 10 degrees.
	/// </summary>
	public  Int32 prStatus ;
	/// <summary>
	/// The same forward-only record index, tracked for the player car.
	/// </summary>
	public  Int32 lastPlayerSpot;
	/// <summary>
	/// dAngle is a heading snapshot taken when kadr − lKadr exceeds 10; lKadr is set to kadr at
	/// each correction and lowered when the heading has drifted more than 50 degrees.
	/// </summary>
	public  float dAngle;
	public  float lKadr ;
	/// <summary>
	/// Race score base: the shown score is round(CarCondition) − 100 + ScoreRace − touches, floored
	/// at 10; for example 85 − 100 + 390 − 20 = 355.
	/// </summary>
	public  Int32 ScoreRace = 400;
	/// <summary>
	/// Set to 1 when the rival reaches the end of its route; at the finish it picks GameStatus 3
	/// instead of 1.
	/// </summary>
	public  Int32 Ufo_Finished ;
	
	/// <summary>
	/// After a shift the throttle fades back in as (Time.time − lastShiftTime) / 0.8, so 0.4 s
	/// after a shift it runs at half.
	/// </summary>
	public float shiftSpeed = 0.8f;
	
	/// <summary>
	/// Ramps run at Time.deltaTime / time per frame: 1 s to reach full throttle, a fall of 1.25 per
	/// second after release, and 5 per second while the wheels slip.
	/// </summary>
	public float throttleTime = 1f;
	public float throttleTimeTraction = 10f;
	public float throttleReleaseTime = 0.8f;
	public float throttleReleaseTimeTraction = .2f;
	
	/// <summary>
	/// When the accelerator is held and slipRatio is at least 0.1, true makes the throttle fall,
	/// and false lets it rise slowly over 10 s.
	/// </summary>
	public bool tractionControl = true;
	
	/// <summary>
	/// kadr counts FixedUpdate steps while the rival moves; the rival advances step_/slower route
	/// records per step; inmm and trassaLength are the float counts read from the route and track
	/// files; nearest_ is the traec point reached before diveInto.
	/// </summary>
	public Int32 kadr ,inmm ,slower = 5 ,step_ = 3 ,trassaLength ,nearest_;
	
	/// <summary>
	/// Counts consecutive Update frames that meet the airborne test; past 22 the yaw push starts.
	/// </summary>
	private  Int32 holdingInAir = 0;
	
	/// <summary>
	/// The next free slot in all_positions and all_heights for Relief(0), which fills from 0
	/// upward.
	/// </summary>
	public  Int32 current_point ;
	/// <summary>
	/// Heightmap origin of the last 20 m crater; the next crater only lowers the cells inside that
	/// previous patch, so overlapping grooves keep the deeper value.
	/// </summary>
	public  Int32 PreviousX ;
	public  Int32 PreviousZ ;
	
	private Terrain terr;
	private mManager mmn ;
	
	/// <summary>
	/// The camera's current_point and trassa_points guide the push direction in stuck recovery.
	/// </summary>
	private CarCamera  ccm;
	
	private Rigidbody body;
	
	/// <summary>
	/// FixedUpdate counts steps with a roll above 25 degrees and resets to 0 otherwise; past 30 it
	/// applies a counter-yaw.
	/// </summary>
	public Int32 timeInAIR = 0;

	protected const float DEPTH_METER_CONVERT = 0.05f;
	protected const float TEXTURE_SIZE_MULTIPLIER = 1.25f;
								
	/// <summary>
	/// Read in Start, and used to turn crater sizes in meters into heightmap sample counts.
	/// </summary>
	protected Int32 hmWidth; 			// heightmap width
    protected Int32 hmHeight; 			// heightmap height
    
	protected Int32 alphaMapWidth; 		// alpha terrain width
    protected Int32 alphaMapHeight;		// alpha terrain height
    
    public int terrainDeformationTextureNum = 1;
    
	protected int numOfAlphaLayers;
    
	/// <summary>
	/// Captured in Start and written back before every LoadTrack and on quit, so grooves from an
	/// earlier race never carry over.
	/// </summary>
	private float[,] heightMapBackup;	// holds heightmap at start of game in
													// case
													// it is modified
													
	private float[,,] alphaMapBackup;	// holds alphamap at start of game in case
													// it is modified
	
	public void DestroyTerrain(Vector3 pos, float craterSizeInMeters, int ii)
	{
		// Carves only while the race runs, or while paused when GameStatus is 7; the status 7
		// replay in Update depends on this, since paused is still true there.
		if (paused == false || mmn.GameStatus == 7)
		{
			DeformTerrain(pos, craterSizeInMeters, ii);
		}
	}
	
	///////////////////////////COLLISION TERRAIN/////////////
	protected void DeformTerrain(Vector3 pos, float craterSizeInMeters, int ii)
	{
		// Skips the height change when colorElement is 5 and lastWritten is in 74..78, unless
		// Director is 1; the barrier moves below still run.
		if (mmn.colorElement != 5 || ((lastWritten <= 78 && lastWritten >= 74) == false) || Director == 1){
		// Converts the world position to heightmap samples, then the crater size to sample counts;
		// with hmWidth 513 over a 500 m terrain, 20 m gives (Int32)(20 × 1.026) = 20 samples.
		Vector3 relativePos = GetRelativeTerrainPositionFromPos(pos, terr, hmWidth, hmHeight);
		Int32 width = (Int32)(craterSizeInMeters * (hmWidth / terr.terrainData.size.x)); 
		Int32 height = (Int32)(craterSizeInMeters * (hmHeight / terr.terrainData.size.z));
		
		// Centers the patch on the point; GetHeights takes x then y but returns [row = y, column =
		// x], hence modHeights[h_index, w_index].
		Int32 xBase = (Int32)(relativePos.x - (width / 2)); 
		Int32 yBase = (Int32)(relativePos.z - (height / 2));		
		
		
		float[,] modHeights = terr.terrainData.GetHeights(xBase, yBase, width, height);
		
		for (Int32 h_index = 0; h_index < height; h_index++)
		{
			for (Int32 w_index = 0; w_index < width; w_index++)
			{
				// A 26 m crater flattens every sample to the 0.084 plateau.
				if (craterSizeInMeters == 26f)
				{
					modHeights[h_index,w_index] = 0.084f;
				}	
				// A 20 m crater shapes a groove: profiles below 0.048 become 0.034 plus the
				// profile, and higher ones become the plateau. Outside the previous patch's
				// rectangle a cell is always set; inside it the cell is only lowered.
				if  (craterSizeInMeters == 20f)
               	{ 
				// all_heights is indexed [point, x offset, z offset], the transpose of modHeights.
				if (all_heights[ii,w_index,h_index] < 0.048f){
						if (ii < 0 || xBase + w_index < PreviousX || yBase + h_index < PreviousZ ||  xBase + w_index > PreviousX + size || yBase + h_index > PreviousZ + size || 0.034f + all_heights[ii,w_index,h_index] < modHeights[h_index,w_index]){
							modHeights[h_index,w_index] = 0.034f + all_heights[ii,w_index,h_index];
						}
					} else {
						modHeights[h_index,w_index] = 0.084f;
					
					}
					// Groove bottom is 0.034; this also lifts untouched samples lying below
					// 0.0338.
					if (modHeights[h_index,w_index]< 0.0338000f){
						 modHeights[h_index,w_index] = 0.034f;
					}
				}
			}
		}
		
		// Writes the patch back at the same origin it was read from.
		terr.terrainData.SetHeights(xBase, yBase, modHeights);
		// Remembers the origin for the overlap rule at the next 20 m crater.
		if (craterSizeInMeters == 20f){
			PreviousX = xBase;
			PreviousZ = yBase;
		}	
		}

				// After each groove crater, scans rocksTrees in 8-float records until a record
				// whose first value is under 1. A matching record moves barrier [+1] to (+2, +3,
				// +4); in status 7 the first and last matching record indices go to RangeStart and
				// RangeFinish for Update to apply again.
				if (craterSizeInMeters == 20f)
				{
					Int32 record = 0;
				while(true){

					if (rocksTrees[record * 8] < 1){
						break;
					}
					for (Int32 i = 0; i < 200; i++){
						// A record matches only when its first value equals ii, which must also
						// lie in 0..199 for the inner loop to reach it.
						if((int)rocksTrees[record * 8] == ii && (int)rocksTrees[record * 8] == i){
							if (mmn.GameStatus == 7){
								if (RangeStart == 0){
									RangeStart = record;
									}
								RangeFinish = record;						
							}
							Barriers[(int)rocksTrees[record * 8 + 1]].transform.position = new Vector3(rocksTrees[record * 8 + 2]  , rocksTrees[record * 8 + 3] , rocksTrees[record * 8 + 4]) ;
						}
					}
					record++;
				}
				}
				
	}
	
	protected void TextureDeformation(Vector3 pos, float craterSizeInMeters)
	{
		
	}
	
	private void LevelFinish()
	{
		// Parks the four rival bodies at fixed poses, so T_G must hold at least four objects.
		T_G[0].transform.position = new Vector3(0f,18.25f,21.2f);
		T_G[1].transform.position = new Vector3(0f,19.97f,21.82f);
		T_G[2].transform.position = new Vector3(-2.2f,19.9f,19.9f);
		T_G[3].transform.position = new Vector3(-2.84f,19.25f,21.8f);
		
		// Clears the scripted stop so the next race starts without the handbrake.
		psevdoHandbrake = 0;
		
		// Removes 8/9 of the velocity in one step.
		if (rigidbody.velocity.magnitude > 0.1f)
		{
			// set drag
			body.AddForce(-rigidbody.velocity * 8f / 9f ,ForceMode.VelocityChange);
		}
        
        brake = 0;
        throttle = 0;
        throttleInput = 0;
        // Opens the menu and freezes physics and Time.time through timeScale 0 until Update's
        // paused branch resumes the game.
        mmn.mainMenu = true;
        Time.timeScale = 0f;
        paused = true;
        // Every car object in mmn.avaliableCars is made active again.
        for (Int32 i = 0; i < mmn.avaliableCars.Length; i++){
		mmn.avaliableCars[i].active = true;
    		}
        
        // The rival just raced is recorded into looserUFO.
        mmn.looserUFO = mmn.choosenUFO;
	}
	
	private void TakeFromFiles(Int32 TrackN){
		// Builds file names from TrackN + 1, so track 2 reads "trassa3.tr", "traps3.tr" and
		// "marshr3.txt" from the working directory; each file holds one float per line.
		String path1 = "trassa" + (TrackN+1).ToString() + ".tr";
		String path2 = "traps" + (TrackN+1).ToString() + ".tr";
		String path3 = "marshr" + (TrackN+1).ToString() + ".txt";
		
		 // In status 7 Update restores the saved pose after LoadTrack, so the start pose is
		 // skipped here.
		 if(mmn.GameStatus != 7)
		 {
	     // start_points holds x,z pairs per track: track 1 starts at (12.73, 18.25, 166.3) with
	     // yaw 26.
	     transform.position = new Vector3 (start_points[TrackN * 2],18.25f, start_points[TrackN * 2 + 1]);
	     transform.eulerAngles = new Vector3(0f,start_angles[TrackN],0f);       
	     }
		
		///////// маршрут (идеальная траектория)
		  System.IO.StreamReader file3 = new System.IO.StreamReader (path3);
	      
	      Int32 counter3 = 0;
		      
	      if (file3 != null)
	      {
	 		while (!file3.EndOfStream){
		      // Fills marshrut with every line of the route file, leaving counter3 at the line
		      // count.
		      marshrut[counter3++] =  Convert.ToSingle ( file3.ReadLine ());
	      		}
	 		file3.Close();
	      	}
	        
        // The 0 written after the last value marks the route end that FixedUpdate tests for.
        marshrut[counter3] = 0;
	      
	      //////////// трасса - трек

	       System.IO.StreamReader file = new System.IO.StreamReader (path1);

			Int32 counter = 0;
			
			if (file != null)
	      	{
		      while (!file.EndOfStream)
		      {
		      	// traec holds x,z pairs: point k is (traec[2k], traec[2k+1]), so trassaLength/2 is
		      	// the point count.
		      	traec[counter++] = Convert.ToSingle ( file.ReadLine ());
		      }
		      file.Close();
			}


			//////////// препятствия - бочки
			
	        System.IO.StreamReader file2 = new System.IO.StreamReader (path2);
	        
	        if (file2 != null)
	        {
	        	Int32 j = 0;
	        	// Zeroes the first 7900 entries before reading, so the record scan in
	        	// DeformTerrain stops at the first record left empty.
	        	for (j = 0; j < 7900; j++ ){
	        		rocksTrees[j] = 0;
	        	}
	        j = 0;
	        	
	 		while (!file2.EndOfStream)
	        {
	 		        	rocksTrees[j++] = Convert.ToSingle ( file2.ReadLine ());
		      	}
	 		file2.Close();
		 	}
	      
	      /// длина трассы в точках
	       if (mmn.GameStatus != 7){
			// Status 7 keeps the counts from the earlier load.
			trassaLength = counter;
			inmm = counter3;
	       }
	}
	
	/// <summary>
	/// Builds groove profiles from traec. Each triple of points (shf+4, shf+5, shf+6), with shf
	/// rising by 2, is fitted with a circle; the arc from the first point is sampled in angular
	/// steps; and each sample more than √20 units from the last one stored gets a position in
	/// all_positions and a size × size height profile in all_heights.
	/// </summary>
	private void Relief(Int32 vid_)
	{
		
		
		////////////////// рельеф - определение трамплинов и ям  -  расчет массива  all_heights  ;  field x field = 20 x 20
		
		Int32 start_position;
		Int32 end_position;
		// Lead-in samples are kept from slot 1900 on, apart from the main sequence that Relief(0)
		// fills from current_point.
		Int32 position_ = 1900;

		// vid_ 1 runs shf = −3 and −1 (points 1..5). vid_ 0 runs shf = 1, 3, … below
		// trassaLength/2 − 6; 100 points give shf 1..43, and the last triple is points 47..49.
		if (vid_ == 1){
			start_position = -3;
			end_position = 1;
		}
		else{
			start_position = 1;
			end_position = trassaLength/2 - 6;
		}
		
		/////// норма для окружности, проходящей через 3 точки в плоскости XZ
		
		for (Int32 shf = start_position; shf < end_position; shf += 2){
			
			/////////// радиуc и центр coordinates
		Single zn = (2 * (traec[(shf + 4) * 2] - traec[(shf + 6) * 2]) *
				(traec[(shf + 6) * 2 + 1] - traec[(shf + 5) * 2 + 1]) 
				+ 
				2 * (traec[(shf + 5) * 2] - traec[(shf + 6) * 2]) * 
				(traec[(shf + 4) * 2 + 1] - traec[(shf + 6) * 2 + 1]));
		
		// bx1, bx2, xn1 and xn2 solve the equal-distance equations, so (xn1/zn, xn2/zn) is the
		// circle's center; zn is zero when the three points are collinear.
		Single bx1 =  Mathf.Pow(traec[(shf + 4) * 2],2) - 
						Mathf.Pow(traec[(shf + 6) * 2],2) + 
						Mathf.Pow(traec[(shf + 4) * 2 + 1],2) - 
						Mathf.Pow(traec[(shf + 6) * 2 + 1],2);
		Single bx2 = 	Mathf.Pow(traec[(shf + 6) * 2],2) - 
						Mathf.Pow(traec[(shf + 5) * 2],2) + 
						Mathf.Pow(traec[(shf + 6) * 2 + 1],2) - 
						Mathf.Pow(traec[(shf + 5) * 2 + 1],2);
		Single xn1 = bx1 * (traec[(shf + 6) * 2 + 1] - traec[(shf + 5) * 2 + 1]) + bx2 * (traec[(shf + 6) * 2 + 1] - traec[(shf + 4) * 2 + 1]);
		Single xn2 = bx1 * (traec[(shf + 5) * 2] - traec[(shf + 6) * 2]) + bx2 * (traec[(shf + 4) * 2] - traec[(shf + 6) * 2]);
		Single x_centr = xn1/zn;
		Single y_centr = xn2/zn;
		Single dx = x_centr - traec[(shf + 4) * 2];
		Single dy = y_centr - traec[(shf + 4) * 2 + 1];
		// The radius, as the distance from the center to the first point of the triple.
		Single R_centr = Mathf.Sqrt((dx * dx + dy * dy));
		///////// склон
		
		Vector2 d1 = new Vector2(traec[(shf + 4) * 2] - x_centr, traec[(shf + 4) * 2 + 1] - y_centr);
		Vector2 d2 = new Vector2(traec[(shf + 5) * 2] - x_centr, traec[(shf + 5) * 2 + 1] - y_centr);
		Vector2 d3 = new Vector2(traec[(shf + 6) * 2] - x_centr, traec[(shf + 6) * 2 + 1] - y_centr);
		Vector2 vvod = new Vector2(1f, 0f);
		
		// Vector2.Angle gives unsigned degrees in 0..180, while GetAngle gives signed radians;
		// Angle2 is in degrees, Angle3 and Angle0 in radians.
		Single Angle1 = Vector2.Angle(vvod,d1);
		Single Angle2 = Vector2.Angle(d1,d3);
		Single Angle3 = GetAngle(d1,d3);
		
		// Atan2 differences lie in (−2π, 2π); sweeps above 3.2 are moved down by 2π so the arc
		// goes the short way, for example 5.5 − 6.283 = −0.78.
		if (Angle3 > 3.2f){
				Angle3 = Angle3 - 2f * Mathf.PI;
		}
		
		Single Angle0 = GetAngle(vvod,d1);
		
		Single lDlin = Mathf.Sqrt((traec[(shf + 4) * 2] - traec[(shf + 6) * 2])*
							(traec[(shf + 4) * 2] - traec[(shf + 6) * 2]) +
							(traec[(shf + 4) * 2 + 1] - traec[(shf + 6) * 2 + 1]) * 
							(traec[(shf + 4) * 2 + 1] - traec[(shf + 6) * 2 + 1]));
		
		// Arcs spanning more than 60 degrees between the first and third point get the denser
		// factor 0.6.
		Single delPodKrivi = (Math.Abs(Angle2) > 60f ) ? 0.6f : 0.8f;

		// Step angle = sweep / (chord / 18 / factor): a 36-unit chord with factor 0.8 gives 2.5
		// steps, so a 0.5 rad sweep moves 0.2 rad per step.
		Single shag_ = Angle3/(lDlin/18f/delPodKrivi);


		/////////// доворот
		Int32 counter_point_ = 0;
		Int32 redundancy = 0;
		
		while(true){
			// Truncates the sample point on the circle at Angle0 + k × shag_ to whole units.
			Int32 carveX = (Int32)(x_centr + R_centr * Mathf.Cos(Angle0 + shag_*counter_point_));
			Int32 carveZ = (Int32)(y_centr + R_centr * Mathf.Sin(Angle0 + shag_*counter_point_));
			
					if (vid_ == 0){
						// Stores a sample only for the first two slots or when its squared
						// distance to the previous stored point exceeds 20; skipped samples add to
						// redundancy.
						if (current_point < 2 || (all_positions[current_point - 1,0] - carveX) * (all_positions[current_point - 1,0] - carveX) + (all_positions[current_point - 1,1] - carveZ) * (all_positions[current_point - 1,1] - carveZ) > 20 ){
						
						for (Int32 wf = 0; wf < size; wf++){
                    	for (Int32 sf = 0; sf < size; sf++){
						
						// Profile = 0.096 × (|r − R| / 9)³ for each cell's distance r to the
						// center. A cell 9 units off the arc gets 0.096, and 4.5 units gets 0.012;
						// the 0.048 plateau threshold falls about 7.14 units off. Values under
						// 0.005 are cut by 1.2.
						Single sampleDx = x_centr - (carveX + wf - size/2);
						Single sampleDy = y_centr - (carveZ + sf - size/2);
						Single sampleRadius = Mathf.Sqrt(sampleDx * sampleDx + sampleDy * sampleDy);
						all_heights[current_point,wf,sf] = 0.008f * (Mathf.Abs(sampleRadius - R_centr)/9f) * (Mathf.Abs(sampleRadius - R_centr)/9f) * (Mathf.Abs(sampleRadius - R_centr)/9f) * 12f;
						if (all_heights[current_point,wf,sf] < 0.005f){
							all_heights[current_point,wf,sf] = all_heights[current_point,wf,sf] / 1.2f;
						}
						}
                   		}
						
						all_positions[current_point,0] = carveX;
						all_positions[current_point,1] = carveZ;
						current_point = current_point + 1;
						}
						else {
						redundancy++;
						}
						// Segment (shf − 1)/2 ends up holding its stored count minus one, which is
						// why the carving in Update adds sectors_[l] + 1 per segment.
						sectors_[(shf-1) / 2] = counter_point_ - redundancy;
					}
					
					
					if (vid_ == 1){
					if (position_ < 1902 || (all_positions[position_ - 1,0] - carveX) * (all_positions[position_ - 1,0] - carveX) + (all_positions[position_ - 1,1] - carveZ) * (all_positions[position_ - 1,1] - carveZ) > 20 ){
					for (Int32 wf = 0; wf < size; wf++){
                    for (Int32 sf = 0; sf < size; sf++){
						
						Single sampleDx = x_centr - (carveX + wf - size/2);
						Single sampleDy = y_centr - (carveZ + sf - size/2);
						Single sampleRadius = Mathf.Sqrt(sampleDx * sampleDx + sampleDy * sampleDy);
						all_heights[position_,wf,sf] = 0.008f * (Mathf.Abs(sampleRadius - R_centr)/9f) * (Mathf.Abs(sampleRadius - R_centr)/9f) * (Mathf.Abs(sampleRadius - R_centr)/9f) * 12f;
						if (all_heights[position_,wf,sf] < 0.005f){
							all_heights[position_,wf,sf] = all_heights[position_,wf,sf] / 1.2f;
						}
				   		}
                    	}
						
						all_positions[position_,0] = carveX;
						all_positions[position_,1] = carveZ;
						position_ = position_ + 1;
						}
						else {
						redundancy++;
						}
						// Lead-in segments land at (3803 + shf)/2, that is 1900 for shf −3 and
						// 1901 for shf −1.
						sectors_[(3803 + shf) / 2] = counter_point_ - redundancy;
					}
			
					
		// Stops at the last step before passing the sweep: with a sweep of 0.5 and steps of 0.2
		// the samples are 0, 0.2 and 0.4. The next triple starts at this triple's third point.
		if ((shag_ * counter_point_ > Angle3 && shag_ * (counter_point_+1) < Angle3) || (shag_ * counter_point_ < Angle3 && shag_ * (counter_point_+1) > Angle3) ) { break; }
		// Caps the walk at 10001 steps.
		if (counter_point_ > 10000){
			break;
		}
		
		counter_point_++;
		}
		}
	}
	
	private void LoadTrack(Int32 TrackN)
	{
		////// расчет сложности
		switch (mmn.choosenUFO)
			{
			// Sets the rival's pace per rival and track: rival 1 on track 3 advances 5/7 of a
			// route record per fixed step. Values outside 1..4 keep the previous pace.
			case 1 :
			switch (TrackN)
			{
				case 0: slower = 3 ; step_ = 2 ; break;
				case 1: slower = 5 ; step_ = 4 ; break;
				case 2: slower = 3 ; step_ = 2 ; break;
				case 3: slower = 7 ; step_ = 5 ; break;
				case 4: slower = 8 ; step_ = 5 ; break;
				case 5: slower = 7 ; step_ = 6 ; break;
				case 6: slower = 7 ; step_ = 5 ; break;
				case 7: slower = 2 ; step_ = 1 ; break;
			}	
			break;
			
			case 2 :
			switch (TrackN)
			{
				case 0: slower = 9 ; step_ = 5 ; break;
				case 1: slower = 4 ; step_ = 3 ; break;
				case 2: slower = 9 ; step_ = 5 ; break;
				case 3: slower = 5 ; step_ = 3 ; break;
				case 4: slower = 2 ; step_ = 1 ; break;
				case 5: slower = 4 ; step_ = 3 ; break;
				case 6: slower = 5 ; step_ = 3 ; break;
				case 7: slower = 9 ; step_ = 4 ; break;
			}
			break;
			
			case 3 :
			switch (TrackN)
			{
				case 0: slower = 11 ; step_ = 5 ; break;
				case 1: slower = 3 ; step_ = 2 ; break;
				case 2: slower = 11 ; step_ = 5 ; break;
				case 3: slower = 9 ; step_ = 5 ; break;
				case 4: slower = 9 ; step_ = 4 ; break;
				case 5: slower = 3 ; step_ = 2 ; break;
				case 6: slower = 9 ; step_ = 5 ; break;
				case 7: slower = 11 ; step_ = 4 ; break;
			}
			break;
			
			case 4 :
			switch (TrackN)
			{
				case 0: slower = 5 ; step_ = 2 ; break;
				case 1: slower = 7 ; step_ = 4 ; break;
				case 2: slower = 5 ; step_ = 2 ; break;
				case 3: slower = 2 ; step_ = 1 ; break;
				case 4: slower = 3 ; step_ = 1 ; break;
				case 5: slower = 7 ; step_ = 4 ; break;
				case 6: slower = 11 ; step_ = 5 ; break;
				case 7: slower = 13 ; step_ = 4 ; break;
			}
			break;

			}
		/////// clear of UFO idealTrace & Player result list
		for (Int32 all = 0; all < 2000; all++){
			all_positions[all,0] = 0;
			all_positions[all,1] = 0;
		}
		
		// Clears the first 7900 of the 8000 time stamps.
		for (Int32 all = 0; all < 7900; all++){
			UFOTimes[all] = 0;
			playerTimes[all] = 0;
		}


		for (Int32 all1 = 0; all1 < 10; all1++){
			lastSpeps[all1].x = 0;
			lastSpeps[all1].y = 0;
			lastSpeps[all1].z = 0;
			lastSteps[all1].x = 0;
			lastSteps[all1].y = 0;
			lastSteps[all1].z = 0;
		}

 		// Relief(0) must start filling from slot 0.
 		current_point = 0;
		
	    // The camera is found by the object name "Main Camera".
	    ccm = GameObject.Find("Main Camera").GetComponent<CarCamera>();
		body = transform.rigidbody;
		//// damage ////
		switch (mmn.choosenCar){
			case 1: DScores = GameObject.Find("Renault").GetComponent<CarDamage2>();
				DScores.TouchesScore = 0; break;
			case 2: DScores1 = GameObject.Find("Car4").GetComponent<VWDamage>();
				DScores1.TouchesScore = 0; break;
			case 3: DScores2 = GameObject.Find("Gablota").GetComponent<GDamage>();
				DScores2.TouchesScore = 0; break;
			case 4: DScores3 = GameObject.Find("audi").GetComponent<AudiDamage>();
				DScores3.TouchesScore = 0; break;
		}
		// Status 7 keeps its progress counters; every other status resets the whole race state.
		if (mmn.GameStatus != 7){
	    ccm.flagSetCar = 0;
	    ccm.current_point = 0;
		dAngle = 0; lKadr = 0; timeonPoint = 0; pointforTime = 0; frozPos = new Vector3(0f,0f,0f); timeBarrier = 0; throttleInput = 0;
		drivetrain.throttleInput = 0; drivetrain.slipRatio = 0;
		TimeLockHelper = 0;
		// Stops the car in one step when it is moving faster than 0.2.
		if (rigidbody.velocity.magnitude > 0.2f)
			body.AddForce(-rigidbody.velocity ,ForceMode.VelocityChange);
		Ufo_Finished = 0;
		
		diveInto = 0;
		lastCrossed = 0; lastWritten = 0; lastUFOspot = 0; Director = 1;
		prStatus = 0; FinishNear = 0;  ScoreRace = 400; SpecialPartsSign = 0;
		kadr_ = 0; ReturnTime = 0f;
		nearFinish = 1000f;	mmn.CarCondition = 100f; AbnormalCondition = 0;
		lastPlayerSpot = 0; nearest_ = 0; kadr = 0;
		}
		//// выбор трассы ////
		
		TakeFromFiles(TrackN);
		
///////////////////// старт блоки (3D графика) ///////////////////		
		
		Start_Block = GameObject.Find("StartBlock");
		Start_Block2 = GameObject.Find("StartBlock2");
		
		Zamok = GameObject.Find("Stopor");
		
		// Start_Block2 starts at a fixed pose and is moved to the finish line in Update.
		Start_Block2.transform.eulerAngles = new Vector3(0f,20.38f,315.81f);
		Start_Block2.transform.position = new Vector3(3.95f, 18.3f, 119.89f);

		if (mmn.GameStatus != 7){
	   	// Takes the direction from the first to the second traec point and scales it so the larger
	   	// component is ±2.1 with the ratio kept: dx 4 and dz −2 become 2.1 and −1.05.
	   	Single dlinax = traec[2] - traec[0];
	   Single dlinaz = traec[3] - traec[1];
	   
	   if (Mathf.Abs(dlinax) > Mathf.Abs(dlinaz)){
		   dlinaz = dlinaz < 0 ? -Mathf.Abs(2.1f * dlinaz/dlinax) : Mathf.Abs(2.1f * dlinaz/dlinax);
		   dlinax = dlinax < 0 ? -2.1f : 2.1f;
		   }
		else {
		    dlinax = dlinax < 0 ? -Mathf.Abs(2.1f * dlinax/dlinaz) : Mathf.Abs(2.1f * dlinax/dlinaz);
		    dlinaz = dlinaz < 0 ? -2.1f : 2.1f;
		}
		
		// Reads start_angles by mmn.colorElement, the same index Update passes as TrackN; yaw 26 −
		// 90 = −64 wraps to 296.
		Single firstPointAngle = start_angles[mmn.colorElement] - 90f;
	   
	   if (firstPointAngle < 0)
	   {
	   		firstPointAngle = 360 + firstPointAngle;
	   }

		Start_Block.transform.eulerAngles = new Vector3(0f,firstPointAngle,316f);
		// Puts the start block 2.1 units behind the start point, against the track direction.
		Start_Block.transform.position = new Vector3
		(start_points[TrackN * 2] - dlinax,
		18.25f, start_points[TrackN * 2 + 1] - dlinaz);	
		
		// Shortens the offset for some cars; car 3 keeps the full 2.1.
		switch (mmn.choosenCar){
			case 1: dlinax *= 0.8f; dlinaz *= 0.8f; break;
			case 2: dlinax *= 0.92f; dlinaz *= 0.92f; break;
			case 4: dlinax *= 0.9f; dlinaz *= 0.9f; break;
		}
		
		
		// Puts Zamok in front of the car; Update lifts it to 25.25 at the first arrow key press.
		Zamok.transform.eulerAngles = new Vector3(0f,firstPointAngle,0f);
		Zamok.transform.position = new Vector3
		(transform.position.x + dlinax,
		18.25f, transform.position.z + dlinaz);		
		}
		
		
///////////////////// UFO bodies /////////////////////
		T_G = GameObject.FindGameObjectsWithTag("Enemy");

		for (Int32 rival = 0; rival < T_G.Length; rival++){
		
			Single xUFO = rival * 10 - T_G[mmn.choosenUFO - 1].transform.position.x;
			Single yUFO = T_G[mmn.choosenUFO - 1].transform.position.y + 3f;
			Single zUFO = 5f - T_G[mmn.choosenUFO - 1].transform.position.z;
				
			T_G[mmn.choosenUFO - 1].transform.Translate(xUFO, yUFO, zUFO);
			
			
			if (mmn.choosenUFO == rival + 1)
			{
			switch (rival){
			case 2: 
			UFObody = GameObject.Find("Mesh254");
			UFObody.renderer.material.color = new Color(0.51f, 0.87f, 0.74f, 1f);
			break;
			
			case 3: 
			UFObody = GameObject.Find("Mesh2_54");
			UFObody.renderer.material.color = new Color(0.8f, 0.54f, 0.83f, 1f);
			break;
			
			case 1: 
			UFObody = GameObject.Find("Mesh_254");
			UFObody.renderer.material.color = new Color(0.94f, 0.8f, 0.35f, 1f);
			break;
			
			case 0:
			UFObody = GameObject.Find("M_esh254");
			UFObody.renderer.material.color = new Color(0.56f, 0.73f, 0.92f, 1f);
			break;
			}
			}
		}
			
		// The rival starts at the first route record's x and z, 6 units above its y.
		Single x_0 = marshrut[0];
		Single y_0 = marshrut[1] + 6f;
		Single z_0 = marshrut[2];
		
		T_G[mmn.choosenUFO - 1].transform.position = new Vector3(x_0,y_0,z_0);
		T_G[mmn.choosenUFO - 1].transform.Rotate(-T_G[mmn.choosenUFO - 1].transform.rotation.x, 
					0, -T_G[mmn.choosenUFO - 1].transform.rotation.z);
		/// расчет рельефа
		Relief(0);
		// Both Relief calls need traec loaded by TakeFromFiles and current_point reset above.
		Relief(1);
	}
	
	private void Start()
	{
		// The damage component is fetched by object name before any race is loaded.
		DScores3 = GameObject.Find("audi").GetComponent<AudiDamage>();
		mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
		
		// Barriers are every object with the tag "q", in the order Unity returns them; rocksTrees
		// refers to them by index.
		Barriers = GameObject.FindGameObjectsWithTag("q");
		
		timeInAIR = 0;

        terr = Terrain.activeTerrain;
        
		
		// store current terrain height & alphamap settings, more will be
		// deformed in real time
		hmWidth = terr.terrainData.heightmapWidth;
		hmHeight = terr.terrainData.heightmapHeight;
		alphaMapWidth = terr.terrainData.alphamapWidth;
		alphaMapHeight = terr.terrainData.alphamapHeight;
		// Keeps the whole heightmap and alphamap so each race can start from the unmodified
		// terrain.
		heightMapBackup = terr.terrainData.GetHeights(0, 0, hmWidth, hmHeight);
		alphaMapBackup = terr.terrainData.GetAlphamaps(0, 0, alphaMapWidth,
				alphaMapHeight);

		if (centerOfMass != null)
		{
			rigidbody.centerOfMass = centerOfMass.localPosition;
		}
		
		rigidbody.inertiaTensor *= inertiaFactor;
		
		drivetrain = this.GetComponent(typeof(Drivetrain)) as Drivetrain;
		
		// Starts frozen; Update's paused branch loads the track once mmn.mainMenu goes false.
		Time.timeScale = 0f;
		paused = true;
	}
	
	private void OnApplicationQuit()
	{
		// TerrainData changes made in play mode stay in the asset, so the backup is written back
		// on quit.
		terr.terrainData.SetHeights(0, 0, heightMapBackup);
		terr.terrainData.SetAlphamaps(0, 0, alphaMapBackup);
		

        mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
		
		// Every car object is made active again on quit.
		for (Int32 i = 0; i < mmn.avaliableCars.Length; i++){
		mmn.avaliableCars[i].active = true;
    		}
	}	
	

	
	public Single GetAngle(Vector2 a, Vector2 b)
	{
    // Signed angle from a to b in radians, not wrapped, so it lies in (−2π, 2π): a = (1,0) and b =
    // (0,1) give π/2.
    return Mathf.Atan2(b.y,b.x) - Mathf.Atan2(a.y,a.x);
	}
	
	protected Vector3 GetNormalizedPositionRelativeToTerrain(Vector3 pos,Terrain terrain)
    {
		// The offset from the terrain origin divided by the size of terr; points inside the
		// terrain map to 0..1 on each axis.
		Vector3 tempCoord = (pos - terrain.gameObject.transform.position);
		Vector3 coord;
		coord.x = tempCoord.x / terr.terrainData.size.x;
		coord.y = tempCoord.y / terr.terrainData.size.y;
		coord.z = tempCoord.z / terr.terrainData.size.z;
		return coord;
	}
	
	protected Vector3 GetRelativeTerrainPositionFromPos(Vector3 pos, Terrain terrain, Int32 mapWidth, Int32 mapHeight)
	{
		Vector3 coord = GetNormalizedPositionRelativeToTerrain(pos,terrain);
		
		// Scales to map samples and drops height: a normalized x of 0.5 with width 513 gives
		// 256.5.
		return new Vector3(coord.x * mapWidth, 0, coord.z * mapHeight);
	}

	public float slipVelo
	{
		get
		{
			// The mean of the wheels' slipVelo; an empty array returns 0.
			float val = 0f;
			
			foreach (Wheel W in wheels)
			{
				val += W.slipVelo / wheels.Length;
			}
			
			return val;
		}
	}
	
	private void Update()
	{
		// While paused, removes 14/15 of the velocity each frame.
		if (paused == true)
        {
        
        // set drag
		if (rigidbody.velocity.magnitude > 0.1f)
			transform.rigidbody.AddForce(-rigidbody.velocity * 14f / 15f ,ForceMode.VelocityChange);
        
        // When the menu closes: status 6 resumes without a reload, status 7 reloads and then
        // replays the saved progress, and any other status starts a fresh race.
        if (mmn.mainMenu == false)
        {
        	if (mmn.GameStatus != 6)
        	{
			// The terrain must be restored before LoadTrack, because the replay below and the new
			// race both carve on top of it.
			terr.terrainData.SetHeights(0, 0, heightMapBackup);
			terr.terrainData.SetAlphamaps(0, 0, alphaMapBackup);
			
			LoadTrack(mmn.colorElement);			
			}
			
			if (mmn.GameStatus == 7){
			// Replays carving up to the larger of lastCrossed and lastWritten, plateau at j + 2
			// and groove at j, the same pairing as the live forward step.
			Int32 carvedUpTo = 0;
				if (lastCrossed > lastWritten){
					carvedUpTo = lastCrossed;
				}
				else
				{
					carvedUpTo = lastWritten;
				}
			
			for (Int32 j = 5; j < carvedUpTo; j++)
			{
			 		Vector3 position = new Vector3(all_positions[j + 2,0], 17f, all_positions[j + 2,1]);
			 	
			 		DestroyTerrain(position, 26f, j+2);
					
			 		position = new Vector3(all_positions[j,0], 17f, all_positions[j,1]);
					
			 		DestroyTerrain(position, 20f, j);
			}			

			Single x_, y_, z_;
			// Entries 1..3 of playerSettings are the saved position and entries 4..6 the saved
			// Euler angles.
			x_ = Convert.ToSingle(mmn.playerSettings[1]); 
			y_ = Convert.ToSingle(mmn.playerSettings[2]);
			z_ = Convert.ToSingle(mmn.playerSettings[3]);
			
			transform.position = new Vector3(x_,y_,z_);

			x_ = Convert.ToSingle(mmn.playerSettings[4]); 
			y_ = Convert.ToSingle(mmn.playerSettings[5]);
			z_ = Convert.ToSingle(mmn.playerSettings[6]);

			transform.eulerAngles = new Vector3(x_,y_,z_);

			T_G[mmn.choosenUFO - 1].transform.position = new Vector3(mmn.UFOCoord[0],mmn.UFOCoord[1] + 3,mmn.UFOCoord[2]);			
        	
			}
        	// TimeAnchor is reset except on resume (status 6), so a resumed timer continues;
        	// elapsed time is always Time.time − TimeAnchor + ReturnTime.
        	Time.timeScale = 1f;
        	paused = false;
        	if (mmn.GameStatus != 6){
        	TimeAnchor = (Single)Time.time;
			}
			
			if (mmn.GameStatus != 6)
			{
			// Moves each barrier by its offset to a row at x = 5 + 6q, y 11.37, z 498; barrier 2
			// goes to x 17.
			for (Int32 q = 0; q < Barriers.Length; q++)
				{
					Barriers[q].transform.Translate(5 + q*6 - Barriers[q].transform.position.x, 
					11.37f - Barriers[q].transform.position.y, 
					498f - Barriers[q].transform.position.z	);
				}
			}
			
			// GameStatus 0 marks the race as running.
			mmn.GameStatus = 0;
        }
        }
        
        // Applies the barrier moves recorded in status 7 again, then clears the range.
        if (RangeStart > 0 || RangeFinish > 0){
        	transform.rigidbody.AddForce(3f,0f,3f,ForceMode.VelocityChange);
        	for (Int32 i = RangeStart; i <= RangeFinish; i++)
			{
				Barriers[(int)rocksTrees[i * 8 + 1]].transform.position = new Vector3(rocksTrees[i * 8 + 2]  , rocksTrees[i * 8 + 3] , rocksTrees[i * 8 + 4]) ;
			}
        	RangeStart = 0;
        	RangeFinish = 0;
		}
		
		if (Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt))
        {
        	if (paused == false)
		        {
		            // Alt starts the scripted stop; the block below raises it every frame and
		            // calls LevelFinish with status 9 on the frame it reaches 4.
		            psevdoHandbrake++;
		            throttle = 0;
		            throttleInput = 0;
		        }
		        
        }
	
        // Near the finish (nearFinish ≤ 20) the finish block handles the stop instead.
        if (psevdoHandbrake > 0 && nearFinish > 20 && paused == false)
        {
        	if (psevdoHandbrake < 4)
	        {
	            psevdoHandbrake++;
	            throttle = 0;
	            throttleInput = 0;
	        }
	        else
	        {
	            LevelFinish();
                mmn.GameStatus = 9;
		   		return;
		   }
        }

       	// With the menu open, nothing past this point runs.
       	if (mmn.mainMenu)
        { 
            return;
        }
	  
	  for (Int32 i = 8; i > -1 ; i--){
		lastSpeps[i+1].x = lastSpeps[i].x;
		lastSpeps[i+1].y = lastSpeps[i].y;
		lastSpeps[i+1].z = lastSpeps[i].z;
		}

	  lastSpeps[0].x = transform.position.x;
	  lastSpeps[0].y = transform.position.y;
	  lastSpeps[0].z = transform.position.z;
	  
	  Single VeloCar = 1;
	  
	  // VeloCar = √(√(dx² + dy²) + dz²) for the last frame's move; it stays 1 until the history is
	  // full.
	  if (lastSpeps[9].y > 0){
			VeloCar = Mathf.Sqrt(Mathf.Sqrt((lastSpeps[0].x - lastSpeps[1].x) * (lastSpeps[0].x - lastSpeps[1].x) + 
			(lastSpeps[0].y - lastSpeps[1].y) * (lastSpeps[0].y - lastSpeps[1].y)) + 
			(lastSpeps[0].z - lastSpeps[1].z) * (lastSpeps[0].z - lastSpeps[1].z));		
		}
			
	  Int32 closestPoint = -1;
	  Single _min = 1000000; 
	  
	  // Together both checks set prStatus from 0 to 1 at any height above 19.5, whatever the
	  // pitch.
	  if  (transform.position.y > 19.5f)
	  {
	  if (transform.rotation.eulerAngles.x < 180f)
	 {
	 prStatus = (prStatus == 0) ? 1 : prStatus ;
	 }
	 }
	 
	if  (transform.position.y > 19.5f)
	  {
	 if (transform.rotation.eulerAngles.x >= 180f)
	 {
	 prStatus = (prStatus == 0) ? 1 : prStatus ;
	 }
	}
	
	 if (prStatus > 0){
		
		// On landing below 18.9 the jump state clears, and throttleInput is zeroed if the car
		// still moves more than 0.04 per frame.
		if (transform.position.y < 18.9f){
		
		if (VeloCar > 0.04f){
		throttleInput = 0f;
		}
		prStatus = 0;
	 }
	 }
	
	  /////////////////// ОБРЫВ (не влияющий на кинематику)
	  
	  if (transform.position.y <= 18.9f || transform.position.y < PreviousH - 0.02f){
	 		// On the ground, or falling more than 0.02 since last frame, the air counter and yaw
	 		// push reset.
	 		holdingInAir = 0; koefTorque1 = 0;
	  }

	if ( transform.position.y > 18.9f && (transform.position.y >= PreviousH - 0.02f)){
		// A low, nose-level hop more than 4 s after the last track point, outside the recovery
		// frame pattern, does not count as airborne.
		if (transform.position.y <= 21.2f && transform.rotation.eulerAngles.x <= 180f && Time.time - timeonPoint >= 4f && !(Check_Time == 0f && (kadr - lKadr > 10f || kadr - lKadr == 1f)))
		{
	 		holdingInAir = 0; koefTorque1 = 0;
		}
	
	
	    if (transform.position.y > 21.2f || transform.rotation.eulerAngles.x > 180f || Time.time - timeonPoint < 4f || (Check_Time == 0f && (kadr - lKadr > 10f || kadr - lKadr == 1f)) ){
	 		
	 		holdingInAir++;	
	 		// Past 22 frames the push is set once: 23^1.17 / 100 ≈ 0.39. It is negated when roll
	 		// and pitch sit on opposite sides of 180, halved under 3 m/s, and otherwise multiplied
	 		// by horizontal speed^0.4 / 2, so at 10 m/s 0.39 × 1.26 ≈ 0.49.
	 		if (holdingInAir > 22)
	 		{
	 		if (koefTorque1 == 0f)
	 		{
	 			koefTorque1 = Mathf.Pow(holdingInAir,1.17f)/100f;
	 			
	 			if ((transform.rotation.eulerAngles.z < 180f && transform.rotation.eulerAngles.x > 180f) || (transform.rotation.eulerAngles.z > 180f && transform.rotation.eulerAngles.x < 180f)) {
	 			koefTorque1 *= -1;
	 			}
				
				if(Mathf.Abs(rigidbody.velocity.x)<3 && Mathf.Abs(rigidbody.velocity.z)<3) { 
	 			koefTorque1 /= 2f;
	 			}
	 			else {
	 			koefTorque1 *= Mathf.Pow(Mathf.Pow(rigidbody.velocity.x * rigidbody.velocity.x + rigidbody.velocity.z * rigidbody.velocity.z,0.5f),0.4f)/2f;
	 			}
	 		}
	 		
	 		// Total angular speed; above 2 rad/s the counter restarts, while koefTorque1 keeps its
	 		// value until a landing clears it.
	 		Single rx_ = Mathf.Pow(rigidbody.angularVelocity.x * rigidbody.angularVelocity.x + rigidbody.angularVelocity.z * rigidbody.angularVelocity.z,0.5f);
	 		rx_ = Mathf.Pow(rigidbody.angularVelocity.y * rigidbody.angularVelocity.y + rx_ * rx_,0.5f);
	 		
	 		if (rx_ > 2)
	 		{
	 		holdingInAir = 0;
	 		}
	 		
	 		// Applied as a yaw velocity change every frame while the counter stays above 22.
	 		body.AddTorque(0f, koefTorque1,0f,ForceMode.VelocityChange);
	 			if (kadr - lKadr > 10f)
				{
	 				dAngle = transform.rotation.eulerAngles.y;
	 			}
	 						lKadr = kadr;
				if(Mathf.Abs(dAngle - transform.rotation.eulerAngles.y) > 50f){
				lKadr = lKadr - 1;
				}
	 		}
	 	}
	}
	  
	  ////////////////////// АНАЛИЗ - назойливые кадры
	if(Mathf.Abs(rigidbody.velocity.x) < 0.5f && Mathf.Abs(rigidbody.velocity.z) < 0.5f)
	 { if (transform.rotation.eulerAngles.z > 90f && transform.rotation.eulerAngles.z < 270f)
	 {
	 // Nearly stopped and upside down (roll 90..270) adds one per frame.
	 AbnormalCondition++;
	 }
	 // Every 15+ rival frames, a car tilted more than 18 degrees and barely moving gains a growing
	 // amount: upside down +3 + AbnormalCondition/4 (40 becomes 53), otherwise +1 +
	 // AbnormalCondition/10.
	 if(kadr - kadr_ > 15){
	 if ((transform.rotation.eulerAngles.z > 18f && 
	 		transform.rotation.eulerAngles.z < 342f) || 
	 		(transform.rotation.eulerAngles.x > 18f && 
	 		transform.rotation.eulerAngles.x < 342f)){
	 		
	if (VeloCar < 0.07f) {
	if (transform.rotation.eulerAngles.z > 90f && transform.rotation.eulerAngles.z < 270f)
	 {
	 AbnormalCondition += 3 + AbnormalCondition/4;
	 }
	 else {
	 AbnormalCondition += 1 + AbnormalCondition/10;

	 }

	// Costs one score point at most about once per second.
	if (Mathf.Round((Time.time - PenaltyTime) * 100f) / 100f > 1){
	 PenaltyTime = Time.time;
	 ScoreRace--;
	 }
	 // mvd_ here still holds the previous frame's sum, since it is rebuilt later in Update.
	 if (mvd_ < 0.35f && lastCrossed > 5 && Mathf.Round((Time.time - PenaltyTime) * 100f) / 100f > 1){
	 	PenaltyTime = Time.time;
	 	ScoreRace -= 3;
	 	}
	 
	 // Marks the frame of this check for the 15-frame spacing.
	 kadr_ = kadr;
	 }
	 	else if(kadr - kadr_ > 20) {
	 // A car level again after 20 frames clears both the marker and the counter.
	 kadr_ = 0;
	 AbnormalCondition = 0;
	 }
	 }
	 }
	 }
	 
	// Below 10 condition the car is braked to under 0.3, then the race ends with status 2.
	if (mmn.CarCondition < 10 ){	 
		if (rigidbody.velocity.magnitude > 0.3f){
			// set drag
			body.AddForce(-8f * rigidbody.velocity / 9f ,ForceMode.VelocityChange);
		}
		else
		{
			mmn.GameStatus = 2;
            LevelFinish();
            return;
		}
	}
	 
	// Too long stuck or overturned ends the race with status 2.
	if (AbnormalCondition > 150 ){
		mmn.GameStatus = 2;
		LevelFinish();
	   return;
	 }
	 
	// Elapsed race time over 100 s ends it with status 12.
	if (Time.time - TimeAnchor + ReturnTime > (Single)100){
		mmn.GameStatus = 12;
		LevelFinish();
		return;
	}
	
	///////// расчёт ближайшей точки на UFO Трассе ///////////
	if (kadr > 0){
	Single ufo , dset;
	Int32 youUFO = lastUFOspot;
	ufo = (T_G[mmn.choosenUFO - 1].transform.position.x - marshrut[lastUFOspot * 6]) * 
	(T_G[mmn.choosenUFO - 1].transform.position.x - marshrut[lastUFOspot * 6]) + 
	(T_G[mmn.choosenUFO - 1].transform.position.z - marshrut[lastUFOspot * 6 + 2]) * 
	(T_G[mmn.choosenUFO - 1].transform.position.z - marshrut[lastUFOspot * 6 + 2]);		
	for (Int32 i = lastUFOspot + 1; i < lastUFOspot + 100; i++){
	
		dset = (T_G[mmn.choosenUFO - 1].transform.position.x - marshrut[i * 6]) * 
			(T_G[mmn.choosenUFO - 1].transform.position.x -  marshrut[i * 6] ) + 
			(T_G[mmn.choosenUFO - 1].transform.position.z - marshrut[i * 6 + 2]) * 
			(T_G[mmn.choosenUFO - 1].transform.position.z - marshrut[i * 6 + 2]);
			
		if (ufo > dset){
			ufo = dset;
			youUFO = i;
		}
	}
	if (youUFO != lastUFOspot){
		for (Int32 i = lastUFOspot + 1; i <=  youUFO; i++){
			UFOTimes[i] = Time.time;
		}
			lastUFOspot = youUFO;
		}
	
	}
	//////// расчет ближайшей точки на игроке ///////
	if (lastUFOspot > 0){
	Single player , dsetp;
	Int32 youPlayer = lastPlayerSpot;
 	player = (transform.position.x - marshrut[lastPlayerSpot * 6]) * 
				(transform.position.x - marshrut[lastPlayerSpot * 6]) + 
				(transform.position.z - marshrut[lastPlayerSpot * 6 + 2]) * 
				(transform.position.z - marshrut[lastPlayerSpot * 6 + 2]);		
	for (Int32 i = lastPlayerSpot + 1; i < lastPlayerSpot + 100; i++){
	
		dsetp = (transform.position.x - marshrut[i * 6]) * 
				(transform.position.x - marshrut[i * 6]) + 
				(transform.position.z - marshrut[i * 6 + 2]) * 
				(transform.position.z - marshrut[i * 6 + 2]);
			
		if (player > dsetp){
			player = dsetp;
			youPlayer = i;
		}
	}
	if (youPlayer > lastPlayerSpot){
		for (Int32 i = lastPlayerSpot + 1; i <=  youPlayer; i++){
			playerTimes[i] = Time.time;
		}
			lastPlayerSpot = youPlayer;
		}
	}

	////////////// FINISH //////////////////
   if (lastCrossed > 10 && paused == false && all_positions[lastCrossed,0] < 1){
   // Past the last stored point (the slot at lastCrossed is empty), nearFinish becomes the squared
   // distance to the final stored point.
   nearFinish = (transform.position.x - all_positions[lastCrossed - 1,0]) * 
   				(transform.position.x - all_positions[lastCrossed - 1,0]) +
   				(transform.position.z - all_positions[lastCrossed - 1,1]) *
   				(transform.position.z - all_positions[lastCrossed - 1,1]);
   	
  	// Runs once: places the finish block at the final stored point, facing along the last two
  	// points.
  	if (FinishNear == 0){
   	Single delta1 = all_positions[lastCrossed - 1,0] - all_positions[lastCrossed - 2,0];
   	Single delta2 = all_positions[lastCrossed - 1,1] - all_positions[lastCrossed - 2,1];
   	if (all_positions[lastCrossed - 1,1] > 0 && all_positions[lastCrossed - 2,1] > 0){
   	// The segment's heading from the component ratio, in -90 to 90 degrees.
   	Single sh_ = 57.2957f * Mathf.Atan(delta1 / delta2) - 90f;
   	
	   // Wraps negative headings into 0..360: −30 becomes 330.
	   if (sh_ < 0){
	   		sh_ = 360 + sh_;
	   }
	   
   	if (Mathf.Abs(delta1) > Mathf.Abs(delta2)){
	   delta2 = delta2 < 0 ? -Mathf.Abs(2.1f * delta2/delta1) : Mathf.Abs(2.1f * delta2/delta1);
	   delta1 = delta1 < 0 ? -2.1f : 2.1f;
	   }
	else {
	    delta1 = delta1 < 0 ? -Mathf.Abs(2.1f * delta1/delta2) : Mathf.Abs(2.1f * delta1/delta2);
	    delta2 = delta2 < 0 ? -2.1f : 2.1f;
	}

		// Tracks 3 and 6 use the mirrored yaw.
		if (mmn.colorElement == 3 || mmn.colorElement == 6)
		{
		Start_Block2.transform.eulerAngles = new Vector3(0f,-sh_,340f);
		}
		else {
		Start_Block2.transform.eulerAngles = new Vector3(0f,sh_,340f);
		}
		Start_Block2.transform.position = new Vector3(all_positions[lastCrossed - 1,0], 20.45f, all_positions[lastCrossed - 1,1]);
   	}
	   
	   
	   // A rival below 14 is lifted by 14.8 so it stays in view at the finish.
	   if (T_G[mmn.choosenUFO - 1].transform.position.y < 14){
	   		T_G[mmn.choosenUFO - 1].transform.Translate(0f,14.8f,0f);
	   }
	   FinishNear = 1;
   	}
   	
   	// Within √20 units the scripted stop runs and 70% of the velocity is removed each frame.
   	if (nearFinish < 20){
   		psevdoHandbrake++; 
        throttle = 0f;
        throttleInput = 0f;
        body.AddForce(-rigidbody.velocity * 0.7f,ForceMode.VelocityChange);
		
		// The results file is written only on the first stop frame and only when a name other than
		// the default was entered.
		if (mmn.NameToEdit != "Player Name" && psevdoHandbrake == 1){
		String path = "results" + (mmn.colorElement + 1).ToString() + ".tr";
		System.IO.StreamWriter file = new System.IO.StreamWriter (path);
		Int32 rank = 0;
			// rank is where the new time goes among the 10 sorted entries; if it is slower than
			// all of them it equals 10 and nothing is inserted.
			for (rank = 0; rank < 10; rank++){
				if (mmn.rTimes[rank] > Time.time - TimeAnchor + ReturnTime){
				break;
				}
			}
		// Merges the new result into the 10 sorted entries of 3 lines each: with rank 2 it writes
		// old 0 and 1, then the new entry, then old 2..8, so the old tenth is dropped.
		for (Int32 count = 0; count < 10; count++){
				if (count < rank){
					file.WriteLine (mmn.rNames[count]);
					file.WriteLine (mmn.rTimes[count].ToString ());
					file.WriteLine (mmn.rPoints[count].ToString ());					
				}
				if (count == rank){
					file.WriteLine (mmn.NameToEdit);
					file.WriteLine ((Time.time - TimeAnchor + ReturnTime).ToString ());
					Int32 minus_ = 0;
					switch (mmn.choosenCar){
						case 1: minus_ += DScores.TouchesScore; break;
						case 2: minus_ += DScores1.TouchesScore; break;
						case 3: minus_ += DScores2.TouchesScore; break;
						case 4: minus_ += DScores3.TouchesScore; break;
					}
					
					// The stored points use the shown score formula, with a floor of 10.
					if (Mathf.Round(mmn.CarCondition) - 100f + ScoreRace - minus_ > 10f)
						file.WriteLine ((Mathf.Round(mmn.CarCondition) - 100f + ScoreRace - minus_).ToString ());
						else
						file.WriteLine ("10");
				}
				if (count > rank){
					file.WriteLine (mmn.rNames[count - 1]);
					file.WriteLine (mmn.rTimes[count - 1].ToString ());
					file.WriteLine (mmn.rPoints[count - 1].ToString ());	
				}
				}		
				file.Flush();
				file.Close();
				}
   	
   		
   		// Five frames into the stop the race ends: status 1 if the rival has not finished, 3 if it
   		// has.
   		if (psevdoHandbrake > 5) {
   			if (Ufo_Finished == 0) {   				
				mmn.GameStatus = 1;   			
   			}
   			else 
   			{
			mmn.GameStatus = 3;			
   			}
   		LevelFinish();
   		}
   	}
   }
   
   ////////////// director свои ориентиры
   Single pointing = (transform.position.x - all_positions[lastWritten,0]) * 
   				(transform.position.x - all_positions[lastWritten,0]) +
   				(transform.position.z - all_positions[lastWritten,1]) *
   				(transform.position.z - all_positions[lastWritten,1]);
   				
   // Squared distances from the car to the current, next and previous stored points; pointing3 is
   // 40000 when lastWritten ≤ 1, which blocks backward steps.
   Single pointing2 = (transform.position.x - all_positions[lastWritten + 1,0]) * 
   				(transform.position.x - all_positions[lastWritten + 1,0]) +
   				(transform.position.z - all_positions[lastWritten + 1,1]) *
   				(transform.position.z - all_positions[lastWritten + 1,1]);		

   				
   	Single pointing3 = 0;
   	
   	if (lastWritten > 1){
   	pointing3 = (transform.position.x - all_positions[lastWritten - 1,0]) * 
   				(transform.position.x - all_positions[lastWritten - 1,0]) +
   				(transform.position.z - all_positions[lastWritten - 1,1]) *
   				(transform.position.z - all_positions[lastWritten - 1,1]);
   	}
   	else 
   	{
   	pointing3 = 40000f;
   	}
   				
   	// While the slot at lastCrossed is empty the point timer keeps refreshing, which holds the
   	// 4-second airborne rule active.
   	if (all_positions[lastCrossed,0] < 1){
		timeonPoint = Time.time;
   	}
   				
   if (diveInto == 1){
   
   // Steps forward when the car is nearer the next point than the current one: plateau at
   // lastCrossed + 2 if stored, groove at lastCrossed, then both counters rise by one.
   if (all_positions[lastCrossed,0] > 1 || pointing > pointing3){
   	if (pointing > pointing2){
   	
   			if (all_positions[lastCrossed + 2,0] > 1){
	 		Vector3 position = new Vector3(all_positions[lastCrossed + 2,0], 17f, all_positions[lastCrossed + 2,1]);
	 	
	 		DestroyTerrain(position, 26f, lastCrossed + 2);
	 		}
			
	 		Vector3 position2 = new Vector3(all_positions[lastCrossed,0], 17f, all_positions[lastCrossed,1]);
						
			DestroyTerrain(position2, 20f, lastCrossed);
			
   			Director = 1;
   		lastWritten++;   		
    	lastCrossed = lastCrossed + 1;
    		timeonPoint = Time.time;
    		// SpecialParts holds 15 floats per track in three zones of 5: [+1] is the entry index
    		// stamped into [+4], [+0] the exit index stamped into [+3], and [+2] the target
    		// seconds.
    		Int32 zoneBase = mmn.colorElement * 15;
    		for (Int32 i = 0; i < 3; i++){
    		if (SpecialParts[zoneBase + i * 5 + 1] == lastWritten){
    			SpecialParts[zoneBase + i * 5 + 4] = Time.time;
    			SpecialPartsSign = 1;
    		}
    		if (SpecialParts[zoneBase + i * 5] == lastWritten){
    			SpecialParts[zoneBase + i * 5 + 3] = Time.time;
    			// Over target, loses 2 per whole second over: 15.1 s against 12.1 loses 6. Under
    			// 92% of target, gains 2 per second under: 10.0 s against 12.1 gains 4.
    			if (SpecialParts[zoneBase + i * 5 + 3] - SpecialParts[zoneBase + i * 5 + 4] > SpecialParts[zoneBase + i * 5 + 2]){
    				ScoreRace -= Mathf.RoundToInt(SpecialParts[zoneBase + i * 5 + 3] - SpecialParts[zoneBase + i * 5 + 4] - SpecialParts[zoneBase + i * 5 + 2]) * 2;
    				SpecialPartsSign = 0;
    			}
    		if (SpecialParts[zoneBase + i * 5 + 3] - SpecialParts[zoneBase + i * 5 + 4] < SpecialParts[zoneBase + i * 5 + 2] * 0.92f){
    				ScoreRace += Mathf.RoundToInt(SpecialParts[zoneBase + i * 5 + 4] - SpecialParts[zoneBase + i * 5 + 3] + SpecialParts[zoneBase + i * 5 + 2]) * 2;
    				SpecialPartsSign = 0;
    			}
    			// Only the first zone whose exit matches is scored.
    			break;
    		}
    		}
   		} else if (pointing > pointing3 && lastWritten > 1) {
   		// Stepping backward shows "Wrong direction!" and carves the point mirrored about
   		// lastWritten: lastWritten 30 and lastCrossed 34 carve 26. Both counters then fall
   		// together, keeping their gap.
   		Director = 0;
   			   				
   			if (lastCrossed <= 2 * lastWritten)
   				{
    			
   	    		Vector3 position3 = new Vector3(all_positions[2 * lastWritten - lastCrossed,0], 17f, all_positions[2 * lastWritten - lastCrossed,1]);
   	    		DestroyTerrain(position3, 20f, 2 * lastWritten - lastCrossed);
				}
   			
   			lastWritten = lastWritten - 1; 
   			lastCrossed = lastCrossed - 1;
    		timeonPoint = Time.time;
    		
    		// When the gap reaches past the main points, the whole lead-in from slot 1900 is
    		// carved again, sectors_[1900] + sectors_[1901] + 2 points.
    		if (lastCrossed > 2 * lastWritten){
    			for (Int32 i = 0; i < (sectors_[1900] + sectors_[1901] + 2); i++ ){
   	    		Vector3 position3 = new Vector3(all_positions[1900 + i,0], 17f, all_positions[1900 + i,1]);
   	    		DestroyTerrain(position3, 20f, 1900 + i);
    			}
    		}
    	}
    }
   }
	  if (diveInto < 1)
	  {
	  /////////////////// выбор точки
	  
	  for (Int32 i = nearest_; i < nearest_+2; i++){
			// Compares only points nearest_ and nearest_ + 1; reaching point 5 switches to the
			// all_positions walk.
			if(_min > (transform.position.x - traec[i * 2]) * (transform.position.x - traec[i * 2]) + (transform.position.z - traec[i * 2 + 1]) * (transform.position.z - traec[i * 2 + 1])){
				_min = (transform.position.x - traec[i * 2]) * (transform.position.x - traec[i * 2]) + (transform.position.z - traec[i * 2 + 1]) * (transform.position.z - traec[i * 2 + 1]);
				closestPoint = i;  
				if (closestPoint == 5){
					diveInto = 1;
				}
			}
			}

	  /// проверка и отмечение деформации
	  
	  if (nearest_ < closestPoint)
	  {
	    // On advancing, carves every stored point of segment nearest_, starting at the sum of
	    // sectors_[l] + 1 for l < nearest_: with sectors_ {3, 4, …} segment 2 starts at slot 9.
	    if (nearest_ < 40){
	    
	    Int32 firstCarve = 0;
	    for (Int32 l = 0; l < nearest_; l++){
	    	firstCarve += (sectors_[l] + 1);
	    }
	    

	    
	    for (Int32 hh = firstCarve; hh < firstCarve + sectors_[nearest_] + 1; hh++){
	    Vector3 position1 = new Vector3(all_positions[hh + 2,0], 17f, all_positions[hh + 2,1]);
	    
	    DestroyTerrain(position1, 26f, hh + 2);

			 		Vector3 position = new Vector3(all_positions[hh,0], 17f, all_positions[hh,1]);
			 		
			 		lastCrossed = hh;
					if (nearest_ == 4){
					lastWritten = 0;
					}
			 		DestroyTerrain(position, 20f, hh);
	    }
	    }
	    
	    nearest_ = nearest_ + 1;
	    
	    timeonPoint = Time.time;

		// The first advance turns the start block 180 degrees: yaw 296 becomes 116.
		if (nearest_ == 1)
   		{
	   		Single firstPointAngle = Start_Block.transform.eulerAngles.y - 180f;

	   			if (firstPointAngle < 0)
		   		{
		   		firstPointAngle = 360 + firstPointAngle;
		   		}
		   					   		
	   		Start_Block.transform.eulerAngles = new Vector3(0f,firstPointAngle,316f);
   		}
	    }
	    }
	  if (pointforTime != lastWritten * 10 + nearest_){
	  			// Packs both counters as lastWritten × 10 + nearest_.
	  			pointforTime = lastWritten * 10 + nearest_;
	  }
	  
	  /////////////////////////////////////////////////////////////////////
		
		
		// get car info:
		Vector3 carForward = transform.forward;
		Single speed = rigidbody.velocity.magnitude;
		Vector3 normalizedVelocity = rigidbody.velocity * (1 / speed);
		
		// The signed slip angle in radians between the heading and the velocity.
		Single angle = -Mathf.Asin(Mathf.Clamp(Vector3.Cross(normalizedVelocity, carForward).y, -1f, 1f));
		// The slip angle is normalised to the steering range.
		Single angleDeg = angle / (wheels[0].maxSteeringAngle * Mathf.Deg2Rad);
		
		// Below 1 m/s the slip angle is ignored.
		if (speed < 1f)
			angleDeg = 0f;
			
		Single targetSteering = 0f;
		// set steering target:
		
		Int32 roll = UnityEngine.Random.Range (1, 10);
		// Steering works every frame above condition 90; below that only when CarCondition/11 +
		// 1.1 beats a roll of 1..9. At 55 that is 6.1, working on 6 of 9 frames; at 20 it is 2.92,
		// on 2 of 9.
		float repair = mmn.CarCondition > 90 ? 1 : mmn.CarCondition / 11f + 1.1f - roll ;
		
		if (repair > 0){

		if (Input.GetKey(KeyCode.LeftArrow))
	        {
	          targetSteering = -1f;
	          WhereTurn = 1;
	        }

	        if (Input.GetKey(KeyCode.RightArrow))
	        {
	          targetSteering = 1f;
	          WhereTurn = 0;
	        }

		}
	
	// Reset every frame and summed only while an arrow key is held.
	mvd_ = 0;
	
	if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow)){
	// The first arrow key press lifts the Zamok block out of the way.
	if (Zamok.transform.position.y < 19f){
		Zamok.transform.position = new Vector3(Zamok.transform.position.x, 25.25f, Zamok.transform.position.z);
	}
	
	for (Int32 i = 8; i > -1 ; i--){
		lastSteps[i+1].x = lastSteps[i].x;
		lastSteps[i+1].y = lastSteps[i].y;
		lastSteps[i+1].z = lastSteps[i].z;
		}

	  lastSteps[0].x = transform.position.x;
	  lastSteps[0].y = transform.position.y;
	  lastSteps[0].z = transform.position.z;
	  
	  Single lastStep = 0;
	  
	  // Adds up the movement over the last 9 frames with a key held, using the same mixed root
	  // measure as above; lastStep keeps the latest single step.
	  for (Int32 ij = 0; ij < 9; ij++){
		if (lastSteps[ij+1].y > 0){
			mvd_ += Mathf.Sqrt(Mathf.Sqrt((lastSteps[ij].x - lastSteps[ij+1].x) * (lastSteps[ij].x - lastSteps[ij+1].x) + 
			(lastSteps[ij].y - lastSteps[ij+1].y) * (lastSteps[ij].y - lastSteps[ij+1].y)) + 
			(lastSteps[ij].z - lastSteps[ij+1].z) * (lastSteps[ij].z - lastSteps[ij+1].z));		
		}
		if (ij == 0){
			lastStep = mvd_;
		}
	  }
	  
	// Clear movement over 9 held frames clears the stuck counter.
	if (mvd_ > 0.88f && lastStep > 0.19f) {	
	 AbnormalCondition = 0;
	 }
	 
	// Holding keys without moving after point 5 costs 25 stuck points and 10 score points, at most
	// about once a second.
	if (mvd_ < 0.35f && lastCrossed > 5 && Mathf.Round((Time.time - PenaltyTime) * 100f) / 100f > 1){
	 AbnormalCondition += 25;
	 ScoreRace -= 10;
	 PenaltyTime = Time.time;
	 }
	
	}
	

	    // Steer towards targetSteering value
	    if (targetSteering < steering)
	    {
	      // Steering is (reversed)
	      Single steerDelta = 1 / (steering > 0 ? steerReleaseTime + veloSteerReleaseTime * speed : steerTime + veloSteerTime * speed);
	      // When steering sits on the far side of the slip angle the rate grows by (gap) × 4:
	      // steering 0.5 against −0.1 is 3.4 times faster.
	      if (steering > angleDeg) steerDelta *= 1f + (steering - angleDeg) * steerCorrectionFactor;
	      steering -= steerDelta * Time.deltaTime;
	      // Clamps so the ramp never overshoots the target.
	      if (targetSteering > steering) steering = targetSteering;
	    }
	    else if (targetSteering > steering)
	    {
	      Single steerDelta = 1 / (steering < 0 ? steerReleaseTime + veloSteerReleaseTime * speed : steerTime + veloSteerTime * speed);
	      if (steering < angleDeg) steerDelta *= 1 + (angleDeg - steering) * steerCorrectionFactor;
	      steering += steerDelta * Time.deltaTime;
	      if (targetSteering < steering) steering = targetSteering;
	    }
	
	    // The speed cap falls with damage: 100 above 92, 5 + 20/1.4 ≈ 19.3 at 80, and 2 + 20/5.07
	    // ≈ 5.9 at 30.
	    float maximoSpeed = mmn.CarCondition > 92 ? 100 : ((mmn.CarCondition > 60) ? (5f + (mmn.CarCondition - 60)/1.4f) : (2f + (mmn.CarCondition - 10)/5.07f));              
	    
		// At or above the cap the pedals are zeroed, the pedal logic is skipped and the wheel
		// brakes keep their last value.
		if (maximoSpeed <= rigidbody.velocity.magnitude){
		throttle = 0;
		brake = 0;
		}
		
		// Accelerate/brake if speed is less than maximum
		if (maximoSpeed > rigidbody.velocity.magnitude)
		{
			bool accel = Input.GetKey(KeyCode.UpArrow);
			bool back = Input.GetKey(KeyCode.DownArrow);
			
			// With an automatic gearbox in reverse (gear 0) the up and down keys swap.
			if (drivetrain.automatic == true && drivetrain.gear == 0)
			{
				accel = Input.GetKey(KeyCode.DownArrow);
				back = Input.GetKey(KeyCode.UpArrow);
			}
			
	        // Left Shift raises the throttle whatever the slip.
	        if (Input.GetKey(KeyCode.LeftShift))
	          {
	          	throttle += Time.deltaTime / throttleTime;
	          	throttleInput += Time.deltaTime / throttleTime;
	          }
	        else if (accel == true && psevdoHandbrake < 1)
	        {
	          if (drivetrain.slipRatio < 0.1f)
	            throttle += Time.deltaTime / throttleTime;
	          else if (!tractionControl)
	          	throttle += Time.deltaTime / throttleTimeTraction;
	          else
	            throttle -= Time.deltaTime / throttleReleaseTime;
	            
	          // Pressing the accelerator while throttleInput is negative jumps it to 0 first.
	          if (throttleInput < 0)
	          {
	          	throttleInput = 0;
	          }

	          throttleInput += Time.deltaTime / throttleTime;
	            
	          brake = 0;
	          
	          // Stuck recovery in FixedUpdate only starts within 1 s of a pedal press, and
	          // WherePush picks the push direction.
	          TimeLockHelper = Time.time;
	          WherePush = 0;
	        }
	        else if (drivetrain.slipRatio < 0.2f)
	        {
	        	throttle -= Time.deltaTime / throttleReleaseTime;
	        }
	        else
	        {
	        	throttle -= Time.deltaTime / throttleReleaseTimeTraction;
	        }

	        // Values of choosenCar outside 1..4 leave the throttle unclamped.
	        switch (mmn.choosenCar)
	        {
	        
	        	case 1:	throttle = Mathf.Clamp(throttle, 0.0f, 0.9f);
			        	break;
			    case 2:	throttle = Mathf.Clamp(throttle, 0.0f, 1.3f);
			        	break;
			    case 3:	throttle = Mathf.Clamp(throttle, 0.0f, 1.8f);
			        	break;
			    case 4:	throttle = Mathf.Clamp(throttle, 0.0f, 1.5f);
			        	break;
	        }
	        
	        if (back == true)
	        {
	          if (drivetrain.slipRatio < 0.2f)
	            brake += Time.deltaTime / throttleTime;
	          else
	            brake += Time.deltaTime / throttleTimeTraction;
	            
	          throttle = 0;
	          throttleInput -= Time.deltaTime / throttleTime;
	          TimeLockHelper = Time.time;
	          WherePush = 1;
	        }
	        else if (drivetrain.slipRatio < 0.2f)
	        {
	        	brake -= Time.deltaTime / throttleReleaseTime;
	        }
	        else
	        {
	        	brake -= Time.deltaTime / throttleReleaseTimeTraction;
	        }
	        
	        // Below 70 condition the pedal output shrinks with damage; at 40 it drops to 40% of
	        // its value.
	        if (mmn.CarCondition < 70){
	        	// Only one pedal is scaled: the throttle when brake is exactly 0, the brake when
	        	// the throttle is exactly 0.
	        	if (brake == 0){
	        		throttle = throttle * mmn.CarCondition/100f;
	        	}
	        	if (throttle == 0){
	        		brake = brake * mmn.CarCondition/100f;
	        	}
	        }
	
	        brake = Mathf.Clamp01(brake);
	        

	        switch (mmn.choosenCar){
	        
	        	case 1: throttleInput = Mathf.Clamp(throttleInput, -1.4f, 1.4f); break;
	        	case 2: throttleInput = Mathf.Clamp(throttleInput, -1.55f, 1.55f); break;
	        	case 3: throttleInput = Mathf.Clamp(throttleInput, -1.9f, 1.9f); break;
	        	case 4: throttleInput = Mathf.Clamp(throttleInput, -1.7f, 1.7f); break;
		    }
       }
       
        if (psevdoHandbrake > 0){
            // The stop ramps the handbrake at psevdoHandbrake units per second: 3 × deltaTime per
            // frame at step 3.
            handbrake = Mathf.Clamp01(handbrake + psevdoHandbrake * Time.deltaTime);
        }
        else
        {
        	handbrake = Mathf.Clamp01(handbrake + (Input.GetKey(KeyCode.Space) ? Time.deltaTime : -Time.deltaTime));
        }
		Single shift = Mathf.Clamp01((Time.time - lastShiftTime) / shiftSpeed);
        // The throttle passed on is faded by the time since the last gear change.
        drivetrain.throttle = throttle * shift;
        
        drivetrain.throttleInput = throttleInput;
        // A shifts up and Z shifts down, each restarting the throttle fade.
        if (Input.GetKeyDown(KeyCode.A))
        {
        	lastShiftTime = Time.time;
          drivetrain.ShiftUp();
        }
        
        if (Input.GetKeyDown(KeyCode.Z))
        {
        	lastShiftTime = Time.time;
          drivetrain.ShiftDown();
        }
        
        foreach (Wheel W in wheels)
        {
        	// Wheel brakes are set only under the speed cap, matching the pedal logic above.
        	if (maximoSpeed > rigidbody.velocity.magnitude){
          	W.brake = brake;
        	}
          	W.handbrake = handbrake;
          	W.steering = steering;
        }
       
       // Kept for the next frame's test of whether the car is falling.
       PreviousH = transform.position.y;
	}
	
	private void FixedUpdate()
	{
		Int32 routeIndex;
		Int32 routeStep = 0;
		Int32 routePart = 0;
		
		///////// UFO по маршруту
		if (paused == false)
		{
			// The rival is done when the record index reaches inmm/6 − 2: with inmm 600 the limit
			// is 98, and at pace 5/7 that takes kadr 138.
			if (step_ * kadr / slower >= inmm / 6 - 2)
			{
				Ufo_Finished = 1;
			}
			
			if (Ufo_Finished != 1)
			{
				// The rival waits until the car's x is past the route's first x minus 7, or until
				// 10 frames have run.
				if (transform.position.x + 7f > marshrut[0] || kadr > 10)
				{
					if (step_ * kadr / slower < inmm / 6 - 2)
					{
						kadr++;
						// Integer record index plus remainder; the position is interpolated
						// routePart/slower of the way to the next record. At 5/7 and kadr 10 that
						// is record 7, 1/7 of the way to record 8.
						routeStep = step_ * kadr / slower;
						routePart = step_ * kadr % slower;
						routeIndex = routeStep * 6;
						
						// A zero x in this record or the next two is the end marker written by
						// TakeFromFiles.
						if (marshrut[routeIndex] == 0f || marshrut[routeIndex + 6] == 0f || marshrut[routeIndex + 12] == 0f)
						{
							Ufo_Finished = 1;
							T_G[mmn.choosenUFO - 1].transform.position = new Vector3(T_G[mmn.choosenUFO - 1].transform.position.x, 24.65f, T_G[mmn.choosenUFO - 1].transform.position.z);
						}
						else
						{
							Single xr = marshrut[routeIndex] + (marshrut[routeIndex + 6] - marshrut[routeIndex]) * routePart / slower;
							Single yr = marshrut[routeIndex + 1] + (marshrut[routeIndex + 7] - marshrut[routeIndex + 1]) * routePart / slower;
							Single zr = marshrut[routeIndex + 2] + (marshrut[routeIndex + 8] - marshrut[routeIndex + 2]) * routePart / slower;
							
							// Roll values on opposite sides of 180 are folded to 360 − v and
							// written back into marshrut: 350 and 10 become 10 and 10.
							if ((marshrut[routeIndex + 5] > 180f && marshrut[routeIndex + 11] <= 180f) || (marshrut[routeIndex + 11] > 180f && marshrut[routeIndex + 5] <= 180f))
							{
								if (marshrut[routeIndex + 5] > 180f)
								{
									marshrut[routeIndex + 5] = 360f - marshrut[routeIndex + 5];
								}
								if (marshrut[routeIndex + 11] > 180f)
								{
									marshrut[routeIndex + 11] = 360f - marshrut[routeIndex + 11];
								}
							}
							
							// The interpolated roll is halved, and negative results wrap into
							// 0..360.
							Single rollr = (marshrut[routeIndex + 5] + (marshrut[routeIndex + 11] - marshrut[routeIndex + 5]) * routePart / slower) / 2f;
							if (rollr < 0f)
							{
								rollr = 360f + rollr;
							}
							
							Single moveX = xr - T_G[mmn.choosenUFO - 1].transform.position.x;
							Single moveY;
							// The rival hovers 6.4 above the route while the gap delta_ from OnGUI
							// is under 24 s or the finish is near, and 11.4 below it otherwise.
							if (delta_ < 24f || FinishNear == 1)
							{
								moveY = yr + 6.4f - T_G[mmn.choosenUFO - 1].transform.position.y;
							}
							else
							{
								moveY = yr - 11.4f - T_G[mmn.choosenUFO - 1].transform.position.y;
							}
							Single moveZ = zr - T_G[mmn.choosenUFO - 1].transform.position.z;
							Single turnZ = rollr - T_G[mmn.choosenUFO - 1].transform.rotation.eulerAngles.z;
							
							T_G[mmn.choosenUFO - 1].transform.Rotate(0f, 0f, turnZ);
							T_G[mmn.choosenUFO - 1].transform.Translate(moveX, moveY, moveZ);
						}
					}
				}
			}
		}
		
		///////// наклон машины
		Single tiltZ = transform.rotation.eulerAngles.z < 180f ? transform.rotation.eulerAngles.z : 360f - transform.rotation.eulerAngles.z;
		// Folds both angles into 0..180 from level: 350 becomes 10.
		Single tiltX = transform.rotation.eulerAngles.x < 180f ? transform.rotation.eulerAngles.x : 360f - transform.rotation.eulerAngles.x;
		Single heightFactor = 0f;
		Single riseFactor = 0f;
		Single carFactor = 1f;
		
		switch (mmn.choosenCar)
		{
			case 1: carFactor = 0.5f; break;
			case 2: carFactor = 0.8f; break;
			case 3: carFactor = 1.2f; break;
			case 4: carFactor = 1.5f; break;
		}
		
		// heightFactor and riseFactor grow in stages with height and climb speed.
		if (transform.position.y > 18.5f) heightFactor = 0.05f;
		if (transform.position.y > 18.9f) heightFactor = 0.12f;
		if (transform.position.y > 19.5f) heightFactor = 0.6f;
		if (transform.position.y > 20.2f) heightFactor = 1.2f;
		
		if (rigidbody.velocity.y > 0.4f) riseFactor = 0.05f;
		if (rigidbody.velocity.y > 0.9f) riseFactor = 0.2f;
		if (rigidbody.velocity.y > 2.8f) riseFactor = 0.5f;
		if (rigidbody.velocity.y > 5.8f) riseFactor = 0.9f;
		
		// A steep pitch with level roll subtracts carFactor × heightFactor × riseFactor × 3 of the
		// velocity: car 4 at y 20.5 rising at 3 gives 1.5 × 1.2 × 0.5 × 3 = 2.7.
		if (tiltX > 50f && tiltZ < 20f)
		{
			body = transform.rigidbody;
			body.AddForce(-rigidbody.velocity * carFactor * heightFactor * riseFactor * 3f, ForceMode.VelocityChange);
		}
		
		timeInAIR = tiltZ > 25f ? timeInAIR + 1 : 0;
		
		// After 30 steps rolled over 25 degrees, under the same airborne test as Update, yaw is
		// pushed against the roll side: 0.003 × tiltZ × carFactor (0.072 at 30 degrees for car 2),
		// or a fixed 0.16 above 40 degrees.
		if (timeInAIR > 30)
		{
			if (transform.position.y > 21.2f || transform.rotation.eulerAngles.x > 180f || Time.time - timeonPoint < 4f || (Check_Time == 0f && (kadr - lKadr > 10f || kadr - lKadr == 1f)))
			{
				if (kadr - lKadr > 10f)
				{
					dAngle = transform.rotation.eulerAngles.y;
				}
				lKadr = kadr;
				if (Mathf.Abs(dAngle - transform.rotation.eulerAngles.y) > 50f)
				{
					lKadr -= 2f;
				}
				
				if (transform.rotation.eulerAngles.z < 180f)
				{
					body.AddTorque(0f, tiltZ > 40f ? -0.16f : -0.003f * tiltZ * carFactor, 0f, ForceMode.VelocityChange);
				}
				else
				{
					body.AddTorque(0f, tiltZ > 40f ? 0.16f : 0.003f * tiltZ * carFactor, 0f, ForceMode.VelocityChange);
				}
				
				// Falling faster than 1.5 restarts the count.
				if (rigidbody.velocity.y < -1.5f)
				{
					timeInAIR = 0;
				}
			}
		}
		
		if (tiltZ > 10f || (rigidbody.velocity.y < 0.2 && transform.position.y > 18.6f))
		{
			if (transform.position.y > 21.2f || transform.rotation.eulerAngles.x > 180f || Time.time - timeonPoint < 4f || (Check_Time == 0f && (kadr - lKadr > 10f || kadr - lKadr == 1f)))
			{
				body = transform.rigidbody;
				if (rigidbody.velocity.y > 0.2)
				{
					// Cuts vertical speed by heightFactor × riseFactor: at y 20.5 rising at 1 that
					// is 0.24 of it.
					body.AddForce(0f, -rigidbody.velocity.y * heightFactor * riseFactor, 0f, ForceMode.VelocityChange);
					if (tiltZ > 0f)
					{
						if (kadr - lKadr > 10f)
						{
							dAngle = transform.rotation.eulerAngles.y;
						}
						lKadr = kadr;
						if (Mathf.Abs(dAngle - transform.rotation.eulerAngles.y) > 50f)
						{
							lKadr -= 2f;
						}
						
						if (transform.rotation.eulerAngles.z < 180f)
						{
							body.AddTorque(0f, tiltZ > 40f ? -0.12f : -0.002f * tiltZ * carFactor, 0f, ForceMode.VelocityChange);
						}
						else
						{
							body.AddTorque(0f, tiltZ > 40f ? 0.12f : 0.002f * tiltZ * carFactor, 0f, ForceMode.VelocityChange);
						}
					}
				}
				else if (prStatus > 0)
				{
					// The jump correction runs at most 18 steps, or until pitch is under 10
					// degrees.
					if (transform.rotation.eulerAngles.x < 10f || prStatus > 18)
					{
						prStatus = 0;
					}
					else
					{
						if (kadr - lKadr > 10f)
						{
							dAngle = transform.rotation.eulerAngles.y;
						}
						lKadr = kadr;
						if (Mathf.Abs(dAngle - transform.rotation.eulerAngles.y) > 50f)
						{
							lKadr -= 2f;
						}
						
						if (transform.rotation.eulerAngles.z < 180f)
						{
							body.AddTorque(0f, prStatus > 2f ? -0.12f : -0.002f * tiltZ * carFactor, 0f, ForceMode.VelocityChange);
						}
						else
						{
							body.AddTorque(0f, prStatus > 2f ? 0.12f : 0.002f * tiltZ * carFactor, 0f, ForceMode.VelocityChange);
						}
						
						if (tiltZ < 20f)
						{
							body.AddForce(-0.05f * rigidbody.velocity, ForceMode.VelocityChange);
						}
						else
						{
							body.AddForce(0.02f * rigidbody.velocity, ForceMode.VelocityChange);
						}
						prStatus++;
					}
				}
			}
		}
		
		if (Input.GetKeyDown(KeyCode.F7))
		{
			// F7 prints the angles and velocity, pushes 2 along x with the sign set by pitch, and
			// raises sf_.
			print(" av " + transform.eulerAngles + " / " + rigidbody.velocity + " | ");
			body = transform.rigidbody;
			if (transform.eulerAngles.x < 180f)
			{
				body.AddForce(2f, 0f, 0f, ForceMode.VelocityChange);
			}
			else
			{
				body.AddForce(-2f, 0f, 0f, ForceMode.VelocityChange);
			}
			sf_ += 10f;
		}
		
		///////// машина застряла - попытки выбраться
		actionOrder[3] = 4;
		Single waitTime;
		Int32 stuckKind = 0;
		
		// Kind 3 is rolled to one side (z 13..180), kind 4 to the other (180..347), and kind 1 is
		// pitched (x 26..180), which overrides roll; kind 0 is none of these.
		if (transform.eulerAngles.z > 13f && transform.eulerAngles.z < 180f)
		{
			stuckKind = 3;
		}
		if (transform.eulerAngles.z > 180f && transform.eulerAngles.z < 347f)
		{
			stuckKind = 4;
		}
		if (transform.eulerAngles.x > 26f && transform.eulerAngles.x < 180f)
		{
			stuckKind = 1;
		}
		
		Single barrierPause;
		if (stuckKind < 3)
		{
			barrierPause = 1.6f;
		}
		else
		{
			barrierPause = 1.1f;
		}
		
		// Recovery starts only when nearly stopped, not already recovering, past the pause since
		// the last recovery or fast motion, and within 1 s of a pedal press.
		if (rigidbody.velocity.magnitude < 0.2f && Check_Time == 0f && Time.time - timeBarrier > barrierPause && Time.time - TimeLockHelper < 1f)
		{
			if ((transform.eulerAngles.x > 26f && transform.eulerAngles.x < 180f) || (transform.eulerAngles.z > 13f && transform.eulerAngles.z < 347f))
			{
				// No recovery past 80 degrees of roll or pitch.
				if (transform.eulerAngles.z < 80f || transform.eulerAngles.z > 280f)
				{
					if (transform.eulerAngles.x < 80f || transform.eulerAngles.x > 280f)
					{
						Check_Time = Time.time;
						RisingForce = 1f;
						vysota = transform.position.y;
						frozPos = transform.position;
						
						// Walks back along the camera's x,z points in steps of 2 until one lies
						// more than 12 units away (sum of |dx| and |dz|), stopping at index 20.
						Int32 trackPoint = ccm.current_point - 2;
						for (; trackPoint > 20; trackPoint -= 2)
						{
							if (Mathf.Abs(transform.position.x - ccm.trassa_points[trackPoint]) + Mathf.Abs(transform.position.z - ccm.trassa_points[trackPoint + 1]) > 12f)
							{
								break;
							}
						}
						
						// A rolled car is pushed away from that point and upward from 18.5;
						// otherwise it is pulled toward the point, with y aimed at 11.2.
						if (stuckKind > 2)
						{
							forForce = new Vector3(transform.position.x - ccm.trassa_points[trackPoint], transform.position.y - 18.5f, transform.position.z - ccm.trassa_points[trackPoint + 1]);
						}
						else
						{
							forForce = new Vector3(ccm.trassa_points[trackPoint] - transform.position.x, 11.2f - transform.position.y, ccm.trassa_points[trackPoint + 1] - transform.position.z);
						}
						
						switch (mmn.choosenCar)
						{
							case 2: forForce *= 0.8f; break;
							case 3: forForce *= 0.7f; break;
							case 4: forForce *= 0.6f; break;
						}
						
						Attempts = 1;
						
						// Turns toward the track: the heading (cos yaw, sin yaw) is compared with
						// (forForce.z, forForce.x), and a turn in (−2.1, 0) gives +1.9 rad/s of
						// yaw, otherwise −1.9.
						if (stuckKind < 3)
						{
							Single sinY = Mathf.Sin(transform.eulerAngles.y / 57.2958f);
							Single cosY = Mathf.Cos(transform.eulerAngles.y / 57.2958f);
							Vector2 heading = new Vector2(cosY, sinY);
							Vector2 toTrack = new Vector2(forForce.z, forForce.x);
							Single turn = GetAngle(heading, toTrack);
							
							if (turn < 0f && turn > -2.1f)
							{
								RisingTorque = 1.1f;
								body.AddRelativeTorque(0f, 1.9f, 0f, ForceMode.VelocityChange);
							}
							else
							{
								RisingTorque = -1.1f;
								body.AddRelativeTorque(0f, -1.9f, 0f, ForceMode.VelocityChange);
							}
							body.AddForce(forForce * SilaTol * 0.6f, ForceMode.VelocityChange);
							// actionOrder lists the action for each attempt: 0 pull back, 1 push
							// forward, 2 and 3 twist plus push, 4 free spin.
							actionOrder[0] = 2;
							actionOrder[1] = 3;
							actionOrder[2] = 1;
							actionOrder[3] = 0;
						}
						else if (WherePush == 0)
						{
							body.AddForce(forForce * 0.3f, ForceMode.VelocityChange);
							actionOrder[0] = 1;
							actionOrder[1] = 0;
							actionOrder[2] = 2;
							actionOrder[3] = 3;
						}
						else
						{
							body.AddForce(-forForce * 0.3f, ForceMode.VelocityChange);
							actionOrder[0] = 0;
							actionOrder[1] = 1;
							actionOrder[2] = 2;
							actionOrder[3] = 3;
						}
					}
				}
			}
		}
		
		if (Attempts > 9)
		{
			waitTime = 0.05f;
		}
		else
		{
			waitTime = 0.24f;
		}
		
		// Distance moved since recovery began, as the sum of |dx|, |dy| and |dz|.
		Single frozDistance = Mathf.Abs(transform.position.x - frozPos.x) + Mathf.Abs(transform.position.z - frozPos.z) + Mathf.Abs(transform.position.y - frozPos.y);
		Single frozLimit;
		// Push and pull actions allow 2.8 units of travel, the others 3.4.
		if ((Attempts < 9 && actionOrder[Attempts - 1] < 2) || (Attempts > 9 && actionOrder[Attempts - 11] < 2))
		{
			frozLimit = 2.8f;
		}
		else
		{
			frozLimit = 3.4f;
		}
		
		if (frozDistance < frozLimit && Check_Time > 0f && Time.time - Check_Time > waitTime)
		{
			// Once the car has moved a little, Attempts jumps by 10 (2 becomes 12), and
			// actionOrder[Attempts − 11] keeps the same action.
			if (frozDistance > 0.1f && Attempts < 10)
			{
				Attempts = 10 + Attempts;
			}
			
			// While the car has not moved at all, each wait tries the next action in the list.
			if (Attempts < 10 && frozDistance <= 0.1f)
			{
				switch (actionOrder[Attempts - 1])
				{
					case 3:
						body.AddRelativeTorque(0f, RisingTorque, 0f, ForceMode.VelocityChange);
						body.AddForce(forForce * SilaTol * 0.6f, ForceMode.VelocityChange);
						break;
					case 2:
						body.AddRelativeTorque(0f, RisingTorque, 0f, ForceMode.VelocityChange);
						body.AddForce(forForce * SilaTol * 0.6f, ForceMode.VelocityChange);
						break;
					case 1:
						body.AddForce(forForce * 0.2f, ForceMode.VelocityChange);
						break;
					case 0:
						body.AddForce(-forForce * 0.2f, ForceMode.VelocityChange);
						break;
					case 4:
						body.AddTorque(0.1f, 0.1f, 0.1f, ForceMode.VelocityChange);
						break;
				}
				Attempts++;
			}
			
			// In the second stage the same action repeats every 0.05 s with growing strength:
			// force × 1.1 or torque × 1.05.
			if (Attempts > 9)
			{
				Check_Time = Time.time;
				switch (actionOrder[Attempts - 11])
				{
					case 3:
						RisingTorque *= 1.05f;
						RisingForce *= 0.65f;
						body.AddRelativeTorque(0f, RisingTorque, 0f, ForceMode.VelocityChange);
						body.AddForce(forForce * SilaTol * 0.3f, ForceMode.VelocityChange);
						break;
					case 2:
						RisingTorque *= 1.05f;
						RisingForce *= 0.65f;
						body.AddRelativeTorque(0f, RisingTorque, 0f, ForceMode.VelocityChange);
						body.AddForce(forForce * SilaTol * 0.3f, ForceMode.VelocityChange);
						break;
					case 0:
						RisingForce *= 1.1f;
						body.AddForce(-forForce * 0.08f * RisingForce, ForceMode.VelocityChange);
						break;
					case 1:
						RisingForce *= 1.1f;
						body.AddForce(forForce * 0.08f * RisingForce, ForceMode.VelocityChange);
						break;
					case 4:
						body.AddTorque(1f, 1f, 1f, ForceMode.VelocityChange);
						break;
				}
				nImp++;
				// After 10 impulses, or a yaw spin over 1.7 rad/s, Attempts 5 ends the recovery.
				if (nImp > 10 || rigidbody.angularVelocity.y > 1.7f)
				{
					Attempts = 5;
				}
			}
			vysota = transform.position.y;
		}
		
		if (Check_Time > 0f)
		{
			// Recovery also ends when the car has moved over 1.8 units near the ground or is level
			// within 10 degrees; timeBarrier then delays the next one.
			if ((frozDistance > 1.8f && transform.position.y < 19.6f) || Attempts == 5 || ((transform.eulerAngles.x < 10f || transform.eulerAngles.x > 350f) && (transform.eulerAngles.z < 10f || transform.eulerAngles.z > 350f)))
			{
				Check_Time = 0f;
				RisingForce = 0f;
				RisingTorque = 0f;
				vysota = 0f;
				Attempts = 1;
				nImp = 0;
				timeBarrier = Time.time;
				TimeLockHelper = 0f;
			}
		}
	}
	
	private void OnGUI()
	{
		if (paused == false)
		{
			// At an elapsed time of 75.456 s this gives 1 minute and 15.46 seconds, shown as
			// "1:15.46"; seconds under 10 get a leading 0, as in "1:05.3".
			Int32 minutes = Mathf.FloorToInt(Mathf.Round((Time.time - TimeAnchor + ReturnTime) * 100f) / 6000f);
			Single seconds = Mathf.Round((Time.time - TimeAnchor + ReturnTime) % 60f * 100f) / 100f;
			String separator = ":";
			if (seconds < 10f)
			{
				separator += "0";
			}
			GUI.Label(new Rect(2f, 6f * mmn.kf_comp, 100f * mmn.kf_comp, 20f * mmn.kf_comp), "time: " + minutes + separator + seconds, mmn.NText);
			
			if (mmn.CarCondition > 86f)
			{
				GUI.Label(new Rect(2f, 50f * mmn.kf_comp, 190f * mmn.kf_comp, 20f * mmn.kf_comp), "Car condition:  All right           ", mmn.NudeText);
			}
			else if (mmn.CarCondition > 68f)
			{
				GUI.Label(new Rect(2f, 50f * mmn.kf_comp, 190f * mmn.kf_comp, 20f * mmn.kf_comp), " Car condition: Slightly damaged", mmn.NudeText);
			}
			else if (mmn.CarCondition > 46f)
			{
				GUI.Label(new Rect(2f, 50f * mmn.kf_comp, 190f * mmn.kf_comp, 20f * mmn.kf_comp), " Car condition: Seriously damaged", mmn.NudeText);
			}
			else
			{
				GUI.Label(new Rect(2f, 50f * mmn.kf_comp, 190f * mmn.kf_comp, 20f * mmn.kf_comp), " Car condition: Almost dead            ", mmn.NudeText);
			}
			
			Int32 minus_ = 0;
			switch (mmn.choosenCar)
			{
				case 1: minus_ += DScores.TouchesScore; break;
				case 2: minus_ += DScores1.TouchesScore; break;
				case 3: minus_ += DScores2.TouchesScore; break;
				case 4: minus_ += DScores3.TouchesScore; break;
			}
			
			// The same score formula and floor of 10 as the results file.
			if (Mathf.Round(mmn.CarCondition) - 100f + ScoreRace - minus_ > 10f)
			{
				GUI.Label(new Rect(2f, 150f * mmn.kf_comp, 110f * mmn.kf_comp, 20f * mmn.kf_comp), "Drive quality " + (Mathf.Round(mmn.CarCondition) - 100f + ScoreRace - minus_), mmn.NudeText);
			}
			else
			{
				GUI.Label(new Rect(2f, 150f * mmn.kf_comp, 110f * mmn.kf_comp, 20f * mmn.kf_comp), "Drive quality 10", mmn.NudeText);
			}
			
			GUI.color = new Color(0.9f, 0.9f, 0.9f, 1f);
			// Draws the grey bar background; the red bar at the end has width 140 − 1.4 ×
			// condition, so 0 at 100 and 70 at 50.
			GUI.Button(new Rect(2f, 75f * mmn.kf_comp, 100f * mmn.kf_comp, 20f * mmn.kf_comp), "");
			
			// Writes the shown time and score into mmn on every GUI event.
			mmn.TimeMonitor = Mathf.Round((Time.time - TimeAnchor + ReturnTime) * 100f) / 100f;
			mmn.QualNumb = Mathf.Round(mmn.CarCondition) - 100f + ScoreRace - minus_;
		}
		
		if (paused == false && lastUFOspot > 0 && Ufo_Finished == 0)
		{
			if (lastUFOspot > lastPlayerSpot)
			{
				// Estimates the gap in seconds by the record difference as a share of elapsed
				// time: rival 200, player 180 and 50 s elapsed give 20 × 50 / 200 = 5 s;
				// FixedUpdate also reads delta_.
				delta_ = (lastUFOspot - lastPlayerSpot) * (Time.time - TimeAnchor + ReturnTime) / lastUFOspot;
				GUI.Label(new Rect(2f, 25f * mmn.kf_comp, 100f * mmn.kf_comp, 20f * mmn.kf_comp), "Lose: " + Mathf.Round(delta_ * 100f) / 100f + " c.", mmn.IntText);
			}
			else
			{
				delta_ = (lastPlayerSpot - lastUFOspot) * (Time.time - TimeAnchor + ReturnTime) / lastPlayerSpot;
				GUI.Label(new Rect(2f, 25f * mmn.kf_comp, 100f * mmn.kf_comp, 20f * mmn.kf_comp), "Win:  " + Mathf.Round(delta_ * 100f) / 100f + " c.", mmn.NText);
			}
		}
		
		if (paused == false)
		{
			GUI.Label(new Rect(35f * mmn.kf_comp, 452f * mmn.kf_comp, 150f * mmn.kf_comp, 36f * mmn.kf_comp), "  Alt - SETUP / HELP      ESC - EXIT", mmn.NudeText);
			
			// While moving fast and not recovering, refreshes timeBarrier, so recovery waits
			// barrierPause after slowing down.
			if (rigidbody.velocity.magnitude > 3.5f && Check_Time == 0f)
			{
				maxVelo = rigidbody.velocity.magnitude;
				lastVelo = rigidbody.velocity;
				timeBarrier = Time.time;
			}
			
			if (SpecialPartsSign == 1)
			{
				GUI.Label(new Rect(2f, 170f * mmn.kf_comp, 110f * mmn.kf_comp, 20f * mmn.kf_comp), "Special area!", mmn.NText);
			}
			else
			{
				GUI.Label(new Rect(2f, 170f * mmn.kf_comp, 110f * mmn.kf_comp, 20f * mmn.kf_comp), "             ", mmn.NudeText);
			}
			
			if (Director == 0)
			{
				GUI.Label(new Rect(2f, 195f * mmn.kf_comp, 110f * mmn.kf_comp, 20f * mmn.kf_comp), "Wrong direction!", mmn.NText);
			}
			else
			{
				GUI.Label(new Rect(2f, 195f * mmn.kf_comp, 110f * mmn.kf_comp, 20f * mmn.kf_comp), "                ", mmn.NudeText);
			}
			
			GUI.color = new Color(0.9f, 0.03f, 0.03f, 1f);
			GUI.Button(new Rect(2f, 75f * mmn.kf_comp, (140f - mmn.CarCondition * 1.4f) * mmn.kf_comp, 20f * mmn.kf_comp), "");
		}
	}
	
    /// <summary>
    /// Position at the start of a recovery, used to measure how far the car has moved since.
    /// </summary>
    public Vector3 frozPos = new Vector3(0f,0f,0f);
    /// <summary>
    /// Counts from 1; values from 10 up mark the second recovery stage, and 5 ends it.
    /// </summary>
    public Int32 Attempts = 1;
    public Int32[] actionOrder = new Int32[4];
	
    public Int32 SpecialPartsSign = 0;
	public Int32 kadr_ = 0; 
	/// <summary>
	/// 0 when idle; each step brakes harder and counts toward the end of the race.
	/// </summary>
	private Int32 psevdoHandbrake = 0;
	
	private Int32 RangeStart = 0; 
	private Int32 RangeFinish = 0;
	
	/// <summary>
	/// 0 means no recovery is running; otherwise the time of the last recovery step.
	/// </summary>
	public Single Check_Time = 0f;
	public Single RisingForce = 0f;
	public Single RisingTorque = 0f;
	public Single vysota = 0f;
	
    /// <summary>
    /// The time the last track point was passed; airborne handling stays active within 4 s of it.
    /// </summary>
    public Single timeonPoint = 0f;
    public Int32 pointforTime = 0;
    public Vector3 Sdv_ = new Vector3(0f,0f,0f);
    
    public Single timeBarrier = 0f;
    /// <summary>
    /// Scales the twist pushes in recovery.
    /// </summary>
    public Single SilaTol = 0.45f;
    
    private Int32 nImp = 0;
    
    /// <summary>
    /// Added to every elapsed-time sum, including the timer, the time limit and the results.
    /// </summary>
    public float ReturnTime = 0f;
    
    Vector3 forForce;
    
    public Vector3 lastVelo = new Vector3(0f,0f,0f);
	public Single maxVelo = 0f;
	
	public Single TimeLockHelper = 0f;
	public Int32 WherePush = 0;
	public Int32 WhereTurn = 0;
	
	public Single sf_ = 10f;
		
	public GameObject[] T_G = new GameObject[4];

	/// <summary>
	/// Five floats per zone and three zones per track, indexed by colorElement × 15.
	/// </summary>
	private Single[] SpecialParts = {76f, 65f, 12.1f, 0f, 0f, 116f, 106f, 10.2f, 0f, 0f, 132f, 123f, 6.9f, 0f, 0f, 55f, 50f, 4.3f, 0f, 0f, 72f, 64f, 6.8f, 0f, 0f, 135f, 126f, 6.4f, 0f, 0f, 22f, 15f, 4.8f, 0f, 0f, 93f, 82f, 8.8f, 0f, 0f, 160f, 150f, 7.1f, 0f, 0f, 27f, 15f, 8.8f, 0f, 0f, 51f, 39f, 9.2f, 0f, 0f, 82f, 72f, 7.8f, 0f, 0f, 12f, 5f, 5.28f, 0f, 0f, 62f, 44f, 19.8f, 0f, 0f, 94f, 85f, 7.3f, 0f, 0f, 8f, 1f, 6.8f, 0f, 0f, 61f, 45f, 20.8f, 0f, 0f, 112f, 102f, 9.8f, 0f, 0f, 15f, 5f, 9.8f, 0f, 0f, 64f, 51f, 13.8f, 0f, 0f, 111f, 104f, 6.3f, 0f, 0f, 12f, 5f, 6.1f, 0f, 0f, 92f, 78f, 11.8f, 0f, 0f, 99f, 94f, 3.8f, 0f, 0f};
	/// <summary>
	/// 1000 x,z track points.
	/// </summary>
	public float[] traec = new float[2000];
	/// <summary>
	/// 1000 barrier records of 8 floats each.
	/// </summary>
	private float[] rocksTrees = new float[8000];

	/// <summary>
	/// Slots 0..1899 hold the main points and slots from 1900 the lead-in points; x &lt; 1 marks an
	/// empty slot.
	/// </summary>
	public Single[,] all_positions = new Single[2000,2];
	/// <summary>
	/// Route records of 6 floats each, up to 7500 of them.
	/// </summary>
	public Single[] marshrut = new Single[45000];
	/// <summary>
	/// 1 after a forward step and 0 after a backward one; 0 shows "Wrong direction!".
	/// </summary>
	public Int32 Director = 1;
	/// <summary>
	/// One x,z pair per track, for 8 tracks.
	/// </summary>
	private Single[] start_points = {11.8f, 135.5f, 12.73f, 166.3f, 14.0f,97.0f, 11.53f,207.6f, 11.0f,38.8f, 14.0f,296.0f, 466.2f,87.5f, 456.58f,405.48f};
	public Single[] start_angles = {110f, 26f, 60f, 135f, 150f, 160f, 25f, 40f};
	
	/// <summary>
	/// Time stamps per route record, written as the player and the rival pass each one.
	/// </summary>
	private Single[] playerTimes = new Single[8000];
	private Single[] UFOTimes = new Single[8000];
	
	public GameObject[] Barriers;
	
	/// <summary>
	/// Crater profile width in heightmap cells; the inner dimensions of all_heights are 30, so it
	/// must stay at or below 30.
	/// </summary>
	int size = 20;
	
	public Single[,,] all_heights = new Single[2000,30,30];

	private GameObject UFObody;

    public CarDamage2 DScores;
    public GDamage DScores2;
    public VWDamage DScores1;
    public AudiDamage DScores3;
	
    public GameObject Start_Block;
    public GameObject Start_Block2;
    public GameObject Zamok;
	
	public Single TimeAnchor = 0f;
	/// <summary>
	/// Starts at the race start height, 18.25.
	/// </summary>
	private Single PreviousH = 18.25f;
	private Single delta_ = 3;
	/// <summary>
	/// Per-segment stored point counts minus one; the lead-in uses 1900 and 1901.
	/// </summary>
	public Int32[] sectors_ = new Int32[2000];
	
	public Boolean paused = true;
	
	/// <summary>
	/// The time of the last score penalty, used to space them about one second apart.
	/// </summary>
	private Single PenaltyTime = 0;
	private Single mvd_ = 0;
}
