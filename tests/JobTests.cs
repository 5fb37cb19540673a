// One test a job of the game, run through the example as a user runs it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test begins with Game.Start, Game.Race or Game.Managers, which reset the player and, for
/// the first two, delete the shared save file; the engine and Time, Input and Screen are static, so
/// the tests rely on the assembly-wide switch in Game that stops them from running in parallel.
/// </summary>
public class StartTests
{
	[Fact]
	public void FirstStartPlaysTheIntroThenOpensTheTitleWithTheMenuMusic()
	{
		Game.Start(false);
		// One second after a fresh start is still inside the intro, so the rez effect exists, the
		// camera root hangs under CameraIntro and the title's Play button is not drawn yet.
		Game.Run("wait 1");
		// the bike rezzes in while the camera rides the intro track
		Assert.NotNull(Object.FindObjectOfType(typeof(BikeResFX)));
		Assert.Equal("CameraIntro", GameObject.Find("CameraRoot").transform.parent.name);
		Assert.Null(Game.Drawn("Btn_Play"));
		// Six seconds in total is past the intro: the rez effect is gone, the camera root has no
		// parent and the five title buttons are drawn.
		Game.Run("wait 5", "show");
		Assert.Null(Object.FindObjectOfType(typeof(BikeResFX)));
		Assert.Null(GameObject.Find("CameraRoot").transform.parent);
		foreach (string button in new[] { "Btn_Play", "Btn_Quality", "Btn_Fullscreen", "Btn_EnterCode", "Btn_MoreTronGames" })
			Assert.NotNull(Game.Drawn(button));
		Assert.NotNull(Game.Drawn("Full screen"));
		// Assert.Contains on a list compares whole lines, so the two leading spaces must be
		// printed exactly as written.
		Assert.Contains("  sound  MenuMusic1", Game.Output);
		// the common bundle's music is registered under its own names
		Assert.True(ResourceMgr.Inst.Find<AssetResource>("MusicUrbanEasy").IsLoaded);
		// Debug.LogError adds each message to Engine.Errors, so an empty list means that nothing
		// logged an error during the whole start.
		Assert.Empty(Engine.Errors);
	}
}

public class TitleTests
{
	/// <summary>
	/// Full screen is toggled twice to check both ways: turning it on gives 1024 by 768 and the
	/// label Windowed, and turning it off goes through Screen.Reset back to 750 by 500 and the
	/// label Full screen.
	/// </summary>
	[Fact]
	public void FullscreenTogglesWithItsLabelAndMoreGamesTracksAndOpensTheUrl()
	{
		Game.Start(false);
		Game.Run("wait 6", "click Btn_Fullscreen");
		Assert.True(Screen.fullScreen);
		Assert.Equal(1024, Screen.width);
		Assert.Equal(768, Screen.height);
		Assert.NotNull(Game.Drawn("Windowed"));
		Game.Run("click Btn_Fullscreen");
		Assert.False(Screen.fullScreen);
		Assert.Equal(750, Screen.width);
		Assert.Equal(500, Screen.height);
		Assert.NotNull(Game.Drawn("Full screen"));
		Game.Run("click Btn_MoreTronGames");
		// The tracking call and the opened url both reach Game.Output, the url through the "[url]
		// " prefix that Application.OpenURL adds.
		Assert.Contains("portal: track(RequestMoreGames)", Game.Output);
		Assert.Contains("[url] https://games.example.org/more-games", Game.Output);
	}
}

public class QualityTests
{
	/// <summary>
	/// Lite is expected to set the light render mode, drop the quality to Fastest, turn off the
	/// camera's glow and the ground's mirror and swap the ground to its fallback material; HD turns
	/// both effects on again.
	/// </summary>
	[Fact]
	public void QualityDialogSetsTheRenderModeWithItsEffectsAndGivesTheTitleBack()
	{
		Game.Start(false);
		Game.Run("wait 6", "click Btn_Quality", "wait 1", "click Btn_Lite", "wait 2");
		Assert.Equal(CustomizationMgr.RenderMode.Light, CustomizationMgr.Inst.renderMode);
		Assert.Equal(QualityLevel.Fastest, QualitySettings.currentLevel);
		// The selection marker's left edge must sit at x 225 once Lite is chosen.
		Assert.Equal(225, Game.Drawn("QualitySelect").rect.x);
		Assert.False(Camera.main.GetComponent<GlowEffect>().enabled);
		GameObject ground = GameObject.Find("Ground");
		Assert.False(ground.GetComponent<MirrorReflection>().enabled);
		Assert.Equal("GroundFallback", ground.renderer.sharedMaterial.name);
		Game.Run("click Btn_HD");
		Assert.True(Camera.main.GetComponent<GlowEffect>().enabled);
		Assert.True(ground.GetComponent<MirrorReflection>().enabled);
		// Lite is chosen again before Ok so that the race later starts in light mode; Ok closes
		// the dialog, which shows as its button no longer being drawn.
		Game.Run("click Btn_Lite", "click Btn_Ok");
		Assert.Null(Game.Drawn("Btn_Ok"));
		// The full-screen toggle answering here shows that the title takes clicks again once the
		// dialog is closed.
		Game.Run("click Btn_Fullscreen");
		Assert.True(Screen.fullScreen);
		// the race's camera glows as the mode says
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go", "wait 1", "click Btn_Next", "click Btn_Simulation", "click Btn_Go", "wait 4");
		// In the race the glow is off because the last mode chosen was Lite; calling
		// QualitySettings with HD directly, without the dialog, must turn on the glow of this
		// camera too.
		Assert.False(Camera.main.GetComponent<GlowEffect>().enabled);
		CustomizationMgr.Inst.QualitySettings(CustomizationMgr.RenderMode.HD);
		Assert.True(Camera.main.GetComponent<GlowEffect>().enabled);
	}
}

