/*
 * Builds the mesh of a UIBorder (solid, material or nine-slice) from its settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBorderDrawer
{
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

	public class DataOUT
	{
		public List<Vector3> meshVertices = new List<Vector3>();
		public List<Color> meshColours = new List<Color>();
		public List<Vector2> meshUVs = new List<Vector2>();
		public List<Vector2> meshUV2s = new List<Vector2>();
		public List<int> meshTriangles = new List<int>();
	}

	public void BuildMesh(UIBorder border, UIClipper.ClipStatus clipStatus, DataIN dataIN, ref DataOUT dataOUT)
	{
		throw new NotImplementedException();
	}

	public void OnDestroy()
	{
		throw new NotImplementedException();
	}
}
