/*
 * Runs a racing game's start menu, its best-results table and a save of an unfinished race. Start
 * collects the tagged cars and loads the results table for the current track. While mainMenu is
 * set, OnGUI draws a layout scaled by kf_comp with the outcome of the last race, chosen by
 * GameStatus, then the results table, the track, car and rival pickers, and buttons that set
 * GameStatus, activate only the chosen car and hide the menu. The quit dialog, opened by Escape,
 * calls SaveTrek when GameStatus is 9. On a later run, Update calls LoadTrek while puskNum is 0,
 * and LoadTrek reads the values back. SaveTrek and LoadTrek must keep the same line order, and
 * SaveTrek needs cCtr and cCmr, which only OnGUI or LoadTrek look up.
 */
using UnityEngine;
using System.IO;

public class mManager : MonoBehaviour {
		private bool texterased;
		/// <summary>
		/// Page of the help screen, 1 or 2, switched by its page buttons.
		/// </summary>
		private int curPage = 1;
		/// <summary>
		/// Of these textures, the four Bicon ones are the car picker images, the four UFO ones are
		/// the rival picker images, and antig through ahunter are the prize icons shown per track.
		/// </summary>
		public Texture car1, car2, car3, car4, Bicon, Bicon2, Bicon3,Bicon4, UFO1, UFO2, UFO3, UFO4, antig, termoj, teleport, ultraf, klimat, antihit, infof,ahunter;
		private Texture colorSwatch;
		public Texture loading_p;
		private Color moColor;              			//mouse color
		private CarController cCtr;
		private CarCamera cCmr;
		public GameObject[] avaliableCars;
		/// <summary>
		/// Scale factor for the whole menu layout, recomputed by OnGUI each time the menu is drawn;
		/// 1 on screens of at least 800x500, smaller below that.
		/// </summary>
		public float kf_comp;
		public float CarCondition = 100f;
		
		/// <summary>
		/// Set to 1 by LoadTrek when a saved race is being restored.
		/// </summary>
		public int RestoreRun = 0;
		public bool end = false;
		public bool confirmDialog = false;
		public bool confirmDialog2 = false;
		public bool mainMenu = true;
		public bool creditsScreen = false;
		/// <summary>
		/// Counts game starts; while it is 0, Update may still restore a saved race.
		/// </summary>
		public int puskNum;
		public float walkSpeed;
		public int groupWidth = 750;
		
		public string NameToEdit = "Player Name";
		public string BigLet = "CANYON RACES";
		public string introText = "Welcome to the competition! Aliens challenge is accepted. Forvard! Vicory is waiting fot us!.";
		public string WinnerText = "Congratulation! You are the WINNER!";
		public string LooserText = "Sorry! Mission is failed!";
		public string AnswerText = "You've finished. But UFO won the race. Try to drive faster! ";
		public string infoText = "Interactive objects- cursor changes color on \nmouse over, click to activate\nInventory- i key or pick on icon at lower left to \naccess\nGeneralobjects can be combined in scene or \nin inventory";
		public string navText = "Navigation:\nUP/Down, W/S to move forward/Backward\n A/D to strafe left and right\nLeft and Right arrow keys to turn/look around, \nor <shift> or right mouse button \nand move mouse to turn and look around";
		/// <summary>
		/// Parallel arrays of the results table: entry n of each holds the name, time and points of
		/// record n from the track's results file.
		/// </summary>
		public int[] rPoints= new int[100];
		public float[] rTimes = new float[100];
		public string[] rNames = new string[100];
		public float TimeMonitor;
		public int GameStatus;			//0 new game, 1 finished, 2 not finished, 3 current game results
		public float QualNumb;
		private Color [] cursorColors = new Color[8];
		/// <summary>
		/// Zero-based index of the chosen track; it picks the results file, the prize and the
		/// number shown as track colorElement+1.
		/// </summary>
		public	int colorElement = 2;
		/// <summary>
		/// One-based car number; the car at avaliableCars[choosenCar-1] is the one activated and
		/// saved.
		/// </summary>
		public	int choosenCar = 3;
		/// <summary>
		/// One-based rival number; its object is cCtr.T_G[choosenUFO-1].
		/// </summary>
		public	int choosenUFO = 1;
		public	int looserUFO = 4;
		/// <summary>
		/// Slot 0 holds the track index as text; LoadTrek fills slots 1 to 6 with the saved car
		/// position and Euler angles.
		/// </summary>
		public string [] playerSettings = new string[18];
		/// <summary>
		/// LoadTrek fills the first six slots with the rival's position and Euler angles.
		/// </summary>
		public float [] UFOCoord = new float[8];
		/// <summary>
		/// Saved car rotation as a quaternion, in x, y, z, w order.
		/// </summary>
		public float [] CarRotation = new float[4];
		/// <summary>
		/// Saved camera position x, y, z followed by its yaw angle.
		/// </summary>
		public float [] CamRotation = new float[4];
		
		public GUIStyle SimpleText;
		public GUIStyle IntText;
		public GUIStyle IntText2;
		public GUIStyle IntText3;
		public GUIStyle NudeText;
		public GUIStyle NText;
		public GUIStyle LBText;
		public GUIStyle BigLett;
		public GUIStyle SaveFon;
		
		/// <summary>
		/// Cleared when the player picks a track and set again by New Game or Resume, so the prize
		/// is only shown for the race that was just run.
		/// </summary>
		bool isPrizeVisible = true;
		/// <summary>
		/// The rival number as it was before this GUI pass, used to detect a change in the picker.
		/// </summary>
		private int choosenUFO_ = 1;

