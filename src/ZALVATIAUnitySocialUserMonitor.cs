using UnityEngine;
using System;


public sealed class ZALVATIAUnitySocialUserMonitor : MonoBehaviour
{
	// Types.

	enum CheckStage
	{
		CheckForUserChange,
		WaitProfilePermutationResult,
		WaitingToRestartApp
	}

	// Attributes.

	ZALVATIA.EventSet.EventDelegate	onBeginBootDel;

	CheckStage	checkStage;
	string	pendingUserID = string.Empty;
	string	workingUserID = string.Empty;
	bool	gotServerResult;
	bool	gotNewUserWhileLoggingIn;
	int		issuedQueryID;
	int		currentQueryID;

	// Implementation.

	void Start()
	{
		ResetStates();
		ResetPendingUserID();

		AddListeners ();
	}

	void OnDestroy()
	{
		RemoveListeners();
	}

	void Update()
	{
		if(!IsStateStillValid())
		{
			ResetStates();
		}

		switch(checkStage)
		{
			case CheckStage.CheckForUserChange:
			{
				if(HasValidPendingUserID()
				&& CanQueryProfilePermutation())
				{
					RequestQueryProfilePermutation();
					SetNextStage(CheckStage.WaitProfilePermutationResult);
				}
				break;
			}
			case CheckStage.WaitProfilePermutationResult:
			{
				if(HasResultArrived()
				&& CanProcessProfilePermutationResult())
				{
					bool consumesScreen = ResolveProfilePermutationResult();
					if(consumesScreen)
					{
						// Restart the game, since it's a valid change of profile.
						SetNextStage(CheckStage.WaitingToRestartApp);
					}
					else
					{
						// Do not reset the states - check if there's another pending change.
						SetNextStage(CheckStage.CheckForUserChange);
					}
				}
				break;
			}
		}
	}

	bool IsStateStillValid()
	{
		if(checkStage == CheckStage.WaitProfilePermutationResult)
		{
			if(issuedQueryID != currentQueryID)
			{
				return false;
			}

			if(!string.IsNullOrEmpty(pendingUserID))
			{
				return false;
			}
		}

		return true;
	}

	void ResetStates()
	{
		workingUserID = string.Empty;
		
		currentQueryID++;
		gotServerResult = false;
		gotNewUserWhileLoggingIn = false;

		checkStage = CheckStage.CheckForUserChange;
	}

	void ResetPendingUserID()
	{
		pendingUserID = string.Empty;
	}
		
	void SetNextStage(CheckStage newStage)
	{
		if(newStage == CheckStage.CheckForUserChange)
		{
			ResetStates();
		}

		checkStage = newStage;
	}

	bool HasValidPendingUserID()
	{
		return !string.IsNullOrEmpty(pendingUserID);
	}

	bool CanQueryProfilePermutation()
	{
		// Basic sanity checks.
		if(MenuController.Instance == null)
		{
			return false;
		}

		// Other processes are restarting the app.
		if(GameFlowController.ForceRestart
		|| GameFlowController.NotifyRestart)
		{
			return false;
		}

		// The tutorial is running - not important to alert the user though.
		if(TutorialDialog.IsActiveCheap()
		|| UIRoot.IsModalActive())
		{
			return false;
		}

		// Check the current mode.
		if(!IsValidMenuMode())
		{
			return false;
		}

		// Check if we are safe to request.
		if(!ProfileManager.ValidInstance()
		|| !ProfileManager.Instance.SafeToRequest())
		{
			return false;
		}

		// Check state of social system.
		if(!ZALVATIAUnitySocialHelper.ValidInstance(false)
		|| ZALVATIAUnitySocialHelper.Instance.IsSigningIn())
		{
			return false;
		}

		// We are loggin in - may as well wait until we don't catch a profile permutation 4 or 5.
		if(ProfileManager.Instance.IsLoginHandlerExecuting())
		{
			return false;
		}

		// We have an new user and we are in a login process - profile may not be stable.
		if(gotNewUserWhileLoggingIn
		&& ProfileManager.Instance.DoesProfilePermutationInferSocialAccount())
		{
			pendingUserID = string.Empty;
			return false;
		}

		return true;
	}

	bool IsValidMenuMode()
	{
		if(MenuController.Instance == null)
		{
			return false;
		}
			
		switch(MenuController.GetMode())
		{
			case MenuController.MenuModes.options:
			case MenuController.MenuModes.optionsGameSettings:
			case MenuController.MenuModes.optionsHelpAndSupport:
			case MenuController.MenuModes.profile:
			case MenuController.MenuModes.mainMenu:
			{
				return true;
			}
		}

		return false;
	}
		
	void RequestQueryProfilePermutation()
	{
		gotServerResult = false;
		issuedQueryID = currentQueryID;

		// We will check this result once the response arrives.
		workingUserID = pendingUserID;
		pendingUserID = string.Empty;

		// Ask the server for a profile permutation.
		string loginAuthProvider = ProfileManager.Instance.GetLoginHandlerAuthProvider();
		ProfileManager.Instance.RequestQueryGameCentre2(workingUserID, loginAuthProvider, OnQueryProfilePermutationArrived);
	}

