/*
 * Switches a surface between its HD material with MirrorReflection and a fallback material with
 * reflection off. Start records the renderer's current shared material as the HD one. When a
 * CustomizationMgr exists, Start registers for mode changes and applies the mode at once unless it
 * is HD. OnDestroy unregisters with a new delegate for the same method, which compares equal to
 * the one added.
 */
using System.Collections; [System.Serializable] 
[UnityEngine.RequireComponent(typeof(MirrorReflection))] 
public class HDReflectionFX : UnityEngine.MonoBehaviour
{
	public UnityEngine.Material fallbackMaterial;
	private UnityEngine.Material hdMaterial;
	public virtual void Start()
	{
		// This is captured before any swap so that HD mode can restore it later.
		hdMaterial = renderer.sharedMaterial;
		if(CustomizationMgr.Inst)
		{
			CustomizationMgr.Inst.AddRenderModeListener(new System.Action<CustomizationMgr.RenderMode>(this.ChangeRenderSettings));
			if(CustomizationMgr.Inst.renderMode != CustomizationMgr.RenderMode.HD)
			{
				ChangeRenderSettings(CustomizationMgr.Inst.renderMode);
			}
		}
	}

	public virtual void ChangeRenderSettings(CustomizationMgr.RenderMode mode)
	{
		MirrorReflection reflection = (MirrorReflection) GetComponent(typeof(MirrorReflection));
		// Every mode other than HD gets the fallback material.
		if(mode != CustomizationMgr.RenderMode.HD)
		{
			renderer.sharedMaterial = fallbackMaterial;
			reflection.enabled = false;
		}
		else
		{
			renderer.sharedMaterial = hdMaterial;
			reflection.enabled = true;
		}
	}

	public virtual void OnDestroy()
	{
		if(CustomizationMgr.Inst)
		{
			CustomizationMgr.Inst.RemoveRenderModeListener(new System.Action<CustomizationMgr.RenderMode>(this.ChangeRenderSettings));
		}
	}
}
