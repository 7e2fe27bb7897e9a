/*
 * Drives the main-menu map each frame and holds the helpers that build and refresh its plot state.
 * LateUpdate consumes one-shot refresh flags, reinstalls state, resource, PVP and special-building
 * icons, and turns raw touches into pan, pinch-zoom or tap values. Taps go to a click handler by
 * priority, and the camera is updated with the frame's pan and scale flags. CachePlotLists
 * rebuilds the home, owned, available and unavailable plot sets that ColourStates and the icon
 * setup read, so it has to run before them. Armoured-truck timing and the rotating Canada mission
 * indices are kept in PlayerPrefs, so both continue across sessions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ZALVATIA;

public sealed partial class MenuMode_MainMenu
{
  public sealed partial class MapUI
  {
    /// <summary>
    /// Runs every frame after Update. When a modal is up, or a tutorial dialog or disabled control
    /// events block input, it still places the camera and the map, but it handles no touches. When
    /// a "constant" button is pressed or the bottom strip has focus, it returns before even that
    /// step.
    /// </summary>
    public void LateUpdate()
    {
      // A modal without a tutorial dialog stops everything below, so no icons refresh and no input
      // is read. The camera and the map are still placed, and the print factory still updates.
      if (!TutorialDialog.IsActiveCheap() && UIRoot.IsModalActive())
      {
        UpdateMapCamera(false, false);
        PositionAndScaleMap();
        if (PlayerMapManager.GetMapIsSetup())
        {
          printFactoryUI.Update();
        }
        return;
      }

      // With the debug tutorial flag set, each frame forces the map into the screen that matches
      // the current tutorial step. The pick-home-state root is only shown again if it was hidden.
      if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial)
      {
        switch (UITutorialArrowHelpers.tutorialType)
        {
          case UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState:
            if (goPickHomeStateRoot != null && !goPickHomeStateRoot.activeSelf)
            {
              ShowForPickHomeState();
            }
            break;
          case UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState:
          case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot:
          case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectMobBankBlueprint:
            ModalBottomStripDialog.Disable();
            ShowForBuildMobBank();
            break;
          case UITutorialArrowHelpers.TutorialType.SelectHomeState_SelectJob:
            break;
        }
      }

      // stateUIData is indexed by plot ID. A pending refresh rebuilds the icons of every state
      // once and then clears the flag. Otherwise, each frame only reinstalls the UI of owned and
      // purchasable states.
      if (refreshStateIcons)
      {
        SetupAllStateIcons();
        refreshStateIcons = false;
      }
      else if (MonoSingletonAuto<ProfileManager>.Instance.Plots != null)
      {
        foreach (MetaPlot mp in MonoSingletonAuto<ProfileManager>.Instance.Plots)
        {
          stateUIData[mp.ID].InstallStateUI();
        }

        // Available plots are not in the profile's plot list, so they are reinstalled separately
        // here.
        foreach (int index in plotIndicesAvailable)
        {
          stateUIData[index].InstallStateUI();
        }
      }

      // -1 means nothing is pending. Any other value is a plot index whose resource item is
      // flagged once, after which the value is reset.
      if (flagResourceAsUpgrading >= 0)
      {
        stateUIData[flagResourceAsUpgrading].resourceItem.FlagAsUpgrading();
        flagResourceAsUpgrading = -1;
      }

      // Until the map is set up, the full resource setup runs on every frame. This is what lets
      // SetupAllResourceIcons animate the tutorial arrow and the pulsing tint.
      if (refreshResourceIcons || !PlayerMapManager.GetMapIsSetup())
      {
        SetupAllResourceIcons();
        refreshResourceIcons = false;
      }
      else if (MonoSingletonAuto<ProfileManager>.Instance.Plots != null)
      {
        // A cash total at or above the cap counts as full. The flag is computed once and shared by
        // every plot installed this frame.
        bool currentCashFull = (MonoSingletonAuto<ProfileManager>.Instance.Cash() >= MonoSingletonAuto<ProfileManager>.Instance.CalulateCashCap());
        int plotIndex = 0;

        // The reset also handles a plot list that has shrunk since the previous frame.
        if (plotIndexUpdateCount >= MonoSingletonAuto<ProfileManager>.Instance.Plots.Count)
        {
          plotIndexUpdateCount = 0;
        }

        foreach (MetaPlot mp in MonoSingletonAuto<ProfileManager>.Instance.Plots)
        {
          // Only one plot per frame gets true as the last argument, in round-robin order. With 3
          // plots, successive frames select plot 0, then 1, then 2, and on the fourth frame the
          // counter of 3 is reset to 0.
          stateUIData[mp.ID].InstallResourceUI(mp, currentCashFull, Color.white, plotIndex == plotIndexUpdateCount);
          plotIndex++;
        }

        plotIndexUpdateCount++;
      }

      if (propertyOptionsUI.GetIsActive())
      {
        propertyOptionsUI.Update();
      }

      if (pvpEnemyPropertyOptionsUI.GetIsActive())
      {
        pvpEnemyPropertyOptionsUI.Update();
      }

      if (pvpPlayerPropertyOptionsUI.GetIsActive())
      {
        pvpPlayerPropertyOptionsUI.Update();
      }

      // The PVP enemy icons are rebuilt from PVPManager once per request. The options panel of a
      // selected base is then reopened on the new data.
      if (refreshPVPEnemies)
      {
        for (int i = 0; i < pvpEnemyBaseUI.Count; i++)
        {
          pvpEnemyBaseUI[i].InstallUI(MonoSingletonAuto<PVPManager>.Instance.PVPEnemyBase(i));
        }

        if (selectedStateIndex != -1)
        {
          // PVP taps fall between specialStatePVPEnemyStart and specialStatePVPEnemyEnd, counting
          // down from Start. The absolute difference turns this into a list index, so a selection
          // two below Start opens entry 2.
          int propertyOptionsIndex = ZALVATIA.Math.Abs(selectedStateIndex - specialStatePVPEnemyStart);
          pvpEnemyPropertyOptionsUI.Show(pvpEnemyBaseUI[propertyOptionsIndex], true);
        }

        refreshPVPEnemies = false;
      }

      if (PlayerMapManager.GetMapIsSetup())
      {
        cinemaUI.Update();
      }

      if (PlayerMapManager.GetMapIsSetup())
      {
        printFactoryUI.Update();
      }

      if (PlayerMapManager.GetMapIsSetup())
      {
        foreach (CanadaBaseUI b in canadaBaseUI)
        {
          b.Update();
        }
      }

      // The camera is still updated here, but with no pan or scale. Any touch state from earlier
      // frames stays as it was.
      if (TutorialDialog.IsActiveCheap() || !UIManager.ProcessControlEvents)
      {
        UpdateMapCamera(false, false);
        PositionAndScaleMap();
        return;
      }

      // The main-menu mode is fetched from MenuController so that the reward and offer buttons can
      // be asked whether they are pressed.
      bool isReallyConstantDialogUp = propertyOptionsUI.IsButtonPressed() ||
          pvpEnemyPropertyOptionsUI.IsButtonPressed() ||
          pvpPlayerPropertyOptionsUI.IsButtonPressed() ||
          (MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu).IsConstantRewardPressed() ||
          (MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu).IsActiveOfferPressed() ||
          ModalBottomStripDialog.GetHasFocus();

      // Unlike the return above, this one also skips UpdateMapCamera and PositionAndScaleMap for
      // the frame.
      if (isReallyConstantDialogUp || !UIManager.ProcessControlEvents)
      {
        return;
      }

      // These are filled by the touch handling below and then read by the tap dispatch and the
      // camera update.
      bool panHasOccurred = false;
      bool scaleHasOccurred = false;
      bool hasStateOccurred = false;
      bool hasResourceOccurred = false;
      bool isArmouredCarTap = false;
      bool isCanadaTap = false;
      bool isPrintFactoryTap = false;
      int stateTapped = 0;

      // Method of input for Multitouch. Used on most platforms, Android, iOS (including all
      // versions of iDevices minus Original iPhone and 1st Gen iPod)
      if (UnityEngine.Input.touchCount > 0)
      {
        // A touch sequence only begins when the first touch starts over the map background.
        // Touches that start elsewhere are ignored until every finger is lifted.
        if (touchHasOccurred)
        {
          touchHeldFrameCount++;

          if (UnityEngine.Input.touchCount == 1)
          {
            Touch touchA = UnityEngine.Input.GetTouch(0);
            // The first frame of a one-finger pan records the start position and the last good
            // position without moving anything.
            if (!touchPanData.isActive)
            {
              // the start
              touchPanData.isActive = true;
              touchPanData.fingerID = touchA.fingerId;
              touchPanData.initialPosition = touchA.position;
              touchPanData.lastGoodPosition = touchA.position;
            }
            // No interruption of touches !
            else if (touchPanData.fingerID == touchA.fingerId)
            {
              Vector2 v = touchA.position - touchPanData.initialPosition;
              float singleMoveSquared = v.magnitude;
              // The tap stays valid only while the finger is less than maxDeltaForClick, scaled by
              // DefinitionScalar, away from where it started. This is the straight-line distance,
              // not a squared one.
              tapHasOccurred = (singleMoveSquared < maxDeltaForClick * UIManager.DefinitionScalar);

              // The frame delta is taken from the last good position, so the smoothing below sees
              // movement per frame and not the total drag.
              touchPanData.deltaPosition = touchA.position - touchPanData.lastGoodPosition;

              if (singleMoveSquared >= minDeltaForDrag * UIManager.DefinitionScalar)
              {
                panHasOccurred = true;
                // Exponential smoothing: 60% of the old delta plus 40% of the new one. An old
                // delta of 10 and a new delta of 20 give 14. Y is negated because screen Y runs
                // the other way from the pan direction.
                panDeltaX = 0.6f * panDeltaX + 0.4f * touchPanData.deltaPosition.x;
                panDeltaY = 0.6f * panDeltaY + 0.4f * -touchPanData.deltaPosition.y;
              }
              touchPanData.lastGoodPosition = touchA.position;
            }
            else
            {
              touchPanData.isActive = false;
              tapHasOccurred = false;
            }
          }
          else if (UnityEngine.Input.touchCount == 2)
          {
            // Single touch is done. Now see if we're pinching to zoom.
            tapHasOccurred = false;

            Touch touchA = UnityEngine.Input.GetTouch(0);
            Touch touchB = UnityEngine.Input.GetTouch(1);
            // The first two-finger frame stores the finger IDs, their spacing, the camera
            // position, and the world point under the midpoint of the two fingers. zoomVector runs
            // from the camera to that point.
            if (!touchPinchZoomData.isActive)
            {
              touchPinchZoomData.isActive = true;
              touchPinchZoomData.fingerID_A = touchA.fingerId;
              touchPinchZoomData.fingerID_B = touchB.fingerId;
              touchPinchZoomData.lastGoodDistance = Vector2.Distance(touchA.position, touchB.position);
              touchCameraPosStart = mapCamera.transform.position;

              Vector3 mid = Vector3.zero;
              mid.x = 0.5f * (touchA.position.x + touchB.position.x);
              mid.y = 0.5f * (touchA.position.y + touchB.position.y);
              touchWorldPosStart = GetTouchWorldPosStart(mid);
              zoomVector = touchWorldPosStart - touchCameraPosStart;
            }
            // No interruption of touches !
            else if ((touchPinchZoomData.fingerID_A == touchA.fingerId && touchPinchZoomData.fingerID_B == touchB.fingerId)   // Original order
                || (touchPinchZoomData.fingerID_A == touchB.fingerId && touchPinchZoomData.fingerID_B == touchA.fingerId)) // Reversed order
            {
              scaleHasOccurred = true;
              float newDistance = Vector2.Distance(touchA.position, touchB.position);

              // This is the change in spacing since the last frame, so it is positive while the
              // fingers spread apart and negative while they pinch together.
              scaleDeltaX = newDistance - touchPinchZoomData.lastGoodDistance;
              touchPinchZoomData.lastGoodDistance = newDistance;
            }
            else
            {
              touchPinchZoomData.isActive = false;
            }
          }
          else
          {
            // More than 2 touches.
            touchPinchZoomData.isActive = false;
          }
        }
        else if (IsMapUnderTap())
        {
          // First touch, starting under the map.
          touchHasOccurred = true;
          // touchHeldFrameCount starts at 0 here, so the release needs at least one more touching
          // frame before it can count as a tap.
          tapHasOccurred = true;
          panOrPinchZoomHasOccurred = false;
          touchHeldFrameCount = 0;
        }
      }
      else
      {
        if (touchPanData.isActive)
        {
          // When the finger lifts, a smoothed pan delta below 5 scaled units is zeroed. A larger
          // one is left in the fields as they are.
          if (new Vector2(panDeltaX, panDeltaY).magnitude < 5f * UIManager.DefinitionScalar)
          {
            panDeltaX = 0f;
            panDeltaY = 0f;
          }
        }
        touchPanData.isActive = false;
        touchPinchZoomData.isActive = false;

        // A tap is resolved only on the frame with no touches, using the position from
        // Input.mousePosition. It also needs the tap flag to have survived the movement threshold
        // and the two-finger check.
        if (touchHasOccurred && tapHasOccurred && touchHeldFrameCount > 0)
        {
          HandleMapTouch(UnityEngine.Input.mousePosition, ref hasStateOccurred, ref stateTapped, ref hasResourceOccurred, ref isArmouredCarTap, ref isCanadaTap, ref isPrintFactoryTap);
        }
        touchHasOccurred = false;
      }

      // Taps are acted on only when no modal is up. Only one handler runs per frame, in this
      // order: state, resource, armoured car, Canada, print factory.
      if (!UIRoot.IsModalActive())
      {
        // Disco. Now we have full confidence in a tap. We handle it now.
        if (hasStateOccurred)
        {
          OnClickStateIcon(stateTapped);
        }
        else if (hasResourceOccurred)
        {
          // Positive values should return correct state ID (ProfileManager dependency)
          if (stateTapped >= 0)
          {
            // A non-negative value is a plot ID. Negative values pick the special buildings
            // handled by the branches that follow.
            OnClickResourceIcon(stateTapped, 0f);
          } 
          else if (stateTapped == specialStateCinema)
          {
            OnClickCinemaIcon();
          }
          else if (stateTapped <= specialStatePVPEnemyStart && stateTapped >= specialStatePVPEnemyEnd)
          {
            OnClickPVPEnemyBaseIcon(stateTapped);
          }
          else if (stateTapped == specialStatePrintFactory)
          {
            OnClickPrintFactoryIcon();
          }
        }
        else if (isArmouredCarTap)
        {
          OnClickArmouredCar();
        }
        else if (isCanadaTap)
        {
          OnClickCanadaBuilding(stateTapped);
        }
        else if (isPrintFactoryTap)
        {
          OnClickPrintFactoryIcon();      // Print factory.
        }

        // Truck visibility and Canada mission availability are refreshed each frame, but only when
        // no modal is up.
        UpdateArmouredTruckVisibility();

        if (MetaConstsManager.metaConsts.canadaEnabled)
        {
          UpdateCanadaMissionsAvailable();
        }
      }

      // The camera gets the pan and scale flags found this frame. With both false, only the
      // camera's placement is updated.
      UpdateMapCamera(panHasOccurred, scaleHasOccurred);
      PositionAndScaleMap();
    }

    private void GetArmouredTruckCycleTimes()
    {
      // A failed parse leaves the field at 0. Together with the "0" defaults, this means a missing
      // or unreadable value starts a new cycle.
      string waitTime = PlayerPrefs.GetString("armouredTruckWaitTime", "0");
      long.TryParse(waitTime, out armouredTruckWaitTime);

      string appearTime = PlayerPrefs.GetString("armouredTruckAppearTime", "0");
      long.TryParse(appearTime, out armouredTruckAppearTime);      
     
      string startTime = PlayerPrefs.GetString("armouredTruckTicksStored", "0");
      long.TryParse(startTime, out armouredTruckTicksStored);

      // If any of the three values is 0, a fresh cycle is started at the current time, with newly
      // rolled durations.
      if (armouredTruckTicksStored == 0L || armouredTruckWaitTime == 0L || armouredTruckAppearTime == 0L)
      {
        StoreArmouredTruckPlayerPrefs(System.DateTime.Now.Ticks);
      }

    }

    /// <summary>
    /// Stores the start of a cycle and rolls its wait and appear durations. All three are saved as
    /// strings in PlayerPrefs, measured in DateTime ticks of 100 ns each.
    /// </summary>
    private void StoreArmouredTruckPlayerPrefs(long ticks)
    {
      armouredTruckTicksStored = ticks;
      PlayerPrefs.SetString("armouredTruckTicksStored", armouredTruckTicksStored.ToString());

      // UnityEngine.Random.Range with int bounds excludes the maximum. Bounds of 60 and 120 give
      // 60 to 119 seconds, and 60 seconds becomes 600,000,000 ticks.
      int minWaitTime = MetaConstsManager.metaConsts.armouredCarMinWaitTime;
      int maxWaitTime = MetaConstsManager.metaConsts.armouredCarMaxWaitTime;
      int minAppearTime = MetaConstsManager.metaConsts.armouredCarMinAppearTime;
      int maxAppearTime = MetaConstsManager.metaConsts.armouredCarMaxAppearTime;

      // Waits are calculated in seconds, so we need to multiply by ticks in a second.
      armouredTruckWaitTime = 10000000L * (UnityEngine.Random.Range(minWaitTime, maxWaitTime));
      // Appear times are calculated in seconds as well.
      armouredTruckAppearTime = 10000000L * (UnityEngine.Random.Range(minAppearTime, maxAppearTime));

      // The start ticks are saved earlier in this method, so all three keys describe the same
      // cycle.
      PlayerPrefs.SetString("armouredTruckWaitTime", armouredTruckWaitTime.ToString());
      PlayerPrefs.SetString("armouredTruckAppearTime", armouredTruckAppearTime.ToString());
    }

    private void UpdateArmouredTruckVisibility()
    {
      // First, turn off if the player has convoy lock progression.
      if (MonoSingletonAuto<ProfileManager>.Instance.Commodity("commodityProgression") < 5)
      {
        goArmouredTruck.gameObject.SetActive(false);
        return;
      }

      // The cycle is measured on local wall-clock time. Time is counted from the stored start even
      // across app restarts.
      long nowTicks = System.DateTime.Now.Ticks;
      long totalCycle = nowTicks - armouredTruckTicksStored;
      // Once the wait plus the appear time has passed, the truck is hidden and a new cycle starts.
      // With a 60 s wait and a 30 s appear time, a cycle 200 s old keeps 200 mod 90 = 20 s, so the
      // new cycle is treated as 20 s in. It also gets newly rolled durations.
      if (totalCycle > (armouredTruckWaitTime + armouredTruckAppearTime))
      {
        // Turn off armoured truck, reset time.
        goArmouredTruck.gameObject.SetActive(false);

        StoreArmouredTruckPlayerPrefs (nowTicks - (totalCycle % (armouredTruckWaitTime + armouredTruckAppearTime)));
      }
      else if (totalCycle > armouredTruckWaitTime)
      {
        // Turn on armoured truck.
        if (!goArmouredTruck.gameObject.activeInHierarchy)
        {
          // Between the end of the wait and the end of the appear time, the truck is shown. During
          // the wait phase its active state is not changed here.
          goArmouredTruck.gameObject.SetActive(true);
        }
      }
    }

    private void UpdateCanadaMissionsAvailable()
    {
      foreach (CanadaBaseUI cbui in canadaBaseUI)
      {
        cbui.UpdateMissionAvailability();
      }
    }

    /// <summary>
    /// Picks the next non-premium mission index after the one saved last, wrapping to 0 at the end
    /// of the list. Each Canada base whose current mission UID matches the candidate moves the
    /// index one further. The result is saved so that the next call continues from it.
    /// </summary>
    public int CanadaNextAvailableNonPremiumMission()
    {
      // -1 is the default, so the first call returns index 0 unless a base already holds that
      // mission.
      int index = PlayerPrefsHelper.ReadInt("PPCMC", -1);
      index++;

      if (index >= MetaConstsManager.metaConsts.canadaNonPremiumMissionUIDs.Count())
      {
        index = 0;
      }
      string uid = MetaConstsManager.metaConsts.canadaNonPremiumMissionUIDs[index];
      // Each match is checked against the UID chosen before the loop. With 3 missions and 2 saved,
      // the index wraps to 0, and a base holding mission 0 moves it on to 1, which is saved and
      // returned.
      foreach (CanadaBaseUI ui in canadaBaseUI)
      {
        if (uid == ui.MissionUID())
        {
          // For some reason this function gets called multiple times if you get multiple orders simultaneously.
          // If gets increment twice then all the orders just say the same thing. Check is so we don't lose orders.
          index++;
          if (index >= MetaConstsManager.metaConsts.canadaNonPremiumMissionUIDs.Count())
          {
            index = 0;
          }
        }
      }
      PlayerPrefsHelper.WriteInt("PPCMC", index);
      return index;
    }

    /// <summary>
    /// Works like the non-premium version, but with its own PlayerPrefs key and the premium mission
    /// UID list.
    /// </summary>
    public int CanadaNextAvailablePremiumMission()
    {
      int index = PlayerPrefsHelper.ReadInt("PPCMCP", -1);
      index++;

      if (index >= MetaConstsManager.metaConsts.canadaPremiumMissionUIDs.Count())
      {
        index = 0;
      }
      string uid = MetaConstsManager.metaConsts.canadaPremiumMissionUIDs[index];
      foreach (CanadaBaseUI ui in canadaBaseUI)
      {
        if (uid == ui.MissionUID())
        {
          // For some reason this function gets called multiple times if you get multiple orders simultaneously.
          // If gets increment twice then all the orders just say the same thing. Check is so we don't lose orders.
          index++;
          if (index >= MetaConstsManager.metaConsts.canadaPremiumMissionUIDs.Count())
          {
            index = 0;
          }
        }
      }
      PlayerPrefsHelper.WriteInt("PPCMCP", index);
      return index;
    }

    /// <summary>
    /// Shows or hides the extortion fist. When it is shown while the first-extortion tutorial is
    /// active, the matching dialog starts. With a resource item, the fist is also moved to that
    /// item's effect root.
    /// </summary>
    public void InitializeEffectExtortion(bool state, StateUIData.ResourceItem resourceItem = null)
    {
      goExtortionFist.SetActive(state);

      if (state && MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstExtortion"))
      {
        TutorialDialog.DoFirstExtortion();
      }

      if (resourceItem != null)
      {
        goExtortionFist.transform.localPosition = resourceItem.goEffectRoot.transform.position;
      }
    }

    /// <summary>
    /// "Fist" and "FinalFist" also advance their tutorial steps when those are active. Any range
    /// then plays on the fist's TimelineController at the item's effect position.
    /// </summary>
    private void PlayEffectExtortion(StateUIData.ResourceItem resourceItem, string range)
    {
      if (range == "Fist" && MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstExtortion"))
      {
        TutorialDialog.DoFirstExtortionContinue();
      }
      else if (range == "FinalFist" && MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstExtortionBust"))
      {
        TutorialDialog.DoFirstExtortionBust();
      }
      TimelineController tc = goExtortionFist.GetComponent<TimelineController>();
      goExtortionFist.transform.localPosition = resourceItem.goEffectRoot.transform.position;
      tc.PlayRange(range, false);
    }

    /// <summary>
    /// Checks whether the current pointer position lies inside the screen rect of the map
    /// background. The result decides whether a new touch sequence starts.
    /// </summary>
    private bool IsMapUnderTap()
    {
      Rect r = UIUtility.CalculateRenderRect(uiBorderMapBackground);
      r.height = -r.height;   // Negative height is required for the subsequent Contains() call.
      // Input.mousePosition has its origin at the bottom left, so Y is flipped to match the
      // top-left origin of the render rect.
      Vector3 touch = new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f);

      return r.Contains(touch);
    }

    /// <summary>
    /// Applies the current mapRotation to every state, PVP, cinema and print-factory icon. The
    /// tutorial arrow is adjusted to match.
    /// </summary>
    private void PositionAndScaleMap()
    {
      foreach (StateUIData sd in stateUIData)
      {
        sd.ScaleAndRotateIcons(mapRotation);
      }

      foreach (PVPEnemyBaseUI pd in pvpEnemyBaseUI)
      {
        // PVP enemy icons use a 1.8 size factor, while the cinema and the print factory use 1.
        pd.resourceItem.ScaleAndRotateIcons(mapRotation, 1.8f);
      }

      cinemaUI.resourceItem.ScaleAndRotateIcons(mapRotation, 1f);
      printFactoryUI.resourceItem.ScaleAndRotateIcons(mapRotation, 1f);

      if (UITutorialArrow.Is3DArrow())
      {
        // Y_OFFSET is passed as the scale. It is 0.02 at mapRotation 0 and 0.01 at mapRotation 1.
        float Y_OFFSET = 0.02f - 0.01f * mapRotation;
        float Y_ROT = 52f;
        UITutorialArrow.SetScale3D(new Vector2(Y_OFFSET, Y_OFFSET));
        UITutorialArrow.SetRotation3D(new Vector3(Y_ROT, 0, 0));
      }
      else
      {
        UITutorialArrow.SetRotation3D(Vector3.zero);
      }
    }

    /// <summary>
    /// Rebuilds the four plot index sets from the profile. Each index ends up in at most one set,
    /// with the priority home, then owned, then available, then unavailable. The available set is
    /// then trimmed to the states closest to home.
    /// </summary>
    private void CachePlotLists()
    {
      plotIndicesHome.Clear();
      plotIndicesOwned.Clear();
      plotIndicesAvailable.Clear();
      plotIndicesUnavailable.Clear();

      // All 48 indices start as unavailable, and the set subtractions below remove those that
      // belong to a higher set.
      for (int index = 0; index < 48; index++)
      {
        plotIndicesUnavailable.Add(index);
      }

      if (MonoSingletonAuto<ProfileManager>.Instance.Plots != null)
      {
        foreach (MetaPlot mp in MonoSingletonAuto<ProfileManager>.Instance.Plots)
        {
          MapPlotBuildings.Info inf = MapPlotBuildings.GetFromExternalID(mp.ExternalID);
          // An owned plot with the mansion building counts as home. It is still added to owned
          // here, and the subtraction below removes it again.
          if (inf != null && inf.bType == PlayerMapManager.mansionBuildingType)
          {
            plotIndicesHome.Add(mp.ID);
          }
          plotIndicesOwned.Add(mp.ID);

          MapPlotData.Info plotInfo = MapPlotData.Get(mp.ID);
          if (plotInfo != null)
          {
            // Every neighbour of an owned plot becomes a purchase candidate. The subtractions
            // below drop neighbours that are already owned or home.
            foreach (int availableID in plotInfo.adjacents)
            {
              plotIndicesAvailable.Add(availableID);
            }
          }
        }
      }

      plotIndicesOwned.ExceptWith(plotIndicesHome);
      plotIndicesAvailable.ExceptWith(plotIndicesHome);
      plotIndicesAvailable.ExceptWith(plotIndicesOwned);
      plotIndicesUnavailable.ExceptWith(plotIndicesHome);
      plotIndicesUnavailable.ExceptWith(plotIndicesOwned);
      plotIndicesUnavailable.ExceptWith(plotIndicesAvailable);

      // Stop here if we don't have a home state.
      if (plotIndicesHome.Count == 0)
      {
        // Without a home state, the available set is left untrimmed.
        return;
      }

      // Make cache of sorted "available" states.
      activeUIStateValueItems.Clear();
      // The list is built from the available set before trimming, so it holds every candidate.
      foreach (int stateIndex in plotIndicesAvailable)
      {
        activeUIStateValueItems.Add(stateUIData[stateIndex]);
      }

      // NOTE: This only works if there is one (and only one) home state.
      int homeStateIndex = plotIndicesHome.First();
      StateUIData singleHomeStateUI = stateUIData[homeStateIndex];
      GameObject singleHomeStateGO = singleHomeStateUI.goState;
      Vector3 posStateHome = singleHomeStateGO.transform.position;

      foreach (StateUIData sd in stateUIData)
      {
        // The squared distance is scaled by 10000 so that the int cast in the sort comparer can
        // still order distances less than 1 unit apart.
        sd.distanceToHomeState = 10000f * (posStateHome - sd.goState.transform.position).sqrMagnitude;
      }

      // Sorted nearest first. The comparer truncates the scaled difference to an int.
      activeUIStateValueItems.Sort((x, y) => (int)(x.distanceToHomeState - y.distanceToHomeState));

      // Prune Map to MetaConst amount.
      int maxIncrement = MetaConstsManager.metaConsts.maxVisibleBuyStates;
      // Every candidate past maxVisibleBuyStates is removed from the available set. With a limit
      // of 3 and 5 candidates, the 2 farthest are removed. They are not added back to unavailable,
      // so ColourStates gives them no access type.
      int counter = 0;
      foreach (StateUIData sd in activeUIStateValueItems)
      {
        counter++;
        if (counter > maxIncrement)
        {
          plotIndicesAvailable.Remove(sd.notificationItem.stateIndex);
        }
      }
    }

    /// <summary>
    /// The pan and scale deltas are zeroed first so that no leftover motion moves the camera away
    /// after the jump.
    /// </summary>
    private void FocusOnState(int stateIndex)
    {
      StateUIData stateData = stateUIData[stateIndex];
      Vector3 posTransform = stateData.resourceItem.go3DMapItem.transform.position;

      scaleDeltaX = 0f;
      panDeltaX = 0f;
      panDeltaY = 0f;

      // The camera is placed at a fixed height and Z offset above the state's 3D map item, then
      // tilted down 60° and turned 180° to face the map.
      mapCamera.transform.localPosition = new Vector3(posTransform.x, 9.22f, posTransform.z + 5f);
      // 5f added because MAP_root is not the pivot for the map. I considered it more like a map plane than a "center".
      mapCamera.transform.eulerAngles = new Vector3(60f, 180f, 0);
    }

    /// <summary>
    /// Does the same as FocusOnState, but for any transform.
    /// </summary>
    private void FocusOnTransform(Transform t)
    {
      Vector3 v3Pos = t.position;

      scaleDeltaX = 0f;
      panDeltaX = 0f;
      panDeltaY = 0f;

      mapCamera.transform.localPosition = new Vector3(v3Pos.x, 9.22f, v3Pos.z + 5f);
      // 5f added because MAP_root is not the pivot for the map. I considered it more like a map plane than a "center".
      mapCamera.transform.eulerAngles = new Vector3(60f, 180f, 0);
    }

    public void FocusOnHomeState()
    {
      int iHomeStateIndex = PlayerMapManager.GetHomeStateIndex();
      // A negative index means there is no home state, so the camera is left where it is.
      if (iHomeStateIndex > -1)
      {
        FocusOnState(iHomeStateIndex);
      }
    }

    /// <summary>
    /// Gives each plot the access type of the set it belongs to. This relies on CachePlotLists
    /// having been run first.
    /// </summary>
    private void ColourStates()
    {
      foreach (int stateIndex in plotIndicesHome)
      {
        stateUIData[stateIndex].SetAccessType(StateUIData.AccessType.Home);
      }
      foreach (int stateIndex in plotIndicesOwned)
      {
        stateUIData[stateIndex].SetAccessType(StateUIData.AccessType.Friendly);
      }
      foreach (int stateIndex in plotIndicesAvailable)
      {
        stateUIData[stateIndex].SetAccessType(StateUIData.AccessType.Available);
      }
      foreach (int stateIndex in plotIndicesUnavailable)
      {
        stateUIData[stateIndex].SetAccessType(StateUIData.AccessType.Inaccessible);
      }
    }

    private void SetupAllStateIcons()
    {
      for (int iState = 0; iState < stateUIData.Length; iState++)
      {
        SetupStateIcon(iState);
      }
    }

    /// <summary>
    /// Purchasable states get a purchase board showing their cost. Every other state gets the
    /// profile chest whose ID matches, or null when there is none, because List.Find returns the
    /// default value.
    /// </summary>
    private void SetupStateIcon(int stateIndex)
    {
      StateUIData sud = stateUIData[stateIndex];
      StateUIData.NotificationItem ni = sud.notificationItem;

      if (plotIndicesAvailable.Contains(stateIndex))
      {
        ni.InstallPurchaseBoard(PlayerMapManager.GetCostToPurchase(stateIndex));
      }
      else
      {
        MetaChest chest = MonoSingletonAuto<ProfileManager>.Instance.Chests.Find(x => x.ID == stateIndex);
        ni.InstallChest(chest);
      }

      sud.InstallStateUI();
    }

    /// <summary>
    /// Each "Start" event of the bounce timeline moves the tutorial arrow to the next pick state,
    /// wrapping to 0. SetupAllResourceIcons reads tutorialPickStateIndex to choose which state the
    /// arrow tracks.
    /// </summary>
    private ZALVATIA.TimelineEventCallbackData.ReturnType EventCallback_TutorialBounceLoop(TimelineEventCallbackData cbData)
    {
      TimelineEventData eventData = cbData.TimelineEvent.GetComponent<TimelineEventData>();
      if (eventData != null && eventData.eventID == "Start")
      {
        tutorialPickStateIndex += 1;
        if (tutorialPickStateIndex >= tutorialPickStates.Count())
        {
          tutorialPickStateIndex = 0;
        }
      }

      return TimelineEventCallbackData.ReturnType.Continue;
    }

    /// <summary>
    /// Collects the active mesh objects under go3DTreesMounts, and those under go3DMap whose names
    /// start with "MAP_". All of them are combined in a single StaticBatchingUtility call.
    /// </summary>
    public void BatchGeometry()
    {
      // NGUI will notice that the GO aren't part of static batch, and make them
      // by it's own, but we've collected all already in two static batches,
      // combined above. Can't simply re-use them.
      List<GameObject> batch = new List<GameObject>();
      // We are batching the meshes in go3DTreesMounts and go3DMap, but 
      // when in default token mode, they are all deactivated. What we do
      // is to traverse the whole hierarchy and find only those meshes.
      // Note that we don't take particles, sound, any other renderables
      // too, just mesh, we are not interested in them.
      MeshFilter[] meshFilters = go3DTreesMounts.GetComponentsInChildren<MeshFilter>();
      foreach (MeshFilter meshFilter in meshFilters)
      {
        GameObject go = meshFilter.gameObject;

        // Got to be active in the hierarchy
        if (!go || !go.activeInHierarchy)
        {
          continue;
        }

        // Objects without a MeshRenderer, or already in a static batch, are skipped, so running
        // this again does not batch them twice.
        MeshRenderer mr = go.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        // Got to have renderable part
        if (!mr || mr.isPartOfStaticBatch)
        {
          continue;
        }
        // The object's root must have no parent and must be in the same active state in itself as
        // in the hierarchy.
        GameObject GOroot = go.transform.root.gameObject;
        // The root would be active already, but let's see what legacy stuff
        // we inherited here. Can't select go if activeSelf is not the same as activeInHierarchy.
        // Also, it has be be really the root
        if (!GOroot || GOroot.transform.parent != null || GOroot.activeSelf != GOroot.activeInHierarchy)
        {
          continue;
        }
        bool active = go.activeSelf;
        // Not all our GOs are going go have the active flags set to true, but not
        // all of them are going to pass our if(), see what they are and skip the ones that are DisabledOnLoad flagged.
        // active = go.active & go.parent.active & go.parent.parent.active ...
        for (Transform trans = go.transform.parent; trans != null && !trans.gameObject.activeInHierarchy; trans = trans.parent)
        {
          if (!trans.gameObject.GetComponent<DisabledOnLoad>())
          {
            // Keep ANDing the activeSelf
            active = active && trans.gameObject.activeSelf;
          }
        }
        if (!active)
        {
          continue;
        }

        // We have the root going and we know that go is active, it's all good to go.
        batch.Add(go);
      }

      // Second pass, same stuff, but for go3DMap, we'll do again if only we didn't
      // dump all the meshes already in a batch.
      meshFilters = go3DMap.GetComponentsInChildren<MeshFilter>();
      foreach (MeshFilter meshFilter in meshFilters)
      {
        GameObject go = meshFilter.gameObject;

        // Only meshes whose names start with "MAP_" are batched from go3DMap.
        if (!go || !go.activeInHierarchy || !go.name.StartsWith("MAP_"))
        {
          continue;
        }

        MeshRenderer mr = go.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        if (!mr || mr.isPartOfStaticBatch)
        {
          continue;
        }
        GameObject GOroot = go.transform.root.gameObject;
        if (!GOroot || GOroot.transform.parent || GOroot.activeSelf != GOroot.activeInHierarchy)
        {
          continue;
        }

        bool active = go.activeSelf;
        for (Transform trans = go.transform.parent; trans != null && !trans.gameObject.activeInHierarchy; trans = trans.parent)
        {
          if (!trans.gameObject.GetComponent<DisabledOnLoad>())
          {
            active = active && trans.gameObject.activeSelf;
          }
        }
        if (!active)
        {
          continue;
        }

        batch.Add(go);
      }

      if (batch.Count > 0)
      {
        // Combine is called only when something was collected.
        StaticBatchingUtility.Combine(batch.ToArray(), null);
      }
    }

    /// <summary>
    /// Installs resource icons for every state. Before the map is set up, it also places the
    /// tutorial arrow and highlights the pick-home-state choice.
    /// </summary>
    private void SetupAllResourceIcons()
    {
      // UI: Setup Resource icons
      bool currentCashFull = (MonoSingletonAuto<ProfileManager>.Instance.Cash() >= MonoSingletonAuto<ProfileManager>.Instance.CalulateCashCap());

      // Setup Tutorial arrow depending on whether we're playing tutorial or not.
      if (!PlayerMapManager.GetMapIsSetup() && !TutorialDialog.IsActiveCheap())
      {
        // The arrow follows tutorialPickStates in turn, while the step is ChooseState or the
        // enum's default value. Its alpha follows the arrow's animation height.
        if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState ||
            UITutorialArrowHelpers.tutorialType == default(UITutorialArrowHelpers.TutorialType))
        {
          UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
          StateUIData sd = stateUIData[tutorialPickStates[tutorialPickStateIndex]];

          sd.resourceItem.TrackWithTutorialArrow();
          UITutorialArrow.color = new Color (1f, 1f, 1f, UITutorialArrow.GetAnimationHeight ());
        }

        for (int stateIndex = 0; stateIndex < stateUIData.Length; stateIndex++)
        {
          if (stateIndex == selectedPickHomeStateIndex)
          {
            // The selected pick state pulses between 0.5 grey at animation height 0 and white at
            // height 1. Because LateUpdate calls this every frame before setup, the pulse
            // animates.
            float tint = 0.5f + 0.5f * UITutorialArrow.GetAnimationHeight ();
            SetupResourceIcon (stateIndex, currentCashFull, new Color (tint, tint, tint, 1f));
          }
          else
          {
            SetupResourceIcon (stateIndex, currentCashFull, new Color (0.5f, 0.5f, 0.5f, 1f));
          }
        }
      }
      else
      {
        // After setup, every icon is installed with 0.5 grey here. LateUpdate's per-frame pass
        // then reinstalls owned plots with white.
        for (int stateIndex = 0; stateIndex < stateUIData.Length; stateIndex++)
        {
          SetupResourceIcon (stateIndex, currentCashFull, new Color (0.5f, 0.5f, 0.5f, 1f));
        }
      }
    }

    /// <summary>
    /// States without a resource item are skipped. Full setup always passes true as the last
    /// argument.
    /// </summary>
    private void SetupResourceIcon(int stateIndex, bool currentCashFull, Color tint)
    {
      StateUIData sd = stateUIData[stateIndex];
      if (sd.resourceItem != null)
      {
        // Could be null when not in home state tutorial state.
        MetaPlot plotData = PlayerMapManager.GetPlotData(stateIndex);
        // plotData comes from PlayerMapManager and can be null for a state the player does not
        // own.
        sd.InstallResourceUI(plotData, currentCashFull, tint, true);
      }
    }

    public void TrackPlotToBuildBank()
    {
      // If this is our first mob bank, the UnlockState state will NOT select
      // the player's new mob bank, so selectedMobBank may be unset.
      if (PlayerMapManager.GetFreePlotID() >= 0)
      {
        // A free plot replaces the current selection. When there is none, the arrow goes to the
        // last selectedBuildMobBankStateIndex.
        selectedBuildMobBankStateIndex = PlayerMapManager.GetFreePlotID();
      }
      stateUIData[selectedBuildMobBankStateIndex].resourceItem.TrackWithTutorialArrow();
      uiTextBlockGPPrompt.TextManagerMessage = "MAP_GenericPrompt_TabPlotToBuild";
      UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
    }

    /// <summary>
    /// Handles the server reply to a plot purchase. On success, it rebuilds the plot sets, colours
    /// and icons, records the purchase, and moves the mob-bank tutorial on. On error, it records a
    /// rejected purchase and passes the error on.
    /// </summary>
    private void OnServerResponsePlotUnlock(bool errorOccurred)
    {
      // The top strip resumes updating on both outcomes.
      ModalTopStripDialog.ResumeUpdate();

      if (!errorOccurred)
      {
        // The offer trigger is sent only when the purchased plot has a name. The name is added to
        // the event ID.
        string locName = MapPlotData.GetNonLocalisedName(purchaseStateIndex);
        if (locName != string.Empty)
        {
          MonoSingletonAuto<OfferManager>.Instance.OnTriggerPointEvent(OfferManager.triggerPointEventID_PurchaseState + "_" + locName);
        }
        // UI: Recache values
        CachePlotLists();

        // UI: Colorise all states
        ColourStates();

        // UI: Update Icons
        SetupAllStateIcons();
        
        // UI: Resource icons
        SetupAllResourceIcons();

        PurchaseStatedAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Ok);

        // After the state is unlocked, the tutorial moves on to plot selection, and the arrow and
        // prompt point at the chosen mob-bank plot.
        if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState)
        {
          UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot;

          StateUIData sd = stateUIData[selectedBuildMobBankStateIndex];
          sd.resourceItem.TrackWithTutorialArrow();
          uiTextBlockGPPrompt.TextManagerMessage = "MAP_GenericPrompt_TabPlotToBuild";
        }

        // The wait dialog is dismissed here only on success. The error branch leaves it to
        // ServerErrorHandler.
        UIHelper.DismissServerWaitDialog();
      }
      else
      {
        PurchaseStatedAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected);
        ServerErrorHandler.ProcessServerError();
      }
    }

    /// <summary>
    /// Records one "Map_Purchase_State" item purchase with the cash and gold costs cached by
    /// MenuMode_Helpers.
    /// </summary>
    private void PurchaseStatedAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
    {
      // The server's error string is attached only to Rejected results. Other codes send an empty
      // string.
      string errorString = errorCode == AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected ? MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString() : string.Empty;

      MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem
      (
          errorCode, errorString,
          "Map_Purchase_State", string.Empty, 1,
          MenuMode_Helpers.cachedPurchaseCost_CashSpent,
          MenuMode_Helpers.cachedPurchaseCost_GoldSpent,
          0, false
      );
    }
  }
}
