/*
 * Base for an asset-bundle loading step that is polled as an AsyncLoadEnumerator. Each
 * HasReachedThreshold call adds Time.deltaTime to ProgressTimer. On the first call where the
 * subclass's IsReady2 is true, it also calls Load and marks the step loaded. Subclasses fill in
 * Bundle and Error, and IsDone only reports whether Load has run.
 */
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleOperation : AsyncLoadEnumerator
    {
        private bool loaded;

        private string bundleName;
        private AssetBundleHandle bundle; 
        private string error; 


        // ----------------------------------------------
        public abstract string GetBundleName();
        protected abstract bool IsReady2 { get; }
        protected abstract void Load();


        // ----------------------------------------------
        public AssetBundleOperation(string bundleName)
        {
            this.BundleName = bundleName;
        }


        // ----------------------------------------------
        public override bool IsDone()
        {
            return loaded;
        }


        // ----------------------------------------------
        public string BundleName { get => bundleName; private set => bundleName = value; }


        // ----------------------------------------------
        public override bool HasReachedThreshold()
        {
            if (!loaded && IsReady2)
            {
                Load();
                // The flag is set after Load, so Load runs at most once.
                loaded = true;
            }

            ProgressTimer += Time.deltaTime;

            // Returns true while still waiting and false from the call on which Load runs.
            return !loaded;
        }


        // ----------------------------------------------
        public AssetBundleHandle Bundle { get => bundle; protected set => bundle = value; }
        public string Error { get => error; protected set => error = value; }
    }
}
