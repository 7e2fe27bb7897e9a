/*
 * Lets the player buy a PvP shield from one of three slots, each reading its duration in days and
 * its gold cost from the meta constants by slot index. On its first run InvokeDialog binds the
 * slot and close buttons. On every run it refreshes all three slots, places the close button for
 * the player's handedness and shows the dialog modally. A slot click spends gold through the
 * shared purchase helper, asks the server for the shield and, on success, logs the purchase and
 * closes the dialog; on a server error the dialog stays open.
 */
#region Namespaces


using UnityEngine;

#endregion

public sealed class ModalPVPPurchaseShieldDialog : ModalDialogBase
{
    #region Inner Classes

    /// <summary>
    /// One purchasable slot. Bind must run before Populate, and Populate before any click, because
    /// the click uses the duration and cost that Populate reads.
    /// </summary>
    private sealed class ShieldItem
    {
        #region Member Variables

        private ModalPVPPurchaseShieldDialog parentObject;
        private int                          slotIndex;
        private int                          duration;
        private int                          costInGold;
        private UITextBlock                  uiTextBlockPrompt;
        private XUIButton                    button = new XUIButton();

        #endregion
        #region Public

        public void Bind(ModalPVPPurchaseShieldDialog parentObject, UIButton uiButton, int slot)
        {
            this.parentObject = parentObject;
            this.slotIndex    = slot;

            uiTextBlockPrompt = Helper.FindInChildren<UITextBlock>(uiButton, "TextBlock: Prompt");

            button.Bind(uiButton, OnClickSlot, XUIButton.StateType.AnimateBorderColours, true);
            button.InstallEventHandlers();
        }

        public void Populate()
        {
            // Both meta arrays are indexed by slot, 0 to 2. The cost string is split on ':' and
            // its second field is parsed as the gold amount, so "x:250" gives 250. A string
            // without ':' or with a non-numeric amount throws here.
            duration = MetaConstsManager.metaConsts.pvpShieldDays[slotIndex];
            string cost = MetaConstsManager.metaConsts.pvpShieldCosts[slotIndex];
            string[] parse = cost.Split(':');
            string currencyType = parse[0];
            string currencyStr  = parse[1];
            costInGold = System.Convert.ToInt32(currencyStr);

            // <VALUE> in the localized prompt becomes the number of days.
            uiTextBlockPrompt.Text = string.Format(TextManager.Msg("PVPPROTECTDIALOG_DurationPrompt").Replace("<VALUE>", duration.ToString()));

            button.SetText(costInGold.ToString());
        }

        #endregion
        #region Private

        private void OnClickSlot(UIControl uiControl)
        {
            AnalyticsDataManager.Instance.PrepareForEvents();

            // The callback runs only after the gold step. A cancelled purchase sends no server
            // request and leaves the dialog open.
            MenuMode_Helpers.AttemptPurchaseWithGold(costInGold,
                delegate(bool purchaseCancelled)
                {
                    if (!purchaseCancelled)
                    {
                        UIHelper.ShowServerWaitDialog();

                        ProfileManager.Instance.RequestPvPBuyShield(duration,
                            delegate (bool errorOccurred)
                            {
                                if (!errorOccurred)
                                {
                                    // Logs one pvp_shield item named from the duration at its gold
                                    // cost; for example, 3 days gives "3day".
                                    AnalyticsDataManager.Instance.PlayerPurchasesItem(
                                        AnalyticsDataManager.ItemPurchaseErrorCodes.Ok,
                                                                                    "",
                                            "pvp_shield",
                                            string.Format("{0}day", duration),
                                            1,
                                            0,
                                            costInGold,
                                            0,
                                            false);

                                    UIHelper.DismissServerWaitDialog();
                                    parentObject.DismissDialog();
                                }
                                else
                                {
                                    UIHelper.DismissServerWaitDialog();
                                    // On both paths the wait dialog is dismissed first, before the
                                    // dialog closes or the error goes to the server error handler.
                                    ServerErrorHandler.ProcessServerError();
                                }
                            });
                    }
                });
        }

        #endregion
    }

    #endregion
    #region Member Variables

    /// <summary>
    /// DoBindings maps slots 1 to 3 to meta indices 0 to 2.
    /// </summary>
    private ShieldItem   shieldSlot1 = new ShieldItem();
    private ShieldItem   shieldSlot2 = new ShieldItem();
    private ShieldItem   shieldSlot3 = new ShieldItem();

    private XUIButton    buttonClose = new XUIButton();

    #endregion
    #region Private

    private void Start()
    {
        base.Start();
    }

    private void DoBindings()
    {
        shieldSlot1.Bind(this, Helper.FindInChildren<UIButton>(this.gameObject, "Button: Slot 1"), 0);
        shieldSlot2.Bind(this, Helper.FindInChildren<UIButton>(this.gameObject, "Button: Slot 2"), 1);
        shieldSlot3.Bind(this, Helper.FindInChildren<UIButton>(this.gameObject, "Button: Slot 3"), 2);

        buttonClose.Bind(Helper.FindInChildren<UIButton>(this.gameObject, "Tribute: Close Button"),
            OnClickClose, XUIButton.StateType.AnimateBorderColours);
        buttonClose.InstallEventHandlers();
    }

    public void InvokeDialog()
    {
        gameObject.SetActive(true);

        FindDialogRoot();
        uiDialogRoot.Modal = true;

        // The close button's UIButton doubles as the bound flag, so the bindings are installed
        // only on the first call.
        if (buttonClose.GetUIButton() == null)
        {
            DoBindings();
        }

        shieldSlot1.Populate();
        shieldSlot2.Populate();
        shieldSlot3.Populate();

        LayoutCloseButton();

        ShowDialog(true);
        uiDialogRoot.ForceUpdate();
        MenuController.Instance.PushBackButtonDelegate(OnAndroidBackButton);

        if (TutorialEventManager.Instance.IsActive("pvpProtect"))
        {
            TutorialDialog.PVPProtect();
        }
    }

    private void LayoutCloseButton()
    {
        // Column 0 when left-handed mode is on, otherwise column 2.
        buttonClose.GetUIButton().Column = MissionManager.Instance.LeftHandOn ? 0 : 2;
    }

    private void DismissDialog()
    {
        ShowDialog(false);
        MenuController.Instance.PopBackButtonDelegate(OnAndroidBackButton);

        uiDialogRoot.Modal = false;
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive instances. The first one whose
    /// GameObject name matches is returned, or null if none matches.
    /// </summary>
    public static ModalPVPPurchaseShieldDialog FindDialogObject(string dlgName)
    {
        ModalPVPPurchaseShieldDialog[] objs = Resources.FindObjectsOfTypeAll(typeof(ModalPVPPurchaseShieldDialog)) as ModalPVPPurchaseShieldDialog[];
        foreach (ModalPVPPurchaseShieldDialog obj in objs)
        {
            if (obj.gameObject.name == dlgName)
            {
                return obj;
            }
        }

        return null;
    }

    /// <summary>
    /// Does nothing when no instance has that name.
    /// </summary>
    public static void DismissDialog(string dlgName)
    {
        ModalPVPPurchaseShieldDialog obj = FindDialogObject(dlgName);
        if (obj != null)
        {
            obj.DismissDialog();
        }
    }

    private void OnAndroidBackButton()
    {
        OnClickClose(buttonClose.GetUIButton());
    }

    private void OnClickClose(UIControl uiControl)
    {
        DismissDialog();
    }

    #endregion
}
