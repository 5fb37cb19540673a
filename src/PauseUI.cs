/*
 * Freezes game time while the pause menu is enabled and handles its buttons. OnEnable locks
 * TimeMgr and sets the time scale to 0, and OnDisable unlocks TimeMgr. Update reads clicks only
 * once the animation has reached its end and no confirm dialog is open. Resuming plays the
 * animation backward and sets isDone, which other code reads through ShouldResume and
 * TransitionedOut.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class PauseUI : MonoBehaviour {
	// private
	bool isDone = false;
	float prevTimeScale;
	AnimationFX anim;
	
	// public
	public virtual bool TransitionedOut() { return anim.AtStart; }
    public virtual bool ShouldResume() { return isDone; }
	public virtual void OnEnable()
	{
		if (TimeMgr.Inst) TimeMgr.Inst.Lock();
		Time.timeScale = 0;
	}
	public virtual void OnDisable () {
		if (TimeMgr.Inst) TimeMgr.Inst.Unlock();
	}
    public virtual void Start()
    {
        anim = (AnimationFX)GetComponent(typeof(AnimationFX));
    }
	public virtual void Unpause()
	{
		// A negative speed plays the animation in reverse, so TransitionedOut turns true once it
		// gets back to the start.
		anim.speed = -1;
		isDone = true;
	}
	public virtual void Update ()
	{
		// Waiting for AtEnd ignores clicks while the menu is still animating in.
		if (!ConfirmUI.IsOpen && anim.AtEnd && anim.HasClick)
		{
			switch(anim.Click.id)
			{
				case "Btn_Resume":
					TryUnpause();
					break;
				case "Btn_Restart":
					ConfirmUI.Show("MainMenuConfirm", delegate(bool shouldRestart)
					{
            			if (shouldRestart)
							LCGame.Inst.RestartTrack();
					});
					break;
				case "Btn_Options":
					break;
				case "Btn_MainMenu":
					ConfirmUI.Show("MainMenuConfirm", delegate(bool shouldReturn)
					{
						if (shouldReturn)
							LCGame.Inst.ReturnToTrackMenu(false, TrackMgr.Inst.Score, 0);
					});
					break;
			}
		}
	}
	public virtual void TryUnpause()
	{
		// Resume is refused while Cytera still wants the game paused.
		if (!CyteraMgr.Inst.wantsPause)
			Unpause();
	}
}
