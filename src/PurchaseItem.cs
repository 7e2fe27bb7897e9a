using System;

/// <summary>
/// One row of the in-game shop (bought with gold, cash or tokens, not real money): the cards it
/// gives, its prices and which currencies it can be bought with. The Discount* costs are the
/// prices after the item's own discount (percent off).
/// </summary>
public class PurchaseItem
{
	public string id;
	public string[] items;
	public int GoldCost;
	public int CashCost;
	public int TokenCost;
	public int discount;
	public string context;
	public bool CanBuyWithGold;
	public bool CanBuyWithCash;
	public bool CanBuyWithTokens;
	public bool discountWeapon;

	public int DiscountGoldCost
	{
		get { return Discounted(GoldCost); }
	}

	public int DiscountCashCost
	{
		get { return Discounted(CashCost); }
	}

	public int DiscountTokenCost
	{
		get { return Discounted(TokenCost); }
	}

	int Discounted(int cost)
	{
		return cost - cost * discount / 100;
	}
}
