// Stand-in for the game's server: the state it keeps in memory (profiles, cards, plots, chests, post,
// cartels, chat rooms, PvP bases and battle logs), and what it reads from data/: the tweak file
// (NewHeistTweak.JSON, read as the client's MetaConsts) for costs, and every card file for the
// friendlyID -> externalID of the cards that rewards name. A card's count (commodities) is its Data[0].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;

namespace GameServer
{
	public class Player
	{
		public string ID;
		public string Secret;
		public string Session;
		public string AnalID;
		public int Nonce;
		public Profile Profile = new Profile();
		public List<MetaCard> Cards = new List<MetaCard>();
		public List<MetaPlot> Plots = new List<MetaPlot>();
		public List<MetaChest> Chests = new List<MetaChest>();
		public List<MetaMessage> Posts = new List<MetaMessage>();
		public MetaCartelRank Rank = MetaCartelRank.Unknown;
		public string[] ClientData = new string[0];
		public string[] AnalyticData = new string[0];
		public MetaPvPData Pvp = new MetaPvPData { ShieldTime = new ServerTime(DateTime.UtcNow) };
		public List<MetaPvPBattleLog> BattleLog = new List<MetaPvPBattleLog>();
		public List<MetaStageResults> Results = new List<MetaStageResults>();
		public Dictionary<string, MetaStage> Stages = new Dictionary<string, MetaStage>();
		public string PlayingStage;
		public int Damage;
		public int Shuffles;
		public List<MetaID> Hand = new List<MetaID>();
		public List<MetaPvPBase> Bases = new List<MetaPvPBase>();
		public int AttackingBase;
		public bool AttackStarted;
	}

	public class Cartel
	{
		public MetaCartel Data = new MetaCartel();
		public List<string> Members = new List<string>();
		public List<string> JoinRequests = new List<string>();
		public Chat Chat = new Chat();
	}

	public class Chat
	{
		public string ID;
		public List<ChatLine> Lines = new List<ChatLine>();
	}

	public class ChatLine
	{
		public MetaChatMessage Message;
		public string From;
		public string[] Texts;
		public ServerTime Time;
	}

	public partial class Server
	{
		public MetaConsts Tweak = new MetaConsts();
		public readonly Dictionary<string, int> FriendlyIDs = new Dictionary<string, int>();
		public readonly List<JsonData> Rows = new List<JsonData>();
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
		public readonly Dictionary<string, Cartel> Cartels = new Dictionary<string, Cartel>();
		public readonly Dictionary<string, Chat> ChatRooms = new Dictionary<string, Chat>();
		int nextID = 1;

		public const int Gold = 18000, Cash = 18001, XP = 18002, AttributeAny = 18003, AttributeHealth = 18006, AttributeRecovery = 18007, AttributeBusiness = 18008, Progression = 18009, Token = 18011, VIPToken = 18012, Trophies = 18013;

		void LoadData()
		{
			if (!Directory.Exists(DataFolder))
			{
				return;
			}
			string tweak = Path.Combine(DataFolder, "NewHeistTweak.JSON");
			if (File.Exists(tweak))
			{
				Tweak = JsonMapper.ToObject<List<MetaConsts>>(File.ReadAllText(tweak))[0];
			}
			foreach (string file in Directory.GetFiles(DataFolder, "*.JSON"))
			{
				JsonData rows;
				try
				{
					rows = JsonMapper.ToObject(File.ReadAllText(file));
				}
				catch (Exception)
				{
					continue;
				}
				if (!rows.IsArray)
				{
					continue;
				}
				foreach (JsonData row in rows)
				{
					if (row.IsObject)
					{
						Rows.Add(row);
					}
					if (row.IsObject && row.ContainsKey("friendlyID") && row.ContainsKey("externalID") && row["friendlyID"] != null && row["externalID"].IsInt)
					{
						FriendlyIDs[(string)row["friendlyID"]] = (int)row["externalID"];
					}
				}
			}
		}

		/// <summary>
		/// An int field of the data row named friendlyID (or of the card's row), 0 when no row has it.
		/// </summary>
		public int RowInt(int externalID, string field)
		{
			string friendly = FriendlyIDs.Where(f => f.Value == externalID).Select(f => f.Key).FirstOrDefault();
			foreach (JsonData row in Rows)
			{
				if (row.ContainsKey(field) && row[field] != null && row[field].IsInt && row.ContainsKey("friendlyID") && row["friendlyID"] != null && (string)row["friendlyID"] == friendly)
				{
					return (int)row[field];
				}
			}
			return 0;
		}

		/// <summary>
		/// The data row whose field has the text value, null when none has.
		/// </summary>
		public JsonData RowOf(string field, string value)
		{
			foreach (JsonData row in Rows)
			{
				if (row.ContainsKey(field) && row[field] != null && row[field].IsString && (string)row[field] == value)
				{
					return row;
				}
			}
			return null;
		}

		public string NewID(string kind)
		{
			return kind + (nextID++).ToString(CultureInfo.InvariantCulture);
		}

		public static ServerTime Now()
		{
			return new ServerTime(DateTime.UtcNow);
		}

