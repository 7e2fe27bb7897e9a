/*
 * Runs one on-screen tutorial speech dialog and the scripted tutorial steps that use it. Static
 * Open* entry points find the dialog object by name and usually dismiss it first. They then load a
 * tokenised message split into pages, store callbacks and set a static display mode. Update counts
 * down a per-mode timer: a delayed scroll-on, then onScreen, with bubble-off and bubble-on between
 * pages, and scroll-off before hiding. Clicks advance pages and, after the last one, run the
 * stored completion or hand the tutorial on to a next step. The Do* steps chain by passing each
 * other as completion callbacks and closing through CloseTutorialDialog.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The static entry points only drive the instance whose GameObject is named UIRoot:TutorialDialog;
/// its UIRoot supplies activation and the modal flag.
/// </summary>
public sealed class TutorialDialog : MonoBehaviour 
{
	private UIGrid              uiGridRoot;
	private UITextBlock         uiTextBlockMessage;
	private UIGrid              uiButtonGrid;
	private UIGrid              uiGridInput;
	private UITextBlock         uiTextInputButton;
	private UITextBlock         uiTextYesButton;
	private UITextBlock         uiTextNoButton;
	/// <summary>
	/// Taken from this GameObject in Start; the InvokeDialog* methods and DismissDialogI switch its
	/// Modal flag, and ShowDialogWithoutFader activates or deactivates it.
	/// </summary>
	private UIRoot              uiDialogRoot;
	/// <summary>
	/// Kept in step with the root's activation; the Android back handler reads it during the
	/// choose-state step.
	/// </summary>
	private bool                isShowing;
	/// <summary>
	/// Plays the named animation ranges chosen in SetGMode; scroll-on also reactivates its
	/// GameObject.
	/// </summary>
	private ZALVATIA.TimelineController	timelineController;

	/// <summary>
	/// Every value except None, waitMainMenu and onScreen starts a timed step in SetGMode, and
	/// Update moves on to the next value when that timer runs out.
	/// </summary>
	private enum GMode													// modes for banner display
	{
		None,															// none of this type showing
		waitMainMenu,													// waiting main menu
		scrollOnDelay,													// scrolling on after delay
		scrollOn,														// scrolling on
		scrollOff,														// scrolling off
		bubbleOn,														// bubble on
		bubbleOff,														// bubble off
		onScreen,														// on screen staying on
	}
	/// <summary>
	/// Static so IsActiveCheap and the static open and close helpers can read it without a scene
	/// search; every TutorialDialog shares this one value.
	/// </summary>
	private static GMode gMode = GMode.None;							// mode
	/// <summary>
	/// Seconds left in the current timed mode; Update subtracts Time.deltaTime and acts once it
	/// reaches zero or below.
	/// </summary>
	private float   gModeTimer   = 0.0f;								// mode timer

	/// <summary>
	/// Run by the input action button once the trimmed name is not blank.
	/// </summary>
	private System.Action         onUIInput;
	/// <summary>
	/// Run by OnClickDialog when the page index sits on the last page; only the input variant sets
	/// it, to reveal the name entry.
	/// </summary>
	private System.Action         onLastLine;
	/// <summary>
	/// Run when the last page is clicked; variants that do not use it set it to null so an earlier
	/// dialog's callback cannot fire.
	/// </summary>
	private System.Action         onComplete;
	private System.Action         onYes;
	private System.Action         onNo;
	private System.Action         onBack;
	/// <summary>
	/// Run once when Update sees the main menu while waiting in waitMainMenu.
	/// </summary>
	private System.Action         onModeAction;
	/// <summary>
	/// Run by Update after the scroll-off finishes, then cleared.
	/// </summary>
	private System.Action 		  onScrollOff;

	/// <summary>
	/// Created here and bound to scene buttons in Start; each InvokeDialog* installs their handlers
	/// and DismissDialog removes them.
	/// </summary>
	private XUIButton   buttonInputAction        = new XUIButton();
	private XUIButton   buttonInputText         = new XUIButton();
	private XUIButton   buttonDialog            = new XUIButton();
	private XUIButton   buttonFullScreen        = new XUIButton();
	private XUIButton   buttonYes               = new XUIButton();
	private XUIButton   buttonNo                = new XUIButton();

	private UISystemText uiTextInputPrompt;
	private UITextBlock uiTextBlockInputDesc;
	private UIGrid			uiGridYesNo;
	/// <summary>
	/// Name typed on the on-screen keyboard; while it is empty the button shows inputTextPrompt
	/// instead.
	/// </summary>
	private string				inputText       = string.Empty;
	private string				inputTextPrompt = string.Empty;
	/// <summary>
	/// Both colours are the same opaque white, so the name text keeps its colour whether editing or
	/// not.
	/// </summary>
	private readonly Color		textColourDefault = new Color32( 255, 255, 255, 255 );
	private readonly Color		textColourInMessage = new Color32( 255, 255, 255, 255 );
	/// <summary>
	/// Pages produced by ParseMessage; dialogMsgIndex is the page currently meant to be shown.
	/// </summary>
	private string[]			dialogMsgs;
	private int					dialogMsgIndex;
	/// <summary>
	/// True for the yes/no variant, so Update reveals the choice buttons when the last page
	/// appears.
	/// </summary>
	private bool				selectionDialog;
	/// <summary>
	/// One-shot guard shared by both choice buttons; set by InvokeDialogSelection and
	/// EnableSelection, cleared by the first yes or no.
	/// </summary>
	private bool yesNoEnabled;

	// INIT

	private UITutorialArrowHelpers.TutorialType nextMode = UITutorialArrowHelpers.TutorialType.Undefined;
	/// <summary>
	/// Caches child UI by name and binds the button wrappers; Awake has already registered the text
	/// tokens by the time this runs.
	/// </summary>
	void Start()
	{
		uiDialogRoot = GetComponent<UIRoot>();

		uiGridRoot                                   = Helper.FindInChildren<UIGrid>         ( gameObject         , "Grid:Root"          );
		uiTextBlockMessage                           = Helper.FindInChildren<UITextBlock>    ( gameObject         , "TextBlock: Prompt"  );
		uiButtonGrid                                 = Helper.FindInChildren<UIGrid>         ( gameObject         , "Grid: Button"       );
		uiGridInput                                  = Helper.FindInChildren<UIGrid>         ( gameObject         , "Grid:Input"         );
		timelineController			= Helper.FindInChildren<ZALVATIA.TimelineController>	( gameObject , "Timeline Controller");

		// cache textblocks & grids
		uiTextBlockInputDesc                         = Helper.FindInChildren<UITextBlock>    ( uiGridInput        , "TextBlock: Desc"    );

		// find buttons

		buttonInputAction.Bind  (     Helper.FindInChildren<UIButton>      ( uiGridInput        , "Button: Action"   ) , OnClickInputAction  , XUIButton.StateType.AnimateBorderColours );
		buttonInputText.Bind    (     Helper.FindInChildren<UIButton>      ( uiGridInput        , "Button: Text"     ) , OnClickInputText    , XUIButton.StateType.AnimateBorderColours );
		buttonDialog.Bind       (     Helper.FindInChildren<UIButton>      ( gameObject         , "Button:Dialog"    ) , OnClickDialog       , XUIButton.StateType.AnimateBorderColours );
		// The full-screen button shares OnClickDialog, so a tap anywhere advances the page; both
		// targets are disabled together when only the choice buttons should respond.
		buttonFullScreen.Bind   (     Helper.FindInChildren<UIButton>      ( gameObject         , "FullScreenButton" ) , OnClickDialog       , XUIButton.StateType.AnimateBorderColours );
		buttonYes.Bind			(	Helper.FindInChildren<UIButton>		( gameObject		, "Button:Yes"	)	, OnClickYes			, XUIButton.StateType.AnimateBorderColours	);
		buttonNo.Bind				(	Helper.FindInChildren<UIButton>		( gameObject		, "Button:No"	)	, OnClickNo				, XUIButton.StateType.AnimateBorderColours	);

		// Label blocks inside the yes and no buttons, filled from the localised _Yes and _No keys
		// in InvokeDialogSelection.
		uiTextYesButton = Helper.FindInChildren<UITextBlock>(buttonYes.GetUIButton(), "TextBlock");
		uiTextNoButton = Helper.FindInChildren<UITextBlock>(buttonNo.GetUIButton(), "TextBlock");

		uiGridYesNo = Helper.FindInChildren<UIGrid>(gameObject, "Grid:SpeechButtons");

		// The input grid is optional; without it the prompt and button label stay null and
		// InvokeDialogInput skips them.
		if ( uiGridInput != null )
		{
			uiTextInputPrompt                    = Helper.FindInChildren<UISystemText>   ( uiGridInput        , "SystemText"         );
			uiTextInputButton                    = Helper.FindInChildren<UITextBlock>    ( uiGridInput        , "TextBlock"          );
		}

		// Clears the static once-only intro flags, so the intros they guard can show again after
		// this component starts.
		doneHomeStateJobIntro = false;
		doneAfterMission2Intro = false;
		doneUpgradeWeaponIntro = false;
		doneCustomizeCharacterIntro = false;
		doneCollectDayZero = false;
	}

	/// <summary>
	/// Registered here rather than in Start so the tokens exist before any message is tokenised.
	/// </summary>
	public void Awake()
	{
		RegisterTextTokenDelegates();
	}

	//-------------------------------------------------------------------------
	// PRIVATE
	//-------------------------------------------------------------------------

	private void AddButtonHandlers()
	{
		// Called by each InvokeDialog* variant so the buttons respond while the dialog is up;
		// RemoveButtonHandlers undoes it and in this class is reached only from DismissDialog.
		buttonInputAction.InstallEventHandlers();
		buttonInputText.InstallEventHandlers();
		buttonDialog.InstallEventHandlers();
		buttonFullScreen.InstallEventHandlers();
		buttonYes.InstallEventHandlers();
		buttonNo.InstallEventHandlers();
	}

	private void RemoveButtonHandlers()
	{
		buttonInputAction.RemoveEventHandlers();
		buttonInputText.RemoveEventHandlers();
		buttonDialog.RemoveEventHandlers();
		buttonFullScreen.RemoveEventHandlers();
		buttonYes.RemoveEventHandlers();
		buttonNo.RemoveEventHandlers();
	}

	/// <summary>
	/// Starts a mode by playing its timeline range and setting how long Update waits before moving
	/// on. For example bubbleOff waits 0.3 s, after which Update shows the next page and calls
	/// SetGMode(bubbleOn) for another 0.3 s. Modes with no case here, waitMainMenu and onScreen,
	/// keep whatever timer value is already running.
	/// </summary>
	private void SetGMode(GMode mode)
	{
		switch (mode)
		{
		case GMode.None:
			gModeTimer = 0;
			break;
		case GMode.scrollOnDelay:
			gModeTimer = 1.0f;
			break;
		case GMode.scrollOn:
			// Scroll-on is the only step that reactivates the timeline object and posts the appear
			// sound event.
			timelineController.gameObject.SetActive(true);
			timelineController.PlayRange("scrollon", false);
			Fabric.EventManager.Instance.PostEvent("Hud/G_Apear");
			gModeTimer = 1.0f;
			break;
		case GMode.scrollOff:
			timelineController.PlayRange("scrolloff", false);
			gModeTimer = 1.0f;
			break;
		case GMode.bubbleOn:
			timelineController.PlayRange("bubbleon", false);
			gModeTimer = 0.3f;
			break;
		case GMode.bubbleOff:
			timelineController.PlayRange("bubbleoff", false);
			gModeTimer = 0.3f;
			break;
		}
		gMode = mode;
	}

	/// <summary>
	/// Reads only the static mode, without the object search IsActive does, so it is fit for
	/// frequent calls; it reports true in every mode but None, including waitMainMenu and
	/// scroll-off.
	/// </summary>
	public static bool IsActiveCheap()
	{
		return gMode != GMode.None;
	}

	/// <summary>
	/// Also requires the named dialog to be active in the hierarchy, which costs a search over all
	/// loaded dialogs.
	/// </summary>
	public static bool IsActive()
	{
		if (gMode == GMode.None)
		{
			return false;
		}
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null && r.gameObject.activeInHierarchy) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens a dialog that, after its last page, hands the tutorial on to nextTutorialMode instead
	/// of running a callback; Undefined means no hand-off. With scrollOn the dialog is dismissed
	/// and reopened with a 1 s wait before the scroll-on animation; without it the visible dialog
	/// is reused and only the 0.3 s bubble-on plays.
	/// </summary>
	public static void OpenTutorialDialog( string msg, UITutorialArrowHelpers.TutorialType nextTutorialMode = UITutorialArrowHelpers.TutorialType.Undefined , bool scrollOn = true)
	{
		// The raw message key, not the tokenised text, is recorded as the analytics game point.
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(msg);
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null) 
		{
			// Dismissing pops the back-button delegate pushed by the previous open; InvokeDialog
			// pushes it again below.
			if (scrollOn) {
				r.DismissDialogI ();
			}
			r.InvokeDialog( TextManager.TokenisedMsg( msg ));
			r.nextMode = nextTutorialMode;
			r.onComplete = null;
			if (scrollOn) {
				r.SetGMode (GMode.scrollOnDelay);
			} else {
				r.SetGMode (GMode.bubbleOn);
			}
		}
	}

	/// <summary>
	/// Callback variant: completeAction runs when the last page is clicked. A non-negative delay
	/// replaces the 1 s pre-scroll wait, so DoCompletedJobs passing 2.0 makes the dialog slide in 2
	/// s after the call; on the bubble path the delay is ignored.
	/// </summary>
	public static void OpenTutorialDialog( string msg, System.Action completeAction, bool scrollOn = true, float delay = -1.0f)
	{
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(msg);
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null) 
		{
			if (scrollOn)
			{
				r.DismissDialogI ();
			}
			r.InvokeDialog( TextManager.TokenisedMsg( msg ));
			r.nextMode = UITutorialArrowHelpers.TutorialType.Undefined;
			r.onComplete = completeAction;
			if (scrollOn) {
				r.SetGMode (GMode.scrollOnDelay);
				if (delay >= 0.0f) {
					r.gModeTimer = delay;
				}
			} else {
				r.SetGMode (GMode.bubbleOn);
			}
		}
	}

	// Use for dialog that should open but then the game should wait to go to the main menu until it has been clicked gone
	public static void OpenTutorialDialogWaitMainMenu( string msg, System.Action completeAction, System.Action modeAction )
	{
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(msg);
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null)
		{
			r.DismissDialogI();
			r.InvokeDialog(TextManager.TokenisedMsg(msg));
			r.nextMode = UITutorialArrowHelpers.TutorialType.Undefined;
			r.onComplete = completeAction;
			r.onModeAction = modeAction;
			r.SetGMode(GMode.waitMainMenu);
		}
	}

	/// <summary>
	/// Builds three texts from one key: the message, key + "_NamePrompt" as placeholder and key +
	/// "_Action" as button label. complete is run by the action button after a non-blank name is
	/// entered, not by the last-page click, since onComplete is cleared.
	/// </summary>
	public static void OpenTutorialDialogInput( string msg , System.Action complete )
	{
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(msg);
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null) 
		{
			r.DismissDialogI();
			r.InvokeDialogInput(TextManager.TokenisedMsg(msg), TextManager.TokenisedMsg(msg + "_NamePrompt"), TextManager.TokenisedMsg(msg + "_Action"));
			r.onUIInput = complete;
			r.onComplete = null;
			r.SetGMode (GMode.scrollOnDelay);
		}
	}

	/// <summary>
	/// Uses key + "_Yes" and key + "_No" as button labels. backAction is run by the Android back
	/// button; every Do* caller in this class passes its no handler for it too.
	/// </summary>
	public static void OpenTutorialSelectionDialog(string msg, System.Action yesAction, System.Action noAction, System.Action backAction)
	{
		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetGamePoint(msg);
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null)
		{
			r.DismissDialogI();
			r.InvokeDialogSelection(TextManager.TokenisedMsg(msg), TextManager.TokenisedMsg(msg + "_Yes"), TextManager.TokenisedMsg(msg + "_No"));
			r.onYes = yesAction;
			r.onNo = noAction;
			r.onBack = backAction;
			r.onComplete = null;
			r.SetGMode(GMode.scrollOnDelay);
		}
	}

	/// <summary>
	/// Starts the 1 s scroll-off; Update then dismisses the dialog, sets the mode to None and runs
	/// closedAction. With no mode active, closedAction runs at once instead, so it runs either way
	/// as long as the dialog object is found. A second call during scroll-off restarts the timer
	/// and replaces the stored action.
	/// </summary>
	public static void CloseTutorialDialog( System.Action closedAction = null )
	{
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null) 
		{
			if (gMode != GMode.None)
			{
				r.SetGMode(GMode.scrollOff);
				r.onScrollOff = closedAction;
			}
			else if (closedAction != null)
			{
				closedAction.Invoke();
			}
		}
	}

	/// <summary>
	/// Hides the dialog and clears the mode at once, with no scroll-off animation and no
	/// onScrollOff call.
	/// </summary>
	public static void ForceCloseTutorialDialog()
	{
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		if (r != null)
		{
			r.DismissDialogI();
			gMode = GMode.None;
		}
	}

	/// <summary>
	/// Shared setup for plain dialogs: splits the message, shows its first page, hides the input
	/// and choice areas, re-enables the click targets a selection dialog may have disabled and
	/// pushes the back-button delegate. It makes the root modal and active but leaves the animation
	/// to the caller's SetGMode.
	/// </summary>
	public void InvokeDialog( string message )
	{
		isShowing = true;
		uiDialogRoot.Modal = true;
		ParseMessage( message );
		if ( uiButtonGrid != null )
		{
			uiButtonGrid.Visibility = UIElement.VisibilityType.Hidden;
		}
		selectionDialog = false;
		if ( uiTextBlockMessage != null )
		{
			// Needs at least one non-empty page, since ParseMessage drops empty ones.
			uiTextBlockMessage.Text = dialogMsgs[0];
		}
		if ( uiGridInput != null )
		{
			uiGridInput.Visibility = UIElement.VisibilityType.Hidden;
		}
		if (uiGridYesNo != null)
		{
			uiGridYesNo.Visibility = UIElement.VisibilityType.Collapsed;
		}
		onLastLine = null;
		buttonDialog.GetUIButton().Disabled = false;
		buttonFullScreen.GetUIButton().Disabled = false;
		AddButtonHandlers();
		ShowDialogWithoutFader( true );
		uiDialogRoot.ForceUpdate();
		MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
	}

	/// <summary>
	/// With a single page the choice buttons appear at once and both click targets are disabled, so
	/// only yes, no or back can move on. With several pages the choice grid starts hidden and
	/// Update calls EnableSelection when the last page is shown.
	/// </summary>
	public void InvokeDialogSelection( string message, string yesMsg, string noMsg )
	{
		isShowing = true;
		uiDialogRoot.Modal = true;

		ParseMessage( message );
		if ( uiTextBlockMessage != null )
		{
			uiTextBlockMessage.Text = dialogMsgs[0];
		}
		if ( uiGridInput != null )
		{
			uiGridInput.Visibility = UIElement.VisibilityType.Hidden;
		}
		// For example "Sure?" gives one page and shows the buttons now, while "Hi<cr>Sure?" gives
		// two and defers them.
		bool singleLine = dialogMsgs.Length == 1;
		selectionDialog = true;
		if ( uiButtonGrid != null )
		{
			uiButtonGrid.Visibility = UIElement.VisibilityType.Hidden;
		}
		if (uiGridYesNo != null)
		{
			uiGridYesNo.Visibility = singleLine ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden;
		}
		if (buttonYes.GetUIButton() != null)
		{
			buttonYes.GetUIButton().Visibility = UIElement.VisibilityType.Visible;
			uiTextYesButton.Text = TextManager.Msg(yesMsg);
		}
		if (buttonNo.GetUIButton() != null)
		{
			buttonNo.GetUIButton().Visibility = UIElement.VisibilityType.Visible;
			uiTextNoButton.Text = TextManager.Msg(noMsg);
		}
		// Re-arms the guard that the previous yes or no click cleared.
		yesNoEnabled = true;
		buttonDialog.GetUIButton().Disabled = singleLine;
		buttonFullScreen.GetUIButton().Disabled = singleLine;
		onLastLine = null;
		AddButtonHandlers();
		ShowDialogWithoutFader( true );
		uiDialogRoot.ForceUpdate();
		MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
	}

	/// <summary>
	/// Switches a multi-page selection dialog to its choice stage: the yes/no grid is shown and
	/// both click-to-advance targets are disabled, so the player has to pick.
	/// </summary>
	public void EnableSelection()
	{
		if ( uiGridInput != null )
		{
			uiGridInput.Visibility = UIElement.VisibilityType.Hidden;
		}
		if ( uiGridYesNo != null )
		{
			uiGridYesNo.Visibility = UIElement.VisibilityType.Visible;
		}
		yesNoEnabled = true;
		buttonDialog.GetUIButton().Disabled = true;
		buttonFullScreen.GetUIButton().Disabled = true;
		onLastLine = null;

	}

	/// <summary>
	/// Unlike the other variants, the name entry stays hidden during the pages; onLastLine is set
	/// to ShowUIInput so OnClickDialog reveals it. With two pages, the first click moves to index 1
	/// and shows the entry straight away, while the last page bubbles in over the next 0.6 s; with
	/// one page the entry appears on the first click.
	/// </summary>
	public void InvokeDialogInput( string message, string prompt, string buttonText )
	{
		isShowing = true;
		uiDialogRoot.Modal = true;
		if ( uiButtonGrid != null ) 
		{
			uiButtonGrid.Visibility = UIElement.VisibilityType.Hidden;
		}
		AddButtonHandlers();
		ParseMessage( message );
		selectionDialog = false;
		if ( uiTextBlockMessage != null ) 
		{
			uiTextBlockMessage.Text = dialogMsgs[0];
		}
		if ( uiGridInput != null )
		{
			uiGridInput.Visibility = UIElement.VisibilityType.Hidden;
		}
		if ( uiTextInputPrompt != null ) 
		{
			uiTextInputPrompt.Text = prompt;
		}
		if ( uiTextInputButton != null )
		{
			uiTextInputButton.Text = buttonText;
		}
		if ( uiGridYesNo != null )
		{
			uiGridYesNo.Visibility = UIElement.VisibilityType.Collapsed;
		}
		if (buttonYes.GetUIButton() != null)
		{
			buttonYes.GetUIButton().Visibility = UIElement.VisibilityType.Hidden;
		}
		if (buttonNo.GetUIButton() != null)
		{
			buttonNo.GetUIButton().Visibility = UIElement.VisibilityType.Hidden;
		}
		buttonDialog.GetUIButton().Disabled = false;
		buttonFullScreen.GetUIButton().Disabled = false;
		// Kept so the text button can fall back to the prompt while no name has been entered.
		inputTextPrompt = prompt;
		onLastLine = ShowUIInput;
		ShowDialogWithoutFader( true );
		uiDialogRoot.ForceUpdate();
		MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
	}

	/// <summary>
	/// Shows the name entry holding the current name or the prompt and tracks the tutorial arrow
	/// above the text button, offset by 10.
	/// </summary>
	public void ShowUIInput()
	{
		if ( uiGridInput != null )
		{
			uiGridInput.Visibility = UIElement.VisibilityType.Visible;
		}
		var textObject = buttonInputText.GetUISystemText();
		textObject.Text = GetUIInputText();
		textObject.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left;
		textObject.FontColour = textColourDefault;
		UITutorialArrow.Track(buttonInputText.GetUIButton(), UITutorialArrow.Position.Above, UITutorialArrow.ZTrack.Relative, 10);
	}

	/// <summary>
	/// Splits on "&lt;cr&gt;" or "&lt;CR&gt;" and drops empty pieces, then strips one leading
	/// newline from each page that has more text after it. For example
	/// "Hello&lt;cr&gt;\nWorld&lt;cr&gt;&lt;CR&gt;" gives the two pages "Hello" and "World". Other
	/// casings such as "&lt;Cr&gt;" are not split. The page index is reset to the first page.
	/// </summary>
	private void ParseMessage( string message )
	{
		string[] separators = { "<cr>", "<CR>" };
		dialogMsgs = message.Split( separators, StringSplitOptions.RemoveEmptyEntries );
		for ( var i=0; i<dialogMsgs.Length; ++i ) {
			if ( dialogMsgs[i].StartsWith( "\n" ) && dialogMsgs[i].Length>1 ) {
				dialogMsgs[i] = dialogMsgs[i].Substring( 1 );
			}
		}
		dialogMsgIndex = 0;
	}

	/// <summary>
	/// Back handling depends on the current tutorial step. On the name step, back on the last page
	/// opens the quit dialog; on the choose-state step it does so only while the dialog is hidden;
	/// on the choose-character step it returns to the previous menu mode. Otherwise a stored back
	/// action runs once, and without one the press acts like a tap on the dialog.
	/// </summary>
	private void OnAndroidBackButton()
	{
		bool quitDialog = false;
		switch (UITutorialArrowHelpers.tutorialType)
		{
		case UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName:
			// With three pages this is true only at index 2.
			quitDialog = (dialogMsgIndex == dialogMsgs.Length - 1);
			break;
		case UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState:
			quitDialog = !isShowing;
			break;
		default:
			break;
		}

		if (quitDialog)
		{
			ModalQuitDialog.InvokeAsync();
		}
		else if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseCharacter)
		{
			MenuController.TransitionToPreviousMode();
		}
		else if (onBack != null)
		{
			onBack();
			// Cleared so a later press falls through to the tap behaviour.
			onBack = null;
		}
		else
		{
			OnClickDialog(buttonFullScreen.GetUIButton());
		}
	}

	// UI

	private void OnClickInputAction( UIControl uiControl )
	{
		// Ends any open on-screen keyboard edit before the name is read.
		MonoSingletonAuto<OSKHelper>.Instance.Finish(true);
		// The trimmed value is stored back, so "  abc  " becomes "abc" before the rename request
		// reads it; a name of only spaces leaves the dialog waiting.
		inputText = inputText.Trim();
		if ( inputText.Length > 0 )
		{
			onUIInput();
		}
	}

	/// <summary>
	/// Ignored while a delay or animation is running, since it acts only in None or onScreen.
	/// Before the last page it moves the index on and starts bubbleOff, and Update swaps the text
	/// when that ends. On the last page it sets the next tutorial type and closes when nextMode is
	/// set, then runs onComplete; once the close starts scroll-off, further taps are ignored.
	/// </summary>
	private void OnClickDialog( UIControl uiControl )
	{
		if ((gMode == GMode.None) || (gMode == GMode.onScreen))
		{
			// With two pages the first click moves index 0 to 1; the second finds 1 is not below 1
			// and completes.
			if ( dialogMsgIndex < dialogMsgs.Length - 1 ) 
			{
				dialogMsgIndex++;
				SetGMode(GMode.bubbleOff);
			}
			else
			{
				if (this.nextMode != UITutorialArrowHelpers.TutorialType.Undefined)
				{
					UITutorialArrowHelpers.tutorialType = this.nextMode;
					CloseTutorialDialog();
				}

				if ( onComplete != null )
				{
					onComplete();
				}
			}
			// Checked after the index moves, so the action fires on the click that reaches the
			// last page and again on each later click while the index stays there.
			if ( dialogMsgIndex == dialogMsgs.Length-1 && onLastLine != null )
			{
				onLastLine();
			}
		}
	}

	/// <summary>
	/// Opens the on-screen keyboard seeded with the current name, returning at once if an edit is
	/// already open. Length limits come from the meta constants. Cancel is handled like a finish
	/// with the text it passes, while reject only redraws the stored name or prompt.
	/// </summary>
	private void OnClickInputText( UIControl uiControl )
	{
		if (MonoSingletonAuto<OSKHelper>.Instance.GetIsActive())
		{
			return;
		}

		UISystemText textObject = buttonInputText.GetUISystemText();
		textObject.Text = inputText;
		textObject.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left;
		textObject.FontColour = textColourInMessage;
		OSKHelper.OSKDelegate cbDisplayText = (displayText) => { OnOSKDisplayText(displayText); };
		OSKHelper.OSKDelegate cbFinalise    = (finalText)   => { OnOSKFinalise(finalText);   };
		OSKHelper.OSKDelegate cbReject      = (finalText)   => { OnOSKReject(finalText);     };
		OSKHelper.OSKDelegate cbCancel      = (finalText)   => { OnOSKFinalise(finalText); };
		MonoSingletonAuto<OSKHelper>.Instance.BeginEdit
		(
			inputText,
			allowBlank     : false,
			launcherMode   : false,
			maxTotalChars  : MetaConstsManager.metaConsts.playerMaxNameLength,
			maxChars       : MetaConstsManager.metaConsts.languageTextEntryMaxWordLength,
			cbDisplayText  : cbDisplayText,
			cbFinalise     : cbFinalise,
			cbReject       : cbReject,
			cbCancel       : cbCancel
		);
	}

	/// <summary>
	/// Clears the guard before the callback so a double tap cannot run it twice.
	/// </summary>
	private void OnClickYes(UIControl uiControl)
	{
		if (yesNoEnabled && onYes != null)
		{
			yesNoEnabled = false;
			onYes();
		}
	}

	/// <summary>
	/// Shares the guard with yes, so after either choice both buttons do nothing until the dialog
	/// is re-armed.
	/// </summary>
	private void OnClickNo(UIControl uiControl)
	{
		if (yesNoEnabled && onNo != null)
		{
			yesNoEnabled = false;
			onNo();
		}
	}

	// OSK

	private string GetUIInputText()
	{
		// Shows the prompt while no name has been entered.
		return inputText.Length > 0 ? inputText : inputTextPrompt;
	}

	/// <summary>
	/// Live preview while typing: once the text is wider than its parent, right alignment keeps its
	/// newest characters in view.
	/// </summary>
	private void OnOSKDisplayText( string displayText )
	{
		UISystemText textObject = buttonInputText.GetUISystemText();
		textObject.Text = displayText;
		if ( textObject.RenderSize.width > textObject.Parent.FinalRect.width ) 
		{
			textObject.HorizontalAlignment = UIElement.HorizontalAlignmentType.Right;
		}
		else
		{
			textObject.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left;
		}
	}

	/// <summary>
	/// Stores the finished text as the name; an empty result brings the prompt back.
	/// </summary>
	private void OnOSKFinalise( string finalText )
	{
		inputText = finalText;
		UISystemText textObject = buttonInputText.GetUISystemText();
		textObject.Text = GetUIInputText();
		textObject.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left;
		textObject.FontColour = textColourDefault;
	}

	/// <summary>
	/// Leaves inputText unchanged and redraws the last accepted name, or the prompt.
	/// </summary>
	private void OnOSKReject( string finalText )
	{
		UISystemText textObject = buttonInputText.GetUISystemText();
		textObject.Text = GetUIInputText();
		textObject.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left;
		textObject.FontColour = textColourDefault;
	}

	/// <summary>
	/// Supplies values for tokens that TextManager replaces when messages are tokenised, so
	/// tutorial texts can show live game data.
	/// </summary>
	private void RegisterTextTokenDelegates()
	{
		TextManager.RegisterTokenDelegate( "<HOMESTATE>"  , (token,key) => 
		     {
			    // A negative index means no home state is set, and the token becomes empty.
			    int index = PlayerMapManager.GetHomeStateIndex();
			    return (index >= 0) ? MapPlotData.GetLocalisedName(index) : string.Empty ;
		     }
		);
		TextManager.RegisterTokenDelegate( "<GUNTYPE>"    , (token,key) => WeaponManager.GetBestGunType()  );
		TextManager.RegisterTokenDelegate( "<PARTTYPE>"   , (token,key) => WeaponManager.GetBestPartType() );
		TextManager.RegisterTokenDelegate( "<OPENMINUTES>", (token,key) => 
		     {
				// Minutes until the daily login opens, measured against server time and rounded
				// up: 2.1 minutes shows as 3, and a time already reached or past shows 0.
				double dif = (MonoSingletonAuto<DailyLoginManager>.Instance.GetOpenTime() - MonoSingletonAuto<ProfileManager>.Instance.GetServerTime()).TotalMinutes;
				if (dif > 0.0d)
				{
				     return Mathf.CeilToInt((float)dif).ToString();
				}
				else
				{
					return "0";
				}
		     }
		);
	}

	/// <summary>
	/// Undoes the show, the modal flag and the back-button push of the InvokeDialog* methods, but
	/// keeps the button handlers and leaves gMode as it is.
	/// </summary>
	private void DismissDialogI()
	{
		MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(OnAndroidBackButton);
		ShowDialogWithoutFader( false );
		uiDialogRoot.Modal = false;
		isShowing = false;
	}

	/// <summary>
	/// Runs the mode timer. In waitMainMenu it does nothing until the main menu is current, then
	/// starts the delayed scroll-on and runs the mode action once. When a timer runs out,
	/// scrollOnDelay starts scrollOn, scrollOn and bubbleOn settle into onScreen, bubbleOff shows
	/// the current page and bubbles back on, and scrollOff hides the dialog and runs the close
	/// action.
	/// </summary>
	public void Update()
	{
		if (gMode == GMode.waitMainMenu)
		{
			// Falls through in the same frame, so the new 1 s timer already loses this frame's
			// delta.
			if (MenuController.GetMode() == MenuController.MenuModes.mainMenu)
			{
				SetGMode(GMode.scrollOnDelay);
				if (onModeAction != null)
				{
					onModeAction();
				}
			}
			else
			{
				return;
			}
		}

		if (gModeTimer > 0.0f)
		{
			// A 1 s timer at 60 frames per second ends after about 60 frames; any overshoot below
			// zero is dropped.
			gModeTimer -= Time.deltaTime;
			if (gModeTimer <= 0.0f)
			{
				gModeTimer = 0.0f;
				switch (gMode)
				{
				case GMode.scrollOnDelay:
					SetGMode(GMode.scrollOn);
					break;
				case GMode.scrollOff:
					DismissDialogI();
					// Set after DismissDialogI, so the callback runs with the mode already None
					// and can open another dialog at once.
					gMode = GMode.None;
					if (onScrollOff != null)
					{
						onScrollOff();
						onScrollOff = null;
					}
					// Returns so nothing more runs on the hidden dialog this frame.
					return;
				case GMode.scrollOn:
				case GMode.bubbleOn:
					gMode = GMode.onScreen;
					break;
				case GMode.bubbleOff:
					// The index was already moved on by OnClickDialog, so this shows the new page;
					// a page index past the end empties the text and leaves the timer stopped.
					if (dialogMsgIndex < dialogMsgs.Length)
					{
						uiTextBlockMessage.Text = dialogMsgs[dialogMsgIndex];
						Fabric.EventManager.Instance.PostEvent("Hud/G_SpeechBubble");
						// For a selection dialog the choice buttons appear together with its last
						// page.
						if (selectionDialog && dialogMsgIndex == dialogMsgs.Length - 1)
						{
							EnableSelection();
						}
						SetGMode(GMode.bubbleOn);
					}
					else
					{
						uiTextBlockMessage.Text = string.Empty;
						gModeTimer = 0;
					}
				break;
				}
			}
		}
	}

	/// <summary>
	/// Activates or deactivates the root and keeps isShowing in step with it.
	/// </summary>
	protected void ShowDialogWithoutFader( bool state )
	{
		if ( state )
		{
			uiDialogRoot.Activate( true );
			isShowing = true;
		}
		else
		{
			uiDialogRoot.Deactivate( true );
			isShowing = false;
		}
	}

	/// <summary>
	/// Static dismissal by object name that, unlike DismissDialogI alone, also removes the button
	/// handlers; the mode is left unchanged.
	/// </summary>
	public static void DismissDialog( string dlgName )
	{
		TutorialDialog dlg = FindDialogObject( dlgName );
		if ( dlg != null )
		{
			dlg.DismissDialogI();
			dlg.RemoveButtonHandlers();
		}
	}

	/// <summary>
	/// Resources.FindObjectsOfTypeAll includes inactive objects, so this finds the dialog even
	/// while hidden; it returns the first match by GameObject name, or null. Each static helper
	/// repeats this search.
	/// </summary>
	public static TutorialDialog FindDialogObject( string dlgName )
	{
		var objects = Resources.FindObjectsOfTypeAll( typeof(TutorialDialog) ) as TutorialDialog[];
		foreach ( TutorialDialog dlg in objects ) 
		{
			if ( dlg.gameObject.name == dlgName ) 
			{
				return dlg;
			}
		}
		return null;
	}

	// special tutorials

	public static bool DoSelectHomeState()
	{
		// Returns false when the map is already set up so the caller can skip the flow; otherwise
		// starts the name step and returns true.
		if (PlayerMapManager.GetMapIsSetup())
		{
			return false;
		}
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName;
		OpenTutorialDialogInput( "TUTORIALDIALOG_GetName", DoSelectHomeState_ChooseNameEnd );
		return true;
	}

	public static void DoSelectHomeState_ChooseNameEnd()
	{
		// Runs once a non-blank name is confirmed: a wait dialog is shown and the name is sent to
		// the server. bubbleOff keeps the page index, so after 0.3 s Update shows the same last
		// page again and bubbles it back on. On success the tutorial moves on to character choice
		// in the character menu; on error the server error handler takes over.
		UIHelper.ShowServerWaitDialog(-1);
		TutorialDialog r = FindDialogObject("UIRoot:TutorialDialog");
		r.SetGMode(GMode.bubbleOff);
		MonoSingletonAuto<ProfileManager>.Instance.RequestProfileRename(r.inputText, 
			delegate(bool errorOccurred)
			{
				if (!errorOccurred)
				{
					UIHelper.DismissServerWaitDialog();
					UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseCharacter;
					MenuMode_CharacterNew.SetupForCharacterSelect(true);
					MenuController.TransitionToMode(MenuController.MenuModes.character);
				}
				else
				{
					ServerErrorHandler.ProcessServerError();
				}
			});
	}

	public static void DoSelectHomeState_ChooseCharacter()
	{
		// The arrow is hidden while this dialog is up; DoSelectHomeState_ChooseCharacterEnd shows
		// it again.
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
		// scrollOn false reuses the visible dialog with the bubble animation rather than scrolling
		// it back on.
		OpenTutorialDialog("TUTORIALDIALOG_ChooseCharacter", DoSelectHomeState_ChooseCharacterEnd , false );
	}

	public static void DoSelectHomeState_ChooseCharacterEnd()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
	}

	public static void DoSelectHomeState_Page2()
	{
		UITutorialArrow.Remove();
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState;
		// nextMode form: after the last page the type is set to ChooseState again and the dialog
		// closes, with no callback.
		OpenTutorialDialog( "TUTORIALDIALOG_GetHomeState" , UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState , false );    
	}

	public static void DoSelectHomeState_SelectJobIntro()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_SelectJobIntro;
		// The intro text shows only the first time after Start cleared the flag; later calls go
		// straight to the job step.
		if (!doneHomeStateJobIntro)
		{
			OpenTutorialDialog("TUTORIALDIALOG_GetFirstJob", DoSelectHomeState_SelectJob, true);
			doneHomeStateJobIntro = true;
		}
		else
		{
			DoSelectHomeState_SelectJob();
		}
	}

	public static void DoSelectHomeState_SelectJob()
	{
		CloseTutorialDialog();
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SelectHomeState_SelectJob;
		// Re-enables the bottom strip so the player can pick a job.
		ModalBottomStripDialog.Enable();
	}

	public static void DoFirstCardShuffle_JobBoostersIntro()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.FirstCardShuffle_PickBoostersIntro;
		OpenTutorialDialog("TUTORIALDIALOG_ShuffleCards", DoFirstCardShuffle_JobBoosters);
	}

	public static void DoFirstCardShuffle_JobBoosters()
	{
		CloseTutorialDialog();
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.FirstCardShuffle_PickBoosters;
	}

	public static void DoAfterMission2()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.AfterMission2;
		if (!doneAfterMission2Intro)
		{
		OpenTutorialDialog("TUTORIALDIALOG_AfterMission2", DoAfterMission2_End, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
		doneAfterMission2Intro = true;
		}
		else
		{
			DoAfterMission2_End();
		}
	}

	public static void DoAfterMission2_End()
	{
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		CloseTutorialDialog();
	}

	public static void DoBuildMobBank()
	{
		// Already owning a mob bank clears the tutorial type, and no dialog is shown.
		if (PlayerMapManager.GetNumberOwned("blueprintMobBank") > 0)
		{
 				UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;
		}
		else
		{
			UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.BuildMobBank_Intro;
			OpenTutorialDialog("TUTORIALDIALOG_MobBank", DoBuildMobBank_Done);
			ModalBottomStripDialog.Disable();
			UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
		}
	}

	public static void DoBuildMobBank_Done()
	{
		CloseTutorialDialog();
		// A non-negative plot ID means a free plot exists, so the step moves to plot selection;
		// otherwise the arrow is shown again and the step moves to unlocking a state.
		if (PlayerMapManager.GetFreePlotID() >= 0)
		{
			UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot;
		}
		else
		{
			UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
			UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState;
		}
	}

	public static void DoBuildMobBank_End()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.BuildMobBank_End;
		// A next mode of None is not Undefined, so the last click sets the tutorial type to None
		// and closes the dialog; every overload call below that passes None ends the same way.
		OpenTutorialDialog("TUTORIALDIALOG_MobBankEnd", UITutorialArrowHelpers.TutorialType.None);
	}

	/// <summary>
	/// Static once-only intro flags, kept across dialog instances until Start clears them;
	/// doneCollectDayZero is public, and this class only ever clears it.
	/// </summary>
	static bool doneHomeStateJobIntro = false;
	static bool doneAfterMission2Intro = false;
	static bool doneUpgradeWeaponIntro = false;
	static bool doneCustomizeCharacterIntro = false;
	public static bool doneCollectDayZero = false;

	public static void DoUpgradeWeapon()
	{
		// Friendly IDs that count as the starting set of parts; owning any other part consumes the
		// event.
		string[] basicParts = { "AutomaticBarrelCommon1", "AutomaticFeedCommon1", "AutomaticBodyCommon1", "AutomaticAccessoryCommon1", "AutomaticSkinCommon1" };
		IEnumerable<int> metaWeaponParts = MonoSingletonAuto<MetaWeaponManager>.Instance.EnumeratePlayerMetaWeaponPartExternalIDs();
		foreach (int partExtID in metaWeaponParts)
		{
			var baseCard = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(partExtID) as WeaponCraftPartCardDefinition;
			// FindIndex returns -1 for a part not in the list, which consumes the event and ends
			// the step without showing any dialog.
			if (Array.FindIndex(basicParts, 0, x => x == baseCard.friendlyID) < 0)
			{
				// not just basic parts
				MonoSingletonAuto<TutorialEventManager>.Instance.Consume("upgradeWeapon");
				return;
			}
		}

		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_Intro;
		// As with the other intros, the text shows once; later calls skip to the weapon selection
		// step.
		if (!doneUpgradeWeaponIntro)
		{
			doneUpgradeWeaponIntro = true;
			OpenTutorialDialog("TUTORIALDIALOG_UpgradeWeapon", DoUpgradeWeapon_Done, true);
			UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
		}
		else
		{
			DoUpgradeWeapon_Done();
		}
	}

	public static void DoUpgradeWeapon_Done()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectWeapon;
	}

	public static void DoWeaponTutorial_NextJob()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_NextJob;
		OpenTutorialDialog("TUTORIALDIALOG_UpgradeWeaponEnd", DoUpgradeWeapon_NextJobDone, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
	}

	public static void DoUpgradeWeapon_NextJobDone()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseEdit;
	}

	public static void DoCustomizeCharacter()
	{
		// Checks every card listed in the current body card's data; one part outside the allowed
		// list consumes the event, otherwise the customise intro runs.
		bool hasUnallowedParts = false;
		MetaID bodyID = MonoSingletonAuto<ProfileManager>.Instance.GetBody();
		MetaCard bodyMetaCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(bodyID);
		var bodyInstCd = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(bodyMetaCard.externalID) as CharacterCardDefinition;
		foreach (string cardId in bodyMetaCard.Data)
		{
			MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(cardId);
			CardDefinition cd = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.externalID);
			if (!MetaConstsManager.metaConsts.customizeCharacterAllowedParts.Contains(cd.friendlyID))
			{
				hasUnallowedParts = true;
			}
		}

		if (hasUnallowedParts)
		{
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("customizeCharacter");
		}
		else
		{
			UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.CustomizeCharacter_Intro;
			// The intro shows once; later calls go straight to character selection.
			if (!doneCustomizeCharacterIntro)
			{
				OpenTutorialDialog("TUTORIALDIALOG_CustomizeCharacter", DoCustomizeCharacter_Done, true);
				UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
				doneCustomizeCharacterIntro = true;
			}
			else
			{
				DoCustomizeCharacter_Done();
			}
		}
	}

	public static void DoCustomizeCharacter_Done()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.CustomizeCharacter_SelectCharacter;
	}

	public static void DoCustomizeCharacter_NextJob()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.CustomizeCharacter_NextJob;
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
		OpenTutorialDialog("TUTORIALDIALOG_CustomizeCharacterEnd", DoCustomizeCharacterNextJob_Done , true);
	}

	public static void DoCustomizeCharacterNextJob_Done()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.CustomizeCharacter_SelectCloseEdit;
	}

	public static void DoSpecialMission()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SpecialMission_Intro;
		OpenTutorialDialog("TUTORIALDIALOG_SpecialMission", DoSpecialMission_Done, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
	}

	public static void DoSpecialMission_Done()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.SpecialMission_SelectJob;
		// The event is consumed only after the dialog is closed, not when it opens.
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("specialMissionsUnlocked");
	}

	public static bool DoBuildCartelMansion()
	{
		// Owning the mansion blueprint goes straight to the built step and returns its result.
		if (PlayerMapManager.GetNumberOwned("blueprintCartelMansion") > 0)
		{
			return DoCartelMansionBuilt();
		}
		else
		{
			UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.BuildCartelMansion_Intro;
			OpenTutorialDialog("TUTORIALDIALOG_BuildCartelMansion", DoBuildCartelMansion_Done);
			UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
			return true;
		}
	}

	public static void DoBuildCartelMansion_Done()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;
	}

	public static bool DoCartelMansionBuilt()
	{
		// A valid cartel UID consumes the event and returns false without a dialog; otherwise the
		// join intro shows and true is returned.
		if (MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid())
		{
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("buildCartelMansion");
			return false;
		}
		else
		{
			UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.CartelMansionBuilt_Intro;
			OpenTutorialDialog("TUTORIALDIALOG_CartelMansionBuilt", DoCartelMansionBuilt_Done);
			UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
			return true;
		}
	}

	public static void DoCartelMansionBuilt_Done()
	{
		CloseTutorialDialog();
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.cartelUtils);
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.CartelMansionBuilt_Join;
		// Consumed after switching to the cartel screen, so the event ends whether or not the
		// player joins.
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("buildCartelMansion");
	}

	public static void DoSpecialPackPurchased()
	{
		// Leaves the tutorial type untouched while showing; the last click sets it to None.
		OpenTutorialDialog("TUTORIALDIALOG_SpecialPurchase", UITutorialArrowHelpers.TutorialType.None, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
	}

	public static void DoUseAttributes()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UseAttributes_Intro;
		OpenTutorialDialog("TUTORIALDIALOG_UseAttributes", DoUseAttributes_Done, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
	}

	public static void DoUseAttributes_Done()
	{
		CloseTutorialDialog();
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UseAttributes_Armour;
	}

	public static void DoUseAttributes_Armour()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UseAttributes_Remainder;
		OpenTutorialDialog("TUTORIALDIALOG_UseAttributesDone", DoUseAttributes_RemainderDone, true);
		// Removes the arrow entirely instead of hiding it, since this is the last attribute step.
		UITutorialArrow.Remove();
	}

	public static void DoUseAttributes_RemainderDone()
	{
		CloseTutorialDialog();
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("useAttributes");
	}

	public static void DoFirstDeath()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.FirstDeath_Intro;
		OpenTutorialDialog("TUTORIALDIALOG_FirstDeath", DoFirstDeath_Done, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
	}

	public static void DoFirstDeath_Done()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.FirstDeath_Health;
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		CloseTutorialDialog();
	}

	public static void DoFirstDeath_RestoreIntro()
	{
		UITutorialArrow.Remove();
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.FirstDeath_HealthIntro;
		OpenTutorialDialog("TUTORIALDIALOG_FirstDeathRestore", DoFirstDeath_RestoreDone, true);
	}

	public static void DoFirstDeath_RestoreDone()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;
		CloseTutorialDialog();
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstDeath");
	}

	public static bool DoAlternateCharacter()
	{
		string characterCardFriendlyID = MonoSingletonAuto<CardDefinitionManager>.Instance.InternalIDToFriendlyID(MonoSingletonAuto<ProfileManager>.Instance.GetProfile().BodyInternalID);
		var at = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("alternateCharacter");
		// The event's first data entry is compared with the friendly ID of the current body; a
		// match consumes the event and returns false with no dialog, while a missing event or
		// empty data shows the intro.
		if (at != null && at.data.Length > 0 && at.data[0] == characterCardFriendlyID)
		{
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("alternateCharacter");
			return false;
		}

		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.AlternateCharacter_Intro;
		OpenTutorialDialog("TUTORIALDIALOG_AlternateCharacter", DoAlternateCharacterIntro_Done, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
		return true;
	}

	public static void DoAlternateCharacterIntro_Done()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.AlternateCharacter_Swap;
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		CloseTutorialDialog();
	}

	public static void DoAlternateCharacterEnd()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;
		// Clears the type first, shows a closing text and consumes the event while that text is
		// still on screen.
		OpenTutorialDialog("TUTORIALDIALOG_AlternateCharacterDone", UITutorialArrowHelpers.TutorialType.None, true);
		UITutorialArrow.Remove();
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("alternateCharacter");
	}

	public static void DoTribute()
	{
		OpenTutorialDialog("TUTORIALDIALOG_FirstTribute", UITutorialArrowHelpers.TutorialType.None, true);
		UITutorialArrow.Remove();
		// The event is consumed when the dialog opens, not when it is dismissed.
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstTribute");
	}

	public static bool DoFirstJigsaw()
	{
		// More than 5 automatic pieces picks the first text; otherwise a rifle count that is
		// neither 0 nor 5, or any shotgun or pistol pieces, picks the new-weapon text. With 5
		// automatic and 5 rifle pieces and nothing else, no dialog shows and false is returned
		// without consuming the event.
		if (MonoSingletonAuto<ProfileManager>.Instance.AutomaticJigsawPieces() > 5)
		{
			OpenTutorialDialog("TUTORIALDIALOG_FirstJigsaw", UITutorialArrowHelpers.TutorialType.None, true);
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstJigsaw");
			return true;
		}
		else if ((MonoSingletonAuto<ProfileManager>.Instance.RifleJigsawPieces() > 0 && MonoSingletonAuto<ProfileManager>.Instance.RifleJigsawPieces() != 5)
			|| MonoSingletonAuto<ProfileManager>.Instance.ShotgunJigsawPieces() > 0 || MonoSingletonAuto<ProfileManager>.Instance.PistolJigsawPieces() > 0)
		{
			OpenTutorialDialog("TUTORIALDIALOG_FirstJigsawNewWeapon", UITutorialArrowHelpers.TutorialType.None, true);
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstJigsaw");
			return true;
		}
		return false;
	}

	public static void DoDeathExpiringSoon()
	{
		// No and back both just close the dialog.
		OpenTutorialSelectionDialog("TUTORIALDIALOG_DeathExpiringSoon", DoDeathExpiringSoonYes, DoDeathExpiringSoonNo, DoDeathExpiringSoonNo);
	}

	public static void DoDeathExpiringSoonYes()
	{
		// Starts the scroll-off and, in the same call, toggles the health dialog: it is dismissed
		// if already active, otherwise opened only when a camera from the current menu scene can
		// be set on it.
		CloseTutorialDialog();
		{
			ModalHealthDialog s = ModalHealthDialog.FindDialogObject("UI");
			if (s != null)
			{
				if (s.gameObject.activeInHierarchy)
				{
					ModalHealthDialog.DismissDialog("UI");
				}
				else if (s.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					s.InvokeDialog();
				}
			}
		}
	}

	public static void DoDeathExpiringSoonNo()
	{
		CloseTutorialDialog();
	}

	public static void DoDeathAgainstCrew()
	{
		OpenTutorialSelectionDialog("TUTORIALDIALOG_CrewDeath", DoDeathCrewYes, DoDeathCrewNo, DoDeathCrewNo);
	}

	public static void DoDeathCrewYes()
	{
		// Passes the follow-up as the close action so the menu change waits until the scroll-off
		// has finished.
		CloseTutorialDialog(DoDeathCrewYesClosed);
	}

	public static void DoDeathCrewYesClosed()
	{
		// The bonus type is stored before the weapon screen opens; the swat, boss and armour
		// prompts follow the same pattern with their own strings.
		MonoSingletonAuto<WeaponManager>.Instance.selectBestBonusType = "crew";
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.weapon);
	}

	public static void DoDeathCrewNo()
	{
		CloseTutorialDialog();
	}

	public static void DoDeathAgainstSwat()
	{
		OpenTutorialSelectionDialog("TUTORIALDIALOG_SwatDeath", DoDeathSwatYes, DoDeathSwatNo, DoDeathSwatNo);
	}

	public static void DoDeathSwatYes()
	{
		CloseTutorialDialog(DoDeathSwatYesClosed);
	}

	public static void DoDeathSwatYesClosed()
	{
		MonoSingletonAuto<WeaponManager>.Instance.selectBestBonusType = "swat";
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.weapon);
	}

	public static void DoDeathSwatNo()
	{
		CloseTutorialDialog();
	}

	public static void DoDeathAgainstBoss()
	{
		OpenTutorialSelectionDialog("TUTORIALDIALOG_BossDeath", DoDeathBossYes, DoDeathBossNo, DoDeathBossNo);
	}

	public static void DoDeathBossYes()
	{
		CloseTutorialDialog(DoDeathBossYesClosed);
	}

	public static void DoDeathBossYesClosed()
	{
		MonoSingletonAuto<WeaponManager>.Instance.selectBestBonusType = "boss";
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.weapon);
	}

	public static void DoDeathBossNo()
	{
		CloseTutorialDialog();
	}

	public static void DoDeathAgainstArmour()
	{
		OpenTutorialSelectionDialog("TUTORIALDIALOG_ArmourDeath", DoDeathArmourYes, DoDeathArmourNo, DoDeathArmourNo);
	}

	public static void DoDeathArmourYes()
	{
		CloseTutorialDialog(DoDeathArmourYesClosed);
	}

	public static void DoDeathArmourYesClosed()
	{
		MonoSingletonAuto<WeaponManager>.Instance.selectBestBonusType = "armour";
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.weapon);
	}

	public static void DoDeathArmourNo()
	{
		CloseTutorialDialog();
	}

	public static void DoDeathAgainstGacha()
	{
		OpenTutorialSelectionDialog("TUTORIALDIALOG_BoosterCards", DoDeathGachaYes, DoDeathGachaNo, DoDeathGachaNo);
	}

	public static void DoDeathGachaYes()
	{
		CloseTutorialDialog(DoDeathGachaYesClosed);
	}

	public static void DoDeathGachaYesClosed()
	{
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.gacha);
	}

	public static void DoDeathGachaNo()
	{
		CloseTutorialDialog();
	}

	public static void DoBuyWeaponPart()
	{
		OpenTutorialDialog("TUTORIALDIALOG_BuyWeaponPart", UITutorialArrowHelpers.TutorialType.None, true);
	}

	public static void DoNewClothes()
	{
		OpenTutorialSelectionDialog("TUTORIALDIALOG_NewClothes", DoNewClothesYes, DoNewClothesNo, DoNewClothesNo);
	}

	public static void DoNewClothesNo()
	{
		CloseTutorialDialog();
	}

	public static void DoNewClothesYes()
	{
		CloseTutorialDialog(DoNewClothesYesClosed);
	}

	public static void DoNewClothesYesClosed()
	{
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.character);
	}

	public static void DoCompletedJobs()
	{
		// Waits 2 s before scrolling on instead of the usual 1 s.
		OpenTutorialDialog("TUTORIALDIALOG_CompletedJobs", DoCompletedJobsDone, true, 2.0f);
	}

	public static void DoCompletedJobsDone()
	{
		CloseTutorialDialog();
	}

	public static void DoAffordableWeapon()
	{
		OpenTutorialSelectionDialog("TUTORIALDIALOG_NewWeaponPart", DoAffordableWeaponYes, DoAffordableWeaponNo, DoAffordableWeaponNo);
	}

	public static void DoAffordableWeaponYes()
	{
		CloseTutorialDialog(DoAffordableWeaponYesClosed);
	}

	public static void DoAffordableWeaponYesClosed()
	{
		MenuController.ResetModeStack();
		MenuController.TransitionToMode(MenuController.MenuModes.weapon);
	}

	public static void DoAffordableWeaponNo()
	{
		// Declining clears the stored best weapon part before closing.
		WeaponManager.ClearBestWeaponPart();
		CloseTutorialDialog();
	}

	public static void DoNewWeaponRifle()
	{
		OpenTutorialDialog("TUTORIALDIALOG_WeaponRarity", UITutorialArrowHelpers.TutorialType.None, true);
		// Also flags the weapons icon as having new content.
		NotifyIcon_Weapons.SetHasNewContent(true);
	}

	public static void DoNewWeaponRarity()
	{
		OpenTutorialDialog("TUTORIALDIALOG_WeaponRarity2", UITutorialArrowHelpers.TutorialType.None, true);
		NotifyIcon_Weapons.SetHasNewContent(true);
	}

	public static void DoPendingChat()
	{
		OpenTutorialDialog("TUTORIALDIALOG_Inbox", DoPendingChatEnd, true);
	}

	public static void DoPendingChatEnd()
	{
		CloseTutorialDialog();
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstChatNotification");
		// After closing, the arrow points right of the chat button when the top strip provides
		// one; otherwise no arrow is shown.
		var msgButton = ModalTopStripDialog.GetChatButton();
		if (msgButton != null)
		{
			UITutorialArrow.Track(msgButton, UITutorialArrow.Position.Right, UITutorialArrow.ZTrack.Relative, 10);
			UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
		}
	}

	public static void DoFirstVIPVisit()
	{
		OpenTutorialDialog("TUTORIALDIALOG_VIPScreen_Intro", DoFirstVIPVisit_End, true);
		// The event is consumed as soon as the dialog opens.
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstVIPvisit");
	}

	public static void DoFirstVIPVisit_End()
	{
		CloseTutorialDialog();
	}

	public static void DoVIPShuffle()
	{
		// Shows only when freeShuffle is 0; otherwise nothing happens and the event stays
		// unconsumed.
		if (MonoSingletonAuto<MetaVIPManager>.Instance.GetVIPInfo().freeShuffle == 0)
		{
			OpenTutorialDialog("TUTORIALDIALOG_VipShuffle_Intro", DoVIPShuffle_Closing, true);
		}
	}

	public static void DoVIPShuffle_Closing()
	{
		// The VIP dialog opens only after the scroll-off finishes, and the event is consumed then.
		CloseTutorialDialog(DoVIPShuffle_ShowVIP);
	}

	public static void DoVIPShuffle_ShowVIP()
	{
		ModalVIPDialog.Invoke(false);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("vipShuffle");
	}

	public static void DoPVPMexico_Intro()
	{
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.PVPMexico_Intro;
		OpenTutorialDialog("TUTORIALDIALOG_PVPMexico_Intro", DoPVPMexico, true);
		UITutorialArrow.visibility = UIElement.VisibilityType.Hidden;
	}

	public static void DoPVPMexico()
	{
		CloseTutorialDialog();
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.PVPMexico_Safehouse;
		UITutorialArrow.visibility = UIElement.VisibilityType.Visible;
	}

	public static void DoPVPMexico_Safehouse()
	{
		// Removes the arrow because the safehouse text ends the sequence with no further pointer.
		UITutorialArrow.Remove();
		OpenTutorialDialog("TUTORIALDIALOG_PVPMexico_Safehouse", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("pvpMexicoUnlocked");
	}

	public static void PVPUpgradeDefences()
	{
		OpenTutorialDialog("TUTORIALDIALOG_PVPUpgradeDefences", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("pvpUpgradeDefenses");
	}

	public static void PVPAssignDefenders()
	{
		OpenTutorialDialog("TUTORIALDIALOG_PVPAssignDefences", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("pvpAssignDefenders");
	}

	public static void PVPTestDefences()
	{
		OpenTutorialDialog("TUTORIALDIALOG_PVPTestDefences", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("pvpTestDefenders");
	}

	public static void PVPProtect()
	{
		OpenTutorialDialog("TUTORIALDIALOG_PVPProtect", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("pvpProtect");
	}

	public static void PVPUpgradeSafehouse()
	{
		OpenTutorialDialog("TUTORIALDIALOG_PVPUpgradeSafehouse", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("pvpUpgradeSafehouse");
	}

	/// <summary>
	/// Lets the max-cash tip show only once until ResetMaxCashTutorial clears it; Start does not
	/// touch it.
	/// </summary>
	private static bool shownMaxCashTutorial = false;
	public static void DoFirstMaxCash()
	{
		// Players above the level set in the meta constants never see the tip.
		if (PlayerPromotionData.GetLevel() > MetaConstsManager.metaConsts.playerLevelToSilenceG)
		{
			return;
		}

		// Shown only on the main menu while no tutorial dialog is in any mode, no offer is being
		// presented and the tutorial type is None.
		if (MenuController.GetMode() == MenuController.MenuModes.mainMenu
			&& !shownMaxCashTutorial && !IsActiveCheap() && !MonoSingletonAuto<OfferManager>.Instance.presentingOffer)
		{
			if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.None)
			{
				shownMaxCashTutorial = true;
				OpenTutorialDialog("TUTORIALDIALOG_FirstMaxCash", DoFirstMaxCashEnd, true);
				// The arrow points left of the cash button; DoFirstMaxCashEnd removes it when the
				// dialog closes.
				UITutorialArrow.Track(ModalTopStripDialog.GetCashButton(), UITutorialArrow.Position.Left, UITutorialArrow.ZTrack.Relative, 10);
			}
		}
	}

	public static void DoFirstMaxCashEnd()
	{
		UITutorialArrow.Remove();
		CloseTutorialDialog();
	}

	public static void ResetMaxCashTutorial()
	{
		shownMaxCashTutorial = false;
	}

	public static void DoFirstExtortion()
	{
		OpenTutorialDialog("TUTORIALDIALOG_FirstExtortionIntro", UITutorialArrowHelpers.TutorialType.None, true);
	}

	public static void DoFirstExtortionContinue()
	{
		OpenTutorialDialog("TUTORIALDIALOG_FirstExtortionContinue", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstExtortion");
	}

	public static void DoFirstExtortionBust()
	{
		OpenTutorialDialog("TUTORIALDIALOG_FirstExtortionBust", UITutorialArrowHelpers.TutorialType.None, true);
		MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstExtortionBust");
	}

	public static void DoFirstJobNotAvailableYet()
	{
		// Only an active event opens the dialog, and it is consumed at the same time.
		if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstJobNotAvailableYet"))
		{
			OpenTutorialDialog("TUTORIALDIALOG_JobNotAvailableYet", UITutorialArrowHelpers.TutorialType.None, true);
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("firstJobNotAvailableYet");
		}
	}

	public static void DoDailyLogin()
	{
		OpenTutorialDialog("TUTORIALDIALOG_DailyLogin", DoDailyLogin_End, true);
		// The type is set after the open call; DoDailyLogin_End only closes the dialog and leaves
		// it as DailyLogin_Intro.
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.DailyLogin_Intro;
	}

	public static void DoDailyLogin_End()
	{
		CloseTutorialDialog();
	}

	public static void DoDailyLoginClosed()
	{
		OpenTutorialDialog("TUTORIALDIALOG_DailyLoginClosed", UITutorialArrowHelpers.TutorialType.None, true);
	}

	public static void DoDayZeroReward()
	{
		OpenTutorialDialog("TUTORIALDIALOG_DayZeroReward", DoCloseDayZero, true);
	}

	public static void DoCloseDayZero()
	{
		// Collecting waits for the scroll-off to finish through the close action.
		TutorialDialog.CloseTutorialDialog(DoCollectDayZero);
	}

	public static void DoCollectDayZero()
	{
		// When the main-menu logic mode is not returned, nothing is collected.
		MenuMode_MainMenu menuMode = MonoSingleton<MenuController>.Instance.RawLogicMode<MenuMode_MainMenu>();
		if (menuMode != null)
		{
			menuMode.CollectDayZeroReward();
		}
	}
}
