using UnityEngine;

[System.Serializable]
public class NudgeOnStart : MonoBehaviour {
	
	public virtual void Start()
	{
		//Give the player some velocity so it starts the game.
		GameObject thePlayer = GameObject.Find("LightCycle");
		// Looks up the player by the name "LightCycle"; gives 10 units per second forward so the
		// game gets going.
		thePlayer.rigidbody.velocity = Vector3.forward * 10;
	}
} 
