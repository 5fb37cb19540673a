/*
 * Drives the look of a light cycle and its rider, for the player (a CycleActuator on the object)
 * or for a guard (a BlackGuard). Start picks a pose prefab and a matching explosion prefab from
 * the customization settings, spawns and parents the pose, tints copied materials for guards,
 * caches wheel joints and animation states, then sends OnPoseReady so components such as
 * CycleCamera can look up joints. Each frame Update drives the lean, boost, fall and landing
 * blends and eases the accent colour that ribbon and recharge messages target, and LateUpdate
 * spins the wheels. OnDeres swaps in the explosion object and recolours it.
 */
using UnityEngine;
using System;

public class CycleFX : MonoBehaviour
{
	/// <summary>
	/// These paths are relative to the spawned pose root and go to Transform.Find, so they must
	/// match the pose prefab's hierarchy exactly; Find returns null on a mismatch.
	/// </summary>
	public const string FrontWheelName = "tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_wheelFront";
	public const string BackWheelName = "tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_wheelRear";
	public const string ChasisName = "tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_main";
	public const string HeadName = "tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_spineA/tl_r_v_m_lightBikeStandard:def_c_spineC/tl_r_v_m_lightBikeStandard:def_c_spineD/tl_r_v_m_lightBikeStandard:def_c_neckA";
	public const string CycleMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_bike/tl_r_v_m_lightBikeStandard:bike_m_standard";
	public const string RiderMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_body/tl_r_v_m_lightBikeStandard:grp_body_m_gladiator/tl_r_v_m_lightBikeStandard:body_m_gladiator";
	public const string HelmetMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_hat/tl_r_v_m_lightBikeStandard:grp_hat_m_gladiatorBike/tl_r_v_m_lightBikeStandard:hat_m_gladiatorBike";
	public const string HatMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_hat/tl_r_v_m_lightBikeStandard:grp_hat_m_blackguard/tl_r_v_m_lightBikeStandard:hat_m_blackGuard";
	public const string FemaleBodyMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_body/tl_r_v_m_lightBikeStandard:grp_body_f_gladiatorA/tl_r_v_m_lightBikeStandard:body_f_gladiatorABody";
	public const string FemaleHelmetBaseMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_hat/tl_r_v_m_lightBikeStandard:grp_hat_f_gladiatorBike/tl_r_v_m_lightBikeStandard:hat_f_gladiatorBikeHelmet";
	public const string FemaleHelmetBackMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_hat/tl_r_v_m_lightBikeStandard:grp_hat_f_gladiatorBike/tl_r_v_m_lightBikeStandard:hat_f_gladiatorBikeBack";

	/// <summary>
	/// Parts of the guard look, tinted with blackGuardColor in Start and again in OnDeres.
	/// </summary>
	public const string BGCycleMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_bike/tl_r_v_m_lightBikeStandard:bike_blackguard";
	public const string BGRiderMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_body/tl_r_v_m_lightBikeStandard:grp_body_m_blackGuard/tl_r_v_m_lightBikeStandard:body_m_blackGuard";
	public const string BGHelmetMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_hat/tl_r_v_m_lightBikeStandard:grp_hat_m_blackguard/tl_r_v_m_lightBikeStandard:helmet_m_blackGuard";
	public const string BGHatMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_hat/tl_r_v_m_lightBikeStandard:grp_hat_m_blackguard/tl_r_v_m_lightBikeStandard:hat_m_blackGuard";