	/// <summary>
	/// Loads the results table of the current track from "results"+(colorElement+1)+".tr". For
	/// example, track index 2 reads results3.tr. The path is relative to the working directory.
	/// </summary>
	void rsl_table(){
		  string theTrasa = "results"+(colorElement+1)+".tr";
  		  StreamReader theReader = new StreamReader(theTrasa);
  		  if (theReader != null) {
   			int linesRead=0;
    		// The arrays hold 100 entries, so a file with more than 300 lines overflows the index.
    		// They are cleared first, so a shorter file leaves the unused slots empty.
    		System.Array.Clear(rNames, 0, rNames.Length);
    		System.Array.Clear(rTimes, 0, rTimes.Length);
    		System.Array.Clear(rPoints, 0, rPoints.Length);
    		// One pass of the loop can read up to three lines, because after each read linesRead
    		// moves on and the next if matches.
    		while (!theReader.EndOfStream) {     			
     			// The file holds records of three lines each (name, time, points). linesRead counts
     			// lines read, so linesRead/3 is the record index. Line 5, for example, gives 5/3 =
     			// 1, so it goes into rPoints[1].
     			if (linesRead %3 == 0) rNames[linesRead++/3]  = theReader.ReadLine();
     			if (linesRead %3 == 1) {
     				string s =theReader.ReadLine();
     				// Only the first six characters of the time are parsed; "12.34567" becomes
     				// "12.345", and shorter strings are used whole.
     				int timeLength = s.Length>6?6:s.Length;
     				rTimes[linesRead++/3]  =  System.Convert.ToSingle(s.Substring(0,timeLength));	     			
     			} 
     			// Points are parsed as a 16-bit integer, so the value must fit that range.
     			if (linesRead %3 == 2) rPoints[linesRead++/3]  = System.Convert.ToInt16( theReader.ReadLine());
     			
    		}
    		theReader.Close();
   		}
	}