public class EnterCodeTests
{
	[Fact]
	public void CodesUnlockTheSecretTrackTheHunterAndTheSecretColourOnceEach()
	{
		Game.Start(false);
		// An empty field is refused as an invalid code; then a wrong code is tried and Back must
		// close the dialog, which shows as Submit no longer being drawn.
		Game.Run("wait 6", "click Btn_EnterCode", "wait 1", "click Btn_Submit");
		Assert.NotNull(Game.Drawn("That code is not valid."));
		Game.Run("type wrong", "click Btn_Submit", "click Btn_Back");
		Assert.Null(Game.Drawn("Btn_Submit"));
		// Codes match without regard to case: GridUnknown opens the track here, and gridunknown
		// later is refused only because it was already used.
		Game.Run("click Btn_EnterCode", "wait 1", "type GridUnknown", "click Btn_Submit", "wait 1");
		Assert.True(LCGame.Inst.FindTrack("UrbanSecret").isUnlocked);
		Assert.NotNull(Game.Drawn("Hidden Sector is open"));
		// The two frames give the rider model time to be replaced, after which a clone of the
		// hunter model must exist.
		Game.Run("click Btn_EnterCode", "wait 1", "type sectorpatrol", "click Btn_Submit", "frames 2");
		Assert.True(CustomizationMgr.Inst.isBlackGuard);
		Assert.NotNull(GameObject.Find("blackGuard(Clone)"));
		// The secret-colour code also ends the hunter: isBlackGuard turns false and the light
		// cycle model comes back.
		Game.Run("click Btn_EnterCode", "wait 1", "type uniqueuser", "click Btn_Submit", "frames 2");
		Assert.True(CustomizationMgr.Inst.usingSecretColor);
		Assert.False(CustomizationMgr.Inst.isBlackGuard);
		Assert.NotNull(GameObject.Find("LightCycle(Clone)"));
		Game.Run("click Btn_EnterCode", "wait 1", "type gridunknown", "click Btn_Submit");
		Assert.NotNull(Game.Drawn("That code was already used."));
		// the notices follow one another: the hunter's is showing once the track's has gone
		Game.Run("wait 6");
		// An alpha above 0.9 means that the hunter's notice is fully up, while the track's notice
		// is either no longer drawn or drawn fully transparent.
		Assert.True(Game.Drawn("You can now ride as a hunter").alpha > 0.9f);
		Assert.True(Game.Drawn("Hidden Sector is open") == null || Game.Drawn("Hidden Sector is open").alpha == 0);
	}
}

public class RiderTests
{
	[Fact]
	public void RiderScreenSwapsTheModelSetsTheColourAndLeadsBackOrOn()
	{
		Game.Start(false);
		Game.Run("wait 6", "click Btn_Play");
		Transform camera = GameObject.Find("CameraRoot").transform, sideview = GameObject.Find("SideviewLocation").transform;
		// before is the camera's distance to the side-view spot on entering the rider screen; two
		// seconds after the female button it must be less than half of that.
		float before = (camera.position - sideview.position).magnitude;
		Game.Run("wait 2", "click Btn_GenderFemale");
		Assert.True((camera.position - sideview.position).magnitude < before / 2);
		// buffering hides the screen while the female model's bundle loads
		Assert.NotNull(GameObject.Find("buffering(Clone)"));
		Assert.Null(Game.Drawn("Btn_Go"));
		// The blue colour is clicked two frames after the female button; within two more seconds
		// the bundle has loaded and Go is drawn again, with the female cycle in place of the light
		// cycle.
		Game.Run("frames 2", "click Btn_ColorBlue", "wait 2");
		Assert.NotNull(Game.Drawn("Btn_Go"));
		Assert.NotNull(GameObject.Find("femaleCycle(Clone)"));
		Assert.Null(GameObject.Find("LightCycle(Clone)"));
		Assert.Equal(445, Game.Drawn("Btn_GenderSelect").rect.x);
		Assert.Equal(425, Game.Drawn("Btn_ColorSelected").rect.x);
		// Blue is the palette's third entry, index 2, and the first player material's _GlowColor
		// must equal it.
		Assert.Equal(CustomizationMgr.Inst.palette[2], CustomizationMgr.Inst.playerMaterials[0].GetColor("_GlowColor"));
		// Back from the rider screen returns to the title, where the Enter Code button is drawn
		// again.
		Game.Run("click Btn_BackArrow");
		Assert.NotNull(Game.Drawn("Btn_EnterCode"));
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go");
		Transform bike = GameObject.Find("femaleCycle(Clone)").transform;
		float x = bike.position.x;
		Game.Run("wait 1");
		// Go sets the bike moving, and its x must grow by more than 10 within one second.
		Assert.True(bike.position.x > x + 10);
		Assert.NotNull(Game.Drawn("Btn_Next"));
		// the player's trail in the race glows in the chosen colour
		Game.Run("click Btn_Next", "click Btn_Simulation", "click Btn_Go", "wait 4", "key Space", "wait 7", "hold UpArrow", "wait 1");
		Material trail = GameObject.Find("LightRibbon").GetComponent<MeshRenderer>().sharedMaterial;
		// Assert.Same checks identity: the ribbon's renderer must draw with the very material
		// object that the Ribbon component holds.
		Assert.Same(CycleStatus.Inst.GetComponent<Ribbon>().ribbonMaterial, trail);
		Assert.Equal(CustomizationMgr.Inst.palette[2], trail.GetColor("_GlowColor"));
	}
}

