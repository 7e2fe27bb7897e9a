using System;
using UnityEngine;

/// <summary>
/// The object pools behind SceneManager.ObjectPools: pooled prefabs (marked with PoolObject) are
/// instantiated from and destroyed back into their pool, whose instances are told through
/// IPoolRecycleable.
/// </summary>
public class ObjectPoolManager
{
	public class ObjectPool
	{
		/// <summary>
		/// Calls action with the IPoolRecycleable components of gameObject.
		/// </summary>
		public static void InvokeInterface(GameObject gameObject, Action<IPoolRecycleable> action)
		{
			throw new NotImplementedException();
		}
	}

	public GameObject Instantiate(GameObject prefab, bool active)
	{
		throw new NotImplementedException();
	}

	public GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		throw new NotImplementedException();
	}

	public GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, GameObject parent, bool active)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Returns false when gameObject is not pooled, so the caller destroys it itself.
	/// </summary>
	public bool Destroy(GameObject gameObject)
	{
		throw new NotImplementedException();
	}

	public void WarmUpObjectPools(PoolObject[] poolObjects)
	{
		throw new NotImplementedException();
	}

	public void ReleaseAllPools()
	{
		throw new NotImplementedException();
	}
}
