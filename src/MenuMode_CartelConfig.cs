/*
 * Create or edit a cartel (mode cartelConfig), reached from the cartel management screen (create)
 * and from the player's cartel (edit): the name (on create), the motto and the icon, sent with
 * the create or change-details request (the trophy form when the tweak sheet limits entry by
 * trophies); then the player's cartel is shown.
 */
using System;
using UnityEngine;

public sealed class MenuMode_CartelConfig : MenuMode
{
	public static readonly string modeScene = "MenuScene_CartelConfig";

	private UIImage uiImageIcon;
	/// <summary>
	/// The chosen icon index: the cartel's own icon when editing, 0 when creating. OnClickNextIcon
	/// steps it, and it is sent with the request.
	/// </summary>
	private int icon;
	/// <summary>
	/// Set in Begin from whether the profile's cartel id is valid. OnClickConfirm reads it to
	/// choose between the change-details and create requests.
	/// </summary>
	private bool editing;

	private XUIButton buttonName = new XUIButton();
	private XUIButton buttonMotto = new XUIButton();
	private XUIButton buttonNextIcon = new XUIButton();
	private XUIButton buttonConfirm = new XUIButton();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiImageIcon = Helper.FindInChildren<UIImage>(goRoot, "Image: Icon");

		// EditText leaves the entered text on the button itself, and OnClickConfirm reads it back
		// from there. The tweak sheet caps the length of the name, the motto and the search text.
		buttonName.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Name"), uiControl => MenuMode_Helpers.EditText(buttonName, MetaConstsManager.metaConsts.cartelMaxNameLength), XUIButton.StateType.AnimateBorderColours);
		buttonMotto.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Motto"), uiControl => MenuMode_Helpers.EditText(buttonMotto, MetaConstsManager.metaConsts.cartelMaxMottoLength), XUIButton.StateType.AnimateBorderColours);
		buttonNextIcon.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: NextIcon"), OnClickNextIcon, XUIButton.StateType.AnimateBorderColours);
		buttonConfirm.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Confirm"), OnClickConfirm, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		// A player in a cartel changes its details; its name stays.
		editing = MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid();
		MetaCartel cartel = MonoSingletonAuto<ProfileManager>.Instance.CartelData;
		// A new cartel starts from the first icon in the atlas.
		icon = editing ? cartel.Icon : 0;
		buttonName.SetText(editing ? (string)cartel.Name : string.Empty);
		buttonName.SetActive(!editing);
		buttonMotto.SetText(editing ? (string)cartel.Motto : string.Empty);
		uiImageIcon.AtlasSprite = MenuMode_Helpers.GetCartelIconFromIndex(icon);

		buttonName.InstallEventHandlers();
		buttonMotto.InstallEventHandlers();
		buttonNextIcon.InstallEventHandlers();
		buttonConfirm.InstallEventHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		// The bottom strip is disabled while this screen is open and enabled again in End, so the
		// two calls stay paired.
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();

		buttonName.RemoveEventHandlers();
		buttonMotto.RemoveEventHandlers();
		buttonNextIcon.RemoveEventHandlers();
		buttonConfirm.RemoveEventHandlers();
	}

	/// <summary>
	/// Steps through the cartel icons, back to the first after the last one the atlas holds.
	/// </summary>
	private void OnClickNextIcon(UIControl uiControl)
	{
		// Moves to icon + 1 only if the atlas holds a sprite for it. For example, with icon 3 the
		// index becomes 4 if that sprite exists and 0 otherwise.
		icon = (MenuController.Instance.uiAtlases.atlasCartelIcons.GetSpriteIndex(MenuMode_Helpers.GetCartelIconFromIndex(icon + 1)) >= 0) ? icon + 1 : 0;
		uiImageIcon.AtlasSprite = MenuMode_Helpers.GetCartelIconFromIndex(icon);
	}

	private void OnClickConfirm(UIControl uiControl)
	{
		// The name is trimmed but the motto is not, so a name of only spaces counts as missing.
		// When editing, the name is the cartel's existing one, set in Begin, so it passes this
		// check.
		string nameText = buttonName.GetUISystemText().Text.Trim();
		string mottoText = buttonMotto.GetUISystemText().Text;
		if (nameText.Length == 0)
		{
			ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			// The missing-name dialog appears only if the dialog object is found and takes the
			// scene's camera. Either way nothing is sent.
			if (dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				dialog.SetActionHandler(null, true);
				dialog.SetCloseHandler(null, true);
				dialog.InvokeDialogForText(TextManager.Msg("CARTEL_NameMissing_Title"), TextManager.Msg("CARTEL_NameMissing_Desc"), TextManager.Msg("CARTEL_NameMissing_Action"));
			}
			return;
		}

		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		MetaConsts consts = MetaConstsManager.metaConsts;
		MetaCartel cartel = profileManager.CartelData;
		if (editing)
		{
			UIHelper.ShowServerWaitDialog();
			// Access is kept from the current cartel. The trophy form sends the cartel's
			// MinTrophies, and the other form sends MinLevel.
			if (consts.cartelLimitEntryByTrophy)
			{
				profileManager.RequestChangeCartelDetails2(mottoText, icon, cartel.Access, cartel.MinTrophies, OnResponse);
			}
			else
			{
				profileManager.RequestChangeCartelDetails(mottoText, icon, cartel.Access, cartel.MinLevel, OnResponse);
			}
			return;
		}
		// A new cartel costs the tweak sheet's cash, paid as other purchases are; without it nothing is sent.
		MenuMode_Helpers.AttemptPurchaseWithCash(consts.cartelCostToCreate, delegate(bool purchaseCancelled)
		{
			if (purchaseCancelled)
			{
				return;
			}
			UIHelper.ShowServerWaitDialog();
			if (consts.cartelLimitEntryByTrophy)
			{
				// A new cartel gets the default Accessibility and the tweak sheet's minimum
				// trophies or level for entry.
				profileManager.RequestCreateCartel2(nameText, mottoText, icon, default(MetaCartel.Accessibility), consts.cartelCreateMinPlayerTrophy, OnResponse);
			}
			else
			{
				profileManager.RequestCreateCartel(nameText, mottoText, icon, default(MetaCartel.Accessibility), consts.cartelCreateMinPlayerLevel, OnResponse);
			}
		});
	}

	private void OnResponse(bool errorOccurred)
	{
		// All four requests share this handler, and it dismisses the wait dialog that was shown
		// before each of them.
		UIHelper.DismissServerWaitDialog();
		if (errorOccurred)
		{
			ServerErrorHandler.ProcessServerError();
			return;
		}
		CartelHelpers.OnCartelChanged(delegate
		{
			MenuController.ResetModeStack();
			// The profile's cartel id is read here, after the response, because a cartel being
			// created has no valid id before it.
			MenuMode_Cartel.ShowWithCartel(MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID);
		});
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