public class RiderRuleTests
{
	[Fact]
	public void EachColourButtonEndsTheHunterRiderAndBringsBackTheCycle()
	{
		Game.Start(false);
		Game.Run("wait 6");
		// The hunter is switched on directly, without the code dialog, before the rider screen is
		// opened, so the hunter model is the one shown there.
		CustomizationMgr.Inst.EnableBlackGuard(true);
		Game.Run("click Btn_Play", "wait 1");
		Assert.NotNull(GameObject.Find("blackGuard(Clone)"));
		// Teal is palette entry 0; two frames after it is clicked the hunter is off, the glow is
		// teal and the light cycle is back.
		Game.Run("click Btn_ColorTeal", "frames 2");
		Assert.False(CustomizationMgr.Inst.isBlackGuard);
		Assert.Equal(CustomizationMgr.Inst.palette[0], CustomizationMgr.Inst.playerMaterials[0].GetColor("_GlowColor"));
		Assert.NotNull(GameObject.Find("LightCycle(Clone)"));
		// the secret colour or stealth turned off leaves the chosen colour
		CustomizationMgr custom = CustomizationMgr.Inst;
		custom.EnableSecretColor(true);
		// Turning the secret colour on and then off again must leave the teal, not the secret
		// colour.
		custom.EnableSecretColor(false);
		Assert.Equal(custom.palette[0], custom.playerMaterials[0].GetColor("_GlowColor"));
		custom.EnableStealth(true);
		// Stealth makes the glow black, and turning it off gives back palette entry 0.
		Assert.Equal(Color.black, custom.playerMaterials[0].GetColor("_GlowColor"));
		custom.EnableStealth(false);
		Assert.Equal(custom.palette[0], custom.playerMaterials[0].GetColor("_GlowColor"));
	}
}

public class TrackSelectionTests
{
	[Fact]
	public void UnlockedTracksAreChosenLockedOnesAreGreyAndOpeningSaves()
	{
		Game.Start(false);
		Game.Run("wait 6");
		UnlockMgr.Inst.UnlockTrack("UrbanMed", false);
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go", "wait 1");
		// The raw save text must contain this key and list exactly as written, with no spaces;
		// after UrbanMed is unlocked and the track screen is opened the list is [1,2].
		Assert.Contains("\"um\":[1,2]", File.ReadAllText(Game.Save));
		// Buttons of unlocked tracks are drawn at alpha 1 and locked ones at 0.5, with one Locked
		// label for each of the two locked tracks.
		Assert.Equal(1, Game.Drawn("Btn_Track2").alpha);
		Assert.Equal(0.5f, Game.Drawn("TrackLocked").alpha);
		Assert.Equal(0.5f, Game.Drawn("TrackSecretLocked").alpha);
		Assert.Equal(2, GUI.Screen.FindAll(e => e.content == "Locked").Count);
		Assert.NotNull(Game.Drawn("Secret"));
		Assert.NotNull(Game.Drawn("Downtown"));
		// Clicking a locked track changes nothing: Downtown is still the name shown.
		Game.Run("click TrackLocked");
		Assert.NotNull(Game.Drawn("Downtown"));
		// Btn_Track1 selects City Loop and moves the selection marker to x 35.
		Game.Run("click Btn_Track1", "wait 1");
		Assert.NotNull(Game.Drawn("City Loop"));
		Assert.Equal(35, Game.Drawn("Btn_TrackSelected").rect.x);
		Game.Run("click Btn_Next");
		Assert.NotNull(Game.Drawn("Btn_Simulation"));
		// Two Backs lead from the mode screen to the track screen and then to the rider screen
		// with its gender buttons.
		Game.Run("click Btn_BackArrow", "click Btn_BackArrow");
		Assert.NotNull(Game.Drawn("Btn_GenderFemale"));
	}
}

public class ModeTests
{
	[Fact]
	public void ModeShowsItsRolloverGreysALockedModeAndGoesThroughTheInstructionsToTheTrack()
	{
		Game.Start(false);
		// Hovering shows a mode's rollover image and text without choosing the mode.
		Game.Run("wait 6", "click Btn_Play", "wait 1", "click Btn_Go", "wait 1", "click Btn_Next", "hover Btn_Simulation");
		Assert.NotNull(Game.Drawn("SimulationImage"));
		Assert.NotNull(Game.Drawn("Race the track against the clock."));
		Assert.Null(Game.Drawn("SurvivalImage"));
		// Survival is drawn greyed at alpha 0.5, and clicking it leaves the mode screen up.
		Assert.Equal(0.5f, Game.Drawn("Btn_Survival").alpha);
		Game.Run("click Btn_Survival");
		Assert.NotNull(Game.Drawn("Btn_Simulation"));
		// With the page's instructions on, Simulation opens them, and Back from there returns to
		// the mode screen.
		Game.Run("click Btn_Simulation", "click Btn_BackArrow");
		Assert.NotNull(Game.Drawn("Btn_Simulation"));
		// with the page's instructions off a mode loads its track at once
		Game.Run("page instructions off", "click Btn_Simulation");
		Assert.Equal("UrbanEasy", LCGame.Inst.CurrTrack.id);
		// The 25% label must be drawn straight after the click, with no wait in between.
		Assert.NotNull(Game.Drawn("25%"));
	}
}

public class DemoMenuTests
{
	[Fact]
	public void DemoTitleOffersTheFullVersionAndItsTrackScreenGoesToTheInstructions()
	{
		Game.Start(true);
		// The demo title has a full-version button that sends a tracking call and opens a url; the
		// demo's track screen has no second track, and Next leads straight to Go with no mode
		// screen.
		Game.Run("wait 6", "click Btn_PlayFullVersion");
		Assert.Contains("portal: track(GetFullGame)", Game.Output);
		Assert.Contains("[url] https://games.example.org/full-version", Game.Output);
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go", "wait 1");
		Assert.Null(Game.Drawn("Btn_Track2"));
		Game.Run("click Btn_Next");
		Assert.NotNull(Game.Drawn("Btn_Go"));
		Assert.Null(Game.Drawn("Btn_Simulation"));
	}
}

public class RaceTests
{
	/// <summary>
	/// Rank names indexed by whole millions of score (Score / 1000000), two to a rank, so the array
	/// covers scores below 10000000: for example a score of 3400000 gives index 3, Rider.
	/// </summary>
	static readonly string[] Ranks = { "Rookie", "Rookie", "Rider", "Rider", "Veteran", "Veteran", "Champion", "Champion", "Grid Legend", "Grid Legend" };

