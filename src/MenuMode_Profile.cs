/*
 * Drives the menu mode that shows the local player's own profile, built on MenuMode_ProfileBase.
 * Awake binds the scene once, finds the platform leaderboard and achievement borders and buttons,
 * and creates the UI players. InitMenuScene then reads name, rank, card counts, attribute text,
 * head part and halo time from the ProfileManager singleton and passes them to the base Populate.
 * For a cartel member, two chained server requests fill the cartel panel afterwards. The
 * leaderboard and achievement buttons run coroutines that sign the user in to the social service
 * if needed, then open its UI, with a wait dialog shown throughout.
 */
using UnityEngine;

public sealed class MenuMode_Profile : MenuMode_ProfileBase
{
	/// <summary>
	/// Border elements that wrap each platform's buttons; Awake sets which of them are visible.
	/// </summary>
	UIElement uiElementLeaderboards_iOS;
	UIElement uiElementAchievements_Android;
	UIElement uiElementLeaderboards_Android;
	UIElement uiElementAchievements_Amazon;
	UIElement uiElementLeaderboards_Amazon;

	/// <summary>
	/// Wrappers are created with the instance and bound to scene buttons in Awake. Their handlers
	/// are installed and removed together with the base handlers.
	/// </summary>
	XUIButton buttonLeaderboards_iOS = new XUIButton();
	XUIButton buttonAchievements_Android = new XUIButton();
	XUIButton buttonLeaderboards_Android = new XUIButton();
	XUIButton buttonAchievements_Amazon = new XUIButton();
	XUIButton buttonLeaderboards_Amazon = new XUIButton();
	
