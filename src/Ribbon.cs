/*
 * Builds a light-trail ribbon behind a moving chassis. Once OnPoseReady supplies the pose,
 * FixedUpdate drops a breadcrumb (a bottom and a top point) into a ring buffer each time the
 * chassis has moved far enough. LateUpdate turns the live start points plus the buffered crumbs,
 * newest first, into two meshes: the vertical ribbon and a thin strip along its top edge. The
 * newest crumbs carry trigger boxes tagged "Ribbon", and each drop hands the oldest box to the new
 * crumb. Every other member relies on OnPoseReady having run, and OnDisable destroys the generated
 * objects.
 */
using System;
using UnityEngine;

public class Ribbon : MonoBehaviour
{
	public Material ribbonMaterial;

	public PhysicMaterial breadcrumbMaterial;

	/// <summary>
	/// End points are where crumbs are sampled; Start and the plain top and bottom give the first
	/// two vertex pairs of the mesh.
	/// </summary>
	public Ribbon.Transforms roots;

	/// <summary>
	/// The oldest tailBreadcrumbIgnoreCount + 1 crumbs get no box, so 18 crumbs with 5 here leaves
	/// 12 boxed.
	/// </summary>
	public int tailBreadcrumbIgnoreCount = 5;

	/// <summary>
	/// Vertex pairs per mesh: two pairs come from live transforms and the rest from crumbs, so 20
	/// gives 18 crumbs and 40 vertices; below 3 there is no crumb slot.
	/// </summary>
	public int meshResolution = 20;

	public float metersBetweenBreadcrumbs = 0.2f;

	/// <summary>
	/// Scales the chassis right axis into each crumb's directionRight, which is half the top
	/// strip's width; boxes are ten times this deep.
	/// </summary>
	public float thickness = 0.025f;

	/// <summary>
	/// Ring index of the newest crumb; older crumbs follow at increasing indices modulo
	/// mBreadcrumbCount.
	/// </summary>
	private int mFirstBreadcrumb;

	private Transform mChasis;

	private Transform mRibbonRoot;

	/// <summary>
	/// Chassis position when the last crumb was dropped.
	/// </summary>
	private Vector3 mCurrWaypoint;

	private Mesh mMesh;

	private Vector3[] mVerts;

	private Vector2[] mUV;

	private int[] mFaces;

	private Mesh mTop;

	private MeshRenderer mMeshRenderer;

	private int mBreadcrumbCount;

	private Ribbon.Breadcrumb[] mBreadcrumbs;

	[Serializable]
	public class Transforms
	{
		public Transform top;

		public Transform topStart;

		public Transform topEnd;

		public Transform bottom;

		public Transform bottomStart;

		public Transform bottomEnd;
	}

	/// <summary>
	/// Snapshot of a transform's local pose, written back by Apply after reparenting.
	/// </summary>
	private struct LocalTform
	{
		private Transform t;

		private Vector3 localPosition;

		private Quaternion localRotation;

		public LocalTform(Transform t)
		{
			this.t = t;
			this.localPosition = t.localPosition;
			this.localRotation = t.localRotation;
		}

		public void Apply()
		{
			this.t.localPosition = this.localPosition;
			this.t.localRotation = this.localRotation;
		}
	}

	/// <summary>
	/// Box ownership moves between slots in FixedUpdate, so boxRoot and boxCollider are null on
	/// unboxed crumbs.
	/// </summary>
	private struct Breadcrumb
	{
		public Vector3 positionTop;

		public Vector3 positionBottom;

		public Vector3 directionRight;

		public Transform boxRoot;

		public BoxCollider boxCollider;

		public Breadcrumb(Vector3 pt, Vector3 pb, Vector3 d)
		{
			this.positionTop = pt;
			this.positionBottom = pb;
			this.directionRight = d;
			this.boxRoot = null;
			this.boxCollider = null;
		}

		/// <summary>
		/// Centers the box on the quad's four corners. Its z axis is the face normal and its x axis
		/// runs along the bottom edge, so size.x becomes the mean of the bottom and top edge
		/// lengths.
		/// </summary>
		public void ComputeBoxPosition(ref Ribbon.Breadcrumb next)
		{
			this.boxRoot.position = 0.25f * (this.positionTop + this.positionBottom + next.positionTop + next.positionBottom);
			Vector3 bottomEdge = next.positionBottom - this.positionBottom;
			Vector3 upwards = Vector3.Cross(bottomEdge, this.positionTop - this.positionBottom);
			this.boxRoot.rotation = Quaternion.LookRotation(upwards, Vector3.Cross(bottomEdge, upwards));
			Vector3 size = this.boxCollider.size;
			size.x = 0.5f * (bottomEdge.magnitude + (next.positionTop - this.positionTop).magnitude);
			this.boxCollider.size = size;
		}
	}

