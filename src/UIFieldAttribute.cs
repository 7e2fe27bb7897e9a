// This attribute can be put on a field to set which group key it belongs to
// BindGroupElements(string _groupKey, GameObject groupRoot, Object bindingObject) can then
// assign children controls of groupRoot to the fields in bindingObject that have that group key

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class UIFieldAttribute : Attribute
{
	string groupKey;
	string bindingElement;

	public UIFieldAttribute(string _groupKey, string _bindingElement)
	{
		groupKey = _groupKey;
		bindingElement = _bindingElement;
	}

	public UIFieldAttribute(string _groupKey)
	{
		groupKey = _groupKey;
		bindingElement = string.Empty;
	}

	public string GroupKey
	{
		get
		{
			return groupKey;
		}
	}

	public string BindingElement
	{
		get
		{
			return bindingElement;
		}
	}

	public static void BindGroupElements(string _groupKey, GameObject groupRoot, UnityEngine.Object bindingObject)
	{
		// Put all fields marked group into a dictionary
		Dictionary<string, FieldInfo> fieldGroup = new Dictionary<string, FieldInfo>();
		FieldInfo[] fields = bindingObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		// Get group fields into a dictionary
		foreach (FieldInfo fieldInfo in fields)
		{
			UIFieldAttribute[] attributes = fieldInfo.GetCustomAttributes(typeof(UIFieldAttribute), true) as UIFieldAttribute[];
			if (attributes.Length == 1)
			{
				UIFieldAttribute attribute = attributes[0];
				if (attribute != null && attribute.GroupKey == _groupKey)
				{
					if (attribute.BindingElement != string.Empty)
					{
						fieldGroup[attribute.BindingElement] = fieldInfo;
					}
					else
					{
						fieldGroup[fieldInfo.Name] = fieldInfo;
					}
				}
			}
		}

		// Loop children looking for those found in field group
		UIElement[] elements = groupRoot.GetComponentsInChildren<UIElement>(true);
		foreach (UIElement element in elements)
		{
			// Check if element was found in list
			FieldInfo fieldInfo = null;
			if (fieldGroup.TryGetValue(element.gameObject.name, out fieldInfo))
			{
				// Set value in bindingObject
				try
				{
					fieldInfo.SetValue(bindingObject, element);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
