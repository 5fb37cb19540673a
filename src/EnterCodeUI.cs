/*
 * Runs a code-entry screen as a coroutine: it clears the fields, waits for the intro animation,
 * then handles button clicks. A recognized code unlocks a track, a cycle variant or a colour and
 * destroys the screen. If that code's unlock call reports false, or the variant is already on, the
 * success text shows. Unknown codes show the invalid text, and Back destroys the screen.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AnimationFX))]
public class EnterCodeUI : MonoBehaviour {
	private AnimationFX anim;
	private MainMenuFX menuFX;
	
	public virtual System.Collections.IEnumerator Start()
	{
		MainMenuFX mainMenuFX = FindObjectOfType(typeof(MainMenuFX)) as MainMenuFX;
		
		anim = GetComponent(typeof(AnimationFX)) as AnimationFX;
		
		anim["Txt_Code"].ClearText();
		anim["Txt_Invalid"].enabled = false;
		anim["Txt_Success"].enabled = false;
		// Wait for animation to finish
		while(!anim.AtEnd)
			yield return null;

		// Wait till user makes a choice
		while(true)
		{
			yield return null;

			// Wait for user action
			while(!anim.HasClick)
				yield return null;

			string clickedId = anim.Click.id;

			if(clickedId == "Btn_Submit")
			{
				// Lowercased and trimmed, so letter case and surrounding spaces don't matter.
				string code = anim["Txt_Code"].InputText.ToLower().Trim();

				if(code == "gridunknown")
				{
					//if succeeds, destroy this object - it is short lived
					if(UnlockMgr.Inst.UnlockTrack("UrbanSecret", true))
					{
						Destroy(gameObject);
						break;
					}
					else
						ShowResultText(true);
				}
				else if(code == "sectorpatrol")
				{
					if(!CustomizationMgr.Inst.isBlackGuard)
					{
						// The coroutine waits for the menu to reload the model before it queues
						// the notice and destroys the screen.
						CustomizationMgr.Inst.EnableBlackGuard(true);
						//reload the model
						yield return StartCoroutine(mainMenuFX.LoadModel());
						UnlockMgr.Inst.QueueNotification("SecretUnlocked", "BlackGuardUnlockBlurb");
						Destroy(gameObject);
						break;
					}
					else
						ShowResultText(true);
				}
				else if(code == "uniqueuser")
				{
					if(CustomizationMgr.Inst.EnableSecretColor(true))
					{
						yield return StartCoroutine(mainMenuFX.LoadModel());
						UnlockMgr.Inst.QueueNotification("SecretUnlocked", "ColorUnlockBlurb");
						Destroy(gameObject);
						break;
					}
					else
						ShowResultText(true);
				}
				else
					ShowResultText(false);
			}
			else if(clickedId == "Btn_Back")
				Destroy(gameObject);
		}
	}

	/// <summary>
	/// Shows exactly one result text: true shows success, false shows invalid.
	/// </summary>
	private void ShowResultText(bool flag)
	{
		anim["Txt_Invalid"].enabled = !flag;
		anim["Txt_Success"].enabled = flag;
	}
}
