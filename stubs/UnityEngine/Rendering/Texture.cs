// Part of the stand-in for the Unity engine: textures. There is no GPU: a Texture2D keeps its size
// and its pixels in memory, render textures hold nothing drawn, and native texture ids are 0 (none).
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;
		public FilterMode filterMode = FilterMode.Bilinear;

		public int width { get; internal set; }
		public int height { get; internal set; }

		/// <summary>0: no GPU texture exists in the stand-in.</summary>
		public int GetNativeTextureID()
		{
			return 0;
		}
	}

	public sealed class Texture2D : Texture
	{
		private Color[] pixels;

		public TextureFormat format { get; private set; }

		internal Texture2D() : this(1, 1)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		private void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; ++row)
			{
				Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, pixels, pixels.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int row = 0; row < blockHeight; ++row)
			{
				Array.Copy(colors, row * blockWidth, pixels, (y + row) * width + x, blockWidth);
			}
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		/// <summary>Copies from the active render texture, which holds nothing drawn: the pixels stay as they are.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		/// <summary>Takes the size of PNG or JPEG data; the image is not decoded, so the pixels are blank.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadImageSize(data, out w, out h))
			{
				return false;
			}
			Resize(w, h);
			return true;
		}

		private static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24)
			{
				return false;
			}
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d[0] != 0xFF || d[1] != 0xD8)
			{
				return false;
			}
			// JPEG: walk the segments to the first start-of-frame marker (C0..CF except C4, C8, CC).
			int i = 2;
			while (i + 9 < d.Length && d[i] == 0xFF)
			{
				int marker = d[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return true;
				}
				i += 2 + ((d[i + 2] << 8) | d[i + 3]);
			}
			return false;
		}

		public void UpdateExternalTexture(IntPtr nativeTex)
		{
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			Object.Destroy(temp);
		}
	}

	public sealed class Sprite : Object
	{
	}
}
