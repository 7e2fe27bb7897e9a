using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Marks an object that is destroyed before its scene is saved.
	/// </summary>
	public class DestroyOnSave : MonoBehaviour
	{
	}
}
