/*
 * Pulses the object's scale between minScale and maxScale times its starting scale, only while a
 * child renderer is visible.
 */
using UnityEngine;

[System.Serializable]
public class PulseFX : MonoBehaviour {
	public float minScale = 0.5f;
	public float maxScale = 1.0f;
	public float pulsesPerSecond = 1;

	private Transform mRoot;
	private Vector3 mBaseScale;
	private Renderer mRenderer;

	public virtual void Start () // Called when object is initialized
	{
		mRoot = this.transform;
		mBaseScale = mRoot.localScale;
		mRenderer = GetComponentInChildren(typeof(Renderer)) as Renderer;
	}

	public virtual void Update () // Called when object is updated
	{
		// 6.28318 is 2π, so pulsesPerSecond counts full cycles; sin+1 spans 0..2 and is halved to
		// 0..1 across the range.
		if(mRenderer.isVisible)
			mRoot.localScale = (minScale+0.5f*(Mathf.Sin(Time.time*pulsesPerSecond*6.28318f)+1)*(maxScale-minScale))*mBaseScale;
	}
}
