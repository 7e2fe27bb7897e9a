/*
 * Keeps a fixed pool of asset slots, split into one contiguous index range per graphics type, with
 * a reference count for each slot. A single AssetManager load serves every caller that asks for
 * the same path. LoadAsset and PreLoadAsset claim a slot, evicting the least recently released
 * free slot in that type's range, and queue the path in cardLoadingAssets. AssetLoaded and
 * AssetPreLoaded run the queued callbacks and drop the entry. AddAsset and RemoveAsset then count
 * users, and the last removal unloads the asset and frees the slot. All path matching ignores
 * case, and OnCreate must fill the slots before any lookup dereferences them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CardAsset
{
	/// <summary>
	/// Empty means the slot is free; every lookup compares this path case-insensitively.
	/// </summary>
	public string assetPath;
	/// <summary>
	/// The slot can be chosen for eviction only while this is zero or less and loading is false.
	/// </summary>
	public int refCount;
	/// <summary>
	/// Set when a slot is claimed so that FindFreeAssetSlot skips it until AddAsset, RemoveAsset or
	/// ClearLoadingFlag clears it.
	/// </summary>
	public bool loading;
	/// <summary>
	/// Stamped from the manager's counter when the slot is freed; 0 means never released since
	/// OnCreate or UnloadAllAssets, so such slots are chosen first.
	/// </summary>
	public int releaseCount;
}

[Serializable]
public class CardLoadingAsset
{
	public string assetPath;
	/// <summary>
	/// Preload entries leave this list empty; load entries collect one delegate per LoadAsset call.
	/// </summary>
	public List<AssetManager.AssetLoadedDelegate> assetLoadedDelegates = new List<AssetManager.AssetLoadedDelegate>();
}

public class CardMaterialManager : MonoSingletonAuto<CardMaterialManager>
{
	const int maxSmallCardAssets = 120;
	const int maxLargeCardAssets = 4;
	const int maxMapIconAssets = 64;
	const int maxBuildingBannerAssets = 4;
	const int maxBuildingThumbnailAssets = 64;
	const int maxMapModelAssets = 64;
	const int maxCharHeadAssets = 35;
	/// <summary>
	/// Ten slots in total.
	/// </summary>
	const int maxSpinForCashUI = (3 * 3) + 1;
	/// <summary>
	/// 120+4+64+4+64+64+35+10 gives 365 slots.
	/// </summary>
	const int maxMaterials = maxSmallCardAssets + maxLargeCardAssets + maxMapIconAssets + maxBuildingBannerAssets + maxBuildingThumbnailAssets + maxMapModelAssets + maxCharHeadAssets + maxSpinForCashUI;

	const int smallCardStart = 0;
	const int largeCardStart = maxSmallCardAssets;
	/// <summary>
	/// The ranges are packed end to end: large 120, map icon 124, banner 188, thumbnail 192, map
	/// model 256, char head 320, spin-for-cash 355, with the last index 364.
	/// </summary>
	const int mapIconStart = largeCardStart + maxLargeCardAssets;
	const int buildingBannerStart = mapIconStart + maxMapIconAssets;
	const int buildingThumbnailStart = buildingBannerStart + maxBuildingBannerAssets;
	const int mapModelStart = buildingThumbnailStart + maxBuildingThumbnailAssets;
	const int charHeadStart = mapModelStart + maxMapModelAssets;
	const int spinForCashUIStart = charHeadStart + maxCharHeadAssets;

	public CardAsset[] cardAssets = new CardAsset[maxMaterials];

	public List<CardLoadingAsset> cardLoadingAssets = new List<CardLoadingAsset>();
	/// <summary>
	/// Number of preload entries still waiting; AddAssetPreLoading raises it and AssetPreLoaded
	/// lowers it.
	/// </summary>
	public int preLoadCount = 0;


	/// <summary>
	/// Starts at 1, so every freed slot ranks after never-used slots (stamp 0) and after slots
	/// freed earlier.
	/// </summary>
	private int releaseCount = 0;

	public override void OnCreate()
	{
		for (int i = 0; i < cardAssets.Length; i++)
		{
			CardAsset card = new CardAsset();
			card.assetPath = string.Empty;
			card.refCount = 0;
			card.loading = false;
			card.releaseCount = 0;
			cardAssets[i] = card;
		}

		releaseCount = 1;
		preLoadCount = 0;
	}

	/// <summary>
	/// Returns false only when the type's range has no evictable slot; a path that already holds a
	/// slot keeps it.
	/// </summary>
	public bool PreLoadAsset(string assetPath, CardDefinitionManager.CardGFXType gfxType)
	{
		int i = System.Array.FindIndex(cardAssets, 0, x => x.assetPath.ToLower() == assetPath.ToLower());
		if (i == -1)
		{
			int foundSlot = FindFreeAssetSlot(gfxType);
			if (foundSlot == -1)
			{
				// No spare slots
				return false;
			}

			if (foundSlot != -1)
			{
				CardAsset card = cardAssets[foundSlot];
				//remove any card that we are about to bin so it gets unloaded:
				if (card.assetPath != string.Empty)
				{
					AssetManager.UnloadAsset(card.assetPath);
				}
				card.assetPath = assetPath;
				// The count is reset and loading is set so that the new occupant cannot be evicted
				// again before AddAsset runs.
				card.refCount = 0;
				card.loading = true;

				cardAssets[foundSlot] = card;
			}
		}

		AssetRef assetRef = AssetManager.FindAssetByPartialPath(assetPath);

		// Both branches register the entry, but only a path with no pending request starts an
		// AssetManager load, so repeated requests share one load.
		if (cardLoadingAssets.FindIndex(x => x.assetPath.ToLower() == assetPath.ToLower()) != -1)
		{
			AddAssetPreLoading(assetPath);
		}
		else
		{
			AddAssetPreLoading(assetPath);

			AssetManager.LoadAsset(assetPath, AssetPreLoaded, true);
		}

		return true;
	}

	/// <summary>
	/// Claims a slot like PreLoadAsset, then calls the delegate at once if AssetManager already
	/// holds the asset; otherwise it queues the delegate and starts a load only for the first
	/// waiter.
	/// </summary>
	public bool LoadAsset(string assetPath, AssetManager.AssetLoadedDelegate assetLoadedDelegate, CardDefinitionManager.CardGFXType gfxType)
	{
		int i = System.Array.FindIndex(cardAssets, 0, x => x.assetPath.ToLower() == assetPath.ToLower());
		if (i == -1)
		{
			int foundSlot = FindFreeAssetSlot(gfxType);
			if (foundSlot == -1)
			{
				// No spare slots
				return false;
			}

			if (foundSlot != -1)
			{
				CardAsset card = cardAssets[foundSlot];
				//remove any card that we are about to bin so it gets unloaded:
				if (card.assetPath != string.Empty)
				{
					AssetManager.UnloadAsset(card.assetPath);
				}
				card.assetPath = assetPath;
				card.refCount = 0;
				card.loading = true;

				cardAssets[foundSlot] = card;
			}
		}

		AssetRef assetRef = AssetManager.FindAssetByPartialPath(assetPath);

		if (assetRef == null || assetRef.Asset == null)
		{
			if (cardLoadingAssets.FindIndex(x => x.assetPath.ToLower() == assetPath.ToLower()) != -1)
			{
				AddAssetLoading(assetPath, assetLoadedDelegate);
			}
			else
			{
				AddAssetLoading(assetPath, assetLoadedDelegate);
				AssetManager.LoadAsset(assetPath, AssetLoaded, true);
			}
		}
		else if (assetRef != null && assetRef.Asset != null)
		{
			assetLoadedDelegate(assetRef);
		}

		return true;
	}

	/// <summary>
	/// Runs every waiting delegate in the order they were added, then removes the entry; a path
	/// with no entry, for instance after Reset cleared the list, is ignored.
	/// </summary>
	public void AssetLoaded(AssetRef aref)
	{
		int i = cardLoadingAssets.FindIndex(x => x.assetPath.ToLower() == aref.AssetPath.ToLower());

		if (i != -1)
		{
			foreach (AssetManager.AssetLoadedDelegate del in cardLoadingAssets[i].assetLoadedDelegates)
			{
				del(aref);
			}

			cardLoadingAssets.RemoveAt(i);
		}
	}

	/// <summary>
	/// Does the same as AssetLoaded and also lowers preLoadCount, but only when an entry was found.
	/// </summary>
	public void AssetPreLoaded(AssetRef aref)
	{
		int i = cardLoadingAssets.FindIndex(x => x.assetPath.ToLower() == aref.AssetPath.ToLower());

		if (i != -1)
		{
			foreach (AssetManager.AssetLoadedDelegate del in cardLoadingAssets[i].assetLoadedDelegates)
			{
				del(aref);
			}

			cardLoadingAssets.RemoveAt(i);
			preLoadCount--;
		}
	}

	/// <summary>
	/// Duplicates are not filtered, so a delegate added twice for one path is called twice.
	/// </summary>
	private void AddAssetLoading(string assetPath, AssetManager.AssetLoadedDelegate del)
	{
		int i = cardLoadingAssets.FindIndex(x => x.assetPath.ToLower() == assetPath.ToLower());

		if (i != -1)
		{
			cardLoadingAssets[i].assetLoadedDelegates.Add(del);
		}
		else
		{
			CardLoadingAsset asset = new CardLoadingAsset();
			asset.assetPath = assetPath;
			asset.assetLoadedDelegates.Add(del);
			cardLoadingAssets.Add(asset);
		}
	}

	/// <summary>
	/// Creates an entry only if none exists, so preloading a path that is already pending leaves
	/// preLoadCount unchanged.
	/// </summary>
	private void AddAssetPreLoading(string assetPath)
	{
		int i = cardLoadingAssets.FindIndex(x => x.assetPath.ToLower() == assetPath.ToLower());

		if (i == -1) // if assets not found, add to list
		{
			CardLoadingAsset asset = new CardLoadingAsset();
			asset.assetPath = assetPath;
			cardLoadingAssets.Add(asset);

			preLoadCount++;
		}
	}

	public bool AreAssetsLoading()
	{
		return cardLoadingAssets.Count > 0;
	}

	public void UnLoadAsset(string assetPath)
	{
		AssetManager.UnloadAsset(assetPath);
	}

	/// <summary>
	/// Lets a claimed slot with no references become evictable again without AddAsset being called.
	/// </summary>
	public void ClearLoadingFlag(string assetPath)
	{
		int i = System.Array.FindIndex(cardAssets, 0, x => x.assetPath.ToLower() == assetPath.ToLower());
		if (i != -1)
		{
			cardAssets[i].loading = false;
		}
	}

	/// <summary>
	/// Among slots in the type's range with no references and no pending load, returns the one with
	/// the lowest releaseCount, or -1 if there is none. HUD shares the small-card range. Because
	/// the comparison is strict, ties go to the lowest index. For example, stamps 3, 0 and 1 pick
	/// the slot stamped 0. A type with no case leaves the range empty and yields -1.
	/// </summary>
	public int FindFreeAssetSlot(CardDefinitionManager.CardGFXType gfxType)
	{
		int lowest = int.MaxValue;
		int index = -1;

		int startIndex = 0;
		int maxAssets = 0;

		switch (gfxType)
		{
			case CardDefinitionManager.CardGFXType.Small:
				startIndex = smallCardStart;
				maxAssets = maxSmallCardAssets;
				break;
			case CardDefinitionManager.CardGFXType.Large:
				startIndex = largeCardStart;
				maxAssets = maxLargeCardAssets;
				break;
			case CardDefinitionManager.CardGFXType.HUD:
				startIndex = smallCardStart;
				maxAssets = maxSmallCardAssets;
				break;
			case CardDefinitionManager.CardGFXType.MapIcon:
				startIndex = mapIconStart;
				maxAssets = maxMapIconAssets;
				break;
			case CardDefinitionManager.CardGFXType.BuildingBanner:
				startIndex = buildingBannerStart;
				maxAssets = maxBuildingBannerAssets;
				break;
			case CardDefinitionManager.CardGFXType.BuildingThumbnail:
				startIndex = buildingThumbnailStart;
				maxAssets = maxBuildingThumbnailAssets;
				break;
			case CardDefinitionManager.CardGFXType.MapModel:
				startIndex = mapModelStart;
				maxAssets = maxMapModelAssets;
				break;
			case CardDefinitionManager.CardGFXType.CharHead:
				startIndex = charHeadStart;
				maxAssets = maxCharHeadAssets;
				break;
			case CardDefinitionManager.CardGFXType.SpinForCashUI:
				startIndex = spinForCashUIStart;
				maxAssets = maxSpinForCashUI;
				break;
		}

		for (int i = startIndex; i < (startIndex + maxAssets); i++)
		{
			if (cardAssets[i].refCount <= 0 && cardAssets[i].loading == false)
			{
				if (cardAssets[i].releaseCount < lowest)
				{
					lowest = cardAssets[i].releaseCount;
					index = i;
				}
			}
		}

		return index;
	}

	/// <summary>
	/// The path must already hold a slot; otherwise the asset is unloaded at once and false is
	/// returned.
	/// </summary>
	public bool AddAsset(string assetPath)
	{
		int i = System.Array.FindIndex(cardAssets, 0, x => x.assetPath.ToLower() == assetPath.ToLower());
		if (i != -1)
		{
			cardAssets[i].refCount++;
			cardAssets[i].loading = false;	// now we have refs, mark as loadeded
		}
		else
		{
			AssetManager.UnloadAsset(assetPath);
			return false;
		}

		return true;
	}

	public void RemoveAsset(string assetPath)
	{
		int i = System.Array.FindIndex(cardAssets, 0, x => x.assetPath.ToLower() == assetPath.ToLower());
		if (i != -1)
		{
			cardAssets[i].loading = false;
			// The count is clamped at zero. On reaching zero the slot takes the current counter
			// value and the counter advances, so with a counter of 5 the slot is stamped 5 and the
			// next release gets 6.
			cardAssets[i].refCount--;
			if (cardAssets[i].refCount < 0)
			{
				cardAssets[i].refCount = 0;
			}

			if (cardAssets[i].refCount == 0)
			{
				AssetManager.UnloadAsset(assetPath);
				cardAssets[i].assetPath = string.Empty;
				cardAssets[i].releaseCount = releaseCount;
				releaseCount++;
			}
		}
	}

	/// <summary>
	/// Requests still in flight lose their entries, so their later callbacks find nothing to run.
	/// </summary>
	public void Reset()
	{
		UnloadAllAssets();
		cardLoadingAssets.Clear();

		releaseCount = 1;
		preLoadCount = 0;
	}

	/// <summary>
	/// Empties every slot, including ones with references or pending loads, but leaves
	/// cardLoadingAssets and the counters alone.
	/// </summary>
	public void UnloadAllAssets()
	{
		for (int i = 0; i < cardAssets.Length; i++)
		{
			UnLoadAsset(cardAssets[i].assetPath);
			cardAssets[i].assetPath = string.Empty;
			cardAssets[i].refCount = 0;
			cardAssets[i].loading = false;
			cardAssets[i].releaseCount = 0;
		}
	}
}
