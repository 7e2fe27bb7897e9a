// Part of the stand-in for the Unity engine (assembly UnityEngine): GameObject, holder of components
// in a Transform hierarchy, with activation, component lookup and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[ThreadStatic]
		internal static GameObject s_Constructing;

		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		Transform m_Transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Type.EmptyTypes)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tag = "Untagged";
			m_Transform = (Transform)CreateComponent(typeof(Transform));
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is stored; Unity accepts only layers 0 to 31 and reports an error for others.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is stored, so an unknown tag is simply kept; Unity throws when a tag that is
		/// not defined in the project's tag list is assigned.
		/// </summary>
		public string tag { get; set; }

		/// <summary>
		/// Plain string equality: here an undefined tag just gives false, where Unity also logs an
		/// error.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf)
					return false;
				Transform p = m_Transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				OnActiveInHierarchyChanged(!was);
		}

		// Awake/OnEnable or OnDisable down the part of the hierarchy whose state changed.
		internal void OnActiveInHierarchyChanged(bool active)
		{
			foreach (Component c in m_Components.ToArray())
			{
				if (m_Destroyed || activeInHierarchy != active)
					return;
				if (c.m_Destroyed)
					continue;
				if (active)
				{
					Lifecycle.Activate(c);
				}
				else
				{
					if (c is Behaviour)
						Lifecycle.UpdateEnable((Behaviour)c);
					if (c is MonoBehaviour)
						PlayerLoop.StopCoroutines((MonoBehaviour)c, null);
				}
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				GameObject go = child.gameObject;
				if (!go.m_Destroyed && go.m_ActiveSelf && go.activeInHierarchy == active)
					go.OnActiveInHierarchyChanged(active);
			}
		}

		// Components

		Component CreateComponent(Type type)
		{
			GameObject outer = s_Constructing;
			s_Constructing = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				s_Constructing = outer;
			}
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour)
				PlayerLoop.s_Behaviours.Add((MonoBehaviour)c);
			return c;
		}

		// Adds a component without lifecycle calls (used by the cloner).
		internal Component AddComponentSilently(Type type)
		{
			return CreateComponent(type);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
				}
			}
			Component c = CreateComponent(componentType);
			if (activeInHierarchy)
				Lifecycle.Activate(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		IEnumerable<Component> Live(Type type)
		{
			return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c));
		}

		public Component GetComponent(Type type)
		{
			return Live(type).FirstOrDefault();
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			return (Component[])TypedArray(type, Live(type));
		}

		public T[] GetComponents<T>()
		{
			return Live(typeof(T)).Cast<T>().ToArray();
		}

		// Depth-first over this object and its children; inactive objects only when asked.
		IEnumerable<Component> InChildren(Type type, bool includeInactive)
		{
			if (m_Destroyed || (!includeInactive && !activeInHierarchy))
				yield break;
			foreach (Component c in Live(type).ToList())
				yield return c;
			foreach (Transform child in m_Transform.m_Children.ToList())
			{
				foreach (Component c in child.gameObject.InChildren(type, includeInactive))
					yield return c;
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return InChildren(type, false).FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return (Component[])TypedArray(type, InChildren(type, includeInactive));
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		// Messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!SendToComponents(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (GameObject go in m_Transform.Subtree().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList())
				any |= go.SendToComponents(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool SendToComponents(string methodName, object value)
		{
			bool any = false;
			foreach (MonoBehaviour mb in m_Components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.m_Destroyed)
					continue;
				bool takesArg;
				System.Reflection.MethodInfo m = Messages.FindWithArg(mb.GetType(), methodName, value, out takesArg);
				if (m == null)
					continue;
				any = true;
				object result = Messages.Invoke(m, mb, takesArg ? new[] { value } : null);
				if (result is System.Collections.IEnumerator)
					mb.StartCoroutine((System.Collections.IEnumerator)result);
			}
			return any;
		}

		// Lookup

		internal static IEnumerable<GameObject> All()
		{
			return LiveObjects().OfType<GameObject>();
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject root in All().Where(g => g.m_Transform.parent == null && g.name == rootName && g.activeInHierarchy))
				{
					Transform t = slash < 0 ? root.m_Transform : root.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			return All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		/// <summary>
		/// A tag that matches nothing gives null here, and FindGameObjectsWithTag gives an empty
		/// array; Unity throws for a tag that is not defined at all.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return All().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return All().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		// Destroying: OnDisable down the hierarchy, then OnDestroy, then the objects go.
		internal override void DestroySelf()
		{
			if (m_Destroyed)
				return;
			List<Transform> subtree = m_Transform.Subtree().ToList();
			List<Component> comps = subtree.SelectMany(t => t.gameObject.m_Components).ToList();
			foreach (Component c in comps)
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.m_EnableCalled)
				{
					b.m_EnableCalled = false;
					if (b is MonoBehaviour)
						Messages.Send(b, "OnDisable");
				}
			}
			foreach (Component c in comps)
				Lifecycle.Teardown(c);
			Transform parent = m_Transform.parent;
			if (parent != null)
				parent.m_Children.Remove(m_Transform);
			foreach (Transform t in subtree)
			{
				foreach (Component c in t.gameObject.m_Components)
					c.MarkDestroyed();
				t.gameObject.MarkDestroyed();
			}
		}
	}
}
