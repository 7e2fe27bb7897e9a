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

		/// <summary>The linked prefab whose content is nested here.</summary>
		public GameObject prefab;

		[NonSerialized]
		private GameObject linkedInstance;

		/// <summary>
		/// Instantiates the linked prefab under this object once, however often it is called.
		/// </summary>
		public void Awake()
		{
			if (prefab == null || linkedInstance != null)
			{
				return;
			}
			linkedInstance = Instantiate(prefab) as GameObject;
			linkedInstance.name = prefab.name;
			linkedInstance.transform.parent = transform;
			linkedInstance.transform.localPosition = Vector3.zero;
			linkedInstance.transform.localRotation = Quaternion.identity;
		}
	}
}
