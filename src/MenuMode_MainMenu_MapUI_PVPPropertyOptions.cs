/*
 * Runs two map option panels, one for a rival's base and one for the player's own safehouse. The
 * rival panel charges cash and then runs a coroutine. It asks the server to enter the PvP mission,
 * stops if the rival's base is shielded, loads the mission stages and hands the result to the job
 * cards mode. The safehouse panel fills its buttons from the plot at a fixed index and refreshes
 * the shield countdown every frame. Its upgrade, cancel, finish and skip flows first show a
 * confirm dialog, then send a server request under a wait dialog. They finish by setting the
 * shared static refresh flags on MapUI. Both panels read the last purchase's cash and gold totals
 * from MenuMode_Helpers' shared cached cost fields.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using Fabric;
using UnityEngine;

public sealed partial class MenuMode_MainMenu : MenuMode
{
	public sealed partial class MapUI
	{
		private sealed partial class PVPEnemyPropertyOptionsUI : MenuMode_MainMenu.MapUI.PropertyOptionsUIBase
		{
			/// <summary>
			/// The server request only starts when the purchase is not cancelled. The coroutine
			/// needs a MonoBehaviour host, so it runs on the MenuController singleton rather than
			/// on this panel.
			/// </summary>
			private void ProceedWithAttack_AttemptPurchase()
			{
				MenuMode_Helpers.AttemptPurchaseWithCash(this.costToAttackInCash, delegate(bool purchaseCancelled)
				{
					if (!purchaseCancelled)
					{
						UIHelper.ShowServerWaitDialog(0f);
						// The mission UID is always the first entry of pvpMissionUIDs, whatever
						// rival is chosen.
						string missionUID = MetaConstsManager.metaConsts.pvpMissionUIDs[0];
						MonoSingleton<MenuController>.Instance.StartCoroutine(this.EnterPVPMission_Async(this.pvpEnemyBase.InternalID, this.pvpEnemyBase.ProfileID, this.pvpEnemyBase.Name, missionUID));
					}
				}, false);
			}
			/// <summary>
			/// Makes two server calls in sequence, each turned into a wait by a flag that a
			/// callback sets and a loop polls every frame. The wait dialog opened by the caller is
			/// dismissed on every early exit. On success it is not dismissed here.
			/// </summary>
			private IEnumerator EnterPVPMission_Async(int baseID, MetaID opponentID, MetaUTF8String opponentName, string UID)
			{
				// These locals are captured by the callbacks below. The loops yield one frame at a
				// time until responseComplete flips, and only then read responseError.
				bool responseComplete = false;
				bool responseError = false;
				MonoSingletonAuto<MissionManager>.Instance.RequestEnterPVPMission(this.pvpEnemyBase.InternalID, delegate(bool error)
				{
					responseComplete = true;
					responseError = error;
				});
				while (!responseComplete)
				{
					yield return null;
				}
				if (responseError)
				{
					UIHelper.DismissServerWaitDialog();
					ServerErrorHandler.ProcessServerError();
					yield break;
				}
				// The server request succeeded, but GoodToGo is false, which the dialog text
				// reports as the base being shielded. Both dialog handlers are set to null, so the
				// dialog's button only closes it and nothing further happens.
				if (!MonoSingletonAuto<ProfileManager>.Instance.ProceedPlayStage.GoodToGo)
				{
					ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
					if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
					{
						modalDialog.SetActionHandler(null, true);
						modalDialog.SetCloseHandler(null, true);
						modalDialog.InvokeDialogForText(TextManager.Msg("PVP_TITLE_BaseShielded"), TextManager.Msg("PVP_BODY_BaseShielded"), TextManager.Msg("PVP_BTN_BaseShielded"));
					}
					UIHelper.DismissServerWaitDialog();
					yield break;
				}
				// Picks the HUD sound from the cached purchase totals. Gold wins when both totals
				// are above zero, and no sound is posted when both are zero.
				if (MenuMode_Helpers.cachedPurchaseCost_GoldSpent > 0)
				{
					EventManager.Instance.PostEvent("Hud/SpendGold");
				}
				else if (MenuMode_Helpers.cachedPurchaseCost_CashSpent > 0)
				{
					EventManager.Instance.PostEvent("Hud/Spend");
				}
				MissionData missionData = MonoSingletonAuto<MissionManager>.Instance.Mission(UID);
				// Resetting the flag is required. Otherwise the second poll loop would see the
				// first request's true value and move on before the stages have loaded.
				responseComplete = false;
				missionData.EnumerateStages(delegate(bool error)
				{
					responseComplete = true;
					responseError = error;
				});
				while (!responseComplete)
				{
					yield return null;
				}
				if (responseError)
				{
					UIHelper.DismissServerWaitDialog();
					ServerErrorHandler.ProcessServerError();
					yield break;
				}
				// The mission data and the opponent's ID and name are handed to the job cards mode
				// before the transition, so that mode has them when it opens.
				MonoSingleton<MenuController>.Instance.RawLogicMode<MenuMode_JobCards>().SetMissionData(missionData, false, true, opponentID, opponentName);
				MenuController.TransitionToMode(MenuController.MenuModes.jobCards);
				yield break;
			}
			/// <summary>
			/// Only acts when the rival's base is Active and its timestamp has passed; otherwise
			/// the click does nothing. Both outcomes hide the search border and the wait dialog.
			/// Only success sets refreshPVPEnemies so the map looks for a new rival.
			/// </summary>
			private void OnClickNewEnemy(UIControl uiControl)
			{
				if (this.pvpEnemyBase.State == MetaPvPBaseState.Active && this.pvpEnemyBase.TimeStamp.IsInThePast())
				{
					UIHelper.ShowServerWaitDialog(-1f);
					this.uiBorderNewEnemySearch.gameObject.SetActive(true);
					MonoSingletonAuto<ProfileManager>.Instance.RequestPvPDismissBase(this.pvpEnemyBase.InternalID, delegate(bool errorOccurred)
					{
						if (!errorOccurred)
						{
							this.uiBorderNewEnemySearch.gameObject.SetActive(false);
							UIHelper.DismissServerWaitDialog();
							MenuMode_MainMenu.MapUI.refreshPVPEnemies = true;
						}
						else
						{
							this.uiBorderNewEnemySearch.gameObject.SetActive(false);
							UIHelper.DismissServerWaitDialog();
							ServerErrorHandler.ProcessServerError();
						}
					});
				}
			}
			private void OnClickViewProfile(UIControl uiControl)
			{
				// Passes the rival's profile ID, XP and trophies straight to the external profile
				// screen.
				MenuMode_ProfileExternal.ShowProfileForPlayer(this.pvpEnemyBase.ProfileID, this.pvpEnemyBase.XP, this.pvpEnemyBase.Trophies);
			}
		}
		/// <summary>
		/// The panel for the player's own safehouse. All plot lookups and plot server requests use
		/// the single plot index held in stateIndex.
		/// </summary>
		private sealed class PVPPlayerPropertyOptionsUI : MenuMode_MainMenu.MapUI.PropertyOptionsUIBase
		{
			private UITextBlock uiTextBlockLevel;
			private UITextBlock uiTextBlockShield;
			private UITextBlock uiTextBlockTrophyCount;
			private XUIButton buttonMenu = new XUIButton();
			private XUIButton buttonOption1 = new XUIButton();
			private XUIButton buttonOption2 = new XUIButton();
			private XUIButton buttonOption3 = new XUIButton();
			private XUIButton buttonOption4 = new XUIButton();
			private XUIButton buttonOption5 = new XUIButton();
			private XUIButton buttonOption6 = new XUIButton();
			private XUIButton buttonOption7 = new XUIButton();
			/// <summary>
			/// The fixed plot index of the safehouse. It is used for the plot lookup and for the
			/// skip, cancel and finish requests.
			/// </summary>
			private readonly int stateIndex = 48;
			private MenuMode_MainMenu.MapUI.StateUIData stateUIData;
			private MetaPlot plotData;
			private MapPlotBuildings.Info buildingInfo;
			private MapPlotBuildings.Info upgradedBuildingInfo;
			/// <summary>
			/// Set in OnClickSkipBuildTime when the confirm dialog opens, and charged later in
			/// OnClickDoSkipBuildTime once the player confirms.
			/// </summary>
			private int cachedCostToSkipBuild;
			/// <summary>
			/// Set when the finish dialog opens and kept in step by the dialog's update delegate.
			/// The purchase and the analytics use its value at the moment of confirmation.
			/// </summary>
			private int onClickFinishBuild_GoldAmount;
			/// <summary>
			/// Looks up the text blocks and buttons by child name. The seven option buttons are
			/// bound with no click handler, because ShowButton assigns one each time Show runs. The
			/// root stays hidden until ShowUI.
			/// </summary>
			public void Bind(GameObject goRoot)
			{
				base.Bind(goRoot);
				this.uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock:SafehouseLevel");
				this.uiTextBlockShield = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock:SafehouseShield");
				this.uiTextBlockTrophyCount = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Trophy Count");
				this.buttonMenu.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: Menu"), new Action<UIControl>(this.OnClickMenu), XUIButton.StateType.AnimateBorderColours);
				this.buttonMenu.InstallEventHandlers();
				this.buttonOption1.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption1"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption2.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption2"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption3.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption3"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption4.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption4"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption5.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption5"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption6.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption6"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption7.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption7"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption1.InstallEventHandlers();
				this.buttonOption2.InstallEventHandlers();
				this.buttonOption3.InstallEventHandlers();
				this.buttonOption4.InstallEventHandlers();
				this.buttonOption5.InstallEventHandlers();
				this.buttonOption6.InstallEventHandlers();
				this.buttonOption7.InstallEventHandlers();
				this.goRoot.SetActive(false);
			}
			public void Show(MenuMode_MainMenu.MapUI.StateUIData data)
			{
				// A second Show while the panel is open is ignored, so the buttons are not rebuilt
				// under the player.
				if (this.isActive)
				{
					return;
				}
				ServerTime viewFrom;
				MenuMode_MainMenu.BattleLogState pVPBattleLogState = MenuMode_MainMenu.GetPVPBattleLogState(out viewFrom);
				// If the battle log reports an attack, the panel is not opened at all. The player
				// is sent to the battle log, starting from the time returned in viewFrom.
				if (pVPBattleLogState == MenuMode_MainMenu.BattleLogState.Attacked || pVPBattleLogState == MenuMode_MainMenu.BattleLogState.AttackedAndDestroyed)
				{
					MenuMode_MainMenu.DoneShowPVPBattleLog();
					this.CloseUI();
					MenuMode_PVPBattleLog.viewFrom = viewFrom;
					MenuController.TransitionToMode(MenuController.MenuModes.pvpBattleLog);
				}
				else
				{
					if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.PVPMexico_Safehouse)
					{
						TutorialDialog.DoPVPMexico_Safehouse();
					}
					this.stateUIData = data;
					// Both infos are cleared first so values from an earlier Show never survive a
					// failed plot or building lookup.
					this.buildingInfo = null;
					this.upgradedBuildingInfo = null;
					this.plotData = PlayerMapManager.GetPlotData(this.stateIndex);
					if (this.plotData != null)
					{
						this.buildingInfo = MapPlotBuildings.GetFromExternalID(this.plotData.ExternalID);
						if (this.buildingInfo != null)
						{
							// The next level is the building whose ExternalID is one higher; for
							// example, ExternalID 12 looks up 13. A null result means there is no
							// next level, and the upgrade button is then hidden.
							this.upgradedBuildingInfo = MapPlotBuildings.GetFromExternalID(this.plotData.ExternalID + 1);
						}
					}
					this.uiTextBlockTrophyCount.Text = MonoSingletonAuto<ProfileManager>.Instance.Trophies().ToString();
					this.SetShieldText();
					this.uiTextBlockLevel.Text = TextManager.Msg("MAPOPTIONS_PVPPlayer_SubTitle").Replace("<LEVEL>", this.buildingInfo.level.ToString());
					// A TimeTillUpgrade in the past means no build is running, so upgrade is
					// offered when a next level exists. Otherwise cancel and finish are shown, and
					// the level text is rewritten one below buildingInfo.level; for example, level
					// 4 is shown as 3 while the build runs.
					if (this.plotData.TimeTillUpgrade.IsInThePast())
					{
						if (this.upgradedBuildingInfo != null)
						{
							this.ShowButton(this.buttonOption1, "MAPOPTIONS_PVPEnemy_ButtonText_UpgradeSafehouse", "PVP_Upgrade_Safehouse", this.colourCircleGreen, new Action<UIControl>(this.OnClickUpgradeSafehouse));
						}
						else
						{
							this.HideButton(this.buttonOption1);
						}
						this.HideButton(this.buttonOption2);
					}
					else
					{
						this.ShowButton(this.buttonOption1, "MAPOPTIONS_ButtonText_Cancel", "ButtonIcons_MapCancel", this.colourCircleRed, new Action<UIControl>(this.OnClickCancelBuild));
						this.ShowButton(this.buttonOption2, "MAPOPTIONS_ButtonText_Finish", "ButtonIcons_MapFinish", this.colourCircleGreen, new Action<UIControl>(this.OnClickFinishBuild));
						this.uiTextBlockLevel.Text = TextManager.Msg("MAPOPTIONS_PVPPlayer_SubTitle").Replace("<LEVEL>", (this.buildingInfo.level - 1).ToString());
					}
					this.ShowButton(this.buttonOption3, "MAPOPTIONS_PVPEnemy_ButtonText_UpgradeDefences", "PVP_Upgrade_Defenders", this.colourCircleGreen, new Action<UIControl>(this.OnClickUpgradeDefences));
					this.ShowButton(this.buttonOption4, "MAPOPTIONS_PVPEnemy_ButtonText_AssignDefenders", "PVP_Assign_Defenders", this.colourCircleGreen, new Action<UIControl>(this.OnClickAssignDefenders));
					this.ShowButton(this.buttonOption5, "MAPOPTIONS_PVPEnemy_ButtonText_TestDefences", "PVP_Test_Defenders", this.colourCircleGreen, new Action<UIControl>(this.OnClickTestDefences));
					this.ShowButton(this.buttonOption6, "MAPOPTIONS_PVPEnemy_ButtonText_Protect", "PVP_Protect", this.colourCircleGreen, new Action<UIControl>(this.OnClickProtect));
					this.HideButton(this.buttonOption7);
					List<MetaPvPBattleLog> pvpBattleLog = MonoSingletonAuto<ProfileManager>.Instance.PvpBattleLog;
					// The battle log button is enabled only when the log exists and has at least
					// one entry.
					this.buttonMenu.EnableButton(pvpBattleLog != null && pvpBattleLog.Count > 0);
					this.ShowUI();
				}
			}
			/// <summary>
			/// The shield ends one hour before PvpData.ShieldTime. For example, a ShieldTime of
			/// 10:00 with a server time of 08:30 leaves 30 minutes. The text is blank with no
			/// PvpData, or when under one second remains.
			/// </summary>
			private void SetShieldText()
			{
				string text = string.Empty;
				if (MonoSingletonAuto<ProfileManager>.Instance.PvpData != null)
				{
					DateTime shieldEnd = MonoSingletonAuto<ProfileManager>.Instance.PvpData.ShieldTime.Time() - TimeSpan.FromHours(1.0);
					TimeSpan timeSpan = shieldEnd - MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
					if (timeSpan.TotalSeconds >= 1.0)
					{
						text = TextManager.Msg("MAPOPTIONS_PVPPlayer_Shield").Replace("<TIME>", MenuMode_Helpers.FormatTime(timeSpan));
					}
				}
				this.uiTextBlockShield.Text = text;
			}
			/// <summary>
			/// Runs every frame, but only while the panel is open. This keeps the resource
			/// highlight current and makes the shield countdown tick.
			/// </summary>
			public override void Update()
			{
				base.Update();
				if (!this.isActive)
				{
					return;
				}
				if (this.stateUIData != null)
				{
					this.UpdateHighlight(this.stateUIData.resourceItem.buildingMaterial, this.stateUIData.resourceItem.uiIconImage);
				}
				this.SetShieldText();
			}
			/// <summary>
			/// Does nothing when the panel is already closed. Otherwise it closes the base panel
			/// and then undoes the highlight that Update applied.
			/// </summary>
			public override void CloseUI()
			{
				if (!this.isActive)
				{
					return;
				}
				base.CloseUI();
				this.ResetHighlight(this.stateUIData.resourceItem.buildingMaterial, this.stateUIData.resourceItem.uiIconImage);
			}
			public override void Shutdown()
			{
				this.buttonMenu.RestoreToOriginal();
				base.Shutdown();
			}
			public bool IsButtonPressed()
			{
				// True while any one of the eight bound buttons is in the Pressed state.
				bool anyPressed = this.buttonMenu.GetUIButton().State == UIControl.StateType.Pressed || this.buttonOption1.GetUIButton().State == UIControl.StateType.Pressed || this.buttonOption2.GetUIButton().State == UIControl.StateType.Pressed || this.buttonOption3.GetUIButton().State == UIControl.StateType.Pressed || this.buttonOption4.GetUIButton().State == UIControl.StateType.Pressed || this.buttonOption5.GetUIButton().State == UIControl.StateType.Pressed || this.buttonOption6.GetUIButton().State == UIControl.StateType.Pressed || this.buttonOption7.GetUIButton().State == UIControl.StateType.Pressed;
				return anyPressed;
			}
			private void OnClickMenu(UIControl uiControl)
			{
				// Opens the battle log whatever its state. The returned state is ignored and only
				// viewFrom is kept.
				this.CloseUI();
				ServerTime viewFrom;
				MenuMode_MainMenu.GetPVPBattleLogState(out viewFrom);
				MenuMode_PVPBattleLog.viewFrom = viewFrom;
				MenuController.TransitionToMode(MenuController.MenuModes.pvpBattleLog);
			}
			/// <summary>
			/// The panel closes first. The next level's minLevel is compared with the mansion
			/// level. If the level is high enough, the upgrade details open for the current
			/// building's needed card; if that card is not a PropertyCardDefinition, nothing opens.
			/// If not, a denial dialog shows the required minLevel.
			/// </summary>
			private void OnClickUpgradeSafehouse(UIControl uiControl)
			{
				this.CloseUI();
				int mansionLevel = PlayerMapManager.GetMansionLevel();
				bool canUpgrade = mansionLevel >= this.upgradedBuildingInfo.minLevel;
				if (canUpgrade)
				{
					PropertyCardDefinition propertyCardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(this.buildingInfo.neededCard) as PropertyCardDefinition;
					if (propertyCardDefinition != null)
					{
						MenuMode_PropertyDetails.ShowForUpgrade(this.stateIndex, propertyCardDefinition, this.buildingInfo, this.upgradedBuildingInfo);
					}
				}
				else
				{
					ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
					if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
					{
						modalDialog.SetActionHandler(null, true);
						modalDialog.SetCloseHandler(null, true);
						modalDialog.InvokeDialogForText(TextManager.Msg("MAPOPTIONS_UpgradeDenied_Title"), TextManager.Msg("MAPOPTIONS_UpgradeDenied_Desc").Replace("<VALUE>", this.upgradedBuildingInfo.minLevel.ToString()), TextManager.Msg("MAPOPTIONS_UpgradeDenied_Action"));
					}
				}
				// The tutorial step runs after either branch, whether the upgrade was allowed or
				// denied.
				if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("pvpUpgradeSafehouse"))
				{
					TutorialDialog.PVPUpgradeSafehouse();
				}
			}
			private void OnClickUpgradeDefences(UIControl uiControl)
			{
				MenuController.TransitionToMode(MenuController.MenuModes.pvpUpgradeDefences);
			}
			private void OnClickAssignDefenders(UIControl uiControl)
			{
				MenuController.TransitionToMode(MenuController.MenuModes.pvpAssignDefenders);
			}
			private void OnClickTestDefences(UIControl uiControl)
			{
				MenuMode_Helpers.TestPVPDefences(null, 1);
			}
			private void OnClickProtect(UIControl uiControl)
			{
				MonoSingleton<MenuController>.Instance.StartCoroutine(this.OnClickProtect_Async());
			}
			/// <summary>
			/// The wait dialog covers loading the PVP scenes and modes. The shield purchase dialog
			/// is looked up only after that load has finished.
			/// </summary>
			private IEnumerator OnClickProtect_Async()
			{
				UIHelper.ShowServerWaitDialog(0.06666667f);
				yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuController>.Instance.LoadScenesAndModes("PVP"));
				UIHelper.DismissServerWaitDialog();
				ModalPVPPurchaseShieldDialog modalDialog = ModalPVPPurchaseShieldDialog.FindDialogObject("UI");
				if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					modalDialog.InvokeDialog();
				}
				yield break;
			}
			private void OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
			{
				// The server error string is fetched only for Rejected; Ok and Cancelled send an
				// empty string.
				string errorString = (errorCode != AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected) ? string.Empty : MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString();
				MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(errorCode, errorString, "Map_Skip_Build", string.Empty, 1, MenuMode_Helpers.cachedPurchaseCost_CashSpent, MenuMode_Helpers.cachedPurchaseCost_GoldSpent, 0, false);
			}
			private void OnClickDoSkipBuildTime(UIControl uiControl)
			{
				// Top strip updates are suspended while the purchase and request run. Every path
				// resumes them: cancel, server success and server error.
				ModalTopStripDialog.SuspendUpdate();
				MenuMode_Helpers.AttemptPurchaseWithCash(this.cachedCostToSkipBuild, delegate(bool purchaseCancelled)
				{
					if (!purchaseCancelled)
					{
						UIHelper.ShowServerWaitDialog(-1f);
						MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();
						MonoSingletonAuto<ProfileManager>.Instance.RequestPlotSkipBuild(this.stateIndex, delegate(bool errorOccurred)
						{
							UIHelper.DismissServerWaitDialog();
							ModalTopStripDialog.ResumeUpdate();
							if (!errorOccurred)
							{
								// On success the map's resource icons are flagged for refresh and
								// the panel closes. On failure the panel stays open and the server
								// error handler runs.
								MenuMode_MainMenu.MapUI.refreshResourceIcons = true;
								this.OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Ok);
								this.CloseUI();
							}
							else
							{
								this.OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected);
								ServerErrorHandler.ProcessServerError();
							}
						});
					}
					else
					{
						this.OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
						ModalTopStripDialog.ResumeUpdate();
					}
				});
			}
			private void OnClickSkipBuildTime(UIControl uiControl)
			{
				// Cost is the ceiling of build seconds times 0.05 times architectSecondsToCash.
				// For example, 3600 seconds with a rate of 2 costs 360, and with a rate of 0.5
				// costs 90.
				this.cachedCostToSkipBuild = Mathf.CeilToInt((float)this.buildingInfo.GetAdjustedBuildTime().TotalSeconds * 0.05f * MetaConstsManager.metaConsts.architectSecondsToCash);
				// A cost of zero or less opens no dialog, so the click does nothing.
				if (this.cachedCostToSkipBuild > 0)
				{
					ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
					if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
					{
						modalDialog.SetActionHandler(new Action<UIControl>(this.OnClickDoSkipBuildTime), true);
						modalDialog.SetCloseHandler(null, true);
						modalDialog.InvokeDialogForSoftCurrency(TextManager.Msg("MAPOPTIONS_SkipBuildTime_Title"), TextManager.Msg("MAPOPTIONS_SkipBuildTime_Desc"), this.cachedCostToSkipBuild);
					}
				}
			}
			private void OnClickDoCancelBuild(UIControl uiControl)
			{
				// The build's total duration runs from start to scheduled end, and the elapsed
				// time runs from start to the current server time. Both are captured before the
				// request and are only used in the abort analytics.
				UIHelper.ShowServerWaitDialog(-1f);
				MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();
				TimeSpan tsBuildDuration = this.plotData.TimeTillUpgrade.Time() - this.plotData.TimeStartedUpgrade.Time();
				TimeSpan tsBuildElapsed = this.plotData.TimeStartedUpgrade.SpanFromServer();
				MonoSingletonAuto<ProfileManager>.Instance.RequestPlotCancelBuild(this.stateIndex, delegate(bool errorOccurred)
				{
					UIHelper.DismissServerWaitDialog();
					if (!errorOccurred)
					{
						// Analytics are logged only after the server confirms the cancel, and the
						// refund columns are sent as zero.
						MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerInitiatesBuildAction(AnalyticsDataManager.BuildActions.Abort, this.buildingInfo.neededCard, this.buildingInfo.level, tsBuildElapsed, tsBuildDuration, 0, 0);
						MenuMode_MainMenu.MapUI.refreshResourceIcons = true;
						this.CloseUI();
					}
					else
					{
						ServerErrorHandler.ProcessServerError();
					}
				});
			}
			private void OnClickCancelBuild(UIControl uiControl)
			{
				// Cancel opens a confirm dialog, and confirming runs OnClickDoCancelBuild. The
				// refund fraction is shown as a whole percent; for example, a buildCancelRefund of
				// 0.5 shows 50.
				ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
				if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					modalDialog.SetActionHandler(new Action<UIControl>(this.OnClickDoCancelBuild), true);
					modalDialog.SetCloseHandler(null, true);
					modalDialog.InvokeDialogForText(TextManager.Msg("MAPOPTIONS_Cancel_Title"), TextManager.Msg("MAPOPTIONS_Cancel_Desc").Replace("<VALUE>", Mathf.RoundToInt(MetaConstsManager.metaConsts.buildCancelRefund * 100f).ToString()), TextManager.Msg("MAPOPTIONS_Cancel_Action"));
				}
			}
			private void OnClickDoFinishBuild(UIControl uiControl)
			{
				// Charges the gold amount as last updated by the dialog. Cancelling the purchase
				// logs a Cancelled purchase and closes the panel.
				MenuMode_Helpers.AttemptPurchaseWithGold(this.onClickFinishBuild_GoldAmount, delegate(bool purchaseCancelled)
				{
					if (!purchaseCancelled)
					{
						UIHelper.ShowServerWaitDialog(-1f);
						MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();
						// Duration and elapsed time are captured before the request, the same way
						// as for cancel, and feed the Skip build action analytics.
						TimeSpan tsBuildDuration = this.plotData.TimeTillUpgrade.Time() - this.plotData.TimeStartedUpgrade.Time();
						TimeSpan tsBuildElapsed = this.plotData.TimeStartedUpgrade.SpanFromServer();
						MonoSingletonAuto<ProfileManager>.Instance.RequestPlotFinishBuild(this.stateIndex, delegate(bool errorOccurred)
						{
							UIHelper.DismissServerWaitDialog();
							if (!errorOccurred)
							{
								MenuMode_MainMenu.MapUI.refreshResourceIcons = true;
								// On success, the cash and gold totals cached by the purchase are
								// reported along with the gold amount charged.
								// OnClickDoFinishBuildAnalytics is used only for the rejected and
								// cancelled outcomes.
								MonoSingletonAuto<AnalyticsDataManager>.Instance.SpendCash(MenuMode_Helpers.cachedPurchaseCost_CashSpent);
								MonoSingletonAuto<AnalyticsDataManager>.Instance.SpendGold(MenuMode_Helpers.cachedPurchaseCost_GoldSpent);
								MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerInitiatesBuildAction(AnalyticsDataManager.BuildActions.Skip, this.buildingInfo.neededCard, this.buildingInfo.level, tsBuildElapsed, tsBuildDuration, 0, this.onClickFinishBuild_GoldAmount);
								this.CloseUI();
							}
							else
							{
								this.OnClickDoFinishBuildAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected);
								ServerErrorHandler.ProcessServerError();
							}
						});
					}
					else
					{
						this.OnClickDoFinishBuildAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
						this.CloseUI();
					}
				}, null);
			}
			private void OnClickDoFinishBuildAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
			{
				// Same as the skip build analytics, but logged under the finish build item name.
				string errorString = (errorCode != AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected) ? string.Empty : MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString();
				MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(errorCode, errorString, "Map_Finish_Build", string.Empty, 1, MenuMode_Helpers.cachedPurchaseCost_CashSpent, MenuMode_Helpers.cachedPurchaseCost_GoldSpent, 0, false);
			}
			private void OnClickFinishBuild(UIControl uiControl)
			{
				float wipProgress;
				TimeSpan wipTimeLeft;
				// The remaining build time is converted to gold. At zero gold the build needs no
				// payment, so the panel just closes.
				PlayerMapManager.GetBuildingProgress(this.plotData, out wipProgress, out wipTimeLeft);
				this.onClickFinishBuild_GoldAmount = MetaConstsManager.TimeToGold(wipTimeLeft);
				if (this.onClickFinishBuild_GoldAmount > 0)
				{
					ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
					if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
					{
						modalDialog.SetActionHandler(new Action<UIControl>(this.OnClickDoFinishBuild), true);
						modalDialog.SetCloseHandler(null, true);
						modalDialog.InvokeDialogForHardCurrency(TextManager.Msg("MAPOPTIONS_Finish_Title"), TextManager.Msg("MAPOPTIONS_Finish_Desc"), this.onClickFinishBuild_GoldAmount);
						// Runs on each dialog update, recomputing the price from the build time
						// left. The dialog's amount changes only when the gold value changes, and
						// the dialog is dismissed once the price reaches zero.
						modalDialog.SetUserUpdateDelegate(delegate
						{
							float currentProgress;
							TimeSpan currentTimeLeft;
							PlayerMapManager.GetBuildingProgress(this.plotData, out currentProgress, out currentTimeLeft);
							int goldAmount = MetaConstsManager.TimeToGold(currentTimeLeft);
							if (this.onClickFinishBuild_GoldAmount != goldAmount)
							{
								this.onClickFinishBuild_GoldAmount = goldAmount;
								if (this.onClickFinishBuild_GoldAmount > 0)
								{
									modalDialog.SetHardCurrencyAmount(this.onClickFinishBuild_GoldAmount);
								}
								else
								{
									modalDialog.DismissDialog();
								}
							}
						});
					}
				}
				else
				{
					this.CloseUI();
				}
			}
		}
		/// <summary>
		/// Tracks a one-finger pan: the finger's ID, where it started, how far it moved, and the
		/// last position counted as good.
		/// </summary>
		private sealed class TouchPanData
		{
			public bool isActive;
			public int fingerID;
			public Vector2 initialPosition = Vector2.zero;
			public Vector2 deltaPosition = Vector2.zero;
			public Vector2 lastGoodPosition = Vector2.zero;
		}
		/// <summary>
		/// Tracks a two-finger pinch by both finger IDs and the last distance counted as good
		/// between them.
		/// </summary>
		private sealed class TouchPinchZoomData
		{
			public bool isActive;
			public int fingerID_A;
			public int fingerID_B;
			public float lastGoodDistance;
		}
	}
	/// <summary>
	/// The battle log's state. Attacked and AttackedAndDestroyed make the safehouse panel's Show
	/// open the battle log instead of the panel.
	/// </summary>
	public enum BattleLogState
	{
		None,
		Attacked,
		AttackedAndDestroyed
	}
}
