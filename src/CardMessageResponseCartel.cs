/// <summary>
/// A server response carrying one cartel's details.
/// </summary>
public class CardMessageResponseCartel
{
	public MetaCartel CartelData;
}
