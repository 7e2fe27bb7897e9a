/*
 * Shows a single card full screen. InvokeDialog creates a reward card under a holder, fills it,
 * optionally writes jigsaw requirement text, enables the dialog's own cameras, plays a timeline
 * and shows the dialog. The holder stays hidden until Update sees that card material assets have
 * finished loading. Update also hands the holder to a rotation controller inside the timeline once
 * one is found. The close button, a card click and the Android back button all lead to
 * DismissDialog, which destroys the card object and turns off the dialog, cameras and timeline.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class ModalFullCardDialog : ModalDialogBase
{
    private XUICard currentUICard;
    private GameObject cardHolder;
    private GameObject rewardCard;
    private ZALVATIA.TimelineController timelineController;

    /// <summary>
    /// setcontroller records that the rotation controller has received the holder. waitMaterial
    /// keeps the holder hidden until loading ends.
    /// </summary>
    private bool setcontroller = false;
    private bool waitMaterial = false;

    /// <summary>
    /// Cached on first use. The true argument includes inactive cameras, but cameras added after
    /// that first call are not picked up.
    /// </summary>
    private List<Camera> dialog3DCameras;

    /// <summary>Called when loaded</summary>
    private new void Start()
    {
        base.Start();

        cardHolder = Helper.FindInChildren(this.gameObject, "CardHolder");
        timelineController = Helper.FindInChildren<ZALVATIA.TimelineController>(this.gameObject, "Timeline Controller");
        // The timeline stays off until InvokeDialog starts it.
        timelineController.gameObject.SetActive(false);

        UIButton btn = Helper.FindInChildren<UIButton>(this.gameObject, "Button: Close");
        // Any existing handlers are cleared first. Both the leave and the release events close the
        // dialog.
        btn.ResetAllEvents();
        btn.onLeaveEvent += OnClickClose;
        btn.onReleaseEvent += OnClickClose;
    }


    private List<Camera> Enumerate3DCameras()
    {
        if (dialog3DCameras == null)
        {
            Camera[] cams = uiDialogRoot.GetComponentsInChildren<Camera>(true);
            dialog3DCameras = new List<Camera>(cams);
        }
        return dialog3DCameras;
    }

    private void Enable3DCameras(bool state)
    {
        foreach (Camera cam in Enumerate3DCameras())
        {
            cam.enabled = state;
        }
    }

    /// <summary>
    /// An unknown card ID returns at once, before the dialog state changes.
    /// </summary>
    public void InvokeDialog(string cardFriendlyID, int overrideJigsawPieces = -1, bool jigsawRequirement = false)
    {
        MetaCard card = MonoSingletonAuto<CardDefinitionManager>.Instance.InstanceCardFromFriendlyID(cardFriendlyID);
        if (card == null)
        {
            return;
        }

        uiDialogRoot.Modal = true;
        // The holder is reset to the origin with no rotation before the new card is created under
        // it.
        cardHolder.transform.position = Vector3.zero;
        cardHolder.transform.rotation = Quaternion.identity;
        currentUICard = new XUICard();
        currentUICard.OverrideJigsawPieces(overrideJigsawPieces);
        rewardCard = currentUICard.CreateRewardCard(cardHolder.transform, cardFriendlyID, true);
        currentUICard.Bind(rewardCard, false);
        currentUICard.GetObject().SetActive(true);
        currentUICard.Populate(cardFriendlyID);

        if (jigsawRequirement)
        {
            WeaponBasePartCardDefinition weaponBasePartCardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(cardFriendlyID) as WeaponBasePartCardDefinition;

            if (weaponBasePartCardDefinition != null)
            {
                string str;
                // A negative override selects the maximum-requirement message, otherwise the plain
                // one. Both have the weapon type filled into their placeholder.
                if (overrideJigsawPieces < 0)
                    str = TextManager.Msg("WEPN_MaxJigsawRequirement").Replace("<WEAPONTYPE>", TextManager.Msg("WEAP_Name_" + weaponBasePartCardDefinition.type));
                else
                    str = TextManager.Msg("WEPN_JigsawRequirement").Replace("<WEAPONTYPE>", TextManager.Msg("WEAP_Name_" + weaponBasePartCardDefinition.type));


                // The rarity lookup uses the absolute value, so the default of -1 is looked up as
                // 1.
                str = str.Replace("<RARITY>", TextManager.Msg("RARITY_" + XUICard.GetJigsawCardRarity(cardFriendlyID, ZALVATIA.Math.Abs(overrideJigsawPieces), 0)));

                currentUICard.PopulateBottomText(str);
            }

            // The progress grid is hidden even when the definition is not a weapon base part and
            // no text was written.
            currentUICard.HideProgressGrid();
        }
        else if (overrideJigsawPieces != -1)
        {
            currentUICard.PopulateBottomText(MonoSingletonAuto<MetaWeaponManager>.Instance.GetWeaponBasePartCardBodyText(card, overrideJigsawPieces, true, true));
        }

        Enable3DCameras(state: true);
        // Clicking the card closes the dialog, just as the close button does.
        currentUICard.EnableClick(OnClickClose, false);
        currentUICard.GetObject().GetComponent<UIElement>().Rotation = Vector3.zero;
        cardHolder.GetComponent<UIElement>().Rotation = Vector3.zero;
        this.timelineController.gameObject.SetActive(true);
        timelineController.Time = 0.0f;
        timelineController.PlayRange("Timeline Range", false);
        // Cleared so that Update hands this invocation's holder to the rotation controller again.
        this.setcontroller = false;
        this.ShowDialog(true);

        uiDialogRoot.ForceUpdate();
        MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(new MenuController.BackButtonDelegate(this.OnAndroidBackButton));

        // Hidden after showing, so the card appears only once Update sees that its materials have
        // loaded.
        waitMaterial = true;
        cardHolder.SetActive(false);
    }

    private new void Update()
    {
        // Checked every frame until a rotation controller exists under the timeline. It then
        // receives the holder's UIElement once.
        if (timelineController && !setcontroller)
        {
            HUD_RotationController componentInChildren = timelineController.GetComponentInChildren<HUD_RotationController>();
            if (componentInChildren)
            {
                componentInChildren.SetNewGO(cardHolder.GetComponent<UIElement>());
                setcontroller = true;
            }
        }

        if(waitMaterial)
        {
            // Polls each frame. Once loading ends, it plays the highlight animation and reveals
            // the holder.
            if (!MonoSingletonAuto<CardMaterialManager>.Instance.AreAssetsLoading())
            {
                waitMaterial = false;
                currentUICard.ShowHighlightAnimation();
                cardHolder.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Null checks let this run even when the card, timeline or root were never set up.
    /// </summary>
    private void DismissDialog()
    {
        MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(OnAndroidBackButton);
        if(!ReferenceEquals(currentUICard, null))
        {
            currentUICard.CleanUp();
            currentUICard = null;
        }
        
        if (rewardCard != null)
        {
            // The card object is destroyed, not reused. The next InvokeDialog creates a new one.
            Destroy(rewardCard);
        }
        rewardCard = null;

        ShowDialog(false);
        Enable3DCameras(false);

        if (timelineController != null && timelineController.gameObject != null)
        {
            timelineController.gameObject.SetActive(false);
        }

        if (uiDialogRoot != null)
        {
            uiDialogRoot.Modal = false;
        }
    }

    public static ModalFullCardDialog FindDialogObject(string dlgName)
    {
        Object[] dlgs = Resources.FindObjectsOfTypeAll(typeof(ModalFullCardDialog));
        for(int i = 0; i < dlgs.Length; ++i)
        {
            var dlg = dlgs[i] as ModalFullCardDialog;
            if (dlg.gameObject.name == dlgName)
                return dlg;
        }
        return null;
    }

    public static void DismissDialog(string dlgName)
    {
        ModalFullCardDialog dlg = FindDialogObject(dlgName);
        if (dlg != null)
        {
            dlg.DismissDialog();
        }
    }


    //androidBackButtonDelegates
    private void OnAndroidBackButton()
    {
        // Passes a null control, since DismissDialog does not use it.
        OnClickClose(null);
    }

    //UIButton Button Delegate
    private void OnClickClose(UIControl uiControl)
    {
        DismissDialog();
    }
}
