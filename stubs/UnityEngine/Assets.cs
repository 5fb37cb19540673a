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
		public void Compress(bool highQuality) { }
	}

	public class Font : Object { }

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class PhysicMaterial : Object { }

	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		public Vector2 mainTextureScale = new Vector2(1, 1);

		// a blank placeholder material, as the host makes them
		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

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
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class ParticleEmitter : Component
	{
		public bool emit;
		public Vector3 worldVelocity;
		public int emitted;
		public void Emit() { emitted++; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public float farClipPlane = 1000f;
		public float nearClipPlane = 0.3f;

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

		public void Play() { mPlaying = true; mStartedAt = Time.realtimeSinceStartup - time; }
		public void Stop() { mPlaying = false; time = 0; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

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
		List<AnimationState> mStates = new List<AnimationState>();

		public void AddClip(string name, float length) { mStates.Add(new AnimationState { name = name, length = length }); }

		public AnimationState this[string name]
		{
			get { return mStates.Find(s => s.name == name); }
		}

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

	public static class Resources
	{
		public static Object Load(string path, System.Type type) { return null; }
	}

	public class WWW : IWaitable
	{
		public WWW(string url) { this.url = url; }
		public string url;
		public string error;
		public string text = "";
		public bool isDone { get { return false; } }
		public AssetBundle assetBundle;
	}
}
