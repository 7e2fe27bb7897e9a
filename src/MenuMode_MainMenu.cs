/*
 * Runs the main-menu map screen, from its scene setup and lifecycle to the frame-by-frame state of
 * the timed-offer and constant-reward widgets. Awake instantiates the 3D map and binds it into a
 * MapUI. Begin looks up the widgets, picks a map presentation from the setup and tutorial state,
 * and may open a shop nag or VIP dialog. Update and LateUpdate refresh the widgets and the PVP
 * profile each frame. Static helpers enumerate a mission's stages on the server before switching
 * to the jobs mode, and work out an attack summary from the PVP battle log against a last-viewed
 * time kept in player prefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed partial class MenuMode_MainMenu : MenuMode
{
	public static readonly string modeScene = "MenuScene_MainMenu";

	private static readonly TimeSpan timeSpanVFXDelay = new TimeSpan(0, 0, 1);
	private static readonly int specialStateCinema = -1;
	private static readonly int specialStatePVPEnemyStart = -2;
	private static readonly int specialStatePVPEnemyEnd = -6;
	private static readonly int specialStatePrintFactory = -7;
	private static readonly int specialStateCanadaStart = -8;
	private static readonly int specialStateCanadaNonPremiumStart = -14;
	private static readonly int specialStateCanadaEnd = -15;
	private static readonly string modelNameArmouredCar = "MET_ArmouredCar";
	private static readonly string modelNameSafe = "MET_Safe";
	private static readonly string modelNameCanadaBuilding = "MET_CanadaTower_02";
	private static readonly string modelNameCanadaPremiumBuilding = "MET_CanadaTower_01";
	private static readonly string modelNamePrintFactory = "MET_PrintFactory_01";

	/// <summary>
	/// Player-prefs key whose value is a DateTime.ToBinary() result written as a decimal string by
	/// DoneShowPVPBattleLog and read back by GetPVPBattleLogState.
	/// </summary>
	private static readonly string prefKeyBattleLogLastViewed = "UI_PVP_BattleLog_LastViewed";

	private MapUI mapUI;
	private GameObject mapUIGo;

	private Transform mapUIEffectAttach;

	private XUIButton activeOfferButton = new XUIButton();
	private UIGrid activeOfferGrid;
	private UITextBlock activeOfferText;
	private UIStackPanel activeOfferStackPanel;
	private ZALVATIA.TimelineController activeOfferTimeline;
	private bool activeOfferWaiting;
	/// <summary>
	/// Time after which the "active" offer animation may replay; UpdateActiveOffers moves it
	/// forward by the configured countdown each time it plays.
	/// </summary>
	private DateTime activeOfferAnimationTime;

	private XUIButton constantRewardButton = new XUIButton();
	private UIGrid constantRewardGrid;
	private UITextBlock constantRewardTitleText;
	private UITextBlock constantRewardBodyText;
	private ZALVATIA.TimelineController constantRewardTimeline;
	/// <summary>
	/// Latch that stops the "active" reward animation from restarting every frame; it is set when a
	/// reward becomes available and cleared only after a successful NextReward in
	/// ClaimConstantReward_Async.
	/// </summary>
	private bool constantRewardWaiting;

	private ZALVATIA.EventSet.EventDelegate eventDelOnButtomStripCustomButton;

	public static void ShowMissionDialog_Async(MissionData missionData)
	{
		// The wait dialog stays up until the stage enumeration callback runs, on success or on
		// error.
		UIHelper.ShowServerWaitDialog(0f);
		missionData.EnumerateStages(delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			if (!error)
			{
				(MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.jobs) as MenuMode_Jobs).SetMissionData(missionData);
				MissionManager.ActiveUIMissionData = missionData;
				MenuController.TransitionToMode(MenuController.MenuModes.jobs);
			}
			else
			{
				ServerErrorHandler.ProcessServerError();
			}
		});
	}

	/// <summary>
	/// Picks one of the least-played armoured-car missions. Example: play counts {A:3, B:1, C:1}
	/// sort to [B,C,A], the minimum is 1 and num becomes 2, so the random pick is made from the
	/// two-entry group at the front.
	/// </summary>
	private static bool StartArmouredCarMission()
	{
		List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
		string[] armouredCarMissionUIDs = MetaConstsManager.metaConsts.armouredCarMissionUIDs;
		foreach (string text in armouredCarMissionUIDs)
		{
			list.Add(new KeyValuePair<int, string>(MonoSingletonAuto<MissionManager>.Instance.LocalMissionStats().TotalPlays(text), text));
		}
		// Ascending by play count, so every entry tied for the fewest plays sits at the start of
		// the list.
		list.Sort((KeyValuePair<int, string> x, KeyValuePair<int, string> y) => x.Key - y.Key);
		int key = list[0].Key;
		int num = 0;
		foreach (KeyValuePair<int, string> item in list)
		{
			// The list is sorted, so the first count above the minimum ends the tied group.
			if (key < item.Key)
			{
				break;
			}
			num++;
		}
		// num - 1 is passed to the random helper to choose an index within the leading tied group.
		string text2 = list[ZALVATIA.Rand.RandomInt(num - 1)].Value;
		return StartArmouredCarMission_Async(text2);
	}

	/// <summary>
	/// Returns false only when the UID names no known mission. True means the server request was
	/// started, not that it succeeded; the outcome is handled in the callback.
	/// </summary>
	private static bool StartArmouredCarMission_Async(string missionUID)
	{
		MissionData missionData = MonoSingletonAuto<MissionManager>.Instance.Mission(missionUID);
		if (missionData == null)
		{
			return false;
		}
		UIHelper.ShowServerWaitDialog(0f);
		missionData.EnumerateStages(delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			if (!error)
			{
				MenuMode_Jobs menuMode_Jobs = MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.jobs) as MenuMode_Jobs;
				menuMode_Jobs.SetMissionData(missionData);
				MissionManager.ActiveUIMissionData = missionData;
				// Unlike ShowMissionDialog_Async, this path turns on the job-cards UI before
				// switching to the jobs mode.
				MonoSingleton<MenuController>.Instance.JobCardsUIEnabled = true;
				MenuController.TransitionToMode(MenuController.MenuModes.jobs);
			}
			else
			{
				ServerErrorHandler.ProcessServerError();
			}
		});
		return true;
	}

	/// <summary>
	/// Same flow as StartArmouredCarMission_Async: false for an unknown UID, otherwise it shows the
	/// wait dialog, enumerates stages and switches to jobs with job cards enabled.
	/// </summary>
	private static bool StartCanadaMission_Async(string missionUID)
	{
		MissionData missionData = MonoSingletonAuto<MissionManager>.Instance.Mission(missionUID);
		if (missionData == null)
		{
			return false;
		}
		UIHelper.ShowServerWaitDialog(0f);
		missionData.EnumerateStages(delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			if (!error)
			{
				MenuMode_Jobs menuMode_Jobs = MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.jobs) as MenuMode_Jobs;
				menuMode_Jobs.SetMissionData(missionData);
				MissionManager.ActiveUIMissionData = missionData;
				MonoSingleton<MenuController>.Instance.JobCardsUIEnabled = true;
				MenuController.TransitionToMode(MenuController.MenuModes.jobs);
			}
			else
			{
				ServerErrorHandler.ProcessServerError();
			}
		});
		return true;
	}

	public static BattleLogState GetPVPBattleLogState()
	{
		ServerTime battleLogLastViewed;
		return GetPVPBattleLogState(out battleLogLastViewed);
	}

	/// <summary>
	/// Sums the trophy changes from battle-log entries newer than the last-viewed time. Example:
	/// two new entries, one with "commodityTrophy:10" and one defeated with "commodityTrophy:25",
	/// give 10 - 25 = -15, so the result is AttackedAndDestroyed. A new entry with no trophy delta
	/// still counts, giving Attacked with a sum of 0. With no log, or no new entries, the result is
	/// None.
	/// </summary>
	public static BattleLogState GetPVPBattleLogState(out ServerTime battleLogLastViewed)
	{
		// Default last-viewed time used when no stored value exists, so every log entry later than
		// it counts as new.
		battleLogLastViewed = new ServerTime(new DateTime(2000, 1, 1));
		BattleLogState result = BattleLogState.None;
		List<MetaPvPBattleLog> pvpBattleLog = MonoSingletonAuto<ProfileManager>.Instance.PvpBattleLog;
		if (pvpBattleLog != null && pvpBattleLog.Count > 0)
		{
			if (PlayerPrefsHelper.ContainsKey(prefKeyBattleLogLastViewed))
			{
				string text = PlayerPrefsHelper.ReadString(prefKeyBattleLogLastViewed, string.Empty);
				// An empty stored string keeps the default time instead of being parsed.
				if (text.Length > 0)
				{
					DateTime time = DateTime.FromBinary(Convert.ToInt64(text));
					battleLogLastViewed = new ServerTime(time);
				}
			}
			int num = 0;
			bool flag = false;
			foreach (MetaPvPBattleLog item in pvpBattleLog)
			{
				if (!item.TimeStamp.IsInTheFuture(battleLogLastViewed))
				{
					continue;
				}
				flag = true;
				foreach (string item2 in item.RewardDelta)
				{
					if (!item2.Contains("commodityTrophy"))
					{
						continue;
					}
					// Takes the text after the first ':' as the amount; if int.TryParse fails, the
					// amount stays 0.
					string[] array = item2.Split(':');
					int result2 = 0;
					int.TryParse(array[1], out result2);
					// Entries where the player was defeated count as trophy losses.
					result2 = (item.Defeated ? (-result2) : result2);
					num += result2;
				}
			}
			if (flag)
			{
				if (num >= 0)
				{
					result = BattleLogState.Attacked;
				}
				else
				{
					result = BattleLogState.AttackedAndDestroyed;
				}
			}
		}
		return result;
	}

	public static void DoneShowPVPBattleLog()
	{
		// Records the current server time in the same binary form that GetPVPBattleLogState reads,
		// so later calls count only entries newer than this moment.
		PlayerPrefsHelper.WriteString(prefKeyBattleLogLastViewed, MonoSingletonAuto<ProfileManager>.Instance.GetServerTime().ToBinary().ToString());
	}

	public void PreAwake(MenuController menuController)
	{
		// Creates the 3D map from the first prefab on the "Map3D" holder and parents it there at
		// the local origin; Shutdown destroys it.
		GameObject sceneRootNode = MenuController.GetSceneRootNode(modeScene);
		UIDataHolder uIDataHolder = Helper.FindInChildren<UIDataHolder>(sceneRootNode, "Map3D");
		GameObject prefab = uIDataHolder.prefabs[0];
		GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
		gameObject.transform.parent = uIDataHolder.transform;
		gameObject.transform.localPosition = Vector3.zero;
		mapUIGo = gameObject;
	}

	public override void Awake(MenuController menuController)
	{
		// PreAwake runs first so the instantiated map is already under the scene root when the
		// child lookups below run.
		PreAwake(menuController);
		base.Awake(menuController);
		mapUI = new MapUI();
		GameObject sceneRootNode = MenuController.GetSceneRootNode(modeScene);
		mapUIEffectAttach = Helper.FindInChildren<Transform>(sceneRootNode, "Grid: UIEffectAttach");
		UICanvas uiCanvasMap = Helper.FindInChildren<UICanvas>(sceneRootNode, "Canvas: Map");
		UIBorder uIBorderMapBackground = Helper.FindInChildren<UIBorder>(sceneRootNode, "Border: Map Background");
		Transform go3DMap = Helper.FindInChildren<Transform>(sceneRootNode, "MAP_Mainland");
		Transform go3DTreesMounts = Helper.FindInChildren<Transform>(sceneRootNode, "MAP_TreesMounts");
		Transform goCinemaEffect = Helper.FindInChildren<Transform>(sceneRootNode, "PF_MET_Cinema_Sparkles");
		Transform goExtortionFist = Helper.FindInChildren<Transform>(sceneRootNode, "PF_MET_Fist");
		Transform goArmouredTruck = Helper.FindInChildren<Transform>(sceneRootNode, "PF_" + modelNameArmouredCar);
		Transform goGridEffectAttach = Helper.FindInChildren<Transform>(sceneRootNode, "Grid: EffectAttach");
		Transform goGridPlayerOptions = Helper.FindInChildren<Transform>(sceneRootNode, "Grid: PropertyOptions");
		Transform goGridPvPEnemyOptions = Helper.FindInChildren<Transform>(sceneRootNode, "Grid: PVPEnemyOptions");
		Transform goGridPvPPlayerOptions = Helper.FindInChildren<Transform>(sceneRootNode, "Grid: PVPPlayerOptions");
		Transform goGridPickHomeOptions = Helper.FindInChildren<Transform>(sceneRootNode, "Grid: Pick Home State");
		Transform goGridGenericPromptOptions = Helper.FindInChildren<Transform>(sceneRootNode, "Grid: Generic Prompt");
		Transform goAttackingTruckCollision = Helper.FindInChildren<Transform>(sceneRootNode, "MAP_0000_CanadaConstruction");
		Transform goBridgeConstruction = Helper.FindInChildren<Transform>(sceneRootNode, "MAP_0000_CanadaCollision");
		// Bind takes these objects by position, so the lookups and the argument order must stay
		// matched.
		mapUI.Bind(uiCanvasMap, uIBorderMapBackground, go3DMap.gameObject, go3DTreesMounts.gameObject, goCinemaEffect.gameObject, goExtortionFist.gameObject, goArmouredTruck.gameObject, goGridEffectAttach.gameObject, mapUIEffectAttach.gameObject, goGridPlayerOptions.gameObject, goGridPvPEnemyOptions.gameObject, goGridPvPPlayerOptions.gameObject, goGridPickHomeOptions.gameObject, goGridGenericPromptOptions.gameObject, goAttackingTruckCollision.gameObject, goBridgeConstruction.gameObject);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		// InitMenuScene must run before the map show calls below, because it performs mapUI.Setup
		// and binds the offer and reward widgets.
		base.Begin(menuController, prevMode);
		RegisterEventListeners();
		InitMenuScene(menuController);
		AddButtonHandlers();
		RenderSettings.ambientLight = new Color(0.7058824f, 0.7058824f, 0.7058824f);
		ModalTopStripDialog.Enable();
		// With the map set up, the tutorial step chooses the presentation. With no map, the player
		// is in home-state selection and the bottom strip stays hidden.
		if (PlayerMapManager.GetMapIsSetup())
		{
			switch (UITutorialArrowHelpers.tutorialType)
			{
			case UITutorialArrowHelpers.TutorialType.BuildMobBank_Intro:
				ModalBottomStripDialog.Disable();
				break;
			case UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState:
			case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot:
				ModalBottomStripDialog.Disable();
				mapUI.ShowForBuildMobBank();
				break;
			default:
				ModalBottomStripDialog.Enable();
				mapUI.ShowAsDefault();
				break;
			}
		}
		else
		{
			ModalBottomStripDialog.Disable();
			if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.None || !MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial)
			{
				mapUI.ShowForPickHomeState();
			}
			else if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName)
			{
				mapUI.ShowForEnterName();
			}
		}
		MenuController.PlayUIMusic();
		EventManager.BroadcastEvent("OnBeginMainMenu");
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
		ModalBottomStripDialog.ForceUpdate();
		mapUI.InitializeEffectExtortion(false);
		// Re-selects the previously selected state icon only when returning from one of the listed
		// previous modes and a state is selected.
		if (mapUI.selectedStateIndex != -1 && (prevMode == 26 || prevMode == 39 || prevMode == 40 || prevMode == 29))
		{
			mapUI.SelectStateIcon(mapUI.selectedStateIndex);
		}
		if (prevMode == 38)
		{
			mapUI.UpdatePVPSafeHouseModel(BattleLogState.None);
		}
		// The shop nag only opens when the main-menu trigger point showed nothing, the
		// beat-the-bank offer applies and nags, and no tutorial dialog is active.
		if (!MenuMode_Helpers.ProcessOfferTriggerPoint(OfferManager.triggerPointID_OnMainMenu_Begin) && MonoSingletonAuto<OfferManager>.Instance.ShowBeatTheBank() && MonoSingletonAuto<OfferManager>.Instance.DoBeatTheBankNag() && !TutorialDialog.IsActive())
		{
			ModalShopDialog modalShopDialog = ModalShopDialog.FindDialogObject("UIRoot:ShopDialog");
			if (modalShopDialog != null && modalShopDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				modalShopDialog.SetActionHandler(null, true);
				modalShopDialog.SetCloseHandler(null, true);
				modalShopDialog.InvokeDialogAsync();
				// Returning here skips the reward-latch reset, the VIP dialog and BatchGeometry
				// for this Begin.
				return;
			}
		}
		constantRewardWaiting = false;
		if (!TutorialDialog.IsActiveCheap() && MonoSingletonAuto<MetaVIPManager>.Instance.HasVIPChanged())
		{
			ModalVIPDialog.Invoke(true);
		}
		// Runs last, after every show and select call above has set up the map geometry.
		mapUI.BatchGeometry();
	}

	/// <summary>
	/// Each frame checks for a verified purchase first, then refreshes the offer timer and the
	/// reward widget.
	/// </summary>
	public override void Update(MenuController menuController)
	{
		UpdateVerifiedPurchase();
		UpdateActiveOffers();
		UpdateConstantRewards();
	}

	public override void LateUpdate(MenuController menuController)
	{
		base.Update(menuController);
		mapUI.LateUpdate();
		// UpdateProfile returns true when it starts a request; the wait dialog is then shown and
		// its callback dismisses it and runs PostSetup, even on error.
		if (MonoSingletonAuto<PVPManager>.Instance.UpdateProfile(delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			mapUI.PostSetup();
			if (error)
			{
				ServerErrorHandler.ProcessServerError();
			}
		}))
		{
			UIHelper.ShowServerWaitDialog();
		}
	}

	/// <summary>
	/// Unbinds what Begin bound, so the next Begin can bind the buttons again without stacking
	/// handlers.
	/// </summary>
	public override void End(MenuController menuController, int nextMode)
	{
		mapUI.OnEnd();
		RemoveButtonHandlers();
		RemoveEventListeners();
	}

	public override void Shutdown(MenuController menuController)
	{
		if (mapUI != null)
		{
			mapUI.OnShutdown();
		}
		// Destroys the map that PreAwake created and every child left under the UI effect attach
		// point, then drops both references.
		UnityEngine.Object.Destroy(mapUIGo);
		if (mapUIEffectAttach != null)
		{
			List<GameObject> list = Helper.FetchChildList(mapUIEffectAttach.transform);
			foreach (GameObject item in list)
			{
				UnityEngine.Object.Destroy(item);
			}
		}
		mapUI = null;
		mapUIGo = null;
	}

	private void AddButtonHandlers()
	{
	}

	private void RemoveButtonHandlers()
	{
		activeOfferButton.RemoveEventHandlers();
		constantRewardButton.RemoveEventHandlers();
	}

	public void PerformOnGUI()
	{
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}

	/// <summary>
	/// Enables only this scene's camera, then finds and binds the offer and reward widgets. A fresh
	/// Begin starts both timelines in "waiting".
	/// </summary>
	private void InitMenuScene(MenuController menuController)
	{
		MenuController.DisableAllCameras();
		Camera sceneCamera = MenuController.GetSceneCamera(modeScene);
		sceneCamera.GetComponent<Camera>().enabled = true;
		MenuController.SetUIRootCamera(modeScene);
		GameObject sceneRootNode = MenuController.GetSceneRootNode(modeScene);
		activeOfferStackPanel = Helper.FindInChildren<UIStackPanel>(sceneRootNode, "StackPanel:Offer");
		activeOfferGrid = Helper.FindInChildren<UIGrid>(activeOfferStackPanel.gameObject, "Grid: ActiveOffer");
		activeOfferText = Helper.FindInChildren<UITextBlock>(activeOfferGrid.gameObject, "TextBlock");
		UIButton control = Helper.FindInChildren<UIButton>(activeOfferGrid.gameObject, "Button: ActiveOffer");
		activeOfferButton.Bind(control, OnClickActiveOffer);
		activeOfferButton.InstallEventHandlers();
		activeOfferTimeline = Helper.FindInChildren<ZALVATIA.TimelineController>(activeOfferGrid, "Timeline_ActiveOffer");
		activeOfferTimeline.PlayRange("waiting", false);
		// Sets the animation time to now so the first frame with an active offer plays "active" at
		// once.
		activeOfferAnimationTime = DateTime.Now;
		constantRewardGrid = Helper.FindInChildren<UIGrid>(sceneRootNode, "Grid: ConstantReward");
		constantRewardTitleText = Helper.FindInChildren<UITextBlock>(constantRewardGrid.gameObject, "TextBlock: ConstantRewardTitle");
		constantRewardBodyText = Helper.FindInChildren<UITextBlock>(constantRewardGrid.gameObject, "TextBlock: ConstantReward");
		UIButton control2 = Helper.FindInChildren<UIButton>(constantRewardGrid.gameObject, "Button: ConstantReward");
		constantRewardButton.Bind(control2, OnClickConstantReward);
		constantRewardButton.InstallEventHandlers();
		constantRewardTimeline = Helper.FindInChildren<ZALVATIA.TimelineController>(constantRewardGrid, "Timeline_Safe");
		constantRewardTimeline.PlayRange("waiting", false);
		// The reward grid is deactivated when slot 1 has no valid reward; UpdateConstantRewards
		// still sets its visibility each frame.
		if (!MonoSingletonAuto<ConstantRewardManager>.Instance.RewardValid(1))
		{
			constantRewardGrid.gameObject.SetActive(false);
		}
		mapUI.Setup();
	}

	public void CloseLists()
	{
		mapUI.CloseLists();
	}

	public void FocusOnHomeState()
	{
		mapUI.FocusOnHomeState();
	}

	private void UpdateVerifiedPurchase()
	{
		string text = MonoSingletonAuto<OfferManager>.Instance.UpdateOfferPurchaseVerified();
		// A non-empty offer ID means a purchase was verified; clearing it first makes sure the
		// confirmation is shown only once.
		if (text != string.Empty)
		{
			MonoSingletonAuto<OfferManager>.Instance.ClearOfferPurchaseVerified();
			MenuMode_Helpers.PresentOfferConfirmation(text);
		}
	}

	private void UpdateActiveOffers()
	{
		UIRoot uIRoot = MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_topStrip as UIRoot;
		if ((bool)uIRoot)
		{
			UIGrid uIGrid = Helper.FindInChildren<UIGrid>(uIRoot.gameObject, "Grid");
			// Places the offer panel just below the top strip by using the strip grid's height
			// divided by the UI definition scalar. The layout is only invalidated when that offset
			// changes.
			float num = uIGrid.RenderSize.height / UIManager.DefinitionScalar;
			if (activeOfferStackPanel.RenderTransform.offset.y != num)
			{
				activeOfferStackPanel.RenderTransform.offset = new Vector2(0f, num);
				activeOfferStackPanel.InvalidateRecursive(UIElement.InvalidateFlags.InvalidateFlags_All);
				activeOfferStackPanel.Root.ForceUpdate();
			}
		}
		if (MonoSingletonAuto<OfferManager>.Instance.ActiveTimedOffer())
		{
			TimeSpan remainingOfferTime = MonoSingletonAuto<OfferManager>.Instance.GetRemainingOfferTime();
			// TotalHours keeps counting past a day, so 26 h 5 min 3 s shows as "26:05:03".
			string text = string.Format("{0:00}:{1:00}:{2:00}", (int)remainingOfferTime.TotalHours, remainingOfferTime.Minutes, remainingOfferTime.Seconds);
			activeOfferGrid.Visibility = UIElement.VisibilityType.Visible;
			activeOfferText.Text = text;
			if (DateTime.Now.Ticks > activeOfferAnimationTime.Ticks)
			{
				activeOfferAnimationTime = DateTime.Now.AddSeconds(MetaConstsManager.metaConsts.offerAnimationCountDownSeconds);
				activeOfferTimeline.PlayRange("active", false);
			}
		}
		else
		{
			activeOfferGrid.Visibility = UIElement.VisibilityType.Hidden;
		}
	}

	private void OnClickActiveOffer(UIControl ctrl)
	{
		string text = MonoSingletonAuto<OfferManager>.Instance.ActiveTimedOfferUID();
		// An empty UID means no timed offer is active, so a tap does nothing.
		if (text == string.Empty)
		{
			return;
		}
		MenuMode_Helpers.PresentOffer(text);
	}

	private void UpdateConstantRewards()
	{
		if (!MonoSingletonAuto<ConstantRewardManager>.Instance.CanShowRewards())
		{
			constantRewardGrid.Visibility = UIElement.VisibilityType.Hidden;
			return;
		}
		constantRewardGrid.Visibility = UIElement.VisibilityType.Visible;
		TimeSpan rewardTimeRemaining = MonoSingletonAuto<ConstantRewardManager>.Instance.GetRewardTimeRemaining(1);
		// Uses TimeSpan's default text form for the countdown.
		string text = rewardTimeRemaining.ToString();
		constantRewardBodyText.Text = text;
		if (!constantRewardWaiting && MonoSingletonAuto<ConstantRewardManager>.Instance.RewardAvailable(1))
		{
			constantRewardWaiting = true;
			constantRewardTimeline.PlayRange("active", false);
		}
	}

	private void OnClickConstantReward(UIControl ctrl)
	{
		// Before the reward is ready, a tap opens a countdown dialog instead. Its update delegate
		// puts the remaining time into the <REWARDTIME> token each frame and dismisses the dialog
		// once the reward is available.
		if (!MonoSingletonAuto<ConstantRewardManager>.Instance.RewardAvailable(1))
		{
			ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				string title = TextManager.Msg("DLG_TITLE_ConstantReward");
				string body = TextManager.TokenisedMsg("DLG_BODY_ConstantReward");
				string button = TextManager.Msg("DLG_BTN_ConstantReward");
				modalDialog.SetActionHandler(null, true);
				modalDialog.SetCloseHandler(null, true);
				modalDialog.InvokeDialogForText(title, body, button);
				modalDialog.SetUserUpdateDelegate(delegate
				{
					TimeSpan rewardTimeRemaining = MonoSingletonAuto<ConstantRewardManager>.Instance.GetRewardTimeRemaining(1);
					string newValue = rewardTimeRemaining.ToString();
					modalDialog.SetBodyText(body.Replace("<REWARDTIME>", newValue));
					if (MonoSingletonAuto<ConstantRewardManager>.Instance.RewardAvailable(1))
					{
						modalDialog.DismissDialog();
					}
				});
			}
		}
		else
		{
			MonoSingleton<MenuController>.Instance.StartCoroutine(ClaimConstantReward_Async(1));
		}
	}

	public bool IsConstantRewardPressed()
	{
		return constantRewardButton.GetUIButton().State == UIControl.StateType.Pressed;
	}

	public bool IsActiveOfferPressed()
	{
		return activeOfferButton.GetUIButton().State == UIControl.StateType.Pressed;
	}

	/// <summary>
	/// Claims slot 0, unlike the button, which uses slot 1, and then hands the main menu over to
	/// the tutorial.
	/// </summary>
	public void CollectDayZeroReward()
	{
		MonoSingleton<MenuController>.Instance.StartCoroutine(ClaimConstantReward_Async(0));
		UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuController.MenuModes.mainMenu);
	}

	/// <summary>
	/// Claims the reward in the given slot, shows the cards and then requests the next reward. Each
	/// server step is awaited by polling a flag set in its callback. An error at claim or at
	/// NextReward goes to the server-error handler; an error at claim also stops before NextReward.
	/// </summary>
	private IEnumerator ClaimConstantReward_Async(int rewardSlot)
	{
		bool responseDone = false;
		bool responseError = false;
		UIHelper.ShowServerWaitDialog();
		// The card snapshot is taken before the claim request, and GatherRewards reads the rewards
		// once it completes.
		MonoSingletonAuto<ProfileManager>.Instance.SnapshotCards();
		MonoSingletonAuto<ConstantRewardManager>.Instance.ClaimActiveReward(rewardSlot, delegate(bool error)
		{
			responseDone = true;
			responseError = error;
		});
		while (!responseDone)
		{
			yield return null;
		}
		if (responseError)
		{
			UIHelper.DismissServerWaitDialog();
			ServerErrorHandler.ProcessServerError();
			yield break;
		}
		RewardCardHelper rewardCardHelper = new RewardCardHelper();
		List<MetaCard> rewardCards = rewardCardHelper.GatherRewards();
		MenuMode_Helpers.RecordAnalyticsForCardReward(rewardCards, "constant_reward");
		// The wait dialog is dismissed before the reward dialog opens; the coroutine then blocks
		// until that dialog's callback fires.
		UIHelper.DismissServerWaitDialog();
		ModalCardRewardDialog modalDialog = ModalCardRewardDialog.FindDialogObject("UIRoot:CardRewardDialog");
		if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			bool dialogDone = false;
			modalDialog.InvokeDialog_Generic(rewardCards, delegate
			{
				dialogDone = true;
			});
			while (!dialogDone)
			{
				yield return null;
			}
		}
		// Waits four end-of-frame yields before asking the server for the next reward.
		int i = 0;
		while (i < 4)
		{
			yield return Core.WaitForEndOfFrame;
			int num = i + 1;
			i = num;
		}
		responseDone = false;
		MonoSingletonAuto<ConstantRewardManager>.Instance.NextReward(rewardSlot, delegate(bool error)
		{
			responseDone = true;
			responseError = error;
		});
		while (!responseDone)
		{
			yield return null;
		}
		if (responseError)
		{
			UIHelper.DismissServerWaitDialog();
			ServerErrorHandler.ProcessServerError();
		}
		else
		{
			// Only a successful NextReward clears the latch, so UpdateConstantRewards can play
			// "active" again when the next reward becomes available.
			constantRewardWaiting = false;
			constantRewardTimeline.PlayRange("waiting", false);
		}
	}

	private void RegisterEventListeners()
	{
	}

	private void RemoveEventListeners()
	{
	}

	/// <summary>
	/// Returning false delays the mode change; TransitionEnd_Async performs it after the
	/// end-of-menu offer trigger point reports completion.
	/// </summary>
	public override bool CanChangeModeOnTransitionEnd()
	{
		MonoSingleton<MenuController>.Instance.StartCoroutine(TransitionEnd_Async());
		return false;
	}

	private IEnumerator TransitionEnd_Async()
	{
		bool complete = false;
		// Saved before the trigger point runs and restored after it, so control-event processing
		// ends as it was on entry.
		bool processControlEvents = UIManager.ProcessControlEvents;
		MenuMode_Helpers.ProcessOfferTriggerPoint(OfferManager.triggerPointID_OnMainMenu_End, delegate
		{
			complete = true;
		});
		while (!complete)
		{
			yield return Core.WaitForEndOfFrame;
		}
		UIManager.ProcessControlEvents = processControlEvents;
		ChangeModeOnTransitionEnd();
	}

	/// <summary>
	/// This mode uses a single scene, the one named by modeScene.
	/// </summary>
	protected override string[] DoEnumerateScenes()
	{
		string[] array = new string[1];
		string[] array2 = array;
		array2[0] = modeScene;
		return array;
	}

	public sealed partial class MapUI
	{
		/// <summary>
		/// Static flags are shared by every MapUI instance.
		/// </summary>
		public static bool refreshStateIcons;

		public static bool refreshResourceIcons;

		public static bool refreshPVPEnemies;

		public static int selectedBuildMobBankStateIndex;

		private int purchaseStateIndex = -1;

		private UICanvas uiCanvasMap;

		private UIBorder uiBorderMapBackground;

		private GameObject go3DMap;

		private GameObject go3DTreesMounts;

		private GameObject goGridEffectAttach;

		private GameObject goGridUIEffectAttach;

		private GameObject goArmouredTruck;

		private GameObject goExtortionFist;

		public GameObject goPickHomeStateRoot;

		private UITextBlock uiTextBlockPHSStateName;

		private GameObject goGenericPromptRoot;

		private UITextBlock uiTextBlockGPPrompt;

		private float lastGoodMapScale;

		private float mapRotation;

		private float camHeight;

		private bool touchHasOccurred;

		private int touchHeldFrameCount;

		private bool panOrPinchZoomHasOccurred;

		private bool tapHasOccurred;

		private Camera mapCamera;

		private long armouredTruckTicksStored;

		private long armouredTruckWaitTime;

		/// <summary>
		/// Starts at long.MaxValue, so no tick value is ever greater than it until a real appear
		/// time is assigned.
		/// </summary>
		private long armouredTruckAppearTime = long.MaxValue;

		private int plotIndexUpdateCount;

		private ZALVATIA.TimelineController ctrlTutorialBounce;

		private float panDeltaX;

		private float panDeltaY;

		private float scaleDeltaX;

		/// <summary>
		/// Starts at -1, matching the -1 initial value of purchaseStateIndex.
		/// </summary>
		private int tutorialPickStateIndex = -1;
	}
}
