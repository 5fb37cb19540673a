using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(TrackSensor))]
[RequireComponent(typeof(Rigidbody))]
public class CivilianTraffic : MonoBehaviour {
	
	public float topSpeed = 50;
	public bool reverse = false;
	public float energyDrainOnCollision = 0.15f;
	
	private TrackSensor sensor;
	private Rigidbody body;
	
	public virtual void Start () 
	{
		sensor = GetComponent(typeof(TrackSensor)) as TrackSensor;
		body = rigidbody;
		
		// slightly lower the center of mass
		body.centerOfMass += new Vector3(0,-1,0);
	}
	
	public virtual void FixedUpdate () 
	{			
		// get off track?
		if(body.position.y < -10) // hard-coded for our track, the bottom of playing field
		{
			Dispose();
			return;
		}
		
		Vector3 dir = Vector3.zero;
		// Without a flow field sample the vehicle gets no steering or drive force this step.
		if(sensor.SampleFlowField(ref dir)) // if this track's flow field has an alternate vector, use it!
		{
			if(reverse)
				dir *= -1;
				
			body.MoveRotation(Quaternion.LookRotation(dir));
			
			dir.y = 0;
			dir.Normalize();
			
			// Force aims to close the gap between current velocity and topSpeed along the flat
			// direction in one step; vertical part is dropped so it does not fight gravity.
			Vector3 gas = body.mass*(topSpeed*dir-body.velocity);
			gas.y = 0;
			
			body.AddForce(gas,ForceMode.Acceleration);
			
			// "Gravity"  Hack so we don't go off track
			body.AddForce(new Vector3(0,-30,0),ForceMode.Acceleration);
		}		
	}
	
	public virtual void OnTriggerExit(Collider c)
	{
		if(c.name == "PlayerNeighborhood")
		{
			Dispose();
		}
	}
	
	public virtual void OnPlayerCollision(CycleStatus status)
	{
		
	}
	
	private void Dispose()
	{
		Destroy(this.gameObject);
		// Each removal must lower the manager count, or spawning would stop once the count reaches
		// the limit.
		CivilianTrafficMgr.inst.currentCivilianTraffic -= 1;
	}
}
