using System.Collections; [System.Serializable] 
public class CyclePointsFX : UnityEngine.MonoBehaviour
{
	public PointsFX pointsFX;
	public UnityEngine.Transform playerCycle;
	public virtual void OnPoints(float points)
	{
		// Points are floored, so 7.9 shows as 7.
		float tempPoints = UnityEngine.Mathf.FloorToInt(points);
		pointsFX.ShowPopup(UnityEngine.Camera.main.WorldToScreenPoint(playerCycle.position), tempPoints, true);
	}
}
