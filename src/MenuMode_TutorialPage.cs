/*
 * Tutorial page screen (mode tutorialPage).
 */
using System;
using UnityEngine;

public sealed class MenuMode_TutorialPage : MenuMode
{
	public static bool DoMarmitePrompt()
	{
		throw new NotImplementedException();
	}
}
