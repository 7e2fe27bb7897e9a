/*
 * Exercises MenuController itself: mode changes and the history behind them, loading a screen's
 * group before it is entered, the back-key delegate stack, the wait dialog's delay, the fader,
 * menu music and the ad movie host. Each test calls MenuFixture.Start with only the groups it
 * needs. LegalScene and Overlays then build the named roots and load their groups before any
 * transition. Timing is measured in frames of 1/30 s.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>B menu framework: mode switching, back button, common UI, music, video host.</summary>
public class MenuTests : EngineReset
{
	// The legal screen's scene with the buttons it binds, in the group "Options".
	static GameObject LegalScene()
	{
		// Must run after Start has attached the "Options" group, because LoadGroup looks that
		// group up.
		GameObject legal = MenuFixture.Root("MenuScene_Legal");
		MenuFixture.Add<UIButton>(legal, "Button: TermsOfService");
		MenuFixture.Add<UIButton>(legal, "Button: PrivacyPolicy");
		MenuFixture.LoadGroup("Options");
		return legal;
	}

	[Fact]
	public void ModesSwitchAndTheHistoryLeadsBack()
	{
		MenuController menu = MenuFixture.Start("Options:MenuScene_Legal");
		Assert.Equal(MenuModes.boot, MenuController.GetMode());
		// Before its group loads the legal screen has no mode behind it.
		Assert.Null(menu.RawLogicMode(MenuModes.legal));
		LegalScene();
		MenuController.SetMode(MenuModes.noMode);

		MenuController.TransitionToMode(MenuModes.legal);
		Assert.Equal(MenuModes.legal, MenuController.GetMode());
		Assert.True(menu.RawLogicMode<MenuMode_Legal>().ModeAwake);
		// The mode entered from records the mode it came from, here noMode.
		Assert.Equal((int)MenuModes.noMode, menu.RawLogicMode(MenuModes.legal).PreviousModeID);
		MenuController.TransitionToMode(MenuModes.noMode);
		Assert.Equal(MenuModes.legal, MenuController.GetPreviousMode());

		// Going back from noMode re-enters legal. Legal's own history entry then leads to
		// mainMenu, not noMode, and noMode is no longer in the history.
		MenuController.TransitionToPreviousMode();
		Assert.Equal(MenuModes.legal, MenuController.GetMode());
		Assert.Equal(MenuModes.mainMenu, MenuController.GetPreviousMode());
		Assert.False(MenuController.GetHasPreviousMode(MenuModes.noMode));
		// With one entry left back leads to the main menu, which clears the history.
		MenuController.TransitionToPreviousMode();
		Assert.Equal(MenuModes.mainMenu, MenuController.GetMode());
		Assert.False(MenuController.GetHasPreviousMode(MenuModes.legal));
	}

	[Fact]
	public void AScreenWithTransitionsLeavesThroughThemAndTheNextGroupLoadsFirst()
	{
		MenuController menu = MenuFixture.Start("Common:MenuScene_Overlays", "Options:MenuScene_Legal", "Misc:MenuScene_Options_HelpAndSupport");
		MenuFixture.Overlays();
		GameObject legal = MenuFixture.Root("MenuScene_Legal");
		// MenuSceneRoot together with a TransitionController timeline makes legal a screen that
		// leaves through a transition out.
		legal.AddComponent<MenuSceneRoot>();
		MenuFixture.Add<ZALVATIA.TimelineController>(legal, "TransitionController");
		MenuFixture.Build(legal, "Button: TermsOfService", "Button: PrivacyPolicy");
		GameObject help = MenuFixture.Root("MenuScene_Options_HelpAndSupport");
		MenuFixture.Build(help, "Button: FAQ", "Button: Forum", "Button: IssueReport");
		MenuFixture.LoadGroup("Options");
		MenuController.SetMode(MenuModes.noMode);
		MenuController.TransitionToMode(MenuModes.legal);
		MenuFixture.Frames(2);
		// After two frames the transition in has finished and control events are processed again.
		Assert.True(UIManager.ProcessControlEvents);

		// Leaving waits for the transition out and the next screen's group.
		MenuController.TransitionToMode(MenuModes.optionsHelpAndSupport);
		// Right after the call the mode is still legal, and the help screen has no logic mode,
		// because its Misc group is not loaded yet.
		Assert.Equal(MenuModes.legal, MenuController.GetMode());
		Assert.Null(menu.RawLogicMode(MenuModes.optionsHelpAndSupport));
		// Twelve frames, about 0.4 s, cover the transition out and the Misc group's load.
		MenuFixture.Frames(12);

		Assert.Equal(MenuModes.optionsHelpAndSupport, MenuController.GetMode());
		Assert.True(MonoSingleton<MenuControllerScenes>.Instance.AttachedSceneGroup("Misc").Loaded);
		Assert.True(menu.RawLogicMode<MenuMode_Options_HelpAndSupport>().ModeAwake);
		Assert.False(MenuFixture.Find<UIButton>(legal, "Button: TermsOfService").gameObject.activeSelf);
		// The wait dialog used while the group loads is hidden again once the new screen is
		// entered.
		Assert.False(menu.uiCommonElements.uiElement_waitDialog.gameObject.activeSelf);
		Assert.Equal(MenuModes.legal, MenuController.GetPreviousMode());
	}

	[Fact]
	public void BackKeyRunsTheNewestDelegateOnly()
	{
		MenuController menu = MenuFixture.Start();
		List<string> calls = new List<string>();
		MenuController.BackButtonDelegate first = () => calls.Add("first");
		MenuController.BackButtonDelegate second = () => calls.Add("second");
		menu.PushBackButtonDelegate(first);
		menu.PushBackButtonDelegate(second);

		// The back key works as a stack. Only the newest delegate runs, so the first press runs
		// second and, after second is popped, the next press runs first.
		Input.PressKey(KeyCode.Escape);
		MenuFixture.Frames(1);
		Input.ReleaseKey(KeyCode.Escape);
		MenuFixture.Frames(1);
		menu.PopBackButtonDelegate(second);
		Input.PressKey(KeyCode.Escape);
		MenuFixture.Frames(1);
		// No frame runs after this release, so the handler must already fire in the frame where
		// the key is down.
		Input.ReleaseKey(KeyCode.Escape);

		Assert.Equal(new[] { "second", "first" }, calls);
	}

	[Fact]
	public void SpinnerShowsTheWaitDialogOnlyAfterItsDelayAndTheFaderTakesItsZIndex()
	{
		MenuController menu = MenuFixture.Start("Common:MenuScene_Overlays");
		MenuFixture.Overlays();
		GameObject wait = menu.uiCommonElements.uiElement_waitDialog.gameObject;
		// The boot flow sets the delay from the tweak file; here two seconds.
		MenuController.SpinnerVisDelay = 2.0f;

		UIHelper.ShowServerWaitDialog();
		// 45 frames are 1.5 s, less than the 2 s delay, so the dialog is still hidden.
		MenuFixture.Frames(45);
		Assert.False(wait.activeSelf);
		MenuFixture.Frames(20);
		// Twenty more frames make 65, about 2.17 s, which passes the delay.
		Assert.True(wait.activeSelf);
		UIHelper.DismissServerWaitDialog();
		Assert.False(wait.activeSelf);
		// A wait that ends before the delay never shows the dialog.
		UIHelper.ShowServerWaitDialog(1.0f);
		// Ten frames are about 0.33 s, so the dialog is dismissed before either the 1 s argument
		// or the 2 s delay runs out.
		MenuFixture.Frames(10);
		UIHelper.DismissServerWaitDialog();
		MenuFixture.Frames(40);
		Assert.False(wait.activeSelf);

		menu.UIHelper.ShowFader(40);
		Assert.True(menu.uiCommonElements.uiElement_faderImage.gameObject.activeSelf);
		// ShowFader both activates the fader image and gives it the ZIndex passed in.
		Assert.Equal(40, menu.uiCommonElements.uiElement_faderImage.ZIndex);
		menu.UIHelper.HideFader();
		Assert.False(menu.uiCommonElements.uiElement_faderImage.gameObject.activeSelf);
	}

	[Fact]
	public void MenuMusicStartsOnceWithTheFrontendAmbience()
	{
		MenuFixture.Start();
		// Events posted during Start are cleared, so only the events from PlayUIMusic are checked.
		Fabric.EventManager.Instance.postedEvents.Clear();

		MenuController.PlayUIMusic();

		// PlayUIMusic posts exactly two events, the menu music and then the frontend ambience.
		Assert.Equal(new[] { "Music/Menu", "Amb/Frontend" }, Fabric.EventManager.Instance.postedEvents.Select(e => e.eventName));
	}

	[Fact]
	public void AdMovieWithNoAdHidesAndRestoresTheRootsAndAnswersNotShown()
	{
		MenuController menu = MenuFixture.Start("Common:MenuScene_Overlays");
		MenuFixture.Overlays();
		GameObject screen = MenuFixture.Root("MenuScene_Legal");
		List<bool> answers = new List<bool>();
		Fabric.EventManager.Instance.postedEvents.Clear();
		TransitionManager.Init();

		// The callback receives whether an ad was shown; with no ad available it receives false,
		// once.
		menu.PlayUIAdMovie(new[] { screen }, shown => { answers.Add(shown); return true; });
		MenuFixture.Frames(25);
		// About 0.83 s in, the roots passed in are hidden; after 100 more frames they are active
		// again.
		Assert.False(screen.activeSelf);
		MenuFixture.Frames(100);

		Assert.True(screen.activeSelf);
		Assert.Equal(new[] { false }, answers);
		// The music group is unpaused once the movie ends, and the wait dialog is left hidden.
		Assert.Contains(Fabric.EventManager.Instance.postedEvents, e => e.eventName == "Group_Music" && e.action == Fabric.EventAction.UnpauseSound);
		Assert.False(menu.uiCommonElements.uiElement_waitDialog.gameObject.activeSelf);
	}
}
