// The rules the saved progress and the views rest on, through the game's own classes.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks that the packed integer masks of the customization and achievement managers decode into
/// their fields and encode back to the same value.
/// </summary>
public class MaskTests
{
	[Fact]
	public void CustomizationMaskRoundTripsEachFieldInItsOwnBits()
	{
		Game.Managers();
		CustomizationMgr custom = CustomizationMgr.Inst;
		// gender in bit 0, colour in bits 1-7, render mode in bits 8-9
		custom.FromMask(2 << 1 | 1 << 8);
		Assert.Equal(CustomizationMgr.Gender.Female, custom.gender);
		Assert.Equal(2, custom.glowColor);
		Assert.Equal(CustomizationMgr.RenderMode.Light, custom.renderMode);
		// Setting Male sets bit 0 and HD puts 2 in the render bits, while the colour is left
		// alone, so the mask must read 1 | 4 | 512 = 517.
		custom.SetGender(CustomizationMgr.Gender.Male);
		custom.QualitySettings(CustomizationMgr.RenderMode.HD);
		Assert.Equal(1 | 2 << 1 | 2 << 8, custom.ToMask);
		// Choosing the HD render mode also changes the engine's quality level, not only the mask.
		Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);
	}

	[Fact]
	public void AchievementMaskKeepsTrackFlagsApartFromTheDerezCount()
	{
		Game.Managers();
		AchievementMgr ach = AchievementMgr.Inst;
		// 127 << 6 is 8128: the low six bits are all clear, so no track flag may be set, and the
		// count must come back unchanged.
		ach.FromMask(127 << 6);
		Assert.DoesNotContain(true, ach.blackGuardSimTrackCompleted);
		Assert.Equal(127 << 6, ach.ToMask);
		// 0x3e sets bits 1 to 5 and leaves bit 0 clear, yet every entry of the flag array reads
		// true; together with the count 5 the mask must come back as 62 + 320 = 382.
		ach.FromMask(0x3e | 5 << 6);
		Assert.DoesNotContain(false, ach.blackGuardSimTrackCompleted);
		Assert.Equal(0x3e | 5 << 6, ach.ToMask);
	}
}

public class VoxelTests
{
	/// <summary>
	/// Looks up a track piece by its id and returns its bounds. The tests call it once for each box
	/// they need and move each box separately.
	/// </summary>
	static VoxelAABB Piece(string id) { return System.Array.Find(Scenes.Pieces, p => p.id == id).LocalBounds; }

	[Fact]
	public void PiecesAttachEndToEndAndTurn()
	{
		VoxelAABB first = Piece("Straight");
		VoxelAABB second = Piece("Straight");
		// A straight attached to another starts one voxel further along z.
		second.AttachTo(first);
		Assert.Equal(new VoxelAABB.Vector(0, 0, 1), second.WorldMin);
		VoxelAABB turn = Piece("Left");
		turn.AttachTo(second);
		VoxelAABB after = Piece("Straight");
		// After two straights and a left turn, the next straight starts at z 2, one voxel towards
		// -x, with its frame turned by 90 degrees.
		after.AttachTo(turn);
		// a left turn leads on towards -x
		Assert.Equal(new VoxelAABB.Vector(-1, 0, 2), after.WorldMin);
		Assert.Equal(90, after.localToWorld.Degrees);
	}

	[Fact]
	public void SharedFacesAreDisjointButOverlapsAreNot()
	{
		VoxelAABB first = Piece("Straight");
		VoxelAABB second = Piece("Straight");
		// Two unattached copies of the same piece occupy the same box, so they overlap.
		Assert.False(second.IsDisjoint(first));
		second.AttachTo(first);
		// Once attached, the two boxes only share a face, and that counts as disjoint in both
		// directions.
		Assert.True(second.IsDisjoint(first));
		Assert.True(first.IsDisjoint(second));
	}

