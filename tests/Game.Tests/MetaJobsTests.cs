using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The meta jobs that the first meta tests leave, each run once through the game's classes,
/// against the game server stand-in started in-process on a free port with the repository's data/ folder.
/// </summary>
public class MetaJobsTests : EngineReset, IDisposable
{
	readonly Server server;
	ProfileManager pm;
	string resources;

	public MetaJobsTests()
	{
		server = MenuFixture.StartServer();
	}

	public void Dispose()
	{
		server.Stop();
		ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
		MenuFixture.DropResources(resources);
	}

	void LogIn()
	{
		pm = MenuFixture.LogIn();
	}

	// runs a coroutine of the game on a host to its end
	static void Run(MonoBehaviour host, IEnumerator routine)
	{
		bool done = false;
		host.StartCoroutine(Wrap(routine, () => done = true));
		MenuFixture.RunUntil(() => done);
	}

	static IEnumerator Wrap(IEnumerator routine, Action onEnd)
	{
		yield return routine;
		onEnd();
	}

	GameServer.Player Me()
	{
		return server.Players[(string)pm.GetUID()];
	}

	void Give(string reward)
	{
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward(reward, d)));
	}

	// the store as the scene holds it: the billing agent with its products, the receipt queue running
	PurchaseManager StartStore(params string[] skus)
	{
		new GameObject("SmartIAPAgent").AddComponent<SmartIAPAgent>().consumableProductSkus = skus;
		PurchaseManager store = MonoSingletonAuto<PurchaseManager>.Instance;
		store.StartReceiptQueues();
		MenuFixture.RunUntil(() => store.ProcessingReceipts);
		return store;
	}

	[Fact]
	public void GoogleSignInNeverSucceedsSoTheProfileStaysUnlinked()
	{
		LogIn();
		MetaID first = pm.GetUID();
		Assert.Equal("G", pm.GetLoginHandlerAuthProvider());
		Assert.False(MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IsUserAuthenticated());
		Assert.Equal(ProfileManager.ProfilePermutationEnum.NoAuthAccountProfNotLinked, pm.GetProfilePermutationEnum());
		Assert.False(pm.IsProfileSecured());
		Assert.False(pm.IsLoginHandlerExecuting());

		// the stored profile is gone from the server (profile error 4): the player is told, and a new profile is made
		server.Players.Clear();
		LogIn();
		Assert.NotEqual(first, pm.GetUID());
		Assert.Equal((string)pm.GetUID(), server.Players.Single().Key);
		Assert.False(pm.IsProfileSecured());
	}

	[Fact]
	public void CardArtTakesASlotPerImageAndFreesItWhenTheLastCardLetsGo()
	{
		CardMaterialManager materials = MonoSingletonAuto<CardMaterialManager>.Instance;
		List<string> loaded = new List<string>();
		// as a card UI: once the material is there the card adds its reference
		AssetManager.AssetLoadedDelegate onLoaded = aref =>
		{
			if (materials.AddAsset(aref.AssetPath))
			{
				loaded.Add(aref.AssetPath);
			}
		};

		// the large card slots (four) all take an image; a fifth finds no free slot
		for (int i = 0; i < 4; i++)
		{
			Assert.True(materials.LoadAsset("Cards/G4Large" + i + ".mat", onLoaded, CardDefinitionManager.CardGFXType.Large));
		}
		Assert.False(materials.LoadAsset("Cards/G4Large4.mat", onLoaded, CardDefinitionManager.CardGFXType.Large));
		Assert.True(materials.AreAssetsLoading());
		for (int i = 0; i < 3; i++)
		{
			PlayerLoop.RunFrame(0.02f);
		}
		Assert.False(materials.AreAssetsLoading());
		Assert.Equal(4, loaded.Count);
		Assert.NotNull(AssetManager.FindAsset("Cards/G4Large2.mat").Asset);

		// a small card goes to its own slots; a material no slot holds is let go at once
		Assert.True(materials.LoadAsset("Cards/G4Small.mat", onLoaded, CardDefinitionManager.CardGFXType.Small));
		Assert.False(materials.AddAsset("Cards/G4NoSlot.mat"));

		// the last card that shows an image releases it: its slot takes the next image
		materials.RemoveAsset("Cards/G4Large2.mat");
		Assert.Null(AssetManager.FindAsset("Cards/G4Large2.mat"));
		Assert.True(materials.LoadAsset("Cards/G4Large4.mat", onLoaded, CardDefinitionManager.CardGFXType.Large));
		PlayerLoop.RunFrame(0.02f);
		PlayerLoop.RunFrame(0.02f);
		Assert.Contains("Cards/G4Large4.mat", loaded);
		Assert.Contains("Cards/G4Small.mat", loaded);

		// a card that asks for an image while it is still preloading gets it when the preload ends
		Assert.True(materials.PreLoadAsset("Cards/G4Preloaded.mat", CardDefinitionManager.CardGFXType.Small));
		Assert.True(materials.LoadAsset("Cards/G4Preloaded.mat", onLoaded, CardDefinitionManager.CardGFXType.Small));
		MenuFixture.RunUntil(() => materials.preLoadCount == 0);
		Assert.Contains("Cards/G4Preloaded.mat", loaded);

		// leaving the menus unloads every image
		materials.Reset();
		Assert.Null(AssetManager.FindAsset("Cards/G4Large0.mat"));
		Assert.Null(AssetManager.FindAsset("Cards/G4Small.mat"));
	}

	[Fact]
	public void ACraftPartIsFittedOnlyToAWeaponOfItsOwnType()
	{
		LogIn();
		Give("PistolBase");
		Give("craftPistolBarrel");
		Give("craftShotgunBarrel");
		CardDefinitionManager definitions = MonoSingletonAuto<CardDefinitionManager>.Instance;
		MetaCard pistol = pm.GetCards().Single(c => c.ExternalID == definitions.FriendlyIDToExternalID("PistolBase"));
		MetaCard barrel = pm.GetCards().Single(c => c.ExternalID == definitions.FriendlyIDToExternalID("craftPistolBarrel"));
		WeaponManager.CraftingEditor editor = WeaponManager.GetCraftingEditor();
		editor.InitFromCard(pistol, pm.GetCards());
		Assert.Equal("Pistol", editor.editingWeaponType);
		Assert.Equal("Body", editor.editingPartType);
		WeaponManager.CraftingWeapon weapon = editor.EditingWeapon();

		// a shotgun barrel does not fit the pistol: nothing is sent
		bool? error = null;
		weapon.CommitToProfile(pistol.InternalID, definitions.FriendlyIDToExternalID("craftShotgunBarrel"), e => { error = e; return true; });
		PlayerLoop.RunFrame(0.02f);
		Assert.Null(error);

		// the pistol barrel is fitted and saved with the weapon on the server
		weapon.CommitToProfile(pistol.InternalID, barrel.ExternalID, e => { error = e; return true; });
		MenuFixture.RunUntil(() => error.HasValue);
		Assert.False(error.Value);
		Assert.Contains((string)barrel.InternalID, pm.FindCard(pistol.InternalID).Data);
		Assert.Contains((string)barrel.InternalID, Me().Cards.Single(c => c.InternalID == pistol.InternalID).Data);
	}

	[Fact]
	public void WardrobePartsStepRoundTheirSlotAndRefreshFromTheProfile()
	{
		// the part prefabs ship beside the game's resources, blank; the second torso's art is missing
		string data = Server.FindDataFolder();
		resources = Path.Combine(Path.GetTempPath(), "MetaJobs-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(Path.Combine(data, "Resources"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(resources, Path.GetRelativePath(Path.Combine(data, "Resources"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		foreach (Match prefab in Regex.Matches(File.ReadAllText(Path.Combine(data, "CharacterPartCards.JSON")), "\"prefabPath\": \"([^\"]+)\""))
		{
			string path = Path.Combine(resources, prefab.Groups[1].Value + ".prefab");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			if (prefab.Groups[1].Value != "Characters/Male/Torso2")
			{
				File.WriteAllText(path, string.Empty);
			}
		}
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", resources);
		LogIn();
		Run(pm, CharacterManager.Instance.ValidateCards_Async());
		CardDefinitionManager definitions = MonoSingletonAuto<CardDefinitionManager>.Instance;
		CharacterManager.CraftCharacter male = PlayerManager.Instance.CraftingCharacter(CraftCharacterContext.Player, "Male");
		int head1 = definitions.FriendlyIDToExternalID("partMaleHead1");
		int head2 = definitions.FriendlyIDToExternalID("partMaleHead2");
		Assert.Equal(head1, male.EquippedPartExternalID("Head"));

		// two heads: next, next wraps round, previous wraps back
		Assert.Equal(head2, male.SelectNextPart("Head"));
		Assert.Equal(head1, male.SelectNextPart("Head"));
		Assert.Equal(head2, male.SelectPreviousPart("Head"));
		// the torso without its art is not offered: next stays on the first
		int torso1 = definitions.FriendlyIDToExternalID("partMaleTorso1");
		Assert.Equal(torso1, male.SelectNextPart("Torso"));
		// a female head is not put on the male
		male.UpdateFromParts(new[] { definitions.FriendlyIDToExternalID("partFemaleHead1") });
		Assert.Equal(head2, male.EquippedPartExternalID("Head"));

		// the refresh puts back what the profile holds
		PlayerManager.Instance.UpdateAllCraftPlayersFromProfile();
		Assert.Equal(head1, male.EquippedPartExternalID("Head"));
	}

	[Fact]
	public void AbilityCardsAreEquippedOnceEachAndDeEquipped()
	{
		LogIn();
		Give("abilityArmour_1");
		Give("abilityDamage_1");
		CardDefinitionManager definitions = MonoSingletonAuto<CardDefinitionManager>.Instance;
		MetaCard armour = pm.GetCards().Single(c => c.ExternalID == definitions.FriendlyIDToExternalID("abilityArmour_1"));
		MetaCard damage = pm.GetCards().Single(c => c.ExternalID == definitions.FriendlyIDToExternalID("abilityDamage_1"));
		MetaAbilityManager abilities = MonoSingletonAuto<MetaAbilityManager>.Instance;

		Assert.True(abilities.EquipAbilityCard(armour.InternalID));
		Assert.True(abilities.EquipAbilityCard(damage.InternalID));
		// already equipped: not a second time
		Assert.True(abilities.EquipAbilityCard(armour.InternalID));
		Assert.Equal(new[] { "abilityArmour_1", "abilityDamage_1" }, abilities.EquippedAbilityFriendlyIDs());
		Assert.True(abilities.AbilityCardEquipped(damage));
		// the armour card raises the player's armour by its 5%, the damage card adds its term to the player's shots
		Assert.Equal(10.5f, abilities.ModifyStat(10f, "PlayerArmour", false), 3);
		WeaponProjectile gun = new GameObject("Gun").AddComponent<WeaponProjectile>();
		gun.attackDamageHandler = new DamageHandler();
		Assert.EndsWith(" BASE%105", abilities.ModifyPlayerDamageString("BASE=20", gun));

		abilities.DeEquipAbilityCard(armour.InternalID);
		abilities.DeEquipAbilityCard(armour.InternalID);
		Assert.Equal(new[] { "abilityDamage_1" }, abilities.EquippedAbilityFriendlyIDs());
		Assert.False(abilities.AbilityCardEquipped(armour));
		abilities.DeEquipAbilityCards();
		Assert.Empty(abilities.EquippedAbilityCards());
	}

	[Fact]
	public void XPRaisesTheLevelAndTheRewardCheckCatchesTheTopStripUp()
	{
		LogIn();
		Assert.Equal(1, PlayerPromotionData.GetLevel());
		Give("commodityXP:350");

		// 350 XP: level 3 of the table (300), a promotion level with its reward cards, a sixth of the way to level 4 (600)
		Assert.Equal(3, PlayerPromotionData.GetLevel());
		Assert.True(PlayerPromotionData.GetIsPromotionLevel(3));
		Assert.False(PlayerPromotionData.GetIsPromotionLevel(4));
		Assert.Equal(new[] { "commodityGold:10", "gachaBronze" }, PlayerPromotionData.GetRewardsForPromotionLevel(3));
		Assert.Equal(50f / 300f, PlayerPromotionData.GetNormalisedLevelProgress(), 4);
		Assert.Equal(250f, PlayerPromotionData.GetXPRequiredForNextLevel());
		Assert.Equal(5, PlayerPromotionData.GetNextPromotionLevel(3));
		Assert.Equal(6, PlayerPromotionData.GetMaxAttributeLevel(ProfileManager.Attribute.Armour));

		// the top strip rolls over while the last rewarded XP is on a lower level; the server's check ends it
		Assert.True(PlayerPromotionData.GetLevel(pm.GetProfile().LastXPReward) < PlayerPromotionData.GetLevel());
		Assert.False(MenuFixture.Server.Send(pm.RequestCheckXPReward));
		Assert.Equal(3, PlayerPromotionData.GetLevel(pm.GetProfile().LastXPReward));

		// past the last level of the table: the last level, full, nothing more to earn
		Give("commodityXP:5000");
		Assert.Equal(5, PlayerPromotionData.GetLevel());
		Assert.Equal(1f, PlayerPromotionData.GetNormalisedLevelProgress());
		Assert.Equal(0f, PlayerPromotionData.GetXPRequiredForNextLevel());
		Assert.Equal(5, PlayerPromotionData.GetNextPromotionLevel(5));
	}

	[Fact]
	public void DailyLoginOpensAfterItsHoursShowsTheComingDaysAndPaysTheRain()
	{
		LogIn();
		DailyLoginManager daily = MonoSingletonAuto<DailyLoginManager>.Instance;
		Assert.False(daily.IsVisible());
		Give("commodityProgression:1");
		Assert.True(daily.IsVisible());
		// it opens some hours after the first login
		Assert.False(daily.IsActive());
		Assert.Equal(pm.GetProfile().FirstLogin.Time().AddHours(MetaConstsManager.metaConsts.dailyLoginMinHours), daily.GetOpenTime());
		Me().Profile.FirstLogin = new ServerTime(DateTime.UtcNow.AddHours(-MetaConstsManager.metaConsts.dailyLoginMinHours - 1));
		Assert.False(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.True(daily.IsActive());

		// the four coming days, a day apart; past the table's last day that day goes on
		IList<DailyLoginDisplay> days = daily.GetActiveRewards();
		Assert.Equal(new[] { 0, 1, 2, 3 }, days.Select(d => d.rainData.day));
		Assert.Equal(new[] { 100, 200, 400, 400 }, days.Select(d => d.rainData.cashValue));
		Assert.Equal(TimeSpan.FromDays(1), days[1].startTime.Time() - days[0].startTime.Time());

		// the rain of the first day is paid and its result kept; the days move on
		int cash0 = pm.Cash();
		bool? error = null;
		daily.RequestEndMakeItRain(0, 80, 0, e => error = e);
		MenuFixture.RunUntil(() => error.HasValue);
		Assert.False(error.Value);
		Assert.Equal(cash0 + 80, pm.Cash());
		Assert.Equal("0|80|0|100", PlayerPrefsHelper.ReadString("dlMIRRes_D0", string.Empty));
		Assert.Equal(1, daily.GetActiveRewards()[0].rainData.day);
	}

	[Fact]
	public void ConstantRewardIsClaimedOnceThenCountsDownToTheNext()
	{
		LogIn();
		ConstantRewardManager rewards = MonoSingletonAuto<ConstantRewardManager>.Instance;
		// a new profile's rewards are due from its creation
		MenuFixture.RunUntil(() => rewards.RewardAvailable(0) && rewards.RewardAvailable(1));
		int cash0 = pm.Cash();

		bool? error = null;
		rewards.ClaimActiveReward(0, e => error = e);
		MenuFixture.RunUntil(() => error.HasValue);
		Assert.False(error.Value);
		Assert.Equal(cash0 + 250, pm.Cash());
		Assert.Equal(25, pm.XP());

		// the next one of the slot is due after the first row's hour
		Assert.Equal(1, rewards.ActiveConstantRewards()[0]);
		Assert.False(rewards.RewardAvailable(0));
		Assert.InRange(rewards.GetRewardTimeRemaining(0).TotalMinutes, 58, 60);
		rewards.SyncRewards();

		// claimed again before its time: answered at once, nothing given
		error = null;
		rewards.ClaimActiveReward(0, e => error = e);
		Assert.False(error.Value);
		Assert.Equal(cash0 + 250, pm.Cash());

		// the constant slot takes the second row, then has none left
		error = null;
		rewards.ClaimActiveReward(1, e => error = e);
		MenuFixture.RunUntil(() => error.HasValue);
		Assert.Equal(cash0 + 500, pm.Cash());
		error = null;
		Me().Profile.ConstantRewardTime = Server.Now();
		Me().Profile.ConstantRewardIndex = 2;
		Assert.False(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.False(rewards.RewardValid(1));
		Assert.False(rewards.RewardAvailable(1));
	}

	[Fact]
	public void AnOfferIsPickedAtItsTriggerPointWhenItsEventCameAndItsExpressionHolds()
	{
		LogIn();
		StartStore("starterpack", "healthpack");
		OfferManager offers = MonoSingletonAuto<OfferManager>.Instance;
		offers.InitOffers();
		string mainMenu = OfferManager.triggerPointID_OnMainMenu_Begin;
		Assert.Equal(string.Empty, offers.ProcessTriggerPoint(mainMenu));

		// a level up with less than 50 gold: the starter pack, once
		Assert.True(pm.Gold() < 50);
		offers.OnTriggerPointEvent(OfferManager.triggerPointEventID_LevelUpPlayer);
		Assert.Equal("offer1", offers.ProcessTriggerPoint(mainMenu));
		Assert.Equal(string.Empty, offers.ProcessTriggerPoint(mainMenu));
		Assert.Equal(100, offers.OfferGold("offer1"));
		// with 50 gold its expression no longer holds
		Give("commodityGold:50");
		offers.OnTriggerPointEvent(OfferManager.triggerPointEventID_LevelUpPlayer);
		Assert.Equal(string.Empty, offers.ProcessTriggerPoint(mainMenu));

		// a failed mission waits for the main menu, not the cartel menu
		offers.OnTriggerPointEvent(OfferManager.triggerPointEventID_FailMission);
		Assert.Equal(string.Empty, offers.ProcessTriggerPoint(OfferManager.triggerPointID_OnCartelMenu_End));
		Assert.Equal("offer2", offers.ProcessTriggerPoint(mainMenu));
		Assert.Equal("healthpack", offers.OfferIAP("offer2"));
		Assert.Equal(2, offers.OfferItemCount("offer2", "commodityToken:5"));
		// consumed on the server: not offered again
		Assert.False(MenuFixture.Server.Send(d => pm.RequestConsumeOffer("offer2", d)));
		offers.OnTriggerPointEvent(OfferManager.triggerPointEventID_FailMission);
		Assert.Equal(string.Empty, offers.ProcessTriggerPoint(mainMenu));
	}

	[Fact]
	public void StorePurchaseIsPreValidatedThenEndsUnpaid()
	{
		LogIn();
		// the menu, whose wait spinner shows while the server pre-validates
		MenuFixture.Start("Common:MenuScene_Overlays");
		MenuFixture.Overlays();
		List<PurchaseManager.PurchaseErrorCodes> results = new List<PurchaseManager.PurchaseErrorCodes>();
		// before the store has its items: refused at once
		MonoSingletonAuto<PurchaseManager>.Instance.RequestPurchase(new PurchaseManager.IapItem { productId = "gold_small" }, false, (code, text) => results.Add(code));
		Assert.Equal(new[] { PurchaseManager.PurchaseErrorCodes.Cache }, results);
		results.Clear();

		PurchaseManager store = StartStore("gold_small", "gold_large");
		Assert.Equal(1, store.GetCacheItem("gold_small").priceTier);
		Assert.Equal(2, store.GetCacheItem("gold_large").priceTier);
		int gold0 = pm.Gold();
		store.PrepareToPurchase(0);
		store.RequestPurchase(store.GetCacheItem("gold_large"), false, (code, text) => results.Add(code));
		MenuFixture.RunUntil(() => results.Count > 0);
		store.RequestPurchase(store.GetCacheItem("gold_small"), false, (code, text) => results.Add(code));
		MenuFixture.RunUntil(() => results.Count > 1);

		// the billing stand-in sells nothing: each purchase fails after the server's pre-validation, no gold is given
		Assert.Equal(new[] { PurchaseManager.PurchaseErrorCodes.Failed, PurchaseManager.PurchaseErrorCodes.Failed }, results);
		Assert.Equal(gold0, pm.Gold());
		Assert.Equal("gold_small", store.PurchaseIapId);
		Assert.Equal(store.GetCacheItem("gold_small").quantity, store.PurchaseGoldQuantity);
	}

	[Fact]
	public void SoftCurrencyPurchasesPayInCashGoldOrTokensAndRefuseWhatIsShort()
	{
		LogIn();
		MetaPurchaseManager shop = MonoSingletonAuto<MetaPurchaseManager>.Instance;
		PurchaseItem barrel = shop.GetPurchaseItem("weaponPistolBarrel");
		PurchaseItem stock = shop.GetPurchaseItemsByCardIDAndContext("craftPistolStock", "weapon").Single();
		Assert.Equal(2, shop.GetPurchaseItemsByCardIDAndContext("gachaBronze", "cardEvent").Count);
		Assert.Null(shop.GetPurchaseItemsByCardIDAndContext("gachaBronze", "weapon"));
		Give("commodityCash:" + barrel.CashCost);
		Give("commodityToken:" + (stock.TokenCost - 1));
		int cash0 = pm.Cash();

		// enough cash: the shop's check lets the purchase through and the server takes the cash for the part
		bool? error = null;
		MenuMode_Helpers.AttemptPurchaseWithCash(barrel.CashCost, e => error = e, false);
		Assert.False(error.Value);
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPurchaseItem(barrel.id, d)));
		Assert.Equal(cash0 - barrel.CashCost, pm.Cash());
		Assert.Single(pm.GetCards(), c => c.ExternalID == MonoSingletonAuto<CardDefinitionManager>.Instance.FriendlyIDToExternalID("craftPistolBarrel"));

		// one token short: refused before the server is asked
		error = null;
		MenuMode_Helpers.AttemptPurchaseWithToken(stock.TokenCost, e => error = e);
		Assert.True(error.Value);

		// gold: short, then enough, and the server takes the gold
		error = null;
		MenuMode_Helpers.AttemptPurchaseWithGold(pm.Gold() + 1, e => error = e);
		Assert.True(error.Value);
		Give("commodityGold:" + stock.GoldCost);
		int gold0 = pm.Gold();
		error = null;
		MenuMode_Helpers.AttemptPurchaseWithGold(stock.DiscountGoldCost, e => error = e);
		Assert.False(error.Value);
		Assert.False(MenuFixture.Server.Send(d => pm.RequestPurchaseItem(stock.id, d)));
		Assert.Equal(gold0 - stock.DiscountGoldCost, pm.Gold());
	}

	[Fact]
	public void TheMembersCartelIsFetchedAndItsEntryFollowsLevelOrTrophies()
	{
		LogIn();
		// in no cartel: nothing is asked
		bool? error = null;
		Run(pm, CartelHelpers.RequestCartelData_Async(e => error = e));
		Assert.False(error.Value);
		Assert.Null(pm.CartelData);

		Give("commodityCash:" + MetaConstsManager.metaConsts.cartelCostToCreate);
		Assert.False(MenuFixture.Server.Send(d => pm.RequestCreateCartel("Crew", "motto", 2, (MetaCartel.Accessibility)0, 3, d)));
		MetaCartel onServer = server.Cartels[(string)pm.GetProfile().CartelUID].Data;
		onServer.MinLevel = 4;
		onServer.MinTrophies = 20;
		error = null;
		Run(pm, CartelHelpers.RequestCartelData_Async(e => error = e));
		Assert.False(error.Value);
		Assert.Equal(4, pm.CartelData.MinLevel);
		Assert.Equal(MetaCartelRank.Leader, pm.CartelMember.Rank);

		// entry by level, or by trophies where the tweak sheet says so
		Assert.False(CartelHelpers.CheckCartelJoinCriteria(3, 50, pm.CartelData));
		Assert.True(CartelHelpers.CheckCartelJoinCriteria(4, 0, pm.CartelData));
		MetaConstsManager.metaConsts.cartelLimitEntryByTrophy = true;
		Assert.False(CartelHelpers.CheckCartelJoinCriteria(4, 0, pm.CartelData));
		Assert.True(CartelHelpers.CheckCartelJoinCriteria(1, 20, pm.CartelData));

		// a list of cartels: the lowest entry first, then the most members
		List<MetaCartel> found = new List<MetaCartel> { new MetaCartel { MinTrophies = 30 }, new MetaCartel { MinTrophies = 10, NumMembers = 2 }, new MetaCartel { MinTrophies = 10, NumMembers = 5 } };
		found.Sort(CartelHelpers.Compare);
		Assert.Equal(new[] { 5, 2, 0 }, found.Select(c => c.NumMembers));
	}

	[Fact]
	public void LiveEventPeriodsFollowTheServerClock()
	{
		LogIn();
		// the event's times are milliseconds of the server's clock
		long now = pm.GetServerTime().Ticks / 10000;
		long hour = 3600L * 1000;
		MetaEventManager.eventItem = new MetaEventManager.EventItem { name = "Raid", preStart = now - hour, start = now + hour, end = now + 3 * hour, postEnd = now + 4 * hour };
		Assert.Equal(MetaEventManager.EventPeriod.Notify, MetaEventManager.GetEventPeriod());
		Assert.InRange(MetaEventManager.GetTimeToNextPeriod().TotalMinutes, 59, 60);

		MetaEventManager.eventItem.start = now - hour;
		Assert.Equal(MetaEventManager.EventPeriod.Active, MetaEventManager.GetEventPeriod());
		Assert.InRange(MetaEventManager.GetTimeToNextPeriod().TotalMinutes, 179, 180);
		MetaEventManager.eventItem.end = now - 1;
		Assert.Equal(MetaEventManager.EventPeriod.Ended, MetaEventManager.GetEventPeriod());

		// past the time to pick up the rewards: no event
		MetaEventManager.eventItem.postEnd = now - 1;
		Assert.Equal(MetaEventManager.EventPeriod.Inactive, MetaEventManager.GetEventPeriod());
		Assert.Equal(TimeSpan.Zero, MetaEventManager.GetTimeToNextPeriod());
	}

	[Fact]
	public void TheServersExperimentAtLogInSetsTheStoreQuantitiesItNames()
	{
		LogIn();
		Assert.Equal("7", MetaExperimentManager.GetExperimentValue("goldPurchase").Id);
		Assert.Equal("goldPurchase", MetaExperimentManager.GetSelectedExperiment().Name);
		Assert.Null(MetaExperimentManager.GetExperimentValue("videoAdNetwork"));

		// the receipt queue applies the experiment: the small pack gives 800, the others keep theirs
		PurchaseManager store = StartStore("gold_small", "gold_large");
		Assert.Equal(800, store.GetCacheItem("gold_small").quantity);
		Assert.Equal(800, store.GetCacheItem("gold_small").offerQuantity);
		Assert.Equal(1000, store.GetCacheItem("gold_large").quantity);
		// the store's product that the experiment leaves is counted as not set
		Assert.Equal(1, store.UpdateIapQuantities());
	}

	[Fact]
	public void LocalNotificationsAreScheduledOnSuspendAndCancelledOnResume()
	{
		EtceteraAndroid.scheduledNotifications.Clear();
		GameObject host = new GameObject("Notifications");
		ZALVATIANotificationManager notifications = host.AddComponent<ZALVATIANotificationManager>();
		host.AddComponent<ZALVATIANotificationTasks>();
		PlayerLoop.RunFrame(0.02f);
		// before the login nothing can be scheduled
		notifications.OnApplicationPause(true);
		Assert.Empty(EtceteraAndroid.scheduledNotifications);
		notifications.OnApplicationPause(false);

		LogIn();
		notifications.OnApplicationPause(true);
		Dictionary<string, long> due = EtceteraAndroid.scheduledNotifications.Values.ToDictionary(n => (string)JsonMapper.ToObject(n.extraData)["ID"], n => n.secondsFromNow);
		// the come-back reminders after the tweak sheet's hours, and the health refill
		Assert.Equal(24 * 3600, due["NotPlayedRecently-Short"]);
		Assert.Equal(72 * 3600, due["NotPlayedRecently-Medium"]);
		Assert.Equal(168 * 3600, due["NotPlayedRecently-Long"]);
		Assert.True(due["HealthRestored"] > 0);
		// each carries its text, not its key
		Assert.All(EtceteraAndroid.scheduledNotifications.Values, n => Assert.DoesNotContain("NOTIF_", n.title + n.subtitle));
		notifications.OnApplicationPause(false);
		Assert.Empty(EtceteraAndroid.scheduledNotifications);
	}

	[Fact]
	public void AnalyticsCountsSessionsOnTheProfileAndWritesThemToTheServer()
	{
		LogIn();
		AnalyticsDataManager analytics = MonoSingletonAuto<AnalyticsDataManager>.Instance;
		Me().AnalyticData = new[] { "v0", "4" };
		bool? error = null;
		Run(analytics, analytics.PlayerProfileChanged_Async(e => error = e));
		Assert.False(error.Value);
		// the profile's four sessions are read; the first profile of a run starts, ends and starts again
		Assert.Equal(6, analytics.sessionSequenceLifetime);

		// the periodic write sends the changed values to the server
		MenuFixture.RunUntil(() =>
		{
			PlayerLoop.RunFrame(5f);
			return Array.IndexOf(Me().AnalyticData, "v0") == 0 && Me().AnalyticData[1] == "6";
		});

		// the profile going away closes its session and writes it; no later counting
		analytics.PlayerProfileChanging();
		Assert.Equal(6, analytics.sessionSequenceLifetime);
	}

	[Fact]
	public void SaveYourProfileIsAskedInTheMainMenuAfterAChosenLevelUpOrAPurchase()
	{
		LogIn();
		MenuController menu = MenuFixture.Start("Common:MenuScene_Overlays");
		ModalDialog dialog = null;
		MenuFixture.Overlays(overlays =>
		{
			MenuFixture.Build(overlays, "UIRoot:Dialog");
			GameObject root = MenuFixture.Find<UIRoot>(overlays, "UIRoot:Dialog").gameObject;
			MenuFixture.Build(root, "TextBlock:Title", "TextBlock:Prompt", "Image: Banner", "Grid: Card/Card 1/Button: Card", "Grid: CashForGold/TextBlock: CashForGold Value",
				"Button: Close", "Button: Text/TextBlock", "Button: AlternateText/TextBlock", "Button: Soft Currency/TextBlock", "Button: Hard Currency/TextBlock");
			dialog = root.AddComponent<ModalDialog>();
		});
		MenuController.SetMode(MenuController.MenuModes.mainMenu);
		new GameObject("ProfileSavedChecker").AddComponent<ProfileSavedChecker>();
		float delay = MetaConstsManager.metaConsts.savePopupMainMenuDelay;

		// level 2 is not one the tweak sheet asks at, level 3 is a promotion level (its own screen): no prompt
		EventManager.BroadcastEvent("OnLevelUp", null, new LevelUpEventArgs { Level = 2, TargetLevel = 3 });
		MenuFixture.Frames((int)(delay * 30) + 10);
		Assert.False(dialog.Showing());

		// level 6 is: after the main menu's delay the unsecured profile is asked to be saved
		EventManager.BroadcastEvent("OnLevelUp", null, new LevelUpEventArgs { Level = 6, TargetLevel = 6 });
		MenuFixture.Frames((int)(delay * 30) - 10);
		Assert.False(dialog.Showing());
		MenuFixture.Frames(20);
		Assert.True(dialog.Showing());
		Assert.Equal(TextManager.Msg("SAVEPOPUP_Body_Android"), MenuFixture.Find<UITextBlock>(dialog.gameObject, "TextBlock:Prompt").Text);
	}

	[Fact]
	public void TutorialStatusIsReadFromAndWrittenToTheServer()
	{
		LogIn();
		TutorialEventManager tutorials = MonoSingletonAuto<TutorialEventManager>.Instance;
		Me().ClientData = new[] { "T2:1" };
		Run(tutorials, tutorials.ReadStatus_Async());

		// no criteria and in the current on-boarding set: active; done on the server: complete
		Assert.True(tutorials.IsActive("selectHomeState"));
		Assert.False(tutorials.IsPending("selectHomeState"));
		Assert.True(tutorials.IsComplete("afterMission2"));
		Assert.False(tutorials.IsActive("afterMission2"));
		// its criteria not met: pending
		Assert.False(tutorials.IsActive("buildMobBank"));
		Assert.True(tutorials.IsPending("buildMobBank"));
		Assert.False(tutorials.IsActive("noSuchTutorial"));
		Assert.False(tutorials.IsPending("noSuchTutorial"));

		// consumed: written to the server with the others
		tutorials.Consume("selectHomeState");
		tutorials.Consume("noSuchTutorial");
		MenuFixture.RunUntil(() => Me().ClientData.Contains("T1:1"));
		Assert.Contains("T2:1", Me().ClientData);
		Assert.Contains("T3:0", Me().ClientData);
		Assert.False(tutorials.IsActive("selectHomeState"));
		Run(tutorials, tutorials.ReadStatus_Async());
		Assert.True(tutorials.IsComplete("selectHomeState"));
	}
}
