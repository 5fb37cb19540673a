using UnityEngine;
using System.Collections;

[System.Serializable]
public class Bootstrap : MonoBehaviour {
	public bool startInMainMenu = true;
	public string initialTrack = "UrbanEasy"; // to allow loading a track other than the main menu
	public int initialTrackMod = 0;
	
	public virtual IEnumerator Start()
	{
		// Waiting one frame lets other objects run their Start before a track load begins.
		yield return null; // allow clients to initialize before we load the track
		
		// Start the initial Track in Editor mode
		TrackMgr.initialTrackMod = Application.isEditor ? initialTrackMod : 0; // if this is a release, set mod to 0
		
		// Always start by loading a common asset bundle
		ResourceMgr.Inst.Load("common.assetBundle");
		
		// Only the editor may skip the main menu; a release build always loads it.
		if(Application.isEditor && startInMainMenu == false)
			LCGame.Inst.LoadTrack(initialTrack);
		else
			Application.LoadLevel("LightCycleMainMenu");
	}
}
