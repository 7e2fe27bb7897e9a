/*
 * Tutorial page screen (mode tutorialPage): the one-time prompt that asks the player, at the level
 * the meta constants name, whether they love the game; the answer goes to the analytics and the
 * screen goes back.
 */
using System;
using UnityEngine;

public sealed class MenuMode_TutorialPage : MenuMode
{
	public static readonly string modeScene = "MenuScene_TutorialPage";

	private static readonly string marmitePromptDoneKey = "MarmitePromptDone";

	private XUIButton buttonLoveIt = new XUIButton();
	private XUIButton buttonNotReally = new XUIButton();

	/// <summary>
	/// Opens the prompt unless it was shown before; true when it opens.
	/// </summary>
	public static bool DoMarmitePrompt()
	{
		if (PlayerPrefsHelper.ReadBool(marmitePromptDoneKey, false))
		{
			return false;
		}
		PlayerPrefsHelper.WriteBool(marmitePromptDoneKey, true);
		MenuController.TransitionToMode(MenuController.MenuModes.tutorialPage);
		return true;
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		buttonLoveIt.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: LoveIt"), uiControl => Answer(true), XUIButton.StateType.AnimateBorderColours);
		buttonNotReally.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: NotReally"), uiControl => Answer(false), XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		buttonLoveIt.InstallEventHandlers();
		buttonNotReally.InstallEventHandlers();

		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalBottomStripDialog.Enable();

		buttonLoveIt.RemoveEventHandlers();
		buttonNotReally.RemoveEventHandlers();
	}

	private void Answer(bool lovedIt)
	{
		MonoSingletonAuto<AnalyticsDataManager>.Instance.MarmiteTest(lovedIt);
		MenuController.TransitionToPreviousMode();
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
