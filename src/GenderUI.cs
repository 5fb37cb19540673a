/*
 * Drives a color and gender picker on an AnimationFX timeline, where each choice is a target time
 * on a layer rather than a separate graphic. Start seeds both targets from the stored
 * customization. Update routes clicks by id prefix to the two handlers and steps each layer's time
 * toward its current target every frame.
 */
using UnityEngine;

[System.Serializable][RequireComponent(typeof(AnimationFX))]
public class GenderUI : MonoBehaviour {
	public float highlightSpeed = 1.0f;
	public float genderHighlightSpeed=1f;
	AnimationFX anim;
	public float targetTime;
	public float genderTime;
	AnimationData.Layer highlightLayer;
	AnimationData.Layer genderLayer;
	public float[] frameSteps;
	public float frameStart;
	
	public void Start () {
		anim = GetComponent<AnimationFX>();
		highlightLayer = anim.data.FindLayer("Btn_ColorSelected");
		genderLayer= anim.data.FindLayer("Btn_GenderSelect");
		targetTime = frameSteps[CustomizationMgr.Inst.SelectedColor];
		genderTime=(CustomizationMgr.Inst.gender==CustomizationMgr.Gender.Female?2.799f:1.75f);
		
	}
	
	public void Update () {
		// The highlight appears only once the shared timeline reaches frameStart, and the gender
		// layer only once it reaches 1.75, the male frame.
		highlightLayer.enabled = (anim.time >= frameStart)?true:false;
		genderLayer.enabled=(anim.time >= 1.75f)?true:false;
		if(anim.HasClick && anim.Click.id.StartsWith("Btn_Color"))
			ColorSelection();
		if(anim.HasClick && anim.Click.id.StartsWith ("Btn_Gender"))
			GenderSelection();
		highlightLayer.StepTimeTowards(targetTime, highlightSpeed);
		genderLayer.StepTimeTowards(genderTime, genderHighlightSpeed);
	}

	/// <summary>
	/// frameStep
	/// 0 = Teal
	/// 1 = Green
	/// 2 = Blue
	/// </summary>
	/// <param name="frameStep"></param>
	public void SetTargetTime(int frameStep) {
		targetTime = frameSteps[frameStep];
	}
	private void ColorSelection ()
	{

		// Nine characters strip the "Btn_Color" prefix, so "Btn_ColorBlue" yields "Blue", which is
		// frame index 2.
		string name = anim.Click.id.Substring(9);
		
		if(name == "Teal")
		{
			targetTime = frameSteps[0];
			CustomizationMgr.Inst.SetGlowColor(0);
		}
		else if(name == "Green")
		{
			targetTime = frameSteps[1];
			CustomizationMgr.Inst.SetGlowColor(1);
		}
		else if(name == "Blue")
		{
			targetTime = frameSteps[2];
			CustomizationMgr.Inst.SetGlowColor(2);
		}
	}

	private void GenderSelection()
	{
		// Ten characters strip "Btn_Gender". Any other suffix leaves genderTime unchanged but is
		// still passed to SetGender.
		string name = anim.Click.id.Substring(10);
		if(name == "Male")
		{
			genderTime = 1.75f;
		}
		else if(name == "Female")
		{
			genderTime = 2.799f;
		}
		CustomizationMgr.Inst.SetGender(name);
	}
}
