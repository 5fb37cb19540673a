/*
 * Points this flow-field sensor at any tagged track piece it enters.
 */
using UnityEngine;

public class TrackSensor : FlowFieldSensor 
{
	public TrackMod mod;
	
	private void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("TrackMod")) {
			mod = c.GetComponent<TrackMod>();
			field = c.GetComponent<FlowField>();
		}
	}
}