	[Fact]
	public void HoldingUpDrivesToTheLastPieceWinsUnlocksSavesAndTheNextTrackIsRiddenRoundItsTurns()
	{
		// on this seed hunters met a cycle that rolled on through the countdown
		Game.Start(false, 28);
		Game.Run("wait 6", "click Btn_Play", "click Btn_Go", "click Btn_Next", "click Btn_Simulation", "click Btn_Go", "wait 1");
		// One second after Go the loading screen is drawn; three seconds later the pan-over is
		// running and the next piece index is already 16.
		Assert.NotNull(Game.Drawn("Loading"));
		Game.Run("wait 3");
		Assert.Equal(TrackMgr.State.PanningOverScene, TrackMgr.Inst.state);
		Assert.Equal(16, TrackMgr.Inst.NextModIndex);
		// Space skips the pan-over, and seven seconds cover the countdown, after which the state
		// is Racing.
		Game.Run("key Space", "wait 7");
		Assert.Equal(TrackMgr.State.Racing, TrackMgr.Inst.state);
		// Capture keeps only the lines that show printed, so the race music is found in the
		// current state rather than in an earlier line.
		Assert.Contains("  sound  MusicUrbanEasy", Capture("show"));
		// the wheels grip as the cycle's friction curve says, in full at a standstill
		Vehicle vehicle = CycleStatus.Inst.GetComponent<Vehicle>();
		vehicle.frictionCurve = new WheelFrictionCurve { extremumValue = 20000, asymptoteSlip = 2, asymptoteValue = 10000 };
		Engine.Step();
		// After one step the wheel's forward friction holds the curve's asymptoteValue of 10000,
		// so the curve set on the Vehicle has reached its wheel.
		Assert.Equal(10000, ((WheelCollider)vehicle.GetComponentInChildren(typeof(WheelCollider))).forwardFriction.asymptoteValue);
		float energy = CycleStatus.Inst.energy;
		Game.Run("hold UpArrow", "wait 2");
		// Two seconds of held throttle must give a speed over 50 and carry the cycle past piece 2
		// while losing less than 0.01 energy.
		Assert.True(CycleStatus.Inst.Actuator.output.speed > 50);
		Assert.True(TrackMgr.Inst.CurrentMod.Index > 2);
		Assert.True(CycleStatus.Inst.energy > energy - 0.01f);
		// BonusPopup steps 450 frames, 15 seconds at the 1/30 s frame length, while the throttle
		// is still held; 1 to 31 frames is about one second of popup at 30 frames a second.
		Assert.InRange(BonusPopup(), 1, 31);
		Assert.True(TrackMgr.Inst.HasWon);
		Assert.NotNull(Game.Drawn("Track complete"));
		// what was collected, and no more, is in the score
		Assert.NotNull(Game.Drawn(TrackMgr.Inst.collectiblesCollected + "/15"));
		// The score is rebuilt from its parts and must match within 2 points: 500000 for each
		// collectable, 150000 for each derezzed hunter, plus the win bonus; for example 3
		// collectables and 1 hunter give 1650000 plus the bonus.
		Assert.InRange(TrackMgr.Inst.Score - 500000 * TrackMgr.Inst.collectiblesCollected - 150000 * TrackMgr.Inst.blackGuardsDerezzed - TrackMgr.Inst.winBonus, -2, 2);
		Assert.NotNull(Game.Drawn(Ranks[TrackMgr.Inst.Score / 1000000]));
		Assert.True(TrackMgr.Inst.winBonus > 0);
		Assert.True(LCGame.Inst.FindTrack("UrbanMed").isUnlocked);
		// This win extends the saved list from [1,2] to [1,2,60].
		Assert.Contains("\"um\":[1,2,60]", File.ReadAllText(Game.Save));
		// Continue leads to the track screen, where the second track is now selectable and time
		// runs at normal speed again.
		Game.Run("release UpArrow", "click Btn_Continue", "wait 3");
		Assert.NotNull(Game.Drawn("Btn_Track2"));
		Assert.NotNull(Game.Drawn("Downtown"));
		Assert.Equal(1, Time.timeScale);
		// the walls keep a rider who turns with the track on it to the finish
		Game.Run("click Btn_Track2", "click Btn_Next", "click Btn_Simulation", "click Btn_Go", "wait 4", "key Space", "wait 7");
		// Ride steers for at most 900 frames towards a speed of 200 and stops early once the race
		// is won.
		Game.Ride(200, 900);
		Assert.InRange(BonusPopup(), 1, 31);
		Assert.True(TrackMgr.Inst.HasWon);
		Assert.Equal("UrbanMed", LCGame.Inst.CurrTrack.id);
		Assert.NotNull(Game.Drawn("Track complete"));
	}

	// the frames of the win bonus's popup, in whole points and rising from the time row, over the
	// results' first seconds: it shows once, for a second
	static int BonusPopup()
	{
		int popup = 0;
		for (int i = 0; i < 450; i++)
		{
			Engine.Step();
			GUI.Entry bonus = Game.Drawn("+" + Mathf.FloorToInt(TrackMgr.Inst.winBonus));
			// A frame counts only while the bonus is above 0, its text is the bonus rounded down
			// (a bonus of 12345.7 must be drawn as +12345) and its rect lies inside x 375 to 575
			// and y 0 to 200.
			if (TrackMgr.Inst.winBonus > 0 && bonus != null && bonus.rect.xMin >= 375 && bonus.rect.xMax <= 575 && bonus.rect.yMin >= 0 && bonus.rect.yMax <= 200) popup++;
		}
		return popup;
	}

	static List<string> Capture(string command)
	{
		// The lines the command adds are those from the count taken before it to the end of the
		// list.
		int from = Game.Output.Count;
		Game.Run(command);
		return Game.Output.GetRange(from, Game.Output.Count - from);
	}

