/*
 * Models a box of whole grid cells, placed in the world by a quarter-turn rotation about the
 * vertical axis plus an integer offset, with conversion of cells to meters for Unity. Each box
 * carries an entry frame and an exit frame on its faces, set by SetEnterLocation and
 * SetExitLocation. AttachTo then places a box so that its entry frame lands on the previous box's
 * exit frame, which lets boxes be chained. WorldMin, WorldMax and IsDisjoint test placed boxes for
 * overlap, and DrawGizmos shows the frames and bounds.
 */
using UnityEngine;

public class VoxelAABB
{
	/// <summary>
	/// Meters per cell across (x and z) and per height level (y), used by InMeters and the gizmos.
	/// </summary>
	public static float kSizeToMeter = 35.0f;
	public static float kHeightToMeter = 14.5f;

	public Vector size;
	public Matrix localToWorld = Matrix.Identity;

	/// <summary>
	/// Face frames in local cells. The entry frame's local x axis points into the box and the exit
	/// frame's points out of it, so AttachTo can join them.
	/// </summary>
	public Matrix enterToLocal = Matrix.Identity;
	public Matrix exitToLocal = Matrix.Identity;

	public enum Side
	{
		North,
		South,
		East,
		West,
	}

	/// <summary>
	/// Rigid grid transform: a rotation by a multiple of 90 degrees about y, stored as the unit
	/// vector (ux, uz), then the translation t. With row vectors, v * (a * b) equals (v * a) * b,
	/// so a * b applies a first.
	/// </summary>
	public struct Matrix
	{
		public int ux, uz;	// ux = cos, uz = sin

		// int3 location
		public Vector t;

		/// <summary>
		/// : this() zeroes every field before the Degrees setter runs, because a struct must be
		/// fully assigned before its members are used.
		/// </summary>
		public Matrix( int x, int y, int z, int deg ) : this()
		{
			t.x = x;
			t.y = y;
			t.z = z;
			Degrees = deg;
		}

		/// <summary>
		/// Reads the angle back from the unit vector; any other pair reads as 0.
		/// </summary>
		public int Degrees
		{
			get
			{
				if ( uz == 1 )
				{
					return 90;
				}
				if ( ux == -1 )
				{
					return 180;
				}
				if ( uz == -1 )
				{
					return 270;
				}
				return 0;
			}

			set
			{
				// Normalizes first, so -90 gives 270 and 450 gives 90. Angles that are not
				// multiples of 90, such as 45, fall to default and become no rotation.
				int r = value % 360;
				if ( r < 0 )
				{
					r += 360;
				}
				switch ( r )
				{
					case 90:
						ux = 0;
						uz = 1;
						break;
					case 180:
						ux = -1;
						uz = 0;
						break;
					case 270:
						ux = 0;
						uz = -1;
						break;
					default:
						ux = 1;
						uz = 0;
						break;
				}
			}
		}

		public static Matrix Identity
		{
			get
			{
				Matrix m;
				m.ux = 1;
				m.uz = 0;
				m.t = new Vector( 0, 0, 0 );
				return m;
			}
		}

		/// <summary>
		/// Inverse: it subtracts t and then rotates the other way, with uz negated. Example: a
		/// 90-degree turn with t = (2,0,0) sends (1,0,0) to (2,0,1), and the inverse sends (2,0,1)
		/// back to (1,0,0).
		/// </summary>
		public static Matrix operator - ( Matrix m )
		{
			// -unitX
			var u = new Matrix
			{
				ux = 1,
				uz = 0,
				t = -m.t,
			};

			// inversion of Z
			var z = new Matrix
			{
				ux = m.ux,
				uz = -m.uz,
				t = new Vector( 0, 0, 0 )
			};

			return u * z;
		}

		/// <summary>
		/// x' = ux*x - uz*z + tx and z' = uz*x + ux*z + tz, while y is only shifted. At 90 degrees
		/// (ux 0, uz 1), UnitX maps to UnitZ.
		/// </summary>
		public static Vector operator * ( Vector v, Matrix t )
		{
			return new Vector(
				 t.ux * v.x - t.uz * v.z + t.t.x,
				v.y	        +             + t.t.y,
				 t.uz * v.x + t.ux * v.z + t.t.z
			);
		}

