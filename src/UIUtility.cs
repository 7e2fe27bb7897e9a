/*
 * Helpers of the UI: scaling definition units to pixels and the screen rectangle of an element.
 */
using System;
using UnityEngine;

public static class UIUtility
{
	/// <summary>
	/// Definition units to pixels: the value times UIManager.DefinitionScalar.
	/// </summary>
	public static float AdjustForDefinition(float value)
	{
		return value * UIManager.DefinitionScalar;
	}

	public static int AdjustForDefinition(int value)
	{
		return (int)(value * UIManager.DefinitionScalar);
	}

	public static Size AdjustForDefinition(Size size)
	{
		return new Size(AdjustForDefinition(size.width), AdjustForDefinition(size.height));
	}

	public static RectOffset AdjustForDefinition(RectOffset rectOffset)
	{
		return new RectOffset(AdjustForDefinition(rectOffset.left), AdjustForDefinition(rectOffset.right), AdjustForDefinition(rectOffset.top), AdjustForDefinition(rectOffset.bottom));
	}

	public static Rect CalculateRenderRect(UIElement element)
	{
		throw new NotImplementedException();
	}
}
