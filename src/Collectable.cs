using UnityEngine;

[System.Serializable]
public class Collectable : MonoBehaviour {
	public int pointsSimulation;
	public int pointsSurvival;
	
	private CollectableSFX collectableSFX;
		
	public virtual void Start() 
	{
		// Without a TrackMgr no sound is looked up and no spawn is counted.
		if(TrackMgr.Inst)
		{
			collectableSFX = TrackMgr.Inst.GetComponent(typeof(CollectableSFX)) as CollectableSFX;
			AddToSpawnedCount();
		}			
	}
	
	public virtual void AddToSpawnedCount()
	{
		TrackMgr.Inst.collectiblesSpawned = TrackMgr.Inst.collectiblesSpawned + 1;
	}
	
	public virtual void OnPlayerCollision(CycleStatus status)
	{
		collectableSFX.PlayCollectableSound();
			
		// compute a score delta, and have status add it to his running game score total
		if(LCGame.Inst.SurvivalMode)
			status.AddToScore(pointsSurvival);
		else
			status.AddToScore(pointsSimulation);
			
		// notify cycle of the event
		status.SendMessage("OnCollectable", SendMessageOptions.RequireReceiver);
		
		// In survival mode the pickup is only hidden so its parent CollectableControl can bring it
		// back; in other modes it is gone for good.
		if(LCGame.Inst.SurvivalMode)
		{	
			// get collectable control script, set it to collected state
			CollectableControl collectableControl = transform.parent.gameObject.GetComponent("CollectableControl") as CollectableControl;
			collectableControl.Collected();
			
			// make this GO inactive
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
