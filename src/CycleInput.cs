/*
 * Reads the keyboard every frame and writes it into the sibling CycleActuator's steering and
 * throttle inputs, the CycleCamera's reverse view and jump requests. Start caches both components,
 * which RequireComponent ensures are present.
 */
using UnityEngine;

[RequireComponent(typeof(CycleCamera))] 
[RequireComponent(typeof(CycleActuator))] 
public class CycleInput : MonoBehaviour
{
	private CycleActuator mActuator;
	private CycleCamera mCam;

	public CycleActuator Actuator { get { return mActuator; } }
 
    void Start()
    {
		mActuator = GetComponent<CycleActuator>();
		mCam = GetComponent<CycleCamera>();
    }
 
    void Update()
    {
		// Camera input
		mCam.reverseView = Input.GetKey (KeyCode.X);
		
        // Drive forwards.
        mActuator.input.steering = Input.GetAxisRaw("Horizontal");
        mActuator.input.throttle = Input.GetAxisRaw("Vertical");
		
		// Drive backwards
		if(Input.GetKey (KeyCode.LeftControl))
		{
			// Left Control replaces whatever the Vertical axis gave with full reverse.
			mActuator.input.throttle = -1f;
		}
		
		// Jump
		if(Input.GetKeyDown (KeyCode.LeftShift) || Input.GetKeyDown (KeyCode.Space))
		{
			mActuator.Jump();
		}
    }
	
	private void OnDisable()
	{
		// OnDisable can run before Start has cached the actuator. Zeroing the inputs keeps the
		// cycle from going on with the last key state once input stops.
		if(mActuator != null)
		{
	        mActuator.input.throttle = 0f;
	        mActuator.input.steering = 0f;
		}
	}
}
