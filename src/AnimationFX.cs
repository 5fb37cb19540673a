/*
 * Plays an AnimationData on a game object. Update advances the clip time in real time, wraps or
 * clamps it, and runs DoUpdate to find the hovered button. OnGUI draws the layers through DoGUI
 * and records the clicked one, and both methods play the layer's sounds. Other scripts pause
 * playback with nested Pause and Unpause calls and query the click, the hover and the time.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationFX : MonoBehaviour
{
	public AnimationData data;
	public float time = 0f;
	public float speed = 1f;
	public int depth = 0;
	/// <summary>
	/// When set, Awake swaps data for a copy, so per-instance text and runtime layer state leave
	/// the shared asset alone.
	/// </summary>
	public bool instanceData = false;
	public bool loop = true;
	public bool hide = false;
	public AudioSource audioSource;

	float mPrevTime = 0;
	AnimationData.Layer mClickedLayer;
	AnimationData.Layer mHoverLayer;
	Dictionary<string, AnimationData.Layer> mIdToLayer;
	int mPauseCount = 0;
	string mPrevButtonHover = string.Empty;

	/// <summary>
	/// Pauses nest, and each Pause needs its own Unpause. Pause returns true only for the call that
	/// starts the pause; Unpause returns true once the count is back at zero, even if it was
	/// already zero.
	/// </summary>
	public bool Pause()
	{
		mPauseCount++;
		return mPauseCount == 1;
	}

	public bool Unpause()
	{
		if (mPauseCount > 0) --mPauseCount;
		return mPauseCount == 0;
	}

	/// <summary>
	/// These read time only after wrapping or clamping it, so they see the value Update would
	/// leave.
	/// </summary>
	public bool AtStart { get { ApplyTimeConstraints(); return time == 0; } }
	public bool AtEnd { get { ApplyTimeConstraints(); return (time >= data.Length); } }
	public float TimeRatio { get { ApplyTimeConstraints(); return time / data.Length; } }

	public void SetTimeRatio(float u) { time = u * data.Length; }
	public void GotoStart() { time = 0; }
	public void GotoEnd() { time = data.Length; }

	public bool HasClick { get { return mClickedLayer != null; } }
	public bool Clicked(string id) { return mClickedLayer != null && mClickedLayer.id == id; }
	public AnimationData.Layer Click { get { return mClickedLayer; } }
	public AnimationData.Layer Hover { get { return mHoverLayer; } }

	public void SetLayerText(string layerName, string text)
	{
		AnimationData.Layer layer = data.FindLayer(layerName);
		layer.text.defaultText = text;
	}

	/// <summary>
	/// Caches found layers by id. An id with no layer is not cached and is searched again on every
	/// lookup.
	/// </summary>
	public AnimationData.Layer this[string id]
	{
		get
		{
			if (mIdToLayer == null)
			{
				mIdToLayer = new Dictionary<string, AnimationData.Layer>(data.layers.Count);
			}
			if (mIdToLayer.ContainsKey(id)) return mIdToLayer[id];

			AnimationData.Layer layer = data.FindLayer(id);
			if (layer != null) mIdToLayer[id] = layer;
			return layer;
		}
	}

	public void LocalizeText()
	{
		if (LocalizationMgr.Inst)
		{
			foreach(AnimationData.Layer layer in data.layers)
			{
				if (layer.isReadableText && LocalizationMgr.Inst.HasEntry(layer.id))
				{
					layer.ShowLocalizedText(layer.id);
				}
			}
		}
	}

	void Awake()
	{
		if (instanceData) data = data.Clone();
		mPrevTime = Time.realtimeSinceStartup;
		data.DoUpdate(time);
		if (!audioSource) audioSource = gameObject.AddComponent<AudioSource>();
		LocalizeText();
	}

	void Update()
	{
		// Real time since startup is used, so playback is not affected by Time.timeScale, and a
		// negative speed plays backwards.
		float currTime = Time.realtimeSinceStartup;

		if (mPauseCount == 0)
		{
			time += speed * (currTime - mPrevTime);
			ApplyTimeConstraints();
		}

		bool wasNotOver = mHoverLayer == null;
		mHoverLayer = data.DoUpdate(time);

		if (mHoverLayer != null)
		{
			// The roll-over clip plays when the mouse moves onto a button from no button and that
			// button has a clip, or when the hovered button differs from the last one that played
			// a sound.
			if ((wasNotOver && mHoverLayer.onRollOver) || mHoverLayer.id != mPrevButtonHover)
			{
				mPrevButtonHover = mHoverLayer.id;
				audioSource.clip = mHoverLayer.onRollOver;
				audioSource.Play();
			}
		}
		mPrevTime = currTime;
	}

	void OnGUI()
	{
		if (!hide)
		{
			GUI.depth = depth;
			// The clicked layer is replaced on every OnGUI call, so Click and HasClick reflect
			// only the most recent GUI event.
			mClickedLayer = data.DoGUI();
			if (mClickedLayer != null && mClickedLayer.onClick)
			{
				audioSource.clip = mClickedLayer.onClick;
				audioSource.Play();
			}
		}
	}

	/// <summary>
	/// Wraps time into the clip when looping and clamps it to between 0 and Length otherwise. For a
	/// length of 2 with looping on, -0.5 becomes 1.5 and 2.5 becomes 0.5.
	/// </summary>
	void ApplyTimeConstraints()
	{
		// account for negative time (i.e. playing animations in reverse)
		if (time < 0)
		{
			if (loop)
			{
				time = time % data.Length;
				time += data.Length;
			}
			else
			{
				time = 0; // start
			}
		}
		else if (loop)
		{
			// constrain time to animation range
			time = time % data.Length;
		}
		else if (time > data.Length) time = data.Length;
	}
}
