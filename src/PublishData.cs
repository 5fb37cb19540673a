/*
 * A serializable asset lists the streamed players (file path, priority, levels) and the default
 * text for each id; ResourceMgr.Start registers each level as a LevelResource named after its
 * scene and loaded from its player's path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//
// The published content: the streamed players (files of levels) and the default text.
//

[Serializable]
public class PublishData : ScriptableObject
{
	[Serializable]
	public class Level
	{
		public UnityEngine.Object scene;
		public bool isAdditive;
	}
	
	[Serializable]
	public class Player
	{
		public string path;
		public ThreadPriority priority;
		public List<Level> levels;
		public bool isGenerated;
	}
	
	[Serializable]
	public class LocalizedText
	{
		public string id;
		public string defaultText;
	}
	
	public List<Player> streamedPlayers;
	public List<LocalizedText> localizedText;
	
	public void RemoveGeneratedProducts()
	{
		// The players that stay keep their order, and localizedText is left as it is.
		streamedPlayers.RemoveAll(player => player.isGenerated);
	}
}
