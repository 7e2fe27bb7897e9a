/// <summary>
/// A server response naming one object by its id (a removed card).
/// </summary>
public class CardMessageInternalID
{
	public string InternalID;
}
