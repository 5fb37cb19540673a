/*
 * Shows a brief goal banner that plays in, holds, rewinds and removes itself. Start hides the
 * result-screen layers and sets the localized text. Update freezes the timeline past 0.40,
 * reverses it at half speed after secondsOnScreen seconds, and destroys the object once its time
 * is back at 0.
 */
using UnityEngine;

[System.Serializable][RequireComponent(typeof(AnimationFX))]
public class GoalUI : MonoBehaviour {
	
	AnimationFX anim;
	public float secondsOnScreen =2.0f;
	
	private float timeNow = 0.0f;
	
	public void Start () {
		anim = (AnimationFX)gameObject.GetComponent(typeof(AnimationFX));
		anim["GameCompleteBkgrnd"].enabled 				= false;
		anim["TitleBar"].enabled 						= false;
		anim["Txt_TrackComplete"].enabled				= false;
		anim["Txt_TimeNum"].enabled						= false;
		anim["Menu_Divider"].enabled					= false;
		anim["Txt_Score"].enabled						= false;
		anim["Txt_ScoreNum"].enabled					= false;
		anim["Txt_Grade"].enabled						= false;
		anim["Txt_GradeLetter"].enabled					= false;
		anim["BlackGuardIcon"].enabled					= false;
		anim["CollectibleIcon"].enabled					= false;
		anim["Txt_CollectibleNum"].enabled				= false;
		anim["Btn_PlayAgain"].enabled					= false;
		anim["BtnTxt_PlayAgain"].enabled				= false;
		anim["Btn_Continue"].enabled					= false;
		anim["BtnTxt_Continue"].enabled					= false;

		anim["Txt_TrackCompleteTxt"].ShowLocalizedText("ArenaGoal");
		
	}
	
	public void Update () {

		if( anim.time > 0.40f)
			anim.speed=0;
		
		// The reverse check runs after the freeze check, so on frames where both hold, speed ends
		// at -0.5.
		timeNow += Time.deltaTime;
		if (timeNow > secondsOnScreen)
			anim.speed=-.5f;
		
		if (anim.time == 0 && anim.speed == -.5f)
			Destroy(gameObject);
		
		
	}
	
	
}
