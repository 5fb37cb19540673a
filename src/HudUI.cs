/*
 * Runs the in-race heads-up display. Each frame it drives the speed and energy bars by pinning
 * their layer times, eases the energy and score readouts toward live values, and shows either race
 * time or, in survival mode, distance. It also handles fullscreen, mute and pause clicks. Opening
 * the pause menu instantiates a PauseUI and starts ModalPauseDialog. While pauseGui is set, the
 * bar and text updates are skipped, and the coroutine clears it once the menu has transitioned
 * out.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable][RequireComponent(typeof(AnimationFX))]
public class HudUI : MonoBehaviour {
	public PauseUI pauseGuiPrefab;
	
	public float speedBarMinTime = 2.5f, speedBarMaxTime = 2.96f;
	public float energyBarMinTime = .6f, energyBarMaxTime = .8f;
	public float speedMagnifier = 1.2f;
	public float energyEasing = .9f, scoreEasing = .9f;
	public Color normalEnergyColor = Color.green, damageEnergyColor = Color.red;
	public float damageColorSlop = .015f;

	public float MAXDISTANCE = 999.99f;

	AnimationFX anim;
	PauseUI pauseGui;
	CycleActuator cycle;
	
	AnimationData.Layer energyBar, speedBar;
	AnimationData.Layer txtMph;
	AnimationData.Layer txtTimeMinute, txtTimeSecond, txtTimeMillis;
	AnimationData.Layer txtScoreNum;
	AnimationData.Layer btnMute, btnMuteOff;
	
	/// <summary>
	/// Displayed values lag the real energy and score, so changes animate rather than jump.
	/// </summary>
	float visibleEnergy, visibleScore;
	
	public void Start () {
		anim = (AnimationFX)gameObject.GetComponent(typeof(AnimationFX));
		cycle = (CycleActuator)CycleStatus.Inst.GetComponent(typeof(CycleActuator));
		
		energyBar = anim["HUD_EnergyBar"];
		energyBar.tintMod = normalEnergyColor;
		speedBar = anim["HUD_SpeedBarFill"];

		txtMph = anim["Txt_MPH_Num"];
		
		txtTimeMinute = anim["Txt_TimeMinute"]; txtTimeSecond = anim["Txt_TimeSecond"]; txtTimeMillis = anim["Txt_TimeMillisecond"];

		txtScoreNum = anim["Txt_ScoreNum"];

		txtTimeMinute.ShowText("00");
		txtTimeSecond.ShowText("00");
		txtTimeMillis.ShowText("00");
		txtScoreNum.ShowText("0000000");
		visibleEnergy = CycleStatus.Inst.energy;
		visibleScore = TrackMgr.Inst.Score;
		
		btnMute = anim["Btn_Mute"]; btnMuteOff = anim["Btn_MuteOff"];
		btnMute.enabled = !AudioListener.pause; btnMuteOff.enabled = AudioListener.pause;

		anim["Btn_FullScreenIcon"].enabled = true;

		// Survival mode reuses the time fields for distance: the seconds field holds whole
		// kilometres and the milliseconds field holds hundredths.
		if(LCGame.Inst.SurvivalMode)
		{
			anim["Txt_TimeLabel"].ShowLocalizedText("Distance");
			anim["Txt_TimeMinute"].ClearText();
			anim["Txt_TimeColon"].ClearText();
		}
	}
	
	public void Update () {
		// Last frame's pinned time is released once the animation passes it, handing the layer
		// back to the normal timeline unless the bars below pin it again.
		if ((speedBar.time.HasValue) && (anim.time > speedBar.time))
			speedBar.time = null;
		if ((energyBar.time.HasValue) && (anim.time > energyBar.time))
			energyBar.time = null;
		if (!pauseGui) {
			float time = 0;
			if (CycleStatus.Inst) {
				time = Mathf.Lerp(speedBarMinTime, speedBarMaxTime, cycle.NormalizedSpeed);
				// Capping at anim.time lets the bar follow the intro animation until it reaches
				// the speed frame. At NormalizedSpeed 0.5 the target is 2.5 + 0.5 × 0.46 = 2.73.
				speedBar.time = anim.time >= time ? time : anim.time;
				txtMph.ShowText(Mathf.CeilToInt(cycle.output.unclampedSpeed * speedMagnifier).ToString());
				
				visibleEnergy = Ease.Towards(visibleEnergy, CycleStatus.Inst.energy, energyEasing);
				// Red shows while the eased value is still more than damageColorSlop above the
				// real energy, that is, during a drop.
				energyBar.tintMod = CycleStatus.Inst.energy + damageColorSlop >= visibleEnergy ? normalEnergyColor : damageEnergyColor;
				time = Mathf.Lerp(energyBarMinTime, energyBarMaxTime, visibleEnergy);
				energyBar.time = anim.time >= time ? time : anim.time;
			} else {
				visibleEnergy = Ease.Towards(visibleEnergy, 0, energyEasing);
				energyBar.tintMod = damageEnergyColor;
				time = Mathf.Lerp(energyBarMinTime, energyBarMaxTime, visibleEnergy);
				energyBar.time = anim.time >= time ? time : anim.time;
			}
			

			if(LCGame.Inst.SurvivalMode)
			{
				float playerDistanceKm = TrackMgr.Inst.playerDistance/1000;
				int playerDistanceKmInt = Mathf.FloorToInt(playerDistanceKm);
				// Example: 1234.5 m gives 1.2345 km, shown as "1" and "23".
				int playerDistanceKmRemainder = Mathf.FloorToInt((playerDistanceKm-playerDistanceKmInt)*100);
				
				if(playerDistanceKm <= MAXDISTANCE){
					anim["Txt_TimeSecond"].ShowText(playerDistanceKmInt.ToString());
					anim["Txt_TimeMillisecond"].ShowText(playerDistanceKmRemainder >= 10 ? playerDistanceKmRemainder.ToString() : "0" + playerDistanceKmRemainder.ToString() );

				}else{
					anim["Txt_TimeSecond"].ShowText("999");
					anim["Txt_TimeMillisecond"].ShowText("99");
				}

				AchievementMgr.Inst.Survived(playerDistanceKm);
			}else{

				// Example: 75.43 s gives tMilli 43, tMinute 1 and t 15, shown as "01", "15", "43".
				// tMilli holds hundredths.
				int t = (int)TrackMgr.Inst.playerTime;
				int tMilli = (int)((TrackMgr.Inst.playerTime - t) * 100);
				int tMinute = t / 60;
				t %= 60;
				
				txtTimeMinute.ShowText(tMinute >= 10 ? tMinute.ToString() : "0" + tMinute.ToString());
				txtTimeSecond.ShowText(t >= 10 ? t.ToString() : "0" + t.ToString());
				txtTimeMillis.ShowText(tMilli >= 10 ? tMilli.ToString() : "0" + tMilli.ToString());

			}
	
			
			visibleScore = Ease.Towards(visibleScore, TrackMgr.Inst.Score, scoreEasing);
			// While the eased score is below the real one, adding 1 before flooring rounds up, so
			// an eased 99.3 heading to 100 shows 100.
			txtScoreNum.ShowText(MakeIntoScore(Mathf.FloorToInt(visibleScore >= TrackMgr.Inst.Score ? visibleScore : visibleScore + 1)));
		}
		
		if (anim.HasClick)
			if (anim.Click.id == "Btn_FullScreenIcon")
				SwitchScreenSize();
			else if (anim.Click.id.StartsWith("Btn_Mute")) {
				AudioListener.pause = !AudioListener.pause;
				// The volume call depends on the listener's current volume, not on the pause flag
				// just toggled.
				if (AudioListener.volume > 0)
					CyteraMgr.Inst.InGameVolumeChange(0);
				else{
					CyteraMgr.Inst.InGameVolumeChange(1f);
				}

		   		btnMute.enabled = !btnMute.enabled; btnMuteOff.enabled = !btnMuteOff.enabled;
			}
		
		if (pauseGui) {
			if (anim.Clicked("Btn_Pause"))
				pauseGui.TryUnpause();
		} else if (anim.Clicked("Btn_Pause") || CyteraMgr.Inst.wantsPause || Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape)) {
			pauseGui = (PauseUI)Instantiate(pauseGuiPrefab);
			StartCoroutine(ModalPauseDialog());
		}
	}
	
	public static string MakeIntoScore(int score) {
		string buff = string.Empty;
		if (score > 0) {
			// Adds one zero for each power of ten above the score, padding to seven digits: 4521
			// gives "0004521", and 1000000 or more gets no padding.
			for (int i = 1000000; i > score; i /= 10)
				buff += "0";
			return buff + score;
		} else
			return "0000000";
	}
	
	/* This is a modal dialog.  As in, it takes over the update function of the HUD.  
	 */
	public IEnumerator ModalPauseDialog() {
		// Running the HUD backward rewinds it off screen, while the pause, mute and fullscreen
		// buttons are pinned at 2.96 so they stay shown.
		anim.speed = -1;
		anim["Btn_Pause"].time = 2.96f;
		anim["Btn_Mute"].time = 2.96f;
		anim["Btn_MuteOff"].time = 2.96f;
		anim["Btn_FullScreenIcon"].time = 2.96f;
		while (!pauseGui.ShouldResume())
		{
			yield return null;
		}
			
		anim.speed = 1;
		// Destroying only after the transition lets the pause menu finish its exit animation.
		// Nulling pauseGui hands control back to Update.
		while (!pauseGui.TransitionedOut())
		{
			yield return null;
		}
			
		Destroy(pauseGui.gameObject);
		pauseGui = null;
	}
	
	public void SwitchScreenSize() {
		// Leaves fullscreen if already in it, otherwise enters fullscreen at 1024×768.
		if (Screen.fullScreen)
			Screen.fullScreen = false;
		else
			Screen.SetResolution(1024, 768, true);
	}
}
