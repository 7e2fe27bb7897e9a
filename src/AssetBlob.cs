using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A batch of assets loaded and unloaded together through AssetManager.
/// </summary>
public class AssetBlob
{
	public delegate void LoadedDelegate(AssetBlob assetBlob);

	private List<string> assetPaths = new List<string>();

	public object UserParameter;
	public LoadedDelegate OnLoadedCallback;

	public AssetBlob()
	{
	}

	public AssetBlob(IEnumerable<string> assetPaths)
	{
		this.assetPaths.AddRange(assetPaths);
	}

	public void AddAsset(string assetPath)
	{
		assetPaths.Add(assetPath);
	}

	public void AddAssets(IEnumerable<string> assetPaths)
	{
		this.assetPaths.AddRange(assetPaths);
	}

	private List<AssetRef> assetRefs = new List<AssetRef>();

	/// <summary>
	/// Loads every asset of the blob; OnLoadedCallback is called once all are loaded.
	/// </summary>
	public void Load(bool async)
	{
		MonoSingletonAuto<AssetManager>.Instance.StartCoroutine(LoadAndYield(async));
	}

	public IEnumerator LoadAndYield(bool async)
	{
		foreach (string assetPath in assetPaths)
		{
			assetRefs.Add(AssetManager.LoadAsset(assetPath, async));
		}
		foreach (AssetRef assetRef in assetRefs)
		{
			while (!assetRef.Loaded)
			{
				yield return null;
			}
		}
		if (OnLoadedCallback != null)
		{
			OnLoadedCallback(this);
		}
	}

	public void Unload()
	{
		foreach (AssetRef assetRef in assetRefs)
		{
			assetRef.UnloadAsset();
		}
		assetRefs.Clear();
	}
}
