using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

//
// The "main" class that defines the entire game universe.
// Lists all of the mods and the tracks, defining a tree
// structure that we analyze to determine legal configurations,
// unlocks, and progressive series.
//
// Also, this class is responsible for transitions between
// the track menu and the game level and back.
//

[RequireComponent(typeof(ResourceMgr))]
public class LCGame : MonoBehaviour
{
  // lists (immutable) of the entities defined in the editor
  public List<Mod> mods;
  public List<Track> ordinaryTracks;
  public List<SurvivalTrack> survivalTracks;
  public List<ArenaTrack> arenaTracks;

  // caches the mods defined in the game data
  public TrackMod.Data[] cachedModData;

  /// <summary>
  /// This class specifies the game data for a single generic mod.
  /// </summary>
  [Serializable]
  public class Mod
  {
    // the unique id of the mod, which typically corresponds to a level file
    public String id;

    // extra data associated with the mod object
    public TrackMod.Data data;

    // reference to the object's level resource
    internal LevelResource resource;
  }

  /// <summary>
  /// This class specifies the game data for a single ordinary track.
  /// </summary>
  [Serializable]
  public class Track
  {
    // the unique id of the track, which typically corresponds to a level file
    public String id;

    // determines if a specialized track has background music
    public bool hasMusic;

    // the name of the track's music clip to play as background music
    public String musicId;

    // the (enumerable, unique) id of the track level; determines track menu ordering
    public int levelId;

    // the order in which the track was created; determines ordering when enumerated
    // ids are the same, and also determines sibling order of "out of order" releases
    public int orderId;

    // the name of the level that defines this track
    public String rootScene;

    // list of (names of) tracks that this track unlocks
    public List<String> unlocks;

    // determines if this track has a survival sibling
    public bool isSurvivalSibling;

    // the id of the corresponding survival sibling, if one exists
    public String survivalSibling;

    // list of indices of mods that this track actually references
    public List<int> bootstrapMods;

    // determines if this track id is unlocked by default or via an awards ceremony
    public bool isUnlocked;

    // handy properties

    // the id of the partner survival track object, if one exists
    public bool HasSurvivalSibling { get { return survivalSibling.Length > 0; } }

    // determines if the track is ordinary (timed lap race)
    public bool IsOrdinary { get { return !IsSurvival && !IsArena; } }

    // determines if the track is a special survival-only track
    public bool IsSurvival { get { return this is SurvivalTrack; } }

    // determines if the track is a special arena-only track
    public bool IsArena { get { return this is ArenaTrack; } }

    // determines if the track qualifies as a timed simulation race
    public bool IsSimulation
    {
      // An arena track counts as a timed race only when it has at least one lap; every ordinary
      // track does, and every survival track never does.
      get { return IsArena ? (this as ArenaTrack).lapCount > 0 : !IsSurvival; }
    }

    // is this track a secret?
    public bool IsSecret { get { return id.ToLower().Contains("secret"); } }

    // iterate the bootstrap mods
    public IEnumerable<Mod> BootstrapMods
    {
      get
      {
        // Each entry in bootstrapMods is an index into the global mods list, so that list must
        // keep the order it had when ComputeGameData built the indices.
        List<Mod> mods = LCGame.Inst.mods;
        for (int i = 0; i < bootstrapMods.Count; ++i)
          yield return mods[bootstrapMods[i]];
      }
    }

    // accessor for the mods associated with this track
    public Set<Mod> ModSet
    {
      get
      {
        // retrieve list of all mods
        List<Mod> mods = LCGame.Inst.mods;

        // create a list to hold the customized specialized track mods
        Set<Mod> trackMods = new Set<Mod>();

        // populate the list of ordinary mods
        foreach (int modIdx in bootstrapMods)
          trackMods.Add(mods[modIdx]);

        // populate the list of lazy mods for survival tracks
        SurvivalTrack survivalTrack = this as SurvivalTrack;
        // For a survival track, lazyMods already contains every bootstrap mod (see
        // ComputeGameData), and the set keeps each mod only once.
        if (survivalTrack != null)
          foreach (int modIdx in survivalTrack.lazyMods)
            trackMods.Add(mods[modIdx]);

        // return the completed set
        return trackMods;
      }
    }
  }

