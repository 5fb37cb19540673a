/*
 * Spawns a BlackGuard when the PlayerNeighborhood collider enters or exits the trigger, each with
 * its own chance, while the live guard count is below a limit. In survival mode, both that limit
 * and each new guard's ribbon mesh resolution grow with the player's distance.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(Collider))]

public class SpawnBlackGuard : MonoBehaviour {
	public BlackGuard prefab;
	public Transform optionalAlternateSpawnPosition;
	
	public float onEnterProbability = 0.0f;
	public float onExitProbability = 1.0f;
	public int countLimit = 3; // max limit of three, the hunters' cap (input as value larger than this will get reduced to three)
	public AudioSource spawnSound;
	
	public int maxRibbonLength;
	public int kmPerLengthIncrease;
	public int kmPerCountIncrease;
	
	public virtual void Awake () {
		// guard against overrunning the maxed limit
		countLimit = Mathf.Min(countLimit, BlackGuardMgr.MaxCount);
		
		// With no alternate point, guards spawn at this trigger's own position and rotation.
		if(!optionalAlternateSpawnPosition)
			optionalAlternateSpawnPosition = this.transform;
	}
	
	public virtual void OnTriggerEnter(Collider c)
	{	
		// With the defaults, entering almost never spawns and exiting always does.
		if(onEnterProbability >= Random.value && BlackGuardMgr.Inst.guards.Count < DetermineCountLimit())
			if(c.name == "PlayerNeighborhood")
				Spawn(c);
	}
	
	public virtual void OnTriggerExit(Collider c)
	{	
		if(onExitProbability >= Random.value && BlackGuardMgr.Inst.guards.Count < DetermineCountLimit())	
			if(c.name == "PlayerNeighborhood")
				Spawn(c);
	}
	
	public virtual void Spawn(Collider c)
	{
		BlackGuard blackGuard = null;
		Ribbon ribbon = null;
		// Spawn blackGuard
		blackGuard = (BlackGuard)Instantiate(prefab, optionalAlternateSpawnPosition.position, optionalAlternateSpawnPosition.rotation);		
		
		// set his ribbon length
		if(LCGame.Inst.SurvivalMode)
		{
			ribbon = blackGuard.GetComponent("Ribbon") as Ribbon;
			
			// With playerDistance 5500 and kmPerLengthIncrease 2, this gives 5.5 km, so
			// limitChange is 2.
			float distanceKm = TrackMgr.Inst.playerDistance / 1000;
			int limitChange = (int)(distanceKm / kmPerLengthIncrease);
			
			// The ribbon grows by limitChange but never beyond maxRibbonLength.
			if((ribbon.meshResolution + limitChange) > maxRibbonLength)
				ribbon.meshResolution = maxRibbonLength;
			else
				ribbon.meshResolution += limitChange;
		}
		
		spawnSound.Play();
	}
	
	//to be called by OnEnter or Exit
	public virtual int DetermineCountLimit()
	{
		int limit;
		
		if(!LCGame.Inst.SurvivalMode)
		{
			// Outside survival mode the limit is the fixed countLimit, which Awake has already
			// capped.
			limit = countLimit;
		}
		else
		{
			// With distance 7300 and kmPerCountIncrease 3, this gives 2; a countLimit of 1 then
			// allows 3 guards.
			int countIncrease = (int)(TrackMgr.Inst.playerDistance / 1000 / kmPerCountIncrease);
			
			// The grown limit is capped at BlackGuardMgr.MaxCount.
			if((countLimit + countIncrease) <= BlackGuardMgr.MaxCount)
				limit = countLimit + countIncrease;
			else
				limit = BlackGuardMgr.MaxCount;
		}			
		return limit;
	}
}
