/*
 * Spawns a vehicle when the PlayerNeighborhood collider enters this trigger and the manager's
 * limit isn't reached. It sets the vehicle's speed and direction and raises the shared count that
 * CivilianTraffic lowers on disposal.
 */
using UnityEngine;
[System.Serializable]
[RequireComponent(typeof(Collider))]
public class SpawnCivilianTraffic : MonoBehaviour {
	public CivilianTraffic vehicleToSpawn;
	public float vehicleSpeed = 10.0f;
	public int spawnProbability = 1;
	
	public bool oppositeTraffic = false;
	
	public virtual void OnTriggerEnter(Collider c)
	{	
		if((c.name == "PlayerNeighborhood") && (CivilianTrafficMgr.inst.ReachedLimit() == false))
		{
			// Because spawnProbability is an int, 0 never spawns, 2 or more always does, and 1
			// spawns unless Random.value is exactly 1.
			if(Random.value < spawnProbability)
			{
				//spawn vehicle
				CivilianTraffic vehicle = (CivilianTraffic)Instantiate(vehicleToSpawn, transform.position, transform.rotation);
				vehicle.topSpeed = vehicleSpeed;
				
				if(oppositeTraffic)
					vehicle.reverse = true;
								
				CivilianTrafficMgr.inst.currentCivilianTraffic += 1;
			}
		}
	}
}
