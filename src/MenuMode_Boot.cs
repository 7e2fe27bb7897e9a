using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public sealed class MenuMode_Boot : MenuMode
{
  private static Coroutine StartCoroutine(IEnumerator routine)
  {
    return MenuController.Instance.StartCoroutine(routine);
  }

  // IMENUMODE
  public override void Begin(MenuController menuController, int prevMode)
  {
    if (GameFlowController.Instance.FlowStageCount("FrontEnd") == 1)
    {
      OfferManager.Instance.OnTriggerPointEvent(OfferManager.triggerPointEventID_BootToUI);
    }
    OfferManager.Instance.OnTriggerPointEvent(OfferManager.triggerPointEventID_ReturnToUI);

    MenuController.Instance.StartCoroutine(Load());
  }
  System.Collections.IEnumerator Load()
  {
    // WAITING FOR END OF FRAME
    EventManager.BroadcastEvent("OnLevelLoadBegin");
    yield return Core.WaitForEndOfFrame;

    // Start chest request right away.
    bool chestsComplete = false;
    bool chestsError = false;
    ProfileManager.Instance.RequestChestGetAll((error) => { chestsComplete = true; chestsError = error; });

    // Reset material manager to prevent holding gui materials during mission.
    CardMaterialManager.Instance.Reset();

    Stopwatch timer = new Stopwatch();
    timer.Start();

    // Load 'FrontEndScenes' Group                
    SceneGroup sceneGroup = LevelData.Instance.GetSceneGroup("FrontEndScenes");
    if (!sceneGroup.Loaded)
    {
      sceneGroup.LoadAsync();
      while (!sceneGroup.Loaded)
      {
        yield return null;
      }
      yield return Core.WaitForEndOfFrame;
      yield return Core.WaitForEndOfFrame;
      yield return Core.WaitForEndOfFrame;
      yield return Core.WaitForEndOfFrame;
    }

    // WAITING FOR END OF FRAME
    yield return Core.WaitForEndOfFrame;

    // Wait for chests to finish
    while (!chestsComplete)
    {
      yield return null;
    }
    if (chestsError)
    {
      OnLoadFailed();
      yield break;
    }

    // Wait for all available missions to finish.
    bool missionsReady = false;
    bool missionError = false;
    MissionManager.Instance.EnumerateAvailableMissions((error) => { missionsReady = true; missionError = error; });
    while (!missionsReady)
    {
      yield return null;
    }
    if (missionError)
    {
      OnLoadFailed();
      yield break;
    }

    // Cartel Data request. Happens after 'EnumerateAvailableMissions'.
    bool cartelResponseComplete = false;
    bool cartelResponseError = false;
    yield return StartCoroutine(CartelHelpers.RequestCartelData_Async((error) => { cartelResponseComplete = true; cartelResponseError = error; }));

    // Load the initial player prefab.
    // Load before configuring anything.
    yield return StartCoroutine(PlayerManager.Instance.LoadCraftCharacterBase_Async(CraftCharacterContext.Player));
    // Load Profile/External before configuring anything.
    yield return StartCoroutine(PlayerManager.Instance.LoadCraftCharacterBase_Async(CraftCharacterContext.Profile));
    yield return StartCoroutine(PlayerManager.Instance.LoadCraftCharacterBase_Async(CraftCharacterContext.ProfileExternal));
    // Now configure the base player prefab.
    yield return StartCoroutine(PlayerManager.Instance.LoadPlayer_Async(CraftCharacterContext.Player));

    // decide which UI groups to load
    List<string> uiGroups = new List<string>();

    // Always load the Main Menu UI.
    uiGroups.Add("Main");

    // Only load the profile group if the player has unlocked it already. 
    if (TutorialEventManager.Instance.IsActive("selectHomeState"))
    {
      uiGroups.Add("Profile");
    }

    foreach (string uiGroup in uiGroups)
    {
      yield return StartCoroutine(MenuController.Instance.LoadScenesAndModes(uiGroup));
    }

    // Preload building assets. These are tower/vault
    //    assets that appear in the main menu.
    yield return StartCoroutine(GameAssetManager.Instance.PreloadMapBuildings());

    // A couple waits for stability.
    yield return Core.WaitForEndOfFrame;
    yield return Core.WaitForEndOfFrame;

    // Attach any AwakePrefab links that need in before
    //    activating any of the UI modes.
    MenuController.Instance.AwakeScenePrefabLinks();

    // Bind commonly used UI elements, hide after everything
    //    is bound. This ensures that if an element is found
    //    it'll be there on the scene load completion event.
    MenuController.BindCommonUIElements();
    MenuController.HideCommonUIElements();

    // Activate the root nodes of the loaded UI groups.
    foreach (string uiGroup in uiGroups)
    {
      MenuControllerScenes.Instance.AttachedSceneGroup(uiGroup).ActivateRootNodes(true, true);
    }

    // Wait for the Cartel Data Response to complete.
    while (!cartelResponseComplete)
    {
      yield return null;
    }
    if (cartelResponseError)
    {
      OnLoadFailed();
      yield break;
    }

    // Setup the main camera first. The first mode's transition
    //    will require it to be active since it prewarms some
    //    transitions to avoid that initial hitch.
    MenuController.MenuModes nextMode = MenuController.MenuModes.noMode;
    MenuController.SetMode(nextMode);
    MenuController.MainUICamera().gameObject.SetActive(true);

    yield return Core.WaitForEndOfFrame;
    yield return Core.WaitForEndOfFrame;
    HUDManager.instance.CreateHUDGroup("FrontEnd");

    EventManager.BroadcastEvent("OnSceneReady", MenuController.Instance);
  }

  void OnLoadFailed()
  {
    EventManager.BroadcastEvent("OnSceneReady", MenuController.Instance);
    ServerErrorHandler.ProcessServerError();
  }
}