	public Transform Chasis
	{
		get
		{
			return this.mChasis;
		}
	}

	/// <summary>
	/// Shifts the waypoint and every crumb point by u; LateUpdate picks up the change, and
	/// directionRight needs none.
	/// </summary>
	public void OffsetWaypoints(Vector3 u)
	{
		this.mCurrWaypoint += u;
		for (int i = 0; i < this.mBreadcrumbCount; i++)
		{
			this.mBreadcrumbs[i].positionTop += u;
			this.mBreadcrumbs[i].positionBottom += u;
		}
	}

	/// <summary>
	/// Walks ring offsets from the newest crumb over the boxed range; it returns early when there
	/// is no breadcrumbMaterial, because then no boxes exist.
	/// </summary>
	public void IgnoreCollisionsWith(Collider c)
	{
		if (this.breadcrumbMaterial == null || c == null)
		{
			return;
		}
		for (int i = 0; i < this.mBreadcrumbs.Length - 1 - this.tailBreadcrumbIgnoreCount; i++)
		{
			if (!(this.mBreadcrumbs[(i + this.mFirstBreadcrumb) % this.mBreadcrumbCount].boxCollider == null))
			{
				Physics.IgnoreCollision(c, this.mBreadcrumbs[(i + this.mFirstBreadcrumb) % this.mBreadcrumbCount].boxCollider);
			}
		}
	}

	/// <summary>
	/// Assigning parent keeps each root's world pose, so their local offsets to the new chassis
	/// change.
	/// </summary>
	public void RerootChasis(Transform chasis)
	{
		this.mChasis = chasis;
		this.roots.top.parent = this.mChasis;
		this.roots.bottom.parent = this.mChasis;
		this.roots.bottomStart.parent = this.mChasis;
		this.roots.topStart.parent = this.mChasis;
		this.roots.topEnd.parent = this.mChasis;
		this.roots.bottomEnd.parent = this.mChasis;
	}

	/// <summary>
	/// Records local poses first and restores them after reparenting, so the roots keep their
	/// offsets relative to the new chassis instead.
	/// </summary>
	public void RerootChasisButPreserveLocalTransforms(Transform chasis)
	{
		Ribbon.LocalTform top = new Ribbon.LocalTform(this.roots.top);
		Ribbon.LocalTform topStart = new Ribbon.LocalTform(this.roots.topStart);
		Ribbon.LocalTform topEnd = new Ribbon.LocalTform(this.roots.topEnd);
		Ribbon.LocalTform bottom = new Ribbon.LocalTform(this.roots.bottom);
		Ribbon.LocalTform bottomStart = new Ribbon.LocalTform(this.roots.bottomStart);
		Ribbon.LocalTform bottomEnd = new Ribbon.LocalTform(this.roots.bottomEnd);
		this.RerootChasis(chasis);
		top.Apply();
		topStart.Apply();
		topEnd.Apply();
		bottom.Apply();
		bottomStart.Apply();
		bottomEnd.Apply();
	}

