/*
 * Sets the engine loop's pitch every frame to the actuator's output power plus a fixed offset, so
 * pitch follows power.
 */
using UnityEngine;

[System.Serializable]
public class EngineLoopSFX : MonoBehaviour {
	public AudioSource engineSound;
	public float enginePitchOffset = 0.0f;
	private CycleActuator actuator;
	
	public virtual void Start() {
		actuator = GetComponent(typeof(CycleActuator)) as CycleActuator;
	}
	
	public virtual void Update() 
	{
		engineSound.pitch = (actuator.output.power + enginePitchOffset);
	}

}
