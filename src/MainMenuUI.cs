using UnityEngine;
using Boo.Lang.Runtime;
using MinigameAPIClasses;

/// <summary>
/// Drives every main-menu screen from the coroutine in Start; only one screen GUI exists at a time,
/// held in gui, and its name selects which branch of the loop handles input.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class MainMenuUI : MonoBehaviour {
	
	// public vars
	
	public AnimationFX titleGuiPrefab;
	public AnimationFX demoTitleGuiPrefab;
	public AnimationFX genderColorGuiPrefab;
	public AnimationFX modeGuiPrefab;
	public AnimationFX trackGuiPrefab;
	public AnimationFX demoTrackGuiPrefab;
	public AnimationFX enterCodeGuiPrefab;
	public LoadingUI loadingGuiPrefab;
	public AnimationFX bufferingGuiPrefab;
	public AnimationFX instructionsGuiPrefab;
	public AnimationFX qualitysettingsGuiPrefab;
	public float modeSelectRolloverInfoTime = 1.13f;	// how long to wait for simulation and survival info to start showing
	public AudioSource audioSourceForUISounds;
	
	// private vars
	
	AnimationFX gui;
	TrackUI trackUI;
	TrackChoice trackChoice;
	AnimationFX modalDialog = null;		// only need to store it temporarily so it can be removed when buffering is shown
	MainMenuFX menuFX;
	bool selectedSimulationTrack;
	
	AnimationFX buffering;
	LoadingUI loading;

	/// <summary>
	/// Calling this twice shows one overlay; the screen and any modal dialog are hidden underneath
	/// it, and HideBuffering reverses both.
	/// </summary>
	public virtual void ShowBuffering()
	{
		if (buffering == null)
		{
			buffering = (AnimationFX)Instantiate(bufferingGuiPrefab);
			if (gui) gui.hide = true;
			if (modalDialog) modalDialog.hide = true;
		}
	}

	public virtual void HideBuffering()
	{
		if (buffering != null)
		{
			if (gui) gui.hide = false;
			if (modalDialog) modalDialog.hide = false;
			// Only the AnimationFX component is destroyed here, not its GameObject.
			Destroy(buffering);
			buffering = null;
		}
	}
	
	void SetFullscreenLabel()
	{
		// The btn text will show up as "Go Windowed" when we're fullscreen, and "Go Fullscreen" when we're not
		if (gui["BtnTxt_Fullscreen"] != null)
			gui["BtnTxt_Fullscreen"].ShowLocalizedText(Screen.fullScreen ? "Windowed" : "FullScreen");
	}

    /// <summary>
    /// The old screen is destroyed first; an unknown id leaves gui null, which ends the loop in
    /// Start, and skips the common setup below.
    /// </summary>
    void ChangeGui(string id)
	{
		DestroyGui();
		
		switch (id)
		{
			case "title":
				// Demo builds swap in separate title and track prefabs.
				if (LCGame.Inst && LCGame.Inst.IsDemo)
					gui = (AnimationFX)Instantiate(demoTitleGuiPrefab);
				else
					gui = (AnimationFX)Instantiate(titleGuiPrefab);
				break;
			
			case "genderColor":
				gui = (AnimationFX)Instantiate(genderColorGuiPrefab);

				// remove left and right arrows
				gui["Btn_LeftArrow"].enabled = false;
				gui["Btn_RightArrow"].enabled = false;
				break;
			
			case "mode":
				gui = (AnimationFX)Instantiate(modeGuiPrefab);
				
				// hide the rollover images and blurbs
				gui["SimulationImage"].enabled = false;
				gui["SurvivalImage"].enabled = false;
				gui["Txt_BlurbSimulation"].enabled = false;
				gui["Txt_BlurbSurvival"].enabled = false;

				// set survival's initial state to enabled or disabled
				if (trackChoice.pair.HasUnlockedSurvivalTrack)
				{
					gui["Btn_Survival"].tintMod.a = 1;
					gui["Btn_Survival"].isButton = true;
				}
				else
				{
					gui["Btn_Survival"].tintMod.a = 0.5f;
					gui["Btn_Survival"].isButton = false;
				}
				
				// set simulation's initial state to enabled or disabled
				if (trackChoice.pair.HasUnlockedSimulationTrack)
				{
					gui["Btn_Simulation"].tintMod.a = 1;
					gui["Btn_Simulation"].isButton = true;
				}
				else
				{
					gui["Btn_Simulation"].tintMod.a = 0.5f;
					gui["Btn_Simulation"].isButton = false;
				}
				
				break;
			
			case "track":
				if (LCGame.Inst && LCGame.Inst.IsDemo)
					gui = (AnimationFX)Instantiate(demoTrackGuiPrefab);
				else
					gui = (AnimationFX)Instantiate(trackGuiPrefab);
				// save the current track, to persist what was selected here
				if (LCGame.Inst)
					LCGame.Inst.Save();
				
				// trackUI is refreshed only here, and Btn_Next on the track screen reads from it.
				trackUI = (TrackUI)gui.GetComponent(typeof(TrackUI));
				break;
			
			case "instructions":
				gui = (AnimationFX)Instantiate(instructionsGuiPrefab);
				break;
			
			default:
				print("unknown gui id: " + id);
				return;
		}
		
		// common stuff for all GUIs
		gui.name = id;
		// Same depth for every screen, so dialogs opened over them need their own ordering.
		gui.depth = 10;
		gui.audioSource = audioSourceForUISounds;
		
		// let the menu FX know what's shows so it can adapt if needed
		menuFX.OnChangeState(id);
	}
	
	void DestroyGui()
	{
		if (gui != null)
		{
			Destroy(gui.gameObject);
			gui = null;
		}
	}
	
	// call this to load the selected track
	void LoadTrack()
	{
		// Does nothing when the chosen mode is not unlocked, leaving the current screen and its
		// input in place.
		if (selectedSimulationTrack)
		{
			// verify that we've unlocked this track both on cytera's end, and in our file (important for autoplay)
			if (trackChoice.pair.HasUnlockedSimulationTrack)
			{
				// destroy my gui so input doesn't continue after loading
				DestroyGui();
				
				loading = (LoadingUI)Instantiate(loadingGuiPrefab);
				// Shows the loading screen with a fixed 0.25 value while LCGame loads the track.
				loading.JustFakeIt(0.25f);
				
				// load track
				LCGame.Inst.LoadTrack(trackChoice.pair.simulationTrack.id);
			}
		}
		else
		{
			// verify that we've unlocked this track both on cytera's end, and in our file (important for autoplay)
			if (trackChoice.pair.HasUnlockedSurvivalTrack)
			{
				// destroy my gui so input doesn't continue after loading
				DestroyGui();
				
				loading = (LoadingUI)Instantiate(loadingGuiPrefab);
				loading.JustFakeIt(0.25f);
	
				// load track
				LCGame.Inst.LoadTrack(trackChoice.pair.survivalTrack.id);
			}
		}
	}

	object WaitingOnCytera()
	{
		// Returns null without a manager, so Start treats a missing CyteraMgr as not pending.
		return CyteraMgr.Inst ? (object)CyteraMgr.Inst.Pending : null;
	}
	
	/// <summary>
	/// Waits for the intro animation, then for CyteraMgr and localization, then loops until gui
	/// is null, which only happens after LoadTrack destroys it.
	/// </summary>
	public virtual System.Collections.IEnumerator Start()
	{
		menuFX = (MainMenuFX)GetComponent(typeof(MainMenuFX));
		
		// wait for menu fx part of the intro to finish
		while (menuFX.IsIntroAnimationPlaying())
			yield return null;
		
		// show buffering while we wait for cytera to finish initializing
		if (RuntimeServices.ToBool(WaitingOnCytera()) || LocalizationMgr.Inst.isPending)
		{
			ShowBuffering();
			while (RuntimeServices.ToBool(WaitingOnCytera()) || LocalizationMgr.Inst.isPending)
				yield return null;
			HideBuffering();
		}
		
		// pick a state to start with
		if (!LCGame.Inst.Attribs.ContainsKey("MainMenuState"))
			LCGame.Inst.Attribs["MainMenuState"] = "title";
		
		// show main menu when done
		this.SendMessage("StartMusic");
        ChangeGui(LCGame.Inst.Attribs["MainMenuState"]);
		
		// The yield at the top of each pass lets a GUI created by ChangeGui run a frame before its
		// clicks are read.
		while (gui)
		{
			yield return null;
			string guiName = gui.name;
			
		    if (guiName == "title")
			{
				// The label is refreshed every frame while waiting, because the fullscreen state
				// can change outside this button.
				SetFullscreenLabel();
				while (!gui.HasClick)
				{
					yield return null;
					SetFullscreenLabel();
				}

				switch (gui.Click.id)
				{
				    case "Btn_Play":
				        ChangeGui("genderColor");
				        break;
					case "Btn_Quality":
						// The menu loop stays blocked here until the dialog destroys itself.
						AnimationFX qualityDialog = (AnimationFX)Instantiate(qualitysettingsGuiPrefab);
                        while (qualityDialog)
                            yield return null;
						qualityDialog = null;
						break;
				    case "Btn_Fullscreen":
				        if (Screen.fullScreen)
						{
							Screen.fullScreen = false;
						}
				        else
						{
							// go fullscreen at 1024x768
							Screen.SetResolution(1024, 768, true);
						}
				        break;
				    case "Btn_EnterCode":
                        // Kept in the modalDialog field, so buffering can hide this dialog.
                        modalDialog = (AnimationFX)Instantiate(enterCodeGuiPrefab);
                        while (modalDialog)
                            yield return null;
						modalDialog = null;
				        break;
					case "Btn_PlayFullVersion":
						CyteraMgr.Inst.Track(TrackEvent.GetFullGame);
						Application.OpenURL(LocalizationMgr.Inst["FullVersionURL"]);
						break;
					case "Btn_MoreTronGames":
						CyteraMgr.Inst.Track(TrackEvent.RequestMoreGames);
						Application.OpenURL(LocalizationMgr.Inst["TronGamesURL"]);
						break;
			    }
			}
		    else if (guiName == "genderColor")
			{
				// The model is reloaded every time this screen's loop runs, including after each
				// click.
				yield return StartCoroutine(menuFX.LoadModel());

			    while (!gui.HasClick) yield return null;

				// select stuff
			    switch (gui.Click.id)
			    {
			        case "Btn_GenderMale":
						// SetGender returns true only when the gender actually changed, so the
						// model reloads only then; the colour buttons do the same with
						// EnableBlackGuard.
						if (CustomizationMgr.Inst.SetGender(CustomizationMgr.Gender.Male))
							yield return StartCoroutine(menuFX.LoadModel());
						break;
			        case "Btn_GenderFemale":
						if (CustomizationMgr.Inst.SetGender(CustomizationMgr.Gender.Female))
							yield return StartCoroutine(menuFX.LoadModel());
			            break;
					case "Btn_BackArrow":
			            ChangeGui("title");
			            break;
					case "Btn_Go":
			            ChangeGui("track");
			            break;
			        case "Btn_ColorBlue":
						if (CustomizationMgr.Inst.EnableBlackGuard(false))
							yield return StartCoroutine(menuFX.LoadModel());
			            break;
			        case "Btn_ColorTeal":
						if (CustomizationMgr.Inst.EnableBlackGuard(false))
							yield return StartCoroutine(menuFX.LoadModel());
			            break;
			        case "Btn_ColorGreen":
						if (CustomizationMgr.Inst.EnableBlackGuard(false))
							yield return StartCoroutine(menuFX.LoadModel());
			            break;
			    }
			}
		    else if (guiName == "track")
			{
                while (!gui.HasClick) yield return null;
				
				switch (gui.Click.id)
			    {
			        case "Btn_BackArrow":
			            ChangeGui("genderColor");
			            break;
			        case "Btn_Next":
						trackChoice = trackUI.CurrentChoice();
						if (LCGame.Inst.IsDemo)
						{
							// Demo builds skip mode choice and always use the simulation track.
							selectedSimulationTrack = true;
							ChangeGui("instructions");
						}
						else
							ChangeGui("mode");
			            break;
					case "Btn_Invisable_TronGames":
						CyteraMgr.Inst.Track(TrackEvent.RequestMoreGamesHidden);
						Application.OpenURL(LocalizationMgr.Inst["TronGamesURL"]);
						break;
			    }
			}
		    else if (guiName == "instructions")
			{
                while (!gui.HasClick) yield return null;
				
				switch (gui.Click.id)
			    {
			        case "Btn_BackArrow":
						if (LCGame.Inst && LCGame.Inst.IsDemo)
				            ChangeGui("track");
						else
				            ChangeGui("mode");
			            break;
					case "Btn_Go":
						LoadTrack();
						break;
			    }
			}
		    else if (guiName == "mode")
			{
				while (!gui.HasClick)
				{
					yield return null;
					// Polled every frame, so the rollover image, title and blurb follow the
					// hovered button until a click.
					bool overSurvivalImage = gui.Hover == gui["Btn_Survival"];
					bool overSimulationImage = gui.Hover == gui["Btn_Simulation"];
					
					// show/hide SurvivalImage, Txt_TitleSurvival and Txt_BlurbSurvival as rollover FX
					gui["SurvivalImage"].enabled = overSurvivalImage;
					gui["Txt_TitleSurvival"].enabled = overSurvivalImage;
					gui["Txt_BlurbSurvival"].enabled = overSurvivalImage;
					
					// show/hide SimulationImage, Txt_TitleSimulation and Txt_BlurbSimulation as rollover FX
					gui["SimulationImage"].enabled = overSimulationImage;
					gui["Txt_TitleSimulation"].enabled = overSimulationImage;
					gui["Txt_BlurbSimulation"].enabled = overSimulationImage;
				}
				
				switch (gui.Click.id)
			    {
			        case "Btn_BackArrow":
			            ChangeGui("track");
			            break;
			        case "Btn_Simulation":
						selectedSimulationTrack = true;
						if (LCGame.Inst.ShowInstructions)
							ChangeGui("instructions");
						else
							LoadTrack();
			            break;
			        case "Btn_Survival":
						selectedSimulationTrack = false;
						if (LCGame.Inst.ShowInstructions)
							ChangeGui("instructions");
						else
							LoadTrack();
			            break;
			    }
			}
		}
	}
}
