/*
 * Help and support options screen (mode optionsHelpAndSupport), reached from the options: the FAQ
 * and forum pages in the web view and an issue report by email, each shown when the meta
 * constants make it visible.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Options_HelpAndSupport : MenuMode
{
	public static readonly string modeScene = "MenuScene_Options_HelpAndSupport";

	private XUIButton buttonFAQ = new XUIButton();
	private XUIButton buttonForum = new XUIButton();
	private XUIButton buttonIssueReport = new XUIButton();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		// Buttons are bound once here with their click handlers, but the handlers only take effect
		// after Begin installs them.
		buttonFAQ.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: FAQ"), OnClickFAQ, XUIButton.StateType.AnimateBorderColours);
		buttonForum.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Forum"), OnClickForum, XUIButton.StateType.AnimateBorderColours);
		buttonIssueReport.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: IssueReport"), OnClickIssueReport, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		// All cameras are turned off first and this scene's camera turned back on, so no other
		// menu scene renders behind this one.
		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		MetaConsts metaConsts = MetaConstsManager.metaConsts;
		// Each flag from the meta constants is read again on every entry, so a changed value shows
		// on the next visit.
		buttonFAQ.GetUIButton().Visibility = metaConsts.faqPage_isVisible ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;
		buttonForum.GetUIButton().Visibility = metaConsts.forumPage_isVisible ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;
		// The issue report needs both its flag and email support. For example, a true flag on a
		// device with no email still collapses the button.
		buttonIssueReport.GetUIButton().Visibility = (metaConsts.issueReport_isVisible && ZALVATIAEmailManager.IsEmailAvailable()) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;

		// These calls pair with RemoveEventHandlers in End, so each visit installs the handlers
		// once.
		buttonFAQ.InstallEventHandlers();
		buttonForum.InstallEventHandlers();
		buttonIssueReport.InstallEventHandlers();

		// The back button shown here is hidden again in End.
		ModalTopStripDialog.ShowBackButton(null, true);
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();

		buttonFAQ.RemoveEventHandlers();
		buttonForum.RemoveEventHandlers();
		buttonIssueReport.RemoveEventHandlers();
	}

	private void OnClickFAQ(UIControl uiControl)
	{
		// The FAQ and forum links both open the Android URL from the meta constants in the web
		// view.
		ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.faqPage_url_Android);
	}

	private void OnClickForum(UIControl uiControl)
	{
		ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.forumPage_url_Android);
	}

	private void OnClickIssueReport(UIControl uiControl)
	{
		// The composer opens with the localized subject and an empty body.
		ZALVATIAEmailManager.ShowComposer(MetaConstsManager.metaConsts.issueReport_email_Android, TextManager.Msg("OPTIONS_IssueReport_Subject"), string.Empty);
	}

	protected override string[] DoEnumerateScenes()
	{
		// This is the only scene this mode uses: the same name Awake and Begin look up.
		return new string[] { modeScene };
	}
}
