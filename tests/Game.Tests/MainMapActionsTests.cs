/*
 * Drives the main map screen's actions end to end. The constructor starts the menu with its scene
 * groups and logs a player in to an in-process server. Each test seeds that player's plots and
 * rewards, then MainMap builds the scene objects the screen binds and enters the main menu, so the
 * map reads the seeded data as it is entered. Actions run either through Tap, which reaches the
 * private MapUI by reflection to select a state and call a handler, or through clicks on panel and
 * dialog buttons. Results are checked on UI text, on the menu mode, and on the server's record of
 * the player.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The main map's actions: the map screen entered from the menu with the scene it binds
/// made here, minimal, against the game server stand-in logged in in-process; the map's taps are run
/// through the handlers its touch dispatch calls, the panels' buttons through their touches.
/// </summary>
public class MainMapActionsTests : EngineReset, IDisposable
{
	/// <summary>
	/// Holds the server session for one test; Dispose releases it again.
	/// </summary>
	readonly MenuFixture.Server server;
	readonly ProfileManager pm;
	/// <summary>
	/// Set by MainMap from MenuFixture.Overlays, so DialogTitle and every overlay lookup work only
	/// after MainMap has run.
	/// </summary>
	GameObject overlays;

	public MainMapActionsTests()
	{
		// The screens that the map's actions open without reading their data (profile, PVP screens,
		// daily login) are in no group: the menu switches to them and begins nothing.
		MenuFixture.Start("Common:MenuScene_Overlays", "Main:MenuScene_MainMenu," + MenuMode_Jobs.modeScene + "," + MenuMode_JobCards.modeScene, "PVP:MenuScene_PVPShield");
		// The server is created after the menu has started, and pm is read from
		// ProfileManager.Instance only after both.
		server = new MenuFixture.Server();
		pm = ProfileManager.Instance;
	}

	/// <summary>
	/// xUnit builds a new instance of this class for each test and disposes it afterwards, so each
	/// test gets its own server.
	/// </summary>
	public void Dispose()
	{
		server.Dispose();
	}

	/// <summary>
	/// The player's record on the server side. Tests change it directly, then send a request so the
	/// client reads the change back.
	/// </summary>
	GameServer.Player Me
	{
		get { return server.Me; }
	}

	/// <summary>
	/// Every caller asserts the result is false, so a true result fails the test at that request.
	/// </summary>
	static bool Send(Action<ServerDataManager.ServerResponseDel> request)
	{
		return MenuFixture.Server.Send(request);
	}

	// A named element with its UI component (by the name's prefix or the given type) under parent.
	static GameObject El(GameObject parent, string name, Type type = null)
	{
		// With no parent, the element becomes a new root object, which is how the prefabs below
		// are made.
		GameObject go = parent != null ? MenuFixture.Add(parent, name) : new GameObject(name);
		// The component type comes from the text before the first colon, trimmed: "Button: Play"
		// gives "Button" and "Image:Circle" gives "Image". A name with no colon uses the whole
		// name, so "ScrollViewer" or "Lock Icon" gets no component unless a type is passed.
		string prefix = name.Split(':')[0].Trim();
		type = type ?? (prefix == "Button" ? typeof(UIButton) : prefix == "TextBlock" ? typeof(UITextBlock) : prefix == "SystemText" ? typeof(UISystemText)
			: prefix == "Image" ? typeof(UIImage) : prefix == "Grid" ? typeof(UIGrid) : prefix == "Border" ? typeof(UIBorder) : prefix == "StackPanel" ? typeof(UIStackPanel) : null);
		if (type != null)
		{
			go.AddComponent(type);
		}
		return go;
	}

	// An options panel: its named elements, each button with its circle image.
	static void Panel(GameObject root, string name, params string[] elements)
	{
		GameObject panel = El(root, name);
		foreach (string element in elements)
		{
			GameObject go = El(panel, element);
			// Only elements whose names start with "Button" get a circle image and a system text
			// child; texts, grids and borders are added bare.
			if (element.StartsWith("Button"))
			{
				El(go, "Image:Circle");
				El(go, "SystemText");
			}
		}
	}

	// A map item prefab: a root with the named parts that the item binds.
	static GameObject MapItem(params string[] parts)
	{
		GameObject item = new GameObject("Map Item");
		GameObject root = El(item, "Root", typeof(UIRoot));
		foreach (string part in parts)
		{
			// Parts starting with "PF_" are added beside Root, directly on the item, each with a
			// timeline controller.
			if (part.StartsWith("PF_"))
			{
				El(item, part, typeof(ZALVATIA.TimelineController));
				continue;
			}
			// A part written "A/B" adds A under Root and B under A with a timeline controller, as
			// "Grid:Bankrupt/Timeline Controller Bankrupt" does.
			string[] names = part.Split('/');
			// Names ending in "Button" get a UIButton, and "Progress" and "Particle Root" get a
			// UIGrid. For any other name the null type lets El fall back to the name's prefix, so
			// "Grid:HasIncome" still gets a grid.
			GameObject at = El(root, names[0], names[0].EndsWith("Button") ? typeof(UIButton) : names[0] == "Progress" || names[0] == "Particle Root" ? typeof(UIGrid) : null);
			if (names.Length > 1)
			{
				El(at, names[1], typeof(ZALVATIA.TimelineController));
			}
		}
		return item;
	}

	/// <summary>
	/// The main map scene as the menu loads it: the map with its 49 states (each with its icon and
	/// resource anchors, Mexico with an enemy base, Canada with a building), the cinema and the
	/// print factory, the option panels, the offer and reward buttons; the overlays with the message,
	/// card reward, offer and shield dialogs. The main menu is entered.
	/// </summary>
	MenuMode_MainMenu MainMap()
	{
		// The prefab container and atlases are attached to the assets object before the menu is
		// entered.
		GameObject assets = new GameObject("Assets", typeof(MenuControllerAssets));
		UIPrefabContainer prefabs = new UIPrefabContainer();
		assets.GetComponent<MenuControllerAssets>().uiPrefabs = prefabs;
		assets.GetComponent<MenuControllerAssets>().uiAtlases = new UIAtlases();
		prefabs.prefabUIMap3DResourceItem = MapItem("ResourceButton", "HasIncomeButton", "Image:Icon", "Grid:Bankrupt/Timeline Controller Bankrupt", "Grid:HasIncome",
			"TextBlock:HasIncome", "Image: HasIncome", "Image: HasIncomeBackground", "Image: LevelBar", "Particle Root", "TextBlock:IncomeValue", "Grid:Progress",
			"TextBlock:TimeLeft", "Image:ProgressIcon", "Progress");
		prefabs.prefabUIMap3DIconItem = MapItem("IconButton", "Image:Icon", "Image:Badge", "TextBlock:Badge", "ValueButton", "TextBlock:Prompt", "TextBlock:Value",
			"Particle Root", "TextBlock:IncomeValue", "PF_MET_Safe");
		prefabs.prefabRewardCard = El(null, "UI Reward Card", typeof(UIGrid));
		El(prefabs.prefabRewardCard, "TextBlock: Name");
		prefabs.prefabOfferItemPanel = El(null, "Offer Item", typeof(UIGrid));
		El(El(prefabs.prefabOfferItemPanel, "UI Small Reward Card", typeof(UIButton)), "Image:Card");
		new GameObject("Underlay", typeof(Camera)).transform.parent = MenuController.GetMap3DCamera().transform;
		GameObject arrow = new GameObject("Tutorial Arrow", typeof(ZALVATIA.TimelineController));
		El(arrow, "Timeline Thread", typeof(ZALVATIA.TimelineThread));
		El(arrow, "Image");
		arrow.AddComponent<UITutorialArrow>();

		// The jobs screen needs only its name, stage and play elements; the mission tests read its
		// name text.
		MenuFixture.Build(MenuFixture.Root(MenuMode_Jobs.modeScene), "TextBlock: Name", "TextBlock: Stage", "Button: Play");
		GameObject cards = MenuFixture.Root(MenuMode_JobCards.modeScene);
		GameObject timeline = El(cards, "CardTimelineController", typeof(ZALVATIA.TimelineController));
		GameObject layout = El(cards, "StackPanel: Layout");
		// Three card slots: each has an offset controller on the card timeline, plus a slot area
		// holding a reward card button with a name text and a lock icon.
		for (int i = 0; i < 3; i++)
		{
			El(timeline, "Card " + i, typeof(HUD_OffsetController));
			GameObject slot = El(layout, "Area: Slot " + i, typeof(UIGrid));
			El(El(slot, "UI Reward Card", typeof(UIButton)), "TextBlock: Name");
			El(slot, "Lock Icon");
		}
		El(cards, "ScrollViewer", typeof(UIScrollViewer));
		El(cards, "CardCamera", typeof(Camera));
		GameObject reshuffle = El(cards, "Button: Reshuffle");
		El(reshuffle, "Image");
		El(reshuffle, "TextBlock");
		El(cards, "Button: Play");

		GameObject scene3D = MenuFixture.Root(MenuMode_MainMenu.modeScene);
		GameObject scene = El(scene3D, "UIRoot: Map", typeof(UIRoot));
		El(scene3D, "Map3D").AddComponent<UIDataHolder>().prefabs = new System.Collections.Generic.List<GameObject> { new GameObject("Map UI") };
		El(scene, "Canvas: Map", typeof(UICanvas));
		El(scene, "Border: Map Background");
		GameObject map = El(scene3D, "MAP_Mainland");
		// States MAP_00 to MAP_48 are created; only index 48 is named _Mexico, and the rest end in
		// _State. The Mexico lookup below relies on this naming.
		for (int i = 0; i < 49; i++)
		{
			GameObject state = El(map, "MAP_" + i.ToString("00") + (i == 48 ? "_Mexico" : "_State"), typeof(MeshRenderer));
			// Each state's renderer gets its own material built with a null shader.
			state.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			El(state, "Icon");
			El(state, "Resource");
		}
		// Mexico's enemy base and the Canada building each get a Resource anchor, as a state does.
		// MAP_49_Canada is added outside the 49-state loop.
		El(El(Helper.FindInChildren(map, "MAP_48_Mexico"), "pvpEnemyBase1"), "Resource");
		El(El(El(map, "MAP_49_Canada"), "canadaBase1"), "Resource");
		El(El(map, "MAP_0000_Cinema"), "Resource");
		El(El(map, "MAP_0000_PrintFactory"), "Resource");
		// Map props that the screen looks up by name, added as bare objects under the scene root.
		foreach (string name in new[] { "MAP_TreesMounts", "PF_MET_Cinema_Sparkles", "PF_MET_Fist", "PF_MET_ArmouredCar", "Grid: EffectAttach", "Grid: UIEffectAttach", "MAP_0000_CanadaConstruction", "MAP_0000_CanadaCollision" })
		{
			El(scene3D, name);
		}
		// The same PropertyOption and Menu button names recur in several panels, which is why
		// Button searches inside one named panel.
		Panel(scene, "Grid: PropertyOptions", "TextBlock: Info", "TextBlock: InfoLevel", "Button: PropertyOption1", "Button: PropertyOption2", "Button: PropertyOption3", "Button: PropertyOption4");
		Panel(scene, "Grid: PVPEnemyOptions", "Button: Attack", "Button: NewEnemy", "Button: Menu", "Image: LevelBar", "TextBlock: Level", "SystemText: Name", "TextBlock: Trophy Count",
			"TextBlock: Loot Value", "TextBlock: Attack Cost", "TextBlock: Win Value", "TextBlock: Defeat Value", "Border: New Enemy Search", "Grid: SafehouseOccupied", "Grid: SafehouseEmpty");
		Panel(scene, "Grid: PVPPlayerOptions", "TextBlock:SafehouseLevel", "TextBlock:SafehouseShield", "TextBlock: Trophy Count", "Button: Menu", "Button: PropertyOption1", "Button: PropertyOption2",
			"Button: PropertyOption3", "Button: PropertyOption4", "Button: PropertyOption5", "Button: PropertyOption6", "Button: PropertyOption7");
		Panel(scene, "Grid: Pick Home State", "TextBlock: StateName", "Button: DoneHomeState");
		Panel(scene, "Grid: Generic Prompt", "TextBlock: Prompt");
		GameObject offer = El(El(scene, "StackPanel:Offer"), "Grid: ActiveOffer");
		El(offer, "TextBlock");
		El(offer, "Button: ActiveOffer");
		El(offer, "Timeline_ActiveOffer", typeof(ZALVATIA.TimelineController));
		GameObject reward = El(scene, "Grid: ConstantReward");
		El(reward, "TextBlock: ConstantRewardTitle");
		El(reward, "TextBlock: ConstantReward");
		El(reward, "Button: ConstantReward");
		El(reward, "Timeline_Safe", typeof(ZALVATIA.TimelineController));

		// The callback builds the dialogs into the overlays root, and the returned object is kept
		// for the later lookups.
		overlays = MenuFixture.Overlays(o =>
		{
			MenuFixture.MessageDialog(o);
			MenuFixture.Build(o, "UIRoot:TopStrip/Grid", "UIRoot:CardRewardDialog/CardHolder", "UIRoot:CardRewardDialog/Button: Close");
			MenuFixture.Find<UIRoot>(o, "UIRoot:CardRewardDialog").gameObject.AddComponent<ModalCardRewardDialog>();
			MenuFixture.Build(o, "UIRoot:OfferDialog/Button: Back");
			El(MenuFixture.Find<UIRoot>(o, "UIRoot:OfferDialog").gameObject, "StackPanel:ListItems");
			El(MenuFixture.Find<UIRoot>(o, "UIRoot:OfferDialog").gameObject, "ScrollViewer", typeof(UIScrollViewer));
			MenuFixture.Find<UIRoot>(o, "UIRoot:OfferDialog").gameObject.AddComponent<ModalOfferDialog>();
			// The tutorial dialog root is looked up rather than added, and its parts are added
			// under it.
			GameObject tutorial = MenuFixture.Find<UIRoot>(o, "UIRoot:TutorialDialog").gameObject;
			foreach (string part in new[] { "Grid:Root", "TextBlock: Prompt", "Grid: Button", "Grid:SpeechButtons", "Button:Dialog", "Button:Yes", "Button:No" })
			{
				El(tutorial, part);
			}
			El(tutorial, "FullScreenButton", typeof(UIButton));
			El(tutorial, "Timeline Controller", typeof(ZALVATIA.TimelineController));
			MenuFixture.Build(tutorial, "Grid:Input/TextBlock: Desc", "Grid:Input/Button: Action", "Grid:Input/Button: Text", "Button:Yes/TextBlock", "Button:No/TextBlock");
			tutorial.AddComponent<TutorialDialog>();
			// The dialogs are hidden until invoked.
			MenuFixture.Find<UIRoot>(o, "UIRoot:CardRewardDialog").gameObject.SetActive(false);
			MenuFixture.Find<UIRoot>(o, "UIRoot:OfferDialog").gameObject.SetActive(false);
		});
		// The shield dialog sits under the PVP scene's own root and starts inactive; the shield
		// test waits for it to become active.
		GameObject shield = El(MenuFixture.Root("MenuScene_PVPShield"), "UI", typeof(UIRoot));
		foreach (string slot in new[] { "Button: Slot 1", "Button: Slot 2", "Button: Slot 3" })
		{
			GameObject button = El(shield, slot);
			El(button, "TextBlock: Prompt");
			El(button, "SystemText");
		}
		El(shield, "Tribute: Close Button", typeof(UIButton));
		shield.AddComponent<ModalPVPPurchaseShieldDialog>();
		shield.SetActive(false);

		// Loading Main and switching to mainMenu enters the map. RunUntil waits for the mode to
		// change, then two more frames pass before the mode object is returned.
		MenuFixture.LoadGroup("Main");
		MenuController.TransitionToMode(MenuController.MenuModes.mainMenu);
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.mainMenu);
		MenuFixture.Frames(2);
		// The mode object is fetched raw and cast, because Tap needs this instance to reach its
		// private mapUI.
		return MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
	}

	// Runs one of the map's tap handlers, as its touch dispatch does after selecting the tapped state.
	static void Tap(MenuMode_MainMenu mainMenu, string handler, params object[] args)
	{
		// mapUI is a private field, so it is read by reflection. If that field is renamed,
		// GetField returns null and GetValue then throws.
		MenuMode_MainMenu.MapUI mapUI = (MenuMode_MainMenu.MapUI)typeof(MenuMode_MainMenu).GetField("mapUI", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mainMenu);
		// When an argument is given, the first one must be an int state index. It is stored as the
		// selected state, then passed to the handler along with the rest. Example: Tap(m,
		// "OnClickResourceIcon", 48, 0f) selects 48 and calls the handler with 48 and 0f.
		if (args.Length > 0)
		{
			mapUI.selectedStateIndex = (int)args[0];
		}
		// The handler is looked up by name alone, so it must be a non-public instance method with
		// a single overload; otherwise GetMethod throws an ambiguous match error.
		mapUI.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mapUI, args);
	}

	// A plot of the player with a built safe house: on state 0 the home state (the map is set up),
	// on 48 the PVP safehouse.
	void Plot(int id)
	{
		// Both the start and end times lie an hour back, and the reward is marked taken, so the
		// build counts as finished when the client re-reads all plots.
		ServerTime past = new ServerTime(DateTime.UtcNow.AddHours(-1));
		Me.Plots.Add(new MetaPlot { ID = id, ExternalID = 30001, TimeStartedUpgrade = past, TimeTillUpgrade = past, RewardTaken = true });
		Assert.False(Send(pm.RequestPlotGetAll));
	}

	void Give(string reward)
	{
		Assert.False(Send(d => pm.DebugRequestAddReward(reward, d)));
	}

	static UIButton Button(string panel, string name)
	{
		// The button is searched for within the named panel grid of the map scene, not the whole
		// scene.
		return MenuFixture.Find<UIButton>(MenuFixture.Find<UIGrid>(MenuController.GetSceneRootNode(MenuMode_MainMenu.modeScene), panel).gameObject, name);
	}

	string DialogTitle()
	{
		// The message dialog's title, read from the overlays.
		return MenuFixture.Find<UITextBlock>(overlays, "TextBlock:Title").Text;
	}

	static void BackToMap()
	{
		// Goes back to the map from whatever screen an action opened, waiting the same way MainMap
		// does.
		MenuController.TransitionToMode(MenuController.MenuModes.mainMenu);
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.mainMenu);
		MenuFixture.Frames(2);
	}

	static void WaitForMode(MenuController.MenuModes mode)
	{
		Until(() => MenuController.GetMode() == mode);
	}

	// RunUntil, telling what the frames threw when it times out.
	static void Until(Func<bool> done)
	{
		// On a timeout, each logged exception is cut to its first two lines, joined without a
		// separator, and duplicates are dropped. The test then fails with that text instead of a
		// bare timeout.
		try
		{
			MenuFixture.RunUntil(done);
		}
		catch (TimeoutException)
		{
			Assert.Fail(string.Join("\n", PlayerLoop.LoggedExceptions.Select(e => e.ToString().Split('\n')[0] + e.ToString().Split('\n')[1]).Distinct()));
		}
	}

	[Fact]
	public void TheArmouredCarStartsTheLeastPlayedOfItsMissionsAndAJobOpensItsOwn()
	{
		Plot(0);
		// The plot is seeded before the map is built, so the map is entered with the home state
		// already set.
		MenuMode_MainMenu mainMenu = MainMap();
		// The tweak's armoured car missions, car1 and car2: car1 has been played.
		MonoSingletonAuto<MissionManager>.Instance.LocalMissionStats().RecordPlay("car1", true);
		Tap(mainMenu, "OnClickArmouredCar");
		WaitForMode(MenuController.MenuModes.jobs);
		Assert.Equal("car2", MissionManager.ActiveUIMissionData.UID());
		Assert.Equal("Armoured convoy", MenuFixture.Find<UITextBlock>(MenuController.GetSceneRootNode(MenuMode_Jobs.modeScene), "TextBlock: Name").Text);
		Assert.True(MonoSingleton<MenuController>.Instance.JobCardsUIEnabled);

		// A job of the job lists opens the same way.
		MenuMode_MainMenu.ShowMissionDialog_Async(MonoSingletonAuto<MissionManager>.Instance.Mission("mission01"));
		MenuFixture.RunUntil(() => MissionManager.ActiveUIMissionData.UID() == "mission01");
		MenuFixture.Frames(8);
		Assert.Equal("Bank job", MenuFixture.Find<UITextBlock>(MenuController.GetSceneRootNode(MenuMode_Jobs.modeScene), "TextBlock: Name").Text);
	}

	[Fact]
	public void ACanadaBuildingStartsTheTweaksMissionOnceUnlocked_ThenWaitsADay()
	{
		Plot(0);
		// The reward is given before the map is built, so it is already in the profile when the
		// map is entered.
		Give("18002:1000");
		MenuMode_MainMenu mainMenu = MainMap();
		// The first building is a premium one: the tweak's premium mission, canada1.
		Tap(mainMenu, "OnClickCanadaBuilding", -8);
		WaitForMode(MenuController.MenuModes.jobs);
		Assert.Equal("canada1", MissionManager.ActiveUIMissionData.UID());
		Assert.Equal("Tower penthouse", MenuFixture.Find<UITextBlock>(MenuController.GetSceneRootNode(MenuMode_Jobs.modeScene), "TextBlock: Name").Text);

		// Won: the building has no mission until its day-long cycle has passed.
		MonoSingletonAuto<MissionManager>.Instance.LocalMissionStats().RecordPlay("canada1", true);
		BackToMap();
		Tap(mainMenu, "OnClickCanadaBuilding", -8);
		Assert.Equal(TextManager.Msg("CANADA_TITLE_Disabled"), DialogTitle());
		// The cycle began with the play just recorded, so the countdown reads 23:59 followed by
		// seconds. Only the prefix up to the minutes is compared.
		Assert.StartsWith(TextManager.Msg("CANADA_BODY_NoMissionAvailable").Replace("<COUNTDOWN>", "23:59:"), MenuFixture.Find<UITextBlock>(overlays, "TextBlock:Prompt").Text);
	}

	[Fact]
	public void TheSafehouseOffersItsPVPActionsOnceUnlocked_CancelsABuild_AnAttackSinceLastViewedShowsTheBattleLog()
	{
		Plot(0);
		// The safehouse being upgraded to its second level.
		ServerTime now = new ServerTime(DateTime.UtcNow);
		// Plot 48 is mid-upgrade: it started now, ends in an hour, and RewardTaken is left false.
		Me.Plots.Add(new MetaPlot { ID = 48, ExternalID = 30002, TimeStartedUpgrade = now, TimeTillUpgrade = new ServerTime(DateTime.UtcNow.AddHours(1)) });
		Assert.False(Send(pm.RequestPlotGetAll));
		MenuMode_MainMenu mainMenu = MainMap();

		// Below the PVP level the safehouse only says so.
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		Assert.Equal(TextManager.Msg("PVP_TITLE_NotPlayable"), DialogTitle());
		// The prompt is dismissed with its text button, and the PVP panel stays hidden.
		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: Text"));
		Assert.False(Button("Grid: PVPPlayerOptions", "Button: Menu").gameObject.activeInHierarchy);

		// After the reward, the same tap shows the player's PVP panel.
		Give("18002:1000");
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		Assert.True(Button("Grid: PVPPlayerOptions", "Button: Menu").gameObject.activeInHierarchy);
		// PropertyOption4 leads to defender assignment and PropertyOption3 to defence upgrades;
		// BackToMap is called after each before the next tap.
		MenuFixture.Click(Button("Grid: PVPPlayerOptions", "Button: PropertyOption4"));
		WaitForMode(MenuController.MenuModes.pvpAssignDefenders);
		BackToMap();
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		MenuFixture.Click(Button("Grid: PVPPlayerOptions", "Button: PropertyOption3"));
		WaitForMode(MenuController.MenuModes.pvpUpgradeDefences);
		// Testing the defences plays the tweak's first PVP mission.
		BackToMap();
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		MenuFixture.Click(Button("Grid: PVPPlayerOptions", "Button: PropertyOption5"));
		WaitForMode(MenuController.MenuModes.jobCards);
		// with the stage entered: its shuffle cost
		Until(() => MenuFixture.Find<UITextBlock>(MenuController.GetSceneRootNode(MenuMode_JobCards.modeScene), "TextBlock").Text == "10");

		// While the upgrade runs: cancel or finish it; cancelling asks first, then the server takes the level back.
		BackToMap();
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		// While the build runs, PropertyOption2 is visible and PropertyOption1 asks for
		// confirmation to cancel.
		Assert.Equal(UIElement.VisibilityType.Visible, Button("Grid: PVPPlayerOptions", "Button: PropertyOption2").Visibility);
		MenuFixture.Click(Button("Grid: PVPPlayerOptions", "Button: PropertyOption1"));
		Assert.Equal(TextManager.Msg("MAPOPTIONS_Cancel_Title"), DialogTitle());
		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: Text"));
		// The client's plot 48 must return to 30001 with its upgrade time in the past before the
		// panel is checked.
		Until(() => PlayerMapManager.GetPlotData(48).ExternalID == 30001 && PlayerMapManager.GetPlotData(48).TimeTillUpgrade.IsInThePast());
		Assert.False(Button("Grid: PVPPlayerOptions", "Button: Menu").gameObject.activeInHierarchy);
		// No build runs and a next level exists: upgrade, no cancel or finish.
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		Assert.Equal(UIElement.VisibilityType.Visible, Button("Grid: PVPPlayerOptions", "Button: PropertyOption1").Visibility);
		Assert.Equal(UIElement.VisibilityType.Collapsed, Button("Grid: PVPPlayerOptions", "Button: PropertyOption2").Visibility);
		Assert.Equal(UIElement.VisibilityType.Collapsed, Button("Grid: PVPPlayerOptions", "Button: PropertyOption7").Visibility);

		// The safehouse was attacked: tapping it opens the battle log instead of the panel.
		mainMenu.CloseLists();
		// A battle log entry from a minute ago reaches the client through the heartbeat. Once the
		// log screen has opened, the log state reads None.
		Me.BattleLog.Add(new MetaPvPBattleLog { TimeStamp = new ServerTime(DateTime.UtcNow.AddMinutes(-1)), RewardDelta = new[] { "commodityTrophy:3" } });
		Assert.False(Send(pm.RequestPvPHeartBeat));
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		WaitForMode(MenuController.MenuModes.pvpBattleLog);
		Assert.Equal(MenuMode_MainMenu.BattleLogState.None, MenuMode_MainMenu.GetPVPBattleLogState());
	}

	[Fact]
	public void APlayerWhoReachesThePVPLevelGetsTheSafehouse_ItsPanelShowsItsFirstLevel()
	{
		Plot(0);
		Give("18002:1000");
		MenuMode_MainMenu mainMenu = MainMap();
		// No plot 48 is seeded in this test, so the test waits for it to appear with its build
		// already finished before tapping it.
		Until(() => PlayerMapManager.GetPlotData(48) != null && PlayerMapManager.GetPlotData(48).TimeTillUpgrade.IsInThePast());
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		GameObject panel = Button("Grid: PVPPlayerOptions", "Button: Menu").transform.parent.gameObject;
		// The subtitle's <LEVEL> placeholder is filled with 1.
		Assert.Equal(TextManager.Msg("MAPOPTIONS_PVPPlayer_SubTitle").Replace("<LEVEL>", "1"), MenuFixture.Find<UITextBlock>(panel, "TextBlock:SafehouseLevel").Text);
		Assert.Equal(UIElement.VisibilityType.Visible, Button("Grid: PVPPlayerOptions", "Button: PropertyOption1").Visibility);
	}

	[Fact]
	public void ProtectBuysTheChosenShieldWithGold_NotWithoutEnoughGold()
	{
		Plot(0);
		// Plot 48 is seeded as a finished safehouse, next to the home plot.
		Plot(48);
		Give("18002:1000");
		MenuMode_MainMenu mainMenu = MainMap();
		Tap(mainMenu, "OnClickResourceIcon", 48, 0f);
		MenuFixture.Click(Button("Grid: PVPPlayerOptions", "Button: PropertyOption6"));
		// The dialog is found by the root name "UI" that MainMap gave it.
		ModalPVPPurchaseShieldDialog shield = ModalPVPPurchaseShieldDialog.FindDialogObject("UI");
		Until(() => shield.gameObject.activeSelf);
		Assert.True(shield.Showing());
		GameObject dialog = shield.gameObject;
		// Slot 2's price text reads 25; both buy attempts below use this slot.
		Assert.Equal("25", MenuFixture.Find<UIButton>(dialog, "Button: Slot 2").GetComponentInChildren<UISystemText>().Text);

		// No gold: nothing is bought.
		ServerTime before = Me.Pvp.ShieldTime;
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog, "Button: Slot 2"));
		MenuFixture.Frames(10);
		Assert.Same(before, Me.Pvp.ShieldTime);
		Assert.True(shield.Showing());

		Give("18000:30");
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog, "Button: Slot 2"));
		MenuFixture.RunUntil(() => !shield.Showing());
		// The 5 left equals the 30 given minus slot 2's 25.
		Assert.Equal(5, pm.Gold());
		// Slot 2 sets the shield about three days past now; the 2.9 lower bound leaves room for
		// the time spent in frames.
		Assert.InRange((pm.PvpData.ShieldTime.Time() - DateTime.UtcNow).TotalDays, 2.9, 3.0);
	}

	[Fact]
	public void AnEnemyBaseShowsItsOwnerAndLoot_ViewProfile_NewEnemy_AttackOnlyWithTheCash()
	{
		Plot(0);
		Plot(48);
		Give("18002:1000");
		// Two rivals, each holding 1000 of the server's Cash card, are added to the server's
		// players before the map is entered.
		foreach (string name in new[] { "Rival", "Other" })
		{
			GameServer.Player rival = new GameServer.Player();
			rival.ID = "P-" + name;
			rival.Profile.Name = new MetaUTF8String(name);
			rival.Cards.Add(new MetaCard { ExternalID = GameServer.Server.Cash, InternalID = "C-" + name, Data = new[] { "1000" } });
			server.server.Players[rival.ID] = rival;
		}
		MenuMode_MainMenu mainMenu = MainMap();
		// The map asks for the bases of the PVP level.
		Until(() => pm.PvpBases != null && pm.PvpBases.Count == 2);
		MenuFixture.Frames(2);
		Tap(mainMenu, "OnClickPVPEnemyBaseIcon", -2);
		GameObject panel = Button("Grid: PVPEnemyOptions", "Button: Attack").transform.parent.gameObject;
		Assert.Equal("Rival", MenuFixture.Find<UISystemText>(panel, "SystemText: Name").Text);
		// For the rival holding 1000 cash, the panel shows 100 as loot and 500 as the attack cost.
		Assert.Equal("100", MenuFixture.Find<UITextBlock>(panel, "TextBlock: Loot Value").Text);
		Assert.Equal("500", MenuFixture.Find<UITextBlock>(panel, "TextBlock: Attack Cost").Text);

		MenuFixture.Click(Button("Grid: PVPEnemyOptions", "Button: Menu"));
		WaitForMode(MenuController.MenuModes.profileExternal);
		// The Menu button opens the external profile, which holds the rival's name.
		Assert.Equal("Rival", pm.ProfilePeek.Name.text);

		// A new enemy instead of this one.
		BackToMap();
		Tap(mainMenu, "OnClickPVPEnemyBaseIcon", -2);
		// A base may be dismissed once its time stamp has passed.
		Until(() => pm.PvpBases[0].TimeStamp.IsInThePast());
		MenuFixture.Frames(1);
		MenuFixture.Click(Button("Grid: PVPEnemyOptions", "Button: NewEnemy"));
		// Dismissing the base adds one entry to the player's server-side Bases, and the panel then
		// names the other rival.
		Until(() => Me.Bases.Count == 1);
		Until(() => MenuFixture.Find<UISystemText>(panel, "SystemText: Name").Text == "Other");

		// Without the cash nor the gold for it, no attack.
		MenuFixture.Click(Button("Grid: PVPEnemyOptions", "Button: Attack"));
		MenuFixture.Frames(10);
		// With no funds, the mode stays mainMenu and AttackingBase stays 0.
		Assert.Equal(MenuController.MenuModes.mainMenu, MenuController.GetMode());
		Assert.Equal(0, Me.AttackingBase);

		Give("18001:500");
		MenuFixture.Click(Button("Grid: PVPEnemyOptions", "Button: Attack"));
		WaitForMode(MenuController.MenuModes.jobCards);
		// After the reward, the attack goes through and records the dismissed base's internal ID
		// as AttackingBase.
		Assert.Equal(Me.Bases[0].InternalID, Me.AttackingBase);
		// the attack took the cost that the panel showed
		Assert.False(Send(pm.RequestProfile));
		// After the profile is read again, cash is 0: the 500 cost shown on the panel, taken from
		// the 500 given.
		Assert.Equal(0, pm.Cash());
	}

	[Fact]
	public void TheConstantRewardIsClaimedWhenReadyWithItsCards_BeforeThatItCountsDown()
	{
		Plot(0);
		// The reward is given before the map is built, so the constant reward grid is visible from
		// the start.
		Give("18009:1");
		MainMap();
		GameObject reward = MenuFixture.Find<UIGrid>(MenuController.GetSceneRootNode(MenuMode_MainMenu.modeScene), "Grid: ConstantReward").gameObject;
		Assert.Equal(UIElement.VisibilityType.Visible, reward.GetComponent<UIGrid>().Visibility);
		// Cash is recorded here so the claim can be shown to add to it.
		int cash = pm.Cash();

		MenuFixture.Click(MenuFixture.Find<UIButton>(reward, "Button: ConstantReward"));
		ModalCardRewardDialog cards = ModalCardRewardDialog.FindDialogObject("UIRoot:CardRewardDialog");
		Until(() => cards.gameObject.activeSelf && cards.Showing());
		Assert.True(pm.Cash() > cash);
		Assert.NotEmpty(Helper.FetchChildList(MenuFixture.Find<Transform>(cards.gameObject, "CardHolder")));
		MenuFixture.Click(MenuFixture.Find<UIButton>(cards.gameObject, "Button: Close"));
		// After the card dialog is closed, the test waits until reward 1 is no longer available.
		Until(() => !MonoSingletonAuto<ConstantRewardManager>.Instance.RewardAvailable(1));

		// The next one is not ready: its countdown.
		MenuFixture.Frames(10);
		MenuFixture.Click(MenuFixture.Find<UIButton>(reward, "Button: ConstantReward"));
		Assert.Equal(TextManager.Msg("DLG_TITLE_ConstantReward"), DialogTitle());
		ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		MenuFixture.Frames(2);
		Assert.True(dialog.Showing());
		// Countdown digits, with optional fractional seconds, are stripped from the shown text,
		// and the body's <REWARDTIME> placeholder is emptied, so only the surrounding words must
		// match.
		Assert.Equal(TextManager.Msg("DLG_BODY_ConstantReward").Replace("<REWARDTIME>", string.Empty), Regex.Replace(MenuFixture.Find<UITextBlock>(overlays, "TextBlock:Prompt").Text, @"\d\d:\d\d:\d\d(\.\d+)?", string.Empty));
		// It closes itself once the reward is ready.
		Me.Profile.ConstantRewardTime = GameServer.Server.Now();
		Assert.False(Send(pm.RequestProfile));
		Until(() => !dialog.Showing());
	}

	[Fact]
	public void ATimedOfferShowsItsButtonWithTheTimeLeftAndTheButtonPresentsIt()
	{
		Plot(0);
		// The store agent lists the offers' product SKUs, and the test waits for receipt
		// processing to start before the offers are initialised.
		new GameObject("SmartIAPAgent").AddComponent<SmartIAPAgent>().consumableProductSkus = new[] { "starterpack", "healthpack" };
		MonoSingletonAuto<PurchaseManager>.Instance.StartReceiptQueues();
		Until(() => MonoSingletonAuto<PurchaseManager>.Instance.ProcessingReceipts);
		OfferManager offers = MonoSingletonAuto<OfferManager>.Instance;
		offers.InitOffers();
		MainMap();
		GameObject offer = MenuFixture.Find<UIGrid>(MenuController.GetSceneRootNode(MenuMode_MainMenu.modeScene), "Grid: ActiveOffer").gameObject;
		MenuFixture.Frames(4);
		// Before any trigger, the offer button is Hidden.
		Assert.Equal(UIElement.VisibilityType.Hidden, offer.GetComponent<UIGrid>().Visibility);

		// A level up: the starter pack is offered on the map, then stays on its button for its time.
		Give("18002:100");
		// The level-up trigger is fired after the reward, and returning to the map then shows the
		// offer dialog.
		offers.OnTriggerPointEvent(OfferManager.triggerPointEventID_LevelUpPlayer);
		BackToMap();
		ModalOfferDialog dialog = MenuFixture.Find<ModalOfferDialog>(overlays, "UIRoot:OfferDialog");
		Until(() => dialog.gameObject.activeSelf && dialog.Showing());
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Back"));
		Until(() => offer.GetComponent<UIGrid>().Visibility == UIElement.VisibilityType.Visible);
		// The time left is what remains of the offer's day-long time frame, which ends with its schedule at midnight.
		double off = Math.Abs((TimeSpan.FromDays(1) - DateTime.UtcNow.TimeOfDay - TimeSpan.Parse(MenuFixture.Find<UITextBlock>(offer, "TextBlock").Text)).TotalSeconds);
		Assert.True(off < 3 || off > 86397);
		Assert.False(dialog.Showing());

		// Clicking the offer button opens the same dialog again.
		MenuFixture.Click(MenuFixture.Find<UIButton>(offer, "Button: ActiveOffer"));
		Until(() => dialog.Showing());
	}

	[Fact]
	public void TheCinemaIsClosedWithoutAnAd_ThePrintFactoryOpensTheDailyLoginOnlyOnceActive()
	{
		Plot(0);
		MenuMode_MainMenu mainMenu = MainMap();
		// Without an ad the cinema shows its closed prompt, which is dismissed with the text
		// button.
		Tap(mainMenu, "OnClickCinemaIcon");
		Assert.Equal(TextManager.Msg("CINEMA_ClosedPrompt_Title"), DialogTitle());
		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: Text"));

		Tap(mainMenu, "OnClickPrintFactoryIcon");
		// At this point the print factory only shows the tutorial dialog, and the mode stays
		// mainMenu.
		Assert.True(TutorialDialog.IsActive());
		Assert.Equal(MenuController.MenuModes.mainMenu, MenuController.GetMode());

		// With some progress, a day after the first login: open.
		Give("18009:1");
		// The reward plus a first login set a day back, read again from the server, let the print
		// factory open the daily login.
		Me.Profile.FirstLogin = new ServerTime(DateTime.UtcNow.AddDays(-1));
		Assert.False(Send(pm.RequestProfile));
		Tap(mainMenu, "OnClickPrintFactoryIcon");
		WaitForMode(MenuController.MenuModes.dailyLogin);
	}
}

