using UnityEngine;

[System.Serializable]
public class Trampoline : MonoBehaviour {
	public virtual System.Collections.IEnumerator Start() // Called when object is initialized
	{
		//make sure loading is finished, then reload the current track
		while(ResourceMgr.Inst.HasStack == true)
			yield return null;
		
		LCGame.Inst.LoadTrack(LCGame.Inst.CurrTrack.id);
	}
}
