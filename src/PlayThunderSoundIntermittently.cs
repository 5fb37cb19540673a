/*
 * On the UrbanEasy track, tries to play thunder every timeInBetweenTries seconds, with chance
 * percentChangeOfActivation.
 */
using UnityEngine;

[System.Serializable]
public class PlayThunderSoundIntermittently : MonoBehaviour {
	public AudioSource thunderSound;
	public float timeInBetweenTries;
	private float timePast;
	public float percentChangeOfActivation;
	
	public virtual void Start()
	{
		//we should not be playing thunder sound, so destroy
		LCGame.Track t = LCGame.Inst.CurrTrack;
		// On other tracks only this component is removed; the GameObject remains.
		if(t.id != "UrbanEasy")
			Destroy(this);
	}
	
    public virtual void Update() 
    {
        timePast += Time.deltaTime;
    	
    	// The timer keeps running during playback, so a try can come right after the thunder ends.
    	if(!thunderSound.isPlaying)
    	{
    		if(timePast > timeInBetweenTries)
	        {
	        	timePast = 0;
	        	
	        	// A value of 0.25 plays on about one try in four.
	        	if(Random.Range(0f, 1.0f) < percentChangeOfActivation)
	        	{
	        		thunderSound.Play();
	        	}
        	}
    	}        
    }
}
