// Stand-in for the game's server: cartels (create, find, join, leave, members and ranks, invites,
// card requests) and the chat rooms (the global room and each cartel's).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		Cartel CartelOf(Player p)
		{
			Cartel cartel;
			return (p.Profile.CartelUID != null && Cartels.TryGetValue((string)p.Profile.CartelUID, out cartel)) ? cartel : null;
		}

		Cartel MyCartel(Call c)
		{
			Cartel cartel = CartelOf(c.Player);
			if (cartel == null)
			{
				throw new InvalidOperationException("not in a cartel");
			}
			return cartel;
		}

		Cartel FindCartel(string id)
		{
			Cartel cartel;
			if (!Cartels.TryGetValue(id, out cartel))
			{
				throw new InvalidOperationException("no cartel " + id);
			}
			return cartel;
		}

		void SendCartel(Call c, Cartel cartel)
		{
			if (cartel != null)
			{
				cartel.Data.NumMembers = cartel.Members.Count;
				cartel.Data.MaxVIPToken = cartel.Members.Max(m => Count(Players[m], VIPToken));
				cartel.Data.Trophies = cartel.Members.Sum(m => Count(Players[m], Trophies));
			}
			c.Line(CardMessageResponseID.ResponseCartel, "CartelData", cartel == null ? null : cartel.Data);
		}

		void AddMember(Call c, Cartel cartel, Player p, MetaCartelRank rank)
		{
			if (CartelOf(p) != null)
			{
				throw new InvalidOperationException("in a cartel already");
			}
			if (cartel.Members.Count >= Tweak.cartelMaxMembers && Tweak.cartelMaxMembers > 0)
			{
				throw new InvalidOperationException("the cartel is full");
			}
			cartel.Members.Add(p.ID);
			p.Rank = rank;
			p.Profile.CartelUID = cartel.Data.InternalID;
		}

		void RequireRank(Call c, MetaCartelRank lowest)
		{
			if (c.Player.Rank > lowest)
			{
				throw new InvalidOperationException("rank too low");
			}
		}

		// Strs: name, motto (sent form); Ints: icon, access, minimum level. Costs cartelCostToCreate cash.
		void CreateCartel(Call c)
		{
			if (CartelOf(c.Player) != null)
			{
				throw new InvalidOperationException("in a cartel already");
			}
			AddCommodity(c, Cash, -Tweak.cartelCostToCreate);
			Cartel cartel = new Cartel();
			cartel.Data.InternalID = NewID("K");
			cartel.Data.Name = (MetaUTF8String)c.Request.Str(0);
			cartel.Data.HaloCartel = Now();
			cartel.Chat.ID = NewID("R");
			SetDetails(cartel, c.Request.Str(1), c.Request.Ints);
			Cartels[(string)cartel.Data.InternalID] = cartel;
			AddMember(c, cartel, c.Player, MetaCartelRank.Leader);
			SendProfile(c);
			SendCartel(c, cartel);
		}

		// CreateCartel2 and ChangeCartelDetails2 carry the minimum trophies in place of the level
		void CreateCartel2(Call c)
		{
			CreateCartel(c);
			Cartel cartel = MyCartel(c);
			cartel.Data.MinLevel = 0;
			cartel.Data.MinTrophies = c.Request.Int(2);
			SendCartel(c, cartel);
		}

		void SetDetails(Cartel cartel, string motto, int[] ints)
		{
			cartel.Data.Motto = (MetaUTF8String)motto;
			cartel.Data.Icon = ints[0];
			cartel.Data.Access = (MetaCartel.Accessibility)ints[1];
			cartel.Data.MinLevel = ints[2];
		}

		// Strs: motto (sent form); Ints: icon, access, minimum level
		void ChangeCartelDetails(Call c)
		{
			RequireRank(c, MetaCartelRank.Elder);
			Cartel cartel = MyCartel(c);
			SetDetails(cartel, c.Request.Str(0), c.Request.Ints);
			SendCartel(c, cartel);
		}

		void ChangeCartelDetails2(Call c)
		{
			RequireRank(c, MetaCartelRank.Elder);
			Cartel cartel = MyCartel(c);
			SetDetails(cartel, c.Request.Str(0), c.Request.Ints);
			cartel.Data.MinLevel = 0;
			cartel.Data.MinTrophies = c.Request.Int(2);
			SendCartel(c, cartel);
		}

		void SendOverview(Call c, IEnumerable<Cartel> cartels, int count)
		{
			c.Line(CardMessageResponseID.ResponseCartelOverview, "Cartels", cartels.Take(count).Select(k => k.Data).ToList());
		}

		void RandomCartels(Call c)
		{
			Random random = new Random();
			SendOverview(c, Cartels.Values.OrderBy(k => random.Next()), c.Request.Int(0));
		}

		// Strs: part of the name (sent form); Ints: how many
		void CartelSearch2(Call c)
		{
			string part = ((MetaUTF8String)c.Request.Str(0)).text;
			SendOverview(c, Cartels.Values.Where(k => k.Data.Name.text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0), c.Request.Int(0));
		}

		void LeaveCartel(Call c)
		{
			Cartel cartel = MyCartel(c);
			cartel.Members.Remove(c.Player.ID);
			if (cartel.Members.Count == 0)
			{
				Cartels.Remove((string)cartel.Data.InternalID);
			}
			c.Player.Rank = MetaCartelRank.Unknown;
			c.Player.Profile.CartelUID = new MetaID(string.Empty);
			SendProfile(c);
			SendCartel(c, null);
		}

		void JoinCartel(Call c)
		{
			Cartel cartel = FindCartel(c.Request.MID(0));
			AddMember(c, cartel, c.Player, MetaCartelRank.Member);
			SendProfile(c);
			SendCartel(c, cartel);
		}

		// MIDs: cartel; Strs: the request's text. It goes to the cartel's chat for its leaders to answer.
		void CartelChatRequestJoin(Call c)
		{
			Cartel cartel = FindCartel(c.Request.MID(0));
			cartel.JoinRequests.Add(c.Player.ID);
			c.Player.Profile.ReqCartelMsg = AddChatLine(cartel.Chat, c.Player, c.Request.Strs).Message.InternalID;
			SendProfile(c);
		}

		void CartelDataQ(Call c)
		{
			SendCartel(c, FindCartel(c.Request.MID(0)));
		}

		void CartelMembers(Call c)
		{
			SendMembers(c, FindCartel(c.Request.MID(0)));
		}

		void SendMembers(Call c, Cartel cartel)
		{
			List<MetaCartelMember> members = new List<MetaCartelMember>();
			foreach (string id in cartel.Members)
			{
				MetaCartelMember member = new MetaCartelMember();
				member.Name = Players[id].Profile.Name;
				member.Rank = Players[id].Rank;
				members.Add(member);
			}
			c.Line(CardMessageResponseID.ResponseCartelMembers, "Members", members);
		}

		void CartelMemberQ(Call c)
		{
			MetaCartelMember member = new MetaCartelMember();
			member.Rank = c.Player.Rank;
			c.Generic(member);
		}

		void CartelMemberUpdate(Call c)
		{
			CartelMemberQ(c);
		}

		// MIDs: member's profile; Ints: new rank. A new leader makes the old one an elder.
		void ChangeCartelMemberRank(Call c)
		{
			RequireRank(c, MetaCartelRank.Elder);
			Cartel cartel = MyCartel(c);
			Player member = FindPlayer(c.Request.MID(0));
			if (member == null || !cartel.Members.Contains(member.ID))
			{
				throw new InvalidOperationException("not a member");
			}
			MetaCartelRank rank = (MetaCartelRank)c.Request.Int(0);
			if (rank == MetaCartelRank.Banished)
			{
				cartel.Members.Remove(member.ID);
				member.Rank = MetaCartelRank.Unknown;
				member.Profile.CartelUID = new MetaID(string.Empty);
			}
			else
			{
				if (rank == MetaCartelRank.Leader)
				{
					RequireRank(c, MetaCartelRank.Leader);
					c.Player.Rank = MetaCartelRank.Elder;
				}
				member.Rank = rank;
			}
			SendMembers(c, cartel);
		}

		// MIDs: profile to invite; the invitation is a post to that profile
		void CartelInviteMember(Call c)
		{
			MyCartel(c);
			Player other = FindPlayer(c.Request.MID(0));
			if (other == null)
			{
				throw new InvalidOperationException("no profile " + c.Request.MID(0));
			}
			MetaMessage post = new MetaMessage();
			post.InternalID = NewID("M");
			other.Posts.Add(post);
		}

		// MIDs: the profile that asked to join; Ints: 1 to accept
		void CartelActionRequest(Call c)
		{
			RequireRank(c, MetaCartelRank.Elder);
			Cartel cartel = MyCartel(c);
			Player other = FindPlayer(c.Request.MID(0));
			if (other == null || !cartel.JoinRequests.Remove(other.ID))
			{
				throw new InvalidOperationException("no request from " + c.Request.MID(0));
			}
			if (c.Request.Int(0) == 1)
			{
				AddMember(c, cartel, other, MetaCartelRank.Member);
			}
			other.Profile.ReqCartelMsg = null;
			SendCartel(c, cartel);
		}

		// Strs: the friendly ids asked for; the request is a line of the cartel's chat, its id the answer
		void CartelRequestCards(Call c)
		{
			ChatLine line = AddChatLine(MyCartel(c).Chat, c.Player, c.Request.Strs);
			c.Generic(new string[] { (string)line.Message.InternalID }, null);
		}

		// MIDs: the request's chat line; Ints: which of its cards. The giver's card goes to the asker.
		void CartelFillCardRequest(Call c)
		{
			ChatLine line = MyCartel(c).Chat.Lines.FirstOrDefault(l => (string)l.Message.InternalID == c.Request.MID(0));
			if (line == null || c.Request.Int(0) >= line.Texts.Length)
			{
				throw new InvalidOperationException("no request " + c.Request.MID(0));
			}
			int quantity;
			int externalID = RewardExternalID(line.Texts[c.Request.Int(0)], out quantity);
			Player asker = Players[line.From];
			if (IsCommodity(externalID))
			{
				AddCommodity(c, externalID, -quantity);
				Call askerCall = new Call(this, c.Request);
				askerCall.Player = asker;
				AddCommodity(askerCall, externalID, quantity);
			}
			else
			{
				MetaCard card = c.Player.Cards.FirstOrDefault(x => x.ExternalID == externalID);
				if (card == null)
				{
					throw new InvalidOperationException("no card " + externalID);
				}
				RemoveCard(c, card);
				asker.Cards.Add(card);
			}
		}

		// CHAT

		// texts in their sent form; the line keeps them as the player wrote them, the message carries
		// the sender's name and the text
		ChatLine AddChatLine(Chat chat, Player from, string[] texts)
		{
			ChatLine line = new ChatLine();
			line.Message = new MetaChatMessage();
			line.Message.InternalID = NewID("T");
			line.From = from.ID;
			line.Texts = texts.Select(t => ((MetaUTF8String)t).text).ToArray();
			line.Message.Name = from.Profile.Name;
			line.Message.Text = new MetaUTF8String(string.Join(" ", line.Texts));
			line.Time = Now();
			chat.Lines.Add(line);
			return line;
		}

		Chat Room(string id)
		{
			Chat chat;
			if (ChatRooms.TryGetValue(id, out chat))
			{
				return chat;
			}
			Cartel cartel = Cartels.Values.FirstOrDefault(k => k.Chat.ID == id);
			if (cartel == null)
			{
				throw new InvalidOperationException("no chat room " + id);
			}
			return cartel.Chat;
		}

		void SendChat(Call c, IEnumerable<ChatLine> lines)
		{
			c.Data(CardMessageResponseID.ResponseChatMessage, lines.Select(l => l.Message).ToList());
		}

		// the global room: one for everybody
		void ChatFindChatRoom(Call c)
		{
			if (ChatRooms.Count == 0)
			{
				Chat chat = new Chat();
				chat.ID = NewID("R");
				ChatRooms[chat.ID] = chat;
			}
			c.Generic(new string[] { ChatRooms.Keys.First() }, null);
		}

		void ChatPut(Call c)
		{
			AddChatLine(Room(c.Request.MID(0)), c.Player, c.Request.Strs);
		}

		void ChatPut2(Call c)
		{
			ChatPut(c);
		}

		// MIDs: room; Ints: how many of the last lines
		void ChatGetN(Call c)
		{
			List<ChatLine> lines = Room(c.Request.MID(0)).Lines;
			SendChat(c, lines.Skip(Math.Max(0, lines.Count - c.Request.Int(0))));
		}

		// MIDs: room; Strs: time (ServerTime send form)
		void ChatGetFrom(Call c)
		{
			DateTime from = new ServerTime(c.Request.Str(0)).Time();
			SendChat(c, Room(c.Request.MID(0)).Lines.Where(l => l.Time.Time() >= from));
		}

		// Strs: the client's chat hash; Ints: how many messages; MIDs: room
		void ChatGetAllQ(Call c)
		{
			c.Generic(ChatSince(Room(c.Request.MID(0)), c.Request.Str(0), c.Request.Int(0)));
		}

		// the hash is the number of lines: a client with another hash gets the last count lines
		MetaChatMessageAll ChatSince(Chat chat, string clientHash, int count)
		{
			MetaChatMessageAll all = new MetaChatMessageAll();
			all.ChatHash = chat.Lines.Count.ToString();
			if (all.ChatHash != clientHash)
			{
				all.Messages = chat.Lines.Skip(Math.Max(0, chat.Lines.Count - count)).Select(l => l.Message).ToList();
			}
			return all;
		}

		void CartelChatPut(Call c)
		{
			AddChatLine(MyCartel(c).Chat, c.Player, c.Request.Strs);
		}

		void CartelChatPut2(Call c)
		{
			CartelChatPut(c);
		}

		void CartelChatGet(Call c)
		{
			List<ChatLine> lines = MyCartel(c).Chat.Lines;
			SendChat(c, lines.Skip(Math.Max(0, lines.Count - c.Request.Int(0))));
		}

		void CartelChatGetAllQ(Call c)
		{
			c.Generic(ChatSince(MyCartel(c).Chat, c.Request.Str(0), c.Request.Int(0)));
		}

		void CartelChatGetFrom(Call c)
		{
			DateTime from = new ServerTime(c.Request.Str(0)).Time();
			SendChat(c, MyCartel(c).Chat.Lines.Where(l => l.Time.Time() >= from));
		}

		// MIDs: the lines wanted
		void CartelChatGetItems(Call c)
		{
			SendChat(c, MyCartel(c).Chat.Lines.Where(l => c.Request.MIDs.Contains((string)l.Message.InternalID)));
		}
	}
}
