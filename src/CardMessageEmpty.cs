/// <summary>
/// A request to the server with no values of its own.
/// </summary>
public class CardMessageEmpty : CardMessageRequest
{
}
