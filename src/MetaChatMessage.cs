/// <summary>
/// One chat message, as the server sends it.
/// </summary>
public class MetaChatMessage
{
	public MetaID InternalID;
}
