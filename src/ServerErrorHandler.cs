/*
 * Shows native dialogs for server and connectivity errors and decides what follows each one:
 * restart, retry, opening a URL or quitting. ProcessServerError reads the current error type from
 * ServerDataManager and routes it to a handler. Dialogs that end in quitting, or never end, run as
 * coroutines on other singletons. Every dialog goes through the MessageBox helpers, which signal
 * PauseManager on open and close. errorDialogActive blocks a second generic or profile dialog and
 * also tells PauseManager whether to resume the level afterwards.
 */
using UnityEngine;
using System;
using System.Collections;

public sealed class ServerErrorHandler 
{
    static bool errorDialogActive = false;

    static void Initialise()
    {
        TextManager.ValidateGameText("HeistMinimalTextJSON");
    }

    /// <summary>
    /// The default handler restarts the game when the dialog button is pressed.
    /// </summary>
    public static bool ProcessServerError()
    {
        return ServerErrorHandler.ProcessServerError(delegate(string id)
                                                        {
                                                            ServerErrorHandler.ForceRestart();
                                                        });
    }

    /// <summary>
    /// Returns true when a dialog or restart took over the error, and false when nothing was shown:
    /// a restart is already pending, the error is a timeout, or a generic or profile dialog is
    /// already open. Checks run in order, so UserCancel restarts at once without a dialog.
    /// </summary>
    public static bool ProcessServerError(System.Action<string> posHandler)
    {
        Initialise();

        if (GameFlowController.ForceRestart)
        {
            return false;
        }

        if (ServerDataManager.Instance.GetErrorType() == ServerDataManager.ServerErrorType.UserCancel)
        {
            ForceRestart();
            return true;
        }

        if (ServerDataManager.Instance.GetErrorType() == ServerDataManager.ServerErrorType.TimeOut)
        {
            return false;
        }

        if (ServerDataManager.Instance.GetErrorType() == ServerDataManager.ServerErrorType.DeviceUnsupported)
        {
            return HandleDeviceUnsupportedError();
        }

        if (ServerDataManager.Instance.GetErrorType() == ServerDataManager.ServerErrorType.ForcedUpdate)
        {
            return HandleForcedUpdateError();
        }

        if (ServerDataManager.Instance.GetErrorType() == ServerDataManager.ServerErrorType.ServerMaintenance)
        {
            return HandleServerMaintainanceError();
        }

        if (ServerDataManager.Instance.GetErrorType() == ServerDataManager.ServerErrorType.ProfileBlocked)
        {
            return HandleProfileBlockedError(posHandler);
        }

        return HandleGenericError(posHandler);
    }

    static bool HandleGenericError(System.Action<string> posHandler)
    {
        if (errorDialogActive)
        {
            return false;
        }

        // Set before the dialog opens so that OnDialogOpen lets PauseManager record a dialog
        // pause, which later resumes the level; it is cleared before the caller's handler runs.
        errorDialogActive = true;

        string errorSuffix = ServerDataManager.Instance.GetErrorType().ToString();
        // Text keys are built from the enum name, so an error type named Foo looks up
        // SRVERR_TITLE_Foo, SRVERR_BODY_Foo and SRVERR_BTN_Foo.
        string msgTitle = "SRVERR_TITLE_" + errorSuffix;
        string msgBody = "SRVERR_BODY_" + errorSuffix;
        string msgButton = "SRVERR_BTN_" + errorSuffix;

        string dlgTitle = "Network Error";
        string dlgBody = "Unable to connect with the server.\nPlease check your connection and try again.";
        string dlgButton = "Try Again";

        // Only the title key is checked; when it is present, the body and button are also taken
        // from text and the English defaults are dropped.
        if (TextManager.GetHasMessage(msgTitle)) //exists
        {
            dlgTitle = TextManager.Msg(msgTitle);
            dlgBody = TextManager.Msg(msgBody);
            dlgButton = TextManager.Msg(msgButton);
        }

        // The integer error value is appended, so a value of 5 ends the body with " [5]". Literal
        // backslash-n sequences from the text data then become line breaks.
        int code = (int)ServerDataManager.Instance.GetErrorType();
        dlgBody += " [" + code + "]";
        dlgBody = dlgBody.Replace("\\n", "\n");

        MessageBox1("serverError", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, 
			delegate(string id)
			{
                errorDialogActive = false;
				posHandler(id);
			});
        return true;
    }

