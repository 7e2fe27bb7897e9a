using UnityEngine;
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using static ZALVATIA.Utils;
using Fabric;
using Debug = UnityEngine.Debug;

public class GameFlow
{
	private static DebugTimeSpan stageTimer = null;

	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		return MonoSingleton<GameFlowController>.Instance.StartCoroutine(routine);
	}

	private static void StartStageTimer(string stageName)
	{
		stageTimer = new DebugTimeSpan("[TIMER] "+stageName+" ");
	}

	private static void LogStageTimer()
	{
	}

	//At the ShellScreen, download new assets for improvements like 
	//an updated version of the app or cross-platform changes
	//After downloading, enter the boot process to see that files are downloaded
	public static IEnumerator GameShell()
	{
		//initialize ObbDownloader
		yield return StartCoroutine(DownloadObb_Async());

		int bootCount = 0;
		while(true)
		{
			StartStageTimer("PreBoot");
			PurchaseManager.ProcessReceipts = false;
			MonoSingleton<GameFlowController>.Instance.OnGameShellRestart();

			MonoSingletonAuto<MissionManager>.Instance.PreBoot();
			LogStageTimer();
			yield return MonoSingleton<GameFlowController>.Instance.StartFlowStage(Boot(), "Boot");
			MonoSingletonAuto<MissionManager>.Instance.OnBoot();

			while (true)
			{
				yield return MonoSingleton<GameFlowController>.Instance.StartFlowStage(RunFrontend(), "FrontEnd");
				if (GameFlowController.ForceRestart) { break; }

				yield return MonoSingleton<GameFlowController>.Instance.StartFlowStage(RunLevel(true), "MainGame");
				if (GameFlowController.ForceRestart) { break; }
			}

			MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerProfileChanging();
			++bootCount;
		}
	}

	// go through all the stuff where we take control of the game flow
	public static IEnumerator Boot()
	{
		float bootWaitThreshold = 30.0f;

		//Unload the current scenes before booting
		StartStageTimer("BootUnload");
		MenuController.UnloadScenes(true);
		LogStageTimer();

		while (true)
		{
			StartStageTimer("PreSplash");
			MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(AnalyticsDataManager.gamePoints_Boot);

			EventManager.BroadcastEvent("OnBeginBootFlow");
			MenuController.OnBeginBootFlow();
			GameFlowController.ForceRestart = false;
			GameFlowController.InitInactivityTimeOut();
			bootWaitThreshold = 30.0f;

			TransitionManager.ForceStopTransition();
			while (MonoSingleton<SplashScreen>.ValidInstance(false))
			{
				yield return Core.WaitForEndOfFrame;
			}

			yield return StartCoroutine(SceneHelper.LoadSceneAdditive("SplashScreen"));			
			LogStageTimer();

			while (!MonoSingleton<SplashScreen>.Instance.FaderComplete())
			{
				yield return null;
			}

			StartStageTimer("LoadGlobalScenes");
			MonoSingleton<SplashScreen>.Instance.SetProgressBarStage(SplashScreen.ProgressStage.serverData);
			MonoSingleton<GameFlowController>.Instance.bootCamera.gameObject.SetActive(false);
			StartCoroutine(GlobalSceneData.LoadGlobalScenes());
			while (!GlobalSceneData.GlobalScenesReady)
			{
				yield return Core.WaitForEndOfFrame;
			}

			GameFlowController.OnBeginLoadServerData();

			MonoSingletonAuto<ProfileManager>.Instance.ForceRestart();
			ServerErrorHandler.RegisterServerRetryHandler();

			Coroutine logIn = StartCoroutine(MonoSingletonAuto<ProfileManager>.Instance.WaitForInit());
			LogStageTimer();

			StartStageTimer("WaitForProfile");
			while ((MonoSingletonAuto<ProfileManager>.Instance.logInStatus == ProfileManager.LogInStatus.InProgress) ||
			       (MonoSingletonAuto<ProfileManager>.Instance.logInStatus == ProfileManager.LogInStatus.Complete) ||
			       (MonoSingletonAuto<ProfileManager>.Instance.logInStatus == ProfileManager.LogInStatus.NotStarted))
			{
				if (GameFlowController.ForceRestart) { break; }
				GameFlowController.UpdateServerBootTime();
				yield return Core.WaitForEndOfFrame;

				if(GameFlowController.ServerBootTime >= bootWaitThreshold)
				{
					bootWaitThreshold += 10.0f;
				}
			}

			if (MonoSingletonAuto<ProfileManager>.Instance.logInStatus == ProfileManager.LogInStatus.UserCancel)
			{
				Application.Quit();
				yield break;
			}
			else if (GameFlowController.ForceRestart)
			{
				// restarted from the server-error dialog: the log-in waits no more for the request it gave up
				MonoSingleton<GameFlowController>.Instance.StopCoroutine(logIn);
				SceneHelper.UnloadScene("SplashScreen");
				yield return Core.WaitForEndOfFrame;
			}
			else if (MonoSingletonAuto<ProfileManager>.Instance.logInStatus != ProfileManager.LogInStatus.Ended)
			{
				while (!SplashScreen.FinalStage)
				{
					yield return Core.WaitForEndOfFrame;
				}

				yield return Core.WaitForEndOfFrame;
				yield return StartCoroutine(ShowBootError());

				SceneHelper.UnloadScene("SplashScreen");
				yield return Core.WaitForEndOfFrame;
			}
			else
			{
				LogStageTimer();
				StartStageTimer("PostBootAwake");

				MonoSingletonAuto<DeviceSettings>.Instance.ApplyTweakSheetProperties();
				MonoSingletonAuto<AssetManager>.Instance.SetLoadPolicy(MetaConstsManager.metaConsts.loadPolicy_Android);
				MenuController.SpinnerVisDelay = MetaConstsManager.metaConsts.uiSpinnerVisDelay;
				LogStageTimer();

				StartStageTimer("SplashWait");
				while (!SplashScreen.FinalStage)
				{
					yield return Core.WaitForEndOfFrame;
				}

				yield return StartCoroutine(ServerMaintainanceCheck());

				while(MonoSingleton<SplashScreen>.Instance.ProgressBarBusy())
				{
					yield return Core.WaitForEndOfFrame;
				}

				MonoSingleton<SplashScreen>.Instance.ShowProgressBar(false);
				LogStageTimer();

				StartStageTimer("UpdateContent");
				yield return StartCoroutine(UpdateContent());
				LogStageTimer();

				bool requestComplete = false;
				bool requestError = false;

				StartStageTimer("LoadCommonComponents");
				yield return StartCoroutine(MonoSingleton<GameFlowController>.Instance.LoadCommonComponents());
				LogStageTimer();

				StartStageTimer("ProfileValidate");
				yield return StartCoroutine(MonoSingletonAuto<CharacterManager>.Instance.ValidateCards_Async());
				// there may be a need to integrate this with the ProfileManager authentication
				MonoSingletonAuto<PVPManager>.Instance.ValidateOnBoot( (bool error) => {
					requestComplete = true;
					requestError = error;
				});

				while(!requestComplete)
				{
					yield return null;
				}
				if(requestError)
				{
					ServerErrorHandler.ProcessServerError();
					while(!GameFlowController.ForceRestart)
					{
						yield return null;
					}
					yield return StartCoroutine(UnloadSplashScreen());
				}
				else
				{
					LogStageTimer();
					StartStageTimer("InitAdvertisingAndOffers");

					EventManager.BroadcastEvent("OnBootResourcesLoaded");
	
					#if !UNITY_IOS

					// initialize adjust
					MonoSingletonAuto<ZALVATIAAdjustManager>.Instance.Init();

					//// initialize OneSignal (push notifications)
					MonoSingletonAuto<ZALVATIAGameThrive>.Instance.Init();

					//// initialize advertising solution
					InitAdvertising();
					HockeyAppAndroid.playerID = MonoSingletonAuto<ProfileManager>.Instance.InviteID().ToString();

					#endif

					MonoSingletonAuto<OfferManager>.Instance.InitOffers();

					// integrate social platform solutions
					ZALVATIAFacebookManager.Init();
					ZALVATIATwitterManager.Init();
					ZALVATIAGameThrive.SendTag("InviteID", MonoSingletonAuto<ProfileManager>.Instance.InviteID().ToString());
					FlurryAnalytics.Instance().SetUserId(MonoSingletonAuto<ProfileManager>.Instance.InviteID());

					MonoSingletonAuto<PurchaseManager>.Instance.StartReceiptQueues();
					LogStageTimer();

					// the most important thing is to globalPost in order to get values 
					// from the server into the game before playing
					StartStageTimer("GlobalPostAndSync");
					requestComplete = false;
					MonoSingletonAuto<ProfileManager>.Instance.RequestGlobalPost( (bool error) => {
						requestComplete = true;
						requestError = error;
					} );

					while(!requestComplete)
					{
						yield return null;
					}

					if(requestError)
					{
						// globalPost error is acknowledged before going to game.
						ServerErrorHandler.ProcessServerError();
						while(!GameFlowController.ForceRestart)
						{
							yield return null;
						}
						yield return StartCoroutine(UnloadSplashScreen());
					}
					else
					{
						LogStageTimer();
						StartStageTimer("MopNProp");

						//Initially done to snyc loot table data into constant rewards.
						MonoSingletonAuto<ConstantRewardManager>.Instance.SyncRewards();

						//Unload Splashscreen
						yield return StartCoroutine(UnloadSplashScreen());

						requestComplete = false;
						StartCoroutine(MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerProfileChanged_Async( (bool error) => {
							requestComplete = true;
							requestError = error;
						}));

						while(!requestComplete)
						{
							yield return null;
						}

						DebugGlobal.PropDebugTweaks();

						LogStageTimer();

						StartStageTimer("WaitGlobalScenes");
						while(!GlobalSceneData.GlobalScenesReady)
						{
							yield return Core.WaitForEndOfFrame;
						}
						LogStageTimer();

						yield return MonoSingleton<GameFlowController>.Instance.StartFlowStage(PlayTutorial(), "PlayTutorial");
						if (GameFlowController.ForceRestart) { continue; }
						
						// out of boot, continue
						break;
					}
				}
			}
		}

		for (int i = 0; i < 2; ++i)
		{
			yield return Core.WaitForEndOfFrame;
		}
	}

	private static IEnumerator UnloadSplashScreen()
	{
		MonoSingleton<SplashScreen>.Instance.Hide();
		for (int i = 0; i < 4; ++i)
		{
			yield return Core.WaitForEndOfFrame;
		}
		SceneHelper.UnloadScene("SplashScreen");
	}

	private static IEnumerator PlayTutorial()
	{
		yield return StartCoroutine(MonoSingletonAuto<TutorialEventManager>.Instance.ReadStatus_Async());

		string tutorialEvent = "firstPlay";
		TutorialEventManager.TutorialData tutorialData = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive(tutorialEvent);
		if(tutorialData == null) { yield break; }

		string missionUID = tutorialData.data[0];
		bool responseComplete = false;
		bool responseError = false;

		// need the HUDGroups to prepare the hud.
		// minor workaround for now. A better longterm solution can be to prepare the HUD
		// but hide it until the time is right for its use.
		HUDManager.instance.CreateHUDGroup("FrontEnd");
		HUDManager.instance.CreateHUDGroup("InGameCommon");
		HUDManager.instance.CreateHUDGroup("InGameSpecific");

		MonoSingletonAuto<ProfileManager>.Instance.RequestStagesData(missionUID, (bool error) => {
			responseComplete = true;
			responseError = error;
		});
		while(!responseComplete) { yield return null; }
		GameFlowController.ForceRestart = responseError;
		if(responseError) { yield break; }

		responseComplete = false;
		MonoSingletonAuto<MissionManager>.Instance.RequestEnterMission(missionUID, 0, (bool error) => {
			responseComplete = true;
			responseError = error;
		});
		while(!responseComplete) { yield return null; }
		GameFlowController.ForceRestart = responseError;
		if(responseError) { yield break; }

		responseComplete = false;
		MonoSingletonAuto<MissionManager>.Instance.RequestProceedMission(missionUID, 0, false, 0, (bool error) => {
			responseComplete = true;
			responseError = error;
		});
		while(!responseComplete) { yield return null; }
		GameFlowController.ForceRestart = responseError;
		if(responseError) { yield break; }

		yield return MonoSingleton<GameFlowController>.Instance.StartFlowStage(RunLevel(false), "MainGame");
		if(!GameFlowController.ForceRestart)
		{
			yield return MonoSingleton<GameFlowController>.Instance.StartCoroutine(MonoSingletonAuto<TutorialEventManager>.Instance.Consume_Async(tutorialEvent));
		}
	}

	//Show an error dialog with boot failure and then perform an app exit
	private static IEnumerator ShowBootError()
	{
		GameFlowController.ForceRestart = false;
		ServerErrorHandler.ProcessServerError();

		while(!GameFlowController.ForceRestart)
		{
			yield return Core.WaitForEndOfFrame;
		}
	}

	private static IEnumerator ServerMaintainanceCheck()
	{
		MetaConnectData connectData = MonoSingletonAuto<ProfileManager>.Instance.ServerConnectData;
		if(!connectData.ScheduleDown) { yield break; }

		string dlgTitle = TextManager.Msg("SRVERR_TITLE_PendingMaintainance");
		string dlgBody = TextManager.Msg("SRVERR_BODY_PendingMaintainance");
		string dlgButton = TextManager.Msg("SRVERR_BTN_PendingMaintainance");

		DateTime currentTime = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
		DateTime downStartTime = connectData.DownDateTime.LocalTime();
		TimeSpan deltaTime = downStartTime - currentTime;
		DateTime upTime = connectData.UpDateTime.LocalTime();

		dlgBody = dlgBody.Replace("<TimeTillDown>", ((int)deltaTime.TotalMinutes).ToString());
		dlgBody = dlgBody.Replace("<UpTime>", upTime.ToString());

		bool dialogActive = true;
		NativeDialog.MessageBox1("serverError", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, (string id) => {
			dialogActive = false;
		});

		while(dialogActive)
		{
			yield return null;
		}
	}

	//Main menu area
	public static IEnumerator RunFrontend()
	{
		Stopwatch loadTimer = new Stopwatch();
		string levelName = "FrontEnd";
		loadTimer.Start();
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(AnalyticsDataManager.gamePoints_LoadingUI);

		yield return StartCoroutine(LoadLevel(levelName));

		if(!GameFlowController.ForceRestart)
		{
			MenuController.Activate(true);

			//Menu Setup is now done within the flow that determines MenuMode.
			if(MenuController.GetMode() == MenuController.MenuModes.noMode)
			{
				MenuController.SetFrontendInitialMode();
			}

			while(MenuController.MenuRunning)
			{
				yield return Core.WaitForEndOfFrame;
			}
		}

		//Make sure any boot related spinners resolve before moving to the gameplay level
		while(MonoSingleton<MenuController>.Instance.ResourceBusy())
		{
			yield return Core.WaitForEndOfFrame;
		}

		yield return StartCoroutine(UnloadLevel(levelName));
	}

	public static IEnumerator LoadLevel(string levelName)
	{
		// Raise the loading priority while loading in the game scene
		ThreadPriority originalPriority = Application.backgroundLoadingPriority;
		Application.backgroundLoadingPriority = ThreadPriority.High;

		bool sceneReady = false;
		SceneGroup scenes = MonoSingleton<LevelData>.Instance.GetSceneGroup(levelName);
		
		//Make sure we are not trying to load the same scene again.
		if (!scenes.Loaded)
		{
			ZALVATIARemoteLog.Log("Load Level : "+levelName);
			
			// add listener to know when the scene is ready for the transition out
			ZALVATIA.EventSet.EventDelegate del = (arg1, arg2) => { sceneReady = true; };
			EventManager.AddListener("OnSceneReady", del);

			yield return StartCoroutine(LoadingScreen.Load(levelName));

			// To start loading LoadingScreen since LevelLoading scenes are precached/loaded before this point
			TransitionManager.ForceStopTransition();
			yield return Core.WaitForEndOfFrame;	// delay to load scenes
			yield return Core.WaitForEndOfFrame;	// delay to combine scene loading with loading screen
			yield return StartCoroutine(MonoSingleton<LoadingScreen>.Instance.RunTitleAnimation());

			scenes.LoadAsync();

			while(!scenes.Loaded)
			{
				yield return Core.WaitForEndOfFrame;
			}

			// wait for ready flag
			while(!sceneReady)
			{
				yield return Core.WaitForEndOfFrame;
			}

			// remove listener to avoid having it added in memory
			EventManager.RemoveListener("OnSceneReady", del);

			if(levelName == "FrontEnd")
			{
				RenderSettings.fogDensity = 0.0f;
				RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f);

				//Unlock the shader LOD for frontend
				MonoSingletonAuto<ShaderManager>.Instance.SetGlobalMaximumLOD(1000);
				HUDManager.instance.Disable3DHUDCamera();
			}
			else
			{
				//Lock the shader LOD.
				MonoSingletonAuto<ShaderManager>.Instance.SetGlobalMaximumLOD(300);
				HUDManager.instance.Enable3DHUDCamera();
			}

			MonoSingletonAuto<ShaderManager>.Instance.WarmupAllShaders();
			LoadingScreen.Unload();
			yield return StartCoroutine(Core.UnloadUnusedAssets());
		}

		// Return the loading priority back to what is was.
		Application.backgroundLoadingPriority = originalPriority;

		EventManager.BroadcastEvent("OnLevelLoadFinalised", MonoSingleton<LevelController>.Instance);
	}

	public static IEnumerator UnloadLevel(string levelName)
	{
		SceneGroup scenes = MonoSingleton<LevelData>.Instance.GetSceneGroup(levelName);
		if(scenes != null)
		{
			scenes.Unload(true);
		}
		yield return Core.WaitForEndOfFrame;
		yield return StartCoroutine(Core.UnloadUnusedAssets());
	}

	//Play through a Level (such as a battle)
	public static IEnumerator RunLevel(bool canShowAds)
	{
		bool adAvailable = false;
		string adZone = MetaConstsManager.metaConsts.fuseZone_exitLevel;
		// start interstital asset caching while the loading screen might be up for a moment for it to be
		// instantly available for ad showing after level is played out.
		// must be showing an asset before game ends also in order to track it for the rollout.
		if(canShowAds)
		{
			ZALVATIAAdManager.OnInterstitialAvailable = (available) => {
				adAvailable = available;
				MonoSingletonAuto<AnalyticsDataManager>.Instance.InterstitalAdOpportunity();
				
				if(available)
				{
					MonoSingletonAuto<AnalyticsDataManager>.Instance.InterstitalAdAvailable();
				}
			};
			MonoSingletonAuto<ZALVATIAAdManager>.Instance.IsInterstitialAvailable(adZone);
		}
		
		string currentLevel = GameFlowController.LevelToLoad;
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(AnalyticsDataManager.gamePoints_LoadingGame);

		yield return StartCoroutine(LoadLevel(currentLevel));

		ZALVATIAAdManager.OnInterstitialAvailable = null;

		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(AnalyticsDataManager.gamePoints_PlayGame);
		while(LevelController.LevelRunning)
		{
			yield return null;
		}

		if(adAvailable)
		{
			MonoSingletonAuto<ZALVATIAAdManager>.Instance.CacheInterstitialAd(adZone);
		}
		
		yield return StartCoroutine(UnloadLevel(currentLevel));

		//Dialog after level ends (display before loading the frontend so the dialog
		//is positioned relative to the level and not the frontend)
		if(adAvailable)
		{
			bool adFinished = false;
			bool adClicked = false;
			ZALVATIAAdManager.OnInterstitialFinished = () => { adFinished = true; };
			ZALVATIAAdManager.OnInterstitialClicked = () => { adClicked = true; };
			MonoSingletonAuto<ZALVATIAAdManager>.Instance.ShowInterstitialAd(adZone);
			while(!adFinished) { yield return null; }
			ZALVATIAAdManager.OnInterstitialFinished = null;
			MonoSingletonAuto<AnalyticsDataManager>.Instance.InterstitalAdViewed();
			if(adClicked)
            {
				MonoSingletonAuto<AnalyticsDataManager>.Instance.InterstitalAdClicked();
            }
		}
	}

	private static IEnumerator UpdateContent()
	{
		bool done = false;
		AssetManager.ContentUpdateResult result = AssetManager.ContentUpdateResult.successComplete;
		MonoSingletonAuto<AssetManager>.Instance.InstallPackageFilesToLocalStorage( (x) => {
			if(x == AssetManager.ContentUpdateResult.successStartingInstall)
			{
				MonoSingleton<SplashScreen>.Instance.SetProgressBarStage(SplashScreen.ProgressStage.contentUpdate);
			}
			else
			{
				done = true;
				result = x;
			}
		});

		while(!done)
		{
			yield return null;
		}

		if( result >= AssetManager.ContentUpdateResult.failLimitedPackageMode )
		{
			done = false;

			// install messing, stop the app!
			NativeDialog.MessageBox1("AssetError", TextManager.Msg("ERR_Title_InstallError"), TextManager.Msg("ERR_Body_InstallError"),
			                         NativeDialog.IconType.Alert, TextManager.Msg("ERR_Btn_InstallError"), (x) => { done = true; });
			
			while(!done)
			{
				yield return null;
			}
			
			Application.Quit();
		}

	}

	private static IEnumerator DownloadObb_Async()
	{
		DownloadObb.CheckDownload ();
	
		while (!DownloadObb.IsDownloadComplete()) 
		{
			yield return new WaitForSeconds (0.5f);
		}

		yield break;
	}

	private static void InitAdvertising()
	{
		// set vid ad network to override
		ZALVATIAAdNetworks provider = ZALVATIAAdNetworks.AdColony;

		MetaExperiment exp = MetaExperimentManager.GetExperimentValue("videoAdNetwork");
		if(exp != null)
		{
			try
			{
				provider = (ZALVATIAAdNetworks)Enum.Parse(typeof(ZALVATIAAdNetworks), exp.Value);
			}catch
			{}
		}

		string tweakAds = BuildTweaks.GetValue("ads");
		if(!String.IsNullOrEmpty(tweakAds))
		{
			provider = (ZALVATIAAdNetworks)Enum.Parse(typeof(ZALVATIAAdNetworks), tweakAds);
		}

		AnalyticsDataManager.videoAdProvider = provider.ToString();
		AnalyticsDataManager.videoAdProviderRaw = (int)provider;

		//Force
		provider = ZALVATIAAdNetworks.Fuseboxx;

		// chartboost currently requires awake line by line separately so can remove this when others
		// need not be called during awake...
		if(provider == ZALVATIAAdNetworks.ChartBoost)
		{
			MonoSingleton<GameFlowController>.Instance.AwakeChartboost();
		}

		MonoSingletonAuto<ZALVATIAAdManager>.Instance.Initialize(provider, MonoSingletonAuto<ProfileManager>.Instance.InviteID().ToString());
		AnalyticsDataManager.interstitialAdProvider = "Fuse"; //Not currently an option
	}
}
