using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The main map's actions (C7-C12, D10): the map screen entered from the menu with the scene it binds
/// made here, minimal, against the game server stand-in logged in in-process; the map's taps are run
/// through the handlers its touch dispatch calls, the panels' buttons through their touches.
/// </summary>
public class MainMapActionsTests : EngineReset, IDisposable
{
	readonly MenuFixture.Server server;
	readonly ProfileManager pm;
	GameObject overlays;

	public MainMapActionsTests()
	{
		// The screens that the map's actions open without reading their data (profile, PVP screens,
		// daily login) are in no group: the menu switches to them and begins nothing.
		MenuFixture.Start("Common:MenuScene_Overlays", "Main:MenuScene_MainMenu," + MenuMode_Jobs.modeScene + "," + MenuMode_JobCards.modeScene, "PVP:MenuScene_PVPShield");
		server = new MenuFixture.Server();
		pm = ProfileManager.Instance;
	}

	public void Dispose()
	{
		server.Dispose();
	}

	GameServer.Player Me
	{
		get { return server.Me; }
	}

	static bool Send(Action<ServerDataManager.ServerResponseDel> request)
	{
		return MenuFixture.Server.Send(request);
	}

	// A named element with its UI component (by the name's prefix or the given type) under parent.
	static GameObject El(GameObject parent, string name, Type type = null)
	{
		GameObject go = parent != null ? MenuFixture.Add(parent, name) : new GameObject(name);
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
			if (part.StartsWith("PF_"))
			{
				El(item, part, typeof(ZALVATIA.TimelineController));
				continue;
			}
			string[] names = part.Split('/');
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
	/// resource anchors, Mexico with an enemy base), the cinema and the print factory, the option
	/// panels, the offer and reward buttons; the overlays with the message, card reward, offer and
	/// shield dialogs. The main menu is entered.
	/// </summary>
	MenuMode_MainMenu MainMap()
	{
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
		new GameObject("Underlay", typeof(Camera)).transform.parent = MenuController.GetMap3DCamera().transform;
		GameObject arrow = new GameObject("Tutorial Arrow", typeof(ZALVATIA.TimelineController));
		El(arrow, "Timeline Thread", typeof(ZALVATIA.TimelineThread));
		El(arrow, "Image");
		arrow.AddComponent<UITutorialArrow>();

		MenuFixture.Build(MenuFixture.Root(MenuMode_Jobs.modeScene), "TextBlock: Name", "TextBlock: Stage", "Button: Play");
		GameObject cards = MenuFixture.Root(MenuMode_JobCards.modeScene);
		GameObject timeline = El(cards, "CardTimelineController", typeof(ZALVATIA.TimelineController));
		GameObject layout = El(cards, "StackPanel: Layout");
		for (int i = 0; i < 3; i++)
		{
			El(timeline, "Card " + i, typeof(HUD_OffsetController));
			GameObject slot = El(layout, "Area: Slot " + i, typeof(UIGrid));
			El(El(slot, "UI Reward Card", typeof(UIButton)), "TextBlock: Name");
			El(slot, "Lock Icon");
		}
		El(cards, "ScrollViewer", typeof(UIScrollViewer));
		El(cards, "CardCamera", typeof(Camera));
		El(El(cards, "Button: Reshuffle"), "Image");
		El(cards, "Button: Play");

		GameObject scene3D = MenuFixture.Root(MenuMode_MainMenu.modeScene);
		GameObject scene = El(scene3D, "UIRoot: Map", typeof(UIRoot));
		El(scene3D, "Map3D").AddComponent<UIDataHolder>().prefabs = new System.Collections.Generic.List<GameObject> { new GameObject("Map UI") };
		El(scene, "Canvas: Map", typeof(UICanvas));
		El(scene, "Border: Map Background");
		GameObject map = El(scene3D, "MAP_Mainland");
		for (int i = 0; i < 49; i++)
		{
			GameObject state = El(map, "MAP_" + i.ToString("00") + (i == 48 ? "_Mexico" : "_State"), typeof(MeshRenderer));
			state.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			El(state, "Icon");
			El(state, "Resource");
		}
		El(El(Helper.FindInChildren(map, "MAP_48_Mexico"), "pvpEnemyBase1"), "Resource");
		El(El(map, "MAP_0000_Cinema"), "Resource");
		El(El(map, "MAP_0000_PrintFactory"), "Resource");
		foreach (string name in new[] { "MAP_TreesMounts", "PF_MET_Cinema_Sparkles", "PF_MET_Fist", "PF_MET_ArmouredCar", "Grid: EffectAttach", "Grid: UIEffectAttach", "MAP_0000_CanadaConstruction", "MAP_0000_CanadaCollision" })
		{
			El(scene3D, name);
		}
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

		overlays = MenuFixture.Overlays(o =>
		{
			MenuFixture.MessageDialog(o);
			MenuFixture.Build(o, "UIRoot:TopStrip/Grid", "UIRoot:CardRewardDialog/CardHolder", "UIRoot:CardRewardDialog/Button: Close");
			MenuFixture.Find<UIRoot>(o, "UIRoot:CardRewardDialog").gameObject.AddComponent<ModalCardRewardDialog>();
		});
		GameObject shield = El(MenuFixture.Root("MenuScene_PVPShield"), "UI", typeof(UIRoot));
		foreach (string slot in new[] { "Button: Slot 1", "Button: Slot 2", "Button: Slot 3" })
		{
			El(El(shield, slot), "TextBlock: Prompt");
		}
		El(shield, "Tribute: Close Button", typeof(UIButton));
		shield.AddComponent<ModalPVPPurchaseShieldDialog>();
		shield.SetActive(false);

		MenuFixture.LoadGroup("Main");
		MenuController.TransitionToMode(MenuController.MenuModes.mainMenu);
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.mainMenu);
		MenuFixture.Frames(2);
		return MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
	}

