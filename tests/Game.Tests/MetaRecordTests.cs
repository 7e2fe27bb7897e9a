/*
 * Checks how the meta record types classify and order themselves, using hand-built objects instead
 * of server replies.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MetaRecordTests : EngineReset
{
	[Fact]
	public void ChestsPayGoldAndTributesDoNot()
	{
		// The commodity card definitions are registered before any IsChest call is made.
		CardDefinitionManager.Instance.LoadData();
		CardCatalogueTests.Feed("HeistCommodityCards.JSON", data =>
		{
			CardDefinitionManager.Instance.RegisterCardDefinitions(ZalleLix.ToObject<List<CommodityCardDefinition>>(data).Cast<CardDefinition>(), typeof(CommodityCardDefinition), typeof(CommodityCard));
			return true;
		});

		// A reward list of gold alone counts as a chest, but adding a cash reward stops it being
		// one.
		Assert.True(new MetaChest { Rewards = new[] { "commodityGold:5" } }.IsChest());
		Assert.False(new MetaChest { Rewards = new[] { "commodityCash:500", "commodityGold:5" } }.IsChest());
		// A plot is building only while its upgrade end time is still ahead of now.
		Assert.True(new MetaPlot { ExternalID = 6000, TimeTillUpgrade = new ServerTime(System.DateTime.UtcNow.AddHours(1)) }.IsBuilding());
		Assert.False(new MetaPlot { ExternalID = 6000, TimeTillUpgrade = new ServerTime(System.DateTime.UtcNow.AddHours(-1)) }.IsBuilding());
	}

	[Fact]
	public void LeaguesSortByTrophiesMostFirst()
	{
		MetaPersonalLeague personal = new MetaPersonalLeague { Members = new List<MetaPersonalLBSlot> { new MetaPersonalLBSlot { XP = 1, Trophies = 10 }, new MetaPersonalLBSlot { XP = 2, Trophies = 30 }, new MetaPersonalLBSlot { XP = 3, Trophies = 20 } } };
		personal.Sort();
		// XP serves only as a label for reading back the order: trophies of 30, 20 and 10 give 2,
		// 3, 1.
		Assert.Equal(new[] { 2, 3, 1 }, personal.Members.Select(x => x.XP));

		MetaCartelLeague cartel = new MetaCartelLeague { Members = new List<MetaCartelLBSlot> { new MetaCartelLBSlot { NumMembers = 1, Trophies = 5 }, new MetaCartelLBSlot { NumMembers = 2, Trophies = 50 } } };
		cartel.Sort();
		Assert.Equal(new[] { 2, 1 }, cartel.Members.Select(x => x.NumMembers));
	}
}
