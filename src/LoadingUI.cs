using UnityEngine;

//
// The loading screen with its progress.
//

[RequireComponent(typeof(AnimationFX))]
public class LoadingUI : MonoBehaviour
{
	// shows how many of the track's pieces have loaded
	public void SetProgress(int done, int total)
	{
		JustFakeIt(total > 0 ? (float)done / total : 1);
	}
	
	// shows a ratio of 0 to 1 as the bar's length and as a percentage
	public void JustFakeIt(float ratio)
	{
		AnimationFX anim = (AnimationFX)GetComponent(typeof(AnimationFX));
		// the bar's own time is the ratio: its key frames run from empty at 0 to full at 1
		anim["ProgressBar"].time = ratio;
		anim["Txt_Progress"].ShowText(Mathf.RoundToInt(100 * ratio) + "%");
	}
}
