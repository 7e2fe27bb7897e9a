/*
 * Legal screen (mode legal), reached from the options: the terms of service and the privacy
 * policy open in the web view.
 */
using System;
using UnityEngine;

/// <summary>
/// Two buttons, each opening a URL from the meta consts in the web view. Handlers are installed in
/// Begin and removed in End.
/// </summary>
public sealed class MenuMode_Legal : MenuMode
{
	public static readonly string modeScene = "MenuScene_Legal";

	private XUIButton buttonTermsOfService = new XUIButton();
	private XUIButton buttonPrivacyPolicy = new XUIButton();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		buttonTermsOfService.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: TermsOfService"), OnClickTermsOfService, XUIButton.StateType.AnimateBorderColours);
		buttonPrivacyPolicy.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: PrivacyPolicy"), OnClickPrivacyPolicy, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		buttonTermsOfService.InstallEventHandlers();
		buttonPrivacyPolicy.InstallEventHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		// Hides the back button that Begin showed, before the button handlers are removed.
		ModalTopStripDialog.HideBackButton();

		buttonTermsOfService.RemoveEventHandlers();
		buttonPrivacyPolicy.RemoveEventHandlers();
	}

	private void OnClickTermsOfService(UIControl uiControl)
	{
		// The URL is read from the meta consts on each click, so a changed value applies without
		// re-entering the screen.
		ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.urlTermsOfService);
	}

	private void OnClickPrivacyPolicy(UIControl uiControl)
	{
		ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.urlPrivacyPolicy);
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