	[Fact]
	public void StandingStillRunsOutOfEnergyThenPlayAgainRestartsAndMainMenuLeaves()
	{
		Game.Race(false);
		// full is the energy bar's width at the start of the race; three idle seconds must shrink
		// it, and forty in all must use up the energy so that no CycleStatus is left.
		float full = Game.Drawn("HUD_EnergyBar").rect.width;
		Game.Run("wait 3");
		Assert.True(Game.Drawn("HUD_EnergyBar").rect.width < full);
		Game.Run("wait 37");
		Assert.Null(CycleStatus.Inst);
		Assert.NotNull(Game.Drawn("Out of energy"));
		// Play again reports an endGame to the portal and, after the pan-over and countdown, races
		// again with energy above 0.8.
		Game.Run("click Btn_PlayAgain", "wait 1");
		Assert.Contains(Game.Output, line => line.StartsWith("portal: endGame(1, "));
		Game.Run("wait 4", "key Space", "wait 7");
		Assert.Equal(TrackMgr.State.Racing, TrackMgr.Inst.state);
		Assert.True(CycleStatus.Inst.energy > 0.8f);
		// Draining all the energy ends the race, so two seconds later the results' Main Menu
		// button is there and leads to a screen that draws Btn_Next.
		CycleStatus.Inst.DrainEnergy(1);
		Game.Run("wait 2", "click Btn_MainMenu", "wait 1");
		Assert.NotNull(Game.Drawn("Btn_Next"));
	}

	[Fact]
	public void PauseStopsTimeAsksBeforeLeavingAndTogglesSoundAndFullScreen()
	{
		Game.Race(false);
		// P pauses with timeScale at 0, and Resume sets it above 0 again.
		Game.Run("key P", "wait 1");
		Assert.Equal(0, Time.timeScale);
		Game.Run("click Btn_Resume", "wait 1");
		Assert.True(Time.timeScale > 0);
		// Mute pauses the AudioListener and swaps its button to Btn_MuteOff, and the full-screen
		// icon turns full screen on.
		Game.Run("click Btn_Mute", "click Btn_FullScreenIcon");
		Assert.True(AudioListener.pause);
		Assert.NotNull(Game.Drawn("Btn_MuteOff"));
		Assert.True(Screen.fullScreen);
		Game.Run("click Btn_Pause", "wait 1", "click Btn_MainMenu");
		// Main Menu during a pause asks first; No closes the question and leaves time at 0, while
		// Yes loads the menu level and sets timeScale back to 1.
		Assert.NotNull(Game.Drawn("Leave this race? Your progress in it will be lost."));
		Game.Run("wait 1", "click Btn_No");
		Assert.Null(Game.Drawn("Btn_Yes"));
		Assert.Equal(0, Time.timeScale);
		Game.Run("click Btn_MainMenu", "wait 1", "click Btn_Yes", "wait 2");
		Assert.Equal("LightCycleMainMenu", Engine.LevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void DemoWinOffersTheFullVersion()
	{
		Game.Race(true);
		// Fifteen seconds of held throttle finish the demo track; the win's full-version button
		// sends the DemoEnd tracking call and opens a url.
		Game.Run("hold UpArrow", "wait 15", "release UpArrow", "click Btn_PlayFullVersion");
		Assert.Contains("portal: track(DemoEnd)", Game.Output);
		Assert.Contains("[url] https://games.example.org/full-version", Game.Output);
	}
}

public class GameDataTests
{
	[Fact]
	public void PublishDataGivesOneStreamedPlayerPerPieceAndLCGameItsTracksAndUnlockGraph()
	{
		LCPublishData data = Scenes.PublishData(false);
		// regenerating replaces the generated players instead of adding more
		data.RegenerateProducts();
		List<PublishData.Player> generated = data.streamedPlayers.FindAll(p => p.isGenerated);
		// Exactly four generated players, one for each piece, compared after sorting by path so
		// that the order of generation does not matter; each holds a single additive level.
		Assert.Equal(new[] { "Finish.unity3d", "Left.unity3d", "Right.unity3d", "Straight.unity3d" }, generated.Select(p => p.path).OrderBy(p => p));
		Assert.True(generated.TrueForAll(p => p.levels.Count == 1 && p.levels[0].isAdditive));

		// Game.Managers starts the player with a save path of its own, so the tests' save file is
		// not touched.
		LCGame game = Game.Managers().GetComponent<LCGame>();
		Assert.Equal(new[] { "UrbanMed", "UrbanEasySurvival" }, game.FindTrack("UrbanEasy").unlocks);
		Assert.Equal("UrbanEasySurvival", game.FindTrack("UrbanEasy").survivalSibling);
		Assert.Equal("UrbanMedSurvival", game.FindSurvivalTrack(2).id);
		// Survival track 1 must list 3 lazyMods, and the Arena track runs 3 laps with
		// ArenaSurvival as its survival sibling.
		Assert.Equal(3, game.FindSurvivalTrack(1).lazyMods.Count);
		Assert.Equal(3, ((LCGame.ArenaTrack)game.FindTrack("Arena")).lapCount);
		Assert.Equal("ArenaSurvival", game.FindTrack("Arena").survivalSibling);
		Assert.False(game.FindTrack("UrbanSecret").isUnlocked);
		// An unknown id gives null rather than throwing.
		Assert.Null(game.FindTrack("Nowhere"));
		Assert.Equal(VoxelAABB.Side.West, game.FindMod("Left").data.exitSide);
	}
}

public class TrackThingsTests
{
	[Fact]
	public void CollectablesBoostRechargeAndTrafficWorkOnTheWay()
	{
		Game.Race(false);
		// Half the energy is drained first so that the recharge can be seen later.
		CycleStatus.Inst.DrainEnergy(0.5f);
		float drained = CycleStatus.Inst.energy;
		// over the first collectable, a little to the right, onto the boost lane, and straight on again
		Game.Run("hold UpArrow", "frames 9", "hold RightArrow", "frames 8", "release RightArrow", "hold LeftArrow", "frames 8", "release LeftArrow");
		Assert.True(TrackMgr.Inst.collectiblesCollected > 0);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(CivilianTraffic)));
		Game.Run("wait 0.5");
		// Half a second on the boost lane must raise the energy by more than 0.1, set boosting and
		// widen the camera's field of view past 70.
		Assert.True(CycleStatus.Inst.energy > drained + 0.1f);
		Assert.True(CycleStatus.Inst.Actuator.output.isBoosting);
		Assert.True(Camera.main.fieldOfView > 70);
		Transform player = CycleStatus.Inst.transform;
		// Each car must be ahead of the player or less than 2 * VoxelAABB.kSizeToMeter behind it
		// in z.
		foreach (Object car in Object.FindObjectsOfType(typeof(CivilianTraffic)))
			Assert.True(((CivilianTraffic)car).transform.position.z > player.position.z - 2 * VoxelAABB.kSizeToMeter);
		// back to the middle, out of the hunters' way, and on to the finish
		Game.Ride(200, 900);
		Game.Run("wait 3");
		// Three seconds after the ride the results show collected over spawned, for example 12/15.
		Assert.NotNull(Game.Drawn(TrackMgr.Inst.collectiblesCollected + "/" + TrackMgr.Inst.collectiblesSpawned));
	}
}

