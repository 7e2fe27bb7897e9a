/*
 * Login flow used by WaitForInit's login step. LoginHandler.Login wraps a subclass's Execute
 * coroutine with the IsExecuting flag. Each subclass loads the saved profile ID and secret, sends
 * LogIn when the ID is valid or CreateProfile otherwise, and reports Success or Error through the
 * LoginDelegate, setting ReportFailed on the ProfileManager when the server reports an error.
 * Requests and dialogs share one gotResponse flag: each sender clears it, its callback sets it,
 * and Execute yields one frame at a time until it is true. LoginHandlerUnitySocial first signs
 * into the social platform, then resolves three server profile errors with dialogs before querying
 * the profile permutation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ProfileManager
{
	/// <summary>
	/// UI hook for login dialogs; an implementation must call the given delegate with the button
	/// index, 0 for the first button and 1 for the second, or the waiting login does not resume.
	/// </summary>
	public interface ILoginDialogHandler
	{
		void PresentMessageBox1( string dialogId, string title, string body, string btn1, LoginHandler.DialogButtonClicked del );
		void PresentMessageBox2( string dialogId, string title, string body, string btn1, string btn2, LoginHandler.DialogButtonClicked del );
	}

	public abstract class LoginHandler
	{
		/// <summary>
		/// As a nested class, the handler can set the ProfileManager's private IDs, permutation and
		/// logInStatus directly.
		/// </summary>
		protected ProfileManager prof;
		/// <summary>
		/// Set by request and dialog callbacks, and cleared by each sender before use so that one
		/// wait cannot be ended by the previous response.
		/// </summary>
		protected bool gotResponse;
		protected int lastDialogButtonClicked;
		protected string authProvider;

		bool isExecuting;
		
		public LoginHandler(ProfileManager prof, string authProviderID )
		{
			this.prof = prof;
			this.authProvider = authProviderID;
			this.gotResponse = false;
			this.lastDialogButtonClicked = 0;
		}

		public string AuthProvider { get { return authProvider; } }

		public bool IsExecuting { get { return isExecuting; } }
		
		public enum LoginResult
		{
			Success,
			Cancel,
			Error
		}
		
		public delegate void LoginDelegate(LoginResult result);
		
		public delegate void DialogButtonClicked(string dialogId, int btnIndex);
		
		/// <summary>
		/// IsExecuting is true while Execute runs; the inner enumerator is stepped here so the flag
		/// can be cleared after its last step.
		/// </summary>
		public IEnumerator Login(LoginDelegate del)
		{
			this.isExecuting = true;
			var e = Execute(del);
			while (e.MoveNext())
			{
				yield return e.Current;
			}
			this.isExecuting = false;
		}
		
		/// <summary>
		/// The base behaviour reports Success immediately, without contacting the server.
		/// </summary>
		protected virtual IEnumerator Execute(LoginDelegate del)
		{
			if ( del != null )
				del(LoginResult.Success);
			yield break;
		}
		
		/// <summary>
		/// Title, body and button are treated as text keys and translated only when the title key
		/// exists; otherwise all are shown as given. With no delegate, OnDialogButtonClicked
		/// records the answer in the shared fields, which are cleared before the dialog is shown.
		/// </summary>
		protected void ShowDialog1( string dialogId, string title, string body, string btn1, DialogButtonClicked del=null )
		{
			if ( TextManager.GetHasMessage(title) )
			{
				title = TextManager.Msg(title);
				body = TextManager.Msg(body);
				btn1 = TextManager.Msg(btn1);
			}
			
			if ( del == null )
				del = new DialogButtonClicked(OnDialogButtonClicked);
			
			this.gotResponse = false;
			this.lastDialogButtonClicked = 0;
			
			if ( this.prof.dialogHandler != null )
				this.prof.dialogHandler.PresentMessageBox1(dialogId,title,body,btn1,del);
			else
				ShowNativeDialog1(dialogId, title, body, btn1, del);
		}
		
		/// <summary>
		/// Two-button version of ShowDialog1, with the same translation and reset rules.
		/// </summary>
		protected void ShowDialog2( string dialogId, string title, string body, string btn1, string btn2, DialogButtonClicked del=null )
		{
			if ( TextManager.GetHasMessage(title) )
			{
				title = TextManager.Msg(title);
				body = TextManager.Msg(body);
				btn1 = TextManager.Msg(btn1);
				btn2 = TextManager.Msg(btn2);
			}
			
			if ( del == null )
				del = new DialogButtonClicked(OnDialogButtonClicked);
			
			this.gotResponse = false;
			this.lastDialogButtonClicked = 0;
			
			if ( this.prof.dialogHandler != null )
				this.prof.dialogHandler.PresentMessageBox2(dialogId,title,body,btn1,btn2,del);
			else
				ShowNativeDialog2(dialogId, title, body, btn1, btn2, del);
		}
		
		/// <summary>
		/// Default dialog callback: it stores the button index and releases any wait on
		/// gotResponse.
		/// </summary>
		protected void OnDialogButtonClicked(string dialogId, int btnIndex)
		{
			lastDialogButtonClicked = btnIndex;
			gotResponse = true;
		}
		
		/// <summary>
		/// Native one-button box; its single button reports index 0.
		/// </summary>
		void ShowNativeDialog1( string dialogId, string title, string body, string btn1, DialogButtonClicked del )
		{
			NativeDialog.MessageBox1( dialogId, title, body, NativeDialog.IconType.Alert, btn1,
			                         (id) => { if ( del != null ) del(id, 0); });
		}
		
		/// <summary>
		/// Native two-button box; the first button reports 0 and the second 1.
		/// </summary>
		void ShowNativeDialog2( string dialogId, string title, string body, string btn1, string btn2, DialogButtonClicked del )
		{
			NativeDialog.MessageBox2( dialogId, title, body, NativeDialog.IconType.Alert, btn1, btn2,
			                         (id) => { if ( del != null ) del(id, 0); },
			                         (id) => { if ( del != null ) del(id, 1); });
		}
	}

	/* A  BasicHandler.
	 * 
	 * This scheme is legacy, now for non-supported social account environments (i.e. Amazon or Apple builds), which
	 * will self-destruct at some point with profiles being resubmitted to server.  The profile backup DTO sent to the
	 * server contains the social account id (authAccountId).
	 * 
	 * If the client is unable to determine a supported social account, it must default to
	 * this handler where it will be unable to differentiate between a backup profile and a
	 * current one.  User must manually manage his existing profiles in this case.
	 */
	public sealed class LoginHandlerBasic : LoginHandler
	{
		public LoginHandlerBasic(ProfileManager prof) : base(prof, "A")
		{
		}
		
		/// <summary>
		/// Device-only login: it loads the saved ID and secret, logs in if the ID is valid or
		/// creates a profile otherwise, and waits for that reply. A server error afterwards sets
		/// ReportFailed and reports Error; otherwise it reports Success. Both requests send an
		/// empty game-centre ID.
		/// </summary>
		protected override IEnumerator Execute(LoginDelegate del)
		{
			// 0 is ProfilePermutationEnum.Unknown0; this handler does not query the server for the
			// permutation.
			prof.profilePermutation = 0;
			MonoSingletonAuto<ServerDataManager>.Instance.LoadUID(out prof.profileID, out prof.profileSecret);
			
			this.gotResponse = false;
			
			if ( prof.profileID.Valid() )
			{
				prof.RequestLogIn2(string.Empty, this.authProvider, delegate(bool err) {
					gotResponse = true;
				});
			}
			else
			{
				prof.RequestCreateProfile2 (string.Empty, this.authProvider, delegate (bool err) {
					gotResponse = true;
				});
			}
			while (!gotResponse)
			{
				yield return null;
			}
			// The request callbacks ignore their error argument, so success is judged here from
			// ServerDataManager's error type.
			if (MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() != ServerDataManager.ServerErrorType.None)
			{
				prof.logInStatus = LogInStatus.ReportFailed;
				if ( del != null )
					del(LoginResult.Error);
				yield break;
			}
			
			if ( del != null )
				del(LoginResult.Success);
		}
	}

	/* Handler using Unity Social API
	 */
	public sealed class LoginHandlerUnitySocial : LoginHandler
	{
		/// <summary>
		/// Text keys for the profile error dialogs, plus the auth provider sent to the server.
		/// </summary>
		public sealed class Params
		{
			public string authProvider;

			public string profError4Title;
			public string profError4Body;
			public string profError4Btn1;
			
			public string profError5Title;
			public string profError5Body;
			public string profError5Btn1;
			public string profError5Btn2;
			
			public string profError5AgainTitle;
			public string profError5AgainBody;
			public string profError5AgainBtn1;
			public string profError5AgainBtn2;
			
			public string profError5AdviseTitle;
			public string profError5AdviseBody;
			public string profError5AdviseBtn1;
			
			public string profError7Title;
			public string profError7Body;
			public string profError7Btn1;

			public Params(string authProvider,
			              
			              string profError4Title, string profError4Body, string profError4Btn1,
			              
			              string profError5Title, string profError5Body, string profError5Btn1, string profError5Btn2,
			              
			              string profError5AgainTitle, string profError5AgainBody, string profError5AgainBtn1, string profError5AgainBtn2,
			              
			              string profError5AdviseTitle, string profError5AdviseBody, string profError5AdviseBtn1,
			              
			              string profError7Title, string profError7Body, string profError7Btn1
			              )
			{
				this.authProvider = authProvider;
				this.profError4Title = profError4Title;
				this.profError4Body = profError4Body;
				this.profError4Btn1 = profError4Btn1;

				this.profError5Title = profError5Title;
				this.profError5Body = profError5Body;
				this.profError5Btn1 = profError5Btn1;
				this.profError5Btn2 = profError5Btn2;

				this.profError5AgainTitle = profError5AgainTitle;
				this.profError5AgainBody = profError5AgainBody;
				this.profError5AgainBtn1 = profError5AgainBtn1;
				this.profError5AgainBtn2 = profError5AgainBtn2;

				this.profError5AdviseTitle = profError5AdviseTitle;
				this.profError5AdviseBody = profError5AdviseBody;
				this.profError5AdviseBtn1 = profError5AdviseBtn1;

				this.profError7Title = profError7Title;
				this.profError7Body = profError7Body;
				this.profError7Btn1 = profError7Btn1;
			}
		}

		/// <summary>
		/// The parameters SetLoginHandler uses, with provider G; the strings are text keys, looked
		/// up through TextManager when a dialog is shown.
		/// </summary>
		public static readonly Params GoogleParams = new Params("G",

		        "SRVERR_TITLE_LoginProfileError4_Android", "SRVERR_BODY_LoginProfileError4_Android", "SRVERR_BTN_LoginProfileError4_Android",
		        
		        "SRVERR_TITLE_LoginProfileError5_Android", "SRVERR_BODY_LoginProfileError5_Android", "SRVERR_BTN1_LoginProfileError5_Android", "SRVERR_BTN2_LoginProfileError5_Android",
		        
		        "SRVERR_TITLE_LoginProfileError5Again_Android", "SRVERR_BODY_LoginProfileError5Again_Android", "SRVERR_BTN1_LoginProfileError5Again_Android", "SRVERR_BTN2_LoginProfileError5Again_Android",
		        
		        "SRVERR_TITLE_LoginProfileError5Advise_Android", "SRVERR_BODY_LoginProfileError5Advise_Android", "SRVERR_BTN1_LoginProfileError5Advise_Android",
		        
		        "SRVERR_TITLE_LoginProfileError7_Android", "SRVERR_BODY_LoginProfileError7_Android", "SRVERR_BTN_LoginProfileError7_Android");

		/// <summary>
		/// Social account ID from the last sign-in, or empty when sign-in failed; it is sent as the
		/// game-centre ID in every request.
		/// </summary>
		string authID;
		Params P;

		public LoginHandlerUnitySocial(ProfileManager prof, Params p) : base(prof, p.authProvider)
		{
			authID = string.Empty;
			P = p;
		}


		/// <summary>
		/// Signs into the social platform first, and carries on with an empty authID if sign-in
		/// fails. It then logs in or creates a profile from the saved ID, and handles
		/// ProfileError4, 5 and 7 with one follow-up request each. Any error left after that, or
		/// from the permutation query that follows, sets ReportFailed and reports Error; otherwise
		/// the notified flags are cleared and Success is reported.
		/// </summary>
		protected override IEnumerator Execute(LoginDelegate del)
		{
			prof.profilePermutation = 0;
			this.gotResponse = false;
			
			this.authID = string.Empty;

			// gotResponse is cleared above and again inside RequestSocialPlatformLogin, so this
			// wait ends only on the sign-in callback.
			RequestSocialPlatformLogin();
			while ( !this.gotResponse )
				yield return null;

			MonoSingletonAuto<ServerDataManager>.Instance.LoadUID(out prof.profileID, out prof.profileSecret);

			if ( prof.profileID.Valid() )
			{
				RequestLogIn(this.authID);
			}
			else
			{
				RequestCreateProfile (this.authID);
			}
			while (!this.gotResponse)
				yield return null;

			// ProfileError4: after an optional warning, a new profile is created for this social
			// account.
			if ( MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() == ServerDataManager.ServerErrorType.ProfileError4 )
			{
				Debug.Log("[LOGIN HANDLER] ProfileError4 - Create new profile for non-linked social account.");
				if ( prof.ProfileError4Notified == false )
				{
					PromptUserAboutToCreateAndLinkNewSocialAccountProfile();
					while (!this.gotResponse)
						yield return null;
				}
				RequestCreateProfile(this.authID);
				while (!this.gotResponse)
					yield return null;
			}
			else if ( MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() == ServerDataManager.ServerErrorType.ProfileError5 )
			{
				Debug.Log("[LOGIN HANDLER] ProfileError5 - Prompt to replace non-secured profile with linked social account.");
				AskUserToReplaceUnsecuredProfileWithSocialAccountProfile();
				while (!this.gotResponse)
					yield return null;

				// 0 means the first button was chosen on both questions of the dialog sequence,
				// which recovers the social account's profile; 1 logs into the saved profile with
				// an empty social ID.
				if ( this.lastDialogButtonClicked == 0 )
				{
					RequestRecoverProfile(this.authID);
				}
				else
				{
					RequestLogIn(string.Empty);	// ask server to write to the non-secured profile
				}
				while (!this.gotResponse)
					yield return null;
			}
			else if ( MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() == ServerDataManager.ServerErrorType.ProfileError7 )
			{
				Debug.Log("[LOGIN HANDLER] ProfileError7 - Automatically recover other social account linked profile.");
				if ( prof.ProfileError7Notified == false )
				{
					PromptUserAboutToRecoverOtherSocialAccountProfile();
					while (!this.gotResponse)
						yield return null;
				}
				// ProfileError7 recovers through the same CreateProfile2 request that
				// RequestRecoverProfile sends.
				RequestRecoverProfile(this.authID);
				while (!this.gotResponse)
					yield return null;
			}

			
			// One error check covers the first request and any follow-up, because each follow-up
			// cleared the previous error before sending.
			if (MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() != ServerDataManager.ServerErrorType.None)
			{
				prof.logInStatus = LogInStatus.ReportFailed;
				if ( del != null )
					del(LoginResult.Error);
				yield break;
			}
			
			RequestQueryProfilePermutation(this.authID);
			while (!this.gotResponse)
				yield return null;

			if (MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() != ServerDataManager.ServerErrorType.None)
			{
				prof.logInStatus = LogInStatus.ReportFailed;
				if ( del != null )
					del(LoginResult.Error);
				yield break;
			}

			Debug.Log("[LOGIN HANDLER] Profile Permutation = " + prof.profilePermutation);
			// Resetting on every success means the next ProfileError4 or 7 prompts again.
			prof.ProfileError4Notified = false;
			prof.ProfileError7Notified = false;
			if ( del != null )
				del(LoginResult.Success);
		}

		/// <summary>
		/// Clears authID and gotResponse and then starts sign-in; OnSocialAccountLoginResult ends
		/// the wait.
		/// </summary>
		void RequestSocialPlatformLogin()
		{
			this.authID = string.Empty;
			this.gotResponse = false;
			MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.SignIn(new ZALVATIAUnitySocialHelper.LoginDelegate(OnSocialAccountLoginResult), ZALVATIAUnitySocialHelper.InitCallbackStage.AfterUserAuthenticate, false);
		}

		/// <summary>
		/// authID is set only when authenticated; a timeout or refusal still releases the wait,
		/// with authID left empty.
		/// </summary>
		void OnSocialAccountLoginResult(bool isAuthenticated, bool authTimeout, string id)
		{
			if ( isAuthenticated )
				this.authID = id;
			Debug.Log("[LOGIN HANDLER] authID = " + this.authID);
			this.gotResponse = true;
		}
		
		void RequestQueryProfilePermutation(string authID)
		{
			this.gotResponse = false;
			prof.RequestQueryGameCentre2(authID, this.authProvider, delegate(bool err) {
				gotResponse = true;
			});
		}

		/// <summary>
		/// Each request helper clears ServerDataManager's last error before sending, so the next
		/// error check sees only this request's outcome.
		/// </summary>
		void RequestCreateProfile(string authID)
		{
			ClearLastReportedServerError();
			this.gotResponse = false;
			prof.RequestCreateProfile2(authID, this.authProvider, delegate(bool err) {
				gotResponse = true;
			});
		}

		/// <summary>
		/// Sends the same CreateProfile2 message as RequestCreateProfile.
		/// </summary>
		void RequestRecoverProfile(string authID)
		{
			ClearLastReportedServerError();
			this.gotResponse = false;
			prof.RequestCreateProfile2(authID, this.authProvider, delegate (bool err) {
				gotResponse = true;
			});
		}

		void RequestLogIn(string authID)
		{
			ClearLastReportedServerError();
			this.gotResponse = false;
			prof.RequestLogIn2(authID, this.authProvider, delegate (bool err) {
				gotResponse = true;
			});
		}

		void ClearLastReportedServerError()
		{
			MonoSingletonAuto<ServerDataManager>.Instance.SetServerError(ServerDataManager.ServerErrorType.None, null);
		}

		/// <summary>
		/// Uses the default callback, so closing the box releases Execute's wait;
		/// PromptUserAboutToRecoverOtherSocialAccountProfile works the same way.
		/// </summary>
		void PromptUserAboutToCreateAndLinkNewSocialAccountProfile()
		{
			string dialogId = "ProfileError4Warn";
			ShowDialog1(dialogId, P.profError4Title, P.profError4Body, P.profError4Btn1);
		}

		/// <summary>
		/// Runs the dialog sequence as a separate coroutine on the ProfileManager. StartCoroutine
		/// runs it up to its first yield at once, so ShowDialog2 has already cleared gotResponse
		/// before Execute starts waiting on it.
		/// </summary>
		void AskUserToReplaceUnsecuredProfileWithSocialAccountProfile()
		{
			prof.StartCoroutine( AskUserToReplaceUnsecuredProfileWithSocialAccountProfileAsync() );
		}
		
		/// <summary>
		/// Asks up to three questions and reports a single index through OnDialogButtonClicked.
		/// Choosing the second button first shows the advice box and gives 1. Choosing the first
		/// button and then the first again gives 0. Choosing the first and then the second also
		/// shows the advice box and gives 1.
		/// </summary>
		IEnumerator AskUserToReplaceUnsecuredProfileWithSocialAccountProfileAsync()
		{
			string dialogId = "ProfileError5Ask";
			bool gotDialogResponse = false;
			int dialogButtonClicked = 0;
			
			// Local flags hold the intermediate answers, so they do not release Execute's wait on
			// gotResponse.
			ShowDialog2(dialogId, P.profError5Title, P.profError5Body, P.profError5Btn1, P.profError5Btn2, (string id, int btnIndex) => {dialogButtonClicked = btnIndex; gotDialogResponse=true;});
			while (!gotDialogResponse)
				yield return null;
			
			// NO: destroy current account profile with the social account
			if ( dialogButtonClicked == 0 )
			{
				dialogId = "ProfileError5AskAgain";
				gotDialogResponse = false;
				ShowDialog2(dialogId, P.profError5AgainTitle, P.profError5AgainBody, P.profError5AgainBtn1, P.profError5AgainBtn2, (string id, int btnIndex) => {dialogButtonClicked = btnIndex; gotDialogResponse=true;});
				while (!gotDialogResponse)
					yield return null;
			}
			
			// OK: use the current non-secured profile, just advise to back-up GPG profile when they do more things in the game.
			if ( dialogButtonClicked == 1 )
			{
				dialogId = "ProfileError5Advise";
				gotDialogResponse = false;
				// Whichever button closes the advice box, the index is set to 1.
				ShowDialog1(dialogId, P.profError5AdviseTitle, P.profError5AdviseBody, P.profError5AdviseBtn1, (string id, int btnIndex) => {dialogButtonClicked = 1; gotDialogResponse=true;});
				while (!gotDialogResponse)
					yield return null;
			}

			// This will have updated "dialogButtonClicked" on confirmation
			OnDialogButtonClicked(dialogId, dialogButtonClicked);
		}

		/// <summary>
		/// One-button warning shown before ProfileError7 recovery while ProfileError7Notified is
		/// false.
		/// </summary>
		void PromptUserAboutToRecoverOtherSocialAccountProfile()
		{
			string dialogId = "ProfileError7Warn";
			ShowDialog1(dialogId, P.profError7Title, P.profError7Body, P.profError7Btn1);
		}
	}

}
