/*
 * Logic mode ids shared by the player controllers. lm_ui is the id under which UIPlayer registers
 * its UI mode (UIPlayer.cs registers and tests 1002).
 */
using System;

public class ModeLogic_Base
{
	public static class LogicMode
	{
		public const int lm_ui = 1002;
	}
}
