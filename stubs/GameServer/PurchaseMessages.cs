// Stand-in for the game's server: buying with the game's currencies (items, health, cash for gold),
// the daily and constant rewards and offers. Store receipts are never valid: nothing is paid here.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
	public partial class Server
	{
		// the health attribute remapped by playerHealthRemap (the client's ProfileManager.AttributeHealthRemapValue)
		int MaxHealth(Player p)
		{
			return PieceWiseLinear(Tweak.playerBaseHealth + Count(p, AttributeHealth) * Tweak.playerHealthIncrement, Tweak.playerHealthRemap);
		}

		// the client's ProfileManager.HealthPerHour: playerHealthPerHour and the plots' health buff, times the remapped
		// recovery attribute's percentage and the VIP level's healthRestore percentage
		float HealthPerHour(Player p)
		{
			float bias = PieceWiseLinear(Tweak.playerBaseRecovery + Count(p, AttributeRecovery) * Tweak.playerRecoveryIncrement, Tweak.playerRecoveryRemap) / 100f;
			JsonData vip = Rows.Where(r => r.ContainsKey("healthRestore") && (int)r["tokens"] <= Count(p, VIPToken)).OrderBy(r => (int)r["tokens"]).Last();
			return (Tweak.playerHealthPerHour + PlotBuff(p, 1)) * bias * ((int)vip["healthRestore"] / 100f);
		}

		// a plot buff as the client's ProfileManager.UpdatePlot keeps it: the highest buffValue of the type among the
		// plots' buildings (the level below while one is building)
		float PlotBuff(Player p, int type)
		{
			return p.Plots.Where(x => x.ExternalID != 0).Select(x => x.TimeTillUpgrade.Time() > DateTime.UtcNow ? x.ExternalID - 1 : x.ExternalID)
				.Where(id => RowInt(id, "buffType") == type).Select(id => (float)RowInt(id, "buffValue")).DefaultIfEmpty(0f).Max();
		}

		// full health for gold, as the client's health dialog prices it: the hours missing from the health recovered
		// so far, at HealthPerHour, by the tweak's timeToGold table
		void PurchaseHealth(Call c)
		{
			int max = MaxHealth(c.Player);
			float rate = HealthPerHour(c.Player);
			float health = Math.Min(max, c.Player.Profile.Health + (float)(DateTime.UtcNow - c.Player.Profile.LastHealthUpdate.Time()).TotalHours * rate);
			if (health < max)
			{
				AddCommodity(c, Gold, -PieceWiseLinear((int)Math.Ceiling((max - health) / rate * 3600f), Tweak.timeToGold));
			}
			c.Player.Profile.Health = max;
			c.Player.Profile.LastHealthUpdate = Now();
			SendProfile(c);
		}

		// Ints: tokens paid; each token buys playerHealthPerToken hours of recovery
		void PurchaseHealthSegment(Call c)
		{
			AddCommodity(c, Token, -c.Request.Int(0));
			c.Player.Profile.Health = Math.Min(MaxHealth(c.Player), c.Player.Profile.Health + c.Request.Int(0) * Tweak.playerHealthPerToken * Tweak.playerHealthPerHour);
			c.Player.Profile.LastHealthUpdate = Now();
			SendProfile(c);
		}

		// Ints: cash wanted; paid in gold by the tweak's cashToGold table
		void CashForGold(Call c)
		{
			int cash = c.Request.Int(0);
			AddCommodity(c, Gold, -PieceWiseLinear(cash, Tweak.cashToGold));
			AddCommodity(c, Cash, cash);
		}

		static int PieceWiseLinear(int value, int[] ranges)
		{
			for (int x = 2; x < ranges.Length; x += 2)
			{
				if (ranges[x] > value)
				{
					float valNorm = (value - (float)ranges[x]) / (ranges[x - 2] - ranges[x]);
					return (int)Math.Ceiling((ranges[x - 1] - ranges[x + 1]) * valNorm + ranges[x + 1]);
				}
			}
			throw new InvalidOperationException("beyond the table: " + value);
		}

		// Strs: item id, a row of data/ with id, items, GoldCost, CashCost, TokenCost, discount, CanBuyWithGold,
		// CanBuyWithCash, CanBuyWithTokens, discountWeapon. Paid in the currency the client's weapon screen asks for
		// (cash when it sells for cash, else gold, else tokens), at the price it shows: the cost less its discount
		// percentage, and for a discountWeapon item less the plots' weapon discount (MenuMode_WeaponNew)
		void PurchaseItem(Call c)
		{
			JsonData item = RowOf("id", c.Request.Str(0));
			if (item == null || !item.ContainsKey("items"))
			{
				throw new InvalidOperationException("no item " + c.Request.Str(0));
			}
			string currency = Flag(item, "CanBuyWithCash") ? "Cash" : Flag(item, "CanBuyWithGold") ? "Gold" : Flag(item, "CanBuyWithTokens") ? "Token" : null;
			if (currency == null)
			{
				throw new InvalidOperationException("cannot pay for " + c.Request.Str(0));
			}
			int cost = (int)item[currency + "Cost"];
			cost -= cost * (int)item["discount"] / 100;
			float weaponPrice = Flag(item, "discountWeapon") ? (100f - PlotBuff(c.Player, 0)) / 100f : 1f;
			AddCommodity(c, currency == "Cash" ? Cash : currency == "Gold" ? Gold : Token, -(int)((float)cost * weaponPrice));
			List<string> rewards = new List<string>();
			foreach (JsonData reward in item["items"])
			{
				Grant(c, (string)reward);
				rewards.Add((string)reward);
			}
			c.Data(CardMessageResponseID.ResponseRawRewards, rewards);
		}

		static bool Flag(JsonData row, string field)
		{
			return row.ContainsKey(field) && row[field] != null && row[field].IsBoolean && (bool)row[field];
		}

		void PurchasePreValidate(Call c)
		{
		}

		void PurchaseValidateAppleSegment(Call c)
		{
		}

		void PurchaseValidateApple(Call c)
		{
			throw new InvalidOperationException("receipt not valid");
		}

		void PurchaseValidateGoogle(Call c)
		{
			throw new InvalidOperationException("receipt not valid");
		}

		void PurchaseValidateAmazon(Call c)
		{
			throw new InvalidOperationException("receipt not valid");
		}

		// Ints: cash, special, as the client's daily rain table gave them; each special is one card of the specialGacha of
		// DailyLogIn.JSON at the player's rain day (the last day before it past the table's end, as DailyLoginManager reads it)
		void DailyReward(Call c)
		{
			AddCommodity(c, Cash, c.Request.Int(0));
			JsonData day = Rows.Where(r => r.ContainsKey("specialGacha") && (int)r["day"] <= c.Player.Profile.RainDay).OrderBy(r => (int)r["day"]).Last();
			for (int i = 0; i < c.Request.Int(1); i++)
			{
				Grant(c, (string)day["specialGacha"]);
			}
			c.Player.Profile.RainDay++;
			c.Player.Profile.RainLastTime = Now();
			SendProfile(c);
		}

		// Ints: slot (0 the initial rewards, 1 the constant ones); the rewards of ConstantRewards.JSON's row
		// at the slot's index are given, and the next one is due after its duration (seconds)
		void ConstantReward(Call c)
		{
			JsonData rows = JsonMapper.ToObject(System.IO.File.ReadAllText(System.IO.Path.Combine(DataFolder, "ConstantRewards.JSON")));
			Profile profile = c.Player.Profile;
			int index = c.Request.Int(0) == 0 ? profile.InitialRewardIndex : profile.ConstantRewardIndex;
			if (index < 0 || index >= rows.Count)
			{
				throw new InvalidOperationException("no reward " + index);
			}
			foreach (JsonData reward in rows[index]["rewards"])
			{
				Grant(c, (string)reward);
			}
			ServerTime next = new ServerTime(DateTime.UtcNow.AddSeconds((int)rows[index]["duration"]));
			if (c.Request.Int(0) == 0)
			{
				profile.InitialRewardIndex++;
				profile.InitialRewardTime = next;
			}
			else
			{
				profile.ConstantRewardIndex++;
				profile.ConstantRewardTime = next;
			}
			SendProfile(c);
		}

		void ConsumeOffer(Call c)
		{
			c.Player.Profile.ConsumedOffers = (c.Player.Profile.ConsumedOffers ?? new string[0]).Concat(new string[] { c.Request.Str(0) }).ToArray();
			SendProfile(c);
		}
	}
}
