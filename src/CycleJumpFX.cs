/*
 * OnJump plays the sound only when it is not already playing.
 */
using System.Collections; [System.Serializable] 
public class CycleJumpFX : UnityEngine.MonoBehaviour
{
	public UnityEngine.AudioSource sound;
	public virtual void OnJump()
	{
		if(!sound.isPlaying)
		{
			sound.Play();
		}
	}
}
