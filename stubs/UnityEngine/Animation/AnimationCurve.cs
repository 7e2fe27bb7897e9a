// Part of the stand-in for the Unity engine: AnimationCurve evaluates its keyframes as Unity does
// (cubic Hermite between keys from the out and in tangents, clamped outside the keys).
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] keyArray;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		/// <summary>The keys in time order (copied in and out).</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])keyArray.Clone(); }
			set
			{
				keyArray = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(keyArray, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length
		{
			get { return keyArray.Length; }
		}

		public Keyframe this[int index]
		{
			get { return keyArray[index]; }
		}

		public float Evaluate(float time)
		{
			int count = keyArray.Length;
			if (count == 0)
			{
				return 0f;
			}
			// Times outside the keys always clamp to the first or last value. Unity instead
			// follows preWrapMode and postWrapMode, which clamp by default.
			if (time <= keyArray[0].time)
			{
				return keyArray[0].value;
			}
			if (time >= keyArray[count - 1].time)
			{
				return keyArray[count - 1].value;
			}
			int i = 1;
			while (keyArray[i].time < time)
			{
				++i;
			}
			Keyframe k0 = keyArray[i - 1];
			Keyframe k1 = keyArray[i];
			float m0 = k0.outTangent;
			float m1 = k1.inTangent;
			if (float.IsInfinity(m0) || float.IsInfinity(m1))
			{
				return k0.value;
			}
			float dt = k1.time - k0.time;
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * m1;
		}
	}
}
