// Part of the stand-in for the Unity engine: Mesh keeps the vertex data set on it (copied in and
// out, as in Unity); nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] vertexArray = new Vector3[0];
		private Vector2[] uvArray = new Vector2[0];
		private Vector2[] uv2Array = new Vector2[0];
		private Color[] colorArray = new Color[0];
		private int[] triangleArray = new int[0];

		public Mesh()
		{
		}

		internal Mesh(Mesh source)
		{
			name = source.name;
			vertexArray = source.vertices;
			uvArray = source.uv;
			uv2Array = source.uv2;
			colorArray = source.colors;
			triangleArray = source.triangles;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])vertexArray.Clone(); }
			set { vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvArray.Clone(); }
			set { uvArray = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])uv2Array.Clone(); }
			set { uv2Array = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])colorArray.Clone(); }
			set { colorArray = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])triangleArray.Clone(); }
			// This stub stores triangle indices unchecked, unlike Unity, which refuses triangles
			// that reference vertices beyond the vertex array.
			set { triangleArray = value == null ? new int[0] : (int[])value.Clone(); }
		}

		public int vertexCount
		{
			get { return vertexArray.Length; }
		}

		/// <summary>Local bounding box of the vertices.</summary>
		public Bounds bounds
		{
			get
			{
				if (vertexArray.Length == 0)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				Vector3 min = vertexArray[0];
				Vector3 max = vertexArray[0];
				foreach (Vector3 v in vertexArray)
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		public void Clear()
		{
			vertexArray = new Vector3[0];
			uvArray = new Vector2[0];
			uv2Array = new Vector2[0];
			colorArray = new Color[0];
			triangleArray = new int[0];
		}

		public void MarkDynamic()
		{
		}
	}
}
