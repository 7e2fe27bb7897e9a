/*
 * Reward cards screen (mode rewards), shown after a completed mission when reward cards wait (the
 * cards the mission added since the snapshot taken at its start). Continue plays the weapon-up
 * animation for each weapon among them, which comes back here, then goes to the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_Rewards : MenuMode
{
	public static readonly string modeScene = "MenuScene_Rewards";

	private UIStackPanel uiStackPanelCards;
	private XUIButton buttonContinue = new XUIButton();
	private List<MetaCard> rewardCards = new List<MetaCard>();
	private List<XUICard> shownCards = new List<XUICard>();
	private int weaponsShown;

	public static bool GetHasRewardCardsToShow()
	{
		return new RewardCardHelper().GatherRewards().Count > 0;
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiStackPanelCards = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Cards");
		buttonContinue.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Continue"), OnClickContinue, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		// Back from a weapon-up animation the same cards are shown again.
		if (prevMode != (int)MenuController.MenuModes.weaponUpAnimation)
		{
			rewardCards = new RewardCardHelper().GatherRewards();
			weaponsShown = 0;
		}
		ShowCards(uiStackPanelCards, rewardCards, shownCards);
		buttonContinue.InstallEventHandlers();

		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalBottomStripDialog.Enable();
		buttonContinue.RemoveEventHandlers();
		ClearCards(uiStackPanelCards, shownCards);
		base.End(menuController, nextMode);
	}

	private void OnClickContinue(UIControl uiControl)
	{
		List<MetaCard> weaponCards = rewardCards.FindAll(card => card.IsWeaponBaseCard());
		if (weaponsShown < weaponCards.Count)
		{
			WeaponBaseCardDefinition weaponDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<WeaponBaseCardDefinition>(weaponCards[weaponsShown].ExternalID);
			weaponsShown++;
			MenuMode_WeaponUpAnimation.weaponType = weaponDef.type;
			MenuMode_WeaponUpAnimation.weaponRarity = weaponDef.rarity;
			MenuController.TransitionToMode(MenuController.MenuModes.weaponUpAnimation);
			return;
		}
		// the main menu's tutorial launch, as the frontend's start asks it for the main menu
		if (!UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuController.MenuModes.mainMenu))
		{
			MenuController.TransitionToMode(MenuController.MenuModes.mainMenu);
		}
	}

	/// <summary>
	/// One large reward card under the holder for each card (also the level-up screen's cards).
	/// </summary>
	public static void ShowCards(UIStackPanel holder, List<MetaCard> cards, List<XUICard> shown)
	{
		foreach (MetaCard card in cards)
		{
			string friendlyID = MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(card.ExternalID);
			XUICard uiCard = new XUICard();
			uiCard.Bind(uiCard.CreateRewardCard(holder.transform, friendlyID, true), false);
			uiCard.Populate(friendlyID);
			shown.Add(uiCard);
		}
	}

	public static void ClearCards(UIStackPanel holder, List<XUICard> shown)
	{
		foreach (XUICard uiCard in shown)
		{
			uiCard.CleanUp();
		}
		shown.Clear();
		holder.DestroyChildElements();
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
