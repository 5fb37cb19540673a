using UnityEngine;

//
// A "+N" that rises and fades.
//

public class PointsFX : MonoBehaviour
{
	public void ShowPopup(Vector3 screenPos, float points, bool small)
	{
	}
}
