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

	/// <summary>
	/// The element's rectangle on the screen through its root's camera: x and y are the top-left
	/// corner measured from the screen's top-left, width the width, and height the screen-space
	/// (y up) difference from the top to the bottom edge, so negative.
	/// </summary>
	public static Rect CalculateRenderRect(UIElement element)
	{
		Camera camera = element.Root != null && element.Root.CameraUI != null ? element.Root.CameraUI : Camera.main;
		Rect rect = element.LocalRect();
		Vector3 topLeft = element.transform.TransformPoint(new Vector3(rect.xMin, rect.yMax, 0f));
		Vector3 bottomRight = element.transform.TransformPoint(new Vector3(rect.xMax, rect.yMin, 0f));
		if (camera != null)
		{
			topLeft = camera.WorldToScreenPoint(topLeft);
			bottomRight = camera.WorldToScreenPoint(bottomRight);
		}
		return new Rect(topLeft.x, Screen.height - topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
	}
}
