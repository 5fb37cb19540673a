/*
 * Spins the object about axis at speed degrees per second while a child renderer is visible.
 */
using UnityEngine;

[System.Serializable]
public class SpinFX : MonoBehaviour {
	public bool randomSeed = true;
	public float speed;
	public Vector3 axis = Vector3.up;

	private Transform mRoot;
	private Renderer mRenderer;

	public virtual void Start () // Called when object is initialized
	{
		mRoot = this.transform;
		
		// Starts at a random whole-degree angle from 0 to 359, so copies don't turn in step.
		if(randomSeed)
			mRoot.Rotate(axis*Random.Range(0,360));
			
		mRenderer = GetComponentInChildren(typeof(Renderer)) as Renderer;
	}

	public virtual void Update () // Called when object is updated
	{
		if(mRenderer.isVisible)
			mRoot.Rotate(axis*Time.deltaTime*speed);
	}
}
