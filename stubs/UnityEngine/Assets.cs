// Stand-in for Unity's assets, rendering, audio and animation classes: plain state holders, no
// rendering and no sound output.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public FilterMode filterMode;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		/// <summary>
		/// Width and height are ignored here; Unity's Texture2D takes them as its size.
		/// </summary>
		public Texture2D(int width, int height) { }

		public void Compress(bool highQuality) { }
	}

	public class Font : Object { }

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts one second unless this field is set; in Unity the length comes from the
		/// audio data and cannot be set.
		/// </summary>
		public float length = 1f;
	}

	public class PhysicMaterial : Object { }

	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		public Vector2 mainTextureScale = new Vector2(1, 1);

		// a blank placeholder material, as the host makes them
		public Material() { }

		// a material made from shader source: kept, never compiled
		public Material(string contents) { name = contents.Split('"')[1]; }

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public bool SetPass(int pass) { return true; }

		public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return mColors.TryGetValue(propertyName, out c) ? c : Color.black;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			mColors = new Dictionary<string, Color>(mat.mColors);
			mainTextureScale = mat.mainTextureScale;
		}

		internal override Object CloneAsset() { return new Material(this); }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
		/// <summary>
		/// Both names give the same object here, unlike Unity, where reading mesh gives the filter
		/// its own copy.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>
		/// Reading material gives the shared object here, so a change reaches every renderer using
		/// it; Unity's material first makes a copy for this renderer.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		/// <summary>
		/// Unity's isVisible tells whether any camera sees the renderer; here it only checks
		/// enabled and active.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class ParticleEmitter : Component
	{
		public bool emit;
		public Vector3 worldVelocity;
		public void Emit() { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public float farClipPlane = 1000f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get { return System.Array.ConvertAll(FindObjectsOfType(typeof(Camera)), o => (Camera)o).Where(c => c.enabled); }
		}

		// perspective projection onto the screen, pixels from the bottom-left, z = distance
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = 0.5f * Screen.height / Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
			float z = local.z == 0 ? 1E-6f : local.z;
			return new Vector3(0.5f * Screen.width + local.x * f / z, 0.5f * Screen.height + local.y * f / z, local.z);
		}
	}

	static class ArrayWhere
	{
		internal static T[] Where<T>(this T[] a, System.Predicate<T> p) { return System.Array.FindAll(a, p); }
	}

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;

		internal static void Reset() { currentLevel = QualityLevel.Good; }
	}

	public static class GL
	{
		public const int LINES = 1;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void LoadOrtho() { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float volume = 1f;
		public float time;
		bool mPlaying;
		float mStartedAt;

		public bool isPlaying
		{
			get
			{
				if (mPlaying && !loop && clip != null && Time.realtimeSinceStartup - mStartedAt >= clip.length) mPlaying = false;
				return mPlaying && clip != null;
			}
		}

		/// <summary>
		/// time is used only as the start offset and never advances while playing, unlike Unity's
		/// playback position; pitch does not change when isPlaying ends.
		/// </summary>
		public void Play() { mPlaying = true; mStartedAt = Time.realtimeSinceStartup - time; }
		public void Stop() { mPlaying = false; time = 0; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	[System.Serializable]
	public class AnimationState
	{
		public string name;
		public float length = 1f;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;

		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	public class Animation : Behaviour
	{
		// the clips are serialized with the object, so a clone has them too
		[SerializeField] List<AnimationState> mStates = new List<AnimationState>();

		public void AddClip(string name, float length) { mStates.Add(new AnimationState { name = name, length = length }); }

		public AnimationState this[string name]
		{
			get { return mStates.Find(s => s.name == name); }
		}

		/// <summary>
		/// Nothing here advances a state's time, so once a clip is enabled it counts as playing
		/// until Play switches to another, unlike Unity, where a clip that is not looping ends.
		/// </summary>
		public bool isPlaying { get { return mStates.Exists(s => s.enabled); } }

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in mStates) { s.enabled = false; s.weight = 0; }
			state.enabled = true;
			state.weight = 1;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored and the switch is instant, where Unity fades over that time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null) return;
			state.enabled = true;
			state.weight = targetWeight;
		}
	}

	public class AssetBundle : Object
	{
		public Object mainAsset;
		public List<Object> assets = new List<Object>();

		public Object[] LoadAll() { return assets.ToArray(); }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// reads data/<path>.json into a new ScriptableObject of the type asked for
	public static class Resources
	{
		public static Object Load(string path, System.Type type)
		{
			string file = System.IO.Path.Combine(Application.dataPath, path + ".json");
			if (!System.IO.File.Exists(file)) return null;
			Object asset = (Object)System.Activator.CreateInstance(type, true);
			asset.name = System.IO.Path.GetFileName(path);
			using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(file)))
				JsonFields.Fill(asset, doc.RootElement);
			Serial.FillDefaults(asset);
			Engine.Invoke(asset, "OnEnable", null, false);
			return asset;
		}
	}

	// a plain JSON reading of Unity's serialized fields; an Object given as a string becomes a
	// blank placeholder asset of the field's type with that name
	static class JsonFields
	{
		internal static void Fill(object target, System.Text.Json.JsonElement json)
		{
			foreach (System.Text.Json.JsonProperty p in json.EnumerateObject())
			{
				System.Reflection.FieldInfo f = target.GetType().GetField(p.Name);
				if (f != null) f.SetValue(target, Read(f.FieldType, p.Value));
			}
		}

		static object Read(System.Type t, System.Text.Json.JsonElement v)
		{
			if (v.ValueKind == System.Text.Json.JsonValueKind.Null) return null;
			if (t == typeof(string)) return v.GetString();
			if (t == typeof(bool)) return v.GetBoolean();
			if (t == typeof(int)) return v.GetInt32();
			if (t == typeof(float)) return v.GetSingle();
			if (t.IsEnum) return v.ValueKind == System.Text.Json.JsonValueKind.String ? System.Enum.Parse(t, v.GetString()) : System.Enum.ToObject(t, v.GetInt32());
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object asset = (Object)System.Activator.CreateInstance(t, true);
				asset.name = v.GetString();
				return asset;
			}
			if (t.IsArray || t.IsGenericType)
			{
				System.Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				System.Collections.IList list = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
				foreach (System.Text.Json.JsonElement item in v.EnumerateArray()) list.Add(Read(e, item));
				if (!t.IsArray) return list;
				System.Array a = System.Array.CreateInstance(e, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			object o = System.Activator.CreateInstance(t, true);
			Fill(o, v);
			if (!t.IsValueType) Serial.FillDefaults(o);
			return o;
		}
	}

	// done on the next frame: a registered asset bundle, a file, or an error
	public class WWW : IWaitable
	{
		int mFrame;
		bool mLoaded;
		string mError, mText;
		AssetBundle mBundle;

		public WWW(string url) { this.url = url; mFrame = Engine.Frame; }

		public string url;
		public string error { get { return isDone ? mError : null; } }
		public string text { get { return isDone ? mText : null; } }
		public AssetBundle assetBundle { get { return isDone ? mBundle : null; } }

		public bool isDone
		{
			get
			{
				if (!mLoaded && Engine.Frame > mFrame) Load();
				return mLoaded;
			}
		}

		void Load()
		{
			mLoaded = true;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			mBundle = Engine.MakeBundle(System.IO.Path.GetFileName(path));
			if (mBundle != null) return;
			if (System.IO.File.Exists(path)) mText = System.IO.File.ReadAllText(path);
			else mError = "Couldn't open file " + path;
		}
	}
}
