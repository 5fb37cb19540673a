// The race's scenes and prefabs, as the Unity editor would have saved them, built as blank
// placeholders: each track's root scene, each piece's scene, the player's cycle, the race's
// screens and the trampoline level that restarts a track.
using UnityEngine;

public static class Race
{
	const float Voxel = 35;

	public static void Register(LCPublishData data)
	{
		GameObject track = Engine.MakePrefab(Track);
		BlackGuard hunter = Engine.MakePrefab(Hunter).GetComponent<BlackGuard>();
		CivilianTraffic civilian = Engine.MakePrefab(Civilian).GetComponent<CivilianTraffic>();
		foreach (PublishData.Player player in data.streamedPlayers)
		{
			string level = player.levels[0].scene.name;
			if (player.isGenerated)
				Engine.RegisterLevel(level, () => Piece(System.Array.Find(Scenes.Pieces, p => p.id == level), hunter, civilian));
			else
				Engine.RegisterLevel(level, () => Root(track));
		}
		Engine.RegisterLevel("LightCycleTrampoline", Trampoline);
	}

	// a track's manager with the race's screens and the player's cycle
	static GameObject Track()
	{
		GameObject track = new GameObject("Track");
		TrackMgr mgr = track.AddComponent<TrackMgr>();
		// the cycle waits at its start through the countdown: any rolling start carries it to the
		// first piece's collectable and on to pieces whose hunters meet a rider without control
		mgr.rollingStartThrottle = 0;
		mgr.loadingGuiPrefab = Scenes.Gui("loading", true, typeof(LoadingUI)).GetComponent<LoadingUI>();
		mgr.countDownGuiPrefab = Scenes.Gui("countdown", false);
		mgr.countDownGuiPrefab.depth = 5;
		AnimationFX pause = Scenes.Gui("pause", false, typeof(PauseUI));
		pause.depth = 5;
		mgr.hudGuiPrefab = Scenes.Gui("hud", false, typeof(HudUI));
		mgr.hudGuiPrefab.depth = 10;
		mgr.hudGuiPrefab.GetComponent<HudUI>().pauseGuiPrefab = pause.GetComponent<PauseUI>();
		PointsFX points = new GameObject("PointsFX").AddComponent<PointsFX>();
		mgr.winGuiPrefab = Results("win", points);
		mgr.demoWinGuiPrefab = Results("demoWin", points);
		mgr.loseGuiPrefab = Scenes.Gui("lose", false, typeof(LoseUI));
		mgr.loseGuiPrefab.depth = 5;
		mgr.bufferingGuiPrefab = Scenes.Gui("buffering", true);
		mgr.lapGuiPrefab = Scenes.Gui("lap", false, typeof(LapUI));
		mgr.goalGuiPrefab = Scenes.Gui("goal", false, typeof(GoalUI));
		mgr.localPlayerPrefab = Cycle(points);
		track.AddComponent<CivilianTrafficMgr>();
		track.AddComponent<CollectableSFX>().collectableSound = Scenes.Sound(track, "Collect", 0.5f);
		GameObject rain = Scenes.Child(track, "Rain", 0, 30, 0);
		rain.AddComponent<ParticleEmitter>();
		track.AddComponent<TurnOnRainFX>().rain = rain;
		PlayThunderSoundIntermittently thunder = track.AddComponent<PlayThunderSoundIntermittently>();
		thunder.thunderSound = Scenes.Sound(track, "Thunder", 3);
		thunder.timeInBetweenTries = 5;
		thunder.percentChangeOfActivation = 0.3f;
		return track;
	}

	static AnimationFX Results(string view, PointsFX points)
	{
		AnimationFX screen = Scenes.Gui(view, false, typeof(WinUI));
		screen.depth = 5;
		WinUI win = screen.GetComponent<WinUI>();
		win.pointsFX = points;
		win.secondsToCountUpBonus = 2;
		win.winSound = Scenes.Sound(screen.gameObject, "WinSound", 3);
		return screen;
	}

