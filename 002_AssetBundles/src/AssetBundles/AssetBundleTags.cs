/*
 * Static helpers each take a target, an asset, a scene or a game object, with a bundle name for
 * the asset and game object, and return nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public static class AssetBundleTags
    {
        public static void TagObjectWithBundle(Object asset, string bundleName)
        {
        }

        public static void TagSceneWithBundle(Scene scene)
        {
        }

        public static void TagGameObjectWithBundle(GameObject gameObject, string bundleName)
        {
        }
    }
}
