using UnityEngine;

//
// A track piece's flow: the centre line from its enter opening to its exit opening.
//

public struct FlowFieldParam
{
	public float u;
	public float v;
}

public class FlowField : MonoBehaviour
{
}

public class FlowFieldSensor : MonoBehaviour
{
	public FlowField field;
	public bool hasSample;
	public Vector3 direction;
	public FlowFieldParam smoothedParam;
	public float polePosition;
	
	public bool SampleFlowField(ref Vector3 dir)
	{
		return false;
	}
}
