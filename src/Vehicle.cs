using UnityEngine;

//
// The cycle's two wheels and its flow-field sensor: the front wheel steers, the rear one drives.
//

public class Vehicle : MonoBehaviour
{
	public WheelFrictionCurve frictionCurve;
	public FlowFieldSensor sampler;
	
	private WheelCollider mFrontWheel;
	private WheelCollider mRearWheel;
	
	public bool AnyWheelGrounded {
		get { return mFrontWheel.isGrounded || mRearWheel.isGrounded; }
	}
	
	public bool CanDrive {
		get { return mRearWheel.isGrounded; }
	}
	
	public bool CanSteer {
		get { return mFrontWheel.isGrounded; }
	}
	
	public bool GetFrontWheelHit(out WheelHit hit)
	{
		return mFrontWheel.GetGroundHit(out hit);
	}
	
	public bool GetAnyWheelHit(out WheelHit hit)
	{
		return mFrontWheel.GetGroundHit(out hit) || mRearWheel.GetGroundHit(out hit);
	}
	
	public void ForwardFriction(ref WheelFrictionCurve curve)
	{
		mFrontWheel.forwardFriction = curve;
		mRearWheel.forwardFriction = curve;
	}
	
	public void SidewaysFriction(ref WheelFrictionCurve curve)
	{
		mFrontWheel.sidewaysFriction = curve;
		mRearWheel.sidewaysFriction = curve;
	}
	
	// the ribbon's boxes ignore this vehicle's colliders, so it never touches the trail it lays
	public void IgnoreRibbon(Ribbon ribbon)
	{
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			ribbon.IgnoreCollisionsWith(c);
		}
	}
	
	private void Awake()
	{
		// the wheel further forward is the front one
		WheelCollider[] wheels = GetComponentsInChildren<WheelCollider>();
		bool firstInFront = transform.InverseTransformPoint(wheels[0].transform.position).z > transform.InverseTransformPoint(wheels[1].transform.position).z;
		mFrontWheel = firstInFront ? wheels[0] : wheels[1];
		mRearWheel = firstInFront ? wheels[1] : wheels[0];
	}
}
