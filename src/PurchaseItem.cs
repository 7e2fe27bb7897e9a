using System;

/// <summary>
/// One row of the in-game shop (bought with gold, cash or tokens, not real money): the cards it
/// gives, its prices and which currencies it can be bought with. The Discount* costs are the
/// prices after the player's discounts.
/// </summary>
public class PurchaseItem
{
	public string id;
	public string[] items;
	public int GoldCost;
	public int CashCost;
	public bool CanBuyWithGold;
	public bool CanBuyWithCash;
	public bool CanBuyWithTokens;
	public bool discountWeapon;

	public int DiscountGoldCost
	{
		get { throw new NotImplementedException(); }
	}

	public int DiscountCashCost
	{
		get { throw new NotImplementedException(); }
	}

	public int DiscountTokenCost
	{
		get { throw new NotImplementedException(); }
	}
}
