/*
 * Drives the pre-mission card screen: three ability cards are shown in a horizontally scrolling
 * fan, the player can lock cards, pay gold to reshuffle the unlocked ones, and then press Play to
 * register the cards and ask the server to start the mission. A reshuffle runs as a chain of
 * callbacks: purchase delegate, the timeline's "Range: Out", its "Event: OutEnd" event, the server
 * shuffle request, and finally "Range: In" from Update, whose "Event: InEnd" ends the shuffle. The
 * reshuffleIsActive flag is shared by these steps and blocks card, Play and Reshuffle clicks while
 * they run. Touches are handled by hand in Update with raycasts from the card camera rather than
 * through the card buttons' own events.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public sealed class MenuMode_JobCards : MenuMode
{
	// The UI elements themselves
	private XUIButton buttonReshuffle = new XUIButton();
	private XUIButton buttonPlay = new XUIButton();

	// The special UI elements that are unique to this screen
	private UIStackPanel uiStackPanel = null;
	private UIScrollViewer uiScrollViewer = null;
	/// <summary>
	/// Gold coin icon inside the Reshuffle button; it is collapsed when the shuffle is free.
	/// </summary>
	private UIImage uiImageShuffleGold = null;

	// Animation state for the timeline and cards
	private ZALVATIA.TimelineController cardTimeline = null;
	/// <summary>
	/// Offset controllers of the three timeline cards, in slot order; disabling one keeps a locked
	/// card still.
	/// </summary>
	private List<HUD_OffsetController> cardTimelineThreadCards = new List<HUD_OffsetController>();
	private Camera cardCamera = null;

	/// <summary>
	/// Card slot wrappers and their lock icons, filled in slot order 0..2 by Awake so that an index
	/// is the slot number.
	/// </summary>
	private List<XUICard> cardSlots = new List<XUICard>();
	private List<GameObject> lockIcons = new List<GameObject>();

	/// <summary>
	/// Slot-indexed card IDs, where an empty ID means no card; a locked slot holds the same ID as
	/// its selected slot.
	/// </summary>
	private MetaID[] selectedCards = new MetaID[3] { (MetaID)string.Empty, (MetaID)string.Empty, (MetaID)string.Empty };
	private MetaID[] lockedCards = new MetaID[3] { (MetaID)string.Empty, (MetaID)string.Empty, (MetaID)string.Empty };
	private List<MetaID> usedCards = new List<MetaID>();
	/// <summary>
	/// Cards that were swapped out by reshuffles this visit, passed to the ability manager on Play.
	/// </summary>
	private List<MetaID> rejectedCards = new List<MetaID>();

	/// <summary>
	/// True from a paid reshuffle until the timeline reports "Event: InEnd"; while it is set, all
	/// clicks are ignored.
	/// </summary>
	bool reshuffleIsActive = false;
	/// <summary>
	/// Gold price of the next reshuffle. It grows by costToShuffleAbilities after each purchase;
	/// zero or less shows the free label.
	/// </summary>
	int costToReshuffle = 0;

	private MissionData missionData;
	private bool skippedRequirements;
	
	/// <summary>
	/// Set by Play so that End leaves the cards alone; cleared again in Begin.
	/// </summary>
	private bool transitionOut = false;
	/// <summary>
	/// Requests the "Range: In" animation from Update as soon as card materials have finished
	/// loading.
	/// </summary>
	private bool playRangeIn = false;

	private bool isPVPMission;
	private MetaID pvpOpponentID;
	private MetaUTF8String pvpOpponentName;
	private int initialShuffleCost;

	// Modal dialogs
	private ModalDialog modalGenericDialog;
	private ModalQuitDialog modalQuitDialog;

	// Scene objects
	static private readonly int cardZBase = 10;
	static private readonly int cardZDepth = 40;

	List<Camera> dialog3DCameras = null;

	// Touch and drag state
	private bool mouseDragActive;
	private bool scrollViewFocus;
	private Vector3 initialMouseDragPos;
	private UIControl touchedControl;
	private float touchedTime;
	/// <summary>
	/// Phase and amplitude of the bounce given to the touched card in FanCards.
	/// </summary>
	private float touchedAmp;

	public MenuMode_JobCards()
	{
	}

	/// <summary>
	/// Collects every camera under the scene root, inactive ones included, on first use and reuses
	/// that list afterwards.
	/// </summary>
	List<Camera> Enumerate3DCameras()
	{
		// Initialize on demand
		if (dialog3DCameras == null)
		{
			GameObject sceneRoot = MenuController.GetSceneRootNode(modeScene);
			var allCameras = sceneRoot.GetComponentsInChildren<Camera>(true);
			dialog3DCameras = new List<Camera>(allCameras);
		}

		return dialog3DCameras;
	}
	
	void Enable3DCameras(bool state)
	{
		var cameras = Enumerate3DCameras ();
		foreach (var cam in cameras)
		{
			cam.enabled = state;
		}
	}

	/// <summary>
	/// Must be called before Begin, because Begin, Update and the click handlers read missionData
	/// without checking it.
	/// </summary>
	public void SetMissionData(MissionData data, bool skipped, bool isPVP, MetaID _pvpOpponentID, MetaUTF8String _pvpOpponentName)
	{
		missionData = data;
		skippedRequirements = skipped;
		isPVPMission = isPVP;
		pvpOpponentID = _pvpOpponentID;
		pvpOpponentName = _pvpOpponentName;
	}
	
    public static readonly string modeScene = "MenuScene_JobCards";
	//---------------------------------------------------------------
	// A P I   C a l l b a c k s
	//---------------------------------------------------------------

	//
	// Load and cache any resources needed by your mode scene. Also, setup buttons.
	//
	public override void Awake(MenuController menuController)
	{
		// Looks up the scene objects once, builds the three card slots and parks them off screen.
		base.Awake(menuController);

		var sceneRoot = MenuController.GetSceneRootNode(modeScene);
		cardTimeline = sceneRoot.FindInChildren<ZALVATIA.TimelineController>("CardTimelineController");
		cardTimeline.EventCallback = CardTimelineEventCallback;

		cardTimelineThreadCards.Add(cardTimeline.gameObject.FindInChildren("Card 0").GetComponent<HUD_OffsetController>());
		cardTimelineThreadCards.Add(cardTimeline.gameObject.FindInChildren("Card 1").GetComponent<HUD_OffsetController>());
		cardTimelineThreadCards.Add(cardTimeline.gameObject.FindInChildren("Card 2").GetComponent<HUD_OffsetController>());

		uiStackPanel = sceneRoot.FindInChildren<UIStackPanel>("StackPanel: Layout");
		uiScrollViewer = sceneRoot.FindInChildren<UIScrollViewer>("ScrollViewer");
		cardCamera = sceneRoot.FindInChildren<Camera>("CardCamera");

		buttonReshuffle.Bind(sceneRoot.FindInChildren<UIButton>("Button: Reshuffle"), OnClickReshuffle, XUIButton.StateType.AnimateBorderColours);
		buttonPlay.Bind(sceneRoot.FindInChildren<UIButton>("Button: Play"), OnClickPlay, XUIButton.StateType.AnimateBorderColours);

		uiImageShuffleGold = buttonReshuffle.GetUIButton().FindInChildren<UIImage>("Image");

		cardSlots.Clear();
		for (int count = 0; count < 3; count++)
		{
			string areasSlotName = string.Format("Area: Slot {0}", count);

			UIElement stackElement = uiStackPanel.FindInChildren<UIElement>(areasSlotName);

			XUICard cardSlot = new XUICard();
			cardSlot.Bind(stackElement.gameObject.FindInChildren("UI Reward Card"), false);
			cardSlot.SetActive(false);

			UIButton cardButton = cardSlot.GetObject().GetComponent<UIButton>();
			// The slot index is stored on the button so that OnClickCard can recover which slot
			// was touched. Its events are cleared because Update raycasts for touches itself.
			cardButton.UserData = count;
			cardButton.ResetAllEvents();

			UIElement cardElement = cardSlot.GetObject().GetComponent<UIElement>();
			cardElement.ZIndex = cardZBase;

			// move to UI3D layer to prevent ortho camera artefact
			cardSlot.GetObject().SetLayer(31, true);

			cardSlots.Add(cardSlot);
			// The lock icon sits on the slot area, not on the card, so it survives card cleanups.
			lockIcons.Add(stackElement.gameObject.FindInChildren("Lock Icon"));
		}

		// Init the back position
		OnBeginTransitionOut();
	}

	//
	// Load and cache any resources needed by your mode scene. Also, setup buttons.
	//
	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		// Resets lock and selection state and hides the shuffle button before any cards are
		// chosen.
		RegisterEventListeners();

		InitMenuScene(menuController);
		AddButtonHandlers();

		ModalBottomStripDialog.Disable();
		Enable3DCameras(true);

		// The back button is offered only on a PVP stage that is not being entered as a PVP
		// mission.
		if (MonoSingletonAuto<PVPManager>.Instance.IsPVPStage(missionData.UID()) && !isPVPMission)
		{
			ModalTopStripDialog.ShowBackButton(null);
		}
		else
		{
			ModalTopStripDialog.HideBackButton();
		}


		modalGenericDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		modalQuitDialog = ModalQuitDialog.FindDialogObject("UIRoot:QuitDialog");

		// The wait dialog stays up until Update sees card assets loaded and starts "Range: In", or
		// until a server error dismisses it.
		UIHelper.ShowServerWaitDialog();

		// When returning from mission rewards, the mission is entered again on the server first,
		// and cards are chosen only once that succeeds. Example: ShuffleCost 2 and
		// costToShuffleAbilities 5 give a first reshuffle price of 10.
		if (prevMode == (int)MenuController.MenuModes.missionRewards)
		{
			playRangeIn = false;
			MenuController.ForceUIRootUpdate(modeScene);
			MonoSingletonAuto<MissionManager>.Instance.RequestEnterMission(missionData.UID(), missionData.SelectedStage(), delegate(bool error)
			{
				if (!error)
				{
					SelectInitialCards();
					FocusOnCenterCard();
					playRangeIn = true;
					initialShuffleCost = MonoSingletonAuto<ProfileManager>.Instance.ProceedPlayStage.ShuffleCost * MetaConstsManager.metaConsts.costToShuffleAbilities;
					costToReshuffle = initialShuffleCost;
					SetupShuffleButton(true);
				}
				else
				{
					UIHelper.DismissServerWaitDialog();
					ServerErrorHandler.ProcessServerError();
				}
			});
		}
		else
		{
			MenuController.ForceUIRootUpdate(modeScene);

			SelectInitialCards();
			FocusOnCenterCard();
			playRangeIn = true;

			// The price is recalculated only when coming from the main menu, the jobs screen, or
			// stages 1 and 2 of the first PVP mission; after other previous modes costToReshuffle
			// keeps its earlier value.
			if (prevMode == (int)MenuController.MenuModes.mainMenu || prevMode == (int)MenuController.MenuModes.jobs ||
				(missionData.UID() == MetaConstsManager.metaConsts.pvpMissionUIDs[0] &&
					(missionData.SelectedStage() == 1 ||
						missionData.SelectedStage() == 2)))
			{
				initialShuffleCost = MonoSingletonAuto<ProfileManager>.Instance.ProceedPlayStage.ShuffleCost * MetaConstsManager.metaConsts.costToShuffleAbilities;
				costToReshuffle = initialShuffleCost;
			}

			SetupShuffleButton(true);
		}
		
		// Both the slots and transitionOut are reset here, after the card setup, so that a new
		// visit starts from the parked position.
		OnBeginTransitionOut();
		transitionOut = false;

		MenuController.EnableSkyboxCamera(true);

		//  Start the tutorial dialogs
		if ((MonoSingletonAuto<PVPManager>.Instance.IsPVPStage(missionData.UID()) && !isPVPMission)
				&& (pvpOpponentID == null))
		{
			if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("pvpTestDefenders"))
			{
				// This only occurs during the PVP Tutorial
				TutorialDialog.PVPTestDefences();
			}
		}
		else if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("vipShuffle"))
		{
			// This only occurs during the second mission.
			TutorialDialog.DoVIPShuffle();
		}
	}

	/// <summary>
	/// Snaps the scroll viewer straight to the middle card by setting the focus, the target and the
	/// current position. DefinitionScalar scales the 392 offset with the display.
	/// </summary>
	void FocusOnCenterCard()
	{
		float inputPosition = UIManager.DefinitionScalar * 392.0f;
		uiScrollViewer.SetFocusPosition(new Vector3(inputPosition, 0.0f, 0.0f));

		//Just make sure we start off focused on the center card and not in between it and one of the others
		uiScrollViewer.SetTargetPosition(new Vector3(inputPosition, 0.0f, 0.0f), false);
		uiScrollViewer.ScrollPosition = new Vector2(inputPosition, 0.0f);
	}

	/// <summary>
	/// Unlike FocusOnCenterCard, only the target is set, so the viewer moves toward the middle card
	/// instead of jumping.
	/// </summary>
	void MoveToCenterCard()
	{
		float inputPosition = UIManager.DefinitionScalar * 392.0f;
		uiScrollViewer.SetTargetPosition(new Vector3(inputPosition, 0.0f, 0.0f), false);
	}
	
	//
	// Per-frame updates of mode
	//
	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		if (UITutorialArrowHelpers.GetFocusOn_JobCards_Play(missionData.UID(), missionData.SelectedStage()))
		{
			UITutorialArrow.Track(buttonPlay.GetUIButton(),
				UITutorialArrow.Position.LeftEdge,
				UITutorialArrow.ZTrack.Relative, 10);
		}

		// The first frame with no card assets loading starts the in-animation once and removes the
		// wait dialog.
		if (playRangeIn)
		{
			if (!MonoSingletonAuto<CardMaterialManager>.Instance.AreAssetsLoading())
			{
				playRangeIn = false;
				cardTimeline.PlayRange("Range: In");
				UIHelper.DismissServerWaitDialog();
			}
		}
		else if(!mouseDragActive)
		{
			// Touches are ignored while either modal dialog is open.
			bool dialogGenericIsUp = modalGenericDialog != null && modalGenericDialog.gameObject.activeInHierarchy;
			bool dialogQuitIsUp = modalQuitDialog != null && modalQuitDialog.gameObject.activeInHierarchy;

			if (!dialogGenericIsUp && !dialogQuitIsUp)
			{
				if (Input.GetMouseButtonDown(0))
				{
					mouseDragActive = true;
					scrollViewFocus = false;
					initialMouseDragPos = Input.mousePosition;
					touchedTime = 0.0f;

					Ray ray = cardCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					// Ray length is the camera's distance back along z plus 2000, enough to reach
					// the card plane.
					bool didHit = Physics.Raycast(ray.origin, ray.direction, out hit, -cardCamera.transform.localPosition.z + 2000.0f);
					if (didHit)
					{
						if (hit.collider.gameObject.layer == LayerMask.NameToLayer("UI3D"))
						{
							// This will also catch my back button and do an invalid touch up for the main menu button
							// There may be unintended consequences
							touchedControl = hit.collider.gameObject.GetComponent<UIControl>();
						}
					}
					else
					{
						touchedControl = null;
					}
				}
			}
		}
		else
		{
			// need to determine whether drag has occurred!
			if(scrollViewFocus == false)
			{
				// A move of more than 25 definition-adjusted pixels turns the touch into a scroll,
				// so no card is clicked on release.
				Vector3 dif = Input.mousePosition - initialMouseDragPos;
				if(ZALVATIA.Math.magnitudeXY(dif) > UIUtility.AdjustForDefinition(25.0f))
				{
					scrollViewFocus = true;
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				mouseDragActive = false;
				// if scroll view doesn't have focus register the object that was touched
				if(scrollViewFocus == false)
				{
					Ray ray = cardCamera.ScreenPointToRay(Input.mousePosition); 
					RaycastHit hit;
					bool didHit = Physics.Raycast(ray.origin, ray.direction, out hit, -cardCamera.transform.localPosition.z + 2000.0f); 
					// Starts a new bounce; FanCards clamps this to 50 on the first frame.
					touchedAmp = 100.0f;
					if (didHit)
					{
						if(hit.collider.gameObject.layer == LayerMask.NameToLayer("UI3D"))
						{
							// This will also catch my back button and do an invalid touch up for the main menu button
							// There may be unintended consequences
							UIControl touchedControl = hit.collider.gameObject.GetComponent<UIControl>();
							OnClickCard(touchedControl);
						}
						else
						{
							touchedControl = null;
						}
					}
					else
					{
						touchedControl = null; // without this you could drag scroll then touch slot 0 and slot 0 would basically get touched
					}
				}
			}
		}

		FanCards();
	}

	/// <summary>
	/// Angles each card by its distance from the current scroll position and bounces the touched
	/// card in z. Example: with DefinitionScalar 1 and the scroll at 392, the position is
	/// (392-36)/365, about 0.975. Card 1 then turns about -0.6 degrees, card 0 about 24.4 degrees
	/// and card 2 about -25.6 degrees around y.
	/// </summary>
	private void FanCards()
	{
		Vector3 currentRotation = Vector3.zero;
		int count = 0;
		foreach(var cardSlot in cardSlots)
		{
			float currentPosition = ((uiScrollViewer.ScrollPosition.x - 36.0f) / 365.0f) / UIManager.DefinitionScalar;

			float angleZ = 1.0f + Mathf.Cos(((float)count - currentPosition) / 2.0f * Mathf.PI);
			float cardMove = 0.5f + 0.5f * ((float)count - currentPosition);
			currentRotation.y = (currentPosition * 25.0f) - (count * 25.0f);
			cardSlot.GetObject().transform.parent.GetComponent<UIElement>().Rotation = currentRotation;

			Vector3 newPosition = cardSlot.GetObject().transform.parent.transform.position;
			if(touchedControl == cardSlot.GetObject().gameObject.GetComponent<UIControl>())
			{
				// The phase advances at 20 radians per second while the amplitude falls by 120 per
				// second toward 0. From 50 the bounce dies in about 0.42 seconds.
				touchedTime += 20.0f * Time.deltaTime;
				touchedAmp -= 120.0f * Time.deltaTime;
				touchedAmp = Mathf.Clamp(touchedAmp, 0.0f, 50.0f);
				newPosition.z = 80.0f + touchedAmp * Mathf.Sin(touchedTime);
				cardSlot.GetObject().transform.parent.transform.position = newPosition;
			}
			else
			{
				// Cards that are not touched rest at z = 80.
				newPosition.z = 80.0f;
			}
			cardSlot.GetObject().transform.parent.transform.position = newPosition;

			count++;
		}
	}

	//
	// Done with mode, stop rendering/updating
	//
	public override void End(MenuController menuController, int nextMode)
	{
		// When Play was pressed the cards are left as they are; every other exit tears them down.
		if (!transitionOut)
		{
			CleanUpCards(true);
		}

		if (nextMode != (int)MenuController.MenuModes.gameScene)
		{
			ModalTopStripDialog.HideBackButton();
			ModalBottomStripDialog.Enable();
		}

		// Starting the mission counts as finishing the first card shuffle tutorial.
		if (nextMode == (int)MenuController.MenuModes.gameScene)
		{
			// If they choose to start playing the mission, then we're past this tutorial.
			if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive(TutorialEventManager.FirstCardShuffle()))
			{
				MonoSingletonAuto<TutorialEventManager>.Instance.Consume(TutorialEventManager.FirstCardShuffle());
			}

			UITutorialArrowHelpers.HandleOnStartMission(missionData.UID(), missionData.SelectedStage());
		}

		Enable3DCameras(false);
		RemoveButtonHandlers();
		RemoveEventListeners();
	}

	public override void Shutdown(MenuController menuController)
	{
		// A forced cleanup also releases locked cards, unlike the reshuffle cleanup.
		CleanUpCards(true);

		foreach(var card in cardTimelineThreadCards)
		{
			card.enabled = false;
		}

		buttonReshuffle.RestoreToOriginal();
		buttonPlay.RestoreToOriginal();

		ModalTopStripDialog.HideBackButton();
	}
	
	//
	// Prepare for transition out
	//
	public override void OnBeginTransitionOut()
	{
		for (int count = 0; count < 3; count++)
		{
			string areasSlotName = string.Format("Area: Slot {0}", count);

			UIElement stackElement = uiStackPanel.FindInChildren<UIElement>(areasSlotName);
			stackElement.Offset = new Vector2(0.0f, -10000.0f);
		}
		
		base.OnBeginTransitionOut();
	}
	//---------------------------------------------------------------
	// Support Functions
	//---------------------------------------------------------------
	//
	// Locates the UI buttons that are used by this mode
	//
	private void AddButtonHandlers()
	{
		buttonReshuffle.InstallEventHandlers();
		buttonPlay.InstallEventHandlers();
	}

	//
	// Removes the delegates on the mode's buttons
	//
	private void RemoveButtonHandlers()
	{
		buttonReshuffle.RemoveEventHandlers();
		buttonPlay.RemoveEventHandlers();
	}

	/// <summary>
	/// Toggles the lock on the touched slot. A locked slot keeps its card through reshuffles and
	/// its timeline card stops moving. The Reshuffle button is then enabled only if some valid card
	/// is still unlocked, the tutorial allows shuffling, and the player owns more than three
	/// ability cards. Example: locking all three shown cards disables it.
	/// </summary>
	void OnClickCard(UIControl uiControl)
	{
		if (reshuffleIsActive)
			return;

		Fabric.EventManager.Instance.PostEvent("Hud/Cards_Lock");

		UIButton cardButton = (uiControl as UIButton);
		// UserData is the slot index assigned in Awake.
		int cardSlot = cardButton.UserData;

		if (!lockedCards[cardSlot].Valid())
		{
			lockedCards[cardSlot] = selectedCards[cardSlot];
			lockIcons[cardSlot].SetActive(true);
			cardTimelineThreadCards[cardSlot].enabled = false;
		}
		else
		{
			lockedCards[cardSlot] = (MetaID)string.Empty;
			lockIcons[cardSlot].SetActive(false);
			cardTimelineThreadCards[cardSlot].enabled = true;
		}

		bool allCardsLocked = true;
		for(int i = 0; i < selectedCards.Length; i ++)
		{
			if(selectedCards[i].Valid() && !lockedCards[i].Valid())
			{
				allCardsLocked = false;
				break;
			}
		}

		bool shuffleEnabled = !allCardsLocked 
							&& UITutorialArrowHelpers.Get_JobCards_CanShuffleCards(missionData.UID(), missionData.SelectedStage())
							&& MonoSingletonAuto<ProfileManager>.Instance.AbilityCards().Length > 3;

		buttonReshuffle.EnableButton(shuffleEnabled);
	}

	/// <summary>
	/// Reports the reshuffle purchase with the cash and gold amounts cached by the purchase helper;
	/// the server error text is attached only for rejections.
	/// </summary>
	void OnPurchaseReshuffleAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
	{
		string status = "";
		if (errorCode == AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected)
		{
			status = MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString();
		}

		MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(errorCode, status,
			"Card_Shuffle", "", 1, MenuMode_Helpers.cachedPurchaseCost_CashSpent,
			MenuMode_Helpers.cachedPurchaseCost_GoldSpent, 0);
	}

	/// <summary>
	/// A completed purchase raises the next price, blocks clicks and top strip buttons, recentres
	/// the fan, and plays "Range: Out". Its "Event: OutEnd" continues the shuffle in
	/// CardTimelineEventCallback.
	/// </summary>
	void OnPurchaseReshuffleDelegate(bool purchaseCancelled)
	{
		if (!purchaseCancelled)
		{
			costToReshuffle += MetaConstsManager.metaConsts.costToShuffleAbilities;
			SetShuffleButton(true);

			reshuffleIsActive = true;

			MoveToCenterCard();

			ModalTopStripDialog.SetIgnoreButtons(true);

			cardTimeline.PlayRange("Range: Out");
		}
		else
		{
			OnPurchaseReshuffleAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
		}
	}

	void OnClickReshuffle(UIControl uiControl)
	{
		if (reshuffleIsActive)
			return;

		MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();
		// The price is never passed below zero to the purchase helper.
		MenuMode_Helpers.AttemptPurchaseWithGold(ZALVATIA.Math.Max(0, costToReshuffle), OnPurchaseReshuffleDelegate);
	}


	//
	// Handle a mouse or touch event on our Play button
	//
	void OnClickPlay(UIControl uiControl)
	{
		if (reshuffleIsActive)
			return;

		transitionOut = true;

		MonoSingletonAuto<MetaAbilityManager>.Instance.RegisterCards(selectedCards, rejectedCards, lockedCards);

		UIManager.ProcessControlEvents = false;
		UIHelper.ShowServerWaitDialog();

		Fabric.EventManager.Instance.PostEvent("Hud/MissionLetsGo");

		// Consume these tutorials if they were active.
		if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("upgradeWeapon"))
		{
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("upgradeWeapon");
		}

		if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("customizeCharacter"))
		{
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("customizeCharacter");
		}

		if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("dailyLogin") &&
			UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.DailyLogin_Intro)
		{
			MonoSingletonAuto<TutorialEventManager>.Instance.Consume("dailyLogin");
		}

		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;

		ServerDataManager.ServerResponseDel responseDelegate = delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			if (!error)
			{
				// The cards are snapshot only after the server accepts the start.
				MenuController.SetMode(MenuController.MenuModes.exit);
				// Remember what we had
				MonoSingletonAuto<ProfileManager>.Instance.SnapshotCards();
			}
			else
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
		};

		if (isPVPMission)
		{
			MonoSingletonAuto<MissionManager>.Instance.RequestProceedPVPMission(missionData.UID(), pvpOpponentID, pvpOpponentName, responseDelegate);
		}
		else if (MonoSingletonAuto<PVPManager>.Instance.IsPVPStage(missionData.UID()))
		{
			MonoSingletonAuto<MissionManager>.Instance.RequestProceedPVPTestMission(missionData.UID(), pvpOpponentID, responseDelegate);
		}
		else
		{
			MonoSingletonAuto<MissionManager>.Instance.RequestProceedMission(missionData.UID(), missionData.SelectedStage(), skippedRequirements, missionData.EntryRequirementsGoldCost(), responseDelegate);
		}
	}
	
	public void PerformOnGUI()
	{
		// Allow the base class to handle anything standard
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}

	//
	// Perform modal scene setup
	//
	void InitMenuScene(MenuController menuController)
	{
		MenuController.DisableAllCameras();

		// Enable a camera.
		var cameraNode = MenuController.GetSceneCamera(modeScene);
		cameraNode.GetComponent<Camera>().enabled = true;

		// setup the Hierarchy now with the correct default camera prior to creating icons etc (which use the hierarchyCamera for Rects)
		MenuController.SetUIRootCamera(modeScene);

		for (int i = 0; i < selectedCards.Length; i++)
		{
			selectedCards[i] = (MetaID)string.Empty;
		}
		
		for (int i = 0; i < lockedCards.Length; i++)
		{
			lockedCards[i] = (MetaID)string.Empty;
		}

		foreach (var lockIcon in lockIcons)
		{
			lockIcon.SetActive(false);
		}

		foreach (var card in cardTimelineThreadCards)
		{
			card.enabled = true;
		}

		foreach (var cardSlot in cardSlots)
		{
			cardSlot.GetObject().GetComponent<UIElement>().ZIndex = cardZBase;
		}

		SetupShuffleButton(false);

		if (MonoSingletonAuto<TutorialEventManager>.Instance.GetActive(TutorialEventManager.FirstCardShuffle()) != null
			&& MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial)
		{
			// Players at progression 9 or more skip the first card shuffle tutorial; others are
			// shown its intro dialog.
			if (MonoSingletonAuto<ProfileManager>.Instance.Commodity("commodityProgression") >= 9)
			{
				MonoSingletonAuto<TutorialEventManager>.Instance.Consume(TutorialEventManager.FirstCardShuffle());
			}
			else
			{
				TutorialDialog.DoFirstCardShuffle_JobBoostersIntro();
			}
		}

		if (UITutorialArrowHelpers.GetFocusOn_JobCards_Play(missionData.UID(), missionData.SelectedStage()))
		{
			UITutorialArrow.Track(buttonPlay.GetUIButton(),
				UITutorialArrow.Position.LeftEdge,
				UITutorialArrow.ZTrack.Relative, 10);
		}
	}

	/// <summary>
	/// Shows or hides the button with the current price and clears reshuffleIsActive. The button is
	/// clickable only when enable is true, the tutorial allows shuffling, and more than three
	/// ability cards are owned.
	/// </summary>
	void SetupShuffleButton(bool enable)
	{
		SetShuffleButton(enable);

		reshuffleIsActive = false;
		bool shuffleEnabled = UITutorialArrowHelpers.Get_JobCards_CanShuffleCards(missionData.UID(), missionData.SelectedStage())
						   && MonoSingletonAuto<ProfileManager>.Instance.AbilityCards().Length > 3;

		buttonReshuffle.EnableButton(shuffleEnabled && enable);
	}

	/// <summary>
	/// A positive price shows the number, the gold icon and green colours. Zero or less shows the
	/// free label in orange with a wider text margin.
	/// </summary>
	void SetShuffleButton(bool enable)
	{
		if (enable)
		{
			buttonReshuffle.SetVisibility(UIElement.VisibilityType.Visible);
			buttonReshuffle.GetUITextBlock().Visibility = UIElement.VisibilityType.Visible;
			if (costToReshuffle > 0)
			{
				buttonReshuffle.SetText(string.Format("{0}", ZALVATIA.Math.Max(0, costToReshuffle)));
				uiImageShuffleGold.Visibility = UIElement.VisibilityType.Visible;
				buttonReshuffle.SetColours(new Color32(0, 140, 56, 255), new Color32(0, 112, 56, 255));
				buttonReshuffle.GetUITextBlock().Margin.left = 12;
			}
			else
			{
				buttonReshuffle.SetText(TextManager.Msg("JOBCARDS_Free"));
				uiImageShuffleGold.Visibility = UIElement.VisibilityType.Collapsed;
				buttonReshuffle.SetColours(new Color32(255, 172, 18, 255), new Color32(201, 136, 0, 255));
				buttonReshuffle.GetUITextBlock().Margin.left = 16;
			}
		}
		else
		{
			buttonReshuffle.SetVisibility(UIElement.VisibilityType.Hidden);
			buttonReshuffle.GetUITextBlock().Visibility = UIElement.VisibilityType.Hidden;
		}
	}

	//
	// Select initial cards
	//
	void SelectInitialCards()
	{
		usedCards.Clear();
		rejectedCards.Clear();

		if (MonoSingletonAuto<ProfileManager>.Instance.RandomAbilities != null)
			selectedCards = MonoSingletonAuto<ProfileManager>.Instance.RandomAbilities.ToArray();
		else
			selectedCards = new MetaID[3] { (MetaID)string.Empty, (MetaID)string.Empty, (MetaID)string.Empty };

		PopulateCards();
	}

	//
	// Synchronize the card slot UI with the generated cards
	//
	void PopulateCards()
	{
		for (int i = 0; i < cardSlots.Count; i++)
		{
			if (i < selectedCards.Length && selectedCards[i].Valid())
			{
				if (!lockedCards[i].Valid())
				{
					cardSlots[i].Populate(selectedCards[i]);
					cardSlots[i].SetActive(true);
				}
				
			}
			else
			{
				cardSlots[i].SetActive(false);
			}
		}
	}

	//
	// Tear down the card slot UIs
	//
	void CleanUpCards(bool forceClean)
	{
		for (int i = 0; i < cardSlots.Count; i++)
		{
			if (i < selectedCards.Length && selectedCards[i].Valid())
			{
				if (!lockedCards[i].Valid() || forceClean)
				{
					cardSlots[i].CleanUp();
				}
			}
		}
	}

	/// <summary>
	/// Sends every selected card that is not locked to the server for replacement and records them
	/// as rejected. The reply replaces the whole selection, refills the unlocked slots, and
	/// requests "Range: In". The analytics success is logged before the error flag is checked.
	/// </summary>
	void SelectRandomCards()
	{
		UIHelper.ShowServerWaitDialog();

		var removedCards = selectedCards.Except(lockedCards).ToArray();

		rejectedCards.AddRange(removedCards);

		MonoSingletonAuto<ProfileManager>.Instance.RequestAbilityRandomShuffle(removedCards, (bool error) =>
			{
				OnPurchaseReshuffleAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Ok);
				
				usedCards.Clear();

				selectedCards = MonoSingletonAuto<ProfileManager>.Instance.RandomAbilities.ToArray();

				PopulateCards();

				playRangeIn = true;
				if (error)
				{
					ServerErrorHandler.ProcessServerError();
				}
			});
	}

	void RegisterEventListeners()
	{
	}

	void RemoveEventListeners()
	{
	}

	//
	// Handle timeline events
	//
	ZALVATIA.TimelineEventCallbackData.ReturnType CardTimelineEventCallback(ZALVATIA.TimelineEventCallbackData cbData)
	{
		if (cbData.EventType ==  ZALVATIA.TimelineEventCallbackData.Type.Event)
		{
			if(cbData.TimelineEvent.name == "Event: OutEnd")
			{
				if(reshuffleIsActive)
				{
					CleanUpCards(false);
					SelectRandomCards();
					UIHelper.ShowServerWaitDialog();
					return ZALVATIA.TimelineEventCallbackData.ReturnType.TimeModified;
				}
			}
			else if(cbData.TimelineEvent.name == "Event: InEnd")
			{
				if(reshuffleIsActive)
				{
					reshuffleIsActive = false;
					ModalTopStripDialog.SetIgnoreButtons(false);
				}
			}
		}

		return ZALVATIA.TimelineEventCallbackData.ReturnType.Continue;
	}

	// Connect to Unity3d's Asset Management system
	protected override string[] DoEnumerateScenes()
	{
		return new string[]{modeScene};
	}
}
