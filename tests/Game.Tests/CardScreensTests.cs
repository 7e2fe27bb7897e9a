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

	// The menu with the overlays (the top strip with its content) and the Main group of the given scenes.
	static void Menu(string scenes)
	{
		MenuFixture.Start("Common:MenuScene_Overlays", "Main:" + scenes);
		MenuFixture.Overlays(overlays => MenuFixture.Build(overlays, "UIRoot:TopStrip/Grid"));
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
}