    static bool HandleProfileBlockedError(System.Action<string> posHandler)
    {
        if (errorDialogActive)
        {
            return false;
        }

        errorDialogActive = true;

        string errorSuffix = ServerDataManager.Instance.GetErrorType().ToString();
        string msgTitle = "SRVERR_TITLE_" + errorSuffix;
        string msgBody = "SRVERR_BODY_" + errorSuffix;
        string msgButton = "SRVERR_BTN_" + errorSuffix;

        string dlgTitle = "Profile Blocked";
        string dlgBody = "This profile has been blocked.\n";
        string dlgButton = "OK";

        if (TextManager.GetHasMessage(msgTitle)) //exists
        {
            dlgTitle = TextManager.Msg(msgTitle);
            dlgBody = TextManager.Msg(msgBody);
            dlgButton = TextManager.Msg(msgButton);
        }

        // The error string is split on ':' and the second part is shown as the ID, so "x:42" adds
        // the line "ID : 42".
        string[] split = ServerDataManager.Instance.GetErrorString().Split(':');
        dlgBody += "\nID : "+split[1];
        dlgBody = dlgBody.Replace("\\n", "\n");

        MessageBox1("serverError", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, 
        delegate(string id)
        {
            errorDialogActive = false;
            posHandler(id);
        });

        return true;
    }

    /// <summary>
    /// Runs on SceneManager because this class cannot start coroutines itself; it returns true at
    /// once while the dialog stays up.
    /// </summary>
    static bool HandleDeviceUnsupportedError()
    {
        SceneManager.Instance.StartCoroutine(ShowIncompatibleDeviceError());
        return true;
    }

    static IEnumerator ShowIncompatibleDeviceError()
    {
        // Cleared by the button handler; the loop polls it at each frame end and then quits the
        // application. The English strings are replaced by the text lookups below.
        bool dialogActive = true;
        string error = ServerDataManager.Instance.GetErrorString();
        string[] split = error.Split(':');
        string msgTitle = "Device Not Supported";
        string msgBody = "Sorry, All Guns Blazing is incompatible with this device";
        string msgButton = "Quit";
        msgTitle = TextManager.Msg("SRVERR_TITLE_DeviceUnsupported");
        msgBody = TextManager.Msg("SRVERR_BODY_DeviceUnsupported");
        msgButton = TextManager.Msg("SRVERR_BTN_DeviceUnsupported");
        MessageBox1("deviceUnsupported", msgTitle, msgBody, NativeDialog.IconType.Alert, msgButton, delegate(string id)
                    {
                        dialogActive = false;
                    });

        while (dialogActive)
        {
            yield return Core.WaitForEndOfFrame;
        }

        Application.Quit();
    }

    static bool HandleForcedUpdateError()
    {
        SceneManager.Instance.StartCoroutine(ShowClientVersionError());
        return true;
    }

    /// <summary>
    /// The button opens the update URL, but this coroutine loops forever, so it never quits or
    /// restarts the game on its own.
    /// </summary>
    static IEnumerator ShowClientVersionError()
    {
        string dlgTitle = TextManager.Msg("SRVERR_TITLE_ForcedUpdate");
        string dlgBody = TextManager.Msg("SRVERR_BODY_ForcedUpdate");
        string dlgButton = TextManager.Msg("SRVERR_BTN_ForcedUpdate");
        dlgBody = dlgBody.Replace("\\n", "\n");

        MessageBox1("appVersionMismatch", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, 
		delegate(string id)
		{
			string errorStr = ServerDataManager.Instance.GetErrorString();
			// Everything after the first ':' is the URL, so later colons are kept: "a:b:c" yields
			// "b:c".
			string url = errorStr.Substring(errorStr.IndexOf(':')+1);
			Debug.LogError("Update URL : "+url);
			Application.OpenURL(url);
		});

        while (true)
        {
            yield return Core.WaitForEndOfFrame;
        }
    }

