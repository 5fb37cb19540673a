/*
 * Attaches vaporRoot to the Ribbon's Chasis and records its children as trail spawn points.
 * OnBoostBegin spawns one copy of vaporPrefab at each point and parents it under vaporRoot.
 * OnBoostEnd unparents every TrailRenderer found under vaporRoot, so the trails stay behind in the
 * world.
 */
using System.Collections; using UnityScript.Lang; [System.Serializable] 
public class CycleBoostFX : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform vaporRoot;
	public UnityEngine.TrailRenderer vaporPrefab;
	private UnityEngine.Transform[] tforms;
	public virtual void Start()
	{
		Ribbon ribbon = (Ribbon) GetComponent(typeof(Ribbon));
		vaporRoot.parent = ribbon.Chasis;
		// The array is sized before any trails exist, so spawned trails never count as spawn
		// points.
		tforms = new UnityEngine.Transform[vaporRoot.childCount];
		int i = 0;
		UnityEngine.Transform tform;
		for(IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(vaporRoot); enumerator.MoveNext(); UnityRuntimeServices.Update(enumerator, tform))
		{
			tform = (UnityEngine.Transform) enumerator.Current;
			tforms[i++] = tform;
		}
	}

	public virtual void OnBoostBegin()
	{
		for(int i = 0; i < tforms.Length; i++)
		{
			UnityEngine.Transform tform = tforms[i];
			UnityEngine.TrailRenderer emitter = (UnityEngine.TrailRenderer)UnityEngine.Object.Instantiate(vaporPrefab, tform.position, tform.rotation);
			emitter.transform.parent = vaporRoot;
		}
	}

	public virtual void OnBoostEnd()
	{
		// This search covers all descendants of vaporRoot, so it also finds TrailRenderers on the
		// original points.
		UnityEngine.Component[] trails = vaporRoot.GetComponentsInChildren(typeof(UnityEngine.TrailRenderer));
		for(int i = 0; i < trails.Length; i++)
		{
			UnityEngine.TrailRenderer trail = (UnityEngine.TrailRenderer) trails[i];
			trail.transform.parent = null;
		}
	}
}
