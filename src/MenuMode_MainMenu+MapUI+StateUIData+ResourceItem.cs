/*
 * Keeps one plot marker on the territory map in step with its plot data. InstallUI is called again
 * and again. It rebuilds the badges and building material only when a snapshot of the plot has
 * changed: the derived resource state, the collectable count, the cash-full flag, the shield flag
 * and the extortion state. Between rebuilds it only refreshes progress bars and timers. The first
 * time a plot is seen in its completed state, a single reward request is sent; its callback plays
 * the finish effect with the XP gained and moves tutorial steps along. The PlayEffect methods
 * start a prefab effect and sound and set up a floating number, which InstallUI then moves upward
 * and fades out; a collection cooldown, held in lastCollectionTime, decides when the income badge
 * may show.
 */
using System;
using UnityEngine;


public sealed partial class MenuMode_MainMenu : MenuMode
{
    public sealed partial class MapUI
    {
        public sealed partial class StateUIData
        {
            /// <summary>
            /// Each member has an explicit value, so each name stays tied to a fixed integer.
            /// Unknown is zero, which is also the value of an unset field of this type.
            /// </summary>
            public enum AccessType
            {
                Unknown = 0,
                Home = 1,
                Friendly = 2,
                Available = 3,
                Inaccessible = 4,
            }

            /// <summary>
            /// Names colour transitions between access tints. None is zero and is the default; the
            /// other members count up from 1 in order.
            /// </summary>
            enum ColourTransState
            {
                None = 0,
                AvailableToWhite,
                WhiteToFriendly,
                InaccessibleToAvailable,
            }

            /// <summary>
            /// Holds the four colours that are used together for one map look. It is a class, so a
            /// single instance can be shared by reference, and its fields stay public and can be
            /// changed after construction.
            /// </summary>
            private sealed class ColourSet
            {
                public Color tint;
                public Color state;
                public Color roads;
                public Color edge;

                public ColourSet(Color tint, Color state, Color roads, Color edge)
                {
                    this.tint = tint;
                    this.state = state;
                    this.roads = roads;
                    this.edge = edge;
                }
            }

            public sealed partial class ResourceItem : ResourceItemRaw
            {
                /// <summary>
                /// These are bit flags, not exclusive values. Each non-zero member is its own power
                /// of two (1, 2, 4), so several can be set at once. InstallUI turns
                /// ReadyForExtortion on with |=, turns it off with &amp;= ~, and tests
                /// BeingExtorted with &amp;. NotReadyForExtortion is zero and means no flag is set.
                /// </summary>
                public enum ExtortionState
                {
                    NotReadyForExtortion = 0,
                    ReadyForExtortion = 1 << 0,
                    ClickedBeforeExtortion = 1 << 1,
                    BeingExtorted = 1 << 2
                }

                /// <summary>
                /// GetResourceState derives this phase for the plot on every call. InstallUI
                /// compares it with lastGoodResourceState to decide whether to rebuild the marker.
                /// The same comparison spots transitions: leaving a built or building state for
                /// EmptyPlot, or entering Complete.
                /// </summary>
                private enum ResourceState
                {
                    Nothing = 0,
                    EmptyPlot,
                    InProgress,
                    Complete,
                    InternalUpgrading,
                    Unknown
                }

