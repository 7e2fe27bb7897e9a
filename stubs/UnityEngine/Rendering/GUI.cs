// Part of the stand-in for the Unity engine: immediate-mode GUI and gizmos draw nothing; RectOffset
// is plain margin data.
using System;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; }
		public static int depth { get; set; }

		static GUI()
		{
			color = new Color(1f, 1f, 1f, 1f);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}

	public class GUIStyle
	{
		public string name { get; set; }

		public GUIStyle()
		{
			name = string.Empty;
		}

		/// <summary>In Unity this looks the style up by name in the current skin; here it is a style of that name.</summary>
		public static implicit operator GUIStyle(string str)
		{
			GUIStyle style = new GUIStyle();
			style.name = str;
			return style;
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
	}

	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		static Gizmos()
		{
			color = new Color(1f, 1f, 1f, 1f);
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawIcon(Vector3 center, string name)
		{
		}
	}
}
