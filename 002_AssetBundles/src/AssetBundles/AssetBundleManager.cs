/*
 * Downloads and keeps the content asset bundles. The depot URL (SetSourceAssetBundleURL) holds
 * one folder per AnthologyKind (Common, Anthology1...); each folder has a manifest bundle named
 * like the folder, holding its AssetBundleManifest, and a manifest-hash bundle
 * (AssetManifestHashConfig.ManifestHash) whose text is the current manifest version. Initialize
 * loads the hash first, keeps it in PlayerPrefs, and then loads the manifest with that hash, so an
 * unchanged manifest comes from the cache. Every other bundle is requested with the hash the
 * manifest gives it, after the bundles it depends on, and kept in the cache under that hash. A
 * depot given as a plain path is read straight from disk, unversioned.
 * Bundles are loaded once and counted; asset, scene and preload requests wait for their bundle
 * and are advanced every frame by a hidden driver object until they are done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Variant endings tried in order when a bundle exists in several variants; the fallback
        /// list is tried after the active one.
        /// </summary>
        public static string[] ActiveVariants = new string[0];
        public static string[] FallbackVariants = new string[0];

        private const string ManifestAssetName = "AssetBundleManifest";

        private static string baseUrl = "";
        private static List<string> subDepots = new List<string>();
        private static readonly Dictionary<int, AssetBundleManifest> manifests = new Dictionary<int, AssetBundleManifest>();
        private static readonly Dictionary<string, AssetBundleHandle> loadedBundles = new Dictionary<string, AssetBundleHandle>();
        private static readonly Dictionary<string, AssetBundleOperation> downloads = new Dictionary<string, AssetBundleOperation>();
        private static readonly Dictionary<string, string> downloadErrors = new Dictionary<string, string>();
        private static readonly Dictionary<string, string[]> bundleDependencies = new Dictionary<string, string[]>();
        private static readonly Dictionary<string, int> bundleFolders = new Dictionary<string, int>();
        private static readonly HashSet<string> pinnedBundles = new HashSet<string>();
        private static readonly List<AsyncLoadEnumerator> operations = new List<AsyncLoadEnumerator>();
        private static ManifestLoadOperation manifestOperation;
        private static int folderIndexHint;
        private static AssetBundleManager driver;

        // ------------------------------------------------------------------ depot and folders

        public static void SetSourceAssetBundleURL(string url, List<string> subDepotIds)
        {
            baseUrl = url ?? "";
            if (baseUrl.Length > 0 && !baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }
            subDepots = subDepotIds ?? new List<string>();
        }

        /// <summary>
        /// The folder the next requests without a folder of their own go to.
        /// </summary>
        public static void SetFolderIndexHint(int folderIndex)
        {
            folderIndexHint = folderIndex;
        }

        public static void SetDataBase(int folderIndex)
        {
            folderIndexHint = folderIndex;
        }

        /// <summary>
        /// URL of a folder: the depot, the folder's sub-depot when the depot lists one for it,
        /// then the folder name.
        /// </summary>
        private static string GetFolderUrl(string folderName, int folderIndex)
        {
            string url = baseUrl;
            if (folderIndex >= 0 && folderIndex < subDepots.Count && !string.IsNullOrEmpty(subDepots[folderIndex]))
            {
                url += subDepots[folderIndex].TrimEnd('/') + "/";
            }
            return url + folderName + "/";
        }

        public static bool ManifestInitialized(int folderIndex)
        {
            return manifests.ContainsKey(folderIndex);
        }

        public static string GetAssetBundleManifestPrefsKey(string assetBundleName)
        {
            return AssetManifestHashConfig.ManifestHash.Url + "_" + assetBundleName;
        }

        /// <summary>
        /// Loads the manifest of a folder: first its hash bundle, then the manifest bundle with
        /// that hash. GetAssetBundleLoadManifestOperation gives the outcome afterwards.
        /// </summary>
        public static IEnumerator Initialize(string folderName, int folderIndex)
        {
            EnsureDriver();
            folderIndexHint = folderIndex;
            return InitializeRoutine(folderName, folderIndex);
        }

        private static IEnumerator InitializeRoutine(string folderName, int folderIndex)
        {
            string hashKey = folderName + "/" + AssetManifestHashConfig.ManifestHash.Name;
            // The hash bundle is always fetched anew; it is tiny and tells whether the manifest
            // changed.
            UnloadAssetBundleInternal(hashKey, true);
            downloadErrors.Remove(hashKey);
            StartBundleDownload(hashKey, AssetManifestHashConfig.ManifestHash.Name, folderName, folderIndex, false);
            AssetBundleLoadManifestHashOperation hashOperation = new AssetBundleLoadManifestHashOperation(folderIndex, hashKey, AssetManifestHashConfig.ManifestHash.Hash, typeof(TextAsset));
            operations.Add(hashOperation);
            yield return hashOperation;
            UnloadAssetBundleInternal(hashKey, true);

            string storedHash = PlayerPrefs.GetString(GetAssetBundleManifestPrefsKey(hashKey), "");
            Hash128 manifestHash = storedHash.Length > 0 ? Hash128.Parse(storedHash.Trim()) : new Hash128();

            string manifestKey = folderName;
            UnloadAssetBundleInternal(manifestKey, true);
            downloadErrors.Remove(manifestKey);
            StartBundleDownload(manifestKey, folderName, folderName, folderIndex, manifestHash.isValid, manifestHash);
            manifestOperation = new ManifestLoadOperation(folderIndex, manifestKey, ManifestAssetName, typeof(AssetBundleManifest));
            operations.Add(manifestOperation);
            yield return manifestOperation;

            AssetBundleManifest manifest = manifestOperation.GetAsset<AssetBundleManifest>();
            if (manifest != null)
            {
                manifests[folderIndex] = manifest;
            }
            UnloadAssetBundleInternal(manifestKey, false);
        }

        public static ManifestLoadOperation GetAssetBundleLoadManifestOperation()
        {
            return manifestOperation;
        }

        public static void ResetAssetBundleLoadManifestOperation()
        {
            manifestOperation = null;
        }

        // ------------------------------------------------------------------ requests

        /// <summary>
        /// Loads one asset of a bundle; the bundle and its dependencies are downloaded first.
        /// </summary>
        public static AssetLoaderBase LoadAssetAsync(string assetBundleName, string folderName, int folderIndex, string assetName, Type type)
        {
            EnsureDriver();
            string name = RemapVariantName(assetBundleName, folderIndex);
            LoadAssetBundle(name, folderName, folderIndex);
            BundleLoadOperation operation = new BundleLoadOperation(folderIndex, name, assetName, type);
            operations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Loads the bundle holding a scene and, when loadLevel is set, then loads the scene,
        /// added to the open ones or replacing them.
        /// </summary>
        public static AsyncLoadEnumerator LoadLevelAsync(string assetBundleName, string folderName, int folderIndex, string levelName, bool isAdditive, bool loadLevel)
        {
            EnsureDriver();
            string name = RemapVariantName(assetBundleName, folderIndex);
            LoadAssetBundle(name, folderName, folderIndex);
            LevelLoadOperation operation = new LevelLoadOperation(name, levelName, isAdditive, loadLevel);
            operations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Downloads a bundle without taking anything out of it; the returned operation is done
        /// once the bundle is loaded. A deferred bundle is kept in the cache for later sessions.
        /// </summary>
        public static AsyncLoadEnumerator PreloadAssetBundle(string assetBundleName, string folderName, int folderIndex, bool deferred)
        {
            EnsureDriver();
            string name = RemapVariantName(assetBundleName, folderIndex);
            LoadAssetBundle(name, folderName, folderIndex);
            if (deferred)
            {
                pinnedBundles.Add(name);
            }
            AssetBundleLoadOperation operation = new AssetBundleLoadOperation(name);
            operations.Add(operation);
            return operation;
        }

        private static void LoadAssetBundle(string name, string folderName, int folderIndex)
        {
            string[] dependencies = new string[0];
            AssetBundleManifest manifest;
            if (manifests.TryGetValue(folderIndex, out manifest))
            {
                dependencies = manifest.GetAllDependencies(name);
                for (int i = 0; i < dependencies.Length; i++)
                {
                    dependencies[i] = RemapVariantName(dependencies[i], folderIndex);
                }
            }
            bundleDependencies[name] = dependencies;
            for (int i = 0; i < dependencies.Length; i++)
            {
                RequestBundle(dependencies[i], folderName, folderIndex);
            }
            RequestBundle(name, folderName, folderIndex);
        }

        private static void RequestBundle(string name, string folderName, int folderIndex)
        {
            AssetBundleHandle handle;
            if (loadedBundles.TryGetValue(name, out handle))
            {
                handle.ReferenceCount++;
                return;
            }
            if (downloads.ContainsKey(name))
            {
                return;
            }
            downloadErrors.Remove(name);
            Hash128 hash = new Hash128();
            AssetBundleManifest manifest;
            bool versioned = manifests.TryGetValue(folderIndex, out manifest);
            if (versioned)
            {
                hash = manifest.GetAssetBundleHash(name);
            }
            StartBundleDownload(name, name, folderName, folderIndex, versioned && hash.isValid, hash);
        }

        private static void StartBundleDownload(string key, string fileName, string folderName, int folderIndex, bool versioned, Hash128 hash = default(Hash128))
        {
            string url = GetFolderUrl(folderName, folderIndex) + fileName;
            bundleFolders[key] = folderIndex;
            try
            {
                AssetBundleOperation download;
                if (url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("file://"))
                {
                    UnityWebRequest request = versioned ? UnityWebRequestAssetBundle.GetAssetBundle(url, hash, 0) : UnityWebRequestAssetBundle.GetAssetBundle(url);
                    download = new AssetBundleWebRequestOperation(key, request);
                }
                else
                {
                    download = new AssetBundleLoadOperation2(key, url);
                }
                downloads[key] = download;
            }
            catch (Exception e)
            {
                downloadErrors[key] = "could not request " + url + ": " + e.Message;
            }
        }

        /// <summary>
        /// The loaded bundle, or null while it is still downloading; error names what went wrong
        /// with the bundle or one of its dependencies.
        /// </summary>
        public static AssetBundleHandle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (downloadErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            AssetBundleHandle bundle;
            if (!loadedBundles.TryGetValue(assetBundleName, out bundle))
            {
                return null;
            }
            string[] dependencies;
            if (bundleDependencies.TryGetValue(assetBundleName, out dependencies))
            {
                for (int i = 0; i < dependencies.Length; i++)
                {
                    if (downloadErrors.TryGetValue(dependencies[i], out error))
                    {
                        return null;
                    }
                    if (!loadedBundles.ContainsKey(dependencies[i]))
                    {
                        return null;
                    }
                }
            }
            return bundle;
        }

        public static bool IsAssetBundleLoaded(string assetBundleName)
        {
            return loadedBundles.ContainsKey(assetBundleName);
        }

        /// <summary>
        /// True when every dependency of the bundle, other than another variant of the bundle
        /// itself, is already loaded, so loading it does not wait on other downloads.
        /// </summary>
        public static bool DependenciesLoadedExceptOwnVariant(string assetBundleName, int folderIndex)
        {
            AssetBundleManifest manifest;
            if (!manifests.TryGetValue(folderIndex, out manifest))
            {
                return true;
            }
            string name = RemapVariantName(assetBundleName, folderIndex);
            string[] dependencies = manifest.GetAllDependencies(name);
            for (int i = 0; i < dependencies.Length; i++)
            {
                string dependency = RemapVariantName(dependencies[i], folderIndex);
                if (BaseName(dependency).Equals(BaseName(name)))
                {
                    continue;
                }
                if (!loadedBundles.ContainsKey(dependency))
                {
                    return false;
                }
            }
            return true;
        }

        // ------------------------------------------------------------------ variants

        private static string BaseName(string bundleName)
        {
            int dot = bundleName.IndexOf('.');
            return dot < 0 ? bundleName : bundleName.Substring(0, dot);
        }

        /// <summary>
        /// A bundle name without a variant is mapped to the first of its variants listed in
        /// ActiveVariants, then FallbackVariants; a name with no variants stays as it is.
        /// </summary>
        private static string RemapVariantName(string assetBundleName, int folderIndex)
        {
            AssetBundleManifest manifest;
            if (assetBundleName.IndexOf('.') >= 0 || !manifests.TryGetValue(folderIndex, out manifest))
            {
                return assetBundleName;
            }
            string[] withVariant = manifest.GetAllAssetBundlesWithVariant();
            List<string> candidates = new List<string>();
            for (int i = 0; i < withVariant.Length; i++)
            {
                if (BaseName(withVariant[i]).Equals(assetBundleName))
                {
                    candidates.Add(withVariant[i]);
                }
            }
            if (candidates.Count == 0)
            {
                return assetBundleName;
            }
            foreach (string[] variants in new string[][] { ActiveVariants, FallbackVariants })
            {
                for (int v = 0; v < variants.Length; v++)
                {
                    string wanted = assetBundleName + "." + variants[v];
                    for (int c = 0; c < candidates.Count; c++)
                    {
                        if (candidates[c].Equals(wanted, StringComparison.OrdinalIgnoreCase))
                        {
                            return candidates[c];
                        }
                    }
                }
            }
            return candidates[0];
        }

        // ------------------------------------------------------------------ unloading

        public static void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
        {
            UnloadAssetBundleInternal(assetBundleName, unloadAllLoadedObjects);
            string[] dependencies;
            if (bundleDependencies.TryGetValue(assetBundleName, out dependencies))
            {
                for (int i = 0; i < dependencies.Length; i++)
                {
                    UnloadAssetBundleInternal(dependencies[i], unloadAllLoadedObjects);
                }
                bundleDependencies.Remove(assetBundleName);
            }
        }

        /// <summary>
        /// Drops a bundle kept loaded on purpose, whatever its count.
        /// </summary>
        public static void ReleaseAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
        {
            AssetBundleHandle handle;
            if (loadedBundles.TryGetValue(assetBundleName, out handle))
            {
                handle.ReferenceCount = 1;
            }
            pinnedBundles.Remove(assetBundleName);
            UnloadAssetBundle(assetBundleName, unloadAllLoadedObjects);
        }

        private static void UnloadAssetBundleInternal(string assetBundleName, bool unloadAllLoadedObjects)
        {
            AssetBundleHandle handle;
            if (!loadedBundles.TryGetValue(assetBundleName, out handle))
            {
                return;
            }
            handle.ReferenceCount--;
            if (handle.ReferenceCount > 0)
            {
                return;
            }
            if (unloadAllLoadedObjects)
            {
                handle.UnloadBundleAndAssets();
            }
            else
            {
                handle.UnloadBundle();
            }
            loadedBundles.Remove(assetBundleName);
        }

        public static void UnloadAllAssetBundles()
        {
            foreach (AssetBundleHandle handle in loadedBundles.Values)
            {
                handle.UnloadBundle();
            }
            loadedBundles.Clear();
            bundleDependencies.Clear();
            downloads.Clear();
            downloadErrors.Clear();
            operations.Clear();
            manifests.Clear();
            manifestOperation = null;
        }

        // ------------------------------------------------------------------ cache

        /// <summary>
        /// Keeps the bundle's cached copy when failed downloads are cleaned.
        /// </summary>
        public static void CacheAssetBundle(string assetBundleName)
        {
            pinnedBundles.Add(assetBundleName);
        }

        public static void UncacheAssetBundle(string assetBundleName)
        {
            pinnedBundles.Remove(assetBundleName);
        }

        /// <summary>
        /// Forgets the failed downloads, and drops their cached copies, so the next request of
        /// such a bundle downloads it again.
        /// </summary>
        public static void CleanFailedAssetBundleCache()
        {
            foreach (string name in new List<string>(downloadErrors.Keys))
            {
                int folderIndex;
                if (!pinnedBundles.Contains(name) && bundleFolders.TryGetValue(name, out folderIndex))
                {
                    Caching.ClearAllCachedVersions(name);
                }
            }
            downloadErrors.Clear();
        }

        public static string DescribeDownloadingErrors()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> error in downloadErrors)
            {
                text.Append(error.Key).Append(": ").Append(error.Value).Append("; ");
            }
            return text.ToString();
        }

        /// <summary>
        /// Fills, in step, the names, manifest hashes and URLs of the bundle and everything it
        /// depends on (dependencies first); the bundle may be given by its short code (abs3asp7).
        /// False when the folder's manifest is not loaded.
        /// </summary>
        public static bool DescribeCachedAssetBundleChain(string assetBundleName, string folderName, int folderIndex, bool dependenciesOnly, List<string> names, List<Hash128> hashes, List<string> urls)
        {
            AssetBundleManifest manifest;
            if (!manifests.TryGetValue(folderIndex, out manifest))
            {
                return false;
            }
            string name = RemapVariantName(TextFormatter.Format(assetBundleName), folderIndex);
            List<string> chain = new List<string>();
            string[] dependencies = manifest.GetAllDependencies(name);
            for (int i = 0; i < dependencies.Length; i++)
            {
                chain.Add(RemapVariantName(dependencies[i], folderIndex));
            }
            if (!dependenciesOnly)
            {
                chain.Add(name);
            }
            string folderUrl = GetFolderUrl(folderName, folderIndex);
            for (int i = 0; i < chain.Count; i++)
            {
                names.Add(chain[i]);
                hashes.Add(manifest.GetAssetBundleHash(chain[i]));
                urls.Add(folderUrl + chain[i]);
            }
            return true;
        }

        // ------------------------------------------------------------------ pending work

        public static bool IsBusy()
        {
            return downloads.Count > 0 || operations.Count > 0;
        }

        /// <summary>
        /// Drops the requests still waiting, so a retry starts from an empty list.
        /// </summary>
        public static void CleanPendingRequests()
        {
            operations.Clear();
            downloads.Clear();
        }

        public static void ActivatePendingRequests()
        {
            AsyncLoadEnumerator.ActivateAllScenes();
        }

        public static void LogLoadedAssetBundlesCount()
        {
            GameUtils.LogDebugIfEnabledFlag("Loaded asset bundles:" + loadedBundles.Count + ", downloading:" + downloads.Count);
        }

        private static void EnsureDriver()
        {
            if (driver != null)
            {
                return;
            }
            GameObject go = new GameObject("AssetBundleManager");
            DontDestroyOnLoad(go);
            driver = go.AddComponent<AssetBundleManager>();
        }

        /// <summary>
        /// Advances every download and request once a frame.
        /// </summary>
        private void Update()
        {
            foreach (string key in new List<string>(downloads.Keys))
            {
                AssetBundleOperation download = downloads[key];
                if (download.HasReachedThreshold())
                {
                    continue;
                }
                downloads.Remove(key);
                if (download.Bundle != null)
                {
                    loadedBundles[key] = download.Bundle;
                }
                else
                {
                    downloadErrors[key] = string.IsNullOrEmpty(download.Error) ? "no bundle" : download.Error;
                }
            }
            for (int i = 0; i < operations.Count;)
            {
                if (operations[i].HasReachedThreshold())
                {
                    i++;
                }
                else
                {
                    operations.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The driver lives as long as the application; the bundles and requests it keeps go with it.
        /// </summary>
        private void OnDestroy()
        {
            if (driver == this)
            {
                driver = null;
                UnloadAllAssetBundles();
            }
        }
    }
}
