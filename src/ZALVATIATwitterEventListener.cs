/*
 * Reacts to the social plugin's callbacks for the invite flow. Initialisation marks the manager
 * ready, and login results clear its logging-in flag. Post results show a success or failure
 * dialog. Every outcome ends by dismissing the invite wait spinner, but only when the invite menu
 * left its dismiss flag set.
 */
using UnityEngine;
using Prime31;


public class ZALVATIATwitterEventListener : MonoBehaviour
{
	/// <summary>
	/// Acts only while the invite menu's flag is set, and clears it, so repeated callbacks dismiss
	/// the wait dialog at most once.
	/// </summary>
	private void DismissSpinner()
	{
		if (MenuMode_Invite.dismissInviteSpinnerOnTimeout)
		{
			UIHelper.DismissServerWaitDialog();
			MenuMode_Invite.dismissInviteSpinnerOnTimeout = false;
		}		
	}
	
	/// <summary>
	/// Handlers are added here and removed in OnDisable, so a disabled or destroyed listener stops
	/// receiving the plugin's static events.
	/// </summary>
	private void OnEnable()
	{
		TwitterManager.twitterInitializedEvent += twitterInitializedEvent;
		TwitterManager.loginSucceededEvent += loginSucceeded;
		TwitterManager.loginFailedEvent += loginFailed;
		TwitterManager.requestDidFinishEvent += requestDidFinishEvent;
		TwitterManager.requestDidFailEvent += requestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent += tweetSheetCompletedEvent;
    }
	
		
    private void OnDisable()
	{
		TwitterManager.twitterInitializedEvent -= twitterInitializedEvent;
		TwitterManager.loginSucceededEvent -= loginSucceeded;
		TwitterManager.loginFailedEvent -= loginFailed;
		TwitterManager.requestDidFinishEvent -= requestDidFinishEvent;
		TwitterManager.requestDidFailEvent -= requestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent -= tweetSheetCompletedEvent;
	}
		
	
	void twitterInitializedEvent()
	{
		Debug.Log( "twitterInitializedEvent" );
		ZALVATIATwitterManager.isInitialized = true;
    }
    
    
	void loginSucceeded(string username)
	{
        DismissSpinner();
		// Clearing isLoggingIn releases the wait loop in the manager's Login coroutine, which then
		// reads the plugin's real login state.
		ZALVATIATwitterManager.isLoggingIn = false;
	}

	
	
	void loginFailed(string error)
	{
        DismissSpinner();
		ZALVATIATwitterManager.isLoggingIn = false;
	}
	
		
	void requestDidFailEvent(string error)
	{
		ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		if(dialog != null)
		{
			// No dialog is shown if the camera cannot be set for the current menu scene, but the
			// spinner is still dismissed below.
			if(dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				dialog.SetActionHandler(null, true);
				dialog.SetCloseHandler(null, true);
				dialog.InvokeDialogForText(TextManager.Msg("INVITE_Send_Twitter_PostFailure_Title"),
					TextManager.Msg("INVITE_Send_Twitter_PostFailure_Desc"),
					TextManager.Msg("INVITE_Send_Twitter_PostFailure_ButtonText"));
			}
		}
		
		DismissSpinner();
	}
	
	
	/// <summary>
	/// A null result shows nothing and leaves the spinner up. Otherwise the spinner is dismissed
	/// before the success dialog opens, the reverse order of the failure path.
	/// </summary>
	void requestDidFinishEvent(object result)
	{
		if (result != null)
		{
			Utils.logObject(result);
			DismissSpinner();

			ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			if(dialog != null)
			{
				if(dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					dialog.SetActionHandler(null, true);
					dialog.SetCloseHandler(null, true);
					dialog.InvokeDialogForText(TextManager.Msg("INVITE_Send_Twitter_PostSuccess_Title"),
						TextManager.Msg("INVITE_Send_Twitter_PostSuccess_Desc"),
						TextManager.Msg("INVITE_Send_Twitter_PostSuccess_ButtonText"));
				}
			}
		}
	}
	
	
	void tweetSheetCompletedEvent(bool didSucceed)
	{
		DismissSpinner();
	}
	
}
