/*
 * Waits for the bundle holding a scene and then loads the scene (added to the open scenes or
 * replacing them), at once or, when not asked to load it now, held until the pending scenes are
 * activated. Done once the scene has loaded, or at once when the bundle
 * failed; IsReady is true only on failure.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class LevelLoadOperation : AsyncLoadEnumerator
    {
        private readonly string bundleName;
        private readonly string levelName;
        private readonly bool isAdditive;
        private readonly bool loadLevel;
        private AsyncOperation request;
        private string error;
        private bool bundleReady;

        public LevelLoadOperation(string assetBundleName, string levelName, bool isAdditive, bool loadLevel)
        {
            bundleName = assetBundleName;
            this.levelName = levelName;
            this.isAdditive = isAdditive;
            this.loadLevel = loadLevel;
        }

        public override bool HasReachedThreshold()
        {
            if (error != null || request != null || bundleReady)
            {
                return request != null && !request.isDone;
            }
            AssetBundleHandle bundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out error);
            if (error != null)
            {
                return false;
            }
            if (bundle == null)
            {
                return true;
            }
            bundleReady = true;
            request = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (!loadLevel && request != null)
            {
                // held until AssetBundleManager.ActivatePendingRequests lets the pending scenes in
                request.allowSceneActivation = false;
                PendingOperations.Add(request);
                return false;
            }
            if (request == null)
            {
                error = "scene " + levelName + " could not be loaded from " + bundleName;
                return false;
            }
            return !request.isDone;
        }

        public override bool IsDone()
        {
            if (error != null)
            {
                return true;
            }
            if (!bundleReady)
            {
                return false;
            }
            return !loadLevel || (request != null && request.isDone);
        }

        public override bool IsReady()
        {
            return error != null;
        }

        public override string GetLoadingText()
        {
            return levelName;
        }
    }
}
