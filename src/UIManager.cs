/*
 * Global UI state: the display definition and its scalar, whether controls take input, the
 * clipping stack and the scene groups being loaded or unloaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UIManager
{
	public static bool ProcessControlEvents { get; set; }

	/// <summary>
	/// Clip polygons of the clipping elements being rendered, innermost on top.
	/// </summary>
	public static Stack<Vector2[]> ClippingStack { get; } = new Stack<Vector2[]>();

	public static IList<string> load_scene_groups;
	public static IList<string> unload_scene_groups;

	public static UIDefinition Definition
	{
		get
		{
			throw new NotImplementedException();
		}
	}

	public static float DefinitionScalar
	{
		get
		{
			throw new NotImplementedException();
		}
	}

	public static float ScaleAdjust
	{
		get
		{
			throw new NotImplementedException();
		}
	}

	public static Vector2[] GetClipPolygon()
	{
		throw new NotImplementedException();
	}
}
