/*
 * Drives a computer-controlled rival cycle that paces itself against the player's cycle. Once
 * OnRibbonReady has fetched its components, registered it with BlackGuardMgr and rolled its own
 * rates, each FixedUpdate compares the two cycles' pole positions. It then blends its speed toward
 * a multiple of the player's actuator speed, steers along the sampled track direction with noise,
 * pursuit and an obstacle whisker, and pushes the rigidbody there. Ribbon contact drains energy.
 * Timeout, falling, dropping far behind, leaving the player's neighborhood trigger or running out
 * of energy remove the guard through KillSilently, which frees its manager slot.
 */
using UnityEngine;

[RequireComponent(typeof(Ribbon))]
[RequireComponent(typeof(Vehicle))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(RibbonSensor))]
public class BlackGuard : MonoBehaviour {
    /// <summary>
    /// Each min/max pair is a range from which OnRibbonReady rolls one value per guard, so guards
    /// differ slightly in pace and acceleration.
    /// </summary>
    public float minRateBehind = 1.5f;
    public float maxRateBehind = 2.0f;

    public float minRateAhead = 0.1f;
    public float maxRateAhead = 0.2f;

    public float minRateAround = 0.95f;
    public float maxRateAround = 1.05f;

    public float minAccel = 0.4f;
    public float maxAccel = 0.6f;

    public float minIdleSpeed = 10.0f;
    public float maxIdleSpeed = 20.0f;

    /// <summary>
    /// Weights passed to SteerTowards, where the turn fraction is bias times the gap in v: 1.0 with
    /// a gap of 0.2 slerps 20% of the way toward the perpendicular.
    /// </summary>
    public float pursuitBias = 1.0f;
    public float randomBias = 1.0f;

    /// <summary>
    /// Pole-position margins: a lead above aheadBias counts as ahead, and behindBias is the lag at
    /// which the full behind rate is reached.
    /// </summary>
    public float aheadBias = 0.05f;
	public float behindBias = 0.10f;
	
	public float cameraTriggerDistance = 16.0f;

    /// <summary>
    /// Starts full at 1 and drops only through ribbon contact; at or below zero the guard dies.
    /// </summary>
    public float energy = 1.0f;
    public float minRibbonDamagePerSecond = 4.0f;
    public float maxRibbonDamagePerSecond = 8.0f;
    /// <summary>
    /// A crossAmount above this, meaning the ribbon meets the guard's heading at roughly a right
    /// angle or steeper, empties energy at once.
    /// </summary>
    public float autoKillCrossThreshold = 0.95f;
    public float ribbonForce = 10.0f;
    /// <summary>
    /// Seconds the guard may live without entering the player's neighborhood, counted down in
    /// FixedUpdate.
    /// </summary>
    public float timeout = 10.0f;

    public Noise perlinNoise;

    public Transform whiskerOrigin;
    public float whiskerDistance = 1.0f;
    public float whiskerBias = 0.10f;

    private float mRateBehind;
    private float mRateAhead;
    private float mRateAround;

    private float mAccel;
    private float mIdleSpeed;

    private Rigidbody mBody;
    private Transform mRoot;
    
    private RibbonSensor mRibbonSensor;
    
    private Vehicle mCycle;
    private CycleActuator mPlayerActuator;
    private Vehicle mPlayerCycle;
    
    private Ribbon mRibbon;

    private float mSpeed;
    private float mDeltaAngle;
    /// <summary>
    /// Set by OnTriggerEnter and never cleared; once true, the timeout stops counting.
    /// </summary>
    private bool mHasEnteredNeighborhood;

    /// <summary>
    /// True only while this guard is behind the player by pole position and between 5 and
    /// cameraTriggerDistance world units away, compared in squared form (25 and 256 with the
    /// default 16).
    /// </summary>
    public bool ShouldTriggerCamera {
        get {
            if (mCycle.sampler.polePosition < mPlayerCycle.sampler.polePosition) {
                Vector3 deltaPos = mCycle.transform.position - mPlayerCycle.transform.position;
                float distSqr = deltaPos.sqrMagnitude;
                return distSqr > 5.0f*5.0f && distSqr < (cameraTriggerDistance * cameraTriggerDistance);
            }
            else {
                return false;
            }
        }        
    }

