using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZALVATIA;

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

	// Loaded assets by lower-case path.
	private static Dictionary<string, AssetRef> assets = new Dictionary<string, AssetRef>();
	private static AssetList packageAssetList;

	private string loadPolicy = string.Empty;
	private float contentProgress;

	public static AssetRef LoadAsset(string assetPath)
	{
		return LoadAsset(assetPath, null, false);
	}

	public static AssetRef LoadAsset(string assetPath, bool async)
	{
		return LoadAsset(assetPath, null, async);
	}

	/// <summary>
	/// Adds a reference to the asset, loading it now or (async) over the next frame; onLoaded is
	/// called once it is loaded.
	/// </summary>
	public static AssetRef LoadAsset(string assetPath, AssetLoadedDelegate onLoaded, bool async)
	{
		string key = assetPath.ToLower();
		AssetRef assetRef;
		if (!assets.TryGetValue(key, out assetRef))
		{
			assetRef = new AssetRef(assetPath);
			assets[key] = assetRef;
			if (async && Instance.loadPolicy != "sync")
			{
				Instance.StartCoroutine(LoadOverFrames(assetRef));
			}
			else
			{
				LoadNow(assetRef);
			}
		}
		assetRef.refCount++;
		if (onLoaded != null)
		{
			Instance.StartCoroutine(CallWhenLoaded(assetRef, onLoaded));
		}
		return assetRef;
	}

	private static IEnumerator LoadOverFrames(AssetRef assetRef)
	{
		yield return null;
		LoadNow(assetRef);
	}

	private static IEnumerator CallWhenLoaded(AssetRef assetRef, AssetLoadedDelegate onLoaded)
	{
		while (!assetRef.Loaded)
		{
			yield return null;
		}
		onLoaded(assetRef);
	}

	/// <summary>
	/// Loads through the engine's Resources, from the resource path that the package's asset list
	/// gives (else the path itself), without extension, as the type its extension names.
	/// </summary>
	private static void LoadNow(AssetRef assetRef)
	{
		AssetInfo info = FindListedAsset(assetRef.AssetPath);
		string path = info != null ? info.destinationPath : assetRef.AssetPath;
		string extension = Path.GetExtension(path).ToLower();
		Type type = typeof(UnityEngine.Object);
		if (extension == ".mat")
		{
			type = typeof(Material);
		}
		else if (extension == ".png" || extension == ".tga" || extension == ".jpg")
		{
			type = typeof(Texture2D);
		}
		else if (extension == ".prefab")
		{
			type = typeof(GameObject);
		}
		else if (extension == ".txt" || extension == ".json" || extension == ".bytes" || extension == ".csv")
		{
			type = typeof(TextAsset);
		}
		if (extension.Length > 0)
		{
			path = path.Substring(0, path.Length - extension.Length);
		}
		assetRef.Asset = Resources.Load(path, type);
		assetRef.Loaded = true;
	}

	public static void UnloadAsset(string assetPath)
	{
		AssetRef assetRef;
		if (assets.TryGetValue(assetPath.ToLower(), out assetRef))
		{
			UnloadAsset(assetRef);
		}
	}

	/// <summary>
	/// Drops one reference; the last one lets the asset go.
	/// </summary>
	public static void UnloadAsset(AssetRef assetRef)
	{
		assetRef.refCount--;
		if (assetRef.refCount <= 0)
		{
			assets.Remove(assetRef.AssetPath.ToLower());
			assetRef.Asset = null;
			assetRef.Loaded = false;
		}
	}

	public static AssetRef FindAsset(string assetPath)
	{
		AssetRef assetRef;
		assets.TryGetValue(assetPath.ToLower(), out assetRef);
		return assetRef;
	}

	/// <summary>
	/// The first loaded asset whose path contains partialPath (case aside).
	/// </summary>
	public static AssetRef FindAssetByPartialPath(string partialPath)
	{
		string lookup = partialPath.ToLower();
		foreach (KeyValuePair<string, AssetRef> kv in assets)
		{
			if (kv.Key.Contains(lookup))
			{
				return kv.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Whether the package lists the asset or the engine's resources hold it.
	/// </summary>
	public static bool AssetExists(string assetPath)
	{
		if (FindListedAsset(assetPath) != null)
		{
			return true;
		}
		string extension = Path.GetExtension(assetPath);
		return Resources.Load(assetPath.Substring(0, assetPath.Length - extension.Length)) != null;
	}

	/// <summary>
	/// The package's asset list (the resource "AssetList", as JSON), read once; null when none ships.
	/// </summary>
	private static AssetList PackageAssetList()
	{
		if (packageAssetList == null)
		{
			TextAsset listText = Resources.Load("AssetList", typeof(TextAsset)) as TextAsset;
			if (listText == null)
			{
				return null;
			}
			packageAssetList = AssetList.DeSerialize(listText.text);
			packageAssetList.BuildAssetMaps();
		}
		return packageAssetList;
	}

	private static AssetInfo FindListedAsset(string assetPath)
	{
		AssetList list = PackageAssetList();
		return list != null ? list.FindAsset(assetPath) : null;
	}

	/// <summary>
	/// "sync" loads every asset at once, async requests too; any other policy loads as asked.
	/// </summary>
	public void SetLoadPolicy(string loadPolicy)
	{
		this.loadPolicy = loadPolicy ?? string.Empty;
	}

	/// <summary>
	/// Copies the package's local bundle files (from the data folder) that local storage lacks, a
	/// file a frame. onResult gets successStartingInstall when there is something to copy, then
	/// successComplete, or failLimitedPackageMode when a file of the package is missing.
	/// </summary>
	public void InstallPackageFilesToLocalStorage(Action<ContentUpdateResult> onResult)
	{
		StartCoroutine(InstallPackageFiles(onResult));
	}

	private IEnumerator InstallPackageFiles(Action<ContentUpdateResult> onResult)
	{
		contentProgress = 0.0f;
		List<string> toCopy = new List<string>();
		AssetList list = PackageAssetList();
		if (list != null)
		{
			foreach (AssetInfo info in list.assetInfo)
			{
				if (info.localAsset && !info.runtimeCreated && !File.Exists(Path.Combine(Application.persistentDataPath, info.LocalBundlePath())))
				{
					toCopy.AddUnique(info.LocalBundlePath());
				}
			}
		}

		if (toCopy.Count > 0)
		{
			onResult(ContentUpdateResult.successStartingInstall);
		}
		for (int i = 0; i < toCopy.Count; i++)
		{
			string source = Path.Combine(Application.dataPath, toCopy[i]);
			if (!File.Exists(source))
			{
				onResult(ContentUpdateResult.failLimitedPackageMode);
				yield break;
			}
			string destination = Path.Combine(Application.persistentDataPath, toCopy[i]);
			Directory.CreateDirectory(Path.GetDirectoryName(destination));
			File.Copy(source, destination, true);
			contentProgress = (float)(i + 1) / toCopy.Count;
			yield return null;
		}
		contentProgress = 1.0f;
		onResult(ContentUpdateResult.successComplete);
	}

	public float NormalisedContentProgress()
	{
		return contentProgress;
	}
}
