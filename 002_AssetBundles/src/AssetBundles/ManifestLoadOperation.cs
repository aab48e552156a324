/*
 * Loads the AssetBundleManifest of a depot folder out of the folder's manifest bundle;
 * AssetBundleManager.Initialize starts it and keeps the manifest it brings.
 */
using System;

namespace AssetBundles
{
    public class ManifestLoadOperation : BundleLoadOperation
    {
        public ManifestLoadOperation(int index, string bundleName, string assetName, Type assetType) : base(index, bundleName, assetName, assetType)
        {
        }
    }
}
