using UnityEngine;

//
// Moves its object along its points by time, 0 at the first point and 1 at the last.
//

public class PathFX : MonoBehaviour
{
	public float time;
	public Transform[] points;
	
	private void LateUpdate()
	{
		if (points.Length == 0) {
			return;
		}
		if (points.Length == 1) {
			transform.position = points[0].position;
			transform.rotation = points[0].rotation;
			return;
		}
		float u = Mathf.Clamp01(time) * (points.Length - 1);
		int i = Mathf.Min(Mathf.FloorToInt(u), points.Length - 2);
		transform.position = Vector3.Lerp(points[i].position, points[i + 1].position, u - i);
		transform.rotation = Quaternion.Slerp(points[i].rotation, points[i + 1].rotation, u - i);
	}
}
