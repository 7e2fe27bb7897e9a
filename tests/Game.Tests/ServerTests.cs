using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using Account = GameServer.Player;

/// <summary>
/// Login, server errors and the requests of ProfileManager against the game server stand-in,
/// started in-process on a free port with the repository's data/ folder.
/// </summary>
public class ServerTests : EngineReset, IDisposable
{
	/// <summary>
	/// A new server for each test. Players is keyed by the player UID as a string.
	/// </summary>
	readonly Server server;
	/// <summary>
	/// Stays null until LogIn runs. The ServerDown test sets it to ProfileManager.Instance without
	/// logging in.
	/// </summary>
	ProfileManager pm;

	public ServerTests()
	{
		server = MenuFixture.StartServer();
	}

	public void Dispose()
	{
		server.Stop();
		// Puts ServerURL back to its default, so the next test does not keep this server's
		// address.
		ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
	}

	void LogIn()
	{
		pm = MenuFixture.LogIn();
	}

	Account Me()
	{
		// Turns the client's UID into a string to find the same player in the server's own table.
		return server.Players[(string)pm.GetUID()];
	}

	[Fact]
	public void LogIn_CreatesAProfileThenLogsTheStoredOneIn()
	{
		LogIn();
		MetaID first = pm.GetUID();
		Assert.True(first.Valid());
		Assert.True(ServerDataManager.Instance.LoadedDataFiles() > 0);
		Assert.NotNull(MetaConstsManager.metaConsts);
		Assert.Single(server.Players);

		// Logging in again must reuse the stored profile: the UID stays the same and no second
		// player is created.
		LogIn();
		Assert.Equal(first, pm.GetUID());
		Assert.Single(server.Players);
	}

