/// <summary>
/// A post-box message, as the server sends it.
/// </summary>
public class MetaMessage
{
	public MetaID InternalID;
	public ServerTime OpenedDate;
}
