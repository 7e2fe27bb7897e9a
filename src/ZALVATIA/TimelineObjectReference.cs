using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Lets a timeline thread drive another object: the object is enabled and disabled with the
	/// thread, and its own TimelineController follows the thread's time.
	/// </summary>
	public class TimelineObjectReference : MonoBehaviour
	{
		public GameObject objectReference;

		public GameObject ObjectInstance
		{
			get { return objectReference; }
		}

		private void Awake()
		{
			TimelineThread thread = GetComponent<TimelineThread>();
			if (thread != null)
			{
				thread.timelineObjectReference = this;
			}
		}

		public void OnEnableReference()
		{
			if (objectReference != null)
			{
				objectReference.SetActive(true);
			}
		}

		public void OnDisableReference()
		{
			if (objectReference != null)
			{
				objectReference.SetActive(false);
			}
		}
	}
}
