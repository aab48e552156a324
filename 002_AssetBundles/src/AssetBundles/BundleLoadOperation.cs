/*
 * Loads one asset out of a bundle of a depot folder. Each poll (TryLoadManifestHash) returns true
 * while the bundle, or a bundle it depends on, is still downloading; once it is loaded the asset
 * is taken out of it, and once the bundle has failed Error holds why. Either way the operation is
 * then done.
 */
using System;

namespace AssetBundles
{
    public class BundleLoadOperation : AssetLoaderBase
    {
        protected readonly int FolderIndex;
        protected readonly string AssetName;
        protected readonly Type AssetType;
        private UnityEngine.Object asset;
        private bool finished;

        public string AssetBundleName { get; private set; }
        public string Error { get; private set; }

        public BundleLoadOperation(int index, string bundleName, string assetName, Type assetType)
        {
            FolderIndex = index;
            AssetBundleName = bundleName;
            AssetName = assetName;
            AssetType = assetType;
        }

        /// <summary>
        /// True while still waiting for the bundle; false once the asset is taken out or the
        /// bundle failed.
        /// </summary>
        public virtual bool TryLoadManifestHash()
        {
            if (finished)
            {
                return false;
            }
            string error;
            AssetBundleHandle bundle = AssetBundleManager.GetLoadedAssetBundle(AssetBundleName, out error);
            if (error != null)
            {
                Error = error;
                finished = true;
                return false;
            }
            if (bundle == null)
            {
                return true;
            }
            asset = bundle.Bundle.LoadAsset(AssetName, AssetType);
            if (asset == null)
            {
                Error = "asset " + AssetName + " not found in bundle " + AssetBundleName;
            }
            finished = true;
            return false;
        }

        public override bool HasReachedThreshold()
        {
            return TryLoadManifestHash();
        }

        public override bool IsDone()
        {
            return finished;
        }

        /// <summary>
        /// True only on failure.
        /// </summary>
        public override bool IsReady()
        {
            return finished && Error != null;
        }

        public override string GetLoadingText()
        {
            return AssetBundleName;
        }

        public override T GetAsset<T>()
        {
            return asset as T;
        }
    }
}
