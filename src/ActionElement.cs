using System;
using UnityEngine;

/// <summary>
/// A scripted element of an action scene (an enemy spawn and the like) that reports when it is
/// done.
/// </summary>
public class ActionElement : MonoBehaviour
{
	/// <summary>The element on this object is done: its scene counts it.</summary>
	public static void OnElementComplete(GameObject element)
	{
		ActionSceneCounter counter = ParentCounter(element);
		if (counter != null)
		{
			counter.OnChildElementComplete();
		}
	}

	/// <summary>The boss of this element's scene is dead: the scene is complete at once.</summary>
	public static void OnBossElementComplete(GameObject element)
	{
		ActionSceneCounter counter = ParentCounter(element);
		if (counter != null)
		{
			while (!counter.Complete)
			{
				counter.OnChildElementComplete();
			}
		}
	}

	public ActionScene FindParentScene()
	{
		Transform node = transform;
		while (node != null)
		{
			ActionScene scene = node.GetComponent<ActionScene>();
			if (scene != null)
			{
				return scene;
			}
			node = node.parent;
		}
		return null;
	}

	private static ActionSceneCounter ParentCounter(GameObject element)
	{
		ActionElement actionElement = (element == null) ? null : element.GetComponent<ActionElement>();
		if (actionElement == null)
		{
			return null;
		}
		return actionElement.FindParentScene() as ActionSceneCounter;
	}
}
