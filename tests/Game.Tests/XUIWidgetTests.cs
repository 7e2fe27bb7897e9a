/*
 * Exercises screen-side widget wrappers that bind to UI elements found by name and push values
 * into them: a tab bar reporting tab IDs, a progress circle filling to a value's share of its
 * range, and a card filled from loaded card definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
		// The handler receives the IDs given to AddTabButton (0 and 5), not the buttons'
		// positions.
		tabBar.SetEventHandler(selected.Add);
		UIButton topCartels = new GameObject("Button: Top Cartels").AddComponent<UIButton>();
		UIButton hallOfFame = new GameObject("Button: Hall Of Fame").AddComponent<UIButton>();
		tabBar.AddTabButton(topCartels, 0);
		tabBar.AddTabButton(hallOfFame, 5);

		tabBar.SelectTab(5);
		// A touch released over a tab button raises the button's release event
		Action<UIControl> release = (Action<UIControl>)typeof(UIControl).GetField("onReleaseEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(topCartels);
		release(topCartels);

		// SelectTab(5) reports 5, then the released first button reports its ID 0.
		Assert.Equal(new[] { 5, 0 }, selected);
		Assert.Same(hallOfFame, tabBar.GetTabButtonUI(5));
		// An ID with no button gives null rather than throwing.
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
		// Bind picks up the "Value" image and the "Text" block under the grid.
		circle.Bind(income);
		circle.SetRange(100f, 300f);
		// The share is (150 - 100) / (300 - 100) = 0.25, so the fill is 0.25 and the text shows
		// "25%".
		circle.SetValue(150f);
		circle.Update();

		Assert.Equal(0.25f, value.FillAmount, 4);
		Assert.Equal("25%", text.Text);
		// A value beyond the range fills to 1, not 2.
		circle.SetValue(500f);
		circle.Update();
		Assert.Equal(1f, value.FillAmount, 4);
	}

	[Fact]
	public void CardPopulatedFromACardShowsItsNameAndRarity()
	{
		CardDefinitionManager cdm = CardDefinitionManager.Instance;
		cdm.LoadData();
		CardCatalogueTests.Feed("HeistCommodityCards.JSON", data =>
		{
			// Registers the loaded definitions as commodity cards; returning true tells the feeder
			// the data was taken.
			cdm.RegisterCardDefinitions(ZalleLix.ToObject<List<CommodityCardDefinition>>(data).Cast<CardDefinition>(), typeof(CommodityCardDefinition), typeof(CommodityCard));
			return true;
		});
		// The card prefab's text blocks, named as Bind finds them
		GameObject cardObject = new GameObject("Card");
		UITextBlock name = new GameObject("TextBlock: Name").AddComponent<UITextBlock>();
		name.transform.parent = cardObject.transform;
		UITextBlock rarity = new GameObject("TextBlock: Rarity").AddComponent<UITextBlock>();
		rarity.transform.parent = cardObject.transform;
		XUICard card = new XUICard();
		// Material loading is turned off, so binding and populating need no card art.
		card.SetAutoLoadMaterial(false);
		card.Bind(cardObject, true);

		card.Populate("commodityVIPToken");
		Assert.Equal("Commodity vip token", name.Text);
		Assert.Equal("Rare", rarity.Text);
		// Populating again overwrites both text blocks with the new card's name and rarity.
		card.Populate("commodityGold");
		Assert.Equal("Commodity gold", name.Text);
		Assert.Equal("Common", rarity.Text);
	}
}
