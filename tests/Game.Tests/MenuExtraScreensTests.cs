/*
 * Drives the menu screens reached from options: the help, social and legal sub-pages, the cinema,
 * the tutorial prompt and the debug menu. Each test gets a fresh logged-in player from
 * MenuFixture.Server and builds the Common and Extras groups through Screens. It then moves
 * between modes the way a player would, with button clicks, and checks the resulting mode, the
 * opened URL or the player's data. Screens must run before any mode transition, because it
 * registers the modes that the transitions enter.
 */
using System;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>The cinema, the tutorial page, the options sub-pages and the debug menu, opened as the program reaches them.</summary>
public class MenuExtraScreensTests : EngineReset, IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own in-process server and
	/// logged-in player; Dispose stops the server and points the game back at its default URL.
	/// </summary>
	readonly MenuFixture.Server server;

	public MenuExtraScreensTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		server.Dispose();
	}

	// The screens' group, with the options screen that leads to the sub-pages, shown from no mode.
	static void Screens()
	{
		// Creates the menu with its Common and Extras groups and runs the first frame. Start stops
		// boot's loading, so the group loads below are the only ones.
		MenuFixture.Start("Common:MenuScene_Overlays", "Extras:MenuScene_Options,MenuScene_Options_HelpAndSupport,MenuScene_Options_Social,MenuScene_Legal,MenuScene_Cinema,MenuScene_TutorialPage,MenuScene_DebugMenu");
		MenuFixture.Overlays();
		// The roots and their named buttons are built before LoadGroup("Extras"), so that the
		// modes registered for the group find them by name.
		MenuFixture.Build(MenuFixture.Root("MenuScene_Options"), "Button: Facebook", "Button: GameCenterGoogle", "Button: GameSettings", "Button: HelpAndSupport", "Button: Language/TextBlock",
			"Button: Legal", "Button: PrivacyPolicy", "Button: Social", "Button: TermsOfService", "Image: GameCenterGoogle", "TextBlock: GCG_Prompt", "TextBlock: GameCenterGoogle", "TextBlock: Facebook");
		MenuFixture.Build(MenuFixture.Root("MenuScene_Options_HelpAndSupport"), "Button: FAQ", "Button: Forum", "Button: IssueReport");
		MenuFixture.Build(MenuFixture.Root("MenuScene_Options_Social"), "Button: Community", "Button: Facebook", "Button: Instagram", "Button: Twitch", "Button: Twitter", "Button: YouTube");
		MenuFixture.Build(MenuFixture.Root("MenuScene_Legal"), "Button: TermsOfService", "Button: PrivacyPolicy");
		MenuFixture.Root("MenuScene_Cinema");
		MenuFixture.Build(MenuFixture.Root("MenuScene_TutorialPage"), "Button: LoveIt", "Button: NotReally");
		MenuFixture.Build(MenuFixture.Root("MenuScene_DebugMenu"), "Button: TestFunction", "Button: RemoveAllCards", "Button: RemoveAllMissionStats", "Button: TestAbilityRandomInitial",
			"Button: ResetPlots", "Button: ResetGameCentre", "Button: AddBase", "Button: PutAllLBAndLeague", "Button: MissionCheat", "Button: Back");
		// LoadGroup runs twelve frames, which gives the group's loading coroutine time to register
		// the Extras modes.
		MenuFixture.LoadGroup("Extras");
		// SetMode leaves boot for noMode without a transition, so the first TransitionToMode in a
		// test starts from an empty screen.
		MenuController.SetMode(MenuModes.noMode);
	}

	[Fact]
	public void OptionsSubPagesOpenTheirLinksAndHideTheOnesTheConstantsTurnOff()
	{
		// The constants are set before any screen is shown, so the help and social pages read
		// these values when they open.
		MetaConsts consts = MetaConstsManager.metaConsts;
		consts.faqPage_isVisible = true;
		consts.faqPage_url_Android = "faq";
		// With forumPage_isVisible false, the forum button must come out collapsed, while the FAQ
		// button stays clickable.
		consts.forumPage_isVisible = false;
		consts.socialURL_Twitter = "twitter";
		consts.socialURL_Facebook = "facebook";
		Screens();
		GameObject options = GameObject.Find("MenuScene_Options");
		MenuController.TransitionToMode(MenuModes.options);

		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: HelpAndSupport"));
		Assert.Equal(MenuModes.optionsHelpAndSupport, MenuController.GetMode());
		GameObject help = GameObject.Find("MenuScene_Options_HelpAndSupport");
		// Collapsed is checked on the button's Visibility rather than activeSelf, because the page
		// hides it as a UI element.
		Assert.Equal(UIElement.VisibilityType.Collapsed, MenuFixture.Find<UIButton>(help, "Button: Forum").Visibility);
		MenuFixture.Click(MenuFixture.Find<UIButton>(help, "Button: FAQ"));
		// The FAQ link opens the Android URL set above, so "faq" is what reaches
		// Application.lastOpenedURL.
		Assert.Equal("faq", Application.lastOpenedURL);

		// Going back returns to options, whose buttons are still bound, so the next sub-page is
		// opened from the same options root.
		MenuController.TransitionToPreviousMode();
		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: Social"));
		GameObject social = GameObject.Find("MenuScene_Options_Social");
		MenuFixture.Click(MenuFixture.Find<UIButton>(social, "Button: Twitter"));
		Assert.Equal("twitter", Application.lastOpenedURL);
		MenuFixture.Click(MenuFixture.Find<UIButton>(social, "Button: Facebook"));
		Assert.Equal("facebook", Application.lastOpenedURL);

		MenuController.TransitionToPreviousMode();
		MenuFixture.Click(MenuFixture.Find<UIButton>(options, "Button: Legal"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(GameObject.Find("MenuScene_Legal"), "Button: TermsOfService"));
		// The terms URL is left unset by the test, so the assertion compares against whatever
		// value the constants already hold.
		Assert.Equal(consts.urlTermsOfService, Application.lastOpenedURL);
	}

	[Fact]
	public void CinemaPlaysNoAdAndGoesBackToTheScreenItCameFrom()
	{
		Screens();
		// TransitionManager.Init is called before the cinema is entered, in the same order as the
		// ad movie test in MenuTests.
		TransitionManager.Init();
		MenuController.TransitionToMode(MenuModes.options);
		MenuController.TransitionToMode(MenuModes.cinema);
		Assert.Equal(MenuModes.cinema, MenuController.GetMode());
		GameObject options = GameObject.Find("MenuScene_Options");
		// At 1/30 s a frame, 25 frames are about 0.83 s; by then the options root must be hidden
		// behind the playing video.
		MenuFixture.Frames(25);
		Assert.False(options.activeSelf);

		// the ad stand-ins never have an ad: the video ends unshown and the options come back
		MenuFixture.Frames(100);
		// After about 3.3 s more (100 frames), the screen that was left is active again and the
		// mode has gone back to options.
		Assert.True(options.activeSelf);
		Assert.Equal(MenuModes.options, MenuController.GetMode());
	}

	[Fact]
	public void TheLoveItPromptOpensOnceAndGoesBackWithTheAnswer()
	{
		Screens();
		MenuController.TransitionToMode(MenuModes.options);
		// DoMarmitePrompt reports true when it opens the prompt, and it switches the mode to
		// tutorialPage itself.
		Assert.True(MenuMode_TutorialPage.DoMarmitePrompt());
		Assert.Equal(MenuModes.tutorialPage, MenuController.GetMode());
		MenuFixture.Click(MenuFixture.Find<UIButton>(GameObject.Find("MenuScene_TutorialPage"), "Button: LoveIt"));
		// Answering LoveIt returns to the mode that was current before the prompt, here options.
		Assert.Equal(MenuModes.options, MenuController.GetMode());

		// asked once per player: a second prompt does not open
		Assert.False(MenuMode_TutorialPage.DoMarmitePrompt());
		// A refused prompt leaves the mode untouched, so the player stays on options.
		Assert.Equal(MenuModes.options, MenuController.GetMode());
	}

	[Fact]
	public void DebugMenuSendsItsServerCheatsAndGoesBack()
	{
		Screens();
		ProfileManager pm = ProfileManager.Instance;
		MenuController.TransitionToMode(MenuModes.options);
		MenuController.TransitionToMode(MenuModes.debug);
		GameObject debug = GameObject.Find("MenuScene_DebugMenu");
		// PvpBases may be null for a player with no bases, which counts as zero here.
		int bases = pm.PvpBases == null ? 0 : pm.PvpBases.Count;

		MenuFixture.Click(MenuFixture.Find<UIButton>(debug, "Button: AddBase"));
		// AddBase goes to the server, so the test runs frames until the profile shows one more
		// base; RunUntil throws a TimeoutException after 20 seconds.
		MenuFixture.RunUntil(() => pm.PvpBases != null && pm.PvpBases.Count == bases + 1);
		MenuFixture.Click(MenuFixture.Find<UIButton>(debug, "Button: RemoveAllCards"));
		// RemoveAllCards is likewise applied only once the server answers, which is why the test
		// waits for an empty card list.
		MenuFixture.RunUntil(() => pm.GetCards().Count == 0);

		// The debug menu's Back button returns to options, the mode it was opened from.
		MenuFixture.Click(MenuFixture.Find<UIButton>(debug, "Button: Back"));
		Assert.Equal(MenuModes.options, MenuController.GetMode());
	}
}
