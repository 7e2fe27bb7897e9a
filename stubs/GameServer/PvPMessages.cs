// Stand-in for the game's server: PvP (the bases a player may attack, which are other players',
// attacks and their battle logs, the player's own stage and defender cards and the defenders on the
// stages, shields) and the leaderboards and leagues.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;

namespace GameServer
{
	public partial class Server
	{
		// a base of another player: winning takes a tenth of their cash and trophies, losing gives a tenth of one's own trophies
		MetaPvPBase NewBase(Player attacker, Player owner)
		{
			MetaPvPBase b = new MetaPvPBase();
			b.InternalID = nextID++;
			b.State = MetaPvPBaseState.Active;
			b.ProfileID = owner.ID;
			b.Name = owner.Profile.Name;
			b.XP = Count(owner, XP);
			b.Trophies = Count(owner, Trophies);
			b.Rewards = new string[] { "commodityCash:" + Count(owner, Cash) / 10, "commodityTrophy:" + Count(owner, Trophies) / 10 };
			b.Penalties = new string[] { "commodityTrophy:" + Count(attacker, Trophies) / 10 };
			b.TimeStamp = Now();
			return b;
		}

		MetaPvPBase FindBase(Call c, int id)
		{
			MetaPvPBase b = c.Player.Bases.FirstOrDefault(x => x.InternalID == id);
			if (b == null)
			{
				throw new InvalidOperationException("no base " + id);
			}
			return b;
		}

		JsonData PvPDataFile(string name)
		{
			return JsonMapper.ToObject(File.ReadAllText(Path.Combine(DataFolder, name)));
		}

		// the first level (a whole hundred) of each stage of HeistPVPStageCards.JSON, read once
		List<int> pvpStageIDs;

		List<int> PvPStageIDs()
		{
			if (pvpStageIDs == null)
			{
				pvpStageIDs = PvPDataFile("HeistPVPStageCards.JSON").Cast<JsonData>().Select(row => (int)row["externalID"]).Where(id => id % 100 == 0).ToList();
			}
			return pvpStageIDs;
		}

		// a stage card: its external id less its level (as the client's PvPGetBaseFriendly takes it) is a stage's
		bool IsPvPStage(MetaCard card)
		{
			return PvPStageIDs().Contains(card.ExternalID - card.ExternalID % 100);
		}

		static string[] EmptyStage()
		{
			return new string[] { Json.Write(new MetaPvPDataStruct()), string.Empty, string.Empty, string.Empty };
		}

		// the player's own base, at its first heartbeat: the first level (a whole hundred) of each stage and the tweak's default defenders
		void DealPvPBase(Call c)
		{
			if (c.Player.Cards.Any(IsPvPStage))
			{
				return;
			}
			foreach (int stage in PvPStageIDs())
			{
				GiveCard(c, stage, EmptyStage());
			}
			foreach (int defender in Tweak.pvpDefaultDefenderIDs ?? new int[0])
			{
				GiveCard(c, defender, null);
			}
		}

		// the bases on offer (one of each other player's not offered yet), the shield and the battle log
		void PvPHeartBeat(Call c)
		{
			DealPvPBase(c);
			foreach (Player other in Players.Values)
			{
				if (other != c.Player && !c.Player.Bases.Any(b => (string)b.ProfileID == other.ID))
				{
					c.Player.Bases.Add(NewBase(c.Player, other));
				}
			}
			c.Data(CardMessageResponseID.ResponseBases, c.Player.Bases);
			c.Data(CardMessageResponseID.ResponsePvPShield, c.Player.Pvp);
			c.Data(CardMessageResponseID.ResponseBattleLog, c.Player.BattleLog);
		}

		// MIDs: stage card; its next level is the next external id
		void PvPUpgrade(Call c)
		{
			MetaCard stage = FindCard(c.Player, c.Request.MID(0));
			stage.ExternalID++;
			c.Data(CardMessageResponseID.ResponseCard, stage);
		}

		void PvPFinishUpgrade(Call c)
		{
			c.Data(CardMessageResponseID.ResponseCard, FindCard(c.Player, c.Request.MID(0)));
		}

		void PvPCancelUpgrade(Call c)
		{
			MetaCard stage = FindCard(c.Player, c.Request.MID(0));
			stage.ExternalID--;
			c.Data(CardMessageResponseID.ResponseCard, stage);
		}

		// the client's PvPPossibleFreeSlot: pvpVIPFreeConsumables lists the defender for the stage ("stage:defender,defender")
		bool PvPPossibleFreeSlot(MetaCard stage, MetaCard defender)
		{
			string stageFriendly = FriendlyIDs.First(f => f.Value == stage.ExternalID - stage.ExternalID % 100).Key;
			string defenderFriendly = FriendlyIDs.First(f => f.Value == defender.ExternalID - defender.ExternalID % 100).Key;
			return (Tweak.pvpVIPFreeConsumables ?? new string[0]).Any(x => x.Split(':')[0] == stageFriendly && x.Split(':')[1].Split(',').Contains(defenderFriendly));
		}