    public enum RelativeLocation {
        BehindPlayer,
        AroundPlayer,
        AheadOfPlayer
    }
    
    /// <summary>
    /// Scales the noise sampled at the current time by half and lifts it by 0.5, so noise in -1..1
    /// lands in 0..1; it serves as the wandering lateral target fed to SteerTowards.
    /// </summary>
    public float RandomV {
        get { 
            return 0.5f + 0.5f * perlinNoise.Perlin(Time.time); 
        }
    }

    public float DeltaAngle {
        get { return mDeltaAngle; }
    }

    public float Speed {
        get { return mSpeed; }
    }

    public Vehicle Cycle {
        get { return mCycle; }
    }

    public Ribbon Ribbon {
        get { return mRibbon; }
    }

    /// <summary>
    /// Frees the manager slot whenever the component is disabled; Unregister just returns false if
    /// the guard was already removed.
    /// </summary>
    private void OnDisable() {
        if (BlackGuardMgr.Inst) {
            BlackGuardMgr.Inst.Unregister(this);
        }
    }

    /// <summary>
    /// Initialization happens here rather than in Start, so the fields FixedUpdate relies on are
    /// set only after this message arrives. A failed registration (manager full) destroys the
    /// object before any rate is rolled.
    /// </summary>
    private void OnRibbonReady() {
        
        AchievementMgr.Inst.SpawnedBlackGuard();
        
        mBody = rigidbody;
        mRoot = transform;
        
        mRibbon = GetComponent<Ribbon>();
        mCycle = GetComponent<Vehicle>();
        mRibbonSensor = GetComponent<RibbonSensor>();
        
        if (BlackGuardMgr.Inst) {
            if (!BlackGuardMgr.Inst.Register(this)) {
                Destroy(gameObject);
                return;
            }
        }
        
        mAccel = Random.Range(minAccel, maxAccel);
        
        mRateBehind = Random.Range(minRateBehind, maxRateBehind);
        mRateAhead = Random.Range(minRateAhead, maxRateAhead);
        
        mIdleSpeed = Random.Range(minIdleSpeed, maxIdleSpeed);
        
        mRateAround = Random.Range(minRateAround, maxRateAround);
        
        // The rolled acceleration goes through Ease.AdjustRateFixed before it is used as the
        // per-step blend weight.
        mAccel = Ease.AdjustRateFixed(mAccel);        
        
        GameObject player = CycleStatus.Inst.gameObject;
        mPlayerCycle = player.GetComponent<Vehicle>();
        mPlayerActuator = player.GetComponent<CycleActuator>();

        // Keeps the guard from colliding with its own trail.
        mCycle.IgnoreRibbon(mRibbon);
        
        // Starts the guard moving forward along its facing at mRateAround units per second.
        mBody.velocity = mRoot.TransformDirection(new Vector3(0.0f, 0.0f, mRateAround));
    }

