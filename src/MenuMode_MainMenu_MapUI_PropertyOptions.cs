/*
 * Drives two pop-up panels on the map: one for the player's own plots and one for a rival's base.
 * The own-plot panel is filled either for a build in progress or for a finished building, and the
 * plot's data decides which of its four button slots are shown. Each button opens a confirmation
 * dialog. The dialog's action handler sends a request to ProfileManager, and the reply logs
 * analytics, sets MapUI.refreshResourceIcons and closes or redraws the panel. Both panels keep the
 * shown plot or base in fields set by their Show methods, and Update reads those fields every
 * frame to pulse the map highlight and react to timers. The rival panel chains its attack warnings
 * in order (shield loss, then low health, then cash cap), and each step calls the next either
 * directly or from its dialog's button.
 */
using System;
using UnityEngine;

public sealed partial class MenuMode_MainMenu : MenuMode
{
    public sealed partial class MapUI
    {
        private sealed partial class PropertyOptionsUI: PropertyOptionsUIBase
        {
            //==================================================

            public void ShowUIForBuilding(int stateIndex, MapUI.StateUIData stateUIData, bool forceUpdate)
            {
                // Returns early when the panel is already open, unless forceUpdate is set. The
                // skip-time success path passes true so the open panel redraws with the plot's new
                // state.
                if(isActive && ! forceUpdate) return;
                this.stateIndex = stateIndex;
                this.stateUIData = stateUIData;
                // Marks the panel as showing a running build, which makes Update close it once the
                // build timer has passed.
                shownForBuildingInProgress = true;

                // Both infos are cleared first. If the plot has no data or no matching building,
                // they stay null and ShowUI is never reached, so the panel stays closed.
                buildingInfo = null;
                upgradedBuildingInfo = null;

                // plotData is kept in a field because the click handlers and Update read it long
                // after this method returns.
                plotData = PlayerMapManager.GetPlotData(this.stateIndex);
                if(plotData != null)
                {
                    buildingInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
                    if(buildingInfo != null)
                    {
                        // A bust plot reuses this panel: the cancel slot stays hidden and Finish
                        // is relabelled Reopen, but it uses the same handler.
                        bool isBust = PlayerMapManager.GetIsBust(plotData);

                        var propertyName = MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(buildingInfo.neededCard);
                        var locationName = MapPlotData.GetLocalisedName(stateIndex);
                        // The <NAME> token is replaced by the location name, a spaced dash and the
                        // property name.
                        uiTextBlockTitle.Text = TextManager.Msg("MAPOPTIONS_Title").Replace("<NAME>", locationName + " - " + propertyName);

                        int buildingLevel = buildingInfo.level;

                        // While the timer runs, buildingInfo already holds the level being built,
                        // so the shown level steps back by one. For example, an upgrade to level 3
                        // shows level 2, and a first build at level 1 stays at 1 through the Max.
                        // Bust plots keep their level unchanged.
                        bool building = plotData.TimeTillUpgrade.IsInTheFuture();
                        if(building && ! isBust)
                        {
                            // if current time is before build completion - we actually show under construction object, but state includes end result shown after construction
                            buildingLevel = ZALVATIA.Math.Max(1, buildingLevel - 1);
                        }

                        uiTextBlockLevel.Text = TextManager.Msg("MAPOPTIONS_Level").Replace("<LEVEL>", buildingLevel.ToString());

                        // Slot 1 shows Skip only when PlayerMapManager allows skipping for this
                        // plot; otherwise the slot is hidden.
                        if(PlayerMapManager.GetCanSkipBuildTime(plotData))
                        {
                            ShowButton(buttonOption1, "MAPOPTIONS_ButtonText_Skip", "ButtonIcons_SkipTime", colourCircleGreen, OnClickSkipBuildTime);
                        }
                        else
                        {
                            HideButton(buttonOption1);
                        }

                        // Cancel is hidden for a level 1 mansion build and for a bust plot; every
                        // other running build can be cancelled.
                        if((buildingInfo.bType == PlayerMapManager.mansionBuildingType && buildingInfo.level == 1) || isBust)
                        {
                            HideButton(buttonOption2);
                        }
                        else
                        {
                            ShowButton(buttonOption2, "MAPOPTIONS_ButtonText_Cancel", "ButtonIcons_MapCancel", colourCircleRed, OnClickCancelBuild);
                        }

                        // Slot 3 is always shown for a running build. Only its label changes
                        // between Finish and Reopen.
                        ShowButton(buttonOption3, isBust ? "MAPOPTIONS_ButtonText_Reopen" : "MAPOPTIONS_ButtonText_Finish", "ButtonIcons_MapFinish", colourCircleGreen, OnClickFinishBuild);

                        // Info uses the upgrading variant, which shows the level the plot is being
                        // upgraded from rather than the target level.
                        ShowButton(buttonOption4, "MAPOPTIONS_ButtonText_Info", "ButtonIcons_MapInfo", colourCircleGreen, OnClickInfoForUpgrading);

                        ShowUI();
                    }
                }
            }

