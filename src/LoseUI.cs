/*
 * Out-of-energy result screen. Start fills in the seven-digit final score and swaps the message
 * layers, and Update maps the play-again and main-menu clicks to restarting the track or returning
 * to the track menu.
 */
using UnityEngine;

[System.Serializable][RequireComponent(typeof(AnimationFX))]
public class LoseUI : MonoBehaviour {
	
	AnimationFX anim;
	
	public void Start () {
		anim = (AnimationFX)gameObject.GetComponent(typeof(AnimationFX));
		anim["Txt_FinalScoreNum"].ShowText(HudUI.MakeIntoScore(TrackMgr.Inst.Score));
		anim["Txt_Derezzed"].enabled =false;
		anim["Txt_OutOfEnergy"].enabled=true;
	}
	
	public void ReturnToMainMenu () {
		LCGame.Inst.ReturnToTrackMenu(false, TrackMgr.Inst.Score, 0);
	}
	
	public void RestartTrack () {
		LCGame.Inst.RestartTrack();
	}
	
	public void Update () {
		// Clicks are ignored while a ConfirmUI is open.
		if (!ConfirmUI.IsOpen && anim.HasClick)
			switch (anim.Click.id) {
			case "Btn_PlayAgain":
				RestartTrack();
				break;
			case "Btn_MainMenu":
				ReturnToMainMenu();
				break;
			default:
				break;
			}
	}
}
