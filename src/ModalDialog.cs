/*
 * Shows a modal popup with a title, a prompt, an optional card preview and one of several button
 * layouts: one text button, two text buttons, a soft-currency price, or a hard-currency price with
 * an optional cash-for-gold line. Start finds the child elements by name and binds five button
 * wrappers. Each Invoke method collapses what it does not use, fills the text, disables the owning
 * scene's UIRoot, shows the dialog over a fader and pushes a back-button delegate. DismissDialogI
 * undoes all of that. Click handlers may dismiss first and then run the callback that the caller
 * stored through the Set...Handler methods.
 */
using UnityEngine;

/// <summary>
/// This is the generic purpose card displaying dialog box, it will dynamically filled with card to be displayed.
/// </summary>
public sealed class ModalDialog : ModalDialogBase
{
    /// <summary>
    /// Hides the base Start with new and calls it first. The element lookups here must run before
    /// any Invoke method, because until then the UI fields are null and the button wrappers are
    /// unbound.
    /// </summary>
    private new void Start()
    {
        base.Start();
        uiDialogRoot = GetComponent<UIRoot>();

        uiTextBlockTitle     = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock:Title");
        uiTextBlockPrompt    = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock:Prompt");
        uiImageBanner        = Helper.FindInChildren<UIImage>(this.gameObject, "Image: Banner");
        uiElementCard        = Helper.FindInChildren<UIElement>(this.gameObject, "Grid: Card");
        // The card preview is bound to the "Card 1" child of the card grid, not to the dialog
        // root.
        card1.Bind(Helper.FindInChildren(uiElementCard.gameObject, "Card 1"), true);
        card1.EnabledPreviewOnClick();
        uiElementCashForGold = Helper.FindInChildren<UIElement>(this.gameObject, "Grid: CashForGold");
        // The value text is searched inside the cash-for-gold grid, not across the whole dialog.
        uiTextBlockCashForGoldValue = Helper.FindInChildren<UITextBlock>(uiElementCashForGold, "TextBlock: CashForGold Value");

        // The text, soft and hard buttons all route to OnClickAction, so one stored action handler
        // serves whichever of the three is showing. The alternate text button has its own handler
        // and dismiss flag.
        buttonClose     .Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: Close")          , OnClickClose, XUIButton.StateType.AnimateBorderColours);
        buttonActionText.Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: Text")           , OnClickAction, XUIButton.StateType.AnimateBorderColours);
        buttonAction2Text.Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: AlternateText")    , OnClickAction2, XUIButton.StateType.AnimateBorderColours);
        buttonActionSoft.Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: Soft Currency") , OnClickAction, XUIButton.StateType.AnimateBorderColours);
        buttonActionHard.Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: Hard Currency")  , OnClickAction, XUIButton.StateType.AnimateBorderColours);

        // Called only after every Bind, so each wrapper already has its UIButton and callback when
        // its events are hooked.
        buttonClose     .InstallEventHandlers();
        buttonActionText.InstallEventHandlers();
        buttonAction2Text.InstallEventHandlers();
        buttonActionSoft.InstallEventHandlers();
        buttonActionHard.InstallEventHandlers();
    }

    /// <summary>
    /// The handler and flag persist across invocations. DismissDialogI does not clear them, so a
    /// later Invoke reuses the last callback unless it is set again.
    /// </summary>
    public void SetActionHandler(System.Action<UIControl> onClick, bool autoDismissDialog = true)
    {
        onClickAction = onClick;
        autoDismissOnAction = autoDismissDialog;
    }

    /// <summary>
    /// Unlike the other setters, this one has no default for the dismiss flag, which otherwise
    /// stays false.
    /// </summary>
    public void SetAction2Handler(System.Action<UIControl> onClick, bool autoDismissDialog)
    {
        onClickAction2 = onClick;
        autoDismissOnAction2 = autoDismissDialog;
    }

    /// <summary>
    /// This handler also runs when the Android back button is pressed while the dialog is open.
    /// </summary>
    public void SetCloseHandler(System.Action<UIControl> onClick, bool autoDismissDialog = true)
    {
        onClickClose = onClick;
        autoDismissOnClose = autoDismissDialog;
    }

    /// <summary>
    /// Passes an empty card ID, so the card grid is collapsed.
    /// </summary>
    public void InvokeDialogForText(string title, string prompt, string buttonText)
    {
        InvokeDialogForText(title, prompt, buttonText, string.Empty);
    }
    
    public void InvokeDialogForText2Button(string title, string prompt, string buttonText, string button2Text)
    {
        InvokeDialogForText2Button(title, prompt, buttonText, button2Text, string.Empty);
    }

