// Stand-in for Unity's physics, plainly (see shared/DESIGN.md "Physics, plainly"): rigidbodies
// integrate their forces, wheels cast down and spring their bodies up, boxes overlap and send
// trigger and collision messages, a body's box is pushed out of solid boxes without a body; no
// joints, friction, bounce or body-against-body response.
using System.Collections.Generic;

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
		/// <summary>
		/// Nothing in this stub turns a body, so freezeRotation, centerOfMass and interpolation
		/// change nothing here, whereas Unity's bodies turn under torque and contacts and use all
		/// three.
		/// </summary>
		public bool freezeRotation;
		public RigidbodyInterpolation interpolation;
		Vector3 mAcceleration;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: mAcceleration += force / mass; break;
				case ForceMode.Acceleration: mAcceleration += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
		public void MoveRotation(Quaternion rot) { rotation = rot; }

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				// Gravity acts on every body that is not kinematic, whereas Unity skips a body
				// whose useGravity is off.
				velocity += (mAcceleration + Physics.gravity) * dt;
				velocity *= Mathf.Clamp01(1f - drag * dt);
				transform.position += velocity * dt;
			}
			mAcceleration = Vector3.zero;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

		// the rigidbody on this object or the nearest parent
		internal Rigidbody Body
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body) return body;
				}
				return null;
			}
		}

		internal bool Live { get { return this && enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		[System.Obsolete("use BoxCollider.size instead.")]
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal Vector3 HalfSize
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
				return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			}
		}

		static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		internal Vector3 Axis(int i) { return transform.rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward); }

		// the distance along a ray to where it enters the box, or -1 if it misses or starts inside
		internal float Cast(Vector3 origin, Vector3 direction, float distance, out Vector3 normal)
		{
			Vector3 d = origin - WorldCenter, half = HalfSize;
			float enter = 0f, exit = distance;
			normal = Vector3.zero;
			bool inside = true;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Axis(i);
				float p = Vector3.Dot(d, axis), v = Vector3.Dot(direction, axis), h = At(half, i);
				if (Mathf.Abs(p) > h) inside = false;
				if (Mathf.Abs(v) < 1E-6f)
				{
					if (Mathf.Abs(p) > h) return -1f;
					continue;
				}
				float t0 = (-h - p) / v, t1 = (h - p) / v;
				Vector3 n = -axis;
				if (t0 > t1) { float t = t0; t0 = t1; t1 = t; n = axis; }
				if (t0 > enter) { enter = t0; normal = n; }
				exit = Mathf.Min(exit, t1);
				if (enter > exit) return -1f;
			}
			return inside ? -1f : enter;
		}

		// the separating axis test of two oriented boxes
		internal bool Overlaps(BoxCollider other)
		{
			Vector3 push;
			return Depth(other, out push) >= 0f;
		}

		// how deep two oriented boxes overlap along the shallowest axis (negative where they are
		// apart), and that axis pointing from the other box to this one
		internal float Depth(BoxCollider other, out Vector3 push)
		{
			Vector3 d = other.WorldCenter - WorldCenter, ha = HalfSize, hb = other.HalfSize;
			push = Vector3.zero;
			if (d.magnitude > ha.magnitude + hb.magnitude) return -1f;
			List<Vector3> axes = new List<Vector3>(15);
			for (int i = 0; i < 3; i++) { axes.Add(Axis(i)); axes.Add(other.Axis(i)); }
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					axes.Add(Vector3.Cross(Axis(i), other.Axis(j)));
			float depth = float.MaxValue;
			foreach (Vector3 axis in axes)
			{
				if (axis.sqrMagnitude < 1E-8f) continue;
				Vector3 n = axis.normalized;
				float ra = 0f, rb = 0f;
				for (int i = 0; i < 3; i++)
				{
					ra += At(ha, i) * Mathf.Abs(Vector3.Dot(Axis(i), n));
					rb += At(hb, i) * Mathf.Abs(Vector3.Dot(other.Axis(i), n));
				}
				float over = ra + rb - Mathf.Abs(Vector3.Dot(d, n));
				if (over < 0f) return over;
				if (over < depth)
				{
					depth = over;
					push = Vector3.Dot(d, n) > 0f ? -n : n;
				}
			}
			return depth;
		}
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

	// casts down its suspension and radius against solid boxes, and springs its body up on a hit
	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.1f;
		/// <summary>
		/// The spring and damper are fixed here, whereas Unity's WheelCollider takes them from its
		/// suspensionSpring; forwardFriction and sidewaysFriction are only stored, whereas Unity's
		/// wheels turn them into grip forces.
		/// </summary>
		const float Spring = 150f, Damper = 15f;
		public WheelFrictionCurve forwardFriction;
		public WheelFrictionCurve sidewaysFriction;
		bool mGrounded;
		WheelHit mHit;

		public bool isGrounded { get { return mGrounded; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = mHit;
			return mGrounded;
		}

		internal void Step(List<BoxCollider> boxes)
		{
			Rigidbody body = Body;
			Vector3 down = -transform.up;
			float reach = suspensionDistance + radius, nearest = reach;
			mGrounded = false;
			foreach (BoxCollider box in boxes)
			{
				if (box.isTrigger || box.Body == body || Physics.Ignored(this, box)) continue;
				Vector3 normal;
				float t = box.Cast(transform.position, down, nearest, out normal);
				if (t < 0f) continue;
				nearest = t;
				mGrounded = true;
				Vector3 forward = (transform.forward - Vector3.Dot(transform.forward, normal) * normal).normalized;
				mHit = new WheelHit { point = transform.position + t * down, normal = normal, forwardDir = forward, sidewaysDir = Vector3.Cross(normal, forward), collider = box };
			}
			if (mGrounded && body && !body.isKinematic)
				body.AddForce(mHit.normal * (Spring * (reach - nearest) - Damper * Vector3.Dot(body.velocity, mHit.normal)), ForceMode.Acceleration);
		}
	}

	public class Joint : Component { }
	public class ConfigurableJoint : Joint { }

	public class Collision
	{
		/// <summary>
		/// This Collision carries only the other collider, whereas Unity's also gives the contact
		/// points, the relative velocity and the other body.
		/// </summary>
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
		static HashSet<(Collider, Collider)> sIgnored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> sTouching = new HashSet<(Collider, Collider)>();

		internal static void Reset() { sIgnored.Clear(); sTouching.Clear(); }

		static List<T> Live<T>() where T : Collider
		{
			List<T> live = new List<T>();
			foreach (Object o in Object.FindObjectsOfType(typeof(T)))
				if (((T)o).enabled) live.Add((T)o);
			return live;
		}

		internal static bool Ignored(Collider a, Collider b) { return sIgnored.Contains((a, b)); }

		internal static void Step(float dt)
		{
			List<BoxCollider> boxes = Live<BoxCollider>();
			foreach (WheelCollider wheel in Live<WheelCollider>()) wheel.Step(boxes);
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody))) ((Rigidbody)o).Integrate(dt);
			List<Rigidbody> bodies = boxes.ConvertAll(b => b.Body);
			PushOut(boxes, bodies);
			Contacts(boxes, bodies);
		}

		// a moving body's solid box leaves the solid boxes without a body along the shallowest axis,
		// and loses the part of its velocity that goes into them
		static void PushOut(List<BoxCollider> boxes, List<Rigidbody> bodies)
		{
			List<BoxCollider> walls = new List<BoxCollider>();
			for (int i = 0; i < boxes.Count; i++)
				if (!boxes[i].isTrigger && !bodies[i]) walls.Add(boxes[i]);
			for (int i = 0; i < boxes.Count; i++)
			{
				BoxCollider box = boxes[i];
				Rigidbody body = bodies[i];
				if (box.isTrigger || !body || body.isKinematic) continue;
				foreach (BoxCollider wall in walls)
				{
					Vector3 push;
					if (Ignored(box, wall) || box.Depth(wall, out push) is float depth && depth <= 0f) continue;
					body.transform.position += depth * push;
					float into = Vector3.Dot(body.velocity, push);
					if (into < 0f) body.velocity -= into * push;
					// held still against the wall, it is at rest, as a sleeping body in Unity
					if (body.velocity.sqrMagnitude < 1E-8f) body.velocity = Vector3.zero;
				}
			}
		}

		// pairs that start or stop overlapping get their trigger or collision messages
		static void Contacts(List<BoxCollider> boxes, List<Rigidbody> bodies)
		{
			sTouching.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider a = boxes[i], b = boxes[j];
					if ((!bodies[i] && !bodies[j]) || bodies[i] == bodies[j] || Ignored(a, b)) continue;
					(Collider, Collider) pair = (a, b);
					bool was = sTouching.Contains(pair), now = a.Overlaps(b);
					if (was == now) continue;
					if (now) sTouching.Add(pair); else sTouching.Remove(pair);
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !now) continue;
					// Only trigger enter and exit and collision enter are sent, whereas Unity also
					// sends OnTriggerStay, OnCollisionStay and OnCollisionExit.
					string message = trigger ? (now ? "OnTriggerEnter" : "OnTriggerExit") : "OnCollisionEnter";
					Tell(a, bodies[i], message, trigger ? (object)b : new Collision { collider = b });
					Tell(b, bodies[j], message, trigger ? (object)a : new Collision { collider = a });
				}
		}

		static void Tell(Collider c, Rigidbody body, string message, object other)
		{
			Engine.Send(c.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver, false);
			if (body && body.gameObject != c.gameObject)
				Engine.Send(body.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver, false);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			sIgnored.Add((collider1, collider2));
			sIgnored.Add((collider2, collider1));
		}

		// the nearest box the ray enters, triggers too, but not one it starts inside
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			bool hit = false;
			foreach (BoxCollider box in Live<BoxCollider>())
			{
				Vector3 normal;
				float t = box.Cast(origin, direction, distance, out normal);
				if (t < 0f) continue;
				distance = t;
				hit = true;
				hitInfo = new RaycastHit { collider = box, normal = normal, point = origin + t * direction, distance = t };
			}
			return hit;
		}
	}
}
