using System.Collections; [System.Serializable] 
[UnityEngine.RequireComponent(typeof(GlowEffect))] 
public class HDGlowFX : UnityEngine.MonoBehaviour
{
	public virtual void Start()
	{
		CustomizationMgr.Inst.AddRenderModeListener(new System.Action<CustomizationMgr.RenderMode>(this.ChangeRenderSettings));
		// Only Light is applied at once; in other modes the glow stays as set in the editor.
		if(CustomizationMgr.Inst.renderMode == CustomizationMgr.RenderMode.Light)
		{
			ChangeRenderSettings(CustomizationMgr.Inst.renderMode);
		}
	}

	public virtual void ChangeRenderSettings(CustomizationMgr.RenderMode mode)
	{
		GlowEffect glow = (GlowEffect) GetComponent(typeof(GlowEffect));
		glow.enabled = mode != CustomizationMgr.RenderMode.Light;
	}

	public virtual void OnDestroy()
	{
		// Registration happens only in Start, so the listener stays until the component is gone.
		CustomizationMgr.Inst.RemoveRenderModeListener(new System.Action<CustomizationMgr.RenderMode>(this.ChangeRenderSettings));
	}
}
