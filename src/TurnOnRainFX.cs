/*
 * Shows the rain object on the UrbanMed track and hides it on every other track.
 */
using UnityEngine;

[System.Serializable]
public class TurnOnRainFX : MonoBehaviour {
	public GameObject rain;
	
	public virtual void Start()
	{
		if((LCGame.Inst.CurrTrack.id == "UrbanMed"))
			rain.SetActiveRecursively(true);
		else
			rain.SetActiveRecursively(false);
	}
}
