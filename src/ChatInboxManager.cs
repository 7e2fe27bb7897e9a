using System;

/// <summary>
/// Polls the player's inbox (post box) and tells whether unread messages are waiting.
/// </summary>
public class ChatInboxManager : MonoSingletonAuto<ChatInboxManager>
{
	public static int UnreadMessageCount
	{
		get { throw new NotImplementedException(); }
	}

	public void DoUpdate()
	{
		throw new NotImplementedException();
	}

	public bool GetHasPending()
	{
		throw new NotImplementedException();
	}
}
