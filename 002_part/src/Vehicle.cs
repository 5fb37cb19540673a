using UnityEngine;

//
// The cycle's wheels and flow-field sensor.
//

public class Vehicle : MonoBehaviour
{
	public WheelFrictionCurve frictionCurve;
	public FlowFieldSensor sampler;
	
	public bool AnyWheelGrounded {
		get { return false; }
	}
	
	public bool CanDrive {
		get { return false; }
	}
	
	public bool CanSteer {
		get { return false; }
	}
	
	public bool GetFrontWheelHit(out WheelHit hit)
	{
		hit = new WheelHit();
		return false;
	}
	
	public bool GetAnyWheelHit(out WheelHit hit)
	{
		hit = new WheelHit();
		return false;
	}
	
	public void ForwardFriction(ref WheelFrictionCurve curve)
	{
	}
	
	public void SidewaysFriction(ref WheelFrictionCurve curve)
	{
	}
	
	public void IgnoreRibbon(Ribbon ribbon)
	{
	}
}
