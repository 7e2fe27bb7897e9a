using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// The ID carried by a TimelineEvent, read by the event callbacks.
	/// </summary>
	public class TimelineEventData : MonoBehaviour
	{
		public string eventID;
	}
}
