/// <summary>
/// A cartel's details, as the server sends them (overviews, search results, the player's cartel).
/// </summary>
public class MetaCartel
{
	/// <summary>
	/// Who may join; sent to the server as its number.
	/// </summary>
	public enum Accessibility
	{
	}

	public MetaID InternalID;
	public MetaUTF8String Name;
	public MetaUTF8String Motto;
	public int Icon;
	public int IconLeagueCartel;
	public ServerTime HaloCartel;
	public Accessibility Access;
	public int MinLevel;
	public int MinTrophies;
	public int NumMembers;
	public int MaxVIPToken;
	public int Trophies;
}