    /// <summary>
    /// Call this only after Start has run. Each Invoke pushes one back-button delegate, and each
    /// dismissal pops one.
    /// </summary>
    public void InvokeDialogForText(string title, string prompt, string buttonText, string cardFriendlyID)
    {
        uiDialogRoot.Modal = true;
        // Disables the UIRoot of the scene named by currentUIScene, so that scene stops taking
        // input while the dialog is up.
        EnableOwnerSceneRoot(false);

        // Runs on every show, so a change to the left-hand setting takes effect the next time the
        // dialog opens.
        LayoutCloseButton();

        uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;

        // A null or empty ID collapses the card grid. Any other ID populates card1 and shows the
        // grid.
        if (!string.IsNullOrEmpty(cardFriendlyID))
        {
            card1.Populate(cardFriendlyID);
            uiElementCard.Visibility = UIElement.VisibilityType.Visible;
            uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;
        }
        else
        {
            uiElementCard.Visibility = UIElement.VisibilityType.Collapsed;
        }

        uiElementCashForGold.Visibility = UIElement.VisibilityType.Collapsed;
        uiTextBlockTitle.Text = title;
        uiTextBlockPrompt.Text = prompt;
        // Only the single text button stays active. The alternate button is both deactivated and
        // set Hidden.
        buttonActionHard.SetActive(false);
        buttonActionSoft.SetActive(false);
        buttonActionText.SetText(buttonText);
        buttonActionText.SetActive(true);
        buttonAction2Text.SetActive(false);
        buttonAction2Text.SetVisibility(UIElement.VisibilityType.Hidden);

        // ShowDialog puts the fader one Z step below the dialog. ForceUpdate then refreshes the
        // root after all the text and visibility changes.
        ShowDialog(true);
        uiDialogRoot.ForceUpdate();
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }
        