	[Fact]
	public void EnterAndExitAreClampedOntoTheirFace()
	{
		// The box is 2 wide, 1 high and 3 deep.
		VoxelAABB box = new VoxelAABB(2, 1, 3);
		box.SetEnterLocation(VoxelAABB.Side.North, 5, 9);
		// Out-of-range coordinates on the north face are pulled back onto it, giving the far
		// corner (2, 0, 3).
		Assert.Equal(new VoxelAABB.Vector(2, 0, 3), box.enterToLocal.t);
		box.SetExitLocation(VoxelAABB.Side.South, 0, -1);
		// Each SetExitLocation call replaces the earlier exit. The expected points put the south
		// exit at z 0, even for a negative coordinate, and the west exit at x 0.
		Assert.Equal(new VoxelAABB.Vector(1, 0, 0), box.exitToLocal.t);
		box.SetExitLocation(VoxelAABB.Side.West, 7, 0);
		Assert.Equal(new VoxelAABB.Vector(0, 0, 2), box.exitToLocal.t);
	}
}

public class AnimationTimeTests
{
	// an image layer with its keys
	static AnimationData.Layer Layer(string image, params AnimationData.KeyFrame[] keys)
	{
		// The texture name and the layer id both take the image string, and Game.Drawn looks up
		// drawn layers by that name.
		Texture2D texture = new Texture2D();
		texture.name = image;
		return new AnimationData.Layer { id = image, image = texture, bounds = new Rect(0, 0, 40, 40), text = new AnimationData.TextFormating(), containerLayerName = "", keyFrames = new List<AnimationData.KeyFrame>(keys) };
	}

	// a screen with these layers (by default one from 0 to 2 seconds), instantiated from its prefab
	static AnimationFX Screen(bool loop, float speed, params AnimationData.Layer[] layers)
	{
		// Starts each screen from a reset engine and throws its output lines away.
		Engine.Reset();
		Engine.Output = line => { };
		AnimationData data = ScriptableObject.CreateInstance(typeof(AnimationData)) as AnimationData;
		// The default layer has keys at 0 and 2 seconds, so the data is 2 seconds long.
		data.layers.AddRange(layers.Length > 0 ? layers : new[] { Layer("Img", new AnimationData.KeyFrame(), new AnimationData.KeyFrame { time = 2 }) });
		GameObject prefab = Engine.MakePrefab(() => new GameObject("Screen"));
		AnimationFX fx = prefab.AddComponent<AnimationFX>();
		fx.data = data;
		fx.instanceData = true;
		fx.loop = loop;
		fx.speed = speed;
		// The tests drive the instantiated copy, not the prefab the component was added to.
		return (AnimationFX)Object.Instantiate(fx);
	}

	[Fact]
	public void LoopingTimeWrapsBothWays()
	{
		// With a length of 2, looping maps 2.5 to 0.5 and -0.5 to 1.5. The ranges allow for float
		// rounding.
		AnimationFX fx = Screen(true, 1);
		fx.time = 2.5f;
		Assert.False(fx.AtEnd);
		Assert.InRange(fx.time, 0.50f, 0.51f);
		fx.time = -0.5f;
		Assert.False(fx.AtStart);
		Assert.InRange(fx.time, 1.49f, 1.50f);
	}

	[Fact]
	public void NonLoopingTimeStopsAtTheEnd()
	{
		AnimationFX fx = Screen(false, 1);
		// Three seconds at speed 1 overshoot the 2-second length, so time must stop exactly at
		// Length.
		Engine.Wait(3);
		Assert.True(fx.AtEnd);
		Assert.Equal(fx.data.Length, fx.time);
	}

	[Fact]
	public void AOneKeyLayerIsDrawnAndATextAfterATurnedLayerWhereItsOwnKeyPutsIt()
	{
		AnimationData.Layer caption = Layer(null, new AnimationData.KeyFrame { x = 100, y = 50 }, new AnimationData.KeyFrame { x = 100, y = 50, time = 2 });
		caption.image = null;
		caption.text = new AnimationData.TextFormating { defaultText = "Caption", bounds = new Rect(0, 0, 80, 20) };
		// Speed 0 keeps time at 0, so a single step draws the first frame: a layer with a single
		// key, a layer turned 30 degrees, then a text-only layer.
		Screen(false, 0, Layer("Still", new AnimationData.KeyFrame()), Layer("Turned", new AnimationData.KeyFrame { degrees = 30 }, new AnimationData.KeyFrame { degrees = 30, time = 2 }), caption);
		Engine.Step();
		Assert.NotNull(Game.Drawn("Still"));
		Assert.NotNull(Game.Drawn("Turned"));
		// The caption is found by its text. Its rect must sit at its own key's 100 and 50, to
		// three decimals, so the preceding turn is not carried over to it.
		Assert.Equal(100, Game.Drawn("Caption").rect.x, 3);
		Assert.Equal(50, Game.Drawn("Caption").rect.y, 3);
	}

