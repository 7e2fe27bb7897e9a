/*
 * Gacha screen (mode gacha), the Gacha tab of the bottom strip: one button for each gacha that
 * MetaGachaManager lists, showing the price of the first shop item that gives it (none for a
 * gacha that no item gives). A pull pays that price, buys the item (RequestPurchaseItem) and
 * shows the cards it gave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_Gacha : MenuMode
{
	public static readonly string modeScene = "MenuScene_Gacha";

	/// <summary>
	/// These three lists share an index: entry i of each belongs to the i-th gacha from
	/// MetaGachaManager.
	/// </summary>
	private List<XUIButton> gachaButtons = new List<XUIButton>();
	private List<string> gachaNames = new List<string>();
	/// <summary>
	/// Rebuilt in every Begin, so prices and items follow the current shop data.
	/// </summary>
	private List<PurchaseItem> gachaItems = new List<PurchaseItem>();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		foreach (MetaGachaBest gacha in MetaGachaManager.metaGachaBest)
		{
			// A separate index is captured for each gacha, and the button reads gachaItems[index]
			// when tapped, so it uses the item found by the latest Begin.
			int index = gachaNames.Count;
			gachaNames.Add(gacha.Name);
			gachaButtons.Add(new XUIButton(Helper.FindInChildren<UIButton>(goRoot, "Button: " + gacha.Name), uiControl => Pull(gachaItems[index]), XUIButton.StateType.AnimateBorderColours));
		}
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		// A gacha that no shop item gives has no pull.
		gachaItems.Clear();
		for (int i = 0; i < gachaButtons.Count; i++)
		{
			// The gacha name is used as the card ID when looking up the shop items that give it.
			List<PurchaseItem> items = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardID(gachaNames[i]);
			PurchaseItem item = (items != null) ? items[0] : null;
			gachaItems.Add(item);
			// A gacha with no item is collapsed, and only buttons with an item get event handlers.
			gachaButtons[i].SetVisibility((item != null) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed);
			if (item != null)
			{
				// The price follows the same order as Pull: gold if the item can be bought with
				// gold, else cash, else tokens.
				gachaButtons[i].SetText(string.Format("{0}", item.CanBuyWithGold ? item.DiscountGoldCost : (item.CanBuyWithCash ? item.DiscountCashCost : item.DiscountTokenCost)));
				gachaButtons[i].InstallEventHandlers();
			}
		}

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		foreach (XUIButton button in gachaButtons)
		{
			button.RemoveEventHandlers();
		}
		base.End(menuController, nextMode);
	}

	private void Pull(PurchaseItem item)
	{
		// Only a successful payment starts the pull; on failure the purchase helpers have already
		// opened the shop or reported the error.
		ServerDataManager.ServerResponseDel onPaid = delegate(bool error)
		{
			if (!error)
			{
				MonoSingleton<MenuController>.Instance.StartCoroutine(Pull_Async(item));
			}
		};
		// Tries gold first, then cash, then tokens, matching the price shown on the button.
		if (item.CanBuyWithGold)
		{
			MenuMode_Helpers.AttemptPurchaseWithGold(item.DiscountGoldCost, onPaid);
		}
		else if (item.CanBuyWithCash)
		{
			MenuMode_Helpers.AttemptPurchaseWithCash(item.DiscountCashCost, onPaid);
		}
		else
		{
			MenuMode_Helpers.AttemptPurchaseWithToken(item.DiscountTokenCost, onPaid);
		}
	}

	private System.Collections.IEnumerator Pull_Async(PurchaseItem item)
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		// The cards are snapshotted before the purchase request is sent, and the rewards are
		// gathered only after it succeeds.
		profileManager.SnapshotCards();
		RewardCardHelper rewardCardHelper = new RewardCardHelper();
		bool responseDone = false;
		bool responseError = false;
		UIHelper.ShowServerWaitDialog();
		profileManager.RequestPurchaseItem(item.id, delegate(bool error)
		{
			responseDone = true;
			responseError = error;
		});
		// The coroutine waits one frame at a time until the purchase callback sets the flag.
		while (!responseDone)
		{
			yield return null;
		}
		UIHelper.DismissServerWaitDialog();
		if (responseError)
		{
			ServerErrorHandler.ProcessServerError();
			yield break;
		}
		List<MetaCard> rewardCards = rewardCardHelper.GatherRewards();
		MenuMode_Helpers.RecordAnalyticsForCardReward(rewardCards, "gacha", item.id);
		// The reward dialog opens only if it is found and its camera can be set to the current
		// primary scene.
		ModalCardRewardDialog modalDialog = ModalCardRewardDialog.FindDialogObject("UIRoot:CardRewardDialog");
		if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			modalDialog.InvokeDialog_Generic(rewardCards, null);
		}
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