public class HunterTests
{
	[Fact]
	public void HuntersDerezOnThePlayersTrailForPointsAndNoticesAndTurnFromWalls()
	{
		// on this seed a hunter that overtook the player runs into its trail
		Game.Race(false, 1);
		// a hunter heading for the wall on its right is turned away by its whisker: one step with
		// the wall and one without, from the same place
		Transform piece = TrackMgr.Inst.CurrentMod.transform;
		// A hunter is made from the piece's spawner prefab at local (25, 0.3, 17.5) and given one
		// step to start up.
		BlackGuard hunter = (BlackGuard)Object.Instantiate(((SpawnBlackGuard)piece.GetComponentInChildren(typeof(SpawnBlackGuard))).prefab, piece.TransformPoint(new Vector3(25, 0.3f, 17.5f)), piece.rotation);
		Engine.Step();
		BoxCollider wall = piece.Find("EastWall").GetComponent<BoxCollider>();
		// heading switches the east wall on or off, puts the hunter back at the same place turned
		// 30 degrees to the right, steps once and returns the y of Cross(piece forward, hunter
		// forward), which is the sine of its yaw off the piece: 0.5 if it did not turn at all.
		System.Func<bool, float> heading = walled => {
			wall.enabled = walled;
			hunter.transform.position = piece.TransformPoint(new Vector3(25, -0.2f, 17.5f));
			hunter.transform.rotation = piece.rotation * Quaternion.Euler(0, 30, 0);
			hunter.rigidbody.velocity = Vector3.zero;
			Engine.Step();
			return Vector3.Cross(piece.forward, hunter.transform.forward).y;
		};
		float open = heading(false), walled = heading(true);
		// With the wall in place the hunter must have turned further away from it, so the sine is
		// smaller than with the wall off.
		Assert.True(walled < open);
		// at fifty frames a second, one step a frame: the step's turn from 30 degrees off the
		// piece is given in degrees
		Engine.FrameLength = Time.fixedDeltaTime;
		// Asin turns the sine back into degrees, so a sine of 0.45 gives about 26.7 degrees, a
		// turn of 30 - 26.7 = 3.3, and DeltaAngle must match within half a degree.
		double turnedTo = System.Math.Asin(heading(false)) * Mathf.Rad2Deg;
		// The frame length goes back to 1/30 s for the rest of the test.
		Engine.FrameLength = 1f / 30f;
		Assert.InRange(hunter.DeltaAngle - (30 - turnedTo), -0.5, 0.5);
		Game.Run("hold UpArrow");
		int most = 0;
		float slowest = 1;
		bool popup = false, chased = false;
		List<BlackGuard> overtook = new List<BlackGuard>();
		for (int i = 0; i < 300; i++)
		{
			// The derez count and the living hunters are taken before each step so that the step's
			// changes can be compared with them.
			int derezzed = TrackMgr.Inst.blackGuardsDerezzed;
			List<BlackGuard> alive = new List<BlackGuard>(BlackGuardMgr.Inst.guards);
			Engine.Step();
			// a hunter derezzes once: no more derezzes than hunters gone
			Assert.InRange(TrackMgr.Inst.blackGuardsDerezzed - derezzed, 0, alive.FindAll(g => !g).Count);
			// a hunter that had overtaken the player is gone with a derez: it ran into the
			// player's trail, the only one it does not ignore
			chased |= TrackMgr.Inst.blackGuardsDerezzed > derezzed && alive.Exists(g => overtook.Contains(g) && !BlackGuardMgr.Inst.guards.Contains(g));
			float pole = CycleStatus.Inst.GetComponent<FlowFieldSensor>().polePosition;
			// A hunter whose pole position passes the player's is recorded as having overtaken;
			// repeats in the list do no harm, since it is only searched with Contains.
			overtook.AddRange(BlackGuardMgr.Inst.guards.FindAll(g => g.Cycle.sampler.polePosition > pole));
			most = System.Math.Max(most, BlackGuardMgr.Inst.guards.Count);
			slowest = System.Math.Min(slowest, Time.timeScale);
			// +150000 is the derez popup, the same 150000 for each hunter as in the race score.
			popup |= Game.Drawn("+150000") != null;
		}
		// At least two hunters alive at once and never more than MaxCount; slowest below 1 shows
		// that time was slowed at some point during the run.
		Assert.InRange(most, 2, BlackGuardMgr.MaxCount);
		Assert.True(chased);
		Assert.True(TrackMgr.Inst.blackGuardsDerezzed > 0);
		Assert.True(popup);
		Assert.True(slowest < 1);
		Assert.Contains(Game.Output, line => line.StartsWith("portal: submitGameEvent(") && line.Contains("derez"));
	}
}

