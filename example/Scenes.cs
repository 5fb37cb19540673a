// The game's scenes and prefabs as the Unity editor would have saved them, built as blank
// placeholders (no art): the first scene with the persistent managers and the publish data.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public const string First = "Bootstrap";

	// a placeholder asset: a scene, a clip or a material named as the editor named it
	public static T Asset<T>(string name) where T : Object, new()
	{
		T asset = new T();
		asset.name = name;
		return asset;
	}

	// a clip of that length in seconds
	public static AudioClip Clip(string name, float length)
	{
		AudioClip clip = Asset<AudioClip>(name);
		clip.length = length;
		return clip;
	}

	// the ground under a scene: a plane of that width with the floor's mirror
	public static GameObject Ground(float y, float width)
	{
		GameObject ground = Child(null, "Ground", 0, y, 0);
		ground.AddComponent<MeshRenderer>().sharedMaterial = Asset<Material>("Ground");
		ground.AddComponent<MeshFilter>().sharedMesh = Asset<Mesh>("Plane");
		ground.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(Vector3.zero, new Vector3(width, 0, width));
		ground.AddComponent<HDReflectionFX>().fallbackMaterial = Asset<Material>("GroundFallback");
		return ground;
	}

	// a sound on its own object under a parent
	public static AudioSource Sound(GameObject parent, string clip, float length)
	{
		AudioSource source = Child(parent, clip, 0, 0, 0).AddComponent<AudioSource>();
		source.clip = Clip(clip, length);
		return source;
	}

	// an object at a local position under a parent, or at the root for none
	public static GameObject Child(GameObject parent, string name, float x, float y, float z)
	{
		GameObject child = new GameObject(name);
		if (parent) child.transform.parent = parent.transform;
		child.transform.localPosition = new Vector3(x, y, z);
		return child;
	}

	// a light cycle's rider and bike: its animation clips and the bones the scripts look up
	public static Animation Pose(string name, params string[] clips)
	{
		const string Rig = "tl_r_v_m_lightBikeStandard:";
		GameObject pose = new GameObject(name);
		Animation animation = pose.AddComponent<Animation>();
		foreach (string clip in clips) animation.AddClip(clip, 1);
		GameObject root = Child(pose, Rig + "dx_c_root", 0, 0, 0);
		Child(root, Rig + "def_main", 0, 0.4f, 0);
		Child(root, Rig + "def_c_wheelFront", 0, 0.35f, 0.8f);
		Child(root, Rig + "def_c_wheelRear", 0, 0.35f, -0.8f);
		GameObject spine = Child(Child(Child(root, Rig + "def_c_spineA", 0, 0.8f, 0), Rig + "def_c_spineC", 0, 0.2f, 0), Rig + "def_c_spineD", 0, 0.2f, 0);
		Child(spine, Rig + "def_c_neckA", 0, 0.2f, 0);
		return animation;
	}

	// a GUI screen prefab: AnimationFX playing its own copy of its view from data/views (looping,
	// or stopping at its end where a script waits for that), with the screen's scripts
	public static AnimationFX Gui(string view, bool loop, params System.Type[] scripts)
	{
		return Engine.MakePrefab(() => {
			GameObject screen = new GameObject(view);
			AnimationFX fx = screen.AddComponent<AnimationFX>();
			fx.data = (AnimationData)Resources.Load("views/" + view, typeof(AnimationData));
			fx.instanceData = true;
			fx.loop = loop;
			foreach (System.Type script in scripts) screen.AddComponent(script);
			return screen;
		}).GetComponent<AnimationFX>();
	}

	// the glow the player's own cycle renders with: its trail in the race and the menu bike's
	public static Material PlayerGlow;

	public static void Register(bool demo)
	{
		PlayerGlow = Asset<Material>("PlayerGlow");
		LCPublishData data = PublishData(demo);
		MainMenu.Register();
		Race.Register(data);
		Engine.RegisterLevel(First, () => Managers(data));
		// every streamed player is a file the game downloads; the common bundle holds the music
		foreach (PublishData.Player player in data.streamedPlayers)
			Engine.RegisterAssetBundle(player.path, () => new AssetBundle());
		Engine.RegisterAssetBundle("common.assetBundle", () => {
			AssetBundle common = new AssetBundle();
			foreach (LCPublishData.Track t in AllTracks(data)) common.assets.Add(Asset<AudioClip>(t.music.name));
			return common;
		});
	}

	static IEnumerable<LCPublishData.Track> AllTracks(LCPublishData data)
	{
		foreach (LCPublishData.Track t in data.tracks) yield return t;
		foreach (LCPublishData.Track t in data.survivalTracks) yield return t;
		foreach (LCPublishData.Track t in data.arenaTracks) yield return t;
	}

	// the track pieces: a straight, a left and a right turn, one voxel each, and the straight that
	// ends an ordinary track
	static TrackMod.Data Piece(string id, VoxelAABB.Side exitSide, int exitPosition)
	{
		return new TrackMod.Data { id = id, type = TrackMod.Type.Urban, exitSide = exitSide, exitPosition = exitPosition };
	}

	public static readonly TrackMod.Data[] Pieces = {
		Piece("Straight", VoxelAABB.Side.North, 0),
		Piece("Left", VoxelAABB.Side.West, 0),
		Piece("Right", VoxelAABB.Side.East, 1),
		Piece("Finish", VoxelAABB.Side.North, 0),
	};

	// the tracks: five pairs, or a single ordinary track in the demo
	public static LCPublishData PublishData(bool demo)
	{
		Dictionary<string, Object> scenes = new Dictionary<string, Object>();
		foreach (TrackMod.Data piece in Pieces) scenes[piece.id] = Asset<Object>(piece.id);
		System.Func<string, List<Object>> run = ids => new List<string>(ids.Split(' ')).ConvertAll(id => scenes[id]);

		LCPublishData data = ScriptableObject.CreateInstance(typeof(LCPublishData)) as LCPublishData;
		data.name = "PublishData";
		data.tracks.Add(Track<LCPublishData.Track>("UrbanEasy", 1, "", "", run(string.Join(" ", System.Linq.Enumerable.Repeat("Straight", 15)) + " Finish")));
		if (!demo)
		{
			data.tracks.Add(Track<LCPublishData.Track>("UrbanMed", 2, "UrbanEasy", "", run("Straight Right Left Straight Left Right Straight Finish")));
			data.tracks.Add(Track<LCPublishData.Track>("UrbanHard", 3, "UrbanMed", "", run("Straight Left Right Left Right Straight Left Straight Right Finish")));
			LCPublishData.Track secret = Track<LCPublishData.Track>("UrbanSecret", 5, "", "", run("Straight Right Left Straight Left Right Finish"));
			secret.unlockedByDefault = false;
			data.tracks.Add(secret);
			foreach (string sim in new[] { "UrbanEasy", "UrbanMed", "UrbanHard" })
			{
				LCPublishData.SurvivalTrack survival = Track<LCPublishData.SurvivalTrack>(sim + "Survival", data.tracks.Find(t => t.id == sim).levelId, sim, sim, run("Straight Straight Straight Straight"));
				survival.lazyMods = run("Straight Left Right");
				survival.minimumConcurrent = 5;
				survival.maximumConcurrent = 8;
				survival.bufferingComplete = 6;
				data.survivalTracks.Add(survival);
			}
			LCPublishData.ArenaTrack arena = Track<LCPublishData.ArenaTrack>("Arena", 4, "UrbanHard", "", run("Left Left Left Left"));
			LCPublishData.ArenaTrack arenaSurvival = Track<LCPublishData.ArenaTrack>("ArenaSurvival", 4, "Arena", "Arena", run("Left Left Left Left"));
			arenaSurvival.numLaps = 0;
			data.arenaTracks.Add(arena);
			data.arenaTracks.Add(arenaSurvival);
		}
		// each track's root scene streams in its own player file
		foreach (LCPublishData.Track t in AllTracks(data))
		{
			PublishData.Level level = new PublishData.Level { scene = t.rootScene };
			data.streamedPlayers.Add(new PublishData.Player { path = t.id + ".unity3d", priority = ThreadPriority.Normal, levels = new List<PublishData.Level> { level } });
		}
		data.RegenerateProducts();
		return data;
	}

	static T Track<T>(string id, int levelId, string unlockedBy, string siblingOf, List<Object> mods) where T : LCPublishData.Track, new()
	{
		T track = new T();
		track.id = id;
		track.levelId = levelId;
		track.orderId = levelId;
		track.unlockedBy = unlockedBy;
		track.survivalSiblingOf = siblingOf;
		track.unlockedByDefault = unlockedBy.Length == 0 && !id.Contains("Secret");
		track.music = Asset<AudioClip>("Music" + id);
		track.rootScene = Asset<Object>(id);
		track.mods = mods;
		return track;
	}

	// LCGame's lists as the editor computed and saved them from the publish data
	public static void ComputeGameData(LCGame game, LCPublishData data)
	{
		game.ComputeGameData(data);
		game.cachedModData = new TrackMod.Data[game.mods.Count];
		for (int i = 0; i < game.mods.Count; ++i)
			game.mods[i].data = game.cachedModData[i] = System.Array.Find(Pieces, p => p.id == game.mods[i].id).Clone();
	}

	// the first scene: one persistent object holding every manager and the portal's wrapper
	public static GameObject Managers(LCPublishData data)
	{
		GameObject root = new GameObject("LCGame");
		LCGame game = root.AddComponent<LCGame>();
		ResourceMgr resources = root.GetComponent<ResourceMgr>();
		resources.publishData = data;
		ComputeGameData(game, (LCPublishData)resources.publishData);
		// the win bonus on the scale the ranks are given by: a quick clean race that gathers all
		// fifteen collectables of a track reaches the top
		game.simulationPointsMax = 2000000;
		game.survivalPointsMax = 2000000;
		root.AddComponent<LocalizationMgr>();
		root.AddComponent<UnlockMgr>().trackUnlockedGuiPrefab = Gui("trackUnlocked", false, typeof(UnlockUI));
		CustomizationMgr custom = root.AddComponent<CustomizationMgr>();
		custom.palette = new[] { new Color(0, 0.8f, 0.8f, 1), new Color(0.2f, 1, 0.2f, 1), new Color(0.2f, 0.4f, 1, 1) };
		custom.blackGuardColor = new Color(1, 0.4f, 0, 1);
		custom.secretColor = new Color(1, 0.85f, 0.2f, 1);
		custom.playerMaterials = new[] { PlayerGlow };
		custom.grounds = new[] { Asset<Material>("Ground") };
		root.AddComponent<AchievementMgr>();
		root.AddComponent<CyteraMgr>();
		game.confirmGUIPrefab = Gui("confirm", false, typeof(ConfirmUI)).GetComponent<ConfirmUI>();
		game.confirmGUIPrefab.GetComponent<AnimationFX>().depth = 1;
		root.AddComponent<Jukebox>();
		root.AddComponent<Bootstrap>();
		root.AddComponent<MinigameAPIWrapper>();
		return root;
	}
}
