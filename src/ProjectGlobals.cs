/*
 * Holds fixed project-wide names and start-up hooks. CreateManagers builds the manager singletons
 * one after another, then runs the core debug init and sets the frame-rate target;
 * OnGlobalScenesLoaded starts the transition manager; two methods return the scene partitions to
 * hide and to keep.
 */
using UnityEngine;

public static class ProjectGlobals 
{		
	/// <summary>
	/// Identification strings read through these read-only fields; TextDBName names the localised
	/// text database.
	/// </summary>
	public static readonly string CompanyName			= "ZALVATIA";
	public static readonly string ProjectName			= "CartelCrew";
	public static readonly string TextDBName			= "HeistLocalisedText";
	public static readonly string defaultLanguage		= "English";
	
	static Safeboxes dummySafeboxes = null;

	static bool forceLinkMethods = false;

	static ProjectGlobals()
	{
		if(forceLinkMethods)
		{
		}
	}

	/// <summary>
	/// Each manager is created through its auto-singleton in the listed order, and
	/// DebugGlobal.OnCoreInit runs only after all of them exist.
	/// </summary>
	public static void CreateManagers()
	{
		MonoSingletonAuto<LanguageManager>.Create();
		MonoSingletonAuto<TextManager>.Create();
		MonoSingletonAuto<ZALVATIAAnalyticsManager>.Create();
		MonoSingletonAuto<AnalyticsDataManager>.Create();
		MonoSingletonAuto<PurchaseManager>.Create();
		MonoSingletonAuto<ZALVATIAAdjustManager>.Create();
		MonoSingletonAuto<ZALVATIAGameThrive>.Create();
		MonoSingletonAuto<SceneManager>.Create();
		MonoSingletonAuto<EventManager>.Create();
		MonoSingletonAuto<AssetManager>.Create();
		MonoSingletonAuto<CameraManager>.Create();
		MonoSingletonAuto<LightManager>.Create();
		MonoSingletonAuto<EnemyManager>.Create();
		MonoSingletonAuto<OnGUIManager>.Create();
		MonoSingletonAuto<WeaponStatManager>.Create();
		MonoSingletonAuto<MissionManager>.Create();
		MonoSingletonAuto<ProfileManager>.Create();
		MonoSingletonAuto<WeaponDatabase>.Create();
		MonoSingletonAuto<ShaderManager>.Create();
		MonoSingletonAuto<PauseManager>.Create();
		MonoSingletonAuto<CoverPointManager>.Create();
		MonoSingletonAuto<ObjectiveManager>.Create();
		MonoSingletonAuto<CardDefinitionManager>.Create();
		MonoSingletonAuto<ItemManager>.Create();
		MonoSingletonAuto<MetaWeaponManager>.Create();
		MonoSingletonAuto<MetaAbilityManager>.Create();
		MonoSingletonAuto<ActionStageManager>.Create();
		MonoSingletonAuto<LootDropManager>.Create();
		MonoSingletonAuto<AudioListenerManager>.Create();
		MonoSingletonAuto<PlayerManager>.Create();
		MonoSingletonAuto<ZALVATIAAdManager>.Create();
		
		DebugGlobal.OnCoreInit();

		// allow unity to run at full speed so we can use ISkipOnFPSSpike (FPS throttler) to adapt to the user's system
		Application.targetFrameRate = 60;
	}

	public static void OnGlobalScenesLoaded()
	{
		// Runs once global scenes have loaded, not during CreateManagers.
		TransitionManager.Init();
	}

	public static PartitionID[] HidePartitions()
	{
		// A new empty array on each call, so there are no partitions to hide.
		return new PartitionID[0] {  };
	}

	public static PartitionID[] PersistentPartitions()
	{
		// Only scene groups persist; a new one-element array is returned on each call.
		return new PartitionID[1] { PartitionID.SceneGroups };
	}

	/// <summary>
	/// Holds no entries; only the two marker comments sit between the braces.
	/// </summary>
	public static string[] PrefabLinkGlobalStrings = { /** ProjectGlobalsBegin **/ /** ProjectGlobalsEnd **/ };
}
