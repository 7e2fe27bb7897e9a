using System;
using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// One animated axis of a TimelineAnimationProperty.
	/// </summary>
	[Serializable]
	public class TimelineAnimationCurve
	{
		public AnimationCurve curve;

		public TimelineAnimationCurve DeepClone()
		{
			TimelineAnimationCurve clone = new TimelineAnimationCurve();
			clone.curve = (curve != null) ? new AnimationCurve(curve.keys) : null;
			return clone;
		}
	}
}
