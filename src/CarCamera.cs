/*
 * Drives a follow camera for the car tagged FocusedCar. FixedUpdate picks the target, sets up the
 * start framing once per race from the chosen car's CarController, and keeps a damped, level
 * velocity. LateUpdate logs the car's x,z path into trassa_points and places the camera behind
 * that velocity, on the logged path about 4.8 units back, or at a fixed start offset. The camera
 * freezes (LetsStop) and slows the car while the car is rolled or pitched past a limit, and rises
 * when the car is stuck near a barrier or slow to reach its next point. Start must run first
 * because both updates use mmn.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour
{
    public Transform target;
    public float height = 1.6f;
    public float positionDamping = 3f;
    public float velocityDamping = 2.5f;
    public float distance = 4f;
    public LayerMask ignoreLayers = -1;
    /// <summary>
    /// Flat path log of x,z pairs, with x at even indexes and z at the next odd index.
    /// current_point is the even index of the next slot, and only indexes 0..7001 are used because
    /// the log is shifted back at 7000.
    /// </summary>
    public float[] trassa_points = new float[8000];
    public int current_point = 0;
    public float turnX;
    public float turnZ;
    public int flagPoint=0;
    public int flagTurn=0;
    public int flagSetCar=0;
    /// <summary>
    /// When 1, FixedUpdate does nothing and LateUpdate leaves the camera in place. It is set when
    /// the car tips over and cleared in the menu or once the car is upright again.
    /// </summary>
    private int LetsStop = 0;
    public int CamDirector = 1;
    private RaycastHit hit = new RaycastHit();
    public Vector3 prevVelocity = Vector3.zero;
    private LayerMask raycastLayers = -1;
    private int Distance1 = 15;
    private Vector3 Distance2;
    private mManager mmn;
    private float moveSofterX;
    private float moveSofterZ;
    private float moveSofterX_;
    private float moveSofterZ_;
    private float moveHigher;
    private float moveHigher_;
    private float time_h_;
    private float time_l_;
    private int moveSofterS = 0;
    private Vector3 currentVelocity = Vector3.zero;
    private CarController ccn;
    private GameObject[] avaliableCars;
    /// <summary>
    /// Start-framing offset and yaw, used while current_point is at most 4 and recomputed from the
    /// chosen car during race setup.
    /// </summary>
    public float side_=1.5f;
    public float forvard_=1.5f;
    public float ang_=40f;
    void Start ()
    {
        // Raycasts hit every layer except those in ignoreLayers.
        raycastLayers = ~ignoreLayers;
        mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
    }
	
    void FixedUpdate ()
    {
        if (LetsStop == 1)
        {
            return;
        }
        // Needs at least one object tagged FocusedCar, and only the first one found is followed.
        avaliableCars = GameObject.FindGameObjectsWithTag("FocusedCar");
        target = avaliableCars[0].transform;
        // Race setup runs while flagSetCar is 0. It clears all smoothing and lift state, then
        // finds the chosen car's controller by object name. A choosenCar outside 1..4 leaves ccn
        // unchanged.
        if (!mmn.mainMenu && flagSetCar==0)
        {
            moveSofterX = 0;
            moveSofterZ = 0;
            moveSofterX_ = 0;
            moveSofterZ_ = 0;
            moveSofterS = 0;
            moveHigher = 0;
            moveHigher_ = 0;
            time_h_ = 0;
            time_l_ = 0;
            switch (mmn.choosenCar)
            {
                case 1:
                    ccn = GameObject.Find("Renault").GetComponent<CarController>();
                    break;

                case 2:
                    ccn = GameObject.Find("Car4").GetComponent<CarController>();
                    break;

                case 3:
                    ccn = GameObject.Find("Gablota").GetComponent<CarController>();
                    break;
                
                case 4:
                    ccn = GameObject.Find("audi").GetComponent<CarController>();
                    break;
            }
            Distance2 = ccn.transform.position;
            Distance1 = 15;

            // Scales the traec difference so its larger component becomes ±5.4 and the other keeps
            // the ratio. For example, a forward difference of 10 and a side difference of -5 give
            // forvard_ 5.4 and side_ -2.7. LateUpdate places the camera at minus this offset from
            // the car.
            forvard_ = ccn.traec[2] - ccn.traec[0];
            side_ = ccn.traec[3] - ccn.traec[1];
            if (Mathf.Abs(forvard_) > Mathf.Abs(side_))
            {
                side_ = side_ < 0f ? -Mathf.Abs(5.4f * side_ / forvard_) : Mathf.Abs(5.4f * side_ / forvard_);
                forvard_ = forvard_ < 0f ? -5.4f : 5.4f;
            }
            else
            {
                forvard_ = forvard_ < 0f ? -Mathf.Abs(5.4f * forvard_ / side_) : Mathf.Abs(5.4f * forvard_ / side_);
                side_ = side_ < 0f ? -5.4f : 5.4f;
            }
            ang_ = ccn.start_angles[mmn.colorElement];
            flagSetCar = 1;
        }
        // Moves the smoothed velocity a velocityDamping*deltaTime share toward the car's real
        // velocity, for example 2.5*0.02, which is 5% per fixed step. Dropping y keeps the chase
        // direction level.
        currentVelocity = Vector3.Lerp(prevVelocity, target.root.rigidbody.velocity, velocityDamping * Time.deltaTime);
        currentVelocity.y = 0;
        prevVelocity = currentVelocity;
    }
		
    void LateUpdate()
    {
        // A race picks its car in the next FixedUpdate; until then there is none to follow.
        if (!mmn.mainMenu && flagSetCar==0)
        {
            return;
        }
        if (mmn.mainMenu)
        {
            LetsStop = 0;
            Distance1 = 0;
        }
        // Upright means roll within 80° and pitch within 70° of level. Euler angles come in
        // 0..360, so both 10° and 350° pass. This test lifts a freeze.
        if (!mmn.mainMenu && flagSetCar==1 && (ccn.transform.rotation.eulerAngles.z < 80f || ccn.transform.rotation.eulerAngles.z > 280f) && (ccn.transform.rotation.eulerAngles.x < 70f || ccn.transform.rotation.eulerAngles.x > 290f))
        {
            LetsStop = 0;
            Distance1 = 0;
        }
        // While frozen the camera stays put. If the car's roll is past 70°, its velocity loses
        // 1/11 each frame.
        if (LetsStop == 1)
        {
            if (ccn.transform.rotation.eulerAngles.z > 70f && ccn.transform.rotation.eulerAngles.z < 290f)
            {
                target.rigidbody.AddForce((-target.rigidbody.velocity) * 1f/11f, ForceMode.VelocityChange);
            }
            return;
        }
		// Barrier lift: when the car is tilted more than 12° and almost stopped, each barrier
		// within Manhattan distance 8 of the camera raises moveHigher_ by 0.05, and time_h_ marks
		// the last raise. A raise waits 3 s after the last lowering, and a lowering waits 3 s
		// after the last raise.
		if ((Mathf.Abs(target.rotation.eulerAngles.z)>12f && Mathf.Abs(target.rotation.eulerAngles.z)<348f) ||( Mathf.Abs(target.rotation.eulerAngles.x)>12f && Mathf.Abs(target.rotation.eulerAngles.x)<348f) )
		{
            if (target.root.rigidbody.velocity.magnitude < 0.3f)
            {
                for (int i = 0; i < ccn.Barriers.Length; i++)
                {
                    if ((Mathf.Abs(transform.position.x - ccn.Barriers[i].transform.position.x) + Mathf.Abs(transform.position.z - ccn.Barriers[i].transform.position.z)) < 8f && (Time.time - time_l_ > 3f))
                    {
                        time_h_ = Time.time;
                        if (moveHigher_ + moveHigher < 2f)
                        {
                            moveHigher_ = moveHigher_ + 0.05f;
                        }
                    }
                }
            }
            else
            {
                if ((moveHigher_ > 0) && (Time.time - time_h_ > 3f))
                {
                    moveHigher_ = moveHigher_ - 0.05f;
                    time_l_ = Time.time;
                }
            }
		}
        else
        {
            if ((moveHigher_ > 0) && (Time.time - time_h_ > 3f))
            {
                moveHigher_ = moveHigher_ - 0.05f;
                time_l_ = Time.time;
            }
        }
        // A new path point is written when the log has no previous pair or the car has moved more
        // than 0.9 (|dx|+|dz|) from the last pair. The current_point < 2 short-circuit keeps index
        // -2 from being read.
        if (current_point < 2 || (Mathf.Abs(trassa_points[current_point - 2] - target.position.x) + Mathf.Abs(trassa_points[current_point - 1] - target.position.z)) > 0.9f)
        {
            trassa_points[current_point] = target.position.x;
            trassa_points[current_point + 1] = target.position.z;
            // Above height 18.5 with more than 6° of roll, the point is shifted by 0.03 per degree
            // of roll along the heading. For example, roll 16° at yaw 0 moves x by -0.3, and roll
            // 344° moves it by +0.3 through the branch measured from 354°.
            if (target.transform.rotation.eulerAngles.z > 6f && target.transform.rotation.eulerAngles.z < 354f && target.position.y > 18.5f)
            {
                if (target.transform.rotation.eulerAngles.z < 90f || (target.transform.rotation.eulerAngles.z > 180f && target.transform.rotation.eulerAngles.z< 270f ))
                {
                    if (target.transform.rotation.eulerAngles.z > 200f || target.transform.rotation.eulerAngles.z < 160f || target.root.rigidbody.velocity.magnitude > 4.3f)
                    {
                        float turnX = 0.03f * (6 - target.transform.rotation.eulerAngles.z) * Mathf.Cos(target.transform.rotation.eulerAngles.y * Mathf.PI / 180);
                        float turnZ = 0.03f * (target.transform.rotation.eulerAngles.z - 6) * Mathf.Sin(target.transform.rotation.eulerAngles.y * Mathf.PI / 180);
                        trassa_points[current_point] = trassa_points[current_point] + turnX;
                        trassa_points[current_point + 1] = trassa_points[current_point + 1] + turnZ;
                    }
                }
                if (target.transform.rotation.eulerAngles.z >= 270f || target.transform.rotation.eulerAngles.z >= 90f && target.transform.rotation.eulerAngles.z <= 180f)
                {
                    if (target.transform.rotation.eulerAngles.z > 200f || target.transform.rotation.eulerAngles.z < 160f || target.root.rigidbody.velocity.magnitude > 4.3f)
                    {
                        float turnX = 0.03f * (354 - target.transform.rotation.eulerAngles.z) * Mathf.Cos(target.transform.rotation.eulerAngles.y * Mathf.PI / 180);
                        float turnZ = 0.03f * (target.transform.rotation.eulerAngles.z - 354) * Mathf.Sin(target.transform.rotation.eulerAngles.y * Mathf.PI / 180);
                        trassa_points[current_point] = trassa_points[current_point] + turnX;
                        trassa_points[current_point + 1] = trassa_points[current_point + 1] + turnZ;
                    }
                }
            }
            // The slot only becomes permanent when the car is not upside down and slow (roll
            // 170..190 at speed 4.3 or less); otherwise it is overwritten next time. If the car is
            // back within 0.9 of the pair before the last, the index steps back one pair instead
            // of forward.
            if (target.transform.rotation.eulerAngles.z > 190f || target.transform.rotation.eulerAngles.z < 170f || target.root.rigidbody.velocity.magnitude > 4.3f)
            {
                if (current_point > 10 && ((Mathf.Abs(trassa_points[current_point - 4] - target.position.x) + Mathf.Abs(trassa_points[current_point - 3] - target.position.z)) < 0.9))
                {
                    current_point = current_point - 2;
                }
                else
                {
                    current_point = current_point + 2;
                }
                // current_point moves in steps of 2 from 0, so it reaches 7000 exactly. Entries
                // 5000..7000 are then copied to 0..2000, so the log stays inside the 8000-entry
                // array.
                if (current_point == 7000)
                {
                    for (int j = 0; j < 2001; j++)
                    {
                        trassa_points[j] = trassa_points[j + 5000];
                    }
                    current_point = 2000;
                }
            }
        }
        Vector3 wantedPos = target.position;
        Vector3 wantedPos2 = target.position + Vector3.up * height;
        float ug_x2 = 0;
        float ug_z2 = 0;
        float dist_ = 0;
        int ji = 0;
        float wantDist = 0;
        if (current_point > 4)
        {
            // Speed sets zoom and distance. At speed 35, t is 0.5, giving field of view 63.5 and
            // distance 4.4; at 70 or more they reach 72 and 4.
            float t = Mathf.Clamp01(target.root.rigidbody.velocity.magnitude / 70);

            camera.fieldOfView = Mathf.Lerp(55f,72f,t);
            wantDist = Mathf.Lerp(4.8f,4f, t);
            currentVelocity = currentVelocity.normalized;
            wantedPos2 = target.position + Vector3.up * height;           
            if (!mmn.mainMenu)
            {
                // Rolling past 80° or pitching past 70° starts the freeze. The car loses 1/24 of
                // its velocity when pitched or 1/19 when rolled, and this frame ends with the
                // camera where it was.
                if ((ccn.transform.rotation.eulerAngles.z > 80f && ccn.transform.rotation.eulerAngles.z < 280f) || (ccn.transform.rotation.eulerAngles.x > 70f && ccn.transform.rotation.eulerAngles.x < 290f))
                {
                    if (ccn.transform.rotation.eulerAngles.x > 70f && ccn.transform.rotation.eulerAngles.x < 290f)
                    {
                        target.rigidbody.AddForce((-target.rigidbody.velocity) / 24f, ForceMode.VelocityChange);
                    }
                    else
                    {
                        target.rigidbody.AddForce((-target.rigidbody.velocity) / 19f, ForceMode.VelocityChange);
                    }
                    LetsStop = 1;
                    Distance1 = ccn.kadr + 16;
                    return;
                }
                // Sets the camera wantDist behind the pivot along the smoothed velocity, which is
                // now unit length.
                wantedPos = wantedPos2 - currentVelocity * wantDist;
            }
        }
        else
        {
            // For the first few path points the camera sits at the start offset with yaw ang_ and
            // field of view 55. wantDist shrinks by 0.02 per index, so it is 5.12 at current_point
            // 4.
            float t = Mathf.Clamp01(0 / 70);

            camera.fieldOfView = Mathf.Lerp(55f, 72f, t);
            wantDist = Mathf.Lerp(5.2f - 0.1f * current_point/5f, 4.4f - 0.1f * current_point / 5f,t);
            currentVelocity = currentVelocity.normalized;
            wantedPos2 = target.position + new Vector3(-forvard_, height, -side_);
            transform.eulerAngles = new Vector3(0, ang_, 0);
            wantedPos = wantedPos2;
        }
        // On a short path, a ray from the pivot toward the camera, limited to wantDist, pulls the
        // camera in to the first hit so geometry does not sit between camera and car.
        if (current_point <= 40)
        {
        wantedPos.y = wantedPos2.y;
        Vector3 direction = wantedPos - wantedPos2;
        if (Physics.Raycast(wantedPos2, direction, out hit, wantDist, raycastLayers))
        {
            wantedPos = hit.point;
        }
        }
        // On a longer path the camera follows the driven line. It searches back from the newest
        // pair (down to index 22) for the first point more than 4.8 from the car, then steps from
        // it toward the next pair in 1/100 steps, at most 200, until within 4.8. If no step gets
        // that close, the far point itself is used; if no point is far enough, x and z keep their
        // earlier value.
        if (current_point > 40)
        {
            wantedPos.y = wantedPos2.y;

            for (int i2 = current_point - 2; i2 > 20; i2 = i2 - 2)
            {
                dist_ = Mathf.Sqrt(Mathf.Pow((target.position.x - trassa_points[i2]), 2) + Mathf.Pow((target.position.z - trassa_points[i2 + 1]), 2));
                if (dist_ > 4.8f)
                {
                    ug_x2 = (trassa_points[i2 + 2] - trassa_points[i2]) / 100f;
                    ug_z2 = (trassa_points[i2 + 3] - trassa_points[i2 + 1]) / 100f;
                    float x_1 = trassa_points[i2];
                    float z_1 = trassa_points[i2 + 1];
                    float x_11 = trassa_points[i2];
                    float z_11 = trassa_points[i2 + 1];
                    for (ji = 0; ji < 200; ji++)
                    {
                        float dist__ = Mathf.Sqrt((x_11 - target.position.x) * (x_11 - target.position.x) + (z_11 - target.position.z) * (z_11 - target.position.z));
                        if (dist__ < 4.8f)
                        {
                            x_1 = x_11;
                            z_1 = z_11;
                            break;
                        }
                        x_11 = x_11 + ug_x2;
                        z_11 = z_11 + ug_z2;
                    }
                    wantedPos.x = x_1;
                    wantedPos.z = z_1;
                    break;
                }

            }
        }
        // Eases the switch from start framing. While current_point is below 5 the last wanted x,z
        // are kept. On the first frame from 5 on, the jump is stored and removed over 9 frames:
        // first 90% of it, then 80%, down to 10%.
        if (current_point < 10)
        {
            if (current_point<5)
            {
                moveSofterX_ = moveSofterX;
                moveSofterZ_ = moveSofterZ;
                moveSofterX = wantedPos.x;
                moveSofterZ = wantedPos.z;
            }
            else if (moveSofterS==0)
            {                
                moveSofterS = 10;
                moveSofterX_ = (wantedPos.x-moveSofterX);
                moveSofterZ_ = (wantedPos.z-moveSofterZ);
            }
            
            if (moveSofterS > 1)
            {
                moveSofterS--;
                wantedPos.x = wantedPos.x - moveSofterX_ * moveSofterS / 10f;
                wantedPos.z = wantedPos.z - moveSofterZ_ * moveSofterS / 10f;
            }
        }
        // A second lift, moveHigher, rises 0.1 per frame in a race once 4 s have passed since
        // ccn.timeonPoint while ccn.pointforTime is above 1, until both lifts together reach 3.4.
        // Otherwise it sinks 0.1 per frame.
        if (current_point > 4 && !mmn.mainMenu && (Time.time - ccn.timeonPoint) > 4f && ccn.pointforTime>1)
        {
            if (moveHigher + moveHigher_< 3.4f )
            {
                moveHigher = moveHigher + 0.1f;
            }
        }
        else
        {
            if (moveHigher > 0)
            {
                moveHigher = moveHigher - 0.1f;
            }
        }
        wantedPos.y = wantedPos.y + moveHigher + moveHigher_;
        // While restoring a run, the camera is held at the position and yaw stored in
        // mmn.CamRotation until car speed exceeds 2.5, which ends the restore. Otherwise the
        // camera moves unless the car is upside down and slow.
        if (flagSetCar==1 && mmn.RestoreRun ==1)
        {
            transform.position = new Vector3(mmn.CamRotation[0], mmn.CamRotation[1], mmn.CamRotation[2]);
            transform.eulerAngles = new Vector3(0, mmn.CamRotation[3], 0);
            if (target.root.rigidbody.velocity.magnitude > 2.5f)
            {
                mmn.RestoreRun = 0;
            }
        }
		else if (target.transform.rotation.eulerAngles.z > 200f || target.transform.rotation.eulerAngles.z < 160f || target.root.rigidbody.velocity.magnitude > 4.3f)
		{
			transform.position = wantedPos;
		}
        // While puskNum is below 1 the camera is fixed at a set world point, but it still turns
        // toward the car below.
        if (mmn.puskNum < 1)
        {
            transform.position = new Vector3(422.6f, 21.49f, 60.64f);
        }
		// LookAt replaces the whole rotation, including any yaw set earlier this frame.
		transform.LookAt(wantedPos2);
    }
}
