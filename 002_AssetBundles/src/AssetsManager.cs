/*
 * Holds every content pack already loaded, with one list per pack kind and single slots for data
 * packs and shared views, and answers whether a given kind and index is already present before a
 * download is queued. HasAssetBundleAsset does that lookup, and CleanseAssetBundleAssets compacts
 * the lists so the lookups see only entries that are still there. The number of downloads allowed
 * to run at once comes from ComputeMaxRunningLoadOperations, which starts from
 * maxParallelDownloads, scales it by device tier and connection status, and drops to one when
 * forceNoParallelLoad is set. The busy and load state are read through IsBusy, GetLoadState and
 * GetOperationState. CheckFirewallReachability drives the ping manager against defaultDepotUrls
 * only when the current region may be firewalled.
 */
using AssetBundles;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AssetsManager
///
/// AssetsManager is responsible to download and hold the asset bundles.
/// </summary>
public partial class AssetsManager : MonoBehaviour
{
    #region Public Properties

    /// <summary>
    /// Story headers kept unique by header index through AddStoryHeaderAsset; null entries are
    /// removed by CleanseAssetBundleAssets.
    /// </summary>
    [HideInInspector]
    public List<AssetStoryHeader> storyHeaderAssets = null;

    /// <summary>
    /// Avatar packs are matched on header.index, not on a plain index field, when
    /// HasAssetBundleAsset searches this list.
    /// </summary>
    [HideInInspector]
    public List<AssetAvatarPack> avatarPackAssets = null;

    [HideInInspector]
    public List<AssetKeepAlivePack> keepAlivePackAssets = null;

    [HideInInspector]
    public List<AssetIconsPack> iconsPackAssets = null;

    [HideInInspector]
    public List<AssetProfilePack> profilePackAssets = null;

    /// <summary>
    /// Matched on header.index, like avatarPackAssets.
    /// </summary>
    [HideInInspector]
    public List<AssetAvatarExtensionPack> avatarExtensionPackAssets = null;

    /// <summary>
    /// Single-slot packs such as this one count as present in HasAssetBundleAsset as soon as the
    /// field is non-null, whatever index is asked for.
    /// </summary>
    [HideInInspector]
    public AssetTextPack textPackAsset = null;

    /// <summary>
    /// The purchasing view manager
    /// This is the in-app purchasing view.
    /// </summary>
    [HideInInspector]
    public PurchasingViewManager purchasingViewManager = null;

    /// <summary>
    /// The cutscene view manager
    /// This is the cut scene shared view.
    /// </summary>
    [HideInInspector]
    public CutsceneViewManager cutsceneViewManager = null;

    /// <summary>
    /// The sketch view manager
    /// This is the holder of the prefabs for the sketch view.
    /// </summary>
    [HideInInspector]
    public SketchViewManager sketchViewManager = null;

    /// <summary>
    /// HasAssetBundleAsset matches these on header.index, while GetStorySplashManager reads them by
    /// list position, so the two numbers need not agree.
    /// </summary>
    [HideInInspector]
    public List<StorySplashManager> storySplashManagers = null;

    [HideInInspector]
    public List<SceneAvatarManager> sceneAvatarManagers = null;

    /// <summary>
    /// Matched on loungeAnthologyIndex rather than on a header index.
    /// </summary>
    [HideInInspector]
    public List<SceneLoungeManager> sceneLoungeManagers = null;

    [HideInInspector]
    public List<AssetAnthology> anthologyAssets = null;

    /// <summary>
    /// Full-size previews, searched when the mini flag of HasAssetBundleAsset is false.
    /// </summary>
    [HideInInspector]
    public List<AssetAnthologyPreview2> anthologyPreview2Assets = null;

    /// <summary>
    /// Same element type as anthologyPreview2Assets, but searched only when mini is true, so one
    /// index can be present in one list and absent from the other.
    /// </summary>
    [HideInInspector]
    public List<AssetAnthologyPreview2> anthologyPreview2AssetsMini = null;

    [HideInInspector]
    public List<AssetLiveEventContent> liveEventContentAssets = null;

