using System;
using UnityEngine;

/// <summary>
/// Handles an interaction at a world position; answers whether something took it.
/// </summary>
public class InteractManager : MonoSingletonAuto<InteractManager>
{
	public bool ProcessInteractMessage(Vector3 position)
	{
		throw new NotImplementedException();
	}
}
