/*
 * Drives the options screen, the game settings toggles, the language picker and the bottom
 * ribbon's tabs, each against a fresh logged-in player on the in-process server. Options creates
 * the menu with the Options group and builds the options, legal and game settings roots. Tests
 * that need the language screen build its root and button prefab themselves. Show must come after
 * all of those roots exist, because it loads the group, registers its modes and then enters the
 * requested mode from noMode. The tests check modes, opened URLs, MissionManager flags, the stored
 * language and the highlighted ribbon tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>The options, game settings, language and the ribbon tabs, with the game's data from the server stand-in.</summary>
public class MenuOptionsTests : EngineReset, IDisposable
{
	/// <summary>
	/// A new MenuFixture.Server per test logs in a player and founds a cartel for them; Dispose
	/// stops the server and restores ServerDataManager.ServerURL.
	/// </summary>
	readonly MenuFixture.Server server;

	public MenuOptionsTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		server.Dispose();
	}

	// The options group with the options, legal and game settings screens, shown from no mode.
	static GameObject Options(params string[] groupsBefore)
	{
		List<string> groups = new List<string>(groupsBefore);
		groups.Add("Options:MenuScene_Options,MenuScene_Legal,MenuScene_Options_GameSettings,MenuScene_Language");
		MenuFixture.Start(groups.ToArray());
		// Only the options root is returned, because the tests click its buttons; the legal and
		// settings roots are reached by name.
		GameObject options = MenuFixture.Root("MenuScene_Options");
		MenuFixture.Build(options, "Button: Facebook", "Button: GameCenterGoogle", "Button: GameSettings", "Button: HelpAndSupport", "Button: Language/TextBlock",
			"Button: Legal", "Button: PrivacyPolicy", "Button: Social", "Button: TermsOfService", "Image: GameCenterGoogle", "TextBlock: GCG_Prompt",
			"TextBlock: GameCenterGoogle", "TextBlock: Facebook");
		MenuFixture.Build(MenuFixture.Root("MenuScene_Legal"), "Button: TermsOfService", "Button: PrivacyPolicy");
		MenuFixture.Build(MenuFixture.Root("MenuScene_Options_GameSettings"), "Button: LeftHanded/Image", "Button: Music/Image", "Button: SFX/Image", "Button: AimAbove/Image");
		return options;
	}

	/// <summary>
	/// Loading happens here rather than in Options, so a test can add roots, such as the language
	/// screen, between the two calls.
	/// </summary>
	static void Show(MenuModes mode)
	{
		MenuFixture.LoadGroup("Options");
		// Boot is left for noMode first, so the transition to the requested mode has noMode behind
		// it in the history.
		MenuController.SetMode(MenuModes.noMode);
		MenuController.TransitionToMode(mode);
	}

	[Fact]
	public void OptionsOpenTheirScreensAndTheLinksAndBackReturns()
	{
		GameObject options = Options();
		Show(MenuModes.options);
		// The only child named plain "TextBlock" sits under the language button. It shows the
		// current language's key, for example "LANGUAGE_English".
		Assert.Equal("LANGUAGE_" + LanguageManager.Instance.GameLanguage, MenuFixture.Find<UITextBlock>(options, "TextBlock").TextManagerMessage);

		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: PrivacyPolicy"));
		Assert.Equal(MetaConstsManager.metaConsts.urlPrivacyPolicy, Application.lastOpenedURL);
		// Legal opens as its own mode, and TransitionToPreviousMode returns to options from it.
		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: Legal"));
		Assert.Equal(MenuModes.legal, MenuController.GetMode());
		MenuController.TransitionToPreviousMode();
		Assert.Equal(MenuModes.options, MenuController.GetMode());
		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: GameSettings"));
		Assert.Equal(MenuModes.optionsGameSettings, MenuController.GetMode());
	}

	[Fact]
	public void GameSettingsToggleTheMusicAndTheLeftHandedLayout()
	{
		GameObject settings = Options();
		Show(MenuModes.optionsGameSettings);
		// The toggles are read before and after the clicks, so the test holds whichever values the
		// player started with.
		MissionManager missions = MissionManager.Instance;
		bool music = missions.GameMusicOn;
		bool left = missions.LeftHandOn;
		GameObject scene = MenuController.GetSceneRootNode("MenuScene_Options_GameSettings");

		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Music"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: LeftHanded"));

		Assert.Equal(!music, missions.GameMusicOn);
		Assert.Equal(!left, missions.LeftHandOn);
		// The music button's image shows "Tick" when the music is on and "Cross" when it is off,
		// so the sprite follows the new state.
		Assert.Equal(missions.GameMusicOn ? "Tick" : "Cross", MenuFixture.Find<UIImage>(MenuFixture.Find<UIButton>(scene, "Button: Music").gameObject, "Image").AtlasSprite);
		// A second click turns left-handed back off, so each toggle flips its flag rather than
		// setting it.
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: LeftHanded"));
		Assert.Equal(left, missions.LeftHandOn);
	}

	[Fact]
	public void AnotherLanguageIsAskedForThenStoredWithARestart()
	{
		GameObject options = Options("Common:MenuScene_Overlays");
		ModalDialog dialog = null;
		// The fill callback adds the message dialog to the overlays before Common is loaded and
		// bound, so the confirmation can be shown and clicked.
		MenuFixture.Overlays(overlays => dialog = MenuFixture.MessageDialog(overlays));
		// The language button that the screen makes one of for each language on offer.
		GameObject prefab = new GameObject("Button: Language", typeof(UIButton));
		MenuFixture.Build(prefab, "TextBlock");
		// The language screen instantiates prefabLanguageButton once per language, so the asset
		// container has to exist before the screen opens.
		new GameObject("MenuControllerAssets").AddComponent<MenuControllerAssets>().uiPrefabs = new UIPrefabContainer { prefabLanguageButton = prefab };
		GameObject language = MenuFixture.Root("MenuScene_Language");
		MenuFixture.Build(language, "WrapPanel: Languages");
		string current = LanguageManager.Instance.GameLanguage;
		Show(MenuModes.options);
		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: Language"));
		UIButton[] buttons = MenuFixture.Find<UIWrapPanel>(language, "WrapPanel: Languages").GetComponentsInChildren<UIButton>();
		// Two languages are on offer, with English first. For an English player index 1 is the
		// other language; otherwise index 0, English, is.
		Assert.Equal(2, buttons.Length);
		UIButton other = buttons[current == "English" ? 1 : 0];

		MenuFixture.Click(other);
		// Choosing a different language raises a modal confirmation rather than switching at once.
		Assert.True(dialog.FindDialogRoot().Modal);
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Close"));
		// Close dismisses the dialog and keeps the current language, so the same button can be
		// clicked again.
		Assert.Equal(current, LanguageManager.Instance.GameLanguage);
		MenuFixture.Click(other);
		// The dialog's Text button confirms. The language is changed, saved under "GameLanguage",
		// a restart is forced and the menu goes to exit.
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Text"));
		Assert.NotEqual(current, LanguageManager.Instance.GameLanguage);
		Assert.Equal(LanguageManager.Instance.GameLanguage, PlayerPrefs.GetString("GameLanguage"));
		Assert.True(GameFlowController.ForceRestart);
		Assert.Equal(MenuModes.exit, MenuController.GetMode());
		// ForceRestart is cleared so that later tests in the process do not start with a pending
		// restart.
		GameFlowController.ForceRestart = false;
	}

	[Fact]
	public void TheCurrentLanguageGoesBackWithoutAsking()
	{
		// There are no overlays here, so no dialog could be shown; the test passes only if picking
		// the current language never asks.
		GameObject options = Options();
		GameObject prefab = new GameObject("Button: Language", typeof(UIButton));
		new GameObject("MenuControllerAssets").AddComponent<MenuControllerAssets>().uiPrefabs = new UIPrefabContainer { prefabLanguageButton = prefab };
		GameObject language = MenuFixture.Root("MenuScene_Language");
		MenuFixture.Build(language, "WrapPanel: Languages");
		Show(MenuModes.options);
		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: Language"));
		Assert.Equal(MenuModes.language, MenuController.GetMode());

		UIButton[] buttons = MenuFixture.Find<UIWrapPanel>(language, "WrapPanel: Languages").GetComponentsInChildren<UIButton>();
		// The index picks the current language, using the same English-first order as the test
		// above.
		MenuFixture.Click(buttons[LanguageManager.Instance.GameLanguage == "English" ? 0 : 1]);

		Assert.Equal(MenuModes.options, MenuController.GetMode());
		Assert.False(GameFlowController.ForceRestart);
	}

	[Fact]
	public void ARibbonTabClearsTheHistoryOpensItsScreenAndIsHighlighted()
	{
		// The tab names and their order match the ribbon built in MenuFixture.BottomStrip; index i
		// names the notification grid "Grid: NIcon i".
		string[] tabs = { "Cartel", "Gacha", "Home", "Job List", "Options", "Profile", "Wardrobe", "Weapons", "Invite", "CardCollection", "VIP", "Leaderboards" };
		GameObject ribbon = null;
		Options("Common:MenuScene_Overlays");
		MenuFixture.Overlays(overlays =>
		{
			ribbon = MenuFixture.Find<UIRoot>(overlays, "UIRoot:BottomStrip").gameObject;
			MenuFixture.Add<UIScrollViewer>(ribbon, "ScrollViewer");
			for (int i = 0; i < tabs.Length; i++)
			{
				MenuFixture.Build(ribbon, "Button: " + tabs[i] + "/Border: Line", "Grid: NIcon " + i);
			}
			ribbon.AddComponent<ModalBottomStripDialog>();
		});
		// The ribbon is enabled after a real screen is shown, so its tabs are bound to a live
		// menu.
		Show(MenuModes.legal);
		ModalBottomStripDialog.Enable();
		UIButton options = MenuFixture.Find<UIButton>(ribbon, "Button: Options");

		// No screen, no tab.
		MenuController.SetMode(MenuModes.noMode);
		MenuFixture.Click(options);
		MenuFixture.Frames(2);
		Assert.Equal(MenuModes.noMode, MenuController.GetMode());

		MenuController.TransitionToMode(MenuModes.legal);
		// From legal, the tab switches to options, and the mode is checked two frames later.
		MenuFixture.Click(options);
		MenuFixture.Frames(2);
		Assert.Equal(MenuModes.options, MenuController.GetMode());
		// A tab starts a new history, so legal is no longer behind options.
		Assert.False(MenuController.GetHasPreviousMode(MenuModes.legal));
		// Only the selected tab's Line border is active; Weapons stands for the tabs that are not
		// selected.
		Assert.True(MenuFixture.Find<UIBorder>(options.gameObject, "Border: Line").gameObject.activeSelf);
		Assert.False(MenuFixture.Find<UIBorder>(MenuFixture.Find<UIButton>(ribbon, "Button: Weapons").gameObject, "Border: Line").gameObject.activeSelf);
	}
}
