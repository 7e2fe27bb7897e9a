// Stand-in for the Fabric audio middleware's EventManager: posted events are kept in a log, nothing sounds.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
	public class EventManager
	{
		public struct PostedEvent
		{
			public string eventName;
			public EventAction action;
			public object parameter;
			public GameObject gameObject;
		}

		private static readonly EventManager instance = new EventManager();

		public readonly List<PostedEvent> postedEvents = new List<PostedEvent>();

		public static EventManager Instance
		{
			get { return instance; }
		}

		public static bool IsInitialised()
		{
			// This stub always returns true, because the instance is created when the class loads;
			// in Fabric, the EventManager only exists once its component is set up in the scene.
			return instance != null;
		}

		public void PostEvent(string eventName)
		{
			Post(eventName, EventAction.PlaySound, null, null);
		}

		public void PostEvent(string eventName, EventAction eventAction)
		{
			Post(eventName, eventAction, null, null);
		}

		public void PostEvent(string eventName, GameObject parentGameObject)
		{
			Post(eventName, EventAction.PlaySound, null, parentGameObject);
		}

		public void PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject)
		{
			Post(eventName, eventAction, null, parentGameObject);
		}

		public void PostEvent(string eventName, EventAction eventAction, object parameter)
		{
			Post(eventName, eventAction, parameter, null);
		}

		// Nothing sounds, so no event is ever playing.
		public bool IsEventActive(string eventName)
		{
			return false;
		}

		public bool IsEventActive(string eventName, GameObject parentGameObject)
		{
			return false;
		}

		private void Post(string eventName, EventAction action, object parameter, GameObject gameObject)
		{
			postedEvents.Add(new PostedEvent { eventName = eventName, action = action, parameter = parameter, gameObject = gameObject });
		}
	}
}
