using System;
using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Lets a timeline thread drive another object: the object is enabled and disabled with the
	/// thread, and its own TimelineController follows the thread's time.
	/// </summary>
	public class TimelineObjectReference : MonoBehaviour
	{
		public GameObject ObjectInstance
		{
			get { throw new NotImplementedException(); }
		}

		public void OnEnableReference()
		{
			throw new NotImplementedException();
		}

		public void OnDisableReference()
		{
			throw new NotImplementedException();
		}
	}
}
