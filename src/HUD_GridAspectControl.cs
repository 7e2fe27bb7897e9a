/*
 * Holds the sibling UIGrid's width at its rendered height times AspectMultiply, checked in Start
 * and every frame.
 */
using UnityEngine;

public class HUD_GridAspectControl : MonoBehaviour
{
	public float AspectMultiply;
	// Use this for initialization
	void Start ()
	{
		UIGrid Grid = GetComponent<UIGrid>();
		Grid.Width = Grid.RenderSize.height * AspectMultiply;
		Grid.InvalidateRecursive(UIElement.InvalidateFlags.SafeUpdate,false);

	}
	
	// Update is called once per frame
	void Update ()
	{
		UIGrid Grid = GetComponent<UIGrid>();
		// Relayout runs only on mismatch; height 100 with AspectMultiply 1.5 gives width 150.
		if(Grid.Width != Grid.RenderSize.height * AspectMultiply)
		{
			Grid.Width = Grid.RenderSize.height * AspectMultiply;
			Grid.InvalidateRecursive(UIElement.InvalidateFlags.SafeUpdate,false);
		}
	}
}