  /// <summary>
  /// Specifies game data for a single survival track.
  /// </summary>
  [Serializable]
  public class SurvivalTrack : Track
  {
    // list of indices of lazy (streamed in-situ) mods for a survival track
    public List<int> lazyMods;

    // expected survival track loading parameters
    public int minimumConcurrent, maximumConcurrent, bufferingComplete;
  }

  /// <summary>
  /// Specifies game data for a special arena track.
  /// </summary>
  [Serializable]
  public class ArenaTrack : Track
  {
    // number of tron laps that this arena track will simulate; responsible
    // for signaling that a particular arena track is a simulation race
    public int lapCount;
  }

  //
  // BEGIN: THE GLOBAL DICTIONARIES
  //

  // some publicly available "perpetual" object dictionaries
  public Dictionary<String, String> Attribs { get { return mAttribRegistry; } }

  //
  // BEGIN: CONVENIENCE PROPERTIES / STUFF
  //

  // Dumb singleton implementation.
  public static LCGame Inst { get { return cInst; } }

  // the total number of available tracks
  public int TrackCount
  {
    // This gives the initial capacity of the track registry, so each of the three lists has to be
    // counted.
    get { return ordinaryTracks.Count + survivalTracks.Count + arenaTracks.Count; }
  }

  // determine if this is the demo version of the game
  public bool IsDemo { get { return ordinaryTracks.Count == 1; } }

  // determine if the instructions panel should be visible
  public bool ShowInstructions { get { return mShowInstructions; } }

  // enumerate all of the tracks
  public IEnumerable<Track> AllTracks
  {
    get
    {
      foreach (Track t in ordinaryTracks) yield return t;
      foreach (Track t in survivalTracks) yield return t;
      foreach (Track t in arenaTracks) yield return t;
    }
  }

  // enumerate all of the survival tracks
  public IEnumerable<Track> AllSurvivalTracks
  {
    get
    {
      foreach (Track t in survivalTracks) yield return t;
      // An arena track with zero laps is not a timed race, so it is listed with the survival
      // tracks; arena tracks with one or more laps are skipped.
      foreach (ArenaTrack t in arenaTracks) if (t.lapCount == 0) yield return t;
    }
  }

  // Pseudo-hardware primitives to access the current track context.
  public Track CurrTrack { get { return mCurrentTrack; } }

  // Determine whether or not survival mode is in progress.
  public bool SurvivalMode
  {
    // This is true for survival tracks and for zero-lap arena tracks. It is false when no track
    // has been loaded.
    get { return (mCurrentTrack != null) && !mCurrentTrack.IsSimulation; }
  }

  //
  // BEGIN: PUBLIC METHODS
  //

  // Finds a mod by id.
  public Mod FindMod(String id)
  {
    // This throws KeyNotFoundException for an unknown id, while FindTrack returns null instead.
    return mModRegistry[id];
  }

  // Finds a track by id.
  public Track FindTrack(String id)
  {
    // An unknown id returns null here. A null id also throws inside the indexer and ends up as
    // null.
    try { return mTrackRegistry[id]; } catch { return null; }
  }

  // Finds a level of survival mode.
  public SurvivalTrack FindSurvivalTrack(int id)
  {
    foreach (var track in survivalTracks)
      if (track.levelId == id)
        return track;
    // This returns the first survival track with a matching levelId, or null; arena tracks are not
    // searched.
    return null;
  }

  // Progress to the specified level.
  public void LoadTrack(String id)
  {
    // Sanity check the specified identifier,
    // it might not actually exist.
    if (mTrackRegistry.ContainsKey(id))
    {
      // Set the current track information to
      // reflect the requested track.
      mCurrentTrack = mTrackRegistry[id];

      // Start loading the game.
      StartCoroutine(DoLoadTrack());
    }
  }

  // External control of the instructions panel visibility.
  public void InstructionsVisible(bool showing)
  {
    mShowInstructions = showing;
  }

  // Go back to the track selection menu
  public void ReturnToTrackMenu(bool success, int score, int extra)
  {
    // Set the last state of the main menu to be the menu.
    Attribs["MainMenuState"] = "track";

    // Return to the main menu.
    StartCoroutine(DoReturnToMainMenu());
  }

  // Restarts the current track that the user is at.
  public void RestartTrack()
  {
    // Restart the game with default arguments
    RestartTrack(false, 0, 0);

    // Reset the ephemeral achievements
    AchievementMgr.Inst.Reset();
  }

