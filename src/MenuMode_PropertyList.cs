/*
 * Property list screen (mode propertyList) of one map state, entered through Show when the player
 * taps an empty plot: the buildings whose blueprints the player holds (first level, the mansion
 * aside), one row each with its build time; tapping one builds it on the plot and returns to the map. A building
 * whose level the mansion has not reached is refused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_PropertyList : MenuMode
{
	public static readonly string modeScene = "MenuScene_PropertyList";

	private static int plotStateIndex;

	private UITextBlock uiTextBlockState;
	private UIStackPanel uiStackPanelBuildings;
	private List<XUIButton> buildingButtons = new List<XUIButton>();
	private List<string> buildingBlueprints = new List<string>();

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
		uiStackPanelBuildings = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Buildings");
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiTextBlockState.Text = MapPlotData.GetLocalisedName(plotStateIndex);

		uiStackPanelBuildings.DestroyChildElements();
		buildingButtons.Clear();
		buildingBlueprints.Clear();
		foreach (MapPlotBuildings.Info info in MapPlotBuildings.GetAll())
		{
			if (info.level != 1 || info.bType == PlayerMapManager.mansionBuildingType || !MonoSingletonAuto<ProfileManager>.Instance.HasCard(info.neededCard))
			{
				continue;
			}
			MapPlotBuildings.Info rowInfo = info;
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabMapResourcePropertyInfoItem);
			uiStackPanelBuildings.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Name").Text = MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(info.neededCard);
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: BuildTime").Text = MenuMode_Helpers.FormatTime(info.GetAdjustedBuildTime());

			XUIButton button = new XUIButton(goItem.GetComponent<UIButton>(), uiControl => OnClickBuilding(rowInfo), XUIButton.StateType.AnimateBorderColours);
			button.InstallEventHandlers();
			buildingButtons.Add(button);
			buildingBlueprints.Add(info.neededCard);
		}

		ModalTopStripDialog.ShowBackButton(null, true);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// The tutorial's arrow points at the row of the blueprint it leads to, the row that builds it.
		int focus = buildingBlueprints.IndexOf(UITutorialArrowHelpers.GetFocusOn_ResourceDialog_BlueprintFID());
		if (focus >= 0 && UITutorialArrowHelpers.GetFocusOn_ResourceSpecDialog_PurchaseInstant())
		{
			UITutorialArrow.Track(buildingButtons[focus].GetUIButton(), UITutorialArrow.Position.LeftEdge, UITutorialArrow.ZTrack.Relative, 10);
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();

		foreach (XUIButton button in buildingButtons)
		{
			button.RemoveEventHandlers();
		}
	}

	/// <summary>
	/// Builds on the plot; a building above the mansion's level is refused, as its upgrades are.
	/// </summary>
	private void OnClickBuilding(MapPlotBuildings.Info info)
	{
		if (PlayerMapManager.GetMansionLevel() < info.minLevel)
		{
			ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			if (dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				dialog.SetActionHandler(null, true);
				dialog.SetCloseHandler(null, true);
				dialog.InvokeDialogForText(TextManager.Msg("MAP_BuildDenied_Title"), TextManager.Msg("MAP_BuildDenied_Desc").Replace("<VALUE>", info.minLevel.ToString()), TextManager.Msg("MAP_BuildDenied_Action"));
			}
			return;
		}

		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestPlotBuild(plotStateIndex, info.externalID, false, delegate(bool errorOccurred)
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
