using UnityEngine;

[System.Serializable]
public class WaitAndDestroy : MonoBehaviour {
	public bool useRealTime;
	public float seconds = 1.0f; // useful for destroying puffs of smoke, spawned particles, etc.
	private float startTime;

	public virtual void Start() // Called when object is initialized
	{
		// Real time keeps counting while Time.time is paused or scaled.
		startTime = useRealTime ? Time.realtimeSinceStartup : Time.time;
	}

	public virtual void Update() // Called when object is updated
	{
		if(useRealTime && Time.realtimeSinceStartup > (startTime + seconds))
				Destroy(this.gameObject);
		else if(!useRealTime && (Time.time > (startTime+seconds)))
			Destroy(this.gameObject);
	}
}
