using UnityEngine;

//
// A track piece's flow: the centre line from the middle of its enter opening to the middle of its
// exit opening, a curve where they turn.
//

public struct FlowFieldParam
{
	public float u;
	public float v;
}

public class FlowField : MonoBehaviour
{
	private const int Steps = 32;
	
	// the line's direction at its point nearest to position, how far along the line that point is
	// (u, 0 to 1) and where across the piece's width position lies (v, 0 to 1, 0.5 in the middle)
	public void Sample(Vector3 position, out Vector3 direction, out FlowFieldParam param)
	{
		VoxelAABB bounds = GetComponent<TrackMod>().data.LocalBounds;
		Vector3 start = Opening(bounds.enterToLocal), end = Opening(bounds.exitToLocal);
		Vector3 enterDir = Direction(bounds.enterToLocal);
		// a turn bends round the corner where the enter and exit directions meet
		Vector3 control = Mathf.Abs(Vector3.Dot(enterDir, Direction(bounds.exitToLocal))) > 0.5f ?
			0.5f * (start + end) : start + Vector3.Dot(end - start, enterDir) * enterDir;
		Vector3 local = transform.InverseTransformPoint(position);
		local.y = 0.0f;
		
		float best = float.MaxValue;
		param.u = 0.0f;
		for (int i = 0; i <= Steps; i++) {
			float t = (float)i / Steps;
			float d = (Point(start, control, end, t) - local).sqrMagnitude;
			if (d < best) {
				best = d;
				param.u = t;
			}
		}
		Vector3 nearest = Point(start, control, end, param.u);
		Vector3 tangent = (2.0f * (1.0f - param.u) * (control - start) + 2.0f * param.u * (end - control)).normalized;
		Vector3 right = Vector3.Cross(Vector3.up, tangent);
		param.v = Mathf.Clamp01(0.5f + Vector3.Dot(local - nearest, right) / VoxelAABB.kSizeToMeter);
		direction = transform.TransformDirection(tangent);
	}
	
	private static Vector3 Point(Vector3 start, Vector3 control, Vector3 end, float t)
	{
		return (1.0f - t) * (1.0f - t) * start + 2.0f * (1.0f - t) * t * control + t * t * end;
	}
	
	// the middle of an opening, at floor height, in the piece's own metres
	private static Vector3 Opening(VoxelAABB.Matrix frame)
	{
		return new Vector3(VoxelAABB.kSizeToMeter * (frame.t.x + 0.5f * frame.uz), 0.0f, VoxelAABB.kSizeToMeter * (frame.t.z - 0.5f * frame.ux));
	}
	
	private static Vector3 Direction(VoxelAABB.Matrix frame)
	{
		return new Vector3(frame.ux, 0.0f, frame.uz);
	}
}

public class FlowFieldSensor : MonoBehaviour
{
	private const float SmoothingRate = 0.9f;
	
	public FlowField field;
	public bool hasSample;
	public Vector3 direction;
	public FlowFieldParam smoothedParam;
	public float polePosition;
	
	// samples the field at this object; false while it has no field
	public bool SampleFlowField(ref Vector3 dir)
	{
		if (!field) {
			hasSample = false;
			return false;
		}
		FlowFieldParam param;
		field.Sample(transform.position, out direction, out param);
		dir = direction;
		if (!hasSample) {
			smoothedParam = param;
		}
		smoothedParam.u = Ease.Towards(smoothedParam.u, param.u, SmoothingRate);
		smoothedParam.v = Ease.Towards(smoothedParam.v, param.v, SmoothingRate);
		polePosition = field.GetComponent<TrackMod>().PolePosition(param.u);
		hasSample = true;
		return true;
	}
	
	private void FixedUpdate()
	{
		SampleFlowField(ref direction);
	}
}
