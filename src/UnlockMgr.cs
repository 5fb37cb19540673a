/*
 * Keeps a persistent singleton that unlocks tracks, shows unlock notices and converts the unlocked
 * set to and from a JSON number list. UnlockTrack changes state only for a locked track and
 * reports whether it did; EndingFlourish and FromJson rely on it. ToJson writes each unlocked
 * track's level id, shifted for non-simulation tracks, and FromJson reverses that shift to unlock
 * both kinds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(LCGame))] // for testing/persistence
public class UnlockMgr : MonoBehaviour
{
	public const string JsonKey = "um";
	
	private static UnlockMgr cInst = null;
	public static UnlockMgr Inst {
		get { return cInst; }
	}
	
	public AnimationFX trackUnlockedGuiPrefab;
	
	public struct TrackPair {
		public LCGame.Track simulationTrack;
		public LCGame.Track survivalTrack;
		
		public bool HasUnlockedSimulationTrack {
			get { return simulationTrack != null && simulationTrack.isUnlocked; }
		}
		public bool HasUnlockedSurvivalTrack {
			get { return survivalTrack != null && survivalTrack.isUnlocked; }
		}
		public bool IsLocked {
			// True when neither track of the pair exists as unlocked.
			get { return (simulationTrack == null || !simulationTrack.isUnlocked) && (survivalTrack == null || !survivalTrack.isUnlocked); }
		}
	}
	
	/// <summary>
	/// Builds a new sorted list on every read, one pair per non-sibling track with its survival
	/// sibling looked up by id, ordered by the simulation track's orderId.
	/// </summary>
	public IEnumerator<TrackPair> FindAllTrackPairs {
		get {
			List<TrackPair> list = new List<TrackPair>(LCGame.Inst.TrackCount);
			TrackPair pair;
			foreach (LCGame.Track track in LCGame.Inst.AllTracks) {
				if (!track.isSurvivalSibling) {
					pair.simulationTrack = track;
					pair.survivalTrack = null;
					if (track.HasSurvivalSibling) {
						pair.survivalTrack = LCGame.Inst.FindTrack(track.survivalSibling);
					}
					list.Add(pair);
				}
			}
			list.Sort((TrackPair a, TrackPair b)=> {
				int aOrd = a.simulationTrack.orderId;
				int bOrd = b.simulationTrack.orderId;
				if (aOrd < bOrd) return -1;
				if (aOrd > bOrd) return +1;
				return 0;
			});
			return list.GetEnumerator();
		}
	}
	
	public void QueueNotification(string label, string msg)
	{
		AnimationFX gui = Instantiate(trackUnlockedGuiPrefab) as AnimationFX;
		gui["Txt_TrackUnlocked"].ShowLocalizedText(label);
		gui["Txt_SecondLine"].ShowLocalizedText(msg);
	}
	
	public void UnlockAllTracks(bool showGUI)
	{
		foreach (LCGame.Track track in LCGame.Inst.AllTracks) {
			UnlockTrack(track.id, showGUI);
		}
	}
	
	public bool UnlockTrack(string id, bool showGUI)
	{
		LCGame.Track track = LCGame.Inst.FindTrack(id);
		if (track != null && !track.isUnlocked) {
			track.isUnlocked = true;
			// Only ordinary non-secret tracks raise the stored track choice by one.
			if (track.IsOrdinary && !track.IsSecret) {
				CustomizationMgr.Inst.SetTrackChoice(CustomizationMgr.Inst.TrackChoice + 1);
			}
			if (showGUI) {
				AnimationFX gui = Instantiate(trackUnlockedGuiPrefab) as AnimationFX;
				gui["Txt_SecondLine"].ShowLocalizedText(track.id);
			}
			return true;
		}
		return false;
	}
	
	public System.Collections.ArrayList ToJson()
	{
		System.Collections.ArrayList json = new System.Collections.ArrayList();
		foreach (LCGame.Track track in LCGame.Inst.AllTracks) {
			if (track.isUnlocked) {
				if (!track.IsSimulation) {
					// Example: a non-simulation track with levelId 3 is written as 80; FromJson
					// maps 80 back through (80 - 50) / 10 to 3.
					json.Add (track.levelId * 10 + 50);
				} else {
					json.Add (track.levelId);
				}
			}
		}
		return json;
	}
	
	public void FromJson(System.Collections.ArrayList unlocked)
	{
		foreach (object obj in unlocked) {
			int id = 0;
			// JSON numbers arrive as doubles; string entries are parsed as integers.
			if (obj is double) {
				id = Convert.ToInt32((double)obj);
			} else if (obj is string) {
				id = int.Parse((string)obj);
			}
			foreach (LCGame.Track track in LCGame.Inst.AllTracks) {
				if (track.levelId == id && track.IsSimulation) {
					UnlockTrack(track.id, false);
					break;
				} else if (track.levelId == (id - 50) / 10) {
					foreach (LCGame.Track surv in LCGame.Inst.AllSurvivalTracks) {
						if (surv.levelId == track.levelId && surv != null && !surv.isUnlocked) {
							surv.isUnlocked = true;
						}
					}
					break;
				}
			}
		}
		if (AllSimTracksUnlocked()) {
			// lazy hook for initial Persistence load from PrimaryMenu
			AchievementMgr.Inst.UnlockedAllSimTracks();
		}
	}
	
	public bool AllSimTracksUnlocked()
	{
		foreach (LCGame.Track track in LCGame.Inst.ordinaryTracks) {
			if (!track.isUnlocked) {
				return false;
			}
		}
		return true;
	}
	
	private void OnEnable()
	{
		cInst = this;
	}
	
	private void Start()
	{
		// Keeps the manager and its unlock state alive across scene loads.
		DontDestroyOnLoad(this);
	}
}
