using System;
using UnityEngine;

public sealed class ModalHealthDialog : ModalDialogBase
{
	// UI objects.
	private XUIButton buttonInstantRecovery = new XUIButton();
	private XUIButton buttonTokenRecovery = new XUIButton();
	
	private UIImage uiImageHealth = null;
    private UITextBlock uiTextBlockHealth = null;
    private UITextBlock uiTextBlockLevelUpRecovery = null;
    private UITextBlock uiTextBlockLevelUpRecoveryPrompt = null;
    private UITextBlock uiTextBlockRecoveryTime = null;
    private UIElement uiElementMarkings1 = null;
    private UIImage uiImageMarkings1 = null;
    private UIElement uiElementLevelUpRecoveryDetails = null;
	private UIBorder uiBorderRecoveryTimeBgrd;
	private UIBorder uiBorderRecoveryTimeBgrdDark;

	// Config
	private static readonly Color colorHealthBar = new Color32(255, 54, 87, 255);
	private static readonly Color colorHealthBarFull = new Color32(255, 54, 87, 255);

	private static readonly Color colorRecoveryBgrdVIP = new Color32(255, 172, 18, 255);
	private static readonly Color colorRecoveryBgrdVIPDark = new Color32(255, 172, 18, 255);
	private static readonly Color colorRecoveryBgrdGrey = new Color32(26, 26, 26, 255);
	private static readonly Color colorRecoveryBgrdGreyDark = new Color32(26, 26, 26, 255);

	private float	lastShownNormalisedHealth = 0.0f;
	private int goldCostToRestoreHealth = 0;

	private bool hasAllHealthBeenRestored = false;

	private int restoredWithTokensCount = 0;

	private int showTutorialCount = 0;

	// Initialisation
	private void Start()
	{
		base.Start();

		if (uiDialogRoot == null) {
		}
	}

    private void DoBindings()
    {
        uiImageHealth = Helper.FindInChildren<UIImage>(this.gameObject, "Image: Health");

        uiTextBlockHealth = Helper.FindInChildren<UITextBlock>(gameObject, "TextBlock: Health");
        uiTextBlockLevelUpRecovery = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Level Up Recovery");
        uiTextBlockLevelUpRecoveryPrompt = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Level Up Recovery Prompt");
        uiTextBlockRecoveryTime = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Recovery Time");
		uiBorderRecoveryTimeBgrd = Helper.FindInChildren<UIBorder>(uiTextBlockRecoveryTime.transform.parent.gameObject, "Border:BG");
		uiBorderRecoveryTimeBgrdDark = Helper.FindInChildren<UIBorder>(uiTextBlockRecoveryTime.transform.parent.gameObject, "Border:Dark");

        uiElementMarkings1 = Helper.FindInChildren<UIElement>(this.gameObject, "Grid:Markings1");
        uiImageMarkings1 = Helper.FindInChildren<UIImage>(uiElementMarkings1, "Image");

		uiElementLevelUpRecoveryDetails = Helper.FindInChildren<UIElement>(gameObject, "Grid: Level Up Recovery Details");

		{ // buttonInstantRecovery
			buttonInstantRecovery.Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: Instant Recovery"), OnClickInstantRecovery, XUIButton.StateType.AnimateBorderColours);
			buttonInstantRecovery.InstallEventHandlers();
		}

		{ // buttonTokenRecovery
			buttonTokenRecovery.Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: Token Recovery"), OnClickTokenRecovery, XUIButton.StateType.AnimateBorderColours);
			buttonTokenRecovery.InstallEventHandlers();
		}
    }
	
