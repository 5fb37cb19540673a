using UnityEngine;

[System.Serializable]
public class Rotate : MonoBehaviour {
	public float speedFactor;
	private Transform mRoot;

	public virtual void Start() // Called when object is initialized
	{
		mRoot = this.transform;
	}

	public virtual void Update() // Called when object is updated
	{
		// speedFactor is degrees per second about the local up axis.
		mRoot.Rotate(Vector3.up*(Time.deltaTime*speedFactor));
	}
}
