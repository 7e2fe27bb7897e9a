/*
 * Builds and drives the clickable items on the main menu map, and routes clicks on a state index
 * to the right action. ResourceItemRaw copies a 3D map item prefab and finds its named UI
 * children. It also loads a material by path in the background and keeps only the result for the
 * path it last asked for. MapUI's click handlers use each state's place to choose an action: buy
 * an available plot, collect a chest, open a tribute, build on an empty plot, collect cash or
 * cards, extort, or show PVP and special-building dialogs. Server requests show a wait dialog or
 * hold the top strip's updates until the callback runs. The handlers share static selection
 * indices and UITutorialArrowHelpers.tutorialType, which several branches check and advance.
 */
using System;
using System.Collections.Generic;
using ZALVATIA;
using Fabric;
using UnityEngine;

public sealed partial class MenuMode_MainMenu : MenuMode
{
	public sealed partial class MapUI
	{
		public partial class ResourceItemRaw
		{
			/// <summary>
			/// Copied once from the root's Offset during construction and never refreshed here.
			/// </summary>
			public Vector2 corner;

			public UIElement uiRoot;

			public UIButton uiButton;

			public UIImage uiIconImage;

			public UIElement uiElementBankrupt;

			public TimelineController bankruptTimelineController;

			public UIButton uiHasIncomeButton;

			public UIElement uiElementHasIncome;

			public UIImage uiImageHasIncome;

			public UIImage uiImageHasIncomeBackground;

			public UIImage uiImageLevelBar;

			public UITextBlock uiTextBlockHasIncome;

			public UITextBlock uiTextBlockIncomeValue;

			public UIElement uiElementProgressRoot;

			public UITextBlock uiTextBlockTimeLeft;

			public UIImage uiImageProgressIcon;

			/// <summary>
			/// Created by the field initializer so the constructor can bind it to an element
			/// straight away.
			/// </summary>
			public XUIProgressBar progressBar = new XUIProgressBar();

			public XUIProgressCircle progressCircle = new XUIProgressCircle();

			public GameObject goEffectRoot;

			public GameObject goEffectAttachRoot;

			public GameObject goUIEffectAttachRoot;

			public GameObject go3DMapItem;

			public GameObject goBuildingModel;

			public Material buildingMaterial;

			/// <summary>
			/// The state index given to the constructor; the two buttons also carry it as UserData.
			/// </summary>
			public int stateID;

			public float buildingModelScaleFactor = 1f;

			/// <summary>
			/// Path of the most recent LoadMaterial request. MaterialLoaded drops any callback for
			/// a different path, so a slow earlier load cannot overwrite a newer one.
			/// </summary>
			private string materialAsset = string.Empty;

			/// <summary>
			/// Becomes true only after the asset manager accepts the loaded asset through AddAsset;
			/// a failed or rejected load leaves it false.
			/// </summary>
			private bool materialLoaded;

			public Camera mapCamera;