	/// <summary>
	/// Each pose prefab is chosen together with its explosion prefab, so a rider explodes in the
	/// same look it rides in.
	/// </summary>
	public Animation playerPosePrefab;
	public GameObject playerDeresPrefab;
	public Animation guardPosePrefab;
	public GameObject guardDeresPrefab;
	public Animation femalePosePrefab;
	public GameObject femaleDeresPrefab;
	public float leanEasing = 0.5f;
	public float metersToRotationRatio = 1.0f;
	public float driftLeaning = 10.0f;
	public Transform ribbonSparksPrefab;
	public Transform ribbonSparksRoot;
	public float ribbonEmitterVelocityScale = 0.5f;
	public AudioSource ribbonHitSound;
	/// <summary>
	/// Shared materials whose _AccentColor is rewritten every frame; an empty array turns off all
	/// accent handling.
	/// </summary>
	public Material[] accentMaterial;
	public Color accentColor = Color.red;
	public Color energyColor = Color.green;
	public float accentRate = 0.95f;
	public float rechargeColorDuration = 1.0f;
	/// <summary>
	/// -1 means no tint was applied, 1000 means the guard colour, and any other value indexes
	/// CustomizationMgr.Inst.palette; OnDeres reads it.
	/// </summary>
	int mPaletteIndex = -1;

	Quaternion mWheelRotation = Quaternion.identity;
	Animation mPose;
	Transform mPoseJoint;
	Transform mBackWheel;
	Transform mFrontWheel;
	CycleActuator mActuator;
	BlackGuard mBlackGuard;
	Animations mAnims;
	Rigidbody mBody;
	Transform mRoot;
	ParticleEmitter[] mRibbonSparkEmitters;
	/// <summary>
	/// Set on every airborne frame and consumed on the first grounded frame to play the landing
	/// clip once.
	/// </summary>
	bool mWantLandingAnim = false;
	GameObject mDeresPrefab;

	float rechargeColorTimer = 0.0f;
	Color mAccentColor = Color.black;
	Color mAccentTarget = Color.black;
	
	/// <summary>
	/// Edge flags, so the boost and fall blends start once per entry and not on every frame of the
	/// state.
	/// </summary>
	bool mWasBoosting = false;
	bool mWasFalling = false;

	/// <summary>
	/// AnimationState handles looked up once by clip name in Start.
	/// </summary>
	struct Animations
	{
		public AnimationState lean;
		public AnimationState boost;
		public AnimationState fall;
		public AnimationState land;
	};
	
