using System;
using System.Collections.Generic;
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
		public GameObject prefab;
		public List<PoolObject> instances = new List<PoolObject>();

		/// <summary>
		/// Calls action with the IPoolRecycleable components of gameObject.
		/// </summary>
		public static void InvokeInterface(GameObject gameObject, Action<IPoolRecycleable> action)
		{
			foreach (IPoolRecycleable recycleable in gameObject.GetComponentsInChildren<IPoolRecycleable>(true))
			{
				action(recycleable);
			}
		}

		/// <summary>
		/// A new instance, put away in the warm-up partition as available.
		/// </summary>
		public PoolObject AddInstance()
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab);
			PoolObject poolObject = instance.GetComponent<PoolObject>();
			instances.Add(poolObject);
			PutAway(poolObject);
			return poolObject;
		}

		public void PutAway(PoolObject poolObject)
		{
			poolObject.gameObject.SetActive(false);
			SceneManager.AddToPartition(poolObject.transform, PartitionID.WarmUpPool);
			poolObject.available = true;
		}
	}

	private Dictionary<GameObject, ObjectPool> poolsByPrefab = new Dictionary<GameObject, ObjectPool>();
	private Dictionary<PoolObject, ObjectPool> poolsByInstance = new Dictionary<PoolObject, ObjectPool>();

	public GameObject Instantiate(GameObject prefab, bool active)
	{
		return Instantiate(prefab, prefab.transform.position, prefab.transform.rotation, null, active);
	}

	public GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return Instantiate(prefab, position, rotation, null, true);
	}

	/// <summary>
	/// A pooled prefab gives an available instance of its pool (a new one when none is free) and
	/// tells its IPoolRecycleable components PoolObject_Start; any other prefab is instantiated.
	/// The instance is live either way: the callers that pass active false (projectiles, hit
	/// effects, explosions, alerters) use it running.
	/// </summary>
	public GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, GameObject parent, bool active)
	{
		GameObject instance;
		if (prefab.GetComponent<PoolObject>() == null)
		{
			instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		else
		{
			ObjectPool pool = PoolFor(prefab);
			PoolObject poolObject = pool.instances.Find(x => x != null && x.IsAvailable);
			if (poolObject == null)
			{
				poolObject = pool.AddInstance();
				poolsByInstance[poolObject] = pool;
			}
			poolObject.available = false;
			instance = poolObject.gameObject;
			instance.transform.parent = null;
			instance.transform.position = position;
			instance.transform.rotation = rotation;
			ObjectPool.InvokeInterface(instance, (iface) => iface.PoolObject_Start());
		}
		if (parent != null)
		{
			instance.transform.parent = parent.transform;
		}
		instance.SetActive(true);
		return instance;
	}

	private ObjectPool PoolFor(GameObject prefab)
	{
		ObjectPool pool;
		if (!poolsByPrefab.TryGetValue(prefab, out pool))
		{
			pool = new ObjectPool();
			pool.prefab = prefab;
			poolsByPrefab[prefab] = pool;
		}
		return pool;
	}

	/// <summary>
	/// Returns false when gameObject is not pooled, so the caller destroys it itself.
	/// </summary>
	public bool Destroy(GameObject gameObject)
	{
		PoolObject poolObject = gameObject.GetComponent<PoolObject>();
		ObjectPool pool;
		if (poolObject == null || !poolsByInstance.TryGetValue(poolObject, out pool))
		{
			return false;
		}
		if (!poolObject.IsAvailable)
		{
			ObjectPool.InvokeInterface(gameObject, (iface) => iface.PoolObject_OnDestroy());
			pool.PutAway(poolObject);
		}
		return true;
	}

	/// <summary>
	/// Gives each pooled prefab one instance ahead of use, told PoolObject_Warmup.
	/// </summary>
	public void WarmUpObjectPools(PoolObject[] poolObjects)
	{
		foreach (PoolObject prefab in poolObjects)
		{
			ObjectPool pool = PoolFor(prefab.gameObject);
			if (pool.instances.Count > 0)
			{
				continue;
			}
			PoolObject poolObject = pool.AddInstance();
			poolsByInstance[poolObject] = pool;
			ObjectPool.InvokeInterface(poolObject.gameObject, (iface) => iface.PoolObject_Warmup());
		}
	}

	/// <summary>
	/// Destroys every pooled instance and forgets the pools.
	/// </summary>
	public void ReleaseAllPools()
	{
		foreach (PoolObject poolObject in poolsByInstance.Keys)
		{
			if (poolObject != null)
			{
				UnityEngine.Object.Destroy(poolObject.gameObject);
			}
		}
		poolsByInstance.Clear();
		poolsByPrefab.Clear();
	}
}
