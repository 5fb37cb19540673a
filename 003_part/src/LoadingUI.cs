using UnityEngine;

//
// The loading screen with its progress.
//

public class LoadingUI : MonoBehaviour
{
	public void SetProgress(int done, int total)
	{
	}
	
	public void JustFakeIt(float seconds)
	{
	}
}
