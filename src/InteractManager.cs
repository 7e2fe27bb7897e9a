using System;
using UnityEngine;

/// <summary>
/// Handles an interaction at a world position; answers whether something took it.
/// </summary>
public class InteractManager : MonoSingletonAuto<InteractManager>
{
	/// <summary>
	/// Each trigger shape whose collider holds the position fires its enter links, as if
	/// something had walked into it.
	/// </summary>
	public bool ProcessInteractMessage(Vector3 position)
	{
		bool handled = false;
		foreach (TriggerShape shape in FindObjectsOfType<TriggerShape>())
		{
			Collider shapeCollider = shape.GetComponent<Collider>();
			if (shapeCollider != null && shapeCollider.enabled && shapeCollider.bounds.Contains(position))
			{
				shape.GetComponent<TriggerLinks>().TriggerEvent("OnShapeEnter");
				handled = true;
			}
		}
		return handled;
	}
}
