using System;
using UnityEngine;

//
// A yes/no question over the current screen: LCGame.confirmGUIPrefab with the localized question
// in Txt_Question; the answer goes to the callback and the dialog closes.
//

[RequireComponent(typeof(AnimationFX))]
public class ConfirmUI : MonoBehaviour
{
	private static ConfirmUI cOpen;
	private Action<bool> mCallback;
	
	public static bool IsOpen {
		get { return cOpen; }
	}
	
	public static void Show(string id, Action<bool> callback)
	{
		cOpen = (ConfirmUI)Instantiate(LCGame.Inst.confirmGUIPrefab);
		cOpen.mCallback = callback;
		cOpen.GetComponent<AnimationFX>()["Txt_Question"].ShowLocalizedText(id);
	}
	
	private void Update()
	{
		AnimationFX anim = GetComponent<AnimationFX>();
		if (anim.Clicked("Btn_Yes") || anim.Clicked("Btn_No")) {
			cOpen = null;
			Destroy(gameObject);
			mCallback(anim.Clicked("Btn_Yes"));
		}
	}
}
