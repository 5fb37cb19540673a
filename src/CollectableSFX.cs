/*
 * Plays the pickup sound; Collectable calls this when collected.
 */
using UnityEngine;

[System.Serializable]
public class CollectableSFX : MonoBehaviour {
	public AudioSource collectableSound;
	
	public virtual void PlayCollectableSound()
	{
		collectableSound.Play();
	}
}
