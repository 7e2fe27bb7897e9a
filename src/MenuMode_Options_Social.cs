/*
 * Social options screen (mode optionsSocial), reached from the options: the game's community
 * and social network pages in the web view (Facebook in its app when that is installed).
 */
using System;
using UnityEngine;

public sealed class MenuMode_Options_Social : MenuMode
{
	public static readonly string modeScene = "MenuScene_Options_Social";

	private XUIButton buttonCommunity = new XUIButton();
	private XUIButton buttonFacebook = new XUIButton();
	private XUIButton buttonInstagram = new XUIButton();
	private XUIButton buttonTwitch = new XUIButton();
	private XUIButton buttonTwitter = new XUIButton();
	private XUIButton buttonYouTube = new XUIButton();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		// The lambdas read metaConsts at click time, not at bind time, so each click uses the
		// current URL.
		buttonCommunity.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Community"), uiControl => ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.socialURL_Community), XUIButton.StateType.AnimateBorderColours);
		// Facebook has its own handler because it chooses between two URLs.
		buttonFacebook.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Facebook"), OnClickFacebook, XUIButton.StateType.AnimateBorderColours);
		buttonInstagram.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Instagram"), uiControl => ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.socialURL_Instagram), XUIButton.StateType.AnimateBorderColours);
		buttonTwitch.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Twitch"), uiControl => ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.socialURL_Twitch), XUIButton.StateType.AnimateBorderColours);
		buttonTwitter.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Twitter"), uiControl => ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.socialURL_Twitter), XUIButton.StateType.AnimateBorderColours);
		buttonYouTube.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: YouTube"), uiControl => ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.socialURL_YouTube), XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		// Begin and End both go through Buttons(), so the buttons that get handlers are the same
		// ones that lose them.
		foreach (XUIButton button in Buttons())
		{
			button.InstallEventHandlers();
		}

		ModalTopStripDialog.ShowBackButton(null, true);
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();

		// This removes the handlers Begin installed, so a later Begin installs them once again.
		foreach (XUIButton button in Buttons())
		{
			button.RemoveEventHandlers();
		}
	}

	private XUIButton[] Buttons()
	{
		// A new array is built on each call, but it holds the same six field objects. A new button
		// must be added here, or its handlers are never installed.
		return new XUIButton[] { buttonCommunity, buttonFacebook, buttonInstagram, buttonTwitch, buttonTwitter, buttonYouTube };
	}

	private void OnClickFacebook(UIControl uiControl)
	{
		// With the Facebook app installed, the FBApp URL is used; without it, the web URL. Both
		// are opened through WebView.
		ZALVATIAWebManager.WebView(ZALVATIAFacebookManager.IsFacebookAppInstalled() ? MetaConstsManager.metaConsts.socialURL_Facebook_FBApp : MetaConstsManager.metaConsts.socialURL_Facebook);
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
