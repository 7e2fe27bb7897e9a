/// <summary>
/// One chat message, as the server sends it: the sender's name and the text sent.
/// </summary>
public class MetaChatMessage
{
	public MetaID InternalID;
	public MetaUTF8String Name;
	public MetaUTF8String Text;
}