	[Fact]
	public void ReversedTimeStopsAtTheStart()
	{
		// Running backwards from the end at 2, one second leaves time at 1. A further 1.5 seconds
		// would pass 0, so time must stop at the start.
		AnimationFX fx = Screen(false, -1);
		fx.GotoEnd();
		Engine.Wait(1);
		Assert.False(fx.AtStart);
		Engine.Wait(1.5f);
		Assert.True(fx.AtStart);
	}
}

public class SavedProgressTests
{
	[Fact]
	public void SurvivalTracksAreSavedApartFromTheirSimulationLevel()
	{
		Game.Managers();
		UnlockMgr.Inst.UnlockTrack("UrbanMed", false);
		UnlockMgr.Inst.UnlockTrack("UrbanEasySurvival", false);
		// One simulation track and one survival track unlocked must save as exactly this list.
		Assert.Equal(new ArrayList { 1, 2, 60 }, UnlockMgr.Inst.ToJson());

		// A second call gives fresh managers, so what follows is read only from the list.
		Game.Managers();
		// The loader must accept a double and a numeric string, as a JSON parser may hand back.
		// Each entry must unlock only its own kind of track.
		UnlockMgr.Inst.FromJson(new ArrayList { 2.0, "90" });
		Assert.True(LCGame.Inst.FindTrack("UrbanMed").isUnlocked);
		Assert.True(LCGame.Inst.FindTrack("ArenaSurvival").isUnlocked);
		Assert.False(LCGame.Inst.FindTrack("Arena").isUnlocked);
		Assert.False(LCGame.Inst.FindTrack("UrbanMedSurvival").isUnlocked);
	}

	[Fact]
	public void GameStateRoundTripsThroughJson()
	{
		Game.Managers();
		UnlockMgr.Inst.UnlockTrack("UrbanMed", false);
		CustomizationMgr.Inst.SetGender(CustomizationMgr.Gender.Female);
		CustomizationMgr.Inst.SetGlowColor(1);
		AchievementMgr.Inst.FromMask(0x3e | 9 << 6);
		string json = LCGame.Inst.ToJson;
		// The whole saved state must fit in 100 characters. The JSON is the assertion message, so
		// a failure shows it.
		Assert.True(json.Length <= 100, json);

		Game.Managers();
		LCGame.Inst.FromJson(json);
		Assert.True(LCGame.Inst.FindTrack("UrbanMed").isUnlocked);
		Assert.Equal(CustomizationMgr.Gender.Female, CustomizationMgr.Inst.gender);
		Assert.Equal(1, CustomizationMgr.Inst.glowColor);
		Assert.Equal(0x3e | 9 << 6, AchievementMgr.Inst.ToMask);
	}
}

public class TrackRuleTests
{
	[Fact]
	public void TimeScaleWaitsForTheLastUnlockAndComesBackWhenTheTrackIsLeft()
	{
		Game.Managers();
		TimeMgr time = new GameObject("Track").AddComponent<TimeMgr>();
		// Two locks are taken, so the new scale is held back until both have been released.
		time.Lock();
		time.Lock();
		time.SetUnlockedTimeScale(0.5f);
		time.Unlock();
		Assert.Equal(1, Time.timeScale);
		time.Unlock();
		Assert.Equal(0.5f, Time.timeScale);
		time.Lock();
		Time.timeScale = 0;
		// Destroy takes effect at the end of the frame, so a step runs before the check. Removing
		// a locked manager must restore the unlocked scale set earlier.
		Object.Destroy(time.gameObject);
		Engine.Step();
		Assert.Equal(0.5f, Time.timeScale);
	}

