/*
 * Moves the main camera from the object named CamStart to the one named CamEnd over
 * panOverSeconds, fading in from black at the start and back to black near the end through a
 * CameraFadeFX on the same object. The pan runs as a coroutine started in Start, and pressing
 * space ends it early and disables the fade.
 */
using UnityEngine;
using System.Collections;

public class CameraPan : MonoBehaviour {
	private CameraFadeFX camFade;
	public float panOverSeconds;
	public float fadeInTime;
	public float fadeOutTime;
	private GameObject startObj;
	private GameObject endObj;

	void Start ()
	{
		camFade = GetComponent<CameraFadeFX>();
		startObj = GameObject.Find("CamStart");
		endObj = GameObject.Find("CamEnd");
		StartCoroutine(PanningOverScene());
	}

	public float PanOverSeconds
	{
		get {
			return panOverSeconds;
		}
		set {
			panOverSeconds = value;
		}
	}

	public float FadeInTime
	{
		get {
			return fadeInTime;
		}
		set {
			fadeInTime = value;
		}
	}

	public float FadeOutTime
	{
		get {
			return fadeOutTime;
		}
		set {
			fadeOutTime = value;
		}
	}


	IEnumerator PanningOverScene()
	{
		float startTime = Time.time;
		Transform tform = Camera.main.transform;
		camFade.enabled = true;
		camFade.SetScreenOverlayColor(Color.black);
		camFade.SetScreenOverlayColor(Color.black);
		camFade.StartFade(new Color(0,0,0,0), fadeInTime);
		startTime = Time.time;
		while (Time.time - startTime < panOverSeconds)
		{
			// The marker transforms are read on every frame, so u from 0 toward 1 lerps position
			// and slerps rotation between wherever they currently are.
			float u = (Time.time - startTime) / panOverSeconds;
			tform.position = Vector3.Lerp(startObj.transform.position, endObj.transform.position, u);
			tform.rotation = Quaternion.Slerp(startObj.transform.rotation, endObj.transform.rotation, u);
			// Once less than fadeOutTime plus half a second remains, StartFade to black is called
			// on each remaining frame; with panOverSeconds 10 and fadeOutTime 2 this begins after
			// 7.5 seconds.
			if (Time.time - startTime > panOverSeconds - (fadeOutTime + 0.5f))
			{
				camFade.StartFade(Color.black, fadeOutTime);
			}
			if (Input.GetKeyDown(KeyCode.Space))
			{
				camFade.enabled = false;
				yield break;
			}
			yield return null;
		}
	}

}
