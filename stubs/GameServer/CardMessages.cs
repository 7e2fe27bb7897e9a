// Stand-in for the game's server: card messages (the cards, weapon, body and crafted parts in use,
// the ability shuffle).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		void GetCards(Call c)
		{
			c.Data(CardMessageResponseID.ResponseCards, c.Player.Cards);
		}

		void UseWeapon(Call c)
		{
			c.Player.Profile.WeaponInternalID = FindCard(c.Player, c.Request.MID(0)).InternalID;
			SendProfile(c);
		}

		void UseBody(Call c)
		{
			c.Player.Profile.BodyInternalID = FindCard(c.Player, c.Request.MID(0)).InternalID;
			SendProfile(c);
		}

		// MIDs: the body card, then its parts (Data holds the part ids, one each)
		void UseBodyPart(Call c)
		{
			MetaCard body = FindCard(c.Player, c.Request.MID(0));
			body.Data = c.Request.MIDs.Skip(1).ToArray();
			c.Data(CardMessageResponseID.ResponseCard, body);
		}

		// MIDs: the weapon card, then crafted parts to put on it; Data holds the weapon's part ids, one per part type
		void UseCraft(Call c)
		{
			MetaCard weapon = FindCard(c.Player, c.Request.MID(0));
			List<string> parts = (weapon.Data ?? new string[0]).ToList();
			foreach (string part in c.Request.MIDs.Skip(1))
			{
				string type = PartType(c.Player, part);
				parts.RemoveAll(p => PartType(c.Player, p) == type);
				parts.Add(part);
			}
			weapon.Data = parts.ToArray();
			c.Data(CardMessageResponseID.ResponseCard, weapon);
		}

		// The partType of a craft part card's data row.
		string PartType(Player p, string internalID)
		{
			int externalID = FindCard(p, internalID).ExternalID;
			return (string)RowOf("friendlyID", FriendlyIDs.First(f => f.Value == externalID).Key)["partType"];
		}

		// MIDs: the ability cards to change. The n-th shuffle of a stage costs n times costToShuffleAbilities
		// gold; the answer is the stage's hand with each changed card replaced by another of the player's ability
		// cards (external ids 10000-11999) drawn at random, while there are others.
		void AbilityRandomShuffle(Call c)
		{
			int cost = (c.Player.Shuffles + 1) * Tweak.costToShuffleAbilities;
			if (Count(c.Player, Gold) < cost)
			{
				throw new InvalidOperationException("not enough gold");
			}
			c.Player.Shuffles++;
			AddCommodity(c, Gold, -cost);
			Random random = new Random();
			Queue<MetaID> others = new Queue<MetaID>(c.Player.Cards.Where(x => x.ExternalID >= 10000 && x.ExternalID <= 11999 && !c.Player.Hand.Contains(x.InternalID))
				.OrderBy(x => random.Next()).Select(x => x.InternalID));
			for (int i = 0; i < c.Player.Hand.Count; i++)
			{
				if (c.Request.MIDs.Contains((string)c.Player.Hand[i]) && others.Count > 0)
				{
					c.Player.Hand[i] = others.Dequeue();
				}
			}
			c.Data(CardMessageResponseID.ResponseRandomAbilities, c.Player.Hand);
		}
	}
}
