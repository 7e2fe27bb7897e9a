/*
 * Shares UI materials between elements of one batching group and colour, counting their users.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMaterialManager : MonoSingletonAuto<UIMaterialManager>
{
	/// <summary>
	/// One shared material: made from a shader or from a source material, for a batching group and
	/// a colour, with the number of elements using it.
	/// </summary>
	private class SharedMaterial
	{
		public Shader shader;
		public Material source;
		public int batchingGroup;
		public Color colour;
		public Material material;
		public int users;
	}

	private List<SharedMaterial> sharedMaterials = new List<SharedMaterial>();

	/// <summary>
	/// Group 0 (the default) is no group: its elements make their own materials.
	/// </summary>
	public static bool ShouldBatch(int batchingGroup)
	{
		return batchingGroup > 0;
	}

	public static Material RetainSharedMaterial(Shader shader, int batchingGroup, Color colour)
	{
		return Instance.Retain(shader, null, batchingGroup, colour);
	}

	public static Material RetainSharedMaterial(Material material, int batchingGroup, Color colour)
	{
		return Instance.Retain(null, material, batchingGroup, colour);
	}

	/// <summary>
	/// One user less; the last one removes the material, and destroys it when asked.
	/// </summary>
	public void ReleaseSharedMaterial(Material material, bool destroyIfUnused)
	{
		SharedMaterial shared = sharedMaterials.Find(x => x.material == material);
		if (shared != null && --shared.users <= 0)
		{
			sharedMaterials.Remove(shared);
			if (destroyIfUnused)
			{
				Destroy(material);
			}
		}
	}

	/// <summary>
	/// The shared material of the same source and group in the new colour, in place of the given
	/// one (released). A material that is not shared is kept.
	/// </summary>
	public Material ModifySharedMaterial(Material material, int batchingGroup, Color colour)
	{
		SharedMaterial shared = sharedMaterials.Find(x => x.material == material);
		if (shared == null || (shared.batchingGroup == batchingGroup && shared.colour == colour))
		{
			return material;
		}

		Material modified = Retain(shared.shader, shared.source, batchingGroup, colour);
		ReleaseSharedMaterial(material, true);
		return modified;
	}

	private Material Retain(Shader shader, Material source, int batchingGroup, Color colour)
	{
		SharedMaterial shared = sharedMaterials.Find(x => x.shader == shader && x.source == source && x.batchingGroup == batchingGroup && x.colour == colour);
		if (shared == null)
		{
			shared = new SharedMaterial();
			shared.shader = shader;
			shared.source = source;
			shared.batchingGroup = batchingGroup;
			shared.colour = colour;
			shared.material = source != null ? new Material(source) : new Material(shader);
			shared.material.color = colour;
			sharedMaterials.Add(shared);
		}
		shared.users++;
		return shared.material;
	}
}
