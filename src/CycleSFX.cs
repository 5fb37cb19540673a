/*
 * Picks one engine sound each frame from the actuator's speed and power, comparing speed with the
 * previous frame's. A chosen sound starts only if it isn't already playing, and all four are
 * stopped first, so only one plays at a time.
 */
using UnityEngine;

[System.Serializable]
public class CycleSFX : MonoBehaviour {
	public AudioSource accelerateSound;
	/// <summary>
	/// Accelerate clip length in seconds, used to start that clip at a point that matches the
	/// current speed.
	/// </summary>
	private float accelerateSoundLength = 6.9f;
	public AudioSource decelerateSound;
	private float decelerateSoundLength = 3.0f;
	public AudioSource idleSound;
	public AudioSource topSpeedSound;
	
	private CycleActuator actuator;
	private float lastSpeed;
	private float currentSpeed;
	private float lastPower;
	private float currentPower;
	private float maxIdleSpeed = 5.0f;
	private float topSpeedSoundMin = 80f;
	private float maxIdlePower = 1.0f;
	
	public virtual void Start() 
	{
		actuator = GetComponent(typeof(CycleActuator)) as CycleActuator;
		lastSpeed = 0;
		currentSpeed = 0;
		lastPower = 0;
		currentPower = 0;
	}	
	
	public virtual void Update() 
	{
		currentSpeed = actuator.output.speed;
		currentPower = actuator.output.power;
		
		// Order matters: idle wins first, then deceleration, then acceleration below
		// topSpeedSoundMin, then the near-top-speed loop; if none match, the current sound keeps
		// playing.
		if(currentSpeed < maxIdleSpeed && currentPower <= maxIdlePower)
		{//idle sound
			if(!idleSound.isPlaying)//if its not playing
			{
				StopSounds();
				idleSound.Play();					
			}
		}		
		else if(currentSpeed < lastSpeed)
		{//decelerate sound
			if(!decelerateSound.isPlaying)//if its not playing
			{
				StopSounds();
				decelerateSound.Play();
				// Slower speed starts later in the falling clip: at half top speed it starts at
				// 3.0 - 3.0*0.5 = 1.5 s.
				decelerateSound.time = decelerateSoundLength - decelerateSoundLength * (currentSpeed/actuator.engine.topSpeed);
			}
		}		
		else if(currentSpeed > lastSpeed && currentPower > 0 && lastSpeed < topSpeedSoundMin)
		{//accelerate sound, but with exclusion for max speed
			if(!accelerateSound.isPlaying)//if its not playing
			{
				StopSounds();
				accelerateSound.Play();
				// At half top speed the accelerate clip starts at 6.9*0.5 = 3.45 s.
				accelerateSound.time = accelerateSoundLength * (currentSpeed/actuator.engine.topSpeed);
			}			
		}	
		else if(currentSpeed > actuator.engine.topSpeed - 5)
		{//max speed sound
			if(!topSpeedSound.isPlaying)//if its not playing
			{
				StopSounds();
				topSpeedSound.Play();
			}
		}
		
		lastPower = currentPower;
		// The stored speed lets the next frame tell whether speed rose or fell.
		lastSpeed = currentSpeed;
	}
	
	public virtual void StopSounds()
	{
		accelerateSound.Stop();
		decelerateSound.Stop();
		idleSound.Stop();
		topSpeedSound.Stop();
	}
}
