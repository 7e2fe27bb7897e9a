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
		// The menu scenes of this version hold no NGUI view to build.
		yield break;
	}

	public static void AttachParentViews()
	{
		// No NGUI view was built, so none has a parent to attach to.
	}
}
