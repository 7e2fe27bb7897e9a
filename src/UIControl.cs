/*
 * Interactive element: press state, a disabled flag, an integer of user data and the click,
 * release and leave events.
 */
using System;
using UnityEngine;

public class UIControl : UIElement
{
	public enum StateType
	{
		Normal,
		Pressed
	}

	[SerializeField]
	protected bool disabled;

	public event Action<UIControl> onClickEvent;
	public event Action<UIControl> onReleaseEvent;
	public event Action<UIControl> onLeaveEvent;

	public StateType State { get; protected set; }

	public int UserData { get; set; }

	public bool Disabled
	{
		get
		{
			return disabled;
		}
		set
		{
			if (disabled != value)
			{
				disabled = value;
				NotifyPropertyChanged("Disabled");
			}
		}
	}

	/// <summary>
	/// Set by the touch of a UIRoot: a press fires the click event, a release the release event,
	/// else the leave event.
	/// </summary>
	internal void OnTouch(StateType state, bool released)
	{
		State = state;
		Action<UIControl> handler = state == StateType.Pressed ? onClickEvent : (released ? onReleaseEvent : onLeaveEvent);
		if (handler != null)
		{
			handler(this);
		}
	}

	public void ResetAllEvents()
	{
		onClickEvent = null;
		onReleaseEvent = null;
		onLeaveEvent = null;
	}
}
