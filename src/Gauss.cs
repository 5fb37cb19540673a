using UnityEngine;

public static class Gauss
{
	// a logistic curve of x: 0.5 at x = 1, near 0 at 0 and near 1 at 2
	public static float NormalizedLogisticCurve(float x)
	{
		return 1.0f / (1.0f + Mathf.Exp(-6.0f * (x - 1.0f)));
	}
}
