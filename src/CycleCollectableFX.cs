/*
 * Start swaps emitterPrefab for a clone parented to root, and each OnCollectable emits one burst
 * from that clone.
 */
using System.Collections; [System.Serializable] 
public class CycleCollectableFX : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform root;
	public UnityEngine.ParticleEmitter emitterPrefab;
	public virtual void Start()
	{
		emitterPrefab = (UnityEngine.ParticleEmitter)UnityEngine.Object.Instantiate(emitterPrefab, root.position, root.rotation);
		emitterPrefab.transform.parent = root;
	}

	public virtual void OnCollectable()
	{
		emitterPrefab.Emit();
	}
}
