/*
 * Flattens a stack of texture layers into one new texture. Composite copies the first layer that
 * has a texture into a fresh Texture2D of the same size. It then blends every layer with a
 * texture, including that first one, onto the copy in list order through CombineTextureLayers.
 * Each layer is cropped to the output by its pixel offset, tinted, shifted in HSV, combined with
 * the pixels beneath by its blend mode, and mixed in by alpha times opacity. A failed pixel read
 * sets the layer's errorReadWrite flag.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public sealed class TextureComposite
{
	public List<TextureLayer>
		textureLayers = new List<TextureLayer>();
	public string
		targetMaterial = string.Empty;
	public string
		targetTexture = string.Empty;
	public bool
		layerFoldoutState = true,
		targetFoldoutState = true;
	public float
		updateAllPreviewsTime;
}

public sealed class TextureCompositer : MonoBehaviour
{
	public List<TextureComposite>
		textureComposites = new List<TextureComposite>();

	public Texture2D Composite(TextureComposite composite)
	{
		Texture2D output = null;
		if(composite != null && composite.textureLayers.Count > 0)
		{
			for(int i = 0; i < composite.textureLayers.Count; i++)
			{
				// The first layer with a texture fixes the output size; larger or offset layers
				// after it are cropped to it.
				if(output == null)
				{
					Texture2D texture = composite.textureLayers[i].texture;
					if(texture)
					{
						try
						{
							// If reading the pixels throws after this line, output stays set with
							// its initial contents and blending continues on it.
							output = new Texture2D(texture.width, texture.height);
							if(output)
							{
								output.SetPixels(texture.GetPixels());
								output.Apply();
							}
						}
						catch
						{
						}
					}
				}

				// The first layer is also blended onto its own copy, so its tint, HSV shift and
				// opacity still take effect.
				if(output && composite.textureLayers[i].texture)
					CombineTextureLayers(composite.textureLayers[i], output, output);
			}
		}
		return output;
	}

	/// <summary>
	/// Composite passes the same texture as source and target. Each row is read before that row is
	/// written, so blending sees the pixels from before this layer.
	/// </summary>
	public void CombineTextureLayers(TextureLayer textureLayer, Texture2D sourceTexture, Texture2D targetTexture)
	{
		int layerOffsetX = 0;
		int layerOffsetY = 0;

		int virtualWidth = textureLayer.texture.width;
		int virtualHeight = textureLayer.texture.height;

		// Crop X to visible area before copying pixels
		if((int)textureLayer.offset.x < 0)
		{
			// Example: offset.x -10 with a layer 100 wide reads from layer column 10, copies 90
			// columns, and writes from target column 0.
			layerOffsetX = -(int)textureLayer.offset.x;
			virtualWidth += (int)textureLayer.offset.x;
		}
		else if((int)textureLayer.offset.x + virtualWidth > sourceTexture.width)
		{
			// Example: offset.x 60, width 100, target 128 gives 100 - (160 - 128) = 68 columns.
			virtualWidth = Mathf.Max(0, virtualWidth - (((int)textureLayer.offset.x + virtualWidth) - sourceTexture.width));
		}

		// Crop Y to visible area before copying pixels
		if((int)textureLayer.offset.y < 0)
		{
			layerOffsetY = -(int)textureLayer.offset.y;
			virtualHeight += (int)textureLayer.offset.y;
		}
		else if((int)textureLayer.offset.y + virtualHeight > sourceTexture.height)
		{
			virtualHeight = Mathf.Max(0, virtualHeight - (((int)textureLayer.offset.y + virtualHeight) - sourceTexture.height));
		}

		// Skip layers that lie entirely out of bounds
		if(virtualWidth > 0 &&
		   virtualHeight > 0 &&
		   Mathf.Max(0, (int)textureLayer.offset.x) < sourceTexture.width &&
		   Mathf.Max(0, (int)textureLayer.offset.y) < sourceTexture.height)
		{
			// Crop to inside target area
			virtualWidth = Mathf.Min(virtualWidth, sourceTexture.width - Mathf.Max(0, (int)textureLayer.offset.x));
			// This also catches a negative offset with an oversized layer. Example: offset.x -10
			// with width 300 gives 290, which is cut to 128.
			virtualHeight = Mathf.Min(virtualHeight, sourceTexture.height - Mathf.Max(0, (int)textureLayer.offset.y));

			// One row buffer is reused for every row written.
			Color[] blend = new Color[virtualWidth];
			Color downColour = Color.white;
			ColourHSV buf = new ColourHSV();
			TextureLayer.BlendMode blendMode = textureLayer.blendMode;
			// Alpha 1 keeps the source alpha when the tint multiplies a pixel.
			Color colourBlend = new Color(textureLayer.red, textureLayer.green, textureLayer.blue, 1.0f);

			for(int y = 0; y < virtualHeight; y++)
			{
				Color[] upColours = sourceTexture.GetPixels(Mathf.Max(0, (int)textureLayer.offset.x), Mathf.Max(0, (int)textureLayer.offset.y) + y, virtualWidth, 1);

				try
				{
					Color[] srcColours = textureLayer.texture.GetPixels(layerOffsetX, layerOffsetY + y, virtualWidth, 1);

					for(int x = 0; x < virtualWidth; x++)
					{
						// Mix weight taken before tinting. Example: pixel alpha 0.5 with opacity
						// 0.5 gives 0.25.
						float alpha = srcColours[x].a * textureLayer.opacity;
						// Channels are multiplied by the tint, then the hue, saturation and value
						// offsets are added before converting back.
						buf.FromColour(srcColours[x] * colourBlend);
						buf.h += textureLayer.hue;
						buf.s += textureLayer.saturation;
						buf.v += textureLayer.value;
						buf.ToColour(out downColour);

						switch(blendMode)
						{
						// Normal keeps the adjusted layer colour; the Lerp below does the mixing.
						case TextureLayer.BlendMode.Normal:
							break;
						case TextureLayer.BlendMode.Additive:
							downColour.r = Mathf.Clamp(upColours[x].r + downColour.r, 0.0f, 1.0f);
							downColour.g = Mathf.Clamp(upColours[x].g + downColour.g, 0.0f, 1.0f);
							downColour.b = Mathf.Clamp(upColours[x].b + downColour.b, 0.0f, 1.0f);
							break;
						case TextureLayer.BlendMode.Subtractive:
							downColour.r = Mathf.Clamp(upColours[x].r - downColour.r, 0.0f, 1.0f);
							downColour.g = Mathf.Clamp(upColours[x].g - downColour.g, 0.0f, 1.0f);
							downColour.b = Mathf.Clamp(upColours[x].b - downColour.b, 0.0f, 1.0f);
							break;
						case TextureLayer.BlendMode.Multiply:
							downColour.r = Mathf.Clamp(upColours[x].r * downColour.r, 0.0f, 1.0f);
							downColour.g = Mathf.Clamp(upColours[x].g * downColour.g, 0.0f, 1.0f);
							downColour.b = Mathf.Clamp(upColours[x].b * downColour.b, 0.0f, 1.0f);
							break;
						case TextureLayer.BlendMode.Screen:
							downColour.r = Mathf.Clamp(1.0f - (1.0f - upColours[x].r) * (1.0f - downColour.r), 0.0f, 1.0f);
							downColour.g = Mathf.Clamp(1.0f - (1.0f - upColours[x].g) * (1.0f - downColour.g), 0.0f, 1.0f);
							downColour.b = Mathf.Clamp(1.0f - (1.0f - upColours[x].b) * (1.0f - downColour.b), 0.0f, 1.0f);
							break;
						case TextureLayer.BlendMode.Overlay:
							// Example: beneath 0.25 and layer 0.5 gives 2 * 0.25 * 0.5 = 0.25;
							// beneath 0.75 and layer 0.5 gives 1 - 2 * 0.25 * 0.5 = 0.75.
							if(upColours[x].r < 0.5f)
								downColour.r = Mathf.Clamp(2.0f * upColours[x].r * downColour.r, 0.0f, 1.0f);
							else
								downColour.r = Mathf.Clamp(1.0f - 2.0f * (1.0f - upColours[x].r) * (1.0f - downColour.r), 0.0f, 1.0f);

							if(upColours[x].g < 0.5f)
								downColour.g = Mathf.Clamp(2.0f * upColours[x].g * downColour.g, 0.0f, 1.0f);
							else
								downColour.g = Mathf.Clamp(1.0f - 2.0f * (1.0f - upColours[x].g) * (1.0f - downColour.g), 0.0f, 1.0f);

							if(upColours[x].b < 0.5f)
								downColour.b = Mathf.Clamp(2.0f * upColours[x].b * downColour.b, 0.0f, 1.0f);
							else
								downColour.b = Mathf.Clamp(1.0f - 2.0f * (1.0f - upColours[x].b) * (1.0f - downColour.b), 0.0f, 1.0f);
							break;
						case TextureLayer.BlendMode.SoftLight:
							// Example: beneath 0.25 and layer 0.75 gives 0.375 + 0.0625 * (1 -
							// 1.5) = 0.34375.
							if(upColours[x].r < 0.5f)
								downColour.r = Mathf.Clamp(2.0f * upColours[x].r * downColour.r + upColours[x].r * upColours[x].r * (1.0f - 2.0f * downColour.r), 0.0f, 1.0f);
							else
								downColour.r = Mathf.Clamp(2.0f * upColours[x].r * (1.0f - downColour.r) + Mathf.Sqrt(upColours[x].r) * (2.0f * downColour.r - 1.0f), 0.0f, 1.0f);
							
							if(upColours[x].g < 0.5f)
								downColour.g = Mathf.Clamp(2.0f * upColours[x].g * downColour.g + upColours[x].g * upColours[x].g * (1.0f - 2.0f * downColour.g), 0.0f, 1.0f);
							else
								downColour.g = Mathf.Clamp(2.0f * upColours[x].g * (1.0f - downColour.g) + Mathf.Sqrt(upColours[x].g) * (2.0f * downColour.g - 1.0f), 0.0f, 1.0f);
							
							if(upColours[x].b < 0.5f)
								downColour.b = Mathf.Clamp(2.0f * upColours[x].b * downColour.b + upColours[x].b * upColours[x].b * (1.0f - 2.0f * downColour.b), 0.0f, 1.0f);
							else
								downColour.b = Mathf.Clamp(2.0f * upColours[x].b * (1.0f - downColour.b) + Mathf.Sqrt(upColours[x].b) * (2.0f * downColour.b - 1.0f), 0.0f, 1.0f);
							break;
						}

						// Alpha 0 keeps the pixel beneath, and alpha 1 takes the blended colour,
						// alpha channel included.
						blend[x] = Color.Lerp(upColours[x], downColour, alpha);
					}

					targetTexture.SetPixels(Mathf.Max(0, (int)textureLayer.offset.x), Mathf.Max(0, (int)textureLayer.offset.y) + y, virtualWidth, 1, blend);

					// Cleared after each row that succeeds, so a layer that reads cleanly loses an
					// earlier error flag.
					textureLayer.errorReadWrite = false;
				}
				catch(System.Exception)
				{
					// Any exception, such as from a texture that cannot be read, copies the whole
					// source into the target and returns early, skipping the Apply at the end.
					targetTexture.SetPixels(sourceTexture.GetPixels());
					textureLayer.errorReadWrite = true;
					return;
				}
			}
		}
		// Also runs when the layer lies fully outside the target and nothing was written.
		targetTexture.Apply();
	}
}

[System.Serializable]
public sealed class TextureLayer
{
	public enum BlendMode
	{
		Normal,
		Additive,
		Subtractive,
		Multiply,
		Screen,
		Overlay,
		SoftLight
	}

	public Texture2D
		texture;
	public Texture2D
		compoundTexture;
	public Vector2
		offset = Vector2.zero;
	public BlendMode
		blendMode = BlendMode.Normal;
	public float
		opacity = 1.0f;

	public float
		red = 1.0f,
		green = 1.0f,
		blue = 1.0f;

	public float
		hue = 0.0f,
		saturation = 0.0f,
		value = 0.0f;

	/// <summary>
	/// Set and cleared by CombineTextureLayers as rows are read.
	/// </summary>
	public bool
		errorReadWrite;
}
