// Stand-in for Unity's immediate-mode GUI: nothing is rasterised; each draw is recorded, with its
// rectangle in screen space, into the frame's screen record, and a host click reaches the first
// button under it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public Font font;
		public bool wordWrap;
		public TextAnchor alignment;
		public int fontSize;

		public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
	}

	public static class GUI
	{
		// one thing drawn: "image", "button", "text" or "input", its content, screen rectangle and alpha
		public class Entry
		{
			public string kind, content;
			public Rect rect;
			public float alpha;
		}

		static List<Entry> sDrawing = new List<Entry>();
		static Dictionary<MonoBehaviour, int> sDepths = new Dictionary<MonoBehaviour, int>();
		static Vector3? sClick;
		static string sTyped;
		static string sNextName, sFocused;
		internal static MonoBehaviour sCurrent;

		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		// what the last frame drew, front first
		public static List<Entry> Screen { get; private set; }

		internal static void Reset()
		{
			sDrawing.Clear(); sDepths.Clear(); sClick = null; sTyped = null; sNextName = sFocused = null;
			Screen = new List<Entry>();
		}

		// a click at a point given in GUI space (pixels from the top-left), taken in the next frame
		public static void HostClick(float x, float y) { sClick = new Vector3(x, y, 0); }
		public static void HostType(string text) { sTyped = text; }

		internal static int DepthOf(MonoBehaviour b)
		{
			int d;
			return sDepths.TryGetValue(b, out d) ? d : 0;
		}

		public static int depth
		{
			get { return sCurrent != null ? DepthOf(sCurrent) : 0; }
			set { if (sCurrent != null) sDepths[sCurrent] = value; }
		}

		internal static void BeginFrame()
		{
			sDrawing = new List<Entry>();
			color = Color.white;
			matrix = Matrix4x4.identity;
		}

		internal static void EndFrame()
		{
			Screen = sDrawing;
			sClick = null;
			sTyped = null;
		}

		static Rect ToScreen(Rect r)
		{
			Vector3 min = matrix.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin));
			Vector3 max = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax));
			return new Rect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
		}

		static Entry Record(string kind, string content, Rect position)
		{
			Entry e = new Entry { kind = kind, content = content, rect = ToScreen(position), alpha = color.a };
			sDrawing.Add(e);
			return e;
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			Entry e = Record("button", image != null ? image.name : "", position);
			if (sClick.HasValue && e.rect.Contains(sClick.Value))
			{
				sClick = null;
				return true;
			}
			return false;
		}

		public static void DrawTexture(Rect position, Texture image) { Record("image", image != null ? image.name : "", position); }

		public static void Label(Rect position, string text, GUIStyle style) { Record("text", text, position); }

		public static void SetNextControlName(string name) { sNextName = name; }

		public static void FocusControl(string name) { sFocused = name; }

		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
		{
			string name = sNextName;
			sNextName = null;
			if (sTyped != null && name != null && name == sFocused)
			{
				text = (text + sTyped);
				if (text.Length > maxLength) text = text.Substring(0, maxLength);
				sTyped = null;
			}
			Record("input", text, position);
			return text;
		}
	}
}
