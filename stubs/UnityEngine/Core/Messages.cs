// Part of the stand-in for the Unity engine (assembly UnityEngine): finds and calls message methods
// (Awake, Start, Update, OnEnable, SendMessage targets...) by reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		// The parameterless instance method of that name, searched up the class chain.
		internal static MethodInfo Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (s_Cache.TryGetValue(key, out m))
				return m;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
				if (m != null)
					break;
			}
			s_Cache[key] = m;
			return m;
		}

		// A method of that name taking no argument or one argument that accepts the value.
		internal static MethodInfo FindWithArg(Type type, string name, object value, out bool takesArg)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					{
						takesArg = true;
						return m;
					}
					if (ps.Length == 0)
					{
						takesArg = false;
						return m;
					}
				}
			}
			takesArg = false;
			return null;
		}

		// Calls the message if the object has it; an exception is logged, as Unity does. Returns the result.
		internal static object Send(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return null;
			return Invoke(m, target, null);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