                /// <summary>
                /// Brings the marker up to date from plotData. fullInstall gates all the work that
                /// reads plot state; when it is false, only the floating-number block at the end
                /// runs. currentCashFull tints the cash badge background and is part of the change
                /// snapshot. Until the map is set up, the method shows a bare marker and returns
                /// early.
                /// </summary>
                public void InstallUI(MetaPlot plotData, bool currentCashFull, bool fullInstall)
                {
                    // Until the map is set up, no plot state is read. Every marker shows its 3D
                    // item and root with the icon hidden and all badges off; only the pick-home
                    // candidate gets the pulsing material below.
                    if (!PlayerMapManager.GetMapIsSetup())
                    {
                        this.uiIconImage.Scale = new Vector2(0.8f, 0.8f);
                        this.uiIconImage.Visibility = UIElement.VisibilityType.Hidden;

                        this.uiElementBankrupt.gameObject.SetActive(false);
                        this.uiElementHasIncome.gameObject.SetActive(false);
                        this.uiElementProgressRoot.gameObject.SetActive(false);

                        this.go3DMapItem.gameObject.SetActive(true);
                        this.uiRoot.gameObject.SetActive(true);

                        if (stateIndex == selectedPickHomeStateIndex)
                        {
                            // The ping effect on the pick home state
                            float speed = 5.0f;
                            // Maps time to the range 0 to 1. The sine runs from -1 to 1;
                            // multiplying by 0.5 and adding 0.5 shifts it to 0 to 1. At speed 5,
                            // one full pulse takes 2π/5, about 1.26 seconds.
                            float ping = Mathf.Sin(Time.time * speed) * 0.5f + 0.5f;
                            // The colour runs from 0.5 to 1.5. For example, ping 0.25 gives 0.75.
                            // The same value drives both tint and scale, so the building brightens
                            // from the grey used for other plots and grows and shrinks around the
                            // Vector4.one scale they get.
                            float colour = 0.5f + (ping * 1.0f);
                            // The material can be absent. In that case only the icon settings
                            // above take effect and the pulse is skipped.
                            if (buildingMaterial != null)
                            {
                                buildingMaterial.SetColor("_TintColor", new Color(colour, colour, colour, 1.0f));
                                buildingMaterial.SetVector("_Scale", new Vector4(colour, colour, colour, 1.0f));
                            }
                        }
                        else if (stateIndex == MetaConstsManager.metaConsts.pvpMexicoPlotID)
                        {
                            // Remove any old UI
                            this.uiRoot.gameObject.SetActive(false);
                        }
                        else
                        {
                            // Every other plot is set back to a neutral look: a white icon, grey
                            // tint and unit scale. This way a pulse left over from an earlier
                            // pick-home selection does not stay on a plot that is no longer
                            // selected.
                            this.uiIconImage.TintColour = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
                            if (buildingMaterial != null)
                            {
                                // Color32 grey 128 converts to about 0.502 per channel, which is
                                // the low end of the pulse range above.
                                buildingMaterial.SetColor("_TintColor", new Color32((byte)128, (byte)128, (byte)128, (byte)255));
                                buildingMaterial.SetVector("_Scale", Vector4.one);
                            }
                        }
                        // Returning here leaves the lastGood snapshot untouched. The first call
                        // after the map is set up therefore compares against whatever those fields
                        // held before.
                        return;
                    }

                    // Runs all the plot-driven work: the shield check, the rebuild on change, and
                    // the per-call progress refresh.
                    if (fullInstall)
                    {
                        bool pvpShield = false;

                        // Only the PvP plot can have a shield, and only when PvP data exists. A
                        // null plotData leaves the shield off here, but it is still passed on to
                        // GetResourceState below.
                        if (plotData != null && plotData.ID == MetaConstsManager.metaConsts.pvpMexicoPlotID
                                    && MonoSingletonAuto<ProfileManager>.Instance.PvpData != null)
                        {
                            // The shield counts as up only until one hour before ShieldTime.
                            // shieldStart is ShieldTime minus one hour, and the span is
                            // shieldStart minus server time. For example, ShieldTime three hours
                            // ahead leaves two hours and shows the shield. ShieldTime thirty
                            // minutes ahead gives minus thirty minutes, so no shield.
                            DateTime shieldStart = MonoSingletonAuto<ProfileManager>.Instance.PvpData.ShieldTime.Time() - TimeSpan.FromHours(1.0);
                            TimeSpan spanRemainingShield = shieldStart - MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
                            // A span of exactly zero still counts as shielded. The flag drops only
                            // once the span is strictly negative.
                            if (spanRemainingShield.TotalSeconds >= 0.0)
                            {
                                pvpShield = true;
                            }
                        }

                        // The state and count, together with the cash-full flag, shield flag and
                        // extortionState, make up the snapshot that is compared against the
                        // lastGood fields.
                        ResourceState resourceState = GetResourceState(plotData);
                        int itemsToCollect = PlayerMapManager.GetPlotResourcesForCollection(plotData);

                        // Rebuilds only when some part of the snapshot differs from the last
                        // recorded one; otherwise only the lighter refresh switch further down
                        // runs. ResetLastGoodStates forces a rebuild by setting
                        // lastGoodItemsToCollect to -1, which no non-negative count can match.
                        if (resourceState != lastGoodResourceState
                            || itemsToCollect != lastGoodItemsToCollect
                            || currentCashFull != lastGoodCashFull
                            || pvpShield != lastGoodShieldState
                            || extortionState != lastGoodExtortionState)
                        {
                            // Hides the overlay before the rebuild. Each case turns uiRoot back on
                            // only when it has something to show; the default case leaves it off.
                            // The 3D building always stays active.
                            this.go3DMapItem.gameObject.SetActive(true);
                            this.uiRoot.gameObject.SetActive(false);

                            switch (resourceState)
                            {
                                case ResourceState.EmptyPlot:
                                    {
                                        this.uiIconImage.Visibility = UIElement.VisibilityType.Visible;

                                        // Going from building or built to an empty plot means the
                                        // building was removed. The demolish effect plays, and the
                                        // map's extortion effect is reset through the main menu's
                                        // MapUI.
                                        if (lastGoodResourceState == ResourceState.InProgress || lastGoodResourceState == ResourceState.Complete)
                                        {
                                            this.PlayEffectDemolish();
                                            MenuMode_MainMenu mainMenu = (MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu);
                                            mainMenu.mapUI.InitializeEffectExtortion(false, null);
                                        }

                                        this.uiIconImage.TintColour = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
                                        this.uiIconImage.Scale = new Vector2(0.8f, 0.8f);
                                        this.CleanUp();

                                        // All badges are switched off, so an empty plot shows only
                                        // its icon at 0.8 scale.
                                        this.uiElementBankrupt.gameObject.SetActive(false);
                                        this.uiElementHasIncome.gameObject.SetActive(false);
                                        this.uiElementProgressRoot.gameObject.SetActive(false);

                                        this.uiRoot.gameObject.SetActive(true);
                                        break;
                                    }

                                case ResourceState.InProgress:
                                    {
                                        float progress1 = 0.0f;
                                        string timeLeft = string.Empty;

                                        // While a building is under construction, the plot icon is
                                        // hidden and the building model plus badges take its
                                        // place.
                                        this.uiIconImage.Visibility = UIElement.VisibilityType.Hidden;

                                        // If there is no building info for the external ID, the
                                        // whole overlay stays hidden, though the 3D item remains
                                        // active.
                                        MapPlotBuildings.Info plotInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
                                        if (plotInfo != null)
                                        {
                                            // Loads the material for the building under
                                            // construction. Unlike the Complete case, this runs on
                                            // every rebuild, not only when the state changes.
                                            this.LoadMaterial(plotInfo.neededCard, plotInfo.modelV2);
                                            this.uiIconImage.TintColour = new Color32((byte)255, (byte)255, (byte)255, (byte)255);
                                            this.uiIconImage.Scale = Vector2.one;
                                            // Fills progress1, used by the bar below, and the
                                            // time-left text. The refresh switch later fills both
                                            // again on every call.
                                            PlayerMapManager.GetBuildingProgress(plotData, out progress1, out timeLeft);

                                            this.uiTextBlockTimeLeft.Text = timeLeft;

                                            // A plot that is bust while under construction shows
                                            // the locked extortion badge and an empty red circle
                                            // instead of the build bar.
                                            if (PlayerMapManager.GetIsBust(plotData))
                                            {
                                                this.uiElementHasIncome.gameObject.SetActive(true);
                                                // Rewinds the bankrupt timeline to its start, so its
                                                // animation plays from the beginning each time the
                                                // badge is shown.
                                                this.bankruptTimelineController.Time = 0f;
                                                this.uiElementBankrupt.gameObject.SetActive(true);
                                                this.uiElementProgressRoot.gameObject.SetActive(false);

                                                this.uiImageHasIncome.AtlasSprite = "MapIcons_bust_lock";
                                                this.uiImageHasIncome.TintColour = Color.white;
                                                this.uiImageHasIncome.Margin = new RectOffset(0, 0, 0, 2);
                                                this.uiImageHasIncomeBackground.AtlasSprite = "MapIcons_extort_bg";
                                                this.uiImageHasIncomeBackground.TintColour = Color.white;
                                                this.uiImageHasIncomeBackground.Margin = new RectOffset(0, 0, 0, 0);
                                                this.uiImageHasIncomeBackground.Width = 60f;

                                                this.progressCircle.SetActive(true);
                                                this.progressCircle.SetValueBarColour(Color.red);
                                                this.progressCircle.SetValue(0.0f);

                                                // Called last, once the sprites, margins and circle
                                                // have been set, so it works on the finished bust
                                                // badge.
                                                this.UpdateExtortionUI(plotData, currentCashFull);
                                            }
                                            else
                                            {
                                                // The plot is not bust, so the build progress bar
                                                // with the upgrade icon replaces both the income
                                                // badge and the bankrupt badge.
                                                this.uiElementHasIncome.gameObject.SetActive(false);
                                                this.uiImageProgressIcon.AtlasSprite = "MapIcons_OnMapUpgrade";
                                                this.progressBar.SetValue(progress1);
                                                this.progressBar.SetValueBarColour(progressSpinnerColourRed);
                                                this.progressBar.Update();

                                                this.uiElementProgressRoot.gameObject.SetActive(true);
                                                this.uiElementBankrupt.gameObject.SetActive(false);
                                            }

                                            this.uiRoot.gameObject.SetActive(true);
                                        }
                                        else
                                        {
                                            this.uiRoot.gameObject.SetActive(false);
                                        }
                                        break;
                                    }
                                case ResourceState.Complete:
                                    {
                                        // Every state other than Complete counts as newly
                                        // completed. So the reward flow runs once per move into
                                        // Complete, not on every rebuild while the plot stays
                                        // complete. Unknown and Nothing are included, so a plot
                                        // already complete when first seen also qualifies if its
                                        // reward has not been taken.
                                        if (lastGoodResourceState == ResourceState.Unknown 
                                                || lastGoodResourceState == ResourceState.EmptyPlot
                                                || lastGoodResourceState == ResourceState.InProgress 
                                                || lastGoodResourceState == ResourceState.InternalUpgrading
                                                || lastGoodResourceState == ResourceState.Nothing)
                                        {
                                            // RewardTaken stops a second claim when the plot later
                                            // leaves Complete and comes back.
                                            if (!plotData.RewardTaken)
                                            {
                                                MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
                                                if (info != null)
                                                {
                                                    // Each report passes the current building level and
                                                    // a target, so one level feeds three tiers. For
                                                    // example, level 12 reports 12 of 10, 12 of 20 and
                                                    // 12 of 30.
                                                    if (info.bType == "Mansion")
                                                    {
                                                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress("achievementLevelUpYourMansionToLevel10", info.level, 10);
                                                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress("achievementLevelUpYourMansionToLevel20", info.level, 20);
                                                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress("achievementLevelUpYourMansionToLevel30", info.level, 30);
                                                    }
                                                    // The safe house is matched by its needed card, not
                                                    // by bType, so it is checked apart from the mansion
                                                    // test.
                                                    if (info.neededCard == "blueprintSafeHouse")
                                                    {
                                                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress("achievementLevelUpYourSafeHouseToLevel10", info.level, 10);
                                                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress("achievementLevelUpYourSafeHouseToLevel20", info.level, 20);
                                                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress("achievementLevelUpYourSafeHouseToLevel30", info.level, 30);
                                                    }
                                                }

                                                // Top-strip updates pause before the request. The
                                                // callback resumes them in one of two ways: through
                                                // DelayUpdateFor after the finish effect, or
                                                // straight away with ResumeUpdate when the main menu
                                                // is no longer the active mode.
                                                ModalTopStripDialog.SuspendUpdate();

                                                // inPlotCollectReward lets only one reward request
                                                // be in flight. Calls made while it waits see the
                                                // flag set and skip sending another. The callback
                                                // clears the flag whether or not an error occurred.
                                                if (!inPlotCollectReward)
                                                {
                                                    inPlotCollectReward = true;

                                                    // XP is read before the request so the callback can
                                                    // work out the gain as a difference. For example,
                                                    // 1200 before and 1450 after gives 250, which
                                                    // PlayEffectFinish shows.
                                                    int currentXP = MonoSingletonAuto<ProfileManager>.Instance.XP();
                                                    MonoSingletonAuto<ProfileManager>.Instance.RequestPlotCollectReward(plotData.ID,
                                                            delegate (bool errorOccurred)
                                                            {
                                                                inPlotCollectReward = false;

                                                                if (!errorOccurred)
                                                                {
                                                                    // Completing the PvP plot forces a PvP heartbeat
                                                                    // straight away.
                                                                    if(plotData.ID == MetaConstsManager.metaConsts.pvpMexicoPlotID)
                                                                    {
                                                                        MonoSingletonAuto<PVPManager>.Instance.ForcePVPHeartBeat();
                                                                    }

                                                                    // Effects and tutorial steps run only while the main
                                                                    // menu is the current mode.
                                                                    if (MenuController.GetMode() == MenuController.MenuModes.mainMenu)
                                                                    {
                                                                        int xpGained = MonoSingletonAuto<ProfileManager>.Instance.XP() - currentXP;
                                                                        this.PlayEffectFinish(xpGained);
                                                                        // Holds the top strip for timeSpanVFXDelay, so its
                                                                        // values change after the finish effect, which is
                                                                        // aimed at the level display, has had time to play.
                                                                        ModalTopStripDialog.DelayUpdateFor(MenuMode_MainMenu.timeSpanVFXDelay);

                                                                        // Picks a tutorial step: the first mansion level
                                                                        // gets the intro version, and any other completed
                                                                        // plot gets the plain step.
                                                                        if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial && MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("selectHomeState"))
                                                                        {
                                                                            if (PlayerMapManager.GetIsMansionLevel1(plotData))
                                                                            {
                                                                                TutorialDialog.DoSelectHomeState_SelectJobIntro();
                                                                            }
                                                                            else
                                                                            {
                                                                                TutorialDialog.DoSelectHomeState_SelectJob();
                                                                            }
                                                                        }

                                                                        // Checked separately from the step above, so both
                                                                        // tutorial steps can fire in the same callback.
                                                                        if (PlayerMapManager.GetIsCartelMansion(plotData) && MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("buildCartelMansion"))
                                                                        {
                                                                            TutorialDialog.DoCartelMansionBuilt();
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        ModalTopStripDialog.ResumeUpdate();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // On an error, the server error handler takes over.
                                                                    // The in-flight flag is already clear, so a later
                                                                    // move into Complete can request again while
                                                                    // RewardTaken is false.
                                                                    ServerErrorHandler.ProcessServerError();
                                                                }
                                                            }
                                                            );
                                                }
                                            }
                                        }

                                        // Runs on every rebuild while the plot is Complete, not
                                        // only on the move into it. Missing building info hides
                                        // the overlay and the collection progress.
                                        MapPlotBuildings.Info plotInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
                                        if (plotInfo != null)
                                        {
                                            // The material reloads only when entering Complete.
                                            // Snapshot changes such as the item count or cash-full
                                            // flag therefore do not reload the model.
                                            if (resourceState != lastGoodResourceState)
                                            {
                                                this.LoadMaterial(plotInfo.neededCard, plotInfo.modelV2);
                                            }

                                            // The benefit type decides which badge a completed
                                            // plot gets: cash, card, or extortion.
                                            MapPlotBuildings.Info.BenefitType benefitType = plotInfo.GetBenefitType();

                                            this.uiIconImage.Visibility = UIElement.VisibilityType.Hidden;

                                            // The PvP plot gets no income badge. When PvP is
                                            // playable, it shows a shield or home icon instead.
                                            if(plotData.ID == MetaConstsManager.metaConsts.pvpMexicoPlotID)
                                            {
                                                if(MonoSingletonAuto<PVPManager>.Instance.PVPIsPlayable()){
                                                    if (this.uiImageHasIncome != null)
                                                    {
                                                        // pvpShield, taken from the shield-time check above,
                                                        // picks armour over home. Both icons get the same
                                                        // dark tint at 0.25.
                                                        if (pvpShield)
                                                        {
                                                            this.uiImageHasIncome.AtlasSprite = "AttributeIcons_Armour";
                                                        }
                                                        else
                                                        {
                                                            this.uiImageHasIncome.AtlasSprite = "StoneIcons_Home";
                                                        }
                                                        this.uiImageHasIncome.TintColour = new Color(0.25f, 0.25f, 0.25f, 1.0f);
                                                        this.uiImageHasIncomeBackground.AtlasSprite = "MapIcons_Container";
                                                        this.uiImageHasIncomeBackground.TintColour = Color.white;
                                                        this.uiImageHasIncome.Margin = new RectOffset(0, 0, 0, 2);
                                                        this.uiImageHasIncomeBackground.Margin = new RectOffset(0, 0, 0, -6);
                                                        this.uiImageHasIncomeBackground.Width = 50f;

                                                        this.uiElementHasIncome.gameObject.SetActive(true);
                                                    }
                                                } 
                                                else
                                                {
                                                    this.uiElementHasIncome.gameObject.SetActive(false);
                                                }

                                                this.uiElementBankrupt.gameObject.SetActive(false);
                                                this.uiElementProgressRoot.gameObject.SetActive(false);
                                            }
                                            else
                                            {
                                                // For an ordinary plot, every badge part starts off;
                                                // only the parts that apply are turned back on
                                                // below.
                                                this.uiElementBankrupt.gameObject.SetActive(false);
                                                this.uiElementProgressRoot.gameObject.SetActive(false);

                                                this.uiImageHasIncome.gameObject.SetActive(false);
                                                this.uiImageHasIncomeBackground.gameObject.SetActive(false);
                                                this.progressCircle.SetActive(false);
                                                this.uiHasIncomeButton.gameObject.SetActive(false);

                                                // During the cooldown set by FlagAsCollecting, the
                                                // income badge stays hidden even if resources are
                                                // waiting.
                                                if (GetCanCollect())
                                                {
                                                    this.uiElementHasIncome.gameObject.SetActive(false);

                                                    if (PlayerMapManager.GetDoesPlotHaveResourcesForCollection(plotData))
                                                    {
                                                        if (this.uiImageHasIncome != null)
                                                        {
                                                            this.uiImageHasIncome.gameObject.SetActive(true);
                                                            this.uiImageHasIncomeBackground.gameObject.SetActive(true);

                                                            // Only Cash and Gacha turn on the clickable button
                                                            // and choose sprites and layout for the badge.
                                                            if (benefitType == MapPlotBuildings.Info.BenefitType.Cash)
                                                            {
                                                                this.uiHasIncomeButton.gameObject.SetActive(true);

                                                                this.uiImageHasIncome.AtlasSprite = "ButtonIcons_CashMoney";
                                                                this.uiImageHasIncome.TintColour = Color.white;
                                                                this.uiImageHasIncome.Margin = new RectOffset(0, 0, 0, 2);
                                                                this.uiImageHasIncomeBackground.AtlasSprite = "MapIcons_Container";
                                                                // The background turns reddish (255, 150, 150) when
                                                                // currentCashFull is set and white otherwise. This
                                                                // is why the cash-full flag is part of the rebuild
                                                                // snapshot.
                                                                this.uiImageHasIncomeBackground.TintColour = currentCashFull ? new Color32((byte)255, (byte)150, (byte)150, (byte)255) : new Color32((byte)255, (byte)255, (byte)255, (byte)255);
                                                                this.uiImageHasIncomeBackground.Margin = new RectOffset(0, 0, 0, -6);
                                                                this.uiImageHasIncomeBackground.Width = 50f;
                                                            }
                                                            else if (benefitType == MapPlotBuildings.Info.BenefitType.Gacha)
                                                            {
                                                                this.uiHasIncomeButton.gameObject.SetActive(true);

                                                                this.uiImageHasIncome.AtlasSprite = "ButtonIcons_MapCard";
                                                                this.uiImageHasIncome.TintColour = Color.white;
                                                                this.uiImageHasIncome.Margin = new RectOffset(0, 0, 0, 2);
                                                                this.uiImageHasIncomeBackground.AtlasSprite = "MapIcons_Container";
                                                                this.uiImageHasIncomeBackground.TintColour = Color.white;
                                                                this.uiImageHasIncomeBackground.Margin = new RectOffset(0, 0, 0, -6);
                                                                this.uiImageHasIncomeBackground.Width = 50f;
                                                            }
                                                        }

                                                        this.uiElementHasIncome.gameObject.SetActive(true);
                                                    }
                                                }

                                                // Gacha and Extortion plots fill up over time, so
                                                // they get a progress display. If
                                                // GetResourceProgress reports nothing, it is
                                                // switched off again below.
                                                this.showCollectionProgress = benefitType == MapPlotBuildings.Info.BenefitType.Gacha || benefitType == MapPlotBuildings.Info.BenefitType.Extortion;

                                                if (this.showCollectionProgress)
                                                {
                                                    float progress = 0.0f;
                                                    string timeLeft = string.Empty;

                                                    // When this returns false, showCollectionProgress is
                                                    // dropped, so the refresh switch below skips this
                                                    // plot.
                                                    if (PlayerMapManager.GetResourceProgress(plotData, out progress, out timeLeft))
                                                    {
                                                        if (benefitType == MapPlotBuildings.Info.BenefitType.Extortion)
                                                        {
                                                            this.uiImageHasIncome.AtlasSprite = "MapIcons_bust_lock";
                                                            this.uiImageHasIncome.TintColour = Color.white;
                                                            this.uiImageHasIncome.Margin = new RectOffset(0, 0, 0, 10);
                                                            this.uiImageHasIncomeBackground.AtlasSprite = "MapIcons_extort_bg";
                                                            this.uiImageHasIncomeBackground.TintColour = Color.white;
                                                            this.uiImageHasIncomeBackground.Margin = new RectOffset(0, 0, 0, 0);
                                                            this.uiImageHasIncomeBackground.Width = 60f;

                                                            // The badge appears once progress reaches
                                                            // canExtortThresHold. It also stays while an
                                                            // extortion is under way, even if progress has
                                                            // fallen below the threshold. For example, with a
                                                            // threshold of 0.5, progress 0.6 shows the badge,
                                                            // and 0.3 hides it unless BeingExtorted is set.
                                                            if (progress >= MetaConstsManager.metaConsts.canExtortThresHold || (extortionState & ExtortionState.BeingExtorted) != 0)
                                                            {
                                                                this.uiImageHasIncome.gameObject.SetActive(true);
                                                                this.uiImageHasIncomeBackground.gameObject.SetActive(true);
                                                                this.progressCircle.SetActive(true);
                                                                this.uiHasIncomeButton.gameObject.SetActive(true);

                                                                // The ready bit is set before the snapshot is
                                                                // recorded at the end of the rebuild. The next call
                                                                // therefore does not rebuild just because of this
                                                                // change.
                                                                this.extortionState |= ExtortionState.ReadyForExtortion;

                                                                // The cash sprite replaces the lock set just above,
                                                                // while the wider extort background is kept. The
                                                                // circle turns white here, where the bust case uses
                                                                // red.
                                                                this.uiImageHasIncome.AtlasSprite = "ButtonIcons_CashMoney";
                                                                this.progressCircle.SetValueBarColour(Color.white);
                                                                this.UpdateExtortionUI(plotData, currentCashFull);
                                                            }
                                                            else
                                                            {
                                                                this.uiImageHasIncome.gameObject.SetActive(false);
                                                                this.uiImageHasIncomeBackground.gameObject.SetActive(false);
                                                                this.progressCircle.SetActive(false);

                                                                // Below the threshold, only the ready bit is
                                                                // cleared; the clicked and being-extorted bits keep
                                                                // their values.
                                                                this.extortionState &= (~ExtortionState.ReadyForExtortion);
                                                                this.UpdateExtortionUI(plotData, currentCashFull);
                                                            }
                                                        }
                                                        else if (benefitType == MapPlotBuildings.Info.BenefitType.Gacha)
                                                        {
                                                            // A Gacha plot shows its fill on the progress bar
                                                            // with the card icon, not as a badge.
                                                            this.uiImageProgressIcon.AtlasSprite = "ButtonIcons_MapCard";
                                                            this.progressBar.SetValueBarColour(progressSpinnerColourRed);
                                                            this.progressBar.SetValue(progress);
                                                            this.progressBar.Update();

                                                            this.uiElementProgressRoot.gameObject.SetActive(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.showCollectionProgress = false;
                                                    }
                                                }
                                                else
                                                {
                                                    this.uiElementProgressRoot.gameObject.SetActive(false);
                                                }
                                            }

                                            // Shown whether or not any badge was switched on, so
                                            // the overlay root is active for every completed plot
                                            // that has building info.
                                            this.uiRoot.gameObject.SetActive(true);
                                        }
                                        else
                                        {
                                            // Without building info, collection progress is
                                            // dropped as well, so the refresh switch does not
                                            // update a bar that is hidden.
                                            this.showCollectionProgress = false;
                                            this.uiRoot.gameObject.SetActive(false);
                                        }
                                        break;
                                    }
                                // Nothing, InternalUpgrading and Unknown show no overlay, only the
                                // 3D item.
                                default:
                                    this.uiRoot.gameObject.SetActive(false);
                                    break;
                            }

                            // The snapshot is recorded last, so the case code above still sees the
                            // previous state. The demolish check and the reward check depend on
                            // that.
                            this.lastGoodResourceState = resourceState;
                            this.lastGoodItemsToCollect = itemsToCollect;
                            this.lastGoodCashFull = currentCashFull;
                            this.lastGoodShieldState = pvpShield;
                            this.lastGoodExtortionState = extortionState;
                        }

                        // Runs on every fullInstall call, whether or not a rebuild happened, so
                        // the timer and bar stay current between rebuilds.
                        switch (this.lastGoodResourceState)
                        {
                            case ResourceState.InProgress:
                                {
                                    float progress = 0.0f;
                                    string timeLeft = string.Empty;
                                    // The build timer advances without any snapshot change, so
                                    // only this refresh keeps the text and bar moving.
                                    PlayerMapManager.GetBuildingProgress(plotData, out progress, out timeLeft);
                                    this.uiTextBlockTimeLeft.Text = timeLeft;
                                    this.progressBar.SetValue(progress);
                                    this.progressBar.Update();
                                    break;
                                }
                            case ResourceState.Complete:
                                {
                                    if (this.showCollectionProgress)
                                    {
                                        float progress = 0.0f;
                                        string timeLeft = string.Empty;
                                        // Repeats the rebuild's progress query. A false result
                                        // here means the progress ended after the last rebuild.
                                        if (PlayerMapManager.GetResourceProgress(plotData, out progress, out timeLeft))
                                        {
                                            this.uiTextBlockTimeLeft.Text = timeLeft;
                                            this.progressBar.SetValue(progress);

                                            MapPlotBuildings.Info plotInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
                                            if (plotInfo != null && plotInfo.GetBenefitType() == MapPlotBuildings.Info.BenefitType.Extortion)
                                            {
                                                // An extortion bar turns green once progress is
                                                // strictly above safeExtortionThreshold; at exactly
                                                // the threshold it stays red.
                                                this.progressBar.SetValueBarColour(progress > MetaConstsManager.metaConsts.safeExtortionThreshold ? progressSpinnerColourGreen : progressSpinnerColourRed);
                                            }

                                            this.progressBar.Update();
                                        }
                                        else
                                        {
                                            // Progress has ended since the last rebuild, so the
                                            // bar is hidden and refreshing stops until the next
                                            // rebuild.
                                            this.showCollectionProgress = false;
                                            this.uiElementProgressRoot.gameObject.SetActive(false);
                                        }
                                    }
                                    break;
                                }
                        }
                    }

                    // Animates the floating number, whatever fullInstall is. The PlayEffect
                    // methods start it, and it rises and fades until it has travelled
                    // incomeValueMaxDistance.
                    if (this.uiTextBlockIncomeValue.gameObject.activeInHierarchy)
                    {
                        // Distance grows by frame time times incomeValueTimeScaler, so the speed
                        // does not depend on frame rate. progress is the fraction of
                        // incomeValueMaxDistance covered so far.
                        this.incomeValueDistance += Time.deltaTime * incomeValueTimeScaler;
                        float progress = this.incomeValueDistance / incomeValueMaxDistance;
                        Vector3 screenPos = this.GetScreenSpacePos(goEffectRoot.transform.position);
                        // The number is placed again on every call at the effect root's screen
                        // position, so it follows the plot as the camera moves. The travelled
                        // distance is subtracted because y points down in this offset space.
                        this.uiTextBlockIncomeValue.Offset = new Vector2(screenPos.x, screenPos.y - this.incomeValueDistance);
                        // The number is fully opaque for the first half, then fades linearly.
                        // Progress 0.75 gives 1 − 0.25 × 2 = 0.5, and progress 1 gives 0.
                        float alpha = progress > 0.5f ? 1.0f - ((progress - 0.5f) * 2.0f) : 1.0f;
                        this.uiTextBlockIncomeValue.FontColour = new Color(this.uiTextBlockIncomeValue.FontColour.r, this.uiTextBlockIncomeValue.FontColour.g, this.uiTextBlockIncomeValue.FontColour.b, alpha);
                        this.uiTextBlockIncomeValue.FontSecondaryColour = new Color(this.uiTextBlockIncomeValue.FontSecondaryColour.r, this.uiTextBlockIncomeValue.FontSecondaryColour.g, this.uiTextBlockIncomeValue.FontSecondaryColour.b, alpha);
                        // plotData is read here even when fullInstall is false, so a caller must
                        // pass a plot with building info while a number is floating for the fade
                        // to apply to the badge.
                        MapPlotBuildings.Info plotInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);
                        if(plotInfo != null)
                        {
                            MapPlotBuildings.Info.BenefitType benefitType = plotInfo.GetBenefitType();
                            // Applies only while GetCanCollect is false, that is, within the
                            // cooldown set by FlagAsCollecting, when the rebuild would otherwise
                            // keep the cash badge hidden.
                            if (benefitType == MapPlotBuildings.Info.BenefitType.Cash && !this.GetCanCollect())
                            {
                                // Keep income showing, and fade with the text
                                this.uiElementHasIncome.gameObject.SetActive(true);
                                this.uiImageHasIncome.gameObject.SetActive(true);
                                this.uiImageHasIncomeBackground.gameObject.SetActive(true);
                                // Only alpha changes. The RGB of the current tints is kept,
                                // including the reddish cash-full background.
                                this.uiImageHasIncome.TintColour = new Color(this.uiImageHasIncome.TintColour.r, this.uiImageHasIncome.TintColour.g, this.uiImageHasIncome.TintColour.b, alpha);
                                this.uiImageHasIncomeBackground.TintColour = new Color(this.uiImageHasIncomeBackground.TintColour.r, this.uiImageHasIncomeBackground.TintColour.g, this.uiImageHasIncomeBackground.TintColour.b, alpha);
                            }

                            // Once the whole distance is covered, the number is hidden and its
                            // offset reset. A cash badge, which faded to zero along with it, is
                            // hidden too.
                            if (progress >= 1.0f)
                            {
                                this.uiTextBlockIncomeValue.gameObject.SetActive(false);
                                this.uiTextBlockIncomeValue.Offset = Vector2.zero;

                                if (benefitType == MapPlotBuildings.Info.BenefitType.Cash)
                                {
                                    this.uiImageHasIncome.gameObject.SetActive(false);
                                    this.uiImageHasIncomeBackground.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Points the tutorial arrow above the income badge. The depth passed is the floor
                /// of one minus the badge origin's world z. For example, world z −3.4 gives
                /// floor(4.4) = 4.
                /// </summary>
                public void TrackIconWithTutorialArrow()
                {
                    Vector3 v3World = this.uiElementHasIncome.transform.TransformPoint(Vector3.zero);
                    UITutorialArrow.Track3D(this.uiElementHasIncome, UITutorialArrow.Position.Above, UITutorialArrow.ZTrack.Absolute, Mathf.FloorToInt(1f - v3World.z), 0.02f, new Vector2(0.5f, 1f), 14, new Vector3(25, 0, 0));
                }

                /// <summary>
                /// Forces the next fullInstall call to rebuild. Resource state and extortion state
                /// are left as they are, so the demolish and reward checks still see the real
                /// previous state.
                /// </summary>
                public void ResetLastGoodStates()
                {
                    this.lastGoodItemsToCollect = -1;
                    this.lastGoodCashFull = false;
                    this.lastGoodShieldState = false;
                }

                /// <summary>
                /// Becomes true once the local clock is strictly past lastCollectionTime.
                /// FlagAsCollecting moves that time into the future, and FlagAsDoneCollecting sets
                /// it to now, so it becomes true at the next clock tick.
                /// </summary>
                public bool GetCanCollect()
                {
                    return DateTime.Now > lastCollectionTime;
                }

                /// <summary>
                /// Starts the collection cooldown. For example, delayBetweenSuccessiveCollects of 2
                /// keeps the income badge hidden for two seconds.
                /// </summary>
                public void FlagAsCollecting()
                {
                    this.lastCollectionTime = DateTime.Now + TimeSpan.FromSeconds(MetaConstsManager.metaConsts.delayBetweenSuccessiveCollects);
                }

                /// <summary>
                /// Ends the cooldown early. GetCanCollect turns true as soon as the clock moves
                /// past this instant.
                /// </summary>
                public void FlagAsDoneCollecting()
                {
                    this.lastCollectionTime = DateTime.Now;
                }

                /// <summary>
                /// Converts the effect root's position into UI offset space: origin at the screen
                /// centre, y pointing down, divided by UIManager.DefinitionScalar. For example, on
                /// a 1024×768 screen, pixel (612, 284) becomes (100, 100) before scaling.
                /// </summary>
                private Vector3 GetScreenSpacePos(Vector3 pos)
                {
                    Vector3 screenPos = this.mapCamera.WorldToScreenPoint(goEffectRoot.transform.position);
                    screenPos.x -= (0.5f * (float)Screen.width);
                    screenPos.y = -screenPos.y + (0.5f * (float)Screen.height);
                    screenPos /= UIManager.DefinitionScalar;
                    return screenPos;
                }

                /// <summary>
                /// Both branches play the same prefab and sound; the HD definition picks the X2
                /// prefab. A positive gain also passes the top strip's cash root to PlayEffect,
                /// while zero or less passes null.
                /// </summary>
                public void PlayEffectCollect(int gainedCash)
                {
                    if (gainedCash > 0)
                    {
                        this.PlayEffect(UIManager.Definition == UIDefinition.HD ? MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectCollectX2 : MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectCollect,
                            ModalTopStripDialog.GetCashRootObject());

                        Fabric.EventManager.Instance.PostEvent("Hud/Map_MoneyExplode");
                    }
                    else
                    {
                        this.PlayEffect(UIManager.Definition == UIDefinition.HD ? MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectCollectX2 : MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectCollect,
                            null);

                        Fabric.EventManager.Instance.PostEvent("Hud/Map_MoneyExplode");
                    }
                }

                /// <summary>
                /// Starts the floating number for a cash gain; InstallUI then moves it, fades it
                /// and hides it. A gain of zero or less shows nothing.
                /// </summary>
                public void PlayEffectCollectNumbers(int gainedCash)
                {
                    if (gainedCash > 0)
                    {
                        this.incomeValueDistance = 0.0f;
                        Vector3 screenPos = this.GetScreenSpacePos(goEffectRoot.transform.position);

                        this.uiTextBlockIncomeValue.Text = gainedCash.ToString();
                        this.uiTextBlockIncomeValue.FontColour = incomeValueColourCash;
                        this.uiTextBlockIncomeValue.Offset = new Vector2(screenPos.x, screenPos.y);
                        this.uiTextBlockIncomeValue.gameObject.SetActive(true);
                    }
                }

                /// <summary>
                /// InstallUI calls this when a built or building plot becomes empty. The HD
                /// definition picks the X2 prefab.
                /// </summary>
                public void PlayEffectDemolish()
                {
                    this.PlayEffect(UIManager.Definition == UIDefinition.HD ? MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectDemolishX2 : MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectDemolish,
                        null);
                    Fabric.EventManager.Instance.PostEvent("Hud/Map_DemolishBuilding");
                }

                /// <summary>
                /// The effect plays for any positive gain, but the number and its sound are skipped
                /// while a modal is open. incomeValueDistance is still reset, which restarts any
                /// number already floating.
                /// </summary>
                public void PlayEffectFinish(int gainedXP)
                {
                    if (gainedXP > 0)
                    {
                        this.PlayEffect(UIManager.Definition == UIDefinition.HD ? MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectFinishX2 : MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectFinish,
                            ModalTopStripDialog.GetLevelRootObject());

                        this.incomeValueDistance = 0.0f;
                        Vector3 screenPos = this.GetScreenSpacePos(goEffectRoot.transform.position);

                        if (!UIRoot.IsModalActive())
                        {
                            this.uiTextBlockIncomeValue.Text = gainedXP.ToString();
                            this.uiTextBlockIncomeValue.FontColour = incomeValueColourXP;
                            this.uiTextBlockIncomeValue.Offset = new Vector2(screenPos.x, screenPos.y);
                            this.uiTextBlockIncomeValue.gameObject.SetActive(true);

                            Fabric.EventManager.Instance.PostEvent("Hud/Build_Complete");
                        }
                    }
                }

                /// <summary>
                /// Uses the same floating number as cash, coloured for gold, with the effect passed
                /// the top strip's gold root. A gain of zero or less does nothing.
                /// </summary>
                public void PlayEffectGold(int gainedGold)
                {
                    if (gainedGold > 0)
                    {
                        this.PlayEffect(UIManager.Definition == UIDefinition.HD ? MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectGoldX2 : MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectGold,
                            ModalTopStripDialog.GetGoldRootObject());

                        this.incomeValueDistance = 0.0f;
                        Vector3 screenPos = this.GetScreenSpacePos(goEffectRoot.transform.position);

                        this.uiTextBlockIncomeValue.Text = gainedGold.ToString();
                        this.uiTextBlockIncomeValue.FontColour = incomeValueColourGold;
                        this.uiTextBlockIncomeValue.Offset = new Vector2(screenPos.x, screenPos.y);
                        this.uiTextBlockIncomeValue.gameObject.SetActive(true);

                        Fabric.EventManager.Instance.PostEvent("Hud/CollectGold");
                    }
                }

                /// <summary>
                /// Always plays, whatever the value. It shows localized text instead of a number,
                /// uses the bankrupt colour and the demolish sound, and passes the gold root to the
                /// effect.
                /// </summary>
                public void PlayEffectGoneBust()
                {
                    this.PlayEffect(UIManager.Definition == UIDefinition.HD ? MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectBustX2 : MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectBust,
                        ModalTopStripDialog.GetGoldRootObject());

                    this.incomeValueDistance = 0.0f;
                    Vector3 screenPos = this.GetScreenSpacePos(goEffectRoot.transform.position);

                    this.uiTextBlockIncomeValue.Text = TextManager.Msg("MAP_BankruptProperty_IncomeValue");
                    this.uiTextBlockIncomeValue.FontColour = incomeValueColourBankrupt;
                    this.uiTextBlockIncomeValue.Offset = new Vector2(screenPos.x, screenPos.y);
                    this.uiTextBlockIncomeValue.gameObject.SetActive(true);
                    Fabric.EventManager.Instance.PostEvent("Hud/Map_DemolishBuilding");
                }
            }
        }
    }

}
