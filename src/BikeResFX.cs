/*
 * Plays the bike's forming effect on the main menu. Start runs as a coroutine: it finds the menu
 * effects object, turns the three skinned meshes off and back on, and starts the sound and the
 * "form" animation. After 1.25 s it fires two particle emitters for short, staggered spans. Update
 * eases pathFX.time toward 1 and uses it to drive both the menu ground speed and the camera track,
 * so the two stay in step.
 */
using System.Collections; using Boo.Lang.Runtime; [System.Serializable] 
public class BikeResFX : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject bike;
	public UnityEngine.GameObject grpParticle;
	public UnityEngine.Transform sfx;
	public UnityEngine.Animation anim;
	public UnityEngine.GameObject particle;
	public UnityEngine.GameObject particlePolys;
	public UnityEngine.GameObject meshBike;
	public UnityEngine.GameObject meshCore;
	public UnityEngine.GameObject meshRings;
	public PathFX pathFX;
	private MainMenuFX menuFX;
	private float initialGroundSpeed;
	public virtual IEnumerator Start()
	{
		menuFX = (MainMenuFX) UnityEngine.Object.FindObjectOfType(typeof(MainMenuFX));
		// Read once, so Update scales from the starting speed rather than shrinking an already
		// reduced value frame after frame.
		initialGroundSpeed = menuFX.groundSpeed;
		anim["rez"].speed = 1.2f;
		pathFX = (PathFX) GetComponent(typeof(PathFX));
		// Detaching leaves the sound transform where it is instead of following this object.
		sfx.parent = null;
		particle.particleEmitter.emit = false;
		particlePolys.particleEmitter.emit = false;
		// No yield separates this from the re-enable below, so both happen in the same frame.
		RuntimeServices.SetProperty(meshBike.GetComponent(typeof(UnityEngine.SkinnedMeshRenderer)), "enabled", false);
		RuntimeServices.SetProperty(meshCore.GetComponent(typeof(UnityEngine.SkinnedMeshRenderer)), "enabled", false);
		RuntimeServices.SetProperty(meshRings.GetComponent(typeof(UnityEngine.SkinnedMeshRenderer)), "enabled", false);
		sfx.audio.Play();
		bike.animation.Play("form");
		RuntimeServices.SetProperty(meshBike.GetComponent(typeof(UnityEngine.SkinnedMeshRenderer)), "enabled", true);
		RuntimeServices.SetProperty(meshCore.GetComponent(typeof(UnityEngine.SkinnedMeshRenderer)), "enabled", true);
		RuntimeServices.SetProperty(meshRings.GetComponent(typeof(UnityEngine.SkinnedMeshRenderer)), "enabled", true);
		// Polys emit from 1.25 s to 1.45 s, and the main particles from 1.25 s to 1.65 s.
		yield return new UnityEngine.WaitForSeconds(1.25f);
		grpParticle.animation.Play("animParticle");
		particle.particleEmitter.emit = true;
		particlePolys.particleEmitter.emit = true;
		yield return new UnityEngine.WaitForSeconds(0.2f);
		particlePolys.particleEmitter.emit = false;
		yield return new UnityEngine.WaitForSeconds(0.2f);
		particle.particleEmitter.emit = false;
	}

	public virtual void Update()
	{
		// The time moves toward 1 through Ease.Towards at rate 0.72 and never targets past it.
		pathFX.time = Ease.Towards(pathFX.time, 1f, 0.72f);
		// At time 0 this is the full speed, at 0.5 it is 0.6 of it, and at 1 it is 0.2 of it.
		menuFX.groundSpeed = (1 - (0.8f * pathFX.time)) * initialGroundSpeed;
		menuFX.cameraIntroAnimation["MainMenuCameraTrack"].normalizedTime = pathFX.time;
	}
}