		// MIDs: stage card, then the defender cards; Ints: their counts; Strs: their order (PvPPlaceDefenders2).
		// The stage's Data: its MetaPvPDataStruct (F: free slots used), the defenders, the counts, the order.
		// A defender goes on free as the client's PvPDefenderIsFree counts it: the VIP level's freePvPConsume
		// (HeistVIP.JSON) less the free slots that the other stages use.
		void PvPPlaceDefenders(Call c)
		{
			MetaCard stage = FindCard(c.Player, c.Request.MID(0));
			MetaPvPDataStruct data = new MetaPvPDataStruct();
			int vipTokens = Count(c.Player, VIPToken);
			int freeSlots = Rows.Where(v => v.ContainsKey("freePvPConsume") && (int)v["tokens"] <= vipTokens).OrderBy(v => (int)v["tokens"]).Select(v => (int)v["freePvPConsume"]).LastOrDefault();
			freeSlots -= c.Player.Cards.Where(x => x != stage && x.Data != null && x.Data.Length > 0 && x.Data[0].Length > 0 && IsPvPStage(x)).Sum(x => JsonMapper.ToObject<MetaPvPDataStruct>(x.Data[0]).F);
			foreach (string defender in c.Request.MIDs.Skip(1))
			{
				if (data.F < freeSlots && PvPPossibleFreeSlot(stage, FindCard(c.Player, defender)))
				{
					data.F++;
				}
			}
			stage.Data = new string[] { Json.Write(data), string.Join(",", c.Request.MIDs.Skip(1)), string.Join(",", c.Request.Ints), c.Request.Str(0) };
			c.Data(CardMessageResponseID.ResponseCard, stage);
		}

		void PvPPlaceDefenders2(Call c)
		{
			PvPPlaceDefenders(c);
		}

		// MIDs: stage card, defender card: the defender is added to the stage
		void PvPPurchaseDefender(Call c)
		{
			MetaCard stage = FindCard(c.Player, c.Request.MID(0));
			FindCard(c.Player, c.Request.MID(1));
			if (stage.Data == null || stage.Data.Length < 4)
			{
				stage.Data = EmptyStage();
			}
			stage.Data[1] = stage.Data[1].Length == 0 ? c.Request.MID(1) : stage.Data[1] + "," + c.Request.MID(1);
			stage.Data[2] = stage.Data[2].Length == 0 ? "1" : stage.Data[2] + ",1";
			c.Data(CardMessageResponseID.ResponseCard, stage);
		}

		void PvPDismissBase(Call c)
		{
			c.Player.Bases.Remove(FindBase(c, c.Request.Int(0)));
			c.Data(CardMessageResponseID.ResponseBases, c.Player.Bases);
		}

		void PvPAttack(Call c)
		{
			MetaPvPBase b = FindBase(c, c.Request.Int(0));
			if (b.State != MetaPvPBaseState.Active)
			{
				throw new InvalidOperationException("base " + b.InternalID + " cannot be attacked");
			}
			Pay(c, new string[] { (string)PvPDataFile("PVPData.JSON")["attackCost"] });
			c.Player.AttackingBase = b.InternalID;
			c.Player.Shuffles = 0;
			MetaProceedPlayStage proceed = new MetaProceedPlayStage();
			proceed.ShuffleCost = 1;
			proceed.GoodToGo = true;
			c.Generic(proceed);
		}

		// the attack on the base chosen by PvPAttack starts: PvPAttackEnd ends it
		void PvPAttackStart(Call c)
		{
			FindBase(c, c.Player.AttackingBase);
			c.Player.AttackStarted = true;
		}

		// Strs: data validation; Ints: won, stage reached, health lost, finish reason. Rewards or penalties
		// go to the attacker, the opposite to the defender, whose battle log gets the attack.
		void PvPAttackEnd(Call c)
		{
			if (!c.Player.AttackStarted)
			{
				throw new InvalidOperationException("no attack has started");
			}
			MetaPvPBase b = FindBase(c, c.Player.AttackingBase);
			c.Player.AttackStarted = false;
			bool won = c.Request.Int(0) == 1;
			Player defender = Players[(string)b.ProfileID];
			Call defenderCall = new Call(this, c.Request);
			defenderCall.Player = defender;
			MetaPvPBattleLog log = new MetaPvPBattleLog();
			log.TimeStamp = Now();
			log.Defeated = won;
			log.RewardDelta = won ? b.Rewards : b.Penalties;
			foreach (string delta in log.RewardDelta)
			{
				int quantity;
				int externalID = RewardExternalID(delta, out quantity);
				int sign = won ? 1 : -1;
				quantity = Math.Min(quantity, won ? Count(defender, externalID) : Count(c.Player, externalID));
				AddCommodity(c, externalID, sign * quantity);
				AddCommodity(defenderCall, externalID, -sign * quantity);
			}
			defender.BattleLog.Add(log);
			b.State = won ? MetaPvPBaseState.Destroyed : MetaPvPBaseState.Active;
			c.Player.Profile.Health = Math.Max(0, c.Player.Profile.Health - c.Request.Int(2));
			c.Player.Profile.LastHealthUpdate = Now();
			SendProfile(c);
			c.Data(CardMessageResponseID.ResponseBases, c.Player.Bases);
		}

