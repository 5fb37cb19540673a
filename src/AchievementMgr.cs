/*
 * Awards achievements for a run and across sessions. Each award queues a notification with
 * UnlockMgr and sends a matching text to CyteraMgr. A single instance is published through Inst
 * when it is enabled and is kept across scene loads. It holds per-run counters that Reset clears
 * and that CheckAchievements reads. BlackGuardDerezzed handles each opponent derez: it checks the
 * per-call milestone, advances the lifetime count and steps the MultiDerez state machine, whose
 * timers Update advances each frame. The five sim-track flags and the lifetime count persist only
 * through FromMask and ToMask.
 */
using UnityEngine;

public class AchievementMgr : MonoBehaviour
{
	public const string JsonKey = "am";
	public bool[] blackGuardSimTrackCompleted;
    /// <summary>
    /// Window after a first derez within which a second one moves the combo to the triple stage.
    /// Being public, it may be overridden in the inspector.
    /// </summary>
    public float doubleDrezTime = 25.0f;
    /// <summary>
    /// Window after a second derez: a third derez within it awards the triple, and if it lapses
    /// Update awards the double instead.
    /// </summary>
    public float tripleDrezTime = 0.5f;
    /// <summary>
    /// Bit range in the save mask that holds totalDerez. Bits 1..5 hold the five sim-track flags,
    /// so the two ranges must not overlap; the rest of the mask holds counts far past the last
    /// milestone.
    /// </summary>
    private const int totalDerezPackStartIndex = 6;
	private const int totalDerezPackEndIndex = 30;


	/// <summary>
	/// Set in OnEnable, so Inst returns the most recently enabled instance, or null before any
	/// instance is enabled.
	/// </summary>
	private static AchievementMgr cInst;
	/// <summary>
	/// Per-run count compared with TrackMgr's derez count in CheckAchievements; cleared by Reset.
	/// </summary>
	private int spawnedBlackGuards;
	private int numberOfPowerUps;
	/// <summary>
	/// One-way per run: TakenDamage only clears it, and only Reset sets it back.
	/// </summary>
	private bool noDamageTaken = true;
	/// <summary>
	/// Lifetime derez count, persisted through the packed range of the mask and never cleared by
	/// Reset.
	/// </summary>
	private int totalDerez;
	/// <summary>
	/// One flag per milestone in Survived, from index 0 for 10 km up to 7 for 100 km.
	/// </summary>
	private bool[] distanceSurvived;
    /// <summary>
    /// Guards that stop Ach7, Ach8 and Ach9 being sent twice. Only allSimTracksBG is restored by
    /// FromMask; the other two start false in each session.
    /// </summary>
    private bool allSimTracks;
    private bool oneTrackAsBG;
    private bool allSimTracksBG;

    /// <summary>
    /// Combo stage: None waits for a first derez, Double for a second within doubleDrezTime, and
    /// Triple for a third within tripleDrezTime.
    /// </summary>
    private enum MultiDrezState
    {
        None,
        Double,
        Triple
    }

    private float distanceInKM;

    /// <summary>
    /// Each clock starts at realtimeSinceStartup and its deadline is that value plus the window.
    /// Update then adds Time.deltaTime, so the window is measured in scaled frame time.
    /// </summary>
    private float doubleDrezClock;
    private float doubleDrezDeadline;
    private bool doubleDrezClockRunning;

    private float tripleDrezClock;
    private bool tripleDrezClockRunning;
    private float tripleDrezDeadline;

    private MultiDrezState mDerezState;

	public static AchievementMgr Inst
	{
        get { return cInst; }
	}

    private void OnEnable()
    {
        cInst = this;
    }

	private void Awake()
	{
		// Keeps the same counters and persisted flags across scene loads.
		DontDestroyOnLoad( this );
		distanceSurvived = new bool[8];
		// Track list is arbitrary - could be a new content update for new blackguards
		blackGuardSimTrackCompleted = new bool[5];
		// Must follow the allocations above, since Reset loops over distanceSurvived.
		Reset();
	}

	public void SpawnedBlackGuard()
	{
		spawnedBlackGuards++;
	}

	public void TakenDamage()
	{
		if ( !noDamageTaken )
		{
			// Don't care if we've already taken damage,
			// it's already broken.
			return;
		}
		noDamageTaken = false;
	}

