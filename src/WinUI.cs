/*
 * Runs the end-of-track results screen. Start picks the intro by mode and fills in time or
 * distance, black guards derezzed, collectibles and a rank from the score's millions. As a
 * coroutine it then counts the shown score up from playerScore minus winBonus over
 * secondsToCountUpBonus real seconds. Update routes button clicks and forces full speed once the
 * animation passes time 0.5. LateUpdate then shows the win-bonus popup once, sharing showedPopUp
 * with Start.
 */
using UnityEngine;

using System.Collections;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class WinUI : MonoBehaviour
{
	private AnimationFX anim;
	public PointsFX pointsFX;
	public int maxEnergyBonus;
	public int maxTimeBonus;
	public int pointsPerDerez;
	public int pointsPerStyleMove;
	/// <summary>
	/// Cap, in kilometres, for the displayed survival distance.
	/// </summary>
	public float MAXDISTANCE;
	public float secondsToCountUpBonus;
	public bool showedPopUp;
	private int score;
	/// <summary>
	/// Slow intro speed for non-survival runs, kept until Update restores speed 1 past time 0.5.
	/// </summary>
	public float trackCompleteTextSpeed;
	public AudioSource winSound;
	public WinUI()
	{
		this.MAXDISTANCE = 999.99F;
		this.trackCompleteTextSpeed = 0.15F;
	}

	public virtual IEnumerator Start()
	{
		this.anim = (AnimationFX)this.GetComponent(typeof(AnimationFX));
		if (LCGame.Inst.CurrTrack.IsSurvival || LCGame.Inst.SurvivalMode)
		{
			// Survival skips the slow intro, jumping to time 0.5 at full speed and showing the
			// bonus popup at once.
			this.anim.time = 0.5F;
			this.anim.speed = 1;
			this.showedPopUp = true;
			Vector3 location = this.anim["Txt_TimeNum"].ImageCenter;
			this.pointsFX.ShowPopup(location, TrackMgr.Inst.winBonus, false);
		}
		else
		{
			this.anim.speed = this.trackCompleteTextSpeed;
			this.winSound.Play();
		}
		score = TrackMgr.Inst.Score;
		if (LCGame.Inst.SurvivalMode)
		{
			// Distance is divided by 1000 and shown with two truncated decimals: 12045 becomes
			// "12.04", padding a remainder of 4 to "04".
			float distanceInKM = TrackMgr.Inst.playerDistance / 1000;
			int kmWholeNumber = Mathf.FloorToInt(distanceInKM);
			int remainder = Mathf.FloorToInt((distanceInKM - kmWholeNumber) * 100);
			// Beyond the cap, the cap itself is shown, without units.
			if (!(distanceInKM <= this.MAXDISTANCE))
			{
				this.anim["Txt_TimeNum"].ShowText(this.MAXDISTANCE.ToString());
			}
			else
			{
				this.anim["Txt_TimeNum"].ShowText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(kmWholeNumber.ToString(), "."), remainder >= 10 ? remainder.ToString() : RuntimeServices.op_Addition("0", remainder.ToString())), " "), LocalizationMgr.Inst["DistanceUnits"]));
			}
			this.anim["Txt_TrackComplete"].ShowLocalizedText("SurvivalTrackComplete");
		}
		else
		{
			// The fraction becomes hundredths: 125.25 gives mins 2, secs 5, msecs 25 and shows
			// "02:05.25".
			int secs = (int)TrackMgr.Inst.playerTime;
			int msecs = (int)((TrackMgr.Inst.playerTime - secs) * 100);
			int mins = secs / 60;
			secs %= 60;
			string minutes = mins >= 10 ? mins.ToString() : RuntimeServices.op_Addition("0", mins.ToString());
			string seconds = secs >= 10 ? secs.ToString() : RuntimeServices.op_Addition("0", secs.ToString());
			string mseconds = msecs >= 10 ? msecs.ToString() : RuntimeServices.op_Addition("0", msecs.ToString());
			this.anim["Txt_TimeNum"].ShowText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(minutes, ":"), seconds), "."), mseconds));
		}
		AnimationData.Layer txtBGNum = this.anim.data.FindLayer("Txt_BGNum");
		txtBGNum.ShowText(TrackMgr.Inst.blackGuardsDerezzed.ToString());
		AnimationData.Layer txtCollectibleNum = this.anim.data.FindLayer("Txt_CollectibleNum");
		txtCollectibleNum.ShowText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(TrackMgr.Inst.collectiblesCollected, "/"), TrackMgr.Inst.collectiblesSpawned));
		// Integer millions pick the rank in pairs: 2–3 give Rank2 up to 8–9 giving Rank5; anything
		// else, including under two million or ten million and above, falls to Rank1.
		int millions = TrackMgr.Inst.Score / 1000000;
		if (millions == 2 || millions == 3)
		{
			this.anim["Txt_GradeLetter"].ShowLocalizedText("Rank2");
		}
		else if (millions == 4 || millions == 5)
		{
			this.anim["Txt_GradeLetter"].ShowLocalizedText("Rank3");
		}
		else if (millions == 6 || millions == 7)
		{
			this.anim["Txt_GradeLetter"].ShowLocalizedText("Rank4");
		}
		else if (millions == 8 || millions == 9)
		{
			this.anim["Txt_GradeLetter"].ShowLocalizedText("Rank5");
		}
		else
		{
			this.anim["Txt_GradeLetter"].ShowLocalizedText("Rank1");
		}
		AnimationData.Layer txtScoreNum = this.anim.data.FindLayer("Txt_ScoreNum");
		// Starts from the score without the win bonus so the count-up can add it back.
		txtScoreNum.ShowText(HudUI.MakeIntoScore(Mathf.FloorToInt(TrackMgr.Inst.playerScore - TrackMgr.Inst.winBonus)));
		float t = Time.realtimeSinceStartup;
		yield return null;
		while (Time.realtimeSinceStartup - t < this.secondsToCountUpBonus)
		{
			float percent = (Time.realtimeSinceStartup - t) / this.secondsToCountUpBonus;
			// percent runs from 0 to 1; halfway through, the display shows playerScore minus half
			// of winBonus.
			txtScoreNum.ShowText(HudUI.MakeIntoScore(Mathf.FloorToInt(TrackMgr.Inst.playerScore - (1 - percent) * TrackMgr.Inst.winBonus)));
			yield return null;
		}
		// The final value comes from Score, not from the interpolated playerScore.
		txtScoreNum.ShowText(HudUI.MakeIntoScore(TrackMgr.Inst.Score));
	}

	public virtual void ReturnToMainMenu()
	{
		// ScoreExtra is truncated to int before being passed on.
		LCGame.Inst.ReturnToTrackMenu(true, TrackMgr.Inst.Score, (int)TrackMgr.Inst.ScoreExtra);
	}

	public virtual void RestartTrack()
	{
		LCGame.Inst.RestartTrack();
	}

	public virtual void Update()
	{
		// Clicks are ignored while a confirmation dialog is open; Continue and MainMenu both lead
		// back to the track menu.
		if (!ConfirmUI.IsOpen && this.anim.HasClick)
		{
			string clickedId = this.anim.Click.id;
			if (clickedId == "Btn_PlayAgain")
			{
				this.RestartTrack();
			}
			else if (clickedId == "Btn_Continue")
			{
				this.ReturnToMainMenu();
			}
			else if (clickedId == "Btn_MainMenu")
			{
				this.ReturnToMainMenu();
			}
			else if (clickedId == "Btn_PlayFullVersion")
			{
				// The demo-end event is tracked before the localized full-version URL is opened.
				CyteraMgr.Inst.Track(MinigameAPIClasses.TrackEvent.DemoEnd);
				Application.OpenURL(LocalizationMgr.Inst["FullVersionURL"]);
			}
		}
		// Runs every frame, so once time passes 0.5 the slow intro ends and LateUpdate can show
		// the popup.
		if (!(this.anim.time <= 0.5F))
		{
			this.anim.speed = 1;
		}
	}

	public virtual void LateUpdate()
	{
		// The bonus popup shows once the intro is back at full speed; showedPopUp makes sure it
		// appears only once, including when Start already showed it in survival.
		if (!(this.anim.speed < 1) && !this.showedPopUp)
		{
			Vector3 location = this.anim["Txt_TimeNum"].ImageCenter;
			this.pointsFX.ShowPopup(location, TrackMgr.Inst.winBonus, false);
			this.showedPopUp = true;
		}
	}
}
