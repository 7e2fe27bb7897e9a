// Part of the stand-in for the Unity engine: lights and scene lighting settings. Nothing is lit;
// the values set are kept.
using System;

namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static float fogDensity { get; set; }
	}

	public sealed class LightProbes : Object
	{
	}

	public sealed class LightmapData
	{
	}

	public static class LightmapSettings
	{
		public static LightProbes lightProbes { get; set; }
		public static LightmapData[] lightmaps { get; set; }
	}
}
