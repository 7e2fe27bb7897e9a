using System;

/// <summary>
/// Polls the cartel chat every chatCartelMessagesRefreshInterval seconds while the player is in a
/// cartel, and tells whether the last poll brought new messages (the chat's hash changed).
/// </summary>
public class ChatCartelManager : MonoSingletonAuto<ChatCartelManager>
{
	DateTime lastCheck = DateTime.MinValue;
	bool hasPending;

	public void DoUpdate()
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		DateTime now = profileManager.GetServerTime();
		if (!profileManager.SafeToRequest() || !profileManager.GetProfile().CartelUID.Valid()
			|| (now - lastCheck).TotalSeconds < MetaConstsManager.metaConsts.chatCartelMessagesRefreshInterval)
		{
			return;
		}
		lastCheck = now;
		string hashBefore = profileManager.cartelChat.chatHash;
		profileManager.RequestCartelChatGetAll(MetaConstsManager.metaConsts.chatCartelMaxMessageCount, delegate(bool error)
		{
			if (!error)
			{
				// the first poll only learns the chat's state
				hasPending = hashBefore != null && profileManager.cartelChat.chatHash != hashBefore;
			}
		});
	}

	public bool GetHasPending()
	{
		return hasPending;
	}
}
