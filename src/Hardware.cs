/*
 * Holds CPU and GPU performance scores for the running device and answers threshold checks that
 * compare them with a given model's entries in the score tables. Scores come from the per-model
 * tables only when a model is forced at construction; otherwise they stay at 150 each. The
 * constructor also creates a shared AndroidSystemInfo and sets the Metal flag, either from a
 * per-model table or from whether the graphics API string starts with "Metal". All score checks
 * read state that only the constructor sets.
 */
using UnityEngine;
using System;

public sealed class Hardware {
	public enum iDevice : int {
		None,
		// iPhones
		iPhone3GS,
		iPhone4,
		iPhone4S,
		iPhone5,
		iPhone5C,
		iPhone5S,
		iPhone6,
		iPhone6Plus,
		// iPads
		iPad1,
		iPad2,
		iPad3,
		iPad4,
		iPad5,
		iPadAir2,
		iPadMini1,
		iPadMini2,
		iPadMini3,
		// iPod Touches
		iPodTouch3,
		iPodTouch4,
		iPodTouch5,
	};

	public enum BuildTargets {
		None,
		StandaloneWindows,
		StandaloneOSX,
		Android,
		iPhone,
		WSA,
	};

	private iDevice idevice = iDevice.None;
	private bool isMetalDevice = false;
	/// <summary>
	/// These defaults stay whenever no model is forced. 150 sits between iPhone4S (110) and
	/// iPadMini1 (175) in the CPU table and equals iPadMini1 in the GPU table.
	/// </summary>
	private int gpuScore = 150;
	private int cpuScore = 150;

	/// <summary>
	/// The comparison methods index this with the model they are given, so passing iDevice.None,
	/// which has no entry, throws KeyNotFoundException.
	/// </summary>
	private System.Collections.Generic.Dictionary<iDevice, int> idevCPU = new System.Collections.Generic.Dictionary<iDevice, int>() {
		{ iDevice.iPhone3GS, 30 },
		{ iDevice.iPodTouch3, 30 },
		{ iDevice.iPad1, 45 },
		{ iDevice.iPhone4, 60 },
		{ iDevice.iPodTouch4, 60 },
		{ iDevice.iPad2, 100 },
		{ iDevice.iPhone4S, 110 },
		{ iDevice.iPadMini1, 175 },
		{ iDevice.iPodTouch5, 175 },
		{ iDevice.iPad3, 180 },
		{ iDevice.iPhone5, 200 },
		{ iDevice.iPhone5C, 200 },
		{ iDevice.iPad4, 250 },
		{ iDevice.iPadMini2, 300 },
		{ iDevice.iPhone5S, 400 },
		{ iDevice.iPad5, 400 },
		{ iDevice.iPhone6, 500 },
		{ iDevice.iPhone6Plus, 500 },
		{ iDevice.iPadMini3, 500 },
		{ iDevice.iPadAir2, 500 },
	};

	private System.Collections.Generic.Dictionary<iDevice, int> idevGPU = new System.Collections.Generic.Dictionary<iDevice, int>() {
		{ iDevice.iPhone3GS, 15 },
		{ iDevice.iPodTouch3, 15 },
		{ iDevice.iPad1, 25 },
		{ iDevice.iPhone4, 30 },
		{ iDevice.iPodTouch4, 30 },
		{ iDevice.iPad2, 100 },
		{ iDevice.iPhone4S, 110 },
		{ iDevice.iPadMini1, 150 },
		{ iDevice.iPodTouch5, 150 },
		{ iDevice.iPad3, 160 },
		{ iDevice.iPhone5, 200 },
		{ iDevice.iPhone5C, 200 },
		{ iDevice.iPad4, 250 },
		{ iDevice.iPadMini2, 300 },
		{ iDevice.iPhone5S, 400 },
		{ iDevice.iPad5, 400 },
		{ iDevice.iPhone6, 500 },
		{ iDevice.iPhone6Plus, 500 },
		{ iDevice.iPadMini3, 500 },
		{ iDevice.iPadAir2, 500 },
	};

