using System;

namespace ZALVATIA
{
	/// <summary>
	/// Random numbers; RandomInt and RandomFastFloat hand on to Utils.
	/// </summary>
	public static class Rand
	{
		public static int RandomInt()
		{
			return Utils.RandomInt();
		}

		public static int RandomInt(int maxVal)
		{
			return Utils.RandomInt(maxVal);
		}

		public static uint Random32()
		{
			return (uint)(Utils.RandomDouble() * 4294967296.0);
		}

		/// <summary>
		/// A float from 0 up to range.
		/// </summary>
		public static float RandomFastFloat(float range)
		{
			return (float)(Utils.RandomDouble() * range);
		}
	}
}
