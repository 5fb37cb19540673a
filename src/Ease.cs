using UnityEngine;

//
// Frame-rate independent easing: a rate r closes the fraction r of the remaining gap each second.
//

public static class Ease
{
	// the fraction of the gap closed in dt seconds
	public static float AdjustRate(float rate, float dt)
	{
		return 1.0f - Mathf.Pow(1.0f - rate, dt);
	}
	
	public static float AdjustRateFixed(float rate)
	{
		return AdjustRate(rate, Time.fixedDeltaTime);
	}
	
	public static float Towards(float current, float target, float rate)
	{
		return Towards(current, target, rate, Time.deltaTime);
	}
	
	public static float Towards(float current, float target, float rate, float dt)
	{
		return Mathf.Lerp(current, target, AdjustRate(rate, dt));
	}
	
	public static Vector3 Towards(Vector3 current, Vector3 target, float rate)
	{
		return Vector3.Lerp(current, target, AdjustRate(rate, Time.deltaTime));
	}
	
	public static Quaternion Towards(Quaternion current, Quaternion target, float rate)
	{
		return Quaternion.Slerp(current, target, AdjustRate(rate, Time.deltaTime));
	}
	
	public static Color Towards(Color current, Color target, float rate)
	{
		return Color.Lerp(current, target, AdjustRate(rate, Time.deltaTime));
	}
}