  // Restart current track, preserving previous victory state; used by demo mode.
  public void RestartTrack(bool success, int score, int extra)
  {
    // Start restarting the track.
    StartCoroutine(DoRestartTrack());
  }

  // Save game through the persistent data platform interface
  public void Save()
  {
    if (!IsDemo)
    {
      // The saved data is a JSON object with the keys v, cm, am and um; FromJson reads the same
      // keys back.
      string data = ToJson;

      Debug.Log(data);

      // no, it really isn't much of a warning, it's just a design-by-contract check; when it fails, it's a good indication of legacy behavior skew
      if (data.Length > 100)
        Debug.LogWarning("JSON Length Overflow (max 100): " + data.Length);

      if (CyteraMgr.Inst.HaveAPI)
      {
        // A failed store only reaches the empty callback, so the error is dropped and progress is
        // not retried.
        CyteraMgr.Inst.API.dataStorageService.storeData(data, delegate(string err) { });
      }
    }
  }

  // Populate global state with deserialized game data
  public void FromJson(string data)
  {
    var hash = (Hashtable)JSON.JsonDecode(data);
    UnlockMgr.Inst.FromJson((ArrayList)hash[UnlockMgr.JsonKey]);

    // The JSON decoder gives every number back as a double, so it is cast to double first and only
    // then converted to int.
    double cm = (double)hash[CustomizationMgr.JsonKey];
    CustomizationMgr.Inst.FromMask(Convert.ToInt32(cm));

    double am = (double)hash[AchievementMgr.JsonKey];
    AchievementMgr.Inst.FromMask(Convert.ToInt32(am));
  }
  public string ToJson
  {
    get
    {
      var hash = new Hashtable();
      // The format version is written out here but FromJson never reads it.
      hash["v"] = 1;
      hash[CustomizationMgr.JsonKey] = CustomizationMgr.Inst.ToMask;
      hash[AchievementMgr.JsonKey] = AchievementMgr.Inst.ToMask;
      hash[UnlockMgr.JsonKey] = UnlockMgr.Inst.ToJson();

      return JSON.JsonEncode(hash);
    }
  }

  //
  // END: PUBLIC METHODS
  //

  //
  // BEGIN: UNITY HOOKS
  //

  private void OnEnable()
  {
    // The singleton is assigned when the component is enabled, so Inst is null until this object
    // has been enabled.
    cInst = this;
  }

  void OnResourcesReady()
  {
    // don't destroy the game object, so that if we're running in Debug mode, we can reload the inspector data when we're jumping between levels
    DontDestroyOnLoad(gameObject);
    // Unity moves a destroy-protected object into the scene that persists across loads; the mods,
    // tracks and registries survive a change of level this way.
    DontDestroyOnLoad(this);

    // if we're running in the editor, then go ahead and recompute
    // the game layout data
    if (Application.isEditor)
    {
      // need to compute cached game data
      ComputeGameData((LCPublishData)ResourceMgr.Inst.publishData);

      // update cached mods
      if (cachedModData.Length != mods.Count)
      {
        // Stale cached data is left unused in this case, so each mod keeps whatever data it was
        // serialized with.
        Debug.LogWarning("Cached Mod Data Inconsistency");
      }
      else
      {
        // Cached data is matched to mods by position, so the cache has to be in the same order as
        // the list CreateModList produced.
        for (int i = 0; i < cachedModData.Length; ++i)
          mods[i].data = cachedModData[i];
      }
    }

    // build up the attribute registry used for graphics configuration
    mAttribRegistry = new Dictionary<string,string>();

    // build up the mod dictionary; fail-soft
    mModRegistry = new Dictionary<string,Mod>(mods.Count);
    foreach (var mod in mods)
    {
      mod.resource = ResourceMgr.Inst.Find<LevelResource>(mod.id);

      // Dictionary.Add throws on a duplicate id, which stops the registry build partway through.
      mModRegistry.Add(mod.id, mod);
    }

    // build up the track dictionary; fail-soft
    mTrackRegistry = new Dictionary<String, Track>(TrackCount);
    // Every track id must be unique across all three lists, or Add throws here.
    foreach (var track in ordinaryTracks)
      mTrackRegistry.Add(track.id, track);
    foreach (var track in survivalTracks)
      mTrackRegistry.Add(track.id, track);
    foreach (var track in arenaTracks)
      mTrackRegistry.Add(track.id, track);
  }

