/// <summary>
/// Card rarity tiers with explicit values, from Unknown 0 to Legendary 5.
/// </summary>
public enum CardRarity
{
	Unknown 	= 0,
	Common 		= 1,
	Uncommon 	= 2,
	Rare 		= 3,
	Epic 		= 4,
	Legendary 	= 5,
}