	/// <summary>
	/// Clears only per-run state: totalDerez and the sim-track flags are left as they are.
	/// StopClock drops any combo in progress without awarding it.
	/// </summary>
	public void Reset()
	{
		spawnedBlackGuards = 0;
		noDamageTaken = true;
		for ( int i = 0; i < distanceSurvived.Length; ++i )
		{
			distanceSurvived[i] = false;
		}
        StopClock();
	}

	/// <summary>
	/// Restores state from a mask made by ToMask. Bit i, for i from 1 to 5, maps to array index i -
	/// 1.
	/// </summary>
	public void FromMask( int mask )
	{
		BitMask32 bits = new BitMask32 { mask = mask };
		var cleared = true;
		for ( int i = 1; i < 6; ++i )
		{
			var value = bits.GetBit( i );
			blackGuardSimTrackCompleted[i - 1] = value;
			if ( value == false )
			{
				cleared = false;
			}
		}
		// Marking this keeps Ach9 from firing again after a reload. A mask with a missing track
		// never clears it.
		if ( cleared ) { allSimTracksBG = true; }
		totalDerez = bits.Unpack( totalDerezPackStartIndex, totalDerezPackEndIndex );
	}

	/// <summary>
	/// Inverse of FromMask over the five flags and the totalDerez range; none of the other guard
	/// flags is saved.
	/// </summary>
	public int ToMask
	{
		get
		{
			var bits = BitMask32.Empty;
			for ( int i = 1; i < 6; ++i )
			{
				bits.SetBit( i, blackGuardSimTrackCompleted[i - 1] );
			}
			bits.Pack( totalDerezPackStartIndex, totalDerezPackEndIndex, totalDerez );
			return bits.mask;
		}
	}

	/// <summary>
	/// Checks this run's counters against TrackMgr's totals. Awards without a guard flag (Ach1 to
	/// Ach4, Ach6, Ach10) are queued again each time this runs with the condition met. Ach7 to Ach9
	/// are sent at most once per session.
	/// </summary>
	public void CheckAchievements()
	{
		// If no black guards spawned, 0 >= 0 passes, so this award then needs only an ordinary
		// track.
		if ( ( TrackMgr.Inst.blackGuardsDerezzed >= spawnedBlackGuards ) && LCGame.Inst.CurrTrack.IsOrdinary )
		{
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach1" );
			CyteraMgr.Inst.SendAchievement( "derezzed all opponents" );
		}

		if ( noDamageTaken )
		{
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach2" );
			CyteraMgr.Inst.SendAchievement( "no damage taken" );
		}

		// Likewise passes when no collectibles were spawned.
		if ( TrackMgr.Inst.collectiblesCollected >= TrackMgr.Inst.collectiblesSpawned )
		{
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach3" );
			CyteraMgr.Inst.SendAchievement( "gathered all collectibles" );
		}

		// The time award and the all-sim-tracks award apply only outside survival mode.
		if ( !LCGame.Inst.SurvivalMode )
		{
			if ( TrackMgr.Inst.playerTime < 75.0f )
			{
				UnlockMgr.Inst.QueueNotification( "Achievement", "Ach4" );
				CyteraMgr.Inst.SendAchievement( "finished track under 75 seconds" );
			}
            
			if ( !LCGame.Inst.IsDemo && UnlockMgr.Inst.AllSimTracksUnlocked() && !CustomizationMgr.Inst.isBlackGuard && !allSimTracks )
			{
				UnlockMgr.Inst.QueueNotification( "Achievement", "Ach7" );
				CyteraMgr.Inst.SendAchievement( "completed all simulation tracks" );
                allSimTracks = true;
			}
		}
		if ( TrackMgr.Inst.Score / 1000000 > 8 )
		{
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach6" );
			CyteraMgr.Inst.SendAchievement( "highest rank" );
		}



		// Blackguard achievements
		if ( CustomizationMgr.Inst.isBlackGuard )
		{
			// Sim tracks (probably a better way to do this but this is fine)
			if ( LCGame.Inst.CurrTrack.IsSimulation )
			{
				if ( !oneTrackAsBG )
				{
					UnlockMgr.Inst.QueueNotification( "Achievement", "Ach8" );
					CyteraMgr.Inst.SendAchievement( "completed track as black guard" );
                    oneTrackAsBG = true;
				}
				// This is also persisted state!
				blackGuardSimTrackCompleted[LCGame.Inst.CurrTrack.levelId - 1] = true;

				// The flag set just above indexes a five-element array by levelId - 1, so
				// simulation tracks need a levelId from 1 to 5. Ach9 can be completed by flags
				// loaded from earlier sessions.
				var complete = true;
				foreach ( var b in blackGuardSimTrackCompleted )
				{
					if ( !b )
					{
						complete = false;
						break;
					}
				}
				if ( complete && !allSimTracksBG )
				{
					UnlockMgr.Inst.QueueNotification( "Achievement", "Ach9" );
					CyteraMgr.Inst.SendAchievement( "completed all simulation tracks as black guard" );
                    allSimTracksBG = true;
				}
			}

			if ( noDamageTaken )
			{
				UnlockMgr.Inst.QueueNotification( "Achievement", "Ach10" );
				CyteraMgr.Inst.SendAchievement( "no damage taken as black guard" );
			}
		}
	}

