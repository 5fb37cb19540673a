/*
 * Places the main camera, or optCamera if one is set, relative to the object's child locator
 * transforms, blending near, far and very-far spots by NormalizedSpeed and an eased pull-back
 * amount. Start drives the whole life of the camera: a pan-in during the countdown, a per-frame
 * follow loop, then an endless orbit once the track reaches its ending state. SlowMoFocus runs as
 * a modal coroutine that suspends the follow loop through mModal. DamageRumble only writes
 * mRumbleRotation, which ComputeCameraRoot multiplies into every computed rotation.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CycleActuator))]
public class CycleCamera : MonoBehaviour 
{
	public Camera optCamera;
	public float minSpeed = 0.5f;
	public bool reverseView = false;
	public float reverseViewBias = 0.5f;
	public float reverseViewDownBias = 0.5f;
	public float reverseViewEasing = 0.98f;
	public float fieldOfViewEasing = 0.95f;
		
	public float fovNear = 60.0f;
	public float fovFar = 100.0f;
	public float fovPulledBack = 45.0f;
	public float fovReverse = 40.0f;
	public float fovBoost = 80.0f;
	public float tiltAmp = 15.0f; // in degrees
	public bool tiltEnabled = true;
	public float ratePullBack = 0.9f; 
	public float ratePullIn = 0.9f; 
	public float restoreCameraDelaySeconds = 0.5f;
	public float axisEasing = 0.5f;
	
	public float focusDistance = 3.0f;
	public float focusEasing = 0.95f;
	public float focusTimeScale = 0.5f;
	public float focusSeconds = 3.0f;
	public float focusFov = 40.0f;

	public float velocityToAngle = 2.0f; // degrees per speed
	public float minRotX = -20.0f;
	public float maxRotX = 20.0f;

	public float rumbleDegrees = 15.0f;
	public float rumbleDuration = 1.0f;
	public float rumbleWiggleCount = 3.0f;
	/// <summary>
	/// Roll offset applied by ComputeCameraRoot; it is identity except while DamageRumble runs.
	/// </summary>
	Quaternion mRumbleRotation = Quaternion.identity;

	public float orbitDegreesPerSecond = 35.0f;
	public float orbitPitchDegrees = 45.0f;
	public float orbitRadius = 5.0f;
	public float orbitEasing = 0.9f;
	public float orbitFov = 55.0f;

	Vehicle mCycle;
	CycleActuator mActuator;
	Transform mRoot;
	Transform mCamRoot;
	Transform mCamLocParent;
	Transform mCamNearLoc;
	Transform mCamFarLoc;
	Transform mCamPullOutLoc;
	Camera mCamera;
	Rigidbody mBody;
	/// <summary>
	/// Ranges 0 to 1 and is eased toward 1 while ShouldPullBack holds and toward 0 otherwise.
	/// </summary>
	float mPullBackAmount = 0.0f;
	/// <summary>
	/// Time.time of the last guard trigger, used to hold the pull-back for
	/// restoreCameraDelaySeconds.
	/// </summary>
	float mPullBackTime = 0.0f;
	Transform mHead;
	/// <summary>
	/// Start yields on this coroutine and then clears it, so the follow loop never writes the
	/// camera while a focus runs.
	/// </summary>
	Coroutine mModal = null;
	Quaternion mAxisRotation;
	bool mIsRumbling = false;
	/// <summary>
	/// Grows toward reverseViewBias while reverse view is on and is reset to 0 otherwise, so each
	/// reverse view starts with the head unturned.
	/// </summary>
	float mHeadRotAmount = 0.0f;

	void OnBlackGuardKill(BlackGuard guard)
	{
		StartModalCoroutine(SlowMoFocus(guard.transform.position));
	}

	void OnDamage()
	{
		// Damage taken during a rumble is ignored; DamageRumble clears the flag when it ends.
		if (!mIsRumbling) {
			mIsRumbling = true;
			StartCoroutine(DamageRumble());
		}
	}

	void OnPoseReady(Transform poseRoot)
	{
		mHead = poseRoot.Find(CycleFX.HeadName);
	}
		
	IEnumerator Start()
	{
		mBody = rigidbody;
		mCycle = GetComponent<Vehicle>();
		mCamera = (optCamera == null) ? Camera.main : optCamera;
		mCamRoot = mCamera.transform;
		mRoot = transform;
		mActuator = GetComponent<CycleActuator>();
		
		// Lookups by child name; the follow code dereferences these every frame.
		mCamLocParent = mRoot.Find("CameraLocationsContainer");
		mCamNearLoc = mCamLocParent.Find("CameraNearLocation");
		mCamFarLoc = mCamLocParent.Find("CameraFarLocation");
		mCamPullOutLoc = mCamLocParent.Find("CameraVeryFarLocation");

		Transform revLoc = mRoot.Find("CameraReverseLocation");
		Transform pan = mRoot.Find("CameraPanLocation");
		mCamRoot.position = pan.position;
		mCamRoot.rotation = pan.rotation;
		// Seeds the eased axis from the container's current rotation so the first UpdateAxis has a
		// start value.
		mAxisRotation = mCamLocParent.rotation;
		
		// Pan into position after countdown
		if (TrackMgr.Inst && TrackMgr.Inst.doCountDown) {
			// u grows by deltaTime/3, so the pan lasts about three seconds of game time. The
			// target is recomputed each frame so the blend tracks the moving object.
			float u = 0.0f;
			while (u < 1.0f) {
				yield return null;			
				// ComputeFieldOfView eases from the current value, so it only converges when
				// called every frame.
				mCamera.fieldOfView = ComputeFieldOfView();
				UpdateAxis();
				Vector3 p;
				Quaternion r;
				ComputeCameraRoot(out p, out r);
				mCamRoot.position = Vector3.Lerp(pan.position, p, u);
				mCamRoot.rotation = Quaternion.Slerp(pan.rotation, r, u);
				u += Time.deltaTime / 3.0f;
			}
		}
		
		// Update the camera until game end
		while (!ShouldOrbit) {
			if (mModal != null) {
				yield return mModal;
				mModal = null;
			}
			yield return null;
			UpdatePullBackAmount();
			UpdateAxis();
			// Reverse view snaps to its locator with a fixed field of view, but pull-back and axis
			// keep updating so the normal view resumes smoothly.
			if (reverseView) {
				mCamRoot.position = revLoc.position;
				mCamRoot.rotation = revLoc.rotation;
				mCamera.fieldOfView = fovReverse;
			} else {
				mCamera.fieldOfView = ComputeFieldOfView();
				Vector3 p;
				Quaternion r;
				ComputeCameraRoot(out p, out r);
				mCamRoot.position = p;
				mCamRoot.rotation = r;
			}
		}

		// Go close to the player to wait for the win
		yield return StartCoroutine(OrbitFlourish());
	}
	
	void LateUpdate()
	{
		if (reverseView) {
			// Turns the head toward a blend of the camera's right and down directions, weighted by
			// reverseViewDownBias.
			mHeadRotAmount = Ease.Towards(mHeadRotAmount, reverseViewBias, reverseViewEasing);
			mHead.rotation = Quaternion.Slerp(mHead.rotation, Quaternion.LookRotation(Vector3.Slerp(mCamRoot.right, -mCamRoot.up, reverseViewDownBias)), mHeadRotAmount);
		} else {
			mHeadRotAmount = 0.0f;
		}
	}
		
	IEnumerator SlowMoFocus(Vector3 position)
	{
		// Bump to full physics interpolation, just this once!
		// Slows down game time, but Time.realtimeSinceStartup is game-independent
		mBody.interpolation = RigidbodyInterpolation.Interpolate;
		yield return null;
		// Time scale is slowed here, so the loop below times itself with
		// Time.realtimeSinceStartup.
		TimeMgr.Inst.SetUnlockedTimeScale(focusTimeScale);
		float startTime = Time.realtimeSinceStartup;
		float prevTime = startTime;
		float currTime = startTime;
		
		// Ease into position and close-ups
		float u = 0.0f;
		Vector3 p;
		Quaternion q;
		while (currTime - startTime < focusSeconds) {
			prevTime = currTime;
			yield return null;
			currTime = Time.realtimeSinceStartup;
			ComputeCameraRoot(out p, out q);
			// The end spot lies focusDistance short of the target, on the line from the normal
			// spot. With p 10 units away and focusDistance 3, the camera ends 7 units from p.
			Vector3 originToTarget = (position - p).normalized;
			// Takes the real elapsed time, unlike the field-of-view easing below it.
			u = Ease.Towards(u, 1.0f, focusEasing, currTime - prevTime);
			mCamRoot.position = Vector3.Lerp(p, position - focusDistance * originToTarget, u);
			mCamRoot.rotation = Quaternion.Slerp(q, Quaternion.LookRotation(originToTarget), u);
			mCamera.fieldOfView = Ease.Towards(mCamera.fieldOfView, focusFov, focusEasing);			
		}
		
		// Transition into normal cam, while going back to normal game time
		u = 0.0f;
		Vector3 fp = mCamRoot.position;
		Quaternion fq = mCamRoot.rotation;
		float fv = mCamera.fieldOfView;
		// Easing only approaches 1, so the loop stops at 0.99 and time scale is then set to
		// exactly 1.
		while (u < 0.99f) {
			prevTime = currTime;
			yield return null;
			currTime = Time.realtimeSinceStartup;
			UpdateAxis();
			UpdatePullBackAmount();
			ComputeCameraRoot(out p, out q);
			u = Ease.Towards(u, 1.0f, focusEasing, currTime - prevTime);
			mCamRoot.position = Vector3.Lerp(fp, p, u);
			mCamRoot.rotation = Quaternion.Slerp(fq, q, u);
			mCamera.fieldOfView = Mathf.Lerp(fv, ComputeFieldOfView(), u);
			TimeMgr.Inst.SetUnlockedTimeScale(Mathf.Lerp(focusTimeScale, 1.0f, u));
		}
		TimeMgr.Inst.SetUnlockedTimeScale(1.0f);
		
		// Revert back to the correct interpolation mode
		mBody.interpolation = RigidbodyInterpolation.None;
	}

	IEnumerator DamageRumble()
	{
		float startTime = Time.realtimeSinceStartup;
		float time = 0.0f;
		while (time < rumbleDuration) {
			yield return null;
			time = Time.realtimeSinceStartup - startTime;
			float u = time / rumbleDuration;
			// A decaying sine roll of (1-u)*rumbleDegrees*sin(2π*rumbleWiggleCount*u). With the
			// defaults, u=1/12 gives sin=1, so the roll is 15*11/12 = 13.75°. It reaches zero at
			// u=1.
			mRumbleRotation = Quaternion.AngleAxis((1.0f - u) * rumbleDegrees * Mathf.Sin(u * rumbleWiggleCount * 2.0f * Mathf.PI), Vector3.forward);
		}
		mRumbleRotation = Quaternion.identity;
		mIsRumbling = false;
	}

	IEnumerator OrbitFlourish()
	{
		// Assume axes yaw, pitch, and roll with 0,0,0 euler rot being equal to camera forward for all

		float prevTime = Time.realtimeSinceStartup;
		// Camera offset from the object, carried between frames and rotated each frame.
		Vector3 displacement = mCamRoot.position - mRoot.position;
		float cos = Mathf.Cos(orbitPitchDegrees * Mathf.Deg2Rad);
		float sin = Mathf.Sin(orbitPitchDegrees * Mathf.Deg2Rad);
		// Never ends, so Start's final yield never returns.
		while (true) {
			yield return null;
			float dt = Time.realtimeSinceStartup - prevTime;
			prevTime += dt;
			// Per-frame blend factor from orbitEasing and the real frame time.
			float k = Ease.AdjustRate(orbitEasing, dt);
			
			// Yaw
			Quaternion rotor = Quaternion.Euler(0.0f, orbitDegreesPerSecond * dt, 0.0f);
			displacement = rotor * displacement;
			
			// Ease distance towards the orbit radius
			float norm = displacement.magnitude;
			// Moves the length a fraction k toward orbitRadius. With norm 9, radius 5 and k 0.5,
			// the new length is 7.
			float newNorm = norm + k * (orbitRadius - norm);
			displacement = (newNorm / norm) * displacement;

			// Pitch
			Vector3 target = displacement;
			target.y = 0.0f;
			target.Normalize();
			// rad is the offset's elevation above the horizontal plane. The next two lines build a
			// vector of the same length at orbitPitchDegrees elevation, keeping the sign of
			// displacement.y.
			float rad = Vector3.Angle(target, displacement) * Mathf.Deg2Rad;
			target *= cos*newNorm;
			target.y = displacement.y * sin / Mathf.Sin(rad);
			displacement = Vector3.Slerp(displacement, target, k);

			// Apply
			mCamRoot.position = mRoot.position + displacement;
			// Aim toward player
			rotor = rotor * mCamRoot.rotation;
			// Applies the same yaw to the camera, then eases out its pitch and roll toward a
			// yaw-only rotation.
			mCamRoot.rotation = Quaternion.Slerp(rotor, Quaternion.Euler(0.0f, rotor.eulerAngles.y, 0.0f), k);
			mCamera.fieldOfView += k * (orbitFov - mCamera.fieldOfView);
		}
	}

	void StartModalCoroutine(IEnumerator handle)
	{
		// One modal coroutine at a time: a kill during another kill's focus gets none of its own.
		if (mModal == null) {
			mModal = StartCoroutine(handle);
		}
	}

	bool ShouldOrbit {
		get {
			// Without a TrackMgr instance the follow loop never hands over to the orbit.
			return (TrackMgr.Inst) ? 
				TrackMgr.Inst.state == TrackMgr.State.EndingFlourish : 
					false;
		}
	}
	
	bool ShouldPullBack {
		get {
			bool retval = false;
			if (BlackGuardMgr.Inst) {
				// While the hold is active the guard list is not scanned. A triggering guard
				// restarts the hold, so this getter changes state and is read once per frame via
				// UpdatePullBackAmount.
				if (mPullBackTime + restoreCameraDelaySeconds > Time.time) {
					retval = true;
				} else {
					for (int i = 0; i < BlackGuardMgr.Inst.guards.Count; ++i) {
						if (BlackGuardMgr.Inst.guards[i].ShouldTriggerCamera) {
							mPullBackTime = Time.time;
							retval = true;
							break;
						}
					}
				}
			}
			return retval;
		}
	}

	void UpdatePullBackAmount()
	{
		if (ShouldPullBack) {
			mPullBackAmount = Ease.Towards(mPullBackAmount, 1.0f, ratePullBack);
		} else {
			mPullBackAmount = Ease.Towards(mPullBackAmount, 0.0f, ratePullIn);
		}
	}

	void UpdateAxis()
	{
		Vector3 v = mBody.velocity;
		// Rising velocity pitches the axis negatively. With v.y=5 and velocityToAngle 2, the
		// result is -10°, inside the ±20 clamp. Yaw follows the horizontal heading from Atan2(x,
		// z).
		float rotx = Mathf.Clamp(-velocityToAngle * v.y, minRotX, maxRotX);
		Vector3 euler = new Vector3(rotx, Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg, 0.0f);
		
		if (tiltEnabled) {
			// Maps 0.5 to no tilt; the cube damps small deviations. At v=0.25 tilt is 0.5, giving
			// 0.125*tiltAmp = 1.875° at NormalizedSpeed 1.
			float tilt = 2.0f * (0.5f - mCycle.sampler.smoothedParam.v);
			euler.z = mActuator.NormalizedSpeed * tiltAmp * tilt * tilt * tilt;
		}
		
		mAxisRotation = Ease.Towards(mAxisRotation, Quaternion.Euler(euler), axisEasing);
		mCamLocParent.rotation = mAxisRotation;
	}

	void ComputeCameraRoot(out Vector3 p, out Quaternion r)
	{
		// Blends first between near and far by speed, then toward the very-far spot by pull-back.
		// The rumble is multiplied on the right, so it rolls about the camera's own forward axis.
		p = Vector3.Lerp(mCamNearLoc.position, mCamFarLoc.position, mActuator.NormalizedSpeed);
		p = Vector3.Lerp(p, mCamPullOutLoc.position, mPullBackAmount);
		r = Quaternion.Slerp(mCamNearLoc.rotation, mCamFarLoc.rotation, mActuator.NormalizedSpeed);
		r = Quaternion.Slerp(r, mCamPullOutLoc.rotation, mPullBackAmount) * mRumbleRotation;
	}
	
	float ComputeFieldOfView()
	{
		return Ease.Towards(mCamera.fieldOfView, ComputeRawFieldOfView(), 
		                    fieldOfViewEasing);
	}
	
	float ComputeRawFieldOfView()
	{
		// Boosting overrides the speed and pull-back blend entirely.
		if (mActuator.output.isBoosting) {
			return fovBoost;
		}
		// With the defaults, speed 0.5 gives 80°, and a full pull-back replaces it with 45°.
		float maxSpeedFieldOfView = Mathf.Lerp(fovNear, fovFar, mActuator.NormalizedSpeed);
		return Mathf.Lerp(maxSpeedFieldOfView, 
		                  fovPulledBack, mPullBackAmount);
	}
}