	/// <summary>
	/// Collects every object tagged "FocusedCar"; the rest of the class maps choosenCar n to entry
	/// n-1 of this array. The results table for the default track is then loaded.
	/// </summary>
	void Start () {
	       	avaliableCars = GameObject.FindGameObjectsWithTag("FocusedCar"); 
		    rsl_table();
	}
	   
	 
	 /// <summary>
	 /// Writes the running race to savedData.bak, one value per line. LoadTrek reads the lines back
	 /// by position, so any value added here must be read at the same place there. It uses cCtr and
	 /// cCmr, so one of them must already have been looked up.
	 /// </summary>
	 void SaveTrek() {
  		  string theTrcData = "savedData.bak";
  		  StreamWriter theWriter = new StreamWriter(theTrcData);
  		  // The car number comes first because LoadTrek needs it to find the controller that
  		  // receives the next values.
  		  theWriter.WriteLine(this.choosenCar); 
 		  theWriter.WriteLine(cCtr.diveInto);  
		  theWriter.WriteLine(cCtr.lastCrossed);
		  theWriter.WriteLine(cCtr.lastWritten);
		  theWriter.WriteLine(cCtr.lastUFOspot);
 		  theWriter.WriteLine(cCtr.prStatus);
 		  theWriter.WriteLine(cCtr.brake);
 		  theWriter.WriteLine(cCtr.throttle);
 		  theWriter.WriteLine(cCtr.throttleInput);
 		  theWriter.WriteLine(cCtr.steering);
 		  theWriter.WriteLine(cCtr.lastShiftTime);
 		  theWriter.WriteLine(cCtr.handbrake);
    	 	  theWriter.WriteLine(cCtr.slower);
    		  theWriter.WriteLine(cCtr.step_);
    		  theWriter.WriteLine(cCtr.Ufo_Finished);
    		  theWriter.WriteLine(cCtr.kadr);
    		  theWriter.WriteLine(cCtr.inmm);
 		  theWriter.WriteLine(cCtr.trassaLength);
 		  theWriter.WriteLine(cCtr.PreviousX);
		  theWriter.WriteLine(cCtr.PreviousZ);
		  theWriter.WriteLine(cCtr.current_point);
    		  theWriter.WriteLine(cCtr.nearest_);
    		  theWriter.WriteLine(colorElement);
    		  theWriter.WriteLine(cCtr.Director);
    		  theWriter.WriteLine(CarCondition);
    		  theWriter.WriteLine(cCtr.lastPlayerSpot);
    		  theWriter.WriteLine(cCtr.SpecialPartsSign);
    		  theWriter.WriteLine(cCtr.TimeAnchor);
    		  theWriter.WriteLine(cCtr.FinishNear);
    		  theWriter.WriteLine(cCtr.ScoreRace);
    		  theWriter.WriteLine(cCtr.kadr_);
    		  // Elapsed race time at the moment of saving; LoadTrek reads this line into
    		  // cCtr.ReturnTime.
    		  theWriter.WriteLine(Time.time-cCtr.TimeAnchor);
    		  
    		  // Writes position and Euler angles of the chosen car only: six lines, read back into
    		  // playerSettings[1..6].
    		  for(int i=0;i< avaliableCars.Length;i++) {
    		  	if (choosenCar==i+1) {
    		  	  theWriter.WriteLine(avaliableCars[i].transform.position.x);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.position.y);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.position.z);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.rotation.eulerAngles.x);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.rotation.eulerAngles.y);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.rotation.eulerAngles.z);
    		  	}
    		  }
    		  // The rival number is followed by six lines of that rival's position and Euler
    		  // angles, which LoadTrek reads into UFOCoord.
    		  theWriter.WriteLine(choosenUFO); 
    		  theWriter.WriteLine(cCtr.T_G[choosenUFO-1].transform.position.x);
    		  theWriter.WriteLine(cCtr.T_G[choosenUFO-1].transform.position.y);
    		  theWriter.WriteLine(cCtr.T_G[choosenUFO-1].transform.position.z);
    		  theWriter.WriteLine(cCtr.T_G[choosenUFO-1].transform.rotation.eulerAngles.x);
    		  theWriter.WriteLine(cCtr.T_G[choosenUFO-1].transform.rotation.eulerAngles.y);
    		  theWriter.WriteLine(cCtr.T_G[choosenUFO-1].transform.rotation.eulerAngles.z); 
    		  
    		   // The chosen car's rotation is written again as a quaternion, which LoadTrek reads
    		   // into CarRotation.
    		   for(int i=0;i< avaliableCars.Length;i++) {
    		  	if (choosenCar==i+1) {
    		  	  theWriter.WriteLine(avaliableCars[i].transform.rotation.x);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.rotation.y);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.rotation.z);
    		  	  theWriter.WriteLine(avaliableCars[i].transform.rotation.w);
    		  	  }
    		  	}     		   
    		  // Camera position and yaw make the four values of CamRotation.
    		  theWriter.WriteLine(this.cCmr.camera.transform.position.x);
    		  theWriter.WriteLine(this.cCmr.camera.transform.position.y);
		  theWriter.WriteLine(this.cCmr.camera.transform.position.z);
    		  theWriter.WriteLine(this.cCmr.camera.transform.rotation.eulerAngles.y);
 		  // The trail index goes before the points so LoadTrek knows where to start refilling the
 		  // array.
 		  theWriter.WriteLine(cCmr.current_point);
		  // Writes the 40 most recent trail points, newest first, from current_point down to
		  // current_point-39, or down to 0 for a shorter trail.
		  for(int i=cCmr.current_point;i >cCmr.current_point-40 && i >= 0;i--){
		  	theWriter.WriteLine(cCmr.trassa_points[i]);
		  }
    		  // The data is flushed and closed here because Application.Quit follows straight
    		  // after SaveTrek.
    		  theWriter.Flush();
    		  theWriter.Close();
    		   
		}
		/// <summary>
		/// Reads "savedData.bak" back line by line in SaveTrek's order and resumes that race as
		/// New Game starts one, but with GameStatus 7 and RestoreRun 1, so that the car, the rival,
		/// the clock, the carving and the camera are put back. The file is removed, so the next
		/// start opens the menu.
		/// </summary>
		void LoadTrek() {
  		  StreamReader theReader = new StreamReader("savedData.bak");
  		  // The car number is read first; it chooses the controller below, so the order of the
  		  // file matters.
  		  this.choosenCar = System.Convert.ToInt32(theReader.ReadLine());
  		  cCtr = avaliableCars[choosenCar-1].GetComponent<CarController>();
  		  // The camera is looked up by its scene object name before its trail fields are set.
  		  cCmr = GameObject.Find("Main Camera").GetComponent<CarCamera>();
 		  cCtr.diveInto = (int)NextValue(theReader);
		  cCtr.lastCrossed = (int)NextValue(theReader);
		  cCtr.lastWritten = (int)NextValue(theReader);
		  cCtr.lastUFOspot = (int)NextValue(theReader);
 		  cCtr.prStatus = (int)NextValue(theReader);
 		  cCtr.brake = NextValue(theReader);
 		  cCtr.throttle = NextValue(theReader);
 		  cCtr.throttleInput = NextValue(theReader);
 		  cCtr.steering = NextValue(theReader);
 		  cCtr.lastShiftTime = NextValue(theReader);
 		  cCtr.handbrake = NextValue(theReader);
    	 	  cCtr.slower = (int)NextValue(theReader);
    		  cCtr.step_ = (int)NextValue(theReader);
    		  cCtr.Ufo_Finished = (int)NextValue(theReader);
    		  cCtr.kadr = (int)NextValue(theReader);
    		  cCtr.inmm = (int)NextValue(theReader);
 		  cCtr.trassaLength = (int)NextValue(theReader);
 		  cCtr.PreviousX = (int)NextValue(theReader);
		  cCtr.PreviousZ = (int)NextValue(theReader);
		  cCtr.current_point = (int)NextValue(theReader);
    		  cCtr.nearest_ = (int)NextValue(theReader);
    		  // The track index is restored here and copied into playerSettings[0] further down,
    		  // as New Game does.
    		  colorElement = (int)NextValue(theReader);
    		  cCtr.Director = (int)NextValue(theReader);
    		  CarCondition = NextValue(theReader);
    		  cCtr.lastPlayerSpot = (int)NextValue(theReader);
    		  cCtr.SpecialPartsSign = (int)NextValue(theReader);
    		  cCtr.TimeAnchor = NextValue(theReader);
    		  cCtr.FinishNear = (int)NextValue(theReader);
    		  cCtr.ScoreRace = (int)NextValue(theReader);
    		  cCtr.kadr_ = (int)NextValue(theReader);
    		  cCtr.ReturnTime = NextValue(theReader);
    		  // The car's position and Euler angles, as the restore path reads them.
    		  for(int i=1;i<7;i++) playerSettings[i] = theReader.ReadLine();
    		  choosenUFO = (int)NextValue(theReader);
    		  // UFOCoord receives the rival's position x, y, z and then its Euler angles.
    		  for(int i=0;i<6;i++) UFOCoord[i] = NextValue(theReader);
    		  for(int i=0;i<4;i++) CarRotation[i] = NextValue(theReader);
    		  // CamRotation receives the camera position x, y, z and its yaw.
    		  for(int i=0;i<4;i++) CamRotation[i] = NextValue(theReader);
 		  cCmr.current_point = (int)NextValue(theReader);
		  // Trail points are stored in SaveTrek's newest-first order, so index i counts down from
		  // current_point. The loop stops at end of file, so the count read equals the count
		  // written.
		  for(int i=cCmr.current_point;!theReader.EndOfStream;i--){
		  	cCmr.trassa_points[i] = NextValue(theReader);
		  }
    		  theReader.Close();
    		  File.Delete("savedData.bak");

		  // A nonzero puskNum also keeps Update from calling LoadTrek again in this run.
		  puskNum++;
		  GameStatus = 7;
		  RestoreRun = 1;
		  mainMenu = false;
		  playerSettings[0] = colorElement.ToString();
		  // Only the saved car stays active; all the others are switched off.
		  for(int i=0;i< avaliableCars.Length;i++) {
		  	avaliableCars[i].active = choosenCar == i+1;
		  }
		}

		/// <summary>
		/// Parses one line as a float. Integer fields are cast after parsing, so a line "3" gives
		/// 3.0 and then 3.
		/// </summary>
		float NextValue(StreamReader theReader) {
		  return System.Convert.ToSingle(theReader.ReadLine());
		}

		/// <summary>
		/// Runs LoadTrek at most once per run, because LoadTrek raises puskNum and deletes the
		/// file.
		/// </summary>
		void Update () {
			  // A race saved on quitting is resumed once every object has started.
			  if (puskNum == 0 && File.Exists("savedData.bak")) LoadTrek();
			  // Holding Escape sets the flag again each frame; only the dialog's own buttons clear
			  // it.
			  if (Input.GetKey("escape")) confirmDialog = true;	
		}
			
		/// <summary>
		/// Draws the menu, the quit dialog, the saved notice and the help screen. Each one is drawn
		/// while its own flag is set, so more than one can appear at once.
		/// </summary>
		void OnGUI() {
			if (this.mainMenu==true) {
			    // The car controller is looked up by scene object name on every GUI call while the
			    // menu is open. If choosenCar is outside 1 to 4, the last controller found is
			    // kept.
			    switch (choosenCar) {
				case 1:
					   cCtr = GameObject.Find("Renault").GetComponent<CarController>();
					   break;
				case 2:
					   cCtr = GameObject.Find("Car4").GetComponent<CarController>();
					   break;
				case 3:
					   cCtr = GameObject.Find("Gablota").GetComponent<CarController>();
					   break;
				case 4:
					   cCtr = GameObject.Find("audi").GetComponent<CarController>();
					   break;
			     }
		         cCmr = GameObject.Find("Main Camera").GetComponent<CarCamera>();		
			     int w_ = Screen.width;
			     int h_ = Screen.height;
				 int helpFontSize;
				 
 			     // Scaling only shrinks the layout; larger screens keep factor 1 and the default
 			     // style sizes.
 			     kf_comp = 1.0f;
		        LBText.fontSize = 16;
		        if (w_<800 || h_<500) {
		         // The smaller of width/800 and height/540 is used. For example, at 640x480 the
		         // values are 0.8 and 0.889, so kf_comp is 0.8; this is not above 0.8, so the 0.7
		         // tier and font size 10 apply.
		         kf_comp = w_/800f;
		         if (h_ /540f < kf_comp) kf_comp = h_ /540f;
			     if (kf_comp>0.8f) {	IntText.fontSize = 11;
	         				        NudeText.fontSize = 11;
	         				        NText.fontSize = 11;
	         				        SimpleText.fontSize = 14;
	        				      }
			     else if (kf_comp>0.7f){	IntText.fontSize = 10; 
	         				        	NudeText.fontSize = 10;
	         				        	NText.fontSize = 10;
	         				        	SimpleText.fontSize = 12;
	        				      }
			     else if (kf_comp>0.6f){	IntText.fontSize = 9; 
	         				        	NudeText.fontSize = 9;
	         				        	NText.fontSize = 9;
	         				        	SimpleText.fontSize = 11;
	        				      }
			     else {		IntText.fontSize = 8; 
	         				NudeText.fontSize = 8;
	         				NText.fontSize = 8;
	         				SimpleText.fontSize = 10;
	         				// The large button font is reduced only in the smallest tier; it is
	         				// set back to 16 at the start of every call.
	         				LBText.fontSize = 12;
	         				
	        				}
		        }
					
     			 //w_ - screen resolution
		         helpFontSize = (int)((Screen.width-800+(Screen.height-500))/200f)*2+12;
		         IntText3.fontSize = helpFontSize;
				 // Centres a 750x500 area scaled by kf_comp. At kf_comp 0.8 on 640x480 it starts
				 // at (20,40) and measures 600x400.
				 GUI.BeginGroup(new Rect(w_/2-375*kf_comp,h_/2-250*kf_comp,750*kf_comp,500*kf_comp));
					int fstX  = 450;
									
					GUI.Box(new Rect(0,4,750*kf_comp,80*kf_comp), "");
					GUI.Label(new Rect(6*kf_comp,10*kf_comp,750*kf_comp,30*kf_comp), BigLet, BigLett);
										// Opens a purchase page in the browser.
										if (GUI.Button(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 48*kf_comp), "Buy now!")) {
                                                                              Application.OpenURL("https://secure.bmtmicro.com/cart?CID=YOUR_CID&PRODUCTID=YOUR_PRODUCT_ID");
                                                                        	}
					// Only statuses 0, 1, 2, 3 and 12 show a message; the statuses set by the
					// buttons and by LoadTrek show none.
					switch (GameStatus) {
						case 0: GUI.Label(new Rect(30*kf_comp,35*kf_comp,690*kf_comp,40*kf_comp), "Welcome to the competition! Aliens challenge is accepted. Forvard! Victory is waiting fot us!.", NudeText );
							break; //New Game
						// The prize line appears only when looserUFO is 1 and no track has been
						// picked since the race began.
						case 1: if (looserUFO==1 && isPrizeVisible== true){
								 GUI.Label(new Rect(30*kf_comp,40*kf_comp,690*kf_comp,30*kf_comp), "Congratulation! You are the WINNER! Here is your prize.", NudeText);
								} else {
							 	 GUI.Label(new Rect(30*kf_comp,40*kf_comp,690*kf_comp,30*kf_comp), "Congratulation! You are the WINNER!    time: " + TimeMonitor+"  skills:  "+QualNumb, NudeText);
								}
							 // The results file is read again on every GUI call while this status
							 // is shown, so a table written at the end of a race appears.
							 rsl_table();
							 if ((looserUFO==1) && isPrizeVisible==true) 
							   switch (colorElement) {
								case 0 : 	fstX = 350;
										GUI.Label(new Rect(3*kf_comp,63*kf_comp,fstX*kf_comp,16*kf_comp), "Antigravity engine ", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), antig);
										break;
								case 1 : 	fstX = 350;
										GUI.Label(new Rect(3*kf_comp,63*kf_comp,fstX*kf_comp,16*kf_comp), "Fusion reactor", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), termoj);
										break;
								case 2 : 	fstX = 400;
										GUI.Label(new Rect(3*kf_comp,63*kf_comp,fstX*kf_comp,16*kf_comp), "Planet climate controller", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), klimat);
										break;
								case 3 : 	fstX = 690;
										GUI.Label(new Rect(3*kf_comp,63*kf_comp,fstX*kf_comp,16*kf_comp), "Protective coating against UV radiation (a significant increase in life expectancy)", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), ultraf);
										break;
								case 4 : 	fstX = 748;
										GUI.Label(new Rect(3*kf_comp,63*kf_comp,fstX*kf_comp,16*kf_comp), "'Anti-Hitler': finds people with the extremely dangerous to society destructive potential. Corrects their identity", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), antihit);
										break;
								case 5 : 	fstX = 400;
										GUI.Label(new Rect(3*kf_comp,63*kf_comp,fstX*kf_comp,16*kf_comp), "Quantum teleportation module", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), teleport);
										break;
								case 6 : 	fstX = 480;
										GUI.Label(new Rect(3*kf_comp,63*kf_comp,fstX*kf_comp,16*kf_comp), "Reader of the information field of the earth", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), infof);
										break;
								case 7 : 	
										GUI.Label(new Rect(30*kf_comp,60*kf_comp,690*kf_comp,18*kf_comp), "Hunter to find and destroy asteroids", NudeText);
										GUI.Box(new Rect(4*kf_comp, 4*kf_comp, 108*kf_comp, 58*kf_comp), ahunter);
										break;
									}						

							 break;
						case 2: GUI.Label(new Rect(30*kf_comp,35*kf_comp,690*kf_comp,40*kf_comp), this.LooserText, NudeText );
							break;
						case 12: GUI.Label(new Rect(30*kf_comp,45*kf_comp,690*kf_comp,40*kf_comp), "You cannot finish the level because it's demo version. Please buy the game and play without limitations.", NudeText );
							break;
						
						case 3: GUI.Label(new Rect(30*kf_comp,35*kf_comp,690*kf_comp,40*kf_comp), this.AnswerText +"  time: " + TimeMonitor+"  skills:  "+QualNumb, NudeText );
							 rsl_table();
							break;
					}
				  // Left column: the name field at the top, with the results box starting 25 units
				  // below it.
				  GUI.BeginGroup(new Rect(0,90* kf_comp,300* kf_comp,340* kf_comp));
					GUI.Box(new Rect(0,25* kf_comp,300* kf_comp,340* kf_comp), "BEST RESULTS");
					
					IntText.normal.textColor = Color.blue;
					GUI.SetNextControlName ("chatField");
		            // The name is limited to 30 characters.
		            NameToEdit = GUI.TextField(new Rect(10,0,200* kf_comp,20* kf_comp), NameToEdit, 30, IntText);
		            // Pressing Return removes the last character of the name, if any, then moves
		            // focus to the HELP button so the text field stops taking keys.
		            if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return)
       			    {	
       			    		if (NameToEdit.Length > 0) NameToEdit = NameToEdit.Substring(0, NameToEdit.Length-1); 
                           	GUI.FocusControl("HLP_");
                    }
   			        // The placeholder name is cleared as soon as the field gets focus, so the
   			        // player types into an empty field.
   			        if (GUI.GetNameOfFocusedControl () == "chatField" && NameToEdit == "Player Name")
   			        	  NameToEdit ="";
		
		            int iix = (int)(15* kf_comp), iiy=(int)(68* kf_comp);
		            // Ten rows of the table are shown, 24*kf_comp apart. Empty slots show a blank
		            // name and zeros.
		            for (int p=0; p < 10; p++) {
					  GUI.Box(new Rect(iix,iiy,140* kf_comp,20* kf_comp),   rNames[p] , IntText);
					  GUI.Box(new Rect(iix+145* kf_comp,iiy,65* kf_comp,20* kf_comp),   this.rTimes[p].ToString() , IntText);
					  GUI.Box(new Rect(iix+215* kf_comp,iiy,45* kf_comp,20* kf_comp),   this.rPoints[p].ToString() , IntText);
					  iiy+=(int)(24* kf_comp);
				    }
				    GUI.color = new Color(1f, 0.8f, 0.6f, 1f);  
					
				 GUI.EndGroup();
				 GUI.BeginGroup(new Rect(320* kf_comp,90* kf_comp,430* kf_comp,340* kf_comp));	//320
				 	IntText.normal.textColor = new Color(0.9f,1.0f,1f,1f);
					GUI.Box(new Rect(0,0,430* kf_comp,340* kf_comp), "SETTINGS");
					int iy_= (int)(30* kf_comp);
					GUI.Label(new Rect(10* kf_comp,iy_-2, 164* kf_comp, 30* kf_comp), "Currently choosen track",NudeText);
					IntText.normal.textColor = Color.blue;
                    GUI.Box(new Rect(190* kf_comp,(iy_+ 2), 18 * kf_comp, 18* kf_comp),(colorElement+1).ToString(), IntText);
					iy_ += (int)(25* kf_comp);
					GUI.Label(new Rect(10* kf_comp,iy_+3, 120* kf_comp, 30* kf_comp), "Range of tracks",NudeText);
		        	iy_+=(int)(20* kf_comp);
		
		        	int ix=(int)(135* kf_comp);
		        	GUI.color = new Color(1, 1, 1, 1);
		        	// Eight track buttons with a colour running from green at i=0 (0.1, 1, 0.1) to
		        	// purple at i=7 (0.5375, 0.3, 0.5375). Each one selects its track, hides the
		        	// prize and reloads that track's results.
		        	for (int i = 0; i < 8; i++) {
		       		GUI.color = new Color(0.1f+i/16f, 1-i/10f, 0.1f+i/16f, 1);
		       		// Below a factor of 0.6 the buttons shrink by another tenth and use the
		       		// IntText style. For example, kf_comp 0.55 gives rD_ 0.495, so the buttons are
		       		// about 15.8 units wide and 17 units apart.
		       		float rD_ = kf_comp>0.6f?kf_comp:kf_comp*0.9f;
                    if ((kf_comp> 0.6f) && GUI.Button(new Rect(ix, iy_-15* kf_comp, 32* rD_, 32 * rD_),""+(i+1) ))  {
					              	      		isPrizeVisible = false;
					              	      		colorElement = i; 
					              	     	rsl_table();
					 }
					    else if ((kf_comp <= 0.6f) && GUI.Button(new Rect(ix, iy_-15* kf_comp, 32 *rD_, 32 * rD_),""+(i+1), IntText))  {
					              	      		isPrizeVisible = false;
					              	      		colorElement = i; 
					              	     	rsl_table();
					 }
					 ix+=(int)(36*rD_);
					}

					
					GUI.color = new Color(1f, 1f, 1f, 1f);  
		    			GUI.Label(new Rect(5* kf_comp,110*kf_comp,75* kf_comp, 18* kf_comp), "Choose \na car", NudeText);
				// The picker buttons are not in car-number order: the first button selects car 3,
				// the second car 1, the third car 2 and the fourth car 4.
				if (GUI.Button(new Rect((90)* kf_comp ,100* kf_comp, 70* kf_comp, 45* kf_comp), Bicon2))  this.choosenCar=3;
				if (GUI.Button(new Rect(170* kf_comp ,100* kf_comp, 70* kf_comp, 45* kf_comp), Bicon4))  this.choosenCar=1;
				if (GUI.Button(new Rect(250* kf_comp ,100* kf_comp, 70* kf_comp, 45* kf_comp), Bicon3))  this.choosenCar=2;
				if (GUI.Button(new Rect(330* kf_comp ,100* kf_comp, 70* kf_comp, 45* kf_comp), Bicon))  this.choosenCar=4;
				GUI.color = new Color(1f, 1f, 1f, 1f);  
				// The large picture, title and data box shown below the picker match the selected
				// car number.
				if (this.choosenCar == 1) {
					GUI.Box(new Rect (4,170* kf_comp,190* kf_comp,100* kf_comp), Bicon4);
					GUI.Label(new Rect(30* kf_comp,150* kf_comp,150* kf_comp,18* kf_comp), "Choosen car Porshe Cayenne", NudeText);
					GUI.Box(new Rect (196* kf_comp,170* kf_comp,220* kf_comp,100* kf_comp), " Top track speed: 142 mph\n0-60 mph: 7.3 sec. Horsepower: 300\nTorque: 295 lb./ft.   @rpm: 6300\nOverall length (in): 191 \nFront Engine / All wheel drive", NudeText);
				} 
				if (this.choosenCar == 2) {
					GUI.Box(new Rect (4,170* kf_comp,190* kf_comp,100* kf_comp), Bicon3);
					GUI.Label(new Rect(30* kf_comp,150* kf_comp,150* kf_comp,18* kf_comp), "Choosen car Volkswagen", NudeText);
					GUI.Box(new Rect (196* kf_comp,170* kf_comp,220* kf_comp,100* kf_comp), "The car is very stable.\nAerodynamic resistance \nand speed aren't best.\nStrong anti-roll tuning.\nOverall length (cm): 419", NudeText);
				}   

				if (this.choosenCar== 3) {			
					GUI.Label(new Rect(30* kf_comp,150* kf_comp,150* kf_comp,18* kf_comp), "Choosen car McLaren MP4", NudeText);
					GUI.Box(new Rect (4,170* kf_comp,190* kf_comp,100* kf_comp), Bicon2);
					GUI.Box(new Rect (196* kf_comp,170* kf_comp,220* kf_comp,100* kf_comp), "The car has a turbocharging.\nThe fastest of all cars.\nOverturning defence is best.\nAnti-roll defence is week.\nOverall length (cm): 530", NudeText);
				}   
				
				if (this.choosenCar == 4) {		
					GUI.Label(new Rect(30* kf_comp,150* kf_comp,150* kf_comp,18* kf_comp), "Choosen car Audi AV01", NudeText);
					GUI.Box(new Rect (4,170* kf_comp,190* kf_comp,100* kf_comp), Bicon);
					GUI.Box(new Rect (196* kf_comp,170* kf_comp,220* kf_comp,100* kf_comp), "Best aerodinamic resistance.\nCar can easily overturn\nafter collision. Very rapid, \nbut anti-roll tuning isn't.\nsuccesful enough.", NudeText);
				} 
				
				//Images UFO
				GUI.Label(new Rect(5* kf_comp,285*kf_comp,75* kf_comp, 18* kf_comp), "Choose \nan UFO", NudeText);
				// The rival number is saved before the picker buttons are handled, so a click in
				// this pass can be detected.
				this.choosenUFO_ = this.choosenUFO;
				if (GUI.Button(new Rect((90)* kf_comp ,275* kf_comp, 70* kf_comp, 45* kf_comp), UFO4))  this.choosenUFO=1;
				if (GUI.Button(new Rect(170* kf_comp ,275* kf_comp, 70* kf_comp, 45* kf_comp), UFO3))  this.choosenUFO=2;
				if (GUI.Button(new Rect(250* kf_comp ,275* kf_comp, 70* kf_comp, 45* kf_comp), UFO1))  this.choosenUFO=3;
				if (GUI.Button(new Rect(330* kf_comp ,275* kf_comp, 70* kf_comp, 45* kf_comp), UFO2))  this.choosenUFO=4;
				// Only the rival that was just deselected is moved back to its start point, and
				// only when the controller has rival objects.
				if (this.cCtr.T_G.Length > 0 && this.choosenUFO_ != this.choosenUFO) this.cCtr.T_G[this.choosenUFO_-1].transform.position = new Vector3(0f,18.25f,21.20f);	// initial place for UFOs
				// The name of the selected rival is drawn in IntText; the others use NudeText.
				GUI.Label(new Rect(90* kf_comp ,320* kf_comp, 70* kf_comp, 18* kf_comp), "Ace", this.choosenUFO==1?  IntText:NudeText);
				GUI.Label(new Rect(170* kf_comp ,320* kf_comp, 70* kf_comp, 18* kf_comp), "Proc",this.choosenUFO==2?  IntText:NudeText);
				GUI.Label(new Rect(250* kf_comp ,320* kf_comp, 70* kf_comp, 18* kf_comp), "Pupil",this.choosenUFO==3?  IntText:NudeText);
				GUI.Label(new Rect(330* kf_comp ,320* kf_comp, 70* kf_comp, 18* kf_comp), "Bromide", this.choosenUFO==4?  IntText:NudeText);

				 GUI.EndGroup();
				 
				 
				 // This name is where focus moves when Return is pressed in the name field.
				 GUI.SetNextControlName ("HLP_");	
				 if (GUI.Button(new Rect(0,432* kf_comp,300* kf_comp,36* kf_comp), "HELP",LBText)) {
                              	    this.creditsScreen = true;	
                                }
				// Starts a race with status 5 and activates only the chosen car. Raising puskNum
				// also stops a saved race from being loaded later in this run.
				if (GUI.Button(new Rect(300* kf_comp,432* kf_comp,150* kf_comp,36* kf_comp), "New Game" ,LBText)) {
					isPrizeVisible = true;
					puskNum++;
					GameStatus= 5;
					mainMenu = false;
					playerSettings[0] = colorElement.ToString();
					for(int i=0;i< avaliableCars.Length;i++) {
					  if (choosenCar!=i+1) {
					 	  	avaliableCars[i].active = false;				//initial positions
					  } else {
					  		avaliableCars[i].active = true;		
					  }
					}
					TimeMonitor = 0f;
					QualNumb = 0;
				}
				// The button is drawn in every pass, because it is evaluated first, but it only
				// acts when GameStatus is 9. It sets status 6 and does not change puskNum.
				if (GUI.Button(new Rect(450* kf_comp,432* kf_comp,150* kf_comp,36* kf_comp), "Resume",LBText) && this.GameStatus == 9) {
					isPrizeVisible = true;					
					GameStatus= 6;
					mainMenu = false;

					playerSettings[0] = colorElement.ToString();
					for(int i=0;i< avaliableCars.Length;i++) {
					  if (choosenCar!=i+1) {
					 	  	avaliableCars[i].active = false;				//initial positions
					  } else {
					  		avaliableCars[i].active = true;		
					  }
					}
					TimeMonitor = 0f;
					QualNumb = 0;
				}
				if (GUI.Button(new Rect(600* kf_comp,432* kf_comp,150* kf_comp,36* kf_comp), "Quit",LBText)) Application.Quit();
				GUI.EndGroup();
			}	
			if (confirmDialog) {
				 // This dialog uses fixed pixel sizes and is not scaled by kf_comp.
				 GUI.BeginGroup(new Rect(Screen.width/2-100, Screen.height/2-75,388,249));
			          GUI.Box(new Rect(0,0,304,225), "", SaveFon);
			          GUI.Label(new Rect(25,20,250,26), "Do you really want to quit?", SimpleText);
			          if (GUI.Button(new Rect(45,120,210,36), "Resume game",LBText)) {
					      this.confirmDialog = false;					
				      }
				      if (GUI.Button(new Rect(45,160,210,36), "Quit",LBText)) {
					      this.confirmDialog = false;
					      // The race is saved only when GameStatus is 9; in any other state the
					      // game quits without saving.
					      if (this.GameStatus == 9) SaveTrek();
					      Application.Quit();
				      }				
			      GUI.EndGroup();				
			}
			if (confirmDialog2) {
				 // Uses the kf_comp left by the last menu pass.
				 GUI.BeginGroup(new Rect(Screen.width/2-100, Screen.height/2-75,398*kf_comp,250*kf_comp));
			          GUI.Box(new Rect(0,0,400*kf_comp,225*kf_comp), "", SaveFon);
			          GUI.Label(new Rect(14*kf_comp,28*kf_comp,360*kf_comp,52*kf_comp), "Current game scene content is saved.", SimpleText);
			          if (GUI.Button(new Rect(95*kf_comp,170*kf_comp,210*kf_comp,36*kf_comp), "Resume",LBText)) {
					      this.confirmDialog2 = false;					
				      }
			      GUI.EndGroup();			
			}
			// Full-screen help with two pages of text in IntText3, whose size comes from
			// helpFontSize.
			if (creditsScreen) {
				
				GUI.BeginGroup(new Rect(0, 0,Screen.width,Screen.height));
				 GUI.Box(new Rect(0,0,Screen.width-2,Screen.height-2),"",IntText2);
				 if (this.curPage==1)
				  GUI.Label(new Rect(45*kf_comp,10*kf_comp,Screen.width-90*kf_comp,Screen.height-60*kf_comp),"STORY\n\nThe inhabitants of our planet were trying to establish contact with other civilizations for a long time. Finally, their efforts were crowned with success. The expedition of scientists has discovered a UFO base in the foothills of the Andes on the border with the Amazon forest. After the first emotions erupted, scientists decided to negotiate and discuss relations with the aliens. Earthlings have been disappointed with the results. Attempts to obtain advanced technologies failed. Arrogant refusal was like a cold shower. The aliens stated that they were not satisfied with the level of generosity and good sense in our world. When pessimism began to take the upper hand, one man offered to radically change the tactics of negotiations. He brought a box of Cola. First the aliens reacted  dismissively. They argued that only wild creatures still use liquid and plants for pleasure. Why do it if there is cosmic energy? A clever move was needed at the key points of the dispute. One of our men found the right phrase. He said that to communicate with another civilization we should exchange gifts and have a friendly dinner. First, the reaction to the offering of Cola was met with scepticism. But in the end, the aliens said that Cola was the most wonderful thing of all that they found on Earth. They promised to put a bottle of Cola in the central square of their capital as a sign of friendship and mutual understanding with our planet. Curiosity got the upper hand, they wanted to get something that others enjoyed. After the first glass, the negotiations took a turn for the better. When the last bottle was empty, the parties find a constructive solution. The aliens agreed to convey to us the secrets of a fusion reactor, teleportation, climate control, and much more. But in order to get all this, we have to beat them in competition. They suggested a competition in their favorite sport. It turned out to be racing in the canyon. There are many canyons on their planet. There they have races in UFOs. The place they have chosen in the foothills of the Andes are suitable for this. With the arrangement of the canyons, the aliens were able to have fun as they used to in their own planet.", IntText3);
					
					
				if (this.curPage == 2)	
					GUI.Label(new Rect(45*kf_comp,10*kf_comp,Screen.width-90*kf_comp,Screen.height-60*kf_comp),"TACTICS\n\nNow our riders are challenged. To become owners of the amazing technologies and bring our civilization to a higher level, they have to beat the best alien drivers in races unfamiliar to earthlings. But luckily, before the battle with aces we have the opportunity to train and acquire skills in races with weaker UFO pilots. In the start screen you can choose a suitable opponent for you, as well as cars and tracks. For the victory in each of the tracks on an alien ace we get some of the wonders of the alien technology. The degree of your readiness to fight with an ace can be judged by the results table. Points are awarded for the speed of passage and the techniques of the passage. To get more points you should try to avoid collisions, sudden loss of speed, and turns towards the start. There are also a number of difficult areas. Points are added for accurate and rapid passage. After a slow and sloppy passage the pilot is penalized. Bear in mind the following: try to find a solution not only for the next difficult section of the road, but also keep in view the following obstacles to avoid a hopeless situation after the maneuver which at first seemed successful. You can use the walls of the canyon, but not everywhere. Watch out for folds and ridges on them. They are dangerous. Negligence can lead to an accident. When you have to go around trees, shrubs, and stones on the walls of the canyon, try to choose the right angle and speed of approach, otherwise the car may roll or fall on the rocks. When you acquire enough skill, try to avoid obstacles on the path, but remain as close as possible to them (as in the ski slalom). This prevents the reduction in speed and improves results. The canyon walls are sometimes similar to ski halfpipe. In this case, you can use them for better cornering and changing direction. However to acquire the skills needed for these tricks, you need patience in training. You can control your car by using the arrow keys to accelerate, slow down, rotate, change direction.", IntText3);
					if (GUI.Button(new Rect(15*kf_comp,Screen.height-54*kf_comp,210*kf_comp,36*kf_comp), "Return",LBText)) {
                                                          this.creditsScreen = false;
                                      }
                                      // Both page buttons share one rectangle, and only the one
                                      // for the other page is drawn.
                                      if (curPage == 1)
                                       if (GUI.Button(new Rect(245*kf_comp,Screen.height-54*kf_comp,210*kf_comp,36*kf_comp), "Page 2",LBText)) {
                                       		  this.curPage = 2;
                                       }
                                      if (curPage == 2)
                                       if (GUI.Button(new Rect(245*kf_comp,Screen.height-54*kf_comp,210*kf_comp,36*kf_comp), "Page 1",LBText)) {
                                       		  this.curPage = 1;
                                       }
                                GUI.EndGroup();
			}
		}
}