	bool HasResultArrived()
	{
		return gotServerResult;
	}

	bool CanProcessProfilePermutationResult()
	{
		if(string.IsNullOrEmpty(workingUserID))
		{
			return false;
		}
			
		// Basic sanity checks.
		if(MenuController.Instance == null)
		{
			return false;
		}
			
		// Other processes are restarting the app.
		if(GameFlowController.ForceRestart
		|| GameFlowController.NotifyRestart)
		{
			return false;
		}
			
		// The tutorial is running - not important to alert the user though.
		if(TutorialDialog.IsActiveCheap()
		|| UIRoot.IsModalActive())
		{
			return false;
		}
			
		// Check the current mode.
		if(!IsValidMenuMode())
		{
			return false;
		}

		// Check if we are safe to request.
		if(!ProfileManager.ValidInstance())
		{
			return false;
		}

		return true;
	}

	bool ResolveProfilePermutationResult()
	{
		// Get the permutation.
		int profilePerm = ProfileManager.Instance.ProfilePermutation;
		Debug.Log("[ZALVATIAUnitySocialUserMonitor] Processing user change (" + workingUserID + ") profile permutation= " + profilePerm);

		// Determine if we want to restart.

		bool consumesScreen;
		switch(profilePerm)
		{
			// ID -> API -> Server ID: A -> A -> B
			case 4:
			{
				consumesScreen = true;

				// Mark as alerted and the plugin will want to restart the game to fix.
				ProfileManager.Instance.ProfileError4Notified = true;

				// Do not post submit before showing.
				ServerErrorHandler.ShowCustomPrompt(
					"SRVERR_TITLE_InGameProfileError4_Android",
					"SRVERR_BODY_InGameProfileError4_Android",
					"SRVERR_BTN_InGameProfileError4_Android");
				break;
			}
			// ID -> API -> Server ID: B -> A -> <None>
			case 5:
			{
				consumesScreen = true;

				// Do not post submit before showing.
				ServerErrorHandler.ShowCustomPrompt(
					"SRVERR_TITLE_InGameProfileError5_Android",
					"SRVERR_BODY_InGameProfileError5_Android",
					"SRVERR_BTN_InGameProfileError5_Android");
				break;
			}
			// ID -> API -> Server ID: <No ID Avail> -> <No API> -> <None>
			// We no longer differentiate based on G+ as we collect Device ID.
			case 7:
			{
				consumesScreen = true;

				// Mark as alerted and the plugin will want to restart the game to fix.
				ProfileManager.Instance.ProfileError7Notified = true;

				// Do not post submit before showing.
				ServerErrorHandler.ShowCustomPrompt(
					"SRVERR_TITLE_InGameProfileError7_Andoid",
					"SRVERR_BODY_InGameProfileError7_Android",
					"SRVERR_BTN_InGameProfileError7_Android");
				break;
			}
			default:
			{
				consumesScreen = false;
				break;
			}
		}

		return consumesScreen;
	}

	void AddListeners()
	{
		// For detection of user change.
		ZALVATIAUnitySocialHelper.Instance.AddUserChangedListener(OnAuthenticatedUserChanged);

		// For restarts.
		onBeginBootDel = delegate(MonoBehaviour obj, EventArgs args) { OnBeginBoot(); };
		EventManager.AddListener("OnBeginBootFlow", onBeginBootDel);
	}

	void RemoveListeners()
	{
		if(ZALVATIAUnitySocialHelper.ValidInstance(false))
		{
			ZALVATIAUnitySocialHelper.Instance.RemoveUserChangedListener(OnAuthenticatedUserChanged);
		}

		if(EventManager.ValidInstance() && onBeginBootDel != null)
		{
			EventManager.RemoveListener("OnBeginBootFlow", onBeginBootDel);
		}
	}

	void OnBeginBoot()
	{
		ResetStates();
		ResetPendingUserID();
	}

	void OnQueryProfilePermutationArrived(bool error)
	{
		if(error)
		{
			// Force clean.
			ResetStates();
			ResetPendingUserID();

			// Handle the error.
			ServerErrorHandler.ProcessServerError();
		}
		else
		{
			if(issuedQueryID == currentQueryID)
			{
				gotServerResult = true;
			}
		}
	}

	void OnAuthenticatedUserChanged(string authID)
	{
		// Android only works. Any other platform we wont get G+ events.
		if(Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		// No instance? Bail out.
		if(!ProfileManager.ValidInstance())
		{
			return;
		}
		// We are in the process of restart and just need to wait. Ignore this event.
		if(checkStage == CheckStage.WaitingToRestartApp)
		{
			return;
		}
		// If it's the current user then nullify it. We just loggingin in as this user, so the profile error is incorrect.
		if(!string.IsNullOrEmpty(authID) && workingUserID == authID)
		{
			authID = string.Empty;
		}

		// Store the pending value. Android events can rapidly fire. We want to go with whatever the last event is.
		pendingUserID = authID;

		// This is set to true by login logic if it processed pendingUserID at time of login.
		// If it's true that means this event is most likely false, since we are in the process of login and
		// the new account has not been processed yet.
		gotNewUserWhileLoggingIn = ProfileManager.Instance.IsLoginHandlerExecuting();
	}
}
