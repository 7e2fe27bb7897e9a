using System;

/// <summary>
/// Polls the cartel chat and tells whether new messages are waiting.
/// </summary>
public class ChatCartelManager : MonoSingletonAuto<ChatCartelManager>
{
	public void DoUpdate()
	{
		throw new NotImplementedException();
	}

	public bool GetHasPending()
	{
		throw new NotImplementedException();
	}
}
