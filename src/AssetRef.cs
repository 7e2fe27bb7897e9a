using System;

/// <summary>
/// A handle to an asset that AssetManager has loaded or is loading.
/// </summary>
public class AssetRef
{
	public string AssetPath { get; private set; }
	public UnityEngine.Object Asset { get; private set; }
	public bool Loaded { get; private set; }

	public void UnloadAsset()
	{
		throw new NotImplementedException();
	}
}
