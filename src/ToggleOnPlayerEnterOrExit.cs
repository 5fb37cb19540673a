using UnityEngine;

[System.Serializable]
public class ToggleOnPlayerEnterOrExit : MonoBehaviour {
	public GameObject[] objectsToToggle;
	
	/// <summary>
	/// Null slots in the array are skipped.
	/// </summary>
	public virtual void OnPlayerEnterMod()
	{
		//toggle objects in the array to active if they are not null
		foreach(GameObject obj in objectsToToggle)
		    if(obj)
		        obj.SetActiveRecursively(true);
	}
	
	public virtual void OnPlayerExitMod()
	{
		//toggle objects in the array to deactivate if they are not null
		foreach(GameObject obj in objectsToToggle)
		    if(obj)
		        obj.SetActiveRecursively(false);
	}
}