	// Runs one of the map's tap handlers, as its touch dispatch does.
	static void Tap(MenuMode_MainMenu mainMenu, string handler, params object[] args)
	{
		object mapUI = typeof(MenuMode_MainMenu).GetField("mapUI", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mainMenu);
		mapUI.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mapUI, args);
	}

	// The player owns the home state with a built safe house, so the map is set up.
	void HomeState()
	{
		ServerTime past = new ServerTime(DateTime.UtcNow.AddHours(-1));
		Me.Plots.Add(new MetaPlot { ID = 0, ExternalID = 30001, TimeStartedUpgrade = past, TimeTillUpgrade = past, RewardTaken = true });
		Assert.False(Send(pm.RequestPlotGetAll));
	}

	[Fact]
	public void C7_TheArmouredCarStartsTheLeastPlayedOfItsMissionsAndAJobOpensItsOwn()
	{
		HomeState();
		MenuMode_MainMenu mainMenu = MainMap();
		string[] carMissions = MetaConstsManager.metaConsts.armouredCarMissionUIDs;
		// The tweak's armoured car missions, as missions of the missions table.
		MetaConstsManager.metaConsts.armouredCarMissionUIDs = new[] { "mission01", "mission02" };
		try
		{
			MonoSingletonAuto<MissionManager>.Instance.LocalMissionStats().RecordPlay("mission01", true);
			Tap(mainMenu, "OnClickArmouredCar");
			MenuFixture.RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.jobs);
			Assert.Equal("mission02", MissionManager.ActiveUIMissionData.UID());
			Assert.Equal("Casino job", MenuFixture.Find<UITextBlock>(MenuController.GetSceneRootNode(MenuMode_Jobs.modeScene), "TextBlock: Name").Text);
			Assert.True(MonoSingleton<MenuController>.Instance.JobCardsUIEnabled);
		}
		finally
		{
			MetaConstsManager.metaConsts.armouredCarMissionUIDs = carMissions;
		}

		// A job of the job lists opens the same way.
		MenuMode_MainMenu.ShowMissionDialog_Async(MonoSingletonAuto<MissionManager>.Instance.Mission("mission01"));
		MenuFixture.RunUntil(() => MissionManager.ActiveUIMissionData.UID() == "mission01");
		MenuFixture.Frames(8);
		Assert.Equal("Bank job", MenuFixture.Find<UITextBlock>(MenuController.GetSceneRootNode(MenuMode_Jobs.modeScene), "TextBlock: Name").Text);
	}
}
