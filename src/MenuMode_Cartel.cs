/*
 * The player's own cartel screen (mode cartel), entered through ShowWithCartel: the cartel's
 * details and its members by rank, with buttons to open the chat, to change the details (for the
 * ranks the tweak sheet permits it) and to leave the cartel.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Cartel : MenuMode
{
	public static readonly string modeScene = "MenuScene_Cartel";

	private UITextBlock uiTextBlockName;
	private UITextBlock uiTextBlockMembers;
	private UITextBlock uiTextBlockAccess;
	private UIImage uiImageIcon;
	private UIStackPanel uiStackPanelMembers;

	private XUIButton buttonChat = new XUIButton();
	private XUIButton buttonEdit = new XUIButton();
	private XUIButton buttonLeave = new XUIButton();

	/// <summary>
	/// Fetches the cartel's details and members, then opens the screen with them.
	/// </summary>
	public static void ShowWithCartel(MetaID cartelID)
	{
		ShowCartelInMode(cartelID, MenuController.MenuModes.cartel);
	}

	/// <summary>
	/// Fetches a cartel's details and members, then opens the given cartel screen with them; the
	/// other cartel's view opens the same way.
	/// </summary>
	public static void ShowCartelInMode(MetaID cartelID, MenuController.MenuModes mode)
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
				MenuController.TransitionToMode(mode, cartelID);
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
		uiImageIcon = Helper.FindInChildren<UIImage>(goRoot, "Image: Icon");
		uiStackPanelMembers = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Members");

		buttonChat.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Chat"), uiControl => MenuMode_Chat.Show(), XUIButton.StateType.AnimateBorderColours);
		buttonEdit.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Edit"), uiControl => MenuController.TransitionToMode(MenuController.MenuModes.cartelConfig), XUIButton.StateType.AnimateBorderColours);
		buttonLeave.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Leave"), OnClickLeave, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		Populate();

		buttonChat.InstallEventHandlers();
		buttonEdit.InstallEventHandlers();
		buttonLeave.InstallEventHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();

		buttonChat.RemoveEventHandlers();
		buttonEdit.RemoveEventHandlers();
		buttonLeave.RemoveEventHandlers();
	}

	private void Populate()
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		MetaCartel cartel = profileManager.CartelData;

		PopulateDetails(cartel, uiTextBlockName, uiTextBlockMembers, uiTextBlockAccess, uiImageIcon, uiStackPanelMembers);

		buttonEdit.SetActive(GetPermits(profileManager.CartelMember.Rank)[(int)MetaCartelPermitIndex.ChangeCartelDescription]);
	}

	/// <summary>
	/// The cartel's name, membership, access and icon, and one row for each member showing the
	/// member's name and rank; the other cartel's view shows the same.
	/// </summary>
	public static void PopulateDetails(MetaCartel cartel, UITextBlock uiTextBlockName, UITextBlock uiTextBlockMembers, UITextBlock uiTextBlockAccess, UIImage uiImageIcon, UIStackPanel uiStackPanelMembers)
	{
		uiTextBlockName.Text = (string)cartel.Name;
		uiTextBlockMembers.Text = TextManager.Msg("CARTEL_Info_Membership").Replace("<VALUE>", cartel.NumMembers.ToString()).Replace("<MAX>", MetaConstsManager.metaConsts.cartelMaxMembers.ToString());
		uiTextBlockAccess.Text = MenuMode_Helpers.GetCartelAccessibilityAsManagedText(cartel.Access);
		uiImageIcon.AtlasSprite = MenuMode_Helpers.GetCartelIconFromIndex(cartel.Icon);

		// One row for each member, showing the member's name and rank.
		uiStackPanelMembers.DestroyChildElements();
		foreach (MetaCartelMember member in MonoSingletonAuto<ProfileManager>.Instance.CartelMembers)
		{
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabCartelPlayerItem);
			uiStackPanelMembers.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UISystemText>(goItem, "SystemText: Name").Text = (string)member.Name;
			Helper.FindInChildren<UISystemText>(goItem, "SystemText: Info").Text = TextManager.Msg("CARTEL_Rank_" + member.Rank);
		}
	}

	private static bool[] GetPermits(MetaCartelRank rank)
	{
		switch (rank)
		{
		case MetaCartelRank.Leader:
			return MetaConstsManager.metaConsts.cartelLeaderPermit;
		case MetaCartelRank.Elder:
			return MetaConstsManager.metaConsts.cartelElderPermit;
		default:
			return MetaConstsManager.metaConsts.cartelMemberPermit;
		}
	}

	private void OnClickLeave(UIControl uiControl)
	{
		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestLeaveCartel(delegate(bool errorOccurred)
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
				MenuController.TransitionToMode(MenuController.MenuModes.cartelUtils);
			});
		});
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
