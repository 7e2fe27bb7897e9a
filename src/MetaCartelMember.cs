/// <summary>
/// A member of a cartel (the player's own membership, or a row of the members list), as the
/// server sends it.
/// </summary>
public class MetaCartelMember
{
	public MetaUTF8String Name;
	public MetaCartelRank Rank;
}
