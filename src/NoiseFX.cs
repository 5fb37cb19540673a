using UnityEngine;

[System.Serializable]
public class NoiseFX : MonoBehaviour {

public Noise noise;
public float inScale=1.0f;
public float outScale=1.0f;

///
/// Visualize the Perlin of the given noise function
/// for debugging. 
///
public virtual void OnPostRender() {
	// Per the existing note, the line material is set again on every render.
	GLUtil.UseLineMaterial();	// has a bug under the development player and requires this every time
	GL.LoadOrtho();
	GL.Color(Color.yellow);
	GL.Begin(GL.LINES);
	float dt = 0.001f;
	for (int i=0; i<1000; i++) {
		// Each segment plots the noise across a screen-width window, starting at the current time.
		// The output is mapped to 0.5 ± 0.5 × outScale in viewport units.
		GL.Vertex3(i*dt, 0.5f + 0.5f*outScale*noise.Perlin(Time.time + inScale*i*dt),0);
		GL.Vertex3((i+1)*dt, 0.5f + 0.5f*outScale*noise.Perlin(Time.time + inScale*(i+1)*dt),0);
	}
	GL.End();
}

public virtual void Main() { }

}	