    static bool HandleServerMaintainanceError()
    {
        SceneManager.Instance.StartCoroutine(ShowServerMaintainanceError());
        return true;
    }

    static IEnumerator ShowServerMaintainanceError()
    {
        string dlgTitle = TextManager.Msg("SRVERR_TITLE_ServerMaintainance");
        string dlgBody = TextManager.Msg("SRVERR_BODY_ServerMaintainance");
        string dlgButton = TextManager.Msg("SRVERR_BTN_ServerMaintainance");

        string errorStr = ServerDataManager.Instance.GetErrorString();
        string[] split = errorStr.Split(':');

        // With exactly two parts, the second is a server time, and its gap to the current server
        // time fills <TIME>. Whole hours are truncated and not split into days: a gap of 1 day 3h
        // 5m gives "27h 5m", and 45 minutes gives "45m".
        if (split.Length == 2)
        {
            DateTime upTime = (new ServerTime(split[1])).LocalTime();
            DateTime curTime = ProfileManager.Instance.GetServerTime();
            TimeSpan span = upTime - curTime;

            string remaining = string.Empty;
            if (span.TotalHours >= 1)
            {
                remaining = (int)span.TotalHours + "h " + span.Minutes + "m";
            }
            else
            {
                remaining = span.Minutes + "m";
            }


            dlgBody = dlgBody.Replace("<TIME>", remaining);
        }

        dlgBody = dlgBody.Replace("\\n", "\n");
        bool dlgActive = true;
        MessageBox1("serverMaintainance", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, 
        delegate(string id)
        {
            dlgActive = false;
        });

        // Waits for the button, then quits the application.
        while (dlgActive)
        {
            yield return Core.WaitForEndOfFrame;
        }

        Application.Quit();
    }

    /// <summary>
    /// Shows a one-button prompt built from three text keys; pressing the button forces a restart.
    /// errorDialogActive is not set, so PauseManager does not resume the level when the prompt
    /// closes.
    /// </summary>
    public static bool ShowCustomPrompt(string dlgTitleKey, string dlgBodyKey, string dlgButtonKey)
    {
        Initialise();

        string dlgTitle = TextManager.Msg(dlgTitleKey);
        string dlgBody = TextManager.Msg(dlgBodyKey);
        string dlgButton = TextManager.Msg(dlgButtonKey);
        MessageBox1("serverError", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, 
        delegate(string id)
        {
            ServerErrorHandler.ForceRestart();
        });

        return true;
    }

    /// <summary>
    /// Same as above, but runs the optional callback before forcing the restart.
    /// </summary>
    public static bool ShowCustomPrompt(string dlgTitleKey, string dlgBodyKey, string dlgButtonKey, System.Action del)
    {
        Initialise();

        string dlgTitle = TextManager.Msg(dlgTitleKey);
        string dlgBody = TextManager.Msg(dlgBodyKey);
        string dlgButton = TextManager.Msg(dlgButtonKey);
        MessageBox1("serverError", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, 
        delegate(string id)
        {
            if (del != null)
            {
                del();
            }
            ServerErrorHandler.ForceRestart();
        });
        
        return true;
    }

    public static void SilentRestart()
    {
        ForceRestart();
    }

    /// <summary>
    /// Exits menus and the level, stops Fabric audio with a 0.2 argument if its manager exists, and
    /// sets GameFlowController.ForceRestart. After that, ProcessServerError returns false for every
    /// error.
    /// </summary>
    static void ForceRestart()
    {
        MenuController.PanicExit();
        LevelController.PanicExit();
        if (Fabric.FabricManager.Instance != null)
        {
            Fabric.FabricManager.Instance.Stop(0.2f);
        }
        GameFlowController.ForceRestart = true;
    }

    static bool connectivityErrorOpen = false;

