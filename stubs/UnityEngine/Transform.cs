// Stand-in for Unity's Transform: a local pose under a parent, world values computed through the
// parents; setting parent keeps the world pose. Enumerates its children, as in Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal List<Transform> mChildren = new List<Transform>();
		Transform mParent;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				SetParentKeepLocal(value);
				// Only the world position and rotation are kept here; localScale stays as it was,
				// whereas Unity's parent setter also changes it to keep the world scale.
				position = pos;
				rotation = rot;
			}
		}

		internal void SetParentKeepLocal(Transform value)
		{
			if ((object)mParent != null) mParent.mChildren.Remove(this);
			mParent = value;
			if ((object)value != null) value.mChildren.Add(this);
		}

		public Transform root { get { return (object)mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(mChildren).GetEnumerator(); }

		public Vector3 lossyScale
		{
			get { return (object)mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return (object)mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = (object)mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = (object)mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

		// finds a child by name, or by a path of names separated by '/'
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.mChildren)
					if (child.name == part && !child.mDestroyed) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}
}
