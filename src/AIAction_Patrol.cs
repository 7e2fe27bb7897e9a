using System;
using UnityEngine;

/// <summary>
/// Walks the brain along its spawn node's position points ("patrol" in the brain presets).
/// </summary>
public class AIAction_Patrol : AIAction
{
	public override void InitialiseAction()
	{
		throw new NotImplementedException();
	}
}
