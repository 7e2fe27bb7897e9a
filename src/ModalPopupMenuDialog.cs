/*
 * Shows a modal popup with a title, up to six option buttons and an optional footer, each option
 * paired with a callback from the caller. Start caches the named elements and binds the six
 * buttons once, storing each button's index in its UserData, so it must run before InvokeDialog.
 * InvokeDialog fills the buttons, places the panel at the target's y and parks it off to the side.
 * The next Update pulls the panel up if it runs past the parent's bottom and moves it back to its
 * default x. Choosing an option closes the popup and then calls that option's callback.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Modal popup menu dialog.
/// </summary>
public sealed class ModalPopupMenuDialog : ModalDialogBase
{
    #region Constants
    /// <summary>
    /// Sentinel X offset: Update restores defaultCanvasOffsetX whenever OffsetX holds exactly this
    /// value.
    /// </summary>
    private static readonly float offscreenCanvasOffsetX = -10000.0f;

    #endregion
    #region Member Variables
    private UIElement    uiCanvasItem;
    private UISystemText uiSystemTextTitle;
    private UITextBlock  uiTextBlockFooter;
    private UIButton     uiButtonClose;
    private float        defaultCanvasOffsetX;

    /// <summary>
    /// Six slots; the button whose UserData is i calls onClickOptions[i].
    /// </summary>
    private XUIButton[] buttonOptions = new XUIButton[6];
    private System.Action<UIControl>[] onClickOptions = new System.Action<UIControl>[6];

    #endregion
    #region Public Methods

    private void Start()
    {
        base.Start();

        uiCanvasItem = Helper.FindInChildren<UIElement>(this.gameObject, "Grid: Root");
        defaultCanvasOffsetX = uiCanvasItem.OffsetX;

        uiSystemTextTitle    = Helper.FindInChildren<UISystemText>(this.gameObject, "SystemText: Title");
        uiTextBlockFooter    = Helper.FindInChildren<UITextBlock>  (this.gameObject, "TextBlock: Footer");
        uiButtonClose        = Helper.FindInChildren<UIButton>     (this.gameObject, "Button: Close");

        uiButtonClose.ResetAllEvents();
        uiButtonClose.onReleaseEvent += OnClickClose;

        for (int i = 0; i < 6; ++i)
        {
            string uiButtonName = string.Format("Button: Option {0}", i + 1);
            buttonOptions[i] = new XUIButton();
            buttonOptions[i].Bind(Helper.FindInChildren<UIButton>(this.gameObject, uiButtonName), OnClickOption, XUIButton.StateType.AnimateBorderColours);
            buttonOptions[i].GetUIButton().UserData = i;
            buttonOptions[i].InstallEventHandlers();
            onClickOptions[i] = null;
        }
    }

    /// <summary>
    /// Only targetPosition.y is applied. Options beyond the sixth are ignored. Unused buttons are
    /// collapsed and their callbacks cleared, so a callback from an earlier showing cannot fire.
    /// </summary>
    public void InvokeDialog(Vector2 targetPosition, string title, List<KeyValuePair<string, System.Action<UIControl>>> optionList, string footer)
    {
        if (optionList.Count == 0)
        {
            // Unexpected case. Just return and we'll throw the mouse click away.
            return;
        }

        uiDialogRoot.Modal = true;

        uiSystemTextTitle.Text = title;

        for (int i = 0; i < 6; ++i)
        {
            if (optionList.Count > i)
            {
                buttonOptions[i].SetText(optionList[i].Key);
                buttonOptions[i].SetVisibility(UIElement.VisibilityType.Visible);
                onClickOptions[i] = optionList[i].Value;
            }
            else
            {
                buttonOptions[i].SetVisibility(UIElement.VisibilityType.Collapsed);
                onClickOptions[i] = null;
            }
        }

        // A null or empty footer collapses the footer block.
        if ((footer != null) && (footer.Length > 0))
        {
            uiTextBlockFooter.Text       = footer;
            uiTextBlockFooter.Visibility = UIElement.VisibilityType.Visible;
        }
        else
        {
            uiTextBlockFooter.Visibility = UIElement.VisibilityType.Collapsed;
        }

        uiCanvasItem.OffsetY        = targetPosition.y;
        uiCanvasItem.OffsetX        = offscreenCanvasOffsetX;

        ShowDialog(true);
        uiDialogRoot.ForceUpdate();

        MenuController.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    private void Update()
    {
        // Check if dialog is off the bottom of the screen
        if ((uiCanvasItem != null) && (uiCanvasItem.Parent != null))
        {
            Rect parentRect = uiCanvasItem.Parent.FinalRect;
            Rect dialogRect = uiCanvasItem.FinalRect;
            // Example: with a parent bottom of 800 and a dialog bottom of 860, OffsetY moves up by
            // 60, which lines the dialog's bottom edge up with the parent's.
            if (dialogRect.yMax > parentRect.yMax)
            {
                uiCanvasItem.OffsetY -= (dialogRect.yMax - parentRect.yMax);
            }

            // Undo off the side of the screen offset
            if ( uiCanvasItem.OffsetX == offscreenCanvasOffsetX)
            {
                uiCanvasItem.OffsetX = defaultCanvasOffsetX;
            }
        }
    }

    private void DismissDialogI()
    {
        MenuController.Instance.PopBackButtonDelegate(OnAndroidBackButton);

        ShowDialog(false);

        uiDialogRoot.Modal = false;
    }

    public static void DismissDialog(string dlgName)
    {
        ModalPopupMenuDialog obj = FindDialogObject(dlgName);
        if (obj != null)
        {
            obj.DismissDialogI();
        }
    }

    private void OnAndroidBackButton()
    {
        OnClickClose(uiButtonClose);
    }

    private void OnClickClose(UIControl uiControl)
    {
        DismissDialogI();
    }

    private void OnClickOption(UIControl uiControl)
    {
        // Start set UserData to the button's index, 0 to 5.
        int optionIndex = (uiControl as UIButton).UserData;

        // Dismiss the dialog before calling the delegate (so event doesn't get lost).
        DismissDialogI();

        // A slot whose callback is null only closes the popup.
        if (onClickOptions[optionIndex] != null)
        {
            onClickOptions[optionIndex].Invoke(uiControl);
        }
    }

    /// <summary>
    /// Searches all loaded instances, inactive ones included, and returns the first whose
    /// GameObject name matches, or null if none does.
    /// </summary>
    public static ModalPopupMenuDialog FindDialogObject(string dlgName)
    {
        ModalPopupMenuDialog[] objs = Resources.FindObjectsOfTypeAll(typeof(ModalPopupMenuDialog)) as ModalPopupMenuDialog[];
        foreach (ModalPopupMenuDialog obj in objs)
        {
            if (obj.gameObject.name == dlgName)
            {
                return obj;
            }
        }

        return null;
    }

    #endregion
    #region Private Methods

    #endregion
}
