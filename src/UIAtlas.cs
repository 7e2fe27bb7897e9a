/*
 * Sprite atlas: named sprites with their UVs, borders and inner margins, and the material that
 * shows them.
 */
using System;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public class SpriteInfo
	{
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

	public int GetSpriteIndex(string spriteName)
	{
		throw new NotImplementedException();
	}

	public SpriteInfo GetNamedSpriteInfo(string spriteName)
	{
		throw new NotImplementedException();
	}

	public SpriteUVs GetNamedSpriteUVs(string spriteName)
	{
		throw new NotImplementedException();
	}

	public RectOffset GetBorderSizeInPixels(SpriteInfo spriteInfo, SpriteUVs spriteUVs)
	{
		throw new NotImplementedException();
	}

	public RectOffset GetInnerMarginSizeInPixels(SpriteInfo spriteInfo, SpriteUVs spriteUVs)
	{
		throw new NotImplementedException();
	}

	public Material GetActiveMaterial(bool load)
	{
		throw new NotImplementedException();
	}

	public void ForceLoadMaterial()
	{
		throw new NotImplementedException();
	}

	public void ForceUnloadMaterial()
	{
		throw new NotImplementedException();
	}
}
