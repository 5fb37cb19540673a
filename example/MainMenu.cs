// The LightCycleMainMenu level and the menu's prefabs and model bundles, as the Unity editor would
// have saved them, built as blank placeholders.
using UnityEngine;

public static class MainMenu
{
	public const string Level = "LightCycleMainMenu";
	public static void Register()
	{
		AnimationFX title = Scenes.Gui("title", true, typeof(ClickTest));
		AnimationFX demoTitle = Scenes.Gui("demoTitle", true, typeof(ClickTest));
		AnimationFX genderColor = Scenes.Gui("genderColor", false, typeof(GenderUI));
		GenderUI gender = genderColor.GetComponent<GenderUI>();
		gender.frameSteps = new float[] { 1, 2, 3 };
		gender.frameStart = 1;
		// The full track screen gets five track buttons and the demo screen one; see Tracks for
		// how each count sizes its arrays.
		AnimationFX track = Tracks("track", 5), demoTrack = Tracks("demoTrack", 1);
		AnimationFX mode = Scenes.Gui("mode", false), instructions = Scenes.Gui("instructions", false);
		AnimationFX enterCode = Scenes.Gui("enterCode", false, typeof(EnterCodeUI));
		enterCode.depth = 5;
		AnimationFX quality = Scenes.Gui("qualitySettings", false, typeof(QualitySettingsUI));
		quality.depth = 5;
		quality.GetComponent<QualitySettingsUI>().frameSteps = new float[] { 1, 2, 3 };
		quality.GetComponent<QualitySettingsUI>().frameStart = 0.5f;
		AnimationFX buffering = Scenes.Gui("buffering", true);
		LoadingUI loading = Scenes.Gui("loading", true, typeof(LoadingUI)).GetComponent<LoadingUI>();
		// The menu's bike is a prefab of a pose with only the lean and landing clips; the
		// Animation on its root is what Build hands to MainMenuFX.
		Animation lightCycle = Engine.MakePrefab(() => Scenes.Pose("LightCycle", "lean", "landing").gameObject).animation;
		// Runs on each load of the level: Build creates a fresh scene, and the returned MainMenuUI
		// gets the screen prefabs made once above, so every load shares the same prefab objects.
		Engine.RegisterLevel(Level, () => {
			MainMenuUI ui = Build(lightCycle);
			ui.titleGuiPrefab = title;
			ui.demoTitleGuiPrefab = demoTitle;
			ui.genderColorGuiPrefab = genderColor;
			ui.trackGuiPrefab = track;
			ui.demoTrackGuiPrefab = demoTrack;
			ui.modeGuiPrefab = mode;
			ui.instructionsGuiPrefab = instructions;
			ui.enterCodeGuiPrefab = enterCode;
			ui.qualitysettingsGuiPrefab = quality;
			ui.bufferingGuiPrefab = buffering;
			ui.loadingGuiPrefab = loading;
		});
		// Each bundle name maps to a factory, so every request builds a new bundle around its own
		// prefab of that model's pose.
		Engine.RegisterAssetBundle("femaleCycle-mainMenu", () => Bundle("femaleCycle"));
		Engine.RegisterAssetBundle("blackGuard-mainMenu", () => Bundle("blackGuard"));
	}

	// the track screen: a button a track of the page, its image once the track is open
	static AnimationFX Tracks(string view, int count)
	{
		AnimationFX screen = Scenes.Gui(view, false, typeof(TrackUI));
		TrackUI ui = screen.GetComponent<TrackUI>();
		ui.unlockedTrackImages = new Texture2D[count];
		ui.frameSteps = new float[count];
		// Images and frame steps share index i: for count 5 the images are Btn_Track1 to
		// Btn_Track5 and the steps 0.2, 0.4, 0.6, 0.8 and 1.0; for count 1 only Btn_Track1 at 0.2.
		for (int i = 0; i < count; ++i)
		{
			ui.unlockedTrackImages[i] = Scenes.Asset<Texture2D>("Btn_Track" + (i + 1));
			ui.frameSteps[i] = 0.2f * (i + 1);
		}
		ui.lockedTrackImage = Scenes.Asset<Texture2D>("TrackLocked");
		ui.lockedSecretTrackImage = Scenes.Asset<Texture2D>("TrackSecretLocked");
		ui.alternativeFont = Scenes.Asset<Font>("SmallFont");
		ui.alternativeFontSize = 12;
		return screen;
	}

	static AssetBundle Bundle(string model)
	{
		AssetBundle bundle = new AssetBundle();
		bundle.mainAsset = Engine.MakePrefab(() => Scenes.Pose(model, "lean", "landing").gameObject);
		// The main asset is also put in the asset list, so it can be found either way.
		bundle.assets.Add(bundle.mainAsset);
		return bundle;
	}

	// the bike that rezzes in on the first start, moved along the intro path
	static GameObject BikeRes(Transform[] path)
	{
		GameObject bikeRes = new GameObject("BikeRes");
		BikeResFX fx = bikeRes.AddComponent<BikeResFX>();
		// The bike follows the two points Build passes: IntroPathStart at x = -12, then the menu's
		// own origin.
		bikeRes.AddComponent<PathFX>().points = path;
		fx.anim = bikeRes.AddComponent<Animation>();
		// Clip lengths in seconds: the whole rez takes 2.6, the bike's forming 1.25 and the
		// particle burst 0.4, with a 2.5-second rez sound on Sfx.
		fx.anim.AddClip("rez", 2.6f);
		fx.bike = Scenes.Child(bikeRes, "Bike", 0, 0, 0);
		fx.bike.AddComponent<Animation>().AddClip("form", 1.25f);
		fx.meshBike = Mesh(fx.bike, "MeshBike");
		fx.meshCore = Mesh(fx.bike, "MeshCore");
		fx.meshRings = Mesh(fx.bike, "MeshRings");
		fx.grpParticle = Scenes.Child(bikeRes, "GrpParticle", 0, 0, 0);
		fx.grpParticle.AddComponent<Animation>().AddClip("animParticle", 0.4f);
		fx.particle = Scenes.Child(fx.grpParticle, "Particle", 0, 0, 0);
		fx.particle.AddComponent<ParticleEmitter>();
		fx.particlePolys = Scenes.Child(fx.grpParticle, "ParticlePolys", 0, 0, 0);
		fx.particlePolys.AddComponent<ParticleEmitter>();
		fx.sfx = Scenes.Child(bikeRes, "Sfx", 0, 0, 0).transform;
		fx.sfx.gameObject.AddComponent<AudioSource>().clip = Scenes.Clip("BikeRez", 2.5f);
		return bikeRes;
	}

