/*
 * Defines the fixed bundle entry for the manifest hash, with its name, asset path and Url value.
 */
namespace AssetBundles
{
    public static class AssetManifestHashConfig
    {
        public static AssetBundleEntry ManifestHash = new AssetBundleEntry
        {
            Name = "asset_manifest_hash",
            Hash = "Assets/AssetBundleManifestHash.txt",
            Url = "AssetBundleManifestHash"
        };
    }
}