	/// <summary>
	/// The chassis is found by name under chasisRoot.
	/// </summary>
	private void OnPoseReady(Transform chasisRoot)
	{
		this.RerootChasis(chasisRoot.Find(CycleFX.ChasisName));
		this.mCurrWaypoint = this.mChasis.position;
		// With meshResolution 20 this makes 18 crumbs, 40 vertices and 114 indices for 19 quads.
		this.mBreadcrumbCount = this.meshResolution - 2;
		this.mVerts = new Vector3[2 * this.meshResolution];
		this.mUV = new Vector2[2 * this.meshResolution];
		this.mFaces = new int[6 * (this.meshResolution - 1)];
		this.mBreadcrumbs = new Ribbon.Breadcrumb[this.mBreadcrumbCount];
		GameObject part = new GameObject("LightRibbon");
		this.mRibbonRoot = part.transform;
		MeshFilter meshFilter = part.AddComponent<MeshFilter>();
		this.mMeshRenderer = part.AddComponent<MeshRenderer>();
		this.mMesh = new Mesh();
		this.mMesh.name = "LightRibbon";
		meshFilter.mesh = this.mMesh;
		this.mMeshRenderer.sharedMaterial = this.ribbonMaterial;
		part = new GameObject("LightRibbonTop");
		part.transform.parent = this.mRibbonRoot;
		meshFilter = part.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = part.AddComponent<MeshRenderer>();
		this.mTop = new Mesh();
		this.mTop.name = "LightRibbonTop";
		meshFilter.mesh = this.mTop;
		meshRenderer.sharedMaterial = this.ribbonMaterial;
		// All crumbs start stacked at the current end points, so the trail begins collapsed.
		Vector3 pb = this.roots.bottomEnd.position;
		Vector3 pt = this.roots.topEnd.position;
		Vector3 d = this.thickness * this.mChasis.right;
		float height = (this.roots.topEnd.position - this.roots.bottomEnd.position).magnitude;
		for (int i = 0; i < this.mBreadcrumbCount; i++)
		{
			this.mBreadcrumbs[i] = new Ribbon.Breadcrumb(pt, pb, d);
			// Only slots 0 to count - 2 - tail get boxes, which with first index 0 are the newest
			// offsets.
			if (this.breadcrumbMaterial && i < this.mBreadcrumbCount - 1 - this.tailBreadcrumbIgnoreCount)
			{
				part = new GameObject("LightRibbonBreadcrumb");
				part.tag = "Ribbon";
				this.mBreadcrumbs[i].boxRoot = part.transform;
				this.mBreadcrumbs[i].boxRoot.parent = this.mRibbonRoot;
				// Parked far below until recycled and placed by ComputeBoxPosition.
				this.mBreadcrumbs[i].boxRoot.position = new Vector3(0f, -100f, 0f);
				this.mBreadcrumbs[i].boxCollider = part.AddComponent<BoxCollider>();
				this.mBreadcrumbs[i].boxCollider.size = new Vector3(this.metersBetweenBreadcrumbs, height, 10f * this.thickness);
				this.mBreadcrumbs[i].boxCollider.material = this.breadcrumbMaterial;
				this.mBreadcrumbs[i].boxCollider.isTrigger = true;
				Rigidbody body = part.AddComponent<Rigidbody>();
				body.isKinematic = true;
			}
		}
		// u runs from 1 at the chassis end to 0 at the oldest crumb: with 20 pairs the step is
		// 1/19, so j = 19 gives 0.
		float uStep = 1f / (this.meshResolution - 1);
		for (int j = 0; j < this.meshResolution; j++)
		{
			this.mUV[j + j] = new Vector2(1f - uStep * j, 0f);
			this.mUV[j + j + 1] = new Vector2(1f - uStep * j, 1f);
		}
		// Quad k joins bottom 2k, top 2k+1, next top 2k+3 and next bottom 2k+2 as two triangles.
		for (int k = 0; k < this.meshResolution - 1; k++)
		{
			this.mFaces[6 * k] = k + k;
			this.mFaces[6 * k + 1] = k + k + 1;
			this.mFaces[6 * k + 2] = k + k + 3;
			this.mFaces[6 * k + 3] = k + k;
			this.mFaces[6 * k + 4] = k + k + 3;
			this.mFaces[6 * k + 5] = k + k + 2;
		}
		this.mMesh.vertices = this.mVerts;
		this.mMesh.uv = this.mUV;
		this.mMesh.triangles = this.mFaces;
		// The top mesh reuses the array with v 0.5 to 0.6, and the main mesh already received its
		// UVs above.
		for (int l = 0; l < this.meshResolution; l++)
		{
			this.mUV[l + l].y = 0.5f;
			this.mUV[l + l + 1].y = 0.6f;
		}
		this.mTop.vertices = this.mVerts;
		this.mTop.uv = this.mUV;
		this.mTop.triangles = this.mFaces;
		base.SendMessage("OnRibbonReady", SendMessageOptions.DontRequireReceiver);
	}

