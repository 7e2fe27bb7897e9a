/// <summary>
/// Card definition for a jigsaw piece of a base weapon, with the weapon type it belongs to.
/// </summary>
public class WeaponBasePartCardDefinition : CardDefinition
{
	public string type;
}

public class WeaponBasePartCard : CardTypeBase
{
}
