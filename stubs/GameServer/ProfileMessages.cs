// Stand-in for the game's server: connection, login (with the experiments of data/) and profile messages,
// client and analytic data, XP attributes and the debug messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		void Connect(Call c)
		{
			MetaConnectData data = new MetaConnectData();
			data.ScheduleDown = Now().Time() < MaintenanceUp;
			data.DownDateTime = new ServerTime(MaintenanceDown);
			data.UpDateTime = new ServerTime(MaintenanceUp);
			c.Generic(data);
			Time(c);
		}

		void Time(Call c)
		{
			c.Line(CardMessageResponseID.ResponseTime, "Time", Now().SendString());
		}

		// Strs: client version, name (sent form), device, country, game centre id [, provider]
		void CreateProfile(Call c)
		{
			Player p = new Player();
			p.ID = NewID("P");
			p.Secret = Guid.NewGuid().ToString("N");
			p.AnalID = NewID("A");
			p.Session = Guid.NewGuid().ToString("N");
			p.Nonce = 1;
			p.Profile.Name = (MetaUTF8String)c.Request.Str(1);
			p.Profile.FirstLogin = Now();
			p.Profile.InviteID = NewID("I");
			p.Profile.CartelUID = new MetaID(string.Empty);		// in no cartel: an empty id, as the client checks it with Valid()
			p.Profile.Health = Tweak.playerBaseHealth;
			p.Profile.LastHealthUpdate = Now();
			p.Profile.ConsumedOffers = new string[0];
			p.Profile.HaloPersonal = Now();
			p.Profile.RainLastTime = Now();
			p.Profile.InitialRewardTime = Now();
			p.Profile.ConstantRewardTime = Now();
			p.Pvp.ShieldTime = Now();
			Players[p.ID] = p;
			c.Player = p;
			foreach (string card in Tweak.characterStartingCards ?? new string[0])
			{
				if (FriendlyIDs.ContainsKey(card) && RowOf("friendlyID", card).ContainsKey("initialCraftParts"))
				{
					GiveWeapon(c, card);				// a weapon base card: the new player's weapon
				}
				else if (FriendlyIDs.ContainsKey(card))			// as the client reads the list, unknown ids are skipped
				{
					Grant(c, card);
				}
			}
			c.Generic(new string[] { p.ID, p.Session, p.Secret, p.AnalID }, new int[] { p.Nonce });
			SendExperiments(c);
		}

		// sessionID: the stored profile id; MIDs[0]: its secret
		void LogIn(Call c)
		{
			Player p;
			if (!Players.TryGetValue(c.Request.sessionID, out p) || p.Secret != c.Request.MID(0))
			{
				c.Error(ServerDataManager.ServerErrorType.ProfileError4, "no profile " + c.Request.sessionID);
				return;
			}
			p.Session = Guid.NewGuid().ToString("N");
			p.Nonce = 1;
			c.Generic(new string[] { p.Session, p.AnalID }, new int[] { p.Nonce });
			SendExperiments(c);
		}

		// at log-in: the experiments of data/Experiments.JSON, the client's MetaExperiment list
		public void SendExperiments(Call c)
		{
			c.Line(CardMessageResponseID.ResponseExperiment, "DataObject", System.IO.File.ReadAllText(System.IO.Path.Combine(DataFolder, "Experiments.JSON")));
		}

		// no social account is ever linked: the profile is an unlinked one
		void QueryGameCentre(Call c)
		{
			c.Generic(null, new int[] { (int)ProfileManager.ProfilePermutationEnum.NoAuthAccountProfNotLinked });
		}

		void Profile(Call c)
		{
			SendProfile(c);
			c.Data(CardMessageResponseID.ResponseCards, c.Player.Cards);
			c.Data(CardMessageResponseID.ResponsePlots, c.Player.Plots);
			foreach (MetaChest chest in c.Player.Chests)
			{
				c.Data(CardMessageResponseID.ResponseChest, chest);
			}
			c.Data(CardMessageResponseID.ResponseMessages, c.Player.Posts);
		}

		void ProfileRename(Call c)
		{
			c.Player.Profile.Name = (MetaUTF8String)c.Request.Str(0);
			SendProfile(c);
		}

		void RegisterFB(Call c)
		{
			c.Player.Profile.FaceBookID = c.Request.Str(0);
			SendProfile(c);
		}

		void ProfilePeek(Call c)
		{
			Player other = FindPlayer(c.Request.MID(0));
			if (other == null)
			{
				throw new InvalidOperationException("no profile " + c.Request.MID(0));
			}
			MetaProfilePeek peek = new MetaProfilePeek();
			peek.Name = other.Profile.Name;
			peek.Rank = other.Rank;
			peek.BodyID = other.Profile.BodyInternalID;
			peek.Cards = other.Cards.ToArray();
			peek.CartelUID = other.Profile.CartelUID;
			Cartel cartel = CartelOf(other);
			if (cartel != null)
			{
				peek.CartelName = cartel.Data.Name;
				peek.Icon = cartel.Data.Icon;
				peek.IconLeagueCartel = cartel.Data.IconLeagueCartel;
				peek.HaloCartel = cartel.Data.HaloCartel;
			}
			peek.IconLeaguePersonal = other.Profile.IconLeaguePersonal;
			peek.HaloPersonal = other.Profile.HaloPersonal;
			peek.FaceBookID = other.Profile.FaceBookID;
			c.Generic(peek);
		}

		void GetClientData2Q(Call c)
		{
			c.Generic(c.Player.ClientData, null);
		}

		void SetClientData2Q(Call c)
		{
			c.Player.ClientData = c.Request.Strs;
		}

		void GetAnalyticDataQ(Call c)
		{
			c.Generic(c.Player.AnalyticData, null);
		}

		void SetAnalyticDataQ(Call c)
		{
			c.Player.AnalyticData = c.Request.Strs;
		}

		// another player's invite id, used once
		void RedeemInvite(Call c)
		{
			Player inviter = Players.Values.FirstOrDefault(p => p.Profile.InviteID == c.Request.Str(0) && p != c.Player);
			if (inviter == null || c.Player.Profile.InviteUsed)
			{
				throw new InvalidOperationException("invite not valid");
			}
			c.Player.Profile.InviteUsed = true;
			SendProfile(c);
		}

		// the XP table is the client's: the server records that the reward was checked at this XP
		void CheckXPReward(Call c)
		{
			c.Player.Profile.LastXPReward = Count(c.Player, XP);
			SendProfile(c);
		}

		// Ints: amount, attribute's external id; paid with unspent attribute points
		void SpendAttribute(Call c)
		{
			int amount = c.Request.Int(0);
			if (Count(c.Player, AttributeAny) < amount || amount <= 0)
			{
				throw new InvalidOperationException("not enough attribute points");
			}
			AddCommodity(c, AttributeAny, -amount);
			AddCommodity(c, c.Request.Int(1), amount);
		}

		void DebugAddReward(Call c)
		{
			foreach (string reward in c.Request.Strs)
			{
				Grant(c, reward);
			}
		}

		void DebugSpendCommodity(Call c)
		{
			AddCommodity(c, c.Request.Int(1), -c.Request.Int(0));
		}

		void DebugRemoveCard(Call c)
		{
			RemoveCard(c, FindCard(c.Player, c.Request.MID(0)));
		}

		void DebugRemoveAllCards(Call c)
		{
			foreach (MetaCard card in c.Player.Cards.ToList())
			{
				RemoveCard(c, card);
			}
		}

		// Strs: title, body, url or friendly id, extras; the post keeps its id and opened date
		void DebugAddPost(Call c)
		{
			MetaMessage post = new MetaMessage();
			post.InternalID = NewID("M");
			c.Player.Posts.Add(post);
			c.Data(CardMessageResponseID.ResponseMessages, new MetaMessage[] { post });
		}

		void DebugNukeItFromOrbit(Call c)
		{
			c.Player.Plots.Clear();
			c.Data(CardMessageResponseID.ResponsePlots, c.Player.Plots);
		}

		void DebugRemoveAllMissionStats(Call c)
		{
			c.Player.Stages.Clear();
		}

		void DebugAddBase(Call c)
		{
			c.Player.Bases.Add(NewBase(c.Player, Players.Values.FirstOrDefault(p => p != c.Player) ?? c.Player));
			c.Data(CardMessageResponseID.ResponseBases, c.Player.Bases);
		}

		void DebugResetGameCentre(Call c)
		{
		}

		void DebugTestFunction(Call c)
		{
		}

		void DebugTestAbilityRandomInitial(Call c)
		{
		}

		void DebugMissionCheat(Call c)
		{
		}

		void DebugPutAllLBAndLeague(Call c)
		{
		}
	}
}
