using System;

/// <summary>
/// A handle to an asset that AssetManager has loaded or is loading.
/// </summary>
public class AssetRef
{
	public string AssetPath { get; private set; }
	public UnityEngine.Object Asset { get; internal set; }
	public bool Loaded { get; internal set; }

	/// <summary>How many loads hold this asset; AssetManager lets it go at zero.</summary>
	internal int refCount;

	internal AssetRef(string assetPath)
	{
		AssetPath = assetPath;
	}

	public void UnloadAsset()
	{
		AssetManager.UnloadAsset(this);
	}
}
