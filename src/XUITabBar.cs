/*
 * Tab strip widget: a set of buttons keyed by tab ID, one of them highlighted, that reports the
 * clicked tab to one handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XUITabBar
{
	private static readonly Color highlightImage = Color.white;
	private static readonly Color highlightText = Color.white;

	private Action<int> onClickTab;
	private Dictionary<int, XUIButton> tabButtons = new Dictionary<int, XUIButton>();

	public XUITabBar()
	{
	}

	public void SetEventHandler(Action<int> onClickTab)
	{
		this.onClickTab = onClickTab;
	}

	public void AddTabButton(UIButton button, int tabID)
	{
		// Each button's handler captures its own tabID and goes through SelectTab; the outside
		// handler is read at click time, so SetEventHandler may come before or after.
		XUIButton xuiButton = new XUIButton(button, (UIControl control) => SelectTab(tabID));
		xuiButton.SetHighlightColours(highlightImage, highlightText);
		xuiButton.InstallEventHandlers();
		// Adding an ID again replaces the stored button for that ID.
		tabButtons[tabID] = xuiButton;
	}

	public UIButton GetTabButtonUI(int tabID)
	{
		XUIButton xuiButton;
		return tabButtons.TryGetValue(tabID, out xuiButton) ? xuiButton.GetUIButton() : null;
	}

	public void SetTabButtonVisibility(int tabID, UIElement.VisibilityType visibility)
	{
		XUIButton xuiButton;
		if (tabButtons.TryGetValue(tabID, out xuiButton))
		{
			xuiButton.SetVisibility(visibility);
		}
	}

	public void HighlightTab(int tabID)
	{
		// Exactly the matching tab is highlighted and all others cleared; an unknown ID clears
		// every tab.
		foreach (KeyValuePair<int, XUIButton> tab in tabButtons)
		{
			tab.Value.HighlightButton(tab.Key == tabID);
		}
	}

	public void SelectTab(int tabID)
	{
		HighlightTab(tabID);
		// With no handler set, a click only moves the highlight.
		if (onClickTab != null)
		{
			onClickTab(tabID);
		}
	}
}
