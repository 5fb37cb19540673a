/*
 * Moves a tiled floor each LateUpdate to a point ahead of the camera, snapped to whole tiles so
 * the texture stays fixed in the world instead of sliding.
 */
using UnityEngine;

[System.Serializable]
public class TrackFloorFX : MonoBehaviour {
	public int tiling = 200;
	public float ratio = 0.5f;
	
	private Transform rt;
	private float dx;
	private Camera cam;
	private Transform camroot;
	
	public virtual void Start() 
	{
		rt = this.transform;
		
		// resolve camera vars
		cam = Camera.main;
		camroot = cam.transform;
		
		MeshFilter mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
		// World width of one tile: a mesh 2000 wide with 200 tiles gives dx 10.
		dx = mf.sharedMesh.bounds.size.x / tiling;
		
		MeshRenderer mr = renderer as MeshRenderer;
		HDReflectionFX reflectFX = GetComponent(typeof(HDReflectionFX)) as HDReflectionFX;
		
		mr.sharedMaterial.mainTextureScale = new Vector2(tiling,tiling);
		reflectFX.fallbackMaterial.mainTextureScale = new Vector2(tiling,tiling);
		
	}
	
	public virtual void LateUpdate() 
	{
		
		Vector3 p = camroot.position;
		Vector3 f = camroot.forward;
		
		float x;
		float z;
		
		// The floor is centred ratio times the far clip distance ahead; with dx 10, a target x of
		// 13 floors to 10.
		x = Mathf.Floor((p.x + ratio*f.x*cam.farClipPlane)/dx)*dx;
		Vector3 pos = rt.position;
		pos.x = x;
		rt.position = pos;
		
		z = Mathf.Floor((p.z + ratio*f.z*cam.farClipPlane)/dx)*dx;
		pos = rt.position;
		pos.z = z;
		rt.position = pos;
	}
}
