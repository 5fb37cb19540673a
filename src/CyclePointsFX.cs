/*
 * Turns each OnPoints call into a pointsFX popup, placed where the main camera sees playerCycle on
 * screen.
 */
using System.Collections; [System.Serializable] 
public class CyclePointsFX : UnityEngine.MonoBehaviour
{
	public PointsFX pointsFX;
	public UnityEngine.Transform playerCycle;
	public virtual void OnPoints(float points)
	{
		// Points are floored, so 7.9 shows as 7.
		pointsFX.ShowPopup(UnityEngine.Camera.main.WorldToScreenPoint(playerCycle.position), UnityEngine.Mathf.FloorToInt(points), true);
	}
}
