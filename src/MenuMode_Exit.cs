/*
 * Shuts down the front end on entry. It dismisses an open quit dialog, stops menu music and
 * ambience, waits for outstanding resource work and a fade-out, and shuts down the menu
 * controller. It then unloads scenes, releases pools and card materials, waits out any
 * connectivity prompt, broadcasts OnFrontEndExit and deactivates the menu controller. When entered
 * from panic mode only the job cards flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fabric;

public sealed class MenuMode_Exit : MenuMode
{
  // IMENUMODE
  public override void Begin(MenuController menuController, int prevMode)
  {
    MenuController.Instance.JobCardsUIEnabled = true;
    // From panic mode the exit coroutine is not started.
    if (prevMode != (int)MenuController.MenuModes.panicMode)
    {
      MenuController.Instance.StartCoroutine(ExitLevel());
    }
  }

  IEnumerator ExitLevel()
  {
    ModalQuitDialog quitDialog = ModalQuitDialog.FindDialogObject("UIRoot:QuitDialog");
    if (quitDialog != null && quitDialog.gameObject != null && quitDialog.gameObject.activeInHierarchy == true)
    {
      ModalQuitDialog.DismissDialog("UIRoot:QuitDialog");
    }

    Fabric.EventManager.Instance.PostEvent("Music/Menu", EventAction.StopSound);
    Fabric.EventManager.Instance.PostEvent("Music/MissionBriefing", EventAction.StopSound);
    Fabric.EventManager.Instance.PostEvent("Music/Mission_Complete", EventAction.StopSound);
    Fabric.EventManager.Instance.PostEvent("Music/Mission_Fail", EventAction.StopSound);
    Fabric.EventManager.Instance.PostEvent("Amb/Frontend", EventAction.StopSound);

    // Control events stay off while waiting for resources and the fade, and are turned back on
    // once the fade completes.
    UIManager.ProcessControlEvents = false;
    // Proceeds once at most one resource is still busy.
    while (MenuController.Instance.ResourceBusyCount() > 1)
    {
      yield return null;
    }
    TransitionManager.StartTransitionOutAndHold(TransitionManager.Type.fade);
    while (!TransitionManager.TransitionComplete())
    {
      yield return Core.WaitForEndOfFrame;
    }
    UIManager.ProcessControlEvents = true;

    SceneManager.FlushPartitions();

    // Close menu controller.
    MenuController.Instance.Shutdown();

    SceneManager.FlushPartitions();

    // Based on certain conditions, dump the entire current UI.
    bool dumpUI = false;
    // Any one of these three conditions makes UnloadScenes dump the whole current UI.
    dumpUI |= DeviceSettings.Instance.UseNonResidentUI;
    dumpUI |= MenuController.Instance.IsPanicExit();
    dumpUI |= GameFlowController.ForceRestart;
    MenuController.UnloadScenes(dumpUI);

    // Release the menu controller's resources.
    MenuController.Instance.ReleaseResources();

    // Clear out the pools. Scenes should verify they are not running pool scripts.
    SceneManager.ObjectPools.ReleaseAllPools();
    CardMaterialManager.Instance.UnloadAllAssets();

    // wait for the connectivity prompt to close before continuing
    while (ServerErrorHandler.ConnectivityErrorOpen())
    {
      yield return null;
    }

    EventManager.BroadcastEvent("OnFrontEndExit", MenuController.Instance);

    // Deactivated after the broadcast, so listeners still see the controller active.
    MenuController.Activate(false);
    yield return Core.WaitForEndOfFrame;

    yield break;
  }
}
