/*
 * Drives the menu screens through a ManagedMenuModeController: each MenuModes value is bound to a
 * MenuMode type in RegisterLogicModes at Start, and SetMode asks that controller to change mode,
 * then broadcasts OnMenuModeChanged and reports the mode to analytics. TransitionToMode also
 * records each entry in modeStack, so TransitionToPreviousMode can walk back. A separate stack of
 * back-button delegates gets the Android back key before the top-strip dialog does. Each frame,
 * Update polls the back key, updates the mode controller, the connectivity fader, the delayed
 * spinner and the inactivity timeout, and LateUpdate resets that timeout after any mode change. A
 * coroutine hides the menu, can free atlases, plays a video ad and then restores everything.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// Static members reach the instance through MonoSingleton&lt;MenuController&gt;.Instance. Apart
/// from the few that check ValidInstance first, they assume the instance exists.
/// </summary>
public sealed class MenuController : ResourceController<MenuController>
{
	/// <summary>
	/// Values are cast to and from int when passed to menuModeController, so the numeric order
	/// matters: boot is 0, and Start enters it with SetLogicMode(0). Some values, such as
	/// objectives and LEGACY_jobList, have no MenuMode registered in RegisterLogicModes.
	/// </summary>
	public enum MenuModes
	{
		boot = 0,
		mainMenu,
		weapon,
		attributes,
		attributesExternal,
		cardCollection,
		character,
		chat,
		cartel,
		cartelConfig,
		cartelUtils,
		cartelView,
		gacha,
		incomeMilestones,
		invite,
		LEGACY_jobList,
		jobListV2,
		language,
		legal,
		objectives,
		options,
		optionsGameSettings,
		optionsHelpAndSupport,
		optionsSocial,
		profile,
		profileExternal,
		propertyDetails,
		propertyList,
		jobs,
		jobCards,
		rewards,
		tutorialPage,
		levelUpAnimation,
		weaponUpAnimation,
		exit,
		debug,
		noMode,
		cinema,
		pvpBattleLog,
		pvpAssignDefenders,
		pvpUpgradeDefences,
		weaponExternal,
		leaderboards,
		dailyLogin,
		// Used by MenuLogicMode, MenuMode_Exit, MenuMode_JobCards and ManagedMenuModeController
		// (LOADING is the mode held while scenes load); no MenuMode is registered for them.
		intro,
		panicMode,
		missionRewards,
		LOADING,
		// The mode that starting a job goes to (the job cards' Play sets exit).
		gameScene = exit,
	}

	/// <summary>
	/// Handler that Update calls when the Android back button is pressed. Only the most recently
	/// pushed handler runs.
	/// </summary>
	public delegate void BackButtonDelegate();

	public GUISkin uiSkin;

	public bool debugTestRestoreResources = false;
	public bool debugTestArmoredCarMission = false;
	public bool debugTestContentDialog = false;
	public bool debugTestDailyLogin = false;

	/// <summary>
	/// Holds the current mode and the registered mode objects. CurrentMode is an int that this
	/// class casts to MenuModes.
	/// </summary>
	private ManagedMenuModeController menuModeController = new ManagedMenuModeController();

	private UIHelper uiHelper = new UIHelper();
	public UIHelper UIHelper
	{
		get { return uiHelper; }
	}

	/// <summary>
	/// Navigation history filled by TransitionToMode. The last entry is the current screen and the
	/// one before it is where back leads. Entering mainMenu clears the list, so the history
	/// restarts at the main menu.
	/// </summary>
	private List<MenuModeData> modeStack = new List<MenuModeData>();

	/// <summary>
	/// Set by Activate together with the GameObject's active state and read through MenuRunning.
	/// </summary>
	private bool menuRunning = true;
	public static bool MenuRunning
	{
		get
		{
			return MonoSingleton<MenuController>.Instance.menuRunning;
		}
	}

	private string uiMusicEventName = string.Empty;

	// The scene to show when not playing on devices.
	public MenuModes debugInitialMenuMode = MenuModes.mainMenu;
	public MenuModes debugShowMenuMode = MenuModes.mainMenu;

	/// <summary>
	/// Each of these four asset accessors forwards to the MenuControllerAssets singleton and
	/// returns null when ValidInstance(true) fails, so callers must handle null.
	/// </summary>
	public UIPrefabContainer uiPrefabs
	{
		get
		{
			if (MonoSingleton<MenuControllerAssets>.ValidInstance(true))
			{
				return MonoSingleton<MenuControllerAssets>.Instance.uiPrefabs;
			}

			return null;
		}
	}
	public UIAtlases uiAtlases
	{
		get
		{
			if (MonoSingleton<MenuControllerAssets>.ValidInstance(true))
			{
				return MonoSingleton<MenuControllerAssets>.Instance.uiAtlases;
			}

			return null;
		}
	}

	public UIFontContainer uiFonts
	{
		get
		{
			if (MonoSingleton<MenuControllerAssets>.ValidInstance(true))
			{
				return MonoSingleton<MenuControllerAssets>.Instance.uiFonts;
			}

			return null;
		}
	}

	public UIMaterialContainer uiMaterials
	{
		get
		{
			if (MonoSingleton<MenuControllerAssets>.ValidInstance(true))
			{
				return MonoSingleton<MenuControllerAssets>.Instance.uiMaterials;
			}

			return null;
		}
	}

	public bool CrewCarouselActive { get; set; }

	// This is used to prevent multi-tap on the Mission Start button during the pre-mission server communication
	public bool MissionStartInProgress { get; set; }

	// Used to indicate that the job cards UI is enabled when relevant
	public bool JobCardsUIEnabled { get; set; }

	/// <summary>
	/// A List used as a stack. Push appends, Pop removes the first equal entry wherever it sits,
	/// and Update only ever calls the last entry.
	/// </summary>
	private List<BackButtonDelegate> backButtonDelegateStack = new List<BackButtonDelegate>();

	/// Update the back button on android to send a message backButtonDelegate,
	/// instead of the old HardwareBackButton solution
	public void PushBackButtonDelegate(BackButtonDelegate del)
	{
		// The same delegate may be pushed more than once, and each push needs its own pop.
		backButtonDelegateStack.Add(del);
	}

	public void PopBackButtonDelegate(BackButtonDelegate del)
	{
		// List.Remove drops the first equal delegate, not necessarily the top one. Popping a
		// delegate that is absent does nothing.
		backButtonDelegateStack.Remove(del);
	}

	private void Awake()
	{
		base.Awake();

		// The job cards UI starts enabled. Other code can switch it off through the property.
		JobCardsUIEnabled = true;
	}

	private void Start()
	{
		// Modes must be registered before SetLogicMode(0), which starts the controller in boot.
		RegisterLogicModes();

		menuModeController.SetLogicMode((int)MenuModes.boot);
	}
	
	/// <summary>
	/// Filled by ReleaseAtlases(true) and consumed by RestoreAtlases. releasedAtlases is cleared
	/// after a restore.
	/// </summary>
	private List<UIAtlas> releasedAtlases = new List<UIAtlas>();
	private List<UIRoot> releasedRoots = new List<UIRoot>();

	/// <summary>
	/// A negative value means no spinner is pending. A positive value counts down in Update and
	/// shows the spinner when it reaches zero, so a wait that ends before the delay never shows it.
	/// </summary>
	private float spinnerTimer = -1.0f;
	/// <summary>
	/// Delay in seconds that ShowSpinner uses when it is given a negative delay.
	/// </summary>
	public static float SpinnerVisDelay = 2.0f;

	private void Update()
	{
		// Android back button can be test each frame, irrespective of menu mode.
		if (MenuMode_Helpers.TestForAndroidBackButton())
		{
			// The newest pushed delegate handles the press. With none pushed, the top-strip dialog
			// handles it.
			if (backButtonDelegateStack.Count > 0)
			{
				backButtonDelegateStack[backButtonDelegateStack.Count - 1]();
			}
			else
			{
				ModalTopStripDialog.HandleAndroidBackButton();
			}
		}

		// Recorded before UpdateController runs, so LateUpdate can tell whether the mode changed
		// during this frame.
		frameStartMenuMode = (MenuModes)menuModeController.CurrentMode;

		menuModeController.UpdateController();
		UpdateConnectivity();

		// Example: with the default 2 s delay at 30 fps, about 60 frames each subtract 1/30 before
		// the timer reaches zero. The timer is then set back to -1, so the indicator (centred at
		// 0.5, 0.5) and the wait dialog start only once.
		if (spinnerTimer >= 0.0f)
		{
			spinnerTimer -= Time.deltaTime;
			if (spinnerTimer <= 0.0f)
			{
				spinnerTimer = -1.0f;
				ActivityIndicatorView.StartActivityIndicator(0.5f, 0.5f);
				UIHelper.SetWaitDialogBoxVisibility(true);
			}
		}

		/// Check to see if the inactivity time out happened
		int timeOut = MetaConstsManager.metaConsts.inactivityTimeOutSeconds;
		GameFlowController.InactivityTimeOutResult inactivityTimeOutResult = GameFlowController.TestInactivityTimeOut(timeOut);
		// Any result other than noRestart counts as a timeout. notifyRestart shows the inactivity
		// prompt, and any other timeout result restarts silently.
		bool timeOutFlag = !(inactivityTimeOutResult == GameFlowController.InactivityTimeOutResult.noRestart);

		// There's inactivity, but don't do anything if there's an active server error
		if (timeOutFlag && MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() == ServerDataManager.ServerErrorType.None)
		{
			// The check runs only when no server error is set, so an existing error is never
			// overwritten. Resetting the counter and setting TimeOut keeps this block from firing
			// again on the following frames.
			GameFlowController.ResetInactivityTimeOut();
			MonoSingletonAuto<ServerDataManager>.Instance.SetServerError(ServerDataManager.ServerErrorType.TimeOut, string.Empty);

			if (inactivityTimeOutResult == GameFlowController.InactivityTimeOutResult.notifyRestart)
			{
				ServerErrorHandler.ShowCustomPrompt("DLG_TITLE_Inactivity", "DLG_BODY_Inactivity", "DLG_BTN_Inactivity");
			}
			else
			{
				ServerErrorHandler.SilentRestart();
			}
		}
	}
	private void LateUpdate()
	{
		menuModeController.LateUpdateController();

		// Any mode change during the frame, whether from UpdateController or another caller,
		// counts as activity.
		if ((int)frameStartMenuMode != menuModeController.CurrentMode)
		{
			// Reset the inactivity counter if we just switched modes
			GameFlowController.ResetInactivityTimeOut();
		} 
	}

	public void Shutdown ()
	{
		// Forwards to the mode controller and does nothing else here.
		menuModeController.Shutdown ();
	}

	public override void OnDestroy()
	{
		// Releases the mode controller before calling the base OnDestroy.
		menuModeController.Release();

		base.OnDestroy();
	}

	public static void OnBeginBootFlow()
	{
		ModalTopStripDialog.OnBeginBootFlow();
	}
		
	public void ShowSpinner(bool makeVisible, float visibilityDelaySecs = -1.0f)
	{
		// A negative delay, which is the default, means SpinnerVisDelay is used.
		if (visibilityDelaySecs < 0.0f)
		{
			visibilityDelaySecs = MenuController.SpinnerVisDelay;
		}

		if (makeVisible)
		{
			// Showing only starts a countdown if none is pending, so repeated calls do not push
			// the spinner further out.
			if (spinnerTimer < 0.0f) 
			{
				spinnerTimer = visibilityDelaySecs;
			}
		}
		else
		{
			// Hiding cancels any pending countdown and stops both the indicator and the wait
			// dialog at once.
			spinnerTimer = -1.0f;
			ActivityIndicatorView.StopActivityIndicator ();
			UIHelper.SetWaitDialogBoxVisibility (false);
		}
	}

	public static MenuModes GetMode()
	{
		// Returns -1 cast to MenuModes, which matches no named value, when ValidInstance(false)
		// fails. Callers can therefore ask before the controller exists.
		if (!MonoSingleton<MenuController>.ValidInstance(false))
		{
			return ((MenuModes)(-1));
		}

		return (MenuModes)MonoSingleton<MenuController>.Instance.menuModeController.CurrentMode;
	}

	public static MenuModes GetJobListMode()
	{
		// Always returns jobListV2 and never LEGACY_jobList.
		return MenuModes.jobListV2;
	}

	private MenuModes frameStartMenuMode;
	public static void SetMode(MenuModes mode)
	{
		// SetMode does not touch modeStack; only TransitionToMode and the stack helpers below do.
		GameFlowController.ResetInactivityTimeOut();

		MenuModes oldMode = (MenuModes)MonoSingleton<MenuController>.Instance.menuModeController.CurrentMode;
		// Asking for the current mode resets that mode instead of changing it, and no broadcast is
		// sent.
		if (oldMode == mode)
		{
			MonoSingleton<MenuController>.Instance.menuModeController.ResetLogicMode();
		}
		else if (MonoSingleton<MenuController>.Instance.menuModeController.ChangeLogicMode((int)mode))
		{
			BroadcastModeChange((int)mode, (int)oldMode);
			MonoSingletonAuto<AnalyticsDataManager>.Instance.SetUIGamePoint(mode);
		}
	}

	/// Special SetMode() wrapper to handle the case where we're leaving a mission in progress. 
	public static void SetFrontendInitialMode()
	{
		// The default is mainMenu. Only a missionComplete exit of an active mission awards
		// achievements and may choose the rewards screen instead.
		MenuModes mode = MenuModes.mainMenu;

		if (MissionManager.ActiveMissionInstance != null)
		{
			switch (MonoSingletonAuto<MissionManager>.Instance.ExitReason)
			{
			case LevelController.LevelExitReason.missionComplete:
				// The mission ids are compared as literal strings. Each match unlocks one
				// achievement.
				if (MissionManager.ActiveMissionInstance.missionUID == "7F578339")
				{
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementCompleteJob10");
				}

				if (MissionManager.ActiveMissionInstance.missionUID == "03705C76")
				{
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementCompleteJob20");
				}

				if (MissionManager.ActiveMissionInstance.missionUID == "3398998A")
				{
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementCompleteJob30");
				}

				// The difficulty checks are independent string comparisons, so at most one of them
				// can match a given mission.
				if (MissionManager.ActiveMissionInstance.missionDifficulty == "Medium")
				{
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementCompleteAMediumDifficultyMission");
				}

				if (MissionManager.ActiveMissionInstance.missionDifficulty == "Hard")
				{
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementCompleteAHardDifficultyMission");
				}

				if (MissionManager.ActiveMissionInstance.missionDifficulty == "Extreme")
				{
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementCompleteAnExtremeDifficultyMission");
				}

				// Only PvP missions with an opponent id count. The three calls differ only in the
				// achievement name and the last argument (10, 100, 1000).
				if (MissionManager.ActiveMissionInstance.isPVPMission && MissionManager.ActiveMissionInstance.pvpOpponentID != (MetaID)null)
				{
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IncrementAchievement("achievementDefeat10BasesInPvp", 1, 10);
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IncrementAchievement("achievementDefeat100BasesInPvp", 1, 100);
					MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IncrementAchievement("achievementDefeat1000BasesInPvp", 1, 1000);
				}

				// Pending reward cards take the place of the main menu.
				if (MenuMode_Rewards.GetHasRewardCardsToShow())
				{
					mode = MenuModes.rewards;
				}
				break;
			}
		}

		// If a tutorial is launched for this mode instead, SetMode is skipped entirely.
		if (UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(mode))
		{
			return;
		}

		SetMode(mode);
	}

	private static void BroadcastModeChange(int _newMode, int _oldMode)
	{
		// Listeners to OnMenuModeChanged receive the old and new modes, with this instance as the
		// sender.
		MenuModeChangedEventArgs evtArgs = new MenuModeChangedEventArgs();
		evtArgs.OldMode = (MenuModes)_oldMode;
		evtArgs.NewMode = (MenuModes)_newMode;

		EventManager.BroadcastEvent("OnMenuModeChanged", MonoSingleton<MenuController>.Instance, evtArgs);
	}

	/// <summary>
	/// Unlike SetMode, this always broadcasts and reports analytics, even when the mode is
	/// unchanged. It does not reset the inactivity counter.
	/// </summary>
	public static void ForceSetMode(MenuModes mode)
	{
		MenuModes oldMode = (MenuModes)MonoSingleton<MenuController>.Instance.menuModeController.CurrentMode;
		MonoSingleton<MenuController>.Instance.menuModeController.ForceLogicMode((int)mode);

		BroadcastModeChange((int)mode, (int)oldMode);
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetUIGamePoint(mode);
	}

	public static void TransitionToMode(MenuModes mode)
	{
		// The shorter overloads fill the missing arguments with null and 0, and all of them end in
		// the four-argument form.
		TransitionToMode(mode, null, 0, 0);
	}

	public static void TransitionToMode(MenuModes mode, MetaID userMetaID)
	{
		TransitionToMode(mode, userMetaID, 0, 0);
	}

	public static void TransitionToMode(MenuModes mode, MetaID userMetaID, int userInt1)
	{
		TransitionToMode(mode, userMetaID, userInt1, 0);
	}

	/// <summary>
	/// Pushes an entry with the mode and its arguments so that TransitionToPreviousMode can rebuild
	/// the screen. mainMenu instead clears the history and is not pushed. Example: main, then
	/// cartel, then chat leaves [cartel, chat].
	/// </summary>
	public static void TransitionToMode(MenuModes mode, MetaID userMetaID, int userInt1, int userInt2)
	{
		if (mode == MenuModes.mainMenu)
		{
			MonoSingleton<MenuController>.Instance.modeStack.Clear();
		}
		else
		{		
			MenuModeData currModeData = new MenuModeData();
			currModeData.mode = mode;
			currModeData.userMetaID = userMetaID;
			currModeData.userInt1 = userInt1;
			currModeData.userInt2 = userInt2;
			MonoSingleton<MenuController>.Instance.modeStack.Add(currModeData);
		}

		SetMode(mode);
	}

	public static void ResetModeStack()
	{
		// After this, GetPreviousMode returns mainMenu and back goes to the main menu.
		MonoSingleton<MenuController>.Instance.modeStack.Clear();
	}

	/// <summary>
	/// The last entry is the current screen, so index Count-2 is the one before it. With zero or
	/// one entry the result is mainMenu. For [cartel, chat] it returns cartel.
	/// </summary>
	public static MenuModes GetPreviousMode()
	{
		if (MonoSingleton<MenuController>.Instance.modeStack.Count > 1)
		{
			return MonoSingleton<MenuController>.Instance.modeStack[MonoSingleton<MenuController>.Instance.modeStack.Count - 2].mode;
		}

		return MenuModes.mainMenu;
	}

	/// <summary>
	/// Searches the whole stack, including the current entry, for any entry with that mode.
	/// </summary>
	public static bool GetHasPreviousMode(MenuModes modeToFind)
	{
		MenuModeData foundMode = MonoSingleton<MenuController>.Instance.modeStack.Find(delegate(MenuModeData x)
		{
			return x.mode == modeToFind;
		});

		return foundMode != null;
	}

	/// <summary>
	/// Pushes a copy of the top entry. Only mode and userMetaID are copied, not userInt1 and
	/// userInt2. Nothing happens on an empty stack.
	/// </summary>
	public static void DuplicateCurrentMode()
	{
		if (MonoSingleton<MenuController>.Instance.modeStack.Count > 0)
		{
			MenuModeData currModeData = MonoSingleton<MenuController>.Instance.modeStack[MonoSingleton<MenuController>.Instance.modeStack.Count - 1];
			MenuModeData duplicateModeData = new MenuModeData();
			duplicateModeData.mode = currModeData.mode;
			duplicateModeData.userMetaID = currModeData.userMetaID;
			MonoSingleton<MenuController>.Instance.modeStack.Add(duplicateModeData);
		}
	}

	/// <summary>
	/// Drops the last entry, which is the current screen. Nothing happens on an empty stack.
	/// </summary>
	public static void RemovePreviousMode()
	{
		if (MonoSingleton<MenuController>.Instance.modeStack.Count > 0)
		{
			MonoSingleton<MenuController>.Instance.modeStack.RemoveAt(MonoSingleton<MenuController>.Instance.modeStack.Count - 1);
		}
	}

	public static void TransitionToPreviousMode()
	{
		if (MonoSingleton<MenuController>.Instance.modeStack.Count > 1)
		{
			// Drops the entry for the screen being left, so the previous screen is now on top.
			MonoSingleton<MenuController>.Instance.modeStack.RemoveAt(MonoSingleton<MenuController>.Instance.modeStack.Count - 1);

			MenuModeData previousModeData = MonoSingleton<MenuController>.Instance.modeStack.Pop(MonoSingleton<MenuController>.Instance.modeStack.Count - 1);
			// Any entry with the same mode and userMetaID, and everything after it, is cut off.
			// Going back to a screen therefore does not leave a loop in the history, and the
			// default case pushes the screen again through TransitionToMode.
			int matchingMode = MonoSingleton<MenuController>.Instance.modeStack.FindIndex(delegate(MenuModeData x)
			{
				return x.mode == previousModeData.mode && x.userMetaID == previousModeData.userMetaID;
			});
			if (matchingMode >= 0)
			{
				MonoSingleton<MenuController>.Instance.modeStack.RemoveRange(matchingMode, MonoSingleton<MenuController>.Instance.modeStack.Count - matchingMode);
			}

			// These modes are rebuilt through their own entry points from the stored arguments.
			// profileExternal is the only one given userInt1 and userInt2, and the default path
			// passes just the mode and userMetaID.
			switch (previousModeData.mode)
			{
			case MenuModes.cartel:
				MenuMode_Cartel.ShowWithCartel(previousModeData.userMetaID);
				break;
			case MenuModes.cartelView:
				MenuMode_CartelView.ShowWithCartel(previousModeData.userMetaID);
				break;
			case MenuModes.chat:
				MenuMode_Chat.Show();
				break;
			case MenuModes.profileExternal:
				MenuMode_ProfileExternal.ShowProfileForPlayer(previousModeData.userMetaID, previousModeData.userInt1, previousModeData.userInt2);
				break;
			default:
				TransitionToMode(previousModeData.mode, previousModeData.userMetaID);
				break;
			}
		}
		else
		{
			// With one entry or none there is nowhere to go back to, so the main menu is shown,
			// which also clears the stack.
			TransitionToMode(MenuModes.mainMenu);
		}
	}

	public static void ForceRestart()
	{
		// Without an instance nothing happens. Otherwise Fabric playback is stopped and the global
		// restart flag is set before switching to exit.
		if (MonoSingleton<MenuController>.ValidInstance(false))
		{
			if (Fabric.FabricManager.Instance != null)
			{
				Fabric.FabricManager.Instance.Stop(0.2f);
			}
			GameFlowController.ForceRestart = true;
			MenuController.SetMode(MenuModes.exit);
		}
	}

	public static void PanicExit()
	{
		if (MonoSingleton<MenuController>.ValidInstance(false))
		{
			// IsPanicExit reports this flag until ClearPanicExit is called.
			MonoSingleton<MenuController>.Instance.panicExit = true;
			MenuController.SetMode(MenuModes.exit);
		}
	}	

	private bool panicExit = false;
	public bool IsPanicExit()
	{
		return panicExit;
	}

	public void ClearPanicExit()
	{
		panicExit = false;
	}

	private bool waitingForTransitionExit = false;
	private bool exiting = false;

	[NonSerialized]
	public UIElementContainer uiCommonElements;

	/// <summary>
	/// Cached by MainUICamera on first use.
	/// </summary>
	private Camera uiCamera;

	public static void Activate(bool active)
	{
		// Deactivating the GameObject stops Unity from calling Update and LateUpdate. Mode
		// updates, back-button polling, connectivity and timeout checks all halt while it is
		// inactive.
		MonoSingleton<MenuController>.Instance.gameObject.SetActive(active);	
		MonoSingleton<MenuController>.Instance.menuRunning = active;
	}

	private void RegisterLogicModes()
	{
		// Binds each enum value to its mode type. A value not listed here has no MenuMode behind
		// it, and RawLogicMode cannot return one for it.
		menuModeController.AddManagedMode<MenuMode_Boot>(MenuModes.boot);
		menuModeController.AddManagedMode<MenuMode_Exit>(MenuModes.exit);
		menuModeController.AddManagedMode<MenuMode_MainMenu>(MenuModes.mainMenu);
		menuModeController.AddManagedMode<MenuMode_WeaponNew>(MenuModes.weapon);
		menuModeController.AddManagedMode<MenuMode_CharacterNew>(MenuModes.character);
		menuModeController.AddManagedMode<MenuMode_Cartel>(MenuModes.cartel);
		menuModeController.AddManagedMode<MenuMode_Jobs>(MenuModes.jobs);
		menuModeController.AddManagedMode<MenuMode_JobCards>(MenuModes.jobCards);
		menuModeController.AddManagedMode<MenuMode_NoMode>(MenuModes.noMode);
		menuModeController.AddManagedMode<MenuMode_Rewards>(MenuModes.rewards);
		menuModeController.AddManagedMode<MenuMode_LevelUpAnimation>(MenuModes.levelUpAnimation);
		menuModeController.AddManagedMode<MenuMode_WeaponUpAnimation>(MenuModes.weaponUpAnimation);		
		menuModeController.AddManagedMode<MenuMode_CardCollection>(MenuModes.cardCollection);
		menuModeController.AddManagedMode<MenuMode_Profile>(MenuModes.profile);
		menuModeController.AddManagedMode<MenuMode_Attributes>(MenuModes.attributes);
		menuModeController.AddManagedMode<MenuMode_CartelUtils>(MenuModes.cartelUtils);
		menuModeController.AddManagedMode<MenuMode_Gacha>(MenuModes.gacha);
		menuModeController.AddManagedMode<MenuMode_CartelConfig>(MenuModes.cartelConfig);
		menuModeController.AddManagedMode<MenuMode_JobList_v2>(MenuModes.jobListV2);
		menuModeController.AddManagedMode<MenuMode_Chat>(MenuModes.chat);
		menuModeController.AddManagedMode<MenuMode_Options>(MenuModes.options);
		menuModeController.AddManagedMode<MenuMode_Language>(MenuModes.language);
		menuModeController.AddManagedMode<MenuMode_Legal>(MenuModes.legal);
		menuModeController.AddManagedMode<MenuMode_CartelView>(MenuModes.cartelView);
		menuModeController.AddManagedMode<MenuMode_ProfileExternal>(MenuModes.profileExternal);
		menuModeController.AddManagedMode<MenuMode_TutorialPage>(MenuModes.tutorialPage);
		menuModeController.AddManagedMode<MenuMode_AttributesExternal>(MenuModes.attributesExternal);
		menuModeController.AddManagedMode<MenuMode_Invite>(MenuModes.invite);
		menuModeController.AddManagedMode<MenuMode_PropertyDetails>(MenuModes.propertyDetails);
		menuModeController.AddManagedMode<MenuMode_PropertyList>(MenuModes.propertyList);
		menuModeController.AddManagedMode<MenuMode_Options_GameSettings>(MenuModes.optionsGameSettings);
		menuModeController.AddManagedMode<MenuMode_Options_HelpAndSupport>(MenuModes.optionsHelpAndSupport);
		menuModeController.AddManagedMode<MenuMode_Options_Social>(MenuModes.optionsSocial);
		menuModeController.AddManagedMode<MenuMode_Cinema>(MenuModes.cinema);
		menuModeController.AddManagedMode<MenuMode_PVPBattleLog>(MenuModes.pvpBattleLog);
		menuModeController.AddManagedMode<MenuMode_PVPAssignDefenders>(MenuModes.pvpAssignDefenders);
		menuModeController.AddManagedMode<MenuMode_PVPUpgradeDefences>(MenuModes.pvpUpgradeDefences);
		menuModeController.AddManagedMode<MenuMode_WeaponExternal>(MenuModes.weaponExternal);
		menuModeController.AddManagedMode<MenuMode_Leaderboards>(MenuModes.leaderboards);
		menuModeController.AddManagedMode<MenuMode_DailyLogin>(MenuModes.dailyLogin);
		menuModeController.AddManagedMode<MenuMode_DebugMenu>(MenuModes.debug);

		/// These modes can be activated from any other
		menuModeController.RegisterModeWithController(MenuModes.boot);
		menuModeController.RegisterModeWithController(MenuModes.noMode);
		menuModeController.RegisterModeWithController(MenuModes.debug);
		menuModeController.RegisterModeWithController(MenuModes.exit);

		// Each of the seven groups is given the full list of seven, itself included, as its
		// compatible groups.
		List<string> allModeGroups = new List<string>{ "Main", "Options", "PVP", "Profile", "Cartel", "Misc", "Dialogs"};
		menuModeController.SetModeGroupCompatibility("Main", allModeGroups);
		menuModeController.SetModeGroupCompatibility("Options", allModeGroups);
		menuModeController.SetModeGroupCompatibility("PVP", allModeGroups);
		menuModeController.SetModeGroupCompatibility("Profile", allModeGroups);
		menuModeController.SetModeGroupCompatibility("Cartel", allModeGroups);
		menuModeController.SetModeGroupCompatibility("Misc", allModeGroups);
		menuModeController.SetModeGroupCompatibility("Dialogs", allModeGroups);
	}

	public void AwakeScenePrefabLinks()
	{
		Dictionary<string,GameObject> rootNodes = MonoSingleton<MenuControllerScenes>.Instance.RootNodeMap();
		foreach (GameObject node in rootNodes.Values)
		{
			// The true argument includes inactive children. Awake is called on each link directly
			// because Unity does not run Awake on inactive objects.
			ZALVATIA.PrefabLink[] links = node.GetComponentsInChildren<ZALVATIA.PrefabLink>(true);
			foreach (ZALVATIA.PrefabLink link in links)
			{
				link.Awake();
			}
		}
	}

	public void OnWillSaveScene()
	{
		// Whenever this runs before a save, debugInitialMenuMode is set back to mainMenu.
		debugInitialMenuMode = MenuModes.mainMenu;
	}

	public MenuMode RawLogicMode(MenuModes mode)
	{
		// The as casts return null when the stored mode object is not of the requested type.
		return (menuModeController.RawLogicMode((int)mode) as MenuMode);
	}

	public T RawLogicMode<T>() where T : MenuMode
	{
		return (menuModeController.RawLogicMode(typeof(T)) as T);
	}

	public static GameObject GetSceneRootNode(string name)
	{
		return MonoSingleton<MenuControllerScenes>.Instance.SceneRootNode(name);
	}

	public static void ForceUIRootUpdate(string name)
	{
		GameObject rootNode = GetSceneRootNode(name);
		if (rootNode != null)
		{
			// Only direct children of the scene root are checked for a UIRoot. A missing scene is
			// ignored.
			for (int i = 0; i < rootNode.transform.childCount; ++i)
			{
				Transform child = rootNode.transform.GetChild(i);
				UIRoot root = child.GetComponent<UIRoot>();
				if (root)
				{
					root.ForceUpdate();
				}
			}
		}
	}

	// Legacy - currently returns the same UI Camera for all Scenes
	public static Camera GetSceneCamera(string name)
	{
		return MainUICamera();	
	}

	public static Camera MainUICamera()
	{
		// Looks up "Main UI Camera" under the controller's parent once and caches it. Unity's null
		// check is also true for a destroyed camera, which triggers a new search. The controller
		// must have a parent transform.
		if (MonoSingleton<MenuController>.Instance.uiCamera == null)
		{
			MonoSingleton<MenuController>.Instance.uiCamera = Helper.FindInChildren<Camera>(MonoSingleton<MenuController>.Instance.gameObject.transform.parent.gameObject, "Main UI Camera");
		}

		return MonoSingleton<MenuController>.Instance.uiCamera;
	}

	public static void EnableSceneUIRoots(bool state)
	{
		foreach (GameObject rootNode in MonoSingleton<MenuControllerScenes>.Instance.RootNodeMap().Values)
		{
			// Applies EnableSceneUIRoot to every root node known to MenuControllerScenes.
			EnableSceneUIRoot(rootNode, state);
		}
	}

	public static void EnableSceneUIRoot(string name, bool state)
	{
		GameObject rootNode = GetSceneRootNode(name);
		// An unknown name yields a null root, which the overload below ignores.
		EnableSceneUIRoot(rootNode, state);
	}

	public static void EnableSceneUIRoot(GameObject gameObj, bool state)
	{
		if (gameObj != null)
		{	
			// First activates or deactivates each child that carries a UIRoot, then sets the
			// active state of every child GameObject. A null object does nothing.
			List<GameObject> nodeChildren = Helper.FetchChildList(gameObj.transform);
			foreach (GameObject childObj in nodeChildren)
			{
				UIRoot root = childObj.GetComponent<UIRoot>();
				if (root == null)
				{
					continue;
				}

				if (state)
				{
					root.Activate();
				}
				else
				{
					root.Deactivate();
				}
			}

			Helper.SetChildrenActive(gameObj.transform, state);
		}
	}

	public static void SetUIRootCameras()
	{
		Dictionary<string,GameObject>.KeyCollection keys = MonoSingleton<MenuControllerScenes>.Instance.RootNodeMap().Keys;
		foreach (string key in keys)
		{
			// Gives every direct-child UIRoot of every scene root the main UI camera, because
			// GetSceneCamera ignores the name.
			SetUIRootCamera(key);
		}
	}

	public static void SetUIRootCamera(string name)
	{
		GameObject rootNode = GetSceneRootNode(name);

		if (rootNode != null)
		{
			for (int i = 0; i < rootNode.transform.childCount; ++i)
			{
				Transform child = rootNode.transform.GetChild(i);
				UIRoot root = child.GetComponent<UIRoot>();
				if (root)
				{
					root.CameraUI = GetSceneCamera(name);
				}
			}
		}
	}
		
	public static void DisableAllCameras()
	{
		foreach (KeyValuePair<string, Camera> cameraObj in MonoSingleton<MenuControllerScenes>.Instance.RootCameraMap())
		{
			// Only the camera components are disabled; their GameObjects stay active. Null entries
			// are skipped.
			if (cameraObj.Value != null)
			{
				cameraObj.Value.enabled = false;
			}
		}
	}

	public static void EnableSkyboxCamera(bool state = true)
	{
		// Searches again on every call and toggles the whole GameObject. The SkyboxCamera must
		// exist, or the dereference fails.
		Camera skyboxCamera = Helper.FindInChildren<Camera>(MonoSingleton<MenuController>.Instance.gameObject.transform.parent.gameObject, "SkyboxCamera");
		skyboxCamera.gameObject.SetActive(state);
	}

	public static Camera GetMap3DCamera()
	{
		Camera map3DTilesCamera = Helper.FindInChildren<Camera>(MonoSingleton<MenuController>.Instance.gameObject.transform.parent.gameObject, "MapCameraUI3D");
		return map3DTilesCamera;
	}

	public static void SetMap3DCameraSortMode(TransparencySortMode mode)
	{
		Camera map3DTilesCamera = Helper.FindInChildren<Camera>(MonoSingleton<MenuController>.Instance.gameObject.transform.parent.gameObject, "MapCameraUI3D");
		map3DTilesCamera.transparencySortMode = mode;

		// GetChild(0) requires MapCameraUI3D to have at least one child. That child must carry a
		// Camera, which gets the same sort mode.
		Transform underlayTF = map3DTilesCamera.transform.GetChild(0);
		if (underlayTF != null)
		{
			Camera rpCamera = underlayTF.GetComponent<Camera>();
			rpCamera.transparencySortMode = mode;
		}
		
	}
	
	public static void EnableMapCamera(bool state = true)
	{
		// Toggles the map camera's GameObject and each of its children. The camera must exist
		// under the parent.
		Camera map3DTilesCamera = Helper.FindInChildren<Camera>(MonoSingleton<MenuController>.Instance.gameObject.transform.parent.gameObject, "MapCameraUI3D");
		map3DTilesCamera.gameObject.SetActive(state);

		List<GameObject> rpChildren = Helper.FetchChildList(map3DTilesCamera.transform);
		foreach (GameObject child in rpChildren)
		{
			if (child != null)
			{
				child.SetActive(state);
			}
		}
	}


	/// <summary>
	/// The transition grid and its timeline are found lazily by BindGenericTransition in the
	/// overlays scene.
	/// </summary>
	private UIGrid uiGridTransition;
	private ZALVATIA.TimelineController tcGenericTransition;
	private Action tcOnEnd;
	private void BindGenericTransition()
	{
		// The lookups retry while the timeline is null, so once both are found they stay cached.
		// If the overlays root or the grid is missing, both stay null and each call searches
		// again.
		if (tcGenericTransition == null)
		{
			GameObject transHostRootNode = GetSceneRootNode("MenuScene_Overlays");
			uiGridTransition = (transHostRootNode!=null) ? Helper.FindInChildren<UIGrid>(transHostRootNode, "Grid: Transition") : null;
			tcGenericTransition = (uiGridTransition!=null) ? Helper.FindInChildren<ZALVATIA.TimelineController>(uiGridTransition, "Timeline Controller") : null;
		}
	}
	public ZALVATIA.TimelineController GetGenericTransitionTimeline()
	{
		BindGenericTransition();
		return tcGenericTransition;
	}
	public void EnableGenericTransition(bool fadeTopStrip, bool fadeBottomStrip, int zIndex)
	{
		BindGenericTransition();
		if (uiGridTransition!=null)
		{
			uiGridTransition.Visibility = UIElement.VisibilityType.Visible;
			// RectOffset takes left, right, top and bottom. Fading a strip gives that edge a 0
			// margin so the transition covers it; otherwise the top keeps 100 and the bottom 154.
			// Example: fadeTopStrip true and fadeBottomStrip false gives (0, 0, 0, 154).
			uiGridTransition.Margin = new RectOffset(0, 0, fadeTopStrip?0:100, fadeBottomStrip?0:154);
			uiGridTransition.ZIndex = zIndex;
		}
	}
	public void DisableGenericTransition()
	{
		BindGenericTransition();
		if (uiGridTransition!=null)
		{
			// Hidden and moved to a low ZIndex until EnableGenericTransition sets visibility and
			// order again.
			uiGridTransition.Visibility = UIElement.VisibilityType.Hidden;
			uiGridTransition.ZIndex = -100;
		}
	}

	public bool GetUsesBottomStrip(MenuModes mode)
	{
		// During the selectHomeState tutorial, in its choose-character step, no mode shows the
		// bottom strip.
		if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("selectHomeState") && UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseCharacter)
		{
			return false;
		}

		switch (mode)
		{
		case MenuModes.mainMenu:
		case MenuModes.character:
		case MenuModes.cartel:
		case MenuModes.cartelUtils:
		case MenuModes.gacha:
		case MenuModes.invite:
		case MenuModes.jobListV2:
		case MenuModes.options:
		case MenuModes.profile:
		case MenuModes.leaderboards:
			return true;
		// cardCollection shows the strip only when no profileExternal entry is in modeStack, and
		// weapon only when no jobs entry is. Every mode not listed hides it.
		case MenuModes.cardCollection:
			return (modeStack.Exists(delegate(MenuModeData x) {
				return (x.mode == MenuModes.profileExternal);
			}) == false);
		case MenuModes.weapon:
			return (modeStack.Exists(delegate (MenuModeData x) {
				return (x.mode == MenuModes.jobs);
			}) == false);
		}

		return false;
	}

	public static void BindCommonUIElements()
	{	
		GameObject overlaysRootNode = GetSceneRootNode("MenuScene_Overlays");

		// Replaces the container with a new one and fills it by name from the overlays scene. This
		// must run before HideCommonUIElements, which dereferences every field.
		MonoSingleton<MenuController>.Instance.uiCommonElements = new UIElementContainer();

		// Overlay Root
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_commonDialog = Helper.FindInChildren<UIElement>(overlaysRootNode, "UIRoot:Dialog");
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_waitDialog = Helper.FindInChildren<UIElement>(overlaysRootNode, "UIRoot:Wait");
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_topStrip = Helper.FindInChildren<UIElement>(overlaysRootNode, "UIRoot:TopStrip");
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_bottomStrip = Helper.FindInChildren<UIElement>(overlaysRootNode, "UIRoot:BottomStrip");
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_tutorialDialog = Helper.FindInChildren<UIElement>(overlaysRootNode, "UIRoot:TutorialDialog");
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_toolTipDialog = Helper.FindInChildren<UIElement>(overlaysRootNode, "UIRoot:ToolTip");
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_faderImage = Helper.FindInChildren<UIElement>(overlaysRootNode, "Image:Fader");
	}
	public static void HideCommonUIElements()
	{
		
		// Hides the seven bound elements, then makes the UI:Overlays object active. The overlay
		// container stays on while its common parts are hidden.
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_commonDialog.gameObject.SetActive(false);
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_waitDialog.gameObject.SetActive(false);
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_topStrip.gameObject.SetActive(false);
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_bottomStrip.gameObject.SetActive(false);
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_tutorialDialog.gameObject.SetActive(false);
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_toolTipDialog.gameObject.SetActive(false);
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_faderImage.gameObject.SetActive(false);
		
		GameObject overlaysRootNode = GetSceneRootNode("MenuScene_Overlays");
		GameObject overlays = Helper.FindInChildren(overlaysRootNode, "UI:Overlays");
		overlays.SetActive(true);
		
	}

	public static string [] LogicModeMenuScenes(MenuModes logicMode)
	{
		// The scene lists come from the mode controller's registration for the mode.
		return (MonoSingleton<MenuController>.Instance.menuModeController.ScenesFromMode(logicMode));
	}

	public static string LogicModePrimaryMenuScene(MenuModes logicMode)
	{
		// Only the mode controller's answer is returned.
		return (MonoSingleton<MenuController>.Instance.menuModeController.PrimarySceneFromMode(logicMode));
	}

	public static string CurrentPrimaryMenuScene()
	{
		return LogicModePrimaryMenuScene(MenuController.GetMode());
	}

	public static MenuSceneRoot LogicModeMenuSceneRoot(MenuModes logicMode)
	{
		// Returns null when the primary scene root is missing or has no MenuSceneRoot component.
		string name = LogicModePrimaryMenuScene(logicMode);
		GameObject sceneRootNode = GetSceneRootNode(name);
		MenuSceneRoot root = (sceneRootNode != null) ? sceneRootNode.GetComponent<MenuSceneRoot>() : null;
		return root;
	}

	public static UIElement FindUIElement(string elementName)
	{
		// Returns the first match across scene roots in dictionary order. That order is not
		// defined, so with duplicate names this code does not fix which one wins.
		Dictionary<string,GameObject>.ValueCollection rootNodes = MonoSingleton<MenuControllerScenes>.Instance.RootNodeMap().Values;
		foreach (GameObject rootNode in rootNodes)
		{
			UIElement element = Helper.FindInChildren<UIElement>(rootNode, elementName);
			if (element != null)
			{
				return element;
			}
		}

		return null;
	}

	public static UIElement FindUIElement(string rootScene, string elementName)
	{
		// An unknown scene name returns null instead of throwing.
		if (MonoSingleton<MenuControllerScenes>.Instance.RootNodeMap().ContainsKey(rootScene))
		{
			GameObject rootNode = MonoSingleton<MenuControllerScenes>.Instance.RootNodeMap()[rootScene];
			UIElement element = Helper.FindInChildren<UIElement>(rootNode, elementName);

			return element;
		}

		return null;
	}

	public static UIElement FindUIElement(GameObject rootNode, string elementName)
	{
		UIElement element = Helper.FindInChildren<UIElement>(rootNode, elementName);
		return element;
	}

	public void ReleaseResources()
	{
		// Releases UI players, then destroys atlas materials only when the assets singleton is
		// present.
		MonoSingletonAuto<PlayerManager>.Instance.ReleaseUIPlayers();

		if (uiAtlases != null)
		{
			uiAtlases.DestroyAtlasMaterials();
		}
	}

	// *** Music Stuff
	public static void PlayUIMusic()
	{
		// Returns early if mission fail, mission complete, menu fade-in or menu music is already
		// active, so repeated calls do not restart the music.
		Fabric.EventManager fabricMgr = Fabric.EventManager.Instance;

		GameObject currAudioSource = null;
		GameObject nextAudioSource = null;

		// Don't start playing UI music again if already playing
		bool missionFailMusic = fabricMgr.IsEventActive("Music/Mission_Fail", null);
		bool missionCompleteMusic = fabricMgr.IsEventActive("Music/Mission_Complete", null);
		bool missionCompleteFadeIn = fabricMgr.IsEventActive("Music/Menu_FadeIn", null);
		bool uiMusicPlaying = fabricMgr.IsEventActive("Music/Menu", null);
		if (missionFailMusic || missionCompleteMusic || uiMusicPlaying || missionCompleteFadeIn)
		{
			return;
		}

		// After the boss completion track, that track is stopped and the fade-in variant plays
		// instead of Music/Menu. The frontend ambience is posted in both cases.
		if (fabricMgr.IsEventActive("Music/Mission_Complete_BOSS", null))
		{
			fabricMgr.PostEvent("Music/Mission_Complete_BOSS", Fabric.EventAction.StopSound);
			Fabric.EventManager.Instance.PostEvent("Music/Menu_FadeIn");
		}
		else
		{
			Fabric.EventManager.Instance.PostEvent("Music/Menu");
		}
		Fabric.EventManager.Instance.PostEvent("Amb/Frontend");
	}

	/// <summary>
	/// Parallel lists: scale i belongs to transform i. Both are cleared and rebuilt on every
	/// ShakeCamera call.
	/// </summary>
	private List<Transform> cameraShakeTransforms = new List<Transform>();
	private List<Vector3> cameraShakeScales = new List<Vector3>();
	public void ShakeCamera(string rangeName, CameraShake cameraShake)
	{
		// There must be a current MenuMode whose primary scene has a UIRoot, because both are
		// dereferenced without checks.
		MenuMode currentMode = menuModeController.RawLogicMode() as MenuMode;
		string scene = MenuController.LogicModePrimaryMenuScene((MenuController.MenuModes)currentMode.ModeID);

		cameraShakeTransforms.Clear();
		cameraShakeScales.Clear();

		UIRoot root = GetSceneRootNode(scene).GetComponentInChildren<UIRoot>();
		// The UIRoot is added with scale (256, -256, 256) and the skybox camera, if found, with
		// (-8, 8, 8). The current mode can then append its own pairs before CameraShake applies
		// them for rangeName.
		cameraShakeTransforms.Add(root.transform);
		cameraShakeScales.Add(new Vector3(256.0f, -256.0f, 256.0f));

		Camera skyboxCamera = Helper.FindInChildren<Camera>(this.gameObject.transform.parent.gameObject, "SkyboxCamera");
		if (skyboxCamera != null)
		{
			cameraShakeTransforms.Add(skyboxCamera.transform);
			cameraShakeScales.Add(new Vector3(-8.0f, 8.0f, 8.0f));
		}

		currentMode.CameraShakeTransforms(cameraShakeTransforms, cameraShakeScales);
		cameraShake.ApplyCameraShake(cameraShakeTransforms, cameraShakeScales, rangeName);
	}
	
	public MenuModes DebugMenuCallingMode { get; set; }

	public static void OnGUI_TestDebugMenu(MenuController.MenuModes callingMode)
	{
	}

	private float debugMenuTimer = 0.0f;
	private float debugMenuTimeThreshold = 4.0f;



	// ****************
	// * Connectivity *
	// ****************

	private bool connectivityErrorActive = false;
	/// <summary>
	/// connectivityErrorActive marks that the fader is up for lost connectivity.
	/// connectivityControlsDisabled records whether this class turned control events off itself, so
	/// it only turns them back on in that case.
	/// </summary>
	private bool connectivityControlsDisabled = false;

	private void UpdateConnectivity()
	{
		MenuModes currMode = (MenuModes)this.menuModeController.CurrentMode;
		// The boot, exit and noMode modes skip connectivity handling entirely.
		switch (currMode)
		{
		case MenuModes.boot:
		case MenuModes.exit:
		case MenuModes.noMode:
			break;
		default:
			if (!ServerErrorHandler.UpdateConnectivity())
			{
				// On the first failing frame the fader is shown once, and later failing frames
				// change nothing.
				if (!connectivityErrorActive)
				{
					connectivityErrorActive = true;

					this.UIHelper.ShowFader(200);

					// If control events were already off, they are left for whoever turned them
					// off.
					if (UIManager.ProcessControlEvents)
					{
						UIManager.ProcessControlEvents = false;
						connectivityControlsDisabled = true;
					}
				}
			} 
			else
			{
				// Recovery waits until the check passes and no connectivity error dialog is open.
				// It then undoes exactly what was done on failure.
				if (!ServerErrorHandler.ConnectivityErrorOpen())
				{
					if (connectivityErrorActive)
					{
						this.UIHelper.HideFader();
						
						if (connectivityControlsDisabled)
						{
							UIManager.ProcessControlEvents = true;
						}

						connectivityErrorActive = false;
						connectivityControlsDisabled = false;
					}
				}
			}
			break;
		}
	}

	
	// **********************
	// * Texture/Resources  *
	// **********************

	private void DumpResources()
	{
		// Atlases are released with restore tracking and all craft characters are released.
		// RestoreResources brings back only the atlases.
		ReleaseAtlases(true);
		MonoSingletonAuto<PlayerManager>.Instance.ReleaseAllCraftCharacters();
	}
	
	public void RestoreResources()
	{
		RestoreAtlases();
	}

	public void ReleaseAtlases(bool canRestore)
	{
		// FindObjectsOfTypeAll also returns inactive objects, so hidden screens are included.
		UIElement[] allElements = Resources.FindObjectsOfTypeAll<UIElement>();
		foreach (UIElement element in allElements)
		{
			IAtlas atlasElement = element as IAtlas;
			if (atlasElement != null)
			{
				Transform rootTF = element.transform.root;
				SceneRoot sceneRoot = rootTF.GetComponent<SceneRoot>();
				// Elements whose hierarchy root has no SceneRoot are left untouched.
				if (sceneRoot == null)
				{
					continue;
				}
				
				UIRoot parentRoot = null;
				// The walk starts at the parent, so a UIRoot on the element itself is not chosen.
				// The nearest ancestor UIRoot is recorded only when canRestore is set.
				for (Transform tf = element.transform.parent; tf != null; tf = tf.parent)
				{
					parentRoot = tf.GetComponent<UIRoot>();
					if (parentRoot != null)
						break;
				}
				
				atlasElement.ReleaseAtlasReferences();

				if (parentRoot != null && canRestore)
				{
					releasedRoots.AddUnique(parentRoot);
				}
			}
		}	
		
		// Every loaded UIAtlas has its material force-unloaded, including atlases used by elements
		// that were skipped above.
		UIAtlas[] allAtlases = Resources.FindObjectsOfTypeAll<UIAtlas>();
		foreach (var atlas in allAtlases)
		{
			if (canRestore)
			{
				releasedAtlases.Add(atlas);
			}	
			atlas.ForceUnloadMaterial();
		}
	}
	
	private void RestoreAtlases()
	{
		// Materials are reloaded first. Each recorded root is then invalidated and force-updated,
		// so its elements rebuild against the reloaded atlases.
		foreach (var atlas in releasedAtlases)
		{
			atlas.ForceLoadMaterial();
		}
		
		foreach (var root in releasedRoots)
		{
			root.InvalidateRecursive(UIElement.InvalidateFlags.All, true);
			root.ForceUpdate();
		}
		 
		releasedAtlases.Clear();
		releasedRoots.Clear();
	}

	// ****************
	// * Video Ad     *
	// ****************

	public void PlayUIAdMovie(GameObject[] currentRoots, Func<bool, bool> del)
	{
		// Returns at once. del receives whether the ad was shown only when the coroutine reaches
		// its end.
		StartCoroutine(PlayUIAdMovie_Async(currentRoots, del));
	}

	private IEnumerator PlayUIAdMovie_Async(GameObject[] currentRoots, Func<bool, bool> del)
	{
		// Set from the ad manager's static callbacks, which this sequence replaces and clears at
		// the end. Only one ad sequence can use them at a time.
		bool adStarted = false;
		bool adFinished = false;
		bool adShown = false;
		ZALVATIAAdManager.OnVideoStarted = delegate() {
				adStarted = true;
			};
		ZALVATIAAdManager.OnVideoFinished = delegate(bool shown) {
				adFinished = true;
				adShown = shown;
			};

		// Resources are dumped only if the flag for this device's memory model is set: the 512
		// flag for the small model, the 1Gb flag otherwise. Example: a small-model device with
		// only the 1Gb flag set gives false.
		bool dumpResources = false;
		if (MetaConstsManager.metaConsts.dumpResourcesVideoAd_1Gb || MetaConstsManager.metaConsts.dumpResourcesVideoAd_512)
		{
			if (MonoSingletonAuto<DeviceSettings>.Instance.UseSmallMemoryModel)
			{
				if (MetaConstsManager.metaConsts.dumpResourcesVideoAd_512)
				{
					dumpResources = true;
				}
			}
			else if(MetaConstsManager.metaConsts.dumpResourcesVideoAd_1Gb)
			{
				dumpResources = true;
			}
		}

		// Fades out and waits until the fade holds before the given roots are deactivated behind
		// it.
		TransitionManager.StartTransitionOutAndHold(TransitionManager.Type.fade);
		while (!TransitionManager.TransitionComplete())
		{
			yield return Core.WaitForEndOfFrame;
		}

		foreach (GameObject root in currentRoots)
		{
			root.SetActive(false);
		}

		// Let resource Atlases unload
		for (int i = 0; i < 6; ++i)
		{
			yield return Core.WaitForEndOfFrame;
		}

		// Pause sound and music
		Fabric.EventManager.Instance.PostEvent("Group_Music", Fabric.EventAction.PauseSound);
		Fabric.EventManager.Instance.PostEvent("Group_SfxALL", Fabric.EventAction.PauseSound);
		Fabric.EventManager.Instance.PostEvent("Group_MusicStabs", Fabric.EventAction.PauseSound);

		// The transition overlay is stopped before the ad is shown.
		TransitionManager.ForceStopTransition();

		if (dumpResources)
		{
			DumpResources();
		}

		// If ShowVideoAd returns false, the wait is skipped and adShown stays false, so del
		// receives false.
		if (MonoSingletonAuto<ZALVATIAAdManager>.Instance.ShowVideoAd())
		{
			yield return Core.WaitForEndOfFrame;
			while (!adFinished)
			{
				// This is a bit of a hack to prevent the game from doing something odd
				// if the video takes a while, e.g. 5minutes, between opening and closing.
				GameFlowController.ResetInactivityTimeOut();
				yield return Core.WaitForEndOfFrame;
			}
		}

		// Fades out again, so atlas reloading and root reactivation happen behind the fade.
		TransitionManager.StartTransitionOutAndHold(TransitionManager.Type.fade);
		while (!TransitionManager.TransitionComplete())
		{
			yield return Core.WaitForEndOfFrame;
		}
		debugTestRestoreResources = false;
		
		// The wait dialog stays up through the restore and the re-initialisation frames, then is
		// dismissed.
		UIHelper.ShowServerWaitDialog(0.0f);
		
		// Let Atlases load
		for (int i = 0; i < 6; ++i)
		{
			yield return Core.WaitForEndOfFrame;
		}
		
		// Atlases are restored only if they were dumped, and before the roots become active again.
		if (dumpResources)
		{
			RestoreResources();
		}
		
		foreach (GameObject root in currentRoots)
		{
			root.SetActive(true);
		}
		
		// Wait for things to re-initialize
		for (int i = 0; i < 6; ++i)
		{
			yield return Core.WaitForEndOfFrame;
		}
		
		UIHelper.DismissServerWaitDialog();
		
		TransitionManager.ForceStopTransition();
		Fabric.EventManager.Instance.PostEvent("Group_Music", Fabric.EventAction.UnpauseSound);
		Fabric.EventManager.Instance.PostEvent("Group_SfxALL", Fabric.EventAction.UnpauseSound);
		Fabric.EventManager.Instance.PostEvent("Group_MusicStabs", Fabric.EventAction.UnpauseSound);
		// The fade-in runs to completion before del is called.
		TransitionManager.StartTransitionIn(TransitionManager.Type.fade);
		while (!TransitionManager.TransitionComplete())
		{
			yield return Core.WaitForEndOfFrame;
		}

		if(del != null)
		{
			del(adShown);		
		}

		// Clearing the callbacks means later ad events no longer write into this finished
		// sequence.
		ZALVATIAAdManager.OnVideoStarted = null;
		ZALVATIAAdManager.OnVideoFinished = null;
	}

	public bool VideoAdAvailable()
	{
		// Small-memory devices need enableVideoAd_512 as well as enableVideoAd. When both allow
		// it, the ad manager decides.
		if (MonoSingletonAuto<DeviceSettings>.Instance.UseSmallMemoryModel && !MetaConstsManager.metaConsts.enableVideoAd_512)
		{
			return false;
		}

		if(!MetaConstsManager.metaConsts.enableVideoAd)
		{
			return false;
		}

		return MonoSingletonAuto<ZALVATIAAdManager>.Instance.IsVideoAvailable(); 
	}

	// **********************
	// * TestOffers()       *
	// **********************

	private void TestOfferDialog()
	{
	}

	/// Static method available to be used anywhere to unload the menu scenes, optionally destroying them.
	public static void UnloadScenes(bool destroy)
	{
		// With destroy, the menu scenes and the LevelData FrontEndScenes group, when present, are
		// both unloaded with true. Without it, only the menu scenes are unloaded, with false.
		if (destroy)
		{
			if (MonoSingleton<MenuControllerScenes>.ValidInstance(true))
			{
				MonoSingleton<MenuControllerScenes>.Instance.Unload(true);
			}
			if (MonoSingleton<LevelData>.ValidInstance(false))
			{
				SceneGroup frontendScenes = MonoSingleton<LevelData>.Instance.GetSceneGroup("FrontEndScenes");
				if (frontendScenes != null)
				{
					frontendScenes.Unload(true);
				}
			}
		}
		else
		{
			if (MonoSingleton<MenuControllerScenes>.ValidInstance(true))
			{
				MonoSingleton<MenuControllerScenes>.Instance.Unload(false);
			}
		}
	}

	public bool ProcessTransitionOut(int thisMode, int nextMode)
	{
		// Starts the scene-loading coroutine and returns false at once, without waiting for that
		// coroutine.
		StartCoroutine(menuModeController.LoadScenesAndChangeMode((MenuModes)thisMode, (MenuModes)nextMode));
		return false;
	}

	public IEnumerator LoadScenesAndModes(string groupID)
	{
		// Nested coroutine: a caller yielding on this resumes only after the mode controller
		// finishes LoadScenesAndModes for groupID.
		yield return StartCoroutine(menuModeController.LoadScenesAndModes(groupID));
	}
}
