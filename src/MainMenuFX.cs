/*
 * Runs the main menu scene. Start may play a one-time camera intro with a bike effect, then builds
 * the cycle from a prefab or a loaded resource, sends OnPoseReady and clears
 * isLoadingOtherCharacter. OnChangeState stops running coroutines and starts one per menu state;
 * each moves the camera, the cycle's position and the frozen lean animation every frame.
 * LateUpdate scrolls and wraps the ground, turns the wheels and moves ribbon waypoints by the same
 * distance. rootJoint and the wheel joints point into the current cycle, so SwitchCyclePrefab
 * rebinds them before it destroys the old one.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class MainMenuFX : MonoBehaviour {

public Animation lightCyclePrefab;
public GameObject bikeResPrefab;
public Animation cameraIntroAnimation;
public string blackGuardResourceName="blackGuard-mainMenu";
public string femaleResourceName="femaleCycle-mainMenu";
public Transform ground;
public int groundTiling=50;
public Transform sideviewLocation;
public float cameraEaseRate=0.9f;
public float titleMinZ=0;
public float titleMaxZ= 5;
public float groundSpeed=5;
public float wheelTurn=5;
public float driveOffSpeed=25;
public float leanBias=30.0f;

private Animation lightCycle;
private Transform rootJoint;
private Transform frontWheelJoint;
private Transform rearWheelJoint;
/// <summary>
/// Length in world units of one ground texture tile, set in Start; shifting the ground by a whole
/// multiple of it looks the same, which lets LateUpdate wrap x without a visible jump.
/// </summary>
private float groundMod=50;
public Transform cameraRoot;

private Vector3 initialCameraPosition;
private Quaternion initialCameraRotation;
private Vector3 targetCameraPosition;
private Quaternion targetCameraRotation;
private Vector3 initialCyclePosition;
private AnimationState lean;
private Ribbon ribbon;
private Quaternion wheelRot=Quaternion.identity;
/// <summary>
/// Starts true, so LateUpdate adds no camera shake until Start has built the cycle;
/// IsIntroAnimationPlaying reports this flag.
/// </summary>
private bool isLoadingOtherCharacter=true;
private float initialGroundSpeed;
public Noise cameraNoiseX;
public Noise cameraNoiseY;
private MainMenuUI mainMenu;
private AssetResource resource;
/// <summary>
/// Static, so it outlives this instance and the intro plays at most once per run; the SkipIntro
/// game attribute also clears it.
/// </summary>
static bool firstTime=true;

	/// <summary>
	/// Picks the model from the customization state. It loads only when the wanted resource differs
	/// from the one held, and shows buffering only while a load is pending; male goes back to
	/// lightCyclePrefab only if a resource was held.
	/// </summary>
	public virtual IEnumerator LoadModel() {		
		if (CustomizationMgr.Inst.isBlackGuard) {
			if (resource == null || resource.id != blackGuardResourceName) {
				resource = ResourceMgr.Inst.Load(blackGuardResourceName);
				if (!resource.IsLoaded) {
					mainMenu.ShowBuffering();
					yield return resource.PendingLoad;
					mainMenu.HideBuffering();
				}
				SwitchCyclePrefab(resource.AssetAsGameObject.animation);
			}
		} else if (CustomizationMgr.Inst.gender == CustomizationMgr.Gender.Male) {
			if (resource != null) {
				resource=null;
				SwitchCyclePrefab(lightCyclePrefab);
			}
		} else {
			if (resource == null || resource.id != femaleResourceName) {
				resource = ResourceMgr.Inst.Load(femaleResourceName);
				if (!resource.IsLoaded) {
					mainMenu.ShowBuffering();
					yield return resource.PendingLoad;
					mainMenu.HideBuffering();
				}
				SwitchCyclePrefab(resource.AssetAsGameObject.animation);
			}
		}
	}
	
	public virtual bool IsIntroAnimationPlaying() {
		return isLoadingOtherCharacter;
	}
	
	public virtual void SwitchCyclePrefab(Animation prefab) {	
		// Spawned at the current root joint pose so the swap does not jump.
		var newCycle = (Animation)GameObject.Instantiate(prefab, rootJoint.position, rootJoint.rotation);
		newCycle.Play("lean");
		var newLean = newCycle["lean"];
		// Speed zero freezes the clip so coroutines drive normalizedTime by hand; copying the old
		// value keeps the lean pose continuous.
		newLean.speed=0.0f;
		newLean.normalizedTime=lean.normalizedTime;
		// Captured before lightCycle is replaced and destroyed only after the joints and ribbon
		// have moved to the new cycle.
		GameObject previous = lightCycle.gameObject;
		lightCycle = newCycle;
		lean=newLean;  
		CannabalizeCycle();
		ribbon.RerootChasisButPreserveLocalTransforms(rootJoint.Find(CycleFX.ChasisName));
		Destroy(previous);
	}
	
	/// <summary>
	/// Rebinds rootJoint to the current cycle and looks up the wheel joints among its children by
	/// name; if Find returns null, LateUpdate's frontWheelJoint check skips the wheel spin.
	/// </summary>
	void CannabalizeCycle() {
		rootJoint = lightCycle.transform;
		frontWheelJoint = rootJoint.Find(CycleFX.FrontWheelName);
		rearWheelJoint = rootJoint.Find(CycleFX.BackWheelName);
	}
	
	///
	/// Initialize the main menu.
	///
	public virtual IEnumerator Start() {
		// Initialize the ground.
		var meshRenderer = (MeshRenderer)ground.renderer;	
		meshRenderer.sharedMaterial.mainTextureScale=new Vector2(groundTiling,groundTiling);
	
		var groundMesh = (MeshFilter)ground.GetComponent(typeof(MeshFilter));
		// Example: scale x 10, mesh width 10, tiling 50 gives groundMod 2.
		groundMod = ground.localScale.x*groundMesh.sharedMesh.bounds.size.x/groundTiling;
		
		initialCameraPosition = cameraRoot.position;
		initialCameraRotation = cameraRoot.rotation;

		if (LCGame.Inst && LCGame.Inst.Attribs.ContainsKey("SkipIntro")) firstTime=false;

		// We need to parent the camera to the animation track, but we don't want
		// to do it in the level editor ...
		if(firstTime && bikeResPrefab) {
			// Zeroing the local pose makes the camera follow the animation track exactly.
			cameraRoot.parent = cameraIntroAnimation.transform;
			cameraRoot.localPosition = Vector3.zero;
			cameraRoot.localRotation = Quaternion.identity;
			cameraIntroAnimation.Play("MainMenuCameraTrack");
		}		

		// Hold onto the cycle into motion and animation.
		initialGroundSpeed = groundSpeed;
		mainMenu = (MainMenuUI)GetComponent(typeof(MainMenuUI));
		Animation prefab = lightCyclePrefab;
		bool didIntro=false;


		ribbon = (Ribbon)GetComponent(typeof(Ribbon));
		ribbon.enabled = false;
		
		if(firstTime && bikeResPrefab) {
			// Waits 0.15 s before spawning the bike effect, then 2.6 s before removing it and
			// restoring the saved camera pose.
			yield return new WaitForSeconds(0.15f);
			GameObject bikeRes = (GameObject)GameObject.Instantiate(bikeResPrefab, transform.position, transform.rotation);
		
			yield return new WaitForSeconds(2.6f);
		
			GameObject.Destroy(bikeRes);
			cameraRoot.parent = null;
			cameraRoot.position = initialCameraPosition;
			cameraRoot.rotation = initialCameraRotation;
			firstTime = false;
			didIntro = true;
			
		} else if (CustomizationMgr.Inst.isBlackGuard) {
			mainMenu.ShowBuffering();
			isLoadingOtherCharacter = true;
			resource = ResourceMgr.Inst.Load(blackGuardResourceName);
			yield return resource.PendingLoad;
			prefab = resource.AssetAsGameObject.animation;
			mainMenu.HideBuffering();
		}
		// Runs on both paths, so the intro track never outlives Start.
		GameObject.Destroy(cameraIntroAnimation);

		// Create the cycle from the prefab.
		lightCycle = (Animation)GameObject.Instantiate(prefab,transform.position,transform.rotation);
		CannabalizeCycle();
		initialCyclePosition = rootJoint.position;
		lean = lightCycle["lean"];
		lean.speed=0;
		// 0.5 is the middle of the lean clip, the neutral upright pose.
		lean.normalizedTime=0.5f;
		
		// Do the cycle landing animation &  config the seat leaning motion
		if (didIntro) {
			lightCycle.Play("landing");
			lightCycle.CrossFade("lean", 0.5f);
		}
		lean.speed=0.0f;
		groundSpeed = initialGroundSpeed;
		
		ribbon.enabled=true;

		// Receivers on this GameObject get rootJoint; with none there is no error.
		SendMessage("OnPoseReady", rootJoint, SendMessageOptions.DontRequireReceiver);
		isLoadingOtherCharacter = false;
    }

	
    /// Main menu state machine.
    public virtual void OnChangeState(string state) {
		
        // Keeps only one state coroutine moving the cycle; an unknown state leaves none running.
        StopAllCoroutines();
		switch (state) {
			case "title":
				StartCoroutine("DoCycle");
				break;
			case "genderColor":
				StartCoroutine("DoSideview");
				break;
			case "mode":
				StartCoroutine("DoDriveoff");
				break;
			case "track":
				StartCoroutine("DoDriveoff");
				break;			
		}
		
	}

	public virtual IEnumerator DoCycle() {		
		while (true) {		
			// Each leg picks a random target z within the title range and a 2 to 3 second
			// duration.
			var targetZ = Random.Range(titleMinZ, titleMaxZ);
			var seconds = Random.Range(2.0f, 3.0f);
			while (seconds > 0) {
				var currZ = rootJoint.position.z;
				var diff = Ease.Towards(currZ, targetZ, 0.5f) - currZ;				
				// The lean target moves against the step: diff 0.01 with leanBias 30 gives a
				// target of 0.2.
				lean.normalizedTime = Ease.Towards(lean.normalizedTime, -leanBias*diff + 0.5f, 0.95f);
				Vector3 position = rootJoint.position;
				position.z = rootJoint.position.z + diff;
				rootJoint.position = position;
				seconds -= Time.deltaTime;
				EaseCamera(initialCameraPosition, initialCameraRotation);
				ReturnCycleToInitialPosition();
				yield return null;	
			}
		}
    }

	public virtual IEnumerator DoSideview() {
		// Ends after 1000 frames.
		for (int i=0; i<1000; i++) {
			EaseCamera(sideviewLocation.position, sideviewLocation.rotation);
			Vector3 position = rootJoint.position;
			position.z = Ease.Towards(rootJoint.position.z, initialCyclePosition.z, 0.75f);		
			rootJoint.position = position;
			lean.normalizedTime = Mathf.Clamp01(Ease.Towards(lean.normalizedTime,0.5f,0.95f));
			ReturnCycleToInitialPosition();
			yield return null;
		}
	}

	public virtual IEnumerator DoDriveoff() {
		for (int i=0; i<1000; i++) {
			EaseCamera(sideviewLocation.position, sideviewLocation.rotation);
			Vector3 position = rootJoint.position;
			position.z = Ease.Towards(rootJoint.position.z, initialCyclePosition.z, 0.75f);		
			rootJoint.position = position;
			position = rootJoint.position;
			// No ReturnCycleToInitialPosition here, so the cycle keeps driving forward at
			// driveOffSpeed, for example 25 units per second.
			position.x = rootJoint.position.x + driveOffSpeed*Time.deltaTime ;
			rootJoint.position = position;
			lean.normalizedTime = Mathf.Clamp01(Ease.Towards(lean.normalizedTime,0.5f,0.95f));
			yield return null;
		}
	}

	public virtual void EaseCamera(Vector3 p, Quaternion r) {
		cameraRoot.position = Ease.Towards(cameraRoot.position, p, cameraEaseRate);
		cameraRoot.rotation = Ease.Towards(cameraRoot.rotation, r, cameraEaseRate);
	}
	
	///
	/// Update the position of the cycle to the menu.
	///
	public virtual void ReturnCycleToInitialPosition() {
		Vector3 position;
		if (rootJoint.position.x > initialCyclePosition.x) {
			position = rootJoint.position;
			position.x = initialCyclePosition.x-10;
			rootJoint.position = position;
		} else if (rootJoint.position.x < initialCyclePosition.x - 0.1f) {
			position = rootJoint.position;
			position.x = rootJoint.position.x + driveOffSpeed*Time.deltaTime;
			rootJoint.position = position;
			if (rootJoint.position.x > initialCyclePosition.x) {
				position = rootJoint.position;
				position.x = initialCyclePosition.x;
				rootJoint.position = position;
			}
		}
	}
	
	public virtual void LateUpdate() {
		// Use Perlin noise to generate camera shake.
		if (!isLoadingOtherCharacter) {
			// The noise value overwrites local x and y each frame, so the shake is an offset
			// around the parent and does not build up.
			Vector3 cameraPosition = Camera.main.transform.localPosition;
			cameraPosition.x = cameraNoiseX.Perlin(Time.time);
			Camera.main.transform.localPosition = cameraPosition;
			cameraPosition = Camera.main.transform.localPosition;
			cameraPosition.y = cameraNoiseY.Perlin(Time.time);			
			Camera.main.transform.localPosition = cameraPosition;
		}

		// Move the ground.
		Vector3 groundPosition = ground.position;
		// C# % keeps the sign of the dividend; with positive speed, groundMod 2 and x 1.95 plus a
		// 0.1 step gives 0.05.
		groundPosition.x = (ground.position.x + groundSpeed*Time.deltaTime)%groundMod;
		ground.position = groundPosition;
		if (frontWheelJoint) {
			wheelRot *= Quaternion.Euler(wheelTurn*Time.deltaTime, 0, 0);
			frontWheelJoint.rotation = frontWheelJoint.rotation * wheelRot;
			rearWheelJoint.rotation = rearWheelJoint.rotation * wheelRot;
			// The trail moves by the same distance as the ground, so it stays aligned with it.
			ribbon.OffsetWaypoints(new Vector3(groundSpeed*Time.deltaTime, 0,0));
		}
	}
	
	public virtual void Main() {}	
	
}
