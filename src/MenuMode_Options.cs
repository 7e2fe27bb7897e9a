/*
 * Runs the options menu mode: it wires up the scene's buttons, keeps the two sign-in buttons
 * showing the current connection state, and sends every other button to another menu mode or a web
 * view. Awake binds each XUIButton to its scene control once. Begin and End then install and
 * remove the click handlers on every entry to and exit from the mode. Update polls the social
 * helper's sign-in state and FB.IsLoggedIn each frame. It repaints a button only when that state
 * changes, so sign-in and sign-out calls don't need to update the UI themselves. The
 * GameCenterGoogle button either acts at once or opens a profile status dialog, depending on meta
 * constants.
 */
using UnityEngine;

public sealed class MenuMode_Options : MenuMode
{
	/// <summary>
	/// Scene name used to find the root node, camera and UI root, and returned as this mode's only
	/// scene by DoEnumerateScenes.
	/// </summary>
	public static readonly string modeScene = "MenuScene_Options";

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		// Every control below is looked up by its child name under this root, so renaming a child
		// in the scene breaks the lookup here.
		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		// Binding only attaches the control and its click callback; clicks are not live until
		// AddButtonHandlers runs in Begin.
		buttonFacebook.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Facebook") , OnClickFacebook , XUIButton.StateType.AnimateBorderColours);
		buttonGameCenterGoogle.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: GameCenterGoogle") , OnClickGameCenterGoogle , XUIButton.StateType.AnimateBorderColours);
		buttonGameSettings.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: GameSettings") , OnClickGameSettings , XUIButton.StateType.AnimateBorderColours);	
		buttonHelpAndSupport.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: HelpAndSupport") , OnClickHelpAndSupport , XUIButton.StateType.AnimateBorderColours);
		buttonLanguage.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Language") , OnClickLanguage , XUIButton.StateType.AnimateBorderColours);	
		buttonLegal.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Legal") , OnClickLegal , XUIButton.StateType.AnimateBorderColours);	
		buttonPrivacyPolicy.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: PrivacyPolicy") , OnClickPrivacyPolicy , XUIButton.StateType.AnimateBorderColours);
		buttonSocial.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Social") , OnClickSocial , XUIButton.StateType.AnimateBorderColours);
		buttonTermsOfService.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: TermsOfService") , OnClickTermsOfService , XUIButton.StateType.AnimateBorderColours);
			
		// The two status text blocks double as switches: Update skips a button's repaint when its
		// text block is null.
		imageGameCenterGoogle = Helper.FindInChildren<UIImage>(goRoot, "Image: GameCenterGoogle");
		textBlockGCGPrompt = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: GCG_Prompt");
		textBlockGameCenterGoogle = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: GameCenterGoogle");
		textBlockFacebook = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Facebook");
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		// InitMenuScene clears the has-last-good flags, so the first Update after entry repaints
		// both sign-in buttons even if the state did not change while the mode was away.
		RegisterEventListeners();
		InitMenuScene(menuController);
		AddButtonHandlers();

		// Paired with HideBackButton in End.
		ModalTopStripDialog.ShowBackButton(null, true);

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// Repaints only on a change of state. After Begin the flag is false, so the first frame
		// paints; later frames with the same isActive are skipped; a flip from false to true
		// repaints once with the connected colours and the On text.
		if (textBlockGameCenterGoogle != null)
		{
			bool isActive = ZALVATIAUnitySocialHelper.Instance.IsUserAuthenticated();
			if ((hasLastGoodIsActiveGameCenterGoogle == false) || (isActive != lastGoodIsActiveGameCenterGoogle))
			{
				hasLastGoodIsActiveGameCenterGoogle = true;
				lastGoodIsActiveGameCenterGoogle = isActive;

				UIButton uiButton = buttonGameCenterGoogle.GetUIButton();
	
				// Both borders are recoloured, "Border" and "Border:Dark"; either may be absent
				// and is then skipped.
				UIBorder uiBorder = Helper.FindInChildren<UIBorder>(uiButton, "Border");
				if (uiBorder != null)
				{										
	  				uiBorder.Colour = (isActive) ? colorBorderConnected : colorBorderDisconnected;
				}
	
				UIBorder uiBorderDark = Helper.FindInChildren<UIBorder>(uiButton, "Border:Dark");
				if (uiBorderDark != null)
				{										
	  				uiBorderDark.Colour = (isActive) ? colorBorderDarkConnected : colorBorderDarkDisconnected;
				}

				// Called after the colour writes so the button's border refresh runs with the new
				// values.
				buttonGameCenterGoogle.RefreshBorderColour();

				textBlockGameCenterGoogle.Text = (isActive) ? TextManager.Msg("OPTIONS_GameCenterGoogle_ButtonText_On") : TextManager.Msg("OPTIONS_GameCenterGoogle_ButtonText_Off");
			}
		}

