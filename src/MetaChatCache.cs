using System;
using System.Collections.Generic;

/// <summary>
/// The local copy of one chat (global or cartel): chatHash names the state the server last sent,
/// and DeltaChatMessages applies the changes the server sends since that state.
/// </summary>
public class MetaChatCache
{
	public string chatHash;

	private bool cartel;
	private readonly List<MetaChatMessage> messages = new List<MetaChatMessage>();

	public MetaChatCache(bool cartel)
	{
		this.cartel = cartel;
	}

	/// <summary>
	/// Each changed message replaces the copy with its InternalID, or joins the chat; the hash
	/// becomes the one of the state sent.
	/// </summary>
	public void DeltaChatMessages(MetaChatMessageAll delta)
	{
		foreach (MetaChatMessage message in delta.Messages)
		{
			messages.RemoveAll(x => x.InternalID == message.InternalID);
			messages.Add(message);
		}
		chatHash = delta.ChatHash;
	}
}
