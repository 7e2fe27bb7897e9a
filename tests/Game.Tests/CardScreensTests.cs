using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using ZALVATIA;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// C13 job cards, C14 weapon crafting, C15 weapon level-up, C18 card collection and D11 the full card,
/// each opened from the menu as the program reaches it, the player logged in to the game server stand-in.
/// </summary>
public class CardScreensTests : EngineReset, IDisposable
{
	readonly MenuFixture.Server server;
	readonly ISocialPlatform social = Social.Active;

	public CardScreensTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		Social.Active = social;
		server.Dispose();
	}

	// A signed-in achievements service, as Google Play is once the player signs in: it keeps what is reported.
	sealed class SignedIn : ISocialPlatform, ILocalUser
	{
		public readonly List<string> reported = new List<string>();
		public ILocalUser localUser { get { return this; } }
		public string userName { get { return "me"; } }
		public string id { get { return "me"; } }
		public bool authenticated { get { return true; } }
		public void Authenticate(Action<bool> callback) { callback(true); }
		public void ReportScore(long score, string board, Action<bool> callback) { callback(true); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { reported.Add(achievementID + " " + progress); callback(true); }
		public void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}

	// The social helper as the menu scene sets it up, with achievements, and the player signed in to the service.
	static SignedIn SignIn()
	{
		UnityEngine.Object.Destroy(MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.gameObject);
		MenuFixture.Frames(1);
		GameObject go = new GameObject("SocialHelper");
		go.SetActive(false);
		go.AddComponent<ZALVATIAUnitySocialHelper>().googlePlayFeatures = ZALVATIAUnitySocialHelper.GooglePlayFeatures.Achievements;
		go.SetActive(true);
		MenuFixture.Frames(1);
		SignedIn signedIn = new SignedIn();
		Social.Active = signedIn;
		return signedIn;
	}

	// The menu with the overlays (the top strip with its content, the bottom strip's Weapons and Card Collection tabs,
	// the full card dialog) and the Main group of the given scenes and the legal screen (where a tab is pressed); the card prefabs among the menu's assets.
	static GameObject Menu(string scenes)
	{
		MenuFixture.Start("Common:MenuScene_Overlays", "Main:MenuScene_Legal," + scenes);
		MenuFixture.Build(MenuFixture.Root("MenuScene_Legal"), "Button: TermsOfService", "Button: PrivacyPolicy");
		UIPrefabContainer prefabs = new GameObject("Assets", typeof(MenuControllerAssets)).GetComponent<MenuControllerAssets>().uiPrefabs = new UIPrefabContainer();
		prefabs.prefabSmallRewardCard = Card("UI Small Card");
		prefabs.prefabRewardCard = Card("UI Reward Card");
		prefabs.prefabRewardCardJigsaw = Card("UI Reward Card Jigsaw");
		prefabs.prefabMysteryCard = new GameObject("UI Mystery Card", typeof(UIGrid));
		return MenuFixture.Overlays(overlays =>
		{
			MenuFixture.Build(overlays, "UIRoot:TopStrip/Grid", "UIRoot:FullCardDialog/Grid: Dialog/Button: Close");
			GameObject ribbon = MenuFixture.Find<UIRoot>(overlays, "UIRoot:BottomStrip").gameObject;
			MenuFixture.Add<UIScrollViewer>(ribbon, "ScrollViewer");
			string[] tabs = { "Cartel", "Gacha", "Home", "Job List", "Options", "Profile", "Wardrobe", "Weapons", "Invite", "CardCollection", "VIP", "Leaderboards" };
			for (int i = 0; i < tabs.Length; i++)
			{
				MenuFixture.Build(ribbon, "Button: " + tabs[i] + "/Border: Line", "Grid: NIcon " + i);
			}
			ribbon.AddComponent<ModalBottomStripDialog>();
			GameObject dialog = MenuFixture.Find<UIGrid>(overlays, "Grid: Dialog").gameObject;
			Element<UIGrid>(dialog, "CardHolder");
			Timeline(dialog, "Timeline Controller", "Timeline Range", "Event: End");
			dialog.transform.parent.gameObject.AddComponent<ModalFullCardDialog>();
		});
	}

	// A card prefab: a button with the card's name and bottom text and the progress of its jigsaw pieces.
	static GameObject Card(string name)
	{
		GameObject card = new GameObject(name, typeof(UIButton));
		MenuFixture.Build(card, "TextBlock: Name", "TextBlock: Bottom", "Grid: Progress");
		return card;
	}

	// A UI element named as the screen looks it up, laid out in its parent element.
	static T Element<T>(GameObject parent, string name) where T : UIElement
	{
		T element = MenuFixture.Add<T>(parent, name);
		parent.GetComponent<UIElement>().AddChild(element);
		return element;
	}

	static void Give(params string[] cards)
	{
		Assert.False(MenuFixture.Server.Send(d => ProfileManager.Instance.DebugRequestAddReward(cards, d)));
	}

	// The bottom strip's tab pressed over a screen (the legal one).
	static void Tab(GameObject overlays, string tab)
	{
		MenuFixture.LoadGroup("Main");
		MenuController.SetMode(MenuModes.noMode);
		MenuController.TransitionToMode(MenuModes.legal);
		ModalBottomStripDialog.Enable();
		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: " + tab));
		MenuFixture.Frames(20);
	}

	static string Title(string friendlyID)
	{
		return CardDefinitionManager.Instance.CardTitleText(friendlyID);
	}

	// The names on the cards in a page of the collection (empty for a mystery card).
	static string[] Names(GameObject collection, string page)
	{
		List<string> names = new List<string>();
		foreach (Transform card in MenuFixture.Find<UIGrid>(MenuFixture.Find<UIGrid>(collection, page).gameObject, "Grid: Cards").transform)
		{
			UITextBlock name = MenuFixture.Find<UITextBlock>(card.gameObject, "TextBlock: Name");
			names.Add(name == null ? string.Empty : name.Text);
		}
		return names.ToArray();
	}

	static readonly string[] Tabs = { "Loot_Guns", "Loot_Explosives", "Associates", "Blueprints", "Loot_Blades", "Loot_Gold", "Loot_Valuables", "Loot_Vehicles", "Loot_Zodiac", "Loot_LuckyCharms" };

	// The card collection's scene: the overall progress, the tab buttons and one page per tab in a scroller a page wide,
	// opened from the bottom strip's tab.
	static GameObject Collection()
	{
		GameObject overlays = Menu(MenuMode_CardCollection.modeScene);
		GameObject scene = MenuFixture.Root(MenuMode_CardCollection.modeScene);
		MenuFixture.Build(scene, "UIRoot:Collection/Grid: Main Root/TextBlock: Overall");
		GameObject main = MenuFixture.Find<UIGrid>(scene, "Grid: Main Root").gameObject;
		Element<UIGrid>(main, "Progress: Overall");
		GameObject buttons = Element<UIStackPanel>(Element<UIScrollViewer>(main, "ScrollViewer: Tab Buttons").gameObject, "StackPanel").gameObject;
		UIScrollViewer content = Element<UIScrollViewer>(main, "ScrollViewer: Tab Content");
		content.Width = 100;
		GameObject pages = Element<UIStackPanel>(content.gameObject, "StackPanel").gameObject;
		foreach (string tab in Tabs)
		{
			MenuFixture.Build(buttons, "Button: " + tab);
			MenuFixture.Build(pages, "Grid: " + tab + "/Image: Progress", "Grid: " + tab + "/TextBlock: Progress", "Grid: " + tab + "/TextBlock: Collection",
				"Grid: " + tab + "/TextBlock: Complete", "Grid: " + tab + "/Border:Complete");
			GameObject page = MenuFixture.Find<UIGrid>(pages, "Grid: " + tab).gameObject;
			Element<UIGrid>(Element<UIScrollViewer>(page, "ScrollViewer").gameObject, "Grid: Cards");
		}
		Tab(overlays, "CardCollection");
		MenuFixture.Frames(20);
		return scene;
	}

	[Fact]
	public void C18_CollectionShowsEachTabsOwnedAndMysteryCardsAndTheOverallProgress()
	{
		Give("abilityArmour_1", "accessMexico", "blueprintSafeHouse");
		GameObject collection = Collection();

		Assert.Equal(MenuModes.cardCollection, MenuController.GetMode());
		Assert.Equal(154, MenuFixture.Find<UIGrid>(collection, "Grid: Main Root").Margin.bottom);
		// Seven kinds of card (the filtered-out shotgun ability aside), three of them owned.
		Assert.Equal("Overall progress 42", MenuFixture.Find<UITextBlock>(collection, "TextBlock: Overall").Text);
		// The first tab's page: the damage ability, not owned, is a mystery card.
		Assert.Equal(new[] { string.Empty }, Names(collection, "Grid: Loot_Guns"));
		Assert.Empty(Names(collection, "Grid: Blueprints"));

		// The blueprints tab scrolls to its page, whose cards come rarest first.
		MenuFixture.Click(MenuFixture.Find<UIButton>(collection, "Button: Blueprints"));
		MenuFixture.Frames(60);
		Assert.Equal(new[] { Title("blueprintSafeHouse"), string.Empty, string.Empty }, Names(collection, "Grid: Blueprints"));
		Assert.Equal("Cross", MenuFixture.Find<UIImage>(MenuFixture.Find<UIGrid>(collection, "Grid: Blueprints").gameObject, "Image: Progress").AtlasSprite);
		MenuFixture.Click(MenuFixture.Find<UIButton>(collection, "Button: Loot_Valuables"));
		MenuFixture.Frames(60);
		Assert.Equal(new[] { Title("abilityArmour_1") }, Names(collection, "Grid: Loot_Valuables"));
		Assert.Equal("Tick", MenuFixture.Find<UIImage>(MenuFixture.Find<UIGrid>(collection, "Grid: Loot_Valuables").gameObject, "Image: Progress").AtlasSprite);
	}

	// A timeline under parent with a range over its one second and an event at the range's end, as a timeline prefab holds them.
	static TimelineController Timeline(GameObject parent, string name, string range, string endEvent)
	{
		TimeManager.Create();
		TimelineController timeline = MenuFixture.Add<TimelineController>(parent, name);
		timeline.endTime = 1f;
		MenuFixture.Add<TimelineRange>(timeline.gameObject, range).endTime = 1f;
		MenuFixture.Add<TimelineEvent>(timeline.gameObject, endEvent).time = 1f;
		return timeline;
	}

	[Fact]
	public void C15_WeaponUpPlaysItsTypesTimelineWithItsRarityUnlocksTheAchievementsAndExitsByWhereItCameFrom()
	{
		SignedIn signedIn = SignIn();
		Menu("MenuScene_WeaponUpAnimation,MenuScene_Rewards,MenuScene_Jobs");
		GameObject scene = MenuFixture.Root(MenuMode_WeaponUpAnimation.modeScene);
		TimelineController rifle = Timeline(scene, "Timeline Controller Rifle weapon_complete", "In", "Event:End");
		MenuFixture.Build(rifle.gameObject, "Legendary_Text", "Common_Text");
		TimelineController automatic = Timeline(scene, "Timeline Controller Automatic weapon_complete", "In", "Event:End");
		MenuFixture.Add<UIStackPanel>(MenuFixture.Root(MenuMode_Rewards.modeScene), "StackPanel: Cards");
		MenuFixture.Build(GameObject.Find(MenuMode_Rewards.modeScene), "Button: Continue");
		MenuFixture.Build(MenuFixture.Root(MenuMode_Jobs.modeScene), "TextBlock: Name", "TextBlock: Stage", "Button: Play");
		MenuFixture.LoadGroup("Main");
		MenuController.SetMode(MenuModes.noMode);

		// A legendary rifle from the rewards: its timeline alone plays with the legendary text, both rifle achievements unlock.
		MenuMode_WeaponUpAnimation.weaponType = "Rifle";
		MenuMode_WeaponUpAnimation.weaponRarity = "Legendary";
		MenuController.TransitionToMode(MenuModes.weaponUpAnimation);
		Assert.True(rifle.gameObject.activeSelf);
		Assert.False(automatic.gameObject.activeSelf);
		Assert.Equal("In", rifle.ActiveRange.identifier);
		Assert.True(MenuFixture.Find<Transform>(rifle.gameObject, "Legendary_Text").gameObject.activeSelf);
		Assert.False(MenuFixture.Find<Transform>(rifle.gameObject, "Common_Text").gameObject.activeSelf);
		Assert.Equal(new[] { "achievementUnlockTheRifle 100", "achievementLevelUpTheRifleToLegendary 100" }, signedIn.reported);
		// The timeline's end goes to the rewards screen it came from.
		MenuFixture.Frames(40);
		Assert.Equal(MenuModes.rewards, MenuController.GetMode());
		Assert.Equal(string.Empty, MenuMode_WeaponUpAnimation.weaponType);

		// From the jobs screen a legendary automatic has its own achievement; the back key leaves to the main menu.
		MenuController.Instance.RawLogicMode<MenuMode_Jobs>().SetMissionData(new MissionData { uid = "mission01", name = "Bank job" });
		MenuController.TransitionToMode(MenuModes.jobs);
		MenuMode_WeaponUpAnimation.weaponType = "Automatic";
		MenuMode_WeaponUpAnimation.weaponRarity = "Legendary";
		MenuController.TransitionToMode(MenuModes.weaponUpAnimation);
		Assert.True(automatic.gameObject.activeSelf);
		Assert.False(rifle.gameObject.activeSelf);
		Assert.Equal("achievementLevelUpTheAutomaticToLegendary 100", signedIn.reported[2]);
		MenuFixture.Back();
		Assert.Equal(MenuModes.mainMenu, MenuController.GetMode());

		// A common shotgun, whose timeline the scene lacks, leaves at once with no achievement.
		MenuMode_WeaponUpAnimation.weaponType = "Shotgun";
		MenuMode_WeaponUpAnimation.weaponRarity = "Common";
		MenuController.TransitionToMode(MenuModes.weaponUpAnimation);
		Assert.Equal(MenuModes.rewards, MenuController.GetMode());
		Assert.Equal(3, signedIn.reported.Count);
	}

	[Fact]
	public void D11_ACollectionCardOpensBigInTheFullCardDialogAndAJigsawPieceShowsItsRequirement()
	{
		Give("blueprintSafeHouse");
		GameObject collection = Collection();
		ModalFullCardDialog dialog = Resources.FindObjectsOfTypeAll<ModalFullCardDialog>()[0];
		GameObject holder = MenuFixture.Find<UIGrid>(dialog.gameObject, "CardHolder").gameObject;
		MenuFixture.Click(MenuFixture.Find<UIButton>(collection, "Button: Blueprints"));
		MenuFixture.Frames(60);

		// The owned card pressed: the big card shows it once its image is loaded, the dialog's timeline playing.
		MenuFixture.Click(MenuFixture.Find<UIButton>(MenuFixture.Find<UIGrid>(collection, "Grid: Blueprints").gameObject, "UI Small Card(Clone)"));
		Assert.True(dialog.FindDialogRoot().Modal);
		MenuFixture.Frames(5);
		Assert.True(holder.activeSelf);
		Assert.Equal(Title("blueprintSafeHouse"), MenuFixture.Find<UITextBlock>(holder, "TextBlock: Name").Text);
		Assert.Equal("Timeline Range", MenuFixture.Find<TimelineController>(dialog.gameObject, "Timeline Controller").ActiveRange.identifier);
		MenuFixture.Back();
		Assert.False(dialog.FindDialogRoot().Modal);
		Assert.Equal(0, holder.transform.childCount);

		// A rifle jigsaw piece with its requirement: the jigsaw card says what it is needed for, without the progress.
		dialog.InvokeDialog("jigsawRifle", 2, true);
		MenuFixture.Frames(5);
		Assert.Equal("UI Reward Card Jigsaw(Clone)", holder.transform.GetChild(0).name);
		Assert.Equal("Jigsaw requirement " + TextManager.Msg("WEAP_Name_Rifle"), MenuFixture.Find<UITextBlock>(holder, "TextBlock: Bottom").Text);
		Assert.Equal(UIElement.VisibilityType.Collapsed, MenuFixture.Find<UIGrid>(holder, "Grid: Progress").Visibility);
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Close"));
		Assert.False(dialog.FindDialogRoot().Modal);

		// A card that no definition has opens nothing.
		dialog.InvokeDialog("noSuchCard");
		Assert.False(dialog.FindDialogRoot().Modal);
	}
}