            /// <summary>
            /// Fills the panel for a finished building. Unlike ShowUIForBuilding, it has no force
            /// flag and returns whenever the panel is already open; it also clears
            /// shownForBuildingInProgress so Update never auto-closes it.
            /// </summary>
            public void ShowUIForBuilt(int stateIndex, MapUI.StateUIData stateUIData)
            {
                if(isActive) return;
                this.stateIndex = stateIndex;
                this.stateUIData = stateUIData;
                shownForBuildingInProgress = false;

                buildingInfo = null;
                upgradedBuildingInfo = null;

                plotData = PlayerMapManager.GetPlotData(this.stateIndex);
                if(plotData != null)
                {
                    buildingInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
                    if(buildingInfo != null)
                    {
                        var propertyName = MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(buildingInfo.neededCard);
                        var locationName = MapPlotData.GetLocalisedName(stateIndex);
                        uiTextBlockTitle.Text = TextManager.Msg("MAPOPTIONS_Title").Replace("<NAME>", locationName + " - " + propertyName);

                        uiTextBlockLevel.Text = TextManager.Msg("MAPOPTIONS_Level").Replace("<LEVEL>", buildingInfo.level.ToString());

                        // Skipping never applies to a finished building, so slot 1 is always
                        // hidden here.
                        HideButton(buttonOption1);

                        // Demolish is offered only when the building info marks the building as
                        // sellable.
                        if(buildingInfo.sellable)
                        {
                            ShowButton(buttonOption2, "MAPOPTIONS_ButtonText_Demolish", "ButtonIcons_MapDemolish", colourCircleRed, OnClickDemolish);
                        }
                        else
                        {
                            HideButton(buttonOption2);
                        }

                        // The next level is looked up at ExternalID + 1. If no entry exists, the
                        // building is at its top level and the Upgrade slot is hidden. The result
                        // is kept for OnClickUpgrade's mansion-level check.
                        upgradedBuildingInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID + 1);
                        if(upgradedBuildingInfo != null)
                        {
                            ShowButton(buttonOption3, "MAPOPTIONS_ButtonText_Upgrade", "MapIcons_OnMapUpgrade", colourCircleGreen, OnClickUpgrade);
                        }
                        else
                        {
                            HideButton(buttonOption3);
                        }

                        ShowButton(buttonOption4, "MAPOPTIONS_ButtonText_Info", "ButtonIcons_MapInfo", colourCircleGreen, OnClickInfo);

                        ShowUI();
                    }
                }
            }

            /// <summary>
            /// Removes the plot highlight before the base class closes the panel. The isActive
            /// guard makes a repeated call do nothing.
            /// </summary>
            public override void CloseUI()
            {
                if(! isActive) return;
                ResetHighlight(stateUIData.resourceItem.buildingMaterial, stateUIData.resourceItem.uiIconImage);
                base.CloseUI();
            }

            public override void Update()
            {
                // The base update runs every frame, even while the panel is closed; the rest of
                // the method only runs while it is open.
                base.Update();
                if(! isActive) return;

                if(stateUIData != null)
                {
                    // Pulses the highlight on the selected plot's building and icon each frame
                    // while the panel is open.
                    UpdateHighlight(stateUIData.resourceItem.buildingMaterial, stateUIData.resourceItem.uiIconImage);
                }

                if(shownForBuildingInProgress)
                {
                    // Once the build timer has passed, buttons like Skip or Cancel no longer match
                    // the plot, so the panel closes itself. For example, a panel left open on a
                    // ten minute build closes on the first frame after the tenth minute.
                    if(! plotData.TimeTillUpgrade.IsInTheFuture())
                    {
                        // built - allow close UI
                        CloseUI();
                    }
                }
            }

            public bool IsButtonPressed()
            {
                // True while any of the four option buttons is being held down.
                bool isButtonPressed = (buttonOption1.GetUIButton().State == UIControl.StateType.Pressed) ||
                                       (buttonOption2.GetUIButton().State == UIControl.StateType.Pressed) ||
                                       (buttonOption3.GetUIButton().State == UIControl.StateType.Pressed) ||
                                       (buttonOption4.GetUIButton().State == UIControl.StateType.Pressed);
                return isButtonPressed;
            }

            //==============================
            // Skip Building

            private void OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
            {
                // The server's error text is attached only for Rejected; Ok and Cancelled events
                // send an empty message.
                string errorMessage = errorCode == AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected ? MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString() : string.Empty;

                // Logs the skip as a single item named Map_Skip_Build, with the cash and gold
                // figures currently held in MenuMode_Helpers.
                MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(errorCode,
                                                                                     errorMessage,
                                                                                     "Map_Skip_Build",
                                                                                     string.Empty,
                                                                                     1,
                                                                                     MenuMode_Helpers.cachedPurchaseCost_CashSpent,
                                                                                     MenuMode_Helpers.cachedPurchaseCost_GoldSpent,
                                                                                     0);
            }

