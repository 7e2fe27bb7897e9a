// Part of the stand-in for the Unity engine (assembly UnityEngine): the copy behind Object.Instantiate.
// A GameObject hierarchy is cloned with its components; a script's serialized fields (public or
// [SerializeField]) are copied, engine components copy all their fields; references into the
// original hierarchy are pointed at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object CloneHierarchy(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(srcRoot, null, map, pairs);
			root.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);
			if (position.HasValue)
				root.transform.position = position.Value;
			if (rotation.HasValue)
				root.transform.rotation = rotation.Value;
			if (root.activeInHierarchy)
				root.OnActiveInHierarchyChanged(true);
			return (Object)map[original];
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.hideFlags = src.hideFlags;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			map[src] = go;
			map[src.transform] = t;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed || c is Transform)
					continue;
				Component copy = go.AddComponentSilently(c.GetType());
				if (c is Behaviour)
					((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.m_Children)
			{
				if (!child.m_Destroyed)
					CloneObject(child.gameObject, t, map, pairs);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (engine || IsSerialized(f))
						f.SetValue(dst, CloneValue(f.GetValue(src), map, !engine, 0));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(object);
		}

		// Objects of the cloned hierarchy map to their clones; collections are copied; with deep set,
		// [Serializable] classes are copied too (as Unity's serialization does).
		static object CloneValue(object v, Dictionary<object, object> map, bool deep, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType || depth > 10)
				return v;
			object mapped;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (v is Array)
			{
				Array src = (Array)v;
				if (src.Rank != 1)
					return v;
				Array copy = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
					copy.SetValue(CloneValue(src.GetValue(i), map, deep, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					copy.Add(CloneValue(item, map, deep, depth + 1));
				return copy;
			}
			if (v is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v)
					copy[e.Key] = CloneValue(e.Value, map, deep, depth + 1);
				return copy;
			}
			// Unity's serialization keeps only the public or [SerializeField] fields of a
			// [Serializable] class that are not [NonSerialized]; this deep copy copies every
			// instance field of the class, private ones and dictionaries included.
			if (deep && IsSerializableType(t))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				{
					foreach (FieldInfo f in b.GetFields(Fields))
						f.SetValue(copy, CloneValue(f.GetValue(v), map, deep, depth + 1));
				}
				return copy;
			}
			return v;
		}
	}
}
