/*
 * Simulates a car's engine and gearbox each physics step. It turns RPM into torque along a
 * two-part curve and spreads that torque, reflected inertia and friction equally over the powered
 * wheels. It then reads engine speed back from their mean spin and shifts gears automatically.
 * Engine figures come from the ControlCenter mManager's chosen car whenever its puskNum differs
 * from Schetchik, and they shrink as the manager's CarCondition drops.
 */
using UnityEngine;
public class Drivetrain : MonoBehaviour
{
	public float finalDriveRatio = 3.23f;
	public float minRPM = 800;
	public float maxRPM = 6400;
	public float maxTorque = 664;
	public float torqueRPM = 4000;
	public float maxPower = 317000;
	public float powerRPM = 5000;
	public float engineInertia = 0.3f;
	public float engineBaseFriction = 25;
	public float engineRPMFriction = 0.02f;
	public Vector3 engineOrientation = Vector3.forward;
	public Wheel[] poweredWheels;
	public float[] gearRatios;
	public float differentialLockCoefficient;
	public bool automatic = true;
	public int gear = 2;
	public float throttle;
	public float throttleInput;
	public float rpm;
	public float slipRatio;
	public bool mainMenu_ = true;
	public float carCondition_ = 100;
	private float engineAngularVelo;
	
