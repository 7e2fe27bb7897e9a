/*
 * Views of the NGUI layer that are built after the menu scenes of a group load, then attached to
 * their parents once the modes are registered.
 */
using System;
using System.Collections;

public static class NGUIView
{
	public static IEnumerator InstantiateViews()
	{
		throw new NotImplementedException();
	}

	public static void AttachParentViews()
	{
		throw new NotImplementedException();
	}
}
