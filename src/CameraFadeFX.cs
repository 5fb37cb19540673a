using UnityEngine;

//
// A full-screen colour over the camera, drawn while enabled; a fade moves it to another colour.
//

public class CameraFadeFX : MonoBehaviour
{
	private Texture2D mOverlay;
	private Color mColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	private Color mFrom;
	private Color mTarget;
	private float mFadeStart;
	private float mFadeSeconds;
	
	public void SetScreenOverlayColor(Color c)
	{
		mColor = mTarget = c;
		mFadeSeconds = 0.0f;
	}
	
	public void StartFade(Color target, float seconds)
	{
		mFrom = mColor;
		mTarget = target;
		mFadeStart = Time.time;
		mFadeSeconds = seconds;
	}
	
	private void Update()
	{
		mColor = mFadeSeconds > 0.0f ? Color.Lerp(mFrom, mTarget, (Time.time - mFadeStart) / mFadeSeconds) : mTarget;
	}
	
	private void OnGUI()
	{
		if (mColor.a > 0.0f) {
			if (!mOverlay) {
				mOverlay = new Texture2D(1, 1);
				mOverlay.name = "ScreenOverlay";
			}
			// in front of every screen
			GUI.depth = -1000;
			GUI.color = mColor;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mOverlay);
		}
	}
}
