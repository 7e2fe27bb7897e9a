/*
 * PVP assign defenders screen (mode pvpAssignDefenders), reached from the PVP safehouse: one of
 * the player's PVP stage cards at a time (the next-stage button steps through them) and the
 * player's defender cards, one row each; tapping a row puts that defender on the stage or takes
 * it off, and the assign button places the chosen defenders on the stage (with their order when
 * the tweak sheet uses one). A stage is not left without defenders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_PVPAssignDefenders : MenuMode
{
	public static readonly string modeScene = "MenuScene_PVPAssignDefenders";

	private UITextBlock uiTextBlockStage;
	private UIStackPanel uiStackPanelDefenders;
	/// <summary>
	/// Index into the array from PVPStageCards(). It is reset to 0 on each entry and wraps in
	/// OnClickNextStage.
	/// </summary>
	private int stageIndex;
	/// <summary>
	/// Internal ids of the selected defenders, in tap order. Populate empties it, so a stage switch
	/// or a successful assign starts with no selection.
	/// </summary>
	private List<MetaID> chosen = new List<MetaID>();
	/// <summary>
	/// Per-row buttons built by Populate. Their handlers are removed before each rebuild and in
	/// End.
	/// </summary>
	private List<XUIButton> defenderButtons = new List<XUIButton>();

	private XUIButton buttonNextStage = new XUIButton();
	private XUIButton buttonAssign = new XUIButton();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockStage = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Stage");
		uiStackPanelDefenders = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Defenders");
		buttonNextStage.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: NextStage"), OnClickNextStage, XUIButton.StateType.AnimateBorderColours);
		buttonAssign.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Assign"), OnClickAssign, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		// Populate indexes the stage array with this value, so at least one stage card is needed.
		stageIndex = 0;
		Populate();
		buttonNextStage.InstallEventHandlers();
		buttonAssign.InstallEventHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		// The bottom strip is disabled while this screen is open and enabled again in End.
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
		buttonNextStage.RemoveEventHandlers();
		buttonAssign.RemoveEventHandlers();
		RemoveDefenderButtons();
	}

	private void RemoveDefenderButtons()
	{
		foreach (XUIButton button in defenderButtons)
		{
			button.RemoveEventHandlers();
		}
		defenderButtons.Clear();
	}

	/// <summary>
	/// Shows the stage and the defenders, none of them chosen yet.
	/// </summary>
	private void Populate()
	{
		CardDefinitionManager cardDefinitionManager = MonoSingletonAuto<CardDefinitionManager>.Instance;
		MetaCard stage = MonoSingletonAuto<ProfileManager>.Instance.PVPStageCards()[stageIndex];
		uiTextBlockStage.Text = cardDefinitionManager.CardTitleText(cardDefinitionManager.ExternalIDToFriendlyID(stage.ExternalID));

		// The selection is cleared together with the rows, so no hidden id from an old row can be
		// sent.
		chosen.Clear();

		// Handlers are removed before the row elements are destroyed, and the list is emptied, so
		// old buttons are not kept alive.
		RemoveDefenderButtons();
		uiStackPanelDefenders.DestroyChildElements();
		foreach (MetaCard defender in MonoSingletonAuto<ProfileManager>.Instance.PVPDefenderCards())
		{
			// A per-iteration local, so each row's delegate toggles its own defender.
			MetaID defenderID = defender.InternalID;
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPVPAssignDefendersItem);
			uiStackPanelDefenders.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Name").Text = cardDefinitionManager.CardTitleText(cardDefinitionManager.ExternalIDToFriendlyID(defender.ExternalID));
			UIImage uiImageChosen = Helper.FindInChildren<UIImage>(goItem, "Image: Chosen");
			uiImageChosen.Visibility = UIElement.VisibilityType.Hidden;

			XUIButton button = new XUIButton(goItem.GetComponent<UIButton>(), delegate(UIControl uiControl)
			{
				// This is a toggle: List.Remove returns false when the id is absent, and only then
				// is it added. A first tap adds the id and a second removes it.
				if (!chosen.Remove(defenderID))
				{
					chosen.Add(defenderID);
				}
				// The tick image follows list membership, not the tap count.
				uiImageChosen.Visibility = chosen.Contains(defenderID) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden;
			}, XUIButton.StateType.AnimateBorderColours);
			button.InstallEventHandlers();
			defenderButtons.Add(button);
		}
		MenuController.ForceUIRootUpdate(modeScene);
	}

	private void OnClickNextStage(UIControl uiControl)
	{
		// Wraps around. With 3 stages, index 2 goes to (2 + 1) % 3 = 0.
		stageIndex = (stageIndex + 1) % MonoSingletonAuto<ProfileManager>.Instance.PVPStageCards().Length;
		Populate();
	}

	private void OnClickAssign(UIControl uiControl)
	{
		// With no defender chosen, nothing is sent. The dialog only appears if the dialog object
		// is found and its camera can be set.
		if (chosen.Count == 0)
		{
			ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			if (dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				dialog.SetActionHandler(null, true);
				dialog.SetCloseHandler(null, true);
				dialog.InvokeDialogForText(TextManager.Msg("PVP_NoDefenders_Title"), TextManager.Msg("PVP_NoDefenders_Desc"), TextManager.Msg("PVP_NoDefenders_Action"));
			}
			return;
		}

		MetaID stageID = MonoSingletonAuto<ProfileManager>.Instance.PVPStageCards()[stageIndex].InternalID;
		MetaID[] defenders = chosen.ToArray();
		// Each chosen defender is placed once, so every count is 1.
		int[] counts = new int[defenders.Length];
		List<string> order = new List<string>();
		for (int i = 0; i < defenders.Length; ++i)
		{
			counts[i] = 1;
			// Ids are kept in tap order. For example, tapping B then A sends "B,A" in the ordered
			// request.
			order.Add((string)defenders[i]);
		}

		// On both paths, the callback first dismisses the wait dialog shown below. On success it
		// calls Populate, which clears the selection and rebuilds the rows.
		ServerDataManager.ServerResponseDel onPlaced = delegate(bool errorOccurred)
		{
			UIHelper.DismissServerWaitDialog();
			if (errorOccurred)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			Populate();
		};
		UIHelper.ShowServerWaitDialog();
		// The ordered request also sends the comma-joined order; the other request sends only ids
		// and counts.
		if (MetaConstsManager.metaConsts.pvpUseDefenderOrder)
		{
			MonoSingletonAuto<ProfileManager>.Instance.RequestPvPPlaceDefenders2(stageID, defenders, counts, string.Join(",", order.ToArray()), onPlaced);
		}
		else
		{
			MonoSingletonAuto<ProfileManager>.Instance.RequestPvPPlaceDefenders(stageID, defenders, counts, onPlaced);
		}
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
