using System;

/// <summary>
/// Polls the player's inbox (post box) every chatNewPostCheckInterval seconds and tells whether
/// unread messages are waiting.
/// </summary>
public class ChatInboxManager : MonoSingletonAuto<ChatInboxManager>
{
	DateTime lastCheck = DateTime.MinValue;

	/// <summary>
	/// The post-box messages not yet opened.
	/// </summary>
	public static int UnreadMessageCount
	{
		get { return MonoSingletonAuto<ProfileManager>.Instance.GetMessages().FindAll(x => x.OpenedDate == null || x.OpenedDate.Time() == DateTime.MinValue).Count; }
	}

	public void DoUpdate()
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		DateTime now = profileManager.GetServerTime();
		if (!profileManager.SafeToRequest() || (now - lastCheck).TotalSeconds < MetaConstsManager.metaConsts.chatNewPostCheckInterval)
		{
			return;
		}
		lastCheck = now;
		profileManager.RequestPostBox(delegate(bool error) {});
	}

	public bool GetHasPending()
	{
		return UnreadMessageCount > 0;
	}
}
