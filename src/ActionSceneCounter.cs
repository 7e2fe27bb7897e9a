using System;
using UnityEngine;

/// <summary>
/// An action scene that completes after a number of its elements have completed.
/// </summary>
public class ActionSceneCounter : ActionScene
{
	public int numCompletionsRequired = 0;

	private int numCompletions = 0;

	public bool Complete { get; private set; }

	public void OnChildElementComplete()
	{
		numCompletions++;
		if (numCompletions >= numCompletionsRequired)
		{
			Complete = true;
		}
	}
}
