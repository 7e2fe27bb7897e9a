/*
 * View of another cartel (mode cartelView), entered through ShowWithCartel: the cartel's details
 * and members by rank, and a button to join it when the player is in no cartel and meets its
 * entry level (or trophies).
 */
using System;
using UnityEngine;

public sealed class MenuMode_CartelView : MenuMode
{
	public static readonly string modeScene = "MenuScene_CartelView";

	private UITextBlock uiTextBlockName;
	private UITextBlock uiTextBlockMembers;
	private UITextBlock uiTextBlockAccess;
	/// <summary>
	/// Holds the entry requirement as text, either a level or a trophy count. OnClickJoin reuses
	/// this text in the join-denied dialog.
	/// </summary>
	private UITextBlock uiTextBlockRequirement;
	private UIImage uiImageIcon;
	private UIStackPanel uiStackPanelMembers;

	private XUIButton buttonJoin = new XUIButton();

	/// <summary>
	/// Fetches the cartel's details and members, then opens the screen with them.
	/// </summary>
	public static void ShowWithCartel(MetaID cartelID)
	{
		// Takes the same fetch path as the player's own cartel screen. Only the target mode
		// differs.
		MenuMode_Cartel.ShowCartelInMode(cartelID, MenuController.MenuModes.cartelView);
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockName = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Name");
		uiTextBlockMembers = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Members");
		uiTextBlockAccess = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Access");
		uiTextBlockRequirement = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Requirement");
		uiImageIcon = Helper.FindInChildren<UIImage>(goRoot, "Image: Icon");
		uiStackPanelMembers = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Members");

		buttonJoin.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Join"), OnClickJoin, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		Populate();
		buttonJoin.InstallEventHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		// Paired with Enable in End. The bottom strip stays off only while this view is open.
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// The tutorial's arrow points at Join while it leads the player into a cartel.
		if (UITutorialArrowHelpers.GetFocusOn_CartelView_Join())
		{
			// Places the arrow to the left of Join, with a relative depth offset of 10.
			UITutorialArrow.Track(buttonJoin.GetUIButton(), UITutorialArrow.Position.Left, UITutorialArrow.ZTrack.Relative, 10);
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
		buttonJoin.RemoveEventHandlers();
	}

	private void Populate()
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		MetaCartel cartel = profileManager.CartelData;

		MenuMode_Cartel.PopulateDetails(cartel, uiTextBlockName, uiTextBlockMembers, uiTextBlockAccess, uiImageIcon, uiStackPanelMembers);
		// Shows MinTrophies when the tweak sheet limits entry by trophies, otherwise MinLevel. For
		// example, a MinLevel of 5 shows as "5".
		uiTextBlockRequirement.Text = (MetaConstsManager.metaConsts.cartelLimitEntryByTrophy ? cartel.MinTrophies : cartel.MinLevel).ToString();

		// Join is offered only while the player's own cartel id is not valid, meaning the player
		// is in no cartel.
		buttonJoin.SetActive(!profileManager.GetProfile().CartelUID.Valid());
	}

	private void OnClickJoin(UIControl uiControl)
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		MetaCartel cartel = profileManager.CartelData;

		// The player's level and trophies are checked against this cartel. On failure, the denied
		// dialog puts the shown requirement in place of <VALUE>, and no join request is sent.
		if (!CartelHelpers.CheckCartelJoinCriteria(PlayerPromotionData.GetLevel(), profileManager.Trophies(), cartel))
		{
			ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			if (dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				dialog.SetActionHandler(null, true);
				dialog.SetCloseHandler(null, true);
				dialog.InvokeDialogForText(TextManager.Msg("CARTEL_JoinDenied_Title"), TextManager.Msg("CARTEL_JoinDenied_Desc").Replace("<VALUE>", uiTextBlockRequirement.Text), TextManager.Msg("CARTEL_JoinDenied_Action"));
			}
			return;
		}

		// The id is copied before the request, and the callback uses that copy to open the joined
		// cartel.
		MetaID cartelID = cartel.InternalID;
		UIHelper.ShowServerWaitDialog();
		profileManager.RequestJoinCartel(cartelID, delegate(bool errorOccurred)
		{
			UIHelper.DismissServerWaitDialog();
			if (errorOccurred)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			CartelHelpers.OnCartelChanged(delegate
			{
				// The mode stack is reset first. The joined cartel is then fetched again and
				// opened in the player's own cartel mode rather than in this view.
				MenuController.ResetModeStack();
				MenuMode_Cartel.ShowWithCartel(cartelID);
			});
		});
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
