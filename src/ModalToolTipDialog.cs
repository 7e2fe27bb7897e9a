/*
 * Shows a modal tooltip placed next to a given UI element. ShowTip finds the tooltip object by
 * name, sets its camera for the current menu scene and calls InvokeDialog. InvokeDialog writes the
 * message and anchors the panel to the left or right, and to the top or bottom, by which half of
 * the screen the element is in. It then shows the panel without a fader and pushes a back-button
 * handler. The close button, the back button and DismissDialog all end in DismissDialogI. SetLayer
 * moves the shared tooltip root, as the shop does when it draws over 3D.
 */
using UnityEngine;

public sealed class ModalToolTipDialog : ModalDialogBase
{
    //---------------------------------------------------------
    // A source GameObject and view.
    private UIElement uiCanvasItem;
    private UITextBlock uiTextBlockMessage;
    private UIButton uiButtonClose;

	public ModalToolTipDialog()
	{
	}
	
    //---------------------------------------------------------
    // Change the Layer so this can render over other 3D scenes.
    public static void SetLayer(int layer)
    {
        // Acts on the shared tooltip root held by the menu controller, not on a found instance.
        UIRoot md = MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_toolTipDialog as UIRoot;
        md.Layer = layer;
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    public static void ShowTip(UIElement uiFocus, string tipText)
    {
        ModalToolTipDialog md = FindDialogObject("UIRoot:ToolTip");
        if ((md != null) && (md.SetDialogCamera(MenuController.CurrentPrimaryMenuScene())))
        {
            md.InvokeDialog(uiFocus, tipText);
        }
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    void Start()
    {
        base.Start();

        uiCanvasItem = Helper.FindInChildren<UIElement>(this.gameObject, "Grid: Root");
        uiTextBlockMessage = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Message");
        uiButtonClose = Helper.FindInChildren<UIButton>(this.gameObject, "Button: Close");

        // Existing handlers are cleared first so that OnClickClose is attached only once.
        uiButtonClose.ResetAllEvents();
        uiButtonClose.onReleaseEvent += OnClickClose;
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    public void InvokeDialog(UIElement uiFocus, string message)
    {
        uiDialogRoot.Modal = true;
        uiTextBlockMessage.Text = message;

        Rect focus = UIUtility.CalculateRenderRect(uiFocus);
        // A negative height is made positive before yMin and yMax are used below.
        focus.height = Mathf.Abs(focus.height);

        // A focus left of the screen centre anchors the tooltip to the left; otherwise it is
        // anchored to the right.
        if (focus.center.x < Screen.width / 2)
        {
            uiCanvasItem.HorizontalOffset = UIElement.HorizontalOffsetType.Left;
        }
        else
        {
            uiCanvasItem.HorizontalOffset = UIElement.HorizontalOffsetType.Right;
        }

        // A focus in the smaller-y half hangs the tooltip from the top edge, offset to the focus's
        // yMax. Otherwise it is anchored to the bottom with offset Screen.height minus yMin; on a
        // 1080-high screen with yMin 800, that offset is 280.
        if (focus.center.y < Screen.height / 2)
        {
            uiCanvasItem.VerticalOffset = UIElement.VerticalOffsetType.Top;
            uiCanvasItem.OffsetY = focus.yMax;
        }
        else
        {
            uiCanvasItem.VerticalOffset = UIElement.VerticalOffsetType.Bottom;
            uiCanvasItem.OffsetY = Screen.height - focus.yMin;
        }

        ShowDialogWithoutFader(true);
        uiDialogRoot.ForceUpdate();

        // Paired with the pop in DismissDialogI.
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    void DismissDialogI()
    {
        MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(OnAndroidBackButton);
        ShowDialogWithoutFader(false);
        uiDialogRoot.Modal = false;
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    public static void DismissDialog(string dlgName)
    {
        ModalToolTipDialog md = FindDialogObject(dlgName);
        if (md != null)
        {
            md.DismissDialogI();
        }
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    void OnAndroidBackButton()
    {
        // The back button reuses the close path.
        OnClickClose(uiButtonClose);
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    void OnClickClose(UIControl uiControl)
    {
        DismissDialogI();
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    public static ModalToolTipDialog FindDialogObject(string dlgName)
    {
        // Inactive objects are searched too; the first name match is returned, and null if there
        // is none.
        var objects = Resources.FindObjectsOfTypeAll(typeof(ModalToolTipDialog)) as ModalToolTipDialog[];
        foreach (ModalToolTipDialog md in objects)
        {
            if (md.gameObject.name == dlgName)
            {
                return md;
            }
        }
        return null;
    }
}
