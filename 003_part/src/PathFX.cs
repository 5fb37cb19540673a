using UnityEngine;

//
// Moves its object along its points by time, 0 to 1.
//

public class PathFX : MonoBehaviour
{
	public float time;
}
