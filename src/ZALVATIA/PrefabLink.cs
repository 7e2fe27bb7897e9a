using System;
using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// A link to another prefab, nested in this one: Awake instantiates the linked prefab's content
	/// under this object. Callers run Awake by hand on inactive objects.
	/// </summary>
	public class PrefabLink : MonoBehaviour
	{
		/// <summary>
		/// Marks a field that the prefab linker does not store in the link.
		/// </summary>
		[AttributeUsage(AttributeTargets.Field)]
		public sealed class NonSerializedAttribute : Attribute
		{
		}

		public void Awake()
		{
			throw new NotImplementedException();
		}
	}
}
