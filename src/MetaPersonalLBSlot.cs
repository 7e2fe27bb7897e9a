/// <summary>
/// One player's row of a leaderboard or league, as the server sends it.
/// </summary>
public class MetaPersonalLBSlot
{
	public MetaID ProfileID;
	public MetaUTF8String Name;
	public MetaUTF8String CartelName;
	public int CartelIcon;
	public int XP;
	public int Trophies;
	public string FaceBookID;
	public int VIPTokens;
	public int HeadExternalID;
	public ServerTime HaloPersonal;
	public int IconLeaguePersonal;
}
