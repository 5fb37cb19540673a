/*
 * Runs one race from loading to result as a chain of coroutines started in Start: load the
 * bootstrap track pieces, optionally pan the camera over them, spawn the player on the first
 * piece, count down, wait in Racing until OnEnterMod or LoseRace sets mRaceOver, add a win bonus,
 * then play the ending. TrackMod instances register through OnModStart and report player movement
 * through OnEnterMod and OnNeighborhoodExit, which keep mActiveMods as a sliding window of live
 * pieces. On survival tracks a parallel coroutine keeps that window filled with random pieces that
 * fit the current tail, stopping time while it buffers. The singleton is set in OnEnable and
 * cleared in OnDisable, which also reports the final score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TimeMgr))]
[RequireComponent(typeof(BlackGuardMgr))]
public class TrackMgr : MonoBehaviour
{
	// static
	private static TrackMgr cInst = null;
	/// <summary>
	/// Read only in the editor to pick the starting piece; values past the last loaded piece are
	/// clamped to it.
	/// </summary>
	public static int initialTrackMod = 0;
	public static TrackMgr Inst {
		get { return cInst; }
	}
	
	public enum State {
		Development,
		Loading,
		PanningOverScene,
		CountingDown,
		Racing,
		EndingFlourish
	}
	
	// pre-stw
	public bool doPanOver = true;
	public bool doCountDown = true;
	public float minLoadSeconds = 2.0f;
	public int panOverCount = 3;
	public float panOverSeconds = 15.0f;
	public float fadeInTime = 2.5f;
	public float fadeOutTime = 1.0f;
	public float rollingStartThrottle = 0.5f;
	/// <summary>
	/// Each phase coroutine sets this on entry; IsPlaying reads it.
	/// </summary>
	public State state;
	
	// Loading UI
	public LoadingUI loadingGuiPrefab;
	
	// post-stw
	public AnimationFX countDownGuiPrefab;
	public AnimationFX hudGuiPrefab;
	public AnimationFX winGuiPrefab;
	public AnimationFX demoWinGuiPrefab;
	public AnimationFX loseGuiPrefab;
	public AnimationFX bufferingGuiPrefab;
	public AnimationFX lapGuiPrefab;
	public AnimationFX goalGuiPrefab;
	public CycleInput localPlayerPrefab;
	
	// stats
	public int currentLap = 0;
	public int collectiblesSpawned = 0;
	public int collectiblesCollected = 0;
	public int blackGuardsDerezzed = 0;
	public float playerScore = 0.0f;
	public float playerTime = 0.0f;
	public float playerDistance = 0.0f;
	public float winBonus = 0.0f;
	
	/// <summary>
	/// Track index of mActiveMods[0], the oldest piece still loaded.
	/// </summary>
	public int HeadModIndex {
		get { return mModHead; }
	}
	/// <summary>
	/// Index the next piece to start will take; TrackMod.Start reads it before OnModStart
	/// increments it.
	/// </summary>
	public int NextModIndex {
		get { return mModTail; }
	}
	/// <summary>
	/// Needs at least one registered piece, otherwise the list index is out of range.
	/// </summary>
	public TrackMod TailMod {
		get { return mActiveMods[mActiveMods.Count-1]; }
	}
	public TrackMod CurrentMod {
		get { return mCurrentMod; }
	}
	public bool IsPlaying {
		get { return state == State.Development || state == State.Racing; }
	}
	public bool HasWon {
		get { return mWin; }
	}
	public int Score {
		// Truncates the running score, so 123.9 points read as 123.
		get { return Mathf.FloorToInt(playerScore); }
	}
	public float ScoreExtra {
		// OnDisable truncates this to an int when reporting the game result.
		get { return LCGame.Inst.SurvivalMode ? playerDistance : playerTime; }
	}
	
	/// <summary>
	/// Refresh copies the HD or non-HD material's properties into actualMaterial in place, so
	/// everything using actualMaterial changes at once.
	/// </summary>
	[System.Serializable]
	public class TrackMaterial
	{
		public Material actualMaterial;
		public Material hd;
		public Material nonHd;
		
		public void Refresh()
		{
			if (CustomizationMgr.Inst.renderMode == CustomizationMgr.RenderMode.HD) {
				actualMaterial.CopyPropertiesFromMaterial(hd);
			} else {
				actualMaterial.CopyPropertiesFromMaterial(nonHd);
			}
		}
	}
	public TrackMaterial[] trackMaterials;
	
	/// <summary>
	/// Since OnModStart adds one and bumps mModTail, and unloading removes count pieces while
	/// raising mModHead by count, mModTail - mModHead always equals mActiveMods.Count.
	/// </summary>
	private List<TrackMod> mActiveMods;
	private int mModHead;
	private int mModTail;
	private CycleInput mPlayer;
	private FlowFieldSensor mPlayerSensor;
	private AnimationFX mHudGui;
	private AnimationFX mBufferingGui;
	private TrackMod mCurrentMod;
	private CameraFadeFX camFade;
	private bool mRaceOver;
	private bool mWin;
	private bool mBuffering;
	/// <summary>
	/// Set by OnNeighborhoodExit and cleared by SurvivalMode, which waits on it before topping the
	/// window up again.
	/// </summary>
	private bool mModWasUnloaded;
	/// <summary>
	/// Filled from the track's mod set when SurvivalMode starts; FindNext picks candidates from it
	/// by index.
	/// </summary>
	private LCGame.Mod[] mModSet;
	
	// public
	public void OnModStart(TrackMod mod)
	{
		// Called from TrackMod.Start after the piece has been placed against the old tail, so it
		// becomes TailMod only once positioned.
		mActiveMods.Add(mod);
		mModTail ++;
	}
	
	/// <summary>
	/// Returns true when the caller should fire OnEnter on the new piece; false when it is already
	/// current or when this entry just ended the race. Needs mCurrentMod and mPlayerSensor, which
	/// Start sets before racing begins.
	/// </summary>
	public bool OnEnterMod(TrackMod mod)
	{
		if (mCurrentMod == mod) {
			return false;
		}
		// Leave current
		mCurrentMod.OnExit();
		// Change to the next
		mCurrentMod = mod;
		mPlayerSensor.field = mCurrentMod.GetComponent<FlowField>();
		// Fire events based on Mod type
		if (state == State.Racing) {
			if (LCGame.Inst.CurrTrack.IsArena) {
				// Arena mode, only the first mod acts as goal/lap trigger
				if (mod == mActiveMods[0]) {
					LCGame.ArenaTrack arenaTrack = LCGame.Inst.CurrTrack as LCGame.ArenaTrack;
					currentLap += 1;
					// A lapCount of zero or less counts laps without ever ending the race. With
					// lapCount 3, the first two returns to the first piece show the lap GUI and
					// the third ends the race as a win.
					if (arenaTrack.lapCount > 0) {
						if (currentLap < arenaTrack.lapCount) {
							Instantiate(lapGuiPrefab);
						} else {
							mRaceOver = true;
							mWin = true;
							return false;
						}
					}
				}
			} else if (mod == TailMod) {
				// Reaching the last loaded piece finishes a fixed track; on a survival track it
				// means the player has caught up with loading, so play pauses to buffer.
				if (!LCGame.Inst.CurrTrack.IsSurvival) {
					mRaceOver = true;
					mWin = true;
					return false;
				} else {
					EnterBufferingState();
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Unloads every piece from the head up to the one just behind the piece the player's
	/// neighborhood left, provided that one is behind the current piece. Example: head 2, current
	/// 6, exit from piece 5 gives index 4 and count 3, destroying pieces 2 to 4 and moving the head
	/// to 5. Arena tracks never unload.
	/// </summary>
	public void OnNeighborhoodExit(TrackMod mod)
	{
		if (!LCGame.Inst.CurrTrack.IsArena) {
			int index = mod.Index - 1;
	        if (index < mCurrentMod.Index && index >= mModHead) {
				int count = index - mModHead + 1;
				// Unload all mods from out of the play area
				for (int i = 0; i < count; i ++) {
					Destroy(mActiveMods[i].gameObject);
				}
				mModHead = index + 1;
				mActiveMods.RemoveRange(0, count);
				mModWasUnloaded = true;
			}
		}
	}
	
	public void LoseRace()
	{
		if (state == State.Racing) {
			mRaceOver = true;
			// In survival mode the outcome is always a win, so the bonus and win ending still run.
			mWin = LCGame.Inst.SurvivalMode;
		}
	}
	
	// monobehaviour
	private void OnEnable()
	{
		cInst = this;
		CyteraMgr.Inst.StartGame();
	}
	
	public void OnDisable()
	{
		if (mWin) {
			// Score and ScoreExtra are both truncated to whole numbers here.
			CyteraMgr.Inst.WinGame(Score, (int)ScoreExtra);
		} else {
			CyteraMgr.Inst.LoseGame(Score, (int)ScoreExtra);
		}
		cInst = null;
	}
	
	/// <summary>
	/// Without an LCGame instance only materials and time scale are set up; no pieces load and no
	/// player spawns.
	/// </summary>
	private IEnumerator	Start()
	{
		if (trackMaterials.Length > 0) {
			foreach (TrackMaterial tm in trackMaterials) {
				tm.Refresh();
			}
		}
		if (LCGame.Inst) {
			LCGame.Inst.Attribs["SkipIntro"] = "true";
			mActiveMods = new List<TrackMod>(LCGame.Inst.CurrTrack.bootstrapMods.Count);
		} else {
			mActiveMods = new List<TrackMod>(1);
		}
		TimeMgr.Inst.SetUnlockedTimeScale(1.0f);
		if (LCGame.Inst) {
			if(LCGame.Inst.CurrTrack.hasMusic) {
				Jukebox.Inst.Play(LCGame.Inst.CurrTrack.musicId);
			}
			mActiveMods = new List<TrackMod>(LCGame.Inst.CurrTrack.bootstrapMods.Count);
			
			// Pieces register through OnModStart while loading, so mActiveMods holds at least one
			// piece before it is indexed below.
			yield return StartCoroutine(Loading());
			
			// Fetched after loading because the panning phase drives it; it is disabled once
			// panning is over or skipped.
			camFade = Camera.main.GetComponent<CameraFadeFX>();
			if (doPanOver) {
				yield return StartCoroutine(PanningOverScene());
			}
			camFade.enabled = false;
			
			// Set survival motion back up
			if (LCGame.Inst.CurrTrack.IsSurvival) {
				// Not awaited: it runs alongside countdown and racing until mRaceOver is set.
				StartCoroutine(SurvivalMode());
			}
			// Setup Visual onlys
			if (LCGame.Inst.CurrTrack.IsArena && !LCGame.Inst.SurvivalMode) {
				Instantiate(goalGuiPrefab);
			}
			
			// Choose the first mod
			if(Application.isEditor) {
				// Example: initialTrackMod 5 with three loaded pieces picks index 2.
				mCurrentMod = mActiveMods[initialTrackMod < mActiveMods.Count-1 ? initialTrackMod : mActiveMods.Count-1];
			} else {
				mCurrentMod = mActiveMods[0];
			}
			
			// Start Player
			Transform startLoc = mCurrentMod.playerStartLocation;
			mPlayer = Instantiate(localPlayerPrefab, startLoc.position, startLoc.rotation) as CycleInput;
			// TrackMod.OnTriggerEnter recognizes the player by this exact name.
			mPlayer.name = "PlayerCycle";
			mPlayerSensor = mPlayer.GetComponent<FlowFieldSensor>();
			mPlayerSensor.field = mCurrentMod.GetComponent<FlowField>();
			mCurrentMod.OnEnter();
			
			// Count down
			if (doCountDown) {
				yield return StartCoroutine(CountingDown());
			}
			if (LCGame.Inst.CurrTrack.IsArena && !LCGame.Inst.SurvivalMode) {
				// Start a nonsurival arena as lap 1
				Instantiate(lapGuiPrefab);
			}
			
			// Play
			yield return StartCoroutine(Racing());
			TimeMgr.Inst.Lock();
			
			// Bonus points for win
			if (mWin) {
				if (LCGame.Inst.SurvivalMode) {
					// Survival bonus rises from 0 toward survivalPointsMax as distance grows
					// against the expected meters; simulation bonus falls from simulationPointsMax
					// toward 0 as time grows against the expected seconds. Mathf.Lerp clamps
					// whatever the curve returns to 0..1.
					winBonus = Mathf.Lerp(0.0f, LCGame.Inst.survivalPointsMax, Gauss.NormalizedLogisticCurve(playerDistance / LCGame.Inst.survivalExpectedMeters));
				} else {
					winBonus = Mathf.Lerp(LCGame.Inst.simulationPointsMax, 0.0f, Gauss.NormalizedLogisticCurve(playerTime / LCGame.Inst.simulationExpectedSeconds));
				}
				// The bonus fills the score no further than CycleStatus.MaxScore, as every other
				// point does.
				winBonus = Mathf.Min(winBonus, CycleStatus.MaxScore - playerScore);
				playerScore += winBonus;
			}
			
			yield return StartCoroutine(EndingFlourish());
		}
	}
	
	// private
	private IEnumerator Loading()
	{
		// Raises background loading priority, hides all but the mask 256 layer, streams each
		// bootstrap piece in order, then holds the loading screen for at least minLoadSeconds
		// before restoring both settings.
		state = State.Loading;
		
		Application.backgroundLoadingPriority = ThreadPriority.High;
	
		// setup
		LoadingUI loadingGui = Instantiate(loadingGuiPrefab) as LoadingUI;
		int prevMask = Camera.main.cullingMask;
		Camera.main.cullingMask = 256; // UI only
		float startTime = Time.time;
		
		// core loading
		int modCount = LCGame.Inst.CurrTrack.bootstrapMods.Count;
		loadingGui.SetProgress(0, modCount);
		foreach (LCGame.Mod mod in LCGame.Inst.CurrTrack.BootstrapMods) {
			ResourceMgr.Inst.PushResource(mod.resource);
			// Waits for the resource to finish loading, then for its scene to be added to the
			// level.
			yield return mod.resource.PendingLoad;
			yield return mod.resource.AddToLevel(true);
			
			// test vs data
			if (Application.isEditor) {
				if (mActiveMods.Count > 0 && !mod.data.Matches(TailMod.data)) {
					Debug.LogWarning("Mod Scene Data Inconsistenct with LCGame Data -- Refresh Required.");
				}
			}
			// Uses the count of pieces that have actually started, not the loop counter, so
			// progress follows registration.
			loadingGui.SetProgress(mActiveMods.Count, modCount);
		}
		
		// faux loading
		if (Time.time - startTime < minLoadSeconds) {
			// Example: minLoadSeconds 2 with loading done in 0.5 seconds waits another 1.5
			// seconds.
			yield return new WaitForSeconds(minLoadSeconds - (Time.time - startTime));
		}
		
		// clean up
		Destroy(loadingGui.gameObject);
		Camera.main.cullingMask = prevMask;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}
	
	private IEnumerator PanningOverScene()
	{
		state = State.PanningOverScene;
		float startTime = Time.time;
		TrackMod curr = null;
		// Working copy from which each chosen piece and all pieces sharing its data id are
		// removed, so every pan shows a different kind of piece.
		List<TrackMod> dup = new List<TrackMod>(mActiveMods);
		Transform tform = Camera.main.transform;
		camFade.enabled = true;
		camFade.SetScreenOverlayColor(Color.black);
		// Pans over up to panOverCount distinct pieces.
		for (int i = 0; i < panOverCount; i ++) {
			try {
				// Once the copy is empty, indexing it throws and the catch ends panning early.
				int index = Random.Range(0, dup.Count);
				curr = dup[index];
			} catch {
				break;
			}
			dup.RemoveAll((TrackMod mod) => {
				return mod.data.id == curr.data.id;
			});
			camFade.SetScreenOverlayColor(Color.black);
			camFade.StartFade(new Color(0.0f, 0.0f, 0.0f, 0.0f), fadeInTime);
			startTime = Time.time;
			while (Time.time - startTime < panOverSeconds) {
				float u = (Time.time - startTime) / panOverSeconds;
				tform.position = Vector3.Lerp(curr.panOverStartLocation.position, curr.panOverEndLocation.position, u);
				tform.rotation = Quaternion.Slerp(curr.panOverStartLocation.rotation, curr.panOverEndLocation.rotation, u);
				// With panOverSeconds 15 and fadeOutTime 1, StartFade to black is called on every
				// frame from 13.5 seconds on.
				if (Time.time - startTime > panOverSeconds - (fadeOutTime + 0.5f)) {
					camFade.StartFade(Color.black, fadeOutTime);
				}
				// Space skips all remaining pans at once.
				if (Input.GetKeyDown(KeyCode.Space)) {
					camFade.enabled = false;
					yield break;
				}
				yield return null;
			}
		}
	}
	
	private IEnumerator CountingDown()
	{
		state = State.CountingDown;
		
		// The player script is off but the throttle is preset to rollingStartThrottle, giving a
		// rolling start once Racing enables it.
		mPlayer.enabled = false;
		mPlayer.GetComponent<CycleActuator>().input.throttle = rollingStartThrottle;
		mHudGui = (Instantiate(hudGuiPrefab) as AnimationFX);
		while (!mHudGui.AtEnd) {
			yield return null;
		}
		AnimationFX countdownGui = (Instantiate(countDownGuiPrefab) as AnimationFX);
		float spd = countdownGui.speed;
		// The countdown's own speed is zeroed and its time advanced by hand from Time.deltaTime at
		// the original speed.
		countdownGui.speed = 0.0f;
		while (!countdownGui.AtEnd) {
			countdownGui.time += spd * Time.deltaTime;
			yield return null;
		}
		Destroy(countdownGui.gameObject);
	}
	
	private IEnumerator Racing()
	{
		state = State.Racing;
		
		mRaceOver = false;
		mPlayer.enabled = true;
		// Polled each frame; only OnEnterMod and LoseRace set the flag.
		while (!mRaceOver) {
			yield return null;
		}
		// The player object may already be destroyed, so it is checked before cutting power.
		if (mPlayer) {
			mPlayer.Actuator.output.power = 0.0f;
			mPlayer.enabled = false;
		}
	}
	
	private IEnumerator EndingFlourish()
	{
		state = State.EndingFlourish;
		
		AchievementMgr.Inst.StopClock();
		AchievementMgr.Inst.CheckAchievements();
		
		if (mWin) {
			if (LCGame.Inst.IsDemo) {
				Instantiate(demoWinGuiPrefab);
			} else {
				Instantiate(winGuiPrefab);
			}
		} else {
			Instantiate(loseGuiPrefab);
		}
		// A speed of -1 plays the HUD animation backwards; the coroutine ends once it reaches its
		// start.
		mHudGui.speed = -1.0f;
		
		if (mWin) {
			// fade out animation over 1 second... (normally would have been unsmooth with Time.timeScale = 0)
			float startTime = Time.realtimeSinceStartup;
			// Real time is used because the loop itself drives Time.timeScale from 1 down to 0
			// over one real second.
			while (Time.realtimeSinceStartup - startTime < 1.0f) {
				yield return null;
				Time.timeScale = Mathf.Max(0.0f, 1.0f - Time.realtimeSinceStartup + startTime);
			}
			Time.timeScale = 0.0f;
			
			bool didUnlock = false;
			foreach (string trackName in LCGame.Inst.CurrTrack.unlocks) {
				// The |= keeps trying every unlock and records whether any succeeded, so Save runs
				// once at most.
				didUnlock |= UnlockMgr.Inst.UnlockTrack(trackName, true);
			}
			if (didUnlock) {
				LCGame.Inst.Save();
			}
		} else {
			Time.timeScale = 0.5f;
		}
		
		while (!mHudGui.AtStart) {
			yield return null;
		}
		
		Destroy(mHudGui.gameObject);
	}
	
	/// <summary>
	/// If the window falls below minimumConcurrent it buffers with time stopped until
	/// bufferingComplete pieces are loaded; it then fills to maximumConcurrent and sleeps until
	/// OnNeighborhoodExit unloads something.
	/// </summary>
	private IEnumerator SurvivalMode()
	{
		LCGame.SurvivalTrack track = LCGame.Inst.CurrTrack as LCGame.SurvivalTrack;
		Set<LCGame.Mod> modSet = LCGame.Inst.CurrTrack.ModSet;
		mModSet = new LCGame.Mod[modSet.Count];
		modSet.CopyTo(mModSet);
		
		while (!mRaceOver) {
			// Queue upness
			if (mActiveMods.Count < track.minimumConcurrent) {
				EnterBufferingState();
				yield return StartCoroutine(FinishBuffering());
			}
			while (mActiveMods.Count < track.maximumConcurrent) {
				yield return StartCoroutine(LoadRandomMod());
				if (mBuffering) {
					yield return StartCoroutine(FinishBuffering());
				}
			}
			
			while (!mModWasUnloaded) {
				yield return null;
			}
			mModWasUnloaded = false;
			yield return null; // breath, clean up next frame
		}
	}
	
	private void EnterBufferingState()
	{
		// Repeated calls while already buffering do nothing, so only one buffering GUI exists at a
		// time.
		if (!mBuffering) {
			mBuffering = true;
			mBufferingGui = Instantiate(bufferingGuiPrefab) as AnimationFX;
			TimeMgr.Inst.Lock();
			Time.timeScale = 0.0f;
			Application.backgroundLoadingPriority = ThreadPriority.High;
		}
	}
	
	private IEnumerator FinishBuffering()
	{
		// Keeps adding pieces until the window reaches the track's bufferingComplete count, then
		// undoes what EnterBufferingState set.
		while (mActiveMods.Count < (LCGame.Inst.CurrTrack as LCGame.SurvivalTrack).bufferingComplete) {
			yield return StartCoroutine(LoadRandomMod());
		}
		TimeMgr.Inst.Unlock();
		Destroy(mBufferingGui.gameObject);
		mBufferingGui = null;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		mBuffering = false;
	}
	
	private IEnumerator LoadRandomMod()
	{
		LCGame.Mod mod = FindNext();
		// No piece fits the tail: the editor pauses, a build returns to the track menu with the
		// current score.
		if (mod == null) {
			if (Application.isEditor) {
				Debug.Break();
			} else {
				LCGame.Inst.ReturnToTrackMenu(false, Score, 0);
			}
			yield break;
		}
		
		ResourceMgr.Inst.PushResource(mod.resource);
		yield return mod.resource.PendingLoad;
		// While buffering at high priority the add is not streamed, but the piece must still start,
		// and so become the tail, before the next piece is checked against it.
		if (Application.backgroundLoadingPriority == ThreadPriority.High) {
			int tail = mModTail;
			mod.resource.AddToLevel(false);
			// The piece's Start calls OnModStart, which advances mModTail; waiting on that change
			// keeps the next Validate from checking against the old tail.
			while (mModTail == tail) {
				yield return null;
			}
		} else {
			yield return mod.resource.AddToLevel(true);
		}
				
		// test vs data
		if (Application.isEditor) {
			if (!mod.data.Matches(TailMod.data)) {
				Debug.LogWarning("Mod Scene Data Inconsistenct with LCGame Data -- Refresh Required.");
			}
		}
	}
	
	private LCGame.Mod FindNext()
	{
		return FindNext(null, null);
	}
	
	private LCGame.Mod FindNext(LCGame.Mod prospectiveNext, VoxelAABB prospectiveBounds)
	{
		// Scans cyclically from a random start so each candidate is tried once; with four mods and
		// start 2 the order is 2, 3, 0, 1, and null is returned after the full loop.
		int i = Random.Range(0, mModSet.Length);
		int begin = i;

		while (!Validate(mModSet[i], prospectiveNext, prospectiveBounds)) {
			// Loop around if can't find one
			i = (i + 1) % mModSet.Length;
			if (i == begin) {
				// loop around on loop around on end, failed to find suitable next
				return null;
			}
		}
		return mModSet[i];
	}
	
	/// <summary>
	/// A candidate fits when its enter height equals the exit height of the piece it would follow,
	/// its bounds attached there overlap no active piece, and, when it is the tail candidate, some
	/// second piece can in turn follow it. That second check passes a non-null prospectiveNext, so
	/// the lookahead is one piece deep.
	/// </summary>
	private bool Validate(LCGame.Mod mod, LCGame.Mod prospectiveNext, VoxelAABB prospectiveBounds)
	{
		if (prospectiveNext != null) {
			Debug.Log("Attempting to attach secondary mod: "+mod.id);
			
			if (mod.data.enterHeight != prospectiveNext.data.exitHeight) {
				Debug.Log("Did not validate, height does not match prospective exit: "+prospectiveNext.data.exitHeight+"/"+mod.data.enterHeight);
				return false;
			}
			
		} else {
			Debug.Log("Attempting to attach mod: "+mod.id);
			if (mod.data.enterHeight != TailMod.data.exitHeight) {
				Debug.Log("Did not validate, height does not match tail exit: "+TailMod.data.exitHeight+" / "+mod.data.enterHeight);
				return false;
			}
		}
		
		// LocalBounds builds a new VoxelAABB on every read, so AttachTo changes only this
		// candidate's copy.
		VoxelAABB bounds = mod.data.LocalBounds;
		if (prospectiveBounds != null) {
			bounds.AttachTo(prospectiveBounds);
		} else {
			bounds.AttachTo(TailMod.Bounds);
		}
				
		// search mods for collision in proposed bounds
		foreach (TrackMod cmod in mActiveMods) {
			if (!bounds.IsDisjoint(cmod.Bounds)) {
				Debug.Log("Did not validate, not disjoint from #"+cmod.Index+": "+cmod.data.id);
				return false;
			}
		}
		
		// if this is the end mod, search for another mod to link to it
		if (prospectiveNext == null && FindNext(mod, bounds) == null) {
			Debug.Log("Did not validate tail mod, could not find secondary mod.");
			return false;
		}
		return true;
	}
}
