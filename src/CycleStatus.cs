using UnityEngine;

[RequireComponent(typeof(CycleActuator))]
public class CycleStatus : MonoBehaviour
{
	public int blackGuardPointsSimulation;
	public int blackGuardPointsSurvival;
	/// <summary>
	/// Energy stays in 0..1; reaching exactly 0 destroys the cycle and loses the race.
	/// </summary>
	public float energy = 1.0f;
	public float energyConsumptionPerSecond;
	public float minRibbonDamagePerSecond = 0.75f;
	public float maxRibbonDamagePerSecond = 1.5f;
	/// <summary>
	/// Crossing factor is 1 - dot of the two forwards: 0 parallel, 1 perpendicular, 2 head-on.
	/// </summary>
	public float autoKillCrossThreshold = 0.95f;	// Higher number means you die at a steeper angle
	/// <summary>
	/// Drain is divided by falloff * NormalizedSpeed + 1; at 100, full speed drains 1/101 of the
	/// stationary rate.
	/// </summary>
	public float energyConsumptionFalloff = 100.0f;
	public AudioSource cheerSound1;
	
	public const int MaxScore = 9999999;
	public const int MaxCollectibles = 9999;
	
	private static CycleStatus cInst;
	private RibbonSensor mRibbonSensor;
	private CycleInput mController;
	private CycleActuator mActuator;
	private Vehicle mCycle;
	private Transform mRoot;
	private Transform mNeighborhood;	// Adjacent goal triggers and blk guards
	
	public static CycleStatus Inst
	{
		get
		{
			return cInst;
		}
	}
	
	public CycleActuator Actuator
	{
		get
		{
			return mActuator;
		}
	}
	
	public bool IsRacing
	{
		get
		{
			return TrackMgr.Inst && TrackMgr.Inst.state == TrackMgr.State.Racing;
		}
	}
	
	private void OnEnable()
	{
		// Last enabled instance wins; the static is cleared on disable, so callers of Inst must
		// handle null.
		cInst = this;
	}
	
	private void OnDisable()
	{
		cInst = null;
	}

	private void OnRibbonReady()
	{
		mRoot = transform;
		mController = GetComponent<CycleInput>();
		mActuator = GetComponent<CycleActuator>();
		mCycle = GetComponent<Vehicle>();
		
		// Create an rigidbody for our communications triggers
		mNeighborhood = mRoot.Find ("PlayerNeighborhood");
		// Unparented so the triggers no longer follow the cycle's rotation; LateUpdate copies only
		// its position back.
		mNeighborhood.parent = null;
		Rigidbody kine = mNeighborhood.gameObject.AddComponent<Rigidbody>();
		// A kinematic body lets these triggers report contacts without being pushed by physics.
		kine.isKinematic = true;
		
		mRibbonSensor = GetComponent<RibbonSensor>();
		// The cycle ignores its own ribbon, otherwise it would be damaged by the trail it lays.
		mCycle.IgnoreRibbon(GetComponent<Ribbon>());
	}
	
	private void LateUpdate()
	{
		// Fine-tune the follower bodies for the player
		if(mRoot)
		{
			mNeighborhood.position = mRoot.position;
		}
	}
	
