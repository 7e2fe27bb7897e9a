/*
 * Builds the mesh of a UIBorder (solid, material or nine-slice) from its settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBorderDrawer
{
	/// <summary>
	/// Inputs for one border: the border widths are measured in the same units as outer, and atlas
	/// and atlasSprite are used only by the nine-slice type.
	/// </summary>
	public class DataIN
	{
		public UIAtlas atlas;
		public string atlasSprite;
		public RectOffset border;
		public Color colour;
		public bool fill;
		public bool generateUV2;
		public Material material;
		public Rect outer;
		public UIBorder.BorderType type;
	}

	/// <summary>
	/// Parallel output lists: each vertex adds one entry to vertices, colours and UVs (and UV2s
	/// when asked). BuildMesh only appends, so triangle indices are offset by the vertex count
	/// already present.
	/// </summary>
	public class DataOUT
	{
		public List<Vector3> meshVertices = new List<Vector3>();
		public List<Color> meshColours = new List<Color>();
		public List<Vector2> meshUVs = new List<Vector2>();
		public List<Vector2> meshUV2s = new List<Vector2>();
		public List<int> meshTriangles = new List<int>();
	}

	/// <summary>
	/// Quads of the border in its own space (dataIN.outer, y up): a solid border is the whole
	/// rectangle when filled, else the four strips of the border widths; a material border is the
	/// rectangle over the whole texture; a nine-slice border is the nine cells of the atlas sprite
	/// (the centre only when filled). Each quad is clipped when the clip status asks for it.
	/// </summary>
	public void BuildMesh(UIBorder border, UIClipper.ClipStatus clipStatus, DataIN dataIN, ref DataOUT dataOUT)
	{
		// Wholly clipped: dataOUT is left unchanged.
		if (clipStatus == UIClipper.ClipStatus.Total)
		{
			return;
		}

		Rect outer = dataIN.outer;
		// Cut lines across the rectangle, from left to right and bottom to top. For example, x
		// from 0 to 100 with left and right borders of 10 gives 0, 10, 90, 100.
		float[] xs = { outer.xMin, outer.xMin + dataIN.border.left, outer.xMax - dataIN.border.right, outer.xMax };
		float[] ys = { outer.yMin, outer.yMin + dataIN.border.bottom, outer.yMax - dataIN.border.top, outer.yMax };
		float[] us = { 0f, 0f, 1f, 1f };
		float[] vs = { 0f, 0f, 1f, 1f };
		// Only a partial clip needs the polygon; a null polygon makes AddQuad emit plain quads.
		Vector2[] clipPolygon = clipStatus == UIClipper.ClipStatus.Partial ? UIClipper.ConvertClipPolygonToClipSpace(border, UIManager.GetClipPolygon()) : null;

		switch (dataIN.type)
		{
		case UIBorder.BorderType.Solid:
			if (dataIN.fill)
			{
				AddQuad(dataIN, dataOUT, clipPolygon, xs[0], ys[0], xs[3], ys[3], 0f, 0f, 1f, 1f);
			}
			else
			{
				// The top and bottom strips run the full width, and the side strips only span
				// between them, so the corners are not covered twice.
				AddQuad(dataIN, dataOUT, clipPolygon, xs[0], ys[2], xs[3], ys[3], 0f, 0f, 1f, 1f);
				AddQuad(dataIN, dataOUT, clipPolygon, xs[0], ys[0], xs[3], ys[1], 0f, 0f, 1f, 1f);
				AddQuad(dataIN, dataOUT, clipPolygon, xs[0], ys[1], xs[1], ys[2], 0f, 0f, 1f, 1f);
				AddQuad(dataIN, dataOUT, clipPolygon, xs[2], ys[1], xs[3], ys[2], 0f, 0f, 1f, 1f);
			}
			break;

		case UIBorder.BorderType.Material:
			AddQuad(dataIN, dataOUT, clipPolygon, xs[0], ys[0], xs[3], ys[3], 0f, 0f, 1f, 1f);
			break;

		case UIBorder.BorderType.NineSlice:
			UIAtlas.SpriteInfo spriteInfo = dataIN.atlas != null ? dataIN.atlas.GetNamedSpriteInfo(dataIN.atlasSprite) : null;
			if (spriteInfo == null)
			{
				break;
			}
			UIAtlas.SpriteUVs spriteUVs = dataIN.atlas.GetNamedSpriteUVs(dataIN.atlasSprite);
			RectOffset spriteBorder = dataIN.atlas.GetBorderSizeInPixels(spriteInfo, spriteUVs);
			// UV per sprite pixel; a zero-sized sprite gives 0 rather than dividing by zero.
			float uPerPixel = spriteInfo.rect.width > 0f ? spriteUVs.width / spriteInfo.rect.width : 0f;
			float vPerPixel = spriteInfo.rect.height > 0f ? spriteUVs.height / spriteInfo.rect.height : 0f;
			us = new float[] { spriteUVs.left, spriteUVs.left + spriteBorder.left * uPerPixel, spriteUVs.right - spriteBorder.right * uPerPixel, spriteUVs.right };
			// The atlas measures from the texture's top while v runs upward, hence 1 minus. For
			// example, with top 0 and bottom 0.25, vs runs from 0.75 to 1.
			vs = new float[] { 1f - spriteUVs.bottom, 1f - spriteUVs.bottom + spriteBorder.bottom * vPerPixel, 1f - spriteUVs.top - spriteBorder.top * vPerPixel, 1f - spriteUVs.top };
			for (int row = 0; row < 3; row++)
			{
				for (int column = 0; column < 3; column++)
				{
					if (row == 1 && column == 1 && !dataIN.fill)
					{
						continue;
					}
					// row picks ys and vs (bottom up) and column picks xs and us, so each cell's
					// texture slice matches its place.
					AddQuad(dataIN, dataOUT, clipPolygon, xs[column], ys[row], xs[column + 1], ys[row + 1], us[column], vs[row], us[column + 1], vs[row + 1]);
				}
			}
			break;
		}
	}

	/// <summary>
	/// The drawer keeps nothing between meshes, so there is nothing to free.
	/// </summary>
	public void OnDestroy()
	{
	}

	private static void AddQuad(DataIN dataIN, DataOUT dataOUT, Vector2[] clipPolygon, float left, float bottom, float right, float top, float u0, float v0, float u1, float v1)
	{
		// Empty or inverted cells are dropped, for instance middle cells when the borders are
		// wider than the rectangle.
		if (right <= left || top <= bottom)
		{
			return;
		}

		Vector2[] corners = { new Vector2(left, bottom), new Vector2(right, bottom), new Vector2(right, top), new Vector2(left, top) };
		Vector2[] uvs = { new Vector2(u0, v0), new Vector2(u1, v0), new Vector2(u1, v1), new Vector2(u0, v1) };
		Vector3[] vertices;
		int[] triangles;
		if (clipPolygon != null)
		{
			// uvs is replaced by the interpolated UVs of the clipped polygon.
			UIClipper.ClipVertices(corners, uvs, clipPolygon, out vertices, out uvs, out triangles, false, false);
			if (vertices == null)
			{
				return;
			}
		}
		else
		{
			vertices = new Vector3[] { corners[0], corners[1], corners[2], corners[3] };
			// Same winding that ClipVertices gives without reverseWinding.
			triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		}

		int first = dataOUT.meshVertices.Count;
		for (int i = 0; i < vertices.Length; i++)
		{
			dataOUT.meshVertices.Add(vertices[i]);
			dataOUT.meshUVs.Add(uvs[i]);
			dataOUT.meshColours.Add(dataIN.colour);
			if (dataIN.generateUV2)
			{
				// UV2 is the vertex position as a fraction of outer, 0 to 1 on each axis.
				dataOUT.meshUV2s.Add(new Vector2((vertices[i].x - dataIN.outer.xMin) / dataIN.outer.width, (vertices[i].y - dataIN.outer.yMin) / dataIN.outer.height));
			}
		}
		foreach (int index in triangles)
		{
			dataOUT.meshTriangles.Add(first + index);
		}
	}
}
