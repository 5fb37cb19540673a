/*
 * Respawns a collected child after a delay: Collected starts a timer, and FixedUpdate adds to it
 * until it passes respawnTime, then reactivates the object.
 */
using UnityEngine;

[System.Serializable]
public class CollectableControl : MonoBehaviour { 
	private bool collected;
	private float timeCollected;
	public float respawnTime;
	public GameObject collectable;
	
	private Collectable collectableComp;
	
	public virtual void Start()
	{
		collectableComp = collectable.GetComponent("Collectable") as Collectable;
		
	}
	
	public virtual void Collected(){
		timeCollected = 0.0f;
		collected = true;
	}
	
	public virtual void FixedUpdate () 
	{	
		if(collected)
		{
			timeCollected += Time.deltaTime;
			
			if(timeCollected > respawnTime)
			{
				collectable.SetActiveRecursively(true);
				// Counts the respawn in the track's spawned tally, just as Collectable.Start does
				// for the first spawn.
				collectableComp.AddToSpawnedCount();
				collected = false;
			}
		}				
	}
}
