/*
 * Builds download requests for asset bundles and passes them to a shared queue, and chooses the
 * content depot URL those bundles come from. Every Queue helper sends its request through
 * QueueAssetBundleDownload or QueueAssetBundleDownloadNoSkip. Requests are turned down while a
 * download is in progress, and a request already in the queue is not added twice. SetDepot may
 * swap a default URL for one that UrlPingManager has found reachable. It also sets
 * bundleManagerReset and isClean, which tell the bundle manager to reload. The ping helpers start
 * or continue pinging only when GeoLocationManager says the selected language's zone may be
 * firewalled.
 */
using System;
using AssetBundles;
using SimpleJSON;
using UnityEngine;

public partial class AssetsManager : MonoBehaviour
{
    public void RegisterStoryAssets(SceneStoryManager storyManager)
    {
        // Duplicates are found by reference with ==, so the same manager is never registered
        // twice.
        for (int i = 0; i < this.storyAssets.Count; i++)
        {
            if (this.storyAssets[i] == storyManager)
            {
                return;
            }
        }
        this.storyAssets.Add(storyManager);
    }

    private string GetUrlPathTail(string url)
    {
        try
        {
            int slashCount = 0;
            for (int i = url.Length - 1; i >= 0; i--)
            {
                if (url[i] == '/')
                {
                    slashCount++;
                }

                if (slashCount == 2)
                {
                    return url.Substring(i).Replace("/", "");
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return "";
    }


    /// <summary>
    /// This is also true before any ping batch has started, because it only reports that no batch
    /// is busy.
    /// </summary>
    public bool DepotsUrlsHaveBeenPinged()
    {
        return !pingManager.IsBusyBatch();
    }

    void OnDestroy()
    {
        // The static Instance is cleared only when it points to this object, so destroying a
        // second copy leaves the live one in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }


    public StorySplashManager GetStorySplashManager2(int index)
    {
        // An index at or beyond Count returns null and does not throw.
        if (storySplashManagers.Count > index)
        {
            return storySplashManagers[index];
        }
        else
        {
            return null;
        }
    }

    public int LastOperationFailStateCounterHit()
    {
        // A failure is counted at most once for each depot change. It needs an unpaused state, a
        // depot different from the one seen last time, and a depot URL that has been set.
        if (!isPaused && (!lastDepot.Equals(currentDepot)) && depotUrl.Length > 0)
        {
            if (bundleState == LoadState.Failed || bundleState == LoadState.NotInitialized)
            {
                failStateCounter++;
            }
        }
        // Recording the current depot here means later calls with the same depot don't count again
        // until currentDepot changes. This call also clears the pause.
        lastDepot = currentDepot;
        isPaused = false;
        GameUtils.LogDebugIfEnabledFlag("LastOperationFailStateCounterHit():" + failStateCounter);
        return failStateCounter;
    }

    /// <summary>
    /// The audio filters run first, then the check for a download in progress, and only then is a
    /// GridCell built. A rejected audio request sets forceHideSoundOption only in the first two
    /// filters, not in the IsCooldownExpired one.
    /// </summary>
    public void QueueAssetBundleDownload(AssetBundleKind kind, int index = -1, int subIndex = -1, DownloadAction action = DownloadAction.finishDownloadAndProceed, bool isAudio = false, bool extraFlag = false, bool isSelected = false, GameObject view = null, int weight = -1, bool forceSkipAudio = false, string label = "", bool isActive = false, bool isDirty = false)
    {
        // Don't load audio assets on low end devices.
        if (!DisplayTuning.IsEnabledFlagG())
        {
            if (isAudio)
            {
                PopupSettingsManager.forceHideSoundOption = true;
                GameUtils.LogDebugIfEnabled("Audio asset bundle loading skipped due to low end device specs:" + index + "_" + subIndex);
                return;
            }
        }

        if (forceSkipAudio)
        {
            if (isAudio)
            {
                PopupSettingsManager.forceHideSoundOption = true;
                GameUtils.LogDebugIfEnabled("Audio asset bundle loading skipped due forced option:" + index + "_" + subIndex);
                return;
            }
        }

        if (Account.Instance2.IsCooldownExpired())
        {
            if (isAudio)
            {
                GameUtils.LogDebugIfEnabled("Audio Asset bundle loading skipped due to in-game settings (sound is off):" + index + "_" + subIndex);
                return;
            }
        }

        if (bundleState == LoadState.Progress)
        {
            GameUtils.LogDebugIfOn("Error - can not queue asset bundles when download in progress.");
            return;
        }

        GridCell cell = new GridCell();
        cell.View = view;
        cell.Row = index;
        cell.Column = subIndex;
        cell.Tint = action;
        cell.Kind = kind;
        cell.IsVisible = extraFlag;
        // The cell's IsLocked field holds the audio flag.
        cell.IsLocked = isAudio;
        cell.IsSelected = isSelected;
        cell.weight = weight;
        cell.Label = label;
        cell.IsActive = isActive;
        cell.IsDirty = isDirty;
        cell.IsPinned = false;

        // ContainsBundle decides what counts as a duplicate, so queuing the same bundle twice adds
        // one entry.
        if (!ContainsBundle(cell))
        {
            downloadQueue.Add(cell);
        }
    }

    private void QuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Picks the final depot URL, marks the manager for reset if the depot or sub-depot list
    /// changed, and then stores versions of the URL for analytics and for issue reports. subDepots
    /// must be non-null because its ToString is called for the comparison.
    /// </summary>
    public void SetDepot(string url, JSONArray subDepots)
    {
        // We're geo-located in a zone that may be firewalled.
        if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage()))
        {
            // The depot url is one of the default urls,
            // intercept and go over to pingable url.
            if (GameUtils.MatchesAnyPrefix(url, defaultDepotUrls))
            {
                // Verify if we're already using pingable url,
                // or we are ready and the url in question is not pingable.
                if (pingManager.PingableUrlInUse())
                {
                    url = pingManager.GetPingableUrl(defaultDepotUrls) + GetUrlPathTail(url) + "/";
                    GameUtils.LogDebugIfEnabledFlag("AssetsManager.SetDepot(): urlPingManager.GetPingableUrl():" + url);
                }
                else if (pingManager.IsReady())
                {
                    if (!pingManager.IsPingableUrl(url))
                    {
                        url = pingManager.GetPingableUrl(defaultDepotUrls) + GetUrlPathTail(url) + "/";
                        GameUtils.LogDebugIfEnabledFlag("AssetsManager.SetDepot(): urlPingManager.GetPingableUrl():" + url);
                    }
                }
            }

            // Each call also moves the ping process on, so pinging keeps going as SetDepot is
            // called again.
            UpdateUrlPingManagerState();
        }

        // Did we switch to a new (different) CDN depot?
        if ((!depotUrl.Equals(url)) || !remoteManifest.ToString().Equals(subDepots.ToString()))
        {
            // Increment new depot counter.
            depotChangeCount++;

            // Force asset bundle manager to update.
            bundleManagerReset = true;

            // Mark dirty when a depot was already set before.
            if (depotUrl.Length > 0)
            {
                // On the first assignment depotUrl is still empty, so SetDirty is skipped, but
                // depotChangeCount and bundleManagerReset are still updated.
                SetDirty();
            }

            GameUtils.LogDebugIfEnabledFlag("SetDepot(), cdnDepot:" + url);
            GameUtils.LogDebugIfEnabledFlag("SubDepots(), cdnSubDepots:" + subDepots.ToString());
        }

        // Store cdn depot.
        depotUrl = url;

        // Parse analytics depot.
        try
        {
            cdnDepotForAnalytics = depotUrl;

            if (cdnDepotForAnalytics.Length > 0 && cdnDepotForAnalytics.Contains("."))
            {
                cdnDepotForAnalytics = cdnDepotForAnalytics.Substring(0, cdnDepotForAnalytics.LastIndexOf("."));
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("www", "");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("/", "");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace(".", "");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("-", "");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("_", "");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace(":", "");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        // Store sub depots.
        remoteManifest = subDepots;

        // Store (depot) cdn path for possible issue reporting purposes.
        PopupSettingsManager.cdnDepot = url;
        if (PopupSettingsManager.cdnDepot.EndsWith("/"))
        {
            PopupSettingsManager.cdnDepot = PopupSettingsManager.cdnDepot.Substring(0, PopupSettingsManager.cdnDepot.Length - 1);

            if (PopupSettingsManager.cdnDepot.Contains("/"))
            {
                PopupSettingsManager.cdnDepot = PopupSettingsManager.cdnDepot.Substring(PopupSettingsManager.cdnDepot.LastIndexOf("/") + 1);
            }
        }
    }

    public void QueueLiveProfileThumbnailsBundle()
    {
        // The subIndex of -1 and weight of -1 are the same values every single-bundle helper in
        // this class passes.
        QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData6, 0, -1, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, "");
    }

    public UrlPingManager GetUrlPingManager()
    {
        return pingManager;
    }

    public void UnloadPersistentAssetBundle(string assetBundleName)
    {
        // Only the first matching name is unloaded and removed from the list. An unknown name does
        // nothing.
        for (int i = 0; i < persistentBundleNames.Count; i++)
        {
            if (persistentBundleNames[i].Equals(assetBundleName))
            {
                AssetBundleManager.UnloadAssetBundle(persistentBundleNames[i], false);
                persistentBundleNames.RemoveAt(i);
                return;
            }
        }
    }

    public void ForceStopAllOperations()
    {
        AsyncLoadEnumerator.PauseLoading();
    }

    /// <summary>
    /// The checks run in this order: missing header data, the IsFdvfxSet balance flag, the platform
    /// disabled flag, and a low-end device tier. Any one of them stops all custom effect requests.
    /// Entries below 1 are skipped one by one. Exceptions are logged and not rethrown.
    /// </summary>
    public void QueueCustomEffectsBundles(AssetAnthologyHeader anthologyHeader)
    {
        try
        {
            if (anthologyHeader == null || anthologyHeader.customEffectsLoad == null)
            {
                return;
            }

            if (GameBalance.Instance != null && (GameBalance.Instance.IsFdvfxSet()))
            {
                return;
            }

            if (PlatformChecks.IsDisabledFlag())
            {
                return;
            }

            if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
            {
                return;
            }

            for (int i = 0; i < anthologyHeader.customEffectsLoad.Count; i++)
            {
                if (anthologyHeader.customEffectsLoad[i] < 1)
                {
                    GameUtils.LogDebugIfEnabled("Invalid custom effects bundle index in anthology header, skipped:" + anthologyHeader.customEffectsLoad[i]);
                    continue;
                }

                QueueAssetBundleDownload(AssetBundleKind.AssetBundleCustomEffects, anthologyHeader.customEffectsLoad[i], -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public static void UncacheAssetBundle(string assetBundleName)
    {
        AssetBundleManager.UncacheAssetBundle(assetBundleName);
    }

    public void QueueLobbyData2Bundle()
    {
        QueueAssetBundleDownload(AssetBundleKind.AssetBundleLobbyData2, 0, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "");
    }

    public SketchViewManager GetSketchViewManager()
    {
        return sketchViewManager;
    }

    public StagedFillTimer GetLoadingProgressSnapshot()
    {
        return loadingProgress;
    }

    public void QueuePublicProfileThemeBundle(int index)
    {
        // Index 0 is accepted here. The animation pack helpers accept only 1 and above.
        if (index < 0)
        {
            GameUtils.LogDebugIfEnabled("Invalid public profile theme bundle index, skipped:" + index.ToString());
            return;
        }

        // Do not load public profile themes if currently disabled by the remote configuration.
        if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
        {
            GameUtils.LogDebugIfEnabled("Public profile themes are disabled by the balance (fdppt), bundle skipped:" + index);
            return;
        }

        QueueAssetBundleDownload(AssetBundleKind.AssetBundlePublicProfileTheme, index, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "");
    }

    /// <summary>
    /// Raises bundleManagerReset and sets isClean to false, like SetDirty, so IsCleanState
    /// reports false afterwards.
    /// </summary>
    public void MarkDirtyForced()
    {
        isClean = false;
        bundleManagerReset = true;
    }

    public void InitializeAssetBundleManager(AnthologyKind kind, string rootFolder, string subFolder)
    {
        bundleGroup = kind;
        // The database index is set before the coroutine starts, so folder initialization runs
        // with that database already chosen.
        AssetBundleManager.SetDataBase((int)bundleGroup);
        StartCoroutine(RunFolderInitialization(rootFolder, subFolder));
    }

    public void QueueItemAnimationBundles(AssetStoryHeader storyHeader, int chapterIndex)
    {
        try
        {
            // chapterIndex is checked against both ends of chapterAssetPacks before it is used, so
            // an index out of range is ignored and does not throw.
            if (storyHeader == null || storyHeader.chapterAssetPacks == null || chapterIndex < 0 || chapterIndex >= storyHeader.chapterAssetPacks.Count || storyHeader.chapterAssetPacks[chapterIndex].itemAnimationPacks == null)
            {
                return;
            }

            if (GameBalance.Instance != null && GameBalance.Instance.IsFditaSet())
            {
                return;
            }

            if (PlatformChecks.IsDisabledFlag())
            {
                return;
            }

            if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
            {
                return;
            }

            for (int i = 0; i < storyHeader.chapterAssetPacks[chapterIndex].itemAnimationPacks.Count; i++)
            {
                if (storyHeader.chapterAssetPacks[chapterIndex].itemAnimationPacks[i] < 1)
                {
                    GameUtils.LogDebugIfEnabled("Invalid item animation bundle index in story header, skipped:" + storyHeader.chapterAssetPacks[chapterIndex].itemAnimationPacks[i]);
                    continue;
                }

                QueueAssetBundleDownload(AssetBundleKind.AssetBundleItemAnimationPack, storyHeader.chapterAssetPacks[chapterIndex].itemAnimationPacks[i], -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public static void CacheAssetBundle(string assetBundleName)
    {
        AssetBundleManager.CacheAssetBundle(assetBundleName);
    }

    /// <summary>
    /// True if any of three sources is active: this manager's load state, the shared
    /// AssetBundleManager, or the worker state.
    /// </summary>
    public bool IsBusyOrDownloading()
    {
        if (bundleState == LoadState.Progress)
        {
            return true;
        }

        if (AssetBundleManager.IsBusy())
        {
            return true;
        }

        if (busyState == WorkerState.Busy)
        {
            return true;
        }

        return false;
    }

    public void TryPingDepotDefaultUrls()
    {
        if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage()))
        {
            // Pinging starts only once. After initialization, UpdateUrlPingManagerState drives it
            // forward.
            if (!pingManager.IsInitialized())
            {
                // Start pinging.
                GameUtils.LogDebugIfEnabledFlag("AssetsManager.TryPingDepotDefaultUrls(): urlPingManager.StartPing()");
                pingManager.StartPing(defaultDepotUrls, AppConfig.PingUrlPath, AppConfig.RowCount, AppConfig.MaxBufferSize, AppConfig.MinBufferSize, AppConfig.PingPort);
            }
        }
    }

    public void SetDirty()
    {
        isClean = false;
        bundleManagerReset = true;
    }

    /// <summary>
    /// Works like QueueAssetBundleDownload but leaves out the device, forced-option and sound
    /// checks. The only remaining gate is the check for a download in progress. IsDirty is always
    /// false here, and IsPinned comes from the caller.
    /// </summary>
    public void QueueAssetBundleDownloadNoSkip(AssetBundleKind kind, int index, int subIndex, DownloadAction action, bool isAudio, bool extraFlag, bool isSelected, GameObject view, int weight, string label, bool isActive = false, bool isPinned = false)
    {
        if (bundleState == LoadState.Progress)
        {
            GameUtils.LogDebugIfOn("Error - can not queue asset bundles when download in progress.");
            return;
        }

        GridCell cell = new GridCell();
        cell.View = view;
        cell.Row = index;
        cell.Column = subIndex;
        cell.Tint = action;
        cell.Kind = kind;
        cell.IsVisible = extraFlag;
        cell.IsLocked = isAudio;
        cell.IsSelected = isSelected;
        cell.weight = weight;
        cell.Label = label;
        cell.IsActive = isActive;
        cell.IsDirty = false;
        cell.IsPinned = isPinned;

        if (!ContainsBundle(cell))
        {
            downloadQueue.Add(cell);
        }
    }

    public CutsceneViewManager GetCutsceneViewManager()
    {
        return cutsceneViewManager;
    }

    /// <summary>
    /// Returns the same value as IsCleanStateCheck.
    /// </summary>
    private bool IsCleanState()
    {
        if (isClean)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void UpdateUrlPingManagerState()
    {
        if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage()))
        {
            // While a ping is busy, the next batch is started only after the current one finishes
            // and the endpoints are not yet ready. This keeps batches from overlapping.
            if (pingManager.IsBusy())
            {
                if (!pingManager.IsBusyBatch())
                {
                    // Check if url endpoints are ready.
                    if (!pingManager.IsReady())
                    {
                        // Continue pinging.
                        GameUtils.LogDebugIfEnabledFlag("AssetsManager.UpdateUrlPingManagerState(): urlPingManager.ContinuePing()");
                        pingManager.ContinuePing(AppConfig.RowCount, AppConfig.MaxBufferSize, AppConfig.MinBufferSize);
                    }
                }
            }
            else
            {
                // A ping manager that is not busy and not ready starts a fresh ping over the
                // default depot URLs.
                if (!pingManager.IsReady())
                {
                    // Start pinging.
                    GameUtils.LogDebugIfEnabledFlag("AssetsManager.UpdateUrlPingManagerState(): urlPingManager.StartPing()");
                    pingManager.StartPing(defaultDepotUrls, AppConfig.PingUrlPath, AppConfig.RowCount, AppConfig.MaxBufferSize, AppConfig.MinBufferSize, AppConfig.PingPort);
                }
            }
        }
    }

    /// <summary>
    /// Static, so every instance shares it. SetDepot overwrites it each time it runs.
    /// </summary>
    public static string cdnDepotForAnalytics = "";

    public void ActivatePendingScenes()
    {
        AssetBundleManager.ActivatePendingRequests();
    }

    public bool AssetBundleManagerHasBeenReset()
    {
        return bundleManagerReset;
    }

    public SceneLoungeManager GetSceneLoungeManager(int index)
    {
        // As with the splash managers, an index at or beyond Count returns null.
        if (sceneLoungeManagers.Count > index)
        {
            return sceneLoungeManagers[index];
        }
        else
        {
            return null;
        }
    }

    public void QueueFrameContainerBundle(int index = 0)
    {
        if (index < 0)
        {
            GameUtils.LogDebugIfEnabled("Invalid frame container bundle index, skipped:" + index.ToString());
            return;
        }

        // Do not load frame containers if currently disabled by the remote configuration.
        if (GameBalance.Instance != null && GameBalance.Instance.IsFdfrcSet())
        {
            GameUtils.LogDebugIfEnabled("Frame containers are disabled by the balance (fdfrc), bundle skipped:" + index);
            return;
        }

        QueueAssetBundleDownload(AssetBundleKind.AssetBundleFrameContainer, index, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "");
    }

    /// <summary>
    /// Returns true only when the request reaches QueueAssetBundleDownload. That method may still
    /// drop it during a download in progress or as a duplicate. A bundle already found by
    /// HasAssetBundleAsset returns false, and so does any exception.
    /// </summary>
    public bool QueueNpcAnimationBundle(int index)
    {
        try
        {
            if (index < 1)
            {
                GameUtils.LogDebugIfEnabled("Invalid npc animation bundle index, skipped:" + index.ToString());
                return false;
            }

            if (GameBalance.Instance != null && GameBalance.Instance.IsFdnpaSet())
            {
                return false;
            }

            if (PlatformChecks.IsDisabledFlag())
            {
                return false;
            }

            if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
            {
                return false;
            }

            if (HasAssetBundleAsset(AssetBundleKind.AssetBundleNpcAnimationPack, index, false))
            {
                return false;
            }

            QueueAssetBundleDownload(AssetBundleKind.AssetBundleNpcAnimationPack, index, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "");

            return true;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    public void SetMaxNumberOfParallelDownloads(int count)
    {
        // The count is stored without any range check.
        maxParallelDownloads = count;
    }

    private bool IsCleanStateCheck()
    {
        return isClean;
    }
}
