using System;
using UnityEngine;

/// <summary>
/// An action scene that completes after a number of its elements have completed.
/// </summary>
public class ActionSceneCounter : ActionScene
{
	public int numCompletionsRequired = 0;

	public bool Complete { get; private set; }

	public void OnChildElementComplete()
	{
		throw new NotImplementedException();
	}
}
