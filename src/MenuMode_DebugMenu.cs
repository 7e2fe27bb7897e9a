/*
 * Debug menu screen (mode debug): one button for each of the server cheats that ProfileManager's
 * DebugRequest* calls send that need no value from the player. A back button returns to the
 * previous screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_DebugMenu : MenuMode
{
	public static readonly string modeScene = "MenuScene_DebugMenu";

	/// <summary>
	/// Holds every button made by AddButton, so Begin and End can install and remove all handlers
	/// at once.
	/// </summary>
	private List<XUIButton> buttons = new List<XUIButton>();
	/// <summary>
	/// Kept only on the client and starts false, so the first tap sends true and each tap after
	/// that flips it.
	/// </summary>
	private bool missionCheatOn;

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;

		AddButton(goRoot, "TestFunction", profileManager.DebugRequestTestFunction);
		AddButton(goRoot, "RemoveAllCards", profileManager.DebugRequestRemoveAllCards);
		AddButton(goRoot, "RemoveAllMissionStats", profileManager.DebugRequestRemoveAllMissionStats);
		AddButton(goRoot, "TestAbilityRandomInitial", profileManager.DebugRequestTestAbilityRandomInitial);
		AddButton(goRoot, "ResetPlots", profileManager.DebugRequestResetPlots);
		AddButton(goRoot, "ResetGameCentre", profileManager.DebugRequestResetGameCentre);
		AddButton(goRoot, "AddBase", profileManager.DebugRequestAddBase);
		AddButton(goRoot, "PutAllLBAndLeague", profileManager.DebugRequestPutAllLBAndLeague);
		AddButton(goRoot, "MissionCheat", del =>
		{
			// Flipped before the request is sent, so the value sent is the new state.
			missionCheatOn = !missionCheatOn;
			profileManager.DebugRequestMissionCheat(missionCheatOn, del);
		});
		// Back passes sendsRequest as false and never calls the response delegate it is given, so
		// no server request is made.
		AddButton(goRoot, "Back", del => MenuController.TransitionToPreviousMode(), false);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		buttons.ForEach(button => button.InstallEventHandlers());

		ModalBottomStripDialog.Disable();
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalBottomStripDialog.Enable();
		buttons.ForEach(button => button.RemoveEventHandlers());
	}

	/// <summary>
	/// Finds "Button: " + name in the scene; a tap calls request with a callback that dismisses the
	/// wait dialog and reports any server error.
	/// </summary>
	private void AddButton(GameObject goRoot, string name, Action<ServerDataManager.ServerResponseDel> request, bool sendsRequest = true)
	{
		buttons.Add(new XUIButton(Helper.FindInChildren<UIButton>(goRoot, "Button: " + name), delegate(UIControl uiControl)
		{
			// Only buttons that send a request show the wait dialog.
			if (sendsRequest)
			{
				UIHelper.ShowServerWaitDialog();
			}
			request(delegate(bool errorOccurred)
			{
				UIHelper.DismissServerWaitDialog();
				if (errorOccurred)
				{
					ServerErrorHandler.ProcessServerError();
				}
			});
		}, XUIButton.StateType.AnimateBorderColours));
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
