/// <summary>
/// A server response carrying the members of a cartel.
/// </summary>
public class CardMessageResponseCartelMembers
{
	public MetaCartelMember[] Members;
}
