/*
 * Drives a track-selection menu and a short-lived unlock notification. TrackUI's Start greys out
 * every track button and builds one TrackChoice per track pair from UnlockMgr, lighting up the
 * unlocked ones. It then shows text for the track index kept in CustomizationMgr, which
 * CurrentChoice and click handling also use. Update fades and steps a highlight toward the chosen
 * button's frame. UnlockUI instances queue through a static slot: each waits for the slot, plays
 * forward, holds, plays backward and destroys itself.
 */
using UnityEngine;

using System.Collections;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using MinigameAPIClasses;

[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class TrackUI : MonoBehaviour
{
	public float highlightSpeed;
	private AnimationFX anim;
	/// <summary>
	/// Animation time the highlight layer steps toward each frame, at highlightSpeed per step.
	/// </summary>
	public float targetTime;
	private AnimationData.Layer highlightLayer;
	public Texture2D[] unlockedTrackImages;
	public Texture2D lockedTrackImage;
	public Texture2D lockedSecretTrackImage;
	/// <summary>
	/// In TrackSelection and SetTargetTime this is indexed by a zero-based button slot, not by
	/// track index.
	/// </summary>
	public float[] frameSteps;
	public float frameStart;
	/// <summary>
	/// One entry per track pair, in enumeration order, so an entry's index is the track index
	/// stored in CustomizationMgr.
	/// </summary>
	public TrackChoice[] unlocks;
	/// <summary>
	/// Selects which group of unlockedTrackImages.Length tracks the buttons address.
	/// </summary>
	public int currentPage;
	public Font alternativeFont;
	public int alternativeFontSize;
	/// <summary>
	/// The secret caption as authored, saved in Start so Update can restore it when the mouse
	/// leaves Btn_Track5.
	/// </summary>
	private Font originalFont;
	private int originalFontSize;
	private string originalText;
	public TrackUI()
	{
		this.highlightSpeed = 1;
		this.frameStart = 1.5F;
	}

	public virtual void Start()
	{
		this.anim = (AnimationFX)this.GetComponent(typeof(AnimationFX));
		this.highlightLayer = this.anim["Btn_TrackSelected"];
		this.highlightLayer.forceRefresh = true;
		// The secret caption layer may be absent, and then the hover font swap is skipped
		// entirely.
		if (!RuntimeServices.EqualityOperator(this.anim["BtnTxt_Track5Secret"], null))
		{
			this.originalFont = this.anim["BtnTxt_Track5Secret"].text.font;
			this.originalFontSize = this.anim["BtnTxt_Track5Secret"].text.fontSize;
			this.originalText = this.anim["BtnTxt_Track5Secret"].Text;
		}
		this.targetTime = this.frameSteps[CustomizationMgr.Inst.TrackChoice];
		{
			// Buttons are numbered from 1, one per unlocked image, so five images give Btn_Track1
			// to Btn_Track5.
			int trackLimit = Extensions.get_length(this.unlockedTrackImages) + 1;
			for (int i = 1; i < trackLimit; ++i)
			{
				AnimationData.Layer layer = this.anim[RuntimeServices.op_Addition("Btn_Track", i)];
				layer.SetImage(this.lockedTrackImage);
				if (i == 5)
				{
					layer.SetImage(this.lockedSecretTrackImage);
				}
				// Half alpha marks a locked button; CreateUnlocks raises it back to 1 for unlocked
				// tracks, so it must run after this loop.
				layer.tintMod.a = 0.5F;
			}
		}
		this.CreateUnlocks();
		this.ShowLocalizedText();
	}

	public virtual void Update()
	{
		// The highlight stays invisible until TimeRatio reaches 1/6 and is fully opaque from 0.5,
		// since 3 * 0.5 - 0.5 = 1.
		this.highlightLayer.tintMod.a = Mathf.Clamp01(3 * this.anim.TimeRatio - 0.5F);
		if (this.anim.HasClick && this.anim.Click.id.StartsWith("Btn_Track"))
		{
			this.TrackSelection();
		}
		if (!RuntimeServices.EqualityOperator(this.anim["BtnTxt_Track5Secret"], null))
		{
			if (this.anim["Btn_Track5"].isUnderMouse)
			{
				// Runs every frame, swapping the caption to the hover text and alternative font
				// while hovered and back otherwise.
				this.anim["BtnTxt_Track5Secret"].text.SetFontAndText(this.alternativeFont, this.alternativeFontSize, LocalizationMgr.Inst["TrackHover"]);
			}
			else
			{
				this.anim["BtnTxt_Track5Secret"].text.SetFontAndText(this.originalFont, this.originalFontSize, this.originalText);
			}
		}
		this.highlightLayer.StepTimeTowards(this.targetTime, this.highlightSpeed);
	}

	public virtual TrackChoice CurrentChoice()
	{
		return this.unlocks[CustomizationMgr.Inst.TrackChoice];
	}

	public virtual void CreateUnlocks()
	{
		UnityScript.Lang.Array unlocksBuilder = new UnityScript.Lang.Array();
		int i = 0;
		{
			IEnumerator pairEnumerator = UnityRuntimeServices.GetEnumerator(UnlockMgr.Inst.FindAllTrackPairs);
			while (pairEnumerator.MoveNext())
			{
				UnlockMgr.TrackPair pair = (UnlockMgr.TrackPair)pairEnumerator.Current;
				TrackChoice unlock = new TrackChoice();
				// Slots wrap per page: with five images, i = 0..4 maps to buttons 1..5 and i = 5
				// maps to button 1 again.
				int layerIndex = i % Extensions.get_length(this.unlockedTrackImages) + 1;
				unlock.iconLayer = this.anim[RuntimeServices.op_Addition("Btn_Track", layerIndex)];
				// Slot 1 gets no caption layer, which is why the unlock branch checks layerIndex >
				// 1 before hiding it.
				if (layerIndex == 5)
				{
					unlock.locTextLayer = this.anim[RuntimeServices.op_Addition(RuntimeServices.op_Addition("BtnTxt_Track", layerIndex), "Secret")];
				}
				else if (layerIndex > 1)
				{
					unlock.locTextLayer = this.anim[RuntimeServices.op_Addition(RuntimeServices.op_Addition("BtnTxt_Track", layerIndex), "Locked")];
				}
				unlock.pair = pair;
				UnityRuntimeServices.Update(pairEnumerator, pair);
				// Integer division gives the page: i = 7 with five images lands on page 1.
				unlock.page = Mathf.FloorToInt(i / Extensions.get_length(this.unlockedTrackImages));
				// Either track of the pair unlocked shows the slot's own image at full alpha and
				// hides its locked caption.
				if (unlock.pair.HasUnlockedSimulationTrack || unlock.pair.HasUnlockedSurvivalTrack)
				{
					unlock.iconLayer.SetImage(this.unlockedTrackImages[layerIndex - 1]);
					if (layerIndex > 1)
					{
						unlock.locTextLayer.enabled = false;
					}
					unlock.iconLayer.tintMod.a = 1;
				}
				i++;
				unlocksBuilder.Push(unlock);
			}
		}
		this.unlocks = (TrackChoice[])unlocksBuilder.ToBuiltin(typeof(TrackChoice));
	}

	public virtual void SetTargetTime(int frameStep)
	{
		this.targetTime = this.frameSteps[frameStep];
	}

	private void ShowLocalizedText()
	{
		if (!LCGame.Inst.IsDemo)
		{
			// Localization keys are one-based, so TrackChoice 0 reads "TrackTitle1".
			this.anim["Txt_TrackTitle"].ShowLocalizedText(RuntimeServices.op_Addition("TrackTitle", CustomizationMgr.Inst.TrackChoice + 1));
			this.anim["Txt_TrackDescription"].ShowLocalizedText(RuntimeServices.op_Addition("TrackDescription", CustomizationMgr.Inst.TrackChoice + 1));
			this.anim["Txt_EasyDifficulty"].ShowLocalizedText(RuntimeServices.op_Addition("TrackDifficulty", CustomizationMgr.Inst.TrackChoice + 1));
		}
	}

	private void TrackSelection()
	{
		// Takes only the last character of the button id, so "Btn_Track3" gives 3; this supports
		// single-digit buttons.
		int no = UnityBuiltins.parseInt(this.anim.Click.id.Substring(Extensions.get_length(this.anim.Click.id) - 1));
		// Clicks on buttons with no track, or on tracks whose simulation track is not unlocked,
		// are ignored. The button picks its track on the current page, a page holding one track a
		// button image.
		int track = no - 1 + this.currentPage * Extensions.get_length(this.unlockedTrackImages);
		if (this.unlocks.Length <= track || !this.unlocks[track].pair.HasUnlockedSimulationTrack)
		{
			return;
		}
		CustomizationMgr.Inst.SetTrackChoice(track);
		// The highlight targets the button slot, not the track index.
		this.targetTime = this.frameSteps[no - 1];
		this.ShowLocalizedText();
	}
}

[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class UnlockUI : MonoBehaviour
{
	public float duration;
	/// <summary>
	/// The notification currently showing; others wait while it is set.
	/// </summary>
	private static UnlockUI curr;
	static UnlockUI()
	{
	}

	public UnlockUI()
	{
		this.duration = 5;
	}

	public virtual IEnumerator Start()
	{
		// Keeps the notification alive across scene loads while it waits or plays.
		DontDestroyOnLoad(this);
		float startTime;
		AnimationFX anim = (AnimationFX)this.GetComponent(typeof(AnimationFX));
		if (UnlockUI.curr)
		{
			anim.Pause();
			while (UnlockUI.curr)
			{
				yield return null;
			}
			anim.Unpause();
		}
		UnlockUI.curr = this;
		while (!anim.AtEnd)
		{
			yield return null;
		}
		// The hold uses real time, so it is unaffected by Time.timeScale.
		startTime = Time.realtimeSinceStartup;
		yield return null;
		while (Time.realtimeSinceStartup - startTime < this.duration)
		{
			yield return null;
		}
		// Negating speed plays the animation backward to its start.
		anim.speed *= -1;
		while (!anim.AtStart)
		{
			yield return null;
		}
		// Clearing the slot before destroying lets the next waiting notification proceed.
		UnlockUI.curr = null;
		Object.Destroy(this.gameObject);
	}
}
