// Part of the stand-in for the Unity engine (assembly UnityEngine): Screen, SystemInfo and QualitySettings.
// Screen holds a fixed landscape size that a test or host may change; quality settings are stored only.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Screen
	{
		static Screen()
		{
			width = 1280;
			height = 720;
			dpi = 320f;
		}

		/// <summary>
		/// Width, height and dpi can be set here by a test or host; in Unity they are read-only.
		/// </summary>
		public static int width { get; set; }

		public static int height { get; set; }

		public static float dpi { get; set; }
	}

	public static class SystemInfo
	{
		static string s_DeviceId;

		// Env UNITY_DEVICE_ID, else an id made once and kept under Application.persistentDataPath.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId == null)
				{
					s_DeviceId = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
					if (string.IsNullOrEmpty(s_DeviceId))
					{
						string file = Path.Combine(Application.persistentDataPath, "device-id");
						if (File.Exists(file))
							s_DeviceId = File.ReadAllText(file).Trim();
						else
						{
							s_DeviceId = Guid.NewGuid().ToString("N");
							File.WriteAllText(file, s_DeviceId);
						}
					}
				}
				return s_DeviceId;
			}
		}

		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string deviceModel
		{
			get { return "UnityEngine stand-in (" + RuntimeInformation.OSArchitecture + ")"; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string graphicsDeviceVersion
		{
			get { return "NULL 1.0 [1.0]"; }
		}
	}

	public static class QualitySettings
	{
		static int s_Level = 5;

		public static string[] names
		{
			get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		/// <summary>
		/// Only the index is stored and applyExpensiveChanges is ignored; Unity also applies that
		/// level's values to the settings below.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = index;
		}

		public static void SetQualityLevel(int index)
		{
			s_Level = index;
		}

		public static int antiAliasing { get; set; }
		public static BlendWeights blendWeights { get; set; }
		public static int masterTextureLimit { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; }
		public static int pixelLightCount { get; set; }
		public static bool softVegetation { get; set; }
		public static ShadowProjection shadowProjection { get; set; }
		public static int shadowCascades { get; set; }
		public static float shadowDistance { get; set; }
		public static int vSyncCount { get; set; }
		public static float lodBias { get; set; }
		public static int maximumLODLevel { get; set; }
		public static int particleRaycastBudget { get; set; }
	}
}
