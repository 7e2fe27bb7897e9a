// Part of the stand-in for the Unity engine (assembly UnityEngine): the base of every engine object.
// Keeps a registry of live objects; a destroyed object compares equal to null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal static readonly Dictionary<int, Object> s_Live = new Dictionary<int, Object>();
		internal static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

		int m_InstanceID;
		string m_Name;
		internal bool m_Destroyed;
		internal bool m_DontDestroyOnLoad;

		public Object()
		{
			Register();
		}

		internal void Register()
		{
			m_InstanceID = ++s_NextId;
			m_Destroyed = false;
			s_Live[m_InstanceID] = this;
		}

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// Lifetime

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			obj.DestroySelf();
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored, so any object is destroyed here, whereas Unity
			// refuses to destroy an asset unless this flag is true.
			DestroyImmediate(obj);
		}

		// Marks the object destroyed; GameObject and Component add their own teardown first.
		internal virtual void DestroySelf()
		{
			if (m_Destroyed)
				return;
			if (this is ScriptableObject)
			{
				Messages.Send(this, "OnDisable");
				Messages.Send(this, "OnDestroy");
			}
			MarkDestroyed();
		}

		internal void MarkDestroyed()
		{
			m_Destroyed = true;
			s_Live.Remove(m_InstanceID);
		}

		// Destroys the queued objects whose time has come (the end of the frame).
		internal static void ProcessDestroyQueue()
		{
			if (s_DestroyQueue.Count == 0)
				return;
			List<KeyValuePair<Object, float>> due = s_DestroyQueue.Where(p => p.Value <= Time.time).ToList();
			s_DestroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due)
				DestroyImmediate(p.Key);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
				return;
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null)
				go = c.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			else
				target.m_DontDestroyOnLoad = true;
		}

		// Lookup

		internal static IEnumerable<Object> LiveObjects()
		{
			// Lookups built on this list return objects in creation order, lowest instance ID
			// first, so FindObjectOfType gives the oldest match; Unity promises no order for these
			// results.
			return s_Live.Values.Where(o => !o.m_Destroyed).OrderBy(o => o.m_InstanceID).ToList();
		}

		internal static Object[] TypedArray(Type type, IEnumerable<Object> items)
		{
			List<Object> list = items.ToList();
			Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
			for (int i = 0; i < list.Count; i++)
				arr.SetValue(list[i], i);
			return (Object[])arr;
		}

		static bool IsActiveObject(Object o)
		{
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (c != null)
				go = c.gameObject;
			if (go != null)
				return go.activeInHierarchy;
			return true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return TypedArray(type, LiveObjects().Where(o => type.IsInstanceOfType(o) && IsActiveObject(o)));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			return LiveObjects().FirstOrDefault(o => type.IsInstanceOfType(o) && IsActiveObject(o));
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// Instantiate: a deep clone of a GameObject hierarchy with its components

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject || original is Component)
				return Cloner.CloneHierarchy(original, null, null);
			// MemberwiseClone copies fields shallowly, so arrays, lists and other referenced
			// objects stay shared with the original, whereas Unity's Instantiate copies serialized
			// data into the clone.
			Object copy = (Object)original.MemberwiseClone();
			copy.Register();
			copy.m_DontDestroyOnLoad = false;
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject || original is Component)
				return Cloner.CloneHierarchy(original, position, rotation);
			return Instantiate(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		// Makes an object of an engine type without running a constructor that needs arguments.
		internal static Object CreateBlank(Type type)
		{
			Object o;
			try
			{
				o = (Object)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				o = (Object)RuntimeHelpers.GetUninitializedObject(type);
				o.Register();
			}
			return o;
		}
	}
}
