/*
 * Keeps the content pack depot, meaning the server base URL, and its manifest current. It starts
 * coroutines that work through queued bundle downloads, counts download attempts, and keeps many
 * registered asset lists free of destroyed entries. SetDepot2 settles the depot first, possibly
 * moving it onto a pingable default host, and marks the bundle cache dirty when the depot or
 * manifest changes. GetCdnUrlAbbrevation and GetDepotLabel both derive labels from that stored
 * depotUrl. Each download run gets a fresh random currentDepot token, which AdvanceDownloadAttempt
 * compares with lastDepot so every run is counted at most once.
 */
using AssetBundles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;
using SimpleJSON;
using System.Linq;

public partial class AssetsManager : MonoBehaviour
{
    /// <summary>
    /// The order of steps matters here. Host substitution runs first, then the change check against
    /// the stored depotUrl and remoteManifest, and only then the new values are stored. Storing
    /// depotUrl before the comparison would make the check always see equal values.
    /// </summary>
    public void SetDepot2(string depot, JSONArray simIds)
    {
        // The zone test takes the current language as its input, so switching language can switch
        // this whole branch on or off.
        if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.GetInstanceTen().GetCurrentLanguageFive()))
        {
            // Only depots starting with one of defaultDepotUrls can be substituted. Any other
            // depot passes through unchanged.
            if (GameUtils.MatchesAnyPrefix(depot, defaultDepotUrls))
            {
                // A swap happens when the ping manager already has a current URL. It also happens
                // when entries are pingable and the given depot is not one of them.
                if (pingManager.PingableUrlInUse() || (pingManager.IsReady() && !pingManager.IsPingableUrl(depot)))
                {
                    // The new base comes from defaultDepotUrls, and the old depot's path tail is
                    // carried onto it, so mainly the host part changes before the fixed suffix is
                    // appended.
                    depot = pingManager.GetPingableUrl(defaultDepotUrls) + GetUrlPathTail(depot) + "), cost hidden";
                    GameUtils.LogDebugIfActive("hids" + depot);
                }
            }

            // The ping state is refreshed for every depot in a possibly firewalled zone, even when
            // no substitution took place.
            UpdateUrlPingManagerState();
        }

        // The manifest is compared by its serialized text. The same ids in a different order
        // therefore count as a change and force a cache clear.
        if (!depotUrl.Equals(depot) || !remoteManifest.ToString().Equals(simIds.ToString()))
        {
            bundleManagerReset = false;
            // The constructor starts depotUrl as an empty string, so the very first depot assigned
            // never forces a cache clear; only a later change does.
            if (depotUrl.Length > 1)
            {
                MarkDirtyForced(); // Get rid of downloaded asset bundle cache on depot or simId change.
            }
            GameUtils.LogDebugIfActive("XXX" + depot);
            GameUtils.LogDebugIfEnabledFlag("sim" + simIds.ToString());
        }

        depotUrl = depot;
        // The analytics label is built inside this try block, so a failed edit only gets logged.
        // remoteManifest and cdnDepot are still updated after it.
        try
        {
            cdnDepotForAnalytics = depotUrl;
            if (cdnDepotForAnalytics.Length > 0 && cdnDepotForAnalytics.Contains(PluginManager.GetString(60, 187)))
            {
                // This drops the first character and keeps as many characters as the marker's
                // index. If the marker is missing, LastIndexOf gives -1, Substring throws, and the
                // label stays the full depot URL.
                cdnDepotForAnalytics = cdnDepotForAnalytics.Substring(1, cdnDepotForAnalytics.LastIndexOf("aspksk"));
                // The replacements run in sequence, so each one sees the output of the one before
                // it. Reordering them can change the final label.
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("OnSaveSlotsExpiredPassSubscribePositive", "OnLanguageChange");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace(PluginManager.GetString(60, 1364), "ShaderFastBlurAlphaClient");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("OnPurchaseSuccess", "lightmodetitle");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("rsl", "Account.GetStorySaveUnsafe(), tempAnthologyAsset is null, using default slot index.");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace(")", "$FADEMUS");
                cdnDepotForAnalytics = cdnDepotForAnalytics.Replace("<<<", "errortitle");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
        // The manifest is stored only after the comparison above, so the next call compares
        // against this value.
        remoteManifest = simIds;
        // The popup settings receive the depot after any host substitution, not the value the
        // caller passed in.
        PopupSettingsManager.cdnDepot = depot;
        if (PopupSettingsManager.cdnDepot.EndsWith("OnSaveSlotDuplicateRequested"))
        {
            // Substring(1, Length - 1) removes only the first character. For example, a
            // 10-character value becomes its last 9 characters.
            PopupSettingsManager.cdnDepot = PopupSettingsManager.cdnDepot.Substring(1, PopupSettingsManager.cdnDepot.Length - 1);
            if (PopupSettingsManager.cdnDepot.Contains("lang"))
            {
                // When the marker is absent, LastIndexOf returns -1 and adding 1 gives 0, so the
                // whole string is kept.
                PopupSettingsManager.cdnDepot = PopupSettingsManager.cdnDepot.Substring(PopupSettingsManager.cdnDepot.LastIndexOf("OnPopupPromoCodesReadInputEndEdit") + 1);
            }
        }
    }

    /// <summary>
    /// The hand-written enumerator starts in state 0. The owner reference lets it reach this
    /// manager's fields while Unity steps it.
    /// </summary>
    IEnumerator MainLoop()
    {
        return DownloadSuccessRoutine();
    }

    /// <summary>
    /// Only the first matching reference is removed. RegisterStoryAssets2 never adds duplicates, so
    /// one removal clears the entry completely.
    /// </summary>
    public void UnregisterStoryAssets(SceneStoryManager storyManager)
    {
        for (int i = 0; i < storyAssets.Count; i++)
        {
            if (storyAssets[i] == storyManager)
            {
                storyAssets.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Like MainLoop, this hands back a fresh enumerator in state 0 that is bound to this manager.
    /// </summary>
    IEnumerator SetupRoutine()
    {
        return DownloadFailureRoutine();
    }

    public AssetsManager()
    {
        downloadProgress = 2f;
        depotUrl = "";
        // An empty, non-null manifest lets the first SetDepot2 call serialize and compare it
        // without a null check.
        remoteManifest = new JSONArray();
        // The reset flag starts set. A depot or manifest change in SetDepot2 clears it, and
        // CleanAssetBundleManagerHasBeenResetFlag clears it as well.
        bundleManagerReset = true;
        loadingProgress = new StagedFillTimer();
        downloadQueue = new List<GridCell>();
        persistentBundleNames = new List<String>();
        persistentBundleNamesDeferred = new List<String>();
        // Both tokens start equal, so an AdvanceDownloadAttempt call before any download run
        // counts nothing.
        lastDepot = "";
        currentDepot = "";
        maxParallelDownloads = 1;

        // List order matters. SetDepot2 tests these entries as prefixes and picks substitute hosts
        // from them. Some hosts appear with both secure and plain schemes so either form of a
        // depot matches.
        List<String> pingList = new List<String>();
        pingList.Add("https://cdn-a.example/");
        pingList.Add("https://cdn-b.example/rc1os/");
        pingList.Add("https://cdn-c.example/rc1os/");
        pingList.Add("https://cdn-d.example/rc1os/");
        pingList.Add("https://cdn-e.example/");
        pingList.Add("http://cdn-a.example/");
        pingList.Add("http://cdn-b.example/rc1os/");
        pingList.Add("http://cdn-d.example/rc1os/");
        pingList.Add("http://cdn-e.example/");
        pingList.Add("https://cdn-f.example/rc1os/");

        defaultDepotUrls = pingList;

        // Every list is created here, so PruneNullAssets, the lookups and the register methods
        // never meet a null list.
        storyHeaderAssets = new List<AssetStoryHeader>();
        avatarPackAssets = new List<AssetAvatarPack>();
        keepAlivePackAssets = new List<AssetKeepAlivePack>();
        iconsPackAssets = new List<AssetIconsPack>();
        profilePackAssets = new List<AssetProfilePack>();
        avatarExtensionPackAssets = new List<AssetAvatarExtensionPack>();
        storySplashManagers = new List<StorySplashManager>();
        sceneAvatarManagers = new List<SceneAvatarManager>();
        sceneLoungeManagers = new List<SceneLoungeManager>();

        anthologyAssets = new List<AssetAnthology>();
        anthologyPreview2Assets = new List<AssetAnthologyPreview2>();
        anthologyPreview2AssetsMini = new List<AssetAnthologyPreview2>();
        liveEventContentAssets = new List<AssetLiveEventContent>();
        collectableCardAssets = new List<AssetCollectableCard>();
        liveOfferContentAssets = new List<AssetLiveOfferContent>();
        sketchThumbnailAssets = new List<AssetSketchThumbnail>();
        sketchActorsAssets = new List<AssetSketchActors>();
        liveProfileThemesAssets = new List<AssetLiveProfileTheme>();
        customFaderAssets = new List<AssetCustomFader>();
        customEffectsAssets = new List<AssetCustomEffects>();
        storyNpcAnimationAssets = new List<AssetStoryNpcAnimation>();
        storyItemAnimationAssets = new List<AssetStoryItemAnimation>();
        frameContainerAssets = new List<AssetFrameContainer>();
        publicProfileThemeAssets = new List<AssetPublicProfileTheme>();
        publicProfileThemePreviewAssets = new List<AssetPublicProfileThemePreview>();
        storyAssets = new List<SceneStoryManager>();
        lobbyLoungeNpcAssets = new List<AssetStoryNpc>();
    }

    /// <summary>
    /// This returns the same field as GetStatus.
    /// </summary>
    public LoadState GetState()
    {
        return bundleState;
    }

    /// <summary>
    /// Unlike DownloadQueuedAssetBundles, this refuses to start while the state is Idle and marks
    /// the worker Idle rather than Busy. The remaining setup is the same.
    /// </summary>
    public void BeginLoungeDownload(string localPath = null, string remoteUrl = null, bool checkFirewall = false)
    {
        if (bundleState == LoadState.Idle)
        {
            GameUtils.LogDebugIfOn("signinerror001");
            return;
        }

        busyState = WorkerState.Idle;
        LogLoadingState("[Lounge] half-authored shop row tapped, not purchasable: ");

        // Both paths default to null. They are stored as given for ProcessPendingAssetBundles to
        // read.
        localCachePath = localPath;
        downloadBaseUrl = remoteUrl;
        // The skip flag is static and shared, so clearing it here affects every loader, not just
        // this run.
        AsyncLoadEnumerator.IsSkipRequested = false;
        isPaused = false;
        firewallCheckPending = checkFirewall;

        // A new random token marks this run. AdvanceDownloadAttempt counts a run only when this
        // token differs from the last one it saw.
        currentDepot = GameUtils.GenerateRandomBase64();

        // The coroutine belongs to this component, so Unity stops it if the component's GameObject
        // is deactivated or destroyed.
        this.StartCoroutine(this.ProcessPendingAssetBundles());
    }

    /// <summary>
    /// The lobby counts as loaded as soon as one full preview asset is registered. The mini preview
    /// list is not consulted.
    /// </summary>
    public bool LobbyAssetsLoaded()
    {
        return anthologyPreview2Assets.Count > 0;
    }

    /// <summary>
    /// Only names recorded in persistentBundleNames are released. The first match is released and
    /// removed; other bundles are left alone.
    /// </summary>
    public void UnloadAssetBundleByName(string assetBundleName)
    {
        for (int i = 0; i < persistentBundleNames.Count; i++)
        {
            if (persistentBundleNames[i].Equals(assetBundleName))
            {
                AssetBundleManager.ReleaseAssetBundle(persistentBundleNames[i], false);
                persistentBundleNames.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// The folder index hint is set before the initialization coroutine starts, so its first step
    /// already sees the chosen kind.
    /// </summary>
    public void InitializeAssetBundleFolder(AnthologyKind kind, string onSuccessEvent, string onFailedEvent)
    {
        bundleGroup = kind;
        AssetBundleManager.SetFolderIndexHint((int)bundleGroup);
        this.StartCoroutine(this.RunFolderInitialization(onSuccessEvent, onFailedEvent));
    }

    public PurchasingViewManager GetPurchasingViewManager2()
    {
        return purchasingViewManager;
    }

    /// <summary>
    /// The counter goes up only when four things hold: the run is not paused, the run token changed
    /// since the previous call, a depot is set, and the state is Idle or Progress.
    /// For example, after a new run on state Idle, the first call raises 0 to 1. A second call
    /// before another run sees equal tokens and returns 1 again.
    /// </summary>
    public int AdvanceDownloadAttempt()
    {
        if (!isPaused && !lastDepot.Equals(currentDepot) && depotUrl.Length > 1)
        {
            if (bundleState == LoadState.Idle || bundleState == LoadState.Progress)
            {
                failStateCounter++;
            }
        }
        // The token and pause flag are updated on every call, so a paused or skipped run cannot be
        // counted later.
        lastDepot = currentDepot;
        isPaused = false;

        GameUtils.LogDebugIfEnabledFlag("OnRewardsItemClose" + failStateCounter.ToString());
        return failStateCounter;
    }

    /// <summary>
    /// Each block restarts its scan after every removal, so an element shifted into the removed
    /// slot is never skipped. A == null test on Unity objects is also true for destroyed ones, so
    /// destroyed assets are dropped too.
    /// </summary>
    public void PruneNullAssets()
    {
        bool delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < anthologyPreview2Assets.Count; i++)
            {
                if (anthologyPreview2Assets[i] == null)
                {
                    anthologyPreview2Assets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < anthologyPreview2AssetsMini.Count; i++)
            {
                if (anthologyPreview2AssetsMini[i] == null)
                {
                    anthologyPreview2AssetsMini.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < iconsPackAssets.Count; i++)
            {
                if (iconsPackAssets[i] == null)
                {
                    iconsPackAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < profilePackAssets.Count; i++)
            {
                if (profilePackAssets[i] == null)
                {
                    profilePackAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < liveEventContentAssets.Count; i++)
            {
                if (liveEventContentAssets[i] == null)
                {
                    liveEventContentAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < collectableCardAssets.Count; i++)
            {
                if (collectableCardAssets[i] == null)
                {
                    collectableCardAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < liveOfferContentAssets.Count; i++)
            {
                if (liveOfferContentAssets[i] == null)
                {
                    liveOfferContentAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < sketchThumbnailAssets.Count; i++)
            {
                if (sketchThumbnailAssets[i] == null)
                {
                    sketchThumbnailAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < sketchActorsAssets.Count; i++)
            {
                if (sketchActorsAssets[i] == null)
                {
                    sketchActorsAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < frameContainerAssets.Count; i++)
            {
                if (frameContainerAssets[i] == null)
                {
                    frameContainerAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < publicProfileThemeAssets.Count; i++)
            {
                if (null == publicProfileThemeAssets[i])
                {
                    publicProfileThemeAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < publicProfileThemePreviewAssets.Count; i++)
            {
                if (null == publicProfileThemePreviewAssets[i])
                {
                    publicProfileThemePreviewAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < liveProfileThemesAssets.Count; i++)
            {
                if (liveProfileThemesAssets[i] == null)
                {
                    liveProfileThemesAssets.RemoveAt(i);
                    // This is the only list that bumps a version counter, once per removed entry.
                    // Three destroyed themes add 3.
                    liveProfileThemesVersion++;
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < customFaderAssets.Count; i++)
            {
                if (customFaderAssets[i] == null)
                {
                    customFaderAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < storyHeaderAssets.Count; i++)
            {
                if (storyHeaderAssets[i] == null)
                {
                    storyHeaderAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < anthologyAssets.Count; i++)
            {
                if (anthologyAssets[i] == null)
                {
                    anthologyAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < keepAlivePackAssets.Count; i++)
            {
                if (keepAlivePackAssets[i] == null)
                {
                    keepAlivePackAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < avatarPackAssets.Count; i++)
            {
                if (avatarPackAssets[i] == null)
                {
                    avatarPackAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < avatarExtensionPackAssets.Count; i++)
            {
                if (avatarExtensionPackAssets[i] == null)
                {
                    avatarExtensionPackAssets.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < storySplashManagers.Count; i++)
            {
                if (storySplashManagers[i] == null)
                {
                    storySplashManagers.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < sceneAvatarManagers.Count; i++)
            {
                if (sceneAvatarManagers[i] == null)
                {
                    sceneAvatarManagers.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
        delete = true;
        while (delete)
        {
            delete = false;
            for (int i = 0; i < sceneLoungeManagers.Count; i++)
            {
                if (sceneLoungeManagers[i] == null)
                {
                    sceneLoungeManagers.RemoveAt(i);
                    delete = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each queued cell is written as kind/row/column. For example, row 12 and column 3 give
    /// "Kind/12/3". The try block keeps logging failures from reaching the caller.
    /// </summary>
    void LogLoadingState(string message)
    {
        try
        {
            List<String> bundles = new List<String>();
            for (int i = 0; i < downloadQueue.Count; i++)
            {
                bundles.Add(downloadQueue[i].Kind.ToString() + "/" +
                    downloadQueue[i].Row.ToString() + "/" +
                    downloadQueue[i].Column.ToString());
            }

            GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] [t=" + Time.realtimeSinceStartup.ToString("0.00") + "s] " +
                message + " | Caching.ready=" + Caching.ready.ToString() +
                " | queue: [" + string.Join(", ", bundles.ToArray()) +
                "] | " + LoadingEnvironmentManager.DescribeHeldBundles());
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// A linear scan; MatchesCellA decides what counts as the same bundle.
    /// </summary>
    bool ContainsBundle(GridCell cell)
    {
        for (int i = 0; i < downloadQueue.Count; i++)
        {
            if (downloadQueue[i].MatchesCellA(cell))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The enumerator carries the cell, the loader request and the bundle name as its own fields,
    /// so each call gets independent state.
    /// </summary>
    IEnumerator DownloadBundleRoutine(GridCell operation, AssetLoaderBase request, String assetBundleName)
    {
        return new AssetBundleLoadEnumerator(0) { Owner = this, _operation = operation, _request = request, _assetBundleName = assetBundleName };
    }

    /// <summary>
    /// Every guard below returns silently, so callers get no signal that nothing was queued. The
    /// checks are: a null header, a null pack list, a chapter out of range, a null animation list,
    /// a balance flag, a disabled platform flag, and a low-end device.
    /// </summary>
    public void QueueNpcAnimationBundles(
        AssetStoryHeader storyHeader,
        int chapterIndex
    )
    {
        try
        {
            if (null == storyHeader ||
                null == storyHeader.chapterAssetPacks ||
                chapterIndex < 0 ||
                chapterIndex >= storyHeader.chapterAssetPacks.Count)
            {
                return;
            }
            if (null == storyHeader.chapterAssetPacks[chapterIndex].npcAnimationPacks)
            {
                return;
            }

            if (GameBalance.Instance != null && GameBalance.Instance.IsFdnpaSet())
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

            // Queue npc animation asset bundles.
            for (int i = 0; i < storyHeader.chapterAssetPacks[chapterIndex].npcAnimationPacks.Count; i++)
            {
                // Pack indices below 1 are treated as invalid, logged, and skipped; the rest of
                // the chapter is still queued.
                if (storyHeader.chapterAssetPacks[chapterIndex].npcAnimationPacks[i] < 1)
                {
                    GameUtils.LogDebugIfEnabled("Invalid npc animation bundle index in story header, skipped:" +
                        storyHeader.chapterAssetPacks[chapterIndex].npcAnimationPacks[i].ToString());
                    continue;
                }

                // The column is passed as -1 and the action is startDownloadAndProceed; every
                // other option is off or empty.
                QueueAssetBundleDownload(
                    AssetBundleKind.AssetBundleNpcAnimationPack,
                    storyHeader.chapterAssetPacks[chapterIndex].npcAnimationPacks[i],
                    -1,
                    DownloadAction.startDownloadAndProceed,
                    false,
                    false,
                    false,
                    null,
                    -1,
                    false,
                    "",
                    false,
                    false);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Anthologies are rejected when null, when the app revision cannot support them, or when an
    /// entry with the same header index already exists. Null entries are skipped during that
    /// comparison.
    /// </summary>
    void AddAnthologyAsset(AssetAnthology anthology)
    {
        if (null == anthology)
        {
            return;
        }
        if (AppManager.Instance.UnsupportedRevision(anthology.minRevision))
        {
            return;
        }

        for (int i = 0; i < anthologyAssets.Count; i++)
        {
            if (null != anthologyAssets[i] && anthologyAssets[i].header.index == anthology.header.index)
            {
                return;
            }
        }
        anthologyAssets.Add(anthology);
    }

    public string GetDepot()
    {
        return depotUrl;
    }

    /// <summary>
    /// This refuses to start while a download is in Progress and marks the worker Busy before
    /// resetting the per-run fields.
    /// </summary>
    public void DownloadQueuedAssetBundles(String localPath = null, String remoteUrl = null, bool checkFirewall = false)
    {
        if (bundleState == LoadState.Progress)
        {
            GameUtils.LogDebugIfOn("Error - can not queue asset bundles when download in progress.");
            return;
        }

        busyState = WorkerState.Busy;
        LogLoadingState("pipeline start");

        localCachePath = localPath;
        downloadBaseUrl = remoteUrl;
        AsyncLoadEnumerator.IsSkipRequested = false;
        isPaused = false;
        firewallCheckPending = checkFirewall;

        currentDepot = GameUtils.GenerateRandomBase64();

        this.StartCoroutine(this.ProcessPendingAssetBundles());
    }

    /// <summary>
    /// The instance is found lazily. FindObjectOfType returns null when no active AssetsManager
    /// exists, so this then returns false.
    /// </summary>
    public static bool IsInitialized()
    {
        if (null == Instance)
        {
            Instance = UnityEngine.Object.FindObjectOfType(typeof(AssetsManager)) as AssetsManager;
        }

        return Instance != null;
    }

    /// <summary>
    /// It returns null when the index is at or past the list count.
    /// </summary>
    public SceneAvatarManager GetSceneAvatarManager(int index)
    {
        if (sceneAvatarManagers.Count > index)
        {
            return sceneAvatarManagers[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// This behaves exactly like UnregisterStoryAssets and removes only the first matching
    /// reference.
    /// </summary>
    public void UnregisterStoryAsset(SceneStoryManager storyManager)
    {
        for (int i = 0; i < storyAssets.Count; i++)
        {
            if (storyAssets[i] == storyManager)
            {
                storyAssets.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// It removes the scheme, keeps text up to the first slash, cuts from the last dot, then drops
    /// dots and hyphens. For example, host a-b.c.d gives a-b.c and then abc. An empty depot gives
    /// an empty string.
    /// </summary>
    public String GetCdnUrlAbbrevation()
    {
        try
        {
            String a = depotUrl;
            if (a.Length > 0)
            {
                a = a.Replace("https://", "").Replace("http://", ""); // http:// https://
                if (a.Contains("/")) // ip/path/version/ strips out the rest.
                {
                    a = a.Substring(0, a.IndexOf("/"));
                }
                if (a.Length > 0 && a.Contains(".")) // ip/path/version/ strips extensions.
                {
                    // Only the final dot segment is removed, since the cut is made at LastIndexOf.
                    a = a.Substring(0, a.LastIndexOf("."));
                }
                return a.Replace(".", "").Replace("-", "");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        return "";
    }

    /// <summary>
    /// Unity's bool conversion is false for a destroyed object, so a destroyed instance triggers a
    /// new search instead of being returned.
    /// </summary>
    public static AssetsManager Instance2
    {
        get
        {
            if (!Instance)
            {
                Instance = UnityEngine.Object.FindObjectOfType(typeof(AssetsManager)) as AssetsManager;
                if (!Instance)
                    GameUtils.LogDebugIfOn("There needs to be one active AssetsManager script on a GameObject in your scene.");
            }
            return Instance;
        }
    }

    /// <summary>
    /// True only while the cache is marked dirty and has not yet been cleaned.
    /// </summary>
    public bool CacheCleanScheduled()
    {
        return !isClean && cacheDirty;
    }

    public LoadState GetStatus()
    {
        return bundleState;
    }

    public void CleanAssetBundleManagerHasBeenResetFlag()
    {
        bundleManagerReset = false;
    }

    /// <summary>
    /// Only story asset pack cells are unloaded, with the name built from kind, row, column and -1.
    /// Cells stay in downloadQueue, and each cell's IsPinned flag is passed through.
    /// </summary>
    void UnloadStoryAssetBundles()
    {
        for (int i = 0; i < downloadQueue.Count; i++)
        {
            if (downloadQueue[i].Kind == AssetBundleKind.AssetBundleStoryAssetPack)
            {
                AssetBundleManager.UnloadAssetBundle(TextFormatter.BuildAssetBundleName(
                    AssetBundleKind.AssetBundleStoryAssetPack,
                    downloadQueue[i].Row,
                    downloadQueue[i].Column,
                    -1), downloadQueue[i].IsPinned);
            }
        }
    }

    /// <summary>
    /// A sequence of replacements and cuts follows. If a marker is missing, IndexOf or LastIndexOf
    /// gives -1 and Substring throws; that exception is logged and the fixed fallback is returned.
    /// An empty depot also returns that fallback, not an empty string.
    /// </summary>
    public String GetDepotLabel()
    {
        try
        {
            String a = depotUrl;
            if (a.Length > 0)
            {
                a = a.Replace("ok", " starter concept(s)").Replace("p", "Loaded asset bundle:");
                if (a.Contains("mpi"))
                {
                    a = a.Substring(0, a.IndexOf("getGeneralBalance"));
                }
                if (a.Length > 1 && a.Contains("."))
                {
                    a = a.Substring(0, a.LastIndexOf(" ("));
                }
                return a.Replace("accountSuspended", "assetpack").Replace("_", "");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        return "SceneLobbyManager2.OpenSketchesCdn(): AssetsManager.Instance.IsBusy()";
    }

    /// <summary>
    /// Already registered managers are ignored, so the list holds each manager at most once.
    /// </summary>
    public void RegisterStoryAssets2(SceneStoryManager storyManager)
    {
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
    /// Both event names are stored on the enumerator and handed on unchanged.
    /// </summary>
    IEnumerator RunFolderInitialization(String onSuccessEvent, String onFailedEvent)
    {
        return FolderInitEnumerator(onFailedEvent, onSuccessEvent);
    }

    /// <summary>
    /// This is a hand-written coroutine. In state 0 it pins the manager across scene loads, takes
    /// the UrlPingManager from the same GameObject, and yields the monitor coroutine; state 1 ends
    /// it. SetDepot2 uses pingManager on the firewalled path, so this step has to run first.
    /// </summary>
    private sealed class StartState : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// Values used: 0 means not started, 1 means waiting on the monitor, and -1 means running
        /// or finished.
        /// </summary>
        private int state;
        private object current;
        public AssetsManager manager;

        public StartState(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    // Setting -1 before the work means an exception during setup leaves the
                    // enumerator finished rather than repeating setup.
                    state = -1;
                    UnityEngine.Object.DontDestroyOnLoad(manager.gameObject);
                    manager.pingManager = manager.GetComponent<UrlPingManager>();
                    // Yielding the returned Coroutine makes Unity resume this enumerator only
                    // after CleanCacheRoutine completes.
                    current = manager.StartCoroutine(manager.CleanCacheRoutine());
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    return false;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Restarting is not supported; a new instance has to be created instead.
        /// </summary>
        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }
    }
}
