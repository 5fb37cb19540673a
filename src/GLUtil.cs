using UnityEngine;

//
// The plain coloured material that GL lines are drawn with.
//

public static class GLUtil
{
	private static Material cLineMaterial;

	// makes the line material once, then sets its pass up for the GL calls that follow
	public static void UseLineMaterial()
	{
		if (!cLineMaterial)
		{
			cLineMaterial = new Material("Shader \"Lines/Colored Blended\" { SubShader { Pass { Blend SrcAlpha OneMinusSrcAlpha ZWrite Off Cull Off Fog { Mode Off } BindChannels { Bind \"vertex\", vertex Bind \"color\", color } } } }");
		}
		cLineMaterial.SetPass(0);
	}
}