    [HideInInspector]
    public List<AssetCollectableCard> collectableCardAssets = null;

    [HideInInspector]
    public List<AssetLiveOfferContent> liveOfferContentAssets = null;

    /// <summary>
    /// Matched on sketchId: the index argument of HasAssetBundleAsset is compared against it.
    /// </summary>
    [HideInInspector]
    public List<AssetSketchThumbnail> sketchThumbnailAssets = null;

    /// <summary>
    /// Also matched on sketchId.
    /// </summary>
    [HideInInspector]
    public List<AssetSketchActors> sketchActorsAssets = null;

    [HideInInspector]
    public List<AssetLiveProfileTheme> liveProfileThemesAssets = null;

    /// <summary>
    /// Raised by one for each null entry that CleanseAssetBundleAssets removes from
    /// liveProfileThemesAssets. For example, two removals move it from 0 to 2, so a value saved
    /// before the cleanse differs after any removal.
    /// </summary>
    public int liveProfileThemesVersion = 0;

    [HideInInspector]
    public List<AssetCustomFader> customFaderAssets = null;

    /// <summary>
    /// CleanseAssetBundleAssets does not compact this list, so null entries stay in it.
    /// HasAssetBundleAsset skips them itself.
    /// </summary>
    [HideInInspector]
    public List<AssetCustomEffects> customEffectsAssets = null;

    /// <summary>
    /// Not compacted by CleanseAssetBundleAssets; the lookup in HasAssetBundleAsset skips null
    /// entries.
    /// </summary>
    [HideInInspector]
    public List<AssetStoryNpcAnimation> storyNpcAnimationAssets = null;

    /// <summary>
    /// Not compacted by CleanseAssetBundleAssets; the lookup in HasAssetBundleAsset skips null
    /// entries.
    /// </summary>
    [HideInInspector]
    public List<AssetStoryItemAnimation> storyItemAnimationAssets = null;

    [HideInInspector]
    public List<AssetFrameContainer> frameContainerAssets = null;

    [HideInInspector]
    public List<AssetPublicProfileTheme> publicProfileThemeAssets = null;

    [HideInInspector]
    public List<AssetPublicProfileThemePreview> publicProfileThemePreviewAssets = null;

    /// <summary>
    /// Single slot: present in HasAssetBundleAsset whenever it is non-null.
    /// </summary>
    [HideInInspector]
    public AssetHeadersPack headersPackAsset = null;

    [HideInInspector]
    public AssetHeadersPack2 headersPackAsset2 = null;

    /// <summary>
    /// Single slot checked only for null by HasAssetBundleAsset.
    /// </summary>
    [HideInInspector]
    public AssetLobbyData lobbyDataAsset = null;

    [HideInInspector]
    public AssetLobbyData2 lobbyDataAsset2 = null;

    [HideInInspector]
    public AssetSketchesData sketchesDataAsset = null;

    [HideInInspector]
    public AssetProfileData profileDataAsset = null;

    [HideInInspector]
    public AssetProfileData2 profileDataAsset2 = null;

    [HideInInspector]
    public AssetProfileData3 profileDataAsset3 = null;

    /// <summary>
    /// Each numbered profile data slot is its own kind in HasAssetBundleAsset and is checked
    /// independently.
    /// </summary>
    [HideInInspector]
    public AssetProfileData4 profileDataAsset4 = null;

    [HideInInspector]
    public AssetProfileData5 profileDataAsset5 = null;

    [HideInInspector]
    public AssetProfileData6 profileDataAsset6 = null;

    [HideInInspector]
    public AssetProfileDataLocalized profileDataLocalizedAsset = null;

    /// <summary>
    /// Filled through RegisterStoryAsset, which compares by reference. CleanseAssetBundleAssets
    /// does not compact this list.
    /// </summary>
    [HideInInspector]
    public List<SceneStoryManager> storyAssets = null;

    [HideInInspector]
    public List<AssetStoryNpc> lobbyLoungeNpcAssets = null;

    public GameObject playerCharacterPrefab = null;

    public GameObject nonPlayerCharacterPrefab = null;