		// Ints: days, one of the tweak's pvpShieldDays; its price is the pvpShieldCosts entry ("currency:amount")
		void PvPBuyShield(Call c)
		{
			int index = Array.IndexOf(Tweak.pvpShieldDays ?? new int[0], c.Request.Int(0));
			if (index < 0)
			{
				throw new InvalidOperationException("no shield of " + c.Request.Int(0) + " days");
			}
			Pay(c, new string[] { Tweak.pvpShieldCosts[index] });
			DateTime from = (c.Player.Pvp.ShieldTime == null || c.Player.Pvp.ShieldTime.Time() < DateTime.UtcNow) ? DateTime.UtcNow : c.Player.Pvp.ShieldTime.Time();
			c.Player.Pvp.ShieldTime = new ServerTime(from.AddDays(c.Request.Int(0)));
			c.Data(CardMessageResponseID.ResponsePvPShield, c.Player.Pvp);
		}

		// LEADERBOARDS AND LEAGUES: everybody is in one league; personal boards by XP, rank board by trophies

		MetaPersonalLBSlot Slot(Player p)
		{
			MetaPersonalLBSlot slot = new MetaPersonalLBSlot();
			slot.ProfileID = p.AnalID;		// the public id, that the client tells its own row by
			slot.Name = p.Profile.Name;
			slot.CartelName = new MetaUTF8String(string.Empty);
			Cartel cartel = CartelOf(p);
			if (cartel != null)
			{
				slot.CartelName = cartel.Data.Name;
				slot.CartelIcon = cartel.Data.Icon;
			}
			slot.XP = Count(p, XP);
			slot.Trophies = Count(p, Trophies);
			slot.FaceBookID = p.Profile.FaceBookID;
			slot.VIPTokens = Count(p, VIPToken);
			slot.HaloPersonal = p.Profile.HaloPersonal;
			slot.IconLeaguePersonal = p.Profile.IconLeaguePersonal;
			return slot;
		}

		MetaCartelLBSlot Slot(Cartel cartel)
		{
			MetaCartelLBSlot slot = new MetaCartelLBSlot();
			slot.CartelKey = cartel.Data.InternalID;
			slot.CartelName = cartel.Data.Name;
			slot.CartelIcon = cartel.Data.Icon;
			slot.IconLeagueCartel = cartel.Data.IconLeagueCartel;
			slot.HaloCartel = cartel.Data.HaloCartel;
			slot.NumMembers = cartel.Members.Count;
			slot.Trophies = cartel.Members.Sum(m => Count(Players[m], Trophies));
			return slot;
		}

		MetaPersonalLB PersonalBoard(Call c, Func<Player, int> score)
		{
			List<Player> ranked = Players.Values.OrderByDescending(score).ToList();
			MetaPersonalLB lb = new MetaPersonalLB();
			lb.Top50 = ranked.Take(50).Select(Slot).ToArray();
			lb.OurPosition = ranked.IndexOf(c.Player);
			lb.AroundUs = ranked.Skip(Math.Max(0, lb.OurPosition - 5)).Take(11).Select(Slot).ToArray();
			return lb;
		}

		void PersonalLBQ(Call c)
		{
			c.Generic(PersonalBoard(c, p => Count(p, XP)));
		}

		void RankLBQ(Call c)
		{
			c.Generic(PersonalBoard(c, p => Count(p, Trophies)));
		}

		void PersonalLQ(Call c)
		{
			MetaPersonalLeague league = new MetaPersonalLeague();
			league.Members = Players.Values.Select(Slot).ToList();
			c.Generic(league);
		}

		void PersonalCTQ(Call c)
		{
			List<MetaCartelLBSlot> ranked = Cartels.Values.Select(Slot).OrderByDescending(s => s.Trophies).ToList();
			MetaCartelLB lb = new MetaCartelLB();
			lb.Top50 = ranked.Take(50).ToArray();
			Cartel mine = CartelOf(c.Player);
			lb.OurPosition = mine == null ? -1 : ranked.FindIndex(s => s.CartelKey == mine.Data.InternalID);
			lb.AroundUs = ranked.Skip(Math.Max(0, lb.OurPosition - 5)).Take(11).ToArray();
			c.Generic(lb);
		}

		void CartelLQ(Call c)
		{
			MetaCartelLeague league = new MetaCartelLeague();
			league.Members = Cartels.Values.Select(Slot).ToList();
			c.Generic(league);
		}
	}
}
