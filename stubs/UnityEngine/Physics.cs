// Stand-in for Unity's physics: rigidbodies, colliders and wheels as plain state holders; the
// physics step itself comes with the race (see shared/DESIGN.md "Physics, plainly").
namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 centerOfMass;
		public float mass = 1f;
		public float drag;
		public bool isKinematic;
		public bool freezeRotation;
		public RigidbodyInterpolation interpolation;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { }
		public void MoveRotation(Quaternion rot) { rotation = rot; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		[System.Obsolete("use BoxCollider.size instead.")]
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
	}

	public struct WheelFrictionCurve
	{
		public float extremumValue { get; set; }
		public float asymptoteSlip { get; set; }
		public float asymptoteValue { get; set; }
	}

	public struct WheelHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Vector3 forwardDir { get; set; }
		public Vector3 sidewaysDir { get; set; }
		public Collider collider { get; set; }
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.1f;
		public WheelFrictionCurve forwardFriction;
		public WheelFrictionCurve sidewaysFriction;

		public bool isGrounded { get { return false; } }
		public bool GetGroundHit(out WheelHit hit) { hit = new WheelHit(); return false; }
	}

	public class Joint : Component { }
	public class ConfigurableJoint : Joint { }

	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal static void Step(float dt) { }

		public static void IgnoreCollision(Collider collider1, Collider collider2) { }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
