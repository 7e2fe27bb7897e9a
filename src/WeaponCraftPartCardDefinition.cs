/// <summary>
/// Card definition for a craft part of a weapon: the weapon type and part slot (names of
/// CraftWeaponTypes and CraftWeaponPartTypes values), its damage string and its prefab.
/// </summary>
public class WeaponCraftPartCardDefinition : CardDefinition
{
	public string type;
	public string partType;
	public string damageString;
	public string prefabPath;
}

public class WeaponCraftPartCard : CardTypeBase
{
}
