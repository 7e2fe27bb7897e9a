using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using ZALVATIA;

/// <summary>
/// Loading mode class for level loading
/// </summary>
public sealed class LevelModeLoading : LevelMode
{
    /// <summary>
    /// Called after loading mode initialised
    /// Starts level loading coroutine
    /// </summary>
    /// <param name="prevMode">Does not use</param>
    public override void Begin(int prevMode)
    {
        SceneGroup sceneGroup = LevelController.AttachedSceneGroup;
        if (sceneGroup != null) 
            StartCoroutine(LoadLevel(sceneGroup));
    }

    /// <summary>
    /// Level loading coroutine that sets up the level for playing
    /// Loads game assets and starts level
    /// </summary>
    /// <param name="scenes">Scene group belonging to the level</param>
    /// <returns></returns>
    private IEnumerator LoadLevel(SceneGroup scenes)
    {
        float minimumLoadingTime = 3f;
        Stopwatch loadTimer = new Stopwatch();
        bool levelLoadFinalised = false;
        EventSet.EventDelegate onLevelLoadFinalisedDel = (obj, args) => levelLoadFinalised = true;
        EventManager.AddListener("OnLevelLoadFinalised", onLevelLoadFinalisedDel);
        MissionManager.ShowDebugMenu = true;

        yield return Core.WaitForEndOfFrame;

        loadTimer.Start();

        // Call OnLevelLoadBegin to set up the HUD
        EventManager.BroadcastEvent("OnLevelLoadBegin", null, null);
        yield return Core.WaitForEndOfFrame;

		// Scene Loading
        if (scenes.LoadAsync())
        {
            while (!scenes.Loaded)
            {
                yield return Core.WaitForEndOfFrame;
            }
        }

        if (MonoSingleton<ActionController>.ValidInstance())
        {
			// AC : Intialise The ActionController
            yield return StartCoroutine(MonoSingleton<ActionController>.Instance.CreateLevel());
        }

										// Load commonly used weapon assets at this point so that the character spawn won't be delayed.
        yield return StartCoroutine(		MonoSingletonAuto<WeaponManager	>.Instance.LoadLevelWeaponsAsync(		));
		
		yield return StartCoroutine(		GameAssetManager	.LoadLevelCharactersAsync(			));


        yield return StartCoroutine(MonoSingletonAuto<WeaponManager>.Instance.LoadPlayerMetaWeaponAssetsAsync());
		
        HUD_3DSkillButton.Instance.InitialiseFromCards();

        WarmupDestructibles();
        yield return (Core.WaitForEndOfFrame);
        yield return StartCoroutine(Core.UnloadUnusedAssets());

        EventManager.BroadcastEvent("OnSceneReady", LevelController.Instance, null);

        // Wait for the level load to be finalised
        if (GameFlowController.Instance) {
            while (!levelLoadFinalised)
                yield return Core.WaitForEndOfFrame;
        }

		// Send 'level ready' broadcast
        EventManager.BroadcastEvent("OnLevelReady", LevelController.Instance, null);
        LevelController.EnableChildren(true);
        LevelController.EnableLoadDisabledChildren(true);
		
        HUD_3DSkillButton.Instance.LoadAbilityCards();
        LevelController.SetMode(LevelController.Mode.missionIntro);
        EventManager.RemoveListener("OnLevelLoadFinalised", onLevelLoadFinalisedDel);

        yield break;
    }

    /// <summary>
	/// Warnup damage levels before gameplay to that they can be loaded ahead of time during the loading screen before gameplay starts. 
	/// Destructables are level objects within the game scene that can be damaged (and destroyed if done enough damage)
    /// </summary>
    private void WarmupDestructibles()
    {
        // Gather all the objects we need to warm up
		
        List<GameObject> objectsToWarmup = new List<GameObject>();

        DamageLevel[] itr_dam = (Resources.FindObjectsOfTypeAll(typeof(DamageLevel))) as DamageLevel[];

        foreach (DamageLevel damLevel in itr_dam) {
            // next damage level only for root level objects, i.e no parent
            if (damLevel.gameObject.transform.parent == null && damLevel.nextDamageLevel != null && !objectsToWarmup.Contains(damLevel.nextDamageLevel)) objectsToWarmup.Add(damLevel.nextDamageLevel);
            if (damLevel.destroyedEffect != null && !objectsToWarmup.Contains(damLevel.destroyedEffect)) objectsToWarmup.Add(damLevel.destroyedEffect);
        }

        DestructibleGroup[] itr_destr = (Resources.FindObjectsOfTypeAll(typeof(DestructibleGroup))) as DestructibleGroup[];
        foreach (DestructibleGroup destructible in itr_destr) {
            // next damage level only for root level objects, i.e no parent
            if (destructible.gameObject.transform.parent == null && destructible.nextDamageLevel != null && !objectsToWarmup.Contains(destructible.nextDamageLevel)) objectsToWarmup.Add(destructible.nextDamageLevel);
            if (destructible.destroyedEffect != null && !objectsToWarmup.Contains(destructible.destroyedEffect)) objectsToWarmup.Add(destructible.destroyedEffect);
            if (destructible.halflifeEffect != null && !objectsToWarmup.Contains(destructible.halflifeEffect)) objectsToWarmup.Add(destructible.halflifeEffect);
        }
		
		// Get List of materials.
		List<Material> levelMaterials = new List<Material>();
		foreach(GameObject go in objectsToWarmup)
		{
			Renderer[] allRenderers = go.GetComponentsInChildren<Renderer>(true);

			foreach(Renderer renderer in allRenderers)
			{
				foreach(Material mat in renderer.sharedMaterials)
				{
					if(mat == null) continue;
					
					if(!levelMaterials.Contains(mat))
					{
						levelMaterials.Add(mat);
					}
				}
			}
		}
		// Texture properties to touch
		string[] texturestoTest = { "_MainTex" , "_Cube" , "_TransparencyLM" , "_DirtyLensTexture","_Mask" , "_DecalTex" };

		// Test each one
		foreach(Material material in levelMaterials)
		{
			foreach(string propName in texturestoTest)
			{
				if(material.HasProperty(propName))
				{
					Texture texture = material.GetTexture(propName);
					if(texture != null)
					{
						int testSize = texture.width;
					}
				}
			}
		}
    }
}