	/// <summary>
	/// Read only when a model is forced, in place of querying the graphics API.
	/// </summary>
	private System.Collections.Generic.Dictionary<iDevice, bool> idevEmulateMetal = new System.Collections.Generic.Dictionary<iDevice, bool>() {
		{ iDevice.iPhone3GS, false },
		{ iDevice.iPodTouch3, false },
		{ iDevice.iPad1, false },
		{ iDevice.iPhone4, false },
		{ iDevice.iPodTouch4, false },
		{ iDevice.iPad2, false },
		{ iDevice.iPhone4S, false },
		{ iDevice.iPadMini1, false },
		{ iDevice.iPodTouch5, false },
		{ iDevice.iPad3, false },
		{ iDevice.iPhone5, false },
		{ iDevice.iPhone5C, false },
		{ iDevice.iPad4, false },
		{ iDevice.iPadMini2, true },
		{ iDevice.iPhone5S, true },
		{ iDevice.iPad5, true },
		{ iDevice.iPhone6, true },
		{ iDevice.iPhone6Plus, true },
		{ iDevice.iPadMini3, true },
		{ iDevice.iPadAir2, true },
	};

	/// <summary>
	/// Nothing here assigns this, so BuildTarget always reports Android.
	/// </summary>
	static BuildTargets buildTarget = BuildTargets.Android;

	public static BuildTargets BuildTarget {
		get { return buildTarget; }
	}

	public iDevice iosDevice {
		get { return idevice; }
	}

	public bool iosIsMetalDevice {
		get { return isMetalDevice; }
	}

	/// <summary>
	/// Integer mean that truncates: CPU 175 and GPU 150 give 162.
	/// </summary>
	public int Score {
		get { return (CPUScore + GPUScore) / 2; }
	}

	public int CPUScore {
		get { return cpuScore; }
	}

	public int GPUScore {
		get { return gpuScore; }
	}

	/// <summary>
	/// Both scores must reach the model's entries. With the 150/150 defaults, IsAtLeast(iPhone4S)
	/// is true (110/110), but IsAtLeast(iPadMini1) is false because CPU 150 is below 175.
	/// </summary>
	public bool IsAtLeast(iDevice dev) {
		return (CPUScore >= idevCPU[dev])
			&& (GPUScore >= idevGPU[dev]);
	}

	public bool IsCpuAtLeast(iDevice dev) {
		return (CPUScore >= idevCPU[dev]);
	}

	public bool IsGpuAtLeast(iDevice dev) {
		return (GPUScore >= idevGPU[dev]);
	}

	/// <summary>
	/// This is not the negation of IsAtLeast, because both scores must be below. A device short on
	/// only one score is neither at least nor less than the model.
	/// </summary>
	public bool IsLessThan(iDevice dev) {
		return (CPUScore < idevCPU[dev])
			&& (GPUScore < idevGPU[dev]);
	}

	public bool IsCpuLessThan(iDevice dev) {
		return (CPUScore < idevCPU[dev]);
	}

	public bool IsGpuLessThan(iDevice dev) {
		return (GPUScore < idevGPU[dev]);
	}

	/// <summary>
	/// Every Hardware constructor replaces this with a new instance, so it reflects the last one
	/// built.
	/// </summary>
	public static AndroidSystemInfo systemInfo = null;

	public Hardware(iDevice forcedDevice) {
		systemInfo = new AndroidSystemInfo();

		if (forcedDevice != iDevice.None) {
			idevice = forcedDevice;
			isMetalDevice = idevEmulateMetal[idevice];
		} else {
			// On real hardware idevice stays None, so the table lookup below is skipped and the
			// scores keep their defaults.
			isMetalDevice = SystemInfo.graphicsDeviceVersion.StartsWith("Metal");
		}

		if (idevice != iDevice.None) {
			cpuScore = idevCPU[idevice];
			gpuScore = idevGPU[idevice];
		}
	}
}
