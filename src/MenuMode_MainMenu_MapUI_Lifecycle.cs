using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZALVATIA;

// Menu overworld MODE: Main Menu
// 
// This class manages the interface for the main menu.
//	- The main menu displays all the states on the 3D map and the UI for the player to select a state and gather resources. 
//	- The Properties Panel popup appears when a user touches a state or resource icon.
//	- When the user is in the Properties Panel, they can drag the state map and zoom in and out by touching the map.
//  - Tapping the Properties Panel anywhere closes that panel.
//
/// <summary>
/// Menu Mode_Main Menu
/// </summary>
public sealed partial class MenuMode_MainMenu : MenuMode {

    #region Internal Classes

    public sealed partial class MapUI
    {
        //-------------------------------------------------------------------------
        // Overworld Map UI
        //-------------------------------------------------------------------------
        #region Map UI Variables

        public static int flagResourceAsUpgrading    = -1;
        public static int selectedPickHomeStateIndex = 16;

        // PlayerPref names.
        private static readonly string preferenceMapCamPosX = "UI_MapCam_PosX3";
        private static readonly string preferenceMapCamPosY = "UI_MapCam_PosY3";
        private static readonly string preferenceMapCamPosZ = "UI_MapCam_PosZ3";

        public int selectedStateIndex = -1;

        // Index for State 0 (Cinema)
        private static readonly int    stateIndexCinema = -1;
        private static readonly string stateNameCinema = "MAP_0000_Cinema";
        private static readonly string stateNamePrintFactory = "MAP_0000_PrintFactory";

        // XUI Button for selecting a new Home State.
        private XUIButton buttonPHSPicked = new XUIButton();

        // States' UI data
        private StateUIData[]          stateUIData = new StateUIData[49];

        // Cinema UI properties.
        private CinemaUI               cinemaUI = new CinemaUI();

        private List<PVPEnemyBaseUI>  pvpEnemyBaseUI = new List<PVPEnemyBaseUI>();

        private List<CanadaBaseUI>     canadaBaseUI = new List<CanadaBaseUI>();

        private PrintFactoryUI         printFactoryUI = new PrintFactoryUI();
        
        // Home property plots
        private HashSet<int>           plotIndicesHome = new HashSet<int>();

        // Owned property plots
        private HashSet<int>           plotIndicesOwned = new HashSet<int>();

        // Available, unowned property plots
        private HashSet<int>           plotIndicesAvailable = new HashSet<int>();

        // Unavailable, unowned property plots
        private HashSet<int>           plotIndicesUnavailable = new HashSet<int>();

        // The properties panel
		private PropertyOptionsUI      propertyOptionsUI = new PropertyOptionsUI();

        private PVPEnemyPropertyOptionsUI pvpEnemyPropertyOptionsUI = new PVPEnemyPropertyOptionsUI();

        private PVPPlayerPropertyOptionsUI pvpPlayerPropertyOptionsUI = new PVPPlayerPropertyOptionsUI();

        // Map scale (for zooming in or out)
        private float                  mapScale = 1.0f;

        // Touch / Click control system.
        private TouchPanData touchPanData = new TouchPanData();
        private TouchPinchZoomData touchPinchZoomData = new TouchPinchZoomData();
        private Vector3 mouseDownPosStart = Vector3.zero;
        private Vector3 mouseDownPos = Vector3.zero;
        private Vector3 touchWorldPosStart = Vector3.zero;
        private Vector3 touchCameraPosStart = Vector3.zero;
        private Vector3 zoomVector = Vector3.zero;

        private readonly float         minDeltaForDrag = 15.0f;
        private readonly float         maxDeltaForClick = 30.0f;
        private readonly float         minMapScale = 0.7f;
        private readonly float         maxMapScale = 8.0f;

        private       List<StateUIData> activeUIStateValueItems = new List<StateUIData>();

        private int[]                   tutorialPickStates = { 1, 26, 20, 3 };
        // When entering the main menu, the build mob bank tutorial starts:
        // (1) bounce arrow over the state to build a mob bank,
        // (2) bounce arrow over the value to build a mob bank (optional camera move)
        // (3) bounce arrow over the resource to show a resource gain (optional camera move)
        #endregion

        #region Map UI Accessors



        #endregion

        #region Map UI Mutators




        #endregion

