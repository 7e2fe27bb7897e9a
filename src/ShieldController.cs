using System;
using UnityEngine;

/// <summary>
/// An enemy's riot shield: takes damage until it breaks, then detaches.
/// </summary>
public class ShieldController : MonoBehaviour
{
	public AIAction_Shield aiActionShield;
	public float damage;

	public void DetachShield()
	{
		throw new NotImplementedException();
	}
}
