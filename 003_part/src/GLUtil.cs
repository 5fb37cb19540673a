using UnityEngine;

public static class GLUtil
{
	public static void UseLineMaterial()
	{
	}
}
