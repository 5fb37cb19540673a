using UnityEngine;

[System.Serializable]
public class BoostTile : MonoBehaviour {
	public AudioSource boostSound;
	
	public virtual void OnPlayerCollision(CycleStatus status)
	{
		// Boost() returns false when already boosting, so the sound is not restarted.
		if(status.IsRacing && status.Actuator.Boost() == true)//dont play boost sound if already boosting
		{
			if(boostSound.isPlaying == false)
				boostSound.Play();
		}			
	}
}
