/*
 * PVP upgrade defences screen (mode pvpUpgradeDefences), reached from the PVP safehouse: the
 * player's PVP stage cards (the base's defences), one row each with its name and an upgrade button
 * while a next level exists; an upgrade is sent and the list shown again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_PVPUpgradeDefences : MenuMode
{
	public static readonly string modeScene = "MenuScene_PVPUpgradeDefences";

	private UIStackPanel uiStackPanelDefences;
	/// <summary>
	/// Row buttons from the latest Populate, kept so their handlers can be removed.
	/// </summary>
	private List<XUIButton> upgradeButtons = new List<XUIButton>();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiStackPanelDefences = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Defences");
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		Populate();

		ModalTopStripDialog.ShowBackButton(null, true);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
		RemoveButtonHandlers();
	}

	private void RemoveButtonHandlers()
	{
		foreach (XUIButton button in upgradeButtons)
		{
			button.RemoveEventHandlers();
		}
		upgradeButtons.Clear();
	}

	private void Populate()
	{
		// Populate runs on entry and after each successful upgrade. The old rows' handlers are
		// removed and the list cleared before the rows are destroyed.
		RemoveButtonHandlers();
		uiStackPanelDefences.DestroyChildElements();

		CardDefinitionManager cardDefinitionManager = MonoSingletonAuto<CardDefinitionManager>.Instance;
		foreach (MetaCard stage in MonoSingletonAuto<ProfileManager>.Instance.PVPStageCards())
		{
			// Captured per row, so each upgrade button sends its own stage.
			MetaID stageID = stage.InternalID;
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPVPUpgradeDefencesItem);
			uiStackPanelDefences.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Name").Text = cardDefinitionManager.CardTitleText(cardDefinitionManager.ExternalIDToFriendlyID(stage.ExternalID));

			// A stage's next level is the card with the next external id.
			XUIButton button = new XUIButton(Helper.FindInChildren<UIButton>(goItem, "Button: Upgrade"), uiControl => OnClickUpgrade(stageID), XUIButton.StateType.AnimateBorderColours);
			// A stage with external id 1203 shows its button only if a definition for 1204 exists;
			// otherwise the button is inactive.
			button.SetActive(cardDefinitionManager.CardDefinitionFromExternalID(stage.ExternalID + 1) != null);
			button.InstallEventHandlers();
			upgradeButtons.Add(button);
		}
		MenuController.ForceUIRootUpdate(modeScene);
	}

	private void OnClickUpgrade(MetaID stageID)
	{
		// The wait dialog stays up until the response callback dismisses it, on error and on
		// success alike.
		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestPvPUpgrade(stageID, false, delegate(bool errorOccurred)
		{
			UIHelper.DismissServerWaitDialog();
			if (errorOccurred)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			// The rebuild shows the upgraded card and checks again whether a further level exists.
			Populate();
		});
	}

	protected override string[] DoEnumerateScenes()
	{
		// This is the only scene this mode uses.
		return new string[] { modeScene };
	}
}
