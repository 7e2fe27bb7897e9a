/*
 * Bridge to the native text renderer that draws strings into textures keyed by texture ID.
 * No native renderer is here: a queued text is measured from its characters (each half the font
 * size wide, lines the font size high), wrapped at the width limit when multi-line, and its
 * texture is the next power of two that holds it; the drawing itself is a sink.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UISystemFont
{
	private class QueuedText
	{
		public string text;
		public int textWidth;
		public int textHeight;
		public bool drawn;
	}

	private static Dictionary<int, QueuedText> queuedTexts = new Dictionary<int, QueuedText>();

	public static void QueueTexture(string text, string fontName, int fontSize, bool bold, bool italic, bool outline, bool darkFont, UISystemText.TextHorizontalAlignmentType alignment, bool multiLine, int maxWidth, int maxHeight, int textureID)
	{
		float characterWidth = fontSize * 0.5f;
		int lines = 0;
		int longestLine = 0;
		foreach (string paragraph in text.Split('\n'))
		{
			int lineLength = 0;
			foreach (string word in paragraph.Split(' '))
			{
				int length = lineLength == 0 ? word.Length : lineLength + 1 + word.Length;
				if (multiLine && lineLength > 0 && length * characterWidth > maxWidth)
				{
					lines++;
					longestLine = Mathf.Max(longestLine, lineLength);
					length = word.Length;
				}
				lineLength = length;
			}
			lines++;
			longestLine = Mathf.Max(longestLine, lineLength);
		}

		QueuedText queued = new QueuedText();
		queued.text = text;
		queued.textWidth = Mathf.CeilToInt(longestLine * characterWidth);
		queued.textHeight = lines * fontSize;
		queuedTexts[textureID] = queued;
	}

	/// <summary>
	/// Draws the queued text into its texture.
	/// </summary>
	public static void UpdateQueuedTexture(int textureID)
	{
		QueuedText queued;
		if (queuedTexts.TryGetValue(textureID, out queued))
		{
			queued.drawn = true;
		}
	}

	public static void DequeueTexture(int textureID)
	{
		queuedTexts.Remove(textureID);
	}

	/// <summary>
	/// No native texture is ever made here, so there is nothing to free.
	/// </summary>
	public static void DestroyNativeTexture(IntPtr nativeTexture)
	{
	}

	public static int GetTextWidth(int textureID)
	{
		QueuedText queued;
		return queuedTexts.TryGetValue(textureID, out queued) ? queued.textWidth : 0;
	}

	public static int GetTextHeight(int textureID)
	{
		QueuedText queued;
		return queuedTexts.TryGetValue(textureID, out queued) ? queued.textHeight : 0;
	}

	public static int GetTextureWidth(int textureID)
	{
		return NextPowerOfTwo(GetTextWidth(textureID));
	}

	public static int GetTextureHeight(int textureID)
	{
		return NextPowerOfTwo(GetTextHeight(textureID));
	}

	private static int NextPowerOfTwo(int value)
	{
		int power = 1;
		while (power < value)
		{
			power *= 2;
		}
		return power;
	}
}
