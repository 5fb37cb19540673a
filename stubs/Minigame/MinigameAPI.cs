// Stand-in for the game portal's API (MinigameAPIWrapper and MinigameAPIClasses): init answers on
// a later frame, storage keeps its data in a file the host names, reports are printed.
using System.Collections;
using System.IO;
using UnityEngine;
using MinigameAPIClasses;

namespace MinigameAPIClasses
{
	public delegate void apiInitDelegate(string err);
	public delegate void destroyDelegate();
	public delegate void pauseDelegate(bool isPaused);
	public delegate void volumeDelegate(float volume);
	public delegate void retrieveDataDelegate(string data, string err);
	public delegate void storeDataDelegate(string err);

	public enum TrackEvent { GetFullGame, RequestMoreGames, RequestMoreGamesHidden, DemoEnd }

	public class DataStorageService
	{
		public void storeData(string data, storeDataDelegate callback)
		{
			File.WriteAllText(MinigameAPIWrapper.StorageFile, data);
			callback("No error");
		}

		public void retrieveData(retrieveDataDelegate callback)
		{
			string file = MinigameAPIWrapper.StorageFile;
			if (File.Exists(file)) callback(File.ReadAllText(file), "No error");
			else callback(null, "No data stored");
		}
	}

	public class MetagameService
	{
		static void Report(string call, params object[] args) { Engine.Output("portal: " + call + "(" + string.Join(", ", args) + ")"); }

		public void startGame(int levelId, int a, int b, string gameMode) { Report("startGame", levelId, a, b, gameMode); }
		public void startGame(int levelId, int a, int b, string gameMode, string scoreType) { Report("startGame", levelId, a, b, gameMode, scoreType); }
		public void startLevel(int levelId, int a, int b, string gameMode) { Report("startLevel", levelId, a, b, gameMode); }
		public void startLevel(int levelId, int a, int b, string gameMode, string scoreType) { Report("startLevel", levelId, a, b, gameMode, scoreType); }
		public void endLevel(int levelId, int a, int b, string gameMode) { Report("endLevel", levelId, a, b, gameMode); }
		public void endLevel(int levelId, int a, int b, string gameMode, string scoreType) { Report("endLevel", levelId, a, b, gameMode, scoreType); }
		public void endGame(int levelId, int a, int b, string gameMode) { Report("endGame", levelId, a, b, gameMode); }
		public void endGame(int levelId, int a, int b, string gameMode, string scoreType) { Report("endGame", levelId, a, b, gameMode, scoreType); }
		public void submitGameEvent(string eventName) { Report("submitGameEvent", eventName); }
	}

	public class TrackingService
	{
		public void track(TrackEvent e) { Engine.Output("portal: track(" + e + ")"); }
	}
}

public class MinigameAPIWrapper : MonoBehaviour
{
	// the file the portal's storage keeps its data in
	public static string StorageFile = "portal.save";

	public DataStorageService dataStorageService = new DataStorageService();
	public MetagameService metagameService = new MetagameService();
	public TrackingService trackingService = new TrackingService();

	pauseDelegate mPause;
	volumeDelegate mVolume;

	public void init(ArrayList args, apiInitDelegate callback)
	{
		mPause = (pauseDelegate)args[1];
		mVolume = (volumeDelegate)args[2];
		StartCoroutine(Answer(callback));
	}

	IEnumerator Answer(apiInitDelegate callback)
	{
		yield return null;
		callback("No error");
	}

	// the host's side: the portal pauses the game or sets its volume
	public void HostPause(bool isPaused) { if (mPause != null) mPause(isPaused); }
	public void HostVolume(float volume) { if (mVolume != null) mVolume(volume); }
}
