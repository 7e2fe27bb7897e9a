/*
 * Menu utilities shared by the screens: rank and level display, time formatting, purchases with
 * gold, cash or tokens (the cost of the last purchase is kept for analytics), offers, cartel and
 * league icons, reward analytics and the Android back button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MenuMode_Helpers
{
	/// <summary>
	/// Costs of the latest purchase attempt; every attempt first resets all three to 0 and sets
	/// only what it spends, so after a cash purchase topped up with gold, both cash and gold are
	/// set.
	/// </summary>
	public static int cachedPurchaseCost_GoldSpent { get; private set; }
	public static int cachedPurchaseCost_CashSpent { get; private set; }
	public static int cachedPurchaseCost_TokenSpent { get; private set; }

	public static int GetRank(int level)
	{
		int rank = 0;
		// Counts promotion levels from 1 up to and including level; example: with promotion levels
		// 1, 5 and 10, level 7 gives rank 2.
		for (int promotionLevel = 1; promotionLevel <= level; ++promotionLevel)
		{
			if (PlayerPromotionData.GetIsPromotionLevel(promotionLevel))
			{
				++rank;
			}
		}
		return rank;
	}

	public static Color GetRankColor(int rank)
	{
		// rankColours holds an RGB triple (0-255) for each rank; ranks past the table keep the last.
		int[] colours = MetaConstsManager.metaConsts.rankColours;
		// Example: a table of 12 values holds 4 colours; rank 6 clamps to 3 and reads from index
		// 9, and rank -1 clamps to 0.
		int index = 3 * Mathf.Clamp(rank, 0, colours.Length / 3 - 1);
		return new Color(colours[index] / 255.0f, colours[index + 1] / 255.0f, colours[index + 2] / 255.0f);
	}

	public static string GetRankName(int rank)
	{
		// Example: rank 2 looks up the text key "RANK_Name2".
		return TextManager.Msg("RANK_Name" + rank);
	}

	public static int GetLevelForNextRank(int level)
	{
		return PlayerPromotionData.GetNextPromotionLevel(level);
	}

	public static float GetNormalisedRankProgress(int level)
	{
		int rankStart = level;
		// Walks down from level to the promotion level at or below it, stopping at 1.
		while (rankStart > 1 && !PlayerPromotionData.GetIsPromotionLevel(rankStart))
		{
			--rankStart;
		}
		int rankEnd = GetLevelForNextRank(level);
		// Example: the rank starts at level 5, the next one is at 10, and at level 7 this gives 2
		// / 5 = 0.4; when the next rank is not above the start, the result is 1.
		return (rankEnd > rankStart) ? Mathf.Clamp01((float)(level - rankStart) / (rankEnd - rankStart)) : 1.0f;
	}

	public static float GetNormalisedHealth()
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		// Health divided by the remap value, clamped to 0 to 1.
		return Mathf.Clamp01(profileManager.Health() / profileManager.AttributeHealthRemapValue());
	}

	public static string FormatTime(TimeSpan time)
	{
		// Total hours are used, so a day or more does not wrap: 26 h 3 min 4 s reads "26:03:04".
		return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}

	public static void AttemptPurchaseWithGold(int cost, ServerDataManager.ServerResponseDel del, Action onShopClosed = null)
	{
		ClearCachedPurchaseCosts();
		// With enough gold no server call is made; del(false) tells the caller to go ahead.
		if (MonoSingletonAuto<ProfileManager>.Instance.Gold() >= cost)
		{
			cachedPurchaseCost_GoldSpent = cost;
			del(false);
			return;
		}
		// Not enough gold: the shop opens and the purchase counts as cancelled.
		OpenShop(onShopClosed);
		// The delegate is called at once with true, without waiting for the shop to close.
		del(true);
	}

	public static void AttemptPurchaseWithCash(int cost, ServerDataManager.ServerResponseDel del)
	{
		// This overload always opens the shop when the player can't pay.
		AttemptPurchaseWithCash(cost, del, true);
	}

	public static void AttemptPurchaseWithCash(int cost, ServerDataManager.ServerResponseDel del, bool showShop)
	{
		ClearCachedPurchaseCosts();
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		// Example: a cost of 500 with 300 cash leaves 200 short, which CashToGold turns into a
		// gold price.
		int cashShort = cost - profileManager.Cash();
		if (cashShort <= 0)
		{
			cachedPurchaseCost_CashSpent = cost;
			del(false);
			return;
		}
		// The cash that is missing is bought with gold first, when the player has that much gold.
		int goldCost = MetaConstsManager.CashToGold(cashShort);
		if (profileManager.Gold() < goldCost)
		{
			if (showShop)
			{
				OpenShop(null);
			}
			del(true);
			return;
		}
		// The shortfall is bought with gold on the server; only after that succeeds are both costs
		// recorded and del(false) called.
		profileManager.RequestCashForGold(cashShort, delegate(bool error)
		{
			if (error)
			{
				ServerErrorHandler.ProcessServerError();
				del(true);
				return;
			}
			cachedPurchaseCost_CashSpent = cost;
			cachedPurchaseCost_GoldSpent = goldCost;
			del(false);
		});
	}

	public static void AttemptPurchaseWithToken(int cost, ServerDataManager.ServerResponseDel del)
	{
		ClearCachedPurchaseCosts();
		if (MonoSingletonAuto<ProfileManager>.Instance.Token() >= cost)
		{
			cachedPurchaseCost_TokenSpent = cost;
			del(false);
			return;
		}
		// Like the gold path, but the shop gets no close callback.
		OpenShop(null);
		del(true);
	}

	public static bool ProcessOfferTriggerPoint(string triggerPointID, Action onComplete = null)
	{
		string offerUID = MonoSingletonAuto<OfferManager>.Instance.ProcessTriggerPoint(triggerPointID);
		// An empty offer UID means no offer; onComplete runs at once and false is returned.
		if (offerUID == string.Empty)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return false;
		}
		PresentOffer(offerUID, onComplete);
		return true;
	}

	public static void PresentOffer(string offerUID, Action onComplete = null)
	{
		// The coroutine runs on the MenuController instance, since a static class can't host one.
		MonoSingleton<MenuController>.Instance.StartCoroutine(PresentOffer_Async(offerUID, false, onComplete));
	}

	public static void PresentOfferConfirmation(string offerUID)
	{
		MonoSingleton<MenuController>.Instance.StartCoroutine(PresentOffer_Async(offerUID, true, null));
	}

	public static string GetCartelIconFromIndex(int index)
	{
		return "CartelIcon" + index;
	}

	public static string GetCartelLeagueIconFromIndex_Small(int index)
	{
		return "LeagueCartel" + index + "_Small";
	}

	public static string GetPlayerLeagueIconFromIndex_Small(int index)
	{
		return "LeaguePlayer" + index + "_Small";
	}

	public static string GetCartelAccessibilityAsManagedText(MetaCartel.Accessibility access)
	{
		return TextManager.Msg("CARTEL_Access" + (int)access);
	}

	public static void RecordAnalyticsForCardReward(List<MetaCard> cards, string source, string sourceID = null)
	{
		foreach (MetaCard card in cards)
		{
			CardDefinition definition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.ExternalID);
			bool commodity = card.IsCommodityCard();
			// A commodity card reports its value as the quantity with a value of 0; any other card
			// reports its value with a quantity of 1; a null sourceID is sent as empty.
			MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerReceivesCard(source, sourceID ?? string.Empty, definition.friendlyID, definition.rarity, commodity ? 0 : card.GetValue(), commodity ? card.GetValue() : 1);
		}
	}

	public static void TestPVPDefences(MetaID opponentID, int count)
	{
		// Starts the coroutine on the MenuController instance.
		MonoSingleton<MenuController>.Instance.StartCoroutine(TestPVPDefences_Async(opponentID));
	}

	public static bool TestForAndroidBackButton()
	{
		// Unity reports the Android back button as the Escape key.
		return Input.GetKeyDown(KeyCode.Escape);
	}

	private static void ClearCachedPurchaseCosts()
	{
		cachedPurchaseCost_GoldSpent = 0;
		cachedPurchaseCost_CashSpent = 0;
		cachedPurchaseCost_TokenSpent = 0;
	}

	private static void OpenShop(Action onShopClosed)
	{
		ModalShopDialog modalShopDialog = ModalShopDialog.FindDialogObject("UIRoot:ShopDialog");
		if (modalShopDialog != null && modalShopDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			// The shop gets no action handler; only the close callback passed in runs.
			modalShopDialog.SetActionHandler(null, true);
			modalShopDialog.SetCloseHandler(delegate
			{
				if (onShopClosed != null)
				{
					onShopClosed();
				}
			}, true);
			modalShopDialog.InvokeDialogAsync();
		}
	}

	private static IEnumerator PresentOffer_Async(string offerUID, bool confirmation, Action onComplete)
	{
		OfferManager offerManager = MonoSingletonAuto<OfferManager>.Instance;
		// FindObjectsOfTypeAll also finds inactive objects; the first dialog found is used.
		ModalOfferDialog[] offerDialogs = Resources.FindObjectsOfTypeAll<ModalOfferDialog>();
		if (offerDialogs.Length > 0 && offerDialogs[0].SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			ModalOfferDialog offerDialog = offerDialogs[0];
			// presentingOffer is set before the assets load and stays set while the dialog is up.
			offerManager.presentingOffer = true;
			offerDialog.BindOffer(offerManager.GetOfferContentFriendlyID(offerUID), offerUID);
			bool loaded = false;
			bool loadError = false;
			offerDialog.LoadAssets(delegate(bool error)
			{
				loaded = true;
				loadError = error;
			});
			while (!loaded)
			{
				yield return null;
			}
			if (!loadError)
			{
				offerDialog.InvokeDialog(confirmation);
				// The dialog clears presentingOffer when it is dismissed.
				while (offerManager.presentingOffer)
				{
					yield return null;
				}
			}
			// Cleared here as well, so a failed load doesn't leave it set.
			offerManager.presentingOffer = false;
		}
		// onComplete runs whether or not the offer was shown.
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private static IEnumerator TestPVPDefences_Async(MetaID opponentID)
	{
		UIHelper.ShowServerWaitDialog(0f);
		// The first PVP mission in the meta constants is the one used for the test.
		MissionData missionData = MonoSingletonAuto<MissionManager>.Instance.Mission(MetaConstsManager.metaConsts.pvpMissionUIDs[0]);
		bool responseComplete = false;
		bool responseError = false;
		// The stage is entered first, as every way into the job cards does, then its stages are loaded.
		MonoSingletonAuto<MissionManager>.Instance.RequestEnterMission(missionData.UID(), missionData.SelectedStage(), delegate(bool enterError)
		{
			if (enterError)
			{
				// A failed enter sets both flags, so the wait loop ends and the error is reported.
				responseComplete = true;
				responseError = true;
				return;
			}
			missionData.EnumerateStages(delegate(bool error)
			{
				responseComplete = true;
				responseError = error;
			});
		});
		while (!responseComplete)
		{
			yield return null;
		}
		UIHelper.DismissServerWaitDialog();
		if (responseError)
		{
			ServerErrorHandler.ProcessServerError();
			yield break;
		}
		// Not a PVP attack: the job cards play the PVP stage as a test of the defences.
		MonoSingleton<MenuController>.Instance.RawLogicMode<MenuMode_JobCards>().SetMissionData(missionData, false, false, opponentID, null);
		// SetMissionData is called before the transition, so the job cards screen starts with this
		// mission.
		MenuController.TransitionToMode(MenuController.MenuModes.jobCards);
	}

	/// <summary>
	/// The on-screen keyboard edits the button's text; a rejected or cancelled edit puts the old
	/// text back.
	/// </summary>
	public static void EditText(XUIButton button, int maxLength)
	{
		// A tap while the keyboard is already open is ignored.
		if (MonoSingletonAuto<OSKHelper>.Instance.GetIsActive())
		{
			return;
		}
		string before = button.GetUISystemText().Text;
		// The first two callbacks write the edited text to the button, and the last two put back
		// the text saved before editing.
		MonoSingletonAuto<OSKHelper>.Instance.BeginEdit(before, true, false, maxLength, MetaConstsManager.metaConsts.languageTextEntryMaxWordLength,
			button.SetText, button.SetText, text => button.SetText(before), text => button.SetText(before));
	}
}
