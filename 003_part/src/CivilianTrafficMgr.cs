using UnityEngine;

[System.Serializable]
public class CivilianTrafficMgr : MonoBehaviour {
	public int maxCivilianTraffic = 3;
	public int currentCivilianTraffic = 0;
	
	public static CivilianTrafficMgr inst;
	
	public virtual void OnEnable()
	{
		// The most recently enabled manager becomes the shared instance.
		inst = this;
	}
	
	public virtual bool ReachedLimit()
	{
		// Uses strictly greater than, so spawning is still allowed when the count equals
		// maxCivilianTraffic.
		if(currentCivilianTraffic > maxCivilianTraffic)
			return true;
		else
			return false;
	}
}
