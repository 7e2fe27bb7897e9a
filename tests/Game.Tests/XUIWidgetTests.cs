using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class XUIWidgetTests : EngineReset
{
	[Fact]
	public void TabBarCallsBackWithTheSelectedOrClickedTabID()
	{
		XUITabBar tabBar = new XUITabBar();
		List<int> selected = new List<int>();
		tabBar.SetEventHandler(selected.Add);
		UIButton topCartels = new GameObject("Button: Top Cartels").AddComponent<UIButton>();
		UIButton hallOfFame = new GameObject("Button: Hall Of Fame").AddComponent<UIButton>();
		tabBar.AddTabButton(topCartels, 0);
		tabBar.AddTabButton(hallOfFame, 5);

		tabBar.SelectTab(5);
		// A touch released over a tab button raises the button's release event
		Action<UIControl> release = (Action<UIControl>)typeof(UIControl).GetField("onReleaseEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(topCartels);
		release(topCartels);

		Assert.Equal(new[] { 5, 0 }, selected);
		Assert.Same(hallOfFame, tabBar.GetTabButtonUI(5));
		Assert.Null(tabBar.GetTabButtonUI(2));
		tabBar.SetTabButtonVisibility(0, UIElement.VisibilityType.Collapsed);
		Assert.Equal(UIElement.VisibilityType.Collapsed, topCartels.Visibility);
	}

	[Fact]
	public void ProgressCircleFillsToTheValueShareOfItsRange()
	{
		UIGrid income = new GameObject("Grid:HasIncome").AddComponent<UIGrid>();
		UIImage value = new GameObject("Value").AddComponent<UIImage>();
		value.transform.parent = income.transform;
		UITextBlock text = new GameObject("Text").AddComponent<UITextBlock>();
		text.transform.parent = income.transform;
		XUIProgressCircle circle = new XUIProgressCircle();
		circle.Bind(income);
		circle.SetRange(100f, 300f);
		circle.SetValue(150f);
		circle.Update();

		Assert.Equal(0.25f, value.FillAmount, 4);
		Assert.Equal("25%", text.Text);
		circle.SetValue(500f);
		circle.Update();
		Assert.Equal(1f, value.FillAmount, 4);
	}
}