    private void FixedUpdate() {

        // The timeout runs only until the guard first enters the player's neighborhood.
        if (!mHasEnteredNeighborhood) {
            timeout -= Time.deltaTime;
            if (timeout <= 0.0f) {
                KillSilently();
                return;
            }
        }

        // Without both cycles and a track sample there is no pole position to compare, so the rest
        // of the step is skipped, gravity included.
        if (!mCycle || !mPlayerCycle || !mCycle.sampler.hasSample) {
            return;
        }

        float diff = PoleDiff(mCycle.sampler.polePosition, mPlayerCycle.sampler.polePosition);

        // A guard more than one pole unit behind the player, or fallen below y = -10, is removed
        // without notifying anyone.
        if (diff < -1 || mBody.position.y < -10) {
            KillSilently();
            return;
        }

        // Negative diff is behind, 0 up to aheadBias is around, and anything above it is ahead.
        RelativeLocation location = RelativeLocation.AroundPlayer;
        if (diff < 0.0f) {
            location = RelativeLocation.BehindPlayer;
        }
		else if (diff > aheadBias) {
			location = RelativeLocation.AheadOfPlayer;
		}

        if (mCycle.sampler.hasSample && mCycle.AnyWheelGrounded) {
            switch (location) {
            case RelativeLocation.BehindPlayer: {
                // Ramps from the player's speed to mRateBehind as the lag grows: with behindBias
                // 0.10, a diff of -0.05 gives bias 0.5 and a rate halfway to mRateBehind, and
                // -0.10 or less gives all of it.
                float bias = Mathf.Clamp01(-diff / behindBias);
                float rate = Mathf.Lerp(1.0f, mRateBehind, bias);

                // Exponential blend toward rate times the player's speed: with mAccel 0.5, mSpeed
                // 20, rate 1.8 and player speed 40, mSpeed becomes 10 + 36 = 46.
                mSpeed = (1.0f - mAccel)*mSpeed + mAccel*rate*mPlayerActuator.output.speed;
                break;
            }
            case RelativeLocation.AheadOfPlayer:
                // Ahead, the target is only a small fraction of the player's speed so the guard
                // drops back, though mIdleSpeed still floors its pace below.
                mSpeed = (1.0f - mAccel)*mSpeed + mAccel*mRateAhead*mPlayerActuator.output.speed;
                break;
            default:
                mSpeed = (1.0f - mAccel)*mSpeed + mAccel*mRateAround*mPlayerActuator.output.speed;
                break;
            }

            Vector3 dir = mCycle.sampler.direction;

            // Only a guard that is ahead steers toward the player's lateral position, placing
            // itself in the player's path.
            if (location == RelativeLocation.AheadOfPlayer) {
                SteerTowards(ref dir, mPlayerCycle.sampler.smoothedParam.v, pursuitBias);
            }
            
            SteerTowards(ref dir, RandomV, randomBias);

            // whisker test
            RaycastHit hit;
            // Trigger colliders are ignored. A solid hit turns the guard by aiming 0.1 to one side
            // of its own v: right when the hit normal faces right or straight back, left
            // otherwise.
            if (Physics.Raycast(whiskerOrigin.position, whiskerOrigin.forward, out hit, whiskerDistance) && !hit.collider.isTrigger) {
                float side = Vector3.Dot(hit.normal, whiskerOrigin.right);
                if (side > -float.Epsilon) { // look to the right
                    SteerTowards(ref dir, mCycle.sampler.smoothedParam.v + 0.1f, whiskerBias);
                }
                else {
                    SteerTowards(ref dir, mCycle.sampler.smoothedParam.v - 0.1f, whiskerBias);
                }
            }

            // Captured before MoveRotation so that this step's yaw change can be measured.
            Vector3 prevDir = mRoot.forward;
            mBody.MoveRotation(Quaternion.LookRotation(dir));

            dir.y = 0.0f;
            prevDir.y = 0.0f;
            dir.Normalize();

            // Signed yaw change in degrees between the old and new heading in the XZ plane,
            // computed from atan2 of each.
            mDeltaAngle = Mathf.DeltaAngle(Mathf.Atan2(prevDir.z, prevDir.x) * Mathf.Rad2Deg, Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg);

            // Pushes the horizontal velocity toward dir times the larger of mSpeed and mIdleSpeed;
            // y is zeroed so that only the gravity below acts vertically.
            Vector3 actuatorVelocity = mBody.mass*(Mathf.Max(mSpeed, mIdleSpeed)*dir - mBody.velocity);
            actuatorVelocity.y = 0.0f;
            mBody.AddForce(actuatorVelocity, ForceMode.Acceleration);
		}

        // Extra downward acceleration applied every step, grounded or not.
        mBody.AddForce(new Vector3(0.0f, -50.0f, 0.0f), ForceMode.Acceleration);
        
        if (mRibbonSensor.IsColliding) {
            // 0 when the guard runs parallel to the ribbon, 1 when perpendicular, up to 2 when
            // head-on.
            float crossAmount = 1.0f - Vector3.Dot(mRoot.forward, mRibbonSensor.RibbonTransform.forward);
            
            if (crossAmount > autoKillCrossThreshold) {
                energy = 0.0f;
            }
            else {
                // Damage per second rises with the crossing angle: at crossAmount 0.5 it is 6,
                // which empties full energy in about a sixth of a second.
                float damage = Mathf.Lerp(minRibbonDamagePerSecond, maxRibbonDamagePerSecond, crossAmount);
                energy = Mathf.Clamp01(energy - damage * Time.deltaTime);
            }
            
            if (energy <= 0.0f) {
                // The kill counts for the player and sends the guard's OnDeres only while the
                // track is playing; otherwise the guard just vanishes.
                if (TrackMgr.Inst.IsPlaying) {
                    CycleStatus.Inst.SendMessage("OnBlackGuardKill", this, SendMessageOptions.DontRequireReceiver);
                    SendMessage("OnDeres", SendMessageOptions.DontRequireReceiver);
                }

                KillSilently();
            }
            else {
                // Surviving contact shoves the guard sideways along the sensor's XZ direction as
                // an instant velocity change.
                int side = mRibbonSensor.RelativeLocation == RibbonSensor.Location.ToTheRight ? +1 : -1;

                float speedAttn = 1.0f;
                mBody.AddForce(side*ribbonForce*speedAttn*mRibbonSensor.DirectionXZ, ForceMode.VelocityChange);
            }
        }
    }