    // Public API.
    public void InvokeDialog()
	{
        // Ensure we are activated.
		gameObject.SetActive(true);

		// Grab the dialog root.
		FindDialogRoot();

		// Enable the dialog modal area.
		uiDialogRoot.Modal = true;

		if (uiImageHealth == null) // only need to check if one is valid
        {
            DoBindings();
        }

		// Ensure the top strip back button is shown and attached to us.
		ModalTopStripDialog.ShowBackButton(OnClickClose, true);

		// Setup the tutorial behaviour.
		showTutorialCount = (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.FirstDeath_Health) ? 2 : 0;

		// Setup recovery tokens.
		restoredWithTokensCount = 0;
		
		if(MetaConstsManager.metaConsts.healthTokensForRecovery > 0)
		{
			uiTextBlockLevelUpRecoveryPrompt.Text = TextManager.Msg("HEALTH_TokenRecoveryPrompt").Replace("<VALUE>", MetaConstsManager.metaConsts.playerHealthPerToken.ToString());
			buttonTokenRecovery.SetText(MetaConstsManager.metaConsts.healthTokensForRecovery.ToString());
			buttonTokenRecovery.SetActive(true);

			// Disable level up details.
			uiElementLevelUpRecoveryDetails.gameObject.SetActive(false);
		}
		else
		{
			uiTextBlockLevelUpRecoveryPrompt.Text = TextManager.Msg("HEALTH_LevelUpRecoveryPrompt");
			buttonTokenRecovery.SetActive(false);

			// Update level up recovery.
			int currLevel = PlayerPromotionData.GetLevel();
			uiTextBlockLevelUpRecovery.Text = string.Format("{0}", currLevel + 1);

			// Enable level up details.
			uiElementLevelUpRecoveryDetails.gameObject.SetActive(true);
		}

		// Update recovery colours.
		if (MonoSingletonAuto<MetaVIPManager>.Instance.GetVIPInfo().healthRestore > 100) 
		{
			uiBorderRecoveryTimeBgrd.Colour = colorRecoveryBgrdVIP;
			uiBorderRecoveryTimeBgrdDark.Colour = colorRecoveryBgrdVIPDark;
		}
		else 
		{
			uiBorderRecoveryTimeBgrd.Colour = colorRecoveryBgrdGrey;
			uiBorderRecoveryTimeBgrdDark.Colour = colorRecoveryBgrdGreyDark;
		}

		// Populate static elements.
		hasAllHealthBeenRestored = false;
		lastShownNormalisedHealth = MenuMode_Helpers.GetNormalisedHealth();

		UpdateHealthBarUI();

		PopulateDynamic();

		// Show the dialog contents.
		ShowDialogAndTopStrip(true);

        // Force an update on the dialog root. This guarantees everything is ready to go when we exit.
        uiDialogRoot.ForceUpdate();
	}

	// Invoke dismissal.
	private void DismissDialog()
	{
		if(restoredWithTokensCount > 0)
		{
			int pricePaidInTokens = restoredWithTokensCount * MetaConstsManager.metaConsts.healthTokensForRecovery;
			MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(AnalyticsDataManager.ItemPurchaseErrorCodes.Ok, string.Empty, "Health", string.Empty, restoredWithTokensCount, 0, 0, pricePaidInTokens, UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.FirstDeath_Health ? true : false);
		}

        // purge any visuals.
        buttonInstantRecovery.RestoreToOriginal();
        buttonTokenRecovery.RestoreToOriginal();

		// Hide the dialog contents.
		ShowDialogAndTopStrip(false);

		// Hide the button now.
		ModalTopStripDialog.HideBackButton();

		// Revert the dialog modal area.
		uiDialogRoot.Modal = false;
	}

	// Static API.
	public static ModalHealthDialog FindDialogObject(string dlgName)
	{
		// Handy since a generic FindObjectOfType() will fail since the root will be disabled for menu's that aren't the active one.
		ModalHealthDialog[] modalHealthDialogs = Resources.FindObjectsOfTypeAll(typeof(ModalHealthDialog)) as ModalHealthDialog[];

		for (int i = 0; i < modalHealthDialogs.Length; ++i)
		{
			if (modalHealthDialogs[i].gameObject.name == dlgName)
				return modalHealthDialogs[i];
		}

		return null;
	}

	// Static API.
	public static void DismissDialog(string dlgName)
	{
		ModalHealthDialog dlgObj = FindDialogObject(dlgName);
		if (dlgObj != null)
			dlgObj.DismissDialog();
	}

