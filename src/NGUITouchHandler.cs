/*
 * Touch input of the NGUI layer; preventInput blocks it while menu scenes load.
 */
using System;

public static class NGUITouchHandler
{
	public static bool preventInput = false;
}