    public GameObject playerCharacterRenderTexturePrefab = null;

    public GameObject nonPlayerCharacterRenderTexturePrefab = null;
    #endregion

    #region Public Methods

    /// <summary>
    /// GetPurchasingViewManager()
    /// When needed by another component, take valid instance.
    /// </summary>
    /// <returns>The purchasing view manager.</returns>
    public PurchasingViewManager GetPurchasingViewManager()
    {
        // May be null; HasAssetBundleAsset reports the purchasing view kind as present exactly
        // when it is not.
        return(purchasingViewManager);
    }

    /// <summary>
    /// GetManifest()
    /// </summary>
    public StagedFillTimer GetManifest()
    {
        // Returns the loadingProgress timer, which starts as null in its field declaration.
        return(loadingProgress);
    }

    /// <summary>
    /// GetStorySplashManager()
    /// Retrieve the object containing the unique data for this particular story.
    /// </summary>
    /// <param name="index">Story splash index.</param>
    public StorySplashManager GetStorySplashManager(int index)
    {
        // Only the upper bound is checked. With 3 managers, index 2 returns the third one and
        // index 3 returns null, so callers should pass a non-negative index.
        if (storySplashManagers.Count > index)
        {
            return(storySplashManagers[index]);
        }
        return(null);
    }

    public bool IsBusy()
    {
        // Busy if any one holds: this manager's bundleState is Progress, the bundle manager
        // reports work, or the worker flag is Busy. SetIdle clears only the last of the three, so
        // IsBusy can stay true after it.
        return(bundleState == LoadState.Progress ||
               AssetBundles.AssetBundleManager.IsBusy() ||
               busyState == WorkerState.Busy);
    }

    /// <summary>
    /// AddStoryHeaderAsset()
    /// Adds the asset story header if we do not already have it
    /// </summary>
    /// <param name="header">Asset Story Header.</param>
    void AddStoryHeaderAsset(AssetStoryHeader header)
    {
        // A null header is ignored.
        if (null == header)
        {
            return;
        }
        // Headers whose minRevision AppManager reports as unsupported are never stored, so they
        // cannot be found later.
        if (AppManager.Instance.UnsupportedRevision(header.minRevision))
        {
            return;
        }
        // Duplicates are judged by index alone. If a header with index 7 is already listed, a
        // second header with index 7 is dropped even if its other fields differ. Null slots are
        // passed over during the scan.
        for (int i = 0; i < storyHeaderAssets.Count; i++)
        {
            if (storyHeaderAssets[i] != null &&
                storyHeaderAssets[i].index == header.index)
            {
                return;
            }
        }
        storyHeaderAssets.Add(header);
    }

    /// <summary>
    /// SetCacheDirty()
    /// When caching policy needs to change, force an update.
    /// </summary>
    public void SetCacheDirty()
    {
        // Only raises the flag; ClearCacheDirty lowers it again.
        cacheDirty = true;
    }

    /// <summary>
    /// ResetForceNoParallelLoadOperations()
    /// </summary>
    public void ResetForceNoParallelLoadOperations()
    {
        // Lifts the limit of one that ComputeMaxRunningLoadOperations applies while
        // forceNoParallelLoad is set; the next call computes the tier-based count again.
        forceNoParallelLoad = false;
    }

    /// <summary>
    /// SetIdle()
    /// </summary>
    void SetIdle()
    {
        // Changes only the worker flag; bundleState keeps its value.
        busyState = WorkerState.Idle;
    }

