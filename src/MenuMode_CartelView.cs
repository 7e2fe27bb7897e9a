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
	private UITextBlock uiTextBlockRequirement;
	private UIImage uiImageIcon;
	private UIStackPanel uiStackPanelMembers;

	private XUIButton buttonJoin = new XUIButton();

	/// <summary>
	/// Fetches the cartel's details and members, then opens the screen with them.
	/// </summary>
	public static void ShowWithCartel(MetaID cartelID)
	{
		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestCartelData(cartelID, delegate(bool errorOccurred)
		{
			if (errorOccurred)
			{
				UIHelper.DismissServerWaitDialog();
				ServerErrorHandler.ProcessServerError();
				return;
			}
			MonoSingletonAuto<ProfileManager>.Instance.RequestCartelMembers(cartelID, delegate(bool membersError)
			{
				UIHelper.DismissServerWaitDialog();
				if (membersError)
				{
					ServerErrorHandler.ProcessServerError();
					return;
				}
				MenuController.TransitionToMode(MenuController.MenuModes.cartelView, cartelID);
			});
		});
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
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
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

		uiTextBlockName.Text = (string)cartel.Name;
		uiTextBlockMembers.Text = TextManager.Msg("CARTEL_Info_Membership").Replace("<VALUE>", cartel.NumMembers.ToString()).Replace("<MAX>", MetaConstsManager.metaConsts.cartelMaxMembers.ToString());
		uiTextBlockAccess.Text = MenuMode_Helpers.GetCartelAccessibilityAsManagedText(cartel.Access);
		uiTextBlockRequirement.Text = (MetaConstsManager.metaConsts.cartelLimitEntryByTrophy ? cartel.MinTrophies : cartel.MinLevel).ToString();
		uiImageIcon.AtlasSprite = MenuMode_Helpers.GetCartelIconFromIndex(cartel.Icon);

		// One row for each member, showing the member's rank.
		uiStackPanelMembers.DestroyChildElements();
		foreach (MetaCartelMember member in profileManager.CartelMembers)
		{
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabCartelPlayerItem) as GameObject;
			uiStackPanelMembers.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UISystemText>(goItem, "SystemText: Info").Text = TextManager.Msg("CARTEL_Rank_" + member.Rank);
		}

		buttonJoin.SetActive(!profileManager.GetProfile().CartelUID.Valid());
	}

	private void OnClickJoin(UIControl uiControl)
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		MetaCartel cartel = profileManager.CartelData;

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