	// Update.
	public void Update()
	{		
        if(uiImageHealth == null) // should be fine to just check one of these as they are bound in groups
        {
            return;
        }

		// Populate dynamic elements.
		PopulateDynamic();

		// Wait a couple of frames for the UI to show and do the transition.
		if(showTutorialCount > 0)
		{
			if(--showTutorialCount <= 0)
			{
				TutorialDialog.DoFirstDeath_RestoreIntro();
			}
		}
	}

    // Helpers
	private void PopulateDynamic()
	{
		// Determine normalised health.
		float nomalised = hasAllHealthBeenRestored ? 1.0f : MenuMode_Helpers.GetNormalisedHealth();

		// Update health bar.
		if(nomalised != lastShownNormalisedHealth)
		{
			// Transition towards the current value
			if(lastShownNormalisedHealth < nomalised)
			{
				lastShownNormalisedHealth += Time.deltaTime * 0.5f;
				if(lastShownNormalisedHealth > nomalised)
				{
					lastShownNormalisedHealth = nomalised;
				}
			}
			else
			{
				lastShownNormalisedHealth -= Time.deltaTime * 0.5f;
				if(lastShownNormalisedHealth < nomalised)
				{
					lastShownNormalisedHealth = nomalised;
				}
			}

			// Update UI.
			UpdateHealthBarUI();
		}

		// Determine the number of gold required, if any.
		float health = MonoSingletonAuto<ProfileManager>.Instance.Health();
		float healthForFullRecover = MonoSingletonAuto<ProfileManager>.Instance.AttributeHealthRemapValue();

		if(hasAllHealthBeenRestored || health >= healthForFullRecover)
		{
			// Set recovery time to zero.
			TimeSpan healthRecoveryTime = TimeSpan.FromSeconds(0);
			
			// Work out instant recovery gold cost.
			goldCostToRestoreHealth = 0;
			
			// Update UI.
			uiTextBlockRecoveryTime.Text = MenuMode_Helpers.FormatTime(healthRecoveryTime);
			
			// Update gold cost.
			buttonInstantRecovery.SetText(goldCostToRestoreHealth.ToString());
			buttonInstantRecovery.EnableButton(false);

			// Update token recovery cost.
			buttonTokenRecovery.EnableButton(false);

			// Remember that we don't need to keep updaing constantly.
			hasAllHealthBeenRestored = true;
		}
		else
		{
			// Recovery is required.
			float hpToRestore = healthForFullRecover - health;
			float healthRecoveryInHours = hpToRestore / MonoSingletonAuto<ProfileManager>.Instance.HealthPerHour();
			TimeSpan healthRecoveryTime = TimeSpan.FromHours(healthRecoveryInHours);
			goldCostToRestoreHealth = MetaConstsManager.TimeToGold(healthRecoveryTime);
			
			// Update UI.
			uiTextBlockRecoveryTime.Text = MenuMode_Helpers.FormatTime(healthRecoveryTime);

			// Update gold cost.
			buttonInstantRecovery.SetText(goldCostToRestoreHealth.ToString());
			buttonInstantRecovery.EnableButton(goldCostToRestoreHealth > 0);

			// Update token recovery cost.
			buttonTokenRecovery.EnableButton(healthRecoveryTime.TotalSeconds > 5.0);
		}
	}

	private void UpdateHealthBarUI()
	{
		// Update UI.
		if(lastShownNormalisedHealth < 0.0001f)
		{
			uiTextBlockHealth.Text = "0%";
		}
		else if(lastShownNormalisedHealth > 0.9999f)
		{
			uiTextBlockHealth.Text = "100%";
		}
		else
		{
			uiTextBlockHealth.Text = string.Format("{0}%", Mathf.Max(1, Mathf.FloorToInt(lastShownNormalisedHealth * 100.0f)));
		}

		// Update gauge elements.
		uiImageHealth.FillAmount = lastShownNormalisedHealth;
		uiElementMarkings1.Rotation = new Vector3(0.0f, 0.0f, 360.0f * lastShownNormalisedHealth);

		// Tint health bar colour.
		uiImageHealth.TintColour = (lastShownNormalisedHealth >= 0.99f) ? colorHealthBarFull : colorHealthBar;
		uiImageMarkings1.TintColour = (lastShownNormalisedHealth >= 0.99f) ? colorHealthBarFull : colorHealthBar;
	}
	
