/*
 * A single track piece that places itself in the world and reports the player to TrackMgr. On
 * Start it takes the next track index, attaches its voxel bounds to the current tail piece's
 * bounds (or to the identity for the first piece), moves its transform there, adds a trigger box
 * matching the bounds and registers through OnModStart. Its trigger forwards entry of the object
 * named PlayerCycle to OnEnterMod and exit of PlayerNeighborhood to OnNeighborhoodExit. Data
 * describes size and entry and exit sockets, used both for placement and for matching pieces.
 */
using UnityEngine;

[RequireComponent(typeof(FlowField))]
public class TrackMod : MonoBehaviour
{
	public Data data;
	
	/// <summary>
	/// Built lazily from data on first read of Bounds; Start reads mBounds directly only after
	/// Bounds has built it.
	/// </summary>
	private VoxelAABB mBounds = null;
	public VoxelAABB Bounds {
		get {
			if (mBounds == null) {
				mBounds = data.LocalBounds;
			}
			return mBounds;
		}
	}
	
	private Transform mRoot;
	private BoxCollider mTrigger;
	
	private int mIndex;
	public int Index {
		get { return mIndex; }
	}
	
	public bool ContainsPlayer {
		// True when no manager exists, which makes the player trigger a no-op outside a race.
		get { return TrackMgr.Inst == null || TrackMgr.Inst.CurrentMod == this; }
	}
	
	public LevelResource FindResource {
		get { return LCGame.Inst.FindMod(data.id).resource; }
	}
	
	public enum Type {
		Arena,
		Urban, 
		OffGrid
	}
	
	[System.Serializable]
	public class Data
	{
		public string id;
		
		public Type type;
		
		public int voxelSizeX = 1;
		public int voxelSizeY = 1;
		public int voxelSizeZ = 1;
		
		public VoxelAABB.Side enterSide = VoxelAABB.Side.South;
		public int enterPosition = 0;
		public int enterHeight = 0;
		
		public VoxelAABB.Side exitSide;
		public int exitPosition = 0;
		public int exitHeight = 0;
		
		public Data Clone()
		{
			return new Data() {
				id = this.id,
				type = this.type,
				voxelSizeX = this.voxelSizeX,
				voxelSizeY = this.voxelSizeY,
				voxelSizeZ = this.voxelSizeZ,
				enterSide = this.enterSide,
				enterPosition = this.enterPosition,
				enterHeight = this.enterHeight,
				exitSide = this.exitSide,
				exitPosition = this.exitPosition,
				exitHeight = this.exitHeight,
			};
		}
		
		public VoxelAABB LocalBounds {
			get {
				VoxelAABB b = new VoxelAABB(voxelSizeX, voxelSizeY, voxelSizeZ);
				b.SetEnterLocation(enterSide, enterPosition, enterHeight);
				b.SetExitLocation(exitSide, exitPosition, exitHeight);
				return b;
			}
		}
		
		/// <summary>
		/// Compares every field except id.
		/// </summary>
		public bool Matches(Data data)
		{
			return type == data.type
				&& voxelSizeX == data.voxelSizeX
				&& voxelSizeY == data.voxelSizeY
				&& voxelSizeZ == data.voxelSizeZ
				&& enterSide == data.enterSide
				&& enterPosition == data.enterPosition
				&& enterHeight == data.enterHeight
				&& exitSide == data.exitSide
				&& exitPosition == data.exitPosition
				&& exitHeight == data.exitHeight;
		}
	}
	public Transform panOverStartLocation;
	public Transform panOverEndLocation;
	public Transform playerStartLocation;
	
	/// <summary>
	/// Example: piece 4 at localU 0.25 gives 4.25, so positions compare across pieces.
	/// </summary>
	public float PolePosition(float localU)
	{
		return mIndex + localU;
	}
	
	public void OnEnter()
	{
		// Receivers on this object and its children are optional.
		gameObject.BroadcastMessage("OnPlayerEnterMod", SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnExit()
	{
		gameObject.BroadcastMessage("OnPlayerExitMod", SendMessageOptions.DontRequireReceiver);
	}
		
	private void OnTriggerEnter(Collider c)
	{
		// Skipped for the current piece so re-entering its trigger does not fire again.
		if (!ContainsPlayer && c.name == "PlayerCycle") {
			if (TrackMgr.Inst.OnEnterMod(this)) {
				this.OnEnter();
			}
		}
	}
	
	private void OnTriggerExit(Collider c)
	{
		if (TrackMgr.Inst && c.name == "PlayerNeighborhood") {
			TrackMgr.Inst.OnNeighborhoodExit(this);
		}
	}
	
	private void OnDrawGizmos()
	{
		// Only in edit mode, rebuilding the cached bounds from the inspector data before drawing.
		if (!Application.isPlaying) {
			Bounds.size.x = data.voxelSizeX;
			Bounds.size.y = data.voxelSizeY;
			Bounds.size.z = data.voxelSizeZ;
			Bounds.SetEnterLocation(data.enterSide, data.enterPosition, data.enterHeight);
			Bounds.SetExitLocation(data.exitSide, data.exitPosition, data.exitHeight);
			Bounds.DrawGizmos();
		}
	}
	
	private void Start()
	{
		tag = "TrackMod";
		
		if (TrackMgr.Inst) {
			// Read before OnModStart increments it, so this piece takes the index that becomes the
			// new tail.
			mIndex = TrackMgr.Inst.NextModIndex;
			
			if (mIndex > 0) {
				Bounds.AttachTo(TrackMgr.Inst.TailMod.Bounds);
			} else {
				Bounds.localToWorld = VoxelAABB.Matrix.Identity;
			}
			gameObject.name = "TrackMod"+mIndex;
		} else {
			Bounds.localToWorld = VoxelAABB.Matrix.Identity;
		}
		mRoot = transform;
		mRoot.position = mBounds.TransformPosition;
		mRoot.rotation = mBounds.TransformRotation;
		
		mTrigger = gameObject.AddComponent<BoxCollider>();
		mTrigger.isTrigger = true;
		// Center and extents both set to half the size, so the box spans from the local origin to
		// the full size.
		mTrigger.center = mTrigger.extents = 0.5f*mBounds.size.InMeters;

		if (TrackMgr.Inst) {
			TrackMgr.Inst.OnModStart(this);
		}
	}
}
