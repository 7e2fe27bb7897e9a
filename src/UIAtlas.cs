/*
 * Sprite atlas: named sprites with their UVs, borders and inner margins, and the material that
 * shows them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	/// <summary>
	/// A sprite of the atlas: its name, its rectangle in the texture (pixels from the top-left),
	/// its nine-slice border and the inner margin its content keeps.
	/// </summary>
	[Serializable]
	public class SpriteInfo
	{
		public string name = string.Empty;
		public Rect rect;
		public RectOffset border = new RectOffset();
		public RectOffset innerMargin = new RectOffset();
	}

	public class SpriteUVs
	{
		public float left;
		public float top;
		public float right;
		public float bottom;
		public float width;
		public float height;
	}

	[SerializeField]
	protected List<SpriteInfo> sprites = new List<SpriteInfo>();
	[SerializeField]
	protected int textureWidth = 1;
	[SerializeField]
	protected int textureHeight = 1;
	[SerializeField]
	protected Material material;
	[SerializeField]
	protected string materialResource = string.Empty;

	private Material activeMaterial;

	public int GetSpriteIndex(string spriteName)
	{
		return sprites.FindIndex(x => x.name == spriteName);
	}

	public SpriteInfo GetNamedSpriteInfo(string spriteName)
	{
		int index = GetSpriteIndex(spriteName);
		return index >= 0 ? sprites[index] : null;
	}

	/// <summary>
	/// The sprite's rectangle as fractions of the texture (top measured from the texture's top),
	/// or null for a name the atlas does not hold.
	/// </summary>
	public SpriteUVs GetNamedSpriteUVs(string spriteName)
	{
		SpriteInfo spriteInfo = GetNamedSpriteInfo(spriteName);
		if (spriteInfo == null)
		{
			return null;
		}

		SpriteUVs spriteUVs = new SpriteUVs();
		spriteUVs.left = spriteInfo.rect.x / textureWidth;
		spriteUVs.top = spriteInfo.rect.y / textureHeight;
		spriteUVs.width = spriteInfo.rect.width / textureWidth;
		spriteUVs.height = spriteInfo.rect.height / textureHeight;
		spriteUVs.right = spriteUVs.left + spriteUVs.width;
		spriteUVs.bottom = spriteUVs.top + spriteUVs.height;
		return spriteUVs;
	}

	public RectOffset GetBorderSizeInPixels(SpriteInfo spriteInfo, SpriteUVs spriteUVs)
	{
		return new RectOffset(spriteInfo.border.left, spriteInfo.border.right, spriteInfo.border.top, spriteInfo.border.bottom);
	}

	public RectOffset GetInnerMarginSizeInPixels(SpriteInfo spriteInfo, SpriteUVs spriteUVs)
	{
		return new RectOffset(spriteInfo.innerMargin.left, spriteInfo.innerMargin.right, spriteInfo.innerMargin.top, spriteInfo.innerMargin.bottom);
	}

	/// <summary>
	/// The loaded material, loading it first when asked.
	/// </summary>
	public Material GetActiveMaterial(bool load)
	{
		if (activeMaterial == null && load)
		{
			ForceLoadMaterial();
		}
		return activeMaterial;
	}

	/// <summary>
	/// The atlas's material, else the one its resource names.
	/// </summary>
	public void ForceLoadMaterial()
	{
		activeMaterial = material != null ? material : Resources.Load(materialResource, typeof(Material)) as Material;
	}

	public void ForceUnloadMaterial()
	{
		activeMaterial = null;
	}
}