		Player FindPlayer(string sessionOrID)
		{
			if (string.IsNullOrEmpty(sessionOrID))
			{
				return null;
			}
			foreach (Player p in Players.Values)
			{
				if (p.Session == sessionOrID || p.ID == sessionOrID || p.AnalID == sessionOrID)
				{
					return p;
				}
			}
			return null;
		}

		public static bool IsCommodity(int externalID)
		{
			return (externalID >= 18000 && externalID <= 18013) || (externalID >= 4000 && externalID <= 4003);
		}

		public static int Count(Player p, int externalID)
		{
			MetaCard card = p.Cards.FirstOrDefault(c => c.ExternalID == externalID);
			return (card == null || card.Data == null || card.Data.Length == 0) ? 0 : int.Parse(card.Data[0], CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Adds (or with a negative amount takes) a commodity; refuses to go below zero. Sends the changed card.
		/// </summary>
		public void AddCommodity(Call call, int externalID, int amount)
		{
			int value = Count(call.Player, externalID) + amount;
			if (value < 0)
			{
				throw new InvalidOperationException("not enough of " + externalID);
			}
			MetaCard card = call.Player.Cards.FirstOrDefault(c => c.ExternalID == externalID);
			if (card == null)
			{
				card = new MetaCard();
				card.ExternalID = externalID;
				card.InternalID = NewID("C");
				call.Player.Cards.Add(card);
			}
			card.Data = new string[] { value.ToString(CultureInfo.InvariantCulture) };
			call.Data(CardMessageResponseID.ResponseCard, card);
		}

		public MetaCard GiveCard(Call call, int externalID, string[] data)
		{
			MetaCard card = new MetaCard();
			card.ExternalID = externalID;
			card.InternalID = NewID("C");
			card.Data = data ?? new string[0];
			call.Player.Cards.Add(card);
			call.Data(CardMessageResponseID.ResponseCard, card);
			return card;
		}

		/// <summary>
		/// Gives a weapon base card with the craft part cards of its initialCraftParts on it (its Data holds
		/// their ids, one per part type) and makes it the weapon in use.
		/// </summary>
		public void GiveWeapon(Call call, string friendlyID)
		{
			List<string> parts = new List<string>();
			foreach (JsonData part in RowOf("friendlyID", friendlyID)["initialCraftParts"])
			{
				parts.Add((string)GiveCard(call, FriendlyIDs[(string)part], null).InternalID);
			}
			call.Player.Profile.WeaponInternalID = GiveCard(call, FriendlyIDs[friendlyID], parts.ToArray()).InternalID;
		}

		public void RemoveCard(Call call, MetaCard card)
		{
			call.Player.Cards.Remove(card);
			CardMessageInternalID removed = new CardMessageInternalID();
			removed.InternalID = (string)card.InternalID;
			call.Data(CardMessageResponseID.ResponseRemoveCard, removed);
		}

		public MetaCard FindCard(Player p, string internalID)
		{
			MetaCard card = p.Cards.FirstOrDefault(c => (string)c.InternalID == internalID);
			if (card == null)
			{
				throw new InvalidOperationException("no card " + internalID);
			}
			return card;
		}

		/// <summary>
		/// A reward or cost as the data files write it, "friendlyID:quantity" (quantity 1 when left out),
		/// or "externalID:quantity".
		/// </summary>
		public int RewardExternalID(string reward, out int quantity)
		{
			string[] bits = reward.Split(':');
			quantity = bits.Length > 1 ? int.Parse(bits[1], CultureInfo.InvariantCulture) : 1;
			int externalID;
			if (int.TryParse(bits[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out externalID))
			{
				return externalID;
			}
			if (!FriendlyIDs.TryGetValue(bits[0], out externalID))
			{
				throw new InvalidOperationException("no card " + bits[0] + " in data/");
			}
			return externalID;
		}

		public void Grant(Call call, string reward)
		{
			int quantity;
			int externalID = RewardExternalID(reward, out quantity);
			if (IsCommodity(externalID))
			{
				AddCommodity(call, externalID, quantity);
			}
			else
			{
				for (int i = 0; i < quantity; ++i)
				{
					GiveCard(call, externalID, null);
				}
			}
		}

		/// <summary>
		/// Takes a cost ("friendlyID:quantity" of a commodity) after checking that all of it can be paid.
		/// </summary>
		public void Pay(Call call, IEnumerable<string> costs)
		{
			List<KeyValuePair<int, int>> take = new List<KeyValuePair<int, int>>();
			foreach (string cost in costs)
			{
				int quantity;
				int externalID = RewardExternalID(cost, out quantity);
				if (Count(call.Player, externalID) < quantity)
				{
					throw new InvalidOperationException("cannot pay " + cost);
				}
				take.Add(new KeyValuePair<int, int>(externalID, quantity));
			}
			foreach (KeyValuePair<int, int> t in take)
			{
				AddCommodity(call, t.Key, -t.Value);
			}
		}

		public void SendProfile(Call call)
		{
			call.Data(CardMessageResponseID.ResponseProfile, call.Player.Profile);
		}
	}
}