        #region Map UI Methods

        // Bind
        // INPUT    : GameObject reference to the Map.
        // OUTPUT   : none
        //
        // Binds the Main Menu user interface elements.
        //
        public void Bind(UICanvas uiCanvasMap, UIBorder uiBorderMapBackground,
                         GameObject go3DMap, GameObject go3DTreesMounts, GameObject goCinemaSparkles, GameObject goExtortionFist, GameObject goArmouredTruck,
                         GameObject goGridEffectAttach, GameObject goGridUIEffectAttach,
                         GameObject goPropertyOptions, GameObject goPVPEnemyPropertyOptions, GameObject goPVPPlayerPropertyOptions,
                         GameObject goPickHomeStateRoot, GameObject goGenericPromptRoot, GameObject goCanadaConstruction, GameObject goCanadaCollision)
		{
            this.propertyOptionsUI.Bind(goPropertyOptions);

            this.pvpEnemyPropertyOptionsUI.Bind(goPVPEnemyPropertyOptions);

            this.pvpPlayerPropertyOptionsUI.Bind(goPVPPlayerPropertyOptions);

            this.uiCanvasMap = uiCanvasMap;

            this.uiBorderMapBackground = uiBorderMapBackground;

            this.goGridEffectAttach = goGridEffectAttach;
            this.goGridUIEffectAttach = goGridUIEffectAttach;

            this.mapCamera = MenuController.GetMap3DCamera();
            MenuController.SetMap3DCameraSortMode(TransparencySortMode.Orthographic);

            this.go3DMap = go3DMap;
            this.go3DTreesMounts = go3DTreesMounts;

            this.goExtortionFist = goExtortionFist;
            this.goArmouredTruck = goArmouredTruck;
            if (this.goArmouredTruck != null)
                this.goArmouredTruck.gameObject.SetActive(false);
            if (this.goExtortionFist != null)
                this.goExtortionFist.gameObject.SetActive(false);

            if (MetaConstsManager.metaConsts.canadaEnabled)
            {
                if (goCanadaConstruction != null)
                {
                    goCanadaConstruction.gameObject.SetActive(false);
                }
                if (goCanadaCollision != null)
                {
                    goCanadaCollision.gameObject.SetActive(false);
                }
            }

            this.goPickHomeStateRoot = goPickHomeStateRoot;
            this.uiTextBlockPHSStateName = 
                Helper.FindInChildren<UITextBlock>(this.goPickHomeStateRoot, "TextBlock: StateName");
            this.buttonPHSPicked.Bind(
                Helper.FindInChildren<UIButton>(this.goPickHomeStateRoot, "Button: DoneHomeState"),
                OnClickPickedHomeState, XUIButton.StateType.AnimateBorderColours);
            this.buttonPHSPicked.InstallEventHandlers();
            this.goPickHomeStateRoot.SetActive(false);

            this.goGenericPromptRoot = goGenericPromptRoot;
            this.uiTextBlockGPPrompt = 
                Helper.FindInChildren<UITextBlock>(this.goGenericPromptRoot, "TextBlock: Prompt");
            this.goGenericPromptRoot.SetActive(false);

			// Bind all the states.
			foreach (GameObject goState in Helper.FetchChildList(this.go3DMap.transform))
			{
                if (goState.name.Substring(4, 4) != "0000")
	            {
                    int stateIndex = 0;
                    
                    int.TryParse(goState.name.Substring(4, 2), out stateIndex);
					if (stateIndex >= 0 && stateIndex < this.stateUIData.Length)
					{
                        StateUIData stateUIData = new StateUIData ();
						stateUIData.Bind (
							goState,
                            goExtortionFist,
                            go3DTreesMounts,
							stateIndex,
                            this.mapCamera,
							this.goGridEffectAttach,
                            this.goGridUIEffectAttach
						);
						this.stateUIData [stateIndex] = stateUIData;
					}

					if (goState.name == "MAP_48_Mexico")
					{
						foreach (GameObject goPlot in Helper.FetchChildList(goState.transform))
						{
							if (goPlot.name.Contains("pvpEnemyBase"))
							{	
								PVPEnemyBaseUI pvpEnemyBase = new PVPEnemyBaseUI();
								this.pvpEnemyBaseUI.Add(pvpEnemyBase);
								pvpEnemyBase.Bind(goPlot, this.mapCamera);
							}
						}
					}
                    else if (MetaConstsManager.metaConsts.canadaEnabled && goState.name == "MAP_49_Canada")
                    {
						foreach (GameObject goPlot in Helper.FetchChildList(goState.transform))
						{
							if (goPlot.name.Contains("canadaBase"))
							{	
								CanadaBaseUI canadaBase = new CanadaBaseUI();
								this.canadaBaseUI.Add(canadaBase);
								canadaBase.Bind(goPlot, this.mapCamera);
							}
						}						
                    }
				}
                else if (goState.name == stateNameCinema)
                {
                    this.cinemaUI.Bind(goState, this.mapCamera, goCinemaSparkles);
                }
                else if (goState.name == stateNamePrintFactory)
                {
                    this.printFactoryUI.Bind(goState, this.mapCamera);
                }
			}

            // Setup default map camera data.
            Vector3 camPositionDefault = new Vector3(0.7f, 23.0f, 5.0f);
            Vector3 camRotationDefault = new Vector3(80.0f, 180.0f, 0.0f);
            this.mapCamera.transform.localPosition = new Vector3(
                PlayerPrefsHelper.ReadFloat(preferenceMapCamPosX, camPositionDefault.x),
                0.0f,
                PlayerPrefsHelper.ReadFloat(preferenceMapCamPosZ, camPositionDefault.z));
            this.mapCamera.transform.eulerAngles = camRotationDefault;
            this.camHeight = PlayerPrefsHelper.ReadFloat(preferenceMapCamPosY, camPositionDefault.y);

            this.GetArmouredTruckCycleTimes();

            foreach (CanadaBaseUI canadaBaseUI_ in this.canadaBaseUI)
            {
                canadaBaseUI_.GetMissionPlayerPrefs();
            }

            MenuController.EnableMapCamera(true);

			this.ctrlTutorialBounce = UITutorialArrow.GetTimelineController();
            this.ctrlTutorialBounce.EventCallback = EventCallback_TutorialBounceLoop;
        }