    /// <summary>
    /// QueuePublicProfileThemePreviewBundle()
    /// Queue asset bundle for download.
    /// </summary>
    public void QueuePublicProfileThemePreviewBundle(int index)
    {
        // Negative indexes are logged and dropped before anything reaches the queue.
        if (index < 0)
        {
            GameUtils.LogDebugIfEnabled("Invalid public profile theme preview bundle index, skipped:" + index);
            return;
        }
        // The balance flag is consulted only when a GameBalance instance exists; without one, the
        // bundle is queued.
        if(GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
        {
            GameUtils.LogDebugIfEnabled("Public profile themes are disabled by the balance (fdppt), the preview bundle is skipped:" + index);
            return;
        }
        // Queues the preview kind with finishDownloadAndProceed; the remaining arguments are
        // passed as fixed values (-1, false, null, an empty string).
        QueueAssetBundleDownload(AssetBundleKind.AssetBundlePublicProfileThemePreview, index, -1, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
    }

    /// <summary>
    /// RegisterStoryAsset(SceneStoryManager)
    /// Registers the story asset.
    /// </summary>
    public void RegisterStoryAsset(SceneStoryManager storyManager)
    {
        // Duplicates are detected by reference equality with registered managers, not by an index
        // as in AddStoryHeaderAsset.
        for (int i = 0; i < storyAssets.Count; i++)
        {
            if (storyAssets[i] == storyManager)
            {
                return;
            }
        }
        storyAssets.Add(storyManager);
    }

    /// <summary>
    /// CheckFirewallReachability()
    /// </summary>
    void CheckFirewallReachability()
    {
        // Does nothing unless the geo zone for the current language may be firewalled.
        if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetCurrentLanguageOne()))
        {
            // While downloads are running, a retry is scheduled only when IsBusyBatch and
            // IsReady both report false, so a running batch is never doubled.
            if (pingManager.IsBusy())
            {
                if (!pingManager.IsBusyBatch() && !pingManager.IsReady())
                {
                    GameUtils.LogDebugIfEnabledFlag("excvf");
                    pingManager.ContinuePing(AppConfig.RowCount, AppConfig.MaxBufferSize, AppConfig.MinBufferSize);
                }
            }
            else
            {
                // With no active downloads, a new delayed ping batch over defaultDepotUrls starts
                // when IsReady is false. It uses the AppConfig row count, buffer
                // sizes, path and port.
                if (!pingManager.IsReady())
                {
                    GameUtils.LogDebugIfActive("@");
                    pingManager.StartPing(defaultDepotUrls, AppConfig.PingUrlPath, AppConfig.RowCount, AppConfig.MaxBufferSize, AppConfig.MinBufferSize, AppConfig.PingPort);
                }
            }
        }
    }

    /// <summary>
    /// Builds the enumerator but does not start it; nothing loads until the caller runs it, for
    /// example through StartCoroutine. Owner ties the enumerator back to this manager, and the
    /// other fields carry the operation, request, bundle name and scene name into it.
    /// </summary>
    IEnumerator LoadSceneBundleRoutine(GridCell operation, AsyncLoadEnumerator request, string assetBundleName, string sceneName)
    {
        return ProcessAssetBundleLoadLevelAsyncRequest(request, operation, assetBundleName, sceneName);
    }

