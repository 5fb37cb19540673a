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
		// The limit is reached once the count equals maxCivilianTraffic.
		if(currentCivilianTraffic >= maxCivilianTraffic)
			return true;
		else
			return false;
	}
}