    /// <summary>
    /// Only the exact values 5, 10, 15 and 25 award here, so 6 or 30 award nothing. Every call,
    /// whatever amount is, then counts one derez toward the lifetime total and the combo.
    /// </summary>
    public void BlackGuardDerezzed(int amount)
    {
        switch (amount)
        {
            case 5:
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach11" );
			CyteraMgr.Inst.SendAchievement( "5 opponents de-rezzed" );
            break;

            case 10:
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach12" );
			CyteraMgr.Inst.SendAchievement( "10 opponents de-rezzed" );
            break;

            case 15:
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach13" );
			CyteraMgr.Inst.SendAchievement( "15 opponents de-rezzed" );
            break;

            case 25:
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach14" );
			CyteraMgr.Inst.SendAchievement( "25 opponents de-rezzed" );
            break;
        }

        AchievedTotalDerez();
        MultiDerez();
    }

    /// <summary>
    /// Increments first, so the milestone is matched on the new count: the 50th call hits case 50.
    /// Counts that are not milestones return through default without saving.
    /// </summary>
    public void AchievedTotalDerez()
    {
        totalDerez++;
        string ach = string.Empty;
        string des = string.Empty;
        switch (totalDerez)
        {
            case 50:
            ach = "Ach15";
            des = "50 opponents de-rezzed";
            break;

            case 100:
            ach = "Ach16";
            des = "100 opponents de-rezzed";
            break;

            case 200:
            ach = "Ach17";
            des = "200 opponents de-rezzed";
            break;

            case 500:
            ach = "Ach18";
            des = "500 opponents de-rezzed";
            break;

            case 1000:
            ach = "Ach19";
            des = "1000 opponents de-rezzed";
            break;

            default:
            return;
        }

        UnlockMgr.Inst.QueueNotification("Achievement", ach);
        CyteraMgr.Inst.SendAchievement(des);

        // The only time we're forced to save mid-game!
        LCGame.Inst.Save();
    }

    /// <summary>
    /// Steps the combo once per derez. Example with default windows: a derez at 0 s starts the 25 s
    /// window. Another at 3 s starts the 0.5 s window. A third by 3.5 s awards Ach28 here;
    /// otherwise Update awards Ach27 when that window lapses.
    /// </summary>
    public void MultiDerez()
    {
        switch (mDerezState)
        {
            case MultiDrezState.None:
            doubleDrezClockRunning = true;
            doubleDrezClock = Time.realtimeSinceStartup;
            doubleDrezDeadline = doubleDrezClock + doubleDrezTime;

            mDerezState = MultiDrezState.Double;
            break;

            case MultiDrezState.Double:
            if (doubleDrezClockRunning)
            {
                doubleDrezClockRunning = false;
                tripleDrezClockRunning = true;
                tripleDrezClock = Time.realtimeSinceStartup;
                tripleDrezDeadline = tripleDrezClock + tripleDrezTime;

                mDerezState = MultiDrezState.Triple;
            }
            break;

            case MultiDrezState.Triple:
            if (tripleDrezClockRunning)
            {
                // Stopping both clocks keeps Update from also awarding the double for this combo.
                doubleDrezClockRunning = false;
                tripleDrezClockRunning = false;

			    UnlockMgr.Inst.QueueNotification( "Achievement", "Ach28" );
			    CyteraMgr.Inst.SendAchievement( "triple derez" );

                // A further derez then starts a new combo from None.
                mDerezState = MultiDrezState.None;
            }
            break;
        }
    }

