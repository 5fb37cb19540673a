/*
 * Turns input throttle and steering into rigidbody forces and rotations each physics step, and
 * publishes speed, drift, grounding, power and turning in output for other code to read.
 * FixedUpdate works in a fixed order: measure and cap speed, recover from a flip, update grounding
 * with a short grace period, handle braking traction, steer, and apply the boost. It then applies
 * either a pending jump or the grounded friction, drag and drive forces with track-direction
 * correction, and ends with pitch limits and a ribbon push. Jump and Boost only store impulses and
 * timers that the next FixedUpdate consumes, and Start caches the base values that later steps
 * ease back toward.
 */
using UnityEngine;

[RequireComponent(typeof(ConfigurableJoint))]
[RequireComponent(typeof(RibbonSensor))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Vehicle))]
public class CycleActuator : MonoBehaviour {

    [System.Serializable]
    public class Input {
        public float throttle;
        public float steering;
    }
    [System.Serializable]
    public class Output {
        public bool isGrounded;
        public bool isBreaking;
        public bool isBoosting;
        public float speed;
        public float unclampedSpeed;
        public float turning;
        public float power;
        public float drift;
        public Vector3 groundNormal = Vector3.up;
    }
    [System.Serializable]
    public class Engine {
        public float topSpeed = 90.0f;
        public float topBoostSpeed = 120.0f;
        public float minTurn = 10.0f;
        public float maxTurn = 15.0f;
        public float traction = 2.0f;
        public float accel = 0.1f;
        public float flipSeconds = 3.0f;
        public float throttleEasing = 0.75f;
        public float breakEasing = 0.9f;
        public float tractionEasing = 0.25f;
        public float driftFrictionRatio = 0.25f;
    }
    [System.Serializable]
    public class Thunks {
        public float flippedDotProductSlop = 0.1f;
        public float sidewaysFrictionAdjustment = 0.5f;
        public float steeringPenalty = 0.7f;
        public float driftingPenalty = 0.5f;
        public float dotCorrectionThreshold = 0.2f;
        public float flowCorrectionPower = 3000.0f;
        public float ribbonForce = 12.0f;
        public float maxSidewaysDrag = 100.0f;
        public float minRotationX = -30.0f;
        public float maxRotationX = 30.0f;
        public float rotationCorrectionPower = 10.0f;
    }
    [System.Serializable]
    public class Jumper {
        public float strength = 12.5f;
        public float yVelocityCap = 20.0f;
        public float upAmount = 0.75f;
        public float degrees = 15.0f;
    }
    [System.Serializable]
    public class Booster {
        public float strength = 10.0f;
        public float duration = 3.0f;
    }
    
    public Input input;
    public Output output;

    public Engine engine;
    public Thunks thunks;

    public Jumper jump;
    public Booster boost;
    
    private Transform mRoot;
    private Rigidbody mBody;
    
    private Vehicle mCycle;
    private RibbonSensor mRibbonSensor;
    
    /// <summary>
    /// Cached so that NormalizedSpeed is a multiply; because output.speed is clamped to topSpeed,
    /// NormalizedSpeed stays within 0..1.
    /// </summary>
    private float mTopSpeedInv;
    
    /// <summary>
    /// Steps left in the grounded grace period, reset to 2 whenever the wheels can drive or steer.
    /// </summary>
    private int mGroundTicks;
    /// <summary>
    /// Steps left before another jump is allowed.
    /// </summary>
    private int mJumpTicks;
    
    private Vector3 mBoostImpulse = Vector3.zero;
    private Vector3 mJumpImpulse = Vector3.zero;
    
    /// <summary>
    /// Base traction that braking sets to zero and the non-braking branch eases back toward.
    /// </summary>
    private float mInitialTraction;
    
    /// <summary>
    /// The rigidbody's drag from the scene, applied only while airborne.
    /// </summary>
    private float mAirDrag;
    private float mFlipTime;
    private float mBoostTime;

    /// <summary>
    /// Counts as flipped once the cycle's up axis tilts more than about 84 degrees from vertical
    /// (dot below 0.1).
    /// </summary>
    public bool IsFlipped {
        get { 
            return (Vector3.Dot(mRoot.up, Vector3.up) < thunks.flippedDotProductSlop); 
        }
    }

    public float NormalizedSpeed {
        get { return output.speed * mTopSpeedInv; }
    }

