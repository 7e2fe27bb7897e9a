using System;
using LitJson;
using Xunit;

public class MetaManagerTests : EngineReset
{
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
		Assert.Equal(2, ChatInboxManager.UnreadMessageCount);
		Assert.True(MonoSingletonAuto<ChatInboxManager>.Instance.GetHasPending());

		// the same message sent again replaces the cached one: now opened
		Respond(CardMessageResponseID.ResponseMessages, "[{\"InternalID\":\"m2\",\"OpenedDate\":\"1700000100\"}]");
		Assert.Equal(1, ChatInboxManager.UnreadMessageCount);
	}

	[Fact]
	public void PvPBasesComeFromTheProfileAndStagesFromTheConstants()
	{
		MetaConstsManager.metaConsts = new MetaConsts { pvpMissionUIDs = new[] { "pvpAttack", "pvpDefend" } };
		Respond(CardMessageResponseID.ResponseBases, "[{\"InternalID\":4,\"Name\":\"Rico\",\"XP\":300,\"Trophies\":12},{\"InternalID\":7,\"Name\":\"Vega\",\"XP\":900,\"Trophies\":40}]");
		PVPManager pvp = MonoSingletonAuto<PVPManager>.Instance;

		Assert.Equal(4, pvp.PVPEnemyBase(0).InternalID);
		Assert.Equal(40, pvp.PVPEnemyBase(1).Trophies);
		Assert.Null(pvp.PVPEnemyBase(2));
		Assert.True(pvp.IsPVPStage("pvpDefend"));
		Assert.False(pvp.IsPVPStage("mission01"));

		// PvP switched off: not shown, and the boot check answers at once without asking the server
		bool? bootError = null;
		pvp.ValidateOnBoot(error => bootError = error);
		Assert.False(bootError.Value);
		Assert.False(pvp.PVPIsShowing());
		Assert.False(pvp.UpdateProfile(error => { }));
	}

	[Fact]
	public void GoldForTimeAndCashFollowsTheTweakTables()
	{
		MetaConstsManager.metaConsts = new MetaConsts
		{
			timeToGold = new[] { 0, 0, 3600, 10, 86400, 100 },
			cashToGold = new[] { 0, 0, 1000, 5, 10000, 20 },
		};

		Assert.Equal(5, MetaConstsManager.TimeToGold(TimeSpan.FromMinutes(30)));
		Assert.Equal(55, MetaConstsManager.TimeToGold(TimeSpan.FromSeconds(45000)));
		Assert.Equal(3, MetaConstsManager.CashToGold(500));
		Assert.Equal(13, MetaConstsManager.CashToGold(5500));
		// past the last entry of the table there is no price
		Assert.Equal(-1, MetaConstsManager.CashToGold(20000));
	}
}
