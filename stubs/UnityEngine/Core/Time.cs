// Part of the stand-in for the Unity engine (assembly UnityEngine): Time, advanced by PlayerLoop.RunFrame.
// realtimeSinceStartup is the sum of the unscaled frame times that the host or test passes in.
namespace UnityEngine
{
	public static class Time
	{
		static float s_DeltaTime;
		internal static bool s_InFixedStep;

		public static float time { get; private set; }

		public static float deltaTime
		{
			get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledDeltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		public static float timeScale { get; set; }

		public static float fixedDeltaTime { get; set; }

		public static float maximumDeltaTime { get; set; }

		static Time()
		{
			Reset();
		}

		internal static void Advance(float unscaledDelta)
		{
			frameCount++;
			unscaledDeltaTime = unscaledDelta;
			unscaledTime += unscaledDelta;
			realtimeSinceStartup += unscaledDelta;
			s_DeltaTime = unscaledDelta * timeScale;
			time += s_DeltaTime;
		}

		internal static void Reset()
		{
			time = 0f;
			s_DeltaTime = 0f;
			s_InFixedStep = false;
			unscaledDeltaTime = 0f;
			unscaledTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
