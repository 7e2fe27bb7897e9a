/*
 * Feeds server-style replies into ProfileManager and checks what the inbox, PvP and map managers
 * then report. It also checks the gold-price tables and gacha expansion, which are set directly on
 * static fields instead of arriving as replies.
 */
using System;
using LitJson;
using Xunit;

public class MetaManagerTests : EngineReset
{
	/// <summary>
	/// CID carries the numeric value of the response ID, and DataObject carries the JSON array as
	/// raw text.
	/// </summary>
	static void Respond(CardMessageResponseID id, string dataObject)
	{
		JsonData line = new JsonData();
		line["CID"] = (int)id;
		line["DataObject"] = dataObject;
		MonoSingletonAuto<ProfileManager>.Instance.HandleMessages(line);
	}

	[Fact]
	public void InboxCountsTheMessagesNotYetOpened()
	{
		MonoSingletonAuto<ProfileManager>.Instance.GetMessages().Clear();
		Assert.False(MonoSingletonAuto<ChatInboxManager>.Instance.GetHasPending());

		Respond(CardMessageResponseID.ResponseMessages, "[{\"InternalID\":\"m1\",\"OpenedDate\":\"1700000000\"},{\"InternalID\":\"m2\"},{\"InternalID\":\"m3\"}]");
		// m1 has an OpenedDate and m2 and m3 have none, so two of the three are unread.
		Assert.Equal(2, ChatInboxManager.UnreadMessageCount);
		Assert.True(MonoSingletonAuto<ChatInboxManager>.Instance.GetHasPending());

		// the same message sent again replaces the cached one: now opened
		Respond(CardMessageResponseID.ResponseMessages, "[{\"InternalID\":\"m2\",\"OpenedDate\":\"1700000100\"}]");
		Assert.Equal(1, ChatInboxManager.UnreadMessageCount);
	}

	[Fact]
	public void PvPBasesComeFromTheProfileAndStagesFromTheConstants()
	{
		// Only the UIDs listed here count as PvP stages, so mission01 is not one.
		MetaConstsManager.metaConsts = new MetaConsts { pvpMissionUIDs = new[] { "pvpAttack", "pvpDefend" } };
		Respond(CardMessageResponseID.ResponseBases, "[{\"InternalID\":4,\"Name\":\"Rico\",\"XP\":300,\"Trophies\":12},{\"InternalID\":7,\"Name\":\"Vega\",\"XP\":900,\"Trophies\":40}]");
		PVPManager pvp = MonoSingletonAuto<PVPManager>.Instance;

		// Bases keep the order of the reply, and index 2 is past the two bases, so it gives null.
		Assert.Equal(4, pvp.PVPEnemyBase(0).InternalID);
		Assert.Equal(40, pvp.PVPEnemyBase(1).Trophies);
		Assert.Null(pvp.PVPEnemyBase(2));
		Assert.True(pvp.IsPVPStage("pvpDefend"));
		Assert.False(pvp.IsPVPStage("mission01"));

		// PvP switched off: not shown, and the boot check answers at once without asking the server
		bool? bootError = null;
		pvp.ValidateOnBoot(error => bootError = error);
		// The callback has already run when ValidateOnBoot returns, so the nullable holds a value,
		// and false means no error.
		Assert.False(bootError.Value);
		Assert.False(pvp.PVPIsShowing());
		Assert.False(pvp.UpdateProfile(error => { }));
	}

	[Fact]
	public void GoldForTimeAndCashFollowsTheTweakTables()
	{
		// Each table is a flat list of pairs: an input (seconds or cash) followed by its gold
		// price, with prices between two entries interpolated.
		MetaConstsManager.metaConsts = new MetaConsts
		{
			timeToGold = new[] { 0, 0, 3600, 10, 86400, 100 },
			cashToGold = new[] { 0, 0, 1000, 5, 10000, 20 },
		};

		// 1800 s is half of the 0 to 3600 step, so the price is half of 10, which is 5. 45000 s is
		// halfway from 3600 to 86400, so the price is 10 + 90/2 = 55.
		Assert.Equal(5, MetaConstsManager.TimeToGold(TimeSpan.FromMinutes(30)));
		Assert.Equal(55, MetaConstsManager.TimeToGold(TimeSpan.FromSeconds(45000)));
		// 500 is halfway to 1000, giving 2.5, which comes out as 3. 5500 is halfway from 1000 to
		// 10000, giving 12.5, which comes out as 13.
		Assert.Equal(3, MetaConstsManager.CashToGold(500));
		Assert.Equal(13, MetaConstsManager.CashToGold(5500));
		// past the last entry of the table there is no price
		Assert.Equal(-1, MetaConstsManager.CashToGold(20000));
	}

