/*
 * Extension methods that copy shape values from one sphere or capsule collider to another.
 */
using UnityEngine;

public static class CollisionHelpers
{
	public static void CopyCollider(this SphereCollider src, SphereCollider dst)
	{
		// Center is compared per component, not with Vector3 equality, which Unity treats as
		// approximate. Each value is written only when it differs.
		if (dst.center.x != src.center.x || dst.center.y != src.center.y || dst.center.z != src.center.z)
			dst.center = src.center;

		if (dst.radius != src.radius)
			dst.radius = src.radius;
	}

	public static void CopyCollider(this CapsuleCollider src, CapsuleCollider dst)
	{
		if (dst.center.x != src.center.x || dst.center.y != src.center.y || dst.center.z != src.center.z)
			dst.center = src.center;

		if (dst.direction != src.direction)
			dst.direction = src.direction;

		if (dst.height != src.height)
			dst.height = src.height;

		if (dst.radius != src.radius)
			dst.radius = src.radius;
	}
}
