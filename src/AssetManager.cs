using System;
using UnityEngine;

/// <summary>
/// Loads and unloads the game's assets (from asset bundles or the packaged content), finds loaded
/// ones by path, and installs the package's content files to local storage.
/// </summary>
public class AssetManager : MonoSingletonAuto<AssetManager>
{
	/// <summary>Callers compare with >= failLimitedPackageMode, so the failures come last.</summary>
	public enum ContentUpdateResult
	{
		successComplete,
		successStartingInstall,
		failLimitedPackageMode
	}

	public delegate void AssetLoadedDelegate(AssetRef assetRef);

	public bool useAssetBundles;
	public bool throwOnNullBundle_FILE;

	public static AssetRef LoadAsset(string assetPath)
	{
		throw new NotImplementedException();
	}

	public static AssetRef LoadAsset(string assetPath, bool async)
	{
		throw new NotImplementedException();
	}

	public static AssetRef LoadAsset(string assetPath, AssetLoadedDelegate onLoaded, bool async)
	{
		throw new NotImplementedException();
	}

	public static void UnloadAsset(string assetPath)
	{
		throw new NotImplementedException();
	}

	public static void UnloadAsset(AssetRef assetRef)
	{
		throw new NotImplementedException();
	}

	public static AssetRef FindAsset(string assetPath)
	{
		throw new NotImplementedException();
	}

	public static AssetRef FindAssetByPartialPath(string partialPath)
	{
		throw new NotImplementedException();
	}

	public static bool AssetExists(string assetPath)
	{
		throw new NotImplementedException();
	}

	public void SetLoadPolicy(string loadPolicy)
	{
		throw new NotImplementedException();
	}

	public void InstallPackageFilesToLocalStorage(Action<ContentUpdateResult> onResult)
	{
		throw new NotImplementedException();
	}

	public float NormalisedContentProgress()
	{
		throw new NotImplementedException();
	}
}