	// Event handlers.
	
	private void OnClickClose(UIControl uiControl)
	{
		DismissDialog();
	}

	private void OnClickInstantRecoveryAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
	{
		string errorExplanation = (errorCode == AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected) ? MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString() : string.Empty;
		MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(errorCode, errorExplanation, "Health_Instant_Recovery", string.Empty, 1, MenuMode_Helpers.cachedPurchaseCost_CashSpent, MenuMode_Helpers.cachedPurchaseCost_GoldSpent, 0, false);
	}

	private void OnClickInstantRecovery(UIControl uiControl)
	{
		MenuMode_Helpers.AttemptPurchaseWithGold(goldCostToRestoreHealth,
		delegate(bool purchaseCancelled)
		{
			if(purchaseCancelled == false)
			{
				UIHelper.ShowServerWaitDialog();

				// Prepare for events.
				MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();

				// Request full health now.
				MonoSingletonAuto<ProfileManager>.Instance.RequestPurchaseHealth(
				delegate(bool errorOccurred)
				{
					if(errorOccurred == false)
					{
						// Play SFX.
						Fabric.EventManager.Instance.PostEvent("Hud/Restore_Health");
						
						// Remember we don't need to check anymore, so we don't let users earn XP cheats etc.
						hasAllHealthBeenRestored = true;

						// Analytics event.
						OnClickInstantRecoveryAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Ok);
						
						// Dismiss the server wait block.
						UIHelper.DismissServerWaitDialog();
					}
					else
					{

						// Analytics event.
						OnClickInstantRecoveryAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected);
						
						// Remove dialog.
						UIHelper.DismissServerWaitDialog();
						
						// Handle error with a generic catch-all.
						ServerErrorHandler.ProcessServerError();
					}
				});
			}
			else
			{
				OnClickInstantRecoveryAnalytics(AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
			}
		} );
	}

	private void OnClickTokenRecovery(UIControl uiControl)
	{
		if (MonoSingletonAuto<ProfileManager>.Instance.Token() < MetaConstsManager.metaConsts.healthTokensForRecovery)
		{
			ModalDialog modalNotEnoughTokensDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
			if (modalNotEnoughTokensDialog != null && modalNotEnoughTokensDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				modalNotEnoughTokensDialog.SetActionHandler(delegate(UIControl x)
				{
					DismissDialog();
					
					MonoSingletonAuto<AnalyticsDataManager>.Instance.CinemaAdWanted();
					MenuController.TransitionToMode( MenuController.MenuModes.cinema );
				},
				true);
				modalNotEnoughTokensDialog.SetAction2Handler(null, true);
				modalNotEnoughTokensDialog.SetCloseHandler(null, true);
				modalNotEnoughTokensDialog.InvokeDialogForText2Button(TextManager.Msg("TOKENS_NotEnough_Title"), TextManager.Msg("TOKENS_NotEnough_Message"), TextManager.Msg("TOKENS_NotEnough_ButtonText_1"), TextManager.Msg("TOKENS_NotEnough_ButtonText_2") );
			}
			return;
		}

		UIHelper.ShowServerWaitDialog();
		
		// Purchase.
		MonoSingletonAuto<ProfileManager>.Instance.RequestPurchaseHealthSegment(
			MetaConstsManager.metaConsts.healthTokensForRecovery,
		delegate(bool errorOccurred)
		{
			if(errorOccurred == false)
			{
				++restoredWithTokensCount;

				// Play SFX.
				Fabric.EventManager.Instance.PostEvent("Hud/Restore_Health");

				UIHelper.DismissServerWaitDialog();
			}
			else
			{
				UIHelper.DismissServerWaitDialog();
				ServerErrorHandler.ProcessServerError();
			}
		} );
	}
}
