/*
 * Shows a modal dialog that asks whether to quit the application. The static entry point loads the
 * dialog scenes behind a wait dialog, then finds the dialog object by name. It opens the dialog
 * only if that dialog's camera can be set for the current menu scene. Opening marks the root modal
 * and binds the three buttons once. It also places the close button, moves the dialog and the
 * fader to a layer picked by whether the shop dialog is active, and pushes a back-button handler.
 * Quit ends the application; No, Close and the back button all run one dismissal that undoes the
 * modal flag, the handlers and the fader layer.
 */
using System.Collections;
using UnityEngine;

public sealed class ModalQuitDialog : ModalDialogBase
{
    /// <summary>
    /// DoBindings treats a null GetUIButton on this wrapper as "not bound yet".
    /// </summary>
    private XUIButton buttonClose = new XUIButton();
    private XUIButton buttonQuit = new XUIButton();
    private XUIButton buttonNo = new XUIButton();

    void Start()
    {
        base.Start();
        if (uiDialogRoot == null)
        {
            return;
        }
    }

    /// <summary>
    /// Binds only on the first open. Only the close button is checked, so all three wrappers are
    /// taken to be bound together. The child buttons are found by name under this object.
    /// </summary>
    void DoBindings()
    {
        if (buttonClose.GetUIButton() == null)
        {
            buttonClose.Bind(Helper.FindInChildren<UIButton>(this.gameObject, "Button: Close"), OnClickClose, XUIButton.StateType.AnimateBorderColours);
            buttonQuit.Bind(Helper.FindInChildren<UIButton>(this.gameObject, "Button: Quit"), OnClickQuit, XUIButton.StateType.AnimateBorderColours);
            buttonNo.Bind(Helper.FindInChildren<UIButton>(this.gameObject, "Button: No"), OnClickNo, XUIButton.StateType.AnimateBorderColours);
        }
    }

    public static void InvokeAsync()
    {
        MonoSingleton<MenuController>.Instance.StartCoroutine(InvokeAsyncI());
    }

    static IEnumerator InvokeAsyncI()
    {
        UIHelper.ShowServerWaitDialog(0.06666667f);
        // The dialog scenes must finish loading before the lookup below, or the named dialog
        // object would not exist yet.
        yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuController>.Instance.LoadScenesAndModes("Dialogs"));
        UIHelper.DismissServerWaitDialog();

        // If the object is missing or its camera cannot be set, nothing is shown and no error is
        // raised.
        ModalQuitDialog modalQuitDialog = FindDialogObject("UIRoot:QuitDialog");
        if ((modalQuitDialog != null) && (modalQuitDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene())))
        {
            modalQuitDialog.InvokeDialog();
        }
    }

    void InvokeDialog()
    {
        this.gameObject.SetActive(true);
        FindDialogRoot();

        // A root that is already modal means the dialog is open; returning here keeps handlers
        // from being installed and the back delegate from being pushed a second time.
        if (uiDialogRoot.Modal)
        {
            return;
        }
        uiDialogRoot.Modal = true;

        DoBindings();

        LayoutCloseButton();
        buttonClose.InstallEventHandlers();
        buttonQuit.InstallEventHandlers();
        buttonNo.InstallEventHandlers();

        // When the shop dialog is visible, the quit dialog and the fader move to the layer drawn
        // over the shop's 3D view; otherwise they use the default UI layer.
        ModalShopDialog sd = ModalShopDialog.FindDialogObject("UIRoot:ShopDialog");
        Layers layer = ((sd != null) && sd.gameObject.activeInHierarchy) ? Layers.ThreeDCameraOverUI : Layers.UIDefault;
        Helper.SetLayer(uiDialogRoot.gameObject, (int)layer, true);

        MenuController.Instance.uiCommonElements.uiElement_faderImage.gameObject.layer = (int)layer;
        ShowDialog(true);
        uiDialogRoot.ForceUpdate();

        // Paired with the pop in DismissDialogI, so each open needs exactly one dismissal.
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    void LayoutCloseButton()
    {
        // Column 0 when left-handed mode is on, otherwise column 2.
        buttonClose.GetUIButton().Column = (MonoSingletonAuto<MissionManager>.Instance.LeftHandOn ? 0 : 2);
    }

    void OnAndroidBackButton()
    {
        OnClickClose(buttonClose.GetUIButton());
    }

    void OnClickQuit(UIControl uiControl)
    {
        Application.Quit();
    }

    void OnClickNo(UIControl uiControl)
    {
        DismissDialogI();
    }

    void OnClickClose(UIControl uiControl)
    {
        DismissDialogI();
    }

    /// <summary>
    /// Shared by No, Close and the back button. It puts the fader back on the default UI layer
    /// whichever layer InvokeDialog chose.
    /// </summary>
    void DismissDialogI()
    {
        MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(OnAndroidBackButton);
        ShowDialog(false);
        uiDialogRoot.Modal = false;

        buttonClose.RemoveEventHandlers();
        buttonQuit.RemoveEventHandlers();
        buttonNo.RemoveEventHandlers();

        MenuController.Instance.uiCommonElements.uiElement_faderImage.gameObject.layer = (int)Layers.UIDefault;
    }

    public static void DismissDialog(string dlgName)
    {
        ModalQuitDialog md = FindDialogObject(dlgName);
        if (md != null)
        {
            md.DismissDialogI();
        }
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, so a hidden dialog can still
    /// be found; the first name match wins, and null is returned if there is none.
    /// </summary>
    public static ModalQuitDialog FindDialogObject(string dlgName)
    {
        var objects = Resources.FindObjectsOfTypeAll(typeof(ModalQuitDialog)) as ModalQuitDialog[];
        foreach (ModalQuitDialog md in objects)
        {
            if (md.gameObject.name == dlgName)
            {
                return md;
            }
        }
        return null;
    }
}
