/*
 * Invite friends screen (mode invite), the bottom strip's invite tab: the player's invite code,
 * sent with the game's link through Twitter, email or SMS, and a code from a friend to redeem
 * (once, up to the tweak sheet's level). dismissInviteSpinnerOnTimeout asks the Twitter listener
 * to dismiss the wait dialog when its request times out; the screen dismisses it itself after the
 * tweak sheet's wait when no answer came.
 */
using System;
using UnityEngine;

/// <summary>
/// Awake binds the five buttons to their scene controls. Begin refreshes the code text and the
/// Email and SMS visibility on every entry, then installs the handlers. End removes them, so the
/// next entry does not add a second set.
/// </summary>
public sealed class MenuMode_Invite : MenuMode
{
	/// <summary>
	/// Static so the Twitter listener can clear it without a reference to this screen.
	/// OnClickTwitter sets it together with spinnerTime, and Update reads both.
	/// </summary>
	public static bool dismissInviteSpinnerOnTimeout = false;

	public static readonly string modeScene = "MenuScene_Invite";

	private UITextBlock uiTextBlockCode;
	/// <summary>
	/// Realtime stamp of when the Twitter wait dialog was shown. It only matters while
	/// dismissInviteSpinnerOnTimeout is true.
	/// </summary>
	private float spinnerTime;

	private XUIButton buttonTwitter = new XUIButton();
	private XUIButton buttonEmail = new XUIButton();
	private XUIButton buttonSMS = new XUIButton();
	private XUIButton buttonRedeemCode = new XUIButton();
	private XUIButton buttonRedeem = new XUIButton();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockCode = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Code");

		buttonTwitter.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Twitter"), OnClickTwitter, XUIButton.StateType.AnimateBorderColours);
		buttonEmail.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Email"), uiControl => ZALVATIAEmailManager.ShowComposer(TextManager.Msg("INVITE_Send_Email_Subject"), InviteMessage()), XUIButton.StateType.AnimateBorderColours);
		buttonSMS.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: SMS"), uiControl => EPSSMSManager.ShowComposer(InviteMessage()), XUIButton.StateType.AnimateBorderColours);
		// Opens text editing on this button itself, limited to the configured invite code length.
		// OnClickRedeem later reads the typed code back from the same button.
		buttonRedeemCode.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: RedeemCode"), uiControl => MenuMode_Helpers.EditText(buttonRedeemCode, MetaConstsManager.metaConsts.inviteCodeLength), XUIButton.StateType.AnimateBorderColours);
		buttonRedeem.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Redeem"), OnClickRedeem, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiTextBlockCode.Text = MonoSingletonAuto<ProfileManager>.Instance.InviteID();
		// Email and SMS are hidden where their composer is unavailable. This is rechecked on each
		// entry, not only in Awake.
		buttonEmail.SetActive(ZALVATIAEmailManager.IsEmailAvailable());
		buttonSMS.SetActive(EPSSMSManager.IsSMSAvailable());

		buttonTwitter.InstallEventHandlers();
		buttonEmail.InstallEventHandlers();
		buttonSMS.InstallEventHandlers();
		buttonRedeemCode.InstallEventHandlers();
		buttonRedeem.InstallEventHandlers();

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// Uses realtimeSinceStartup, so the wait keeps counting whatever Time.timeScale is.
		// Example: shown at 100.0 s with a 15 s timeout, the dialog is dismissed on the first
		// frame after 115.0 s. Clearing the flag first makes this run only once per post.
		if (dismissInviteSpinnerOnTimeout && Time.realtimeSinceStartup - spinnerTime > MetaConstsManager.metaConsts.inviteMediaWaitTimeout)
		{
			dismissInviteSpinnerOnTimeout = false;
			UIHelper.DismissServerWaitDialog();
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		buttonTwitter.RemoveEventHandlers();
		buttonEmail.RemoveEventHandlers();
		buttonSMS.RemoveEventHandlers();
		buttonRedeemCode.RemoveEventHandlers();
		buttonRedeem.RemoveEventHandlers();
	}

	private static string InviteMessage()
	{
		// Fills the localized template by plain text replacement of the <CODE> and <LINK>
		// placeholders. A template without them comes back unchanged. The same text serves
		// Twitter, email and SMS.
		return TextManager.Msg("INVITE_Send_Message").Replace("<CODE>", MonoSingletonAuto<ProfileManager>.Instance.InviteID()).Replace("<LINK>", MetaConstsManager.metaConsts.inviteAppLink_Android);
	}

	private void OnClickTwitter(UIControl uiControl)
	{
		UIHelper.ShowServerWaitDialog();
		// Stamp and flag are set after the dialog is shown, so Update's timeout is measured from
		// when the player saw the spinner.
		spinnerTime = Time.realtimeSinceStartup;
		dismissInviteSpinnerOnTimeout = true;
		ZALVATIATwitterManager.PostMessage(InviteMessage(), MetaConstsManager.metaConsts.inviteAppLink_Android);
	}

	/// <summary>
	/// Redeems the friend's code, once, and only up to the tweak sheet's level.
	/// </summary>
	private void OnClickRedeem(UIControl uiControl)
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		// Either check blocks the redeem with the invalid dialog, and no request is sent. One is
		// an invite already used on this profile; the other is a level above inviteRedeemByLevel.
		// A level equal to it still passes.
		if (profileManager.GetProfile().InviteUsed || PlayerPromotionData.GetLevel() > MetaConstsManager.metaConsts.inviteRedeemByLevel)
		{
			ShowDialog("INVITE_Redeem_Invalid");
			return;
		}

		UIHelper.ShowServerWaitDialog();
		// Surrounding whitespace is trimmed from the typed code before it is sent.
		profileManager.RequestRedeemInvite(buttonRedeemCode.GetUISystemText().Text.Trim(), delegate(bool errorOccurred)
		{
			// The wait dialog is dismissed on every outcome, before the result is looked at.
			UIHelper.DismissServerWaitDialog();
			// the server refuses an unknown code without a network error
			if (errorOccurred && ServerDataManager.Instance.GetErrorType() == ServerDataManager.ServerErrorType.None)
			{
				ShowDialog("INVITE_Redeem_Invalid");
				return;
			}
			// An error that does carry a server error type goes to the shared server error handler
			// instead of the invalid-code dialog.
			if (errorOccurred)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			// The field is cleared only on success, so after a failure the typed code stays for
			// another try.
			buttonRedeemCode.SetText(string.Empty);
			ShowDialog("INVITE_Redeem_Success");
		});
	}

	private static void ShowDialog(string key)
	{
		ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		// If the dialog object is missing or its camera cannot be set to the current menu scene,
		// nothing is shown and the call just returns.
		if (dialog != null && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			dialog.SetActionHandler(null, true);
			dialog.SetCloseHandler(null, true);
			// Each key needs three text entries: for example INVITE_Redeem_Success reads
			// INVITE_Redeem_Success_Title, INVITE_Redeem_Success_Desc and
			// INVITE_Redeem_Success_ButtonText.
			dialog.InvokeDialogForText(TextManager.Msg(key + "_Title"), TextManager.Msg(key + "_Desc"), TextManager.Msg(key + "_ButtonText"));
		}
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