    /// <summary>
    /// The else-if chain awards at most one milestone per call, lowest unclaimed first. With
    /// distance 30 and no flags set, successive calls award 10, 15, 20 and then 25 km, and a fifth
    /// call awards nothing.
    /// </summary>
    public void Survived( float distance )
    {
		if ( distance > 10.0f && !distanceSurvived[0] )
		{
			distanceSurvived[0] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach5" );
			CyteraMgr.Inst.SendAchievement( "survived 10km" );
		}
		else if ( distance > 15.0f && !distanceSurvived[1] )
		{
			distanceSurvived[1] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach20" );
			CyteraMgr.Inst.SendAchievement( "survived 15km" );
		}
		else if ( distance > 20.0f && !distanceSurvived[2] )
		{
			distanceSurvived[2] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach21" );
			CyteraMgr.Inst.SendAchievement( "survived 20km" );
		}
		else if ( distance > 25.0f && !distanceSurvived[3] )
		{
			distanceSurvived[3] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach22" );
			CyteraMgr.Inst.SendAchievement( "survived 25km" );
		}
		else if ( distance > 35.0f && !distanceSurvived[4] )
		{
			distanceSurvived[4] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach23" );
			CyteraMgr.Inst.SendAchievement( "survived 35km" );
		}
		else if ( distance > 50.0f && !distanceSurvived[5] )
		{
			distanceSurvived[5] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach24" );
			CyteraMgr.Inst.SendAchievement( "survived 50km" );
		}
		else if ( distance > 75.0f && !distanceSurvived[6] )
		{
			distanceSurvived[6] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach25" );
			CyteraMgr.Inst.SendAchievement( "survived 75km" );
		}
		else if ( distance > 100.0f && !distanceSurvived[7] )
		{
			distanceSurvived[7] = true;
			UnlockMgr.Inst.QueueNotification( "Achievement", "Ach26" );
			CyteraMgr.Inst.SendAchievement( "survived 100km" );
		}
    }

    /// <summary>
    /// Cancels a combo without any award; Reset also calls this.
    /// </summary>
    public void StopClock()
    {
        doubleDrezClockRunning = tripleDrezClockRunning = false;
        mDerezState = MultiDrezState.None;
    }

    /// <summary>
    /// Sets the current track's flag when playing as black guard with a levelId below 100. The
    /// array holds five flags, so such levelIds are expected to be 1 to 5.
    /// </summary>
    public void UnlockedTrackAsBlackGuard()
    {
        int i = LCGame.Inst.CurrTrack.levelId;
        if (CustomizationMgr.Inst.isBlackGuard && i < 100)
        {
            blackGuardSimTrackCompleted[i - 1] = true;
        }
    }

    /// <summary>
    /// Sets the guard from outside so that Ach7 is not sent again in this session.
    /// </summary>
    public void UnlockedAllSimTracks()
    {
        allSimTracks = true;
    }

    /// <summary>
    /// A lapsed double window only resets the combo. A lapsed triple window means exactly two
    /// derezzes landed in time, so the double is awarded here rather than in MultiDerez.
    /// </summary>
    void Update()
    {
        if (doubleDrezClockRunning)
        {
            doubleDrezClock += Time.deltaTime;
            if (doubleDrezClock > doubleDrezDeadline)
            {
                doubleDrezClockRunning = false;
                mDerezState = MultiDrezState.None;
            }
        }
        if (tripleDrezClockRunning)
        {
            tripleDrezClock += Time.deltaTime;
            if (tripleDrezClock > tripleDrezDeadline)
            {
                tripleDrezClockRunning = false;
                doubleDrezClockRunning = false;

                UnlockMgr.Inst.QueueNotification("Achievement", "Ach27");
                CyteraMgr.Inst.SendAchievement("double derez");

                mDerezState = MultiDrezState.None;
            }
        }
    }
}
