/*
 * Drives the strip across the top of the menu screens. Start finds its child widgets by name,
 * Populate fills them once, and Update then moves the shown health, XP and level, and four
 * currency counts toward the profile's real values every frame. The shown values live in static
 * fields, so a new instance picks up where the last one left off; OnBeginBootFlow clears them, and
 * the next Populate reads them again from the profile. Other code reaches the one instance through
 * static methods that find it via the menu controller's top-strip root, and those methods do
 * nothing or return null when it is missing. Back-button state and depth are kept on push/pop
 * stacks, so each ShowBackButton or PromoteDepth should be matched in reverse order by a
 * HideBackButton or RevertDepth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZALVATIA;

public sealed class ModalTopStripDialog : MonoBehaviour
{
    /// <summary>
    /// Cached in Start from this object's own UIRoot component; the static methods reach the root
    /// through the menu controller instead.
    /// </summary>
    private UIRoot uiDialogRoot;
    private UIImage uiImageHealthBar;
    private UITextBlock uiTextBlockLevelIndex;
    private UIImage uiImageLevelBar;
    private UIElement uiElementSoftCurrency;
    private UIElement uiElementHardCurrency;
    private UIElement uiElementTokenCurrency;
    private UIElement uiElementTrophyCurrency;
    private UITextBlock uiTextBlockSoftCurrency;
    private UITextBlock uiTextBlockHardCurrency;
    private UITextBlock uiTextBlockTokenCurrency;
    private UITextBlock uiTextBlockTrophyCurrency;
    /// <summary>
    /// Bound in Start to the soft-currency progress grid. Update resets its range to 0..cash cap
    /// every frame, so the fill shows cash as a fraction of the cap.
    /// </summary>
    private XUIProgressBar progressSoftCurrency = new XUIProgressBar();
    /// <summary>
    /// Border of the progress fill; Update sets its colour, pulsing it while cash sits at the cap.
    /// </summary>
    private UIBorder uiBorderSoftCurrencyProgressValue; 
    /// <summary>
    /// Two-column grid; Update collapses the second column to zero width when PVP is not playable
    /// and restores it when it is.
    /// </summary>
    private UIGrid uiGridTokensAndTrophies;

    private XUIButton buttonBack = new XUIButton();
    private XUIButton buttonBuyHardCurrency = new XUIButton();
    private XUIButton buttonChat = new XUIButton();
    private XUIButton buttonHardCurrency = new XUIButton();
    private XUIButton buttonHealth = new XUIButton();
    private XUIButton buttonLevel = new XUIButton();
    private XUIButton buttonSoftCurrency = new XUIButton();
    private XUIButton buttonTokenCurrency = new XUIButton();
    private XUIButton buttonTrophyCurrency = new XUIButton();
    /// <summary>
    /// Timeline components read from the currency buttons' objects; Update rewinds them to 0 to
    /// replay an animation while a count is climbing.
    /// </summary>
    private ZALVATIA.TimelineController timelineHardCurrency;
    private ZALVATIA.TimelineController timelineSoftCurrency;
    private ZALVATIA.TimelineController timelineTokenCurrency;
    private ZALVATIA.TimelineController timelineTrophyCurrency;

    /// <summary>
    /// Saved ZIndex values: PromoteDepth pushes one and RevertDepth removes one.
    /// </summary>
    private List<int>      stateStackZDepth                = new List<int>();
    /// <summary>
    /// Whether chat, health and level are enabled under the current back-button state; saved on the
    /// stack below by each ShowBackButton.
    /// </summary>
    private bool           otherButtonsAreActive           = true;
    /// <summary>
    /// These three lists work as parallel stacks. ShowBackButton pushes one entry onto each and
    /// HideBackButton pops one from each, so their counts must stay equal.
    /// </summary>
    private List<bool>     stateStackIsBackActive          = new List<bool>();
    private List<bool>     stateStackOtherButtonsAreActive = new List<bool>();
    private List<Action<UIControl>> stateStackBackHandler  = new List<Action<UIControl>>();
    /// <summary>
    /// Created in Start; lit each frame when chat or inbox has something pending, or when
    /// debugShowNotificationIcon is set.
    /// </summary>
    private NotificationIcon chatNotificationIcon = null;
    /// <summary>
    /// Update pauses the animators while this is later than DateTime.Now; starting at Now lets
    /// animation run from the first frame.
    /// </summary>
    private DateTime       delayUpdateUntil                = DateTime.Now;

    // The cash progress bar pulses when the player's cash reaches the cap.
    private Color cashBarNormalColor = new Color(0.19607843f, 0.5411765f, 0.30588236f);
    private Color cashBarPulseColor  = new Color(1f, 0.25f, 0.25f);
    /// <summary>
    /// Reused every frame to hold the blended pulse colour, so no new Color is built per frame.
    /// </summary>
    private Color tweenColor = new Color();

    // In some situations (e.g. level up into a promotion), we want to continue showing the old level number,
    // until the rewards being awarded are actually applied to the player level.
    // This flag is used to achieve that.
    private Action<UIControl> onClickBackButton   = null;
    /// <summary>
    /// Current back-button state. ShowBackButton saves it before overwriting it and HideBackButton
    /// restores it.
    /// </summary>
    private bool              backButtonIsActive  = false;
    private bool              showLevelPromotionRewardsOnRollover = false;
    /// <summary>
    /// Set through SetIgnoreButtons. While true, the back, buy, health, level and chat handlers and
    /// the Android back key return early; the currency tooltips don't check it.
    /// </summary>
    private bool              ignoreButtons       = false;
    /// <summary>
    /// Re-entry guard for OnButtonChat; every exit path of that handler sets it back to false.
    /// </summary>
    private bool              processingChatButton= false;
    /// <summary>
    /// Seconds that build up only while cash is at the cap; it drives the two-second pulse cycle.
    /// </summary>
    private float             pulseTimer;
    
    /// <summary>
    /// Moves a displayed integer toward a live value at a per-second rate equal to the whole gap,
    /// so any change takes about one second. A new target is only taken once the previous move has
    /// finished, so changes that arrive mid-move are picked up afterward.
    /// </summary>
    private class TweenIntValue
    {
        private bool  isValid;
        private float current;
        private int   target;
        private float delta;
        private string incSound;
        private int prevTarget;
        
        /// <summary>
        /// Starts with the shown value equal to the given one and no motion. The optional sound
        /// event is posted when a new target is taken.
        /// </summary>
        public TweenIntValue( int value, string sound = null )
        {
            current   = value;
            target    = 0;
            delta     = 0;
            incSound = sound;
            isValid   = true;
        }

        /// <summary>
        /// Rounds the float position to the nearest integer, so 149.6 shows as 150.
        /// </summary>
        public int WorkingValue()
        {
            return Mathf.RoundToInt( current );
        }

        /// <summary>
        /// Returns true while the value is moving, including the frame it lands on the target, and
        /// false when idle. When idle and the live value differs, the call only sets up the move
        /// and returns false, so motion starts on the next call. Example: current 100 and actual
        /// 150 give delta 50 per second; at 60 fps each call adds about 0.83, reaching 150 after
        /// about one second and clamping there.
        /// </summary>
        public bool Update( float timeDelta, int actualValue )
        {
            if( isValid == true )
            {
                if( delta < 0 )
                {
                    // Moving down: step by the negative rate, then clamp so the value can't pass
                    // below the target.
                    current += delta * timeDelta;
                    if( current < target )
                    {
                        current = target;
                        delta   = 0;
                    }

                    return true;
                }
                else if( delta > 0 )
                {
                    // Moving up: same step, clamped at the target; delta returns to 0 there, which
                    // makes the tweener idle again.
                    current += delta * timeDelta;
                    if( current > target )
                    {
                        current = target;
                        delta   = 0;
                    }

                    return true;
                }
                else if( current != (float)actualValue )
                {
                    // Rate equals the full gap per second, which is why a change of 5 and a change
                    // of 5000 both take about one second.
                    target = actualValue;
                    delta  = (float)( target - current );
                    // The sound plays only when the target differs from the last one taken.
                    // prevTarget starts at 0, so the first move to any non-zero value plays it.
                    if( target != prevTarget )
                    {
                        if ( null != incSound )
                        {
                            Fabric.EventManager.Instance.PostEvent(incSound);
                        }
                    }
                    prevTarget = target;
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// Static, so the shown health survives the dialog being recreated; the flag tells Populate
    /// whether to seed it.
    /// </summary>
    private static bool            haveLastShownHealth    = false;
    private static float           lastShownNormalisedHealth = 0;

    /// <summary>
    /// Static level and XP position, kept across instances the same way; Populate seeds them only
    /// while the flag is false.
    /// </summary>
    private static bool            haveLastShownLevelAndXP    = false;
    private static int             lastShownLevel             = 0;
    private static float           lastShownNormalisedXP      = 0;
    
    /// <summary>
    /// One static tweener per currency. Null means Populate must create one from the profile's
    /// current amount, so the first display shows the real amount with no count-up.
    /// </summary>
    private static TweenIntValue   shownValueCash  = null;
    private static TweenIntValue   shownValueGold = null;
    private static TweenIntValue   shownValueToken = null;
    private static TweenIntValue   shownValueTrophy = null;


    /// <summary>
    /// Default ZIndex for the strip, applied by Enable and by RevertDepth when no saved depth is
    /// left.
    /// </summary>
    private static readonly int      requiredZIndex              = 100;
    /// <summary>
    /// One hour. SuspendUpdate pushes the delay this far ahead, which in practice holds until
    /// ResumeUpdate is called.
    /// </summary>
    private static readonly TimeSpan timeSpanSuspendDuration     = new TimeSpan( 1, 0, 0 );
    private static readonly Color    colorHealthBar              = new Color32( 211,  20,  51, 255 );
    private static readonly Color    colorHealthBarFull          = new Color32( 211,  20,  51, 255 );
    /// <summary>
    /// Timeline time a currency animation must reach before Update may restart it, so a climbing
    /// count doesn't rewind it every frame.
    /// </summary>
    private static readonly float currencyAnimationMinResetTime = 0.15f;

    public bool debugShowNotificationIcon = false;
    
    /// <summary>
    /// Returns null until the menu controller and its common elements exist; every static method
    /// below depends on this.
    /// </summary>
    private static UIRoot GetUIRoot()
    {
        if( MonoSingleton<MenuController>.Instance != null &&
            MonoSingleton<MenuController>.Instance.uiCommonElements != null )
        {
            return MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_topStrip as UIRoot;
        }

        return null;
    }
    
    /// <summary>
    /// The instance is the component on that same root, so the static methods only work once that
    /// root carries this script.
    /// </summary>
    private static ModalTopStripDialog GetDialog()
    {
        UIRoot uiRoot = GetUIRoot();
        if( uiRoot != null )
        {
            return uiRoot.GetComponent<ModalTopStripDialog>();
        }

        return null;
    }
    
    public static void SetLayer( int layer )
    {
        UIRoot uiRoot = GetUIRoot();
        if( uiRoot != null )
        {
            uiRoot.Layer = layer;
        }
    }
    
    /// <summary>
    /// Activates the root and forces its ZIndex back to 100; any depths saved by PromoteDepth stay
    /// on the stack.
    /// </summary>
    public static void Enable()
    {
        UIRoot uiRoot = GetUIRoot();
        if( uiRoot != null )
        {
            uiRoot.Activate( true );
            uiRoot.gameObject.SetActive( true );
            uiRoot.Child.ZIndex = requiredZIndex;
        }
    }

    /// <summary>
    /// Only deactivates the GameObject; the stacks and the shown values are left unchanged.
    /// </summary>
    public static void Disable()
    {
        UIRoot uiRoot = GetUIRoot();
        if( uiRoot != null )
        {
            uiRoot.gameObject.SetActive( false );
        }
    }

    public static void SetIgnoreButtons( bool ignore )
    {
        ModalTopStripDialog dialog = GetDialog();
        if ( null != dialog )
        {
            dialog.ignoreButtons = ignore;
        }
    }

    /// <summary>
    /// Pushes the current ZIndex before applying the new one, so nested calls unwind in order.
    /// Example: at 100, PromoteDepth(200) then PromoteDepth(300) saves 100 and 200; two RevertDepth
    /// calls then give back 200, then 100.
    /// </summary>
    public static void PromoteDepth( int newDepth )
    {
        UIRoot uiRoot = GetUIRoot();
        ModalTopStripDialog dialog = GetDialog();
        if( uiRoot != null &&
            dialog != null )
        {
            dialog.stateStackZDepth.Add( uiRoot.Child.ZIndex );
            uiRoot.Child.ZIndex = newDepth;
        }
    }
    
    /// <summary>
    /// Restores the last saved depth. With the stack empty it sets 100, so an unmatched call falls
    /// back to the default.
    /// </summary>
    public static void RevertDepth()
    {
        UIRoot uiRoot = GetUIRoot();
        ModalTopStripDialog dialog = GetDialog();
        if( uiRoot != null &&
            dialog != null )
        {
            // Pop is called with the last index, which matches the order in which PromoteDepth
            // added entries.
            if( dialog.stateStackZDepth.Count > 0 )
                uiRoot.Child.ZIndex = dialog.stateStackZDepth.Pop( dialog.stateStackZDepth.Count - 1 );
            else
                uiRoot.Child.ZIndex = requiredZIndex;
        }
    }

    /// <summary>
    /// Saves the current back state on the three stacks, then shows the back button in place of the
    /// buy-currency button and enables or disables chat, health and level. Calls nest, and each one
    /// should be matched by one HideBackButton.
    /// </summary>
    public static void ShowBackButton( Action<UIControl> onClick, bool otherButtonsAreActive = true )
    {
        ModalTopStripDialog dialog = GetDialog();
        if ( null != dialog )
        {
            dialog.stateStackIsBackActive.Add(dialog.backButtonIsActive);
            dialog.stateStackOtherButtonsAreActive.Add(dialog.otherButtonsAreActive);
            dialog.stateStackBackHandler.Add(dialog.onClickBackButton);
            
            // Start marks the back button Hidden, so it is made Visible here as well as active.
            dialog.buttonBack.SetActive(true);
            dialog.buttonBack.SetVisibility(UIElement.VisibilityType.Visible);
            dialog.buttonBuyHardCurrency.SetActive(false);

            dialog.buttonChat.EnableButton(otherButtonsAreActive);
            dialog.buttonHealth.EnableButton(otherButtonsAreActive);
            dialog.buttonLevel.EnableButton(otherButtonsAreActive);

            dialog.onClickBackButton = onClick;
            dialog.backButtonIsActive = true;
            dialog.otherButtonsAreActive = otherButtonsAreActive;
        }
    }
    
    /// <summary>
    /// Pops the state saved by the matching ShowBackButton and applies it again to the buttons and
    /// the back handler. With nothing saved, it resets to the plain state: no back button, buy
    /// button shown, other buttons enabled and default back behaviour.
    /// </summary>
    public static void HideBackButton()
    {
        ModalTopStripDialog dialog = GetDialog();
        if ( null != dialog )
        {
            if (dialog.stateStackIsBackActive.Count > 0)
            {
                dialog.backButtonIsActive = dialog.stateStackIsBackActive.Pop(dialog.stateStackIsBackActive.Count - 1);
                dialog.otherButtonsAreActive = dialog.stateStackOtherButtonsAreActive.Pop(dialog.stateStackOtherButtonsAreActive.Count - 1);

                // A restored true means an outer ShowBackButton is still in effect, so the back
                // button stays and the buy button stays hidden.
                if (dialog.backButtonIsActive)
                {
                    dialog.buttonBack.SetActive(true);
                    dialog.buttonBuyHardCurrency.SetActive(false);
                }
                else
                {
                    dialog.buttonBack.SetActive(false);
                    dialog.buttonBuyHardCurrency.SetActive(true);
                }
                
                dialog.buttonChat.EnableButton(dialog.otherButtonsAreActive);
                dialog.buttonHealth.EnableButton(dialog.otherButtonsAreActive);
                dialog.buttonLevel.EnableButton(dialog.otherButtonsAreActive);

                // The handler comes from the same stack depth as the two flags popped above, so
                // all three restore one saved state.
                dialog.onClickBackButton = dialog.stateStackBackHandler.Pop(dialog.stateStackBackHandler.Count - 1);
            }
            else
            {
                dialog.buttonBack.SetActive(false);
                dialog.buttonBuyHardCurrency.SetActive(true);

                dialog.buttonChat.EnableButton();
                dialog.buttonHealth.EnableButton();
                dialog.buttonLevel.EnableButton();

                dialog.onClickBackButton = null;
                dialog.backButtonIsActive = false;
                dialog.otherButtonsAreActive = true;
            }
        }
    }
    
    /// <summary>
    /// Returns the back button's UIButton, or null while the dialog isn't found.
    /// </summary>
    public static UIButton GetUIBackButton()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null )
            return dialog.buttonBack.GetUIButton();

        return null;
    }

    /// <summary>
    /// These getters return null when the dialog isn't found. GetCashButton returns the
    /// soft-currency image element, and GetLevelRootObject returns the level number's object.
    /// </summary>
    public static GameObject GetCashRootObject()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null ) return dialog.uiElementSoftCurrency.gameObject;
        return null;
    }

    public static UIElement GetCashButton()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null ) return dialog.uiElementSoftCurrency;
        return null;
    }

    public static UIElement GetChatButton()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null ) return dialog.buttonChat.GetUIButton();
        return null;
    }

    public static GameObject GetGoldRootObject()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null ) return dialog.uiElementHardCurrency.gameObject;
        return null;
    }

    public static GameObject GetTokenRootObject()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null ) return dialog.uiElementTokenCurrency.gameObject;
        return null;
    }

    public static GameObject GetLevelRootObject()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null ) return dialog.uiTextBlockLevelIndex.gameObject;
        return null;
    }

    /// <summary>
    /// Only the deadline is stored here; Update compares it with DateTime.Now every frame and
    /// pauses the animators until it has passed.
    /// </summary>
    public static void DelayUpdateUntil( DateTime time )
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null )
            dialog.delayUpdateUntil = time;
    }
    
    /// <summary>
    /// Relative form: the pause ends the given span after the moment of the call.
    /// </summary>
    public static void DelayUpdateFor( TimeSpan span )
    {
        DelayUpdateUntil( DateTime.Now + span );
    }
    
    public static void SuspendUpdate()
    {
        DelayUpdateUntil( DateTime.Now + timeSpanSuspendDuration );
    }
    
    /// <summary>
    /// Setting the deadline to now ends the pause on the next frame, because Update only pauses
    /// while the deadline is strictly later than Now.
    /// </summary>
    public static void ResumeUpdate()
    {
        DelayUpdateUntil( DateTime.Now );
    }
    
    /// <summary>
    /// Clears all static shown values so the next Populate reads them fresh from the profile, with
    /// no catch-up animation from old numbers.
    /// </summary>
    public static void OnBeginBootFlow()
    {
        haveLastShownHealth    = false;
        lastShownNormalisedHealth = 0;

        haveLastShownLevelAndXP    = false;
        lastShownLevel             = 0;
        lastShownNormalisedXP      = 0;
        
        shownValueCash  = null;
        shownValueGold = null;
        shownValueToken = null;
        shownValueTrophy = null;
    }

    /// <summary>
    /// Does nothing while buttons are ignored or the back button is disabled. When the back button
    /// is enabled but its UIButton is missing, inactive or not visible, the key opens the quit
    /// dialog instead of going back.
    /// </summary>
    public static void HandleAndroidBackButton()
    {
        ModalTopStripDialog dialog = GetDialog();
        if( dialog != null && dialog.ignoreButtons == false )
        {
            if( dialog.buttonBack.IsEnabled() )
            {
                UIButton backButton = dialog.buttonBack.GetUIButton();
                if( backButton != null &&
                    backButton.gameObject.activeInHierarchy == true &&
                    backButton.GetIsVisibleInHierarchy() == true )
                {
                    dialog.OnButtonBack( dialog.buttonBack.GetUIButton() );
                }
                else
                {
                    // Back to quit!
                    ModalQuitDialog.InvokeAsync();                
                }
            }
        }
    }

    /// <summary>
    /// Widgets are found by object name, so renaming a child breaks the matching lookup. Each
    /// button is bound to its handler before its event handlers are installed. The currency
    /// timelines are read from the bound buttons, so binding must come first.
    /// </summary>
    private void Start()
    {
        uiDialogRoot = GetComponent<UIRoot>();
        if( uiDialogRoot == null ) Log.DebugBreak();

        uiImageHealthBar             = Helper.FindInChildren<UIImage>( gameObject, "Image: Health Bar" );
        uiTextBlockLevelIndex        = Helper.FindInChildren<UITextBlock>( gameObject, "TextBlock: Level Index" );
        uiImageLevelBar              = Helper.FindInChildren<UIImage>( gameObject, "Image: Level Bar" );
        uiElementSoftCurrency        = Helper.FindInChildren<UIElement>( gameObject, "Image: Soft Currency" );
        uiElementHardCurrency        = Helper.FindInChildren<UIElement>( gameObject, "Image: Hard Currency" );
        uiElementTokenCurrency       = Helper.FindInChildren<UIElement>( gameObject, "Image: Token Currency" );
        uiElementTrophyCurrency      = Helper.FindInChildren<UIElement>( gameObject, "Image: Trophy Currency" );
        uiTextBlockSoftCurrency      = Helper.FindInChildren<UITextBlock>( gameObject, "TextBlock: Soft Currency" );
        uiTextBlockHardCurrency      = Helper.FindInChildren<UITextBlock>( gameObject, "TextBlock: Hard Currency" );
        uiTextBlockTokenCurrency     = Helper.FindInChildren<UITextBlock>( gameObject, "TextBlock: Token Currency" );
        uiTextBlockTrophyCurrency    = Helper.FindInChildren<UITextBlock>( gameObject, "TextBlock: Trophy Currency" );
        UIElement progressElement = Helper.FindInChildren<UIElement>( gameObject, "Grid: Soft Currency Progress" );
        // Placeholder range and values; Populate replaces them with 0..cash cap and the real cash
        // amount.
        progressSoftCurrency.Bind( progressElement );
        progressSoftCurrency.ShowText( false );
        progressSoftCurrency.SetRange( 0, 1 );
        progressSoftCurrency.SetValues( 0.5f, 1f );
        // The border sits under the progress grid's Value child; Update pulses its colour.
        uiBorderSoftCurrencyProgressValue = Helper.FindInChildren<UIBorder>( 
            Helper.FindInChildren( progressElement.gameObject, "Value" ), 
            "Border" );
        uiGridTokensAndTrophies      = Helper.FindInChildren<UIGrid>( gameObject, "Grid: TokensAndTrophies" );
        
        buttonBack                   .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Back" ), OnButtonBack, XUIButton.StateType.AnimateBorderColours );
        buttonBuyHardCurrency        .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Buy Hard Currency" ), OnButtonBuyHardCurrency, XUIButton.StateType.AnimateBorderColours );
        buttonChat                   .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Chat" ), OnButtonChat, XUIButton.StateType.AnimateBorderColours );
        buttonHardCurrency           .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Hard Currency" ), OnButtonHardCurrency, XUIButton.StateType.AnimateBorderColours, true );
        buttonHealth                 .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Health" ), OnButtonHealth, XUIButton.StateType.AnimateBorderColours );
        buttonLevel                  .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Level" ), OnButtonLevel, XUIButton.StateType.AnimateBorderColours );
        buttonSoftCurrency           .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Soft Currency" ), OnButtonSoftCurrency, XUIButton.StateType.AnimateBorderColours, true );
        buttonTokenCurrency          .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Token Currency" ), OnButtonTokenCurrency, XUIButton.StateType.AnimateBorderColours, true );
        buttonTrophyCurrency         .Bind( Helper.FindInChildren<UIButton>( gameObject, "Button: Trophy Currency" ), OnButtonTrophyCurrency, XUIButton.StateType.AnimateBorderColours, true );
        buttonHardCurrency           .SetHoldEventHandler( OnButtonHoldHardCurrency );
        buttonSoftCurrency           .SetHoldEventHandler( OnButtonHoldSoftCurrency );
        buttonTokenCurrency          .SetHoldEventHandler( OnButtonHoldTokenCurrency );
        buttonTrophyCurrency         .SetHoldEventHandler( OnButtonHoldTrophyCurrency );
        buttonBack                   .InstallEventHandlers();
        buttonBuyHardCurrency        .InstallEventHandlers();
        buttonChat                   .InstallEventHandlers();
        buttonHardCurrency           .InstallEventHandlers();
        buttonHealth                 .InstallEventHandlers();
        buttonLevel                  .InstallEventHandlers();
        buttonSoftCurrency           .InstallEventHandlers();
        buttonTokenCurrency          .InstallEventHandlers();
        buttonTrophyCurrency         .InstallEventHandlers();

        timelineHardCurrency         = buttonHardCurrency.GetUIButton().GetComponent<ZALVATIA.TimelineController>();
        timelineSoftCurrency         = buttonSoftCurrency.GetUIButton().GetComponent<ZALVATIA.TimelineController>();
        timelineTokenCurrency         = buttonTokenCurrency.GetUIButton().GetComponent<ZALVATIA.TimelineController>();
        timelineTrophyCurrency         = buttonTrophyCurrency.GetUIButton().GetComponent<ZALVATIA.TimelineController>();


        chatNotificationIcon = new NotificationIcon(
            Helper.FindInChildren<UIElement>( gameObject, "Grid: Chat NIcon" ),
            null,
            null
        );
        
        // Hide the back button by default!
        buttonBack.SetVisibility( UIElement.VisibilityType.Hidden );
        showLevelPromotionRewardsOnRollover = false;

        // Runs last, because it writes into every widget looked up above.
        Populate();
    }

    /// <summary>
    /// Seeds each static shown value only when it is missing, so values kept from an earlier
    /// instance keep animating instead of jumping. It then writes them into the widgets and runs
    /// one Update, so the first frame is already current.
    /// </summary>
    private void Populate()
    {
        if( haveLastShownHealth == false )
        {
            lastShownNormalisedHealth            = MenuMode_Helpers.GetNormalisedHealth();
            haveLastShownHealth                  = true;
        }

        if( haveLastShownLevelAndXP == false )
        {
            lastShownLevel                       = PlayerPromotionData.GetLevel();
            lastShownNormalisedXP                = PlayerPromotionData.GetNormalisedLevelProgress();
            haveLastShownLevelAndXP              = true;
        }

        if( shownValueCash == null )
        {
            // Cash and gold get increment sounds; tokens and trophies count silently.
            shownValueCash = new TweenIntValue( MonoSingletonAuto<ProfileManager>.Instance.Cash(), "Hud/IncrementCash" );
        }

        if( shownValueGold == null )
        {
            shownValueGold = new TweenIntValue( MonoSingletonAuto<ProfileManager>.Instance.Gold(), "Hud/IncrementGold" );
        }

        if( shownValueToken == null )
        {
            shownValueToken = new TweenIntValue( MonoSingletonAuto<ProfileManager>.Instance.Token() );
        }

        if( shownValueTrophy == null )
        {
            shownValueTrophy = new TweenIntValue( MonoSingletonAuto<ProfileManager>.Instance.Trophies() );
        }
        
        uiImageHealthBar.FillAmount               = lastShownNormalisedHealth;
        // Tint is chosen by a 0.99 threshold, so a bar that is nearly full already uses the full
        // tint.
        uiImageHealthBar.TintColour               = lastShownNormalisedHealth >= 0.99f ? colorHealthBarFull : colorHealthBar;

        uiTextBlockLevelIndex.Text                = String.Format("{0}", lastShownLevel);
        uiImageLevelBar.FillAmount                = lastShownNormalisedXP;
        // The rank of the shown level sets one colour for both the XP bar and the level number.
        int rank                                  = MenuMode_Helpers.GetRank(lastShownLevel);
        uiImageLevelBar.TintColour                = MenuMode_Helpers.GetRankColor(rank);
        uiTextBlockLevelIndex.FontColour          = MenuMode_Helpers.GetRankColor(rank);
        
        uiTextBlockSoftCurrency.Text              = String.Format( "{0}", shownValueCash.WorkingValue() );
        uiTextBlockHardCurrency.Text              = String.Format( "{0}", shownValueGold.WorkingValue() );
        uiTextBlockTokenCurrency.Text             = String.Format( "{0}", shownValueToken.WorkingValue() );
        uiTextBlockTrophyCurrency.Text            = String.Format( "{0}", shownValueTrophy.WorkingValue() );
        // The progress bar uses the live cash and not the tweened count, so the bar is exact while
        // the number is still counting up.
        int cashCap                               = MonoSingletonAuto<ProfileManager>.Instance.CalulateCashCap();
        progressSoftCurrency.SetRange( 0, cashCap );
        progressSoftCurrency.SetValue( MonoSingletonAuto<ProfileManager>.Instance.Cash() );
        progressSoftCurrency.Update();
        
        Update();
    }

    /// <summary>
    /// Runs every frame. It decides whether the strip should animate, checks for unclaimed level-up
    /// rewards, and steps the health, XP and currency animations. After that it updates the
    /// cash-cap pulse, the tokens/trophies layout, the chat icon and the chat managers; these last
    /// parts run even while animation is paused.
    /// </summary>
    public void Update()
    {
        float desiredNormalisedValueHealth   = MenuMode_Helpers.GetNormalisedHealth();
        
        // Besides the exit, debug, noMode and boot modes that GetCurrentModeIsStable rejects, this
        // also hides the strip during rewards and levelUpAnimation.
        bool showTopStrip = true;
        switch( MenuController.GetMode() )
        {
            case MenuController.MenuModes.rewards:
            case MenuController.MenuModes.levelUpAnimation:
            case MenuController.MenuModes.exit:
            case MenuController.MenuModes.debug:
            case MenuController.MenuModes.noMode:
            case MenuController.MenuModes.boot:
                showTopStrip = false; 
                break;
            default:
                break;
        };
        
        // A mode value of -1 is treated like the listed modes.
        if( MenuController.GetMode() == (MenuController.MenuModes)(-1) )
        {
            showTopStrip = false;
        }

        // The attributes screen hides the strip only in its Promotion sub-mode.
        if( MenuController.GetMode() == MenuController.MenuModes.attributes &&
            MenuMode_Attributes.currentMode == MenuMode_Attributes.Mode.Promotion )
        {
            showTopStrip = false;
        }

        // Keeps the decision based on mode alone before the delay is applied: the delay pauses
        // only the animators, while the reward check below still uses this value.
        bool actualShowTopStrip = showTopStrip;
        
        if( delayUpdateUntil > DateTime.Now )
        {
            showTopStrip = false;
        }

        if( actualShowTopStrip == true )
        {
            if( MenuController.GetMode() == MenuController.MenuModes.mainMenu ||
                MenuController.GetMode() == MenuController.MenuModes.jobs )
            {
                // Reward checks wait until no modal is up, the weapon-upgrade tutorial isn't
                // running and no promotion rollover is already pending.
                if( !UIRoot.IsModalActive() && !MonoSingletonAuto<TutorialEventManager>.Instance.IsActive( "upgradeWeapon" ) && showLevelPromotionRewardsOnRollover == false )
                {
                    // LastXPReward is the XP up to which rewards were granted. Turning it into a
                    // level and comparing with the current level shows whether any level-ups are
                    // still unrewarded. Example: rewarded XP maps to level 4 and the player is now
                    // level 6, so rewards are due, starting at level 5.
                    int xpRewardCap = MonoSingletonAuto<ProfileManager>.Instance.GetProfile().LastXPReward;
                    int lastRewardedLevel = PlayerPromotionData.GetLevel(xpRewardCap);
                    if( lastRewardedLevel < PlayerPromotionData.GetLevel() )
                    {
                        // On a promotion level the request is held back: the wait dialog stays up,
                        // and the flag makes the block after the level animation send the request
                        // once the shown level has caught up.
                        if( PlayerPromotionData.GetIsPromotionLevel( PlayerPromotionData.GetLevel() ) )
                        {
                            UIHelper.ShowServerWaitDialog( -1 );

                            showLevelPromotionRewardsOnRollover = true;
                        }
                        else
                        {
                            UIHelper.ShowServerWaitDialog( -1 );
                            
                            // The callback dismisses the wait dialog. On success it broadcasts
                            // OnLevelUp from the first unrewarded level up to the current one; on
                            // failure it hands over to the server error handler.
                            MonoSingletonAuto<ProfileManager>.Instance.RequestCheckXPReward( delegate( bool errorOccurred )
                                                                                            {
                                                                                                UIHelper.DismissServerWaitDialog();
                                                                                                if ( !errorOccurred )
                                                                                                {
                                                                                                    LevelUpEventArgs args = new LevelUpEventArgs();
                                                                                                    args.Level = lastRewardedLevel + 1;
                                                                                                    args.TargetLevel = PlayerPromotionData.GetLevel();
                                                                                                    EventManager.BroadcastEvent("OnLevelUp", null, args);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    ServerErrorHandler.ProcessServerError();
                                                                                                }
                                                                                            } );
                        }

                        // Runs in both branches whenever unrewarded levels are found; each
                        // achievement gets the current level against its target of 10, 25, 50 or
                        // 100.
                        MonoSingletonAuto<OfferManager>.Instance.OnTriggerPointEvent( OfferManager.triggerPointEventID_LevelUpPlayer );
                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress( "achievementReachLevel10",  PlayerPromotionData.GetLevel(), 10 );
                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress( "achievementReachLevel25",  PlayerPromotionData.GetLevel(), 25 );
                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress( "achievementReachLevel50",  PlayerPromotionData.GetLevel(), 50 );
                        MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportAchievementProgress( "achievementReachLevel100", PlayerPromotionData.GetLevel(), 100 );
                    }
                }
            }
        }

        // An open shop cancels a pending promotion rollover and removes the wait dialog, so the
        // held-back request below is not sent while the shop is showing.
        if( showLevelPromotionRewardsOnRollover == true )
        {
            ModalShopDialog shop = ModalShopDialog.FindDialogObject( "UIRoot:ShopDialog" );
            if( shop != null && shop.gameObject.activeInHierarchy )
            {
                showLevelPromotionRewardsOnRollover = false;
                UIHelper.DismissServerWaitDialog();
            }
        }


        #region update animators
        // Everything in this region pauses while the strip is hidden by mode or by an active
        // delay.
        if( showTopStrip == true )
        {
            // -- HP

            if( haveLastShownHealth == true && desiredNormalisedValueHealth != lastShownNormalisedHealth )
            {
                // Health moves half a bar per second toward the desired value and clamps there, so
                // going from empty to full takes two seconds.
                if( lastShownNormalisedHealth < desiredNormalisedValueHealth )
                {
                    lastShownNormalisedHealth += ( Time.deltaTime ) * 0.5f;
                    if( lastShownNormalisedHealth > desiredNormalisedValueHealth )
                    {
                        lastShownNormalisedHealth = desiredNormalisedValueHealth;
                    }
                }
                else
                {
                    lastShownNormalisedHealth -= ( Time.deltaTime ) * 0.5f;
                    if( lastShownNormalisedHealth < desiredNormalisedValueHealth )
                    {
                        lastShownNormalisedHealth = desiredNormalisedValueHealth;
                    }
                }

                // The widget is written only on frames where health actually differs from the
                // shown value.
                uiImageHealthBar.FillAmount = lastShownNormalisedHealth;
                uiImageHealthBar.TintColour = lastShownNormalisedHealth >= 0.99f ? colorHealthBarFull : colorHealthBar;
            }

            // -- Level

            if( haveLastShownLevelAndXP == true )
            {
                float desiredNormalisedXPProgress            = PlayerPromotionData.GetNormalisedLevelProgress();
                // While the shown level is behind, the bar fills at half a bar per second and
                // wraps to the next level once it passes 1.0. Example: shown level 5 at 0.8 and
                // real level 7 at 0.3 take 0.4 s to finish level 5 and two seconds for level 6;
                // then the next branch fills level 7 to 0.3 in 0.6 s.
                if( lastShownLevel < PlayerPromotionData.GetLevel() )
                {
                    // Iterate showing our level up...

                    lastShownNormalisedXP += ( Time.deltaTime ) * 0.5f;
                    if( lastShownNormalisedXP > 1.0f )
                    {
                        lastShownNormalisedXP = 0.0f;
                        ++lastShownLevel;
                    }
                    
                    uiTextBlockLevelIndex.Text = String.Format("{0}", lastShownLevel);
                    uiImageLevelBar.FillAmount = lastShownNormalisedXP;
                    
                    // The tint follows the shown level, so the bar changes colour at the moment
                    // the wrap crosses a rank.
                    int rank = MenuMode_Helpers.GetRank(lastShownLevel);
                    uiImageLevelBar.TintColour                = MenuMode_Helpers.GetRankColor(rank);
                }
                else if( lastShownNormalisedXP < desiredNormalisedXPProgress )
                {
                    // The bar only rises: if real progress is below the shown value, it stays
                    // where it is.
                    lastShownNormalisedXP += ( Time.deltaTime ) * 0.5f;
                    if( lastShownNormalisedXP > desiredNormalisedXPProgress )
                    {
                        // The clamp happens only on overshoot, so the leaderboard post runs at
                        // most once per catch-up, on the frame the bar lands.
                        lastShownNormalisedXP = desiredNormalisedXPProgress;

                        // We're about to stop incrementing, post submit our XP to the leaderboard...

                        PostXPToLeaderboard();
                    }
                    
                    uiTextBlockLevelIndex.Text = String.Format("{0}", lastShownLevel);
                    uiImageLevelBar.FillAmount = lastShownNormalisedXP;
                    
                    int rank = MenuMode_Helpers.GetRank(lastShownLevel);
                    uiImageLevelBar.TintColour                = MenuMode_Helpers.GetRankColor(rank);
                }
            }

            // -- Monies

            if( shownValueCash.Update( Time.deltaTime, MonoSingletonAuto<ProfileManager>.Instance.Cash() ) == true )
            {
                uiTextBlockSoftCurrency.Text = String.Format( "{0}", shownValueCash.WorkingValue() );
                if( shownValueCash.WorkingValue() < MonoSingletonAuto<ProfileManager>.Instance.Cash() && timelineSoftCurrency.Time > currencyAnimationMinResetTime)
                {
                    timelineSoftCurrency.Time = 0;
                }
            }

            // Gold, tokens and trophies below follow the same pattern as cash, each with its own
            // timeline.
            if( shownValueGold.Update( Time.deltaTime, MonoSingletonAuto<ProfileManager>.Instance.Gold() ) == true )
            {
                uiTextBlockHardCurrency.Text = String.Format( "{0}", shownValueGold.WorkingValue() );
                if( shownValueGold.WorkingValue() < MonoSingletonAuto<ProfileManager>.Instance.Gold() && timelineHardCurrency.Time > currencyAnimationMinResetTime)
                {
                    timelineHardCurrency.Time = 0;
                }
            }

            if( shownValueToken.Update( Time.deltaTime, MonoSingletonAuto<ProfileManager>.Instance.Token() ) == true )
            {
                uiTextBlockTokenCurrency.Text = String.Format( "{0}", shownValueToken.WorkingValue() );
                if( shownValueToken.WorkingValue() < MonoSingletonAuto<ProfileManager>.Instance.Token() && timelineTokenCurrency.Time > currencyAnimationMinResetTime)
                {
                    timelineTokenCurrency.Time = 0;
                }
            }

            if( shownValueTrophy.Update( Time.deltaTime, MonoSingletonAuto<ProfileManager>.Instance.Trophies() ) == true )
            {
                uiTextBlockTrophyCurrency.Text = String.Format( "{0}", shownValueTrophy.WorkingValue() );
                if( shownValueTrophy.WorkingValue() < MonoSingletonAuto<ProfileManager>.Instance.Trophies() && timelineTrophyCurrency.Time > currencyAnimationMinResetTime)
                {
                    timelineTrophyCurrency.Time = 0;
                }
            }

            // -- Now that we are showing the correct level increment, sit on our old position until a timely reward
            // -- event causes us to transition to the new level!

            if( showLevelPromotionRewardsOnRollover == true && haveLastShownLevelAndXP == true && lastShownLevel == PlayerPromotionData.GetLevel() )
            {
                // Reached once the shown level equals the real level while a promotion rollover is
                // pending. The flag is cleared first so the request is sent only once.
                showLevelPromotionRewardsOnRollover = false;

                // The card snapshot is taken before the reward request is sent, and GatherRewards
                // is only called later in its callback.
                RewardCardHelper rewardHelper = new RewardCardHelper();

                MonoSingletonAuto<ProfileManager>.Instance.SnapshotCards();

                MonoSingletonAuto<ProfileManager>.Instance.RequestCheckXPReward( delegate( bool errorOccurred )
                                                                                 {
                                                                                     UIHelper.DismissServerWaitDialog();
                                                                                     if ( !errorOccurred )
                                                                                     {
                                                                                         List<MetaCard> updatedCardsFromRewards = rewardHelper.GatherRewards();
                                                                                         // The level-up animation and the OnLevelUp event
                                                                                         // happen only when the rewards produced cards; with
                                                                                         // none, only the wait dialog is dismissed.
                                                                                         if ( null != updatedCardsFromRewards && updatedCardsFromRewards.Count > 0 )
                                                                                         {
                                                                                             MenuController.TransitionToMode( MenuController.MenuModes.levelUpAnimation );

                                                                                             LevelUpEventArgs args = new LevelUpEventArgs();
                                                                                             // Level counts from one above the shown level; since
                                                                                             // the shown level equals the real level at this
                                                                                             // point, it is one above the current level.
                                                                                             args.Level = lastShownLevel + 1;
                                                                                             args.TargetLevel = PlayerPromotionData.GetLevel();
                                                                                             EventManager.BroadcastEvent("OnLevelUp", null, args);
                                                                                         }
                                                                                     }
                                                                                     else
                                                                                     {
                                                                                         ServerErrorHandler.ProcessServerError();
                                                                                     }
                                                                                 } );
            }
        }

        #endregion
        
        
        // The cap logic runs every frame, even while paused. At or above a positive cap the fill
        // border pulses; a cap of 0 never pulses.
        int cashCap = MonoSingletonAuto<ProfileManager>.Instance.CalulateCashCap();
        progressSoftCurrency.SetRange( 0, cashCap );
        progressSoftCurrency.SetValues( MonoSingletonAuto<ProfileManager>.Instance.Cash(), cashCap );
        if( MonoSingletonAuto<ProfileManager>.Instance.Cash() >= cashCap && cashCap > 0 )
        {
            TutorialDialog.DoFirstMaxCash();
            
            pulseTimer += Time.deltaTime;
            // A two-second triangle wave: timer 0.5 gives 0.5, 1.0 gives 1, 1.5 folds back to 0.5,
            // and 2.0 wraps to 0. A value of 1 shows the normal colour and 0 the full pulse
            // colour, so each cycle starts and ends on the pulse colour.
            float nLerpValue = pulseTimer % 2f; // 2f is pulse duration in seconds...
            if( nLerpValue > 1f ) nLerpValue = 2f - nLerpValue;
            
            tweenColor.r = cashBarNormalColor.r * nLerpValue + cashBarPulseColor.r * ( 1f - nLerpValue );
            tweenColor.g = cashBarNormalColor.g * nLerpValue + cashBarPulseColor.g * ( 1f - nLerpValue );
            tweenColor.b = cashBarNormalColor.b * nLerpValue + cashBarPulseColor.b * ( 1f - nLerpValue );
            tweenColor.a = 1f;
            
            uiBorderSoftCurrencyProgressValue.Colour = tweenColor;
        }
        else
        {
            // Below the cap, the border is reset to the normal colour every frame, which also ends
            // any pulse that was in progress.
            uiBorderSoftCurrencyProgressValue.Colour = cashBarNormalColor;
        }

        progressSoftCurrency.Update();

        // Acts only on a two-column layout. The second column's width is checked before
        // rebuilding, so the column list is replaced only when PVP availability changes: two equal
        // star columns when PVP is playable, and the second column at zero width when it isn't.
        List<UIGridColumn> grid = uiGridTokensAndTrophies.ColumnDefinitions;
        if( grid != null && grid.Count == 2 )
        {
            if( MonoSingletonAuto<PVPManager>.Instance.PVPIsPlayable() == true )
            {
                if( grid[ 1 ].Width.Value == 0f )
                {
                    List<UIGridColumn> gridDefinitions = new List<UIGridColumn>();
                    UIGridColumn columnZero = new UIGridColumn();
                    UIGridColumn columnOne = new UIGridColumn();

                    columnZero.Width = new UIGridLength( 1.0f, UIGridUnitType.Star );
                    columnOne.Width = new UIGridLength( 1.0f, UIGridUnitType.Star );

                    gridDefinitions.Add( columnZero );
                    gridDefinitions.Add( columnOne );

                    uiGridTokensAndTrophies.ColumnDefinitions = gridDefinitions;
                }
            }
            else
            {
                if( grid[ 1 ].Width.Value == 1f )
                {
                    List<UIGridColumn> gridDefinitions = new List<UIGridColumn>();
                    UIGridColumn columnZero = new UIGridColumn();
                    UIGridColumn columnOne = new UIGridColumn();

                    columnZero.Width = new UIGridLength( 1.0f, UIGridUnitType.Star );
                    columnOne.Width = new UIGridLength( 0.0f, UIGridUnitType.Star );

                    gridDefinitions.Add( columnZero );
                    gridDefinitions.Add( columnOne );

                    uiGridTokensAndTrophies.ColumnDefinitions = gridDefinitions;
                }
            }
        }

        chatNotificationIcon.Update( hasPendingChat() || debugShowNotificationIcon );

        // When the tutorial focuses on the strip, the arrow tracks the health button each frame.
        if( UITutorialArrowHelpers.GetFocusOn_TopStrip() )
        {
            UITutorialArrow.Track( buttonHealth.GetUIButton(), UITutorialArrow.Position.Right, UITutorialArrow.ZTrack.Relative, 10 );
        }

        // Update Invites!
        
        MonoSingletonAuto<ChatCartelManager>.Instance.DoUpdate();
        MonoSingletonAuto<ChatInboxManager>.Instance.DoUpdate();

        // Like the two chat-manager updates before it, this tick relies on this component's Update
        // running every frame.
        NotifyIcon_CartelMissions.Update();
    }
    
    /// <summary>
    /// True when either chat source has something pending; it feeds the chat notification icon.
    /// </summary>
    public static bool hasPendingChat()
    {
        return MonoSingletonAuto<ChatCartelManager>.Instance.GetHasPending() ||
               MonoSingletonAuto<ChatInboxManager>.Instance.GetHasPending();
    }

    public static bool hasPendingInbox()
    {
        return MonoSingletonAuto<ChatInboxManager>.Instance.GetHasPending();
    }
    
    /// <summary>
    /// Click handlers use this to drop input during the exit, debug, noMode and boot modes.
    /// </summary>
    private bool GetCurrentModeIsStable()
    {
        switch( MenuController.GetMode() )
        {
            case MenuController.MenuModes.exit:
            case MenuController.MenuModes.debug:
            case MenuController.MenuModes.noMode:
            case MenuController.MenuModes.boot: 
                return false;
        };

        return true;
    }
    
    /// <summary>
    /// Without a custom handler from ShowBackButton, back returns to the previous menu mode.
    /// </summary>
    private void OnButtonBack( UIControl uiControl )
    {
        if( ignoreButtons == true )
            return;

        if( GetCurrentModeIsStable() == false )
            return;

        if( onClickBackButton != null )
        {
            onClickBackButton( uiControl );
        }
        else
        {
            MenuController.TransitionToPreviousMode();
        }
    }
    
    /// <summary>
    /// Opens or leaves chat. The processing flag blocks nested calls while one is running, and
    /// every early return resets it. Clicks are dropped while buttons are ignored; while the shop,
    /// VIP, bank or tutorial dialogs are open; on the tutorial page; and during the listed
    /// first-play tutorial steps.
    /// </summary>
    private void OnButtonChat( UIControl control )
    {
        #region No Transition
        if( false == GetCurrentModeIsStable() )
        { 
            return;
        }
        #endregion
        #region Buffering Processing
        if( processingChatButton ) { return; }
        processingChatButton = true;
        #endregion
        #region Suspend, Enable, etc
        if( ignoreButtons == true )
        {
            processingChatButton = false;
            return;
        }
        ModalShopDialog shop = ModalShopDialog.FindDialogObject( "UIRoot:ShopDialog" );
        if( shop != null && shop.gameObject.activeInHierarchy )
        {
            processingChatButton = false;
            return;
        }
        #endregion
        #region Mode-Specific Treatment
        if( MenuController.GetMode() == MenuController.MenuModes.tutorialPage )
        {
            processingChatButton = false;
            return;
        }
        if( ModalVIPDialog.isActive() )
        {
            processingChatButton = false;
            return;
        }
        if( ModalBeatTheBankDialog.isActive() )
        {
            processingChatButton = false;
            return;
        }
        if( TutorialDialog.IsActiveCheap() ) {
            processingChatButton = false;
            return;
        }

        switch ( UITutorialArrowHelpers.tutorialType ) {
            case UITutorialArrowHelpers.TutorialType.SelectHomeState_EnterName:
            case UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseCharacter:
            case UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseState:
            case UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseStateMapClicked:
            case UITutorialArrowHelpers.TutorialType.BuildMobBank_Intro:
            case UITutorialArrowHelpers.TutorialType.BuildMobBank_UnlockState:
            case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectPlot:
            case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectMobBankBlueprint:
            case UITutorialArrowHelpers.TutorialType.BuildMobBank_SelectInstantBuild:
                // don't want to confuse the user on first play
                processingChatButton = false;
                return;
            default:
                break;
        }

        if( MenuController.GetMode() == MenuController.MenuModes.chat )
        {
            /* If either the health or the level modal is open, close it instead of leaving chat.
             * Level and health need to remain anchored/floating above the other modal states including chat.
             */
            bool returnTransit = false;
            {
                ModalHealthDialog healthDialog = ModalHealthDialog.FindDialogObject( "UI" );
                if( healthDialog != null && healthDialog.gameObject.activeInHierarchy )
                {
                    ModalHealthDialog.DismissDialog( "UI" );
                    returnTransit = true;
                }
            }
            {
                ModalLevelDialog levelDialog = ModalLevelDialog.FindDialogObject( "UI" );
                if( levelDialog != null && levelDialog.gameObject.activeInHierarchy )
                {
                    ModalLevelDialog.DismissDialog( "UI" );
                    returnTransit = true;
                }
            }
            // Leaves chat only when neither the health dialog nor the level dialog had to be
            // closed.
            if( !returnTransit )
            {
                MenuController.TransitionToPreviousMode();
            }
        }
        else
        {
            // In the main menu, its lists are closed before chat opens over them.
            if( MenuController.GetMode() == MenuController.MenuModes.mainMenu )
            {
                (MonoSingleton<MenuController>.Instance.RawLogicMode( MenuController.MenuModes.mainMenu ) as MenuMode_MainMenu).CloseLists();
            }
            MenuMode_Chat.Show();
        }
        #endregion
        #region Final Book-End
        // Reached only after the chat action has run; clearing the flag lets the next click
        // through.
        processingChatButton = false;
        #endregion
    }
    
    /// <summary>
    /// Hold handlers only refresh the button's border colour.
    /// </summary>
    private void OnButtonHoldHardCurrency( UIControl control )
    {
        buttonHardCurrency.RefreshBorderColour();
    }
    
    /// <summary>
    /// Currency taps show a help tooltip anchored to the tapped control.
    /// </summary>
    private void OnButtonHardCurrency( UIControl control )
    {
        if( GetCurrentModeIsStable() == false )
            return;

        ModalToolTipDialog.ShowTip( control, TextManager.Msg( "TOPSTRIP_GoldHelp_Desc" ) );
    }
    
    private void OnButtonHoldSoftCurrency( UIControl control )
    {
        buttonSoftCurrency.RefreshBorderColour();
    }
    
    private void OnButtonSoftCurrency( UIControl control )
    {
        if( GetCurrentModeIsStable() == false )
            return;

        // In the second part, the <CASHCAP> placeholder is replaced with the current cap.
        string desc = TextManager.Msg( "TOPSTRIP_CashHelp_Desc" );
        desc+="\n\n";
        desc+=TextManager.Msg("TOPSTRIP_CashHelp_Desc_part2").Replace("<CASHCAP>",MonoSingletonAuto<ProfileManager>.Instance.CalulateCashCap().ToString());

        ModalToolTipDialog.ShowTip( control, desc );
    }
    
    private void OnButtonHoldTokenCurrency( UIControl control )
    {
        buttonTokenCurrency.RefreshBorderColour();
    }
    
    private void OnButtonTokenCurrency( UIControl control )
    {
        if( GetCurrentModeIsStable() == false )
            return;

        ModalToolTipDialog.ShowTip( control, TextManager.Msg( "TOPSTRIP_TokenHelp_Desc" ) );
    }
    
    private void OnButtonHoldTrophyCurrency( UIControl control )
    {
        buttonTrophyCurrency.RefreshBorderColour();
    }
    
    private void OnButtonTrophyCurrency( UIControl control )
    {
        if( GetCurrentModeIsStable() == false )
            return;

        ModalToolTipDialog.ShowTip( control, TextManager.Msg( "TOPSTRIP_TrophyHelp_Desc" ) );
    }

    /// <summary>
    /// Opens the shop only if it exists and accepts the current primary menu camera, with no action
    /// or close handler attached.
    /// </summary>
    private void OnButtonBuyHardCurrency( UIControl control )
    {
        if( ignoreButtons == true )
            return;

        if( GetCurrentModeIsStable() == false )
            return;

        ModalShopDialog shop = ModalShopDialog.FindDialogObject("UIRoot:ShopDialog");
        if( shop != null && shop.SetDialogCamera( MenuController.CurrentPrimaryMenuScene() ) )
        {
            shop.SetActionHandler( null );
            shop.SetCloseHandler( null );
            shop.InvokeDialogAsync(false);
        }
    }
    
    /// <summary>
    /// Opens or closes the health dialog, and does nothing while the shop is open. An open level
    /// dialog is closed first so the two never show together, and opening requires the dialog to
    /// accept the current menu camera.
    /// </summary>
    private void OnButtonHealth( UIControl uiControl )
    {
        if( ignoreButtons == true )
            return;

        if( GetCurrentModeIsStable() == false )
            return;

        ModalShopDialog shop = ModalShopDialog.FindDialogObject( "UIRoot:ShopDialog" );
        if( shop != null && shop.gameObject.activeInHierarchy )
        {
            return;
        }
        
        // HACK - Always close game rank dialog...

        ModalLevelDialog levelDialog = ModalLevelDialog.FindDialogObject( "UI" );
        if( levelDialog != null && levelDialog.gameObject.activeInHierarchy )
        {
            ModalLevelDialog.DismissDialog( "UI" );
        }

        ModalHealthDialog healthDialog = ModalHealthDialog.FindDialogObject( "UI" );
        if( healthDialog != null )
        {
            if( healthDialog.gameObject.activeInHierarchy )
            {
                ModalHealthDialog.DismissDialog( "UI" );
            }
            else
            {
                if( healthDialog.SetDialogCamera( MenuController.CurrentPrimaryMenuScene() ) )
                    healthDialog.InvokeDialog();
            }
        }
    }
    
    /// <summary>
    /// Same as OnButtonHealth with the roles swapped: the health dialog is closed first and the
    /// level dialog is opened or closed.
    /// </summary>
    private void OnButtonLevel( UIControl uiControl )
    {
        if( ignoreButtons == true )
            return;

        if( GetCurrentModeIsStable() == false )
            return;
        
        ModalShopDialog shop = ModalShopDialog.FindDialogObject( "UIRoot:ShopDialog" );
        if( shop != null && shop.gameObject.activeInHierarchy )
        {
            return;
        }
        
        // HACK - Always close health dialog...

        ModalHealthDialog healthDialog = ModalHealthDialog.FindDialogObject( "UI" );
        if( healthDialog != null && healthDialog.gameObject.activeInHierarchy )
        {
            ModalHealthDialog.DismissDialog( "UI" );
        }

        ModalLevelDialog levelDialog = ModalLevelDialog.FindDialogObject( "UI" );
        if( levelDialog != null )
        {
            if( levelDialog.gameObject.activeInHierarchy )
            {
                ModalLevelDialog.DismissDialog( "UI" );
            }
            else
            {
                if( levelDialog.SetDialogCamera( MenuController.CurrentPrimaryMenuScene() ) )
                    levelDialog.InvokeDialog();
            }
        }
    }

    #region Social

    /// <summary>
    /// Posts total XP to the leaderboard only when profile requests are allowed, XP is positive and
    /// the user is signed in; otherwise it returns without posting.
    /// </summary>
    private void PostXPToLeaderboard()
    {
        if( !MonoSingletonAuto<ProfileManager>.Instance.SafeToRequest() )
            return;

        long xp = MonoSingletonAuto<ProfileManager>.Instance.XP();
        bool eligibleForXPLeaderboard = ( xp > 0 );

        if( eligibleForXPLeaderboard )
        {
            if( MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IsUserAuthenticated() )
            {
                MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.ReportScore(xp, "ccleaderboard1");
            }
        }
    }

    #endregion
}