    public bool Jump() {
        // Refused while airborne, during the three-step cooldown, or while boosting.
        if (!output.isGrounded || mJumpTicks > 0 || output.isBoosting) {
            return false;
        }
        
        // The local direction is slerped from forward to up by upAmount, 67.5 degrees above
        // forward with the default 0.75, then scaled by strength and turned into world space.
        mJumpImpulse = mRoot.TransformDirection(jump.strength * Vector3.Slerp(Vector3.forward, Vector3.up, jump.upAmount));
        float risingVelocity = mBody.velocity.y;
        // Caps the combined rise speed: rising at 15 with an impulse y of about 11.5 and a cap of
        // 20, the impulse y becomes 5.
        if (risingVelocity > 0.0f && risingVelocity + mJumpImpulse.y > jump.yVelocityCap) {
            mJumpImpulse.y = jump.yVelocityCap - risingVelocity;
        }
        
        SendMessage("OnJump", SendMessageOptions.DontRequireReceiver);
        
        mJumpTicks = 3;

        return true;
    }

    /// <summary>
    /// Needs front wheel contact. Calling again while boosting refreshes the direction and the
    /// timer, but OnBoostBegin is sent only at the start.
    /// </summary>
    public bool Boost() {
        WheelHit wheelHit;
        if (!mCycle.GetFrontWheelHit(out wheelHit)) {
            return false;
        }
        
        mBoostImpulse = boost.strength * wheelHit.forwardDir;
        
        mBoostTime = boost.duration;
        
        if (!output.isBoosting) {
            output.isBoosting = true;
            SendMessage("OnBoostBegin", SendMessageOptions.DontRequireReceiver);
        }

        return true;
    }

    private void Start () {
        mRoot = transform;
        mBody = GetComponent<Rigidbody>();
        
        mCycle = GetComponent<Vehicle>();
        mRibbonSensor = GetComponent<RibbonSensor>();
        
        // Ease.AdjustRateFixed rewrites these easing rates once here, so FixedUpdate reads the
        // adjusted values.
        engine.throttleEasing = Ease.AdjustRateFixed(engine.throttleEasing);
        engine.tractionEasing = Ease.AdjustRateFixed(engine.tractionEasing);

        engine.breakEasing = Ease.AdjustRateFixed(engine.breakEasing);
            
        mTopSpeedInv = 1.0f / engine.topSpeed;
        
        mInitialTraction = engine.traction;
        
        mAirDrag = mBody.drag;
        
        mBody.velocity = Vector3.zero;
    }
    
