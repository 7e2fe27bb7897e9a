/*
 * Layout element with a list of children, which the subclasses measure and arrange.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an ordered list of child elements in step with each child's Parent and transform parent;
/// adding, inserting or removing a child invalidates measure and arrange.
/// </summary>
public abstract class UIPanel : UIElement
{
	[SerializeField]
	protected List<UIElement> children = new List<UIElement>();

	public List<UIElement> Children
	{
		get
		{
			return children;
		}
	}

	public override void AddChild(UIElement childToAdd)
	{
		// Inserting at Count appends, so the newest child comes last.
		InsertChild(children.Count, childToAdd);
	}

	public void InsertChild(int index, UIElement childToInsert)
	{
		children.Insert(index, childToInsert);
		childToInsert.Parent = this;
		childToInsert.transform.parent = transform;
		Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange);
	}

	public void RemoveChild(UIElement childToRemove)
	{
		// A child not in the list is ignored, with no invalidation.
		if (children.Remove(childToRemove))
		{
			childToRemove.Parent = null;
			Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange);
		}
	}

	public override void DestroyChild(UIElement childToDestroy)
	{
		RemoveChild(childToDestroy);
		Destroy(childToDestroy.gameObject);
	}

	public void DestroyChildElements()
	{
		while (children.Count > 0)
		{
			// Taking the last child avoids shifting the others; the loop ends once the list is
			// empty.
			DestroyChild(children[children.Count - 1]);
		}
	}
}
