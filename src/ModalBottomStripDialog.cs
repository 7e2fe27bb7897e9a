/*
 * Runs the bottom navigation strip: a row of menu buttons in a horizontal scroll viewer, each with
 * a notification icon. The static methods find the one strip through MenuController's common
 * elements, then show it, hide it, or record and restore its visibility for back-button
 * navigation. Start builds two parallel lists, buttons and icons, that share a slot index through
 * buttonIDtoSlot. It then orders the buttons' columns from meta constants. Button handlers do not
 * switch menus themselves: ToggleMode only records highlightMenuMode and transitionToMenuMode.
 * Update first moves the highlight, and on a later frame calls MenuController.TransitionToMode.
 * Each frame, Update also refreshes enabled states, the tutorial arrow, the icons and scroll
 * snapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class ModalBottomStripDialog : MonoBehaviour
{
    /// <summary>
    /// Applied to the strip's child every time Enable runs, so the strip gets its draw order back
    /// even if something changed it while hidden.
    /// </summary>
    private static readonly int requiredZIndex = 100;
    private static readonly Color highlightImage = Color.white;
    private static readonly Color highlightText = Color.white;

    /// <summary>
    /// When set, all six notification icons that Update refreshes are forced on, whatever their
    /// real conditions say.
    /// </summary>
    public bool debugShowNotificationIcon = false;

    /// <summary>
    /// The integer values of these members are the ids read from bottomStripRibbonOrder in Start,
    /// so reordering them changes which button each configured id means. For example, Cartel is 0
    /// and Home is 3. Chat, Inbox and Objectives are never given a slot in Start, so any lookup for
    /// them finds nothing and is skipped.
    /// </summary>
    private enum ButtonID
    {
        Cartel,  
        Chat,
        Gacha,
        Home,
        Inbox,
        JobList,
        Objectives,
        Profile,
        Wardrobe,
        Weapons,
        Options,
        Invite,
        CardCollection,
        VIP,
        Leaderboards,
    };

    private UIRoot uiDialogRoot = null;
    private UIScrollViewer uiScrollViewer = null;

    /// <summary>
    /// Width of the last highlighted button. It stays 0 until a highlight has produced a non-empty
    /// rect, and scroll snapping in Update waits for it to become positive.
    /// </summary>
    private float buttonWidth = 0;

    /// <summary>
    /// Parallel to notificationIcons: the same index refers to one button and its icon. That index
    /// is what buttonIDtoSlot stores.
    /// </summary>
    private List<XUIButton> buttonRibbon = new List<XUIButton>();
    private Dictionary<ButtonID,int> buttonIDtoSlot = new Dictionary<ButtonID,int>();

    /// <summary>
    /// Set through SetIgnoreButtons. ToggleMode, OnButtonCartel and OnButtonJobList return early
    /// while it is true.
    /// </summary>
    private bool ignoreButtons = false;
    /// <summary>
    /// Mode to show as highlighted before MenuController has actually switched. Update clears it
    /// once GetMode reports that same mode.
    /// </summary>
    private MenuController.MenuModes highlightMenuMode = MenuController.MenuModes.noMode;
    /// <summary>
    /// Pending mode change. Update hands it to MenuController only on a frame where the highlight
    /// did not change.
    /// </summary>
    private MenuController.MenuModes transitionToMenuMode = MenuController.MenuModes.noMode;
    /// <summary>
    /// Mode whose highlight was last applied. Resetting it to noMode forces Update to re-evaluate
    /// every button on its next run.
    /// </summary>
    private MenuController.MenuModes lastGoodMenuMode = MenuController.MenuModes.noMode;
    /// <summary>
    /// Last mode seen by the tutorial-arrow check. It lets Update place the arrow once per mode
    /// change instead of every frame.
    /// </summary>
    private MenuController.MenuModes lastGoodTutorialMode = MenuController.MenuModes.noMode;

    private List<NotificationIcon> notificationIcons = new List<NotificationIcon>();


    /// <summary>
    /// Returns null when MenuController or its common elements are absent. It also returns null
    /// when uiElement_bottomStrip is not a UIRoot, because of the 'as' cast. Every static entry
    /// point checks for null and silently does nothing.
    /// </summary>
    private static UIRoot GetUIRoot()
    {
        if (MenuController.Instance != null && MenuController.Instance.uiCommonElements != null)
        {
            return MenuController.Instance.uiCommonElements.uiElement_bottomStrip as UIRoot;
        }
        return null;
    }

    /// <summary>
    /// The dialog component lives on the same GameObject as the strip's UIRoot. This is how the
    /// static methods reach instance state.
    /// </summary>
    private static ModalBottomStripDialog GetDialog()
    {
        UIRoot uiRoot = GetUIRoot();
        if (uiRoot != null)
        {
            return uiRoot.GetComponent< ModalBottomStripDialog >();
        }
        return null;
    }

    public static void Enable()
    {
        UIRoot uiRoot = GetUIRoot();
        if (uiRoot != null)
        {
            uiRoot.Activate(true);
            // Update stops running while this GameObject is inactive, so highlight, icon and
            // snapping logic resume only after this call.
            uiRoot.gameObject.SetActive(true);
            uiRoot.Child.ZIndex = requiredZIndex;
        }
    }

    public static void Disable()
    {
        ModalBottomStripDialog dialog = GetDialog();
        if (dialog != null)
        {
            // Clearing both remembered modes makes the first Update after the next Enable redo the
            // button highlights and the tutorial arrow, even if the mode has not changed.
            dialog.lastGoodMenuMode = MenuController.MenuModes.noMode;
            dialog.lastGoodTutorialMode = MenuController.MenuModes.noMode;
        }

        UIRoot uiRoot = GetUIRoot();
        if (uiRoot != null)
        { 
            uiRoot.gameObject.SetActive(false);
        }
    }

    public static void SetIgnoreButtons(bool ignore)
    {
        ModalBottomStripDialog dialog = GetDialog();
        if (dialog != null)
        {
            dialog.ignoreButtons = ignore;
        }
    }

    /// <summary>
    /// Pushes whether the strip is currently shown, so LeaveUsingBackButton can restore it. If hide
    /// is true, the strip is then hidden. Calls are expected in Enter/Leave pairs that nest like a
    /// stack.
    /// </summary>
    public static void EnterUsingBackButton(bool hide)
    {
        UIRoot uiRoot = GetUIRoot();
        ModalBottomStripDialog dialog = GetDialog();
        if ((uiRoot != null) && (dialog != null))
        {
            // activeSelf is read before Disable runs, so the recorded value is the visibility from
            // before this screen was entered.
            dialog.stateStackWasVisible.Add(uiRoot.gameObject.activeSelf);
            if (hide)
            {
                Disable();
            }
        }
    }

    public static void LeaveUsingBackButton()
    {
        ModalBottomStripDialog dialog = GetDialog();
        if (dialog != null)
        {
            // If nothing was recorded, the strip is shown by default rather than left in whatever
            // state it is in.
            if (dialog.stateStackWasVisible.Count > 0)
            {
                // Takes the most recent entry, matching the last EnterUsingBackButton call.
                bool wasVisible = dialog.stateStackWasVisible.Pop(dialog.stateStackWasVisible.Count - 1);
                if (wasVisible)
                {
                    Enable();
                }
                else
                {
                    Disable();
                }
            }
            else
            {
                Enable();
            }
        }
    }

    /// <summary>
    /// True only when the strip is active in the hierarchy and its UIRoot currently has an input
    /// control. Being visible is not enough.
    /// </summary>
    public static bool GetHasFocus()
    {
        UIRoot uiRoot = GetUIRoot();
        if (uiRoot != null)
        {
            return uiRoot.gameObject.activeInHierarchy && (uiRoot.InputControl != null);
        }
        return false;
    }

    public static void ForceUpdate()
    {
        UIRoot uiRoot = GetUIRoot();
        if (uiRoot != null)
        {
            uiRoot.ForceUpdate();
        }
    }

    private void Start()
    {
		// The UIRoot kept here is the same object GetUIRoot returns through MenuController, when
		// the component sits on the bottom strip.
		uiDialogRoot = GetComponent<UIRoot>();
		if (uiDialogRoot == null)
		{

		}

        // Each NotificationIcon below receives this scroll viewer along with its button.
        uiScrollViewer = Helper.FindInChildren<UIScrollViewer>(gameObject, "ScrollViewer");

        {
            // Each block records the slot before adding, so the slot equals the button's index in
            // buttonRibbon. The paired icon, "Grid: NIcon n", is added at the same index. Buttons
            // are registered in this fixed order, regardless of the on-screen order set later.
            UIButton button = Helper.FindInChildren<UIButton>(gameObject, "Button: Cartel");
            {
                buttonIDtoSlot.Add(ButtonID.Cartel, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonCartel, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 0"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Gacha");
            {
                buttonIDtoSlot.Add(ButtonID.Gacha, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonGacha, XUIButton.StateType.AnimateBorderColours) );
				notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 1"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Home");
            {
                buttonIDtoSlot.Add(ButtonID.Home, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonHome, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 2"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Job List");
            {
                buttonIDtoSlot.Add(ButtonID.JobList, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonJobList, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 3"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Options");
            {
                buttonIDtoSlot.Add(ButtonID.Options, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton( button, OnButtonOptions, XUIButton.StateType.AnimateBorderColours ) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 4"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Profile");
            {
                buttonIDtoSlot.Add(ButtonID.Profile, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton( button, OnButtonProfile, XUIButton.StateType.AnimateBorderColours ) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 5"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Wardrobe");
            {
                buttonIDtoSlot.Add(ButtonID.Wardrobe, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonWardrobe, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 6"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Weapons");
            {
                buttonIDtoSlot.Add(ButtonID.Weapons, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonWeapons, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 7"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Invite");
            {
                buttonIDtoSlot.Add(ButtonID.Invite, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton( button, OnButtonInvite, XUIButton.StateType.AnimateBorderColours ) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 8"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: CardCollection");
            {
                buttonIDtoSlot.Add(ButtonID.CardCollection, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonCardCollection, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 9"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: VIP");
            {
                buttonIDtoSlot.Add(ButtonID.VIP, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonVIP, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 10"), uiScrollViewer, button) );
            }

            button = Helper.FindInChildren<UIButton>(gameObject, "Button: Leaderboards");
            {
                buttonIDtoSlot.Add(ButtonID.Leaderboards, buttonRibbon.Count);
				buttonRibbon.Add( new XUIButton(button, OnButtonLeaderboards, XUIButton.StateType.AnimateBorderColours) );
                notificationIcons.Add( new NotificationIcon(Helper.FindInChildren<UIElement>(gameObject, "Grid: NIcon 11"), uiScrollViewer, button) );
            }

            // Highlight colours and event handlers are installed only after all buttons exist.
            // Presses then reach the OnButton callbacks, which route through ToggleMode or their
            // own logic.
            foreach (XUIButton xuiButton in buttonRibbon)
            {
                xuiButton.SetHighlightColours(highlightImage, highlightText);
                xuiButton.InstallEventHandlers();
            }

            foreach (NotificationIcon ni in notificationIcons)
            {
                ni.SetUseParentMargin(true);
            }
        }

        {
            // Gives consecutive columns in the configured order. Ids without a slot are skipped
            // and consume no column. Example: an order of 3, 0, 9 puts Home in column 0, Cartel in
            // column 1 and Weapons in column 2. A button missing from the list keeps whatever
            // column it already had.
            int column = 0;
            foreach(int eID in MetaConstsManager.metaConsts.bottomStripRibbonOrder)
            {
                int idx = 0;
                if (buttonIDtoSlot.TryGetValue((ModalBottomStripDialog.ButtonID)eID, out idx))
                {
                    XUIButton xb = buttonRibbon[idx];
                    xb.GetUIButton().Column = column++;
                }
            }
        }

        // Forces the first Update to apply a highlight and evaluate the tutorial arrow.
        lastGoodMenuMode = MenuController.MenuModes.noMode;
        lastGoodTutorialMode = MenuController.MenuModes.noMode;
    }

    /// <summary>
    /// For a registered id, shows or hides the button's border line and sets its highlight. Only
    /// when the button is active does it write its render rect into activeRect. If several calls
    /// pass true, the last one decides the rect. Ids without a slot leave everything, including
    /// activeRect, unchanged.
    /// </summary>
    private void UpdateButtonState( ButtonID buttonID, bool isActive, ref Rect activeRect )
    {
        int slotID = 0;
        if (buttonIDtoSlot.TryGetValue(buttonID, out slotID))
        {
            buttonRibbon[slotID].GetUIBorderLine().gameObject.SetActive(isActive);
            buttonRibbon[slotID].HighlightButton(isActive);
            if ( isActive )
            {
                activeRect = UIUtility.CalculateRenderRect( buttonRibbon[slotID].GetUIButton() );
            }
        }
    }

    public void Update()
    {
        if ((uiScrollViewer != null) && (uiScrollViewer.Child != null))
        {
            // Yes this is a bit nuts, the change happens when the parent changes size
            // so, fine, sneak it in here.
            if (uiScrollViewer.Child.RenderSize.width <= uiScrollViewer.RenderSize.width)
            {
                // When the content fits, scrolling is disabled and the position is reset to zero,
                // so no stale offset remains. The check against the current visibility means the
                // reset happens once per change, not every frame.
                if (uiScrollViewer.HorizontalScrollBarVisibility != UIScrollViewer.ScrollBarVisibilityType.Disabled)
                {
                    uiScrollViewer.SetFocusPosition(Vector3.zero);
                    uiScrollViewer.SetTargetPosition(Vector3.zero);
                    uiScrollViewer.ScrollPosition = Vector2.zero;
                    uiScrollViewer.HorizontalScrollBarVisibility = UIScrollViewer.ScrollBarVisibilityType.Disabled;
                }
            }
            else
            {
                // Content wider than the viewer stays scrollable, but with no visible bar.
                if (uiScrollViewer.HorizontalScrollBarVisibility != UIScrollViewer.ScrollBarVisibilityType.Hidden)
                {
                    uiScrollViewer.HorizontalScrollBarVisibility = UIScrollViewer.ScrollBarVisibilityType.Hidden;
                }
            }
        }

        // A pending highlight takes priority over the live mode, so the pressed button lights up
        // before the transition happens.
        MenuController.MenuModes menuMode = highlightMenuMode;
        if (menuMode == MenuController.MenuModes.noMode)
        {
            menuMode = MenuController.GetMode();
        }
        // Once MenuController reaches the requested mode, the override is dropped and the live
        // mode drives the highlight again.
        if (highlightMenuMode == MenuController.GetMode())
        {
            highlightMenuMode = MenuController.MenuModes.noMode;
        }

        bool transitionMode = false;
        // Trace of a press: ToggleMode sets highlightMenuMode to gacha. On the next frame,
        // menuMode differs from lastGoodMenuMode, so highlights change and transitionMode blocks
        // the switch. On the following frame nothing changed, so the pending transition is sent.
        if (menuMode != lastGoodMenuMode)
        {
            lastGoodMenuMode = menuMode;
        
            transitionMode = true;

            // Starts as an empty rect. If no button matches menuMode, its width stays 0 and no
            // scrolling happens.
            Rect activeRect = Rect.MinMaxRect(0, 0, 0, 0);
            {
                UpdateButtonState(ButtonID.CardCollection, menuMode == MenuController.MenuModes.cardCollection, ref activeRect);
                UpdateButtonState(ButtonID.Cartel, (menuMode == MenuController.MenuModes.cartel) || (menuMode == MenuController.MenuModes.cartelUtils), ref activeRect);
                UpdateButtonState(ButtonID.Gacha, menuMode == MenuController.MenuModes.gacha, ref activeRect);
                UpdateButtonState(ButtonID.Home, menuMode == MenuController.MenuModes.mainMenu, ref activeRect);
                UpdateButtonState(ButtonID.Invite, menuMode == MenuController.MenuModes.invite, ref activeRect);
                // The job list button follows whichever mode GetJobListMode reports, not a fixed
                // enum value.
                UpdateButtonState(ButtonID.JobList, menuMode == MenuController.GetJobListMode(), ref activeRect);
                UpdateButtonState(ButtonID.Leaderboards, menuMode == MenuController.MenuModes.leaderboards, ref activeRect);
                UpdateButtonState(ButtonID.Objectives, menuMode == MenuController.MenuModes.objectives, ref activeRect);
                UpdateButtonState(ButtonID.Options, menuMode == MenuController.MenuModes.options, ref activeRect);
                UpdateButtonState(ButtonID.Profile, menuMode == MenuController.MenuModes.profile, ref activeRect);
                UpdateButtonState(ButtonID.Wardrobe, menuMode == MenuController.MenuModes.character, ref activeRect);
                UpdateButtonState(ButtonID.Weapons, menuMode == MenuController.MenuModes.weapon, ref activeRect);
            }

            // Scroll, if possible, to fully view the selected buttons.
            if (activeRect.width > 0)
            {
                buttonWidth = activeRect.width;
                float visMin = activeRect.xMin;
                float visMax = activeRect.xMax;
                float visWidth = activeRect.width;
                // Scrolls left if the button starts within half a button width of the left edge.
                // Example: width 100 and xMin 20 give an offset of 20 - 50 = -30. The target
                // becomes the current scroll x minus 30, never below 0.
                if (visMin < (visWidth * 0.5f))
                {
                    float trackOffset = (visMin - visWidth * 0.5f);
                    float wantedOffset = uiScrollViewer.ScrollPosition.x + trackOffset;
                    uiScrollViewer.SetTargetPosition(new Vector3(Mathf.Max(0, wantedOffset), 0, 0));
                }
                else if (visMax > (uiScrollViewer.Root.Width - visWidth * 0.5f))
                {
                    float trackOffset = (visMax - (uiScrollViewer.Root.Width - visWidth * 0.5f));
                    float wantedOffset = uiScrollViewer.ScrollPosition.x + trackOffset;
                    uiScrollViewer.SetTargetPosition(new Vector3(Mathf.Max(0, wantedOffset), 0, 0));
                }
                else
                {
                }
            }
        }

        {
            int slotID = 0;
            if (buttonIDtoSlot.TryGetValue(ButtonID.JobList, out slotID))
            {
                // Enabled only while MissionManager reports missions available. This is
                // re-evaluated every frame.
                buttonRibbon[slotID].EnableButton( MonoSingletonAuto<MissionManager>.Instance.MissionsAvailable() );
            }
        }

        {
            int slotID = 0;
            if (buttonIDtoSlot.TryGetValue(ButtonID.Leaderboards, out slotID))
            {
                // Enabled if at least one of the six leaderboard types is switched on in the meta
                // constants.
                buttonRibbon[slotID].EnableButton(MetaConstsManager.metaConsts.leaderboardsActive_TopCartels || 
                                                    MetaConstsManager.metaConsts.leaderboardsActive_CartelKings ||
                                                    MetaConstsManager.metaConsts.leaderboardsActive_BestCriminals ||
                                                    MetaConstsManager.metaConsts.leaderboardsActive_CrimeLeague ||
                                                    MetaConstsManager.metaConsts.leaderboardsActive_HighestRank||
                                                    MetaConstsManager.metaConsts.leaderboardsActive_HallOfFame );
            }
        }

        // Follows the live mode, not the highlight override, so the arrow is placed after a
        // transition actually completes.
        if (lastGoodTutorialMode != MenuController.GetMode())
        {
            lastGoodTutorialMode = MenuController.GetMode();

            // Add tutorial callout, if required.
            MenuController.MenuModes focusOnMenuMode = UITutorialArrowHelpers.GetFocusOn_BottomStripMode();
            if (focusOnMenuMode != MenuController.MenuModes.noMode)
            {
                bool found = false;
                int slotID = 0;
                // Only the job list, cartel and cartel utilities, weapon and character modes map
                // to a button. Any other focus mode sets no arrow.
                switch(focusOnMenuMode)
                {
                    case MenuController.MenuModes.jobListV2 : found = buttonIDtoSlot.TryGetValue(ButtonID.JobList, out slotID); break;
                    case MenuController.MenuModes.cartel : 
                    case MenuController.MenuModes.cartelUtils : found = buttonIDtoSlot.TryGetValue(ButtonID.Cartel, out slotID); break;
                    case MenuController.MenuModes.weapon : found = buttonIDtoSlot.TryGetValue(ButtonID.Weapons, out slotID); break;
                    case MenuController.MenuModes.character : found = buttonIDtoSlot.TryGetValue(ButtonID.Wardrobe, out slotID); break;
                }

                if (found)
                {
                    UITutorialArrow.Track( buttonRibbon[slotID].GetUIButton(),
                                            UITutorialArrow.Position.Above,
                                            UITutorialArrow.ZTrack.Relative,
                                            10 );
                }
            }
        }

		// Direct indexing, unlike the TryGetValue lookups above: these six ids must have been
		// registered in Start.
		notificationIcons[buttonIDtoSlot[ButtonID.Gacha]].Update(NotifyIcon_Gacha.GetHasNewEvent() || debugShowNotificationIcon);
        notificationIcons[buttonIDtoSlot[ButtonID.JobList]].Update(MenuMode_JobList_v2.GetHasRewardsToBeCollected() || debugShowNotificationIcon);
        notificationIcons[buttonIDtoSlot[ButtonID.Profile]].Update(NotifyIcon_Profile.GetHasNewContent() || debugShowNotificationIcon);
        notificationIcons[buttonIDtoSlot[ButtonID.Weapons]].Update(NotifyIcon_Weapons.GetHasNewContent() || debugShowNotificationIcon);
        notificationIcons[buttonIDtoSlot[ButtonID.Wardrobe]].Update(NotifyIcon_Character.GetHasNewContent() || debugShowNotificationIcon);
        notificationIcons[buttonIDtoSlot[ButtonID.Leaderboards]].Update(MonoSingletonAuto<LeaderboardUIManager>.Instance.GetShowNotify_HallOfFame() || debugShowNotificationIcon);

        // Snaps to button boundaries only while the user is not interacting with the viewer, and
        // only once a button width is known from a highlight.
        if ((uiScrollViewer.HasFocus == false) && (buttonWidth > 0))
        {
            float coverLeftThreshold = 0.49f; // Prefer to over-track on the left slightly.
            Rect visibleArea = UIUtility.CalculateRenderRect( uiScrollViewer );
            // Example: width 100, viewer 450 wide, 12 buttons, target x 230. The raw offset is 230
            // + 49 = 279, so approxIndex is 2.79.
            float rawScrollLeftOffset = Mathf.Max( 0, uiScrollViewer.GetTargetPosition().x + (buttonWidth * coverLeftThreshold) );
            float approxIndex = rawScrollLeftOffset / buttonWidth;
            // With the same numbers: floor(12 - 4.5 + 0.49) = 7. Indices beyond this jump straight
            // to buttonCount + 1.
            int buttonCount = Mathf.FloorToInt( (float)buttonRibbon.Count - visibleArea.width / buttonWidth + coverLeftThreshold );
            int nearestIndex = ( approxIndex > buttonCount ) ? ( buttonCount + 1 ) : Mathf.RoundToInt( approxIndex ); // Easist option, just move with a bigger threshold.
            // Continuing: round(2.79) = 3, so the offset is (3 - 0.49) × 100 = 251. The upper
            // clamp is 12.49 × 100 - 450 = 799, so 251 stands.
            float snappedScrollLeftOffset = ( (float)nearestIndex - coverLeftThreshold ) * buttonWidth;
            snappedScrollLeftOffset = Mathf.Clamp( snappedScrollLeftOffset, 0, (float)( buttonRibbon.Count + coverLeftThreshold ) * buttonWidth - visibleArea.width );
            uiScrollViewer.SetTargetPosition( new Vector3( snappedScrollLeftOffset, 0, 0) );
        }

        // A mode change is never requested on the same frame the highlight changed. This gives the
        // strip one frame to show the new selection.
        if (transitionMode == false)
        {
            if (transitionToMenuMode != MenuController.MenuModes.noMode)
            {
                MenuController.MenuModes transitionId = transitionToMenuMode;
                // Cleared before the call, so the request is sent once even if TransitionToMode
                // leads back into this dialog.
                transitionToMenuMode = MenuController.MenuModes.noMode;
                MenuController.TransitionToMode(transitionId);
            }
        }
    }
    
    /// <summary>
    /// Visibility stack for back-button navigation. EnterUsingBackButton pushes to it and
    /// LeaveUsingBackButton pops from it.
    /// </summary>
    private List<bool> stateStackWasVisible = new List<bool>();

    /// <summary>
    /// Common path for most buttons. It does not switch modes itself: it only sets
    /// highlightMenuMode and transitionToMenuMode for Update to act on later.
    /// </summary>
    private void ToggleMode(MenuController.MenuModes newMode)
    {
        if (ignoreButtons)
        {
            // We are in a state where we want to ignore the button presses.
            return;
        }

        if (MenuController.GetMode() == MenuController.MenuModes.noMode)
        {
            // No UI interaction, we will come back to this state at some point once the UI is active again.
            return;
        }

        // Closes the home menu's lists before the mode stack is cleared and any switch is queued.
        if (MenuController.GetMode() == MenuController.MenuModes.mainMenu)
        {
            MenuMode_MainMenu mode_MainMenu = MenuController.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
            mode_MainMenu.CloseLists();
        }

        MenuController.ResetModeStack(); // Always clear the stack for 'bottom strip' menu navigaiton.

		// Pressing the button of the mode already shown acts as a toggle back home. It queues
		// mainMenu and removes the tutorial arrow, unless already home. Either way, the home menu
		// is refocused.
		if (MenuController.GetMode() == newMode)
		{
            if (MenuController.GetMode() != MenuController.MenuModes.mainMenu)
            { 
			    highlightMenuMode = MenuController.MenuModes.mainMenu;
                transitionToMenuMode = MenuController.MenuModes.mainMenu;
                UITutorialArrow.Remove();
            }

            MenuMode_MainMenu mode_MainMenu = MenuController.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
            mode_MainMenu.FocusOnHomeState();
		}
		else
		{
            UITutorialArrow.Remove();
            switch (newMode)
            {
                // Chat opens directly, with no highlight and no deferred transition.
                case MenuController.MenuModes.chat: MenuMode_Chat.Show(); break;
                default:
                    highlightMenuMode = newMode;
                    transitionToMenuMode = newMode;
                    break;
            }
		}

    }

    /// <summary>
    /// The cards are loaded from the profile before ToggleMode's guards run. This happens even when
    /// ToggleMode then ignores the press.
    /// </summary>
    private void OnButtonCardCollection(UIControl uiControl)
    {
        MenuMode_CardCollection.SetCardsFromProfile();
        ToggleMode(MenuController.MenuModes.cardCollection);
    }

    private void OnButtonCartel(UIControl uiControl)
    {
        if (ignoreButtons)
        {
            // We are in a state where we want to ignore the button presses.
            return;
        }

        // While the player owns no "blueprintCartelMansion", the cartel cannot be opened. An info
        // dialog is shown instead, and no mode changes. Its description depends on whether a
        // property card resolves to that blueprint id.
        if (PlayerMapManager.GetNumberOwned("blueprintCartelMansion") == 0)
        {
            MetaCard[] propertyCards = MonoSingletonAuto<ProfileManager>.Instance.PropertyCards();
            bool hasBlueprint = propertyCards.FindIndex(0, (x) => MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(x.externalID) == "blueprintCartelMansion") >= 0;
            
            ModalDialog infoDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");

            // The dialog opens only if it is found and its camera can be set to the current
            // primary menu scene. Otherwise the press does nothing visible.
            if ( infoDialog != null && infoDialog.SetDialogCamera( MenuController.CurrentPrimaryMenuScene() ) )
            {
                infoDialog.SetActionHandler( null, true );
                infoDialog.SetCloseHandler( null, true );
                infoDialog.InvokeDialogForText(TextManager.Msg("CARTEL_NotAvailable_Title"), TextManager.Msg(hasBlueprint ? "CARTEL_NotAvailable_HasBlueprintDesc" : "CARTEL_NotAvailable_Desc"), TextManager.Msg("CARTEL_NotAvailable_ButtonText"));
            }

            return;
        }

        if (MenuController.GetMode() == MenuController.MenuModes.mainMenu)
        {
            MenuMode_MainMenu mode_MainMenu = MenuController.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
            mode_MainMenu.CloseLists();
        }

        MenuController.ResetModeStack();

        // With a valid cartel id, this handler does the home toggle itself instead of going
        // through ToggleMode. Pressing while in cartel goes home; any other mode opens that cartel
        // directly. Without a cartel, the cartel utilities mode goes through ToggleMode and its
        // guards.
        if (MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid())
		{
			// We will always re-fetch the cartel details (places where we don't might be better to navigate to a particular page)
			if (MenuController.GetMode() == MenuController.MenuModes.cartel)
			{
			    highlightMenuMode = MenuController.MenuModes.mainMenu;
                transitionToMenuMode = MenuController.MenuModes.mainMenu;
                MenuMode_MainMenu mode_MainMenu = MenuController.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
                mode_MainMenu.FocusOnHomeState();
			}
			else
			{
				MenuMode_Cartel.ShowWithCartel(MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID);
			}
		}
        else
        {
            ToggleMode(MenuController.MenuModes.cartelUtils);
        }
    }

    private void OnButtonGacha(UIControl uiControl)
    {
        ToggleMode(MenuController.MenuModes.gacha);
    }

    private void OnButtonHome(UIControl control)
    {
        ToggleMode(MenuController.MenuModes.mainMenu);
    }

    private void OnButtonInvite(UIControl uiControl)
    {
        ToggleMode(MenuController.MenuModes.invite);
    }

    private void OnButtonJobList(UIControl uiControl)
    {
        if (ignoreButtons)
        {
            // We are in a state where we want to ignore the button presses.
            return;
        }

        // If a tutorial starts in place of the job list, the press ends here and no mode is
        // queued.
        if (UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuController.GetJobListMode()))
        {
            return;
        }

        // Job card UI stays off while the first-card-shuffle tutorial event is pending, and is
        // turned back on otherwise. This is set before the mode is queued.
        if (MonoSingletonAuto< TutorialEventManager >.Instance.IsPending(TutorialEventManager.FirstCardShuffle()))
        {
            MonoSingleton<MenuController>.Instance.JobCardsUIEnabled = false;
        }
        else
        {
            MonoSingleton<MenuController>.Instance.JobCardsUIEnabled = true;
        }

        ToggleMode(MenuController.GetJobListMode());
    }

    private void OnButtonLeaderboards(UIControl uiControl)
    {
        ToggleMode(MenuController.MenuModes.leaderboards);
    }

    private void OnButtonObjectives(UIControl uiControl)
    {
        ToggleMode(MenuController.MenuModes.objectives);
    }

    private void OnButtonOptions(UIControl uiControl)
    {
        ToggleMode(MenuController.MenuModes.options);
    }

    private void OnButtonProfile(UIControl control)
    {
        ToggleMode(MenuController.MenuModes.profile);
    }
    
    private void OnButtonWardrobe(UIControl uiControl)
    {
        ToggleMode(MenuController.MenuModes.character);
    }

    private void OnButtonWeapons(UIControl uiControl)
    {
        ToggleMode(MenuController.MenuModes.weapon);
    }
    
    /// <summary>
    /// Opens the VIP dialog directly, with no ignoreButtons check, highlight or mode change. No
    /// UpdateButtonState call covers VIP, so it is never highlighted.
    /// </summary>
    private void OnButtonVIP(UIControl uiControl)
    {
        ModalVIPDialog.Invoke(false);
    }
}
