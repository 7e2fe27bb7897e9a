/// <summary>
/// Another player's profile as the server shows it.
/// </summary>
public class MetaProfilePeek
{
	public MetaUTF8String Name;
	public MetaCartelRank Rank;
	public MetaID BodyID;
	public MetaCard[] Cards;
	public MetaID CartelUID;
	public MetaUTF8String CartelName;
	public int Icon;
	public int IconLeaguePersonal;
	public int IconLeagueCartel;
	public ServerTime HaloPersonal;
	public ServerTime HaloCartel;
	public string FaceBookID;
}
