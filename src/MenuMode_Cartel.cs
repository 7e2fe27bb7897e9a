/*
 * The player's own cartel screen (mode cartel), entered through ShowWithCartel.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Cartel : MenuMode
{
	public static void ShowWithCartel(MetaID cartelID)
	{
		throw new NotImplementedException();
	}
}
