/*
 * Recharges a racing player's energy once per pass: playerHit blocks further collisions until
 * OnPlayerEnterMod clears it. It also notifies the cycle and plays the sound unless it is already
 * playing.
 */
using UnityEngine;

[System.Serializable]
public class RechargeTile : MonoBehaviour {
	public float energyRechargeOnCollision = 0.15f;
	public AudioSource energySound;
	
	private bool playerHit = false;
	
	public virtual void OnPlayerEnterMod()
	{
		playerHit = false;
	}
	
	public virtual void OnPlayerCollision(CycleStatus status)
	{
		
		if(status.IsRacing && !playerHit)
		{		
			status.RechargeEnergy(energyRechargeOnCollision);
			
			// notify cycle of the event
			status.SendMessage("OnRechargeTile", SendMessageOptions.RequireReceiver);
			
			if(energySound.isPlaying == false)
				energySound.Play();
			
			playerHit = true;
		}				
	}
}
