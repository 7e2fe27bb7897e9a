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

	public void Load(bool async)
	{
		throw new NotImplementedException();
	}

	public IEnumerator LoadAndYield(bool async)
	{
		throw new NotImplementedException();
	}

	public void Unload()
	{
		throw new NotImplementedException();
	}
}
