/*
 * Control that drags an element; a UIRoot holds it as its input control while a drag runs.
 */
using UnityEngine;

public class UIDragControl : UIControl
{
	public UIElement DragTarget { get; set; }

	public Vector2 ReleaseOffset { get; set; }
}
