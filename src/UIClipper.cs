/*
 * Clips UI quads against the clip polygon of the clipping stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UIClipper
{
	public enum ClipStatus
	{
		None,
		Partial,
		Total
	}

	/// <summary>
	/// Clips the quad (corners in order, with their UVs) against the convex clip polygon
	/// (Sutherland-Hodgman), interpolating the UVs, and fans the result into triangles, clockwise
	/// unless reverseWinding. The UVs already follow a flipped character, so flipped changes
	/// nothing here. Nothing left gives null arrays.
	/// </summary>
	public static void ClipVertices(Vector2[] vertices, Vector2[] uvs, Vector2[] clipPolygon, out Vector3[] clippedVertices, out Vector2[] clippedUVs, out int[] clippedTriangles, bool reverseWinding, bool flipped)
	{
		List<Vector2> points = new List<Vector2>(vertices);
		List<Vector2> coords = new List<Vector2>(uvs);
		float orientation = SignedArea(clipPolygon);

		for (int e = 0; e < clipPolygon.Length && points.Count > 0; e++)
		{
			Vector2 a = clipPolygon[e];
			Vector2 b = clipPolygon[(e + 1) % clipPolygon.Length];
			List<Vector2> inPoints = points;
			List<Vector2> inCoords = coords;
			points = new List<Vector2>();
			coords = new List<Vector2>();

			for (int i = 0; i < inPoints.Count; i++)
			{
				int j = (i + 1) % inPoints.Count;
				float di = Side(a, b, inPoints[i]) * orientation;
				float dj = Side(a, b, inPoints[j]) * orientation;
				if (di >= 0f)
				{
					points.Add(inPoints[i]);
					coords.Add(inCoords[i]);
				}
				if ((di >= 0f) != (dj >= 0f))
				{
					float t = di / (di - dj);
					points.Add(Vector2.Lerp(inPoints[i], inPoints[j], t));
					coords.Add(Vector2.Lerp(inCoords[i], inCoords[j], t));
				}
			}
		}

		if (points.Count < 3)
		{
			clippedVertices = null;
			clippedUVs = null;
			clippedTriangles = null;
			return;
		}

		clippedVertices = new Vector3[points.Count];
		for (int i = 0; i < points.Count; i++)
		{
			clippedVertices[i] = new Vector3(points[i].x, points[i].y, 0f);
		}
		clippedUVs = coords.ToArray();
		clippedTriangles = new int[(points.Count - 2) * 3];
		for (int i = 1; i < points.Count - 1; i++)
		{
			int t = (i - 1) * 3;
			clippedTriangles[t] = 0;
			clippedTriangles[t + 1] = reverseWinding ? i : i + 1;
			clippedTriangles[t + 2] = reverseWinding ? i + 1 : i;
		}
	}

	/// <summary>
	/// The clip polygon (world space, as on the clipping stack) in the element's own space.
	/// </summary>
	public static Vector2[] ConvertClipPolygonToClipSpace(UIElement element, Vector2[] clipPolygon)
	{
		Vector2[] local = new Vector2[clipPolygon.Length];
		for (int i = 0; i < clipPolygon.Length; i++)
		{
			Vector3 p = element.transform.InverseTransformPoint(new Vector3(clipPolygon[i].x, clipPolygon[i].y, element.transform.position.z));
			local[i] = new Vector2(p.x, p.y);
		}
		return local;
	}

	/// <summary>
	/// None when the element's rectangle is inside the clip polygon on top of the clipping stack
	/// (or the stack is empty), Total when it is wholly outside, else Partial.
	/// </summary>
	public static ClipStatus GetClipStatus(UIElement element)
	{
		Vector2[] clipPolygon = UIManager.GetClipPolygon();
		if (clipPolygon == null)
		{
			return ClipStatus.None;
		}

		Rect rect = element.LocalRect();
		Vector2[] corners = { new Vector2(rect.xMin, rect.yMin), new Vector2(rect.xMax, rect.yMin), new Vector2(rect.xMax, rect.yMax), new Vector2(rect.xMin, rect.yMax) };
		Vector2[] polygon = ConvertClipPolygonToClipSpace(element, clipPolygon);
		float orientation = SignedArea(polygon);
		int inside = 0;
		foreach (Vector2 corner in corners)
		{
			bool isInside = true;
			for (int e = 0; e < polygon.Length; e++)
			{
				isInside &= Side(polygon[e], polygon[(e + 1) % polygon.Length], corner) * orientation >= 0f;
			}
			inside += isInside ? 1 : 0;
		}
		if (inside == corners.Length)
		{
			return ClipStatus.None;
		}

		Vector3[] clipped;
		Vector2[] uvs;
		int[] triangles;
		ClipVertices(corners, corners, polygon, out clipped, out uvs, out triangles, false, false);
		return clipped == null ? ClipStatus.Total : ClipStatus.Partial;
	}

	private static float Side(Vector2 a, Vector2 b, Vector2 p)
	{
		return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
	}

	private static float SignedArea(Vector2[] polygon)
	{
		float area = 0f;
		for (int i = 0; i < polygon.Length; i++)
		{
			Vector2 a = polygon[i];
			Vector2 b = polygon[(i + 1) % polygon.Length];
			area += a.x * b.y - b.x * a.y;
		}
		return area >= 0f ? 1f : -1f;
	}
}