		/// <summary>
		/// t1 followed by t0: the angles add, and t1's offset is rotated by t0 before t0's offset
		/// is added.
		/// </summary>
		public static Matrix operator * ( Matrix t1, Matrix t0 )
		{
			Matrix t;
			t.ux = t0.ux * t1.ux - t0.uz * t1.uz;
			t.uz = t0.uz * t1.ux + t0.ux * t1.uz;
			t.t.x = t0.ux * t1.t.x  - t0.uz * t1.t.z + t0.t.x;
			t.t.y =         t1.t.y                  + t0.t.y;
			t.t.z = t0.uz * t1.t.x  + t0.ux * t1.t.z + t0.t.z;
			return t;
		}
	}

	public struct Vector
	{
		public int x, y, z;

		public Vector( int x, int y, int z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Prints only x and z, without y.
		/// </summary>
		public override string ToString()
		{
			return "<" + x + ", " + z + ">";
		}

		public static Vector Zero
		{
			get 
			{
				return new Vector( 0, 0, 0 );
			}
		}

		public static Vector One
		{
			get
			{
				// y is 0, so this is a unit step in the horizontal plane only.
				return new Vector( 1, 0, 1 );
			}
		}

		public static Vector UnitX
		{
			get
			{
				return new Vector( 1, 0, 0 );
			}
		}

		public static Vector UnitZ
		{
			get
			{
				return new Vector( 0, 0, 1 );
			}
		}

		public Vector3 InMeters
		{
			get
			{
				return new Vector3( kSizeToMeter * x, kHeightToMeter * y, kSizeToMeter * z );
			}
		}

		public static Vector Min( Vector u, Vector v )
		{
			Vector r;
			r.x = ( u.x < v.x ) ? u.x : v.x;
			r.y = ( u.y < v.y ) ? u.y : v.y;
			r.z = ( u.z < v.z ) ? u.z : v.z;
			return r;
		}

		public static Vector Max( Vector u, Vector v )
		{
			Vector r;
			r.x = ( u.x > v.x ) ? u.x : v.x;
			r.y = ( u.y > v.y ) ? u.y : v.y;
			r.z = ( u.z > v.z ) ? u.z : v.z;
			return r;
		}

		public static Vector operator - ( Vector v )
		{
			Vector r;
			r.x = -v.x;
			r.y = -v.y;
			r.z = -v.z;
			return r;
		}

		public static Vector operator + ( Vector u, Vector v )
		{
			Vector r;
			r.x = u.x + v.x;
			r.y = u.y + v.y;
			r.z = u.z + v.z;
			return r;
		}

		public static Vector operator - ( Vector u, Vector v )
		{
			Vector r;
			r.x = u.x - v.x;
			r.y = u.y - v.y;
			r.z = u.z - v.z;
			return r;
		}

		public static Vector operator * ( int scalar, Vector u )
		{
			Vector r;
			r.x = scalar * u.x;
			r.y = scalar * u.y;
			r.z = scalar * u.z;
			return r;
		}

		public static Vector operator * ( Vector u, int scalar )
		{
			Vector r;
			r.x = scalar * u.x;
			r.y = scalar * u.y;
			r.z = scalar * u.z;
			return r;
		}
	}

	public VoxelAABB ( int sizeX, int sizeY, int sizeZ )
	{
		size.x = sizeX;
		size.y = sizeY;
		size.z = sizeZ;
	}

	/// <summary>
	/// The Matrix fields are structs, so assignment copies them and the clone can be moved without
	/// changing this box.
	/// </summary>
	public VoxelAABB Clone()
	{
		var clone = new VoxelAABB( size.x, size.y, size.z );
		clone.localToWorld = this.localToWorld;
		clone.enterToLocal = this.enterToLocal;
		clone.exitToLocal  = this.exitToLocal;
		return clone;
	}

	/// <summary>
	/// Maps the origin and the far corner through localToWorld and takes the per-axis minimum,
	/// since rotation can make the far corner smaller. Example: size (2,1,3) at 90 degrees maps to
	/// (-3,1,2), giving a min of (-3,0,0) and a max of (0,1,2).
	/// </summary>
	public Vector WorldMin
	{
		get
		{
			return Vector.Min( Vector.Zero * localToWorld, size * localToWorld );
		}
	}

	public Vector WorldMax
	{
		get
		{
			return Vector.Max( Vector.Zero * localToWorld, size * localToWorld );
		}
	}