public class AchievementTests
{
	[Fact]
	public void RaceEndChecksAreSentAndNoticedOneAtATime()
	{
		// on this seed a rider who lets go a while derezzes hunters and gathers all: more points
		// than the score holds
		Game.Race(false, 19);
		Game.Run("hold UpArrow", "wait 2", "release UpArrow", "wait 4", "hold UpArrow", "wait 15");
		// The score lies between 9000000 and MaxScore, and the score text drawn is the one that
		// MakeIntoScore formats.
		Assert.InRange(TrackMgr.Inst.Score, 9000000, CycleStatus.MaxScore);
		Assert.NotNull(Game.Drawn(HudUI.MakeIntoScore(TrackMgr.Inst.Score)));
		Assert.NotNull(Game.Drawn("Grid Legend"));
		Assert.Contains("portal: submitGameEvent(no damage taken)", Game.Output);
		Assert.Contains("portal: submitGameEvent(finished track under 75 seconds)", Game.Output);
		Assert.Contains("portal: submitGameEvent(gathered all collectibles)", Game.Output);
		Assert.Contains("portal: submitGameEvent(highest rank)", Game.Output);
		HashSet<string> seen = new HashSet<string>();
		// Two notices taken seven seconds apart must differ, so the notices follow one another
		// instead of showing the same one again.
		for (int i = 0; i < 2; i++)
		{
			seen.Add(Notice());
			Game.Run("wait 7");
		}
		Assert.True(seen.Count > 1);
	}

	// the one notice showing next: its second line
	static string Notice()
	{
		// Steps up to 300 frames until an Achievement unlocked heading is more than half visible;
		// exactly one may be, and the entry drawn right after it holds its second line.
		for (int i = 0; i < 300 && !GUI.Screen.Exists(e => e.content == "Achievement unlocked" && e.alpha > 0.5f); i++) Engine.Step();
		List<GUI.Entry> shown = GUI.Screen.FindAll(e => e.content == "Achievement unlocked" && e.alpha > 0.5f);
		Assert.Single(shown);
		return GUI.Screen[GUI.Screen.IndexOf(shown[0]) + 1].content;
	}
}

public class SurvivalTests
{
	[Fact]
	public void SurvivalStreamsFittingPiecesBuffersUnloadsAndEndsAsAWinByDistance()
	{
		// on this seed pieces queued while buffering once came to lie on one another
		Game.Start(false, 7);
		Game.Run("wait 6");
		UnlockMgr.Inst.UnlockTrack("UrbanEasySurvival", false);
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go", "wait 1", "click Btn_Next", "click Btn_Survival", "click Btn_Go", "wait 4", "key Space");
		bool buffered = false;
		// For 60 frames after Space: buffering counts only while its label is drawn and time
		// stands at 0, and any two pieces with different indices must have disjoint bounds.
		for (int i = 0; i < 60; i++)
		{
			Engine.Step();
			buffered |= Game.Drawn("Buffering") != null && Time.timeScale == 0;
			TrackMod[] mods = System.Array.ConvertAll(Object.FindObjectsOfType(typeof(TrackMod)), o => (TrackMod)o);
			foreach (TrackMod a in mods)
				foreach (TrackMod b in mods)
					Assert.True(a == b || a.Index == b.Index || a.Bounds.IsDisjoint(b.Bounds));
		}
		Assert.True(buffered);
		// By then at least six pieces have been queued.
		Assert.True(TrackMgr.Inst.NextModIndex >= 6);
		Game.Run("wait 7", "hold UpArrow", "wait 1");
		Assert.NotNull(Game.Drawn("Distance"));
		// a rider who turns with the pieces, until the energy runs out
		Game.Ride(45, 1800);
		Game.Run("wait 15");
		// After the ride the head index is past 0, and the run ends as a win with its distance
		// given in km.
		Assert.True(TrackMgr.Inst.HeadModIndex > 0);
		Assert.True(TrackMgr.Inst.HasWon);
		Assert.NotNull(Game.Drawn("Run complete"));
		Assert.Contains(GUI.Screen, e => e.content.EndsWith(" km"));
		Assert.True(TrackMgr.Inst.winBonus > 0);
	}
}

public class ArenaTests
{
	[Fact]
	public void ArenaShowsItsGoalCountsLapsAndIsWonAfterThree()
	{
		// on this seed no hunter crosses the arena in front of a rider on its inside
		Game.Start(false, 4);
		Game.Run("wait 6");
		UnlockMgr.Inst.UnlockTrack("Arena", false);
		CustomizationMgr.Inst.SetTrackChoice(3);
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go", "wait 1", "click Btn_Next", "click Btn_Simulation", "click Btn_Go", "wait 4", "key Space", "wait 1");
		Assert.NotNull(Game.Drawn("Complete three laps"));
		// a hunter across the loop's start, more than a piece behind the rider, is let go
		TrackMod across = System.Array.Find(System.Array.ConvertAll(Object.FindObjectsOfType(typeof(TrackMod)), o => (TrackMod)o), m => m.Index == 2);
		BlackGuard hunter = ((SpawnBlackGuard)across.GetComponentInChildren(typeof(SpawnBlackGuard))).prefab;
		hunter = (BlackGuard)Object.Instantiate(hunter, across.transform.TransformPoint(new Vector3(17.5f, 0.3f, 17.5f)), across.transform.rotation);
		Game.Run("frames 3");
		Assert.False(hunter);
		// Holding left keeps the rider on the circle, and the loop stops after 600 frames or on
		// the win.
		Game.Run("wait 6", "hold LeftArrow");
		bool secondLap = false;
		for (int i = 0; i < 600 && !TrackMgr.Inst.HasWon; i++)
		{
			// a rider on the arena's circle taps the throttle to keep a speed it can turn at
			Engine.SetKey(KeyCode.UpArrow, CycleStatus.Inst.Actuator.output.speed < 25);
			Engine.Step();
			// The second lap counts as seen when a Lap label and a 2 are drawn in the same frame.
			secondLap |= Game.Drawn("Lap") != null && Game.Drawn("2") != null;
		}
		Assert.True(secondLap);
		Assert.Equal(3, TrackMgr.Inst.currentLap);
		Assert.True(TrackMgr.Inst.HasWon);
	}
}

