// Stand-in for the game's server: one message being answered, and the response lines it gathers.
// A line is {"CID": <CardMessageResponseID>, ...}: ResponseGeneric lines (Strs, Ints or DataObject)
// answer the caller; the other kinds update the client's profile (ProfileManager.HandleMessages).
using System;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
	public class Call
	{
		public readonly Server Server;
		public readonly Request Request;
		public Player Player;
		readonly List<string> lines = new List<string>();

		public Call(Server server, Request request)
		{
			Server = server;
			Request = request;
		}

		/// <summary>
		/// A line of its kind with the given key and value pairs.
		/// </summary>
		public void Line(CardMessageResponseID cid, params object[] pairs)
		{
			StringBuilder sb = new StringBuilder("{\"CID\":").Append((int)cid);
			for (int i = 0; i < pairs.Length; i += 2)
			{
				sb.Append(',').Append(Json.Quote((string)pairs[i])).Append(':').Append(Json.Write(pairs[i + 1]));
			}
			lines.Add(sb.Append('}').ToString());
		}

		/// <summary>
		/// A line whose DataObject is the record as a JSON string.
		/// </summary>
		public void Data(CardMessageResponseID cid, object record)
		{
			Line(cid, "DataObject", Json.Write(record));
		}

		/// <summary>
		/// The caller's own answer: plain strings and ints.
		/// </summary>
		public void Generic(string[] strs, int[] ints)
		{
			Line(CardMessageResponseID.ResponseGeneric, "Strs", strs ?? new string[0], "Ints", ints ?? new int[0]);
		}

		/// <summary>
		/// The caller's own answer: a record in DataObject.
		/// </summary>
		public void Generic(object record)
		{
			Data(CardMessageResponseID.ResponseGeneric, record);
		}

		public void Error(ServerDataManager.ServerErrorType type, string text)
		{
			Line(CardMessageResponseID.ResponseError, "Strs", new string[] { text }, "Ints", new int[] { (int)type });
		}

		/// <summary>
		/// The message is refused (not affordable, not found ...): an error line that sets no error type.
		/// </summary>
		public void Reject(string text)
		{
			Error(ServerDataManager.ServerErrorType.None, text);
		}

		public string ToJson()
		{
			return "[" + string.Join(",", lines) + "]";
		}
	}
}