	/// <summary>
	/// The BlackGuard is only fetched when no CycleActuator exists, so an object with both is
	/// handled as the player.
	/// </summary>
	public void Start()
	{
		mBody = rigidbody;
		mRoot = transform;
		mActuator = GetComponent<CycleActuator>();
		if (!mActuator) {
			mBlackGuard = GetComponent<BlackGuard>();
		}
		// Without a CustomizationMgr, a non-guard gets the female pose, since both checks below
		// fail.
		Animation posePrefab;
		bool isPlayer = false;
		if (mBlackGuard) {
			// Here a guard is dressed as a player in arenas, or nine times in ten when the local
			// player plays as a guard.
			if (LCGame.Inst.CurrTrack.IsArena || 
			    (CustomizationMgr.Inst.isBlackGuard && UnityEngine.Random.value < 0.9f)) {
				isPlayer = true;
				if (CustomizationMgr.Inst.gender == CustomizationMgr.Gender.Male) {
					posePrefab = playerPosePrefab;
					mDeresPrefab = playerDeresPrefab;
				} else {
					posePrefab = femalePosePrefab;
					mDeresPrefab = femaleDeresPrefab;
				}
			} else {
				posePrefab = guardPosePrefab;
				mDeresPrefab = guardDeresPrefab;
			}
		} else if (CustomizationMgr.Inst && CustomizationMgr.Inst.isBlackGuard) {
			posePrefab = guardPosePrefab;
			mDeresPrefab = guardDeresPrefab;
		} else {
			if (CustomizationMgr.Inst && CustomizationMgr.Inst.gender == CustomizationMgr.Gender.Male) {
				posePrefab = playerPosePrefab;
				mDeresPrefab = playerDeresPrefab;
			} else {
				posePrefab = femalePosePrefab;
				mDeresPrefab = femaleDeresPrefab;
			}
		}
		// Spawned at the rider's pose and parented to it, so the visual model follows the physics
		// body.
		mPose = Instantiate(posePrefab, mRoot.position, mRoot.rotation) 
			as Animation;
		mPose.name = "pose";
		mPoseJoint = mPose.transform;
		mPoseJoint.parent = mRoot;
		
		// Only guards are tinted here; the player's pose keeps its prefab materials.
		if (mBlackGuard) {
			if (isPlayer) {
				// The palette index is kept so OnDeres can recolour the explosion with the same
				// colour; 1000 marks the guard colour.
				mPaletteIndex = UnityEngine.Random.Range(0, CustomizationMgr.Inst.palette.Length);
				Color c = CustomizationMgr.Inst.palette[mPaletteIndex];
				Ribbon ribbon = GetComponent<Ribbon>();
				// The ribbon material is copied before tinting so the shared asset and other
				// riders keep their colour.
				ribbon.ribbonMaterial = new Material(ribbon.ribbonMaterial);
				ribbon.ribbonMaterial.SetColor("_GlowColor", c);
				DupMaterialSetColor(CycleMeshName, c);
				if (CustomizationMgr.Inst.gender == CustomizationMgr.Gender.Male) {
					DupMaterialSetColor(RiderMeshName, c);
					DupMaterialSetColor(HelmetMeshName, c);
					DupMaterialSetColor(HatMeshName, c);
				} else {
					DupMaterialSetColor(FemaleBodyMeshName, c);
					DupMaterialSetColor(FemaleHelmetBaseMeshName, c);
					DupMaterialSetColor(FemaleHelmetBackMeshName, c);
				}
			} else {
				mPaletteIndex = 1000;
				Color c = CustomizationMgr.Inst.blackGuardColor;
				DupMaterialSetColor(BGCycleMeshName, c);
				DupMaterialSetColor(BGRiderMeshName, c);
				DupMaterialSetColor(BGHelmetMeshName, c);
				DupMaterialSetColor(BGHatMeshName, c);
			}
		}

		// Looked up after spawning the pose; LateUpdate rotates these joints every frame.
		mFrontWheel = mPoseJoint.Find(FrontWheelName);
		mBackWheel = mPoseJoint.Find(BackWheelName);
		mAnims.lean = mPose["lean"];
		mAnims.boost = mPose["boost"];
		mAnims.fall = mPose["falling"];
		mAnims.land = mPose["landing"];
		// Lean is held still and driven by normalizedTime, with 0.5 as upright; steering -1 gives
		// 0 and +1 gives 1.
		mAnims.lean.speed = 0.0f;
		mAnims.lean.normalizedTime = 0.5f;
		mPose.Play(mAnims.lean.name);

		mActuator = GetComponent<CycleActuator>();
		
		// Without a sparks prefab mRibbonSparkEmitters stays null and OnRibbonEnter emits nothing.
		if (ribbonSparksPrefab) {
			Transform sparksRoot = Instantiate(ribbonSparksPrefab,
			                                   ribbonSparksRoot.position,
			                                   ribbonSparksRoot.rotation) 
				as Transform;
			sparksRoot.parent = ribbonSparksRoot;
			mRibbonSparkEmitters = sparksRoot.GetComponentsInChildren<ParticleEmitter>();
		}
		
		// hook
		SendMessage("OnPoseReady", mPoseJoint,
		            SendMessageOptions.DontRequireReceiver);
	}
	
	// Update is called once per frame
	void Update()
	{
		// The player is animated from actuator state, a guard from its turn angle.
		if (mActuator) {
			UpdateFromActuator();
		} else {
			UpdateFromBlackGuard();
		}


		// The energy colour from a recharge tile lasts rechargeColorDuration in real time and then
		// fades to black.
		if (mAccentTarget == energyColor && 
		    rechargeColorTimer + rechargeColorDuration < Time.realtimeSinceStartup) {
			mAccentTarget = Color.black;
		}
		// Writing to shared materials changes every renderer that uses them, not only this rider.
		if (accentMaterial.Length > 0) {
			mAccentColor = Ease.Towards(mAccentColor, mAccentTarget, accentRate);
			foreach (Material m in accentMaterial) {
				m.SetColor("_AccentColor", mAccentColor);
			}
		}
	}
	
