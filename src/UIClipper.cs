/*
 * Clips UI quads against the clip polygon of the clipping stack.
 */
using System;
using UnityEngine;

public static class UIClipper
{
	public enum ClipStatus
	{
		None,
		Partial,
		Total
	}

	public static void ClipVertices(Vector2[] vertices, Vector2[] uvs, Vector2[] clipPolygon, out Vector3[] clippedVertices, out Vector2[] clippedUVs, out int[] clippedTriangles, bool reverseWinding, bool flipped)
	{
		throw new NotImplementedException();
	}

	public static Vector2[] ConvertClipPolygonToClipSpace(UIElement element, Vector2[] clipPolygon)
	{
		throw new NotImplementedException();
	}
}
