using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>The menu as the program joins it: boot loads the menu's scene groups and ends in no mode.</summary>
public class MenuBootTests : EngineReset, IDisposable
{
	readonly MenuFixture.Server server;

	public MenuBootTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		server.Dispose();
	}

	[Fact]
	public void BootLoadsTheMainAndProfileGroupsBindsTheOverlaysAndEndsInNoMode()
	{
		// What the start scene holds beside the menu: the level data and the HUD manager.
		new GameObject("LevelData").AddComponent<LevelData>();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject overlays = MenuFixture.OverlaysScene();
		MenuFixture.Build(MenuFixture.Root("MenuScene_Legal"), "Button: TermsOfService", "Button: PrivacyPolicy");
		MenuFixture.Build(MenuFixture.Root("MenuScene_Options_HelpAndSupport"), "Button: FAQ", "Button: Forum", "Button: IssueReport");
		bool ready = false;
		EventManager.AddListener("OnSceneReady", (sender, args) => ready = true);

		MenuController menu = MenuFixture.StartBoot("Main:MenuScene_Overlays,MenuScene_Legal", "Profile:MenuScene_Options_HelpAndSupport");
		MenuFixture.RunUntil(() => ready);

		Assert.Equal(MenuModes.noMode, MenuController.GetMode());
		Assert.True(MonoSingleton<LevelData>.Instance.GetSceneGroup("FrontEndScenes").Loaded);
		Assert.True(MonoSingleton<MenuControllerScenes>.Instance.AttachedSceneGroup("Profile").Loaded);
		Assert.True(menu.RawLogicMode<MenuMode_Legal>().ModeAwake);
		Assert.True(menu.RawLogicMode<MenuMode_Options_HelpAndSupport>().ModeAwake);
		Assert.Same(MenuFixture.Find<UIRoot>(overlays, "UIRoot:Wait"), menu.uiCommonElements.uiElement_waitDialog);
		Assert.True(MenuController.GetSceneRootNode("MenuScene_Legal").activeInHierarchy);
		Assert.True(MenuController.MainUICamera().gameObject.activeSelf);
	}

	[Fact]
	public void AnIdleMenuPastTheInactivityTimeOutPromptsAndRestarts()
	{
		// The start scene's DebugGlobal turns the time-out on at Core.Init, which the start object's Awake runs.
		MenuFixture.FirstSceneDebugGlobal();
		MenuFixture.Start();
		Core.Init();
		GameFlowController.InitInactivityTimeOut();
		for (int i = 0; i * 30 <= MetaConstsManager.metaConsts.inactivityTimeOutSeconds; i++)
		{
			PlayerLoop.RunFrame(30.0f);
		}
		Assert.True(GameFlowController.NotifyRestart);
		Assert.True(GameFlowController.ForceRestart);
		Assert.Equal(MenuModes.exit, MenuController.GetMode());
	}
}
