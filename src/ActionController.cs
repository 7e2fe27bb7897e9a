using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Builds and releases the action content of a level.
/// </summary>
public class ActionController : MonoSingleton<ActionController>
{
	public IEnumerator CreateLevel()
	{
		throw new NotImplementedException();
	}

	public IEnumerator ReleaseLevel()
	{
		throw new NotImplementedException();
	}
}
