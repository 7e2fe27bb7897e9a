using System;
using UnityEngine;

/// <summary>
/// An enemy's riot shield: takes damage until it breaks, then detaches.
/// </summary>
public class ShieldController : MonoBehaviour
{
	public AIAction_Shield aiActionShield;
	public float damage;

	/// <summary>A hit on the shield's collider: its damage (its health) goes down; at zero the
	/// shield action drops it.</summary>
	public void Hit(HitInfo hitInfo)
	{
		if (aiActionShield == null)
		{
			return;
		}
		damage -= hitInfo.GetHitDamage();
		if (damage <= 0f)
		{
			aiActionShield.ShieldDestroyed();
		}
		else
		{
			aiActionShield.ShieldDamaged();
		}
	}

	public void DetachShield()
	{
		transform.parent = null;
		aiActionShield = null;
	}
}
