/*
 * Provides the shared base for modal dialogs. It caches the UIRoot on the dialog's GameObject,
 * attaches it to the current primary menu scene's camera, and activates or deactivates it. The
 * show variants differ in whether they also show the screen fader and whether they raise the top
 * strip's depth. Update runs an optional per-frame delegate, which ShowDialog and
 * ShowDialogWithoutFader clear when hiding. uiDialogRoot must be set through Start or
 * FindDialogRoot before any show call.
 */
using System;
using UnityEngine;

public class ModalDialogBase : MonoBehaviour
{
    protected UIRoot uiDialogRoot;

    /// <summary>
    /// Set through SetUserUpdateDelegate and called every frame while it is non-null.
    /// </summary>
    private Action userUpdateDelegate;

    /// <summary>Called when loaded</summary>
    protected void Start()
    {
        FindDialogRoot();
    }

    public void Update()
    {
        if (userUpdateDelegate != null)
            userUpdateDelegate();
    }

    /// <summary>
    /// Looks up the UIRoot lazily and caches it, so repeated calls return the same component.
    /// </summary>
    public UIRoot FindDialogRoot()
    {
        if (uiDialogRoot == null)
        {
            uiDialogRoot = GetComponent<UIRoot>();
        }
        return uiDialogRoot;
    }

    /// <summary>
    /// Sizes the root's first child to the root's height, with its width set by the aspect ratio.
    /// For example, a height of 720 and an aspect of 1.5 give a width of 1080, centred both ways.
    /// </summary>
    protected void SetAspectAndExpandToFit(float aspect)
    {
        UnityEngine.Transform dialogTransform = uiDialogRoot.transform.GetChild(0);

        if (dialogTransform != null && dialogTransform.gameObject != null)
        {
            UIElement dialogUIElement = dialogTransform.gameObject.GetComponent<UIElement>();

            if (dialogUIElement != null)
            {
                dialogUIElement.Width = uiDialogRoot.Height * aspect;
                dialogUIElement.Height = uiDialogRoot.Height;
                dialogUIElement.HorizontalAlignment = UIElement.HorizontalAlignmentType.Center;
                dialogUIElement.VerticalAlignment = UIElement.VerticalAlignmentType.Center;
            }
        }
    }

    protected void ShowDialogAndTopStripWithoutFader(bool state)
    {
        ShowDialogAndTopStripWithoutFader(state, 0);
    }

    /// <summary>
    /// The top strip is raised to the root's ZIndex plus zRelOffset. No fader is used, and the user
    /// update delegate is not cleared on hide.
    /// </summary>
    protected void ShowDialogAndTopStripWithoutFader(bool state, int zRelOffset)
    {
        SetDialogCamera();

        if (state)
            uiDialogRoot.Activate(true);
        else
            uiDialogRoot.Deactivate(true, false);

        if (state)
        {
            ModalTopStripDialog.PromoteDepth(uiDialogRoot.ZIndex + zRelOffset);
        }
        else
        {
            ModalTopStripDialog.RevertDepth();
        }
    }

    /// <summary>
    /// For example, a root ZIndex of 50 puts the fader at 49 and the top strip at 50.
    /// </summary>
    protected void ShowDialogAndTopStrip(bool state)
    {
        SetDialogCamera();

        if (state)
            uiDialogRoot.Activate(true);
        else
            uiDialogRoot.Deactivate(true, false);

        if (state)
        {
            MonoSingleton<MenuController>.Instance.UIHelper.ShowFader(uiDialogRoot.ZIndex - 1);
            ModalTopStripDialog.PromoteDepth(uiDialogRoot.ZIndex);
        }
        else
        {
            MonoSingleton<MenuController>.Instance.UIHelper.HideFader();
            ModalTopStripDialog.RevertDepth();
        }
    }

    public bool Showing()
    {
        return uiDialogRoot.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Only the fader variants and ShowDialogWithoutFader clear the user update delegate when
    /// hiding.
    /// </summary>
    protected void ShowDialog(bool state)
    {
        SetDialogCamera();

        if (state)
            uiDialogRoot.Activate(true);
        else
            uiDialogRoot.Deactivate(true, false);

        if (state)
        {
            MonoSingleton<MenuController>.Instance.UIHelper.ShowFader(uiDialogRoot.ZIndex - 1);
        }
        else
        {
            MonoSingleton<MenuController>.Instance.UIHelper.HideFader();
            SetUserUpdateDelegate(null);
        }
    }

    protected void ShowDialogWithoutFader(bool state)
    {
        SetDialogCamera();

        if (state)
        {
            uiDialogRoot.Activate(true);
        }
        else
        {
            uiDialogRoot.Deactivate(true, false);
            SetUserUpdateDelegate(null);
        }
    }

    /// <summary>
    /// Returns false, and leaves the root's camera unchanged, when the scene has no camera. It
    /// still returns true when uiDialogRoot is null.
    /// </summary>
    public bool SetDialogCamera()
    {
        Camera sceneCamera = MenuController.GetSceneCamera(MenuController.CurrentPrimaryMenuScene());
        if (sceneCamera != null)
        {
            if (uiDialogRoot != null)
            {
                uiDialogRoot.CameraUI = sceneCamera;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Ignores its argument and behaves exactly like the parameterless overload.
    /// </summary>
    public bool SetDialogCamera(string unused)
    {
        return SetDialogCamera();
    }

    public int GetDialogRootZIndex()
    {
        return uiDialogRoot.ZIndex;
    }

    public void SetUserUpdateDelegate(Action del)
    {
        userUpdateDelegate = del;
    }
}
