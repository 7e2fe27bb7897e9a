/*
 * Drives the profile-related menu screens through MenuController the way the game reaches them.
 * Each test first builds, with MenuFixture, the UI hierarchy that a screen's components bind to.
 * Screens then loads those scenes as one group and starts in the legal mode, so Back from the
 * screen under test has a mode to return to. The test clicks buttons and runs frames until the
 * mode, the profile or the server's data changes. The constructor starts a MenuFixture.Server for
 * each test and Dispose stops it. Requests made outside the UI go through MenuFixture.Server.Send,
 * whose result is asserted false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// The attributes, the player's own and another player's profile, the leaderboards, beat the bank
/// and the offer dialog: each reached from the menu as the program reaches it, the player logged
/// in to the game server stand-in.
/// </summary>
public class ProfileScreensTests : EngineReset, IDisposable
{
	/// <summary>
	/// The five attribute grids. AttributesScene gives each a value, a use label and a "Use 1"
	/// button; the other player's attributes scene gives each only its value.
	/// </summary>
	static readonly string[] Attributes = { "Armour", "Attack", "Business", "Health", "Recovery" };

	/// <summary>
	/// Created per test and disposed in Dispose. Rival adds players straight into its
	/// server.server.Players map.
	/// </summary>
	readonly MenuFixture.Server server;
	/// <summary>
	/// The shared profile singleton. Tests grant rewards through it and read back the values the
	/// screens should show.
	/// </summary>
	readonly ProfileManager pm;
	/// <summary>
	/// Set only by Rival, so a test can later find the ribbon's Leaderboards tab.
	/// </summary>
	GameObject overlays;

	public ProfileScreensTests()
	{
		server = new MenuFixture.Server();
		pm = ProfileManager.Instance;
	}

	public void Dispose()
	{
		server.Dispose();
	}

	// The menu with the overlays (a top strip with its back button, the message dialog and what fill
	// adds), the legal screen to come from and the given scenes, built beforehand, loaded as one group.
	static GameObject Screens(Action<GameObject> fill, params string[] scenes)
	{
		// Built before Start so its root exists when the group loads. Every test begins at this
		// legal screen.
		MenuFixture.Build(MenuFixture.Root("MenuScene_Legal"), "Button: TermsOfService", "Button: PrivacyPolicy");
		// The "Screens" group holds the legal scene followed by the given scene names,
		// comma-joined.
		MenuFixture.Start("Common:MenuScene_Overlays", "Screens:MenuScene_Legal," + string.Join(",", scenes), "Dialogs");
		GameObject overlays = null;
		// The callback receives the overlays root. It is captured here so Screens can return it to
		// tests that look up ribbon or dialog buttons.
		MenuFixture.Overlays(o =>
		{
			overlays = o;
			GameObject strip = MenuFixture.Find<UIRoot>(o, "UIRoot:TopStrip").gameObject;
			// Every child the top strip uses is created before ModalTopStripDialog is added.
			MenuFixture.Build(strip, "Image: Health Bar", "TextBlock: Level Index", "Image: Level Bar", "Grid: Soft Currency Progress/Value/Border",
				"Grid: TokensAndTrophies", "Button: Back", "Button: Buy Hard Currency", "Button: Chat", "Button: Health", "Button: Level");
			// Each of the four currencies gets an image, a text block and a button named after it.
			foreach (string currency in new[] { "Soft", "Hard", "Token", "Trophy" })
			{
				MenuFixture.Build(strip, "Image: " + currency + " Currency", "TextBlock: " + currency + " Currency", "Button: " + currency + " Currency");
			}
			Icon(strip, "Grid: Chat NIcon");
			strip.AddComponent<ModalTopStripDialog>();
			MenuFixture.MessageDialog(o);
			// fill may be null, as in the attributes test, which needs no extra overlays.
			if (fill != null)
			{
				fill(o);
			}
		});
		// Order matters here: the scenes load, the mode is reset to none, and the top strip is
		// enabled before the transition to legal. That makes legal the first mode entered.
		MenuFixture.LoadGroup("Screens");
		MenuController.SetMode(MenuModes.noMode);
		ModalTopStripDialog.Enable();
		MenuController.TransitionToMode(MenuModes.legal);
		return overlays;
	}

	// The attributes screen's scene with what it binds.
	static GameObject AttributesScene()
	{
		// The root is named after the mode's own scene constant, so loading the group by that name
		// finds it.
		GameObject scene = MenuFixture.Root(MenuMode_Attributes.modeScene);
		MenuFixture.Build(scene, "Grid: Root", "TextBlock: Skill Points", "TextBlock:NumPoints", "Image: Next Milestone", "TextBlock: Next Milestone");
		for (int i = 0; i < 3; i++)
		{
			// Three milestone cards, each a grid with its own card button.
			MenuFixture.Build(MenuFixture.Add<UIGrid>(scene, "Milestone Card " + i).gameObject, "Button: Card");
		}
		foreach (string attribute in Attributes)
		{
			MenuFixture.Build(scene, "Grid: " + attribute + "/TextBlock: Value", "Grid: " + attribute + "/TextBlock: Use", "Grid: " + attribute + "/Button: Use 1");
		}
		return scene;
	}

	// The bottom ribbon with its tabs, under the overlays.
	static void Ribbon(GameObject overlays)
	{
		// Has the fill signature, so tests pass Ribbon itself to Screens to build the bottom
		// strip.
		GameObject ribbon = MenuFixture.Find<UIRoot>(overlays, "UIRoot:BottomStrip").gameObject;
		MenuFixture.Add<UIScrollViewer>(ribbon, "ScrollViewer");
		// Twelve tabs, each a button with a line border. Badge i (NIcon 0 to 11) follows the tab
		// order.
		string[] tabs = { "Cartel", "Gacha", "Home", "Job List", "Options", "Profile", "Wardrobe", "Weapons", "Invite", "CardCollection", "VIP", "Leaderboards" };
		for (int i = 0; i < tabs.Length; i++)
		{
			MenuFixture.Build(ribbon, "Button: " + tabs[i] + "/Border: Line");
			Icon(ribbon, "Grid: NIcon " + i);
		}
		ribbon.AddComponent<ModalBottomStripDialog>();
	}

	// A notification badge with its text and edges.
	static void Icon(GameObject parent, string name)
	{
		// The badge's text and its left and right borders sit under the name given.
		MenuFixture.Build(parent, name + "/TextBlock", name + "/Border: Left", name + "/Border: Right");
	}

	// The assets the menu scene holds: the 3D player of the profile screens, the icon atlases and the
	// rows and items that the lists and the offer dialog make.
	static void Assets()
	{
		// Registers the menu's asset container. The profile screens' 3D player is a prefab with an
		// Animator and a UIPlayer.
		MenuControllerAssets assets = new GameObject("MenuControllerAssets").AddComponent<MenuControllerAssets>();
		assets.uiPrefabs = new UIPrefabContainer { prefabUIPlayer = new GameObject("UI Player", typeof(Animator), typeof(UIPlayer)) };
		assets.uiAtlases = assets.gameObject.AddComponent<UIAtlases>();
		// An inactive HUD object carrying HUDManager.
		GameObject hud = new GameObject("HUD");
		hud.SetActive(false);
		hud.AddComponent<HUDManager>();
		// One root holds the three prefabs the screens copy.
		GameObject prefabs = MenuFixture.Root("Prefabs");
		assets.uiPrefabs.prefabCartelPlayerItem = MenuFixture.Add<UIGrid>(prefabs, "Player Item").gameObject;
		// A leaderboard row has two UISystemText children, Name and Info. So two rows show as four
		// UISystemText in the leaderboard test.
		MenuFixture.Build(assets.uiPrefabs.prefabCartelPlayerItem, "Border: Bkgnd", "Border: Bkgnd Dark", "Border: Avatar Edge", "Image: Avatar", "Image: Avatar Overlay",
			"Image: Name Icon", "Image: Info Icon", "Image: LevelBar", "TextBlock: Leaderboard", "SystemText: Name", "SystemText: Info", "TextBlock: Level",
			"TextBlock: Trophies", "Grid: Level", "Image: VIP", "Grid: VIP", "Button: Menu");
		assets.uiPrefabs.prefabCartelInfoPanel = MenuFixture.Add<UIButton>(prefabs, "Cartel Item").gameObject;
		MenuFixture.Build(assets.uiPrefabs.prefabCartelInfoPanel, "Border: Avatar Edge", "Image: Icon", "Image: Avatar Overlay", "Image: Name Icon", "Grid:Info",
			"Grid:Position", "SystemText: Name", "TextBlock: Type", "TextBlock: Members", "TextBlock: Position", "TextBlock: Trophies", "Image:VIP", "Image: Position Icon");
		assets.uiPrefabs.prefabOfferItemPanel = MenuFixture.Add<UIGrid>(prefabs, "Offer Item").gameObject;
		// An offer list item holds a small reward card with an image and a name.
		MenuFixture.Build(MenuFixture.Add<UIGrid>(assets.uiPrefabs.prefabOfferItemPanel, "UI Small Reward Card").gameObject, "Image:Card", "TextBlock: Name");
	}

	// A profile screen's scene with what the shared part binds, and the names given.
	static GameObject ProfileScene(string name, params string[] more)
	{
		GameObject scene = MenuFixture.Root(name);
		// The parts every profile screen binds: name, rank, counts, the 3D scene and the cartel
		// panel.
		MenuFixture.Build(scene, "TextBlock: Name", "TextBlock: Rank", "Image: League", "TextBlock: AbilityCards", "TextBlock: AccessCards", "TextBlock: PropertyCards",
			"TextBlock: AttributePoints", "TextBlock: VIPTokens", "TextBlock: Trophies", "TextBlock: HaloPersonal", "Button: CartelAction", "3DScene",
			"Panel: Cartel/TextBlock: CartelName", "Panel: Cartel/TextBlock: CartelRank", "Panel: Cartel/Image: CartelIcon", "Panel: Cartel/Image: CartelLeague", "Panel: Cartel/TextBlock: HaloCartel");
		foreach (string weapon in new[] { "Pistol", "Rifle", "Shotgun", "Automatic" })
		{
			MenuFixture.Build(scene, "TextBlock: Jigsaw" + weapon, "TextBlock: Weapon" + weapon);
		}
		// Each link has a button and a Notification child. The profile test checks that child on
		// the Attributes link.
		foreach (string link in new[] { "Attributes", "CardCollection", "Income" })
		{
			MenuFixture.Build(scene, "Link: " + link + "/Button: " + link, "Link: " + link + "/Notification");
		}
		// Screen-specific parts, such as the platform buttons or the level bar, are appended last.
		MenuFixture.Build(scene, more);
		return scene;
	}

	static string Text(GameObject root, string name)
	{
		// Reads a text block's text by its name under the given root.
		return MenuFixture.Find<UITextBlock>(root, name).Text;
	}

	[Fact]
	public void AttributesTakeNoMorePointsThanAreFreeAndTheBackSendsEachDelta()
	{
		// Grants two free attribute points. NumPoints is then expected to show "2".
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward(GameServer.Server.AttributeAny + ":2", d)));
		GameObject scene = AttributesScene();
		Screens(null, MenuMode_Attributes.modeScene);
		// Baseline values read before any point is spent.
		int armour = pm.AttributeArmourValue();
		int business = pm.AttributeBusinessValue();

		MenuMode_Attributes.ShowFromProfile();
		Assert.Equal(MenuModes.attributes, MenuController.GetMode());
		Assert.Equal("2", Text(scene, "TextBlock:NumPoints"));
		Func<string, GameObject> grid = attribute => MenuFixture.Find<UIGrid>(scene, "Grid: " + attribute).gameObject;
		MenuFixture.Click(MenuFixture.Find<UIButton>(grid("Armour"), "Button: Use 1"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(grid("Attack"), "Button: Use 1"));
		// No point left: a third is not taken.
		MenuFixture.Click(MenuFixture.Find<UIButton>(grid("Business"), "Button: Use 1"));
		// Two clicks spend both points, 2 - 2 = 0. The Business click is refused, so its value is
		// unchanged.
		Assert.Equal("0", Text(scene, "TextBlock:NumPoints"));
		// The screen shows Armour raised by one increment, but the profile's Armour count stays 0.
		// The raise is held on the screen until Back.
		Assert.Equal((armour + pm.GetAttributeIncrement(ProfileManager.Attribute.Armour)).ToString(), Text(grid("Armour"), "TextBlock: Value"));
		Assert.Equal(business.ToString(), Text(grid("Business"), "TextBlock: Value"));
		Assert.Equal(0, pm.AttributeArmour());

		// The back sends one request per attribute raised, then goes back.
		MenuFixture.Back();
		// Back sends the requests before leaving, so frames run until the mode is legal again.
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.legal);
		// Armour and Attack each gained one, Business none, and no free point remains.
		Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { pm.AttributeArmour(), pm.AttributeAttack(), pm.AttributeBusiness(), pm.AttributeAny() });
	}

	[Fact]
	public void ProfileTabShowsThePlayerAndCartelAndItsLinksOpenAttributesOrSayTheSocialServiceIsOut()
	{
		// One free point, so the Attributes link's notification should be active.
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward(GameServer.Server.AttributeAny + ":1", d)));
		Assets();
		List<string> buttons = new List<string>();
		// Leaderboard and achievement buttons for each of the three platforms. Only the Android
		// pair is clicked.
		foreach (string platform in new[] { "iOS", "Android", "Amazon" })
		{
			buttons.AddRange(new[] { "Border: Leaderboards_" + platform + "/Button: Leaderboards_" + platform, "Border: Achievements_" + platform + "/Button: Achievements_" + platform });
		}
		GameObject scene = ProfileScene(MenuMode_Profile.modeScene, buttons.ToArray());
		AttributesScene();
		// The cartel screen is built because CartelAction on the player's own profile moves there.
		GameObject cartel = MenuFixture.Root(MenuMode_Cartel.modeScene);
		MenuFixture.Build(cartel, "TextBlock: Name", "TextBlock: Members", "TextBlock: Access", "Image: Icon", "Button: Chat", "Button: Edit", "Button: Leave");
		MenuFixture.Add<UIStackPanel>(cartel, "StackPanel: Members");
		GameObject overlays = Screens(Ribbon, MenuMode_Profile.modeScene, MenuMode_Attributes.modeScene, MenuMode_Cartel.modeScene);
		// Screens enables only the top strip, so the bottom strip's tabs are enabled here.
		ModalBottomStripDialog.Enable();

		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: Profile"));
		// Four frames let the transition to the profile finish before its texts are read.
		MenuFixture.Frames(4);
		Assert.Equal(MenuModes.profile, MenuController.GetMode());
		Assert.Equal(pm.GetName(), Text(scene, "TextBlock: Name"));
		Assert.Equal(MenuMode_Helpers.GetRankName(MenuMode_Helpers.GetRank(PlayerPromotionData.GetLevel())), Text(scene, "TextBlock: Rank"));
		Assert.True(Helper.FindInChildren(scene, "Link: Attributes").transform.Find("Notification").gameObject.activeSelf);
		// The cartel is fetched: its panel shows it.
		MenuFixture.RunUntil(() => Text(scene, "TextBlock: CartelName") == "Crew");
		Assert.True(MenuFixture.Find<UITextBlock>(scene, "TextBlock: CartelName").gameObject.activeInHierarchy);

		// No social account is ever signed in: the leaderboard and achievements say so.
		ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Leaderboards_Android"));
		MenuFixture.RunUntil(() => dialog.FindDialogRoot().Modal);
		Assert.Equal(TextManager.Msg("LBOARD_NoGooglePlay_Body"), Text(dialog.gameObject, "TextBlock:Prompt"));
		// The prompt is dismissed before the next button is clicked, so the next wait sees a new
		// dialog.
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Text"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Achievements_Android"));
		MenuFixture.RunUntil(() => dialog.FindDialogRoot().Modal);
		Assert.Equal(TextManager.Msg("ACHIEVEMENT_NoGooglePlay_Body"), Text(dialog.gameObject, "TextBlock:Prompt"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Text"));

		// The switch to attributes is asserted with no frames run. Back from it returns to the
		// profile, not to legal.
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Attributes"));
		Assert.Equal(MenuModes.attributes, MenuController.GetMode());
		MenuFixture.Back();
		Assert.Equal(MenuModes.profile, MenuController.GetMode());
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: CartelAction"));
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.cartel);
		// The cartel screen shows the same cartel the profile panel fetched.
		Assert.Equal("Crew", Text(cartel, "TextBlock: Name"));
	}

	// Another player on the server, in no cartel, with three armour points and two attack points, and
	// the screens of another player's profile and attributes.
	GameServer.Player Rival(out GameObject profile, out GameObject attributes, params string[] more)
	{
		GameServer.Player other = new GameServer.Player();
		// The ID the server map is keyed by, and the one ShowProfile peeks.
		other.ID = "P-rival";
		other.AnalID = "A-rival";
		other.Profile.Name = new MetaUTF8String("Rival");
		other.Profile.CartelUID = new MetaID(string.Empty);
		other.Profile.HaloPersonal = GameServer.Server.Now();
		other.Cards.Add(new MetaCard { ExternalID = 18005, InternalID = "C-armour", Data = new[] { "3" } });
		other.Cards.Add(new MetaCard { ExternalID = 18004, InternalID = "C-attack", Data = new[] { "2" } });
		// Registered straight in the server's player map, so a peek by this ID finds the player.
		server.server.Players[other.ID] = other;
		Assets();
		// The external profile adds a level bar and a level text to the shared parts.
		profile = ProfileScene(MenuMode_ProfileExternal.modeScene, "Image: LevelBar", "TextBlock: Level");
		attributes = MenuFixture.Root(MenuMode_AttributesExternal.modeScene);
		foreach (string attribute in Attributes)
		{
			MenuFixture.Build(attributes, "Grid: " + attribute + "/TextBlock: Value");
		}
		// Extra scenes, such as the leaderboards, come first, then the two external screens.
		List<string> scenes = new List<string>(more) { MenuMode_ProfileExternal.modeScene, MenuMode_AttributesExternal.modeScene };
		// Stored in the field so a test can find the ribbon's tabs afterwards.
		overlays = Screens(Ribbon, scenes.ToArray());
		ModalBottomStripDialog.Enable();
		return other;
	}

	// Another player's profile opened as a leaderboard row or a PVP base does: peeked, then shown.
	static void ShowProfile(GameServer.Player other)
	{
		// The profile is fetched from the server before the mode changes, so the test waits for
		// the mode.
		MenuMode_ProfileExternal.ShowProfileForPlayer(new MetaID(other.ID));
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.profileExternal);
	}

	[Fact]
	public void AnotherPlayersProfileIsPeekedAndInvitedToTheCartel_WithoutOneTheInviteIsNotSent()
	{
		GameObject scene, attributes;
		GameServer.Player other = Rival(out scene, out attributes);

		ShowProfile(other);
		Assert.Equal("Rival", Text(scene, "TextBlock: Name"));
		// The point count 5 is the rival's 3 armour plus 2 attack points, put into the localised
		// text.
		Assert.Equal(TextManager.Msg("PROFILE_External_Attributes").Replace("<VALUE>", "5"), Text(scene, "TextBlock: AttributePoints"));
		// The rival has no cartel, so the cartel panel is hidden.
		Assert.False(MenuFixture.Find<UITextBlock>(scene, "TextBlock: CartelName").gameObject.activeInHierarchy);

		// The player's own cartel invites them: a post reaches them and the dialog says so.
		ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: CartelAction"));
		MenuFixture.RunUntil(() => dialog.FindDialogRoot().Modal);
		// Exactly one post, the invite, reached the rival.
		Assert.Single(other.Posts);
		Assert.Equal(TextManager.Msg("CHAT_PopUpMenu_InviteToJoinCartel_Prompt"), Text(dialog.gameObject, "TextBlock:Prompt"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Text"));

		// Out of a cartel, there is none to invite them to: nothing is sent.
		Assert.False(MenuFixture.Server.Send(pm.RequestLeaveCartel));
		// Leaves the external profile, so showing it again goes through the peek once more.
		MenuController.TransitionToPreviousMode();
		ShowProfile(other);
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: CartelAction"));
		// Ten frames pass; still one post and no dialog show that nothing was sent.
		MenuFixture.Frames(10);
		Assert.Single(other.Posts);
		Assert.False(dialog.FindDialogRoot().Modal);
	}

	[Fact]
	public void AnotherPlayersAttributesShowTheBaseValuesRaisedByTheirPoints()
	{
		GameObject scene, attributes;
		GameServer.Player other = Rival(out scene, out attributes);
		ShowProfile(other);

		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Attributes"));
		Assert.Equal(MenuModes.attributesExternal, MenuController.GetMode());
		MetaConsts consts = MetaConstsManager.metaConsts;
		Func<string, string> value = attribute => Text(MenuFixture.Find<UIGrid>(attributes, "Grid: " + attribute).gameObject, "TextBlock: Value");
		// For example, armour reads base armour plus 3 × the armour increment.
		Assert.Equal((consts.playerBaseArmour + 3 * consts.playerArmourIncrement).ToString(), value("Armour"));
		Assert.Equal((consts.playerBaseAttack + 2 * consts.playerAttackIncrement).ToString(), value("Attack"));
		// Health has no points, so it shows the bare base value.
		Assert.Equal(consts.playerBaseHealth.ToString(), value("Health"));
		// Back peeks the profile again before showing it.
		MenuFixture.Back();
		// Back waits for the peek, then the mode returns to the external profile.
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.profileExternal);
	}

	// The leaderboards' scene: the tab buttons, and a page per tab with its list (and, for the leagues
	// and the top cartels, their headings).
	static GameObject LeaderboardsScene()
	{
		GameObject scene = MenuFixture.Root(MenuMode_Leaderboards.modeScene);
		// The screen's own UIRoot holds the main grid. Tab buttons and pages each sit in a scroll
		// viewer's stack panel.
		UIRoot root = MenuFixture.Add<UIRoot>(scene, "UIRoot");
		MenuFixture.Build(root.gameObject, "Grid: Main Root");
		GameObject main = MenuFixture.Find<UIGrid>(scene, "Grid: Main Root").gameObject;
		MenuFixture.Add<UIStackPanel>(MenuFixture.Add<UIScrollViewer>(main, "ScrollViewer: Tab Buttons").gameObject, "StackPanel");
		GameObject pages = MenuFixture.Add<UIStackPanel>(MenuFixture.Add<UIScrollViewer>(main, "ScrollViewer: Tab Content").gameObject, "Pages").gameObject;
		string[] tabs = { "Top Cartels", "Cartel Kings", "Best Criminals", "Crime League", "Highest Rank", "Hall Of Fame" };
		foreach (string tab in tabs)
		{
			MenuFixture.Build(main, "Button: " + tab);
			MenuFixture.Build(pages, "Grid: " + tab);
			// Found from main because the Pages stack panel lies under it.
			GameObject page = MenuFixture.Find<UIGrid>(main, "Grid: " + tab).gameObject;
			// Each page's own list of rows, plus a name and a time text.
			MenuFixture.Add<UIStackPanel>(MenuFixture.Add<UIScrollViewer>(page, "ScrollViewer").gameObject, "StackPanel");
			MenuFixture.Build(page, "TextBlock: Name", "TextBlock: Time");
		}
		Icon(main, "Grid: Hall Of Fame NIcon");
		// The Top Cartels page has three reward slots, numbered 1 to 3.
		for (int i = 1; i <= 3; i++)
		{
			MenuFixture.Build(MenuFixture.Find<UIGrid>(main, "Grid: Top Cartels").gameObject, "Grid: Reward " + i + "/Image: Reward Type", "Grid: Reward " + i + "/TextBlock: Reward Value");
		}
		foreach (string league in new[] { "Cartel Kings", "Crime League" })
		{
			GameObject page = MenuFixture.Find<UIGrid>(main, "Grid: " + league).gameObject;
			MenuFixture.Build(page, "Grid: Available", "Grid: Disabled", "Image: Reward", "TextBlock: Reward Prompt", "TextBlock: Reward Value", "TextBlock: Disabled");
			// The two league pages each get seven league images, indexed 0 to 6, with a glow for
			// each.
			for (int i = 0; i < 7; i++)
			{
				MenuFixture.Build(page, "Image: League " + i, "Image: League Glow " + i);
			}
		}
		return scene;
	}

	[Fact]
	public void LeaderboardTabsRequestTheirListsAndARowOpensThePlayersProfile()
	{
		GameObject profile, attributes;
		GameObject scene = LeaderboardsScene();
		GameServer.Player other = Rival(out profile, out attributes, MenuMode_Leaderboards.modeScene);
		// Gives the rival 500 XP. The Best Criminals list then places the rival above the player.
		other.Cards.Add(new MetaCard { ExternalID = GameServer.Server.XP, InternalID = "C-xp", Data = new[] { "500" } });
		UIButton tab = MenuFixture.Find<UIButton>(overlays, "Button: Leaderboards");
		// Every MetaConsts field named leaderboardsActive_. Their values are saved so the finally
		// block can restore them.
		System.Reflection.FieldInfo[] boards = Array.FindAll(typeof(MetaConsts).GetFields(), f => f.Name.StartsWith("leaderboardsActive_"));
		object[] active = Array.ConvertAll(boards, f => f.GetValue(MetaConstsManager.metaConsts));
		try
		{
			// With no board turned on, the ribbon's tab opens nothing.
			Array.ForEach(boards, f => f.SetValue(MetaConstsManager.metaConsts, false));
			// Frames run between the change and the click, and again after the flags are restored.
			MenuFixture.Frames(2);
			MenuFixture.Click(tab);
			MenuFixture.Frames(3);
			Assert.Equal(MenuModes.legal, MenuController.GetMode());
		}
		finally
		{
			for (int i = 0; i < boards.Length; i++)
			{
				boards[i].SetValue(MetaConstsManager.metaConsts, active[i]);
			}
		}
		MenuFixture.Frames(2);
		MenuFixture.Click(tab);
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.leaderboards);

		// The first page asks for the top cartels; each tab asks for its own list.
		MenuFixture.RunUntil(() => pm.LBCartel != null);
		// Each tab mapped to the profile list it should fill once clicked.
		Dictionary<string, Func<object>> lists = new Dictionary<string, Func<object>>
		{
			{ "Cartel Kings", () => pm.LeagueCartel }, { "Crime League", () => pm.LeaguePersonal }, { "Highest Rank", () => pm.LBRank }, { "Best Criminals", () => pm.LBPersonal }
		};
		foreach (KeyValuePair<string, Func<object>> list in lists)
		{
			MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: " + list.Key));
			MenuFixture.RunUntil(() => list.Value() != null);
		}
		// Best criminals by XP: the rival first; only another player's row has its menu, which opens their profile.
		GameObject page = MenuFixture.Find<UIGrid>(scene, "Grid: Best Criminals").gameObject;
		// Two rows of two UISystemText each; names[0] and names[2] are the two rows' Name texts.
		MenuFixture.RunUntil(() => page.GetComponentsInChildren<UISystemText>().Length == 4);
		UISystemText[] names = page.GetComponentsInChildren<UISystemText>();
		Assert.Equal(new[] { "Rival", pm.GetName() }, new[] { names[0].Text, names[2].Text });
		UIButton[] menus = page.GetComponentsInChildren<UIButton>();
		// GetComponentsInChildren counts only active buttons. Only the rival's row has an active
		// menu.
		Assert.Single(menus);
		MenuFixture.Click(menus[0]);
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.profileExternal);
		Assert.Equal("Rival", Text(profile, "TextBlock: Name"));
	}

	// The store agent that the first scene holds, selling the given SKUs; the purchase manager reads it at its start.
	static void Store(params string[] skus)
	{
		// The existing PurchaseManager is destroyed first, so the next Instance access starts one
		// that reads the new agent.
		UnityEngine.Object.DestroyImmediate(MonoSingletonAuto<PurchaseManager>.Instance.gameObject);
		SmartIAPAgent agent = new GameObject("SmartIAPAgent").AddComponent<SmartIAPAgent>();
		agent.consumableProductSkus = skus;
		// All other SKU lists are empty, so "starterpack" or "gold_small" is the only product.
		agent.nonconsumableProductSkus = agent.subscriptionProductSkus = agent.samsungSkusMap = new string[0];
		MonoSingletonAuto<PurchaseManager>.Instance.StartReceiptQueues();
		// Waits until the purchase manager is processing receipts before the test uses the store.
		MenuFixture.RunUntil(() => MonoSingletonAuto<PurchaseManager>.Instance.ProcessingReceipts);
	}

	[Fact]
	public void OfferAtItsTriggerPointShowsItsCardsItsPurchaseEndsUnpaidAndTheConfirmationOnlyCloses()
	{
		Store("starterpack");
		Assets();
		ModalOfferDialog offer = null;
		Screens(o =>
		{
			// The offer dialog's root with its action and back buttons, title and list of items.
			GameObject root = MenuFixture.Add<UIRoot>(o, "UIRoot:OfferDialog").gameObject;
			MenuFixture.Build(root, "Button:Action", "Button: Back", "TextBlock:Title");
			MenuFixture.Add<UIStackPanel>(MenuFixture.Add<UIScrollViewer>(root, "ScrollViewer").gameObject, "StackPanel:ListItems");
			offer = root.AddComponent<ModalOfferDialog>();
		});
		// Boot's second file set: the offers' content.
		MonoSingletonAuto<OfferContentManager>.Instance.LoadData2();
		// The content loads over frames, so the test waits for the starter content.
		MenuFixture.RunUntil(() => MonoSingletonAuto<OfferContentManager>.Instance.GetOfferContentByFriendlyID("contentStarter") != null);
		OfferManager offers = MonoSingletonAuto<OfferManager>.Instance;
		offers.InitOffers();
		// Offers are initialised, then the level-up event is raised before the main-menu trigger
		// point is processed.
		offers.OnTriggerPointEvent(OfferManager.triggerPointEventID_LevelUpPlayer);
		bool done = false;

		// Returns true when an offer is shown. The callback sets done only after the dialog
		// closes, which is checked after Back.
		Assert.True(MenuMode_Helpers.ProcessOfferTriggerPoint(OfferManager.triggerPointID_OnMainMenu_Begin, () => done = true));
		MenuFixture.RunUntil(() => offer.FindDialogRoot().Modal);
		Assert.Equal(TextManager.Msg("OFFER_Starter_Title"), Text(offer.gameObject, "TextBlock:Title"));
		// One list item per displayed offer item.
		Assert.Equal(offers.OfferItemsDisplay("offer1").Length, MenuFixture.Find<UIStackPanel>(offer.gameObject, "StackPanel:ListItems").transform.childCount);
		int gold = pm.Gold();

		// Bought with the offer flag: the server pre-validates the pack, the billing stand-in sells
		// nothing, no gold comes and the dialog stays up with the offer still posted for its receipt.
		MenuFixture.Click(MenuFixture.Find<UIButton>(offer.gameObject, "Button:Action"));
		PurchaseManager store = MonoSingletonAuto<PurchaseManager>.Instance;
		// Waits until UI control events are being processed again after the purchase click.
		MenuFixture.RunUntil(() => UIManager.ProcessControlEvents);
		Assert.Equal("starterpack", store.PurchaseIapId);
		Assert.Equal(gold, pm.Gold());
		Assert.True(offer.FindDialogRoot().Modal);
		// The offer is still posted after the unpaid purchase.
		Assert.Equal("offer1", offers.PostedOfferUID());
		MenuFixture.Click(MenuFixture.Find<UIButton>(offer.gameObject, "Button: Back"));
		Assert.False(offer.FindDialogRoot().Modal);
		MenuFixture.RunUntil(() => done);

		// The confirmation variant: its action only closes it.
		MenuMode_Helpers.PresentOfferConfirmation("offer1");
		MenuFixture.RunUntil(() => offer.FindDialogRoot().Modal);
		MenuFixture.Click(MenuFixture.Find<UIButton>(offer.gameObject, "Button:Action"));
		Assert.False(offer.FindDialogRoot().Modal);
		// Closing the confirmation leaves no offer being presented, and no gold was added.
		Assert.False(offers.presentingOffer);
		Assert.Equal(gold, pm.Gold());
	}

	[Fact]
	public void ShopOpensBeatTheBankFirstAndShowMeOpensTheShopWithTheOfferedGold()
	{
		Store("gold_small");
		ModalShopDialog shop = null;
		ModalBeatTheBankDialog bank = null;
		GameObject overlays = Screens(o =>
		{
			GameObject root = MenuFixture.Add<UIRoot>(o, "UIRoot:ShopDialog").gameObject;
			// The shop's gold_small tier, with its amount, a crossed-out amount and a crossed
			// price.
			MenuFixture.Build(root, "Button: gold_small/TextBlock:GoldAmount", "Button: gold_small/TextBlock:CrossedGoldAmount", "Button: gold_small/Grid:CrossedPrice");
			shop = root.AddComponent<ModalShopDialog>();
			// The beat-the-bank dialog sits on its own root, inactive until the offer shows it.
			root = MenuFixture.Add<UIRoot>(o, "UI").gameObject;
			MenuFixture.Build(root, "Image:BG", "TextBlock2Desc", "Button:Action");
			bank = root.AddComponent<ModalBeatTheBankDialog>();
			root.SetActive(false);
		});
		// Before the offers read the server's experiments the shop opens at once.
		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: Buy Hard Currency"));
		MenuFixture.RunUntil(() => shop.FindDialogRoot().Modal);
		Assert.False(ModalBeatTheBankDialog.isActive());
		MenuFixture.Back();
		Assert.False(shop.FindDialogRoot().Modal);

		// The server's experiment at log-in offers a new player double gold in their first month.
		MonoSingletonAuto<OfferManager>.Instance.InitOffers();
		// The offer's art, as its asset bundle holds it.
		typeof(AssetRef).GetProperty("Asset").SetValue(AssetManager.LoadAsset(MetaConstsManager.metaConsts.beatTheBankMaterial1), new Material((Shader)null));
		MenuFixture.Frames(2);

		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: Buy Hard Currency"));
		MenuFixture.RunUntil(() => ModalBeatTheBankDialog.isActive());
		// A few frames let the dialog become visible. The shop stays closed meanwhile.
		MenuFixture.Frames(5);
		Assert.Equal(UIElement.VisibilityType.Visible, bank.FindDialogRoot().Visibility);
		Assert.False(shop.FindDialogRoot().Modal);

		// Show me: the shop opens with the offer's gold, the usual amount crossed out.
		MenuFixture.Click(MenuFixture.Find<UIButton>(bank.gameObject, "Button:Action"));
		MenuFixture.RunUntil(() => shop.FindDialogRoot().Modal);
		Assert.False(bank.FindDialogRoot().Modal);
		GameObject tier = MenuFixture.Find<UIButton>(shop.gameObject, "Button: gold_small").gameObject;
		int quantity = MonoSingletonAuto<PurchaseManager>.Instance.GetCacheItem("gold_small").quantity;
		Assert.Equal(quantity.ToString(), Text(tier, "TextBlock:CrossedGoldAmount"));
		// For a tier of quantity q, the crossed text shows q and the gold text shows 2q.
		Assert.Equal((2 * quantity).ToString(), Text(tier, "TextBlock:GoldAmount"));
	}
}
