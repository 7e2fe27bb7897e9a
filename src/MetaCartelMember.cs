/// <summary>
/// The player's own membership of a cartel, as the server sends it.
/// </summary>
public class MetaCartelMember
{
	public MetaCartelRank Rank;
}
