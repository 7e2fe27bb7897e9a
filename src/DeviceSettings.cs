/*
 * Auto-created singleton that configures Unity's quality, timing and audio settings from the
 * detected device. It also answers device-class questions for the rest of the game. OnCreate
 * builds the Hardware description, optionally from a forced device, then calls Initialise.
 * Initialise selects the quality level named after the build target and overrides individual
 * settings in tiers using IsAtLeast comparisons. The memory-model and UI flags look up the current
 * Android device name in lists from MetaConstsManager, answering true when those constants are not
 * loaded.
 */
using UnityEngine;


public sealed class DeviceSettings : MonoSingletonAuto< DeviceSettings >
{
    bool audioIsAlreadyPlaying = false;
	
	/// <summary>
	/// Upper bound on feature cost: unlimited at or above the Initialise device threshold,
	/// otherwise the hardware score.
	/// </summary>
	int maxFeatureExpense = int.MaxValue;

	#region iOS specific things

    static readonly string lowMemFSDivisorPreferenceKey = "DS_LowMemFSDivisor";       

    
    public int GetMaxFeatureExpense()
    {
        return maxFeatureExpense;
    }
	
	public bool IsIPhone()
	{
        // Returns true only for the listed iDevice values; any other value, including one in
        // neither this list nor IsIPad's, returns false.
        switch (hardware.iosDevice)
        {
            case Hardware.iDevice.iPhone4:
			case Hardware.iDevice.iPhone4S:
            case Hardware.iDevice.iPhone5:
            case Hardware.iDevice.iPhone5C:
            case Hardware.iDevice.iPhone5S:
            case Hardware.iDevice.iPhone6:
            case Hardware.iDevice.iPhone6Plus:
            case Hardware.iDevice.iPodTouch5:
                return true;

			default:
				return false;
		}
	}

	public bool IsIPad()
	{
        switch (hardware.iosDevice)
        {
            case Hardware.iDevice.iPad2:
            case Hardware.iDevice.iPad3:
            case Hardware.iDevice.iPad4:
            case Hardware.iDevice.iPad5:
            case Hardware.iDevice.iPadAir2:
            case Hardware.iDevice.iPadMini1:
            case Hardware.iDevice.iPadMini2:
            case Hardware.iDevice.iPadMini3:
                return true;
            default:
                return false;
        }
	}


    public static bool IsJailBroken() {
        // Queries a Java class through Unity's Android bridge; the using block releases the
        // Java-side reference after the static call.
        using (AndroidJavaClass cls = new AndroidJavaClass("com.stericson.RootShell.RootShell")) {
            if (cls != null) { 
                return cls.CallStatic<bool>("isRootAvailable");
            }
        }
        return false;
    }

    #endregion
	
    public bool AudioIsAlreadyPlaying
	{
		get { return audioIsAlreadyPlaying; }
	}

    public static void ConfigureLibGC() { }

    #region hardware-sensitive defaults
	
    public bool IsMetalDevice()
    {
        return hardware.iosIsMetalDevice;
    }

    public bool UseSmallMemoryModel
    {
        get
        {
			string deviceName = "iPhone5";
			string[] list = null;

            if (MetaConstsManager.metaConsts == null)
            {
                return true;
            }
            deviceName = AndroidSystemInfo.Device;
			list = MetaConstsManager.metaConsts.devicesHiMemModel_Android;
            // The device gets the small memory model unless its name appears in the high-memory
            // list; a null metaConsts answers true before any lookup.
            return list.FindIndex(0, x => x == deviceName) == -1;
        }
    }

    public bool UseNonResidentUI
    {
        get
        {
			if(MetaConstsManager.metaConsts == null)
			{
				return true;
			}
			
			string deviceName = "iPhone5S";
			string[] list = MetaConstsManager.metaConsts.devicesNonResidentUI_iOS;

            deviceName = AndroidSystemInfo.Device;
			list = MetaConstsManager.metaConsts.devicesResidentUI_Android;

            // Returns true unless the device name is found in the Android resident-UI list.
            return list.FindIndex(0, x => x == deviceName) == -1;
        }
    }
    #endregion

    internal Hardware hardware;
    Hardware.BuildTargets currentBuildTarget;

    public Hardware.iDevice editorEmulateDevice;
    Hardware.iDevice forcedGameDevice;
    Hardware.iDevice currentDevice;