	// the main camera with its fade and its glow
	static GameObject Camera()
	{
		GameObject camera = Scenes.Child(null, "Main Camera", 0, 10, -20);
		camera.tag = "MainCamera";
		camera.AddComponent<UnityEngine.Camera>();
		camera.AddComponent<CameraFadeFX>();
		camera.AddComponent<HDGlowFX>();
		return camera;
	}

	// a track's root scene: its manager and the main camera
	static void Root(GameObject track)
	{
		Camera();
		GameObject mgr = (GameObject)Object.Instantiate(track);
		mgr.name = "Track";
		// the ground under the whole track, following the camera
		Scenes.Ground(-0.05f, 1000).AddComponent<TrackFloorFX>();
	}

	// a track piece's scene: its TrackMod with the piece's data, a floor box, walls on the sides
	// where the track does not go on, the player's start,
	// the pan-over's two camera spots, its items on the centre line and its lights, in the piece's
	// own metres
	static void Piece(TrackMod.Data data, BlackGuard hunter, CivilianTraffic civilian)
	{
		GameObject piece = new GameObject(data.id);
		TrackMod mod = piece.AddComponent<TrackMod>();
		mod.data = data.Clone();
		Vector3 exit = data.exitSide == VoxelAABB.Side.North ? Vector3.forward : data.exitSide == VoxelAABB.Side.West ? -Vector3.right : Vector3.right;
		Scenes.Child(piece, "Floor", Voxel / 2, -0.5f, Voxel / 2).AddComponent<BoxCollider>().size = new Vector3(Voxel, 1, Voxel);
		foreach (VoxelAABB.Side side in new[] { VoxelAABB.Side.West, VoxelAABB.Side.East, VoxelAABB.Side.North })
		{
			if (side == data.exitSide) continue;
			// thick and deep, so that a step at top speed can't carry a cycle through
			bool north = side == VoxelAABB.Side.North;
			GameObject wall = Scenes.Child(piece, side + "Wall", north ? Voxel / 2 : side == VoxelAABB.Side.West ? 2.5f : Voxel - 2.5f, 1, north ? Voxel - 2.5f : Voxel / 2);
			wall.AddComponent<BoxCollider>().size = north ? new Vector3(Voxel, 10, 5) : new Vector3(5, 10, Voxel);
		}
		mod.playerStartLocation = Scenes.Child(piece, "PlayerStart", Voxel / 2, 0.2f, 5).transform;
		mod.panOverStartLocation = Scenes.Child(piece, "PanOverStart", Voxel / 2, 25, -10).transform;
		mod.panOverStartLocation.localRotation = Quaternion.Euler(30, 0, 0);
		mod.panOverEndLocation = Scenes.Child(piece, "PanOverEnd", Voxel / 2, 8, Voxel).transform;

		RechargeTile recharge = Trigger(piece, "RechargeTile", 10, 12).AddComponent<RechargeTile>();
		recharge.energySound = Scenes.Sound(recharge.gameObject, "Energy", 1);
		// the finish, whose entry wins the race, holds no collectable
		if (data.id != "Finish")
		{
			// halfway along the centre line, which cuts the corner of a turn
			Vector3 middle = new Vector3(Voxel / 2, 0, Voxel / 2) + Voxel / 8 * (exit - Vector3.forward);
			GameObject control = Scenes.Child(piece, "CollectableControl", middle.x, 0, middle.z);
			CollectableControl respawn = control.AddComponent<CollectableControl>();
			respawn.respawnTime = 10;
			respawn.collectable = Trigger(control, "Collectable", 0, 2);
			respawn.collectable.transform.localPosition = new Vector3(0, 1, 0);
			Collectable collectable = respawn.collectable.AddComponent<Collectable>();
			// points on the scale the ranks are given by: millions
			collectable.pointsSimulation = 500000;
			collectable.pointsSurvival = 250000;
			respawn.collectable.AddComponent<MeshRenderer>();
			respawn.collectable.AddComponent<SpinFX>().speed = 90;
		}
		// the boost is just right of the centre line: a rider steers onto it
		BoostTile boost = Trigger(piece, "BoostTile", 28, 4).AddComponent<BoostTile>();
		boost.transform.localPosition = new Vector3(20.3f, 0.5f, 28);
		boost.boostSound = Scenes.Sound(boost.gameObject, "Boost", 1);

		SpawnBlackGuard hunters = Spawner(piece, "HunterSpawner", Voxel / 2).AddComponent<SpawnBlackGuard>();
		hunters.prefab = hunter;
		// the hunter appears just behind a player who has passed, in the next piece, beside the
		// player's trail and heading on
		Vector3 start = new Vector3(Voxel / 2, 0.3f, Voxel / 2) + (Voxel / 2 + 12.5f) * exit + 8.5f * Vector3.Cross(exit, Vector3.up);
		hunters.optionalAlternateSpawnPosition = Scenes.Child(piece, "HunterStart", start.x, start.y, start.z).transform;
		hunters.optionalAlternateSpawnPosition.localRotation = Quaternion.LookRotation(exit);
		hunters.spawnSound = Scenes.Sound(hunters.gameObject, "HunterSpawn", 1);
		hunters.onExitProbability = 0.5f;
		hunters.maxRibbonLength = 40;
		hunters.kmPerLengthIncrease = 1;
		hunters.kmPerCountIncrease = 1;
		SpawnCivilianTraffic traffic = Spawner(piece, "TrafficSpawner", 6).AddComponent<SpawnCivilianTraffic>();
		traffic.vehicleToSpawn = civilian;

		GameObject lights = Scenes.Child(piece, "Lights", 0, 0, 0);
		GameObject beacon = Scenes.Child(lights, "Beacon", 2, 6, 17.5f);
		beacon.AddComponent<MeshRenderer>();
		beacon.AddComponent<PulseFX>();
		Scenes.Child(lights, "Fan", 33, 10, 17.5f).AddComponent<Rotate>().speedFactor = 45;
		Scenes.Child(lights, "Lift", 33, 2, 5).AddComponent<PositionLerp>().changeInPosition = new Vector3(0, 6, 0);
		piece.AddComponent<ToggleOnPlayerEnterOrExit>().objectsToToggle = new[] { lights };
	}

