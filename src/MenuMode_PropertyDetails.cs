/*
 * Property details screen (mode propertyDetails), shown for an upgrade of a plot or for information
 * only: the building's blueprint, level, stored cash and build time, and for an upgrade the next
 * level's, with a button that upgrades the plot and returns to the map.
 */
using System;
using UnityEngine;

public sealed class MenuMode_PropertyDetails : MenuMode
{
	public static readonly string modeScene = "MenuScene_PropertyDetails";

	private static int plotStateIndex;
	private static PropertyCardDefinition blueprint;
	/// <summary>
	/// The current level's data, shown in the Current grid every time the screen begins.
	/// </summary>
	private static MapPlotBuildings.Info info;
	/// <summary>
	/// Null marks the info-only view: Begin then hides the Upgraded grid and the upgrade button and
	/// skips populating them.
	/// </summary>
	private static MapPlotBuildings.Info upgradedInfo;

	private UITextBlock uiTextBlockName;
	private BuildingItem current = new BuildingItem();
	private BuildingItem upgraded = new BuildingItem();
	private GameObject goUpgraded;

	private XUIButton buttonUpgrade = new XUIButton();

	/// <summary>
	/// The three text blocks of one column, Current or Upgraded. Populate writes through the fields
	/// Bind sets, so Bind must run first, as Awake does for both columns.
	/// </summary>
	private sealed class BuildingItem
	{
		private UITextBlock uiTextBlockLevel;
		private UITextBlock uiTextBlockStoredCash;
		private UITextBlock uiTextBlockBuildTime;

		public void Bind(GameObject goParent)
		{
			uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(goParent, "TextBlock: Level");
			uiTextBlockStoredCash = Helper.FindInChildren<UITextBlock>(goParent, "TextBlock: StoredCash");
			uiTextBlockBuildTime = Helper.FindInChildren<UITextBlock>(goParent, "TextBlock: BuildTime");
		}

		public void Populate(MapPlotBuildings.Info buildingInfo)
		{
			uiTextBlockLevel.Text = buildingInfo.level.ToString();
			uiTextBlockStoredCash.Text = buildingInfo.storedCash.ToString();
			// The adjusted build time, not a raw one, is what gets formatted here.
			uiTextBlockBuildTime.Text = MenuMode_Helpers.FormatTime(buildingInfo.GetAdjustedBuildTime());
		}
	}

	/// <summary>
	/// Screen arguments pass through static fields because the instance's Begin reads them later.
	/// They are stored before the transition so Begin shows this call's values.
	/// </summary>
	public static void ShowForUpgrade(int stateIndex, PropertyCardDefinition cardDefinition, MapPlotBuildings.Info buildingInfo, MapPlotBuildings.Info upgradedBuildingInfo)
	{
		plotStateIndex = stateIndex;
		blueprint = cardDefinition;
		info = buildingInfo;
		upgradedInfo = upgradedBuildingInfo;
		MenuController.TransitionToMode(MenuController.MenuModes.propertyDetails);
	}

	public static void ShowForInfoOnly(PropertyCardDefinition cardDefinition, MapPlotBuildings.Info buildingInfo)
	{
		// Index -1 with no upgraded data: the button that would send the index never appears.
		ShowForUpgrade(-1, cardDefinition, buildingInfo, null);
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockName = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Name");
		// The grids are looked up once here, while Begin refills their text on each entry.
		current.Bind(Helper.FindInChildren(goRoot, "Grid: Current"));
		goUpgraded = Helper.FindInChildren(goRoot, "Grid: Upgraded");
		upgraded.Bind(goUpgraded);
		buttonUpgrade.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Upgrade"), OnClickUpgrade, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiTextBlockName.Text = MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(blueprint.friendlyID);
		current.Populate(info);
		// For example, ShowForInfoOnly leaves upgradedInfo null, so the grid and button both go
		// inactive and only the current column is filled.
		goUpgraded.SetActive(upgradedInfo != null);
		buttonUpgrade.SetActive(upgradedInfo != null);
		if (upgradedInfo != null)
		{
			upgraded.Populate(upgradedInfo);
		}
		// Handlers are installed on every Begin and removed in End, so each entry to the screen
		// has exactly one live set.
		buttonUpgrade.InstallEventHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
		buttonUpgrade.RemoveEventHandlers();
	}

	/// <summary>
	/// Sends the stored plot index and shows a wait dialog until the server answers. On error the
	/// server error handler runs and this screen stays; on success the menu returns to the main
	/// menu.
	/// </summary>
	private void OnClickUpgrade(UIControl uiControl)
	{
		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestPlotUpgrade(plotStateIndex, false, delegate(bool errorOccurred)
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
