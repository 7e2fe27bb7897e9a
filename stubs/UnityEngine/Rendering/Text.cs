// Part of the stand-in for the Unity engine: fonts and text meshes. No glyphs are rasterised: a font
// has a blank material and texture and no character metrics, so text measures as zero.
using System;

namespace UnityEngine
{
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	public sealed class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		public Material material;
		public CharacterInfo[] characterInfo = new CharacterInfo[0];

		public FontTextureRebuildCallback textureRebuildCallback { get; set; }

		public Font()
		{
			material = new Material((Shader)null);
			material.mainTexture = new Texture2D(1, 1, TextureFormat.Alpha8, false);
		}

		public Font(string name) : this()
		{
			this.name = name;
		}

		/// <summary>Nothing is rasterised, so the font texture never changes.</summary>
		public void RequestCharactersInTexture(string characters, int size)
		{
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; }
	}
}