		if (textBlockFacebook != null)
		{
			// Same change-only repaint as above, driven by FB.IsLoggedIn and using the same colour
			// pairs.
			bool isActive = FB.IsLoggedIn;
			if ((hasLastGoodIsActiveFacebook == false) || (isActive != lastGoodIsActiveFacebook))
			{
				hasLastGoodIsActiveFacebook = true;
				lastGoodIsActiveFacebook = isActive;

				UIButton uiButton = buttonFacebook.GetUIButton();

				UIBorder uiBorder = Helper.FindInChildren<UIBorder>(uiButton, "Border");
				if (uiBorder != null)
				{										
	  				uiBorder.Colour = (isActive) ? colorBorderConnected : colorBorderDisconnected;
				}

				UIBorder uiBorderDark = Helper.FindInChildren<UIBorder>(uiButton, "Border:Dark");
				if (uiBorderDark != null)
				{										
	  				uiBorderDark.Colour = (isActive) ? colorBorderDarkConnected : colorBorderDarkDisconnected;
				}

				buttonFacebook.RefreshBorderColour();
				
				textBlockFacebook.Text = (isActive) ? TextManager.Msg("OPTIONS_Facebook_ButtonText_On") : TextManager.Msg("OPTIONS_Facebook_ButtonText_Off");
			}
		}


	}
	
	/// <summary>
	/// Undoes Begin; without RemoveButtonHandlers, the next Begin would install the handlers a
	/// second time.
	/// </summary>
	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();

		RemoveButtonHandlers();
		RemoveEventListeners();
	}
	
	/// <summary>
	/// Must list the same buttons as RemoveButtonHandlers, because each Begin installs what each
	/// End removes.
	/// </summary>
	private void AddButtonHandlers()
	{
		buttonFacebook.InstallEventHandlers();
		buttonGameCenterGoogle.InstallEventHandlers();
		buttonGameSettings.InstallEventHandlers();
		buttonHelpAndSupport.InstallEventHandlers();
		buttonLanguage.InstallEventHandlers();
		buttonLegal.InstallEventHandlers();
		buttonPrivacyPolicy.InstallEventHandlers();
		buttonSocial.InstallEventHandlers();
		buttonTermsOfService.InstallEventHandlers();
	}
	
	private void RemoveButtonHandlers()
	{
		buttonFacebook.RemoveEventHandlers();
		buttonGameCenterGoogle.RemoveEventHandlers();
		buttonGameSettings.RemoveEventHandlers();
		buttonHelpAndSupport.RemoveEventHandlers();
		buttonLanguage.RemoveEventHandlers();
		buttonLegal.RemoveEventHandlers();
		buttonPrivacyPolicy.RemoveEventHandlers();
		buttonSocial.RemoveEventHandlers();
		buttonTermsOfService.RemoveEventHandlers();
	}

	/// <summary>
	/// Signed out: open the status dialog if showProfileStatusDialogToConnect is set, else sign in
	/// directly. Signed in: open the dialog if showProfileStatusDialogToDisconnect is set, else
	/// sign out directly.
	/// </summary>
	private void OnClickGameCenterGoogle(UIControl uiControl)
	{
		bool isUserSignedIn = ZALVATIAUnitySocialHelper.Instance.IsUserAuthenticated();
		if (isUserSignedIn == false)
		{
			if (MetaConstsManager.metaConsts.showProfileStatusDialogToConnect)
			{
				ShowProfileLinkedStatus();
			}
			else
			{
				RequestSocialAccountSignIn();
			}
		}
		else
		{
			if (MetaConstsManager.metaConsts.showProfileStatusDialogToDisconnect)
			{
				ShowProfileLinkedStatus();
			}
			else
			{
				RequestSocialAccountSignOut();
			}
		}
	}

	private void RequestSocialAccountSignIn (bool skipGameCenterAppPrompt = false)
	{
		// The wait dialog is dismissed in the callback whatever the outcome; the callback ignores
		// its arguments because Update picks up the new sign-in state by polling.
		UIHelper.ShowServerWaitDialog();

		ZALVATIAUnitySocialHelper.Instance.SignIn(delegate (bool isAuthenticated, bool authTimeout, string authID)
		{
			UIHelper.DismissServerWaitDialog ();
		}, ZALVATIAUnitySocialHelper.InitCallbackStage.AfterInitComplete, true);
	}

	private void RequestSocialAccountSignOut ()
	{
		// When allowGoogleSignOut is false, a sign-out request does nothing and the button stays
		// connected.
		if (MetaConstsManager.metaConsts.allowGoogleSignOut)
		{
			ZALVATIAUnitySocialHelper.Instance.SignOut ();
		}
	}

	private void ShowProfileLinkedStatus()
	{
		ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		// The dialog opens only if the dialog object is found and its camera can be set to the
		// current primary menu scene; otherwise the click has no visible effect.
		if ((modalDialog != null) && (modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene())))
		{
			bool isUserSignedIn = ZALVATIAUnitySocialHelper.Instance.IsUserAuthenticated();

			string body;
			string title;		
			GenerateProfileStatusDialogText(isUserSignedIn, out title, out body);

			bool showSignOut = false;
			if (isUserSignedIn && MetaConstsManager.metaConsts.allowGoogleSignOut)
			{
				showSignOut = true;
			}

			// No close handler; closing the dialog only dismisses it.
			modalDialog.SetCloseHandler( null , true );

			string action1ButtonText;
			string action2ButtonText;

			// Signed in with sign-out allowed gives two buttons: OK, which does nothing, and
			// SignOut. Signed in without it gives a single OK. Signed out gives a single SignIn
			// button.
			if (showSignOut)
			{
				action1ButtonText = TextManager.Msg("PROFILESTATUS_OK");
				action2ButtonText = TextManager.Msg("PROFILESTATUS_SignOut");

				modalDialog.SetActionHandler( null , true );
				modalDialog.SetAction2Handler( (UIControl x) =>
				{
					RequestSocialAccountSignOut ();
				} , true );
			}
			else
			{
				if (isUserSignedIn)
				{
					action1ButtonText = TextManager.Msg("PROFILESTATUS_OK");
					modalDialog.SetActionHandler( null , true );
				}
				else
				{
					action1ButtonText = TextManager.Msg("PROFILESTATUS_SignIn");
					modalDialog.SetActionHandler( (UIControl x) =>
					{
						RequestSocialAccountSignIn (true);
					} , true );
				}
					
				// Left empty because only the one-button dialog is used on this path.
				action2ButtonText = string.Empty;
			}

			if (showSignOut)
			{
				modalDialog.InvokeDialogForText2Button(title, body, action1ButtonText, action2ButtonText);
			}
			else
			{
				modalDialog.InvokeDialogForText(title, body, action1ButtonText);
			}
		}
	}

	/// <summary>
	/// Builds the dialog text from the profile's link permutation plus the sign-in flag, always
	/// using the _Android text IDs.
	/// </summary>
	private void GenerateProfileStatusDialogText( bool isSignedIntoAuthAccount , out string title , out string body )
	{			
		string platformID = "PROFILESTATUS_Platform_Android";
		string titleID = "PROFILESTATUS_DialogTitle_Android";		
		string jackNotLinkedID = "PROFILESTATUS_NotLinked_Android";
		string authAcctBut_JackNotLinkedID = "PROFILESTATUS_LinkedButNoAuthAcct_Android";		
		string authAcctLinked_WithJackID = "PROFILESTATUS_LinkedToAuthAcct_Android";	
		string authAcctLinked_WithOtherJackID = "PROFILESTATUS_LinkedToOtherAuthAcct_Android";	
		string authIssue_LinkingJackID = "PROFILESTATUS_CannotLinkToAuthAcct_Android";	
		string unknownErrorID = "PROFILESTATUS_Unknown_Android";	
		
		ProfileManager.ProfilePermutationEnum profilePermEnum = ProfileManager.Instance.GetProfilePermutationEnum();
		
		string profileStatus = string.Empty;
		string detailsString = string.Empty;
		
		// The sign-in flag refines two groups of cases. For AuthAccountLinkedProfNotLinked, signed
		// in gives Unsecured with CannotLinkToAuthAcct, and signed out gives Unsecured with
		// NotLinked. The two linked-to-this-profile cases show LinkedToAuthAcct only while signed
		// in.
		switch (profilePermEnum)
		{
			case ProfileManager.ProfilePermutationEnum.NoAuthAccountProfNotLinked:
				profileStatus = TextManager.Msg("PROFILESTATUS_Unsecured");
				detailsString = TextManager.Msg(jackNotLinkedID);
				break;
				
			case ProfileManager.ProfilePermutationEnum.NoAuthAccountProfLinked:
				profileStatus = TextManager.Msg("PROFILESTATUS_Secured");
				detailsString = TextManager.Msg(authAcctBut_JackNotLinkedID);
				break;
				
			case ProfileManager.ProfilePermutationEnum.AuthAccountJustLinkedToThisProf:	
			case ProfileManager.ProfilePermutationEnum.AuthAccountLinkedToThisProf:	
				profileStatus = TextManager.Msg("PROFILESTATUS_Secured");
				if (isSignedIntoAuthAccount)
				{
					detailsString = TextManager.Msg(authAcctLinked_WithJackID);
				}
				else
				{
					detailsString = TextManager.Msg(authAcctBut_JackNotLinkedID);
				}
				break;
				
			case ProfileManager.ProfilePermutationEnum.AuthAccountNotLinkedProfLinked:
			case ProfileManager.ProfilePermutationEnum.AuthAccountLinkedProfLinkedToOther:	
				profileStatus = TextManager.Msg("PROFILESTATUS_Secured");
				detailsString = TextManager.Msg(authAcctLinked_WithOtherJackID);
				break;
				
			case ProfileManager.ProfilePermutationEnum.AuthAccountLinkedProfNotLinked:
				profileStatus = TextManager.Msg("PROFILESTATUS_Unsecured");
				if (isSignedIntoAuthAccount)
				{
					detailsString = TextManager.Msg(authIssue_LinkingJackID);
				}
				else
				{
					detailsString = TextManager.Msg(jackNotLinkedID);
				}
				break;
				
			// Any permutation not listed above falls back to the Unknown status and details.
			default:
				profileStatus = TextManager.Msg("PROFILESTATUS_Unknown");
				detailsString = TextManager.Msg(unknownErrorID);
				break;
		}
		
		title = TextManager.Msg(titleID);

		string signedInStatus = TextManager.Msg(isSignedIntoAuthAccount ? "PROFILESTATUS_Connected" : "PROFILESTATUS_Disconnected");
		string playerProfile = TextManager.Msg("PROFILESTATUS_PlayerProfile");
		string platformName = TextManager.Msg(platformID);

		// Layout: "platform : Connected", a blank line, "player profile : Secured", a blank line,
		// then the details text.
		body = string.Format("{0} : {1} \n\n {2} : {3}\n\n{4}", platformName, signedInStatus, playerProfile, profileStatus, detailsString);
	}

	private void OnClickFacebook(UIControl uiControl)
	{
		// Without the app, a native alert with an empty callback is shown and no login is tried.
		if (!ZALVATIAFacebookManager.IsFacebookAppInstalled())
		{
			string title = TextManager.Msg("INVITE_Send_Facebook_NotAvailable_Title");
			string body = TextManager.Msg("INVITE_Send_Facebook_NotAvailable_Desc");
			NativeDialog.MessageBox1("noFacebookApp", title, body, NativeDialog.IconType.Alert, "OK", (id) =>
			{
			});
			return;
		}

		// Toggles the FB session; Update repaints the button once FB.IsLoggedIn changes.
		if (FB.IsLoggedIn == false)
		{
			ZALVATIAFacebookManager.Login(LoggedInFacebook);
		}
		else
		{
			ZALVATIAFacebookManager.Logout();
		}
	}

	/// <summary>
	/// Login callback: the result is not read, only FB.IsLoggedIn. On login it registers FB.UserId
	/// with the profile. When that succeeds and the profile has a valid CartelUID, it asks the
	/// server to update the cartel members. Any error from either request goes to
	/// ServerErrorHandler.ProcessServerError.
	/// </summary>
	private void LoggedInFacebook(FBResult result)
	{
		if (FB.IsLoggedIn)
		{
			ProfileManager.Instance.RequestProfileRegisterFB (FB.UserId, (bool errorOccurred) =>
			{
				if (errorOccurred == false)
				{
					if (ProfileManager.Instance.GetProfile().CartelUID.Valid())
					{
						// This is an actual profile change so call the server to inform our cartel members.
						ProfileManager.Instance.RequestCartelMemberUpdate((bool errorOccurred2) =>
						{
							if (errorOccurred2 == false)
							{
								// Nothing to do here
							}
							else
							{
								ServerErrorHandler.ProcessServerError();
							}
						});
					}
				}
				else
				{
					ServerErrorHandler.ProcessServerError();
				}
			});					
		}
	}
	
	/// <summary>
	/// Pure navigation: the mode change runs this mode's End before the target mode begins.
	/// </summary>
	private void OnClickGameSettings(UIControl uiControl)
	{
		MenuController.TransitionToMode(MenuController.MenuModes.optionsGameSettings);
	}
	
	private void OnClickHelpAndSupport(UIControl uiControl)
	{
		MenuController.TransitionToMode(MenuController.MenuModes.optionsHelpAndSupport);
	}
	
	private void OnClickLanguage(UIControl uiControl)
	{
		MenuController.TransitionToMode(MenuController.MenuModes.language);
	}

	private void OnClickLegal(UIControl uiControl)
	{
		MenuController.TransitionToMode(MenuController.MenuModes.legal);
	}

	private void OnClickPrivacyPolicy(UIControl uiControl)
	{
		// The URL comes from the meta constants and is opened in a web view without leaving this
		// mode.
		ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.urlPrivacyPolicy);
	}
	
	private void OnClickSocial(UIControl uiControl)
	{
		MenuController.TransitionToMode(MenuController.MenuModes.optionsSocial);
	}
	
	private void OnClickTermsOfService(UIControl uiControl)
	{
		ZALVATIAWebManager.WebView(MetaConstsManager.metaConsts.urlTermsOfService);
	}
	
	
	public void PerformOnGUI()
	{
		// The debug menu is given mainMenu as its target mode.
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}
	
	private void InitMenuScene(MenuController menuController)
	{
		// All cameras are turned off first, so only this scene's camera renders, together with the
		// skybox camera that Begin enables.
		MenuController.DisableAllCameras();
		
		Camera camera = MenuController.GetSceneCamera(modeScene);
		camera.GetComponent<Camera>().enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		// The prompt text and the sign-in image are fixed to the Android message and the
		// Social_GooglePlay sprite.
		textBlockGCGPrompt.TextManagerMessage = "OPTIONS_GameCenterGoogle_Prompt_Android";
		imageGameCenterGoogle.AtlasSprite = "Social_GooglePlay";

		hasLastGoodIsActiveGameCenterGoogle = false;
		hasLastGoodIsActiveFacebook = false;

		// The key is built from the current language; a GameLanguage value of English would give
		// "LANGUAGE_English".
		buttonLanguage.SetManagedText(string.Format("LANGUAGE_{0}", LanguageManager.Instance.GameLanguage));
	}

	private void RegisterEventListeners()
	{	
	}

	private void RemoveEventListeners()
	{
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] {
			modeScene
		};
	}

	/// <summary>
	/// Created with the mode so that Bind in Awake always has an instance to fill.
	/// </summary>
	private XUIButton buttonFacebook = new XUIButton();
	private XUIButton buttonGameCenterGoogle = new XUIButton();
	private XUIButton buttonGameSettings = new XUIButton();
	private XUIButton buttonHelpAndSupport = new XUIButton();
	private XUIButton buttonLanguage = new XUIButton();
	private XUIButton buttonLegal = new XUIButton();
	private XUIButton buttonPrivacyPolicy = new XUIButton();
	private XUIButton buttonSocial = new XUIButton();
	private XUIButton buttonTermsOfService = new XUIButton();

	private UIImage imageGameCenterGoogle;

	private UITextBlock textBlockGCGPrompt;
	private UITextBlock textBlockGameCenterGoogle;
	private UITextBlock textBlockFacebook;

	/// <summary>
	/// Connected and disconnected colour pairs for the main border and the dark border, chosen in
	/// Update by sign-in state.
	/// </summary>
	private readonly Color colorBorderConnected = new Color32(108, 160, 40, 255);
	private readonly Color colorBorderDisconnected = new Color32(211, 20, 51, 255);

	private readonly Color colorBorderDarkConnected = new Color32(60, 89, 22, 255);
	private readonly Color colorBorderDarkDisconnected = new Color32(157, 15, 38, 255);

	/// <summary>
	/// A has-flag of false forces the next Update to repaint; the lastGood values hold the last
	/// state painted.
	/// </summary>
	private bool hasLastGoodIsActiveGameCenterGoogle;
	private bool lastGoodIsActiveGameCenterGoogle;
	private bool hasLastGoodIsActiveFacebook;
	private bool lastGoodIsActiveFacebook;
}
