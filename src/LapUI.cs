/*
 * Shows a lap banner with the lap number, holds it, rewinds it at full speed after secondsOnScreen
 * seconds, and destroys itself once its time is back at 0.
 */
using UnityEngine;

[System.Serializable][RequireComponent(typeof(AnimationFX))]
public class LapUI : MonoBehaviour {
	
	public AnimationFX anim;
	public float secondsOnScreen = 2.50f;
	
	float targetTime, startTime;
	AnimationData.Layer header, lapNumber;
	
	public void Start () {
		anim = (AnimationFX)gameObject.GetComponent(typeof(AnimationFX));
		header=anim["Txt_Countdown"];
		header.ShowLocalizedText("Lap");
		lapNumber=anim["3"];
		// currentLap is shown plus one, so 0 displays as "1".
		lapNumber.ShowText((TrackMgr.Inst.currentLap + 1).ToString());
	}
	
	private float timeNow = 0.0f;
	
	public void Update () {
		
		if(anim.time >= 1.0f)
			anim.speed=0;
		
		timeNow += Time.deltaTime;
		if (timeNow > secondsOnScreen)
			anim.speed=-1;
		
		if (anim.time == 0 && anim.speed == -1)
			Destroy(gameObject);
		
		
	}
}
