/// <summary>
/// An enemy base on the player's map, as the server sends it.
/// </summary>
public class MetaPvPBase
{
	public int InternalID;
	public MetaPvPBaseState State;
	public MetaID ProfileID;
	public MetaUTF8String Name;
	public int XP;
	public int Trophies;
	public string[] Rewards;
	public string[] Penalties;
	public ServerTime TimeStamp;
}