    private void FixedUpdate () {        
        // This starts as the full 3D velocity, so speed includes vertical motion; y is dropped
        // only for the drift direction.
        Vector3 xzVelocity = mBody.velocity;
        Vector3 localVelocity = mRoot.InverseTransformDirection(xzVelocity);

        output.unclampedSpeed = xzVelocity.magnitude;
        output.speed = Mathf.Clamp(output.unclampedSpeed, 0.0f, engine.topSpeed);
        
        if (output.unclampedSpeed > 0.0f) {
            xzVelocity.y = 0.0f;
            xzVelocity.Normalize();
            
            Vector3 forward = mRoot.forward;
            forward.y = 0.0f;
            forward.Normalize();
            
            // 0 when moving along the horizontal heading, 1 when moving sideways or backwards.
            output.drift = Mathf.Clamp01(1.0f - Vector3.Dot(xzVelocity, forward));
            
            // Scales local velocity down to top speed. Without a boost the result is applied; with
            // one, only speeds above topBoostSpeed are cut, back to topBoostSpeed: at 130 the
            // velocity becomes 130*(90/130)*(120/90) = 120.
            if (output.unclampedSpeed > engine.topSpeed) {                
                localVelocity *= (engine.topSpeed/output.unclampedSpeed);

                if (!output.isBoosting) {
                    mBody.velocity = mRoot.TransformDirection(localVelocity);
                }
                else if (output.unclampedSpeed > engine.topBoostSpeed) {
                    mBody.velocity = mRoot.TransformDirection(localVelocity * (engine.topBoostSpeed/engine.topSpeed));
                }
            }
        }
        else {
            output.drift = 0.0f;
        }
        
        if (TrackMgr.Inst && TrackMgr.Inst.IsPlaying) {
            // Accumulates the raw speed into the track's player distance while playing.
            TrackMgr.Inst.playerDistance += output.unclampedSpeed*Time.deltaTime;
        }

        if (IsFlipped) {
            mFlipTime += Time.deltaTime;
        }
        else {
            mFlipTime = 0.0f;
        }
        
        // After flipSeconds in a row of being flipped, the roll is zeroed to right the cycle.
        if (mFlipTime > engine.flipSeconds) {
            Vector3 euler = mBody.rotation.eulerAngles;
            euler.z = 0.0f;
            mBody.MoveRotation(Quaternion.Euler(euler));
            
            mFlipTime = 0.0f;
        }

        if (mJumpTicks > 0) {
            --mJumpTicks;
        }

        // Two steps of grace keep isGrounded true across brief losses of wheel contact.
        if ((mCycle.CanDrive || mCycle.CanSteer) && !IsFlipped) {
            mGroundTicks = 2;
        }
        else if (mGroundTicks > 0) {
            --mGroundTicks;
        }
        
        output.isGrounded = mGroundTicks > 0;
        
        // Airborne bodies keep their orientation and take the scene drag; grounded ones rotate
        // freely with no drag.
        mBody.freezeRotation = !output.isGrounded;
        mBody.drag = output.isGrounded ? 0.0f : mAirDrag;
        
        WheelHit hit;
        if (mCycle.GetAnyWheelHit(out hit)) {
            output.groundNormal = hit.normal.normalized;
        }
        else {
            output.groundNormal = Vector3.up;
        }

        // Entering a brake (negative throttle, no boost) drops traction to 0 once; otherwise
        // traction closes tractionEasing of the remaining gap each step.
        if (!output.isBoosting && input.throttle < 0.0f) {
            if (!output.isBreaking) {
                output.isBreaking = true;
                engine.traction = 0.0f;
            }
        }
        else {
            output.isBreaking = false;
            engine.traction += engine.tractionEasing * (mInitialTraction - engine.traction);
        }
        
        // Turn rate in degrees per second: lower speed turns harder, and drift scales it by 1 -
        // sqrt(drift). At half top speed with no drift it is 12.5, and a drift of 0.25 halves
        // that.
        float handling = (1.0f - Mathf.Sqrt(output.drift))*Mathf.Lerp(engine.minTurn, engine.maxTurn, (1.0f - NormalizedSpeed));
        mBody.MoveRotation(mBody.rotation * Quaternion.AngleAxis(input.steering*handling*Time.deltaTime, mRoot.up));
        // Scaled so that full steering at the top turn rate reads as ±1.
        output.turning = input.steering * (handling/engine.maxTurn);
        
        if (output.isBoosting) {
            if (output.isGrounded) {
                mBody.AddForce(mBoostImpulse, ForceMode.Acceleration);
            }
            
            // The boost timer runs even in the air, while the boost force applies only on the
            // ground.
            mBoostTime -= Time.deltaTime;
            if (mBoostTime < 0.0f) {
                output.isBoosting = false;
                SendMessage("OnBoostEnd", SendMessageOptions.DontRequireReceiver);
            }
        }
        
        // A pending jump is applied once as a velocity change and then cleared; on that step the
        // grounded friction and drive block is skipped.
        if (mJumpImpulse.sqrMagnitude > 0.0f) {
            mBody.AddForce(mJumpImpulse, ForceMode.VelocityChange);
            mJumpImpulse.x = 0.0f;
            mJumpImpulse.y = 0.0f;
            mJumpImpulse.z = 0.0f;
        }
		else if (output.isGrounded) {
            // Friction shrinks with squared speed: at top speed the forward curve is
            // driftFrictionRatio (0.25) of mCycle.frictionCurve, and the sideways curve is half of
            // that again.
            float factor = Mathf.Lerp(1.0f, engine.driftFrictionRatio, NormalizedSpeed*NormalizedSpeed);
            
            WheelFrictionCurve curve = mCycle.frictionCurve;
            curve.extremumValue = factor*mCycle.frictionCurve.extremumValue;
            curve.asymptoteValue = factor*mCycle.frictionCurve.asymptoteValue;
            
            mCycle.ForwardFriction(ref curve);
            
            curve.extremumValue = thunks.sidewaysFrictionAdjustment*curve.extremumValue;
            curve.asymptoteValue = thunks.sidewaysFrictionAdjustment*curve.asymptoteValue;
            
            mCycle.SidewaysFriction(ref curve);
            
            if (input.throttle < 0.0f) {
                // Braking decays power by breakEasing of itself each step.
                output.power -= engine.breakEasing*output.power;
            }
            else if (input.throttle >= 0.0f) {
                // Full steering scales the target power by steeringPenalty (0.7) and full drift by
                // driftingPenalty (0.5); power then eases toward throttle times both.
                float steeringAttn = Mathf.Lerp(1.0f, thunks.steeringPenalty, Mathf.Abs(input.steering));
                float driftingAttn = Mathf.Lerp(1.0f, thunks.driftingPenalty, output.drift);
                
                output.power += engine.throttleEasing*(input.throttle*driftingAttn*steeringAttn - output.power);
            }

            // Quadratic drag: sideways it is clamped to ±maxSidewaysDrag, forward it is
            // accel*vz*|vz|. Against the drive below of accel*topSpeed²*power, the two balance at
            // vz = topSpeed*sqrt(power), so full power settles at topSpeed.
            mBody.AddRelativeForce(new Vector3(
                Mathf.Clamp(engine.traction*-localVelocity.x*Mathf.Abs(localVelocity.x), -thunks.maxSidewaysDrag, +thunks.maxSidewaysDrag), 
                0.0f, 
                engine.accel*-localVelocity.z*Mathf.Abs(localVelocity.z)
            ), ForceMode.Acceleration);
            
            mBody.AddRelativeForce(new Vector3(0.0f, 0.0f, engine.accel*engine.topSpeed*engine.topSpeed*output.power), ForceMode.Acceleration);  
            
            if (mCycle.sampler.hasSample) {
                Vector3 forward = mRoot.forward;
                forward.y = 0.0f;
                forward.Normalize();
                
                float dirDot = Vector3.Dot(mCycle.sampler.direction, forward);
                // When the horizontal heading is more than about 78 degrees off the track
                // direction (dot below 0.2), the cycle is yawed back, and the sign of the cross
                // product picks the turn direction. The rate grows with the square of the
                // deviation: a dot of -0.4 gives ratio 0.5, squared 0.25, which is 750 degrees per
                // second at the default power.
                if (dirDot < thunks.dotCorrectionThreshold) {
                    float ratio = Mathf.InverseLerp(thunks.dotCorrectionThreshold, -1.0f, dirDot);
                    ratio *= ratio;
                    
                    Quaternion correction;
                    if (Vector3.Cross(mCycle.sampler.direction, forward).y > 0.0f) {
                        correction = Quaternion.AngleAxis(-thunks.flowCorrectionPower*ratio*Time.deltaTime, mRoot.up);
                    }
                    else {
                        correction = Quaternion.AngleAxis(+thunks.flowCorrectionPower*ratio*Time.deltaTime, mRoot.up);
                    }
                    mBody.MoveRotation(mBody.rotation * correction);
                }
            }
        }
        
        Vector3 currentAngles = mBody.rotation.eulerAngles;
        // eulerAngles reports pitch in 0..360; shifting it to -180..180 lets it be compared with
        // the ±30 limits.
        if (currentAngles.x > 180.0f) {
            currentAngles.x -= 360.0f;
        }

        // Pitch beyond the limits is nudged back at rotationCorrectionPower degrees per second
        // rather than snapped.
        if (currentAngles.x > thunks.maxRotationX) {
            currentAngles.x -= Time.deltaTime*thunks.rotationCorrectionPower;
            mBody.MoveRotation(Quaternion.Euler(currentAngles));
        }
        else if (currentAngles.x < thunks.minRotationX) {
            currentAngles.x += Time.deltaTime*thunks.rotationCorrectionPower;
            mBody.MoveRotation(Quaternion.Euler(currentAngles));
        }
        
        // Ribbon contact pushes the cycle sideways along the sensor's XZ direction, scaled by
        // NormalizedSpeed, so a stopped cycle gets no push.
        if (mRibbonSensor.IsColliding) {
            int side = mRibbonSensor.RelativeLocation == RibbonSensor.Location.ToTheRight ? +1 : -1;            
            mBody.AddForce(side*thunks.ribbonForce*NormalizedSpeed*mRibbonSensor.DirectionXZ, ForceMode.VelocityChange);
        }
    }
}