			/// <summary>
			/// Every lookup below uses a fixed child name, so the prefab must contain each of them.
			/// </summary>
			public ResourceItemRaw(int stateIndex, GameObject goEffectAttachRoot, GameObject goUIEffectAttachRoot)
			{
				this.stateID = stateIndex;
				// The copy is made disabled and with no parent.
				this.go3DMapItem = Helper.InstantiateDisabled(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabUIMap3DResourceItem, null);
				// Unity does not call Awake on components of an inactive object. So each
				// PrefabLink, including those on inactive children (the true argument), is woken
				// by hand before the named lookups below.
				PrefabLink[] componentsInChildren = this.go3DMapItem.GetComponentsInChildren<PrefabLink>(true);
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					componentsInChildren[i].Awake();
				}
				this.uiRoot = Helper.FindInChildren<UIRoot>(this.go3DMapItem, "Root");
				this.corner = this.uiRoot.Offset;
				this.uiButton = Helper.FindInChildren<UIButton>(this.uiRoot, "ResourceButton");
				// Both buttons get the same UserData. BuildCombinedIndex returns its input
				// unchanged, so state 7 is stored as 7, and ExtractStateIndex(7) gives back 7.
				this.uiButton.UserData = ResourceItemRaw.BuildCombinedIndex(stateIndex);
				this.uiHasIncomeButton = Helper.FindInChildren<UIButton>(this.uiRoot, "HasIncomeButton");
				this.uiHasIncomeButton.UserData = ResourceItemRaw.BuildCombinedIndex(stateIndex);
				this.uiIconImage = Helper.FindInChildren<UIImage>(this.uiRoot, "Image:Icon");
				this.uiElementBankrupt = Helper.FindInChildren<UIElement>(this.uiRoot, "Grid:Bankrupt");
				this.bankruptTimelineController = Helper.FindInChildren<TimelineController>(this.uiElementBankrupt, "Timeline Controller Bankrupt");
				this.uiElementHasIncome = Helper.FindInChildren<UIElement>(this.uiRoot, "Grid:HasIncome");
				// The z-index scales with the UI definition scalar, and the int cast truncates
				// toward zero. A scalar of 1 gives -40, 2 gives -80, and 1.5 gives -60.
				this.uiElementHasIncome.ZIndex = (int)(-40f * UIManager.DefinitionScalar);
				this.uiTextBlockHasIncome = Helper.FindInChildren<UITextBlock>(this.uiRoot, "TextBlock:HasIncome");
				this.uiImageHasIncome = Helper.FindInChildren<UIImage>(this.uiRoot, "Image: HasIncome");
				this.uiImageHasIncomeBackground = Helper.FindInChildren<UIImage>(this.uiRoot, "Image: HasIncomeBackground");
				this.uiImageLevelBar = Helper.FindInChildren<UIImage>(this.uiRoot, "Image: LevelBar");
				this.goEffectRoot = Helper.FindInChildren(this.uiRoot.gameObject, "Particle Root");
				this.goEffectAttachRoot = goEffectAttachRoot;
				this.goUIEffectAttachRoot = goUIEffectAttachRoot;
				this.uiTextBlockIncomeValue = Helper.FindInChildren<UITextBlock>(this.uiRoot, "TextBlock:IncomeValue");
				// With an attach root given, the income value text moves out of this item's
				// hierarchy and under that root. With no root it stays under uiRoot.
				if (this.goUIEffectAttachRoot != null)
				{
					Helper.SetParentLocal(this.uiTextBlockIncomeValue.transform, this.goUIEffectAttachRoot.transform);
				}
				// The text is put on layer 13 and hidden; it stays inactive until some other code
				// shows it.
				Helper.SetLayer(this.uiTextBlockIncomeValue.gameObject, 13, false);
				this.uiTextBlockIncomeValue.gameObject.SetActive(false);
				this.uiElementProgressRoot = Helper.FindInChildren<UIElement>(this.uiRoot, "Grid:Progress");
				this.uiTextBlockTimeLeft = Helper.FindInChildren<UITextBlock>(this.uiRoot, "TextBlock:TimeLeft");
				this.uiImageProgressIcon = Helper.FindInChildren<UIImage>(this.uiRoot, "Image:ProgressIcon");
				// The bar is set to a normalised 0 to 1 range, with its own text turned off.
				this.progressBar.Bind(Helper.FindInChildren<UIElement>(this.uiRoot, "Progress"));
				this.progressBar.ShowText(false);
				this.progressBar.SetValues(0f, 1f);
				this.progressBar.SetRange(0f, 1f);
				// The circle is bound to the same "Grid:HasIncome" element as uiElementHasIncome,
				// and also works on a 0 to 1 range.
				this.progressCircle.Bind(Helper.FindInChildren<UIElement>(this.uiRoot, "Grid:HasIncome"));
				this.progressCircle.SetValues(0f, 1f);
				this.progressCircle.SetRange(0f, 1f);
			}

			/// <summary>
			/// An identity mapping: the combined index is the state index itself. ExtractStateIndex
			/// is its inverse.
			/// </summary>
			public static int BuildCombinedIndex(int state)
			{
				return state;
			}

			public static int ExtractStateIndex(int combined)
			{
				return combined;
			}

			/// <summary>
			/// CleanUp runs first. Then the path is recorded and the loaded flag cleared before the
			/// load starts, so MaterialLoaded compares against the new path. If LoadMaterial is
			/// called twice before the first load finishes, only the second path's callback gets
			/// past the check in MaterialLoaded.
			/// </summary>
			public void LoadMaterial(string materialPath)
			{
				this.CleanUp();
				this.materialAsset = materialPath;
				this.materialLoaded = false;
				MonoSingletonAuto<CardMaterialManager>.Instance.LoadAsset(materialPath, new AssetManager.AssetLoadedDelegate(this.MaterialLoaded), CardDefinitionManager.CardGFXType.MapModel);
			}

			/// <summary>
			/// Gets the MapModel material path for the given card id and icon from
			/// CardDefinitionManager, then goes through the single-path overload.
			/// </summary>
			public void LoadMaterial(string friendlyID, string icon)
			{
				string materialPath = MonoSingletonAuto<CardDefinitionManager>.Instance.RequestCardImageMaterialPath(friendlyID, CardDefinitionManager.CardGFXType.MapModel, icon);
				this.LoadMaterial(materialPath);
			}