public class ProgressTests
{
	[Fact]
	public void TheNextStartLoadsTracksRiderQualityAndDerezCount()
	{
		Game.Start(false);
		Game.Run("wait 6");
		UnlockMgr.Inst.UnlockTrack("UrbanMed", false);
		// One derez is counted before the restart so that its count is saved.
		AchievementMgr.Inst.BlackGuardDerezzed(1);
		Game.Run("click Btn_Quality", "wait 1", "click Btn_Lite", "click Btn_Ok", "click Btn_Play", "wait 1", "click Btn_GenderFemale", "frames 3", "click Btn_ColorBlue", "click Btn_Go");

		// Restart keeps the save file, unlike Start, so the new game reads what the last one
		// stored.
		Game.Restart(false);
		Game.Run("wait 6");
		Assert.True(LCGame.Inst.FindTrack("UrbanMed").isUnlocked);
		Assert.False(LCGame.Inst.FindTrack("UrbanHard").isUnlocked);
		Assert.Equal(CustomizationMgr.Gender.Female, CustomizationMgr.Inst.gender);
		// Colour 2 is the blue chosen above, the same palette index as in the rider test.
		Assert.Equal(2, CustomizationMgr.Inst.glowColor);
		Assert.Equal(CustomizationMgr.RenderMode.Light, CustomizationMgr.Inst.renderMode);
		Assert.Equal(QualityLevel.Fastest, QualitySettings.currentLevel);
		// The mask after one derez must be 64, bit 6 alone.
		Assert.Equal(1 << 6, AchievementMgr.Inst.ToMask);
	}
}

public class PortalTests
{
	[Fact]
	public void RacesAreReportedAndThePortalsPauseAndVolumeReachTheGame()
	{
		Game.Race(false);
		// The start of the race is reported to the portal with simulation and time among its
		// values.
		Assert.Contains("portal: startGame(1, 0, 0, simulation, time)", Game.Output);
		Game.Run("portal pause on", "wait 1");
		Assert.Equal(0, Time.timeScale);
		// While the portal holds the pause, Resume changes nothing: time stays at 0 until the
		// portal lets go.
		Game.Run("click Btn_Resume", "wait 1");
		Assert.Equal(0, Time.timeScale);
		Game.Run("portal pause off", "click Btn_Resume", "wait 1");
		Assert.True(Time.timeScale > 0);
		Game.Run("portal volume 0.5");
		Assert.Equal(0.5f, AudioListener.volume);
		// Mute sets the volume to 0, and MuteOff gives back the portal's 0.5 rather than 1.
		Game.Run("click Btn_Mute");
		Assert.Equal(0, AudioListener.volume);
		Game.Run("click Btn_MuteOff");
		Assert.Equal(0.5f, AudioListener.volume);
		CycleStatus.Inst.DrainEnergy(1);
		Game.Run("wait 2", "click Btn_MainMenu", "wait 1");
		Assert.Contains(Game.Output, line => line.StartsWith("portal: endGame(1, ") && line.EndsWith(", simulation, time)"));
	}
}

public class MusicTests
{
	static List<string> Playing()
	{
		// Names of the clips that are playing and have Music in their name, one entry for each
		// playing source.
		List<string> playing = new List<string>();
		foreach (Object o in Object.FindObjectsOfType(typeof(AudioSource)))
			if (((AudioSource)o).isPlaying && ((AudioSource)o).clip.name.Contains("Music")) playing.Add(((AudioSource)o).clip.name);
		return playing;
	}

	[Fact]
	public void TheMenuPlaysItsFirstTrackThenOthersAndARacePlaysItsOwnUntilLeft()
	{
		Game.Start(false);
		Game.Run("wait 6");
		Assert.Equal(new[] { "MenuMusic1" }, Playing());
		// Ninety seconds later the menu has moved on to its second track.
		Game.Run("wait 90");
		Assert.Equal(new[] { "MenuMusic2" }, Playing());
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go", "wait 1", "click Btn_Next", "click Btn_Simulation", "click Btn_Go", "wait 4");
		Assert.Equal(new[] { "MusicUrbanEasy" }, Playing());
		// Escape opens the pause here; leaving through Main Menu and Yes brings back the first
		// menu track.
		Game.Run("key Space", "wait 7", "key Escape", "wait 1", "click Btn_MainMenu", "wait 1", "click Btn_Yes", "wait 3");
		Assert.Equal(new[] { "MenuMusic1" }, Playing());
	}
}

public class SceneComponentTests
{
	[Fact]
	public void TheTrampolinePansAndNudgesAndRainFallsOnUrbanMedAlone()
	{
		Game.Race(false);
		// On UrbanEasy the Rain object under Track is inactive.
		Assert.False(GameObject.Find("Track").transform.Find("Rain").gameObject.active);
		CycleStatus.Inst.DrainEnergy(1);
		Game.Run("wait 2", "click Btn_PlayAgain");
		// Play again goes through the trampoline level: up to 30 frames until it is loaded, then
		// one more step before its camera and cycle are measured.
		for (int i = 0; i < 30 && Engine.LevelName != "LightCycleTrampoline"; i++) Engine.Step();
		Engine.Step();
		Transform camera = Camera.main.transform, end = GameObject.Find("CamEnd").transform;
		// far is the camera's distance to CamEnd on arrival; the cycle moves forward in z, and one
		// second later the camera must be nearer.
		float far = (camera.position - end.position).magnitude;
		Assert.True(GameObject.Find("LightCycle").rigidbody.velocity.z > 0);
		Game.Run("wait 1");
		Assert.True((camera.position - end.position).magnitude < far);

		// A second fresh start within the same test chooses UrbanMed, unlocked just before, with
		// track choice 1, and there the rain is active.
		Game.Start(false);
		Game.Run("wait 6");
		UnlockMgr.Inst.UnlockTrack("UrbanMed", false);
		CustomizationMgr.Inst.SetTrackChoice(1);
		Game.Run("click Btn_Play", "wait 1", "click Btn_Go", "wait 1", "click Btn_Next", "click Btn_Simulation", "click Btn_Go", "wait 4");
		Assert.True(GameObject.Find("Track").transform.Find("Rain").gameObject.active);
	}
}