	[Fact]
	public void MapAnswersFromTheProfilesPlots()
	{
		MetaConstsManager.metaConsts = new MetaConsts { nextPlotUnlockCost = 2500 };
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// Times are Unix seconds sent as strings: plot 3 ended an hour ago, and plot 5 started 30
		// minutes ago and ends in 30.
		Respond(CardMessageResponseID.ResponsePlots, "[{\"ID\":3,\"ExternalID\":0,\"TimeStartedUpgrade\":\"" + (now - 7200) + "\",\"TimeTillUpgrade\":\"" + (now - 3600) + "\"},"
			+ "{\"ID\":5,\"ExternalID\":31001,\"TimeStartedUpgrade\":\"" + (now - 1800) + "\",\"TimeTillUpgrade\":\"" + (now + 1800) + "\",\"Bust\":true}]");

		Assert.Equal(2, PlayerMapManager.GetMaxBuildable());
		// Only plot 5 has a non-zero ExternalID, so one plot is owned and plot 3 is the free one.
		Assert.Equal(1, PlayerMapManager.GetNumberOwned());
		Assert.Equal(3, PlayerMapManager.GetFreePlotID());
		Assert.Null(PlayerMapManager.GetPlotData(9));
		// Plot 9 is not in the reply, yet its price still comes from nextPlotUnlockCost.
		Assert.Equal(2500, PlayerMapManager.GetCostToPurchase(9));

		MetaPlot building = PlayerMapManager.GetPlotData(5);
		float progress;
		System.TimeSpan timeLeft;
		PlayerMapManager.GetBuildingProgress(building, out progress, out timeLeft);
		// 1800 of 3600 seconds have passed, and ranges allow for the clock moving between the
		// reply and the check.
		Assert.InRange(progress, 0.49f, 0.51f);
		Assert.InRange(timeLeft.TotalMinutes, 29.0, 30.0);
		Assert.True(PlayerMapManager.GetIsBust(building));
		Assert.True(PlayerMapManager.GetCanSkipBuildTime(building));
		// a finished plot has nothing left to skip and its bar is full
		MetaPlot finished = PlayerMapManager.GetPlotData(3);
		Assert.False(PlayerMapManager.GetCanSkipBuildTime(finished));
		string left;
		PlayerMapManager.GetBuildingProgress(finished, out progress, out left);
		Assert.Equal(1f, progress);
		Assert.Equal("00:00:00", left);

		// A fresh MetaID with the same name is found, so seen tributes match by name.
		PlayerMapManager.MarkTributeAsSeen(new MetaID("chest7"));
		Assert.True(PlayerMapManager.GetHasSeenTribute(new MetaID("chest7")));
		Assert.False(PlayerMapManager.GetHasSeenTribute(new MetaID("chest8")));
	}

	[Fact]
	public void GachaRewardsExpandIntoTheirCards()
	{
		MetaGachaManager.metaGachaBestDic = new System.Collections.Generic.Dictionary<string, MetaGachaBest>
		{
			{ "gachaBronze", new MetaGachaBest { Name = "gachaBronze", Rewards = new System.Collections.Generic.List<string> { "partMaleHead1", "commodityCash:100" } } },
			{ "gachaGold", new MetaGachaBest { Name = "gachaGold", Rewards = new System.Collections.Generic.List<string> { "abilityArmour_2" } } },
		};

		// Each gacha name is replaced in place by its rewards, and other entries pass through
		// unchanged.
		Assert.Equal(new[] { "partMaleHead1", "commodityCash:100", "commodityGold:10", "abilityArmour_2" },
			MetaGachaManager.ExpandRewards(new[] { "gachaBronze", "commodityGold:10", "gachaGold" }));
		// a single-card gacha is shown as the card itself, a larger one as wrapped cards
		var ex = MetaGachaManager.ExpandRewardsEx(new[] { "gachaGold", "gachaBronze" });
		// gachaGold holds one reward, so its entry is that reward marked true, while two-reward
		// gachaBronze is marked false.
		Assert.Equal("abilityArmour_2", ex[0].Key);
		Assert.True(ex[0].Value);
		Assert.False(ex[1].Value);
		// an unknown name is no gacha: it stays as it is
		Assert.Null(MetaGachaManager.FindGachaItem("gachaMystery"));
		Assert.Equal(new[] { "gachaMystery" }, MetaGachaManager.ExpandReward("gachaMystery"));
	}
}
