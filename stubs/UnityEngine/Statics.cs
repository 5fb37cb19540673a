// Stand-in for Unity's static services: Time, Input, Screen, Application, Debug, Random, and the
// engine's small enums. The host (Engine) steps the clock and sets the input.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float sDelta, sTimeScale = 1f;
		internal static bool inFixedStep;

		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : sDelta; } }
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = value < 0 ? 0 : value; } }

		internal static void Reset() { sDelta = 0; sTimeScale = 1f; time = 0; realtimeSinceStartup = 0; frameCount = 0; fixedDeltaTime = 0.02f; }

		internal static void BeginFrame(float length)
		{
			frameCount++;
			// realtimeSinceStartup advances by the frame length the host passes in, not by the
			// wall clock that Unity reads.
			realtimeSinceStartup += length;
			sDelta = length * sTimeScale;
			time += sDelta;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1,
	}

	public static class Input
	{
		static HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
		static HashSet<KeyCode> sDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> sRelease = new HashSet<KeyCode>();

		public static Vector3 mousePosition;

		internal static void Reset() { sHeld.Clear(); sDown.Clear(); sRelease.Clear(); mousePosition = Vector3.zero; }

		internal static void Set(KeyCode key, bool down)
		{
			if (!down) { sHeld.Remove(key); return; }
			if (sHeld.Add(key)) sDown.Add(key);
		}

		internal static void Press(KeyCode key) { Set(key, true); sRelease.Add(key); }

		internal static void EndFrame()
		{
			sDown.Clear();
			foreach (KeyCode k in sRelease) sHeld.Remove(k);
			sRelease.Clear();
		}

		public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

		static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
		{
			return (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
		}

		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
			// An unknown axis logs an error and gives 0 here, whereas Unity throws an
			// ArgumentException.
			Debug.LogError("Input Axis " + axisName + " is not setup.");
			return 0f;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		static bool sFullScreen;

		// leaving full screen gives the player its page's size back
		public static bool fullScreen
		{
			get { return sFullScreen; }
			set { if (!value) Reset(); else sFullScreen = true; }
		}

		internal static void Reset() { width = 750; height = 500; sFullScreen = false; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			sFullScreen = fullscreen;
		}
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string dataPath = "data";
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

		internal static void Reset() { backgroundLoadingPriority = ThreadPriority.BelowNormal; }

		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }
		/// <summary>
		/// The url is only printed, whereas Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Output("[url] " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Output("[log] " + message); }
		public static void LogWarning(object message) { Engine.Output("[warning] " + message); }

		public static void LogError(object message)
		{
			Engine.Errors.Add("" + message);
			Engine.Output("[error] " + message);
		}

		public static void Break() { Engine.Output("[break] Debug.Break: the editor would pause here"); }
	}

	public static class Random
	{
		/// <summary>
		/// The generator starts from seed 0 in every run, so the values repeat from run to run,
		/// whereas Unity starts from a different seed on each launch.
		/// </summary>
		static System.Random sRandom = new System.Random(0);

		public static int seed { set { sRandom = new System.Random(value); } }
		public static float value { get { return (float)sRandom.NextDouble(); } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) { return max <= min ? min : min + sRandom.Next(max - min); }
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
