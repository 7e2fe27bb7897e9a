/*
 * Layout element with a single decorated child, with a border and padding around it.
 */
using UnityEngine;

/// <summary>
/// Relies on the base Parent setter to carry the root over to the new child.
/// </summary>
public abstract class UIDecorator : UIElement
{
	[SerializeField]
	protected UIElement child;
	[SerializeField]
	protected RectOffset border = new RectOffset();
	[SerializeField]
	protected RectOffset padding = new RectOffset();

	public UIElement Child
	{
		get
		{
			return child;
		}
	}

	/// <summary>
	/// Fills the single child slot, adopts the child as layout parent and transform parent, then
	/// requests measure and arrange.
	/// </summary>
	public override void AddChild(UIElement childToAdd)
	{
		child = childToAdd;
		childToAdd.Parent = this;
		childToAdd.transform.parent = transform;
		Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange);
	}

	/// <summary>
	/// Sums thickness per axis: left 4, right 6, top 2, bottom 2 give 10 by 4.
	/// </summary>
	protected Size RectOffsetToSize(RectOffset rectOffset)
	{
		return new Size(rectOffset.left + rectOffset.right, rectOffset.top + rectOffset.bottom);
	}
}