	private void FixedUpdate()
	{
		// Update our time in management
		if(TrackMgr.Inst)
		{
			// Player control over the cycle?
			if(mController.enabled)
			{	
				// Update the amount of time we've spend in the game
				TrackMgr.Inst.playerTime += Time.fixedDeltaTime;
				
				// Kill if falling too deeply to recover
				if(mRoot.position.y < -10.0f)
				{
					// Falling below y = -10 drains all energy and skips the rest of this step,
					// since the object is being destroyed.
					DrainEnergy (1.0f);
					return;
				}
			}
			// Consume energy as we go! Look Busy!
			
			// Don't take damage when we are exiting the Track
			if(IsRacing)
			{
				// Energy drains faster as speed drops
				DoDrainEnergy(energyConsumptionPerSecond * Time.deltaTime / (energyConsumptionFalloff * mActuator.NormalizedSpeed + 1.0f));
			}
			
			// Process ribbon touches
			if(mRibbonSensor.IsColliding)
			{
				// Example: crossing at 90 degrees gives e = 1, above the 0.95 default, so it kills
				// at once.
				float e = 1.0f - Vector3.Dot (mRoot.forward, mRibbonSensor.RibbonTransform.forward);
				
				// Kill immediately if angle above threshold
				if(e > autoKillCrossThreshold)
				{
					DrainEnergy (1.0f);
				}
				else
				{
					// Square root lifts small angles: e = 0.25 becomes 0.5, halfway between min
					// and max damage.
					e = Mathf.Sqrt (e);		// Give a nice curve for pass-throughs					
					float lerpvalue = Mathf.Lerp (minRibbonDamagePerSecond, maxRibbonDamagePerSecond, e);
					DrainEnergy (lerpvalue * Time.deltaTime);
				}
			}
		}

	}
	
	private void OnTriggerEnter(Collider c)
	{
		if(c.CompareTag ("PlayerTrigger"))
		{
			c.SendMessage("OnPlayerCollision", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnCollisionEnter(Collision c)
	{
		if(c.collider.CompareTag ("PlayerTrigger"))
		{
			c.collider.SendMessage("OnPlayerCollision", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnBlackGuardKill(BlackGuard guard)
	{
		// This event might be buffered. Make sure were racing.
		if(IsRacing)
		{
			TrackMgr.Inst.blackGuardsDerezzed ++; 

			// Cheer after a derezz
			if(LCGame.Inst.CurrTrack.IsArena)
			{
				if(!cheerSound1.isPlaying)
				{
					// The first derezz always cheers; later ones cheer about half the time.
					if(TrackMgr.Inst.blackGuardsDerezzed == 1 || Random.Range (0f, 1.0f) > 0.5f)
					{
						cheerSound1.Play();
					}				
				}
			}
			
			AchievementMgr.Inst.BlackGuardDerezzed(TrackMgr.Inst.blackGuardsDerezzed);

			if(LCGame.Inst.SurvivalMode)
			{
				AddToScore(blackGuardPointsSurvival);
			}
			else
			{
				AddToScore(blackGuardPointsSimulation);				
			}
		}
	}
	
	public void AddToScore(float points)
	{
		if(TrackMgr.Inst && TrackMgr.Inst.state == TrackMgr.State.Racing)
		{
			// Score is clamped to 0..MaxScore, so negative points cannot push it below zero.
			TrackMgr.Inst.playerScore = Mathf.Clamp(TrackMgr.Inst.playerScore + points, 0.0f, MaxScore);
			SendMessage ("OnPoints", points, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void DrainEnergy(float e)
	{
		AchievementMgr.Inst.TakenDamage();
		
		// Give damage message ONLY if we are still ok!
		if(DoDrainEnergy(e) == false)
		{
			SendMessage ("OnDamage", SendMessageOptions.DontRequireReceiver);
		}		
	}
	
	public bool DoDrainEnergy(float e)
	{
		// A cycle already derezzed, awaiting its destroy, is not derezzed again.
		if(energy == 0.0f)
		{
			return true;
		}
		energy = Mathf.Clamp01(energy - e);
		if(energy == 0.0f)
		{
			// Go BOOM!
			SendMessage("OnDeres", SendMessageOptions.DontRequireReceiver);
			// Destroy is deferred to the end of the frame, so LoseRace below still runs on this
			// object.
			Destroy(gameObject);
			TrackMgr.Inst.LoseRace();
			return true;
		}
		return false;
	}

	public void RechargeEnergy(float e)
	{
		energy = Mathf.Clamp01(energy + e);
	}
	
	public void OnCollectable()
	{
		// The count stops at MaxCollectibles; further pickups are ignored.
		if(TrackMgr.Inst && TrackMgr.Inst.collectiblesCollected < MaxCollectibles)
		{
			TrackMgr.Inst.collectiblesCollected ++;
		}
	}
}
