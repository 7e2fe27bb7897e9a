/// <summary>
/// The first response of each reply from the server, with the message nonce to check.
/// </summary>
public class CardMessageResponseOpen
{
	public int nonce;
}
