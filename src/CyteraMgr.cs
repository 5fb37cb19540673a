/*
 * Manages the link to a MinigameAPIWrapper host: at startup it initializes the API, waits for a
 * callback with a timeout, then loads saved data into LCGame. Afterward it forwards game start and
 * end, achievement events, tracking and volume. Every forwarding call is gated on HaveAPI, so
 * nothing is sent unless Load has reached Idle or InGame. The host's pause and volume callbacks
 * only set wantsPause and the listener volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CyteraMgr : MonoBehaviour {
	/// <summary>
	/// Load sets Pending, then Failed on timeout or error, and Idle when finished. StartGame moves
	/// to InGame, and WinGame or LoseGame move back to Idle.
	/// </summary>
	public enum Status
	{
		Uninitialized = 0,
		Pending = 1,
		Failed = 2,
		Idle = 3,
		InGame = 4,
	}
	
	/// <summary>
	/// Latches the result of one asynchronous API callback so a coroutine can poll for it. Success
	/// holds only when the message is exactly "No error", so the empty message left by Reset counts
	/// as failure.
	/// </summary>
	public class ResultIndicator
	{
		public ResultIndicator()
		{
			Reset ();
		}
		public bool complete = false;
		public string message = String.Empty;
		
		public bool Success
		{
			get { return message == "No error"; }
		}
		
		public void Reset()
		{
			complete = false;
			message = String.Empty;
		}
		
		public void Callback(string err)
		{
			complete = true;
			message = err;
			if(!Success)
			{
		        Debug.LogWarning ("CyteraAPI:Error(" + err + ")");
			}
		}
	};

	private static CyteraMgr cInst;
    private MinigameAPIWrapper mCyteraAPI;
	public Status status = Status.Uninitialized;
	public bool wantsPause = false;
	public float initializationTimeoutSeconds = 5.0f;
	private float mCyteraVolume = 1.0f;
	private float mInGameVolume = 1.0f;
	
	public String CurrentGameMode
	{
		get
		{
			return LCGame.Inst.SurvivalMode ? "survival" : "simulation";
		}
	}
	
	public String CurrentScoreType
	{
		get
		{
			return LCGame.Inst.SurvivalMode ? "distance" : "time";
		}
	}

	public void StartGame()
	{
		if(HaveAPI)
		{
			// Each service call is issued in its four-argument form and again in its five-argument
			// form, which adds CurrentScoreType.
			mCyteraAPI.metagameService.startGame(LCGame.Inst.CurrTrack.levelId, 0, 0, CurrentGameMode);
			mCyteraAPI.metagameService.startGame(LCGame.Inst.CurrTrack.levelId, 0, 0, CurrentGameMode, CurrentScoreType);
			mCyteraAPI.metagameService.startLevel(LCGame.Inst.CurrTrack.levelId, 0, 0, CurrentGameMode);
			mCyteraAPI.metagameService.startLevel(LCGame.Inst.CurrTrack.levelId, 0, 0, CurrentGameMode, CurrentScoreType);
			status = Status.InGame;
		}
	}
	
	public void WinGame(int score, int extra)
	{
		if(HaveAPI)
		{
			// The score goes to the mode-only calls and extra to the calls that carry the score
			// type.
			mCyteraAPI.metagameService.endLevel(LCGame.Inst.CurrTrack.levelId, score, score, CurrentGameMode);
			mCyteraAPI.metagameService.endLevel(LCGame.Inst.CurrTrack.levelId, extra, extra, CurrentGameMode, CurrentScoreType);
			mCyteraAPI.metagameService.endGame(LCGame.Inst.CurrTrack.levelId, score, score, CurrentGameMode);
			mCyteraAPI.metagameService.endGame(LCGame.Inst.CurrTrack.levelId, extra, extra, CurrentGameMode, CurrentScoreType);
			status = Status.Idle;
		}
	}
	
	public void LoseGame(int score, int extra)
	{
		if(HaveAPI)
		{
			// Unlike WinGame, a loss ends only the game and sends no endLevel.
			mCyteraAPI.metagameService.endGame(LCGame.Inst.CurrTrack.levelId, score, score, CurrentGameMode);
			mCyteraAPI.metagameService.endGame(LCGame.Inst.CurrTrack.levelId, extra, extra, CurrentGameMode, CurrentScoreType);
			status = Status.Idle;
		}
	}
	
	public void SendAchievement(String eventName)
	{
		if(HaveAPI)
		{
			mCyteraAPI.metagameService.submitGameEvent(eventName);
		}
	}
	
	public void Track(MinigameAPIClasses.TrackEvent e)
	{
		if(HaveAPI)
		{
			mCyteraAPI.trackingService.track(e);
		}
	}
	
	public MinigameAPIWrapper API
	{
		get
		{
			return HaveAPI ? mCyteraAPI : null;
		}
	}
	
	public bool HaveAPI
	{
		get
		{
			return status == Status.Idle || status == Status.InGame;
		}
	}
	
	public static CyteraMgr Inst
	{
		get
		{
			return cInst;
		}
	}

	public bool Pending
	{
		get
		{
			return status == Status.Pending;
		}
	}
	
	void OnEnable()
	{
		cInst = this;
	}
	
    void Start()
    {
        // In the editor Load never runs, so status stays Uninitialized and every HaveAPI-gated
        // call does nothing.
        mCyteraAPI = FindObjectOfType(typeof(MinigameAPIWrapper)) as MinigameAPIWrapper;
        DontDestroyOnLoad(mCyteraAPI.gameObject);
		
		// Editor faster, faster
		if(!Application.isEditor) 
		{
		    StartCoroutine (Load());
		}
    }
	
	// Our audio mixer runs out here on its own. Decoupling from our controllers.
	public void InGameVolumeChange(float volume)
	{
		mInGameVolume = volume;
        // The audible volume is the host volume times the in-game volume, for example 0.5 × 0.8 =
        // 0.4, clamped to the range 0 to 1.
        AudioListener.volume = Mathf.Clamp01(mCyteraVolume * mInGameVolume);
	}
	
    /// <summary>
    /// Also registered as the host's destroy delegate. Resetting status turns HaveAPI false.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("CyteraAPI:Destroy:");
		status = Status.Uninitialized;
	}
	
    void OnPause(bool isPaused)
    {
		wantsPause = isPaused;
        Debug.Log("CyteraAPI:Pause: " + isPaused);
    }

    void OnVolume(float volume)
    {
		mCyteraVolume = volume;
        AudioListener.volume = Mathf.Clamp01(mCyteraVolume * mInGameVolume);
        Debug.Log("CyteraAPI:Volume: " + Mathf.FloorToInt(100f * volume));
    }
	
	IEnumerator Load()
	{
		status = Status.Pending;
        ResultIndicator result = new ResultIndicator();
        ArrayList args = new ArrayList();
        args.Add(new MinigameAPIClasses.destroyDelegate(this.OnDestroy));
        args.Add(new MinigameAPIClasses.pauseDelegate(this.OnPause));
        args.Add(new MinigameAPIClasses.volumeDelegate(this.OnVolume));

        mCyteraAPI.init(args, new MinigameAPIClasses.apiInitDelegate(result.Callback));

		// Run til cytera returned, or timeout
		float loadSeconds = 0.0f;		
		// loadSeconds adds up frame deltas. Once it passes initializationTimeoutSeconds (5 by
		// default) with no callback, Load gives up as Failed.
		while(result.complete == false)
		{
			if(loadSeconds > initializationTimeoutSeconds)
			{
				Debug.LogWarning("CyteraAPI:Timeout");
				status = Status.Failed;
				yield break;
			}
			
			yield return null;
			loadSeconds += Time.deltaTime;
		}
		
		if(!result.Success)
		{
			status = Status.Failed;
			yield break;
		}
		
		// Load our persistent data
		result.Reset();
		mCyteraAPI.dataStorageService.retrieveData(
		    delegate(String data, String err)
		    {
				result.Callback(err);
				if(result.Success)
				{
					LCGame.Inst.FromJson(data);
				}
		    }
		);

		// This wait has no timeout.
		while(result.complete == false)
		{
			yield return null;
		}
		
		// Reached whether or not data retrieval succeeded. Only a successful retrieval loads data
		// into LCGame.
		status = Status.Idle;
	}
}
