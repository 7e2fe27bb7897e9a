using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// The main map screen (MenuMode_MainMenu and its MapUI), entered from the menu with the
/// player logged in to the game server stand-in; the map scene holds only what the screen binds.
/// </summary>
public class MainMapTests : EngineReset, IDisposable
{
	readonly MenuFixture.Server server;
	GameObject scene;
	GameObject overlays;
	string resources;

	public MainMapTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		MenuMode_MainMenu.MapUI.selectedPickHomeStateIndex = 16;
		MenuMode_MainMenu.MapUI.selectedBuildMobBankStateIndex = 0;
		MenuMode_MainMenu.MapUI.refreshResourceIcons = false;
		UITutorialArrow.Remove();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrow.color = Color.white;
		MenuFixture.DropResources(resources);
		server.Dispose();
	}

	// A UI element of type T named as the screen looks it up, listed by its parent element.
	static T El<T>(GameObject parent, string name) where T : UIElement
	{
		T element = MenuFixture.Add<T>(parent, name);
		UIElement parentElement = parent.GetComponent<UIElement>();
		if (parentElement != null)
		{
			parentElement.AddChild(element);
		}
		return element;
	}

	// The map item prefabs that the states' notification and resource items are made from.
	internal static GameObject IconItem()
	{
		GameObject prefab = new GameObject("UIMap3DIconItem");
		GameObject root = El<UIRoot>(prefab, "Root").gameObject;
		El<UIButton>(root, "IconButton");
		El<UIButton>(root, "ValueButton");
		MenuFixture.Build(root, "Image:Icon", "Image:Badge", "TextBlock:Badge", "TextBlock:Prompt", "TextBlock:Value", "TextBlock:IncomeValue", "Particle Root");
		GameObject safe = MenuFixture.Add(prefab, "PF_MET_Safe");
		safe.AddComponent<ZALVATIA.TimelineController>();
		MenuFixture.Add(safe, "MET_Safe");
		return prefab;
	}

	internal static GameObject ResourceItem()
	{
		GameObject prefab = new GameObject("UIMap3DResourceItem");
		GameObject root = El<UIRoot>(prefab, "Root").gameObject;
		El<UIButton>(root, "ResourceButton");
		El<UIButton>(root, "HasIncomeButton");
		MenuFixture.Build(root, "Image:Icon", "Grid:Bankrupt", "Grid:HasIncome/Image:Value", "TextBlock:HasIncome", "Image: HasIncome", "Image: HasIncomeBackground",
			"Image: LevelBar", "TextBlock:IncomeValue", "Grid:Progress", "TextBlock:TimeLeft", "Image:ProgressIcon", "Particle Root");
		MenuFixture.Add(MenuFixture.Find<UIGrid>(root, "Grid:Bankrupt").gameObject, "Timeline Controller Bankrupt").AddComponent<ZALVATIA.TimelineController>();
		El<UIGrid>(root, "Progress");
		return prefab;
	}

	// The map scene: the 3D map with its 49 states (Icon and Resource anchors), the cinema and
	// print factory, the option panels, the pick-home-state and prompt grids, the offer and
	// constant-reward buttons, and the tutorial arrow the map bounces.
	internal static GameObject MapScene()
	{
		GameObject root = MenuFixture.Root(MenuMode_MainMenu.modeScene);
		UIDataHolder holder = MenuFixture.Add<UIDataHolder>(root, "Map3D");
		holder.transform.position = new Vector3(0f, 0f, 5f);
		holder.prefabs = new List<GameObject> { new GameObject("Map Prefab") };
		GameObject mainland = MenuFixture.Add(root, "MAP_Mainland");
		for (int i = 0; i < 49; i++)
		{
			GameObject state = MenuFixture.Add(mainland, "MAP_" + i.ToString("00") + (i == 48 ? "_Mexico" : "_State"));
			state.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Map"));
			MenuFixture.Add(state, "Icon");
			MenuFixture.Add(state, "Resource");
		}
		MenuFixture.Add(MenuFixture.Add(mainland, "MAP_0000_Cinema"), "Resource");
		MenuFixture.Add(MenuFixture.Add(mainland, "MAP_0000_PrintFactory"), "Resource");
		MenuFixture.Build(root, "MAP_TreesMounts", "PF_MET_Cinema_Sparkles", "PF_MET_ArmouredCar", "Grid: EffectAttach", "Grid: UIEffectAttach",
			"MAP_0000_CanadaConstruction", "MAP_0000_CanadaCollision");
		MenuFixture.Add(root, "PF_MET_Fist").AddComponent<ZALVATIA.TimelineController>();
		GameObject ui = El<UIRoot>(root, "UIRoot").gameObject;
		El<UIBorder>(ui, "Border: Map Background");
		El<UIStackPanel>(ui, "StackPanel:Offer");
		MenuFixture.Build(ui, "Grid: PropertyOptions/TextBlock: Info", "Grid: PropertyOptions/TextBlock: InfoLevel",
			"Grid: PVPEnemyOptions/Button: Attack", "Grid: PVPEnemyOptions/Button: NewEnemy", "Grid: PVPEnemyOptions/Button: Menu",
			"Grid: PVPPlayerOptions/Button: Menu", "Grid: Pick Home State/TextBlock: StateName", "Grid: Pick Home State/Button: DoneHomeState",
			"Grid: Generic Prompt/TextBlock: Prompt", "StackPanel:Offer/Grid: ActiveOffer/TextBlock", "StackPanel:Offer/Grid: ActiveOffer/Button: ActiveOffer",
			"Grid: ConstantReward/TextBlock: ConstantRewardTitle", "Grid: ConstantReward/TextBlock: ConstantReward", "Grid: ConstantReward/Button: ConstantReward");
		for (int i = 1; i <= 7; i++)
		{
			MenuFixture.Build(ui, "Grid: PVPPlayerOptions/Button: PropertyOption" + i + "/Image:Circle");
			if (i <= 4)
			{
				MenuFixture.Build(ui, "Grid: PropertyOptions/Button: PropertyOption" + i + "/Image:Circle", "Grid: PropertyOptions/Button: PropertyOption" + i + "/TextBlock");
			}
		}
		MenuFixture.Add(MenuFixture.Find<UIGrid>(ui, "Grid: ActiveOffer").gameObject, "Timeline_ActiveOffer").AddComponent<ZALVATIA.TimelineController>();
		MenuFixture.Add(MenuFixture.Find<UIGrid>(ui, "Grid: ConstantReward").gameObject, "Timeline_Safe").AddComponent<ZALVATIA.TimelineController>();
		GameObject arrow = El<UIGrid>(ui, "TutorialArrow").gameObject;
		arrow.AddComponent<UITutorialArrow>();
		// The arrow's bounce, whose "Start" event moves the pick-home-state arrow on to the next state.
		ZALVATIA.TimelineController bounce = MenuFixture.Add(arrow, "Bounce").AddComponent<ZALVATIA.TimelineController>();
		bounce.endTime = 1f;
		MenuFixture.Add(bounce.gameObject, "Timeline Thread").AddComponent<ZALVATIA.TimelineThread>();
		GameObject start = MenuFixture.Add(bounce.gameObject, "Event:Start");
		start.AddComponent<ZALVATIA.TimelineEvent>().time = 0.1f;
		start.AddComponent<ZALVATIA.TimelineEventData>().eventID = "Start";
		El<UIImage>(arrow, "Image");
		return root;
	}

	// The menu with the overlays (message dialog, top strip) and the map scene loaded, in no mode.
	void Menu()
	{
		TimeManager.Create();
		MenuFixture.Start("Common:MenuScene_Overlays", "Main:" + MenuMode_MainMenu.modeScene);
		new GameObject("Underlay", typeof(Camera)).transform.parent = GameObject.Find("MapCameraUI3D").transform;
		// The UI camera shows the screen pixel for pixel.
		Camera camera = GameObject.Find("Main UI Camera").GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = Screen.height * 0.5f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		UIPrefabContainer prefabs = new UIPrefabContainer();
		prefabs.prefabUIMap3DIconItem = IconItem();
		prefabs.prefabUIMap3DResourceItem = ResourceItem();
		prefabs.prefabPlotEffectGold = new GameObject("Gold Effect");
		prefabs.prefabPlotEffectGoldX2 = prefabs.prefabPlotEffectGold;
		new GameObject("Assets", typeof(MenuControllerAssets)).GetComponent<MenuControllerAssets>().uiPrefabs = prefabs;
		MenuFixture.Overlays(o =>
		{
			overlays = o;
			MenuFixture.MessageDialog(o);
			GameObject tribute = MenuFixture.Add<UIRoot>(o, "UI").gameObject;
			MenuFixture.Build(tribute, "TextBlock: Rewards", "Button: Accept", "Button: Dismiss");
			tribute.AddComponent<ModalMapStateRequestDialog>();
			tribute.SetActive(false);
			MenuFixture.Build(MenuFixture.Find<UIRoot>(o, "UIRoot:TopStrip").gameObject, "Grid");
		});
		scene = MapScene();
		MenuFixture.LoadGroup("Main");
		UITutorialArrow.GetTimelineController().Time = 0f;
		MenuController.SetMode(MenuModes.noMode);
		MenuFixture.Frames(6);
	}

	// The fingers on the screen for one frame (the first also where the mouse is).
	static void Fingers(params Vector2[] positions)
	{
		Touch[] touches = new Touch[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			touches[i] = new Touch { fingerId = i, position = positions[i] };
		}
		Input.SetTouches(touches);
		if (positions.Length > 0)
		{
			Input.SetMousePosition(positions[0]);
		}
		MenuFixture.Frames(1);
	}

	// A tap on what the map camera sees of the object (once the map has come to rest), with a collider
	// on the layer the map casts against.
	static void Tap(GameObject target, int layer)
	{
		target.layer = layer;
		BoxCollider collider = target.AddComponent<BoxCollider>();
		MenuFixture.Frames(30);
		Vector2 at = MenuController.GetMap3DCamera().WorldToScreenPoint(target.transform.position);
		Fingers(at);
		Fingers(at);
		Fingers();
		UnityEngine.Object.Destroy(collider);
		MenuFixture.Frames(1);
	}

	GameObject State(int index)
	{
		return Helper.FindInChildren(scene, "MAP_" + index.ToString("00") + (index == 48 ? "_Mexico" : "_State"));
	}

	string Text(string name)
	{
		return MenuFixture.Find<UITextBlock>(scene, name).Text;
	}

	void Enter()
	{
		UIManager.ProcessControlEvents = true;
		MenuController.TransitionToMode(MenuModes.mainMenu);
		MenuFixture.Frames(3);
	}

	[Fact]
	public void AfterTheNameTheFirstEntryPicksTheTappedHomeStateAndDoneMakesItTheHomeWithItsMansion()
	{
		Menu();
		// While the tutorial asks for the player's name the map shows no state picker.
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName;
		Enter();
		GameObject pick = MenuFixture.Find<UIGrid>(scene, "Grid: Pick Home State").gameObject;
		Assert.False(pick.activeSelf);
		// Once the tutorial comes to choosing the state, the picker shows, on the first choice.
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState;
		MenuFixture.Frames(1);
		Assert.True(pick.activeSelf);
		// The state it opens on is named by its text.
		Assert.NotEqual(MapPlotData.GetNonLocalisedName(16), Text("TextBlock: StateName"));
		Assert.Equal(MapPlotData.GetLocalisedName(16), Text("TextBlock: StateName"));

		Tap(State(20), 31);
		Assert.Equal(MapPlotData.GetLocalisedName(20), Text("TextBlock: StateName"));
		Assert.Equal(UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseStateMapClicked, UITutorialArrowHelpers.tutorialType);
		MenuFixture.Click(MenuFixture.Find<UIButton>(pick, "Button: DoneHomeState"));
		MenuFixture.RunUntil(() => PlayerMapManager.GetMapIsSetup());
		MenuFixture.Frames(2);

		Assert.Equal(20, PlayerMapManager.GetHomeStateIndex());
		Assert.Equal(20, server.Me.Plots[0].ID);
		Assert.False(pick.activeSelf);
		// The new home's neighbours are for sale.
		Assert.True(Button(21, "ValueButton").activeInHierarchy);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.None, UITutorialArrowHelpers.tutorialType);
	}

	// The player's home state: plot 0 with the first mansion, as picking it gives.
	static void Home()
	{
		Assert.False(MenuFixture.Server.Send(d => ProfileManager.Instance.RequestPlotUnlockFirst(0, d)));
	}

	// A building on the player's plot on the server, its build ending in the seconds given (before now when
	// negative), read by the player.
	void Plot(int id, int externalID, double secondsLeft)
	{
		MetaPlot plot = server.Me.Plots.Find(p => p.ID == id);
		if (plot == null)
		{
			plot = new MetaPlot { ID = id };
			server.Me.Plots.Add(plot);
		}
		plot.ExternalID = externalID;
		plot.TimeTillUpgrade = new ServerTime(DateTime.UtcNow.AddSeconds(secondsLeft));
		plot.TimeStartedUpgrade = new ServerTime(DateTime.UtcNow.AddSeconds(secondsLeft - 600));
		plot.RewardTaken = secondsLeft < 0;
		Assert.False(MenuFixture.Server.Send(ProfileManager.Instance.RequestPlotGetAll));
		MenuFixture.Frames(2);
	}

	GameObject Button(int state, string name)
	{
		return Helper.FindInChildren(State(state), name);
	}

	[Fact]
	public void MapShowsTheHomeAndBuyableStatesRunsTheOfferPointPansZoomsAndATapOpensTheHomesPanel()
	{
		Menu();
		Home();
		// The store running with the offers' products, and an offer waiting for the main menu after a level up.
		new GameObject("SmartIAPAgent").AddComponent<SmartIAPAgent>().consumableProductSkus = new[] { "starterpack", "healthpack" };
		MonoSingletonAuto<PurchaseManager>.Instance.StartReceiptQueues();
		MenuFixture.RunUntil(() => MonoSingletonAuto<PurchaseManager>.Instance.ProcessingReceipts);
		OfferManager offers = MonoSingletonAuto<OfferManager>.Instance;
		offers.InitOffers();
		offers.OnTriggerPointEvent(OfferManager.triggerPointEventID_LevelUpPlayer);
		// The home's building model: a blank prefab where the game's art would be.
		resources = MenuFixture.ResourcesWithPrefabs();
		MenuFixture.AddBlankPrefab(resources, "Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_SafeHouse_L1");
		Enter();

		// The offer waiting for the main menu was taken by its Begin.
		Assert.Equal(string.Empty, offers.ProcessTriggerPoint(OfferManager.triggerPointID_OnMainMenu_Begin));
		Assert.False(MenuFixture.Find<UIGrid>(scene, "Grid: Pick Home State").gameObject.activeSelf);
		// The map's UI sits on its holder.
		Assert.Equal(Vector3.zero, Helper.FindInChildren(scene, "Map Prefab(Clone)").transform.localPosition);
		// The home's neighbours show their price, a far state shows nothing.
		Assert.True(Button(2, "ValueButton").activeInHierarchy);
		Assert.Equal(MetaConstsManager.metaConsts.nextPlotUnlockCost.ToString(), Helper.FindInChildren<UITextBlock>(State(2), "TextBlock:Value").Text);
		Assert.False(Button(5, "ValueButton").activeInHierarchy);
		Assert.True(Button(0, "ResourceButton").activeInHierarchy);

		// One finger drags the map sideways, two fingers apart zoom in.
		Transform camera = MenuController.GetMap3DCamera().transform;
		Vector3 before = camera.localPosition;
		for (int i = 0; i < 8; i++)
		{
			Fingers(new Vector2(640f - 40f * i, 360f));
		}
		Fingers();
		MenuFixture.Frames(2);
		Assert.True(camera.localPosition.x < before.x);
		before = camera.localPosition;
		for (int i = 0; i < 8; i++)
		{
			Fingers(new Vector2(600f - 20f * i, 360f), new Vector2(680f + 20f * i, 360f));
		}
		Fingers();
		Assert.True(camera.localPosition.y < before.y);

		// A tap on the home's building model opens its panel.
		UIPlotProperties building = Array.Find(UnityEngine.Object.FindObjectsOfType<UIPlotProperties>(), p => p.stateID == 0 && p.name != "PF_MET_Safe");
		Tap(MenuFixture.Add(building.gameObject, "MET_Building"), 31);
		GameObject panel = MenuFixture.Find<UIGrid>(scene, "Grid: PropertyOptions").gameObject;
		Assert.True(panel.activeSelf);
		Assert.Contains(MapPlotData.GetLocalisedName(0), MenuFixture.Find<UITextBlock>(panel, "TextBlock: Info").Text);

		// A tap on the home's icon opens its panel.
		Tap(Button(0, "ResourceButton"), 14);
		Assert.True(panel.activeSelf);
		Assert.Contains(MapPlotData.GetLocalisedName(0), MenuFixture.Find<UITextBlock>(panel, "TextBlock: Info").Text);
	}

	[Fact]
	public void ATapOnABuyableStateBuysItWithCashAndWithoutTheCashBuysNothing()
	{
		Menu();
		Home();
		Enter();
		ProfileManager pm = ProfileManager.Instance;
		int cost = MetaConstsManager.metaConsts.nextPlotUnlockCost;
		int cash = pm.Cash();
		Assert.True(pm.Gold() < MetaConstsManager.CashToGold(cost - cash));

		Tap(Button(2, "ValueButton"), 14);
		MenuFixture.Frames(5);
		Assert.Null(PlayerMapManager.GetPlotData(2));
		Assert.Equal(cash, pm.Cash());
		Assert.True(Button(2, "ValueButton").activeInHierarchy);

		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18001:" + cost, d)));
		Tap(Button(2, "ValueButton"), 14);
		MenuFixture.RunUntil(() => PlayerMapManager.GetPlotData(2) != null);
		MenuFixture.Frames(2);

		Assert.Equal(cash, pm.Cash());
		Assert.Equal(new[] { 0, 2 }, server.Me.Plots.ConvertAll(p => p.ID).ToArray());
		// The bought state is the player's: its price gone, its empty plot shown; its neighbour is still for sale.
		Assert.False(Button(2, "ValueButton").activeInHierarchy);
		Assert.True(Button(2, "ResourceButton").activeInHierarchy);
		Assert.True(Button(1, "ValueButton").activeInHierarchy);
	}

	// The panel's option button, the message dialog's button, and frames for what they start.
	void Option(int option)
	{
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: PropertyOption" + option));
		MenuFixture.Frames(2);
	}

	void Confirm(string button)
	{
		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, button));
		MenuFixture.Frames(5);
	}

	// The price on the message dialog's currency button.
	int Price(string button)
	{
		return int.Parse(MenuFixture.Find<UITextBlock>(MenuFixture.Find<UIButton>(overlays, button).gameObject, "TextBlock").Text);
	}

	// The player's profile read again from the server.
	static ProfileManager Refreshed()
	{
		Assert.False(MenuFixture.Server.Send(ProfileManager.Instance.RequestProfile));
		return ProfileManager.Instance;
	}

	[Fact]
	public void ThePanelOfABuildSkipsItWithCashFinishesItWithGoldNotWithoutCancelsItAndDemolishesABuilding()
	{
		Menu();
		Home();
		ProfileManager pm = ProfileManager.Instance;
		// The mansion being raised to level 2, ten minutes to go.
		Plot(0, 30002, 600);
		Enter();
		GameObject panel = MenuFixture.Find<UIGrid>(scene, "Grid: PropertyOptions").gameObject;
		Tap(Button(0, "ResourceButton"), 14);
		Assert.True(panel.activeSelf);
		// The skip price: 5% of the (adjusted) build time, in cash.
		int skip = Mathf.CeilToInt((float)MapPlotBuildings.GetFromExternalID(30002).GetAdjustedBuildTime().TotalSeconds * 0.05f * MetaConstsManager.metaConsts.architectSecondsToCash);
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18001:" + skip, d)));
		int cash = pm.Cash();
		Option(1);
		Assert.Equal(skip, Price("Button: Soft Currency"));
		Confirm("Button: Soft Currency");
		MenuFixture.RunUntil(() => !panel.activeSelf);
		Assert.True(server.Me.Plots[0].TimeTillUpgrade.Time() <= DateTime.UtcNow);
		Assert.Equal(cash - skip, Refreshed().Cash());
		// The finished level's reward is taken, and the client has the answer.
		MenuFixture.RunUntil(() => PlayerMapManager.GetPlotData(0).RewardTaken);

		// Finishing takes gold, which the player lacks: the panel closes and the build goes on.
		Plot(0, 30002, 600);
		Tap(Button(0, "ResourceButton"), 14);
		Assert.True(pm.Gold() < MetaConstsManager.TimeToGold(TimeSpan.FromSeconds(590)));
		Option(3);
		Confirm("Button: Hard Currency");
		Assert.False(panel.activeSelf);
		Assert.True(server.Me.Plots[0].TimeTillUpgrade.Time() > DateTime.UtcNow);
		// With the gold it is finished.
		int gold = MetaConstsManager.TimeToGold(TimeSpan.FromSeconds(600));
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18000:" + gold, d)));
		gold = pm.Gold();
		Tap(Button(0, "ResourceButton"), 14);
		Option(3);
		int price = Price("Button: Hard Currency");
		Confirm("Button: Hard Currency");
		MenuFixture.RunUntil(() => !panel.activeSelf);
		Assert.True(server.Me.Plots[0].TimeTillUpgrade.Time() <= DateTime.UtcNow);
		Assert.Equal(gold - price, Refreshed().Gold());
		MenuFixture.RunUntil(() => server.Me.Plots[0].RewardTaken);

		// Cancel takes the mansion back to level 1.
		Plot(0, 30002, 600);
		Tap(Button(0, "ResourceButton"), 14);
		Option(2);
		Confirm("Button: Text");
		MenuFixture.RunUntil(() => !panel.activeSelf);
		Assert.Equal(30001, server.Me.Plots[0].ExternalID);

		// A finished bank on plot 2 is demolished for its refund.
		Plot(2, 31001, -10);
		cash = pm.Cash();
		Tap(Button(2, "ResourceButton"), 14);
		Assert.True(panel.activeSelf);
		Option(2);
		Confirm("Button: Text");
		MenuFixture.RunUntil(() => PlayerMapManager.GetPlotData(2).ExternalID == 0);
		Assert.Equal(cash + MapPlotBuildings.GetFromExternalID(31001).refund, pm.Cash());
		Assert.False(panel.activeSelf);
	}

	[Fact]
	public void ATapOnAnEarningBuildingCollectsItsIncomeShowsItUpToTheCashCapAndStartsItAgain()
	{
		Menu();
		Home();
		ProfileManager pm = ProfileManager.Instance;
		// A level 2 mansion, finished half its income time ago.
		Plot(0, 30002, -1800);
		int income = PlayerMapManager.GetPlotResourcesForCollection(PlayerMapManager.GetPlotData(0));
		int room = 300;
		int cap = pm.CalulateCashCap();
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18001:" + (cap - room - pm.Cash()), d)));
		Assert.True(income > room);
		int cash = pm.Cash();
		Enter();

		Tap(Button(0, "ResourceButton"), 14);
		MenuFixture.RunUntil(() => pm.Cash() > cash);
		// The number shown is what fits under the cap; the income starts again.
		UITextBlock shown = Array.Find(MenuFixture.Find<Transform>(scene, "Grid: UIEffectAttach").GetComponentsInChildren<UITextBlock>(), t => t.gameObject.activeSelf);
		Assert.Equal(room.ToString(), shown.Text);
		Assert.Equal(0, PlayerMapManager.GetPlotResourcesForCollection(PlayerMapManager.GetPlotData(0)));
		Assert.Equal(cap, Refreshed().Cash());
	}

	// The map entered with a Mob Bank on plot 2 whose income time has run by the share given.
	MapPlotBuildings.Info MobBank(float share)
	{
		Menu();
		Home();
		MapPlotBuildings.Info bank = MapPlotBuildings.GetFromExternalID(31001);
		Plot(2, bank.externalID, -bank.incomeTime * share);
		Enter();
		return bank;
	}

	[Fact]
	public void AMobBankPastItsThresholdIsExtortedAtTheSecondTapAndPaysItsShare()
	{
		// A Mob Bank whose income time has run past the share from which it can be extorted.
		float share = MetaConstsManager.metaConsts.canExtortThresHold + 0.1f;
		MapPlotBuildings.Info bank = MobBank(share);
		ProfileManager pm = ProfileManager.Instance;
		int cash = pm.Cash();

		// The first tap readies the fist, the second extorts; the server's profile holds the pay.
		Tap(Button(2, "ResourceButton"), 14);
		Assert.Equal(cash, pm.Cash());
		Tap(Button(2, "ResourceButton"), 14);
		MenuFixture.RunUntil(() => pm.Cash() > cash);
		Assert.Equal(GameServer.Server.Count(server.Me, GameServer.Server.Cash), pm.Cash());
		Assert.InRange(pm.Cash() - cash, (int)(bank.storedCash * share), (int)(bank.storedCash * (share + 0.05f)));
		Assert.Equal(0, PlayerMapManager.GetPlotResourcesForCollection(PlayerMapManager.GetPlotData(2)));
	}

	[Fact]
	public void AFullMobBankIsExtortedForItsStore_SqueezedAgainItGoesBustAndReopensForGold()
	{
		// A Mob Bank left past its whole income time.
		MapPlotBuildings.Info bank = MobBank(2f);
		ProfileManager pm = ProfileManager.Instance;
		int cash = pm.Cash();
		Tap(Button(2, "ResourceButton"), 14);
		Tap(Button(2, "ResourceButton"), 14);
		MenuFixture.RunUntil(() => pm.Cash() > cash);
		Assert.Equal(cash + bank.storedCash, pm.Cash());

		// Extorted again as soon as it earns, below the safe share, it goes bust for nothing; its panel reopens it for gold.
		MenuFixture.RunUntil(() => PlayerMapManager.GetResourceProgress(PlayerMapManager.GetPlotData(2), out float progress, out string left));
		Tap(Button(2, "ResourceButton"), 14);
		MenuFixture.RunUntil(() => PlayerMapManager.GetIsBust(PlayerMapManager.GetPlotData(2)));
		Assert.Equal(cash + bank.storedCash, pm.Cash());
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18000:" + MetaConstsManager.TimeToGold(TimeSpan.FromSeconds(bank.buildTime)), d)));
		int gold = pm.Gold();
		Assert.True(MenuFixture.Find<UIGrid>(scene, "Grid: PropertyOptions").gameObject.activeSelf);
		Option(3);
		Assert.Equal(TextManager.Msg("MAPOPTIONS_Reopen_Title"), MenuFixture.Find<UITextBlock>(overlays, "TextBlock:Title").Text);
		int price = Price("Button: Hard Currency");
		Confirm("Button: Hard Currency");
		MenuFixture.RunUntil(() => !PlayerMapManager.GetIsBust(PlayerMapManager.GetPlotData(2)));
		Assert.Equal(gold - price, Refreshed().Gold());
	}

	[Fact]
	public void ATappedChestPaysItsGoldAndATappedTributeOpensItsRequestWhoseAcceptGivesTheCards()
	{
		Menu();
		Home();
		ProfileManager pm = ProfileManager.Instance;
		ServerTime opened = new ServerTime(DateTime.UtcNow.AddMinutes(-1));
		server.Me.Chests.Add(new MetaChest { ID = 5, InternalID = "chest5", ActiveTime = opened, Rewards = new[] { "commodityGold:25" } });
		server.Me.Chests.Add(new MetaChest { ID = 6, InternalID = "tribute6", ActiveTime = opened, Rewards = new[] { "RifleBase:1" } });
		Assert.False(MenuFixture.Server.Send(pm.RequestChestGetAll));
		Enter();
		// the map takes the first mansion's reward as it first shows it
		MenuFixture.RunUntil(() => server.Me.Plots[0].RewardTaken);
		GameObject safe = Helper.FindInChildren(State(5), "PF_MET_Safe");
		Assert.True(safe.activeInHierarchy);
		Assert.True(Button(6, "IconButton").activeInHierarchy);
		Assert.Equal("!", Helper.FindInChildren<UITextBlock>(State(6), "TextBlock:Badge").Text);

		int gold = pm.Gold();
		Tap(Helper.FindInChildren(safe, "MET_Safe"), 31);
		MenuFixture.RunUntil(() => pm.Gold() == gold + 25);
		Assert.DoesNotContain(server.Me.Chests, c => c.ID == 5);

		Tap(Button(6, "IconButton"), 14);
		ModalMapStateRequestDialog request = MenuFixture.Find<ModalMapStateRequestDialog>(overlays, "UI");
		Assert.True(request.gameObject.activeInHierarchy);
		Assert.Equal(CardDefinitionManager.Instance.CardTitleText("RifleBase") + " x1", MenuFixture.Find<UITextBlock>(request.gameObject, "TextBlock: Rewards").Text);
		Assert.Equal(UIElement.VisibilityType.Hidden, Helper.FindInChildren<UITextBlock>(State(6), "TextBlock:Badge").Visibility);
		pm.SnapshotCards();
		MenuFixture.Click(MenuFixture.Find<UIButton>(request.gameObject, "Button: Accept"));
		MenuFixture.RunUntil(() => server.Me.Chests.Count == 0);
		MenuFixture.RunUntil(() => new RewardCardHelper().GatherRewards().Count > 0);
		Assert.Equal(new[] { CardDefinitionManager.Instance.FriendlyIDToExternalID("RifleBase") }, new RewardCardHelper().GatherRewards().ConvertAll(c => c.ExternalID).ToArray());
	}
}
