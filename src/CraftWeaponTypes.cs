/// <summary>
/// Enums for weapon part slots and weapon types; None is -1.
/// </summary>
public enum CraftWeaponPartTypes
{
	Body,
	Barrel,
	Feed,
	Accessory,
	Skin
}

public enum CraftWeaponTypes
{
	Rifle,
	Pistol,
	Shotgun,
	Automatic,
	None = -1
}