  //
  // END: UNITY HOOKS
  //

  //
  // BEGIN: CORE COROUTINES
  //

  // Coroutine that loads up the game.
  IEnumerator DoLoadTrack()
  {
    // Push current state.
    ResourceMgr.Inst.PushStack();

    // Load up the root of the scene.
    mCurrentTrackResource = ResourceMgr.Inst.PushResource(mCurrentTrack.rootScene);
    LevelResource scene = (mCurrentTrackResource as LevelResource);
    yield return scene.PendingLoad;

    // actually load the game
    scene.GotoLevel(false);
  }

  // Coroutine responsible for loading up the main menu.
  IEnumerator DoReturnToMainMenu()
  {
    Jukebox.Inst.Stop();
    AchievementMgr.Inst.Reset();

    // Load the main menu.
    Application.LoadLevel("LightCycleMainMenu");
    yield return null;

    // Pop the root scene that was previously loaded.
    ResourceMgr.Inst.PopStack();
  }

  // Coroutine responsible for restarting the current level.
  IEnumerator DoRestartTrack()
  {
    // Go ahead and stop the current musical track.
    Jukebox.Inst.Stop();

    // Go ahead and reload all of the level.
    Application.LoadLevel("LightCycleTrampoline");
    yield return null;

    // Pop the root scene that was previously loaded.
    ResourceMgr.Inst.PopStack();
  }

  //
  // END: CORE COROUTINES
  //

  //
  // BEGIN: PUBLISH DATA TO AFTERGLOW TRACKLIST SYNCHRONIZATION
  //

