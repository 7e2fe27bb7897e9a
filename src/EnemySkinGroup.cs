/// <summary>
/// A data object linking a skin group to an asset path
/// </summary>
public class EnemySkinGroup
{
    /// <summary>
    /// The skin group key
    /// </summary>
    public string groupKey;
    /// <summary>
    /// An array of asset paths mapped to the key
    /// </summary>
    public string[] assetPaths;
}
