/*
 * Menu utilities shared by the screens: rank and level display, time formatting, purchases with
 * gold, cash or tokens (the cost of the last purchase is kept for analytics), offers, cartel and
 * league icons, reward analytics and the Android back button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MenuMode_Helpers
{
	public static int cachedPurchaseCost_GoldSpent { get; private set; }
	public static int cachedPurchaseCost_CashSpent { get; private set; }
	public static int cachedPurchaseCost_TokenSpent { get; private set; }

	public static int GetRank(int level)
	{
		throw new NotImplementedException();
	}

	public static Color GetRankColor(int rank)
	{
		throw new NotImplementedException();
	}

	public static string GetRankName(int rank)
	{
		throw new NotImplementedException();
	}

	public static int GetLevelForNextRank(int level)
	{
		throw new NotImplementedException();
	}

	public static float GetNormalisedRankProgress(int level)
	{
		throw new NotImplementedException();
	}

	public static float GetNormalisedHealth()
	{
		throw new NotImplementedException();
	}

	public static string FormatTime(TimeSpan time)
	{
		throw new NotImplementedException();
	}

	public static void AttemptPurchaseWithGold(int cost, ServerDataManager.ServerResponseDel del, Action onShopClosed = null)
	{
		throw new NotImplementedException();
	}

	public static void AttemptPurchaseWithCash(int cost, ServerDataManager.ServerResponseDel del)
	{
		throw new NotImplementedException();
	}

	public static void AttemptPurchaseWithCash(int cost, ServerDataManager.ServerResponseDel del, bool showShop)
	{
		throw new NotImplementedException();
	}

	public static void AttemptPurchaseWithToken(int cost, ServerDataManager.ServerResponseDel del)
	{
		throw new NotImplementedException();
	}

	public static bool ProcessOfferTriggerPoint(string triggerPointID, Action onComplete = null)
	{
		throw new NotImplementedException();
	}

	public static void PresentOffer(string offerUID, Action onComplete = null)
	{
		throw new NotImplementedException();
	}

	public static void PresentOfferConfirmation(string offerUID)
	{
		throw new NotImplementedException();
	}

	public static string GetCartelIconFromIndex(int index)
	{
		throw new NotImplementedException();
	}

	public static string GetCartelLeagueIconFromIndex_Small(int index)
	{
		throw new NotImplementedException();
	}

	public static string GetPlayerLeagueIconFromIndex_Small(int index)
	{
		throw new NotImplementedException();
	}

	public static string GetCartelAccessibilityAsManagedText(MetaCartel.Accessibility access)
	{
		throw new NotImplementedException();
	}

	public static void RecordAnalyticsForCardReward(List<MetaCard> cards, string source, string sourceID = null)
	{
		throw new NotImplementedException();
	}

	public static void TestPVPDefences(MetaID opponentID, int count)
	{
		throw new NotImplementedException();
	}

	public static bool TestForAndroidBackButton()
	{
		throw new NotImplementedException();
	}
}