	public Vector3 TransformPosition
	{
		get
		{
			return ( ( Vector.Zero * localToWorld ).InMeters );
		}
	}

	/// <summary>
	/// Looks along the world direction of local +z, which is (-uz, 0, ux); the identity looks along
	/// +z.
	/// </summary>
	public Quaternion TransformRotation
	{
		get
		{
			return Quaternion.LookRotation(new Vector3(-localToWorld.uz, 0, localToWorld.ux));
		}
	}

	/// <summary>
	/// Disjoint if the boxes separate on any axis. The &lt;= tests count boxes that only share a
	/// face as disjoint.
	/// </summary>
	public bool IsDisjoint( VoxelAABB v )
	{
		Vector umin = this.WorldMin;
		Vector umax = this.WorldMax;
		Vector vmin = v.WorldMin;
		Vector vmax = v.WorldMax;

		if ( umax.x <= vmin.x || vmax.x <= umin.x )
		{
			return true;
		}
		if ( umax.y <= vmin.y || vmax.y <= umin.y )
		{
			return true;
		}
		if ( umax.z <= vmin.z || vmax.z <= umin.z )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// height is clamped to a valid level, and pos to a corner along the chosen face. The one-cell
	/// opening lies on one side of that corner, as the gizmo draws it, and the clamp range keeps
	/// that cell on the face. Example: for North with size.x 4, pos is clamped to 1..4 and the cell
	/// spans pos-1 to pos.
	/// </summary>
	public void SetEnterLocation( Side side, int pos, int height )
	{
		height = Mathf.Clamp( height, 0, size.y - 1 );
		enterToLocal.t.y = height;
		switch ( side )
		{
			case Side.North:
				pos = Mathf.Clamp( pos, 1, size.x );
				enterToLocal.t.x = pos;
				enterToLocal.t.z = size.z;
				enterToLocal.ux = 0;
				enterToLocal.uz = -1;
				break;
			case Side.South:
				pos = Mathf.Clamp( pos, 0, size.x - 1 );
				enterToLocal.t.x = pos;
				enterToLocal.t.z = 0;
				enterToLocal.ux = 0;
				enterToLocal.uz = 1;
				break;
			case Side.East:
				pos = Mathf.Clamp( pos, 0, size.z - 1 );
				enterToLocal.t.x = size.x;
				enterToLocal.t.z = pos;
				enterToLocal.ux = -1;
				enterToLocal.uz = 0;
				break;
			case Side.West:
				pos = Mathf.Clamp( pos, 1, size.z );
				enterToLocal.t.x = 0;
				enterToLocal.t.z = pos;
				enterToLocal.ux = 1;
				enterToLocal.uz = 0;
				break;
		}
	}

	/// <summary>
	/// Mirrors SetEnterLocation with each rotation reversed so the x axis points outward, which
	/// also swaps the clamp range each side uses.
	/// </summary>
	public void SetExitLocation( Side side, int pos, int height )
	{
		height = Mathf.Clamp( height, 0, size.y - 1 );
		exitToLocal.t.y = height;
		switch ( side )
		{
			case Side.North:
				pos = Mathf.Clamp( pos, 0, size.x - 1 );
				exitToLocal.t.x = pos;
				exitToLocal.t.z = size.z;
				exitToLocal.ux = 0;
				exitToLocal.uz = 1;
				break;
			case Side.South:
				pos = Mathf.Clamp( pos, 1, size.x );
				exitToLocal.t.x = pos;
				exitToLocal.t.z = 0;
				exitToLocal.ux = 0;
				exitToLocal.uz = -1;
				break;
			case Side.East:
				pos = Mathf.Clamp( pos, 1, size.z );
				exitToLocal.t.x = size.x;
				exitToLocal.t.z = pos;
				exitToLocal.ux = 1;
				exitToLocal.uz = 0;
				break;
			case Side.West:
				pos = Mathf.Clamp( pos, 0, size.z - 1 );
				exitToLocal.t.x = 0;
				exitToLocal.t.z = pos;
				exitToLocal.ux = -1;
				exitToLocal.uz = 0;
				break;
		}
	}

	/// <summary>
	/// Call only after size and enterToLocal are set and prev is already placed. Because
	/// enterToLocal * (-enterToLocal) is the identity, this box's world entry frame equals prev's
	/// world exit frame, so the directions and heights match.
	/// </summary>
	public void AttachTo( VoxelAABB prev )
	{
		// prevExitToWorld = prev.exitToLocal * prev.localToWorld
		// thisLocalToWorld = ( -thisEnterToLocal ) * prevExitToWorld

		localToWorld = -enterToLocal * prev.exitToLocal * prev.localToWorld;
	}

	/// <summary>
	/// Draws the entry (blue) and the exit (green) as half-transparent one-cell slabs and the world
	/// bounds as a yellow wire box.
	/// </summary>
	public void DrawGizmos()
	{
		Vector minVector = WorldMin;
		Vector maxVector = WorldMax;
		Vector zeroVector = VoxelAABB.Vector.Zero;
		Vector3 cubeSize, gizmoPos;
		Matrix enterMatrix = this.enterToLocal * this.localToWorld;
		Matrix exitMatrix  = this.exitToLocal  * this.localToWorld;
		var thicknessInMeters = 1.0f;

		Color enterColor = Color.blue;
		enterColor.a = 0.5f;
		Gizmos.color = enterColor;

		// uz 0 means the frame faces along x, so the slab is thin in x; otherwise it is thin in z.
		if ( enterMatrix.uz == 0 )
		{
			cubeSize = new Vector3( thicknessInMeters, kHeightToMeter, kSizeToMeter );
		}
		else
		{
			cubeSize = new Vector3( kSizeToMeter, kHeightToMeter, thicknessInMeters );
		}
		gizmoPos = ( zeroVector * enterMatrix ).InMeters;
		gizmoPos.y += 0.5f * kHeightToMeter;
		// Shifts half a cell along the face to center the slab on its opening, and half the
		// thickness into the box.
		if ( enterMatrix.ux == 1 )
		{
			gizmoPos.z -= 0.5f * kSizeToMeter;
			gizmoPos.x += 0.5f * thicknessInMeters;
		}
		else if ( enterMatrix.ux == -1 )
		{
			gizmoPos.z += 0.5f * kSizeToMeter;
			gizmoPos.x -= 0.5f * thicknessInMeters;
		}
		else if ( enterMatrix.uz == 1 )
		{
			gizmoPos.x += 0.5f * kSizeToMeter;
			gizmoPos.z += 0.5f * thicknessInMeters;
		}
		else
		{
			gizmoPos.x -= 0.5f * kSizeToMeter;
			gizmoPos.z -= 0.5f * thicknessInMeters;
		}
		Gizmos.DrawCube( gizmoPos, cubeSize );
	
		Color exitColor = Color.green;
		exitColor.a = 0.5f;
		Gizmos.color = exitColor;
		if ( exitMatrix.uz == 0 )
		{
			cubeSize = new Vector3( thicknessInMeters, kHeightToMeter, kSizeToMeter );
		}
		else
		{
			cubeSize = new Vector3( kSizeToMeter, kHeightToMeter, thicknessInMeters );
		}
		gizmoPos = ( zeroVector * exitMatrix ).InMeters;
		gizmoPos.y += 0.5f * kHeightToMeter;
		// Same shifts as for the entry, with the thickness offset reversed because the exit axis
		// points outward, so this slab also sits inside the box.
		if ( exitMatrix.ux == 1 )
		{
			gizmoPos.z -= 0.5f * kSizeToMeter;
			gizmoPos.x -= 0.5f * thicknessInMeters;
		}
		else if ( exitMatrix.ux == -1 )
		{
			gizmoPos.z += 0.5f * kSizeToMeter;
			gizmoPos.x += 0.5f * thicknessInMeters;
		}
		else if ( exitMatrix.uz == 1 )
		{
			gizmoPos.x += 0.5f * kSizeToMeter;
			gizmoPos.z -= 0.5f * thicknessInMeters;
		}
		else
		{
			gizmoPos.x -= 0.5f * kSizeToMeter;
			gizmoPos.z += 0.5f * thicknessInMeters;
		}
		Gizmos.DrawCube( gizmoPos, cubeSize );

		Gizmos.color = Color.yellow;
		// max minus min is non-negative on every axis, so the size stays valid after rotation.
		cubeSize = (maxVector - minVector).InMeters;
		gizmoPos  = minVector.InMeters + 0.5f * cubeSize;
		Gizmos.DrawWireCube( gizmoPos, cubeSize );
	}
}
