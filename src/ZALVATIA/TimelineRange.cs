using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// A named range of a timeline, and what happens when play reaches its end.
	/// </summary>
	public class TimelineRange : MonoBehaviour
	{
		public enum EndAction
		{
			Hold,
			Loop
		}

		public float startTime;
		public float endTime;
		public EndAction endAction;
	}
}
