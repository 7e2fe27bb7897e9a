/// <summary>
/// The base of every card definition (one row of a card data file): the card's number
/// (externalID), its name (friendlyID) and its rarity, as the name of a CardRarity value.
/// </summary>
public class CardDefinition
{
	public int externalID;
	public string friendlyID;
	public string rarity;
}