	// a trigger the player's cycle touches, on the centre line
	static GameObject Trigger(GameObject parent, string name, float z, float size)
	{
		GameObject trigger = Scenes.Child(parent, name, Voxel / 2, 0.5f, z);
		trigger.tag = "PlayerTrigger";
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(size, 2, size);
		return trigger;
	}

	// a spawner's trigger in the middle of the piece, spawning at x across it
	static GameObject Spawner(GameObject parent, string name, float x)
	{
		GameObject spawner = Scenes.Child(parent, name, x, 0.5f, Voxel / 2);
		BoxCollider box = spawner.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4, 4, 4);
		return spawner;
	}

	// a hunter: a light cycle the game drives, with its trail and its whisker
	static GameObject Hunter()
	{
		GameObject hunter = new GameObject("Hunter");
		Wheels(hunter);
		// the drive closes mass × fixed step of the gap to its speed each step: all of it
		hunter.rigidbody.mass = 1 / Time.fixedDeltaTime;
		TrackSensor sensor = hunter.AddComponent<TrackSensor>();
		BlackGuard guard = hunter.AddComponent<BlackGuard>();
		hunter.GetComponent<Vehicle>().sampler = sensor;
		// it eases to its speed quickly enough to catch a rider at top speed from behind, and
		// wanders across the whole width of the track every few seconds
		guard.minAccel = 0.95f;
		guard.maxAccel = 0.99f;
		guard.perlinNoise = new Noise { frequency = 0.5f, amplitude = 1 };
		guard.whiskerOrigin = Scenes.Child(hunter, "Whisker", 0, 0.8f, 1.2f).transform;
		guard.whiskerDistance = 10;
		Trail(hunter.GetComponent<Ribbon>());
		Dress(hunter.AddComponent<CycleFX>());
		return hunter;
	}

	// a civilian vehicle that follows the flow
	static GameObject Civilian()
	{
		GameObject car = new GameObject("Civilian");
		Wheels(car);
		car.rigidbody.mass = 1 / Time.fixedDeltaTime;
		car.AddComponent<CivilianTraffic>();
		return car;
	}

	// a vehicle's body, box and two wheels
	static void Wheels(GameObject vehicle)
	{
		vehicle.AddComponent<Rigidbody>().drag = 0.5f;
		BoxCollider box = vehicle.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.9f, 0);
		box.size = new Vector3(0.6f, 1.2f, 2.2f);
		foreach (float z in new[] { 0.8f, -0.8f })
		{
			WheelCollider wheel = Scenes.Child(vehicle, z > 0 ? "FrontWheel" : "RearWheel", 0, 0.55f, z).AddComponent<WheelCollider>();
			wheel.radius = 0.35f;
			wheel.suspensionDistance = 0.2f;
		}
	}

	// a light cycle's trail: its material, its boxes and where it leaves the bike
	static void Trail(Ribbon ribbon)
	{
		GameObject cycle = ribbon.gameObject;
		ribbon.ribbonMaterial = Scenes.Asset<Material>("Ribbon");
		ribbon.breadcrumbMaterial = Scenes.Asset<PhysicMaterial>("Breadcrumb");
		ribbon.roots.top = Scenes.Child(cycle, "RibbonTop", 0, 1.2f, -1.1f).transform;
		ribbon.roots.topStart = Scenes.Child(cycle, "RibbonTopStart", 0, 1.2f, -0.9f).transform;
		ribbon.roots.topEnd = Scenes.Child(cycle, "RibbonTopEnd", 0, 1.2f, -1.3f).transform;
		ribbon.roots.bottom = Scenes.Child(cycle, "RibbonBottom", 0, 0.2f, -1.1f).transform;
		ribbon.roots.bottomStart = Scenes.Child(cycle, "RibbonBottomStart", 0, 0.2f, -0.9f).transform;
		ribbon.roots.bottomEnd = Scenes.Child(cycle, "RibbonBottomEnd", 0, 0.2f, -1.3f).transform;
	}

	// a light cycle's riders and derezzes
	static void Dress(CycleFX fx)
	{
		fx.playerPosePrefab = Scenes.Pose("PlayerPose", "lean", "boost", "falling", "landing");
		fx.femalePosePrefab = Scenes.Pose("FemalePose", "lean", "boost", "falling", "landing");
		fx.guardPosePrefab = Scenes.Pose("GuardPose", "lean", "boost", "falling", "landing");
		fx.playerDeresPrefab = Deres("PlayerDeres");
		fx.femaleDeresPrefab = Deres("FemaleDeres");
		fx.guardDeresPrefab = Deres("GuardDeres");
		fx.ribbonHitSound = Scenes.Sound(fx.gameObject, "RibbonHit", 0.5f);
	}

	// the player's light cycle
	static CycleInput Cycle(PointsFX points)
	{
		return Engine.MakePrefab(() => {
			GameObject cycle = new GameObject("LightCyclePlayer");
			Wheels(cycle);
			FlowFieldSensor sensor = cycle.AddComponent<FlowFieldSensor>();
			CycleInput input = cycle.AddComponent<CycleInput>();
			cycle.GetComponent<Vehicle>().sampler = sensor;
			CycleActuator actuator = cycle.GetComponent<CycleActuator>();
			actuator.engine.minTurn = 60;
			actuator.engine.maxTurn = 120;
			CycleStatus status = cycle.AddComponent<CycleStatus>();
			status.energyConsumptionPerSecond = 0.2f;
			status.blackGuardPointsSimulation = 150000;
			status.blackGuardPointsSurvival = 75000;
			status.cheerSound1 = Scenes.Sound(cycle, "Cheer", 2);
			BoxCollider neighborhood = Scenes.Child(cycle, "PlayerNeighborhood", 0, 0, 0).AddComponent<BoxCollider>();
			neighborhood.isTrigger = true;
			neighborhood.size = new Vector3(2 * Voxel, Voxel, 2 * Voxel);

			Ribbon trail = cycle.AddComponent<Ribbon>();
			Trail(trail);
			trail.ribbonMaterial = Scenes.PlayerGlow;

			GameObject cameras = Scenes.Child(cycle, "CameraLocationsContainer", 0, 0, 0);
			Scenes.Child(cameras, "CameraNearLocation", 0, 2, -5);
			Scenes.Child(cameras, "CameraFarLocation", 0, 3, -8);
			Scenes.Child(cameras, "CameraVeryFarLocation", 0, 6, -14);
			Scenes.Child(cycle, "CameraReverseLocation", 0, 2, 5).transform.localRotation = Quaternion.Euler(0, 180, 0);
			Scenes.Child(cycle, "CameraPanLocation", 0, 10, -20);

			CycleFX fx = cycle.AddComponent<CycleFX>();
			Dress(fx);
			GameObject sparks = new GameObject("RibbonSparks");
			Scenes.Child(sparks, "Sparks", 0, 0, 0).AddComponent<ParticleEmitter>();
			fx.ribbonSparksPrefab = sparks.transform;
			fx.ribbonSparksRoot = Scenes.Child(cycle, "RibbonSparksRoot", 0, 0.5f, -1).transform;
			fx.accentMaterial = new[] { Scenes.Asset<Material>("Accent") };

			CycleSFX sfx = cycle.AddComponent<CycleSFX>();
			sfx.accelerateSound = Scenes.Sound(cycle, "Accelerate", 6.9f);
			sfx.decelerateSound = Scenes.Sound(cycle, "Decelerate", 3);
			sfx.idleSound = Scenes.Sound(cycle, "Idle", 2);
			sfx.topSpeedSound = Scenes.Sound(cycle, "TopSpeed", 2);
			AudioSource engine = Scenes.Sound(cycle, "EngineLoop", 2);
			engine.loop = true;
			cycle.AddComponent<EngineLoopSFX>().engineSound = engine;
			CycleBoostFX boost = cycle.AddComponent<CycleBoostFX>();
			boost.vaporRoot = Scenes.Child(cycle, "VaporRoot", 0, 0.3f, -1).transform;
			Scenes.Child(boost.vaporRoot.gameObject, "VaporLeft", -0.2f, 0, 0);
			Scenes.Child(boost.vaporRoot.gameObject, "VaporRight", 0.2f, 0, 0);
			boost.vaporPrefab = new GameObject("Vapor").AddComponent<TrailRenderer>();
			CycleCollectableFX collect = cycle.AddComponent<CycleCollectableFX>();
			collect.root = cycle.transform;
			collect.emitterPrefab = new GameObject("CollectSparkle").AddComponent<ParticleEmitter>();
			cycle.AddComponent<CycleJumpFX>().sound = Scenes.Sound(cycle, "Jump", 1);
			CyclePointsFX pointsFX = cycle.AddComponent<CyclePointsFX>();
			pointsFX.pointsFX = points;
			pointsFX.playerCycle = cycle.transform;
			CycleRechargeTileFX recharge = cycle.AddComponent<CycleRechargeTileFX>();
			recharge.root = cycle.transform;
			recharge.emitterPrefab = new GameObject("RechargeSparkle").AddComponent<ParticleEmitter>();
			return cycle;
		}).GetComponent<CycleInput>();
	}

	// a derez: the rider's pose falling apart and the explosion
	public static GameObject Deres(string name)
	{
		GameObject deres = new GameObject(name);
		DeresFX fx = deres.AddComponent<DeresFX>();
		fx.autoDestroy = true;
		Animation pose = Scenes.Pose("pose", "death");
		pose.transform.parent = deres.transform;
		fx.body = pose.transform;
		GameObject detonator = Scenes.Child(deres, "Detonator-Simple", 0, 0.5f, 0);
		detonator.AddComponent<Detonator>();
		detonator.AddComponent<WaitAndDestroy>().seconds = 2;
		return deres;
	}

	// the level a restart passes through: a camera pan while the track is let go of
	static void Trampoline()
	{
		new GameObject("Trampoline").AddComponent<Trampoline>();
		Scenes.Child(null, "CamStart", 0, 10, -20);
		Scenes.Child(null, "CamEnd", 0, 5, 10);
		GameObject camera = Camera();
		CameraPan pan = camera.AddComponent<CameraPan>();
		pan.panOverSeconds = 3;
		pan.fadeInTime = 0.5f;
		pan.fadeOutTime = 0.5f;
		GameObject cycle = new GameObject("LightCycle");
		cycle.AddComponent<Rigidbody>().isKinematic = true;
		cycle.AddComponent<NudgeOnStart>();
	}
}