  // publish the game data table associated with an artist's keep settings
  public void ComputeGameData(LCPublishData publishData)
  {
    //
    // 0. clear out any old content
    //

    mods.Clear();
    // These lists are cleared before they are rebuilt, so indices and links from an earlier build
    // cannot leak into the new one.
    ordinaryTracks.Clear();
    survivalTracks.Clear();
    arenaTracks.Clear();

    //
    // 1. populate the mod registry
    //

    // correlates scene objects to mod indices
    Dictionary<UnityEngine.Object, int> sceneToModIdx = new Dictionary<UnityEngine.Object,int>(mods.Count);

    // iterate each generated mod
    int i = 0;
    // Each mod's index is its position among the non-null scenes, so sceneToModIdx matches the
    // order of the mods list.
    foreach (UnityEngine.Object scene in publishData.CreateModList())
    {
      // in non-standard publish configuration, the level is already loaded
      if (scene == null) continue;

      // create new entry
      var mod = new Mod();
      mod.id = scene.name;
      sceneToModIdx[scene] = i++;

      // populate the game mod list
      mods.Add(mod);
    }

    // correlates track id to track object
    Dictionary<String, Track> tracklinks = new Dictionary<String, Track>(
      publishData.tracks.Count + publishData.survivalTracks.Count + publishData.arenaTracks.Count
    );

    //
    // 2. populate the track registries
    //

    // iterate each generated track
    foreach (var data in publishData.tracks)
    {
      // create new entry
      var track = new Track();
      track.id = data.id;
      track.hasMusic = data.music != null;
      if (track.hasMusic) track.musicId = data.music.name;
      track.levelId = data.levelId;
      track.orderId = data.orderId;
      track.unlocks = new List<String>();
      track.rootScene = data.rootScene.name;
      track.survivalSibling = data.survivalSiblingOf;
      // An empty sibling id means there is no sibling. A null survivalSiblingOf would throw at
      // this point.
      track.isSurvivalSibling = track.survivalSibling.Length > 0;
      track.isUnlocked = data.unlockedByDefault;
      track.bootstrapMods = data.mods.ConvertAll<int>(delegate(UnityEngine.Object scene)
      {
        // A scene that is missing from CreateModList throws KeyNotFoundException here.
        return sceneToModIdx[scene]; // the scene object must exist in the idx database
      });

      // populate the game track list and dictionary
      ordinaryTracks.Add(track);
      tracklinks[track.id] = track;
    }

    foreach (var data in publishData.survivalTracks)
    {
      // create new entry
      var track = new SurvivalTrack();
      track.id = data.id;
      track.hasMusic = data.music != null;
      if (track.hasMusic) track.musicId = data.music.name;
      track.levelId = data.levelId;
      track.orderId = data.orderId;
      track.unlocks = new List<String>();
      track.rootScene = data.rootScene.name;
      track.survivalSibling = data.survivalSiblingOf;
      track.isSurvivalSibling = track.survivalSibling.Length > 0;
      track.isUnlocked = data.unlockedByDefault;
      track.bootstrapMods = data.mods.ConvertAll<int>(delegate(UnityEngine.Object scene)
      {
        return sceneToModIdx[scene]; // the scene object must exist in the idx database
      });
      track.lazyMods = data.lazyMods.ConvertAll<int>(delegate(UnityEngine.Object scene)
      {
        return sceneToModIdx[scene]; // the scene object must exist in the idx database
      });
      // Bootstrap mods are merged into lazyMods without duplicates. For example, lazy {2,5} with
      // bootstrap {5,7} gives {2,5,7}.
      foreach (int m in track.bootstrapMods)
        if (!track.lazyMods.Contains(m))
          track.lazyMods.Add(m);
      track.maximumConcurrent = data.maximumConcurrent;
      track.minimumConcurrent = data.minimumConcurrent;
      track.bufferingComplete = data.bufferingComplete;

      // populate the game survival track list and dictionary
      survivalTracks.Add(track);
      tracklinks[track.id] = track;
    }

    foreach (var data in publishData.arenaTracks)
    {
      // create new entry
      var track = new ArenaTrack();
      track.id = data.id;
      track.hasMusic = data.music != null;
      if (track.hasMusic) track.musicId = data.music.name;
      track.levelId = data.levelId;
      track.orderId = data.orderId;
      track.unlocks = new List<String>();
      track.rootScene = data.rootScene.name;
      track.survivalSibling = data.survivalSiblingOf;
      track.isSurvivalSibling = track.survivalSibling.Length > 0;
      track.isUnlocked = data.unlockedByDefault;
      track.bootstrapMods = data.mods.ConvertAll<int>(delegate(UnityEngine.Object scene)
      {
        return sceneToModIdx[scene]; // the scene object must exist in the idx database
      });
      track.lapCount = data.numLaps;

      // populate the game track list and dictionary
      arenaTracks.Add(track);
      tracklinks[track.id] = track;
    }

    //
    // 3. back link survival tracks
    //

    // iterate sibling-aware tracks
    foreach (Track survivable in AllTracks)
      if (survivable.isSurvivalSibling)
        tracklinks[survivable.survivalSibling].survivalSibling = survivable.id;

    //
    // 4. construct the directed acyclic graph (unlock tree)
    //

    // iterate each generated track
    foreach (var data in publishData.tracks)
      if (data.unlockedBy.Length > 0)
        tracklinks[data.unlockedBy].unlocks.Add(data.id);
    foreach (var data in publishData.survivalTracks)
      if (data.unlockedBy.Length > 0)
        tracklinks[data.unlockedBy].unlocks.Add(data.id);
    foreach (var data in publishData.arenaTracks)
      if (data.unlockedBy.Length > 0)
        tracklinks[data.unlockedBy].unlocks.Add(data.id);
  }

  //
  // END: PUBLISH DATA TO AFTERGLOW TRACKLIST SYNCHRONIZATION
  //

  private static LCGame cInst;

  // global attribute registry
  private Dictionary<String, String> mAttribRegistry;

  //
  // BEGIN: PERSISTENT GLOBAL OBJECTS
  //

  //
  // BEGIN: CURRENT CONFIGURATION
  //

  // current game mod dictionary; initialized at load time
  private Dictionary<String, Mod> mModRegistry;

  // current game track dictionary; initialized at load time
  private Dictionary<String, Track> mTrackRegistry;
 
  //
  // BEGIN: TRANSIENT GLOBAL OBJECTS
  //

  // current gameplay track information
  private Track mCurrentTrack;

  // current track's root level
  private Resource mCurrentTrackResource;

  // scoring parameters
  public float simulationPointsMax = 50000.0f;
  /// <summary>
  /// These scoring values are public, so changes made in the Unity inspector replace the defaults
  /// given here.
  /// </summary>
  public float simulationExpectedSeconds = 100;
  public float survivalPointsMax = 50000.0f;
  public float survivalExpectedMeters = 30000;

  // should we show the instructions panel on level load?
  private bool mShowInstructions = true;

  public ConfirmUI confirmGUIPrefab;
}
