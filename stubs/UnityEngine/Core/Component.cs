// Part of the stand-in for the Unity engine (assembly UnityEngine): Component, Behaviour and the
// lifecycle steps (Awake, OnEnable, OnDisable, OnDestroy) they go through.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Components take their GameObject from GameObject.s_Constructing while it builds them, and
	/// Lifecycle sends their messages: Awake once on first activation, then OnEnable or OnDisable
	/// whenever enabled-and-active changes, but never before Awake. On destroy, OnDisable is sent
	/// if OnEnable was, coroutines and Invokes are cancelled, and OnDestroy is sent only if Awake
	/// ran. The component is then removed from its GameObject.
	/// </summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public Component()
		{
			m_GameObject = GameObject.s_Constructing;
		}

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.transform; }
		}

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set
			{
				if (m_GameObject != null)
					m_GameObject.name = value;
				else
					base.name = value;
			}
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public Camera camera
		{
			get { return m_GameObject.GetComponent<Camera>(); }
		}

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return m_GameObject.GetComponents(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public Component GetComponentInChildren(Type type)
		{
			return m_GameObject.GetComponentInChildren(type);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return m_GameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.BroadcastMessage(methodName, value, options);
		}

		internal override void DestroySelf()
		{
			if (m_Destroyed)
				return;
			if (this is Transform && !m_GameObject.m_Destroyed)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the GameObject instead.");
				return;
			}
			Lifecycle.Teardown(this);
			if (m_GameObject != null)
				m_GameObject.m_Components.Remove(this);
			MarkDestroyed();
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_EnableCalled;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_GameObject != null && !m_Destroyed)
					Lifecycle.UpdateEnable(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
		}
	}

	// The lifecycle steps of components, shared by GameObject, PlayerLoop and the cloner.
	internal static class Lifecycle
	{
		// The component's GameObject has become active in the hierarchy (or it was added to one that is).
		internal static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Send(mb, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && !b.m_Destroyed)
				UpdateEnable(b);
		}

		// Calls OnEnable or OnDisable when the behaviour's enabled-and-active state has changed.
		internal static void UpdateEnable(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			bool should = !b.m_Destroyed && b.m_Enabled && b.m_GameObject.activeInHierarchy && (mb == null || mb.m_Awoken);
			if (should == b.m_EnableCalled)
				return;
			b.m_EnableCalled = should;
			if (mb != null)
				Messages.Send(mb, should ? "OnEnable" : "OnDisable");
		}

		// OnDisable and OnDestroy for a component about to be destroyed.
		internal static void Teardown(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.m_EnableCalled)
			{
				b.m_EnableCalled = false;
				if (b is MonoBehaviour)
					Messages.Send(b, "OnDisable");
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				PlayerLoop.StopCoroutines(mb, null);
				PlayerLoop.CancelInvokes(mb, null);
				if (mb.m_Awoken)
					Messages.Send(mb, "OnDestroy");
			}
		}
	}
}
