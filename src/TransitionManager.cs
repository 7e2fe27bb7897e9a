/*
 * Full-screen transitions between the menu and levels: transition out and hold the screen,
 * transition back in, and poll for the end.
 */
using System;

public static class TransitionManager
{
	public enum Type
	{
		fade,
	}

	public static void Init()
	{
		throw new NotImplementedException();
	}

	public static void StartTransitionIn(Type type)
	{
		throw new NotImplementedException();
	}

	public static void StartTransitionOutAndHold(Type type)
	{
		throw new NotImplementedException();
	}

	public static bool TransitionComplete()
	{
		throw new NotImplementedException();
	}

	public static void ForceStopTransition()
	{
		throw new NotImplementedException();
	}
}
