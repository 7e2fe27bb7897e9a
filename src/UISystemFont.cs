/*
 * Bridge to the native text renderer that draws strings into textures keyed by texture ID.
 */
using System;

public static class UISystemFont
{
	public static void QueueTexture(string text, string fontName, int fontSize, bool bold, bool italic, bool outline, bool darkFont, UISystemText.TextHorizontalAlignmentType alignment, bool multiLine, int maxWidth, int maxHeight, int textureID)
	{
		throw new NotImplementedException();
	}

	public static void UpdateQueuedTexture(int textureID)
	{
		throw new NotImplementedException();
	}

	public static void DequeueTexture(int textureID)
	{
		throw new NotImplementedException();
	}

	public static void DestroyNativeTexture(IntPtr nativeTexture)
	{
		throw new NotImplementedException();
	}

	public static int GetTextWidth(int textureID)
	{
		throw new NotImplementedException();
	}

	public static int GetTextHeight(int textureID)
	{
		throw new NotImplementedException();
	}

	public static int GetTextureWidth(int textureID)
	{
		throw new NotImplementedException();
	}

	public static int GetTextureHeight(int textureID)
	{
		throw new NotImplementedException();
	}
}
