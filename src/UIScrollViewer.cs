/*
 * Decorator that scrolls its child inside a viewport, towards a target position.
 */
using System;
using UnityEngine;

public class UIScrollViewer : UIDecorator
{
	public enum ScrollBarVisibilityType
	{
		Disabled,
		Auto,
		Hidden,
		Visible
	}

	[SerializeField]
	protected ScrollBarVisibilityType horizontalScrollBarVisibility;
	[SerializeField]
	protected Vector2 scrollPosition;

	public ScrollBarVisibilityType HorizontalScrollBarVisibility
	{
		get
		{
			return horizontalScrollBarVisibility;
		}
		set
		{
			if (horizontalScrollBarVisibility != value)
			{
				horizontalScrollBarVisibility = value;
				NotifyPropertyChanged("HorizontalScrollBarVisibility");
			}
		}
	}

	public Vector2 ScrollPosition
	{
		get
		{
			return scrollPosition;
		}
		set
		{
			if (scrollPosition != value)
			{
				scrollPosition = value;
				NotifyPropertyChanged("ScrollPosition");
			}
		}
	}

	private Vector3 targetPosition;
	private bool hasFocus;
	private static bool subscribersRegistered;

	/// <summary>
	/// The render size inside the border and padding.
	/// </summary>
	public Size ViewportSize
	{
		get
		{
			Size extra = Extra();
			return new Size(Mathf.Max(0f, _renderSize.width - extra.width), Mathf.Max(0f, _renderSize.height - extra.height));
		}
	}

	/// <summary>
	/// Whether a touch that began in the viewer is held (and drags it).
	/// </summary>
	public bool HasFocus
	{
		get
		{
			return hasFocus;
		}
	}

	public Vector3 GetTargetPosition()
	{
		return targetPosition;
	}

	public void SetTargetPosition(Vector3 targetPosition)
	{
		SetTargetPosition(targetPosition, false);
	}

	/// <summary>
	/// The scroll position moves towards the target over the next frames, or at once when
	/// immediate.
	/// </summary>
	public void SetTargetPosition(Vector3 targetPosition, bool immediate)
	{
		this.targetPosition = targetPosition;
		if (immediate)
		{
			ScrollPosition = targetPosition;
		}
	}

	/// <summary>
	/// Jumps to the position and holds it as the target.
	/// </summary>
	public void SetFocusPosition(Vector3 focusPosition)
	{
		targetPosition = focusPosition;
		ScrollPosition = focusPosition;
	}

	internal void SetFocus(bool focus)
	{
		hasFocus = focus;
	}

	/// <summary>
	/// Scrolls by a drag of the content (layout pixels, y down), within the content's extent; the
	/// target follows.
	/// </summary>
	internal void Drag(Vector2 delta)
	{
		Size viewport = ViewportSize;
		Vector2 limit = child != null ? new Vector2(Mathf.Max(0f, child.RenderSize.width - viewport.width), Mathf.Max(0f, child.RenderSize.height - viewport.height)) : Vector2.zero;
		if (horizontalScrollBarVisibility == ScrollBarVisibilityType.Disabled)
		{
			delta.x = 0f;
		}
		SetFocusPosition(new Vector2(Mathf.Clamp(scrollPosition.x - delta.x, 0f, limit.x), Mathf.Clamp(scrollPosition.y - delta.y, 0f, limit.y)));
	}

	protected override void Awake()
	{
		base.Awake();

		if (!subscribersRegistered)
		{
			new PropertyChangedSubscriber<UIScrollViewer>("ScrollPosition").Do(x => x.Invalidate(InvalidateFlags.Arrange));
			new PropertyChangedSubscriber<UIScrollViewer>("HorizontalScrollBarVisibility").Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange));
			subscribersRegistered = true;
		}
	}

	/// <summary>
	/// Without focus, the scroll position eases towards the target (by min(1, deltaTime * 10) of
	/// the gap a frame) and lands on it within half a pixel.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		Vector2 target = targetPosition;
		if (!hasFocus && target != scrollPosition)
		{
			ScrollPosition = (target - scrollPosition).magnitude < 0.5f ? target : Vector2.Lerp(scrollPosition, target, Mathf.Min(1f, Time.deltaTime * 10f));
		}
	}

	/// <summary>
	/// The child is measured without a limit along the scrolling axes (vertical always,
	/// horizontal unless disabled); the viewer asks for the child's size within the constraint.
	/// </summary>
	protected override Size MeasureOverride(Size constraintSize)
	{
		Size extra = Extra();
		if (child == null)
		{
			return extra;
		}

		float childWidth = horizontalScrollBarVisibility == ScrollBarVisibilityType.Disabled ? Mathf.Max(0f, constraintSize.width - extra.width) : float.PositiveInfinity;
		child.Measure(new Size(childWidth, float.PositiveInfinity));
		return new Size(Mathf.Min(constraintSize.width, child.DesiredSize.width + extra.width), Mathf.Min(constraintSize.height, child.DesiredSize.height + extra.height));
	}

	/// <summary>
	/// The child gets at least the viewport, and is moved back by the scroll position.
	/// </summary>
	protected override Size ArrangeOverride(Size arrangeSize)
	{
		if (child != null)
		{
			RectOffset inner = UIUtility.AdjustForDefinition(new RectOffset(border.left + padding.left, border.right + padding.right, border.top + padding.top, border.bottom + padding.bottom));
			float viewportWidth = Mathf.Max(0f, arrangeSize.width - inner.left - inner.right);
			float viewportHeight = Mathf.Max(0f, arrangeSize.height - inner.top - inner.bottom);
			float childWidth = horizontalScrollBarVisibility == ScrollBarVisibilityType.Disabled ? viewportWidth : Mathf.Max(viewportWidth, child.DesiredSize.width);
			child.Arrange(new Rect(inner.left - scrollPosition.x, inner.top - scrollPosition.y, childWidth, Mathf.Max(viewportHeight, child.DesiredSize.height)));
		}
		return arrangeSize;
	}

	/// <summary>
	/// The children are clipped to the viewport.
	/// </summary>
	protected override Vector2[] ChildClipPolygon()
	{
		RectOffset inner = UIUtility.AdjustForDefinition(new RectOffset(border.left + padding.left, border.right + padding.right, border.top + padding.top, border.bottom + padding.bottom));
		Rect rect = LocalRect();
		float left = rect.xMin + inner.left;
		float right = rect.xMax - inner.right;
		float bottom = rect.yMin + inner.bottom;
		float top = rect.yMax - inner.top;
		return new Vector2[] { transform.TransformPoint(new Vector3(left, bottom, 0f)), transform.TransformPoint(new Vector3(right, bottom, 0f)), transform.TransformPoint(new Vector3(right, top, 0f)), transform.TransformPoint(new Vector3(left, top, 0f)) };
	}

	private Size Extra()
	{
		Size extra = UIUtility.AdjustForDefinition(RectOffsetToSize(border));
		Size extraPadding = UIUtility.AdjustForDefinition(RectOffsetToSize(padding));
		return new Size(extra.width + extraPadding.width, extra.height + extraPadding.height);
	}
}
