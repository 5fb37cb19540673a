using UnityEngine;

//
// A "+N" that rises and fades: each popup is a copy of this object that removes itself.
//

public class PointsFX : MonoBehaviour
{
	private const float Seconds = 1.0f;
	private const float Rise = 40.0f;
	
	private string mText;
	private Vector3 mPosition;
	private float mStart;
	
	// at a point in GUI space, or on the screen (y up) when it comes from the world
	public void ShowPopup(Vector3 position, float points, bool fromWorld)
	{
		PointsFX popup = (PointsFX)Instantiate(this);
		popup.mPosition = fromWorld ? new Vector3(position.x, Screen.height - position.y, 0.0f) : position;
		popup.mText = "+" + Mathf.FloorToInt(points);
		popup.mStart = Time.realtimeSinceStartup;
	}
	
	private void OnGUI()
	{
		if (mText == null) {
			return;
		}
		float u = (Time.realtimeSinceStartup - mStart) / Seconds;
		if (u >= 1.0f) {
			Destroy(gameObject);
			return;
		}
		GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - u);
		GUI.Label(new Rect(mPosition.x - 50.0f, mPosition.y - 20.0f - Rise * u, 100.0f, 40.0f), mText, "label");
	}
}