	[Fact]
	public void ServerDown_EndsInNetworkErrorThatTheErrorDialogAnswers()
	{
		// With the server stopped before any login, the profile request can only fail at the
		// network level.
		server.Stop();
		pm = ProfileManager.Instance;
		// The error path is tested on a profile with no cards.
		pm.ClearCards();
		Assert.True(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.Equal(ServerDataManager.ServerErrorType.NetworkError, ServerDataManager.Instance.GetErrorType());

		// Handling a NetworkError sets ForceRestart.
		Assert.True(ServerErrorHandler.ProcessServerError());
		Assert.True(GameFlowController.ForceRestart);

		// with the retry handler registered the request is held; the dialog's first button (restart) fails it
		GameFlowController.PendingRestart = false;
		ServerErrorHandler.RegisterServerRetryHandler();
		Assert.True(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.True(GameFlowController.PendingRestart);
		Assert.False(ServerDataManager.Instance.FailLastRequest());
		GameFlowController.PendingRestart = false;			// read by the start object, which later tests make
	}

	[Fact]
	public void ForgottenSession_AnswersProfileError4ThatTheErrorDialogAnswers()
	{
		LogIn();
		// Emptying Players makes the server forget the session the client still holds.
		server.Players.Clear();
		Assert.True(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.Equal(ServerDataManager.ServerErrorType.ProfileError4, ServerDataManager.Instance.GetErrorType());
		Assert.True(ServerErrorHandler.ProcessServerError());
		Assert.True(GameFlowController.ForceRestart);
	}

	[Fact]
	public void Maintenance_ConnectReportsTheWindowAndARequestInsideItGetsTheMaintenanceError()
	{
		// Maintenance is set to start 10 minutes from now and end 70.5 minutes from now, so the
		// connect reply reports a scheduled window that has not yet begun.
		server.MaintenanceDown = DateTime.UtcNow.AddMinutes(10);
		server.MaintenanceUp = DateTime.UtcNow.AddMinutes(70.5);
		LogIn();
		Assert.True(pm.ServerConnectData.ScheduleDown);
		Assert.Equal(server.MaintenanceUp, pm.ServerConnectData.UpDateTime.Time());
		// Moving the start to now puts the next request inside the window.
		server.MaintenanceDown = DateTime.UtcNow;
		Assert.True(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.Equal(ServerDataManager.ServerErrorType.ServerMaintenance, ServerDataManager.Instance.GetErrorType());
		// the maintenance dialog says when the server is back and the game quits
		Assert.True(ServerErrorHandler.ProcessServerError());
		// The two frames let the dialog show. Its text counts down to MaintenanceUp: about 70
		// minutes remain, which the dialog shows as "1h 10m".
		MenuFixture.Frames(2);
		Assert.Contains("1h 10m", NativeDialog.lastMessage);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void LostConnection_PausesTheLevelAndRetriesUntilTheServerIsBack()
	{
		LogIn();
		// A level as LevelFlowTests makes it, brought to playing.
		new GameObject("HUDManager").AddComponent<HUDManager>();
		new GameObject("HUD_Pause").AddComponent<HUD_ElementBase>();
		GameObject level = new GameObject("Level");
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		MenuFixture.Frames(2);
		LevelController.SetMode(LevelController.Mode.playing);
		// The server is stopped while the level is in playing mode, so the connectivity error is
		// raised during play.
		server.Stop();
		Assert.True(MenuFixture.Server.Send(pm.RequestProfile));
		// the watch's dialog is answered and retries after retryConnectivityDelay; the server is still down
		MenuFixture.Frames(400);
		Assert.True(PauseManager.Instance.GamePaused);
		Assert.True(ServerErrorHandler.ConnectivityErrorOpen());
		// Restarts on the same port, so the URL the client holds still works.
		server.Start(new Uri(server.Url).Port);
		MenuFixture.RunUntil(() => !ServerErrorHandler.ConnectivityErrorOpen());
		Assert.Equal(ServerDataManager.MetaConnectivity.OK, ServerDataManager.Instance.metaConnectivity);
	}

	[Fact]
	public void Plots_UnlockFirstFreeThenNextForItsCash()
	{
		LogIn();
		// The first free unlock succeeds. Unlocking plot 1 again fails, and so does plot 2 before
		// the player has its cost.
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPlotUnlockFirst(1, d)));
		Assert.True(MenuFixture.Server.Send(d => pm.RequestPlotUnlock(1, d)));
		int cost = MetaConstsManager.metaConsts.nextPlotUnlockCost;
		Assert.True(MenuFixture.Server.Send(d => pm.RequestPlotUnlock(2, d)));
		// Grants cost+5. The unlock of plot 2 then takes cost, which leaves the 5 checked below.
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18001:" + (cost + 5), d)));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPlotUnlock(2, d)));
		Assert.Equal(new int[] { 1, 2 }, pm.Plots.Select(p => p.ID).OrderBy(i => i).ToArray());
		Assert.Equal(5, pm.Cash());

		// Clearing the local list shows that RequestPlotGetAll rebuilds it from the server.
		pm.Plots.Clear();
		Assert.False(MenuFixture.Server.Send(pm.RequestPlotGetAll));
		Assert.Equal(2, pm.Plots.Count);
	}

	[Fact]
	public void CardsAndAbilities_SpendAttributePointsAndUseAWeapon()
	{
		LogIn();
		// Of the 3 points granted here, spending 2 leaves 1 free and 2 in attack. Spending 2 more
		// then has to fail.
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18003:3", d)));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestSpendAttribute(2, 18004, d)));
		Assert.Equal(1, pm.AttributeAny());
		Assert.Equal(2, pm.AttributeAttack());
		Assert.True(MenuFixture.Server.Send(d => pm.RequestSpendAttribute(2, 18005, d)));

		// Equipping the first card makes GetWeapon return its InternalID.
		MetaCard card = pm.GetCards()[0];
		Assert.False(MenuFixture.Server.Send(d => pm.RequestUseWeapon(card.InternalID, d)));
		Assert.Equal(card.InternalID, pm.GetWeapon());
	}

	[Fact]
	public void ChestsAndPost_CollectAChestAndReadThenDismissAPost()
	{
		LogIn();
		MetaChest chest = new MetaChest();
		chest.ID = 7;
		chest.InternalID = "X1";
		// ActiveTime is now, so the chest can be collected at once and pays its reward of 40.
		chest.ActiveTime = Server.Now();
		chest.Rewards = new string[] { "18001:40" };
		Me().Chests.Add(chest);
		Assert.False(MenuFixture.Server.Send(pm.RequestChestGetAll));
		Assert.Single(pm.Chests);
		int cash0 = pm.Cash();
		Assert.False(MenuFixture.Server.Send(d => pm.RequestChestCollect(7, d)));
		Assert.Empty(pm.Chests);
		Assert.Equal(cash0 + 40, pm.Cash());

		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddPost(false, "t", "b", string.Empty, new string[0], false, d)));
		MetaMessage post = pm.GetMessages().Single();
		// Reading sets OpenedDate on the same MetaMessage object that GetMessages returned.
		Assert.False(MenuFixture.Server.Send(d => pm.RequestReadPost(new MetaID[] { post.InternalID }, d)));
		Assert.NotNull(post.OpenedDate);
		// Dismissing removes the post both from the client's list and from the server's Posts.
		Assert.False(MenuFixture.Server.Send(d => pm.RequestDismissPost(new MetaID[] { post.InternalID }, d)));
		Assert.Empty(pm.GetMessages());
		Assert.Empty(Me().Posts);
	}

	[Fact]
	public void StagePlayAndResults_EndStagePaysAndLeavesResultsToClose()
	{
		LogIn();
		// Ending a stage before it is played is an error. After RequestPlayStage, the same call
		// succeeds and pays the 30 it passes.
		Assert.True(MenuFixture.Server.Send(d => pm.RequestEndStage(true, 10, 30, 0, 0, new string[0], d)));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPlayStage("M1", 0, d)));
		Assert.True(pm.ProceedPlayStage.GoodToGo);
		int cash0 = pm.Cash();
		Assert.False(MenuFixture.Server.Send(d => pm.RequestEndStage(true, 10, 30, 0, 0, new string[0], d)));
		Assert.Equal(1, pm.LastStageStats.Won);
		Assert.Equal(cash0 + 30, pm.Cash());

