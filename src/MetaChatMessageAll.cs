/// <summary>
/// The chat messages that changed since a chat's hash, as the server sends them.
/// </summary>
public class MetaChatMessageAll
{
	public string ChatHash;
	public System.Collections.Generic.List<MetaChatMessage> Messages = new System.Collections.Generic.List<MetaChatMessage>();
}
