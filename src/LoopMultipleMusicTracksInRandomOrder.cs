/*
 * Plays the first track when StartMusic runs, then picks a random track each time the current one
 * stops. Update reads currTrack, so StartMusic must run first.
 */
using UnityEngine;

[System.Serializable]
public class LoopMultipleMusicTracksInRandomOrder : MonoBehaviour {
	public AudioSource[] musicTracks;
	private AudioSource currTrack;
	private float randomNum;
	
	public virtual void StartMusic()
	{
		enabled = true;
		currTrack = musicTracks[0];
		currTrack.Play();
	}
	
	public virtual void Update()
	{
		//if current track is done
		if(!currTrack.isPlaying)
		{
			//pull a random track, play it
			currTrack = musicTracks[PullRandomMusicTrackNumber()];
			currTrack.Play();
		}
	}
	
	public virtual int PullRandomMusicTrackNumber()
	{
		randomNum = Random.value;
		
		// Maps r to 0..Length-1: with 4 tracks, r=0.3 gives ceil(1.2)-1 = 1; r=0 would give -1,
		// hence the guard.
		if(randomNum != 0)
			return Mathf.CeilToInt(musicTracks.Length * randomNum) - 1;
		else
			return 0;
	}
	

}
