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

	/// <summary>
	/// HD when the short side of the screen has at least twice the SD reference (320 pixels).
	/// </summary>
	public static UIDefinition Definition
	{
		get
		{
			return ShortSide() >= 2f * ReferenceShortSide ? UIDefinition.HD : UIDefinition.SD;
		}
	}

	/// <summary>
	/// Pixels per definition unit: the short side of the screen over the SD reference.
	/// </summary>
	public static float DefinitionScalar
	{
		get
		{
			return ShortSide() / ReferenceShortSide;
		}
	}

	/// <summary>
	/// Scale of the art of the current definition (made for 1x in SD, 2x in HD) to the scalar.
	/// </summary>
	public static float ScaleAdjust
	{
		get
		{
			return DefinitionScalar / (Definition == UIDefinition.HD ? 2f : 1f);
		}
	}

	/// <summary>
	/// The clip polygon on top of the clipping stack, or null when nothing clips.
	/// </summary>
	public static Vector2[] GetClipPolygon()
	{
		return ClippingStack.Count > 0 ? ClippingStack.Peek() : null;
	}

	private const float ReferenceShortSide = 320f;

	private static float ShortSide()
	{
		return Mathf.Min(Screen.width, Screen.height);
	}
}
