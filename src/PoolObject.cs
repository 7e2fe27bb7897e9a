using System;
using UnityEngine;

/// <summary>
/// Marks a prefab as pooled by ObjectPoolManager; an instance knows whether it is back in its pool.
/// </summary>
public class PoolObject : MonoBehaviour
{
	internal bool available;

	public bool IsAvailable
	{
		get { return available; }
	}
}