	/// <summary>
	/// A named child at the parent's origin carrying a skinned mesh renderer, used for the bike's
	/// three parts.
	/// </summary>
	static GameObject Mesh(GameObject parent, string name)
	{
		GameObject mesh = Scenes.Child(parent, name, 0, 0, 0);
		mesh.AddComponent<SkinnedMeshRenderer>();
		return mesh;
	}

	static MainMenuUI Build(Animation lightCycle)
	{
		GameObject cameraRoot = Scenes.Child(null, "CameraRoot", 4, 1.5f, -7);
		// The root sits at (4, 1.5, -7), and adding the look direction (-4, -1, 7) lands on (0,
		// 0.5, 0), so the camera faces the menu's origin from front right, a little above.
		cameraRoot.transform.rotation = Quaternion.LookRotation(new Vector3(-4, -1, 7));
		GameObject camera = Scenes.Child(cameraRoot, "Main Camera", 0, 0, 0);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<HDGlowFX>();
		camera.AddComponent<NoiseFX>().noise = new Noise { frequency = 0.5f, amplitude = 0.05f };
		GameObject sideview = Scenes.Child(null, "SideviewLocation", 0, 1, -6);
		GameObject cameraIntro = Scenes.Child(null, "CameraIntro", -6, 3, -10);
		Animation cameraTrack = cameraIntro.AddComponent<Animation>();
		cameraTrack.AddClip("MainMenuCameraTrack", 3);

		GameObject ground = Scenes.Ground(0, 10);
		// The ground plane is 10 wide and is then scaled by 10 in x and z, giving 100 across.
		ground.transform.localScale = new Vector3(10, 1, 10);

		GameObject menu = Scenes.Child(null, "MainMenu", 0, 0, 0);
		MainMenuFX fx = menu.AddComponent<MainMenuFX>();
		fx.lightCyclePrefab = lightCycle;
		// The array is captured by the prefab factory below, so each bike instance shares these
		// two transforms of the scene.
		Transform[] path = { Scenes.Child(null, "IntroPathStart", -12, 0, 0).transform, menu.transform };
		fx.bikeResPrefab = Engine.MakePrefab(() => BikeRes(path));
		fx.cameraIntroAnimation = cameraTrack;
		fx.ground = ground.transform;
		fx.sideviewLocation = sideview.transform;
		fx.cameraRoot = cameraRoot.transform;
		fx.cameraNoiseX = new Noise { frequency = 0.3f, amplitude = 0.05f };
		fx.cameraNoiseY = new Noise { frequency = 0.4f, amplitude = 0.03f };
		MainMenuUI ui = menu.AddComponent<MainMenuUI>();
		AnimationFX view = menu.GetComponent<AnimationFX>();
		// The view loads from the same views folder that Scenes.Gui reads the screens from,
		// without a copy of its own.
		view.data = (AnimationData)Resources.Load("views/mainMenu", typeof(AnimationData));
		view.depth = 20;
		ui.audioSourceForUISounds = menu.AddComponent<AudioSource>();

		Ribbon ribbon = menu.AddComponent<Ribbon>();
		ribbon.ribbonMaterial = Scenes.PlayerGlow;
		// The ribbon roots stand 0.3 either side of x = -0.9, at a top height of 0.5 and a bottom
		// height of 0.1, on the left of the menu origin.
		ribbon.roots.top = Scenes.Child(menu, "RibbonTop", -0.9f, 0.5f, 0).transform;
		ribbon.roots.topStart = Scenes.Child(menu, "RibbonTopStart", -0.6f, 0.5f, 0).transform;
		ribbon.roots.topEnd = Scenes.Child(menu, "RibbonTopEnd", -1.2f, 0.5f, 0).transform;
		ribbon.roots.bottom = Scenes.Child(menu, "RibbonBottom", -0.9f, 0.1f, 0).transform;
		ribbon.roots.bottomStart = Scenes.Child(menu, "RibbonBottomStart", -0.6f, 0.1f, 0).transform;
		ribbon.roots.bottomEnd = Scenes.Child(menu, "RibbonBottomEnd", -1.2f, 0.1f, 0).transform;

		LoopMultipleMusicTracksInRandomOrder music = menu.AddComponent<LoopMultipleMusicTracksInRandomOrder>();
		music.enabled = false;
		music.musicTracks = new AudioSource[2];
		for (int i = 0; i < music.musicTracks.Length; ++i)
		{
			music.musicTracks[i] = Scenes.Child(menu, "Music" + (i + 1), 0, 0, 0).AddComponent<AudioSource>();
			// Clip lengths fall by 20 seconds a track: Music1 is 90 seconds long and Music2 is 70.
			music.musicTracks[i].clip = Scenes.Clip("MenuMusic" + (i + 1), 90 - 20 * i);
		}
		// The MainMenuUI is returned so the level factory can fill in its screen prefabs.
		return ui;
	}
}
