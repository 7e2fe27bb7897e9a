using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The flow stages of GameFlow and PauseManager, each run over frames from its own entry, with the
/// game server stand-in in-process where the stage logs in.
/// </summary>
public class FlowTests : EngineReset, IDisposable
{
	const float Frame = 1.0f / 30.0f;
	Server server;

	public FlowTests()
	{
		PlayerPrefs.DeleteAll();
		GameFlowController.ForceRestart = false;
		// The package asset list is read once per process; a test's own list (or none) is read anew.
		SetStatic(typeof(AssetManager), "packageAssetList", null);
	}

	static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	public void Dispose()
	{
		ResetBoot();
		if (server != null)
		{
			server.Stop();
			ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
		}
	}

	// What a boot sets once per process (as in the app's one run) is set back for the other tests.
	internal static void ResetBoot()
	{
		GameFlowController.LevelToLoad = null;
		GameFlowController.ForceRestart = false;
		MenuController.SpinnerVisDelay = 2.0f;
		SetStatic(typeof(AssetManager), "packageAssetList", null);
		SetStatic(typeof(GlobalSceneData), "globalScenes", null);
		SetStatic(typeof(GlobalSceneData), "globalScenesReady", false);
		SetStatic(typeof(ZALVATIAGameThrive), "initialised", false);
	}

	void StartServer()
	{
		server = new Server(Server.FindDataFolder());
		server.Start(0);
		ServerDataManager.ServerURL = server.Url;
		new GameObject("SocialHelper").AddComponent<ZALVATIAUnitySocialHelper>();
	}

	// The device's player after the first mission: its first-play tutorial done, as the server keeps it.
	void PlayedTheFirstMission()
	{
		MenuFixture.LogIn();
		server.Players[(string)ProfileManager.Instance.GetUID()].ClientData = new[] { "T0:1" };
	}

