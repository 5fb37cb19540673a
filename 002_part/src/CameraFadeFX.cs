using UnityEngine;

//
// A full-screen colour over the camera.
//

public class CameraFadeFX : MonoBehaviour
{
	public void SetScreenOverlayColor(Color c)
	{
	}
	
	public void StartFade(Color target, float seconds)
	{
	}
}
