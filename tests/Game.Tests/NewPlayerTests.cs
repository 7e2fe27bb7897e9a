using System;
using GameServer;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// A new player's way from the program's start: the firstPlay level, the menu's home state tutorial (name, character,
/// state, the first mansion), the first job and back, with the game server stand-in in-process. The test plays the
/// scenes' part: it makes what each scene holds when the engine loads it, minimal and named as the code looks it up.
/// </summary>
public class NewPlayerTests : EngineReset, IDisposable
{
	const float Frame = 1.0f / 30.0f;
	readonly Server server;
	readonly string resources;
	CoverPoint cover;
	int frontEnds;
	GameObject overlays;
	GameObject map;
	bool levelReady;

	public NewPlayerTests()
	{
		server = MenuFixture.StartServer();
		// the art of the player's character and weapon parts
		resources = MenuFixture.ResourcesWithPrefabs("CharacterPartCards.JSON", "HeistWeaponCraftPartCards.JSON");
	}

	public void Dispose()
	{
		FlowTests.ResetBoot();
		MenuMode_MainMenu.MapUI.selectedPickHomeStateIndex = 16;
		UITutorialArrow.Remove();
		MenuFixture.DropResources(resources);
		server.Stop();
		ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
	}

	// Runs frames until done, making each frame what the engine's loads bring; no script may throw.
	void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(30);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Assert.Empty(PlayerLoop.LoggedExceptions);
			Scenes();
			PlayerLoop.RunFrame(Frame);
			System.Threading.Thread.Sleep(1);
		}
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	void Frames(int count)
	{
		int n = 0;
		RunUntil(() => n++ >= count);
	}

	// The scenes' part of a load: the splash, the loading screen, the level and the frontend with its menu.
	void Scenes()
	{
		if (Application.loadedLevelName == "SplashScreen" && !MonoSingleton<SplashScreen>.ValidInstance(true))
		{
			FlowTests.MakeSplashScreen();
		}
		if (Application.loadedLevelName == "LoadingScreen" && !MonoSingleton<LoadingScreen>.ValidInstance(true))
		{
			FlowTests.MakeLoadingScreen();
		}
		if (Application.loadedLevelName == "Level_Bank" && GameObject.Find("Level_Bank") == null)
		{
			cover = MissionLevelFlowTests.MakeLevelScene("Level_Bank");
		}
		if (!levelReady && MonoSingleton<LevelData>.ValidInstance(true) && LevelData.Instance.GetSceneGroup("BankJob").Loaded)
		{
			levelReady = true;
			EventManager.BroadcastEvent("OnSceneReady");
		}
		if (levelReady && !LevelData.Instance.GetSceneGroup("BankJob").Loaded)
		{
			levelReady = false;
		}
		if (Application.loadedLevelName == "LoadingScreen" && GameFlowController.Instance.FlowStageCount("FrontEnd") > frontEnds)
		{
			frontEnds++;
			FrontEnd();
		}
	}

	// The frontend scene: the menu with its cameras, its assets and its scene groups, and the menu's scenes.
	GameObject FrontEnd()
	{
		GameObject root = new GameObject("FrontEnd");
		new GameObject("Main UI Camera", typeof(Camera)).transform.parent = root.transform;
		new GameObject("SkyboxCamera", typeof(Camera)).transform.parent = root.transform;
		new GameObject("Underlay", typeof(Camera)).transform.parent = MenuFixture.Add<Camera>(root, "MapCameraUI3D").transform;
		new GameObject("NGUIInputManager", typeof(NGUIInputManager)).transform.parent = root.transform;
		UIPrefabContainer prefabs = MenuFixture.Add<MenuControllerAssets>(root, "Assets").uiPrefabs = new UIPrefabContainer();
		prefabs.prefabUIMap3DIconItem = MainMapTests.IconItem();
		prefabs.prefabUIMap3DResourceItem = MainMapTests.ResourceItem();
		prefabs.prefabPlotEffectGold = new GameObject("Gold Effect");
		prefabs.prefabPlotEffectGoldX2 = prefabs.prefabPlotEffectGold;
		prefabs.prefabRewardCard = CardScreensTests.Card("UI Reward Card");
		prefabs.prefabRewardCardJigsaw = CardScreensTests.Card("UI Reward Card Jigsaw");
		prefabs.prefabSmallRewardCard = CardScreensTests.Card("UI Small Card");
		prefabs.prefabJobPanelLite = CardScreensTests.Card("Job Panel");
		GameObject menu = MenuFixture.Add(root, "MenuController");
		menu.SetActive(false);
		menu.AddComponent<MenuControllerScenes>();
		string[] scenes = { "MenuScene_Overlays", MenuMode_Rewards.modeScene, MenuMode_MainMenu.modeScene, MenuMode_CharacterNew.modeScene,
			MenuMode_JobList_v2.modeScene, MenuMode_Jobs.modeScene, MenuMode_JobCards.modeScene };
		foreach (string group in new[] { "Main", "Profile" })
		{
			SceneGroup sceneGroup = MenuFixture.Add<SceneGroup>(menu, group + " Group");
			sceneGroup.groupID = group;
			sceneGroup.CreateSceneList(group == "Main" ? scenes : new string[0]);
		}
		menu.AddComponent<MenuController>();
		menu.SetActive(true);

		overlays = MenuFixture.OverlaysScene(o =>
		{
			MenuFixture.MessageDialog(o);
			MenuFixture.Build(o, "UIRoot:TopStrip/Grid");
			GameObject tribute = MenuFixture.Add<UIRoot>(o, "UI").gameObject;
			MenuFixture.Build(tribute, "TextBlock: Rewards", "Button: Accept", "Button: Dismiss");
			tribute.AddComponent<ModalMapStateRequestDialog>();
			tribute.SetActive(false);
			MenuFixture.TutorialDialog(o);
			MenuFixture.BottomStrip(o);
		});
		MenuFixture.Build(MenuFixture.Root(MenuMode_Rewards.modeScene), "UIRoot/StackPanel: Cards", "UIRoot/Button: Continue");
		map = MainMapTests.MapScene();
		MenuFixture.Build(MenuFixture.Root(MenuMode_CharacterNew.modeScene), "UIRoot/TextBlock: Body", "UIRoot/TextBlock: Part", "UIRoot/TextBlock: Name",
			"UIRoot/Button: Previous", "UIRoot/Button: Next", "UIRoot/Button: Slot", "UIRoot/Button: Buy", "UIRoot/Button: Done");
		MenuFixture.Build(MenuFixture.Root(MenuMode_JobList_v2.modeScene), "UIRoot/StackPanel: Jobs", "UIRoot/Button: Collect");
		MenuFixture.Build(MenuFixture.Root(MenuMode_Jobs.modeScene), "UIRoot/TextBlock: Name", "UIRoot/TextBlock: Stage", "UIRoot/Button: Play");
		CardScreensTests.JobCardsScene();
		return root;
	}

	// The level plays once its mission's reminder is tapped away; its cover point's elements complete it, and the level exits.
	void WinTheLevel()
	{
		RunUntil(() => HUDManager.isShowing("HUD_TextPrompt_MissionReminder"));
		Input.PressMouseButton(0);
		RunUntil(() => LevelController.IsLevelPlaying());
		Input.ReleaseMouseButton(0);
		CoverPointManager.Instance.ActivateCoverPoint(CoverPointManager.Instance.InitialCoverPoint());
		ActionElement.OnElementComplete(cover.actionScene.transform.GetChild(0).gameObject);
		ActionElement.OnElementComplete(cover.actionScene.transform.GetChild(1).gameObject);
		RunUntil(() => LevelController.IsLevelExiting());
		Assert.Equal(LevelController.LevelExitReason.missionComplete, MonoSingletonAuto<MissionManager>.Instance.ExitReason);
	}

	static void Click(GameObject root, string name)
	{
		MenuFixture.Click(MenuFixture.Find<UIButton>(root, name));
	}

	[Fact]
	public void ANewPlayerGoesFromTheFirstPlayLevelThroughTheHomeStateTutorialToTheFirstJobAndBack()
	{
		GameFlowController flow = FlowTests.MakeStartObject();
		new GameObject("SocialHelper").AddComponent<ZALVATIAUnitySocialHelper>();
		new GameObject("Global Scenes", typeof(SceneGroup)).GetComponent<SceneGroup>().CreateSceneList(new[] { "GlobalUI" });
		new GameObject("LevelData").AddComponent<LevelData>();
		MissionLevelFlowTests.MakeHUD();
		flow.StartCoroutine(GameFlow.GameShell());

		// The firstPlay level, won; the frontend's start shows its reward cards.
		WinTheLevel();
		RunUntil(() => MonoSingleton<MenuController>.ValidInstance(true) && MenuController.GetMode() == MenuModes.rewards);

		// The rewards screen's Continue opens the name step; a typed name leads to the character screen with its step's dialog.
		UIManager.ProcessControlEvents = true;
		Click(GameObject.Find(MenuMode_Rewards.modeScene), "Button: Continue");
		RunUntil(() => MenuController.GetMode() == MenuModes.mainMenu);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName, UITutorialArrowHelpers.tutorialType);
		GameObject dialog = MenuFixture.Find<UIRoot>(overlays, "UIRoot:TutorialDialog").gameObject;
		Frames(70);
		Click(dialog, "Button:Dialog");
		MenuFixture.Type(MenuFixture.Find<UIButton>(dialog, "Button: Text"), "Alice");
		Click(dialog, "Button: Action");
		RunUntil(() => MenuController.GetMode() == MenuModes.character);
		Assert.Equal("Alice", server.Players[(string)ProfileManager.Instance.GetUID()].Profile.Name.text);
		Frames(70);
		Assert.Equal(TextManager.Msg("TUTORIALDIALOG_ChooseCharacter"), MenuFixture.Find<UITextBlock>(dialog, "TextBlock: Prompt").Text);

		// The dialog tapped away, the character's Done leads to the state picker.
		Click(dialog, "Button:Dialog");
		Frames(40);
		Assert.False(TutorialDialog.IsActive());
		Click(GameObject.Find(MenuMode_CharacterNew.modeScene), "Button: Done");
		RunUntil(() => MenuController.GetMode() == MenuModes.mainMenu);
		Frames(2);
		GameObject pick = MenuFixture.Find<UIGrid>(map, "Grid: Pick Home State").gameObject;
		Assert.True(pick.activeSelf);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState, UITutorialArrowHelpers.tutorialType);

		// The state's Done: the first mansion's reward is collected and the first job's intro opens; its tap turns the bottom strip on.
		Frames(70);
		Click(dialog, "Button:Dialog");
		Click(pick, "Button: DoneHomeState");
		RunUntil(() => UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_SelectJobIntro);
		Assert.True(server.Players[(string)ProfileManager.Instance.GetUID()].Plots[0].RewardTaken);
		Assert.False(MenuController.Instance.uiCommonElements.uiElement_bottomStrip.gameObject.activeSelf);
		Frames(70);
		Assert.Equal(TextManager.TokenisedMsg("TUTORIALDIALOG_GetFirstJob"), MenuFixture.Find<UITextBlock>(dialog, "TextBlock: Prompt").Text);
		Click(dialog, "Button:Dialog");
		Assert.Equal(UITutorialArrowHelpers.TutorialType.SelectHomeState_SelectJob, UITutorialArrowHelpers.tutorialType);
		Assert.True(MenuController.Instance.uiCommonElements.uiElement_bottomStrip.gameObject.activeSelf);

		// The job list leads to the first job, without the special-job intro.
		Click(overlays, "Button: Job List");
		RunUntil(() => MenuController.GetMode() == MenuModes.jobListV2);
		Frames(70);
		Assert.False(TutorialDialog.IsActive());
		Assert.Equal(UITutorialArrowHelpers.TutorialType.SelectHomeState_SelectJob, UITutorialArrowHelpers.tutorialType);
		// the job that the tutorial points at, the one after the first-play mission
		string job = UITutorialArrowHelpers.GetFocusOn_JobList_PanelUID();
		Assert.Equal("mission02", job);
		GameObject jobs = MenuFixture.Find<UIStackPanel>(GameObject.Find(MenuMode_JobList_v2.modeScene), "StackPanel: Jobs").gameObject;
		foreach (UIButton panel in jobs.GetComponentsInChildren<UIButton>())
		{
			if (MenuFixture.Find<UITextBlock>(panel.gameObject, "TextBlock: Name").Text == MonoSingletonAuto<MissionManager>.Instance.Mission(job).Name())
			{
				MenuFixture.Click(panel);
			}
		}
		RunUntil(() => MenuController.GetMode() == MenuModes.jobs);

		// Its job cards show the booster intro alone.
		Click(GameObject.Find(MenuMode_Jobs.modeScene), "Button: Play");
		RunUntil(() => MenuController.GetMode() == MenuModes.jobCards);
		Frames(70);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.FirstCardShuffle_PickBoostersIntro, UITutorialArrowHelpers.tutorialType);
		Assert.Equal(TextManager.TokenisedMsg("TUTORIALDIALOG_ShuffleCards"), MenuFixture.Find<UITextBlock>(dialog, "TextBlock: Prompt").Text);
		Click(dialog, "Button:Dialog");
		Assert.Equal(UITutorialArrowHelpers.TutorialType.FirstCardShuffle_PickBoosters, UITutorialArrowHelpers.tutorialType);
		Frames(40);
		Assert.False(TutorialDialog.IsActive());

		// Play, the job won, and back at the main menu through the rewards screen, without the name step again.
		Click(GameObject.Find(MenuMode_JobCards.modeScene), "Button: Play");
		WinTheLevel();
		RunUntil(() => frontEnds == 2 && MonoSingleton<MenuController>.ValidInstance(true) && MenuController.GetMode() == MenuModes.rewards);
		Click(GameObject.Find(MenuMode_Rewards.modeScene), "Button: Continue");
		RunUntil(() => MenuController.GetMode() == MenuModes.mainMenu);
		Frames(70);
		Assert.NotEqual(UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName, UITutorialArrowHelpers.tutorialType);
		Assert.Equal(2, flow.FlowStageCount("FrontEnd"));
	}
}
