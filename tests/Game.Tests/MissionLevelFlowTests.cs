using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using ZALVATIA;

/// <summary>
/// Level flow of a mission: a mission chosen from MissionManager's list, entered through the game
/// server stand-in (started in-process with the data/ folder), loaded by GameFlow.RunLevel and
/// played to its results; lost and quit; the first-play tutorial; the level timer; the gun-free
/// cheat; HUD timeline ranges.
/// </summary>
public class MissionLevelFlowTests : EngineReset, IDisposable
{
	Server server;
	MissionData mission;
	CoverPoint cover;

	public void Dispose()
	{
		if (server != null)
		{
			server.Stop();
			ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
		}
	}

	static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			PlayerLoop.RunFrame(0.05f);
			System.Threading.Thread.Sleep(1);
		}
	}

	// Runs one request over frames; true when it failed.
	static bool Send(Action<ServerDataManager.ServerResponseDel> request)
	{
		bool? error = null;
		request(delegate(bool err) { error = err; });
		RunUntil(() => error.HasValue);
		return error.Value;
	}

	ProfileManager LogIn()
	{
		server = MenuFixture.StartServer();
		new GameObject("SocialHelper").AddComponent<ZALVATIAUnitySocialHelper>();
		ProfileManager pm = ProfileManager.Instance;
		pm.ForceRestart();
		pm.StartCoroutine(pm.WaitForInit());
		RunUntil(() => pm.logInStatus == ProfileManager.LogInStatus.Ended || pm.logInStatus == ProfileManager.LogInStatus.Failed);
		Assert.Equal(ProfileManager.LogInStatus.Ended, pm.logInStatus);
		// Boot's profile validation, which makes the player's craft characters.
		bool validated = false;
		pm.StartCoroutine(Run(MonoSingletonAuto<CharacterManager>.Instance.ValidateCards_Async(), () => validated = true));
		RunUntil(() => validated);
		return pm;
	}

	// What the game's scenes hold around a level: the flow controller (its shell not started), the
	// level list, the HUD, and the loading screen (its UI not made, so it stays inactive).
	internal static void MakeGameScenes()
	{
		GameObject flow = new GameObject("GameFlowController");
		flow.AddComponent<GameFlowController>().enabled = false;
		// the time manager that the first Core.Init of the run makes and that times the timelines
		TimeManager.Create();
		new GameObject("LevelData").AddComponent<LevelData>();
		MakeHUD();
		GameObject loading = new GameObject("LoadingScreen");
		loading.SetActive(false);
		new GameObject("LoadingScreenUI").AddComponent<LoadingScreen>().transform.parent = loading.transform;
	}

	// The HUD with its skill button and the prefabs of the mission reminder and of the mission complete with its
	// one-second Show sequence.
	internal static void MakeHUD()
	{
		HUDManager_Crime hud = new GameObject("HUDManager").AddComponent<HUDManager_Crime>();
		hud.hudMissionReminder = new GameObject("HUD_TextPrompt_MissionReminder", typeof(HUD_3DTextBase));
		hud.hudMissionComplete = new GameObject("HUD_MissionComplete", typeof(HUD_3DMissionComplete));
		AddRange(hud.hudMissionComplete.AddComponent<TimelineController>(), "Show", 0.0f, 1.0f);
		hud.hudMissionReminder.SetActive(false);
		hud.hudMissionComplete.SetActive(false);
		new GameObject("HUD_SkillButton").AddComponent<HUD_3DSkillButton>().transform.parent = hud.transform;
	}

	// The level scene's root as loading it would make it: the LevelController with its
	// ActionController and a cover point whose action scene needs its two elements.
	internal static CoverPoint MakeLevelScene(string rootName)
	{
		GameObject level = new GameObject(rootName);
		GameObject cover = new GameObject("CoverPoint0");
		cover.transform.parent = level.transform;
		CoverPoint coverPoint = cover.AddComponent<CoverPoint>();
		GameObject scene = new GameObject("ActionScene0");
		scene.transform.parent = cover.transform;
		scene.AddComponent<ActionSceneCounter>().numCompletionsRequired = 2;
		coverPoint.actionScene = scene;
		for (int e = 0; e < 2; e++)
		{
			GameObject spawn = new GameObject("EnemySpawn" + e);
			spawn.transform.parent = scene.transform;
			spawn.AddComponent<ActionElement>();
		}
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		return coverPoint;
	}

	// Enters the mission through the server and runs GameFlow.RunLevel until the level plays.
	void EnterAndPlay(MissionData chosen, Action levelDone = null)
	{
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		mission = chosen;
		Assert.False(Send(mission.EnumerateStages));
		MissionManager.ActiveUIMissionData = mission;
		Assert.False(Send(d => missions.RequestEnterMission(mission.UID(), mission.SelectedStage(), d)));
		Assert.False(Send(d => missions.RequestProceedMission(mission.UID(), mission.SelectedStage(), false, 0, d)));
		Assert.Equal(mission.UID(), MissionManager.ActiveMissionInstance.missionUID);
		Assert.Equal("BankJob", GameFlowController.LevelToLoad);

		MakeGameScenes();
		MonoSingleton<GameFlowController>.Instance.StartCoroutine(Run(GameFlow.RunLevel(false), levelDone ?? delegate { }));
		LoadUntilPlaying();
	}

	// The level's scenes load (the test makes the root they hold), loading, the mission intro: its
	// reminder shows the mission's description until a tap.
	void LoadUntilPlaying()
	{
		RunUntil(() => Application.loadedLevelName == "Level_Bank");
		cover = MakeLevelScene("Level_Bank");
		RunUntil(() => HUDManager.isShowing("HUD_TextPrompt_MissionReminder"));
		Assert.Equal(MissionManager.ActiveMissionInstance.missionDescription, HUDManager.GetHUDElementComponent<HUD_3DTextBase>("HUD_TextPrompt_MissionReminder").textString);
		Assert.False(LevelController.IsLevelPlaying());
		Input.PressMouseButton(0);
		RunUntil(() => LevelController.IsLevelPlaying());
		Input.ReleaseMouseButton(0);
		Assert.True(LevelController.LevelAwake);
	}

	// The exit mode fades out and turns the level's children off.
	void RunUntilExitTurnsTheLevelOff()
	{
		RunUntil(() => LevelController.IsLevelExiting() && !cover.gameObject.activeSelf);
	}

	[Fact]
	public void AMissionChosenFromTheListIsEnteredPlayedAndItsResultsGoBackToTheServer()
	{
		ProfileManager pm = LogIn();
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(Send(missions.EnumerateAvailableMissions));
		Assert.Equal(11, missions.NumMissions);
		Assert.True(missions.MissionsAvailable());
		Assert.Null(missions.Mission("noSuchMission"));
		// A new player: no progression yet, so no daily login and no constant rewards.
		Assert.Equal(0, pm.Progression());
		Assert.False(MonoSingletonAuto<DailyLoginManager>.Instance.IsVisible());
		Assert.False(MonoSingletonAuto<ConstantRewardManager>.Instance.CanShowRewards());
		EnterAndPlay(missions.Mission(missions.Mission(0).UID()));

		// Playing: the player's start activates the first cover point; its elements complete it.
		CoverPointManager.Instance.ActivateCoverPoint(CoverPointManager.Instance.InitialCoverPoint());
		ActionElement.OnElementComplete(cover.actionScene.transform.GetChild(0).gameObject);
		ActionElement.OnElementComplete(cover.actionScene.transform.GetChild(1).gameObject);
		RunUntil(() => LevelController.IsLevelExiting());
		Assert.Equal(LevelController.LevelExitReason.missionComplete, missions.ExitReason);

		// Results: the end of the stage goes to the server; the mission complete plays, the level exits.
		RunUntil(() => HUDManager.isShowing("HUD_MissionComplete"));
		Assert.False(HUD_3DMissionComplete.Instance.SequenceComplete);
		RunUntil(() => pm.LastStageStats != null);
		RunUntilExitTurnsTheLevelOff();
		Assert.Equal(1, pm.LastStageStats.Won);
		Assert.Equal(1, pm.LastStageStats.Completed);
		Assert.Equal(1, missions.LocalMissionStats().TotalWins(mission.UID()));
		Assert.False(Send(pm.RequestPendingStageResults));
		Assert.Equal(mission.UID() + ":0", pm.StageResults[0].UID);
		// The first win moves the progression on: the daily login and the constant rewards show.
		Assert.Equal(1, pm.Progression());
		Assert.True(MonoSingletonAuto<DailyLoginManager>.Instance.IsVisible());
		Assert.True(MonoSingletonAuto<ConstantRewardManager>.Instance.CanShowRewards());
	}

	[Fact]
	public void TheSquadsDeathEndsTheMissionAsLostAndALaterEndChangesNothing()
	{
		ProfileManager pm = LogIn();
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(Send(missions.EnumerateAvailableMissions));
		EnterAndPlay(missions.Mission(0));

		LevelController.EndLevel(LevelController.LevelExitReason.missionFail_squadDead);
		PlayerLoop.RunFrame(0.05f);
		LevelController.EndLevel(LevelController.LevelExitReason.missionComplete);
		Assert.Equal(LevelController.LevelExitReason.missionFail_squadDead, missions.ExitReason);
		RunUntil(() => pm.LastStageStats != null);
		Assert.True(cover.gameObject.activeSelf);
		RunUntilExitTurnsTheLevelOff();
		Assert.Equal(0, pm.LastStageStats.Won);
		Assert.Equal(1, pm.LastStageStats.Played);
		Assert.Equal(1, missions.LocalMissionStats().TotalPlays(mission.UID()));
		Assert.Equal(0, missions.LocalMissionStats().TotalWins(mission.UID()));
	}

	[Fact]
	public void QuittingTheMissionExitsTheLevelWithoutTheResultsSequence()
	{
		ProfileManager pm = LogIn();
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(Send(missions.EnumerateAvailableMissions));
		EnterAndPlay(missions.Mission(0));

		LevelController.QuitGame();
		RunUntilExitTurnsTheLevelOff();
		Assert.Equal(LevelController.LevelExitReason.none, missions.ExitReason);
		RunUntil(() => pm.LastStageStats != null);
		Assert.Equal(0, pm.LastStageStats.Won);
		Assert.False(HUD_3DMissionComplete.Instance.SequenceComplete);
	}

	[Fact]
	public void TheExitedLevelUnloadsItsScenesAndRunLevelReturns()
	{
		LogIn();
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(Send(missions.EnumerateAvailableMissions));
		bool returned = false;
		EnterAndPlay(missions.Mission(0), () => returned = true);

		LevelController.QuitGame();
		RunUntil(() => returned);
		Assert.False(LevelController.LevelRunning);
		Assert.Null(GameObject.Find("Level_Bank"));
		Assert.NotEqual("Level_Bank", Application.loadedLevelName);
	}

	[Fact]
	public void WhileTheFirstPlayTutorialIsPendingBootPlaysItsMissionAsATutorial()
	{
		// A new player's first-play tutorial is pending.
		LogIn();
		TutorialEventManager tutorials = MonoSingletonAuto<TutorialEventManager>.Instance;
		MakeGameScenes();
		// The end of Boot runs PlayTutorial; the test runs it the same way.
		System.Collections.IEnumerator playTutorial = (System.Collections.IEnumerator)typeof(GameFlow).GetMethod("PlayTutorial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
		MonoSingleton<GameFlowController>.Instance.StartCoroutine(playTutorial);
		LoadUntilPlaying();
		Assert.True(MissionManager.ActiveMissionInstance.IsTutorialMission());
		Assert.Equal(tutorials.GetActive("firstPlay").data[0], MissionManager.ActiveMissionInstance.missionUID);
		Assert.Equal("BankJob", GameFlowController.LevelToLoad);
	}

	[Fact]
	public void BackFromAJobTheFrontendsLoadingScreenShowsAHintOfThePool()
	{
		Assert.Contains(LoadingHint("mission01", "FrontEnd"), new[] { 1, 2, 3 }.Select(i => TextManager.Msg("HINT_POOL_" + i)));
	}

	[Fact]
	public void ALevelsLoadingScreenDescribesItsMissionsType()
	{
		Assert.Equal(TextManager.Msg("MDESC_LOAD_TimeLimit"), LoadingHint("mission02", "BankJob"));
	}

	// The hint that the loading screen shows for the level, once the mission is entered.
	string LoadingHint(string mission, string levelName)
	{
		LogIn();
		Assert.False(Send(d => MonoSingletonAuto<MissionManager>.Instance.RequestProceedMission(mission, 0, false, 0, d)));
		new GameObject("GameFlowController").AddComponent<GameFlowController>().enabled = false;
		MonoSingleton<GameFlowController>.Instance.StartCoroutine(LoadingScreen.Load(levelName));
		RunUntil(() => Application.loadedLevelName == "LoadingScreen");
		LoadingScreen loading = FlowTests.MakeLoadingScreen();
		PlayerLoop.RunFrame(0.05f);
		return MenuFixture.Find<UITextBlock>(loading.gameObject, "uiTextBlock_hints").Text;
	}

	[Fact]
	public void TheLevelTimerCountsDownTheMissionsTimeLimitAndStopsAtZero()
	{
		LogIn();
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(Send(missions.EnumerateAvailableMissions));
		MissionData timed = missions.Mission("mission02");
		Assert.False(Send(d => missions.RequestProceedMission(timed.UID(), 0, false, 0, d)));
		Assert.True(MissionManager.ActiveMissionInstance.MissionHasTimer());

		// The timer HUD as Player.InitialiseHUDs starts it for a mission with a time limit.
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject timer = new GameObject("HUD_Timer");
		HUD_LevelTimer levelTimer = timer.AddComponent<HUD_LevelTimer>();
		GameObject text = new GameObject("Text:Timer");
		text.transform.parent = timer.transform;
		TextMesh mesh = text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		HUDManager.AddHUDElement(timer);
		PlayerLoop.RunFrame(0.0f);
		HUDManager.Show("HUD_Timer", true);
		levelTimer.SetCountdownActive(true);

		PlayerLoop.RunFrame(1.5f);
		Assert.Equal(65.0f, timed.timeLimit);
		Assert.Equal("1:03", mesh.text);
		for (int i = 0; i < 100 && levelTimer.IsShowing; i++)
		{
			PlayerLoop.RunFrame(1.0f);
		}
		Assert.Equal("0:00", mesh.text);
		Assert.False(levelTimer.IsShowing);
	}

	[Fact]
	public void TheGunFreeDebugOptionHidesAWeaponsMeshesOnceItIsOn()
	{
		HUD_DebugOptions options = new GameObject("HUD_DebugOptions").AddComponent<HUD_DebugOptions>();
		GameObject gun = new GameObject("Weapon_Pistol");
		gun.AddComponent<WeaponProjectile>();
		GameObject barrel = new GameObject("Barrel");
		barrel.transform.parent = gun.transform;
		MeshRenderer mesh = barrel.AddComponent<MeshRenderer>();
		PlayerLoop.RunFrame(0.05f);
		PlayerLoop.RunFrame(0.05f);
		Assert.True(mesh.enabled);

		options.debugGunFree = true;
		PlayerLoop.RunFrame(0.05f);
		Assert.False(mesh.enabled);
	}

	static IEnumerator<object> Run(System.Collections.IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}
	static void AddRange(TimelineController timeline, string name, float start, float end)
	{
		TimelineRange range = new GameObject(name).AddComponent<TimelineRange>();
		range.transform.parent = timeline.transform;
		range.startTime = start;
		range.endTime = end;
	}

	[Fact]
	public void TheHudManagerShowsAndHidesATimelineHudThroughItsRanges()
	{
		TimeManager.Create();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject element = new GameObject("HUD_LevelTimer");
		element.AddComponent<HUD_TimelineController>();
		TimelineController timeline = element.AddComponent<TimelineController>();
		timeline.endTime = 2.0f;
		AddRange(timeline, "Show", 0.0f, 0.5f);
		AddRange(timeline, "Hide", 1.0f, 1.5f);
		GameObject plain = new GameObject("HUD_Plain");
		plain.AddComponent<HUD_TimelineController>();
		PlayerLoop.RunFrame(0.1f);

		HUDManager.Show("HUD_LevelTimer", true);
		Assert.Equal("Show", timeline.ActiveRange.identifier);
		PlayerLoop.RunFrame(0.25f);
		Assert.Equal(0.25f, timeline.Time, 3);
		Assert.True(HUDManager.isShowing("HUD_LevelTimer"));

		HUDManager.Hide("HUD_LevelTimer");
		Assert.Equal("Hide", timeline.ActiveRange.identifier);
		Assert.Equal(1.0f, timeline.Time, 3);
		Assert.False(HUDManager.isShowing("HUD_LevelTimer"));

		// An element without a timeline shows and hides all the same.
		HUDManager.Show("HUD_Plain", true);
		Assert.True(HUDManager.isShowing("HUD_Plain"));
	}
}
