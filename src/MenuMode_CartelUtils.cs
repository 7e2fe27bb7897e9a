/*
 * Cartel management screen (mode cartelUtils), the bottom strip's cartel tab for a player in no
 * cartel: a list of cartels to look at (random ones, or those whose name holds the search text),
 * each row opening the cartel's view, and a button to create a cartel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_CartelUtils : MenuMode
{
	public static readonly string modeScene = "MenuScene_CartelUtils";

	// How many cartels the server is asked for in one list.
	private const int numCartelsListed = 20;

	private UIStackPanel uiStackPanelCartels;
	private List<CartelInfoPanel> cartelPanels = new List<CartelInfoPanel>();

	private XUIButton buttonSearchText = new XUIButton();
	private XUIButton buttonSearch = new XUIButton();
	private XUIButton buttonCreate = new XUIButton();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiStackPanelCartels = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Cartels");

		buttonSearchText.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: SearchText"), uiControl => MenuMode_Helpers.EditText(buttonSearchText, MetaConstsManager.metaConsts.cartelMaxSearchLength), XUIButton.StateType.AnimateBorderColours);
		buttonSearch.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Search"), OnClickSearch, XUIButton.StateType.AnimateBorderColours);
		buttonCreate.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Create"), uiControl => MenuController.TransitionToMode(MenuController.MenuModes.cartelConfig), XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		buttonSearchText.InstallEventHandlers();
		buttonSearch.InstallEventHandlers();
		buttonCreate.InstallEventHandlers();

		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestFindRandomCartels(numCartelsListed, OnCartelsArrived);

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// The tutorial's arrow points at the row of the cartel it leads to.
		int focus = UITutorialArrowHelpers.GetFocusOn_CartelListIndex();
		if (focus >= 0 && focus < cartelPanels.Count)
		{
			cartelPanels[focus].TrackWithTutorialArrow();
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		buttonSearchText.RemoveEventHandlers();
		buttonSearch.RemoveEventHandlers();
		buttonCreate.RemoveEventHandlers();
	}

	/// <summary>
	/// Lists the cartels whose name holds the search text; with no search text, random ones.
	/// </summary>
	private void OnClickSearch(UIControl uiControl)
	{
		string searchText = buttonSearchText.GetUISystemText().Text.Trim();
		UIHelper.ShowServerWaitDialog();
		if (searchText.Length == 0)
		{
			MonoSingletonAuto<ProfileManager>.Instance.RequestFindRandomCartels(numCartelsListed, OnCartelsArrived);
		}
		else
		{
			MonoSingletonAuto<ProfileManager>.Instance.RequestSearchCartel(searchText, numCartelsListed, OnCartelsArrived);
		}
	}

	private void OnCartelsArrived(bool errorOccurred)
	{
		UIHelper.DismissServerWaitDialog();
		if (errorOccurred)
		{
			ServerErrorHandler.ProcessServerError();
			return;
		}

		uiStackPanelCartels.DestroyChildElements();
		cartelPanels.Clear();

		List<MetaCartel> cartels = MonoSingletonAuto<ProfileManager>.Instance.GetCartelOverviews();
		if (cartels == null)
		{
			return;
		}
		cartels.Sort(CartelHelpers.Compare);
		foreach (MetaCartel cartel in cartels)
		{
			CartelInfoPanel panel = new CartelInfoPanel();
			panel.CreateAndBind(uiStackPanelCartels);
			panel.Populate(cartel);
			cartelPanels.Add(panel);
		}
		MenuController.ForceUIRootUpdate(modeScene);
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
