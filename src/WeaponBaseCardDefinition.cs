/// <summary>
/// Card definition for a base weapon: its weapon type, the jigsaw pieces needed for each rarity
/// and the craft parts it starts with.
/// </summary>
public class WeaponBaseCardDefinition : CardDefinition
{
	public string type;
	public int[] partsPerRarity;
	public string[] initialCraftParts;
}

public class WeaponBaseCard : CardTypeBase
{
}
