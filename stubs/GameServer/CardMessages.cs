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

		// MIDs: the weapon card, then its crafted parts (Data[1], comma separated)
		void UseCraft(Call c)
		{
			MetaCard weapon = FindCard(c.Player, c.Request.MID(0));
			List<string> data = (weapon.Data ?? new string[0]).ToList();
			while (data.Count < 2)
			{
				data.Add(string.Empty);
			}
			data[1] = string.Join(",", c.Request.MIDs.Skip(1));
			weapon.Data = data.ToArray();
			c.Data(CardMessageResponseID.ResponseCard, weapon);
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
