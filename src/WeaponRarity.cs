/// <summary>
/// Weapon rarity tiers, from Common at 0 to Legendary at 4.
/// </summary>
public enum WeaponRarity
{
	Common,
	Uncommon,
	Rare,
	Epic,
	Legendary
}
