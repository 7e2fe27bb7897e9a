/*
 * Holds a serializable catalogue of asset records and indexes them for lookup. AssetInfo describes
 * one asset's bundle path, source and destination paths, GUID and dependency bundles, and splits
 * the bundle path into folder and name. AssetList round-trips through JSON via ZalleLix.
 * BuildAssetMaps must be called after loading or editing the list, because both Find methods read
 * dictionaries that stay null until then.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace ZALVATIA
{
    [Serializable]
    public sealed class AssetInfo
    {
        public string bundlePath;
        public string sourcePath;
        public string destinationPath;
        public string guid;
        public List<string> dependencyBundles;
        public bool localAsset;
        public bool compressedAsset;

        /// <summary>
        /// Marked NonSerialized, so serializers that honour the attribute leave it out and a
        /// deserialized record reads false.
        /// </summary>
        [NonSerialized]
        public bool runtimeCreated = false;

        public AssetInfo(string bundle, string srcPath, string dstPath, string strguid, string[] dependencies, bool local, bool compressed, bool _runtimeCreated)
        {
            bundlePath = bundle;
            sourcePath = srcPath;
            destinationPath = dstPath;
            guid = strguid;
            localAsset = local;
            compressedAsset = compressed;
            // The dependency array is copied into a new list; passing null makes the List
            // constructor throw ArgumentNullException.
            dependencyBundles = new List<string>(dependencies);
            runtimeCreated = _runtimeCreated;
        }

        public AssetInfo()
        {
        }
        public string BundleFolder()
        {
            // Example: "a/b/c" gives "a/b". With no slash, LastIndexOf returns -1 and Substring
            // throws.
            int idxLastSlash = bundlePath.LastIndexOf("/");
            return bundlePath.Substring(0, idxLastSlash);
        }

        public string BundleName()
        {
            // Example: "a/b/c" gives "c". With no slash, the index is -1 and the whole path is
            // returned.
            int idxLastSlash = bundlePath.LastIndexOf("/");
            return bundlePath.Substring(idxLastSlash + 1, bundlePath.Length - idxLastSlash - 1);
        }

        public string BundlePath()
        {
            return bundlePath;
        }

        public string LocalBundlePath()
        {
            return bundlePath;
        }

        /// <summary>
        /// Builds a record outside the catalogue: source and destination are both the given path,
        /// the bundle is the fixed marker text, the GUID is empty, there are no dependencies, and
        /// the record is flagged local, uncompressed and runtime-created.
        /// </summary>
        public static AssetInfo CreateRuntimeAssetInfo(string asset)
        {
            string loadAssetPath = asset;
            string resourcePath = loadAssetPath;

            return new AssetInfo
                (
                    "RUNTIME CREATED",
                    loadAssetPath,
                    resourcePath,
                    string.Empty,
                    new string[0],
                    true,
                    false,
                    true
                );
        }

        public void Log()
        {
        }
    }

    public sealed class AssetList
    {
        Dictionary<string, AssetInfo> assetNameToAssetMap = null;
        Dictionary<string, AssetInfo> assetGUIDToAssetMap = null;
        Dictionary<string, AssetInfo> assetBundleNameToAssetMap = null;
        Dictionary<string, AssetInfo> assetBundleLocalNameToAssetMap = null;

        public int dataVersion = -1;
        public List<AssetInfo> assetInfo = new List<AssetInfo>();

        public void Log()
        {
            foreach (AssetInfo asset in assetInfo)
            {
                asset.Log();
            }
        }

        public AssetInfo FindAsset(string asset)
        {
            AssetInfo assetInfo = null;
            // Lookups are lower-cased, matching source-path keys. GUID keys are stored as given,
            // so only GUIDs stored in lower case can be found this way.
            string lookup = asset.ToLower();

            if (!assetNameToAssetMap.TryGetValue(lookup, out assetInfo))
            {
                assetGUIDToAssetMap.TryGetValue(lookup, out assetInfo);
            }
            return assetInfo;
        }

        public AssetInfo FindAssetInfoByBundle(string asset)
        {
            AssetInfo assetInfo = null;
            // Bundle lookups are case-sensitive, and LocalBundlePath returns bundlePath, so both
            // maps hold the same keys.
            if (!assetBundleNameToAssetMap.TryGetValue(asset, out assetInfo))
            {
                assetBundleLocalNameToAssetMap.TryGetValue(asset, out assetInfo);
            }
            return assetInfo;
        }
        public static string Serialize(AssetList assetList)
        {
            string assetListJson = ZalleLix.ToJson(assetList, ZalleLix.JsonLib.LitJson);
            return assetListJson;
        }

        public static AssetList DeSerialize(string jsonString)
        {
            // Reads with FastJson, while Serialize writes with LitJson; no asset maps exist on the
            // returned list until BuildAssetMaps runs.
            AssetList assetList = ZalleLix.ToObject<AssetList>(jsonString, ZalleLix.JsonLib.FastJson);
            return assetList;
        }

        public void BuildAssetMaps()
        {
            assetNameToAssetMap = new Dictionary<string, AssetInfo>();
            assetGUIDToAssetMap = new Dictionary<string, AssetInfo>();
            assetBundleNameToAssetMap = new Dictionary<string, AssetInfo>();
            assetBundleLocalNameToAssetMap = new Dictionary<string, AssetInfo>();

            foreach (AssetInfo asset in assetInfo)
            {
                // Duplicate source paths or GUIDs keep the last record in the list.
                string lookup = asset.sourcePath.ToLower();
                assetNameToAssetMap[lookup] = asset;
                assetGUIDToAssetMap[asset.guid] = asset;

                // Duplicate bundle paths keep the first record, so bundle lookups return the
                // earliest asset in each bundle.
                if (!assetBundleNameToAssetMap.ContainsKey(asset.bundlePath))
                {
                    assetBundleNameToAssetMap[asset.bundlePath] = asset;
                }
                if (!assetBundleLocalNameToAssetMap.ContainsKey(asset.LocalBundlePath()))
                {
                    assetBundleLocalNameToAssetMap[asset.LocalBundlePath()] = asset;
                }
            }
        }
    }
}
