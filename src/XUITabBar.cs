/*
 * Tab strip widget: a set of buttons keyed by tab ID, one of them highlighted, that reports the
 * clicked tab to one handler.
 */
using System;

public class XUITabBar
{
	public XUITabBar()
	{
	}

	public void SetEventHandler(Action<int> onClickTab)
	{
		throw new NotImplementedException();
	}

	public void AddTabButton(UIButton button, int tabID)
	{
		throw new NotImplementedException();
	}

	public UIButton GetTabButtonUI(int tabID)
	{
		throw new NotImplementedException();
	}

	public void SetTabButtonVisibility(int tabID, UIElement.VisibilityType visibility)
	{
		throw new NotImplementedException();
	}

	public void HighlightTab(int tabID)
	{
		throw new NotImplementedException();
	}

	public void SelectTab(int tabID)
	{
		throw new NotImplementedException();
	}
}
