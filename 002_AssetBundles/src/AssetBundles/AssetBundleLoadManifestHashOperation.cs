/*
 * Extends a bundle load operation for the manifest-hash bundle. When the base call returns false
 * and no error is set, it reads the loaded TextAsset and saves its text in PlayerPrefs under a key
 * built from the bundle name. It returns true only when the base call does.
 */
namespace AssetBundles
{
    public class AssetBundleLoadManifestHashOperation : BundleLoadOperation
    {
        public AssetBundleLoadManifestHashOperation(int index, string bundleName, string assetName, System.Type assetType) : base(index, bundleName, assetName, assetType)
        {
        }

        public override bool TryLoadManifestHash()
        {
            if (!base.TryLoadManifestHash())
            {
                if (Error != null)
                {
                    return false;
                }

                var hashAsset = GetAsset<UnityEngine.TextAsset>();
                if (hashAsset != null)
                {
                    // The key comes from AssetBundleManager for this bundle name, so each bundle
                    // keeps its own stored hash.
                    UnityEngine.PlayerPrefs.SetString(AssetBundleManager.GetAssetBundleManifestPrefsKey(AssetBundleName), hashAsset.text);
                    // Save writes the preferences to disk at once.
                    UnityEngine.PlayerPrefs.Save();
                }
                else
                {
                    UnityEngine.Debug.LogError("AssetBundleLoadManifestHashBundleOperation: Could not get asset bundle manifest hash from remote hash container bundle.");
                }

                // Returns false even after the hash has been stored.
                return false;
            }
            return true;
        }
    }
}
