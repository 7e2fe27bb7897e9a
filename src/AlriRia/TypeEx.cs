/*
 * Lists a type's instance fields, public and non-public, with base-type fields first, and builds
 * readable type names by recursing through generic arguments and enclosing types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AlriRia
{
	public static class TypeEx
	{
		public static IEnumerable<FieldInfo> EnumerateAllFields(this Type type)
		{
			Type baseType = type._BaseType();
			
			if (baseType != null)
			{
				// Recursing before yielding this type's own fields puts the topmost base's fields
				// first; DeclaredOnly keeps inherited fields from appearing twice.
				foreach (var fieldInfo in EnumerateAllFields(baseType))
				{
					yield return fieldInfo;
				}
			}
			
			foreach (var fieldInfo in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				yield return fieldInfo;
			}
		}

		public static string GetFormattedName(this Type type)
		{
			string result = type.Name;

			// Types with open generic parameters keep the plain Name, so "List`1" gets no argument
			// list.
			if (type._IsGenericType() && !type._ContainsGenericParameters())
			{
				result += "(" + String.Join(", ", type.GetGenericArguments().Select(GetFormattedName).ToArray())+")";
			}

			if (type.IsNested)
			{
				// For example, a nested generic closed over int becomes "Outer.Inner`1(Int32)".
				result = GetFormattedName(type.DeclaringType) + "." + result;
			}

			return result;
		}
	}
}