	/// <summary>
	/// Each frame adds metersToRotationRatio × speed × deltaTime degrees about local X, e.g. ratio
	/// 1, speed 20 and 0.02 s give 0.4 degrees, or 0.04 while braking.
	/// </summary>
	void LateUpdate()
	{
		if (mActuator) {
			// While braking, the wheels spin at a tenth of the rate.
			float wheelAdvanceRate = mActuator.output.isBreaking ? 0.1f : 1.0f;
			mWheelRotation *= Quaternion.Euler(
				wheelAdvanceRate * metersToRotationRatio 
				* mActuator.output.speed * 
				Time.deltaTime, 0.0f, 0.0f);
		} else {
			// Guards have no braking case and always use their full speed.
			mWheelRotation *= Quaternion.Euler(
				metersToRotationRatio * mBlackGuard.Speed * Time.deltaTime, 0.0f, 0.0f);
		}
		mBackWheel.localRotation *= mWheelRotation;
		mFrontWheel.localRotation *= mWheelRotation;
	}

	void OnDisable()
	{
		// Accent materials are shared assets, so their colour is reset when this component is
		// disabled.
		if (accentMaterial.Length > 0) {
			foreach (Material m in accentMaterial) {
				m.SetColor("_AccentColor", Color.black);
			}
		}
	}
	
	/// <summary>
	/// The prefab field is replaced by the spawned instance, and the rest of this method works on
	/// that instance.
	/// </summary>
	void OnDeres()
	{
		mDeresPrefab = Instantiate(mDeresPrefab, mRoot.position,
		                           mRoot.rotation) 
			as GameObject;
		if (mActuator) {
			// For the player's own explosion, the spawned object is told not to remove itself.
			mDeresPrefab.SendMessage("DoNotAutodestroy",
			                         SendMessageOptions.DontRequireReceiver);
		}
		Transform deresRoot = mDeresPrefab.transform;
		// Later recolouring calls look up parts under the explosion's pose instead of the live
		// one.
		mPoseJoint = deresRoot.Find("pose");
		
		// The detonator is found by child name; only its RGB is replaced, and the alpha read first
		// is restored.
		Detonator detonator = deresRoot.Find("Detonator-Simple").GetComponent<Detonator>();
		if (mActuator) {
			float alpha = detonator.color.a;
			detonator.color = CustomizationMgr.Inst.GlowColor;
			detonator.color.a = alpha;
		} else if (mBlackGuard && mPaletteIndex > -1) {
			Color c;
			if (mPaletteIndex == 1000) {
				c = CustomizationMgr.Inst.blackGuardColor;
				DupMaterialSetColor(BGCycleMeshName, c);
				DupMaterialSetColor(BGHelmetMeshName, c);
				DupMaterialSetColor(BGRiderMeshName, c);
				DupMaterialSetColor(BGHatMeshName, c);
			} else {
				c = CustomizationMgr.Inst.palette[mPaletteIndex];
				if (CustomizationMgr.Inst.gender == CustomizationMgr.Gender.Male) {
					DupMaterialSetColor(RiderMeshName, c);
					DupMaterialSetColor(HelmetMeshName, c);
					DupMaterialSetColor(HatMeshName, c);
				} else {
					DupMaterialSetColor(FemaleBodyMeshName, c);
					DupMaterialSetColor(FemaleHelmetBackMeshName, c);
					DupMaterialSetColor(FemaleHelmetBaseMeshName, c);
				}
			}

			Material dupMat = null;
			// All mesh renderers of the explosion share a single copy of the first renderer's
			// material, tinted to the rider colour.
			foreach (MeshRenderer mr in mDeresPrefab.transform.GetComponentsInChildren<MeshRenderer>()) {
				if (dupMat == null) {
					dupMat = new Material(mr.sharedMaterial);
					dupMat.SetColor("_GlowColor", c);
					dupMat.SetColor("_AccentColor", Color.black);
				}
				mr.sharedMaterial = dupMat;
			}
			// Here the detonator is null-checked before recolouring, while the player branch above
			// uses it directly.
			if (detonator) {
				float alpha = detonator.color.a;
				detonator.color = c;
				detonator.color.a = alpha;
			}
		}
	}
	
