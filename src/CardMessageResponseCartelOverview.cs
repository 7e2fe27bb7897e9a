/// <summary>
/// A server response carrying a list of cartels (search results, random cartels).
/// </summary>
public class CardMessageResponseCartelOverview
{
	public MetaCartel[] Cartels;
}
