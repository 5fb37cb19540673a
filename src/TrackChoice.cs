/*
 * Holds a chosen track pair with its icon layer, text layer and page.
 */
using UnityEngine;

[System.Serializable]
public class TrackChoice {
    public AnimationData.Layer iconLayer;
	public AnimationData.Layer locTextLayer;
	public UnlockMgr.TrackPair pair;
	public int page;
}
