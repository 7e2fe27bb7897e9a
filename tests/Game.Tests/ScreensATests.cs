using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;
using Account = GameServer.Player;

/// <summary>
/// The jobs, wardrobe, gacha, rewards, daily login and weapon screens opened where the menu reaches them, against the game
/// server stand-in (in-process, the repository's data/). The scene roots hold only the elements that
/// each screen binds.
/// </summary>
public class ScreensATests : EngineReset, IDisposable
{
	Server server;
	List<string> copies = new List<string>();
	ProfileManager pm;

	public ScreensATests()
	{
		server = MenuFixture.StartServer();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
		foreach (string copy in copies)
		{
			Directory.Delete(copy, true);
		}
		server.Stop();
		ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
	}

	// A copy of a shipped folder, for a test to add to.
	string Copy(string folder)
	{
		string copy = Path.Combine(Path.GetTempPath(), "ScreensA-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(copy, Path.GetRelativePath(folder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		copies.Add(copy);
		return copy;
	}

	static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			PlayerLoop.RunFrame(0.02f);
			System.Threading.Thread.Sleep(1);
		}
	}

	void LogIn()
	{
		new GameObject("SocialHelper").AddComponent<ZALVATIAUnitySocialHelper>();
		pm = ProfileManager.Instance;
		pm.ForceRestart();
		pm.StartCoroutine(pm.WaitForInit());
		RunUntil(() => pm.logInStatus == ProfileManager.LogInStatus.Ended || pm.logInStatus == ProfileManager.LogInStatus.Failed);
		Assert.Equal(ProfileManager.LogInStatus.Ended, pm.logInStatus);
		// the start's next steps: the character cards checked and the craft characters made, the tutorial status read
		bool validated = false;
		pm.StartCoroutine(Then(CharacterManager.Instance.ValidateCards_Async(), () => validated = true));
		RunUntil(() => validated);
		bool read = false;
		pm.StartCoroutine(Then(TutorialEventManager.Instance.ReadStatus_Async(), () => read = true));
		RunUntil(() => read);
	}

	static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}

	Account Me()
	{
		return server.Players[(string)pm.GetUID()];
	}

	// A scene root named as the screen's scene, with a UI root holding the named elements; "A/B" is B
	// inside A.
	static GameObject Scene(string name, params string[] elements)
	{
		GameObject root = new GameObject(name);
		UIRoot uiRoot = new GameObject("UIRoot").AddComponent<UIRoot>();
		uiRoot.transform.parent = root.transform;
		foreach (string path in elements)
		{
			UIElement parent = uiRoot;
			foreach (string part in path.Split('/'))
			{
				UIElement found = Helper.FindInChildren<UIElement>(parent.gameObject, part);
				parent = (found != null) ? found : Add(parent, part);
			}
		}
		return root;
	}

	static UIElement Add(UIElement parent, string name)
	{
		GameObject go = new GameObject(name);
		UIElement element;
		if (name.StartsWith("Button")) element = go.AddComponent<UIButton>();
		else if (name.StartsWith("TextBlock")) element = go.AddComponent<UITextBlock>();
		else if (name.StartsWith("StackPanel")) element = go.AddComponent<UIStackPanel>();
		else if (name.StartsWith("Image")) element = go.AddComponent<UIImage>();
		else if (name.StartsWith("Border")) element = go.AddComponent<UIBorder>();
		else if (name.StartsWith("ScrollViewer")) element = go.AddComponent<UIScrollViewer>();
		else element = go.AddComponent<UIGrid>();
		parent.AddChild(element);
		return element;
	}

	// The menu as the front end holds it: the controller beside its UI and skybox cameras, and one scene
	// group with the given scenes, loaded (its modes registered and awake) as the boot loads a group.
	static void OpenMenu(params string[] scenes)
	{
		Overlays();
		GameObject menu = new GameObject("Menu", typeof(MenuControllerScenes), typeof(MenuControllerAssets));
		menu.GetComponent<MenuControllerAssets>().uiPrefabs = new UIPrefabContainer();
		GameObject card = new GameObject("UI Reward Card", typeof(UIGrid));
		Add(card.GetComponent<UIGrid>(), "TextBlock: Name");
		menu.GetComponent<MenuControllerAssets>().uiPrefabs.prefabRewardCard = card;
		new GameObject("Main UI Camera", typeof(Camera)).transform.parent = menu.transform;
		new GameObject("SkyboxCamera", typeof(Camera)).transform.parent = menu.transform;
		SceneGroup group = new GameObject("Group", typeof(SceneGroup)).GetComponent<SceneGroup>();
		group.transform.parent = menu.transform;
		group.groupID = "Main";
		group.CreateSceneList(new List<string>(scenes) { "MenuScene_Overlays" }.ToArray());
		new GameObject("NGUIInputManager", typeof(NGUIInputManager)).transform.parent = menu.transform;
		new GameObject("MenuController", typeof(MenuController)).transform.parent = menu.transform;
		PlayerLoop.RunFrame(0.02f);
		bool loaded = false;
		MenuController.Instance.StartCoroutine(Then(MenuController.Instance.LoadScenesAndModes("Main"), () => loaded = true));
		RunUntil(() => loaded);
		MenuController.BindCommonUIElements();
	}

	// The overlays scene: the wait dialog, the bottom strip with its tabs, and the card reward
	// dialog with its card holder (with the reward card that it shows per card).
	static GameObject Overlays()
	{
		GameObject root = new GameObject("MenuScene_Overlays");
		new GameObject("UIRoot:Wait", typeof(UIRoot)).transform.parent = root.transform;
		UIRoot strip = new GameObject("UIRoot:BottomStrip").AddComponent<UIRoot>();
		strip.transform.parent = root.transform;
		Add(strip, "ScrollViewer");
		string[] tabs = { "Cartel", "Gacha", "Home", "Job List", "Options", "Profile", "Wardrobe", "Weapons", "Invite", "CardCollection", "VIP", "Leaderboards" };
		for (int i = 0; i < tabs.Length; i++)
		{
			Add(Add(strip, "Button: " + tabs[i]), "Border: Line");
			UIElement icon = Add(strip, "Grid: NIcon " + i);
			Add(icon, "TextBlock");
			Add(icon, "Border: Left");
			Add(icon, "Border: Right");
		}
		strip.gameObject.AddComponent<ModalBottomStripDialog>();
		UIRoot dialog = new GameObject("UIRoot:CardRewardDialog").AddComponent<UIRoot>();
		dialog.transform.parent = root.transform;
		Add(dialog, "CardHolder");
		Add(dialog, "Button: Close");
		dialog.gameObject.AddComponent<ModalCardRewardDialog>();
		return root;
	}

	static void Tab(string tab)
	{
		Click(GameObject.Find("UIRoot:BottomStrip"), "Button: " + tab);
	}

	// A release over the named button, as the UI root reports a touch that ends on it.
	static void Click(GameObject root, string name)
	{
		UIButton button = Helper.FindInChildren<UIButton>(root, name);
		typeof(UIControl).GetMethod("OnTouch", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { UIControl.StateType.Normal, true });
		PlayerLoop.RunFrame(0.02f);
		PlayerLoop.RunFrame(0.02f);
	}

	static string Text(GameObject root, string name)
	{
		return Helper.FindInChildren<UITextBlock>(root, name).Text;
	}

	// Sends one request and runs frames until it is answered.
	static void Send(Action<ServerDataManager.ServerResponseDel> request)
	{
		bool? error = null;
		request(delegate(bool err) { error = err; });
		RunUntil(() => error.HasValue);
		Assert.False(error.Value);
	}

	static string Title(string friendlyID)
	{
		return CardDefinitionManager.Instance.CardTitleText(friendlyID);
	}

	// The names on the cards under the holder (the reward dialog's when none is given).
	static string[] CardNames(GameObject holder = null)
	{
		holder = holder ?? Helper.FindInChildren(GameObject.Find("UIRoot:CardRewardDialog"), "CardHolder");
		List<string> names = new List<string>();
		foreach (Transform card in holder.transform)
		{
			names.Add(Text(card.gameObject, "TextBlock: Name"));
		}
		return names.ToArray();
	}

	[Fact]
	public void JobsTab_ListsTheRunningMissionsCollectsResultsAndPlayStartsTheChosenStage()
	{
		// The shipped missions table and one that starts tomorrow.
		string data = Copy(Server.FindDataFolder());
		string tomorrow = new ServerTime(DateTime.UtcNow.AddDays(1)).SendString();
		string missions = Path.Combine(data, "HeistMissions.JSON");
		File.WriteAllText(missions, File.ReadAllText(missions).TrimEnd().TrimEnd(']') + ",{\"UID\":\"later\",\"Name\":\"Later\",\"StartTime\":\"" + tomorrow + "\"}]");
		server.Stop();
		server = new Server(data);
		server.Start(0);
		ServerDataManager.ServerURL = server.Url;
		LogIn();
		GameObject panel = new GameObject("Job Panel", typeof(UIButton));
		Add(panel.GetComponent<UIButton>(), "TextBlock: Name");
		GameObject jobList = Scene(MenuMode_JobList_v2.modeScene, "StackPanel: Jobs", "Button: Collect");
		GameObject jobs = Scene(MenuMode_Jobs.modeScene, "TextBlock: Name", "TextBlock: Stage", "Button: Play");
		OpenMenu(MenuMode_JobList_v2.modeScene, MenuMode_Jobs.modeScene);
		MenuController.Instance.uiPrefabs.prefabJobPanelLite = panel;
		Account me = Me();
		me.Results.Add(new MetaStageResults { UID = "stage:0" });
		// As the boot does: the missions offered now and the results waiting.
		Send(d => MonoSingletonAuto<MissionManager>.Instance.EnumerateAvailableMissions(d));
		Send(d => pm.RequestPendingStageResults(d));
		Tab("Job List");

		Assert.Equal(MenuController.MenuModes.jobListV2, MenuController.GetMode());
		GameObject stack = Helper.FindInChildren(jobList, "StackPanel: Jobs");
		// The running jobs, not the missions that the map starts (armoured car, PVP, Canada).
		Assert.Equal(new[] { "Bank job", "Casino job", "Warehouse job", "Casino vault" }, CardNames(stack));
		Assert.Equal(UIElement.VisibilityType.Visible, Helper.FindInChildren<UIButton>(jobList, "Button: Collect").Visibility);
		Click(jobList, "Button: Collect");
		RunUntil(() => Helper.FindInChildren<UIButton>(jobList, "Button: Collect").Visibility == UIElement.VisibilityType.Collapsed);
		Assert.Empty(me.Results);

		Click(stack.transform.GetChild(1).gameObject, "Job Panel(Clone)");
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.jobs);
		Assert.Equal("Casino job", Text(jobs, "TextBlock: Name"));
		Assert.Equal("1", Text(jobs, "TextBlock: Stage"));
		// Before a won job the first card shuffle waits: the Jobs tab switched the job cards off, and Play starts the stage.
		Assert.False(MonoSingleton<MenuController>.Instance.JobCardsUIEnabled);
		Click(jobs, "Button: Play");
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.exit);
		Assert.Equal("mission02", MissionManager.ActiveMissionInstance.missionUID);
	}

	[Fact]
	public void WardrobeTab_StepsThroughTheSlotsPartsAndPutsOnlyOwnedOnesOn_AndSelectsACharacter()
	{
		// The character part prefabs ship beside the game's resources.
		copies.Add(MenuFixture.ResourcesWithPrefabs("CharacterPartCards.JSON"));
		LogIn();
		GameObject wardrobe = Scene(MenuMode_CharacterNew.modeScene, "TextBlock: Body", "TextBlock: Part", "TextBlock: Name", "Button: Previous", "Button: Next", "Button: Slot", "Button: Buy", "Button: Done");
		OpenMenu(MenuMode_CharacterNew.modeScene);
		Tab("Wardrobe");

		Assert.Equal(MenuController.MenuModes.character, MenuController.GetMode());
		Assert.Equal("Male", Text(wardrobe, "TextBlock: Body"));
		Assert.Equal("Head", Text(wardrobe, "TextBlock: Part"));
		Assert.Equal(Title("partMaleHead1"), Text(wardrobe, "TextBlock: Name"));
		Click(wardrobe, "Button: Next");
		Assert.Equal(Title("partMaleHead2"), Text(wardrobe, "TextBlock: Name"));
		Click(wardrobe, "Button: Slot");
		Assert.Equal("Torso", Text(wardrobe, "TextBlock: Part"));

		// The second torso is for sale: without the cash nothing is bought, with it the cash is paid and the torso is the player's.
		Click(wardrobe, "Button: Next");
		UIButton buy = Helper.FindInChildren<UIButton>(wardrobe, "Button: Buy");
		Assert.Equal(UIElement.VisibilityType.Visible, buy.Visibility);
		Click(wardrobe, "Button: Buy");
		Assert.Null(pm.FindCard(Id("partMaleTorso2")));
		int price = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardID("partMaleTorso2")[0].CashCost;
		Send(d => pm.DebugRequestAddReward("18001:" + price, d));
		int cash = pm.Cash();
		Click(wardrobe, "Button: Buy");
		RunUntil(() => buy.Visibility == UIElement.VisibilityType.Collapsed);
		Assert.Equal(cash - price, pm.Cash());

		// The second head is not owned: Done puts the bought torso and the legs on, not it.
		MetaCard male = pm.FindCard(pm.GetBody());
		Click(wardrobe, "Button: Done");
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.mainMenu);
		string[] parts = Me().Cards.Find(c => (string)c.InternalID == (string)male.InternalID).Data;
		Assert.Equal(new[] { (string)pm.FindCard(Id("partMaleTorso2")).InternalID, (string)pm.FindCard(Id("partMaleLegs1")).InternalID }, parts);

		// Set up for character select by the home state tutorial's name step, next shows the other character and Done makes
		// it the player's; the tutorial goes on to choosing the home state.
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseCharacter;
		MenuMode_CharacterNew.SetupForCharacterSelect(true);
		MenuController.TransitionToMode(MenuController.MenuModes.character);
		Click(wardrobe, "Button: Next");
		Assert.Equal("Female", Text(wardrobe, "TextBlock: Body"));
		Click(wardrobe, "Button: Done");
		RunUntil(() => pm.GetBody() == pm.FindCard(Id("characterFemale")).InternalID);
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.mainMenu);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState, UITutorialArrowHelpers.tutorialType);
	}

	static int Id(string friendlyID)
	{
		return CardDefinitionManager.Instance.FriendlyIDToExternalID(friendlyID);
	}

	[Fact]
	public void GachaTab_OffersTheGachasThatAShopItemGivesAndAPaidPullShowsItsCards()
	{
		LogIn();
		GameObject gacha = Scene(MenuMode_Gacha.modeScene, "Button: gachaBronze/TextBlock", "Button: gachaGold/TextBlock", "Button: gachaMystery");
		OpenMenu(MenuMode_Gacha.modeScene);
		Tab("Gacha");

		Assert.Equal(MenuController.MenuModes.gacha, MenuController.GetMode());
		Assert.Equal("30", Text(Helper.FindInChildren(gacha, "Button: gachaBronze"), "TextBlock"));
		Assert.Equal("80", Text(Helper.FindInChildren(gacha, "Button: gachaGold"), "TextBlock"));
		Assert.Equal(UIElement.VisibilityType.Collapsed, Helper.FindInChildren<UIButton>(gacha, "Button: gachaMystery").Visibility);

		// Without the gold the pull is not bought.
		Click(gacha, "Button: gachaBronze");
		Assert.Null(pm.FindCard(CardDefinitionManager.Instance.FriendlyIDToExternalID("gachaBronze")));

		Send(d => pm.DebugRequestAddReward("18000:90", d));
		Click(gacha, "Button: gachaGold");
		RunUntil(() => pm.Gold() == 10);
		RunUntil(() => CardNames().Length > 0);
		Assert.Equal(new[] { Title("gachaBronze"), Title("gachaBronze"), Title("gachaGold") }, CardNames());
	}

	[Fact]
	public void RewardsShowTheMissionsCardsPlayTheWeaponUpAndTheLevelUpShowsItsOwn()
	{
		LogIn();
		GameObject rewards = Scene(MenuMode_Rewards.modeScene, "StackPanel: Cards", "Button: Continue");
		GameObject levelUp = Scene(MenuMode_LevelUpAnimation.modeScene, "TextBlock: Level", "StackPanel: Cards", "Button: Continue");
		OpenMenu(MenuMode_Rewards.modeScene, MenuMode_LevelUpAnimation.modeScene);

		pm.SnapshotCards();
		Assert.False(MenuMode_Rewards.GetHasRewardCardsToShow());
		Send(d => pm.DebugRequestAddReward(new[] { "RifleBase", "abilityArmour_1" }, d));
		Assert.True(MenuMode_Rewards.GetHasRewardCardsToShow());

		// As the front end opens after a completed mission with reward cards waiting.
		MenuController.TransitionToMode(MenuController.MenuModes.rewards);
		Assert.Equal(new[] { Title("RifleBase"), Title("abilityArmour_1") }, CardNames(Helper.FindInChildren(rewards, "StackPanel: Cards")));
		Click(rewards, "Button: Continue");
		Assert.Equal(MenuController.MenuModes.weaponUpAnimation, MenuController.GetMode());
		Assert.Equal("Rifle", MenuMode_WeaponUpAnimation.weaponType);

		// The weapon-up animation ends back here; the next Continue goes to the main menu.
		MenuController.TransitionToMode(MenuController.MenuModes.rewards);
		Assert.Equal(2, CardNames(Helper.FindInChildren(rewards, "StackPanel: Cards")).Length);
		Click(rewards, "Button: Continue");
		Assert.Equal(MenuController.MenuModes.mainMenu, MenuController.GetMode());

		// The top strip's level rollover: the new level and the cards its reward gave.
		pm.SnapshotCards();
		Send(d => pm.DebugRequestAddReward("abilityDamage_1", d));
		MenuController.TransitionToMode(MenuController.MenuModes.levelUpAnimation);
		Assert.Equal(PlayerPromotionData.GetLevel().ToString(), Text(levelUp, "TextBlock: Level"));
		Assert.Equal(new[] { Title("abilityDamage_1") }, CardNames(Helper.FindInChildren(levelUp, "StackPanel: Cards")));
		Click(levelUp, "Button: Continue");
		Assert.Equal(MenuController.MenuModes.mainMenu, MenuController.GetMode());
	}

	[Fact]
	public void DailyLogin_OpensOnlyOnTheNextDayThenTheSwipesPayAndTheDaysMoveOn()
	{
		LogIn();
		List<string> elements = new List<string> { "TextBlock: Last", "TextBlock: Time", "TextBlock: RainCash", "Button: Start" };
		for (int i = 0; i < 4; i++)
		{
			elements.Add("Grid: Day " + i + "/TextBlock: Day");
			elements.Add("Grid: Day " + i + "/TextBlock: Cash");
		}
		GameObject daily = Scene(MenuMode_DailyLogin.modeScene, elements.ToArray());
		CashSwipe cashSwipe = new GameObject("CashSwipe").AddComponent<CashSwipe>();
		cashSwipe.transform.parent = daily.transform;
		OpenMenu(MenuMode_DailyLogin.modeScene);
		Account me = Me();

		// The print factory opens it; today's rain was had, so Start waits for the next day.
		MenuController.TransitionToMode(MenuController.MenuModes.dailyLogin);
		Assert.Equal(new[] { "0", "1", "2", "3" }, new[] { Text(Day(daily, 0), "TextBlock: Day"), Text(Day(daily, 1), "TextBlock: Day"), Text(Day(daily, 2), "TextBlock: Day"), Text(Day(daily, 3), "TextBlock: Day") });
		Assert.Equal("400", Text(Day(daily, 3), "TextBlock: Cash"));
		Click(daily, "Button: Start");
		Assert.False(cashSwipe.Playing);
		Assert.NotEqual(string.Empty, Text(daily, "TextBlock: Time"));

		// A day later the print factory opens it again.
		me.Profile.RainLastTime = new ServerTime(DateTime.UtcNow.AddDays(-1));
		Send(d => pm.RequestProfile(d));
		MenuController.TransitionToMode(MenuController.MenuModes.dailyLogin);
		Click(daily, "Button: Start");
		Assert.True(cashSwipe.Playing);
		Swipe();
		Swipe();
		Assert.Equal(200, cashSwipe.Cash);
		RunUntil(() => pm.RainDay() == 1);
		Assert.Equal(200, pm.Cash());
		RunUntil(() => Text(daily, "TextBlock: Last") == "200");
		Assert.Equal("1", Text(Day(daily, 0), "TextBlock: Day"));
	}

	static GameObject Day(GameObject daily, int day)
	{
		return Helper.FindInChildren(daily, "Grid: Day " + day);
	}

	// A touch drawn upwards over the screen.
	static void Swipe()
	{
		Input.SetMousePosition(new Vector3(100f, 100f, 0f));
		Input.PressMouseButton(0);
		PlayerLoop.RunFrame(0.02f);
		Input.SetMousePosition(new Vector3(100f, 300f, 0f));
		Input.ReleaseMouseButton(0);
		PlayerLoop.RunFrame(0.02f);
	}

	[Fact]
	public void AnotherPlayersWeaponShowsItsNameAndRarity()
	{
		LogIn();
		GameObject weapon = Scene(MenuMode_WeaponExternal.modeScene, "TextBlock: Title", "TextBlock: Description", "Image: Rarity");
		OpenMenu(MenuMode_WeaponExternal.modeScene);

		MenuMode_WeaponExternal.weaponType = "Rifle";
		MenuMode_WeaponExternal.weaponRarity = "Epic";
		MenuController.TransitionToMode(MenuController.MenuModes.weaponExternal);
		Assert.Equal(TextManager.Msg("WEAP_Name_Rifle"), Text(weapon, "TextBlock: Title"));
		Assert.Equal("Rarity_Epic", Helper.FindInChildren<UIImage>(weapon, "Image: Rarity").AtlasSprite);

		MenuMode_WeaponExternal.weaponType = "Pistol";
		MenuMode_WeaponExternal.weaponRarity = "Common";
		MenuController.TransitionToMode(MenuController.MenuModes.weaponExternal);
		Assert.Equal(TextManager.Msg("WEAP_Name_Pistol"), Text(weapon, "TextBlock: Title"));
		Assert.Equal("Rarity_Common", Helper.FindInChildren<UIImage>(weapon, "Image: Rarity").AtlasSprite);
	}

}
