// Stand-in for the Unity player's core: the object registry, the lifecycle and frame loop,
// coroutines, messages, level loading, Instantiate, and the host side the example drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> sObjects = new List<GameObject>();
		static List<Coroutine> sCoroutines = new List<Coroutine>();
		static List<Object> sPendingDestroy = new List<Object>();
		static List<KeyValuePair<string, AsyncOperation>> sPendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static Dictionary<string, Action> sLevels = new Dictionary<string, Action>();
		static Dictionary<string, Func<AssetBundle>> sBundles = new Dictionary<string, Func<AssetBundle>>();
		static List<GameObject> sBuilding;
		static int sPrefabDepth;
		static float sFixedBacklog;

		// where log lines, portal reports and opened URLs go
		public static Action<string> Output = Console.WriteLine;
		// every error logged since the last Reset
		public static List<string> Errors = new List<string>();
		// the unscaled length of one frame
		public static float FrameLength = 1f / 30f;
		public static int Frame { get; private set; }
		public static string LevelName { get; private set; }

		// forgets every object, level, bundle and setting: a fresh player, to which the last
		// player's objects are gone (null)
		public static void Reset()
		{
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents) c.mDestroyed = true;
			}
			sObjects.Clear(); sCoroutines.Clear(); sPendingDestroy.Clear(); sPendingLoads.Clear();
			sLevels.Clear(); sBundles.Clear(); sBuilding = null; sPrefabDepth = 0; sFixedBacklog = 0;
			Errors.Clear(); Frame = 0; LevelName = null;
			Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); GUI.Reset(); Physics.Reset(); QualitySettings.Reset();
			AudioListener.volume = 1f; AudioListener.pause = false;
			Random.seed = 0;
		}

		public static void RegisterLevel(string name, Action builder) { sLevels[name] = builder; }
		public static void RegisterAssetBundle(string fileName, Func<AssetBundle> builder) { sBundles[fileName] = builder; }
		internal static AssetBundle MakeBundle(string fileName)
		{
			Func<AssetBundle> b;
			return sBundles.TryGetValue(fileName, out b) ? b() : null;
		}

		// builds objects as assets: no lifecycle, no place in Find, kept across level loads
		public static GameObject MakePrefab(Func<GameObject> builder)
		{
			sPrefabDepth++;
			try { return builder(); } finally { sPrefabDepth--; }
		}

		public static void LoadFirstLevel(string name) { Build(name); }

		public static void Step()
		{
			Frame++;
			Time.BeginFrame(FrameLength);
			RunStarts();
			sFixedBacklog += FrameLength * Time.timeScale;
			while (sFixedBacklog >= Time.fixedDeltaTime - 1E-6f)
			{
				sFixedBacklog -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Call("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
				RunStarts();
			}
			Call("Update");
			RunCoroutines();
			RunStarts();
			Call("LateUpdate");
			GUI.BeginFrame();
			CallOnGUI();
			GUI.EndFrame();
			foreach (Camera cam in Camera.allCameras) Send(cam.gameObject, "OnPostRender", null, false, SendMessageOptions.DontRequireReceiver, false);
			ProcessDestroys();
			ProcessLoads();
			Input.EndFrame();
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Step(); }

		public static void Wait(float seconds)
		{
			for (float t = 0; t < seconds - 1E-4f; t += FrameLength) Step();
		}

		// the live objects, in creation order
		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> list = new List<GameObject>(sObjects.Count);
			foreach (GameObject go in sObjects) if (!go.mDestroyed && !go.mDeferred) list.Add(go);
			return list;
		}

		internal static void Register(GameObject go)
		{
			if (sPrefabDepth > 0) { go.mIsAsset = true; return; }
			sObjects.Add(go);
			if (sBuilding != null) { go.mDeferred = true; sBuilding.Add(go); }
		}

		static void Build(string name)
		{
			Action builder;
			if (!sLevels.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered");
				return;
			}
			List<GameObject> outer = sBuilding;
			List<GameObject> built = sBuilding = new List<GameObject>();
			try { builder(); } finally { sBuilding = outer; }
			LevelName = name;
			// Unity wakes a scene's objects only once the whole scene is read
			foreach (GameObject go in built)
			{
				go.mDeferred = false;
				if (outer != null) { go.mDeferred = true; outer.Add(go); }
			}
			if (outer == null) foreach (GameObject go in built) AwakenObject(go);
		}

		static void AwakenObject(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray()) Awaken(c);
		}

		// Awake then OnEnable, once the object is live and active
		internal static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.mDestroyed || !c.gameObject.activeInHierarchy) return;
			if (!b.mAwoken)
			{
				b.mAwoken = true;
				if (b is MonoBehaviour) Invoke(b, "Awake", null, false);
			}
			RefreshEnabled(b);
		}

		internal static void RefreshEnabled(Behaviour b)
		{
			GameObject go = b.gameObject;
			if (!b.mAwoken || b.mDestroyed || go.mDeferred || !go.IsLive) return;
			bool on = b.enabled && go.activeInHierarchy;
			if (on == b.mOnEnableCalled) return;
			b.mOnEnableCalled = on;
			if (b is MonoBehaviour) Invoke(b, on ? "OnEnable" : "OnDisable", null, false);
		}

		internal static void SetActive(GameObject go, bool state, bool recursive)
		{
			go.mActiveSelf = state;
			if (recursive) foreach (Transform child in go.transform.mChildren.ToArray()) SetActive(child.gameObject, state, true);
			if (go.IsLive && !go.mDeferred) RefreshTree(go);
		}

		static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				if (c is Behaviour)
				{
					if (((Behaviour)c).mAwoken) RefreshEnabled((Behaviour)c); else Awaken(c);
				}
			foreach (Transform child in go.transform.mChildren.ToArray()) RefreshTree(child.gameObject);
		}

		static void RunStarts()
		{
			for (bool again = true; again; )
			{
				again = false;
				foreach (MonoBehaviour b in Behaviours(false))
				{
					if (b.mStarted || !b.mOnEnableCalled) continue;
					b.mStarted = true;
					again = true;
					Invoke(b, "Start", null, false);
				}
			}
		}

		static List<MonoBehaviour> Behaviours(bool startedOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.mDestroyed && b.enabled && (!startedOnly || b.mStarted)) list.Add(b);
				}
			}
			return list;
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour b in Behaviours(true))
				if (!b.mDestroyed && b.enabled && b.gameObject.activeInHierarchy) Invoke(b, message, null, false);
		}

		static void CallOnGUI()
		{
			List<MonoBehaviour> list = Behaviours(true).FindAll(b => Method(b.GetType(), "OnGUI", false) != null);
			// front first: the smallest depth each behaviour set in its previous OnGUI
			list.Sort((a, b) => GUI.DepthOf(a).CompareTo(GUI.DepthOf(b)));
			foreach (MonoBehaviour b in list)
			{
				if (b.mDestroyed || !b.enabled) continue;
				GUI.sCurrent = b;
				// OnGUI runs once per frame here; Unity calls it several times a frame, once for
				// each GUI event such as layout, repaint and input.
				Invoke(b, "OnGUI", null, false);
			}
			GUI.sCurrent = null;
		}

		//
		// messages
		//

		static Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

		static MethodInfo Method(Type type, string name, bool withArg)
		{
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && (n == 0 || (withArg && n == 1))) { found = m; if (n == (withArg ? 1 : 0)) break; }
				}
			sMethods[key] = found;
			return found;
		}

		internal static bool HasMethod(object target, string name) { return Method(target.GetType(), name, true) != null; }

		// calls a message method by name; an IEnumerator result runs as a coroutine
		internal static object Invoke(object target, string name, object arg, bool hasArg)
		{
			MethodInfo m = Method(target.GetType(), name, hasArg);
			if (m == null) return null;
			object result = null;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				// a number reaches a parameter of another number type, as in Unity
				if (ps.Length == 1 && arg is IConvertible && !ps[0].ParameterType.IsInstanceOfType(arg) && ps[0].ParameterType.IsPrimitive)
					arg = Convert.ChangeType(arg, ps[0].ParameterType);
				result = m.Invoke(target, ps.Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
			catch (ArgumentException e) { LogException(e); return null; }
			MonoBehaviour b = target as MonoBehaviour;
			if (result is IEnumerator && b != null && name != "StartCoroutine") return StartCoroutine(b, (IEnumerator)result) ?? result;
			return result;
		}

		internal static void LogException(Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
		{
			bool received = false;
			List<GameObject> targets = new List<GameObject>();
			Collect(go, broadcast, targets);
			foreach (GameObject t in targets)
				foreach (Component c in t.mComponents.ToArray())
				{
					if (c.mDestroyed || !(c is MonoBehaviour) || Method(c.GetType(), name, hasArg) == null) continue;
					received = true;
					Invoke(c, name, arg, hasArg);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static void Collect(GameObject go, bool recursive, List<GameObject> into)
		{
			if (!go.activeInHierarchy) return;
			into.Add(go);
			if (recursive) foreach (Transform child in go.transform.mChildren) Collect(child.gameObject, true, into);
		}

		//
		// coroutines
		//

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			Coroutine c = new Coroutine { mOwner = owner, mRoutine = routine };
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in sCoroutines) if (c.mOwner == (object)owner) c.mDone = true;
			sCoroutines.RemoveAll(c => c.mDone);
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.mRoutine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more || c.mDone)
			{
				Finish(c);
				return;
			}
			object y = c.mRoutine.Current;
			c.mYieldFrame = Frame;
			if (y is IEnumerator) y = StartCoroutine(c.mOwner, (IEnumerator)y);
			if (y is WaitForSeconds) c.mResumeTime = Time.time + ((WaitForSeconds)y).mSeconds;
			c.mWaitingOn = y;
		}

		static void Finish(Coroutine c)
		{
			c.mDone = true;
			sCoroutines.Remove(c);
			// Unity resumes a coroutine waiting on this one at once
			foreach (Coroutine w in sCoroutines.ToArray())
				if (w.mWaitingOn == (object)c && !w.mDone) { w.mWaitingOn = null; Advance(w); }
		}

		static bool Ready(Coroutine c)
		{
			object y = c.mWaitingOn;
			if (y is Coroutine) return ((Coroutine)y).mDone;
			if (c.mYieldFrame >= Frame) return false;
			if (y is WaitForSeconds) return Time.time >= c.mResumeTime - 1E-5f;
			if (y is IWaitable) return ((IWaitable)y).isDone;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone) continue;
				GameObject go = c.mOwner.mGameObject;
				if (c.mOwner.mDestroyed || go.mDestroyed || !go.activeInHierarchy) { c.mDone = true; sCoroutines.Remove(c); continue; }
				if (Ready(c)) Advance(c);
			}
		}

		//
		// destroy and level loads, at the end of the frame
		//

		internal static void Destroy(Object obj)
		{
			if ((object)obj != null && !sPendingDestroy.Contains(obj)) sPendingDestroy.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (sPendingDestroy.Count > 0)
			{
				Object[] list = sPendingDestroy.ToArray();
				sPendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.mComponents.ToArray()) if (!(c is Transform)) DestroyComponent(c);
				go.transform.SetParentKeepLocal(null);
				go.transform.mDestroyed = true;
				go.mDestroyed = true;
				sObjects.Remove(go);
			}
			else if (comp != null)
			{
				// A Transform is kept without a word here; Unity also keeps it but logs an error.
				if (!(comp is Transform)) DestroyComponent(comp);
			}
			else obj.mDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b is MonoBehaviour)
			{
				if (b.mOnEnableCalled) { b.mOnEnableCalled = false; Invoke(b, "OnDisable", null, false); }
				if (b.mAwoken) Invoke(b, "OnDestroy", null, false);
				StopCoroutines((MonoBehaviour)b);
			}
			c.mDestroyed = true;
			c.gameObject.mComponents.Remove(c);
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			sPendingLoads.Add(new KeyValuePair<string, AsyncOperation>((additive ? "+" : "") + name, op));
			return op;
		}

		static void ProcessLoads()
		{
			while (sPendingLoads.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = sPendingLoads[0];
				sPendingLoads.RemoveAt(0);
				string name = load.Key;
				if (name.StartsWith("+")) name = name.Substring(1);
				else
				{
					foreach (GameObject go in sObjects.ToArray())
						if (!go.mDestroyed && (object)go.transform.parent == null && !go.mPersistent) DestroyNow(go);
					ProcessDestroys();
				}
				Build(name);
				load.Value.mDone = true;
			}
		}

		//
		// Instantiate: a new instance of each component, its serialized fields copied
		//

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) source = ((Component)original).gameObject;
			if ((object)source == null) return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) Serial.CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			if (clone.IsLive && !clone.mDeferred) foreach (Object o in map.Keys) if (o is GameObject) AwakenObject((GameObject)map[o]);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.mActiveSelf = source.mActiveSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.SetParentKeepLocal(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.mGameObject = go;
				if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
				go.mComponents.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.mChildren) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			return null;
		}

		//
		// host side: input
		//

		public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
		// down for one frame
		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
	}

	// Unity's serialization rules: which fields are serialized, their defaults, and deep copies
	internal static class Serial
	{
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// A list or array whose elements are lists or arrays passes this check, though Unity
			// does not serialize such nested collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
			return IsUserSerializable(t) || (t.IsValueType && t.Namespace == "UnityEngine");
		}

		static bool IsUserSerializable(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
		}

		// a serialized field is never null: "" for strings, empty lists and arrays, new instances
		internal static void FillDefaults(object target) { FillDefaults(target, 0); }

		static void FillDefaults(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType) value = Activator.CreateInstance(t);
				else if (IsUserSerializable(t) && !t.IsValueType)
				{
					value = Activator.CreateInstance(t, true);
					FillDefaults(value, depth + 1);
				}
				if (value != null) f.SetValue(target, value);
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
		}

		static object Copy(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
				return r;
			}
			if (v is IList && t.IsGenericType)
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) r.Add(Copy(e, map));
				return r;
			}
			if (!t.IsValueType && IsUserSerializable(t))
			{
				object r = Activator.CreateInstance(t, true);
				CopyFields(v, r, map);
				return r;
			}
			return v;
		}
	}
}
