/// <summary>
/// One cartel's row of a leaderboard or league, as the server sends it.
/// </summary>
public class MetaCartelLBSlot
{
	public MetaID CartelKey;
	public MetaUTF8String CartelName;
	public int CartelIcon;
	public int IconLeagueCartel;
	public ServerTime HaloCartel;
	public int NumMembers;
	public int Trophies;
}
