namespace ZALVATIA
{
	/// <summary>
	/// The easing curves (Penner's equations) that EaseValue computes.
	/// </summary>
	public static class EasingFunctions
	{
		public enum EaseType
		{
			BackEaseOut,
			CubicEaseOut
		}
	}
}
