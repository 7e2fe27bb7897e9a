/*
 * Calculate maps elapsed time t of duration d to a value starting at b and reaching b + c at t =
 * d.
 */
namespace ZALVATIA
{
	/// <summary>
	/// Computes one easing curve: Calculate(time, start, change, duration), as Penner's equations.
	/// </summary>
	public class EaseValue
	{
		public EasingFunctions.EaseType easeType;

		public EaseValue()
		{
		}

		public EaseValue(EasingFunctions.EaseType easeType)
		{
			this.easeType = easeType;
		}

		public void SetType(EasingFunctions.EaseType easeType)
		{
			this.easeType = easeType;
		}

		public float Calculate(float t, float b, float c, float d)
		{
			switch (easeType)
			{
			case EasingFunctions.EaseType.BackEaseOut:
				// Shifts progress to run from -1 to 0, so t = d gives b + c.
				t = t / d - 1;
				return c * (t * t * ((1.70158f + 1) * t + 1.70158f) + 1) + b;
			case EasingFunctions.EaseType.CubicEaseOut:
				t = t / d - 1;
				return c * (t * t * t + 1) + b;
			default:
				return c * t / d + b;
			}
		}
	}
}
