/*
 * Property list screen (mode propertyList) of one map state, entered through Show when the player
 * taps an empty plot: every blueprint (property card), one row each with the number the player
 * owns; tapping an owned one builds it on the plot and returns to the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_PropertyList : MenuMode
{
	public static readonly string modeScene = "MenuScene_PropertyList";

	private static int plotStateIndex;

	private UITextBlock uiTextBlockState;
	private UIStackPanel uiStackPanelBlueprints;
	private List<XUIButton> blueprintButtons = new List<XUIButton>();

	public static void Show(int stateIndex)
	{
		plotStateIndex = stateIndex;
		MenuController.TransitionToMode(MenuController.MenuModes.propertyList);
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockState = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: State");
		uiStackPanelBlueprints = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Blueprints");
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiTextBlockState.Text = MapPlotData.GetLocalisedName(plotStateIndex);

		uiStackPanelBlueprints.DestroyChildElements();
		blueprintButtons.Clear();
		foreach (PropertyCardDefinition blueprint in MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitions<PropertyCardDefinition>())
		{
			PropertyCardDefinition rowBlueprint = blueprint;
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabMapResourcePropertyInfoItem) as GameObject;
			uiStackPanelBlueprints.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Name").Text = MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(blueprint.friendlyID);
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Owned").Text = NumberOwned(blueprint).ToString();

			XUIButton button = new XUIButton(goItem.GetComponent<UIButton>(), uiControl => OnClickBlueprint(rowBlueprint), XUIButton.StateType.AnimateBorderColours);
			button.InstallEventHandlers();
			blueprintButtons.Add(button);
		}

		ModalTopStripDialog.ShowBackButton(null, true);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();

		foreach (XUIButton button in blueprintButtons)
		{
			button.RemoveEventHandlers();
		}
	}

	private static int NumberOwned(PropertyCardDefinition blueprint)
	{
		return MonoSingletonAuto<ProfileManager>.Instance.GetCards().FindAll(card => card.ExternalID == blueprint.externalID).Count;
	}

	/// <summary>
	/// Builds the blueprint on the plot; a blueprint the player does not own is refused.
	/// </summary>
	private void OnClickBlueprint(PropertyCardDefinition blueprint)
	{
		if (NumberOwned(blueprint) == 0)
		{
			ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			if (dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				dialog.SetActionHandler(null, true);
				dialog.SetCloseHandler(null, true);
				dialog.InvokeDialogForText(TextManager.Msg("PROPERTY_NotOwned_Title"), TextManager.Msg("PROPERTY_NotOwned_Desc"), TextManager.Msg("PROPERTY_NotOwned_Action"));
			}
			return;
		}

		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestPlotBuild(plotStateIndex, blueprint.externalID, false, delegate(bool errorOccurred)
		{
			UIHelper.DismissServerWaitDialog();
			if (errorOccurred)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			MenuController.TransitionToMode(MenuController.MenuModes.mainMenu);
		});
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
