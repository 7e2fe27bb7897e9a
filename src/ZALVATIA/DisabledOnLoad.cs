using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Marks a root object that stays inactive when its scene is loaded.
	/// </summary>
	public class DisabledOnLoad : MonoBehaviour
	{
	}
}
