using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using ZALVATIA;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// The job cards, weapon crafting, weapon level-up, card collection and the full card,
/// each opened from the menu as the program reaches it, the player logged in to the game server stand-in.
/// </summary>
public class CardScreensTests : EngineReset, IDisposable
{
	readonly MenuFixture.Server server;
	readonly ISocialPlatform social = Social.Active;
	string resources;

	public CardScreensTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		Social.Active = social;
		MenuFixture.DropResources(resources);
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
	static GameObject Menu(string scenes, Action<GameObject> fill = null)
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
			MenuFixture.BottomStrip(overlays);
			GameObject dialog = MenuFixture.Find<UIGrid>(overlays, "Grid: Dialog").gameObject;
			Element<UIGrid>(dialog, "CardHolder");
			Timeline(dialog, "Timeline Controller", "Timeline Range", "Event: End");
			dialog.transform.parent.gameObject.AddComponent<ModalFullCardDialog>();
			if (fill != null)
			{
				fill(overlays);
			}
		});
	}

	// A card prefab: a button with the card's name and bottom text and the progress of its jigsaw pieces.
	internal static GameObject Card(string name)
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
		return scene;
	}

	[Fact]
	public void CollectionShowsEachTabsOwnedAndMysteryCardsAndTheOverallProgress()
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
	public void WeaponUpPlaysItsTypesTimelineWithItsRarityUnlocksTheAchievementsAndExitsByWhereItCameFrom()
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

		// A legendary rifle, as the rewards screen shows it: its timeline alone plays with the legendary text, both rifle
		// achievements unlock.
		MenuMode_WeaponUpAnimation.weaponType = "Rifle";
		MenuMode_WeaponUpAnimation.weaponRarity = "Legendary";
		MenuController.TransitionToMode(MenuModes.weaponUpAnimation);
		Assert.True(rifle.gameObject.activeSelf);
		Assert.False(automatic.gameObject.activeSelf);
		Assert.Equal("In", rifle.ActiveRange.identifier);
		Assert.True(MenuFixture.Find<Transform>(rifle.gameObject, "Legendary_Text").gameObject.activeSelf);
		Assert.False(MenuFixture.Find<Transform>(rifle.gameObject, "Common_Text").gameObject.activeSelf);
		Assert.Equal(new[] { "achievementUnlockTheRifle 100", "achievementLevelUpTheRifleToLegendary 100" }, signedIn.reported);
		// The timeline's end goes to the rewards screen (not opened from the job screens).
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
	public void ACollectionCardOpensBigInTheFullCardDialogAndAJigsawPieceShowsItsRequirement()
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

	// The job cards' scene: the card timeline (its out range, then its in range) with its three thread cards, three slots
	// each with a card that a tap from the card camera hits and a lock icon, the reshuffle and play buttons.
	internal static GameObject JobCardsScene()
	{
		GameObject scene = MenuFixture.Root(MenuMode_JobCards.modeScene);
		TimelineController timeline = Timeline(scene, "CardTimelineController", "Range: Out", "Event: OutEnd");
		timeline.endTime = 3f;
		TimelineRange rangeIn = MenuFixture.Add<TimelineRange>(timeline.gameObject, "Range: In");
		rangeIn.startTime = 2f;
		rangeIn.endTime = 3f;
		MenuFixture.Add<TimelineEvent>(timeline.gameObject, "Event: InEnd").time = 3f;
		UIStackPanel layout = MenuFixture.Add<UIStackPanel>(scene, "StackPanel: Layout");
		for (int i = 0; i < 3; i++)
		{
			MenuFixture.Add<HUD_OffsetController>(timeline.gameObject, "Card " + i);
			UIGrid slot = Element<UIGrid>(layout.gameObject, "Area: Slot " + i);
			UIButton card = Element<UIButton>(slot.gameObject, "UI Reward Card");
			MenuFixture.Build(card.gameObject, "TextBlock: Name");
			card.gameObject.AddComponent<BoxCollider>();
			MenuFixture.Add(slot.gameObject, "Lock Icon");
		}
		MenuFixture.Add<UIScrollViewer>(scene, "ScrollViewer");
		MenuFixture.Add<Camera>(scene, "CardCamera").transform.localPosition = new Vector3(0f, 0f, -100f);
		MenuFixture.Build(scene, "UIRoot:JobCards/Grid/Button: Reshuffle/TextBlock", "UIRoot:JobCards/Grid/Button: Reshuffle/Image", "UIRoot:JobCards/Grid/Button: Play");
		return scene;
	}

	// A finger put down and lifted on the card in the slot, where the card camera sees it. The slots are where the in
	// range of the scene's card timeline brings them, side by side.
	static void Tap(GameObject scene, int slot)
	{
		for (int i = 0; i < 3; i++)
		{
			MenuFixture.Find<UIGrid>(scene, "Area: Slot " + i).Offset = new Vector2(i * 200f - 200f, 0f);
		}
		MenuFixture.Frames(1);
		Input.SetMousePosition(MenuFixture.Find<Camera>(scene, "CardCamera").WorldToScreenPoint(MenuFixture.Find<UIGrid>(scene, "Area: Slot " + slot).transform.position));
		Input.PressMouseButton(0);
		MenuFixture.Frames(1);
		Input.ReleaseMouseButton(0);
		MenuFixture.Frames(1);
	}

	static string[] SlotNames(GameObject scene)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			names.Add(MenuFixture.Find<UITextBlock>(MenuFixture.Find<UIGrid>(scene, "Area: Slot " + i).gameObject, "TextBlock: Name").Text);
		}
		return names.ToArray();
	}

	static string[] Titles(IEnumerable<MetaID> cards)
	{
		List<string> titles = new List<string>();
		foreach (MetaID card in cards)
		{
			titles.Add(Title(CardDefinitionManager.Instance.InternalIDToFriendlyID(card)));
		}
		return titles.ToArray();
	}

	[Fact]
	public void JobCardsShowTheDealtCardsATapLocksOneAReshuffleBuysTheOthersOnceAndPlayStartsTheMission()
	{
		// A player who has won a job (progression 1), with ability cards and gold.
		Give("abilityArmour_1", "abilityArmour_1", "abilityArmour_2", "abilityDamage_1", "abilityDamage_1", "abilityShotgun_1", "18000:10", "commodityProgression:1");
		Menu("MenuScene_Jobs,MenuScene_JobCards");
		GameObject jobs = MenuFixture.Root(MenuMode_Jobs.modeScene);
		MenuFixture.Build(jobs, "TextBlock: Name", "TextBlock: Stage", "Button: Play");
		GameObject scene = JobCardsScene();
		UITextBlock cost = MenuFixture.Find<UITextBlock>(MenuFixture.Find<UIButton>(scene, "Button: Reshuffle").gameObject, "TextBlock");
		MenuFixture.LoadGroup("Main");
		MenuController.SetMode(MenuModes.noMode);
		ProfileManager pm = ProfileManager.Instance;
		// The game's HUD, loaded under the menu: the skill button with the three skill cards that the equipped cards go to.
		GameObject hud = new GameObject("HUDManager");
		new GameObject("HUD_SkillButton").AddComponent<HUD_3DSkillButton>().transform.parent = hud.transform;
		for (int i = 0; i < 3; i++)
		{
			HUD_SkillActive skill = MenuFixture.Add<HUD_SkillActive>(hud, "HUD_SkillActive");
			skill.timelineHandler = MenuFixture.Add<TimelineController>(skill.gameObject, "Timeline");
			skill.Initialise(i);
		}

		// The jobs screen's Play enters the stage: the job cards show the three cards it dealt, the reshuffle priced by it,
		// and start the first card shuffle's tutorial.
		MenuController.Instance.RawLogicMode<MenuMode_Jobs>().SetMissionData(new MissionData { uid = "mission01", name = "Bank job" });
		MenuController.TransitionToMode(MenuModes.jobs);
		MenuFixture.Click(MenuFixture.Find<UIButton>(jobs, "Button: Play"));
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.jobCards);
		MenuFixture.Frames(40);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.FirstCardShuffle_PickBoostersIntro, UITutorialArrowHelpers.tutorialType);
		List<MetaID> dealt = new List<MetaID>(pm.RandomAbilities);
		Assert.Equal(Titles(dealt), SlotNames(scene));
		Assert.Equal("10", cost.Text);

		// A tap locks the first card; the reshuffle pays its gold and changes the other two.
		Tap(scene, 0);
		Assert.True(MenuFixture.Find<Transform>(scene, "Lock Icon").gameObject.activeSelf);
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Reshuffle"));
		MenuFixture.RunUntil(() => pm.RandomAbilities[1] != dealt[1]);
		MenuFixture.Frames(40);
		List<MetaID> hand = new List<MetaID>(pm.RandomAbilities);
		Assert.Equal(dealt[0], hand[0]);
		Assert.NotEqual(dealt[2], hand[2]);
		Assert.Equal(Titles(hand), SlotNames(scene));
		Assert.Equal(0, pm.Gold());
		Assert.Equal("20", cost.Text);

		// Without the gold for the next one the server is not asked.
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Reshuffle"));
		MenuFixture.Frames(60);
		Assert.Equal(1, server.Me.Shuffles);
		Assert.Equal(hand, pm.RandomAbilities);

		// The daily login's tutorial, active since the won job, with the arrow type that its dialog set.
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.DailyLogin_Intro;
		// Play: the hand is registered with the locked card, the mission started and the menu exits to the level.
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Play"));
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.exit);
		Assert.Equal("mission01", MissionManager.ActiveMissionInstance.missionUID);
		Assert.Equal(hand.ConvertAll(id => (string)id), new List<MetaCard>(MetaAbilityManager.Instance.EquippedAbilityCards()).ConvertAll(card => (string)card.internalID));
		// The hand's cards of the locked card's kind count as locked.
		List<string> kinds = hand.ConvertAll(id => CardDefinitionManager.Instance.InternalIDToFriendlyID(id));
		Assert.Equal(kinds.FindAll(kind => kind == kinds[0]), MetaAbilityManager.Instance.LockedAbilityFriendlyIDs());
		// The job's start ends the first job's and the card shuffle's tutorials and leaves the weapon and wardrobe ones for
		// their turn: back in the menu, its first tutorial is not the name step again.
		TutorialEventManager tutorials = TutorialEventManager.Instance;
		Assert.True(tutorials.IsComplete("selectHomeState") && tutorials.IsComplete(TutorialEventManager.FirstCardShuffle()));
		Assert.False(tutorials.IsComplete("upgradeWeapon") || tutorials.IsComplete("customizeCharacter"));
		// The daily login's tutorial, left for this job, is done.
		Assert.True(tutorials.IsComplete("dailyLogin"));
		UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuModes.mainMenu);
		Assert.NotEqual(UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName, UITutorialArrowHelpers.tutorialType);
	}

	// The weapon screen's scene: the part buttons, the details panel with its action button (a border per action), the
	// name panel, the part progress and the equip timeline; the weapon stages with a camera per part and the craft camera.
	static GameObject WeaponScene()
	{
		GameObject scene = MenuFixture.Root(MenuMode_WeaponNew.modeScene);
		List<string> paths = new List<string> { "Grid: PartIcons", "Grid:Progress", "TextBlock: EquippedName", "Grid: WeaponName/Button: Next2", "Grid: WeaponName/Button: Previous2",
			"Grid: WeaponName/Image: Next", "Grid: WeaponName/Image: Prev", "Grid: WeaponName/TextBlock: Title", "Grid: WeaponName/TextBlock: Description", "Grid: WeaponName/Image: Rarity" };
		foreach (string part in new[] { "Body", "Clip", "Special", "Trigger", "Style" })
		{
			paths.Add("Button: " + part + "/TextBlock");
		}
		foreach (string element in new[] { "Button: Previous", "Button: Next", "TextBlock: ClipSize", "TextBlock: Damage", "TextBlock: Reload", "TextBlock: ROF", "TextBlock: Locked1",
			"Grid: Locked", "Grid: Details", "TextBlock: CashCost", "TextBlock: GoldCost", "TextBlock: TokenCost" })
		{
			paths.Add("Grid: WeaponDetails/" + element);
		}
		foreach (string action in new[] { "Edit", "EditDisabled", "Equip", "Equipped", "Gold", "Cash", "Token", "SoldOut", "Owned" })
		{
			paths.Add("Grid: WeaponDetails/Button: Action/Border: " + action);
		}
		MenuFixture.Build(scene, "UIRoot:Weapon/Grid: WeaponScreen");
		MenuFixture.Build(MenuFixture.Find<UIGrid>(scene, "Grid: WeaponScreen").gameObject, paths.ToArray());
		MenuFixture.Find<UIGrid>(scene, "Grid:Progress").ColumnDefinitions = new List<UIGridColumn> { new UIGridColumn(), new UIGridColumn(), new UIGridColumn() };
		MenuFixture.Add<TimelineController>(scene, "Timeline Controller Weapon Equip");
		GameObject view = MenuFixture.Add(scene, "CraftWeaponView");
		MenuFixture.Add<Camera>(view, "CraftWeaponCamera");
		foreach (string weapon in new[] { "Rifle", "Pistol", "Shotgun", "Automatic" })
		{
			MenuFixture.Build(view, "CraftWeaponCameras/" + weapon + "/Whole", "CraftWeaponCameras/" + weapon + "/Body", "CraftWeaponCameras/" + weapon + "/Barrel",
				"CraftWeaponCameras/" + weapon + "/Feed", "CraftWeaponCameras/" + weapon + "/Accessory", "CraftWeaponCameras/" + weapon + "/Skin");
		}
		return scene;
	}

	// The game's resources with the weapon part prefabs that the craft part cards name.
	void WeaponPrefabs()
	{
		resources = MenuFixture.ResourcesWithPrefabs("HeistWeaponCraftPartCards.JSON");
	}

	static string Text(GameObject scene, string name)
	{
		return MenuFixture.Find<UITextBlock>(scene, name).Text;
	}

	static bool Shown(GameObject scene, string border)
	{
		return MenuFixture.Find<UIBorder>(scene, border).Visibility == UIElement.VisibilityType.Visible;
	}

	// A button of the weapon screen pressed, and the weapon model made again where that needs it.
	static void Press(GameObject scene, string button)
	{
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, button));
		MenuFixture.RunUntil(() => !WeaponManager.GetCraftingEditor().Busy());
	}

	[Fact]
	public void WeaponsTabStepsWeaponsAndPartsBuysPartsAtTheShownPriceOnceThereIsTheMoneyAndLeavesWithTheShownWeaponInUse()
	{
		WeaponPrefabs();
		Give("PistolBase", "ShotgunBase", "jigsawPistol", "jigsawShotgun", "craftPistolMagazine", "craftPistolSight", "craftPistolSkin");
		ProfileManager pm = ProfileManager.Instance;
		MetaCard pistol = Array.Find(pm.WeaponBaseCards(), card => card.externalID == CardDefinitionManager.Instance.FriendlyIDToExternalID("PistolBase"));
		Assert.False(MenuFixture.Server.Send(d => pm.RequestUseWeapon(pistol.internalID, d)));
		GameObject overlays = Menu(MenuMode_WeaponNew.modeScene);
		GameObject scene = WeaponScene();
		Tab(overlays, "Weapons");
		// the screen fits each owned part of a type the pistol has none of, through the server: the requests go in
		// turn, so they are answered once a later one is
		Assert.False(MenuFixture.Server.Send(pm.RequestServerTime));

		// The player's pistol, common; next shows the shotgun, previous the pistol again.
		Assert.Equal(MenuModes.weapon, MenuController.GetMode());
		Assert.Equal(TextManager.Msg("WEAP_Name_Pistol"), Text(scene, "TextBlock: Title"));
		Assert.Equal("Rarity_Common", MenuFixture.Find<UIImage>(scene, "Image: Rarity").AtlasSprite);
		Assert.True(Shown(scene, "Border: Edit"));
		Press(scene, "Button: Next2");
		Assert.Equal(TextManager.Msg("WEAP_Name_Shotgun"), Text(scene, "TextBlock: Title"));
		Press(scene, "Button: Previous2");
		Assert.Equal(TextManager.Msg("WEAP_Name_Pistol"), Text(scene, "TextBlock: Title"));

		// Edit: the body tab shows the stock for sale for gold at its discounted price, which buys it and puts it on;
		// the barrel tab shows the barrel for sale for cash, the next (rare) barrel locked until the pistol has two
		// more jigsaw pieces.
		Press(scene, "Button: Action");
		Assert.True(Shown(scene, "Border: Gold"));
		int gold = pm.Gold();
		Give("18000:" + Text(scene, "TextBlock: GoldCost"));
		Press(scene, "Button: Action");
		MenuFixture.RunUntil(() => Shown(scene, "Border: Equipped"));
		Assert.False(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.Equal(gold, pm.Gold());
		Press(scene, "Button: Trigger");
		Assert.True(Shown(scene, "Border: Cash"));
		Assert.Equal("500", Text(scene, "TextBlock: CashCost"));
		Press(scene, "Button: Next2");
		Assert.True(Shown(scene, "Border: EditDisabled"));
		Assert.Equal("More jigsaws num parts 2 Pistol", Text(scene, "TextBlock: Locked1"));
		Press(scene, "Button: Previous2");

		// Without the cash (or gold for it) nothing is bought; with it the barrel is bought and put on the pistol.
		Press(scene, "Button: Action");
		Assert.Null(pm.FindCard(CardDefinitionManager.Instance.FriendlyIDToExternalID("craftPistolBarrel")));
		Give("18001:500");
		Press(scene, "Button: Action");
		MenuFixture.RunUntil(() => Shown(scene, "Border: Equipped"));
		Assert.Equal(0, pm.Cash());
		MetaCard barrel = pm.FindCard(CardDefinitionManager.Instance.FriendlyIDToExternalID("craftPistolBarrel"));
		Assert.Contains((string)barrel.internalID, string.Join(",", server.Me.Cards.Find(card => card.InternalID == pistol.internalID).Data));

		// Opened again it shows the weapons; leaving it on the shotgun puts the shotgun in use.
		MenuController.TransitionToMode(MenuModes.legal);
		MenuFixture.Click(MenuFixture.Find<UIButton>(overlays, "Button: Weapons"));
		MenuFixture.Frames(2);
		MenuFixture.RunUntil(() => !WeaponManager.GetCraftingEditor().Busy());
		Press(scene, "Button: Next2");
		Assert.Equal(TextManager.Msg("WEAP_Name_Shotgun"), Text(scene, "TextBlock: Title"));
		MenuController.TransitionToMode(MenuModes.legal);
		MenuFixture.RunUntil(() => server.Me.Profile.WeaponInternalID == Array.Find(pm.WeaponBaseCards(), card => card.externalID == CardDefinitionManager.Instance.FriendlyIDToExternalID("ShotgunBase")).internalID);
	}

	[Fact]
	public void ANewPlayersWeaponScreenOpensOnTheStartingAutomaticAndTheWeaponTutorialLeadsToBuyingItsBarrelForCash()
	{
		// A player past the tutorials before it, who has won the job after the second, with the cash for the part the
		// tutorial names: its turn at the main menu starts it on the starting Automatic's basic parts.
		WeaponPrefabs();
		ProfileManager pm = ProfileManager.Instance;
		TutorialEventManager tutorials = MonoSingletonAuto<TutorialEventManager>.Instance;
		int part = int.Parse(tutorials.tutorialData.Find(t => t.friendlyID == "upgradeWeapon").data[0]);
		PurchaseItem item = MetaPurchaseManager.Instance.GetPurchaseItemsByCardIDAndContext(part, "weapon")[0];
		foreach (string done in new[] { "selectHomeState", "dailyLogin", "afterMission2", "buildMobBank" })
		{
			tutorials.Consume(done);
		}
		Give("commodityCash:" + item.CashCost, "commodityProgression:2");
		Assert.False(tutorials.IsActive("upgradeWeapon"));
		Give("commodityProgression:1");
		TutorialDialog dialog = null;
		GameObject overlays = Menu(MenuMode_WeaponNew.modeScene, o => dialog = MenuFixture.TutorialDialog(o));
		GameObject scene = WeaponScene();
		TutorialDialog.doneCollectDayZero = true; // the day-zero reward, shown at an earlier visit
		Assert.False(UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuModes.mainMenu));
		Assert.Equal(UITutorialArrowHelpers.TutorialType.UpgradeWeapon_Intro, UITutorialArrowHelpers.tutorialType);
		Assert.True(tutorials.IsActive("upgradeWeapon"));
		// its dialog names the weapon
		MenuFixture.Frames(70);
		Assert.Contains(TextManager.Msg("WEAP_Name_Automatic").ToLower(), MenuFixture.Find<UITextBlock>(dialog.gameObject, "TextBlock: Prompt").Text.ToLower());
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button:Dialog"));
		Tab(overlays, "Weapons");
		MenuFixture.RunUntil(() => !WeaponManager.GetCraftingEditor().Busy());
		Assert.Equal(TextManager.Msg("WEAP_Name_Automatic"), Text(scene, "TextBlock: Title"));

		// Edit, the barrel, the next barrel, buy: the cash goes and the barrel is fitted to the Automatic.
		Assert.Equal(UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectEdit, UITutorialArrowHelpers.tutorialType);
		Press(scene, "Button: Action");
		Assert.Equal(UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectBarrel, UITutorialArrowHelpers.tutorialType);
		Press(scene, "Button: Trigger");
		Assert.Equal(UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectNext, UITutorialArrowHelpers.tutorialType);
		Press(scene, "Button: Next2");
		Assert.Equal(UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectBuy, UITutorialArrowHelpers.tutorialType);
		int cash = pm.Cash();
		Press(scene, "Button: Action");
		MenuFixture.RunUntil(() => Shown(scene, "Border: Equipped"));
		Assert.Equal(cash - item.CashCost, pm.Cash());
		Assert.Contains((string)pm.FindCard(part).internalID, server.Me.Cards.Find(card => card.InternalID == pm.GetWeapon()).Data);
		Assert.True(WeaponManager.Instance.AlreadyEquippedTutorialWeapon());
	}
}