	[Fact]
	public void FlowRunsRoundATurnFromTheMiddleOfItsEnterToItsExit()
	{
		Game.Managers();
		TrackMod left = new GameObject("Left").AddComponent<TrackMod>();
		left.data = System.Array.Find(Scenes.Pieces, p => p.id == "Left").Clone();
		FlowField field = left.GetComponent<FlowField>();
		Vector3 direction;
		FlowFieldParam param;
		// The expected values fit v = x / 35 across the entrance: 17.5 / 35 = 0.5 in the middle
		// and 26.25 / 35 = 0.75.
		field.Sample(new Vector3(17.5f, 0, 0), out direction, out param);
		Assert.Equal(0, param.u);
		Assert.Equal(0.5f, param.v, 2);
		Assert.Equal(1, direction.z, 2);
		// right of the line, a quarter of the way across
		field.Sample(new Vector3(26.25f, 0, 0), out direction, out param);
		Assert.Equal(0.75f, param.v, 2);
		// The exit lies on the z axis, with u at 1 and the flow pointing towards -x, as for a left
		// turn.
		field.Sample(new Vector3(0, 0, 17.5f), out direction, out param);
		Assert.Equal(1, param.u);
		Assert.Equal(-1, direction.x, 2);
	}
}

public class DerezRuleTests
{
	/// <summary>
	/// Gives each test fresh managers and waits two frames before any derez is reported.
	/// </summary>
	static AchievementMgr Achievements()
	{
		Game.Managers();
		// the portal has answered
		Engine.Frames(2);
		return AchievementMgr.Inst;
	}

	[Fact]
	public void ARaceCountsMilestonesAndThreeQuickDerezzesMakeATriple()
	{
		AchievementMgr ach = Achievements();
		// Five derezzes in the same frame reach the milestone of 5 and report one triple and no
		// double.
		for (int i = 1; i <= 5; i++) ach.BlackGuardDerezzed(i);
		Assert.Contains("portal: submitGameEvent(5 opponents de-rezzed)", Game.Output);
		Assert.Single(Game.Output.FindAll(line => line.EndsWith("(triple derez)")));
		Assert.DoesNotContain("portal: submitGameEvent(double derez)", Game.Output);
	}

	[Fact]
	public void TwoDerezzesMakeADoubleOnceTheTripleWindowHasPassed()
	{
		AchievementMgr ach = Achievements();
		ach.BlackGuardDerezzed(1);
		// Twenty seconds separate the first two derezzes, so no triple can form. The double must
		// appear only between 0.4 and 0.6 seconds after the second derez.
		Engine.Wait(20);
		ach.BlackGuardDerezzed(2);
		Engine.Wait(0.4f);
		Assert.DoesNotContain("portal: submitGameEvent(double derez)", Game.Output);
		Engine.Wait(0.2f);
		Assert.Contains("portal: submitGameEvent(double derez)", Game.Output);
		// a second derez after the double window starts a new pair
		ach.BlackGuardDerezzed(3);
		// Derezzes 26 seconds apart do not pair, so only one double is ever reported.
		Engine.Wait(26);
		ach.BlackGuardDerezzed(4);
		Engine.Wait(1);
		Assert.Single(Game.Output.FindAll(line => line.EndsWith("(double derez)")));
	}

	[Fact]
	public void TheTotalCountReachesItsMilestoneAndIsSaved()
	{
		AchievementMgr ach = Achievements();
		// 49 + 1 reaches the milestone of 50, and the saved mask becomes 50 << 6 = 3200.
		ach.FromMask(49 << 6);
		ach.BlackGuardDerezzed(1);
		Assert.Contains("portal: submitGameEvent(50 opponents de-rezzed)", Game.Output);
		Assert.Equal(50 << 6, ach.ToMask);
		// a count past seven bits is kept through a reload too
		ach.FromMask(199 << 6);
		ach.BlackGuardDerezzed(1);
		Assert.Contains("portal: submitGameEvent(200 opponents de-rezzed)", Game.Output);
		Assert.Equal(200 << 6, ach.ToMask);
	}

	[Fact]
	public void SurvivalDistancesAreAwardedOneStepAtATime()
	{
		AchievementMgr ach = Achievements();
		// After 60 only the 10 km entry is sent. After two more calls, of 60 and 12, 15 km is sent
		// and 20 km still is not.
		ach.Survived(60);
		Assert.Contains("portal: submitGameEvent(survived 10km)", Game.Output);
		Assert.DoesNotContain("portal: submitGameEvent(survived 15km)", Game.Output);
		ach.Survived(60);
		ach.Survived(12);
		Assert.Contains("portal: submitGameEvent(survived 15km)", Game.Output);
		Assert.DoesNotContain("portal: submitGameEvent(survived 20km)", Game.Output);
	}
}

