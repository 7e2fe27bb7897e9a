using System;
using UnityEngine;

/// <summary>
/// Keeps the objects of a running scene in partitions (one root per PartitionID) and owns the
/// object pools.
/// </summary>
public class SceneManager : MonoSingletonAuto<SceneManager>
{
	private static ObjectPoolManager objectPools = new ObjectPoolManager();

	public bool debugForce512Scenes;

	public static ObjectPoolManager ObjectPools
	{
		get { return objectPools; }
	}

	public static void AddToPartition(Transform transform, PartitionID partition)
	{
		throw new NotImplementedException();
	}

	public static void AddToPartition(GameObject gameObject, PartitionID partition)
	{
		throw new NotImplementedException();
	}

	public static GameObject GetPartition(PartitionID partition)
	{
		throw new NotImplementedException();
	}

	public static GameObject FindInPartition(PartitionID partition, string name)
	{
		throw new NotImplementedException();
	}

	public static void FlushPartitions()
	{
		throw new NotImplementedException();
	}
}
