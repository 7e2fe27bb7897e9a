// Part of the stand-in for the Unity engine: colliders. Their shapes are plain data that the ray
// tests of Physics read in the collider's world transform.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary>World-space box around the shape; an empty box at the position for a shapeless collider.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds b;
				return GetWorldBounds(Physics.LocalToWorld(transform), out b) ? b : new Bounds(transform.position, Vector3.zero);
			}
		}

		/// <summary>Ray test against this collider alone, ignoring enabled state and layers.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!IntersectRay(Physics.LocalToWorld(transform), ray.origin, ray.direction, out distance, out normal) || distance > maxDistance)
			{
				return false;
			}
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
			return true;
		}

		// Entry distance of a ray (unit direction) that starts outside the shape; false on a miss.
		internal virtual bool IntersectRay(Matrix4x4 localToWorld, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		/// <summary>
		/// Shapes that do not override this, such as MeshCollider, report no bounds here, so
		/// Collider.bounds gives them an empty box at the transform's position; in Unity a mesh
		/// collider's bounds enclose its mesh.
		/// </summary>
		internal virtual bool GetWorldBounds(Matrix4x4 localToWorld, out Bounds worldBounds)
		{
			worldBounds = new Bounds();
			return false;
		}

		// Scale of the matrix along one local axis.
		internal static float AxisScale(Matrix4x4 m, int axis)
		{
			return ((Vector3)m.GetColumn(axis)).magnitude;
		}

		internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
		{
			distance = 0f;
			Vector3 oc = origin - center;
			float b = Vector3.Dot(oc, direction);
			float c = oc.sqrMagnitude - radius * radius;
			if (c <= 0f)
			{
				return false;
			}
			float disc = b * b - c;
			if (b > 0f || disc < 0f)
			{
				return false;
			}
			distance = -b - (float)Math.Sqrt(disc);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool IntersectRay(Matrix4x4 localToWorld, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Matrix4x4 toLocal = localToWorld.inverse;
			// An affine map keeps the ray parameter, so distances found locally are world distances.
			Vector3 o = toLocal.MultiplyPoint3x4(origin);
			Vector3 d = toLocal.MultiplyVector(direction);
			Vector3 lo = center - size * 0.5f;
			Vector3 hi = center + size * 0.5f;
			float tNear = float.NegativeInfinity;
			float tFar = float.PositiveInfinity;
			int nearAxis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					nearAxis = i;
				}
				tFar = Math.Min(tFar, t2);
			}
			if (nearAxis < 0 || tNear > tFar || tNear < 0f)
			{
				return false;
			}
			Vector3 localNormal = Vector3.zero;
			localNormal[nearAxis] = d[nearAxis] > 0f ? -1f : 1f;
			normal = toLocal.transpose.MultiplyVector(localNormal).normalized;
			distance = tNear;
			return true;
		}

		internal override bool GetWorldBounds(Matrix4x4 localToWorld, out Bounds worldBounds)
		{
			Vector3 extents = size * 0.5f;
			Vector3 worldExtents = Vector3.zero;
			for (int r = 0; r < 3; r++)
			{
				worldExtents[r] = Math.Abs(localToWorld[r, 0]) * extents.x + Math.Abs(localToWorld[r, 1]) * extents.y + Math.Abs(localToWorld[r, 2]) * extents.z;
			}
			worldBounds = new Bounds(localToWorld.MultiplyPoint3x4(center), worldExtents * 2f);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		void WorldShape(Matrix4x4 m, out Vector3 worldCenter, out float worldRadius)
		{
			worldCenter = m.MultiplyPoint3x4(center);
			worldRadius = radius * Math.Max(AxisScale(m, 0), Math.Max(AxisScale(m, 1), AxisScale(m, 2)));
		}

		internal override bool IntersectRay(Matrix4x4 localToWorld, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Vector3 c;
			float r;
			WorldShape(localToWorld, out c, out r);
			normal = Vector3.zero;
			if (!RaySphere(origin, direction, c, r, out distance))
			{
				return false;
			}
			normal = (origin + direction * distance - c).normalized;
			return true;
		}

		internal override bool GetWorldBounds(Matrix4x4 localToWorld, out Bounds worldBounds)
		{
			Vector3 c;
			float r;
			WorldShape(localToWorld, out c, out r);
			worldBounds = new Bounds(c, Vector3.one * (2f * r));
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>Axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
		public int direction { get; set; } = 1;

		internal static void Segment(Matrix4x4 m, Vector3 center, float radius, float height, int axis, out Vector3 a, out Vector3 b, out float worldRadius)
		{
			Vector3 c = m.MultiplyPoint3x4(center);
			Vector3 axisVector = m.GetColumn(axis);
			float axisScale = axisVector.magnitude;
			worldRadius = radius * Math.Max(AxisScale(m, (axis + 1) % 3), AxisScale(m, (axis + 2) % 3));
			float half = Math.Max(0f, height * axisScale * 0.5f - worldRadius);
			Vector3 u = axisScale > 0f ? axisVector / axisScale : Vector3.zero;
			a = c - u * half;
			b = c + u * half;
		}

		// Ray test against the capsule around segment a-b; a ray starting inside misses.
		internal static bool RayCapsule(Vector3 origin, Vector3 direction, Vector3 a, Vector3 b, float r, out float distance, out Vector3 normal)
		{
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			Vector3 ab = b - a;
			float len = ab.magnitude;
			Vector3 u = len > 0f ? ab / len : Vector3.zero;
			float s = Mathf.Clamp(Vector3.Dot(origin - a, u), 0f, len);
			if ((origin - (a + u * s)).sqrMagnitude <= r * r)
			{
				return false;
			}
			float t;
			if (RaySphere(origin, direction, a, r, out t))
			{
				distance = t;
			}
			if (RaySphere(origin, direction, b, r, out t) && t < distance)
			{
				distance = t;
			}
			if (len > 0f)
			{
				// The side of the cylinder between the two end spheres.
				Vector3 oc = origin - a;
				Vector3 dp = direction - u * Vector3.Dot(direction, u);
				Vector3 op = oc - u * Vector3.Dot(oc, u);
				float qa = dp.sqrMagnitude;
				float qb = Vector3.Dot(op, dp);
				float qc = op.sqrMagnitude - r * r;
				float disc = qb * qb - qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					t = (-qb - (float)Math.Sqrt(disc)) / qa;
					float along = Vector3.Dot(oc + direction * t, u);
					if (t >= 0f && along >= 0f && along <= len && t < distance)
					{
						distance = t;
					}
				}
			}
			if (float.IsPositiveInfinity(distance))
			{
				return false;
			}
			Vector3 p = origin + direction * distance;
			float sp = Mathf.Clamp(Vector3.Dot(p - a, u), 0f, len);
			normal = (p - (a + u * sp)).normalized;
			return true;
		}

		internal override bool IntersectRay(Matrix4x4 localToWorld, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Vector3 a, b;
			float r;
			Segment(localToWorld, center, radius, height, this.direction, out a, out b, out r);
			return RayCapsule(origin, direction, a, b, r, out distance, out normal);
		}

		internal override bool GetWorldBounds(Matrix4x4 localToWorld, out Bounds worldBounds)
		{
			Vector3 a, b;
			float r;
			Segment(localToWorld, center, radius, height, direction, out a, out b, out r);
			worldBounds = new Bounds(a, Vector3.one * (2f * r));
			worldBounds.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
			return true;
		}
	}

	/// <summary>An upright capsule collider that moves characters.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override bool IntersectRay(Matrix4x4 localToWorld, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Vector3 a, b;
			float r;
			CapsuleCollider.Segment(localToWorld, center, radius, height, 1, out a, out b, out r);
			return CapsuleCollider.RayCapsule(origin, direction, a, b, r, out distance, out normal);
		}
	}

	/// <summary>A collider shaped by a mesh. The stand-in keeps no mesh geometry, so rays do not hit it.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
	}

	public class Collision
	{
		internal Collision(Collider collider)
		{
			this.collider = collider;
		}

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}
}
