/*
 * Start swaps emitterPrefab for a clone parented to root. Each OnRechargeTile starts a coroutine
 * that emits count bursts spaced delaySeconds apart.
 */
using System.Collections; [System.Serializable] 
public class CycleRechargeTileFX : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform root;
	public UnityEngine.ParticleEmitter emitterPrefab;
	public int count = 5;
	public float delaySeconds = 0.15f;
	public virtual void Start()
	{
		emitterPrefab = (UnityEngine.ParticleEmitter)UnityEngine.Object.Instantiate(emitterPrefab, root.position, root.rotation);
		emitterPrefab.transform.parent = root;
	}

	public virtual void OnRechargeTile()
	{
		StartCoroutine(DoEmits());
	}

	public virtual IEnumerator DoEmits()
	{
		emitterPrefab.Emit();
		// The loop starts at 1 because one burst fires before it. With count 5 and 0.15, bursts
		// fire at 0, 0.15, 0.3, 0.45 and 0.6 s, and a count of 1 or less gives a single burst.
		for(int i = 1; i < count; i++)
		{
			yield return new UnityEngine.WaitForSeconds(delaySeconds);
			emitterPrefab.Emit();
		}
	}
}