    /// <summary>
    /// Each list is compacted by a scan that stops at the first null entry, removes it and starts
    /// again from index 0, until a full pass finds none. Restarting avoids skipping the element
    /// that shifts into the removed slot. For [a, null, b, null], the first pass removes index 1,
    /// the second removes index 2 and the third finds nothing. Every list handled here must be
    /// non-null, and the lists are processed one after another in a fixed order.
    /// </summary>
    public void CleanseAssetBundleAssets()
    {
        bool clean = false;
        while (clean == false)
        {
            clean = true;
            // The break after RemoveAt ends this pass so that no index is read after the list has
            // shifted.
            for (int i = 0; i < anthologyPreview2Assets.Count; i++)
            {
                if (anthologyPreview2Assets[i] == null)
                {
                    anthologyPreview2Assets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < anthologyPreview2AssetsMini.Count; i++)
            {
                if (anthologyPreview2AssetsMini[i] == null)
                {
                    anthologyPreview2AssetsMini.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < iconsPackAssets.Count; i++)
            {
                if (iconsPackAssets[i] == null)
                {
                    iconsPackAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < profilePackAssets.Count; i++)
            {
                if (profilePackAssets[i] == null)
                {
                    profilePackAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < liveEventContentAssets.Count; i++)
            {
                if (liveEventContentAssets[i] == null)
                {
                    liveEventContentAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < collectableCardAssets.Count; i++)
            {
                if (collectableCardAssets[i] == null)
                {
                    collectableCardAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < liveOfferContentAssets.Count; i++)
            {
                if (liveOfferContentAssets[i] == null)
                {
                    liveOfferContentAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < sketchThumbnailAssets.Count; i++)
            {
                if (sketchThumbnailAssets[i] == null)
                {
                    sketchThumbnailAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < sketchActorsAssets.Count; i++)
            {
                if (sketchActorsAssets[i] == null)
                {
                    sketchActorsAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < frameContainerAssets.Count; i++)
            {
                if (frameContainerAssets[i] == null)
                {
                    frameContainerAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        // This list and the next compare with null written first; the behaviour is the same as in
        // the other scans.
        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < publicProfileThemeAssets.Count; i++)
            {
                if (null == publicProfileThemeAssets[i])
                {
                    publicProfileThemeAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < publicProfileThemePreviewAssets.Count; i++)
            {
                if (null == publicProfileThemePreviewAssets[i])
                {
                    publicProfileThemePreviewAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < liveProfileThemesAssets.Count; i++)
            {
                if (liveProfileThemesAssets[i] == null)
                {
                    liveProfileThemesAssets.RemoveAt(i);
                    // The only place the version counter changes: once per removed live profile
                    // theme.
                    liveProfileThemesVersion++;
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < customFaderAssets.Count; i++)
            {
                if (customFaderAssets[i] == null)
                {
                    customFaderAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            // Story headers are compacted here so that the duplicate scan in AddStoryHeaderAsset
            // meets fewer null slots.
            for (int i = 0; i < storyHeaderAssets.Count; i++)
            {
                if (storyHeaderAssets[i] == null)
                {
                    storyHeaderAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < anthologyAssets.Count; i++)
            {
                if (anthologyAssets[i] == null)
                {
                    anthologyAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < keepAlivePackAssets.Count; i++)
            {
                if (keepAlivePackAssets[i] == null)
                {
                    keepAlivePackAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < avatarPackAssets.Count; i++)
            {
                if (avatarPackAssets[i] == null)
                {
                    avatarPackAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < avatarExtensionPackAssets.Count; i++)
            {
                if (avatarExtensionPackAssets[i] == null)
                {
                    avatarExtensionPackAssets.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        // The manager lists at the end get the same treatment as the pack lists.
        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < storySplashManagers.Count; i++)
            {
                if (storySplashManagers[i] == null)
                {
                    storySplashManagers.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < sceneAvatarManagers.Count; i++)
            {
                if (sceneAvatarManagers[i] == null)
                {
                    sceneAvatarManagers.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }

        clean = false;
        while (clean == false)
        {
            clean = true;
            for (int i = 0; i < sceneLoungeManagers.Count; i++)
            {
                if (sceneLoungeManagers[i] == null)
                {
                    sceneLoungeManagers.RemoveAt(i);
                    clean = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// GetLoadState()
    /// </summary>
    public LoadState GetLoadState()
    {
        // Returns the same value as GetOperationState.
        return(bundleState);
    }

    /// <summary>
    /// ClearCacheDirty()
    /// Reset cache is dirty.
    /// </summary>
    public void ClearCacheDirty()
    {
        // Counterpart of SetCacheDirty.
        cacheDirty = false;
    }

    /// <summary>
    /// CleanupDownloadQueue()
    /// </summary>
    public void CleanupDownloadQueue()
    {
        // Empties the queue in place; the list object stays, so any holder of the same reference
        // sees it empty.
        downloadQueue.Clear();
    }
    public LoadState GetOperationState()
    {
        // Same field as GetLoadState.
        return(bundleState);
    }

    /// <summary>
    /// The two name lists are unloaded with different second arguments to UnloadAssetBundle: false
    /// for persistentBundleNames and true for persistentBundleNamesDeferred. Both lists are
    /// cleared, so a second call unloads nothing more.
    /// </summary>
    public void UnloadPersistentAssetBundles()
    {
        for (int i = 0; i < persistentBundleNames.Count; i++)
        {
            AssetBundles.AssetBundleManager.UnloadAssetBundle(persistentBundleNames[i], false);
        }
        persistentBundleNames.Clear();
        for (int i = 0; i < persistentBundleNamesDeferred.Count; i++)
        {
            AssetBundles.AssetBundleManager.UnloadAssetBundle(persistentBundleNamesDeferred[i], true);
        }
        persistentBundleNamesDeferred.Clear();

        // Logged after both lists are processed, so the count reflects these unloads.
        AssetBundles.AssetBundleManager.LogLoadedAssetBundlesCount();
    }
    #endregion

    #region Private Methods

    ///
    /// <summary>
    /// The - is asset bundle downloaded - method call return true if the asset bundle is already downloaded.
    /// </summary>
    private bool HasAssetBundleAsset(AssetBundleKind kind, int index, bool mini = false)
    {
        // Dispatches on kind. List kinds scan their list and return true at the first entry whose
        // key matches index; the key is index, header.index, sketchId or loungeAnthologyIndex
        // depending on the kind. Single-slot kinds return true when their field is non-null. mini
        // matters only for AssetBundleAnthologyPreview2. Any kind not named here falls through to
        // false and always looks absent.
        if (kind == AssetBundleKind.AssetBundleAvatarPack)
        {
            for (int i = 0; i < avatarPackAssets.Count; i++)
            {
                if (avatarPackAssets[i].header.index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleKeepAlivePack)
        {
            for (int i = 0; i < keepAlivePackAssets.Count; i++)
            {
                if (keepAlivePackAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleIconsPack)
        {
            for (int i = 0; i < iconsPackAssets.Count; i++)
            {
                if (iconsPackAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleProfilePack)
        {
            for (int i = 0; i < profilePackAssets.Count; i++)
            {
                if (profilePackAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleAvatarExtensionPack)
        {
            for (int i = 0; i < avatarExtensionPackAssets.Count; i++)
            {
                if(avatarExtensionPackAssets[i].header.index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleAnthologyPreview2)
        {
            // mini false searches the full-size preview list; true searches
            // anthologyPreview2AssetsMini.
            if (mini == false)
            {
                for (int i = 0; i < anthologyPreview2Assets.Count; i++)
                {
                    if (anthologyPreview2Assets[i].index == index)
                    {
                        return(true);
                    }
                }
            }
            else
            {
                // mini
                for (int i = 0; i < anthologyPreview2AssetsMini.Count; i++)
                {
                    if (anthologyPreview2AssetsMini[i].index == index)
                    {
                        return(true);
                    }
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleLiveEventContent)
        {
            for (int i = 0; i < liveEventContentAssets.Count; i++)
            {
                if (liveEventContentAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleCollectableCard)
        {
            for (int i = 0; i < collectableCardAssets.Count; i++)
            {
                if (collectableCardAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleLiveOfferContent)
        {
            for (int i = 0; i < liveOfferContentAssets.Count; i++)
            {
                if (liveOfferContentAssets[i].index == index)
                {
                    return (true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleSketchThumbnail)
        {
            // Sketch kinds compare the requested index against sketchId. Asking for sketch 12
            // returns true once a thumbnail whose sketchId is 12 is held.
            for (int i = 0; i < sketchThumbnailAssets.Count; i++)
            {
                if (sketchThumbnailAssets[i].sketchId == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleSketchActors)
        {
            for (int i = 0; i < sketchActorsAssets.Count; i++)
            {
                if (sketchActorsAssets[i].sketchId == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleFrameContainer)
        {
            for (int i = 0; i < frameContainerAssets.Count; i++)
            {
                // These branches skip null entries before reading index, so a not-yet-cleansed
                // list still gives an answer.
                if (null != frameContainerAssets[i] &&
                    frameContainerAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundlePublicProfileTheme)
        {
            for (int i = 0; i < publicProfileThemeAssets.Count; i++)
            {
                if (null != publicProfileThemeAssets[i] &&
                    publicProfileThemeAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundlePublicProfileThemePreview)
        {
            for (int i = 0; i < publicProfileThemePreviewAssets.Count; i++)
            {
                if (null != publicProfileThemePreviewAssets[i] &&
                    publicProfileThemePreviewAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleLiveProfileTheme)
        {
            for (int i = 0; i < liveProfileThemesAssets.Count; i++)
            {
                if (null != liveProfileThemesAssets[i] &&
                    liveProfileThemesAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleCustomFader)
        {
            for (int i = 0; i < customFaderAssets.Count; i++)
            {
                if (customFaderAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleCustomEffects)
        {
            for (int i = 0; i < customEffectsAssets.Count; i++)
            {
                if (null != customEffectsAssets[i] &&
                    customEffectsAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleNpcAnimationPack)
        {
            for (int i = 0; i < storyNpcAnimationAssets.Count; i++)
            {
                if (null != storyNpcAnimationAssets[i] &&
                    storyNpcAnimationAssets[i].index == index)
                {
                    return (true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleItemAnimationPack)
        {
            for (int i = 0; i < storyItemAnimationAssets.Count; i++)
            {
                if (null != storyItemAnimationAssets[i] &&
                    storyItemAnimationAssets[i].index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleStorySplash)
        {
            for (int i = 0; i < storySplashManagers.Count; i++)
            {
                if (storySplashManagers[i].header.index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleAnthologyAvatar)
        {
            for (int i = 0; i < sceneAvatarManagers.Count; i++)
            {
                if (sceneAvatarManagers[i].header.index == index)
                {
                    return(true);
                }
            }
        }
        else if (kind == AssetBundleKind.AssetBundleAnthologyLounge)
        {
            for (int i = 0; i < sceneLoungeManagers.Count; i++)
            {
                // Lounge scenes match on loungeAnthologyIndex.
                if (sceneLoungeManagers[i].loungeAnthologyIndex == index)
                {
                    return(true);
                }
            }
        }
        else
        {
            // Single-slot kinds: the index argument is ignored, and the answer is only whether the
            // field is set.
            if (kind == AssetBundleKind.AssetBundleLobbyData)
            {
                if (null != lobbyDataAsset)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleLobbyData2)
            {
                if (null != lobbyDataAsset2)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleSketchesData)
            {
                if (null != sketchesDataAsset)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleProfileData)
            {
                if (null != profileDataAsset)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleProfileData2)
            {
                if (null != profileDataAsset2)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleProfileData3)
            {
                if (null != profileDataAsset3)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleProfileData4)
            {
                if (null != profileDataAsset4)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleProfileData5)
            {
                if (null != profileDataAsset5)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleProfileData6)
            {
                if (null != profileDataAsset6)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleProfileDataLocalized)
            {
                if (null != profileDataLocalizedAsset)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleHeadersPack)
            {
                if (null != headersPackAsset)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleHeadersPack2)
            {
                if (null != headersPackAsset2)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleTextPack)
            {
                if(null != textPackAsset)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundlePurchasingView)
            {
                if(null != purchasingViewManager)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleCutsceneView)
            {
                if(null != cutsceneViewManager)
                {
                    return(true);
                }
            }
            else if (kind == AssetBundleKind.AssetBundleSketchView)
            {
                if(null != sketchViewManager)
                {
                    return(true);
                }
            }
        }
        // Could not find the file in memory.
        return(false);
    }

    /// <summary>
    /// ComputeMaxRunningLoadOperations()
    /// Gets the number of concurrent downloads available.
    /// </summary>
    /// <returns>The number of concurrent downloads available</returns>
    int ComputeMaxRunningLoadOperations()
    {
        // While forced, the answer is 1 regardless of tier or signal.
        if (forceNoParallelLoad)
        {
            GameUtils.LogDebugIfEnabled("AssetsManager.GetMaxNumberOfRunningLoadOperations(): forcing to 1");
            return(1);
        }
        // Base count by tier. With maxParallelDownloads = 8, a low tier gives 8, midEnd gives 4
        // and any other tier gives 2.
        int count = 1;
        if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
        {
            count = maxParallelDownloads;
        }
        else if(PlatformChecks.GetCurrentTier() == DeviceTier.midEnd)
        {
            count = maxParallelDownloads / 2;
        }
        else
        {
            count = maxParallelDownloads / 4;
        }

        // A non-zero connection status divides the count by its numeric value using integer
        // division; for example, 8 with status 3 gives 2. A zero status leaves the count unchanged
        // and avoids dividing by zero.
        if ((int)AsyncLoadEnumerator.CurrentStatus != 0)
        {
            count /= (int)AsyncLoadEnumerator.CurrentStatus;
        }
        // The floor of 1 means downloads are never blocked. For example, maxParallelDownloads = 2
        // on another tier gives 0, which becomes 1; status division can also reach 0.
        if(count < 1)
        {
            count = 1;
        }
        // The log tells whether the connection status changed the result.
        if ((int)AsyncLoadEnumerator.CurrentStatus != 0)
        {
            GameUtils.LogDebugIfEnabled("AssetsManager.GetMaxNumberOfRunningLoadOperations() adjust by connection signal (" + AsyncLoadEnumerator.CurrentStatus + "):" + count);
        }
        else
        {
            GameUtils.LogDebugIfEnabled("AssetsManager.GetMaxNumberOfRunningLoadOperations():" + count);
        }
        return(count);
    }

    /// <summary>
    /// GetSetDepotsCount()
    /// </summary>
    public int GetSetDepotsCount()
    {
        // Returns depotChangeCount; nothing in this class body changes it.
        return(depotChangeCount);
    }
    #endregion

    #region Private Properties

    /// <summary>
    /// The progress accumulator.
    /// </summary>
    private float downloadProgress = 0;

    private string depotUrl;

    /// <summary>
    /// Online asset bundle data.
    /// This contains a txt file with array of asset bundles and its md5 signature.
    /// </summary>
    private JSONArray remoteManifest = null;

    private bool bundleManagerReset = false;

    /// <summary>
    /// Operation's state.
    /// </summary>
    private LoadState bundleState;

    /// <summary>
    /// Read by IsBusy and set to Idle by SetIdle.
    /// </summary>
    private WorkerState busyState;

    private int failStateCounter = 0;

    /// <summary>
    /// Singleton Instance of the Asset Manager script.
    /// </summary>
    private static AssetsManager Instance = null;

    private bool isClean = false;

    /// <summary>
    /// If true, force clearing of asset bundle cache on the player.
    /// </summary>
    private bool cacheDirty = false;

    /// <summary>
    /// Handed out by GetManifest.
    /// </summary>
    private StagedFillTimer loadingProgress = null;

    /// <summary>
    /// Our download queue.
    /// </summary>
    private List<GridCell> downloadQueue = null;

    public const string onAssetsManagerDownloadFailed = "OnAssetsManagerDownloadFailed";

    public const string onAssetsManagerDownloadSuccess = "OnAssetsManagerDownloadSuccess";

    string downloadBaseUrl;

    string localCachePath;

    bool hasPendingUpdate = false;

    /// <summary>
    /// Unloaded with false by UnloadPersistentAssetBundles and then cleared.
    /// </summary>
    private List<string> persistentBundleNames = null;

    /// <summary>
    /// Unloaded with true by UnloadPersistentAssetBundles and then cleared.
    /// </summary>
    private List<string> persistentBundleNamesDeferred = null;

    int loadedCount;

    bool isPaused = false;

    string lastDepot;

    string currentDepot;

    /// <summary>
    /// The max concurrent download allowed.
    /// </summary>
    int maxParallelDownloads;

    /// <summary>
    /// If true, no parallel load operation are allowed, as a result of one of them reporting a failure.
    /// As a result, the downloads will always be serialized until restart of the app.
    /// </summary>
    bool forceNoParallelLoad = false;

    AnthologyKind bundleGroup;

    bool firewallCheckPending = false;

    /// <summary>
    /// The server list.
    /// </summary>
    List<string> defaultDepotUrls = null;

    /// <summary>
    /// The url ping manager.
    /// </summary>
    UrlPingManager pingManager = null;

    /// <summary>
    /// Read by GetSetDepotsCount.
    /// </summary>
    int depotChangeCount = 0;
    #endregion
}
