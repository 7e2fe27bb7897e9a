/*
 * Shares UI materials between elements of one batching group and colour, counting their users.
 */
using System;
using UnityEngine;

public class UIMaterialManager : MonoSingletonAuto<UIMaterialManager>
{
	public static bool ShouldBatch(int batchingGroup)
	{
		throw new NotImplementedException();
	}

	public static Material RetainSharedMaterial(Shader shader, int batchingGroup, Color colour)
	{
		throw new NotImplementedException();
	}

	public static Material RetainSharedMaterial(Material material, int batchingGroup, Color colour)
	{
		throw new NotImplementedException();
	}

	public void ReleaseSharedMaterial(Material material, bool destroyIfUnused)
	{
		throw new NotImplementedException();
	}

	public Material ModifySharedMaterial(Material material, int batchingGroup, Color colour)
	{
		throw new NotImplementedException();
	}
}
