/*
 * Enum of contexts a crafted character appears in, explicitly numbered.
 */
using UnityEngine;

public enum CraftCharacterContext
{
	Player = 0,
	Opponent = 1,
	Profile = 2,
    ProfileExternal = 3,
}
