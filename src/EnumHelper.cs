using System;
using System.Collections.Generic;

/// <summary>
/// Names and values of enum types.
/// </summary>
public static class EnumHelper
{
	public static string EnumName(Type enumType, int value)
	{
		return Enum.GetName(enumType, value);
	}

	public static IList<string> EnumNames(Type enumType)
	{
		return Enum.GetNames(enumType);
	}

	/// <summary>
	/// The value named name, or -1 when enumType has no such name.
	/// </summary>
	public static int EnumIntValue(Type enumType, string name)
	{
		if (name == null || !Enum.IsDefined(enumType, name))
		{
			return -1;
		}
		return Convert.ToInt32(Enum.Parse(enumType, name));
	}

	public static IList<int> EnumIntValues(Type enumType)
	{
		List<int> values = new List<int>();
		foreach (object value in Enum.GetValues(enumType))
		{
			values.Add(Convert.ToInt32(value));
		}
		return values;
	}
}