    private void OnTriggerEnter(Collider c) {
        // The |= keeps a later trigger with another name from clearing the flag.
        mHasEnteredNeighborhood |= c.name.Equals("PlayerNeighborhood");
    }

    /// <summary>
    /// Leaving the player's neighborhood removes the guard at once.
    /// </summary>
    private void OnTriggerExit(Collider c) {
        if (c.name.Equals("PlayerNeighborhood")) {
            KillSilently();
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(whiskerOrigin.position, whiskerOrigin.position + whiskerDistance * whiskerOrigin.forward);
    }

    /// <summary>
    /// Unregisters before destroying, so the manager's count frees the slot right away, and
    /// stops, so that no later step of the frame kills it again.
    /// </summary>
    private void KillSilently() {
        if (BlackGuardMgr.Inst) {
            BlackGuardMgr.Inst.Unregister(this);
        }
        enabled = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// Bends dir toward the horizontal perpendicular on the side where v lies: Cross(up, dir) is
    /// its right and Cross(dir, up) its left. The slerp fraction is |bias*dv|, so the turn grows
    /// with the gap between the target v and the guard's own smoothed v, and Slerp caps it at 1.
    /// </summary>
    private void SteerTowards(ref Vector3 dir, float v, float bias) {
        float dv = v - mCycle.sampler.smoothedParam.v;

        Vector3 target;

        if (dv > 0.0f) {
            target = Vector3.Cross(Vector3.up, dir);
        }
        else {
            target = Vector3.Cross(dir, Vector3.up);
        }

        dir = Vector3.Slerp(dir, target, Mathf.Abs(bias*dv));
    }

    /// <summary>
    /// On arena tracks pole position wraps at the number of bootstrapMods, so the shorter of the
    /// direct and wrapped differences is returned: with 10 mods, a target of 9.5 and a reference of
    /// 0.5 give -1 (just behind) rather than 9.
    /// </summary>
    private float PoleDiff(float targetPolePosition, float refPolePosition) {
        if (LCGame.Inst.CurrTrack.IsArena) {
            float diffA = targetPolePosition - refPolePosition;
            float diffB = targetPolePosition > refPolePosition ? diffA - LCGame.Inst.CurrTrack.bootstrapMods.Count : LCGame.Inst.CurrTrack.bootstrapMods.Count + diffA;

            return Mathf.Abs(diffA) < Mathf.Abs(diffB) ? diffA : diffB;
        }
        else {
            return targetPolePosition - refPolePosition;
        }
    }
}
