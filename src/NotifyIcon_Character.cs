/*
 * Whether the wardrobe button shows its "new content" badge.
 */
using System;

public static class NotifyIcon_Character
{
	public static bool GetHasNewContent()
	{
		return MenuMode_CharacterNew.HasPurchasableClothes();
	}
}
