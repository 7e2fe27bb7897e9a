/*
 * Holds debug flags on a singleton and copies them into other game systems. OnCoreInit forces
 * three flags on, then pushes all of them out; OnWillSaveScene resets the flags before a scene
 * save; PropDebugTweaks copies one configuration value into the asset manager.
 */
using UnityEngine;

public class DebugGlobal : MonoSingleton<DebugGlobal>
{
	public bool forceAssetBundles;
	public bool force512Scenes;
	public bool showDebugMissions;
	public bool enableInactivityTimeOut;
	public bool enableOffers;
	public bool dumpUI;
	public bool newTutorial = true;

	public static void OnCoreInit( )
	{
		// With no valid DebugGlobal instance this returns early, so the other managers keep their
		// own settings.
		if( !MonoSingleton<DebugGlobal>.ValidInstance( true ) )
			return;

		// These overwrite the inspector values before the push below, so these three always reach
		// the managers as true.
		MonoSingleton<DebugGlobal>.Instance.newTutorial = true;
		MonoSingleton<DebugGlobal>.Instance.enableInactivityTimeOut = true;
		MonoSingleton<DebugGlobal>.Instance.enableOffers = true;
		
		MonoSingletonAuto<AssetManager>.Instance.useAssetBundles = MonoSingleton<DebugGlobal>.Instance.forceAssetBundles;
		MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial = MonoSingleton<DebugGlobal>.Instance.newTutorial;
		MonoSingletonAuto<SceneManager>.Instance.debugForce512Scenes = MonoSingleton<DebugGlobal>.Instance.force512Scenes;
		MonoSingleton<GameFlowController>.Instance.enableInactivityTimeOut = MonoSingleton<DebugGlobal>.Instance.enableInactivityTimeOut;
		MonoSingletonAuto<OfferManager>.Instance.enableOffers = MonoSingleton<DebugGlobal>.Instance.enableOffers;
	}

	public void OnWillSaveScene( )
	{
		forceAssetBundles = false;
		// Unlike the other flags, newTutorial resets to true, matching its field default.
		newTutorial = true;
		force512Scenes = false;
		showDebugMissions = false;
		enableInactivityTimeOut = false;
		enableOffers = false;
		dumpUI = false;
	}

	public static void PropDebugTweaks()
	{
		if (!MonoSingleton<DebugGlobal>.ValidInstance(true))
			return;
		MonoSingletonAuto <AssetManager>.Instance.throwOnNullBundle_FILE = MetaConstsManager.metaConsts.assetManagerThrowOnNullBundle_FILE;
	}
}
