// Part of the stand-in for the Unity engine: Random, one seeded generator shared by all callers.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Generator = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static void InitState(int newSeed)
		{
			s_Seed = newSeed;
			s_Generator = new System.Random(newSeed);
		}

		/// <summary>A number from 0 to 1, both ends included.</summary>
		public static float value
		{
			get { return s_Generator.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
		}

		/// <summary>A number from min to max, both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An integer from min included to max excluded; min when they are equal. When max is below min the range runs downwards from min.</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + s_Generator.NextInt64((long)max - min));
			}
			if (min > max)
			{
				return (int)(min - s_Generator.NextInt64((long)min - max));
			}
			return min;
		}

		/// <summary>A random point on the surface of a sphere of radius 1.</summary>
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}

		/// <summary>A random point inside or on a sphere of radius 1, uniform in volume.</summary>
		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
		}

		/// <summary>A random point inside or on a circle of radius 1, uniform in area.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(value);
				return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
			}
		}
	}
}