public class TrailRuleTests
{
	// a trail box across the player's way, its forward along or against the player's, 20 m ahead:
	// from the start, between the first piece's recharge tile and the next one's
	static GameObject TrailAhead(float yaw)
	{
		Transform player = CycleStatus.Inst.transform;
		GameObject crumb = new GameObject("Crumb");
		crumb.tag = "Ribbon";
		crumb.transform.position = player.position + 20 * player.forward + Vector3.up;
		crumb.transform.rotation = player.rotation * Quaternion.Euler(0, yaw, 0);
		BoxCollider box = crumb.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// A thin trigger 6 wide and 2 high lies across the path. The kinematic body lets trigger
		// contacts be reported without physics moving the box.
		box.size = new Vector3(6, 2, 0.25f);
		crumb.AddComponent<Rigidbody>().isKinematic = true;
		return crumb;
	}

	// rides on until the player's cycle touches a trail
	static void RideIntoTrail()
	{
		RibbonSensor sensor = CycleStatus.Inst.GetComponent<RibbonSensor>();
		// Steps at most 60 frames and stops as soon as the sensor reports a touch.
		for (int i = 0; i < 60 && !sensor.IsColliding; i++) Engine.Step();
	}

	[Fact]
	public void PassingThroughATrailCostsEnergyButCrossingItHeadOnDerezzes()
	{
		Game.Race(false);
		float energy = CycleStatus.Inst.energy;
		TrailAhead(0);
		// through it and short of the next tile: more than the drain of setting off is gone
		Game.Run("hold UpArrow", "frames 22");
		// Riding along the trail for 22 frames must cost between 0.03 and 0.1 energy.
		Assert.InRange(CycleStatus.Inst.energy, energy - 0.1f, energy - 0.03f);
		// a trail box that fades while touched leaves the next touch its own entry, with its sound
		AudioSource hit = CycleStatus.Inst.GetComponent<CycleFX>().ribbonHitSound;
		GameObject fading = TrailAhead(0);
		// A box 10 deep stays touched long enough to be destroyed mid-contact.
		fading.GetComponent<BoxCollider>().size = new Vector3(6, 2, 10);
		RideIntoTrail();
		Object.Destroy(fading);
		hit.Stop();
		// The step lets the destroy take effect before the next trail is placed. The sound was
		// stopped so that a new touch must start it again.
		Engine.Step();
		TrailAhead(0);
		RideIntoTrail();
		Assert.True(hit.isPlaying);
		// A box turned 180 degrees crosses the path head on. Within a second the cycle must be
		// gone, leaving exactly one break-apart effect.
		TrailAhead(180);
		Game.Run("wait 1");
		Assert.Null(CycleStatus.Inst);
		// the derezzed cycle falls apart once
		Assert.Single(Object.FindObjectsOfType(typeof(DeresFX)));
	}

	[Fact]
	public void TrafficSpawnsUpToItsLimit()
	{
		Game.Managers();
		CivilianTrafficMgr traffic = new GameObject("Track").AddComponent<CivilianTrafficMgr>();
		// One below the maximum is not the limit, but reaching the maximum is.
		traffic.currentCivilianTraffic = traffic.maxCivilianTraffic - 1;
		Assert.False(traffic.ReachedLimit());
		traffic.currentCivilianTraffic++;
		Assert.True(traffic.ReachedLimit());
	}
}

public class ModeRuleTests
{
	[Fact]
	public void AZeroLapArenaPlaysAsSurvivalAndALappedOneAsASimulation()
	{
		Game.Managers();
		// Survival mode follows the track loaded last, so it switches off for Arena and back on
		// for the next survival track.
		LCGame.Inst.LoadTrack("ArenaSurvival");
		Assert.True(LCGame.Inst.SurvivalMode);
		LCGame.Inst.LoadTrack("Arena");
		Assert.False(LCGame.Inst.SurvivalMode);
		LCGame.Inst.LoadTrack("UrbanEasySurvival");
		Assert.True(LCGame.Inst.SurvivalMode);
	}
}