    public override void OnCreate()
    {
        hardware = new Hardware(forcedGameDevice);
        Initialise();
    }

    public void OnEnable()
    {
        // Set the quality level based on the current target
        SetQualityLevel();
    }

    public void OnDisable()
    {
        // Unity will automatically change the QualitySettings when the play mode is exited,
        // apply the default (level 0) so that these changes aren't saved
        // only needed in the editor - we'll do this every time we exit the player - demand placed on the
        // base application
        QualitySettings.SetQualityLevel(0, false);
    }

    public void Initialise()
    {
        // Repeat calls for an unchanged build target return here, so the settings below are
        // applied once per target.
        if (currentBuildTarget == Hardware.BuildTarget)
        {
            // already initialised to current configuration.
            return;
        }

        currentBuildTarget = Hardware.BuildTarget;

        currentDevice = hardware.iosDevice;


        // choose a quality level (either using the hardware score directly, or defer to the quality settings)
        SetQualityLevel();

        // Override values set via quality settings (or as a result of choosing a quality level earlier)
        QualitySettings.pixelLightCount = 1;

        // Tiers are chosen with IsAtLeast. At the threshold device and above, textures load at
        // full size; below it the texture limit of 1 halves every texture's resolution.
        if (hardware.IsAtLeast(Hardware.iDevice.iPad2))
        {
            QualitySettings.masterTextureLimit = 0;
        }
        else
        {
            QualitySettings.masterTextureLimit = 1;
        }

        if (hardware.IsAtLeast(Hardware.iDevice.iPhone4S))
        {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        }
        else
        {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        }

        if (hardware.IsAtLeast(Hardware.iDevice.iPhone5))
        {
            QualitySettings.antiAliasing = 0;
        }
        else if (hardware.IsAtLeast(Hardware.iDevice.iPad3))
        {
            QualitySettings.antiAliasing = 0;
        }
        else
        {
            QualitySettings.antiAliasing = 0;
        }

        QualitySettings.softVegetation = false;
        QualitySettings.shadowProjection = ShadowProjection.CloseFit;
        QualitySettings.shadowCascades = 1;
        QualitySettings.shadowDistance = 40;

        // Skinning quality steps down with the device: four bone weights on the highest tier, two
        // on the middle one, one below.
        if (hardware.IsAtLeast(Hardware.iDevice.iPhone5))
        {
            QualitySettings.blendWeights = BlendWeights.FourBones;
        }
        else if (hardware.IsAtLeast(Hardware.iDevice.iPad2))
        {
            QualitySettings.blendWeights = BlendWeights.TwoBones;
        }
        else
        {
            QualitySettings.blendWeights = BlendWeights.OneBone;
        }

        // With vSyncCount at 0, frame pacing follows Application.targetFrameRate instead of the
        // display refresh.
        QualitySettings.vSyncCount = 0;
        QualitySettings.lodBias = 1.0f;
        QualitySettings.maximumLODLevel = 0;
        QualitySettings.particleRaycastBudget = 256;

        if (hardware.IsAtLeast(Hardware.iDevice.iPad2))
        {
            maxFeatureExpense = int.MaxValue;
        }
        else
        {
            maxFeatureExpense = hardware.Score;
        }
		
        AudioSettings.outputSampleRate = 48000;
        
        // 1/50 gives 0.02 s physics steps, 50 per second. The maximum delta caps how much time one
        // frame may advance at about 0.333 s, which bounds the physics catch-up after a stall.
        Time.fixedDeltaTime = 1.0f / 50.0f;
        Time.maximumDeltaTime = 1.0f / 3.0f;
        Time.timeScale = 1.0f;
    }

    private void SetQualityLevel()
    {
        //set the quality levels by name, so we can order them to our taste
        string currentPlatform = System.Enum.GetName(typeof(Hardware.BuildTargets), currentBuildTarget);
        // Falls back to index 0 when no quality level name exactly matches the build target's enum
        // name, using a case-sensitive comparison.
        int currentQualtyIndex = 0;
        string[] names = QualitySettings.names;
        for (int i = 0; i < names.Length; ++i)
        {
            if (names[i].Equals(currentPlatform))
            {
                currentQualtyIndex = i;
                break;
            }
        }
        QualitySettings.SetQualityLevel(currentQualtyIndex, false);
    }

    public void ApplyTweakSheetProperties()
    {
        if (MetaConstsManager.metaConsts == null)
        {
            return;
        }
    }
    
}
