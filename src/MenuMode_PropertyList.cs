/*
 * Property list screen (mode propertyList) of one map state, entered through Show.
 */
using System;
using UnityEngine;

public sealed class MenuMode_PropertyList : MenuMode
{
	public static void Show(int stateIndex)
	{
		throw new NotImplementedException();
	}
}
