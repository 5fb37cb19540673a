using UnityEngine;

//
// One dimensional gradient (Perlin) noise, scaled by its frequency and amplitude.
//

[System.Serializable]
public class Noise
{
	public float frequency = 1.0f;
	public float amplitude = 1.0f;
	
	// smooth noise of t in -amplitude to amplitude
	public float Perlin(float t)
	{
		float x = t * frequency;
		int i = Mathf.FloorToInt(x);
		float f = x - i;
		float fade = f * f * f * (f * (f * 6.0f - 15.0f) + 10.0f);
		float n = Mathf.Lerp(Gradient(i) * f, Gradient(i + 1) * (f - 1.0f), fade);
		return amplitude * Mathf.Clamp(2.0f * n, -1.0f, 1.0f);
	}
	
	// a gradient in -1 to 1 for each lattice point
	private float Gradient(int i)
	{
		uint h = (uint)(i * 374761393);
		h = (h ^ (h >> 13)) * 1274126177;
		h ^= h >> 16;
		return (h & 0xffff) / 32767.5f - 1.0f;
	}
}
