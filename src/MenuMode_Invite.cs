/*
 * Invite friends screen (mode invite). dismissInviteSpinnerOnTimeout asks the Twitter listener
 * to dismiss the wait dialog when its request times out.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Invite : MenuMode
{
	public static bool dismissInviteSpinnerOnTimeout = false;
}
