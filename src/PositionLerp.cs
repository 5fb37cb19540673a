/*
 * Moves the object back and forth between its start position and start plus changeInPosition,
 * following a sine wave.
 */
using UnityEngine;
[System.Serializable]
public class PositionLerp : MonoBehaviour {
	private Vector3 initialPos;
	private Vector3 finalPos;
	public float radiansPerSecond = 1;
	public Vector3 changeInPosition;

	public virtual void Start () {
		initialPos = transform.position;
		finalPos = initialPos + changeInPosition;
	}

	public virtual void Update () {
		// The sine is mapped to 0..1, so at time 0 the object sits midway.
		transform.position = Vector3.Lerp(initialPos, finalPos, 0.5f + 0.5f * Mathf.Sin(radiansPerSecond*Time.time));
	}
}
