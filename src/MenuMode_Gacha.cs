/*
 * Gacha screen (mode gacha), the Gacha tab of the bottom strip: one button for each gacha that
 * MetaGachaManager lists, showing the price of its shop item. A pull pays that price, buys the
 * item (RequestPurchaseItem) and shows the cards it gave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_Gacha : MenuMode
{
	public static readonly string modeScene = "MenuScene_Gacha";

	private List<XUIButton> gachaButtons = new List<XUIButton>();
	private List<string> gachaNames = new List<string>();

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		foreach (MetaGachaBest gacha in MetaGachaManager.metaGachaBest)
		{
			string gachaName = gacha.Name;
			gachaNames.Add(gachaName);
			gachaButtons.Add(new XUIButton(Helper.FindInChildren<UIButton>(goRoot, "Button: " + gachaName), uiControl => Pull(gachaName), XUIButton.StateType.AnimateBorderColours));
		}
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		for (int i = 0; i < gachaButtons.Count; i++)
		{
			PurchaseItem item = GachaItem(gachaNames[i]);
			gachaButtons[i].SetText(string.Format("{0}", item.CanBuyWithGold ? item.DiscountGoldCost : (item.CanBuyWithCash ? item.DiscountCashCost : item.DiscountTokenCost)));
			gachaButtons[i].InstallEventHandlers();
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

	private static PurchaseItem GachaItem(string gachaName)
	{
		return MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardID(gachaName)[0];
	}

	private void Pull(string gachaName)
	{
		PurchaseItem item = GachaItem(gachaName);
		ServerDataManager.ServerResponseDel onPaid = delegate(bool error)
		{
			if (!error)
			{
				MonoSingleton<MenuController>.Instance.StartCoroutine(Pull_Async(item));
			}
		};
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
