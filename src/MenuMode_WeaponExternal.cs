/*
 * View of another player's weapon (mode weaponExternal). Registered by MenuController; its content is not written.
 */
using System;
using UnityEngine;

public sealed class MenuMode_WeaponExternal : MenuMode
{
}
