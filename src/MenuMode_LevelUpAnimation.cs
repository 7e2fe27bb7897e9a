/*
 * Level-up screen (mode levelUpAnimation): the top strip opens it when the player's level rolls
 * over to a promotion level and the XP reward gave cards. It shows the new level and the cards
 * (those added since the snapshot the top strip took before its request); Continue goes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_LevelUpAnimation : MenuMode
{
	public static readonly string modeScene = "MenuScene_LevelUpAnimation";

	private UITextBlock uiTextBlockLevel;
	private UIStackPanel uiStackPanelCards;
	private XUIButton buttonContinue = new XUIButton();
	private List<XUICard> shownCards = new List<XUICard>();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Level");
		uiStackPanelCards = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Cards");
		buttonContinue.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Continue"), uiControl => MenuController.TransitionToPreviousMode(), XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiTextBlockLevel.Text = string.Format("{0}", PlayerPromotionData.GetLevel());
		MenuMode_Rewards.ShowCards(uiStackPanelCards, new RewardCardHelper().GatherRewards(), shownCards);
		buttonContinue.InstallEventHandlers();

		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalBottomStripDialog.Enable();
		buttonContinue.RemoveEventHandlers();
		MenuMode_Rewards.ClearCards(uiStackPanelCards, shownCards);
		base.End(menuController, nextMode);
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