	/// <summary>
	/// Sparks inherit a scaled body velocity, e.g. 0.5 × 30 m/s gives 15 m/s.
	/// </summary>
	void OnRibbonEnter()
	{
		ribbonHitSound.Play();
		if(mRibbonSparkEmitters != null)
		{
			foreach(ParticleEmitter e in mRibbonSparkEmitters)
			{
				e.worldVelocity = ribbonEmitterVelocityScale * mBody.velocity;
				e.Emit();
			}
		}
		if (accentMaterial.Length > 0) {
			mAccentTarget = accentColor;
		}
	}
	
	/// <summary>
	/// Resets the target even when the energy colour is showing, cutting a recharge flash short.
	/// </summary>
	void OnRibbonExit()
	{
		if (accentMaterial.Length > 0) {
			mAccentTarget = Color.black;
		}
	}

	/// <summary>
	/// The timer start lets Update return the target to black after rechargeColorDuration.
	/// </summary>
	void OnRechargeTile()
	{
		if (accentMaterial.Length > 0) {
			mAccentTarget = energyColor;
			rechargeColorTimer = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Boost takes priority over grounded, which takes priority over airborne, so a boost in the
	/// air skips the fall blend.
	/// </summary>
	void UpdateFromActuator()
	{
		if (mActuator.output.isBoosting) {
			if (!mWasBoosting) {
				mWasBoosting = true;
				mPose.Blend(mAnims.boost.name, 0.75f, 0.5f);
			}
		} else if (mActuator.output.isGrounded) {
			if (mWantLandingAnim) {
				mPose.Play(mAnims.land.name);
				mWantLandingAnim = false;
			}
			// Called on every grounded frame, this fades out the boost and fall layers towards the
			// lean pose over one second.
			mPose.CrossFade(mAnims.lean.name, 1.0f);
		} else {
			if (!mWasFalling) {
				mWasFalling = true;
				mPose.Blend(mAnims.fall.name, 0.85f, 0.2f);
			}
			mWantLandingAnim = true;
		}
		
		// Clearing the flags when the state ends lets the boost and fall blends fire again on the
		// next entry.
		if (mActuator.output.isGrounded) {
			mWasFalling = false;
		}
		if (!mActuator.output.isBoosting) {
			mWasBoosting = false;
		}
		
		// The clamp keeps steering beyond ±1 inside the clip, and leanEasing smooths the change
		// from frame to frame.
		mAnims.lean.normalizedTime = Ease.Towards(mAnims.lean.normalizedTime,
		                                          Mathf.Clamp01(0.5f * (1.0f + mActuator.input.steering)), leanEasing); 
	}
	
	/// <summary>
	/// Maps DeltaAngle through -50 degrees in radians (about -0.873) around 0.5, e.g. 0.2 gives
	/// about 0.325; values beyond about ±0.57 clamp to the ends of the clip.
	/// </summary>
	void UpdateFromBlackGuard()
	{
		mAnims.lean.normalizedTime = Ease.Towards(mAnims.lean.normalizedTime,
		                                          Mathf.Clamp01(-50.0f * Mathf.Deg2Rad * mBlackGuard.DeltaAngle + 0.5f), leanEasing); 
	}
	
	/// <summary>
	/// Looks under mPoseJoint, which is the live pose until OnDeres points it at the explosion's
	/// pose; a missing part is skipped.
	/// </summary>
	void DupMaterialSetColor(string name, Color c)
	{
		Transform part = mPoseJoint.Find(name);
		if (part) {
			SkinnedMeshRenderer smr = part.GetComponent<SkinnedMeshRenderer>();
			Material sharedMat = smr.sharedMaterial;
			// Each part gets its own material copy so the tint does not reach other riders that
			// share the asset.
			sharedMat = Instantiate(sharedMat) as Material;
			sharedMat.SetColor("_GlowColor", c);
			sharedMat.SetColor("_AccentColor", Color.black);
			smr.sharedMaterial = sharedMat;
		}
	}
}
