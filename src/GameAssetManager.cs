/*
 * Coroutines that unload and load a level's character assets and preload map building assets. Each
 * step is started with StartCoroutine and yielded on, so the enemy, weapon and PVP unloads, and
 * the player, enemy and PVP loads, finish one after another in the order shown. Building preload
 * gathers material paths from the profile's plots plus the fixed prefab list, can keep them
 * resident in a blob, then waits for the card material manager's preloads to finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameAssetManager : MonoSingletonAuto<GameAssetManager>
{
	AssetBlob uiResidentAssets = null;

	public IEnumerator TryUnloadLevelAssets()
	{
		yield return StartCoroutine(EnemyManager.Instance.UnloadEnemies_Async());
		yield return StartCoroutine(WeaponManager.Instance.UnloadLevelWeapons_Async());
		yield return GameAssetManager.Instance.StartCoroutine(PVPManager.Instance.UnloadPVPEnemyAssets_Async());
	}

	public static IEnumerator LoadLevelCharactersAsync()
	{
		string tutorialEvent = "firstPlay";

		// A null result means the firstPlay tutorial is not active, so the normal player is
		// loaded; otherwise the tutorial player is loaded.
		TutorialEventManager.TutorialData tutorialData = TutorialEventManager.Instance.GetActive(tutorialEvent);

		if (tutorialData == null)
		{
			yield return GameAssetManager.Instance.StartCoroutine(PlayerManager.Instance.LoadPlayer_Async(CraftCharacterContext.Player));
		}
		else
		{
			yield return GameAssetManager.Instance.StartCoroutine(PlayerManager.Instance.LoadTutorialPlayer_Async(CraftCharacterContext.Player));
		}
		yield return GameAssetManager.Instance.StartCoroutine(EnemyManager.Instance.LoadEnemies_Async());
		yield return GameAssetManager.Instance.StartCoroutine(PVPManager.Instance.LoadPVPEnemyAssets_Async());
	}
	public IEnumerator PreloadMapBuildings()
	{
		//collect all plot preview
		List<string> allPreloadBuildings = new List<string>();

		if(MonoSingletonAuto<ProfileManager>.Instance.Plots != null)
		{
			foreach (MetaPlot plotData in MonoSingletonAuto<ProfileManager>.Instance.Plots)
			{
				MapPlotBuildings.Info buildingInfo = MapPlotBuildings.GetFromExternalID(plotData.ExternalID);

				if (buildingInfo != null)
				{
					string neededCard = buildingInfo.neededCard;
					string filenumber = buildingInfo.modelV2;

					string materialPath = CardDefinitionManager.Instance.RequestCardImageMaterialPath(neededCard, CardDefinitionManager.CardGFXType.MapModel, filenumber);
					allPreloadBuildings.Add(materialPath);					
				}
			}
		}

		//...and the prefab assets
		foreach (string mapModelPrefabString in MetaConstsManager.metaConsts.mapModelPrefabs_v108)
		{
			allPreloadBuildings.Add(mapModelPrefabString);
		}

		// The new blob is fully loaded before the old one is swapped out and unloaded, so assets
		// shared by both stay loaded across the swap.
		if(!DeviceSettings.Instance.UseNonResidentUI)
		{
			//load those assets in a blob
			AssetBlob assetBlob = new AssetBlob(allPreloadBuildings);
			yield return StartCoroutine(assetBlob.LoadAndYield(false));
			AssetBlob previousBlob = uiResidentAssets;
			uiResidentAssets = assetBlob;
			//...those assets are now resident in our asset manager
			if (previousBlob != null)
			{
				previousBlob.Unload();
			}
		}

		//...but we need to tell the material material manager to load its textures to save time later
		foreach (string asset in allPreloadBuildings)
		{
			// Preloading starts for every path whether or not a blob was made, and the loop below
			// polls once per frame until preLoadCount reaches zero.
			CardMaterialManager.Instance.PreLoadAsset(asset, CardDefinitionManager.CardGFXType.MapModel);
		}

		//...and hold off until those are loaded too
		while (CardMaterialManager.Instance.preLoadCount > 0)
			yield return null;
	}
}
