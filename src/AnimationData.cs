/*
 * Holds a keyframed 2D screen animation as an asset of layers and plays it back through
 * immediate-mode GUI. OnEnable prepares each layer's keyframes and text style and works out the
 * clip length. Each frame, DoUpdate finds the keyframe pair around a time and interpolates a
 * matrix and tint for each layer, then shifts the layer for the screen size and tests which button
 * is under the mouse. DoGUI then draws textures and text from that cached per-layer state and
 * reports a clicked button. DoUpdate must run before DoGUI, since DoGUI only reads the matrix,
 * tint, bounds and hover flags that DoUpdate leaves on each layer.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnimationData : ScriptableObject
{
	/// <summary>
	/// Reference screen size in pixels that layer positions are authored for; ApplySnapping shifts
	/// layers by the difference between this size and the actual screen.
	/// </summary>
	public const float RefWidth = 750;
	public const float RefHeight = 500;

	/// <summary>
	/// One pose of a layer at a given time. Initialize must run before GetMatrix or Lerp, since
	/// both read only the cached vectors and quaternion it builds, not the public fields.
	/// </summary>
	[System.Serializable]
	public class KeyFrame
	{
		public float x;
		public float y;
		public float scaleX = 1;
		public float scaleY = 1;
		public float skewXDegrees;
		public float skewYDegrees;
		public float degrees;
		public float time;
		public float easing;
		public Color tint = Color.white;
		internal bool hasRotation;
		internal bool hasSkew;
		public float buttonClickDelay = 0.6f;

		private Vector3 mPosition;
		private Vector3 mScale;
		private Quaternion mRotation;
		private Vector3 mSkew;

		/// <summary>
		/// Caches the pose as vectors and a quaternion. Rotation or skew is flagged only when an
		/// angle is more than 0.01 degrees from zero, so near-zero values take the cheaper
		/// axis-aligned path.
		/// </summary>
		public void Initialize()
		{
			hasRotation = degrees < -0.01f || degrees > 0.01f;
			mPosition = new Vector3(x, y, 0);
			mScale = new Vector3(scaleX, scaleY, 1);
			mRotation = Quaternion.Euler(0, 0, degrees);
			mSkew = new Vector3(skewXDegrees, skewYDegrees, 0);
			hasSkew = skewXDegrees < -0.01f || skewXDegrees > 0.01f || skewYDegrees < -0.01f || skewYDegrees > 0.01f;
		}

		/// <summary>
		/// Builds the keyframe's transform into result and returns false when the layer should not
		/// be drawn. Scale z is always 1, so sqrMagnitude is 1 plus x squared plus y squared, and a
		/// value below 1.01 means x and y are almost zero; for example, 0.05 and 0.05 give 1.005
		/// and hide the layer.
		/// </summary>
		public bool GetMatrix(ref Matrix4x4 result)
		{
			if (mScale.sqrMagnitude < 1.01f)
			{
				return false;
			}
			if (hasRotation)
			{
				result.SetTRS(mPosition, mRotation, mScale);
			}
			else
			{
				// Without rotation the translate-scale matrix is written column by column, which
				// gives the same matrix as SetTRS with an identity rotation.
				result.SetColumn(0, new Vector4(mScale.x, 0, 0));
				result.SetColumn(1, new Vector4(0, mScale.y, 0, 0));
				result.SetColumn(2, new Vector4(0, 0, mScale.z, 0));
				result.SetColumn(3, new Vector4(mPosition.x, mPosition.y, mPosition.z, 1));
			}
			if (hasSkew)
			{
				// The skew matrix is multiplied on the right, so points are skewed in the layer's
				// own space before scale, rotation and translation apply.
				Matrix4x4 skewMatrix = Matrix4x4.identity;
				skewMatrix.m01 = -Mathf.Tan(mSkew.x * Mathf.Deg2Rad);
				skewMatrix.m10 = Mathf.Tan(mSkew.y * Mathf.Deg2Rad);
				result = result * skewMatrix;
			}
			return true;
		}

		/// <summary>
		/// Interpolates between two initialized keyframes at u from 0 to 1 and writes the matrix
		/// and the rotation and skew flags for the caller; a layer counts as rotated or skewed if
		/// either key is. Returns false when the interpolated scale is nearly zero, as GetMatrix
		/// does, and then result and the flags are left untouched. Tint is interpolated by the
		/// caller.
		/// </summary>
		public static bool Lerp(KeyFrame prev, KeyFrame next, float u, ref Matrix4x4 result, ref bool hasRotation, ref bool hasSkew)
		{
			Vector3 scale = Vector3.Lerp(prev.mScale, next.mScale, u);
			if (scale.sqrMagnitude < 1.01f)
			{
				return false;
			}
			Vector3 position = Vector3.Lerp(prev.mPosition, next.mPosition, u);
			hasRotation = prev.hasRotation || next.hasRotation;
			hasSkew = prev.hasSkew || next.hasSkew;
			if (hasRotation)
			{
				result.SetTRS(position, Quaternion.Lerp(prev.mRotation, next.mRotation, u), scale);
			}
			else
			{
				result.SetColumn(0, new Vector4(scale.x, 0, 0));
				result.SetColumn(1, new Vector4(0, scale.y, 0, 0));
				result.SetColumn(2, new Vector4(0, 0, scale.z, 0));
				result.SetColumn(3, new Vector4(position.x, position.y, position.z, 1));
			}
			if (hasSkew)
			{
				Vector3 skew = Vector3.Lerp(prev.mSkew, next.mSkew, u);
				Matrix4x4 skewMatrix = Matrix4x4.identity;
				skewMatrix.m01 = -Mathf.Tan(skew.x * Mathf.Deg2Rad);
				skewMatrix.m10 = Mathf.Tan(skew.y * Mathf.Deg2Rad);
				result = result * skewMatrix;
			}
			return true;
		}
	}

	/// <summary>
	/// Text settings of a layer. style is built only by Initialize, so changes to the public fields
	/// reach drawing only after Initialize runs again.
	/// </summary>
	[System.Serializable]
	public class TextFormating
	{
		public Color color;
		public Font font;
		public int fontSize;
		public Rect bounds;
		public string defaultText;
		public string alignment;
		public bool isInput;
		public int maxChars = 25;

		internal GUIStyle style;

		/// <summary>
		/// Copies the serialized settings but not style, so the copy needs Initialize before it is
		/// drawn.
		/// </summary>
		public TextFormating Clone()
		{
			TextFormating clone = new TextFormating();
			clone.color = color;
			clone.font = font;
			clone.fontSize = fontSize;
			clone.bounds = bounds;
			clone.defaultText = defaultText;
			clone.alignment = alignment;
			clone.isInput = isInput;
			clone.maxChars = maxChars;
			return clone;
		}

		/// <summary>
		/// Maps the alignment string to a top-anchored TextAnchor; any other value, null included,
		/// falls back to upper left.
		/// </summary>
		public void Initialize()
		{
			style = new GUIStyle();
			style.normal.textColor = color;
			style.onNormal.textColor = color;
			style.font = font;
			style.fontSize = fontSize;
			style.wordWrap = true;

			switch(alignment)
			{
			case "left" : style.alignment = TextAnchor.UpperLeft; break;
			case "right" : style.alignment = TextAnchor.UpperRight; break;
			case "center" : style.alignment = TextAnchor.UpperCenter; break;
			default : style.alignment = TextAnchor.UpperLeft; break;
			}
		}

		/// <summary>
		/// Rebuilds the style after the change, since DoGUI draws with the cached style and not
		/// with these fields.
		/// </summary>
		public void SetFontAndText(Font newFont, int newFontSize, string text)
		{
			font = newFont;
			fontSize = newFontSize;
			defaultText = text;
			Initialize();
		}
	}

	/// <summary>
	/// Describes one "movie clip". Calling DoUpdate on all layers also changes the
	/// DoGUI code to draw the matching texture.
	/// </summary>
	[System.Serializable]
	public class Layer
	{
		public string id;
		public List<KeyFrame> keyFrames;
		public Texture2D image;
		public Rect bounds;
		public TextFormating text;
		/// <summary>
		/// Name of another layer, resolved into buttonParent by OnEnable; when that layer is under
		/// the mouse, this layer's text takes the text hover color.
		/// </summary>
		public string containerLayerName;
		/// <summary>
		/// Snapping per axis: 0 keeps the layer centered as the screen grows, a positive value
		/// keeps it against the right or bottom edge, and a negative value leaves it at the
		/// reference position.
		/// </summary>
		public int snapX;
		public int snapY;
		public AudioClip onRollOver;
		public AudioClip onClick;
		public bool isButton;
		public bool isReadableText;

		[System.NonSerialized]
		public bool enabled = true;
		[System.NonSerialized]
		public Color tintMod = new Color(1, 1, 1, 1);
		[System.NonSerialized]
		public Color tintAdd = new Color(0, 0, 0, 0);
		[System.NonSerialized]
		public bool isUnderMouse;
		[System.NonSerialized]
		public bool selected;
		[System.NonSerialized]
		public float? time;  //used by layers that contain text, in case they fade-on/off
		[System.NonSerialized]
		public Layer buttonParent;
		/// <summary>
		/// Makes DoUpdate recompute this layer even when its time has not changed.
		/// </summary>
		[System.NonSerialized]
		public bool forceRefresh;

		/// <summary>
		/// Starting at -1 means the first DoUpdate with a time of zero or more does not match a
		/// cached time and recomputes the layer.
		/// </summary>
		internal float currTime = -1;
		internal bool shouldDraw = true;
		internal bool hasRotation;
		internal bool hasSkew;
		/// <summary>
		/// Written by DoUpdate and read by DoGUI: the interpolated transform, the tint, and the
		/// bounds after transformation.
		/// </summary>
		internal Matrix4x4 matrix;
		internal Color tint;
		internal Rect imageBounds;
		internal Rect textBounds;

		public bool IsEmpty { get { return keyFrames.Count == 0; } }
		public bool HasText { get { return text != null && text.defaultText != null && text.defaultText.Length > 0; } }
		public string Text { get { return text.defaultText; } }
		public string InputText { get { return (text.isInput ? text.defaultText : string.Empty); } }
		/// <summary>
		/// Layers without rotation or skew have their rects transformed into screen space; the
		/// others are drawn under GUI.matrix.
		/// </summary>
		public bool IsPremultiplied { get { return !hasRotation && !hasSkew; } }
		public KeyFrame FirstKeyFrame { get { return keyFrames[0]; } }
		public KeyFrame LastKeyFrame { get { return keyFrames[keyFrames.Count - 1]; } }
		/// <summary>
		/// For example, a keyframe red of 0.5 with a tintMod red of 2 and a tintAdd red of 0.1
		/// gives 1.1.
		/// </summary>
		public Color Tint { get { return new Color(tintMod.r * tint.r + tintAdd.r, tintMod.g * tint.g + tintAdd.g, tintMod.b * tint.b + tintAdd.b, tintMod.a * tint.a + tintAdd.a); } }
		public Vector3 ImageCenter { get { return new Vector3(imageBounds.x + imageBounds.width / 2, imageBounds.y + imageBounds.height / 2); } }

		/// <summary>
		/// The keyframe list is shared with the source, while the text settings are copied, so text
		/// edits on the copy stay separate. Runtime fields start at their defaults, and text must
		/// not be null here.
		/// </summary>
		public Layer Clone()
		{
			Layer clone = new Layer();
			clone.id = id;
			clone.keyFrames = keyFrames;
			clone.image = image;
			clone.bounds = bounds;
			clone.text = text.Clone();
			clone.containerLayerName = containerLayerName;
			clone.snapX = snapX;
			clone.snapY = snapY;
			clone.onRollOver = onRollOver;
			clone.onClick = onClick;
			clone.isButton = isButton;
			clone.isReadableText = isReadableText;
			return clone;
		}

		/// <summary>
		/// Looks the key up in the localization manager. In the editor a missing key is shown as
		/// the key in parentheses, and in a build it becomes a single space, which still counts as
		/// text for HasText.
		/// </summary>
		public void ShowLocalizedText(string s)
		{
			if (LocalizationMgr.Inst && LocalizationMgr.Inst.HasEntry(s))
			{
				text.defaultText = LocalizationMgr.Inst[s];
			}
			else if (Application.isEditor)
			{
				text.defaultText = "(" + s + ")";
			}
			else
			{
				text.defaultText = " ";
			}
		}

		public void ClearText()
		{
			// A single space rather than an empty string keeps HasText true, so the layer still
			// transforms and draws its text rect.
			text.defaultText = " ";
		}

		public void ShowText(string s)
		{
			text.defaultText = s;
		}

		/// <summary>
		/// Sets point filtering and compresses the texture in place; the true argument asks for
		/// high-quality compression.
		/// </summary>
		public void ThunkTextureSettings()
		{
			if (image)
			{
				image.filterMode = FilterMode.Point;
				image.Compress(true);
			}
		}

		/// <summary>
		/// Shifts the matrix translation so the layer keeps its place when the screen differs from
		/// the reference size. On a screen 1000 wide, snapX 0 adds 125 to x and a positive snapX
		/// adds 250.
		/// </summary>
		public void ApplySnapping()
		{
			//-- horizontal
			if (snapX == 0)
			{
				matrix.m03 += 0.5f * (Screen.width - RefWidth);
			}
			else if (snapX > 0)
			{
				matrix.m03 += Screen.width - RefWidth;
			}

			//-- vertical
			if (snapY == 0)
			{
				matrix.m13 += 0.5f * (Screen.height - RefHeight);
			}
			else if (snapY > 0)
			{
				matrix.m13 += Screen.height - RefHeight;
			}
		}

		/// <summary>
		/// Maps the rect's two corners through the matrix. This stays correct only for matrices
		/// without rotation or skew, which is why DoUpdate calls it only for premultiplied layers.
		/// </summary>
		public void PremultiplyRect(ref Rect rect)
		{
			Vector3 min = new Vector3(rect.xMin, rect.yMin);
			Vector3 max = new Vector3(rect.xMax, rect.yMax);
			min = matrix.MultiplyPoint3x4(min);
			max = matrix.MultiplyPoint3x4(max);
			rect.xMin = min.x;
			rect.xMax = max.x;
			rect.yMin = min.y;
			rect.yMax = max.y;
		}

		/// <summary>
		/// Moves time toward the target at highlightSpeed units per second without passing it, and
		/// an unset time starts at 0. For example, time 0, target 1, speed 2 and a 0.1 second frame
		/// give 0.2.
		/// </summary>
		public void StepTimeTowards(float targetTime, float highlightSpeed)
		{
			if (!time.HasValue) time = 0;
			if (time > targetTime)
				time = Mathf.Max(time.Value - Time.deltaTime * highlightSpeed, targetTime);
			else if (time < targetTime)
				time = Mathf.Min(time.Value + Time.deltaTime * highlightSpeed, targetTime);
		}

		public void SetImage(Texture2D image)
		{
			this.image = image;
		}
	}

	public List<Layer> layers;
	public Color buttonHoverColor = Color.grey;
	public Color textHoverColor = Color.white;

	float mLength;
	int mWidth = 0;
	int mHeight = 0;

	public float Length { get { return mLength; } }

	/// <summary>
	/// Linear search that returns the first layer with the id, or null when none matches.
	/// </summary>
	public Layer FindLayer(string id)
	{
		foreach(Layer layer in layers)
		{
			if (layer.id == id) return layer;
		}
		return null;
	}

	/// <summary>
	/// Runs when the asset loads and when Clone calls it, and does nothing while layers is null.
	/// The hover colors set in the inspector are replaced by fixed values here.
	/// </summary>
	void OnEnable()
	{
		if (layers != null)
		{
			buttonHoverColor = new Color(212 / 255f, 233 / 255f, 1, 253 / 255f);
			textHoverColor = new Color(122 / 255f, 151 / 255f, 204 / 255f, 255 / 255f);

			foreach(Layer layer in layers)
			{
				// Layers without keyframes get no keyframe or text initialisation and no
				// buttonParent, and they do not count toward Length.
				if (layer.keyFrames.Count < 1) continue;

				if (layer.containerLayerName.Length > 0) layer.buttonParent = FindLayer(layer.containerLayerName);

				// Every text gets its style, as an input or a text set later is drawn with it too.
				if (layer.text != null)
				{
					layer.text.Initialize();
				}

				foreach(KeyFrame key in layer.keyFrames)
				{
					key.Initialize();
				}

				layer.ThunkTextureSettings();
				// Length is the latest last-keyframe time over all layers. It is only raised here,
				// so a length already set acts as a floor.
				mLength = Mathf.Max(mLength, layer.LastKeyFrame.time);
			}

			mLength -= 0.0001f; // work around floating point error
		}
	}

	/// <summary>
	/// Builds a new instance from layer copies, then runs OnEnable to resolve buttonParent against
	/// the copied layers and to rebuild the text styles and keyframe caches.
	/// </summary>
	public AnimationData Clone()
	{
		AnimationData clone = ScriptableObject.CreateInstance("AnimationData") as AnimationData;
		clone.layers = new List<Layer>(layers.Count);
		foreach(Layer layer in layers)
		{
			clone.layers.Add(layer.Clone());
		}
		clone.buttonHoverColor = buttonHoverColor;
		clone.textHoverColor = textHoverColor;
		clone.mLength = mLength;
		clone.mWidth = mWidth;
		clone.mHeight = mHeight;
		clone.OnEnable();
		return clone;
	}

	/// <summary>
	/// Recomputes each layer's matrix, tint, bounds and visibility for time t. Returns the button
	/// under the mouse, or null; if several buttons overlap, the last one in layer order wins.
	/// </summary>
	public Layer DoUpdate(float t)
	{
		Layer hover = null;

		Vector3 mousePos = Input.mousePosition;
		// Input.mousePosition is measured from the bottom of the screen while GUI coordinates
		// start at the top, so y is flipped.
		mousePos.y = Screen.height - mousePos.y;

		//-- window size has changed -- force manual update
		bool forceUpdate = mWidth != Screen.width || mHeight != Screen.height;
		if (forceUpdate)
		{
			mWidth = Screen.width;
			mHeight = Screen.height;
		}

		foreach(Layer layer in layers)
		{
			// A layer with its own time, such as fading text, ignores the clip time t.
			float time = t;

			if (layer.time.HasValue)
			{
				time = layer.time.Value;
			}

			// Unchanged layers keep their cached state. Buttons are always recomputed because
			// their hover test depends on the mouse.
			if (!layer.forceRefresh && !layer.isButton && layer.currTime == time && !forceUpdate)
			{
				continue;
			}
			layer.currTime = time;
			layer.shouldDraw = true;

			if (layer.IsEmpty || layer.FirstKeyFrame.time > time || layer.LastKeyFrame.time < time)
			{
				layer.shouldDraw = false;
			}
			else if (layer.keyFrames.Count == 1)
			{
				if (layer.FirstKeyFrame.GetMatrix(ref layer.matrix))
				{
					layer.tint = layer.FirstKeyFrame.tint;
					layer.hasRotation = layer.FirstKeyFrame.hasRotation;
					layer.hasSkew = layer.FirstKeyFrame.hasSkew;
				}
				else
				{
					layer.shouldDraw = false;
				}
			}
			else
			{
				int i = 0;
				// Stops at the first i whose next key is not before time, so key0.time <= time <=
				// key1.time. With keys at 0, 1 and 2 and time 1.5, i ends at 1 and u is 0.5.
				for(; layer.keyFrames[i+1].time < time; ++i);
				KeyFrame key0 = layer.keyFrames[i];
				KeyFrame key1 = layer.keyFrames[i+1];
				float u = (time - key0.time) / (key1.time - key0.time);
				if (KeyFrame.Lerp(key0, key1, u, ref layer.matrix, ref layer.hasRotation, ref layer.hasSkew))
				{
					layer.tint = Color.Lerp(key0.tint, key1.tint, u);
				}
				else
				{
					layer.shouldDraw = false;
				}
			}

			if (layer.shouldDraw)
			{
				layer.ApplySnapping();
				// Bounds restart from the authored rects on every update, so PremultiplyRect never
				// transforms an already transformed rect.
				layer.imageBounds = layer.bounds;
				layer.textBounds = layer.text.bounds;

				Vector3 localMousePosition = mousePos;

				//-- most layers are drawn in screen space so that we don't have
				//   to rotate every pixel; as a result we need to project the
				//   bounds into screen space if we want to perform mouse tests.
				if (layer.IsPremultiplied)
				{
					layer.PremultiplyRect(ref layer.imageBounds);
					if (layer.text.isInput || layer.HasText) layer.PremultiplyRect(ref layer.textBounds);
				}
				//-- but selected items are drawn in world space so they can have
				//   skewing and rotation; when this happes we need to inverse
				//   project the mouse into world space
				else if (layer.isButton)
				{
					// Rotated or skewed buttons keep their rect in local space, so the mouse is
					// moved into that space instead.
					localMousePosition = layer.matrix.inverse.MultiplyPoint3x4(localMousePosition);
				}

				layer.isUnderMouse = false;
				if (layer.isButton && layer.imageBounds.Contains(localMousePosition))
				{
					layer.isUnderMouse = true;
					hover = layer;
				}
			}
		}
		return hover;
	}

	/// <summary>
	/// Draws visible, enabled layers in list order, so later layers appear on top, using the state
	/// DoUpdate left. Returns the layer whose button was clicked in this call, or null.
	/// </summary>
	public Layer DoGUI()
	{
		Layer clickedLayer = null;
		bool usingLayerMatrix = false;

		foreach(Layer layer in layers)
		{
			if (!layer.shouldDraw || !layer.enabled)
				continue;

			// The flag records whether GUI.matrix holds a layer matrix. The matrix is reset only
			// when a premultiplied layer follows such a layer, so it holds for the text too.
			if (!layer.IsPremultiplied)
			{
				GUI.matrix = layer.matrix;
				usingLayerMatrix = true;
			}
			else if (usingLayerMatrix)
			{
				GUI.matrix = Matrix4x4.identity;
				usingLayerMatrix = false;
			}

			//
			// TEXTURE
			//

			if (layer.image != null)
			{
				// Only a layer DoUpdate marked as under the mouse is drawn as a clickable button,
				// in the hover color with the layer's own alpha; the others are drawn as plain
				// textures.
				if (layer.isUnderMouse)
				{
					Color c = buttonHoverColor;
					c.a = layer.Tint.a;
					GUI.color = c;

					if (GUI.Button(layer.imageBounds, layer.image, string.Empty))
					{
						clickedLayer = layer;
					}
				}
				else
				{
					GUI.color = layer.Tint;
					GUI.DrawTexture(layer.imageBounds, layer.image);
				}
			}

			//
			// TEXT
			//

			if (layer.text.isInput || layer.HasText)
			{
				if (layer.buttonParent != null && layer.buttonParent.isUnderMouse)
				{
					Color c = textHoverColor;
					c.a = layer.Tint.a;
					GUI.color = c;
				}
				else
				{
					GUI.color = layer.Tint;
				}

				if (layer.text.isInput)
				{
					// Naming the text area and focusing it on every call keeps keyboard focus on
					// the input, and the edited text is written back to defaultText.
					GUI.SetNextControlName(layer.id);
					layer.text.defaultText = GUI.TextArea(layer.textBounds,
						layer.text.defaultText, layer.text.maxChars, layer.text.style);
					GUI.FocusControl(layer.id);
				}
				else
				{
					GUI.Label(layer.textBounds, layer.text.defaultText, layer.text.style);
				}
			}
		}
		return clickedLayer;
	}
}