    /// <summary>
    /// Returns true when connectivity processing is disabled or the state is OK. Returns false
    /// while the error dialog is up or when a new one is started. The open check comes before the
    /// OK check, so callers see false until the handler coroutine finishes, even after the
    /// connection recovers.
    /// </summary>
    public static bool UpdateConnectivity()
    {
        if (!MetaConstsManager.metaConsts.processConnectivity)
        {
            return true;
        }

        ServerDataManager.MetaConnectivity connectivity = ServerDataManager.Instance.metaConnectivity;

        if (connectivityErrorOpen)
        {
            return false;
        }

        if (connectivity == ServerDataManager.MetaConnectivity.OK)
        {
            return true;
        }

        // Started on MissionManager, since this class cannot host coroutines.
        MissionManager.Instance.StartCoroutine(HandleConnectivityError(connectivity));
        
        return false;
    }

    public static bool ConnectivityErrorOpen()
    {
        return connectivityErrorOpen;
    }

    static IEnumerator HandleConnectivityError(ServerDataManager.MetaConnectivity connectivityState)
    {
        // Set before the first yield so that repeated UpdateConnectivity calls during the
        // six-frame delay below return false and do not start a second handler.
        connectivityErrorOpen = true;

        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;

        bool dlgOpen;

        while (connectivityState != ServerDataManager.MetaConnectivity.OK)
        {
            // Text keys use the state's enum name, so a state named Foo reads CNERR_TITLE_Foo.
            string suffix = EnumHelper.EnumName(typeof(ServerDataManager.MetaConnectivity), (int)connectivityState);

            string dlgTitle = TextManager.Msg("CNERR_TITLE_" + suffix);
            string dlgBody = TextManager.Msg("CNERR_BODY_" + suffix);
            string dlgButton = TextManager.Msg("CNERR_BTN_" + suffix);

            dlgOpen = true;
            MessageBox1("serverError", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButton, 
            delegate(string id)
            {
                ServerDataManager.Instance.RetryConnectivity();
                dlgOpen = false;
            });

            while (dlgOpen)
            {
                yield return null;
            }

            // The delay is converted to frames at 60 per second: 2.0 gives 120 frame ends, so the
            // real wait varies with frame rate. Afterwards the loop waits out any Retrying state
            // and re-reads the state; anything other than OK shows the dialog again.
            int retryDelayFrames = (int)(MetaConstsManager.metaConsts.retryConnectivityDelay * 60.0f);
            ActivityIndicatorView.StartActivityIndicator(0.5f, 0.5f);
            for (int i = 0; i < retryDelayFrames; i++)
            {
                yield return Core.WaitForEndOfFrame;
            }

            while (ServerDataManager.Instance.metaConnectivity == ServerDataManager.MetaConnectivity.Retrying)
            {
                yield return Core.WaitForEndOfFrame;
            }

            ActivityIndicatorView.StopActivityIndicator();
            
            connectivityState = ServerDataManager.Instance.metaConnectivity;
        }

        connectivityErrorOpen = false;
    }

    /// <summary>
    /// Clears profile cards and makes HandleRetryResponse the callback for network errors.
    /// </summary>
    public static void RegisterServerRetryHandler()
    {
        ProfileManager.Instance.ClearCards();
        ServerDataManager.Instance.RegisterNetworkErrorDel(HandleRetryResponse);
    }