			/// <summary>
			/// Called back by the load started in LoadMaterial. It accepts only the asset whose
			/// path matches materialAsset, ignoring case.
			/// </summary>
			public void MaterialLoaded(AssetRef aref)
			{
				if (!string.Equals(this.materialAsset, aref.AssetPath, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}
				// A load that produced no asset unloads its entry and clears the loading flag for
				// that path. The material is not assigned and materialLoaded stays false.
				if (aref.Asset == null)
				{
					MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset(aref.AssetPath);
					MonoSingletonAuto<CardMaterialManager>.Instance.ClearLoadingFlag(aref.AssetPath);
				}
				else
				{
					// The material is assigned only if AddAsset succeeds; otherwise the asset is
					// unloaded again and nothing is applied.
					if (MonoSingletonAuto<CardMaterialManager>.Instance.AddAsset(aref.AssetPath))
					{
						// This can differ from the requested path only in letter case, since the
						// match above ignores case.
						this.materialAsset = aref.AssetPath;
						this.materialLoaded = true;
						this.AssignMaterialToPlot(aref);
					}
					else
					{
						MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset(aref.AssetPath);
					}
				}
			}
		}

		/// <summary>
		/// Starts a cash purchase of an available state. On confirmation it sends an unlock request
		/// whose reply goes to OnServerResponsePlotUnlock.
		/// </summary>
		private void PurchaseState(int stateIndex)
		{
			// At the three BuildMobBank tutorial steps, a purchase is blocked while a free plot
			// exists (GetFreePlotID returns 0 or more). A negative id lets the purchase go on.
			if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("buildMobBank"))
			{
				if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.BuildMobBank_Intro)
				{
					int freePlotID = PlayerMapManager.GetFreePlotID();
					if (freePlotID >= 0)
					{
						return;
					}
				}
			}
			// States not in plotIndicesAvailable cannot be bought; the call does nothing for them.
			if (!this.plotIndicesAvailable.Contains(stateIndex))
			{
				return;
			}
			// Top-strip updates are suspended before the cash prompt. The cancel branch resumes
			// them; the confirm branch leaves them suspended while the server request runs.
			ModalTopStripDialog.SuspendUpdate();
			MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();
			MenuMode_Helpers.AttemptPurchaseWithCash(PlayerMapManager.GetCostToPurchase(stateIndex), delegate(bool purchaseCancelled)
			{
				if (!purchaseCancelled)
				{
					UIHelper.ShowServerWaitDialog(-1f);
					// Both indices are set before the unlock request is sent, so they are in place
					// when the response callback runs.
					MenuMode_MainMenu.MapUI.selectedBuildMobBankStateIndex = stateIndex;
					this.purchaseStateIndex = stateIndex;
					MonoSingletonAuto<ProfileManager>.Instance.RequestPlotUnlock(stateIndex, new ServerDataManager.ServerResponseDel(this.OnServerResponsePlotUnlock));
				}
				else
				{
					this.PurchaseStatedAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
					ModalTopStripDialog.ResumeUpdate();
				}
			});
		}

		/// <summary>
		/// Selects a state from code as if its resource icon were clicked, with a highlight time of
		/// 1.
		/// </summary>
		public void SelectStateIcon(int stateIndex)
		{
			this.OnClickResourceIcon(stateIndex, 1f);
		}

		/// <summary>
		/// An available plot goes to the purchase flow. Otherwise the state index is used as a
		/// chest ID, and only chests whose ActiveTime has passed are handled.
		/// </summary>
		private void OnClickStateIcon(int stateIndex)
		{
			if (this.plotIndicesAvailable.Contains(stateIndex))
			{
				this.PurchaseState(stateIndex);
			}
			else
			{
				MetaChest metaChest = MonoSingletonAuto<ProfileManager>.Instance.Chests.Find((MetaChest x) => x.ID == stateIndex);
				if (metaChest != null && metaChest.ActiveTime.IsInThePast())
				{
					if (metaChest.IsChest())
					{
						MenuMode_MainMenu.MapUI.StateUIData stateUIData = this.stateUIData[stateIndex];
						MenuMode_MainMenu.MapUI.StateUIData.NotificationItem notificationUIItem = stateUIData.notificationItem;
						// The first reward string is split on ':' and its second field read as
						// gold. For example, "x:250" gives 250. A second field that is not an
						// integer skips the gold effect, and gainedGold stays 0 for analytics.
						string[] array = metaChest.Rewards[0].Split(new char[]
						{
							':'
						});
						int gainedGold = 0;
						if (int.TryParse(array[1], out gainedGold))
						{
							// The gold effect plays before the collect request is sent, so it
							// shows even if the server later reports an error.
							notificationUIItem.PlayEffectGold(gainedGold);
						}
						UIHelper.ShowServerWaitDialog(-1f);
						MonoSingletonAuto<ProfileManager>.Instance.RequestChestCollect(stateIndex, delegate(bool errorOccurred)
						{
							UIHelper.DismissServerWaitDialog();
							if (!errorOccurred)
							{
								MonoSingletonAuto<AnalyticsDataManager>.Instance.EarnGold(gainedGold);
								// After a good collect, HandleChestClick runs only if the state
								// has not become an available plot meanwhile.
								if (!this.plotIndicesAvailable.Contains(stateIndex))
								{
									notificationUIItem.HandleChestClick(metaChest);
								}
							}
							else
							{
								ServerErrorHandler.ProcessServerError();
							}
						});
					}
					else
					{
						// A non-chest entry opens the tribute dialog. It is marked seen and its
						// notification resynced first. If the dialog is missing or its camera
						// cannot be set, nothing happens, and the tribute is not marked.
						ModalMapStateRequestDialog modalMapStateRequestDialog = ModalMapStateRequestDialog.FindDialogObject("UI");
						if (modalMapStateRequestDialog != null && modalMapStateRequestDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
						{
							PlayerMapManager.MarkTributeAsSeen(metaChest.InternalID);
							MenuMode_MainMenu.MapUI.StateUIData stateUIData2 = this.stateUIData[stateIndex];
							MenuMode_MainMenu.MapUI.StateUIData.NotificationItem notificationUIItem2 = stateUIData2.notificationItem;
							notificationUIItem2.Resync();
							modalMapStateRequestDialog.InvokeDialog(metaChest);
						}
					}
				}
			}
		}

		/// <summary>
		/// The main router for resource icon clicks. Before the map is set up, a click only picks
		/// the home state. After that, the branches are: the PVP plot, an empty plot, a plot still
		/// being built, an idle built plot, and a built plot with something to collect, split by
		/// benefit type.
		/// </summary>
		private void OnClickResourceIcon(int stateIndex, float highlightTime)
		{
			if (!PlayerMapManager.GetMapIsSetup())
			{
				//If map isn't setup, select the plot icon as the home state.
				selectedPickHomeStateIndex = stateIndex;
				// The chosen name is shown in the pick-home-state prompt; the server request
				// happens later, in OnClickPickedHomeState.
				this.uiTextBlockPHSStateName.Text = MapPlotData.GetLocalisedName(MenuMode_MainMenu.MapUI.selectedPickHomeStateIndex);
			}
			else
			{
				// The highlight time is handed to the options UI and open lists are closed before
				// any branch, so every later branch sees both.
				this.propertyOptionsUI.highlightTime = highlightTime;
				this.CloseLists();
				// The PVP plot has three results: a disabled dialog, the PVP options panel, or a
				// not-playable dialog that names the unlock level.
				if (stateIndex == MetaConstsManager.metaConsts.pvpMexicoPlotID)
				{
					if (!MetaConstsManager.metaConsts.pvpEnabled)
					{
						ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
						if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
						{
							modalDialog.SetActionHandler(null, true);
							modalDialog.SetCloseHandler(null, true);
							modalDialog.InvokeDialogForText(TextManager.Msg("PVP_TITLE_Disabled"), TextManager.Msg("PVP_BODY_Disabled"), TextManager.Msg("PVP_BTN_Disabled"));
						}
					}
					else if (MonoSingletonAuto<PVPManager>.Instance.PVPIsPlayable())
					{
						this.pvpPlayerPropertyOptionsUI.Show(this.stateUIData[stateIndex]);
						MenuController.ForceUIRootUpdate(MenuMode_MainMenu.modeScene);
					}
					else
					{
						ModalDialog modalDialog2 = ModalDialog.FindDialogObject("UIRoot:Dialog");
						if (modalDialog2 != null && modalDialog2.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
						{
							modalDialog2.SetActionHandler(null, true);
							modalDialog2.SetCloseHandler(null, true);
							// The <LEVEL> placeholder is replaced with the configured PVP unlock
							// level.
							modalDialog2.InvokeDialogForText(TextManager.Msg("PVP_TITLE_NotPlayable"), TextManager.Msg("PVP_BODY_NotPlayable").Replace("<LEVEL>", MetaConstsManager.metaConsts.pvpUnlockAtLevel.ToString()), TextManager.Msg("PVP_BTN_NotPlayable"));
						}
					}
				}
				else
				{
					// A state with no plot data is ignored.
					MetaPlot plotData = PlayerMapManager.GetPlotData(stateIndex);
					if (plotData != null)
					{
						// An ExternalID of 0 sends the player to the property list for this plot,
						// subject to the build cap below.
						if (plotData.ExternalID == 0)
						{
							EventManager.Instance.PostEvent("Hud/Select");
							int maxBuildable = PlayerMapManager.GetMaxBuildable();
							// Building is allowed only below the cap. With 3 owned and a cap of 3,
							// the denied dialog opens, with <VALUE> replaced by 3.
							if (PlayerMapManager.GetNumberOwned() < maxBuildable)
							{
								// Picking a plot during the SelectPlot tutorial step moves the
								// tutorial on to choosing the blueprint.
								if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot)
								{
									UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectMobBankBlueprint;
								}
								MenuMode_PropertyList.Show(stateIndex);
							}
							else
							{
								ModalDialog modalDialog3 = ModalDialog.FindDialogObject("UIRoot:Dialog");
								if (modalDialog3 != null && modalDialog3.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
								{
									modalDialog3.SetActionHandler(null, true);
									modalDialog3.SetCloseHandler(null, true);
									modalDialog3.InvokeDialogForText(TextManager.Msg("MAP_NewBuildDenied_Title"), TextManager.Msg("MAP_NewBuildDenied_Desc").Replace("<VALUE>", maxBuildable.ToString()), TextManager.Msg("MAP_NewBuildDenied_Action"));
								}
							}
						}
						else
						{
							// During the UnlockState and SelectPlot tutorial steps, clicks on
							// built plots do nothing at all.
							bool flag = false;
							switch (UITutorialArrowHelpers.tutorialType)
							{
							case UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState:
							case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot:
								flag = true;
								break;
							}
							if (!flag)
							{
								// When the upgrade time has passed, the plot is treated as ready.
								// Otherwise the in-progress building UI is shown.
								if (plotData.TimeTillUpgrade.IsInThePast())
								{
									// A ready plot with nothing to collect opens the built-plot
									// options instead.
									if (PlayerMapManager.GetDoesPlotHaveResourcesForCollection(plotData))
									{
										MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
										// An ExternalID with no building info, or a benefit type
										// not listed below, does nothing.
										if (info != null)
										{
											switch (info.GetBenefitType())
											{
											case MapPlotBuildings.Info.BenefitType.Cash:
											{
												MenuMode_MainMenu.MapUI.StateUIData stateUIData = this.stateUIData[stateIndex];
												MenuMode_MainMenu.MapUI.StateUIData.ResourceItem resourceUIItem = stateUIData.resourceItem;
												// GetCanCollect and FlagAsCollecting stop a second
												// tap from starting another collect while one is
												// running.
												if (resourceUIItem.GetCanCollect())
												{
													resourceUIItem.FlagAsCollecting();
													// The amount shown is trimmed to what fits under the
													// cash cap. With cash 900, cap 1000 and 250 to
													// collect, 1150 is over by 150, so 100 is shown. The
													// request still sends only the state index.
													int plotResourcesForCollection = PlayerMapManager.GetPlotResourcesForCollection(plotData);
													int num = MonoSingletonAuto<ProfileManager>.Instance.Cash() + plotResourcesForCollection;
													int num2 = MonoSingletonAuto<ProfileManager>.Instance.CalulateCashCap();
													if (num > num2)
													{
														plotResourcesForCollection -= num - num2;
													}
													resourceUIItem.PlayEffectCollect(plotResourcesForCollection);
													resourceUIItem.PlayEffectCollectNumbers(plotResourcesForCollection);
													ModalTopStripDialog.SuspendUpdate();
													int cash = MonoSingletonAuto<ProfileManager>.Instance.Cash();
													
													MonoSingletonAuto<ProfileManager>.Instance.RequestPlotCollect(stateIndex, delegate(bool errorOccurred)
													{
														if (errorOccurred)
														{
															ServerErrorHandler.ProcessServerError();
														}
														// The top-strip update is delayed by the VFX time
														// whether or not the request failed, which ends the
														// suspension started above.
														ModalTopStripDialog.DelayUpdateFor(MenuMode_MainMenu.timeSpanVFXDelay);
													});
												}
												break;
											}
											case MapPlotBuildings.Info.BenefitType.Gacha:
											{
												// Cards are snapshotted before the collect request,
												// and GatherRewards is read only after a good
												// response. That order is what lets the reward list
												// come from the request.
												UIHelper.ShowServerWaitDialog(-1f);
												RewardCardHelper rewardCardHelper = new RewardCardHelper();
												MonoSingletonAuto<ProfileManager>.Instance.SnapshotCards();
												MonoSingletonAuto<ProfileManager>.Instance.RequestPlotCollect(stateIndex, delegate(bool errorOccurred)
												{
													if (!errorOccurred)
													{
														List<MetaCard> list = rewardCardHelper.GatherRewards();
														MenuMode_Helpers.RecordAnalyticsForCardReward(list, "building", info.friendlyID);
														ModalCardRewardDialog modalCardRewardDialog = ModalCardRewardDialog.FindDialogObject("UIRoot:CardRewardDialog");
														if (modalCardRewardDialog != null && modalCardRewardDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
														{
															modalCardRewardDialog.InvokeDialog_Property(list, null);
														}
														UIHelper.DismissServerWaitDialog();
													}
													else
													{
														UIHelper.DismissServerWaitDialog();
														ServerErrorHandler.ProcessServerError();
													}
												});
												break;
											}
											case MapPlotBuildings.Info.BenefitType.Extortion:
											{
												// The built-plot options open for an extortion
												// building before any collect logic, on every click.
												this.propertyOptionsUI.ShowUIForBuilt(stateIndex, this.stateUIData[stateIndex]);
												MenuController.ForceUIRootUpdate(MenuMode_MainMenu.modeScene);
												MenuMode_MainMenu.MapUI.StateUIData stateUIData2 = this.stateUIData[stateIndex];
												MenuMode_MainMenu.MapUI.StateUIData.ResourceItem resourceUIItem2 = stateUIData2.resourceItem;
												float progress;
												string timeString;
												// NotReadyForExtortion is used as the zero value
												// when testing flags. A plot ready for extortion
												// takes two clicks: the first only adds
												// ClickedBeforeExtortion and starts the effect, and
												// the second adds BeingExtorted and collects.
												if (PlayerMapManager.GetResourceProgress(plotData, out progress, out timeString) && resourceUIItem2.extortionState != MenuMode_MainMenu.MapUI.StateUIData.ResourceItem.ExtortionState.NotReadyForExtortion)
												{
													if ((resourceUIItem2.extortionState & MenuMode_MainMenu.MapUI.StateUIData.ResourceItem.ExtortionState.ClickedBeforeExtortion) == MenuMode_MainMenu.MapUI.StateUIData.ResourceItem.ExtortionState.NotReadyForExtortion)
													{
														resourceUIItem2.extortionState |= MenuMode_MainMenu.MapUI.StateUIData.ResourceItem.ExtortionState.ClickedBeforeExtortion;
														resourceUIItem2.UpdateExtortionUI(null, true);
														InitializeEffectExtortion(true, resourceUIItem2);
													}
													else
													{
														resourceUIItem2.extortionState |= MenuMode_MainMenu.MapUI.StateUIData.ResourceItem.ExtortionState.BeingExtorted;
														if (resourceUIItem2.GetCanCollect())
														{
															resourceUIItem2.FlagAsCollecting();
															ModalTopStripDialog.SuspendUpdate();
															this.PlayEffectExtortion(resourceUIItem2, "Fist");
															resourceUIItem2.PlayEffectCollect(1);
															// Cash is read before the request so the gain can be
															// found afterwards. For example, going from 500 to
															// 620 shows 120.
															int cash2 = MonoSingletonAuto<ProfileManager>.Instance.Cash();
															
															MonoSingletonAuto<ProfileManager>.Instance.RequestPlotCollect(stateIndex, delegate(bool errorOccurred)
															{
																resourceUIItem2.FlagAsDoneCollecting();
																if (!errorOccurred)
																{
																	// Plot data is fetched again after the response, so
																	// the bust check uses the updated plot.
																	plotData = PlayerMapManager.GetPlotData(stateIndex);
																	// A busted plot plays the final effect, resets the
																	// extortion state to NotReadyForExtortion, and
																	// switches the options panel to the building view.
																	if (PlayerMapManager.GetIsBust(plotData))
																	{
																		this.PlayEffectExtortion(resourceUIItem2, "FinalFist");
																		EventManager.Instance.PostEvent("Hud/Build_Bankrupt");
																		resourceUIItem2.extortionState = MenuMode_MainMenu.MapUI.StateUIData.ResourceItem.ExtortionState.NotReadyForExtortion;
																		resourceUIItem2.UpdateExtortionUI(plotData, true);
																		this.propertyOptionsUI.ShowUIForBuilding(stateIndex, this.stateUIData[stateIndex], true);
																		MenuController.ForceUIRootUpdate(MenuMode_MainMenu.modeScene);
																	}
																	else
																	{
																		int num4 = MonoSingletonAuto<ProfileManager>.Instance.Cash() - cash2;
																		resourceUIItem2.PlayEffectCollectNumbers(num4);
																		resourceUIItem2.UpdateExtortionUI(plotData, true);
																	}
																	ModalTopStripDialog.DelayUpdateFor(MenuMode_MainMenu.timeSpanVFXDelay);
																}
																else
																{
																	ModalTopStripDialog.DelayUpdateFor(MenuMode_MainMenu.timeSpanVFXDelay);
																	ServerErrorHandler.ProcessServerError();
																}
															});
														}
													}
												}
												break;
											}
											}
										}
									}
									else
									{
										this.propertyOptionsUI.ShowUIForBuilt(stateIndex, this.stateUIData[stateIndex]);
										MenuController.ForceUIRootUpdate(MenuMode_MainMenu.modeScene);
									}
								}
								else
								{
									this.propertyOptionsUI.ShowUIForBuilding(stateIndex, this.stateUIData[stateIndex], false);
									MenuController.ForceUIRootUpdate(MenuMode_MainMenu.modeScene);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Does nothing until the map is set up; otherwise it plays the cinema ad.
		/// </summary>
		private void OnClickCinemaIcon()
		{
			if (!PlayerMapManager.GetMapIsSetup())
			{
				return;
			}
			EventManager.Instance.PostEvent("Hud/Select");
			this.cinemaUI.PlayAd();
		}

		/// <summary>
		/// With daily login active, this switches to the daily login mode; otherwise it only tells
		/// the tutorial dialog that daily login is closed.
		/// </summary>
		private void OnClickPrintFactoryIcon()
		{
			if (!PlayerMapManager.GetMapIsSetup())
			{
				return;
			}
			if (MonoSingletonAuto<DailyLoginManager>.Instance.IsActive())
			{
				EventManager.Instance.PostEvent("Hud/Select");
				MenuController.TransitionToMode(MenuController.MenuModes.dailyLogin);
			}
			else
			{
				TutorialDialog.DoDailyLoginClosed();
			}
		}

		private void OnClickPVPEnemyBaseIcon(int stateIndex)
		{
			if (!PlayerMapManager.GetMapIsSetup())
			{
				return;
			}
			if (!MetaConstsManager.metaConsts.pvpEnabled)
			{
				ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
				if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					modalDialog.SetActionHandler(null, true);
					modalDialog.SetCloseHandler(null, true);
					modalDialog.InvokeDialogForText(TextManager.Msg("PVP_TITLE_DisabledEnemy"), TextManager.Msg("PVP_BODY_DisabledEnemy"), TextManager.Msg("PVP_BTN_DisabledEnemy"));
				}
			}
			else if (!MonoSingletonAuto<PVPManager>.Instance.PVPIsPlayable())
			{
				ModalDialog modalDialog2 = ModalDialog.FindDialogObject("UIRoot:Dialog");
				if (modalDialog2 != null && modalDialog2.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					modalDialog2.SetActionHandler(null, true);
					modalDialog2.SetCloseHandler(null, true);
					modalDialog2.InvokeDialogForText(TextManager.Msg("PVP_TITLE_NotPlayable"), TextManager.Msg("PVP_BODY_NotPlayable").Replace("<LEVEL>", MetaConstsManager.metaConsts.pvpUnlockAtLevel.ToString()), TextManager.Msg("PVP_BTN_NotPlayable"));
				}
			}
			else
			{
				// The enemy base slot is the absolute distance from specialStatePVPEnemyStart. A
				// state 2 away on either side maps to pvpEnemyBaseUI[2].
				int num = ZALVATIA.Math.Abs(stateIndex - MenuMode_MainMenu.specialStatePVPEnemyStart);
				this.pvpEnemyPropertyOptionsUI.Show(this.pvpEnemyBaseUI[num], false);
				MenuController.ForceUIRootUpdate(MenuMode_MainMenu.modeScene);
			}
		}

		private void OnClickArmouredCar()
		{
			if (!PlayerMapManager.GetMapIsSetup())
			{
				return;
			}
			EventManager.Instance.PostEvent("Hud/Select");
			// The click time is stored as local DateTime.Now ticks before the mission starts.
			this.StoreArmouredTruckPlayerPrefs(DateTime.Now.Ticks);
			MenuMode_MainMenu.StartArmouredCarMission();
		}

		/// <summary>
		/// Unlike the other special icons, this one checks the map setup only when deciding whether
		/// to start a mission. So the disabled and level dialogs can show before setup.
		/// </summary>
		private void OnClickCanadaBuilding(int stateIndex)
		{
			if (!MetaConstsManager.metaConsts.canadaEnabled)
			{
				ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
				if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					modalDialog.SetActionHandler(null, true);
					modalDialog.SetCloseHandler(null, true);
					modalDialog.InvokeDialogForText(TextManager.Msg("CANADA_TITLE_Disabled"), TextManager.Msg("CANADA_BODY_Disabled"), TextManager.Msg("CANADA_BTN_Disabled"));
				}
			}
			else if (PlayerPromotionData.GetLevel() < MetaConstsManager.metaConsts.canadaUnlockAtLevel)
			{
				ModalDialog modalDialog2 = ModalDialog.FindDialogObject("UIRoot:Dialog");
				if (modalDialog2 != null && modalDialog2.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					modalDialog2.SetActionHandler(null, true);
					modalDialog2.SetCloseHandler(null, true);
					modalDialog2.InvokeDialogForText(TextManager.Msg("CANADA_TITLE_NotPlayable"), TextManager.Msg("CANADA_BODY_NotPlayable").Replace("<LEVEL>", MetaConstsManager.metaConsts.canadaUnlockAtLevel.ToString()), TextManager.Msg("CANADA_BTN_NotPlayable"));
				}
			}
			else
			{
				EventManager.Instance.PostEvent("Hud/Select");
				// The slot counts down from specialStateCanadaStart. For example, a state one
				// below the start maps to canadaBaseUI[1].
				int num = MenuMode_MainMenu.specialStateCanadaStart - stateIndex;
				if (this.canadaBaseUI[num].IsMissionAvailable() && PlayerMapManager.GetMapIsSetup())
				{
					this.canadaBaseUI[num].StartMission();
				}
				else
				{
					ModalDialog modalDialog3 = ModalDialog.FindDialogObject("UIRoot:Dialog");
					if (modalDialog3 != null && modalDialog3.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
					{
						// TimeRemaining is read as a DateTime binary value, and its TimeOfDay is
						// what fills the <COUNTDOWN> placeholder.
						TimeSpan timeOfDay = DateTime.FromBinary(this.canadaBaseUI[num].TimeRemaining()).TimeOfDay;
						modalDialog3.SetActionHandler(null, true);
						modalDialog3.SetCloseHandler(null, true);
						modalDialog3.InvokeDialogForText(TextManager.Msg("CANADA_TITLE_Disabled"), TextManager.Msg("CANADA_BODY_NoMissionAvailable").Replace("<COUNTDOWN>", MenuMode_Helpers.FormatTime(timeOfDay)), TextManager.Msg("CANADA_BTN_Disabled"));
					}
				}
			}
		}

		/// <summary>
		/// Hides both the generic prompt and the pick-home-state prompt.
		/// </summary>
		public void ShowAsDefault()
		{
			this.goGenericPromptRoot.SetActive(false);
			this.goPickHomeStateRoot.SetActive(false);
		}

		/// <summary>
		/// Shows the home-state picker with the current selection's name and turns off the cinema,
		/// print factory and armoured truck. The tutorial bounce is slowed to 0.7 time scale.
		/// </summary>
		public void ShowForPickHomeState()
		{
			this.goGenericPromptRoot.SetActive(false);
			this.goPickHomeStateRoot.SetActive(true);
			this.uiTextBlockPHSStateName.Text = MapPlotData.GetLocalisedName(MenuMode_MainMenu.MapUI.selectedPickHomeStateIndex);
			this.cinemaUI.Disable();
			this.printFactoryUI.Disable();
			if (this.goArmouredTruck != null)
			{
				this.goArmouredTruck.SetActive(false);
			}
			this.ctrlTutorialBounce.GetTimeModifierComponent().TimeScale = 0.7f;
		}

		/// <summary>
		/// Same hiding as for the home-state picker, but both prompts stay hidden and the bounce
		/// speed is left alone.
		/// </summary>
		public void ShowForEnterName()
		{
			this.goGenericPromptRoot.SetActive(false);
			this.goPickHomeStateRoot.SetActive(false);
			this.cinemaUI.Disable();
			this.printFactoryUI.Disable();
			if (this.goArmouredTruck != null)
			{
				this.goArmouredTruck.SetActive(false);
			}
		}

		/// <summary>
		/// Sends the first-plot unlock for selectedPickHomeStateIndex. On success it hides the
		/// picker, focuses the map on that state, runs PostSetup, and clears the home-state
		/// tutorial steps.
		/// </summary>
		private void OnClickPickedHomeState(UIControl uiControl)
		{
			UIHelper.ShowServerWaitDialog(-1f);
			MonoSingletonAuto<ProfileManager>.Instance.RequestPlotUnlockFirst(MenuMode_MainMenu.MapUI.selectedPickHomeStateIndex, delegate(bool errorOccurred)
			{
				if (!errorOccurred)
				{
					this.goPickHomeStateRoot.SetActive(false);
					UIHelper.DismissServerWaitDialog();
					this.FocusOnState(MenuMode_MainMenu.MapUI.selectedPickHomeStateIndex);
					this.PostSetup();
					if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseStateMapClicked)
					{
						UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;
					}
				}
				else
				{
					UIHelper.DismissServerWaitDialog();
					ServerErrorHandler.ProcessServerError();
				}
			});
		}

		/// <summary>
		/// Shows the generic prompt. Only the UnlockState and SelectPlot tutorial steps set its
		/// text; any other step keeps whatever text was there before.
		/// </summary>
		public void ShowForBuildMobBank()
		{
			this.goPickHomeStateRoot.SetActive(false);
			this.goGenericPromptRoot.SetActive(true);
			switch (UITutorialArrowHelpers.tutorialType)
			{
			case UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState:
				this.uiTextBlockGPPrompt.TextManagerMessage = "MAP_GenericPrompt_TapStateToPurchase";
				break;
			case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot:
				this.uiTextBlockGPPrompt.TextManagerMessage = "MAP_GenericPrompt_TabPlotToBuild";
				this.TrackPlotToBuildBank();
				break;
			}
		}

		/// <summary>
		/// Passes the battle log state to the PVP plot's safe house model, but only if that plot
		/// has UI data.
		/// </summary>
		public void UpdatePVPSafeHouseModel(MenuMode_MainMenu.BattleLogState state)
		{
			if (this.stateUIData[MetaConstsManager.metaConsts.pvpMexicoPlotID] != null)
			{
				this.stateUIData[MetaConstsManager.metaConsts.pvpMexicoPlotID].resourceItem.UpdateSafeHouseModel(state);
			}
		}
	}
}
