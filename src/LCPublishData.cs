using System;
using System.Collections.Generic;

using UnityEngine;

//
// The core game data -- tracks, music, and mods -- that are combined
// to generate a consistent universe of Light Cycle mini-games.
//

[Serializable]
public class LCPublishData : PublishData
{
  // list of tracks containing streamable game content
  public List<Track> tracks;
  public List<SurvivalTrack> survivalTracks;
  public List<ArenaTrack> arenaTracks;

  /// <summary>
  /// The old generated players are removed first so that each mod gets only one streamed player.
  /// </summary>
  public void RegenerateProducts()
  {
    // throw away any generated products
    RemoveGeneratedProducts();

    // generate streaming player assets for each mod
    foreach (UnityEngine.Object scene in CreateModList())
    {
      // scene may be null during non-standard publishing
      if (scene == null) continue;

      // create the streaming level
      var builtLevel = new Level();
      builtLevel.scene = scene;
      // The level is loaded additively, so each mod is layered on top of the track's root scene
      // and does not replace it.
      builtLevel.isAdditive = true;

      // create the streaming player
      var playerData = new Player();
      playerData.priority = ThreadPriority.Normal;
      // Each mod gets its own streamed bundle named after its scene, for example scene "Foo"
      // becomes "Foo.unity3d".
      playerData.path = scene.name + ".unity3d";
      playerData.levels = new List<Level>(1);
      playerData.levels.Add(builtLevel);
      playerData.isGenerated = true;

      // add to the list of streaming players
      streamedPlayers.Add(playerData);
    }
  }

  // produces a list of all scenes used by a track.
  public UnityEngine.Object[] CreateModList()
  {
    // collect all tracks / mod reference pairs
    Set<UnityEngine.Object> mods = new Set<UnityEngine.Object>();
    // The set removes duplicates, so a scene that several tracks share appears only once in the
    // result.
    foreach (var track in tracks)
      foreach (UnityEngine.Object scene in track.mods)
        mods.Add(scene);
    foreach (var track in survivalTracks)
    {
      foreach (UnityEngine.Object scene in track.mods)
        mods.Add(scene);
      foreach (UnityEngine.Object scene in track.lazyMods)
        mods.Add(scene);
    }
    foreach (var track in arenaTracks)
      foreach (UnityEngine.Object scene in track.mods)
        mods.Add(scene);

    // create the output array
    var scenes = new UnityEngine.Object[mods.Count];
    // The order of the array depends on Set's enumeration order, and mod indices in LCGame depend
    // on this order.
    mods.CopyTo(scenes);
    return scenes;
  }

  [Serializable]
  public class Track
  {
    // the unique id of the track; usually the same as the level id
    public String id;

    // the music specific to this track's experience
    public AudioClip music;

    // ordering of the tracks for pageable track lists (enumerable)
    public int levelId;
    public int orderId;

    // the id of the track that unlocks this track; null if ordinary
    public String unlockedBy;

    // the id of the survival track that we're deemed a companion of
    public String survivalSiblingOf;

    // the level that actually defines this track
    public UnityEngine.Object rootScene;

    // list of levels that need to be loaded for this track
    public List<UnityEngine.Object> mods;

    // should this track be unlocked initially
    public bool unlockedByDefault = true;
  }

  [Serializable]
  public class SurvivalTrack : Track
  {
    // we follow the "LoadLevelAdditive" convention of selecting a default
    // track and enumerating the mods that actually get configured (those
    // being mods that are enumerated but not included in the "mods" list
    // nested within each track), typically at configuration time
    public List<UnityEngine.Object> lazyMods;

    // under ordinary play, these attributes define the dynamic behavior
    // of environment configuration
    public int minimumConcurrent = 3;
    public int maximumConcurrent = 10;

    // under testing configuration, these attributes specify to the generator
    // what percentage of lazy mods to create (rest are just copies of the root mod)
    public int bufferingComplete = 8;
  }

  [Serializable]
  public class ArenaTrack : Track
  {
    // this is only applicable to arena tracks
    public int numLaps = 3;
  }
}