	static void RunUntil(Func<bool> done, Action eachFrame = null)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(30);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Assert.Empty(PlayerLoop.LoggedExceptions);
			if (eachFrame != null)
			{
				eachFrame();
			}
			PlayerLoop.RunFrame(Frame);
			System.Threading.Thread.Sleep(1);
		}
	}

	// What the first scene holds: GameFlowController (its Awake runs Core.Init) with its boot camera.
	// Disabled, its Start does not run the whole shell: each test runs its stage from its own entry.
	internal static GameFlowController MakeStartObject()
	{
		typeof(Core).GetField("coreInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		GameObject start = new GameObject("GameFlowController");
		start.SetActive(false);
		GameObject bootCamera = new GameObject("Boot Camera", typeof(Camera));
		bootCamera.transform.parent = start.transform;
		GameFlowController flow = start.AddComponent<GameFlowController>();
		flow.bootCamera = bootCamera.GetComponent<Camera>();
		flow.enabled = false;
		start.SetActive(true);
		return flow;
	}

	// Runs a flow stage from its entry on the GameFlowController; the flag is set when it has ended.
	static Func<bool> RunStage(GameFlowController flow, IEnumerator stage, string name)
	{
		bool ended = false;
		flow.StartCoroutine(Stage(flow, stage, name, () => ended = true));
		return () => ended;
	}

	static IEnumerator Stage(GameFlowController flow, IEnumerator stage, string name, Action ended)
	{
		yield return flow.StartFlowStage(stage, name);
		ended();
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	// What the "SplashScreen" scene holds: the splash with its elements named as its fields, the
	// logo timeline (the fader), and the "uiCamera".
	internal static SplashScreen MakeSplashScreen()
	{
		new GameObject("uiCamera", typeof(Camera));
		GameObject root = new GameObject("SplashScreen");
		Child<UIImage>(root, "uiImage_blackImage").gameObject.SetActive(false);
		Child<UIGrid>(root, "uiElement_consoleDebug");
		Child<UIGrid>(root, "uiElement_consoleTime");
		UIGrid panel = Child<UIGrid>(root, "Grid: Spinner");
		Child<UIGrid>(panel.gameObject, "uiGrid_spinnerBG");
		Child<UITextBlock>(panel.gameObject, "TextBlock: Legal");
		Child<UITextBlock>(root, "uiTextBlock_debugBootError");
		UIGrid bar = Child<UIGrid>(root, "uiGrid_progressBar");
		Child<UIGrid>(bar.gameObject, "uiGrid_valueScalar");
		Child<UITextBlock>(bar.gameObject, "uiTextBlock_progressText");
		ZALVATIA.TimelineController logo = Child<ZALVATIA.TimelineController>(root, "ZALVATIALogo");
		logo.endTime = 2.0f;
		Child<ZALVATIA.TimelineRange>(logo.gameObject, "ZALVATIALogo");
		return root.AddComponent<SplashScreen>();
	}

	// What the "LoadingScreen" scene holds: the loading screen with its elements under a UI root.
	internal static LoadingScreen MakeLoadingScreen()
	{
		GameObject root = new GameObject("LoadingScreen");
		GameObject ui = Child<UIRoot>(root, "UIRoot").gameObject;
		foreach (string name in new[] { "uiBorder_versionNumber", "uiGrid_hints", "uiElement_consoleDebug", "uiElement_consoleTime", "uiGrid_spinnerNoHint" })
		{
			Child<UIGrid>(ui, name);
		}
		Child<UITextBlock>(ui, "uiTextBlock_versionNumber");
		Child<UITextBlock>(ui, "uiTextBlock_hints");
		Child<UIImage>(ui, "uiImage_loadingScreen");
		Child<UIImage>(ui, "uiImage_skillIcon");
		return root.AddComponent<LoadingScreen>();
	}

	// Plays the scenes' part while a level loads: the loading screen appears when the engine loads
	// its scene, and the level's scenes report ready (OnSceneReady) once their group has loaded.
	static Action LevelScenes(string levelName, Action<LoadingScreen> shown)
	{
		bool ready = false;
		return () =>
		{
			if (Application.loadedLevelName == "LoadingScreen" && !MonoSingleton<LoadingScreen>.ValidInstance(true))
			{
				shown(MakeLoadingScreen());
			}
			if (!ready && LevelData.Instance.GetSceneGroup(levelName).Loaded)
			{
				ready = true;
				EventManager.BroadcastEvent("OnSceneReady");
			}
		};
	}

	static GameObject Find(GameObject root, string name)
	{
		return Helper.FindInChildren<UIElement>(root, name).gameObject;
	}

	[Fact]
	public void SplashFadesInThenFillsItsProgressBarAsTheServerDataLoads()
	{
		StartServer();
		MakeStartObject();
		SplashScreen splash = MakeSplashScreen();
		GameObject bar = Find(splash.gameObject, "uiGrid_progressBar");
		PlayerLoop.RunFrame(Frame);
		splash.SetProgressBarStage(SplashScreen.ProgressStage.serverData);
		GameFlowController.OnBeginLoadServerData();
		ProfileManager pm = ProfileManager.Instance;
		pm.ForceRestart();
		pm.StartCoroutine(pm.WaitForInit());

		// The bar waits for the logo fader (1.78 s of its timeline).
		for (int i = 0; i < 50; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
		Assert.False(splash.FaderComplete());
		Assert.False(bar.activeSelf);
		RunUntil(() => splash.FaderComplete());
		PlayerLoop.RunFrame(Frame);
		Assert.True(bar.activeSelf);
		Assert.Equal("loading data - please wait", Find(splash.gameObject, "uiTextBlock_progressText").GetComponent<UITextBlock>().Text);
		Assert.True(splash.ProgressBarBusy());

		RunUntil(() => !splash.ProgressBarBusy());
		RunUntil(() => pm.logInStatus == ProfileManager.LogInStatus.Ended);
		Assert.True(SplashScreen.FinalStage);
		splash.ShowProgressBar(false);
		Assert.False(bar.activeSelf);
	}

	[Fact]
	public void ContentUpdateInstallsThePackageFilesOrQuitsWhenOneIsMissing()
	{
		string root = Path.Combine(Path.GetTempPath(), "FlowTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Resources"));
		Directory.CreateDirectory(Path.Combine(root, "bundles"));
		File.WriteAllText(Path.Combine(root, "Resources", "AssetList.json"),
			"{\"dataVersion\":1,\"assetInfo\":[{\"bundlePath\":\"bundles/levels\",\"sourcePath\":\"Assets/Levels/Bank.prefab\"," +
			"\"destinationPath\":\"Levels/Bank.txt\",\"guid\":\"6b2e\",\"dependencyBundles\":[],\"localAsset\":true}]}");
		File.WriteAllText(Path.Combine(root, "bundles", "levels"), "levels");
		string installed = Path.Combine(Application.persistentDataPath, "bundles", "levels");
		if (File.Exists(installed))
		{
			File.Delete(installed);
		}
		// The game text is read from the shipped Resources before they point at the test's package.
		TextManager.Languages();
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(root, "Resources"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", root);
		try
		{
			GameFlowController flow = MakeStartObject();
			SplashScreen splash = MakeSplashScreen();
			PlayerLoop.RunFrame(Frame);
			MethodInfo updateContent = typeof(GameFlow).GetMethod("UpdateContent", BindingFlags.NonPublic | BindingFlags.Static);

			Func<bool> ended = RunStage(flow, (IEnumerator)updateContent.Invoke(null, null), "UpdateContent");
			RunUntil(ended);
			Assert.Equal("levels", File.ReadAllText(installed));
			Assert.Equal("Updating content", Find(splash.gameObject, "uiTextBlock_progressText").GetComponent<UITextBlock>().Text);
			Assert.False(Application.quitRequested);

			// A package file that does not ship: the install error is shown and the app quits.
			File.Delete(installed);
			File.Delete(Path.Combine(root, "bundles", "levels"));
			ended = RunStage(flow, (IEnumerator)updateContent.Invoke(null, null), "UpdateContent");
			RunUntil(ended);
			Assert.True(Application.quitRequested);
			Assert.False(File.Exists(installed));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
			Directory.Delete(root, true);
		}
	}

	[Fact]
	public void SuspendPausesAPlayingLevelAndResumeLeavesItToThePlayer()
	{
		// A level as LevelFlowTests makes it, brought to playing.
		MetaConstsManager.metaConsts = new MetaConsts();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		new GameObject("HUD_Pause").AddComponent<HUD_ElementBase>();
		GameObject level = new GameObject("Level");
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		PlayerLoop.RunFrame(Frame);
		PlayerLoop.RunFrame(Frame);
		LevelController.SetMode(LevelController.Mode.playing);
		PauseManager pause = PauseManager.Instance;
		PlayerLoop.RunFrame(Frame);
		Assert.False(pause.GamePaused);

		pause.gameObject.SendMessage("OnApplicationPause", true);
		PlayerLoop.RunFrame(Frame);
		Assert.True(pause.GamePaused);
		Assert.Equal(0.0f, Time.timeScale);

		// Back from the suspend (not from an error dialog) the game stays paused until the player unpauses.
		pause.gameObject.SendMessage("OnApplicationPause", false);
		PlayerLoop.RunFrame(Frame);
		Assert.True(pause.GamePaused);
		LevelController.UnpauseGame();
		PlayerLoop.RunFrame(Frame);
		Assert.False(pause.GamePaused);
		Assert.Equal(1.0f, Time.timeScale);
	}


	[Fact]
	public void BootLogsInThenStartsUpAndLeavesTheSplash()
	{
		StartServer();
		GameFlowController flow = MakeStartObject();
		PlayedTheFirstMission();
		// The first scene's "Global Scenes" group; the splash objects appear when the engine loads their scene.
		new GameObject("Global Scenes", typeof(SceneGroup)).GetComponent<SceneGroup>().CreateSceneList(new[] { "GlobalUI" });
		SplashScreen splash = null;

		Func<bool> ended = RunStage(flow, GameFlow.Boot(), "Boot");
		RunUntil(ended, () =>
		{
			if (splash == null && Application.loadedLevelName == "SplashScreen")
			{
				splash = MakeSplashScreen();
			}
		});
		Assert.Equal(ProfileManager.LogInStatus.Ended, ProfileManager.Instance.logInStatus);
		Assert.False(GameFlowController.ForceRestart);
		Assert.False(flow.bootCamera.gameObject.activeSelf);
		Assert.Equal(MetaConstsManager.metaConsts.uiSpinnerVisDelay, MenuController.SpinnerVisDelay);
		// The splash was shown and is gone again.
		Assert.Equal(1, flow.FlowStageCount("Boot"));
		Assert.True(splash == null && ReferenceEquals(splash, null) == false);
	}

	[Fact]
	public void BootWithTheServerDownRestartsFromTheErrorDialogUntilThePlayerLogsIn()
	{
		StartServer();
		int port = new Uri(server.Url).Port;
		server.Stop();
		// The program's start: the start object runs the shell; the splash objects appear when the engine loads their scene.
		GameFlowController flow = MakeStartObject();
		new GameObject("Global Scenes", typeof(SceneGroup)).GetComponent<SceneGroup>().CreateSceneList(new[] { "GlobalUI" });
		flow.enabled = true;
		int splashes = 0;
		Action splash = () =>
		{
			if (Application.loadedLevelName == "SplashScreen" && !MonoSingleton<SplashScreen>.ValidInstance(true))
			{
				MakeSplashScreen();
				splashes++;
			}
		};
		// Each log-in's Connect fails; the dialog's first button (restart) boots again.
		RunUntil(() => splashes == 3, splash);
		server.Start(port);
		RunUntil(() => ProfileManager.Instance.logInStatus == ProfileManager.LogInStatus.Ended, splash);
		Assert.Equal(1, flow.FlowStageCount("Boot"));
	}

	[Fact]
	public void LoadLevelShowsTheLoadingScreenUntilTheLevelScenesAreReady()
	{
		GameFlowController flow = MakeStartObject();
		new GameObject("LevelData").AddComponent<LevelData>();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		// The server's constants, without loading-screen art.
		MetaConstsManager.metaConsts = new MetaConsts { loadingScreens = new string[0] };
		LoadingScreen loading = null;
		bool finalised = false;
		EventManager.AddListener("OnLevelLoadFinalised", (obj, args) => finalised = true);

		Func<bool> ended = RunStage(flow, GameFlow.LoadLevel("BankJob"), "LoadLevel");
		RunUntil(ended, LevelScenes("BankJob", x => loading = x));
		SceneGroup bank = LevelData.Instance.GetSceneGroup("BankJob");
		Assert.True(bank.Loaded);
		Assert.Equal(new[] { "Level_Bank", "Level_Bank_Lighting" }, bank.sceneList);
		Assert.True(loading == null && !ReferenceEquals(loading, null));
		Assert.Equal(300, Shader.globalMaximumLOD);
		Assert.True(finalised);

		// The same level again: already loaded, nothing is loaded, and it is finalised again.
		finalised = false;
		ended = RunStage(flow, GameFlow.LoadLevel("BankJob"), "LoadLevel");
		PlayerLoop.RunFrame(Frame);
		Assert.True(ended());
		Assert.True(finalised);
		Assert.False(MonoSingleton<LoadingScreen>.ValidInstance(true));
	}

	[Fact]
	public void LevelStageWaitsWhileTheLevelRunsThenUnloadsIt()
	{
		GameFlowController flow = MakeStartObject();
		new GameObject("LevelData").AddComponent<LevelData>();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		// The level's controller, as LevelFlowTests makes it: it runs until the level exits.
		MetaConstsManager.metaConsts = new MetaConsts { loadingScreens = new string[0] };
		GameFlowController.LevelToLoad = null;
		GameObject level = new GameObject("Level");
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		GameFlowController.LevelToLoad = "BankJob";

		Func<bool> ended = RunStage(flow, GameFlow.RunLevel(true), "MainGame");
		SceneGroup bank = LevelData.Instance.GetSceneGroup("BankJob");
		RunUntil(() => bank.Loaded && !MonoSingleton<LoadingScreen>.ValidInstance(true), LevelScenes("BankJob", x => { }));
		for (int i = 0; i < 30; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
		Assert.False(ended());
		Assert.True(bank.Loaded);
		// No ad is ever available: the stage stops asking once the level has loaded.
		Assert.Null(ZALVATIAAdManager.OnInterstitialAvailable);

		LevelController.SetComplete();
		RunUntil(ended);
		Assert.False(bank.Loaded);
		Assert.Equal(1, flow.FlowStageCount("MainGame"));
	}

	[Fact]
	public void ShellBootsAgainWhenARestartIsForcedDuringTheFrontend()
	{
		StartServer();
		GameFlowController flow = MakeStartObject();
		PlayedTheFirstMission();
		new GameObject("Global Scenes", typeof(SceneGroup)).GetComponent<SceneGroup>().CreateSceneList(new[] { "GlobalUI" });
		new GameObject("LevelData").AddComponent<LevelData>();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		Action frontEndScenes = LevelScenes("FrontEnd", x => { });
		int splashes = 0;
		GameObject frontEnd = null;
		flow.StartCoroutine(GameFlow.GameShell());
		RunUntil(() => flow.FlowStageCount("Boot") == 2 && MonoSingleton<SplashScreen>.ValidInstance(true), () =>
		{
			if (Application.loadedLevelName == "SplashScreen" && !MonoSingleton<SplashScreen>.ValidInstance(true))
			{
				MakeSplashScreen();
				splashes++;
			}
			if (flow.FlowStageCount("FrontEnd") == 1 && ReferenceEquals(frontEnd, null))
			{
				// The frontend scene's root, in place as its group loads (the engine's load makes nothing),
				// with the menu awake but not started: its own boot is the menu's to test.
				GameObject menu = new GameObject("MenuController");
				menu.SetActive(false);
				menu.AddComponent<MenuController>().enabled = false;
				frontEnd = new GameObject("FrontEnd");
				menu.transform.parent = frontEnd.transform;
				menu.SetActive(true);
				// A server error's restart while the frontend loads, as ServerErrorHandler sets it.
				GameFlowController.ForceRestart = true;
			}
			if (flow.FlowStageCount("Boot") == 1)
			{
				frontEndScenes();
			}
		});
		// The frontend left without its menu, unloaded, and the shell booted again from the splash.
		Assert.Equal(1, flow.FlowStageCount("FrontEnd"));
		Assert.Equal(0, flow.FlowStageCount("MainGame"));
		Assert.False(LevelData.Instance.GetSceneGroup("FrontEnd").Loaded);
		Assert.True(frontEnd == null);
		Assert.Equal(2, splashes);
		Assert.False(GameFlowController.ForceRestart);
	}


	[Fact]
	public void ANewPlayerPlaysTheFirstPlayMissionFirstThenComesToTheFrontend()
	{
		StartServer();
		GameFlowController flow = MakeStartObject();
		new GameObject("Global Scenes", typeof(SceneGroup)).GetComponent<SceneGroup>().CreateSceneList(new[] { "GlobalUI" });
		new GameObject("LevelData").AddComponent<LevelData>();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		Action bankScenes = LevelScenes("BankJob", x => { });
		GameObject level = null;
		flow.StartCoroutine(GameFlow.GameShell());
		RunUntil(() => flow.FlowStageCount("FrontEnd") == 1, () =>
		{
			if (Application.loadedLevelName == "SplashScreen" && !MonoSingleton<SplashScreen>.ValidInstance(true))
			{
				MakeSplashScreen();
			}
			// The level's controller, its own loading left out (its art is not here): it runs until the level has loaded.
			if (flow.FlowStageCount("MainGame") == 1 && level == null)
			{
				level = new GameObject("Level", typeof(LevelController));
				level.GetComponent<LevelController>().enabled = false;
			}
			if (LevelData.Instance.GetSceneGroup("BankJob").Loaded && !MonoSingleton<LoadingScreen>.ValidInstance(true))
			{
				LevelController.SetComplete();
			}
			bankScenes();
		});
		Assert.Equal(1, flow.FlowStageCount("MainGame"));
		Assert.Equal("mission01", MissionManager.ActiveMissionInstance.missionUID);
		Assert.True(MissionManager.ActiveMissionInstance.IsTutorialMission());
		Assert.Contains("T0:1", server.Players[(string)ProfileManager.Instance.GetUID()].ClientData);
	}

	[Fact]
	public void FrontendLoadsRunsTheMenuAndIsUnloadedWhenTheMenuIsLeft()
	{
		GameFlowController flow = MakeStartObject();
		new GameObject("LevelData").AddComponent<LevelData>();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		MetaConstsManager.metaConsts = new MetaConsts { loadingScreens = new string[0] };
		// The frontend scene's root with the menu, in place as its group loads (the engine's load makes nothing).
		GameObject frontEnd = new GameObject("FrontEnd");
		GameObject menu = new GameObject("MenuController");
		menu.transform.parent = frontEnd.transform;
		menu.AddComponent<MenuController>();
		bool bootStopped = false;
		Action frontEndScenes = LevelScenes("FrontEnd", x => { });

		Func<bool> ended = RunStage(flow, GameFlow.RunFrontend(), "FrontEnd");
		RunUntil(() => MenuController.MenuRunning && LevelData.Instance.GetSceneGroup("FrontEnd").Loaded && !MonoSingleton<LoadingScreen>.ValidInstance(true), () =>
		{
			// The menu starts in boot; its loading needs the server and the menu screens' scenes, so it
			// is dropped with the menu's coroutine proxy, and its end (OnSceneReady) is played by LevelScenes.
			if (!bootStopped && MenuController.GetMode() == MenuController.MenuModes.boot)
			{
				UnityEngine.Object.DestroyImmediate(MenuController.Instance.GetCoroutineManager().gameObject);
				bootStopped = true;
			}
			frontEndScenes();
		});
		Assert.True(menu.activeSelf);
		// The menu came up in its boot mode, which picks the first screen itself (no initial mode set here).
		Assert.Equal(MenuController.MenuModes.boot, MenuController.GetMode());
		Assert.Equal(1000, Shader.globalMaximumLOD);
		for (int i = 0; i < 10; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
		Assert.False(ended());

		// The menu is left (as its exit mode does when a job starts): the frontend unloads.
		MenuController.Activate(false);
		RunUntil(ended);
		Assert.False(LevelData.Instance.GetSceneGroup("FrontEnd").Loaded);
		Assert.True(frontEnd == null);
	}
}
