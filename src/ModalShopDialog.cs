/*
 * Runs the gold shop dialog. InvokeDialogAsync may first divert to the beat-the-bank offer dialog.
 * Otherwise it moves the main UI camera and the shared dialogs to the over-3D layer, hides the map
 * camera, enables the dialog's own cameras, resets purchase tracking and fills one button per
 * cached IAP item with its quantity. On success the dialog becomes modal and PriceFetcher keeps
 * the price text up to date. On failure the shared error dialog is shown. A button click requests
 * a purchase, and the result code decides whether the shop closes or shows an error.
 * DismissDialogI undoes the layer and camera changes, reports the store visit, runs the action
 * handler when a control caused the dismissal, and may open the VIP dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class ModalShopDialog : ModalDialogBase
{
    //  Used to hook up the click handler.
    private Action<UIControl> onClickAction;
    private bool autoDismissOnAction;

    /// <summary>
    /// Called by OnClickClose after the dismissal that autoDismissOnClose may trigger.
    /// </summary>
    private Action<UIControl> onClickClose;
    private bool autoDismissOnClose;

    /// <summary>
    /// Holds the last populate or purchase result. It is reset on each open and reported to
    /// analytics on dismiss.
    /// </summary>
    private PurchaseManager.PurchaseErrorCodes purchaseErrorCode;
    private string purchaseErrorText;

    /// <summary>
    /// Server time when the shop opened, sent with the store-visit analytics.
    /// </summary>
    private DateTime purchaseStartTime;

    /// <summary>
    /// Kept so isActiveORVIP can report a VIP dialog that was opened on dismiss.
    /// </summary>
    private ModalVIPDialog vipDialog;
    private ModalBeatTheBankDialog bankDialog;

    /// <summary>
    /// Whether the map camera was active before the shop hid it; restored on dismiss.
    /// </summary>
    private bool mapCameraWasEnabled;

    /// <summary>
    /// Scene name that EnableOwnerSceneRoot passes to GetSceneRootNode; cleared on dismiss.
    /// </summary>
    private string currentUIScene = string.Empty;

    /// <summary>
    /// Bit flags, so several failures can be combined; ToString on the result gives the flag names,
    /// for example "NoButtons", which become the error text.
    /// </summary>
    [Flags]
    enum PopulateErrorCodes
    {
        Ok = 0,
        CacheInvalid = 1,
        NoQuantities = 2,
        NoTiers = 4,
        NoButtons = 8,
        NoIaps = 16,
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    void Start()
    {
        base.Start();
        if (uiDialogRoot == null)
        {
            return;
        }
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    IEnumerator PriceFetcher()
    {
        // Runs until DismissDialogI stops it by name. It is started by name in InvokeAsyncI, which
        // a string-based StopCoroutine requires.
        while (true)
        {
            if (MonoSingletonAuto<PurchaseManager>.Instance.IapCacheValid)
            {
                // support_async_shop. Buttons without prices are simply left without them.
                PopulateButtonPrices();
                // After a refresh it waits two seconds; while the cache is invalid it checks again
                // every frame.
                yield return new WaitForSeconds(2.0f); // no reason to spam updates
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    public void SetActionHandler(Action<UIControl> onClick, bool autoDismissDialog = true)
    {
        onClickAction = onClick;
        autoDismissOnAction = autoDismissDialog;
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    public void SetCloseHandler(Action<UIControl> onClick, bool autoDismissDialog = true)
    {
        onClickClose = onClick;
        autoDismissOnClose = autoDismissDialog;
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    List<Camera> dialog3DCameras;
    /// <summary>
    /// Collects the cameras under the dialog root, inactive ones included, only once and caches the
    /// list. uiDialogRoot must be set first.
    /// </summary>
    List<Camera> Enumerate3DCameras()
    {
        if (dialog3DCameras == null)
        {
            Camera[] monoCameras = uiDialogRoot.GetComponentsInChildren<Camera>(true);
            dialog3DCameras = new List<Camera>(monoCameras);
        }
        return dialog3DCameras;
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    void Enable3DCameras(bool state)
    {
        foreach (Camera camera in Enumerate3DCameras())
        {
            camera.enabled = state;
        }
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    public void InvokeDialogAsync(bool ShowOffers = false)
    {
        MonoSingleton<MenuController>.Instance.StartCoroutine(InvokeAsyncI(ShowOffers));
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    IEnumerator InvokeAsyncI(bool ShowOffers)
    {
        // When offers are not requested, the beat-the-bank dialog may replace the shop. If that
        // dialog is found after loading, the shop does not open at all, and bankDialog is kept for
        // isActiveORVIP.
        if ((ShowOffers == false) && MonoSingletonAuto<OfferManager>.Instance.ShowBeatTheBank())
        {
            yield return MonoSingleton<MenuController>.Instance.StartCoroutine(ModalBeatTheBankDialog.Invoke_Async());
            bankDialog = ModalBeatTheBankDialog.FindDialogObject("UI");

            if (bankDialog != null)
            {
                yield break;
            }
        }

        // Runs Start by hand when the root is not set yet, for example when the shop is invoked
        // before Unity has run Start.
        if (uiDialogRoot == null)
        {
            Start();
        }
        Enumerate3DCameras();

        ModalVIPDialog.SetInitialVIPLevel();

        // The main UI camera now draws only the over-3D layer, and the top strip, dialog and
        // tooltip move to that layer so they stay visible. DismissDialogI resets all four to the
        // default UI layer.
        MenuController.MainUICamera().cullingMask = 1 << (int)Layers.ThreeDCameraOverUI;
        ModalTopStripDialog.SetLayer((int)Layers.ThreeDCameraOverUI);
        ModalDialog.SetLayer((int)Layers.ThreeDCameraOverUI);
        ModalToolTipDialog.SetLayer((int)Layers.ThreeDCameraOverUI);

        // The state is recorded only when a map camera exists; otherwise mapCameraWasEnabled keeps
        // its earlier value.
        Camera mapCamera = MenuController.GetMap3DCamera();
        if (mapCamera != null)
        {
            mapCameraWasEnabled = mapCamera.gameObject.activeInHierarchy; // yay unity
        }
        MenuController.EnableMapCamera(false);
        Enable3DCameras(true);


        purchaseErrorCode = PurchaseManager.PurchaseErrorCodes.None;
        purchaseErrorText = string.Empty;
        purchaseStartTime = MonoSingletonAuto<AnalyticsDataManager>.Instance.GetServerTime();

        MonoSingletonAuto<PurchaseManager>.Instance.PrepareToPurchase(ShowOffers ? 1 : 0);
        MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();

        // support_async_shop. The buttons do not need prices to be populated. indicators will just be left off until they're available.
        // we still have to call this to populate the button quantities.
        PopulateErrorCodes popErrorCode = PopulateButtons(ShowOffers);
        // The shop opens only when every item got its button. Otherwise the populate error is
        // shown with the flag names as its text.
        if (popErrorCode == PopulateErrorCodes.Ok)
        {
            uiDialogRoot.Modal = true;
            // The top-strip back button closes through OnClickClose, so the close-handler settings
            // apply to it too.
            ModalTopStripDialog.ShowBackButton(OnClickClose, false);
            ModalBottomStripDialog.EnterUsingBackButton(true);
            EnableOwnerSceneRoot(false);

            ShowDialogAndTopStripWithoutFader(true);
            uiDialogRoot.ForceUpdate();
            // Started by name so that DismissDialogI can stop it by name.
            StartCoroutine("PriceFetcher");
        }
        else
        {
            purchaseErrorCode = PurchaseManager.PurchaseErrorCodes.Populate;
            purchaseErrorText = popErrorCode.ToString();
            ShowErrorDialog(purchaseErrorCode, purchaseErrorText);
        }

        // Pushed whether or not population succeeded; DismissDialogI pops it.
        MonoSingletonAuto<AnalyticsDataManager>.Instance.PushGamePoint(AnalyticsDataManager.gamePoints_uiDialog_Shop);
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    PopulateErrorCodes PopulateButtons(bool showOffers)
    {
        // Matches each cached item to a child button named "Button: " plus its product id. For
        // each match it sets the gold amounts, binds a click handler that carries the item index,
        // and sets the stickers. Items with zero quantity, no button or missing text elements are
        // skipped and leave countDown above zero. For example, 6 items with one button missing
        // leave countDown at 1, and NoButtons is returned.
        PopulateErrorCodes errorCode = PopulateErrorCodes.Ok;

        // first thing we do is get the current quantities for all of the buttons.
        // these are available just from the manifest. So, the buttons always have the right quantities.
        PurchaseManager.IapItem[] iapItems = MonoSingletonAuto<PurchaseManager>.Instance.IapCacheItems;
        int numIapItems = iapItems.Length;
        int countDown = numIapItems; // we must populate all of them
        for (int ii = 0; ii < numIapItems; ++ii)
        {
            PurchaseManager.IapItem iapItem = iapItems[ii];
            string productId = iapItem.productId;
            int quantity = iapItem.quantity;

            // A zero-quantity item skips the decrement, so it also causes NoButtons.
            if (quantity == 0)
            {
                continue;
            }

            string buttonPath = string.Format("Button: {0}", productId);
            UIButton uiButton = Helper.FindInChildren<UIButton>(this.gameObject, buttonPath);
            if (!uiButton)
            {
                continue;
            }

            UITextBlock uiFreeGold = Helper.FindInChildren<UITextBlock>(uiButton, "TextBlock:GoldAmount");
            UITextBlock uiCrossedGold = Helper.FindInChildren<UITextBlock>(uiButton, "TextBlock:CrossedGoldAmount");
            UIGrid uiCrossedPrice = Helper.FindInChildren<UIGrid>(uiButton, "Grid:CrossedPrice");

            if ((uiFreeGold == null) || (uiCrossedGold == null) || (uiCrossedPrice == null))
            {
                continue;
            }

            // With offers, the base quantity appears crossed out, and the quantity from
            // ApplyOfferGoldFactor is shown as the gold amount.
            if (showOffers)
            {
                uiCrossedPrice.Visibility = UIElement.VisibilityType.Visible;
                uiCrossedGold.Text = quantity.ToString();
                quantity = MonoSingletonAuto<OfferManager>.Instance.ApplyOfferGoldFactor(quantity);
            }
            else
            {
                uiCrossedPrice.Visibility = UIElement.VisibilityType.Collapsed;
            }
            uiFreeGold.Text = quantity.ToString();

            // The shown quantity is stored on the cached item, the same item OnClickValue later
            // looks up by index.
            iapItem.offerQuantity = quantity;

            // A new wrapper is bound on every populate. UserData holds this item's index into
            // IapCacheItems for OnClickValue.
            XUIButton newButton = new XUIButton();
            newButton.Bind(uiButton, OnClickValue, XUIButton.StateType.AnimateBorderColours);
            newButton.GetUIButton().UserData = ii;
            newButton.InstallEventHandlers();

            // support for sticker backgrounds (that indicate 'Best Value' or 'Most Popular')
            UIGrid uiStickerValue = Helper.FindInChildren<UIGrid>(uiButton, "Grid:StickerValue");
            UIGrid uiStickerPopular = Helper.FindInChildren<UIGrid>(uiButton, "Grid:StickerPopular");

            if (uiStickerValue != null)
            {
                // Only the button whose index equals the configured best-value or most-popular
                // index shows that sticker.
                uiStickerValue.gameObject.SetActive(ii == MetaConstsManager.metaConsts.buttonBestValue);
            }
            if (uiStickerPopular != null)
            {
                uiStickerPopular.gameObject.SetActive(ii == MetaConstsManager.metaConsts.buttonMostPopular);
            }

            --countDown;
        }
        if (countDown != 0)
        {
            errorCode |= PopulateErrorCodes.NoButtons;
        }
        return errorCode;
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    PopulateErrorCodes PopulateButtonPrices()
    {
        // Fills the gold type and price text of each item's button from the store info; an item
        // without itemInfo gets empty strings.
        PopulateErrorCodes errorCode = PopulateErrorCodes.Ok;

        // next thing we do is get the current dynamic price information. If it's actually available.
        // this doesn't have the quantities. We have to find them elsewhere
        PurchaseManager.IapItem[] iapItems = MonoSingletonAuto<PurchaseManager>.Instance.IapCacheItems;
        int numIapItems = iapItems.Length;
        int countDown = numIapItems; // we need prices for all buttons
        for (int ii = 0; ii < numIapItems; ++ii)
        {
            PurchaseManager.IapItem iapItem = iapItems[ii];
            string productId = iapItem.productId;
            string goldInfo = string.Empty;
            string priceInfo = string.Empty;
            if (iapItem.itemInfo != null)
            {
                goldInfo = iapItem.itemInfo.title;
                priceInfo = iapItem.lm_formatted_price;

                if (goldInfo != null)
                {
                    // Removes the first bracketed part of the title and trims the rest. For
                    // example, "1000 Gold (Game Name)" has '(' at 10 and ')' at 20, so Remove(10,
                    // 11) leaves "1000 Gold". If the first ')' comes before '(', nothing is
                    // removed.
                    int parenthesisPos = goldInfo.IndexOf('(');
                    if (parenthesisPos >= 0)
                    {
                        int closeparenthesisPos = goldInfo.IndexOf(')');
                        if (closeparenthesisPos > parenthesisPos)
                        {
                            goldInfo = goldInfo.Remove(parenthesisPos, closeparenthesisPos - parenthesisPos + 1);
                        }
                    }
                    goldInfo = goldInfo.Trim();
                }
            }

            string buttonPath = string.Format("Button: {0}", productId);
            UIButton uiButton = Helper.FindInChildren<UIButton>(this.gameObject, buttonPath);
            if (!uiButton)
            {
                continue;
            }

            UITextBlock uiGoldInfo = Helper.FindInChildren<UITextBlock>(uiButton, "TextBlock:GoldType");
            UISystemText uiPriceInfo = Helper.FindInChildren<UISystemText>(uiButton, "SystemText:GoldPrice");

            if ((uiGoldInfo == null) || (uiPriceInfo == null))
            {
                continue;
            }

            uiGoldInfo.Text = goldInfo;
            uiPriceInfo.Text = priceInfo;

            --countDown;
        }
        // Any item left without a button or its text elements sets NoIaps.
        if (countDown != 0)
        {
            errorCode |= PopulateErrorCodes.NoIaps;
        }
        return errorCode;
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    void DismissDialogI(UIControl uiControl = null)
    {
        // Undoes InvokeAsyncI: it stops the price updates, re-enables the owner scene root, resets
        // the layers to default and restores the map camera.
        StopCoroutine("PriceFetcher");
        EnableOwnerSceneRoot(true);
        currentUIScene = string.Empty;

        ShowDialogAndTopStripWithoutFader(false);
        ModalTopStripDialog.HideBackButton();
        ModalBottomStripDialog.LeaveUsingBackButton();
        uiDialogRoot.Modal = false;

        MenuController.MainUICamera().cullingMask = 1 << (int)Layers.UIDefault;
        ModalTopStripDialog.SetLayer((int)Layers.UIDefault);
        ModalDialog.SetLayer((int)Layers.UIDefault);
        ModalToolTipDialog.SetLayer((int)Layers.UIDefault);

        MenuController.EnableMapCamera(mapCameraWasEnabled); // yay unity
        // send analytics - moved from other dismiss callback (some callbacks do not hit this)
        MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerVisitsGoldStore(purchaseErrorCode, purchaseErrorText, MonoSingletonAuto<PurchaseManager>.Instance.PurchaseStoreName, MonoSingletonAuto<PurchaseManager>.Instance.PurchaseGoldQuantity,
            MonoSingletonAuto<PurchaseManager>.Instance.PurchasePriceTier, MonoSingletonAuto<PurchaseManager>.Instance.PurchaseTotalPricePaid, MonoSingletonAuto<PurchaseManager>.Instance.PurchaseCurrencyCode,
            purchaseStartTime);
        MonoSingletonAuto<AnalyticsDataManager>.Instance.PopGamePoint();

        // onClickAction runs only when a control is passed, which happens from a purchase result
        // or from CloseShop. It does not run from OnClickClose or DismissDialog.
        if (uiControl != null)
        {
            if (onClickAction != null)
            {
                this.onClickAction(uiControl);
            }
        }

        // If the VIP level changed, for example after a purchase, the VIP dialog opens as the shop
        // closes; it is kept in vipDialog for isActiveORVIP.
        if (MonoSingletonAuto<MetaVIPManager>.Instance.HasVIPChanged())
        {
            vipDialog = ModalVIPDialog.Invoke(true);
        }

        Enable3DCameras(false);
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    public static void DismissDialog(string dlgName)
    {
        ModalShopDialog md = FindDialogObject(dlgName);
        if (md != null)
        {
            md.DismissDialogI();
        }
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    public bool isActiveORVIP(out int zDepth)
    {
        // Reports whether the shop, or the VIP or bank dialog it opened, is active, checked in
        // that order, and gives the first active one's z index. zDepth stays 0 when the result is
        // false.
        zDepth = 0;
        if (gameObject.activeInHierarchy == true)
        {
            zDepth = GetDialogRootZIndex();
            return true;
        }
        if ((vipDialog != null) && (vipDialog.gameObject.activeInHierarchy == true))
        {
            zDepth = vipDialog.GetDialogRootZIndex();
            return true;
        }
        if ((bankDialog != null) && (bankDialog.gameObject.activeInHierarchy == true))
        {
            zDepth = bankDialog.GetDialogRootZIndex();
            return true;
        }
        return false;
    }


    //===============================================================================================================================================
    //===============================================================================================================================================
    void OnClickClose(UIControl uiControl)
    {
        // Dismissal runs before the caller's close handler, so the handler sees the shop already
        // closed.
        if (autoDismissOnClose)
        {
            DismissDialogI();
        }

        if (onClickClose != null)
        {
            onClickClose(uiControl);
        }
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    void OnClickValue(UIControl uiControl)
    {
        // Control events stay off until the purchase callback runs, which blocks further clicks
        // during the request.
        UIManager.ProcessControlEvents = false;

        // The index was stored in UserData by PopulateButtons.
        int purchaseIndex = ((UIButton)uiControl).UserData;
        PurchaseManager.IapItem iapItem = MonoSingletonAuto<PurchaseManager>.Instance.IapCacheItems[purchaseIndex];

        MonoSingletonAuto<PurchaseManager>.Instance.RequestPurchase(iapItem, false, (PurchaseManager.PurchaseErrorCodes errorCode, string errorText) =>
        {
            UIManager.ProcessControlEvents = true;

            purchaseErrorCode = errorCode;
            purchaseErrorText = errorText;
            // Completed broadcasts OnShopPurchase and closes the shop. The listed cache, network
            // and authorization errors keep the shop open behind an error dialog. Any other code,
            // such as Failed or Invalid, closes the shop and runs the action handler.
            switch (errorCode)
            {
                case PurchaseManager.PurchaseErrorCodes.Completed:
                    EventManager.BroadcastEvent("OnShopPurchase", null, null);
                    DismissDialogI(uiControl);
                    break;

                case PurchaseManager.PurchaseErrorCodes.Populate:  // a fatal/permanent error - when retrieving product information from local data store.
                case PurchaseManager.PurchaseErrorCodes.Cache:   // a fatal/permanent error - product information may be valid but initial purchase caching failed.                        
                case PurchaseManager.PurchaseErrorCodes.Restricted:  // a fatal/permanent error - account is restricted.
                case PurchaseManager.PurchaseErrorCodes.Network: // a recoverable error - issue connecting with backend server
                case PurchaseManager.PurchaseErrorCodes.PreFailed:   // a recoverable error - backend server is unable to authorize client to make purchase. User likely unable to make purchases at this time.
                    ShowErrorDialog(errorCode, errorText);
                    break;

                default:
                    DismissDialogI(uiControl);
                    break;
            }

            return;
        });
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    public static ModalShopDialog FindDialogObject(string dlgName)
    {
        // Inactive objects are searched too; the first name match is returned, and null if there
        // is none.
        var objects = Resources.FindObjectsOfTypeAll(typeof(ModalShopDialog)) as ModalShopDialog[];
        foreach (ModalShopDialog md in objects)
        {
            if (md.gameObject.name == dlgName)
            {
                return md;
            }
        }
        return null;
    }

    //===============================================================================================================================================
    //===============================================================================================================================================
    void EnableOwnerSceneRoot(bool state)
    {
        // Toggles the UIRoot under the root node of currentUIScene; nothing happens if the node or
        // the UIRoot is missing.
        GameObject rootNode = MenuController.GetSceneRootNode(currentUIScene);
        if (rootNode)
        {
            UIRoot uiRoot = rootNode.GetComponentInChildren<UIRoot>();
            if (uiRoot)
            {
                uiRoot.enabled = state;
            }
        }
    }

    void ShowErrorDialog(PurchaseManager.PurchaseErrorCodes errorCode, string errorText)
    {
        // Passes CloseShop as the handler; only the Populate case attaches it.
        ShowErrorDialog(errorCode, errorText, CloseShop);
    }

    public static void ShowErrorDialog(PurchaseManager.PurchaseErrorCodes errorCode, string errorText, Action<UIControl> closeShopHandler)
    {
        // Shows a localized prompt chosen by error code in the shared text dialog; nothing happens
        // if that dialog or its camera is not available.
        ModalDialog md = ModalDialog.FindDialogObject("UIRoot:Dialog");
        if ((md != null) && (md.SetDialogCamera(MenuController.CurrentPrimaryMenuScene())))
        {
            string titleText = "SHOP_Error_Title";
            string closeText = "SHOP_Error_ButtonText";
            string errorKey = "SHOP_Error_Prompt_Populate";

            Action<UIControl> actionHandler = null;

            // Only Populate gets a handler, so dismissing its error also closes the shop; the
            // other codes leave the shop open. Codes not listed here, such as Completed, keep the
            // populate prompt.
            switch (errorCode)
            {
                case PurchaseManager.PurchaseErrorCodes.Populate:  // a fatal/permanent error - when retrieving product information from local data store.
                    actionHandler = closeShopHandler;
                    break;

                case PurchaseManager.PurchaseErrorCodes.Cache:   // a fatal/permanent error - product information may be valid but initial purchase caching failed.
                    break;

                case PurchaseManager.PurchaseErrorCodes.Restricted:  // a fatal/permanent error - account is restricted.
                    errorKey = "SHOP_Error_Prompt_Restricted";
                    break;

                case PurchaseManager.PurchaseErrorCodes.Network: // a recoverable error - issue connecting with backend server
                    errorKey = "SHOP_Error_Prompt_Network";
                    break;

                case PurchaseManager.PurchaseErrorCodes.PreFailed:   // a recoverable error - backend server is unable to authorize client to make purchase. User likely unable to make purchases at this time.
                    errorKey = "SHOP_Error_Prompt_PreFailed";
                    break;

                case PurchaseManager.PurchaseErrorCodes.Failed:  // a recoverable error - purchase transaction failed with underlying native store billing API.
                    errorKey = "SHOP_Error_Prompt_Failed";
                    break;

                case PurchaseManager.PurchaseErrorCodes.Invalid:  // a recoverable error - purchase transaction is invalidated by the backend server. Device should request the player come back in an hour. (invalid_prime_resends_for_1_hr)
                    errorKey = "SHOP_Error_Prompt_Invalid";
                    break;

                case PurchaseManager.PurchaseErrorCodes.InvalidCanRetry:  // a recoverable error - purchase transaction is invalidated by the backend server, but the player is allowed to attempt another purchase immediately. (invalid_prime_resends_with_delay)
                    errorKey = "SHOP_Error_Prompt_Invalid_CanRetry";
                    break;
            }

            // The same handler serves both action and close, so either button on the error dialog
            // runs it.
            md.SetActionHandler(actionHandler, true);
            md.SetCloseHandler(actionHandler, true);

            string errorPrompt = TextManager.Msg(errorKey);
            // Store error text is put in place of the placeholder; otherwise "(<VALUE>)" is
            // removed together with its brackets.
            if (errorText.Contains("Apple") || errorText.Contains("Android") || errorText.Contains("Amazon"))
            {
                errorPrompt = errorPrompt.Replace("<VALUE>", errorText);
            }
            else
            {
                errorPrompt = errorPrompt.Replace("(<VALUE>)", string.Empty);
            }

            // we don't actually close the buy dialog because that would destroy (via dlg.SetDialogCamera()) the context needed to get the ownerUIDialogRoot
            md.InvokeDialogForText(TextManager.Msg(titleText), errorPrompt, TextManager.Msg(closeText));
        }
    }

    /// <summary>
    /// Passing the control means DismissDialogI also runs onClickAction.
    /// </summary>
    void CloseShop(UIControl uiControl)
    {
        DismissDialogI(uiControl);
    }
}