	public int Schetchik = 0;
	private mManager mmn;
	public void Start()
	{ mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
	}
	float Sqr (float x)
	{
		return x*x;
	}
	/// <summary>
	/// Below torqueRPM, torque rises along a parabola from 0 at 0 RPM to maxTorque at torqueRPM.
	/// With the defaults, 2000 RPM gives 664 × (1 − 0.25) = 498.
	/// </summary>
	float CalcEngineTorque ()
	{
		float torque;
		if (rpm < torqueRPM)
		{
			torque = maxTorque * (-Sqr(rpm/torqueRPM - 1) + 1);
		}
		else
		{
			float angularVelo = powerRPM * 2*Mathf.PI/60f;
			// The denominator equals −(powerRPM − torqueRPM)², so the curve passes through
			// maxTorque at torqueRPM and through maxPower / angular speed at powerRPM. With the
			// defaults that is 317000 / 523.6 ≈ 605 at 5000 RPM.
			float rpmSlope = (maxTorque - maxPower/angularVelo) / (2 * torqueRPM * powerRPM - Sqr(powerRPM) - Sqr(torqueRPM));
			float value = rpmSlope * Sqr(rpm - torqueRPM) + maxTorque;
			torque = value > 0 ? value : 0;
		}
		if (rpm > maxRPM)
		{
			// Past maxRPM, torque falls by 0.6% per RPM and reaches zero about 167 RPM over the
			// limit.
			torque *= 1 - (rpm - maxRPM) * 0.006f;
			if (torque < 0)
			{
				torque = 0;
			}
		}
		if (rpm < 0)
		{
			torque = 0;
		}
		
		return torque;
	}
	void FixedUpdate ()
	{
	// Runs on each step where Schetchik differs from puskNum: it resets throttle and condition and
	// loads the chosen car's figures. Other car numbers keep the current values.
	if (Schetchik != mmn.puskNum)
	{      
		 throttle = 0;
		 throttleInput = 0;
		 carCondition_ = 100;
		switch (mmn.choosenCar)
		 {case 1:     
			  minRPM = 740;
			  maxRPM = 5600;
			  maxTorque = 610;
			  torqueRPM = 3650;
			  maxPower = 295000;
			  powerRPM = 4700;
			  engineInertia =  0.2f;
			  engineBaseFriction = 24;
	          engineRPMFriction = 0.025f;
              break;
          case 2:     
			  minRPM = 680;
			  maxRPM = 5200;
			  maxTorque = 570;
			  torqueRPM = 3300;
			  maxPower = 260000;
			  powerRPM = 4300;
			  engineInertia =  0.37f;
			  engineBaseFriction = 40;
	          engineRPMFriction = 0.034f;
              break;
          case 3:     
			minRPM = 900;
			maxRPM = 7100;
			maxTorque = 740;
			torqueRPM = 4500;
			maxPower = 350000;
			powerRPM = 5600;
			engineInertia = 0.7f;
			engineBaseFriction = 80;
	        engineRPMFriction = 0.06f;
             break;
          case 4:     
			minRPM = 820;
			maxRPM = 6400;
			maxTorque = 670;
			torqueRPM = 4000;
			maxPower = 322000;
			powerRPM = 5100;
			engineInertia = 0.6f;
			engineBaseFriction = 65;
	        engineRPMFriction = 0.05f;
               break;
          default:
               break;
         }
            mainMenu_ = mmn.mainMenu; Schetchik++;      }
       if (mmn.mainMenu == false && mmn.CarCondition != carCondition_)
       {
		// Each lost condition point cuts 0.5% of the base figures (condition 80 scales by 0.9). The
		// values already carry the cut for carCondition_, so only the change from it is applied.
		float damageScale = (1f - 0.005f*(100f-mmn.CarCondition)) / (1f - 0.005f*(100f-carCondition_));
		minRPM = minRPM * damageScale;
		maxTorque = maxTorque * damageScale;
		maxRPM = maxRPM * damageScale;
		torqueRPM = torqueRPM * damageScale;
		maxPower = maxPower * damageScale;
		powerRPM = powerRPM * damageScale;
		carCondition_ = mmn.CarCondition;
		       }
		float gearRatio = gearRatios[gear] * finalDriveRatio;
		float drivetrainInertia = engineInertia * Sqr(gearRatio);
		float frictionTorque = engineBaseFriction + rpm * engineRPMFriction;
		float engineTorque = (CalcEngineTorque() + Mathf.Abs(frictionTorque)) * throttle;
		slipRatio = 0;
		// With a zero ratio the engine spins freely: its net torque changes its own speed, and the
		// reaction torque goes to this body's rigidbody.
		if (gearRatio == 0)
		{
			float engineAngularAccel = (engineTorque - frictionTorque) / engineInertia;
			engineAngularVelo += engineAngularAccel * Time.deltaTime;
			rigidbody.AddTorque(-(engineOrientation * engineTorque));
		}
		else
		{
			float wheelShare = 1f / poweredWheels.Length;
			float meanWheelVelo = 0;
			foreach (Wheel wheel in poweredWheels)
			{
				meanWheelVelo +=  wheel.angularVelocity * wheelShare;
			}
			
			foreach (Wheel wheel in poweredWheels)
			{
				// Pulls each wheel toward the mean wheel speed in proportion to
				// differentialLockCoefficient; with 0 there is no coupling.
				float lockTorque = (meanWheelVelo - wheel.angularVelocity) * differentialLockCoefficient;
				wheel.drivetrainInertia = drivetrainInertia * wheelShare;
				wheel.driveFrictionTorque = frictionTorque * Mathf.Abs(gearRatio) * wheelShare;
				wheel.driveTorque = (engineTorque * gearRatio) * wheelShare + lockTorque;
				slipRatio += wheel.slipRatio * wheelShare;
			}
			
			// In gear, engine speed is taken straight from the wheels, so the engine has no slip
			// of its own.
			engineAngularVelo = meanWheelVelo * gearRatio;
		}
		slipRatio *= Mathf.Sign(gearRatio);
	
		rpm = engineAngularVelo * 60 / (2*Mathf.PI);
		
		float minR = minRPM;
		// Only the reported rpm is floored, not engineAngularVelo. In gear 2 the floor rises with
		// throttle, e.g. 800 + 3000 = 3800 at full throttle with the defaults.
		if (gear == 2)
			minR += throttle * 3000;
		if (rpm < minR)
			rpm = minR;
		
		if (automatic)
		{
			// Shift points scale with throttleInput. With maxRPM 6400 it shifts up at 3200 RPM at
			// zero input or 6400 at full, and down at 1600 or 4160, but only above gear 2.
			if (rpm >= maxRPM * (0.5f+0.5f*throttleInput))
			{
				ShiftUp();
			}
			else if (rpm <= maxRPM * (0.25f + 0.4f*throttleInput) && gear > 2)
			{
				ShiftDown();
			}
			if (throttleInput < 0 && rpm <= minRPM)
			{
				// Negative input at the RPM floor toggles between gear 0 and gear 2; from any
				// other gear it goes to 0.
				gear = gear == 0 ? 2 : 0;
			}
		}
	}
	public void ShiftUp ()
	{
		if (gear < gearRatios.Length - 1)
		{
			gear += 1;
		}
	}
	public void ShiftDown ()
	{
		if (gear > 0)
		{
			gear -= 1;
		}
	}
	void OnGUI ()
	{
	}
}
