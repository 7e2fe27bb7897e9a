/*
 * Drives a pending-notification badge that shows an exclamation mark and, inside a scroll viewer,
 * follows the right edge of a tracked element. Update changes visibility only when the pending
 * state changes. While pending, it moves the badge on every call, clamps it to the viewer's
 * visible width, and shows a left or right border when the tracked element is scrolled out of
 * view.
 */
using UnityEngine;

public sealed class NotificationIcon
{
	private bool lastGoodHasPending;

	private UIElement uiElement;

	private UIElement uiElementLeft;

	private UIElement uiElementRight;

	private UITextBlock uiTextBlock;

	private UIScrollViewer uiScrollViewer;

	private UIElement uiElementToTrack;

	private bool useParentMargin;

	public NotificationIcon(UIElement uiElement, UIScrollViewer uiScrollViewer, UIElement uiElementToTrack)
	{
		lastGoodHasPending = false;
		this.uiElement = uiElement;
		this.uiScrollViewer = uiScrollViewer;
		this.uiElementToTrack = uiElementToTrack;
		uiElementLeft = Helper.FindInChildren<UIElement>(this.uiElement, "Border: Left");
		uiElementRight = Helper.FindInChildren<UIElement>(this.uiElement, "Border: Right");
		uiTextBlock = Helper.FindInChildren<UITextBlock>(this.uiElement, "TextBlock");
		// Starts hidden to match lastGoodHasPending being false, so only a first Update(true)
		// changes visibility.
		this.uiElement.gameObject.SetActive(value: false);
	}

	public void SetUseParentMargin(bool use)
	{
		useParentMargin = use;
	}

	public void Update(bool hasPending)
	{
		if (lastGoodHasPending != hasPending)
		{
			if (hasPending)
			{
				uiTextBlock.Text = "!";
				uiElement.gameObject.SetActive(value: true);
			}
			else
			{
				uiElement.gameObject.SetActive(value: false);
			}
			lastGoodHasPending = hasPending;
		}
		if (lastGoodHasPending && uiScrollViewer != null && uiElementToTrack != null)
		{
			float num = uiElement.FinalRect.width;
			Rect finalRect = uiElementToTrack.FinalRect;
			if (useParentMargin)
			{
				finalRect = Helper.OffsetRect(finalRect, uiElementToTrack.Parent.Margin.left, 0f);
			}
			// Example: tracked xMax 500, badge width 40 and scroll x 300 give 160; in a 400-wide
			// viewer the limit is 360, so the badge sits at 160 with no border.
			float num2 = finalRect.xMax - num;
			float x = uiScrollViewer.ScrollPosition.x;
			num2 -= x;
			if (num2 < 0f)
			{
				num2 = 0f + uiElementLeft.FinalRect.width * 0.5f;
				uiElementLeft.gameObject.SetActive(value: true);
				uiElementRight.gameObject.SetActive(value: false);
			}
			else if (num2 > uiScrollViewer.FinalRect.width - num)
			{
				num2 = uiScrollViewer.FinalRect.width - num - uiElementRight.FinalRect.width * 0.5f;
				uiElementLeft.gameObject.SetActive(value: false);
				uiElementRight.gameObject.SetActive(value: true);
			}
			else
			{
				uiElementLeft.gameObject.SetActive(value: false);
				uiElementRight.gameObject.SetActive(value: false);
			}
			uiElement.OffsetX = num2;
		}
	}
}
