/*
 * Breaks an object apart. DeresFX plays the "death" animation at 5x speed and tilts each
 * Shrapnel's impulse at random about X and Z. Each frame it moves the shards under gravity and
 * spins them, while body pitches and falls. Shrapnel is a plain serializable class whose Start and
 * Update are called only by DeresFX. When autoDestroy is set, the game object is destroyed after
 * one second.
 */
using System.Collections; using Boo.Lang; [System.Serializable] public class Shrapnel
{
	public UnityEngine.Transform root;
	public UnityEngine.Vector3 impulse;
	private UnityEngine.Quaternion rot;
	public virtual void Start()
	{
		// DeresFX randomizes the impulse before calling this, so the spin axis follows the final
		// direction.
		rot = UnityEngine.Quaternion.AngleAxis(100f, impulse);
	}

	public virtual void Update(float dt)
	{
		// Movement stops once speed is 0.5 or below (squared 0.25), but the rotation below goes
		// on.
		if(impulse.sqrMagnitude > 0.25f)
		{
			impulse += dt * UnityEngine.Physics.gravity;
			root.position += dt * impulse;
		}
		// Each frame the shard turns a fraction dt of the way toward a further 100° turn about the
		// impulse axis.
		root.localRotation = UnityEngine.Quaternion.Lerp(root.localRotation, root.localRotation * rot, dt);
	}
}

[System.Serializable] 
public class DeresFX : UnityEngine.MonoBehaviour
{
	public bool autoDestroy;
	public float bodyRotationRate;
	public UnityEngine.Vector3 bodyImpulse;
	public UnityEngine.Transform body;
	public UnityEngine.Transform[] bodyJoints;
	public Shrapnel[] shrapnel;
	private float prevTime;
	public DeresFX()
	{
		bodyRotationRate = 25f;
	}

	/// <summary>
	/// This has effect only if called before Start checks the flag.
	/// </summary>
	public virtual void DoNotAutodestroy()
	{
		autoDestroy = false;
	}

	public virtual IEnumerator Start()
	{
		body.animation.Play("death");
		body.animation["death"].speed = 5f;
		for(int i = 0; i < shrapnel.Length; i++)
		{
			Shrapnel shape = shrapnel[i];
			// The integer overload of Random.Range excludes its maximum, so each tilt falls
			// between -25 and 24 degrees.
			shape.impulse = UnityEngine.Quaternion.Euler(UnityEngine.Random.Range(-25,25),0f,UnityEngine.Random.Range(-25,25)) * shape.impulse;
			shape.Start();
		}
		if(autoDestroy)
		{
			yield return new UnityEngine.WaitForSeconds(1f);
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	public virtual void Update()
	{
		float dt = UnityEngine.Time.deltaTime;
		for(int i = 0; i < shrapnel.Length; i++)
		{
			Shrapnel shape = shrapnel[i];
			shape.Update(dt);
		}
		// At the default rate of 25 the body pitches 25 degrees per second about its X axis.
		body.rotation *= UnityEngine.Quaternion.Euler(-bodyRotationRate * dt,0f,0f);
		bodyImpulse += dt * UnityEngine.Physics.gravity;
		body.localPosition += dt * bodyImpulse;
	}
}
