/*
 * View of another cartel (mode cartelView), entered through ShowWithCartel.
 */
using System;
using UnityEngine;

public sealed class MenuMode_CartelView : MenuMode
{
	public static void ShowWithCartel(MetaID cartelID)
	{
		throw new NotImplementedException();
	}
}
