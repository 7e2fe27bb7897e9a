using System;
using System.Collections.Generic;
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

	private static Dictionary<PartitionID, GameObject> partitions = new Dictionary<PartitionID, GameObject>();

	public static void AddToPartition(Transform transform, PartitionID partition)
	{
		transform.parent = GetPartition(partition).transform;
	}

	public static void AddToPartition(GameObject gameObject, PartitionID partition)
	{
		AddToPartition(gameObject.transform, partition);
	}

	/// <summary>
	/// The root object of a partition, made under the SceneManager on first use.
	/// </summary>
	public static GameObject GetPartition(PartitionID partition)
	{
		GameObject root;
		if (!partitions.TryGetValue(partition, out root) || root == null)
		{
			root = new GameObject("[Partition] " + partition);
			root.transform.parent = Instance.transform;
			partitions[partition] = root;
		}
		return root;
	}

	public static GameObject FindInPartition(PartitionID partition, string name)
	{
		Transform found = GetPartition(partition).transform.Find(name);
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// Destroys what the partitions hold, except the persistent partitions of the project.
	/// </summary>
	public static void FlushPartitions()
	{
		PartitionID[] persistent = ProjectGlobals.PersistentPartitions();
		foreach (KeyValuePair<PartitionID, GameObject> kv in partitions)
		{
			if (kv.Value == null || Array.IndexOf(persistent, kv.Key) >= 0)
			{
				continue;
			}
			foreach (Transform child in kv.Value.transform)
			{
				Destroy(child.gameObject);
			}
		}
	}
}
