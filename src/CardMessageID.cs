/// <summary>
/// A server response naming one object by its number (a removed chest).
/// </summary>
public class CardMessageID
{
	public int ID;
}