            private void OnClickDoSkipBuildTime(UIControl uiControl)
            {
                // Top strip updates stay suspended through the purchase prompt and the server
                // round trip. Every exit path (purchase cancelled, server success or server error)
                // resumes them, so any new exit path must also call ResumeUpdate.
                ModalTopStripDialog.SuspendUpdate();

                // cachedCostToSkipBuild was set by OnClickSkipBuildTime before this dialog opened,
                // so the price charged is the one the dialog showed.
                MenuMode_Helpers.AttemptPurchaseWithCash(cachedCostToSkipBuild, (purchaseCancelled) =>
                    {
                        if(!purchaseCancelled)
                        {
                            // The wait dialog stays up until the server reply, and the reply
                            // dismisses it first on both outcomes.
                            UIHelper.ShowServerWaitDialog();

                            // Analytics is prepared before the request, ahead of the events logged
                            // when the reply arrives.
                            MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();

                            MonoSingletonAuto<ProfileManager>.Instance.RequestPlotSkipBuild(stateIndex, (errorOccurred)=>
                                {
                                    UIHelper.DismissServerWaitDialog();
                                    ModalTopStripDialog.ResumeUpdate();

                                    if(! errorOccurred)
                                    {
                                        // On success, the map's resource icons are flagged for
                                        // refresh. The panel is then redrawn with forceUpdate so
                                        // its buttons match the plot while it stays open.
                                        MapUI.refreshResourceIcons = true;
                                        OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Ok);
                                        
                                        ShowUIForBuilding(stateIndex, stateUIData, true);
                                    }
                                    else
                                    {
                                        // The Rejected event reads the server's error string, and
                                        // it is logged before the error is passed on to
                                        // ServerErrorHandler.
                                        OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected);
                                        ServerErrorHandler.ProcessServerError();
                                    }
                                });
                        }
                        else
                        {
                            // A cancelled purchase sends no request, so the strip is resumed here
                            // instead of in a server callback.
                            OnClickDoSkipBuildTimeAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
                            ModalTopStripDialog.ResumeUpdate();
                        }
                    }
                );
            }

            private void OnClickSkipBuildTime(UIControl uiControl)
            {
                // The skip price is 5% of the building's whole adjusted build time in seconds,
                // times architectSecondsToCash, rounded up. For example, a one hour build gives
                // 3600 × 0.05 = 180, and with a factor of 2 it costs 360 cash. Rounding up means
                // any positive fraction costs at least 1.
                cachedCostToSkipBuild = Mathf.CeilToInt((float)buildingInfo.GetAdjustedBuildTime().TotalSeconds * 0.05f * MetaConstsManager.metaConsts.architectSecondsToCash);

                // A price of zero opens no dialog, so the click has no effect.
                if (cachedCostToSkipBuild > 0)
                {
                    var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                    // The dialog is used only if it is found and its camera can be set to the
                    // current menu scene; otherwise nothing happens.
                    if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                    {
                        dialog.SetActionHandler(OnClickDoSkipBuildTime, true);
                        dialog.SetCloseHandler(null, true);    
    
                        // Bust plots get the rebuild wording; the price is computed the same way.
                        if(PlayerMapManager.GetIsBust(plotData))
                        {
                            dialog.InvokeDialogForSoftCurrency(TextManager.Msg("MAPOPTIONS_SkipRebuildTime_Title"), TextManager.Msg("MAPOPTIONS_SkipRebuildTime_Desc"), cachedCostToSkipBuild);
                        }
                        else
                        {
                            dialog.InvokeDialogForSoftCurrency(TextManager.Msg("MAPOPTIONS_SkipBuildTime_Title"), TextManager.Msg("MAPOPTIONS_SkipBuildTime_Desc"), cachedCostToSkipBuild);
                        }
                    }
                }
            }

            //==============================
            // Cancel Building

            private void OnClickDoCancelBuild(UIControl uiControl)
            {
                // The wait dialog blocks input until the server replies, and the callback
                // dismisses it before checking for errors.
                UIHelper.ShowServerWaitDialog();

                MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();

                // Duration is the full planned build span, and elapsed is the time since the build
                // started, measured against server time. Both are captured before the request so
                // the event records the timings at the moment of cancelling. For example, a 60
                // minute build cancelled after 20 minutes logs 20 and 60 minutes.
                var tsBuildDuration = plotData.TimeTillUpgrade.Time() - plotData.TimeStartedUpgrade.Time();
                var tsBuildElapsed = plotData.TimeStartedUpgrade.SpanFromServer();

                MonoSingletonAuto<ProfileManager>.Instance.RequestPlotCancelBuild(stateIndex, 
                    (errorOccurred)=>
                    {
                        UIHelper.DismissServerWaitDialog();

                        if(! errorOccurred)
                        {
                            // The Abort action is logged with zero cash and zero gold, because
                            // cancelling charges nothing here.
                            MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerInitiatesBuildAction(AnalyticsDataManager.BuildActions.Abort,
                                                                                                        buildingInfo.neededCard,
                                                                                                        buildingInfo.level,
                                                                                                        tsBuildElapsed,
                                                                                                        tsBuildDuration,
                                                                                                        0,
                                                                                                        0);

                            MapUI.refreshResourceIcons = true;
                            // The panel closes only on success; on error it stays open after
                            // ServerErrorHandler has run.
                            CloseUI();
                        }
                        else
                        {
                            ServerErrorHandler.ProcessServerError();
                        }
                    });
            }
            
            private void OnClickCancelBuild(UIControl uiControl)
            {
                var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                {
                    dialog.SetActionHandler(OnClickDoCancelBuild, true);
                    dialog.SetCloseHandler(null, true);    
                    // The description shows the refund as a whole percentage. For example, a
                    // buildCancelRefund of 0.5 becomes 50, and 0.333 rounds to 33.
                    dialog.InvokeDialogForText(TextManager.Msg("MAPOPTIONS_Cancel_Title"),
                                               TextManager.Msg("MAPOPTIONS_Cancel_Desc").Replace("<VALUE>", Mathf.RoundToInt(MetaConstsManager.metaConsts.buildCancelRefund * 100f).ToString()),
                                               TextManager.Msg("MAPOPTIONS_Cancel_Action"));
                }
            }

            //==============================
            // Finish Building

            private void OnClickDoFinishBuildAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
            {
                // Same pattern as the skip analytics: the server error text is attached only to
                // Rejected events.
                string errorMessage = errorCode == AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected ? MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString() : string.Empty;

                MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(errorCode,
                                                                                     errorMessage,
                                                                                     "Map_Finish_Build",
                                                                                     string.Empty,
                                                                                     1,
                                                                                     MenuMode_Helpers.cachedPurchaseCost_CashSpent,
                                                                                     MenuMode_Helpers.cachedPurchaseCost_GoldSpent,
                                                                                     0);
            }
            
            private void OnClickDoFinishBuild(UIControl uiControl)
            {
                // Charges the gold amount held in onClickFinishBuild_GoldAmount. The dialog's
                // update delegate may have lowered it since the dialog opened, so the player pays
                // the current price.
                MenuMode_Helpers.AttemptPurchaseWithGold(onClickFinishBuild_GoldAmount, (purchaseCancelled) =>
                    {
                        if(! purchaseCancelled)
                        {
                            UIHelper.ShowServerWaitDialog();

                            MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();

                            // Timings are captured before the request, in the same way as for
                            // cancelling.
                            var tsBuildDuration = plotData.TimeTillUpgrade.Time() - plotData.TimeStartedUpgrade.Time();
                            var tsBuildElapsed = plotData.TimeStartedUpgrade.SpanFromServer();

                            MonoSingletonAuto<ProfileManager>.Instance.RequestPlotFinishBuild(stateIndex, (errorOccurred)=>
                                {
                                    UIHelper.DismissServerWaitDialog();

                                    if(! errorOccurred)
                                    {
                                        MapUI.refreshResourceIcons = true;
                                        // On success, spend events are logged from the cached
                                        // purchase figures, and the Skip build action records the
                                        // gold paid.
                                        MonoSingletonAuto<AnalyticsDataManager>.Instance.SpendCash(MenuMode_Helpers.cachedPurchaseCost_CashSpent);
                                        MonoSingletonAuto<AnalyticsDataManager>.Instance.SpendGold(MenuMode_Helpers.cachedPurchaseCost_GoldSpent);

                                        MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerInitiatesBuildAction(AnalyticsDataManager.BuildActions.Skip,
                                                                                                                    buildingInfo.neededCard,
                                                                                                                    buildingInfo.level,
                                                                                                                    tsBuildElapsed,
                                                                                                                    tsBuildDuration,
                                                                                                                    0,
                                                                                                                    onClickFinishBuild_GoldAmount);
                                        CloseUI();
                                    }
                                    else
                                    {
                                        // Only failure and cancellation go through
                                        // OnClickDoFinishBuildAnalytics; success is recorded
                                        // through the spend and build-action events above.
                                        OnClickDoFinishBuildAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected);
                                        ServerErrorHandler.ProcessServerError();
                                    }
                                });
                        }
                        else
                        {
                            OnClickDoFinishBuildAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
                            // Cancelling the gold purchase also closes the panel.
                            CloseUI();
                        }
                    }
                , null);
            }

            private void OnClickFinishBuild(UIControl uiControl)
            {
                float wipProgress;
                TimeSpan wipTimeLeft;
                // GetBuildingProgress returns both a progress fraction and the time left; only the
                // time left is used for pricing.
                PlayerMapManager.GetBuildingProgress(plotData, out wipProgress, out wipTimeLeft);
                // The time left is converted to gold. If it converts to zero because the build is
                // done or nearly done, no dialog opens and the panel just closes.
                onClickFinishBuild_GoldAmount = MetaConstsManager.TimeToGold(wipTimeLeft);
                if(onClickFinishBuild_GoldAmount > 0)
                {
                    var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                    if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                    {
                        bool isBust = PlayerMapManager.GetIsBust(plotData);
                        dialog.SetActionHandler(OnClickDoFinishBuild, true);
                        dialog.SetCloseHandler(null, true);    
                        dialog.InvokeDialogForHardCurrency(TextManager.Msg(isBust ? "MAPOPTIONS_Reopen_Title" : "MAPOPTIONS_Finish_Title"), TextManager.Msg(isBust ? "MAPOPTIONS_Reopen_Desc" : "MAPOPTIONS_Finish_Desc"), onClickFinishBuild_GoldAmount);
                        // Every dialog update re-prices from the time left. If the price drops,
                        // for example from 5 to 4 as the timer runs, the shown amount follows.
                        // Once the price reaches 0, the dialog is dismissed because there is
                        // nothing left to buy.
                        dialog.SetUserUpdateDelegate(()=>
                            {
                                PlayerMapManager.GetBuildingProgress(plotData, out wipProgress, out wipTimeLeft);
                                int newValue = MetaConstsManager.TimeToGold(wipTimeLeft);
                                if(onClickFinishBuild_GoldAmount != newValue)
                                {
                                    onClickFinishBuild_GoldAmount = newValue;
                                    if(onClickFinishBuild_GoldAmount > 0)
                                    {
                                        dialog.SetHardCurrencyAmount(onClickFinishBuild_GoldAmount);
                                    }
                                    else
                                    {
                                        dialog.DismissDialog();
                                    }
                                }
                            });
                    }
                }
                else
                {
                    CloseUI();
                }
            }

            //

            private void OnClickInfo(UIControl uiControl)
            {
                // The panel closes first. The details screen opens only if the card resolves to a
                // PropertyCardDefinition.
                CloseUI();

                var cardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(buildingInfo.neededCard) as PropertyCardDefinition; // so far including mansion
                if(cardDefinition != null)
                {
                    MenuMode_PropertyDetails.ShowForInfoOnly(cardDefinition, buildingInfo);
                }
            }

            private void OnClickInfoForUpgrading(UIControl uiControl)
            {
                CloseUI();

                var cardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(buildingInfo.neededCard) as PropertyCardDefinition; // so far including mansion
                if(cardDefinition != null)
                {
                    // During a build, ExternalID points at the target level, so the entry one
                    // below it is the building being upgraded from. A first build has no such
                    // entry and falls back to buildingInfo.
                    var buildingInfoToUse = MapPlotBuildings.GetFromExternalID(plotData.ExternalID - 1);
                    if(buildingInfoToUse == null)
                    {
                        buildingInfoToUse = buildingInfo;
                    }

                    MenuMode_PropertyDetails.ShowForInfoOnly(cardDefinition, buildingInfoToUse);
                }
            }

            private void OnClickUpgrade(UIControl uiControl)
            {
                // The panel closes before either path runs, so a denied upgrade also leaves it
                // closed.
                CloseUI();

                var mansionLevel = PlayerMapManager.GetMansionLevel();
                // The upgrade is allowed only when the mansion level reaches the next level's
                // minLevel. For example, if the next level needs 4 and the mansion is at 3, the
                // denial dialog opens and shows 4.
                var isDeficient = mansionLevel < upgradedBuildingInfo.minLevel;
                if(! isDeficient)
                {
                    var cardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(buildingInfo.neededCard) as PropertyCardDefinition; // so far including mansion
                    if(cardDefinition != null)
                    {
                        // The details screen receives the plot index together with both the
                        // current and the next building level.
                        MenuMode_PropertyDetails.ShowForUpgrade(stateIndex, cardDefinition, buildingInfo, upgradedBuildingInfo);
                    }
                }
                else
                {
                    var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                    if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                    {
                        // The denial dialog is only a notice; no action handler is installed.
                        dialog.SetActionHandler(null, true);
                        dialog.SetCloseHandler(null, true);    
                        dialog.InvokeDialogForText(TextManager.Msg("MAPOPTIONS_UpgradeDenied_Title"), TextManager.Msg("MAPOPTIONS_UpgradeDenied_Desc").Replace("<VALUE>", upgradedBuildingInfo.minLevel.ToString()), TextManager.Msg("MAPOPTIONS_UpgradeDenied_Action"));
                    }
                }
            }

            //

            private void OnClickDemolishBuilding(UIControl uiControl)
            {
                UIHelper.ShowServerWaitDialog();

                MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();

                // Sends the sell request. On success, a Destroy action is logged with zero
                // timings, because nothing is being built.
                MonoSingletonAuto<ProfileManager>.Instance.RequestPlotSell(stateIndex, (errorOccurred)=>
                    {
                        UIHelper.DismissServerWaitDialog();

                        if(! errorOccurred)
                        {
                            MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerInitiatesBuildAction(AnalyticsDataManager.BuildActions.Destroy,
                                                                                                        buildingInfo.neededCard,
                                                                                                        buildingInfo.level,
                                                                                                        TimeSpan.Zero,
                                                                                                        TimeSpan.Zero,
                                                                                                        0,
                                                                                                        0);
                            CloseUI();
                        }
                        else
                        {
                            ServerErrorHandler.ProcessServerError();
                        }
                    });
            }

            private void OnClickDemolish(UIControl uiControl)
            {
                var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                {
                    dialog.SetActionHandler(OnClickDemolishBuilding, true);
                    dialog.SetCloseHandler(null, true);    
                    // The confirmation text shows the refund value from the building info.
                    dialog.InvokeDialogForText(TextManager.Msg("MAPOPTIONS_Demolish_Title"),
                                               TextManager.Msg("MAPOPTIONS_Demolish_Desc").Replace("<VALUE>", buildingInfo.refund.ToString()),
                                               TextManager.Msg("MAPOPTIONS_Demolish_Action"));
                }
            }
        }

        //====================================================================================================

        private sealed partial class PVPEnemyPropertyOptionsUI: PropertyOptionsUIBase
        {
            /// <summary>
            /// Created with the panel; Bind attaches them to the scene's buttons and click
            /// handlers.
            /// </summary>
            private XUIButton buttonAttack = new XUIButton();
            private XUIButton buttonNewEnemy = new XUIButton();
            private XUIButton buttonProfile = new XUIButton();

            /// <summary>
            /// Cash price parsed from the attack-cost string in Show; reset to 0 on every Show.
            /// </summary>
            private int costToAttackInCash;
            /// <summary>
            /// Cash reward parsed from the base's rewards in Show. The cash cap check reads it, and
            /// it stays 0 when the base lists no cash reward.
            /// </summary>
            private int cashAwardedForWin;

            private UIImage uiImageLevelBar;

            private UITextBlock uiTextBlockLevel;
            private UISystemText uiSystemTextName;
            private UITextBlock uiTextBlockTrophyCount;
            private UITextBlock uiTextBlockCash;
            private UITextBlock uiTextBlockAttackCost;
            private UITextBlock uiTextBlockTrophyWon;
            private UITextBlock uiTextBlockTrophyLost;

            private UIBorder uiBorderNewEnemySearch;

            private UIGrid uiGridSafehouseOccupied;
            private UIGrid uiGridSafehouseEmpty;

            /// <summary>
            /// Set by Show and read later by Update and CloseUI.
            /// </summary>
            private MetaPvPBase pvpEnemyBase;
            private MapUI.ResourceItemRaw resourceItem;

            //==============================

            public void Bind(UnityEngine.GameObject goRoot)
            {
                // The base Bind runs first so that this.goRoot is set before children are searched
                // by name.
                base.Bind(goRoot);

                // The name strings must match child objects in the panel's hierarchy for the
                // lookups to find them.
                buttonAttack.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: Attack"), OnClickAttack, XUIButton.StateType.AnimateBorderColours);
                buttonNewEnemy.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: NewEnemy"), OnClickNewEnemy, XUIButton.StateType.AnimateBorderColours);
                buttonProfile.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: Menu"), OnClickViewProfile, XUIButton.StateType.AnimateGraphics);

                // Handlers are installed only after all three buttons are bound.
                buttonAttack.InstallEventHandlers();
                buttonNewEnemy.InstallEventHandlers();
                buttonProfile.InstallEventHandlers();

                uiImageLevelBar = Helper.FindInChildren<UIImage>(this.goRoot, "Image: LevelBar");

                uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Level");
                uiSystemTextName = Helper.FindInChildren<UISystemText>(this.goRoot, "SystemText: Name");
                uiTextBlockTrophyCount = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Trophy Count");
                uiTextBlockCash = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Loot Value");
                uiTextBlockAttackCost = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Attack Cost");
                uiTextBlockTrophyWon = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Win Value");
                uiTextBlockTrophyLost = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Defeat Value");

                uiBorderNewEnemySearch = Helper.FindInChildren<UIBorder>(this.goRoot, "Border: New Enemy Search");

                uiGridSafehouseOccupied = Helper.FindInChildren<UIGrid>(this.goRoot, "Grid: SafehouseOccupied");
                uiGridSafehouseEmpty = Helper.FindInChildren<UIGrid>(this.goRoot, "Grid: SafehouseEmpty");

                this.goRoot.SetActive(true);
            }

            public void Show(PVPEnemyBaseUI pvpBaseUI, bool forceUpdate)
            {
                // Returns early when already open, unless forceUpdate is set. If the base UI has
                // no base, it returns before any field changes.
                if(isActive && ! forceUpdate) return;
                pvpEnemyBase = pvpBaseUI.PVPBase();
                if(pvpEnemyBase == null) return;

                resourceItem = pvpBaseUI.resourceItem;

                // Cleared on every Show so figures from a previously shown base cannot carry over.
                costToAttackInCash = 0;
                cashAwardedForWin = 0;

                // An unassigned base shows only the empty grid, skips all stats, and still opens
                // the panel.
                if(pvpEnemyBase.State == MetaPvPBaseState.Undefined)
                {
                    uiGridSafehouseOccupied.Visibility = UIElement.VisibilityType.Hidden;
                    uiGridSafehouseEmpty.Visibility = UIElement.VisibilityType.Visible;
                }
                else
                {
                    uiGridSafehouseOccupied.Visibility = UIElement.VisibilityType.Visible;
                    uiGridSafehouseEmpty.Visibility = UIElement.VisibilityType.Hidden;

                    // A destroyed base switches the grids and then returns without calling ShowUI,
                    // so the panel does not open.
                    if(pvpEnemyBase.State == MetaPvPBaseState.Destroyed)
                    {
                        return;
                    }

                    uiSystemTextName.Text = pvpEnemyBase.Name.text;
                    uiTextBlockTrophyCount.Text = pvpEnemyBase.Trophies.ToString();

                    // The rank level comes from the base's XP. The bar's fill is the progress
                    // within that rank, and its tint is the rank's colour.
                    int rankLevel = PlayerPromotionData.GetLevel(pvpEnemyBase.XP);
                    var rank = MenuMode_Helpers.GetRank(rankLevel);

                    uiImageLevelBar.FillAmount = MenuMode_Helpers.GetNormalisedRankProgress(rankLevel);
                    uiImageLevelBar.TintColour = MenuMode_Helpers.GetRankColor(rank);
                    uiTextBlockLevel.Text = rankLevel.ToString();

                    // Defaults to zero in case no matching reward or penalty entry exists.
                    uiTextBlockCash.Text = "0";
                    uiTextBlockTrophyWon.Text = "0";
                    uiTextBlockTrophyLost.Text = "0";
                    if(pvpEnemyBase.Rewards != null)
                    {
                        // Each entry is matched with Contains, split on ':', and its second part
                        // is taken. For example, commodityCash:250 shows 250 and sets
                        // cashAwardedForWin to 250. Convert.ToInt32 needs that part to be plain
                        // digits.
                        foreach(var reward in pvpEnemyBase.Rewards)
                        {
                            if(reward.Contains("commodityCash"))
                            {
                                var splitString = reward.Split(':');
                                uiTextBlockCash.Text = splitString[1];
                                cashAwardedForWin = Convert.ToInt32(splitString[1]);
                            }
                            else if(reward.Contains("commodityTrophy"))
                            {
                                var splitString = reward.Split(':');
                                uiTextBlockTrophyWon.Text = splitString[1];
                            }
                        }
                    }

                    if(pvpEnemyBase.Penalties != null)
                    {
                        foreach(var penalty in pvpEnemyBase.Penalties)
                        {
                            if(penalty.Contains("commodityTrophy"))
                            {
                                var splitString = penalty.Split(':');
                                // A minus sign is prefixed for display; the penalty value is not
                                // stored.
                                uiTextBlockTrophyLost.Text = "-" + splitString[1];
                            }
                        }
                    }

                    // The attack cost uses the same name:amount form. Only a cash cost updates the
                    // text and costToAttackInCash.
                    var attackCost = PlayerMapManager.GetPVPEnemyAttackCost();
                    if(attackCost.Contains("commodityCash"))
                    {
                        var splitString = attackCost.Split(':');
                        uiTextBlockAttackCost.Text = splitString[1];
                        costToAttackInCash = Convert.ToInt32(splitString[1]);
                    }

                    // New Enemy is enabled only when the base is Active and its TimeStamp has
                    // passed; Update re-checks this every frame.
                    bool canAttackBase = (pvpEnemyBase.State == MetaPvPBaseState.Active && pvpEnemyBase.TimeStamp.IsInThePast());
                    buttonNewEnemy.EnableButton(canAttackBase);

                    if(pvpBaseUI.PVPBase().State == MetaPvPBaseState.Destroyed)
                    {
                        buttonAttack.EnableButton(false);
                    }
                    else
                    {
                        buttonAttack.EnableButton(true);
                    }
                }

                // The search border is hidden each time the panel opens.
                uiBorderNewEnemySearch.gameObject.SetActive(false);

                ShowUI();
            }

            public override void Update()
            {
                base.Update();
                if(! isActive) return;

                // Highlight
                if(resourceItem != null)
                {
                    // Pulses the highlight on the selected base's building and icon while the
                    // panel is open.
                    UpdateHighlight(resourceItem.buildingMaterial, resourceItem.uiIconImage);
                }

                // Re-evaluated every frame so New Enemy becomes enabled as soon as the TimeStamp
                // passes while the panel is open.
                bool canAttackBase = (pvpEnemyBase.State == MetaPvPBaseState.Active && pvpEnemyBase.TimeStamp.IsInThePast());
                buttonNewEnemy.EnableButton(canAttackBase);
            }

            public override void CloseUI()
            {
                // The guard makes a repeated close do nothing. The highlight is reset after the
                // base class closes the panel.
                if(! isActive) return;
                base.CloseUI();
                ResetHighlight(resourceItem.buildingMaterial, resourceItem.uiIconImage);
            }

            public override void Shutdown()
            {
                // The buttons are restored before the base shutdown runs.
                buttonAttack.RestoreToOriginal();
                buttonNewEnemy.RestoreToOriginal();
                buttonProfile.RestoreToOriginal();
                base.Shutdown();
            }

            public bool IsButtonPressed()
            {
                // True while any of the three buttons is being held down.
                bool isButtonPressed = (buttonAttack.GetUIButton().State == UIControl.StateType.Pressed) ||
                                       (buttonNewEnemy.GetUIButton().State == UIControl.StateType.Pressed) ||
                                       (buttonProfile.GetUIButton().State == UIControl.StateType.Pressed);
                return isButtonPressed;
            }

            private void OnClickAttack(UIControl uiControl)
            {
                bool shieldTimeWillBeLost = false;
                if(MonoSingletonAuto<ProfileManager>.Instance.PvpData != null)
                {
                    // An attack is treated as costing one hour of shield. If at least zero time
                    // remains after that hour, the player is warned. For example, a shield ending
                    // in 3 hours leaves 2 hours and triggers the warning, while one ending in 30
                    // minutes gives −30 minutes and the attack proceeds without the shield
                    // warning.
                    DateTime shieldTimeAfterAttack = MonoSingletonAuto<ProfileManager>.Instance.PvpData.ShieldTime.Time() - TimeSpan.FromHours(1);

                    TimeSpan timeRemainingAfterAttack = shieldTimeAfterAttack - MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
                    if(timeRemainingAfterAttack.TotalSeconds >= 0)
                    {
                        shieldTimeWillBeLost = true;
                    }
                }
                if(shieldTimeWillBeLost)
                {
                    var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                    if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                    {
                        // Confirming continues to the health check. The second button and closing
                        // install no handler, so the attack does not continue.
                        dialog.SetActionHandler((UIControl button)=>
                        {
                            ProceedWithAttack_CheckHealth();
                        }, true);
                        dialog.SetAction2Handler(null, true);
                        dialog.SetCloseHandler(null, true);
                        dialog.InvokeDialogForText2Button(TextManager.Msg("PVP_AttackWillLoseShield_Title"), 
                                                          TextManager.Msg("PVP_AttackWillLoseShield_Desc"), 
                                                          TextManager.Msg("PVP_AttackWillLoseShield_ButtonText"),
                                                          TextManager.Msg("PVP_AttackWillLoseShield_ButtonText2"));
                        // The chain continues only from the dialog. If the dialog cannot be shown,
                        // execution falls through and the health check runs directly.
                        return;
                    }
                }
                ProceedWithAttack_CheckHealth();
            }

            /// <summary>
            /// Warns when normalised health is below 0.1. The first button opens the health dialog
            /// instead of attacking, and only the second button continues to the cash cap check. If
            /// the dialog cannot be shown, the chain continues directly.
            /// </summary>
            private void ProceedWithAttack_CheckHealth()
            {
                // Health warning
                if(MenuMode_Helpers.GetNormalisedHealth() < 0.1f)
                {
                    var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                    if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                    {
                        dialog.SetActionHandler((UIControl button)=>
                        {
                            var healthDialog = ModalHealthDialog.FindDialogObject("UI");
                            if(healthDialog != null && healthDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                            {
                                healthDialog.InvokeDialog();
                            }
                        }, true);
                        dialog.SetAction2Handler((UIControl button)=>
                        {
                            ProceedWithAttack_CheckCashCap();
                        }, true);
                        dialog.SetCloseHandler(null, true);
                        dialog.InvokeDialogForText2Button(TextManager.Msg("HEALTH_Warning_Title"), TextManager.Msg("HEALTH_Warning"), TextManager.Msg("HEALTH_Warning_OK"), TextManager.Msg("HEALTH_Warning_PlayAnyway"));
                        return;
                    }
                }
                ProceedWithAttack_CheckCashCap();
            }

            private void ProceedWithAttack_CheckCashCap()
            {
                // The warning appears when cash plus the expected cash reward reaches the cap. For
                // example, 900 cash with a 200 reward against a cap of 1000 gives 1100, so the
                // warning shows; an exact tie also counts.
                int CashCap = MonoSingletonAuto<ProfileManager>.Instance.CalulateCashCap();
                bool IsCashMaxed = MonoSingletonAuto<ProfileManager>.Instance.Cash() + cashAwardedForWin >= CashCap;
                if(IsCashMaxed)
                {
                    var dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
                    if(dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
                    {
                        // Confirming continues to the purchase step. Closing installs no handler,
                        // so the attack does not continue.
                        dialog.SetActionHandler((UIControl button)=>
                        {
                            ProceedWithAttack_AttemptPurchase();
                        }, true);
                        dialog.SetCloseHandler(null, true);
                        dialog.InvokeDialogForText(TextManager.Msg("PVP_AttackCashCap_Title"), TextManager.Msg("PVP_AttackCashCap_Desc"), TextManager.Msg("PVP_AttackCashCap_ButtonText"));
                        return;
                    }
                }
                // Final step of the chain, reached directly when the cash cap is not hit or when
                // the dialog cannot be shown.
                ProceedWithAttack_AttemptPurchase();
            }
        }
    }
}