	/// <summary>
	/// Scene name used for binding, root lookup and camera selection, and as the only entry
	/// returned by DoEnumerateScenes.
	/// </summary>
	public static readonly string modeScene = "MenuScene_Profile";

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);
		
		Bind(modeScene);
		
		GameObject objectScene = MenuController.GetSceneRootNode(modeScene);

		// Every lookup matches a child by its exact name, so renaming an object in the scene
		// leaves the matching field unfilled.
		uiElementLeaderboards_iOS = Helper.FindInChildren<UIElement>(objectScene, "Border: Leaderboards_iOS");
		uiElementAchievements_Android = Helper.FindInChildren<UIElement>(objectScene, "Border: Achievements_Android");
		uiElementLeaderboards_Android = Helper.FindInChildren<UIElement>(objectScene, "Border: Leaderboards_Android");
		uiElementAchievements_Amazon = Helper.FindInChildren<UIElement>(objectScene, "Border: Achievements_Amazon");
		uiElementLeaderboards_Amazon = Helper.FindInChildren<UIElement>(objectScene, "Border: Leaderboards_Amazon");

		// The leaderboard buttons on all three platforms share OnClickLeaderboards, and both
		// achievement buttons share OnClickAchievements. Which platform applies is decided only by
		// which borders are visible.
		buttonLeaderboards_iOS.Bind(
			Helper.FindInChildren<UIButton>(objectScene, "Button: Leaderboards_iOS"),
			OnClickLeaderboards,
			XUIButton.StateType.AnimateBorderColours);

		buttonAchievements_Android.Bind(
			Helper.FindInChildren<UIButton>(objectScene, "Button: Achievements_Android"),
			OnClickAchievements,
			XUIButton.StateType.AnimateBorderColours);

		buttonLeaderboards_Android.Bind(
			Helper.FindInChildren<UIButton>(objectScene, "Button: Leaderboards_Android"),
			OnClickLeaderboards,
			XUIButton.StateType.AnimateBorderColours);

		buttonAchievements_Amazon.Bind(
			Helper.FindInChildren<UIButton>(objectScene, "Button: Achievements_Amazon"),
			OnClickAchievements,
			XUIButton.StateType.AnimateBorderColours);

		buttonLeaderboards_Amazon.Bind(
			Helper.FindInChildren<UIButton>(objectScene, "Button: Leaderboards_Amazon"),
			OnClickLeaderboards,
			XUIButton.StateType.AnimateBorderColours);

		// Only the Android achievement and leaderboard borders are shown. The iOS and Amazon
		// borders are collapsed, which hides their buttons along with them.
		uiElementLeaderboards_iOS.Visibility = UIElement.VisibilityType.Collapsed;
		uiElementAchievements_Android.Visibility = UIElement.VisibilityType.Visible;
		uiElementLeaderboards_Android.Visibility = UIElement.VisibilityType.Visible;
		uiElementAchievements_Amazon.Visibility = UIElement.VisibilityType.Collapsed;
		uiElementLeaderboards_Amazon.Visibility = UIElement.VisibilityType.Collapsed;

		// UI players for the Profile context are created once here. ShowCharacter later draws into
		// that context, and End releases it.
		MonoSingletonAuto<PlayerManager>.Instance.CreateUIPlayers(
			CraftCharacterContext.Profile,
			MonoSingleton<MenuController>.Instance.uiPrefabs.prefabUIPlayer,
			Helper.FindInChildren(objectScene, "3DScene"));
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);
		MenuController.ForceUIRootUpdate(modeScene);
	}
	
	public override void End(MenuController menuController, int nextMode)
	{
		// Characters shown in the Profile context are released before the base End runs.
		ReleaseCharacters(CraftCharacterContext.Profile);
		
		base.End(menuController, nextMode);
	}
	
	protected override void InitMenuScene(MenuController menuController)
	{
		base.InitMenuScene(menuController);

		// All cameras are switched off first, so that only this scene's camera, enabled next,
		// renders the mode.
		MenuController.DisableAllCameras();

		Camera menuSceneCamera = MenuController.GetSceneCamera(modeScene);
		menuSceneCamera.GetComponent<Camera>().enabled = true;

		MenuController.SetUIRootCamera(modeScene);

		///// Populate

		string headXuid = string.Empty;
		// Walks the card IDs stored in the body card's Data and takes the friendly ID of the first
		// part whose definition is a Head. headXuid stays empty when no head is found.
		MetaCard cardBody = MonoSingletonAuto<ProfileManager>.Instance.FindCard(MonoSingletonAuto<ProfileManager>.Instance.GetBody());
		foreach( string cardGuid in cardBody.Data )
		{
			MetaCard cardPart = MonoSingletonAuto<ProfileManager>.Instance.FindCard((MetaID)cardGuid);
			CharacterPartCardDefinition partDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(cardPart.externalID) as CharacterPartCardDefinition;
			if( partDef.bodyPart == "Head")
			{
				headXuid = partDef.friendlyID;
				break;
			}
		}

		// When AttributeAny returns 0, the text shows the sum of the five attribute values using
		// the External messages. For example, Armour 2 plus Attack 1 with the rest at 0 gives 3,
		// so PROFILE_External_Attributes is used with <VALUE> set to 3. Otherwise the AttributeAny
		// count itself is shown, with the single-form message when it is exactly 1.
		string  attributePtsText = string.Empty;
		if( MonoSingletonAuto<ProfileManager>.Instance.AttributeAny() == 0)
		{
			int attrAvail = MonoSingletonAuto<ProfileManager>.Instance.AttributeArmour() +
				MonoSingletonAuto<ProfileManager>.Instance.AttributeAttack() +
				MonoSingletonAuto<ProfileManager>.Instance.AttributeBusiness() +
				MonoSingletonAuto<ProfileManager>.Instance.AttributeHealth() +
				MonoSingletonAuto<ProfileManager>.Instance.AttributeRecovery();
			if( attrAvail == 1)
				attributePtsText = TextManager.Msg( "PROFILE_External_Attributes_Single");
			else
				attributePtsText = TextManager.Msg( "PROFILE_External_Attributes").Replace("<VALUE>", attrAvail.ToString());
		}
		else
		{
			if( MonoSingletonAuto<ProfileManager>.Instance.AttributeAny() == 1)
				attributePtsText = TextManager.Msg("PROFILE_Attributes_Single");
			else
				attributePtsText = TextManager.Msg("PROFILE_Attributes").Replace("<VALUE>", MonoSingletonAuto<ProfileManager>.Instance.AttributeAny().ToString());
		}

		// Personal halo time comes from the profile. Cartel halo time starts as a fresh ServerTime
		// and is replaced only once cartel data arrives.
		haloPersonalTime = MonoSingletonAuto<ProfileManager>.Instance.HaloPersonal();
		haloCartelTime = new ServerTime();
		
		// For the player's own profile, the four weapon-card arguments and the card list are
		// passed as null.
		Populate(
			MonoSingletonAuto<ProfileManager>.Instance.GetName(),
			MenuMode_Helpers.GetRank(PlayerPromotionData.GetLevel()),
			MonoSingletonAuto<ProfileManager>.Instance.IconLeaguePersonal(),
			GetAbilityCardsCount(),
			GetAccessCardsCount(),
			GetPropertyCardsCount(),
			attributePtsText,
			MonoSingletonAuto<ProfileManager>.Instance.GetFacebookID(),
			headXuid,
			MonoSingletonAuto<ProfileManager>.Instance.AutomaticJigsawPieces(),
			MonoSingletonAuto<ProfileManager>.Instance.PistolJigsawPieces(),
			MonoSingletonAuto<ProfileManager>.Instance.RifleJigsawPieces(),
			MonoSingletonAuto<ProfileManager>.Instance.ShotgunJigsawPieces(),
			null, null, null, null,
			null,
			MonoSingletonAuto<ProfileManager>.Instance.VIPToken(),
			MonoSingletonAuto<ProfileManager>.Instance.Trophies(),
			MonoSingletonAuto<ProfileManager>.Instance.HaloPersonal());

		// The attributes link shows a notification while AttributeAny reports more than zero.
		linkPanelAttributes.UpdateNotification(MonoSingletonAuto<ProfileManager>.Instance.AttributeAny() > 0);
		
		// Only cartel members trigger the network requests. The wait dialog goes up, ShowCartel
		// shows the panel, then cartel data and the member record are requested in turn, because
		// PopulateCartel needs both. A failure at either step goes to ServerErrorHandler.
		if( MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid() )
		{
			UIHelper.ShowServerWaitDialog();
			ShowCartel();
			MonoSingletonAuto<ProfileManager>.Instance.RequestCartelData(MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID, delegate(bool errorOccurred)
			{
				if( errorOccurred == false )
				{
					MonoSingletonAuto<ProfileManager>.Instance.RequestCartelMember( delegate(bool errorOccurred2)
					{
						if( errorOccurred2 == false )
						{
							PopulateCartel(
								MonoSingletonAuto<ProfileManager>.Instance.CartelData.Name,
								MonoSingletonAuto<ProfileManager>.Instance.CartelMember.Rank,
								MonoSingletonAuto<ProfileManager>.Instance.CartelData.Icon,
								MonoSingletonAuto<ProfileManager>.Instance.CartelData.IconLeagueCartel,
								MonoSingletonAuto<ProfileManager>.Instance.CartelData.HaloCartel);
							// Cartel halo time follows the fetched cartel data, and falls back to
							// a fresh ServerTime when none is held.
							haloCartelTime = (MonoSingletonAuto<ProfileManager>.Instance.CartelData == null) ? new ServerTime() : MonoSingletonAuto<ProfileManager>.Instance.CartelData.HaloCartel;
							
							UIHelper.DismissServerWaitDialog();
						}
						else
						{
							ServerErrorHandler.ProcessServerError();
						}
					});
				}
				else
				{
					ServerErrorHandler.ProcessServerError();
				}
			});
		}

		// The character is shown straight away from the body card and does not wait for the cartel
		// requests.
		MetaID bodyID = MonoSingletonAuto<ProfileManager>.Instance.GetBody();
		MetaCard bodyCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(bodyID);

		ShowCharacter(bodyCard, CraftCharacterContext.Profile);
	}
	
	int GetAbilityCardsCount()
	{
		return MonoSingletonAuto<ProfileManager>.Instance.AbilityCards().Length;
	}

	int GetAccessCardsCount()
	{
		return MonoSingletonAuto<ProfileManager>.Instance.AccessCards().Length;
	}

	/// <summary>
	/// Counts distinct property kinds, not cards: each externalID is recorded once in the
	/// dictionary, so cards with IDs 7, 7 and 9 give 2.
	/// </summary>
	int GetPropertyCardsCount()
	{
		MetaCard[] cards = MonoSingletonAuto<ProfileManager>.Instance.PropertyCards();
		System.Collections.Generic.Dictionary<int, bool> seenProps = new System.Collections.Generic.Dictionary<int, bool>();
		foreach( MetaCard card in cards )
		{
			seenProps[ card.externalID] = true;
		}
		return seenProps.Count;
	}
	
	protected override void AddButtonHandlers()
	{
		base.AddButtonHandlers();
		
		// Platform button handlers are installed after the base handlers, and removed after the
		// base handlers below.
		buttonLeaderboards_iOS.InstallEventHandlers();
		buttonAchievements_Android.InstallEventHandlers();
		buttonLeaderboards_Android.InstallEventHandlers();
		buttonAchievements_Amazon.InstallEventHandlers();
		buttonLeaderboards_Amazon.InstallEventHandlers();
	}
	
	protected override void RemoveButtonHandlers()
	{
		base.RemoveButtonHandlers();
		
		buttonLeaderboards_iOS.RemoveEventHandlers();
		buttonAchievements_Android.RemoveEventHandlers();
		buttonLeaderboards_Android.RemoveEventHandlers();
		buttonAchievements_Amazon.RemoveEventHandlers();
		buttonLeaderboards_Amazon.RemoveEventHandlers();
	}
	
	protected override void OnCartelAction(UIControl uiControl)
	{
		MenuMode_Cartel.ShowWithCartel(MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID);
	}

	protected override void OnClickLinkAttributes(UIControl uiControl)
	{
		MenuMode_Attributes.ShowFromProfile();
	}

	protected override void OnClickLinkCardCollection(UIControl uiControl)
	{
		// Not Implemented
	}

	protected override void OnClickLinkIncome(UIControl uiControl)
	{
		MenuController.TransitionToMode(MenuController.MenuModes.incomeMilestones);
	}

	void OnClickLeaderboards(UIControl uiControl)
	{
		// The coroutine runs on the MenuController singleton, which steps it once per frame.
		MonoSingleton<MenuController>.Instance.StartCoroutine(ShowSocialLeaderboardAsync());
	}

	/// <summary>
	/// Shows the wait dialog, signs in if the social helper reports no authenticated user, then
	/// reports the player's XP as the score and opens the leaderboard UI. The dialog is dismissed
	/// on every exit path, including the early abort.
	/// </summary>
	private System.Collections.IEnumerator ShowSocialLeaderboardAsync()
	{
		UIHelper.ShowServerWaitDialog();
		if (!MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IsUserAuthenticated())
		{
			bool gotResult = false;
			bool abortFlow = false;
			// The sign-in callback only sets flags; the loop below yields one frame at a time
			// until the callback has fired.
			RequestSocialAccountSignIn( (bool isAuthenticated, bool didPromptGameCenterApp) => {
				abortFlow = didPromptGameCenterApp;
				gotResult = true;
			});
			while(!gotResult) 
			{ 
				yield return null; 
			};
			if (abortFlow)
			{
				UIHelper.DismissServerWaitDialog();
				yield break;
			}
		}

		// Authentication is checked again instead of being taken from the callback, so a failed
		// sign-in falls through to the no-leaderboard dialog.
		if (MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IsUserAuthenticated())
		{
			long score = MonoSingletonAuto<ProfileManager>.Instance.XP();
			bool scoreReported = false;
			MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportScore(score, "ccleaderboard1", (bool success) => {
				scoreReported = true;
			});
			// Waits for the score report for up to gameCenterPostScoreTimeout seconds, summed from
			// frame deltas. The leaderboard opens whether the report finished, failed or timed
			// out, since the success flag is not checked.
			float timer = 0.0f;

			while (!scoreReported)
			{
				timer += Time.deltaTime;
				if (timer > MetaConstsManager.metaConsts.gameCenterPostScoreTimeout)
				{
					break;
				}
				yield return null;
			}
			MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ShowLeaderboardUI( "ccleaderboard1" );
		}
		else
		{
			ShowNoLeaderboardDialog();
		}

		UIHelper.DismissServerWaitDialog();
	}

	/// <summary>
	/// Wraps the social helper's sign-in. Only the authentication result is forwarded, the second
	/// argument is always passed as false, and reauthentication is not requested.
	/// </summary>
	private void RequestSocialAccountSignIn(System.Action<bool, bool> del)
	{
		bool reauthenticate = false;
		MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.SignIn((bool isAuthenticated, bool authTimeout, string authID) => {
			if (del != null)
			{
				del(isAuthenticated, false);
			}
		}, ZALVATIAUnitySocialHelper.InitCallbackStage.AfterInitComplete, reauthenticate);
	}

	void OnClickAchievements(UIControl uiControl)
	{
		MonoSingleton<MenuController>.Instance.StartCoroutine(ShowSocialAchievementsAsync());
	}

	/// <summary>
	/// Uses the same sign-in flow as the leaderboard coroutine, but opens the achievement UI
	/// directly with no score report.
	/// </summary>
	private System.Collections.IEnumerator ShowSocialAchievementsAsync()
	{
		UIHelper.ShowServerWaitDialog();
		if (!MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IsUserAuthenticated())
		{
			bool gotResult = false;
			bool abortFlow = false;
			RequestSocialAccountSignIn( (bool isAuthenticated, bool didPromptGameCenterApp) => {
				abortFlow = didPromptGameCenterApp;
				gotResult = true;
			});
			while(!gotResult) 
			{ 
				yield return null; 
			};
			if (abortFlow)
			{
				UIHelper.DismissServerWaitDialog();
				yield break;
			}
		}

		if (MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IsUserAuthenticated())
		{
			MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ShowAchievementUI();
		}
		else
		{
			ShowNoAchievementDialog();
		}
		UIHelper.DismissServerWaitDialog();
	}

	/// <summary>
	/// Shows a text-only dialog with no action or close handlers. It appears only when the shared
	/// dialog object exists and its camera can be set to the current primary menu scene; otherwise
	/// nothing is shown.
	/// </summary>
	private void ShowNoLeaderboardDialog()
	{
		ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		
		if(modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()) == true)
		{
			modalDialog.SetActionHandler( null );
			modalDialog.SetCloseHandler( null );
			string title = TextManager.Msg("LBOARD_NoGameCenter_Title");
			string message = TextManager.Msg("LBOARD_NoGooglePlay_Body");
			string okayButton = TextManager.Msg("LBOARD_NoGameCenter_Btn");
			modalDialog.InvokeDialogForText(title, message, okayButton);
		}
	}

	/// <summary>
	/// Same dialog setup as ShowNoLeaderboardDialog, using the achievement messages.
	/// </summary>
	private void ShowNoAchievementDialog()
	{
		ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		
		if(modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()) == true)
		{
			modalDialog.SetActionHandler( null );
			modalDialog.SetCloseHandler( null );
			string title = TextManager.Msg("ACHIEVEMENT_NoGooglePlay_Title");
			string message = TextManager.Msg("ACHIEVEMENT_NoGooglePlay_Body");
			string okayButton = TextManager.Msg("ACHIEVEMENT_NoGooglePlay_Btn");
			modalDialog.InvokeDialogForText(title, message, okayButton);
		}
	}
	
	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