	private void FixedUpdate()
	{
		// Example: with 0.2 m spacing the threshold is 0.04 squared, so a move of 0.25 m drops a
		// crumb.
		Vector3 travelled = this.mChasis.position - this.mCurrWaypoint;
		if (travelled.sqrMagnitude > this.metersBetweenBreadcrumbs * this.metersBetweenBreadcrumbs)
		{
			// This sets the waypoint to the chassis position, not one spacing further on.
			this.mCurrWaypoint += travelled;
			int prevFirst = this.mFirstBreadcrumb;
			this.mFirstBreadcrumb--;
			if (this.mFirstBreadcrumb < 0)
			{
				this.mFirstBreadcrumb += this.mBreadcrumbCount;
			}
			// Ring index of the oldest boxed crumb: with 18 crumbs, tail 5 and first now 17, this
			// is 11, which is offset 12 from the newest.
			int oldestBoxed = this.mFirstBreadcrumb - 1 - this.tailBreadcrumbIgnoreCount;
			if (oldestBoxed < 0)
			{
				oldestBoxed += this.mBreadcrumbCount;
			}
			this.mBreadcrumbs[this.mFirstBreadcrumb].positionBottom = this.roots.bottomEnd.position;
			this.mBreadcrumbs[this.mFirstBreadcrumb].positionTop = this.roots.topEnd.position;
			this.mBreadcrumbs[this.mFirstBreadcrumb].directionRight = this.thickness * this.mChasis.right;
			if (this.breadcrumbMaterial)
			{
				// Moving the box keeps boxed crumbs at the newest offsets as the ring turns.
				this.mBreadcrumbs[this.mFirstBreadcrumb].boxCollider = this.mBreadcrumbs[oldestBoxed].boxCollider;
				this.mBreadcrumbs[this.mFirstBreadcrumb].boxRoot = this.mBreadcrumbs[oldestBoxed].boxRoot;
				this.mBreadcrumbs[oldestBoxed].boxCollider = null;
				this.mBreadcrumbs[oldestBoxed].boxRoot = null;
				// prevFirst is the previous newest crumb, so the box spans the gap just travelled.
				this.mBreadcrumbs[this.mFirstBreadcrumb].ComputeBoxPosition(ref this.mBreadcrumbs[prevFirst]);
			}
		}
	}

	private void LateUpdate()
	{
		if (this.mChasis)
		{
			// The first two pairs follow the chassis every frame, and crumbs fill pairs 2 onward
			// from newest to oldest.
			this.mVerts[0] = this.roots.bottomStart.position;
			this.mVerts[1] = this.roots.topStart.position;
			this.mVerts[2] = this.roots.bottom.position;
			this.mVerts[3] = this.roots.top.position;
			for (int i = 2; i < this.meshResolution; i++)
			{
				int crumb = (i - 2 + this.mFirstBreadcrumb) % this.mBreadcrumbCount;
				this.mVerts[i + i] = this.mBreadcrumbs[crumb].positionBottom;
				this.mVerts[i + i + 1] = this.mBreadcrumbs[crumb].positionTop;
			}
			this.mMesh.vertices = this.mVerts;
			this.mMesh.RecalculateBounds();
			// Reuses the array for the top strip: each pair becomes top + right and top - right.
			// Vertex 0 is set before 1 is changed, since it reads the old top.
			this.mVerts[0] = this.mVerts[1] + this.mBreadcrumbs[this.mFirstBreadcrumb].directionRight;
			this.mVerts[1] -= this.mBreadcrumbs[this.mFirstBreadcrumb].directionRight;
			this.mVerts[2] = this.mVerts[3] + this.mBreadcrumbs[this.mFirstBreadcrumb].directionRight;
			this.mVerts[3] -= this.mBreadcrumbs[this.mFirstBreadcrumb].directionRight;
			for (int j = 2; j < this.meshResolution; j++)
			{
				int crumb = (j - 2 + this.mFirstBreadcrumb) % this.mBreadcrumbCount;
				// Each crumb uses its own right vector, so the strip turns with the path.
				this.mVerts[j + j] = this.mVerts[j + j + 1] + this.mBreadcrumbs[crumb].directionRight;
				this.mVerts[j + j + 1] -= this.mBreadcrumbs[crumb].directionRight;
			}
			this.mTop.vertices = this.mVerts;
			this.mTop.RecalculateBounds();
		}
	}

	private void OnDisable()
	{
		// Destroying the root also removes the top child and the breadcrumb boxes parented under
		// it; it is null if OnPoseReady never ran.
		if (this.mRibbonRoot)
		{
			UnityEngine.Object.Destroy(this.mMesh);
			UnityEngine.Object.Destroy(this.mTop);
			UnityEngine.Object.Destroy(this.mRibbonRoot.gameObject);
		}
	}
}
