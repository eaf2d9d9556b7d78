/*
 * Plays the car's engine, skid, music and crash sounds by setting the pitch and volumes of five
 * looping child audio sources each frame from the sibling Drivetrain and CarController. Which
 * crash sound plays depends on how far the Drivetrain's carCondition_ has dropped below the value
 * held here.
 */
using UnityEngine;

[RequireComponent(typeof(Drivetrain))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(CarController))]
public class SoundController : MonoBehaviour
{
	public AudioClip engine;
	public AudioClip skid;
	public AudioClip bgr_music;
	public AudioClip crashLowSpeedSound;
	public AudioClip crashHighSpeedSound;


	private AudioSource engineSource;
	private AudioSource skidSource;
	private AudioSource bgrSource;
	private AudioSource crashLowSpeedSoundSource;
	private AudioSource crashHighSpeedSoundSource;
	private CarController car;
	private Drivetrain drivetrain;
	
	public float CrashTime;
	public float carCondition_ = 100f;
	
	/// <summary>
	/// Each source starts looped and silent, so Update only changes volume, and a crash sound
	/// resumes from wherever its loop has reached.
	/// </summary>
	private AudioSource CreateAudioSource (AudioClip clip)
	{
		GameObject obj = new GameObject ("audio");
		obj.transform.parent = transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.AddComponent (typeof(AudioSource));
		obj.audio.clip = clip;
		obj.audio.loop = true;
		obj.audio.volume = 0;
		obj.audio.Play ();
		return obj.audio;
	}
	void Start ()
	{
		engineSource = CreateAudioSource (engine);
		skidSource = CreateAudioSource (skid);
		bgrSource = CreateAudioSource (bgr_music);
		crashLowSpeedSoundSource = CreateAudioSource (crashLowSpeedSound);
		crashHighSpeedSoundSource = CreateAudioSource (crashHighSpeedSound);
		
		car = GetComponent (typeof(CarController)) as CarController;
		drivetrain = GetComponent (typeof(Drivetrain)) as Drivetrain;
	}
	private void Update ()
	{
		if (car.paused)
		{
			engineSource.pitch = 0;
			engineSource.volume = 0;
			skidSource.volume = 0;
			bgrSource.volume = 0.4f;
			crashLowSpeedSoundSource.volume = 0;
		    crashHighSpeedSoundSource.volume = 0;
			carCondition_ = drivetrain.carCondition_;
			CrashTime = 0;
			return;
		}
		// Pitch runs from 0.3 at 0 RPM to 2.1 at maxRPM. Skid stays silent until slip speed passes
		// about 1.33 and reaches full volume near 4.67.
		engineSource.pitch = 0.3f + 1.8f * drivetrain.rpm/drivetrain.maxRPM;
		engineSource.volume = 0.3f + 1.9f * drivetrain.throttle;
		skidSource.volume = Mathf.Clamp01 (Mathf.Abs(car.slipVelo) * 0.3f - 0.4f);
		bgrSource.volume = 0.3f;
		
		if (carCondition_ != drivetrain.carCondition_)
		{
			 // Drops under 2.5 are taken in silently. A drop under 12 plays the low sound for
			 // 0.667 s; a drop of 5 gives volume 0.07. Larger drops play the high sound for 1.08
			 // s.
			 if (carCondition_ - drivetrain.carCondition_ < 2.5f)
			{
				carCondition_ = drivetrain.carCondition_;
			}
			else
			{
				float duration;
				
				if (carCondition_ - drivetrain.carCondition_ < 12)
				{ duration  = 0.667f;}
			    else { duration  = 1.08f;}
				
				// A CrashTime of 0 means no crash is being timed, so the first frame only records
				// the start and the sound begins on the next frame.
				if (CrashTime == 0)
				{
					CrashTime = Time.time;
				}
				else if (Time.time - CrashTime < duration)
				{
					 if (carCondition_ - drivetrain.carCondition_ < 12)
					 {crashLowSpeedSoundSource.volume = 0.03f+(carCondition_ - drivetrain.carCondition_)*0.008f;
					 }
					 else 
					 {crashHighSpeedSoundSource.volume = 0.30f+(carCondition_ - drivetrain.carCondition_)*0.040f;
					  crashLowSpeedSoundSource.volume = 0;
					 }
				}
				else
				{
					carCondition_ = drivetrain.carCondition_;
					CrashTime = 0;
					crashLowSpeedSoundSource.volume = 0;
		            crashHighSpeedSoundSource.volume = 0;
				}
			}
		}
	}
}