    static void HandleRetryResponse (ServerDataManager.ServerErrorType errorType)
    {
        Initialise();

        string errorSuffix = EnumHelper.EnumName(typeof (ServerDataManager.ServerErrorType),(int)errorType);

        string msgTitle = "SRVERR_TITLE_Retry_"+errorSuffix;
        string msgBody = "SRVERR_BODY_Retry_"+errorSuffix;
        string msgButtonA = "SRVERR_BTNA_Retry_"+errorSuffix;
        string msgButtonB = "SRVERR_BTNB_Retry_"+errorSuffix;

        string dlgTitle = TextManager.Msg(msgTitle);
        string dlgBody = TextManager.Msg(msgBody);
        string dlgButtonA = TextManager.Msg(msgButtonA);
        string dlgButtonB = TextManager.Msg(msgButtonB);

        dlgBody = dlgBody.Replace("\\n", "\n");

        // Marks this as an error dialog so the level is resumed after it closes, and so the
        // generic and profile handlers stay silent meanwhile.
        errorDialogActive = true;

        // Button B is passed as the positive caption wired to the restart handler, and button A as
        // the negative caption wired to retry.
        MessageBox2("serverError", dlgTitle, dlgBody, NativeDialog.IconType.Alert, dlgButtonB, dlgButtonA, 
            delegate(string id) //Restart
            {
                Debug.LogError("Error : "+errorSuffix);
                Debug.LogError("Restart");

                if (!ServerDataManager.Instance.FailLastRequest())
                {
                    Debug.LogError("Request Queue Empty! - restart will fail");
                }

                // Both handlers clear errorDialogActive before MessageBox2 sends the close signal,
                // and that signal does not re-read it.
                GameFlowController.PendingRestart = true;
                errorDialogActive = false;

            }, delegate(string id) //Retry
            {
                Debug.LogError("Error : "+errorSuffix);
                Debug.LogError("Retry");
                ServerDataManager.Instance.RetryLastRequest();
                errorDialogActive = false;
            });
    }

    /// <summary>
    /// PauseManager reads this when a pause begins, to tell error-dialog pauses apart from OS
    /// pauses.
    /// </summary>
    public static bool DialogOpen()
    {
        return errorDialogActive;
    }

    /// <summary>
    /// Sends the open signal before showing the dialog, and wraps the handler so the close signal
    /// follows the caller's code; unused buttons get empty captions and null handlers.
    /// </summary>
    static void MessageBox1(string id, string title, string msg, NativeDialog.IconType icon, string posCaption, System.Action<string> posHandler)
    {
        System.Action<string> del = delegate(string str)
        {
            posHandler(str);
            OnDialogClose();
        };

        OnDialogOpen();
        NativeDialog.MessageBox3(id, title, msg, icon, posCaption, string.Empty, string.Empty, del, null, null);
    }

    static void MessageBox2(string id, string title, string msg, NativeDialog.IconType icon, string posCaption, string negCaption, System.Action<string> posHandler, System.Action<string> negHandler)
    {
        System.Action<string> posDel = delegate(string str)
        {
            posHandler(str);
            OnDialogClose();
        };
        System.Action<string> negDel = delegate(string str)
        {
        	negHandler(str);
        	OnDialogClose();
        };

        OnDialogOpen();
        NativeDialog.MessageBox3(id, title, msg, icon, posCaption, string.Empty, negCaption, posDel, null, negDel);
    }

    /// <summary>
    /// Three-button variant; each handler is wrapped in the same way.
    /// </summary>
    static void MessageBox3(string id, string title, string msg, NativeDialog.IconType icon, string posCaption, string ntlCaption, string negCaption, System.Action<string> posHandler, System.Action<string> ntlHandler, System.Action<string> negHandler)
    {
        System.Action<string> posDel = delegate(string str)
        {
        	posHandler(str);
        	OnDialogClose();
        };
        System.Action<string> ntlDel = delegate(string str)
        {
        	ntlHandler(str);
        	OnDialogClose();
        };
        System.Action<string> negDel = delegate(string str)
        {
        	negHandler(str);
        	OnDialogClose();
        };

        OnDialogOpen();
        NativeDialog.MessageBox3(id, title, msg, icon, posCaption, ntlCaption, negCaption, posDel, ntlDel, negDel);
    }

    static void OnDialogOpen()
    {
        // SendMessage calls PauseManager's private OnApplicationPause, so a dialog takes the same
        // path as an OS pause, and a playing level is paused in the next LateUpdate.
        PauseManager.Instance.SendMessage("OnApplicationPause", true);
    }

    static void OnDialogClose()
    {
        PauseManager.Instance.SendMessage("OnApplicationPause", false);
    }
}
