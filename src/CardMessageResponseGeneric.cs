/// <summary>
/// A server response that carries plain values: strings and ints.
/// </summary>
public class CardMessageResponseGeneric
{
	public string[] Strs;
	public int[] Ints;
}
