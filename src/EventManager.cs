/*
 * The game's event bus: listeners are added and removed per event name, and a broadcast calls
 * every listener of that name with a sender and arguments. PostEvent hands audio events on to
 * Fabric's EventManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZALVATIA;

/// <summary>
/// The event bus is one Unity singleton shared by every caller. The static methods reach it through
/// Instance; the PostEvent overloads are instance methods and pass their arguments unchanged to
/// Fabric's own EventManager.
/// </summary>
public class EventManager : MonoSingletonAuto<EventManager>
{
	/// <summary>
	/// Holds one EventSet per event name. Keys use the default string comparer, so names are
	/// case-sensitive. A set is created on the first AddListener for its name and is never removed
	/// from the dictionary.
	/// </summary>
	private readonly Dictionary<string, EventSet> eventSets = new Dictionary<string, EventSet>();

	public static void AddListener(string eventName, EventSet.EventDelegate listener)
	{
		EventManager manager = Instance;
		EventSet eventSet;
		if (!manager.eventSets.TryGetValue(eventName, out eventSet))
		{
			eventSet = new EventSet();
			manager.eventSets[eventName] = eventSet;
		}
		eventSet.Add(listener);
	}

	public static void RemoveListener(string eventName, EventSet.EventDelegate listener)
	{
		EventSet eventSet;
		// Removing a listener from a name that was never registered does nothing.
		if (Instance.eventSets.TryGetValue(eventName, out eventSet))
		{
			eventSet.Remove(listener);
		}
	}

	public static void BroadcastEvent(string eventName)
	{
		// The listeners receive a null sender and null arguments.
		BroadcastEvent(eventName, null, null);
	}

	public static void BroadcastEvent(string eventName, MonoBehaviour sender)
	{
		BroadcastEvent(eventName, sender, null);
	}

	public static void BroadcastEvent(string eventName, MonoBehaviour sender, EventArgs args)
	{
		EventSet eventSet;
		// Broadcasting a name that no listener was ever added for does nothing.
		if (Instance.eventSets.TryGetValue(eventName, out eventSet))
		{
			eventSet.Invoke(sender, args);
		}
	}

	public void PostEvent(string eventName)
	{
		Fabric.EventManager.Instance.PostEvent(eventName);
	}

	public void PostEvent(string eventName, Fabric.EventAction eventAction)
	{
		Fabric.EventManager.Instance.PostEvent(eventName, eventAction);
	}

	public void PostEvent(string eventName, GameObject parentGameObject)
	{
		Fabric.EventManager.Instance.PostEvent(eventName, parentGameObject);
	}

	public void PostEvent(string eventName, Fabric.EventAction eventAction, GameObject parentGameObject)
	{
		Fabric.EventManager.Instance.PostEvent(eventName, eventAction, parentGameObject);
	}
}
