/*
 * Chat screen (mode chat), entered through Show.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Chat : MenuMode
{
	public static void Show()
	{
		throw new NotImplementedException();
	}
}
