using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// An event marker on a timeline; reaching it calls the controller's EventCallback.
	/// </summary>
	public class TimelineEvent : MonoBehaviour
	{
		public float time;
	}
}
