/*
 * Character and wardrobe screen (mode character).
 */
using System;
using UnityEngine;

public sealed class MenuMode_CharacterNew : MenuMode
{
	public static void SetupForCharacterSelect(bool characterSelect)
	{
		throw new NotImplementedException();
	}

	public static bool HasPurchasableClothes()
	{
		throw new NotImplementedException();
	}
}
