/*
 * Tracks overlap of this rigidbody with trigger boxes tagged "Ribbon". It keeps the touched boxes
 * in a set and one current box, whose forward axis is flattened to XZ for DirectionXZ. Touching
 * the first box fixes the side from velocity and sends OnRibbonEnter, and leaving the last one
 * sends OnRibbonExit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RibbonSensor : MonoBehaviour
{
	public enum Location
	{
		ToTheLeft,
		ToTheRight
	}

	private Rigidbody mBody;

	private RibbonSensor.Location mRelativeLocation;

	/// <summary>
	/// Transforms of every ribbon box now overlapped.
	/// </summary>
	private Set<Transform> mColliders;

	private Transform mCurrentCollider;

	private Vector3 mForwardXZ;

	public RibbonSensor.Location RelativeLocation
	{
		get
		{
			return this.mRelativeLocation;
		}
	}

	public bool IsColliding
	{
		get
		{
			return this.mCurrentCollider != null;
		}
	}

	public Transform RibbonTransform
	{
		get
		{
			return this.mCurrentCollider;
		}
	}

	public Vector3 DirectionXZ
	{
		get
		{
			return this.mForwardXZ;
		}
	}

	private void Start()
	{
		this.mBody = base.rigidbody;
		this.mColliders = new Set<Transform>();
	}

	private void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("Ribbon"))
		{
			this.SetCurrentCollider(c.transform);
			// A box destroyed while touched sends no exit, so it is dropped here. Set ignores
			// duplicates, so Count reaches 1 only on the first box touched after being clear of all
			// boxes.
			Transform[] touched = new Transform[this.mColliders.Count];
			this.mColliders.CopyTo(touched);
			foreach (Transform t in touched)
			{
				if (t == null)
				{
					this.mColliders.Remove(t);
				}
			}
			this.mColliders.Add(this.mCurrentCollider);
			if (this.mColliders.Count == 1)
			{
				// The box's forward axis is its face normal, so moving against it counts as the
				// ribbon being to the right; later boxes do not change the side.
				this.mRelativeLocation = ((Vector3.Dot(this.mCurrentCollider.forward, this.mBody.velocity) < 0f) ? RibbonSensor.Location.ToTheRight : RibbonSensor.Location.ToTheLeft);
				base.SendMessage("OnRibbonEnter", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnTriggerExit(Collider c)
	{
		if (c.CompareTag("Ribbon"))
		{
			Transform exited = c.transform;
			this.mColliders.Remove(exited);
			// A different box leaving keeps the current one; otherwise any live remaining box
			// takes over, and only with none left is exit sent.
			if (exited == this.mCurrentCollider)
			{
				using (IEnumerator<Transform> enumerator = this.mColliders.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Transform current = enumerator.Current;
						if (!(current == null))
						{
							this.SetCurrentCollider(current);
							return;
						}
					}
				}
				this.mCurrentCollider = null;
				base.SendMessage("OnRibbonExit", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Drops the y part of the box's forward axis and rescales it to unit length.
	/// </summary>
	private void SetCurrentCollider(Transform t)
	{
		this.mCurrentCollider = t;
		this.mForwardXZ = t.forward;
		this.mForwardXZ.y = 0f;
		this.mForwardXZ.Normalize();
	}
}
