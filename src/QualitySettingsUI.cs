/*
 * Drives a quality picker whose highlight layer eases toward a frame time for the chosen render
 * mode. Start maps the current render mode to an index into frameSteps and sets targetTime from
 * it. Clicks on Btn_Lite, Btn_Normal or Btn_HD move targetTime and apply that mode through
 * CustomizationMgr, and Btn_Ok destroys the dialog. The highlight stays hidden until the dialog's
 * animation time reaches frameStart.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class QualitySettingsUI : MonoBehaviour {
	
	public float highlightSpeed = 1f;
	
	private AnimationFX animFX;
    private MainMenuFX menuFX;
	public float targetTime;
	private AnimationData.Layer highlightLayer;

    /// <summary>
    /// Needs at least three entries, indexed 0 Lite, 1 Normal, 2 HD, matching chosenStep and
    /// QualitySelection.
    /// </summary>
    public float[] frameSteps;
    public float frameStart;

    public virtual void Start () 
	{
		animFX = (AnimationFX)GetComponent(typeof(AnimationFX));
		highlightLayer = animFX.data.FindLayer("QualitySelect");

        // If the current mode matches none of the cases, chosenStep stays 0, so the highlight
        // starts on the Lite frame.
        int chosenStep = 0;
        // Find render mode, and initialize to that highlight!
        switch (CustomizationMgr.Inst.CurrentRenderMode)
        {
            case CustomizationMgr.RenderMode.Light : chosenStep = 0; break;
            case CustomizationMgr.RenderMode.Normal : chosenStep = 1; break;
            case CustomizationMgr.RenderMode.HD : chosenStep = 2; break;
        }

        targetTime = frameSteps[chosenStep];

    }

    public virtual void Update ()
	{
        highlightLayer.enabled = animFX.time >= frameStart;
		if (animFX.HasClick && (animFX.Click.id.StartsWith("Btn_")))
			QualitySelection();
		// Btn_Ok also starts with "Btn_", so it goes through QualitySelection first and matches none
		// of its cases.
		if (animFX.HasClick && (animFX.Click.id == "Btn_Ok"))
			Destroy(gameObject);

		// Runs every frame, so the highlight keeps easing toward targetTime at highlightSpeed.
		highlightLayer.StepTimeTowards(targetTime, highlightSpeed);
	}
    public virtual void SetTargetTime(int frameStep)
    {
        targetTime = frameSteps[frameStep];
    }

    void QualitySelection()
	{
		// Removes the four-character "Btn_" prefix, so "Btn_HD" becomes "HD".
		string id = animFX.Click.id.Substring(4);

	    switch (id)
		{
		    case "Lite":
		        targetTime = frameSteps[0];
                CustomizationMgr.Inst.QualitySettings(CustomizationMgr.RenderMode.Light);
		        break;
		    case "Normal":
		        targetTime = frameSteps[1];
                CustomizationMgr.Inst.QualitySettings(CustomizationMgr.RenderMode.Normal);
		        break;
		    case "HD":
		        targetTime = frameSteps[2];
                CustomizationMgr.Inst.QualitySettings(CustomizationMgr.RenderMode.HD);
		        break;
		}
	}
}
