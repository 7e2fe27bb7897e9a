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

	public Size ViewportSize
	{
		get
		{
			throw new NotImplementedException();
		}
	}

	public bool HasFocus
	{
		get
		{
			throw new NotImplementedException();
		}
	}

	public Vector3 GetTargetPosition()
	{
		throw new NotImplementedException();
	}

	public void SetTargetPosition(Vector3 targetPosition)
	{
		throw new NotImplementedException();
	}

	public void SetTargetPosition(Vector3 targetPosition, bool immediate)
	{
		throw new NotImplementedException();
	}

	public void SetFocusPosition(Vector3 focusPosition)
	{
		throw new NotImplementedException();
	}
}