		// The finished stage leaves one pending result. Closing it by its UID empties
		// StageResults.
		Assert.False(MenuFixture.Server.Send(pm.RequestPendingStageResults));
		string uid = pm.StageResults.Single().UID;
		Assert.False(MenuFixture.Server.Send(d => pm.RequestCloseStageResults(uid, d)));
		Assert.Empty(pm.StageResults);
	}

	[Fact]
	public void Purchases_CashForGoldByTheTableAndNoStoreReceiptIsValid()
	{
		LogIn();
		// Any Google receipt check fails against this server.
		Assert.True(MenuFixture.Server.Send(d => pm.RequestPurchaseValidateGoogle("sig", "msg", "offer", d)));
		int[] table = MetaConstsManager.metaConsts.cashToGold;
		// The midpoint of two entries in the table, for example 100 and 300, gives 200. Gold is
		// granted first so that the exchange can be paid for.
		int cash = (table[0] + table[2]) / 2;
		int cash0 = pm.Cash();
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18000:" + table[3], d)));
		int gold0 = pm.Gold();
		Assert.False(MenuFixture.Server.Send(d => pm.RequestCashForGold(cash, d)));
		Assert.Equal(cash0 + cash, pm.Cash());
		// The exchange adds the cash and takes exactly MetaConstsManager.CashToGold(cash) in gold.
		Assert.Equal(gold0 - MetaConstsManager.CashToGold(cash), pm.Gold());
	}

	[Fact]
	public void Cartel_CreateAsLeaderThenLeave()
	{
		LogIn();
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18001:" + MetaConstsManager.metaConsts.cartelCostToCreate, d)));
		// The name includes "&" to show it comes back unchanged.
		Assert.False(MenuFixture.Server.Send(d => pm.RequestCreateCartel("Crew & Co", "motto", 2, (MetaCartel.Accessibility)0, 1, d)));
		Assert.Equal("Crew & Co", pm.CartelData.Name.text);
		Assert.Equal(pm.CartelData.InternalID, pm.GetProfile().CartelUID);
		Assert.False(MenuFixture.Server.Send(pm.RequestCartelMember));
		Assert.Equal(MetaCartelRank.Leader, pm.CartelMember.Rank);
		// A lowercase "crew" finds "Crew & Co", so the search ignores case.
		Assert.False(MenuFixture.Server.Send(d => pm.RequestSearchCartel("crew", 5, d)));
		Assert.Single(pm.GetCartelOverviews());

		Assert.False(MenuFixture.Server.Send(pm.RequestLeaveCartel));
		// Leaving clears both CartelData and the CartelUID on the profile.
		Assert.Null(pm.CartelData);
		Assert.False(pm.GetProfile().CartelUID.Valid());
	}

	[Fact]
	public void Chat_PutInTheGlobalRoomAndGetItBack()
	{
		LogIn();
		Assert.False(MenuFixture.Server.Send(pm.RequestFindChatRoom));
		Assert.True(pm.ChatRoomID.Valid());
		Assert.False(MenuFixture.Server.Send(d => pm.RequestChatPut(pm.ChatRoomID, "hello", d)));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestChatPut(pm.ChatRoomID, "again", d)));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestChatGetN(pm.ChatRoomID, 1, d)));
		// RequestChatGetN with 1 returns only the latest line. The server's line at index 1 holds
		// "again".
		Assert.Single(pm.ChatMessages);
		Assert.Equal(new string[] { "again" }, server.ChatRooms[(string)pm.ChatRoomID].Lines[1].Texts.Select(t => ((MetaUTF8String)t).text));
		// the chat cache takes the hash of the room's state
		Assert.False(MenuFixture.Server.Send(d => pm.RequestChatGetAll(pm.ChatRoomID, 5, d)));
		Assert.Equal("2", pm.globalChat.chatHash);
	}

	[Fact]
	public void PvP_AttackAnotherPlayersBaseAndBuyAShield()
	{
		LogIn();
		Account other = new Account();
		other.ID = "P-other";
		other.Profile.Name = new MetaUTF8String("Rival");
		// The rival's card gives its base something to take, and a finished attack pays 10 of it.
		other.Cards.Add(new MetaCard { ExternalID = Server.Cash, InternalID = "C-other", Data = new string[] { "100" } });
		server.Players[other.ID] = other;
		Assert.False(MenuFixture.Server.Send(pm.RequestPvPHeartBeat));
		MetaPvPBase target = pm.PvpBases.Single();
		Assert.Equal("Rival", target.Name.text);
		// attackCost is used as a reward string, so the player can afford the attack.
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward(MonoSingletonAuto<PVPManager>.Instance.attackCost, d)));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPvPAttack(target.InternalID, d)));
		int cash0 = pm.Cash();
		// an attack ends only once started
		Assert.True(MenuFixture.Server.Send(d => pm.RequestPvPAttackEnd(true, 1, 0, 0, new string[0], d)));
		Assert.False(MenuFixture.Server.Send(pm.RequestPvPAttackStart));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPvPAttackEnd(true, 1, 0, 0, new string[0], d)));
		Assert.Equal(cash0 + 10, pm.Cash());
		Assert.Equal(MetaPvPBaseState.Destroyed, pm.PvpBases.Single().State);
		Assert.True(other.BattleLog.Single().Defeated);

		int days = MetaConstsManager.metaConsts.pvpShieldDays[0];
		// Takes the second colon-separated field of the first shield cost. For example, "a:50"
		// gives a price of 50.
		int price = int.Parse(MetaConstsManager.metaConsts.pvpShieldCosts[0].Split(':')[1]);
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18000:" + price, d)));
		int gold0 = pm.Gold();
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPvPBuyShield(days, d)));
		// Allows a minute's slack between the server's clock and the test's clock.
		Assert.True(pm.PvpData.ShieldTime.Time() > DateTime.UtcNow.AddDays(days).AddMinutes(-1));
		Assert.Equal(gold0 - price, pm.Gold());
	}

	[Fact]
	public void LeaderboardsAndLeagues_RankThePlayersByXP()
	{
		LogIn();
		Account other = new Account();
		other.ID = "P-other";
		other.Profile.Name = new MetaUTF8String("Rival");
		// With 100 XP the rival tops the board. Our OurPosition of 1 is the row after the rival's
		// index 0.
		other.Cards.Add(new MetaCard { ExternalID = Server.XP, InternalID = "C-other", Data = new string[] { "100" } });
		server.Players[other.ID] = other;
		Assert.False(MenuFixture.Server.Send(pm.RequestPersonalLB));
		Assert.Equal("Rival", pm.LBPersonal.Top50[0].Name.text);
		Assert.Equal(1, pm.LBPersonal.OurPosition);
		Assert.False(MenuFixture.Server.Send(pm.RequestPersonalLeague));
		Assert.Equal(2, pm.LeaguePersonal.Members.Count);
		Assert.False(MenuFixture.Server.Send(pm.RequestCartelLB));
		// Neither player is in a cartel, so the cartel board is empty.
		Assert.Empty(pm.LBCartel.Top50);
	}

	[Fact]
	public void Profile_RenameAndPeekAnother()
	{
		LogIn();
		Assert.False(MenuFixture.Server.Send(d => pm.RequestProfileRename("Big Boss", d)));
		Assert.Equal("Big Boss", pm.GetName());
		Assert.Equal("Big Boss", Me().Profile.Name.text);

		Account other = new Account();
		other.ID = "P-other";
		other.Profile.Name = new MetaUTF8String("Rival");
		server.Players[other.ID] = other;
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPeekProfile("P-other", d)));
		Assert.Equal("Rival", pm.ProfilePeek.Name.text);
	}

	[Fact]
	public void AProfileReplyLeavesTheServerClockThatConnectSet()
	{
		LogIn();
		// After two seconds, a client clock that was reset or frozen by the profile reply would
		// fall outside the range below.
		System.Threading.Thread.Sleep(2000);
		Assert.False(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.InRange((DateTime.UtcNow - pm.GetServerTime()).TotalSeconds, -0.5, 1.5);
	}

	[Fact]
	public void EachRainSpecialIsACardOfTheRainDaysSpecialGacha()
	{
		LogIn();
		// Sets a rain day on the server's copy of the profile before the daily login manager's
		// request.
		Me().Profile.RainDay = 1;
		int cash = pm.Cash();
		// Taken before the request, so the rewards gathered afterwards can be checked for the two
		// new gacha cards.
		pm.SnapshotCards();
		bool? error = null;
		MonoSingletonAuto<DailyLoginManager>.Instance.RequestEndMakeItRain(1, 80, 2, e => error = e);
		// The callback's argument is the error flag, so a null means no reply has arrived yet.
		MenuFixture.RunUntil(() => error.HasValue);
		Assert.Equal(cash + 80, pm.Cash());
		int gacha = CardDefinitionManager.Instance.FriendlyIDToExternalID("gachaBronze");
		Assert.Equal(2, new RewardCardHelper().GatherRewards().FindAll(c => c.ExternalID == gacha).Count);
	}
}
