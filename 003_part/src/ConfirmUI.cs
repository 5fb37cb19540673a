using System;
using UnityEngine;

//
// A yes/no question over the current screen.
//

public class ConfirmUI : MonoBehaviour
{
	public static bool IsOpen {
		get { return false; }
	}
	
	public static void Show(string id, Action<bool> callback)
	{
	}
}
