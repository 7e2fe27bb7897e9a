using System;
using UnityEngine;

/// <summary>
/// A scripted element of an action scene (an enemy spawn and the like) that reports when it is
/// done.
/// </summary>
public class ActionElement : MonoBehaviour
{
	public static void OnElementComplete(GameObject element)
	{
		throw new NotImplementedException();
	}

	public static void OnBossElementComplete(GameObject element)
	{
		throw new NotImplementedException();
	}

	public ActionScene FindParentScene()
	{
		throw new NotImplementedException();
	}
}
