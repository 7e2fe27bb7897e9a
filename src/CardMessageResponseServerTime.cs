/// <summary>
/// A server response carrying the server's clock, in ServerTime's text form.
/// </summary>
public class CardMessageResponseServerTime
{
	public string Time;
}