    /// <summary>
    /// Same sequence as the single-button version, but the alternate button is activated, given its
    /// own text and made Visible.
    /// </summary>
    public void InvokeDialogForText2Button(string title, string prompt, string buttonText, string button2Text, string cardFriendlyID)
    {
        uiDialogRoot.Modal = true;
        EnableOwnerSceneRoot(false);

        LayoutCloseButton();

        uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;

        if (!string.IsNullOrEmpty(cardFriendlyID))
        {
            card1.Populate(cardFriendlyID);
            uiElementCard.Visibility = UIElement.VisibilityType.Visible;
            uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;
        }
        else
        {
            uiElementCard.Visibility = UIElement.VisibilityType.Collapsed;
        }

        uiElementCashForGold.Visibility = UIElement.VisibilityType.Collapsed;
        uiTextBlockTitle.Text = title;
        uiTextBlockPrompt.Text = prompt;
        buttonActionHard.SetActive(false);
        buttonActionSoft.SetActive(false);
        buttonActionText.SetText(buttonText);
        buttonActionText.SetActive(true);
        buttonAction2Text.SetText(button2Text);
        buttonAction2Text.SetActive(true);
        buttonAction2Text.SetVisibility(UIElement.VisibilityType.Visible);

        ShowDialog(true);
        uiDialogRoot.ForceUpdate();
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    public void InvokeDialogForSoftCurrency(string title, string prompt, int amount)
    {
        InvokeDialogForSoftCurrency(title, prompt, amount, string.Empty);
    }

    /// <summary>
    /// The amount becomes the soft button's label through string.Format. For example, 250 becomes
    /// "250". The text and hard buttons are deactivated.
    /// </summary>
    public void InvokeDialogForSoftCurrency(string title, string prompt, int amount, string cardFriendlyID)
    {
        uiDialogRoot.Modal = true;
        EnableOwnerSceneRoot(false);

        LayoutCloseButton();

        uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;

        if (!string.IsNullOrEmpty(cardFriendlyID))
        {
            card1.Populate(cardFriendlyID);
            uiElementCard.Visibility = UIElement.VisibilityType.Visible;
            uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;
        }
        else
        {
            uiElementCard.Visibility = UIElement.VisibilityType.Collapsed;
        }

        uiElementCashForGold.Visibility = UIElement.VisibilityType.Collapsed;
        uiTextBlockTitle.Text = title;
        uiTextBlockPrompt.Text = prompt;
        buttonActionHard.SetActive(false);
        buttonActionText.SetActive(false);
        buttonActionSoft.SetText(string.Format("{0}", amount));
        buttonActionSoft.SetActive(true);
        buttonAction2Text.SetActive(false);
        buttonAction2Text.SetVisibility(UIElement.VisibilityType.Hidden);

        ShowDialog(true);
        uiDialogRoot.ForceUpdate();
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    public void InvokeDialogForHardCurrency(string title, string prompt, int amount)
    {
        InvokeDialogForHardCurrency(title, prompt, amount, string.Empty);
    }

    /// <summary>
    /// Mirrors the soft-currency version, with only the hard button active. For example, amount 80
    /// shows "80".
    /// </summary>
    public void InvokeDialogForHardCurrency(string title, string prompt, int amount, string cardFriendlyID)
    {
        uiDialogRoot.Modal = true;
        EnableOwnerSceneRoot(false);

        LayoutCloseButton();

        uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;

        if (!string.IsNullOrEmpty(cardFriendlyID))
        {
            card1.Populate(cardFriendlyID);
            uiElementCard.Visibility = UIElement.VisibilityType.Visible;
            uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;
        }
        else
        {
            uiElementCard.Visibility = UIElement.VisibilityType.Collapsed;
        }

        uiElementCashForGold.Visibility = UIElement.VisibilityType.Collapsed;
        uiTextBlockTitle.Text = title;
        uiTextBlockPrompt.Text = prompt;
        buttonActionSoft.SetActive(false);
        buttonActionText.SetActive(false);
        buttonActionHard.SetText(string.Format("{0}", amount));
        buttonActionHard.SetActive(true);
        buttonAction2Text.SetActive(false);
        buttonAction2Text.SetVisibility(UIElement.VisibilityType.Hidden);

        ShowDialog(true);
        uiDialogRoot.ForceUpdate();
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    public void InvokeDialogForHardCurrency(string title, string prompt, int amount, int cashForGoldAmount)
    {
        InvokeDialogForHardCurrency(title, prompt, amount, cashForGoldAmount, string.Empty);
    }

    /// <summary>
    /// Also fills and shows the cash-for-gold grid. For example, amount 50 and cashForGoldAmount
    /// 1200 put "50" on the hard button and "1200" in the value text.
    /// </summary>
    public void InvokeDialogForHardCurrency(string title, string prompt, int amount, int cashForGoldAmount, string cardFriendlyID)
    {
        uiDialogRoot.Modal = true;
        EnableOwnerSceneRoot(false);

        LayoutCloseButton();

        uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;

        if (!string.IsNullOrEmpty(cardFriendlyID))
        {
            card1.Populate(cardFriendlyID);
            uiElementCard.Visibility = UIElement.VisibilityType.Visible;
            uiImageBanner.Visibility = UIElement.VisibilityType.Collapsed;
        }
        else
        {
            uiElementCard.Visibility = UIElement.VisibilityType.Collapsed;
        }

        uiTextBlockCashForGoldValue.Text = string.Format("{0}", cashForGoldAmount);
        uiElementCashForGold.Visibility = UIElement.VisibilityType.Visible;
        uiTextBlockTitle.Text = title;
        uiTextBlockPrompt.Text = prompt;
        buttonActionSoft.SetActive(false);
        buttonActionText.SetActive(false);
        buttonActionHard.SetText(string.Format("{0}", amount));
        buttonActionHard.SetActive(true);
        buttonAction2Text.SetActive(false);
        buttonAction2Text.SetVisibility(UIElement.VisibilityType.Hidden);

        ShowDialog(true);
        uiDialogRoot.ForceUpdate();
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    public void SetBodyText(string text)
    {
        uiTextBlockPrompt.Text = text;
    }

    /// <summary>
    /// Despite the parameter name, this writes to the hard button's label, not to the cash-for-gold
    /// value text.
    /// </summary>
    public void SetHardCurrencyAmount(int cashForGoldAmount)
    {
        buttonActionHard.SetText(string.Format("{0}", cashForGoldAmount));
    }

    /// <summary>
    /// Puts the close button in grid column 0 when the left-hand setting is on, and in column 2
    /// otherwise.
    /// </summary>
    void LayoutCloseButton()
    {
        buttonClose.GetUIButton().Column = MonoSingletonAuto<MissionManager>.Instance.LeftHandOn ? 0 : 2;
    }

    /// <summary>
    /// Reverses an Invoke. The owner scene is re-enabled before currentUIScene is cleared, so it
    /// uses the same scene key that the Invoke disabled. ShowDialog(false) also hides the fader and
    /// clears any user update delegate.
    /// </summary>
    void DismissDialogI()
    {
        MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(OnAndroidBackButton);

        EnableOwnerSceneRoot(true);

        currentUIScene = string.Empty;
        card1.CleanUp();
        ShowDialog(false);
        uiDialogRoot.Modal = false;
    }

    /// <summary>
    /// Does nothing when no dialog has that GameObject name.
    /// </summary>
    public static void DismissDialog(string dlgName)
    {
        ModalDialog dlg = FindDialogObject(dlgName);
        if (dlg != null)
        {
            dlg.DismissDialogI();
        }
    }

    public void DismissDialog()
    {
        DismissDialogI();
    }

    /// <summary>
    /// Goes through OnClickClose with the close button's control, so the close handler and its
    /// dismiss flag apply exactly as for a tap.
    /// </summary>
    private void OnAndroidBackButton()
    {
        OnClickClose(buttonClose.GetUIButton());
    }


    //UIButton Button Delegate
    private void OnClickClose(UIControl uiControl)
    {
        // Dismissal happens before the callback, so a callback that opens the dialog again leaves
        // it showing.
        if (autoDismissOnClose)
            DismissDialogI();

        if (onClickClose != null)
            onClickClose.Invoke(uiControl);
    }

    //UIButton Button Delegate
    private void OnClickAction(UIControl uiControl)
    {
        if (autoDismissOnAction)
            DismissDialogI();

        if (onClickAction != null)
            onClickAction.Invoke(uiControl);
    }
        
    private void OnClickAction2(UIControl uiControl)
    {
        if (autoDismissOnAction2)
            DismissDialogI();

        if (onClickAction2 != null)
            onClickAction2.Invoke(uiControl);
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, so hidden dialogs are found.
    /// The first name match in array order wins, and null is returned when nothing matches.
    /// </summary>
    public static ModalDialog FindDialogObject(string dlgName)
    {
        Object[] dlgs = Resources.FindObjectsOfTypeAll(typeof(ModalDialog));
        for(int i = 0; i < dlgs.Length; ++i)
        {
            var dlg = dlgs[i] as ModalDialog;
            if (dlg.gameObject.name == dlgName)
                return dlg;
        }
        return null;
    }

    /// <summary>
    /// Generic form for any ModalDialogBase subclass, with the same first-match-by-name rule.
    /// </summary>
    public static T FindDialogObject<T>(string dlgName) where T : ModalDialogBase
    {
        T[] dlgs = Resources.FindObjectsOfTypeAll<T>();
        for(int i = 0; i < dlgs.Length; ++i)
        {
            var dlg = dlgs[i];
            if (dlg.gameObject.name == dlgName)
                return dlg;
        }
        return null;
    }

    /// <summary>
    /// Does nothing if the scene root or its UIRoot is not found. GetComponentInChildren without
    /// includeInactive looks only at active objects.
    /// </summary>
    void EnableOwnerSceneRoot(bool state)
    {
        GameObject sceneRootNode = MenuController.GetSceneRootNode(currentUIScene);
        if (sceneRootNode)
        {
            UIRoot sceneUIRoot = sceneRootNode.GetComponentInChildren<UIRoot>();
            if (sceneUIRoot)
            {
                sceneUIRoot.enabled = state;
            }
        }
    }
    
    /// <summary>
    /// Static, so it changes the shared common dialog element held by MenuController rather than
    /// any one instance.
    /// </summary>
    public static void SetLayer(int layer)
    {
        UIRoot root = MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_commonDialog as UIRoot;
        root.Layer = layer;
    }

    /// <summary>
    /// The wrappers exist from construction but do nothing useful until Start binds them.
    /// </summary>
    XUICard card1 = new XUICard();
    XUIButton buttonClose     = new XUIButton();
    XUIButton buttonActionText    = new XUIButton();
    XUIButton buttonAction2Text = new XUIButton();
    XUIButton buttonActionSoft    = new XUIButton();
    XUIButton buttonActionHard    = new XUIButton();
    UITextBlock uiTextBlockTitle;
    UITextBlock uiTextBlockPrompt;
    UIImage uiImageBanner;
    UIElement uiElementCard;
    UIElement uiElementCashForGold;
    UITextBlock uiTextBlockCashForGoldValue;
    /// <summary>
    /// Starts and is reset as empty. It is the key EnableOwnerSceneRoot uses to find the scene to
    /// toggle.
    /// </summary>
    string currentUIScene = string.Empty;
    System.Action<UIControl> onClickClose;
    System.Action<UIControl> onClickAction;
    System.Action<UIControl> onClickAction2;
    /// <summary>
    /// All three flags start false, so a button dismisses the dialog only once its Set...Handler
    /// call has turned the flag on.
    /// </summary>
    bool autoDismissOnClose;
    bool autoDismissOnAction;
    bool autoDismissOnAction2;
}
