/*
 * Shows an offer dialog whose images are loaded from remote content. BindOffer stores the content
 * and offer IDs. LoadAssets builds the reward list, fills the text and starts a coroutine that
 * puts remote textures on cloned materials before it reports back. InvokeDialog then makes the
 * dialog modal and wires its buttons. While the dialog is open, Update counts down a timed-offer
 * label and auto-scrolls the reward list. The action button either closes the dialog or buys the
 * offer's product, and dismissal restores the map camera, the original materials and an empty
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Modal offer dialog.
/// </summary>
public class ModalOfferDialog : ModalDialogBase
{
    #region Constants
    #endregion

    #region Member Variables

    /// <summary>
    /// Set only by BindOffer. LoadAssets and the purchase and close handlers all read them, so
    /// BindOffer has to run before any of those.
    /// </summary>
    private string contentFriendlyID;
    private string offerUID;

    private XUIButton buttonClose = new XUIButton();
    private XUIButton buttonAction = new XUIButton();

    /// <summary>
    /// The text block whose localized text contains the &lt;OFFERTIME&gt; token. While this is
    /// non-null, Update replaces that block's whole text with the remaining offer time every frame.
    /// </summary>
    private UITextBlock timedOfferTextBlock;

    /// <summary>
    /// Maps each element that received a cloned material to the material it had before.
    /// ReleaseMaterials uses it to put that material back and destroy the clone. LoadAssets_Async
    /// builds it and OnDestroy nulls it.
    /// </summary>
    private Dictionary<UIElement, Material> skinnedElementMaterialMap;

    /// <summary>
    /// Whether the 3D map camera was active when InvokeDialog ran; DismissDialogI passes this back
    /// to EnableMapCamera. It stays false if no camera was found.
    /// </summary>
    private bool mapCameraWasEnabled;

    /// <summary>
    /// Set on each showing by InvokeDialog. When true, the action button only closes the dialog and
    /// starts no purchase.
    /// </summary>
    private bool confirmationDialog;

    #endregion

    #region Public

    public void BindOffer(string _contentID, string _offerUID)
    {
        offerUID = _offerUID;
        contentFriendlyID = _contentID;
    }

    /// <summary>
    /// Fills the reward list, starts the texture coroutine, then sets every UITextBlock and
    /// UISystemText under the dialog from the offer content's text keys. The coroutine calls del
    /// later, not this method: with true if a remote texture fails to load, and with false once
    /// everything is applied. If no content matches contentFriendlyID, the text is left unchanged.
    /// </summary>
    public void LoadAssets(System.Action<bool> del)
    {
        PopulateListView();

        // Unity runs a coroutine up to its first yield inside StartCoroutine, so the remote
        // content refs, including those on the list panels just created, are gathered before the
        // text pass below. Hosting the coroutine on the manager ties its lifetime to that object
        // rather than to this dialog.
        OfferContentManager.Instance.StartCoroutine(LoadAssets_Async(del));

        // Search for {KEY}
        OfferContentManager.OfferContent content = OfferContentManager.Instance.GetOfferContentByFriendlyID(contentFriendlyID);

        // Cleared first so that a block found in an earlier load is not kept when the new text has
        // no <OFFERTIME> token.
        timedOfferTextBlock = null;

        string gipAtk = OfferManager.Instance.OfferIAP(offerUID);
        int gipGld = OfferManager.Instance.OfferGold(offerUID);

        if (content != null)
        {
            // Match textBlock to {KEY} match
            PurchaseManager.IapItem gipItem = PurchaseManager.Instance.GetCacheItem(gipAtk);

            // With no cached store item for the offer's product, the amount and price tokens
            // become empty strings. The bonus gold is always filled from OfferGold.
            string gipAmt = gipItem == null ? string.Empty : gipItem.quantity.ToString();
            string gipBon = gipGld.ToString();
            string gipPrc = gipItem == null ? string.Empty : gipItem.lm_formatted_price;

            // Passing true includes inactive children, so hidden blocks are filled too. Each
            // block's GameObject name is the key used to look up its text key.
            UITextBlock[] textBlocks = GetComponentsInChildren<UITextBlock>(true);
            for (int i = 0; i < textBlocks.Length; i++)
            {
                string key = content.GetTextKey(textBlocks[i].name);
                string text = TextManager.Msg(key);

                text = text.Replace("<OFFER_IAP_GOLD>", gipAmt);
                text = text.Replace("<OFFER_BONUS_GOLD>", gipBon);
                text = text.Replace("<OFFER_IAP_PRICE>", gipPrc);

                textBlocks[i].Text = text;

                // Tested on the final text, after the three replacements. Only the last matching
                // block is kept, and Update replaces its entire text, not just the token.
                if (text.Contains("<OFFERTIME>"))
                {
                    timedOfferTextBlock = textBlocks[i];
                }
            }

            UISystemText[] systemText = GetComponentsInChildren<UISystemText>(true);
            for (int i = 0; i < systemText.Length; i++)
            {
                string key = content.GetTextKey(systemText[i].name);
                string text = TextManager.Msg(key);

                text = text.Replace("<OFFER_IAP_GOLD>", gipAmt);
                text = text.Replace("<OFFER_BONUS_GOLD>", gipBon);
                text = text.Replace("<OFFER_IAP_PRICE>", gipPrc);

                systemText[i].Text = text;
            }
        }
    }

    /// <summary>
    /// Works on every content ref whose ID the manager validates for this offer. For each host
    /// element it clones the material, loads each referenced remote texture into the clone and
    /// assigns the clone. It then waits for the list images and four end-of-frame yields before
    /// calling del(false). On the first texture that reports an error, it destroys the current
    /// clone, calls del(true) and stops. Elements already processed keep their clones and stay
    /// recorded for ReleaseMaterials.
    /// </summary>
    private IEnumerator LoadAssets_Async(System.Action<bool> del)
    {
        // Gather all valid RemoteUIContentRefs
        RemoteUIContentRef[] contentRefs = FindDialogRoot().GetComponentsInChildren<RemoteUIContentRef>(true);
        // Groups refs by GameObject, so an object with several refs gets one cloned material that
        // holds all of their textures.
        Dictionary<GameObject, List<RemoteUIContentRef>> goContentRefMap = new Dictionary<GameObject, List<RemoteUIContentRef>>(16);
        foreach (RemoteUIContentRef contentRef in contentRefs)
        {
            if (OfferContentManager.Instance.ValidateContentID(contentFriendlyID, contentRef.contentID))
            {
                if (!goContentRefMap.ContainsKey(contentRef.gameObject))
                {
                    goContentRefMap[contentRef.gameObject] = new List<RemoteUIContentRef>(8);
                }

                goContentRefMap[contentRef.gameObject].Add(contentRef);
            }
        }

        // Create new materials for the UI elements
        Dictionary<UIElement, Material> allElementMaterialMap = new Dictionary<UIElement, Material>();
        // Only elements with a non-null image material enter allElementMaterialMap. Those
        // materials are the templates cloned below and the originals restored later.
        List<UIElement> allElements = RemoteContentUIElements();
        skinnedElementMaterialMap = new Dictionary<UIElement, Material>();
        foreach (UIElement element in allElements)
        {
            Material imageMaterial = null;
            if (element is UIBorder)
            {
                UIBorder border = element as UIBorder;
                imageMaterial = border.ImageMaterial;
            }
            else
            {
                UIImage image = element as UIImage;
                imageMaterial = image.ImageMaterial;
            }

            if (imageMaterial != null)
            {
                allElementMaterialMap[element] = imageMaterial;
            }
        }

        // Load images needed for the UI elements
        bool responseComplete, responseError;
        foreach (KeyValuePair<GameObject, List<RemoteUIContentRef>> pair in goContentRefMap)
        {
            if (pair.Key == null)
            {
                continue;
            }

            UIImage uiImage = pair.Key.GetComponent<UIImage>();
            UIBorder uiBorder = pair.Key.GetComponent<UIBorder>();
            // If the object has both components, the UIImage is used as the key, but both
            // components get the clone assigned below.
            UIElement elementKey = uiImage == null ? (UIElement)uiBorder : (UIElement)uiImage;
            if (elementKey != null)
            {
                // Cloning leaves the shared original untouched, and the random suffix gives each
                // clone its own name.
                Material newMaterial = new Material(allElementMaterialMap[elementKey]);
                newMaterial.name = newMaterial.name + "_" + ZALVATIA.Rand.Random32().ToString();

                foreach (RemoteUIContentRef contentRef in pair.Value)
                {
                    string contentID = OfferContentManager.Instance.CreateContentID(contentFriendlyID, contentRef.contentID);

                    // Make sure the content is cached on disk first
                    responseComplete = false;
                    responseError = false;
                    // The callback only reports completion. The loop below polls the captured
                    // flags once per frame until the callback fires, and the texture is then read
                    // synchronously from the cache.
                    RemoteContentManager.Instance.LoadRemoteTexture(contentID, delegate(bool error)
                    {
                        responseComplete = true;
                        responseError = error;
                    });

                    while (!responseComplete)
                    {
                        yield return null;
                    }

                    // A failed download destroys the clone before it is assigned, reports failure
                    // through del(true) and ends the coroutine. The list images and the four-frame
                    // wait are then skipped.
                    if (responseError)
                    {
                        // Abort
                        GameObject.Destroy(newMaterial);
                        del(true);
                        yield break;
                    }

                    if (!responseError)
                    {
                        // Once cached, load synchronously
                        Texture2D texture = RemoteContentManager.Instance.GetRemoteTexture(contentID);
                        if (texture != null)
                        {
                            // contentTarget names the shader texture property, so refs on one
                            // object fill different slots of the same clone. A null texture leaves
                            // that slot as it was cloned.
                            newMaterial.SetTexture(contentRef.contentTarget, texture);
                        }
                    }
                }

                // Combine the textures with clone material
                if (uiImage != null)
                {
                    uiImage.ImageMaterial = newMaterial;
                }

                if (uiBorder != null)
                {
                    uiBorder.ImageMaterial = newMaterial;

                    // Force this to be redrawn in a unique batch
                    uiBorder.BatchingGroup = -1;
                }

                // Records the material from before the clone, not the clone itself.
                // ReleaseMaterials restores this one and destroys whatever the element holds at
                // that time.
                skinnedElementMaterialMap[elementKey] = allElementMaterialMap[elementKey];
            }
        }

        // Also runs on the manager and is awaited here, so del(false) is sent only after every
        // list image has been requested and applied.
        yield return OfferContentManager.Instance.StartCoroutine(PopulateListView_Async());

        // Wait a few frames for the textures to be fully committed to the GPU.
        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;
        yield return Core.WaitForEndOfFrame;

        // Callback
        del(false);
    }

    /// <summary>
    /// For each skinned element, reads its current material and swaps the recorded original back in
    /// if the two differ. It then destroys the material it read. DismissDialogI calls this before
    /// the dialog is hidden.
    /// </summary>
    private void ReleaseMaterials()
    {
        foreach (KeyValuePair<UIElement, Material> pair in skinnedElementMaterialMap)
        {
            Material currMaterial = null;

            Material restoreMat = pair.Value;

            UIElement key = pair.Key;

            if (key is UIBorder)
            {
                UIBorder border = key as UIBorder;
                currMaterial = border.ImageMaterial;
                if (currMaterial != restoreMat)
                {
                    border.ImageMaterial = restoreMat;
                }
            }
            else
            {
                UIImage image = key as UIImage;
                currMaterial = image.ImageMaterial;
                if (currMaterial != restoreMat)
                {
                    image.ImageMaterial = restoreMat;
                }
            }

            if (currMaterial != null)
            {
                GameObject.Destroy(currMaterial);
            }
        }
    }

    /// <summary>
    /// Countdown example: 1 day 2 h 3 min 4 s remaining gives TotalHours 26, so the label reads
    /// 26:03:04, because hours are not wrapped at 24. The list auto-scroll runs every frame either
    /// way.
    /// </summary>
    private void Update()
    {
        if (timedOfferTextBlock != null)
        {
            System.TimeSpan rot = OfferManager.Instance.GetRemainingOfferTime();
            string timeText = string.Format("{0:00}:{1:00}:{2:00}", (int)rot.TotalHours, rot.Minutes, rot.Seconds);
            timedOfferTextBlock.Text = timeText;
        }

        UpdateListView();
    }

    private void OnDestroy()
    {
        // Drops the references only; ReleaseMaterials releases the materials themselves during
        // dismissal.
        skinnedElementMaterialMap = null;
    }


    /// <summary>
    /// Shows the dialog, and _confirmationDialog picks what the action button does. It re-enables
    /// UI control events, which the purchase flow turns off. It also pushes OnAndroidBackButton,
    /// which DismissDialogI pops again.
    /// </summary>
    public void InvokeDialog(bool _confirmationDialog)
    {
        uiDialogRoot.Modal = true;
        UIManager.ProcessControlEvents = true;

        BindDialog();

        Camera mapCam = MenuController.GetMap3DCamera();
        if (mapCam != null)
        {
            mapCameraWasEnabled = mapCam.gameObject.activeInHierarchy;
        }
        // The map camera is always disabled here, and dismissal restores its earlier state.
        MenuController.EnableMapCamera(false);

        // Making the scroll due now with index 0 means the first Update moves the list to its
        // first panel and holds it there for three seconds.
        timeToScroll = System.DateTime.UtcNow;
        viewingPanelIndex = 0;
        confirmationDialog = _confirmationDialog;

        ShowDialog(true);

        uiDialogRoot.InvalidateRecursive(
            UIElement.InvalidateFlags.Attributes |
            UIElement.InvalidateFlags.Layout |
            UIElement.InvalidateFlags.RectTransform, true);

        uiDialogRoot.ForceUpdate();

        MenuController.Instance.PushBackButtonDelegate(OnAndroidBackButton);
    }

    #endregion

    #region Private

    /// <summary>
    /// Looks up the two buttons by name under this object. A button that is not found is not bound,
    /// so its handler never fires.
    /// </summary>
    private void BindDialog()
    {
        UIButton uiActionBtn = Helper.FindInChildren<UIButton>(base.gameObject, "Button:Action");
        UIButton uiCloseBtn = Helper.FindInChildren<UIButton>(base.gameObject, "Button: Back");

        if (uiCloseBtn)
        {
            buttonClose.Bind(uiCloseBtn, OnClickClose, XUIButton.StateType.AnimateBorderColours);
            buttonClose.InstallEventHandlers();
        }

        if (uiActionBtn)
        {
            buttonAction.Bind(uiActionBtn, OnClickAction, XUIButton.StateType.AnimateBorderColours);
            buttonAction.InstallEventHandlers();
        }
    }

    /// <summary>
    /// Sends the hardware back button down the close path, so the offer is also marked as shown.
    /// </summary>
    private void OnAndroidBackButton()
    {
        OnClickClose(buttonClose.GetUIButton());
    }

    private void OnClickClose(UIControl uiControl)
    {
        OfferManager.Instance.OnOfferShown(offerUID);

        DismissDialogI();
    }

    private void OnClickAction(UIControl uiControl)
    {
        if (confirmationDialog)
        {
            OnClickAction_Confirmation();
        }
        else
        {
            OnClickAction_Purchase();
        }
    }

    /// <summary>
    /// In confirmation mode the dialog closes without reporting the offer as shown.
    /// </summary>
    private void OnClickAction_Confirmation()
    {
        DismissDialogI();
    }

    /// <summary>
    /// Marks the offer as shown, then blocks UI control events until the purchase coroutine reports
    /// back. The dialog is dismissed only if that report allows it to exit.
    /// </summary>
    private void OnClickAction_Purchase()
    {
        OfferManager.Instance.OnOfferShown(offerUID);
        string offerAnalyticsID = OfferManager.Instance.OfferAnalyticsID(offerUID);

        UIManager.ProcessControlEvents = false;

        StartCoroutine(ProcessOffer_Async(offerUID, delegate(bool canExit)
        {
            UIManager.ProcessControlEvents = true;

            if (canExit)
            {
                DismissDialogI();
            }
        }));
    }

    /// <summary>
    /// Undoes InvokeDialog in order: pops the back delegate, restores the map camera, releases the
    /// cloned materials and list panels, hides the dialog and clears OfferManager's presentingOffer
    /// flag.
    /// </summary>
    private void DismissDialogI()
    {
        MenuController.Instance.PopBackButtonDelegate(OnAndroidBackButton);
        MenuController.EnableMapCamera(mapCameraWasEnabled);

        ReleaseMaterials();
        ReleaseListView();

        ShowDialog(false);

        uiDialogRoot.Modal = false;

        OfferManager.Instance.presentingOffer = false;
    }

    /// <summary>
    /// Finds the cached store item whose productId matches the offer's IAP ID, requests the
    /// purchase and waits one frame at a time for the callback. del(true) closes the dialog, either
    /// on a completed purchase or when no matching item is cached. The listed failure codes show
    /// the shop error dialog and keep the offer open, and any other code keeps it open with no
    /// message.
    /// </summary>
    private IEnumerator ProcessOffer_Async(string uid, System.Action<bool> del)
    {
        // Find the related IAP
        string purchaseID = OfferManager.Instance.OfferIAP(uid);
        PurchaseManager.IapItem iapItem = null;
        foreach (PurchaseManager.IapItem itr in PurchaseManager.Instance.IapCacheItems)
        {
            if (itr.productId == purchaseID)
            {
                iapItem = itr;
                break;
            }
        }

        if (iapItem == null)
        {
            del(true);
            yield break;
        }

        Debug.LogError ("Begin offer purchase..");

        // The offer UID is posted before the store request, whatever the request's outcome.
        OfferManager.Instance.PostPurchasedOfferUID(uid);

        bool requestComplete = false;
        PurchaseManager.PurchaseErrorCodes errorCode = PurchaseManager.PurchaseErrorCodes.None;
        string errorText = string.Empty;
        PurchaseManager.Instance.RequestPurchase(iapItem, true, delegate(PurchaseManager.PurchaseErrorCodes _errorCode, string _errorText)
        {
            requestComplete = true;
            errorCode = _errorCode;
            errorText = _errorText;
        });

        while (!requestComplete)
            yield return null;

        bool closeDialogOnExit = false;
        switch (errorCode)
        {
            case (PurchaseManager.PurchaseErrorCodes.Completed):
                OfferManager.Instance.OnOfferPurchaseCompleted(uid);
                closeDialogOnExit = true;
                break;

            case (PurchaseManager.PurchaseErrorCodes.Populate):
            case (PurchaseManager.PurchaseErrorCodes.Cache):
            case (PurchaseManager.PurchaseErrorCodes.Restricted):
            case (PurchaseManager.PurchaseErrorCodes.Network):
            case (PurchaseManager.PurchaseErrorCodes.PreFailed):
                ModalShopDialog.ShowErrorDialog(errorCode, errorText, null);
                break;
        }

        del(closeDialogOnExit);
    }


    /// <summary>
    /// One reward row: the instantiated panel, the mini card bound to its card child, and the full
    /// display string. Automatic material loading is turned off, so the list code decides how each
    /// card image is filled.
    /// </summary>
    private class OfferListPanel
    {
        public GameObject goPanel = null;
        public XUICard miniCard = new XUICard();

        public string friendlyID = string.Empty;

        public OfferListPanel(GameObject go, string id)
        {
            goPanel = go;
            miniCard.SetAutoLoadMaterial(false);

            friendlyID = id;
        }
    }

    /// <summary>
    /// Keyed by display string. PopulateListView fills it and ReleaseListView clears it.
    /// </summary>
    private Dictionary<string, OfferListPanel> offerPanelMap = new Dictionary<string, OfferListPanel>();

    private System.DateTime timeToScroll = System.DateTime.UtcNow;

    /// <summary>
    /// Index of the panel that the next auto-scroll moves to; it wraps to 0 after the last child.
    /// </summary>
    private int viewingPanelIndex = -1;

    /// <summary>
    /// Instantiates one panel per display string of the offer, binds and populates its mini card
    /// and appends it to the stack panel. Does nothing if the dialog has no list stack panel.
    /// </summary>
    private void PopulateListView()
    {
        UIStackPanel listView = Helper.FindInChildren<UIStackPanel>(FindDialogRoot(), "StackPanel:ListItems");
        if (listView == null)
        {
            return;
        }

        string[] itemsDisplay = OfferManager.Instance.OfferItemsDisplay(offerUID);

        // Create panels
        foreach (string display in itemsDisplay)
        {
            GameObject panel = GameObject.Instantiate(MenuController.Instance.uiPrefabs.prefabOfferItemPanel);
            OfferListPanel panelObj = new OfferListPanel(panel, display);

            string[] parse = display.Split(':'); // 0: Friendly Name, 1: Id, 2: Amt?
            panelObj.miniCard.Bind(Helper.FindInChildren(panel, "UI Small Reward Card"), true);
            panelObj.miniCard.Populate(display);
            listView.AddChild(panel.GetComponent<UIElement>());

            // A card that cannot load its own material has its content ref pointed at a per-item
            // list image. For example, the display string "Gem:7:5" gives the contentID
            // "ListImage_Gem", and PopulateListView_Async loads that same ID.
            if (!panelObj.miniCard.CanLoadMaterial())
            {
                // Grab the 'unknown' icon and apply it
                UIImage img = panelObj.miniCard.GetUIImage();
                RemoteUIContentRef contentRef = img.GetComponent<RemoteUIContentRef>();
                contentRef.contentID = "ListImage_" + parse[0];
            }

            // Two identical display strings both get panels in the list, but only the later one
            // stays in the map.
            offerPanelMap[display] = panelObj;
        }
    }

    /// <summary>
    /// For each distinct ListImage_ ID among panels whose cards cannot load their own material,
    /// waits until the remote texture is cached. It then sets that texture as the card image's main
    /// texture override and hides the card's loading text.
    /// </summary>
    private IEnumerator PopulateListView_Async()
    {
        RemoteUIContentRef[] contentRefs = FindDialogRoot().GetComponentsInChildren<RemoteUIContentRef>(true);
        HashSet<string> files = new HashSet<string>();

        // Gather listing files
        foreach (OfferListPanel panel in offerPanelMap.Values)
        {
            string fileid = "ListImage_" + panel.friendlyID.Split(':')[0];
            // Each ID is handled once: only the first panel with a given prefix is considered. If
            // that first card can load its own material, no later panel with the same prefix gets
            // the list image here.
            if (files.Contains(fileid))
            {
                continue;
            }

            files.Add(fileid);

            if (panel.miniCard.CanLoadMaterial())
                continue;

            // Do not prefetch assets, but they must be cached before calling loadSynchronous...
            bool wait = true;
            RemoteContentManager.Instance.LoadRemoteTexture("ListImage_" + panel.friendlyID.Split(':')[0], delegate(bool error)
            {
                wait = false;
            });

            // The callback's error flag is ignored. A failed load just gives a null texture below,
            // and the panel keeps its loading text.
            while (wait)
                yield return Core.WaitForEndOfFrame;

            Texture2D contentImage = RemoteContentManager.Instance.GetRemoteTexture("ListImage_" + panel.friendlyID.Split(':')[0]);
            if (contentImage != null)
            {
                UITextBlock loadingTxt = Helper.FindInChildren<UITextBlock>(panel.miniCard.GetUIImage(), "Text:ItemLoading");
                if (loadingTxt != null)
                {
                    loadingTxt.Visibility = UIElement.VisibilityType.Gone;
                }

                panel.miniCard.GetUIImage().drawInfo.mainTextureOverride = contentImage;
            }
        }
    }

    /// <summary>
    /// Destroys every panel in the stack panel and empties the map, so the next LoadAssets starts
    /// from an empty list.
    /// </summary>
    private void ReleaseListView()
    {
        UIStackPanel listView = Helper.FindInChildren<UIStackPanel>(FindDialogRoot(), "StackPanel:ListItems");
        if (listView == null)
        {
            return;
        }

        listView.DestroyChildElements();
        offerPanelMap.Clear();
    }

    /// <summary>
    /// Moves the list auto-scroll forward one panel each time timeToScroll has passed.
    /// </summary>
    private void UpdateListView()
    {
        // Any left mouse press pushes the next scroll five hours ahead.
        if (Input.GetMouseButtonDown(0))
        {
            // Block auto-scrolling for 'X' seconds
            timeToScroll = System.DateTime.UtcNow.AddHours(5.0);
        }

        if (timeToScroll.CompareTo(System.DateTime.UtcNow) > 0)
        {
            return;
        }

        UIScrollViewer sv = Helper.FindInChildren<UIScrollViewer>(FindDialogRoot(), "ScrollViewer");
        Vector2 pos = sv.ScrollPosition;

        UIStackPanel uiSP = Helper.FindInChildren<UIStackPanel>(FindDialogRoot(), "StackPanel:ListItems");
        if (uiSP.Children.Count == 0)
        {
            return;
        }

        // Every step uses the first child's height, so panel k sits at y = -k * height, which
        // assumes all panels share one height.
        UIElement panel = uiSP.Children[0];
        Size panelSz = panel.RenderSize;

        sv.SetTargetPosition(new UnityEngine.Vector3(0.0f, viewingPanelIndex * -panelSz.height, 0.0f), false);

        // Time to hold before the next step: 3 s after returning to the first panel, 1 s
        // otherwise. With three panels, the list shows panel 0 for 3 s, panel 1 for 1 s and panel
        // 2 for 1 s, then returns to panel 0.
        int nextScroll = 1;
        if (viewingPanelIndex == 0)
            nextScroll = 3;

        viewingPanelIndex = (viewingPanelIndex + 1 >= uiSP.Children.Count) ? 0 : viewingPanelIndex + 1;
        timeToScroll = System.DateTime.UtcNow.AddSeconds(nextScroll);
    }

    /// <summary>
    /// Collects every UIImage and UIBorder under the dialog root, inactive ones included, that
    /// carries a RemoteUIContentRef. LoadAssets_Async takes its material templates from these
    /// elements.
    /// </summary>
    private List<UIElement> RemoteContentUIElements()
    {
        List<UIElement> remoteContentElements = new List<UIElement>();

        UIImage[] images = uiDialogRoot.GetComponentsInChildren<UIImage>(true);
        foreach (UIImage img in images)
        {
            if (img.GetComponent<RemoteUIContentRef>() != null)
            {
                remoteContentElements.Add(img);
            }
        }

        UIBorder[] borders = uiDialogRoot.GetComponentsInChildren<UIBorder>(true);
        foreach (UIBorder border in borders)
        {
            if (border.GetComponent<RemoteUIContentRef>() != null)
            {
                remoteContentElements.Add(border);
            }
        }

        return remoteContentElements;
    }

    #endregion
}