		// Setup
        // INPUT    : none
        // OUTPUT   : none
        //
        // Sets all controls to their initial state and a re-usable components (like LongPress) to a
        // known state.  Also initializes animations and/or particle effects.
        //
        public void Setup()
        {
            this.touchHasOccurred = false;
            this.touchPanData.isActive = false;
            this.touchPinchZoomData.isActive = false;

            PostSetup();
            MenuController.EnableMapCamera(true);
		}

        // RefreshAll
        // INPUT    : None
        // OUTPUT   : none
        //
        // Refreshes the map UI
        //
        public void RefreshAll()
        {
            CachePlotLists();
            ColourStates();
            SetupAllStateIcons();
            SetupAllResourceIcons();
        }

        // PostSetup
        // INPUT    : None
        // OUTPUT   : none
        //
        // Translate and scale the map container and set the scrolling region to match the map's size.
        //
        // NOTE: Used by UI's that return to the Main Menu after a UI closes, rather than Setup, which is used
        //       when the Main Menu itself is initially entered.
        //
        public void PostSetup()
        {
            RefreshAll();

            PositionAndScaleMap();
            this.cinemaUI.InstallUI();
            if (MonoSingletonAuto<DailyLoginManager>.Instance.IsVisible())
            {
                if (!MonoSingletonAuto<DailyLoginManager>.Instance.IsActive() && !DailyPlayReadyNotificationTask.IsAlarmSet())
                {
                     DailyPlayReadyNotificationTask.SetAlarm(MonoSingletonAuto<DailyLoginManager>.Instance.GetOpenTime());
                }
                this.printFactoryUI.InstallUI();
            }
            else
            {
                this.printFactoryUI.Disable();
            }
            for (int idx = 0; idx < this.pvpEnemyBaseUI.Count; idx++)
            {
                this.pvpEnemyBaseUI[idx].InstallUI(MonoSingletonAuto<PVPManager>.Instance.PVPEnemyBase(idx));
            }
            for (int idx = 0; idx < this.canadaBaseUI.Count; idx++)
            {
                this.canadaBaseUI[idx].InstallUI();
            }

            // Check for active tutorial.
            if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState
                || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.BuildMobBank_Intro)
            {
                if (this.plotIndicesAvailable.Count() > 0)
                {
                    int stateIndexBuildMobBank = this.plotIndicesAvailable.ElementAt(0);
                    this.stateUIData[stateIndexBuildMobBank].notificationItem.TrackValueWithTutorialArrow();
                    FocusOnTransform(this.stateUIData[stateIndexBuildMobBank].resourceItem.go3DMapItem.transform);
                }
            }
            else if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.PVPMexico_Intro
                || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.PVPMexico_Safehouse)
            {
                this.stateUIData[MetaConstsManager.metaConsts.pvpMexicoPlotID].resourceItem.TrackIconWithTutorialArrow();
                FocusOnState(MetaConstsManager.metaConsts.pvpMexicoPlotID);
            }
            else if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.DailyLogin_Intro)
            {
                printFactoryUI.resourceItem.TrackWithTutorialArrow();
                FocusOnTransform(printFactoryUI.resourceItem.go3DMapItem.transform);
            }

            this.pvpEnemyPropertyOptionsUI.goRoot.SetActive(false);
        }

        // OnEnd
        // INPUT    : None
        // OUTPUT   : None
        //
        // In the event we leave the Main Menu, we must save current map data so when we return to the
        // the map, it appears consistent to where it was left.
        //
        public void OnEnd()
        {
            PlayerPrefsHelper.WriteFloat(preferenceMapCamPosX, this.mapCamera.transform.localPosition.x);
            PlayerPrefsHelper.WriteFloat(preferenceMapCamPosY, this.camHeight);
            PlayerPrefsHelper.WriteFloat(preferenceMapCamPosZ, this.mapCamera.transform.localPosition.z);

            this.panDeltaX  = 0.0f;
            this.panDeltaY  = 0.0f;
            
            CloseLists();
            this.cinemaUI.KillPlayingEffects();
            this.printFactoryUI.KillPlayingEffects();
            
            // Kill all state UI extortion effects and make inactive.
            foreach (StateUIData stateUIDataCurr in this.stateUIData)
            {
                stateUIDataCurr.KillPlayingEffectsAndExtortion();
                stateUIDataCurr.resourceItem.ResetLastGoodStates();
            }
            
            MenuController.EnableMapCamera(false);
        }

        public void OnShutdown()
        {
            this.propertyOptionsUI.Shutdown();
            this.pvpEnemyPropertyOptionsUI.Shutdown();
            this.pvpPlayerPropertyOptionsUI.Shutdown();
        }


		// CloseLists()
		// INPUT	: none
		// OUTPUT	: none
		//
		// close all open map item property UIs.
		public void CloseLists()
		{
			this.propertyOptionsUI.CloseUI();
            this.pvpEnemyPropertyOptionsUI.CloseUI();
            this.pvpPlayerPropertyOptionsUI.CloseUI();
		}
        
        Vector3 GetTouchWorldPosStart(Vector3 pos)
        {
            Vector3 posOut = Vector3.zero;
            Ray ray = this.mapCamera.ScreenPointToRay(pos);
            int layerMask = 1 << 4;
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 10000.0f, layerMask))
            {
                if (hitInfo.transform != null && hitInfo.transform.gameObject != null)
                {
                    posOut = hitInfo.point;
                    posOut.z += 5.0f;   // move to front of box-clipping plot items state.
                }
            }
            return posOut;
        }

        // UpdateMapCamera
        // INPUT    : bool - Pan flag
        // OUTPUT   : none
        //
        // Updates the Map Camera if the user has intreacted with the map.
        //
        private void UpdateMapCamera(bool doPan, bool doScale)
        {
            Vector3 posLocal = this.mapCamera.transform.localPosition;
            Vector3 eulerLocal = this.mapCamera.transform.eulerAngles;
            Vector2 camHeightMinMax = new Vector2(5.0f, 15.0f);
            
            // Bounce camera height changes off the limits so that the camera will 'bounce' back from the limit.
            this.camHeight = this.camHeight - 0.04f * (this.scaleDeltaX / UIManager.DefinitionScalar);

            // Limit camera height
            this.camHeight = Mathf.Clamp(this.camHeight, camHeightMinMax.x, camHeightMinMax.y);

            // Camera height to map scale normalized.
            this.mapScale = 1.0f - ((this.camHeight - camHeightMinMax.x) /
                                    (camHeightMinMax.y - camHeightMinMax.x));

            // Adjust Height: Stops the edge of the map from going too deep or too high towards the end of scaling.
			posLocal.y = this.camHeight + this.mapScale;

            if (doPan)
            {
                posLocal.x = posLocal.x + (0.028f - this.mapScale * 0.02f) * (this.panDeltaX / UIManager.DefinitionScalar);
                posLocal.z = posLocal.z - (0.028f - this.mapScale * 0.02f) * (this.panDeltaY / UIManager.DefinitionScalar);

                this.panOrPinchZoomHasOccurred = true;
            }
            else if (doScale)
            {
                float deltaHeightRatio = 1.0f - posLocal.y / this.touchCameraPosStart.y;
                posLocal.x = this.touchCameraPosStart.x + deltaHeightRatio * this.zoomVector.x;
                posLocal.z = this.touchCameraPosStart.z + deltaHeightRatio * this.zoomVector.z;

                this.panOrPinchZoomHasOccurred = true;
            }
            else
            {
                // Rounded off panDelta's by dampening by some %
                if (this.touchHasOccurred)
                {
                    panDeltaX *= 0.6f;
                    panDeltaY *= 0.6f;
                }
                else
                {
                    this.scaleDeltaX *= 0.9f;
                    panDeltaX *= 0.9f;
                    panDeltaY *= 0.9f;
                }
                posLocal.x = posLocal.x + 0.012f * (this.panDeltaX / UIManager.DefinitionScalar);
                posLocal.z = posLocal.z - 0.012f * (this.panDeltaY / UIManager.DefinitionScalar);
            }

            // Calculate base X and Y first.  Note that X is negative because it's flipped.
            Vector2 localPosLimitX = new Vector2( - 7.0f - this.mapScale * 7.0f , 9.5f + this.mapScale * 8.0f);
            Vector2 localPosLimitZ = new Vector2(11.0f - this.mapScale * 16.0f  , 30.0f - this.mapScale * 2.0f);

            posLocal.x = Mathf.Clamp(posLocal.x, localPosLimitX.x, localPosLimitX.y);
            posLocal.z = Mathf.Clamp(posLocal.z, localPosLimitZ.x, localPosLimitZ.y);

            this.mapRotation = Mathf.Pow(this.mapScale, 4.0f);

            eulerLocal.x = 52.0f;
            this.mapCamera.transform.localPosition = posLocal;
            this.mapCamera.transform.eulerAngles = eulerLocal;
        }

        // HandleMapTouch
        // INPUT    : vector3 mousePosition; int deltaX; int deltaY
        // OUTPUT   : none
        //
        // updates mapCamera information
        // handles any interaction with the map.
        //
        private void HandleMapTouch (Vector3 mousePosition, ref bool doClickState, ref int clickedState, ref bool doClickResource,
                                    ref bool doClickArmouredCar, ref bool doClickCanadaBuilding, ref bool doClickPrintFactory)
        {
            int 		  layerMask;
            RaycastHit    hit, hitUI;
            bool          rayGot = false;
            bool          rayUIGot = false;
            UIPlotProperties plotProperties = null;
            bool          isNewProperties = true;

            Ray ray = this.mapCamera.ScreenPointToRay(mousePosition);

            // Dice up the target areas of touch.
            layerMask = 1 << 31;
            rayGot = Physics.Raycast(ray, out hit, 10000.0f, layerMask)
                     && hit.transform != null && hit.transform.gameObject != null;

            layerMask = 1 << 14;
            rayUIGot = Physics.Raycast(ray, out hitUI, 10000.0f, layerMask)
                       && hitUI.transform != null && hitUI.transform.gameObject != null;

            if (PlayerMapManager.GetMapIsSetup() == false)
            {
                if (rayGot && hit.transform.gameObject.name.Substring(4, 4) != "0000")
                {
                    int stateIndex = 0;
                    int.TryParse(hit.transform.gameObject.name.Substring(4,2), out stateIndex);

                    if (stateIndex == MetaConstsManager.metaConsts.pvpMexicoPlotID || stateIndex == 49)
                    {
                        return;
                    }

                    clickedState = stateIndex;
                    doClickResource = true;

                    // TUTORIAL: Continue, unlock another state.
                    UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseStateMapClicked;
                    UITutorialArrow.Remove();
                    ctrlTutorialBounce.GetTimeModifierComponent().TimeScale = 1.0f;
                }
                return;
            }

            if (rayGot && hit.transform.gameObject.name.StartsWith("MET"))
            {
                plotProperties = hit.transform.gameObject.transform.parent.gameObject.GetComponent<UIPlotProperties>();
                if (plotProperties == null)
                    plotProperties = hit.transform.gameObject.GetComponent<UIPlotProperties>();
            }

            if (rayGot && hit.transform.gameObject.name == modelNameSafe)
            {
                if (plotProperties != null)
                {
                    clickedState = plotProperties.stateID;
                    doClickState = true;
                }
            }
            else if (rayUIGot && hitUI.transform.gameObject.name == "IconButton")
			{
				UIButton uiButtonComponent = hitUI.transform.gameObject.GetComponent<UIButton>();
				if (uiButtonComponent != null)
				{
                    doClickState = true;
					clickedState = uiButtonComponent.UserData;
                 }
			}
            else if (rayUIGot && 
                     (hitUI.transform.gameObject.name == "ResourceButton" || hitUI.transform.gameObject.name == "HasIncomeButton"))
            {
                UIButton uiButtonComponent = hitUI.transform.gameObject.GetComponent<UIButton>();
                if (uiButtonComponent != null)
                {
                    doClickResource = true;
					clickedState = ResourceItemRaw.ExtractStateIndex(uiButtonComponent.UserData);
                }
            }
            else if (rayUIGot && hitUI.transform.gameObject.name == "ValueButton")
            {
                UIButton uiButtonComponent = hitUI.transform.gameObject.GetComponent<UIButton>();
                if (uiButtonComponent != null)
                {
                    doClickState = true;
					clickedState = uiButtonComponent.UserData;
                }
            }
            else if (rayGot)
            {
                if (hit.transform.gameObject.name == modelNameArmouredCar)
                {
                    doClickArmouredCar = true;
                }
                else if (MetaConstsManager.metaConsts.canadaEnabled)
                {
                    if ((hit.transform.gameObject.name == modelNameCanadaBuilding ||
                         hit.transform.gameObject.name == modelNameCanadaPremiumBuilding) && plotProperties != null)
                    {
                        doClickCanadaBuilding = true;
                        clickedState = plotProperties.stateID;
                    }
                    else if (hit.transform.gameObject.name == modelNamePrintFactory && plotProperties != null)
                    {
                        doClickPrintFactory = true;
                        clickedState = plotProperties.stateID;
                    }
                    // The user hit a state geometry.  Get the state index.
                    else if (plotProperties != null)
                    {
                        clickedState = plotProperties.stateID;
                        doClickResource = true;
                    }
                }
                else
                {
                    if (hit.transform.gameObject.name == "MAP_0000_CanadaConstruction")
                    {
                        doClickCanadaBuilding = true;
                        clickedState = -1;
                    }
                    // The user hit a state geometry.  Get the state index.
                    else if (plotProperties != null)
                    {
                        clickedState = plotProperties.stateID;
                        doClickResource = true;
                    }
                }
            }

            if (doClickResource || doClickState)
            {
                if (this.selectedStateIndex == clickedState)
                {
                    isNewProperties = false;
                }
            }

            if (isNewProperties)
            {
                if (this.propertyOptionsUI.GetIsActive())
                {
                    StateUIData stateUIDataPO = this.propertyOptionsUI.stateUIData;
                    if (stateUIDataPO != null)
                    {
                        StateUIData.ResourceItem resourceItem = stateUIDataPO.resourceItem;
                        if (resourceItem != null && resourceItem.extortionState != StateUIData.ResourceItem.ExtortionState.NotReadyForExtortion)
                        {
                            // Current state was extorting, touch anywhere closes properties.  Touching a new state
                            // requires a second touch to open new property panel.
                            resourceItem.extortionState &= StateUIData.ResourceItem.ExtortionState.ReadyForExtortion;
                            resourceItem.UpdateExtortionUI(null, true);
                            InitializeEffectExtortion(false);

                            // SKIP USER TOUUCH (Swallow it)
                            doClickResource = false;
                            doClickState = false;
                        }
                    }
                }
                this.selectedStateIndex = clickedState;
            }

            CloseLists ();
        }

		#endregion
    }

    #endregion
}
