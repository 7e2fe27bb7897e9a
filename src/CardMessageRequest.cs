/// <summary>
/// The part every request to the server carries: who sends it (ProfileManager.FillCardMessageRequest
/// fills it in) and the session's random tag.
/// </summary>
public class CardMessageRequest
{
	public string sessionID;
	public string sessionRandom;
}
