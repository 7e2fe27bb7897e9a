/*
 * The listeners of one named event of the EventManager, called in the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVATIA
{
	public class EventSet
	{
		public delegate void EventDelegate(MonoBehaviour sender, EventArgs args);

		private readonly List<EventDelegate> listeners = new List<EventDelegate>();

		public void Add(EventDelegate listener)
		{
			listeners.Add(listener);
		}

		public void Remove(EventDelegate listener)
		{
			listeners.Remove(listener);
		}

		/// <summary>
		/// Calls every listener with the sender and arguments; a listener added or removed during
		/// the call takes effect from the next one.
		/// </summary>
		public void Invoke(MonoBehaviour sender, EventArgs args)
		{
			EventDelegate[] current = listeners.ToArray();
			for (int i = 0; i < current.Length; i++)
			{
				current[i](sender, args);
			}
		}
	}
}
