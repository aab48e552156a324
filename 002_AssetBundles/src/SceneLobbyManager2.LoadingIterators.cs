/*
 * Runs the lobby's multi-frame work as coroutine state machines that Unity steps through MoveNext.
 * Each one holds an integer state, the yield instruction it returns through Current, and usually
 * an owner reference back to the lobby. Download routines wait until AssetsManager.Instance2 is
 * idle, queue bundles, and pass the rest to success and failure callbacks through
 * DownloadQueuedAssetBundles. Other routines delay a reload, wait for server pings with a timeout,
 * play fireworks, wait for Facebook initialization before opening settings, or destroy lobby
 * bundles before loading the transition scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    private sealed partial class EmptyRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// Prepares the story splash. The first step shows the connecting animation. After that the
        /// routine checks every 0.05 s until the asset manager is idle, then releases old bundles,
        /// queues the new story's downloads and starts them, all in one pass that returns false.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            SceneLobbyManager2 lobby = owner;

            // Each case sets state to -1 first, so a MoveNext after the routine has finished, or
            // with an unknown state, falls to default and returns false.
            switch (state)
            {
                case 0:
                    state = -1;
                    // The loading stage is set to 1 before any yield, so it stays set even when
                    // the routine later stops on a negative body index.
                    lobby.anthologyData.Body.SetStage(1);
                    CommonUserInterface.Instance.ShowConnectingAnimation(96);
                    // Yields one frame before the heavier work below.
                    current = new WaitForEndOfFrame();
                    state = 1;
                    return true;
                case 1:
                // State 1 (after the first frame) and state 2 (after a busy wait) both fall
                // through to the same busy check, so the check repeats until the manager is idle.
                case 2:
                    state = -1;
                    break;
                default:
                    return false;
            }

            // While the asset manager is busy, nothing is destroyed or queued; the routine checks
            // again every 0.05 s with no limit.
            if (AssetsManager.Instance2.IsBusy())
            {
                GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.ShowStorySplash(): AssetsManager.Instance.IsBusy()");
                current = new WaitForSeconds(0.05f);
                state = 2;
                return true;
            }

            // A negative body index ends the routine before anything is released or queued. The
            // animation is hidden here because no download is started, so no download callback
            // runs.
            if (lobby.anthologyData.Body.GetBodyIndex() < 0)
            {
                CommonUserInterface.Instance.HideConnectingAnimation();
                GameUtils.LogDebugIfOn("SceneLobbyManager.ShowStorySplash() - Body index is negative.");
                return false;
            }

            // Release old assets:

            if (!PlatformChecks.IsFeatureOn())
            {
                // The icons pack is destroyed only when PlatformChecks.IsFeatureOn() is false;
                // otherwise it stays loaded.
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack);
            }

            // The null check skips the release when no profile data asset is loaded; the release
            // runs before that bundle kind's assets are destroyed below.
            if (null != AssetsManager.Instance2.profileDataAsset)
            {
                AssetsManager.Instance2.profileDataAsset.Release();
            }

            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveProfileTheme);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData6);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileThemePreview);

            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomFader);

            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomEffects);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleNpcAnimationPack);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleItemAnimationPack);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileTheme);

            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2);

            // Persistent bundles are unloaded only after every per-kind destroy above has run.
            AssetsManager.Instance2.UnloadPersistentAssetBundles();

            // Download new assets:

            Account.Instance2.ActiveAnthologyIndex = lobby.currentStory.index;

            // ActiveAnthologyIndex was just set to the current story's index. The lookup for it
            // runs twice, and PreviousAnthologyIndex is left unchanged when the lookup returns
            // null.
            if (null != AssetLookup.GetAnthologyByStoryUnsafe(Account.Instance2.ActiveAnthologyIndex, false))
            {
                Account.Instance2.PreviousAnthologyIndex = AssetLookup.GetAnthologyByStoryUnsafe(Account.Instance2.ActiveAnthologyIndex, false).header.index;
            }

            // The story is recorded as played before any download result is known, so it counts
            // even if the downloads fail.
            Account.Instance2.RecordPlayedId(lobby.currentStory.index);

            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldStart.ToString(), AnalyticsEventId.cdnLbyToSpl.ToString());

            // The day-one event fires only when the install is less than one day old and GemCount
            // is exactly 1. For example, 0 days with 1 gem logs it, while 0 days with 2 gems does
            // not.
            if (Account.Instance2.GetDaysSinceInstall() < 1 && 1 == Account.Instance2.GemCount)
            {
                FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.d1Board.ToString(),
                    AnalyticsEventId.d1SplashCdnSt.ToString(), true);
            }

            // The keep-alive pack is queued only when an anthology is set, it enables splash
            // audio, and its chapter pack index is in range. LeaveLobbyRoutine keeps this pack
            // when splash audio is on.
            if (null != lobby.currentAnthology && lobby.currentAnthology.header.enableSplashScreenAudio)
            {
                // The index comes from the active story's progress. With three chapter packs, an
                // index of 3 or more skips the queue, which keeps the list lookups below in range.
                int chapterPackAdditionalIndex = Account.Instance2.GetActiveStory2(-1).Body.GetPackIndex();

                if (chapterPackAdditionalIndex < lobby.currentStory.chapterAssetPacks.Count)
                {
                    // The last argument is true when the chapter pack skips keep-alive bundles for
                    // default compression and DisplayTuning.IsDefaultTag() holds, or when it skips
                    // them for low-end devices and the tier is lowEnd. Either match alone is
                    // enough.
                    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleKeepAlivePack,
                        lobby.currentAnthology.header.GetUniqueId(),
                        -1,
                        DownloadAction.finishDownloadAndProceed, true, false, false, null, -1,
                        (lobby.currentStory.chapterAssetPacks[chapterPackAdditionalIndex].skipLoadKeepAliveBundlesForDefaultCompression &&
                        DisplayTuning.IsDefaultTag()) ||
                        (lobby.currentStory.chapterAssetPacks[chapterPackAdditionalIndex].skipLoadKeepAliveBundlesForLowEndDevices &&
                        PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
                }
            }

            // The icons and profile packs are keyed by the anthology's unique id, so both need a
            // non-null current anthology.
            if (null != lobby.currentAnthology && lobby.currentAnthology.header.enableIconsPack)
            {
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleIconsPack, lobby.currentAnthology.header.GetUniqueId());
            }

            if (null != lobby.currentAnthology)
            {
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfilePack, lobby.currentAnthology.header.GetUniqueId());
            }

            // The splash bundle is always queued. It is keyed by the story index rather than the
            // anthology id, and its final flag comes from ShouldShowSplash.
            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStorySplash, lobby.currentStory.index, -1,
                DownloadAction.finishDownloadAndProceed, false, false, true, null, -1, false, "", lobby.ShouldShowSplash(lobby.currentAnthology));

            // Sets the loading progress speed for this batch before the downloads start.
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);

            // The frame container bundle is queued only while story flag 73 is unset.
            if (!Account.Instance2.IsStoryFlagSet(73))
            {
                AssetsManager.Instance2.QueueFrameContainerBundle();
            }

            // Starts every queued download in one call. Because the routine ends right after, what
            // happens next depends on OnStorySplashCdnSuccess or OnStorySplashCdnFailed.
            AssetsManager.Instance2.DownloadQueuedAssetBundles(OnStorySplashCdnSuccess, OnStorySplashCdnFailed);

            // This only logs when the preview2 assets are the low version and need reloading; no
            // reload starts here.
            if (AssetAnthologyPreview2.isLowVersion && NeedToReloadPreview2Assets())
            {
                GameUtils.LogDebugIfEnabled(
                    "High/low version preview2 assets scheme will be re-loaded: need to update featured section assets from low to high.");
            }

            return false;
        }

        object IEnumerator<object>.Current => current;

        void IEnumerator.Reset()
        {
            // These routines run only once and cannot be rewound; running the steps again needs a
            // new instance.
            throw new NotSupportedException();
        }

        object IEnumerator.Current => current;
    }

    /// <summary>
    /// Waits 0.25 s, then until the end of the next frame, then calls HandlePlayClick on the owner.
    /// The owner is read only in the last step, but it must be set before that step runs.
    /// </summary>
    private sealed class DelayedReloadRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        public SceneLobbyManager2 owner;

        /// <summary>
        /// The state passed in chooses the step the first MoveNext runs: 0 starts with the delay, 1
        /// skips it, 2 calls HandlePlayClick at once, and any other value ends immediately.
        /// </summary>
        public DelayedReloadRoutine(int state)
        {
            this.state = state;
        }

        /// <summary>
        /// Holds no resources, so disposal does nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    currentValue = new WaitForSeconds(0.25f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    currentValue = new WaitForEndOfFrame();
                    state = 2;
                    return true;
                case 2:
                    state = -1;
                    // Returns false right after the call, so HandlePlayClick runs at most once for
                    // each instance.
                    owner.HandlePlayClick();
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    /// <summary>
    /// Before the lobby loads, waits for the custom code and depot URL pings when the selected
    /// language's geo zone may be firewalled, and gives up after a timeout. It then pauses 0.05 s
    /// and calls BeginLobbyLoad.
    /// </summary>
    private sealed class UrlPingWaitRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        public SceneLobbyManager2 owner;

        /// <summary>
        /// Seconds spent waiting for pings. It is reset when the pings start and grows by
        /// Time.deltaTime once per frame.
        /// </summary>
        private float elapsedSeconds;

        public UrlPingWaitRoutine(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            SceneLobbyManager2 lobby = owner;

            switch (state)
            {
                case 0:
                    state = -1;

                    // Outside a possibly firewalled zone no pings start; the switch breaks to the
                    // shared 0.05 s wait, and the lobby load follows.
                    if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage()))
                    {
                        App42Manager.Instance.TryPingCustomCodeUrls();

                        AssetsManager.Instance2.TryPingDepotDefaultUrls();

                        elapsedSeconds = 0f;

                        // WaitForPings returns true only when it has set up a frame wait. If both
                        // ping sets are already done it returns false, and control drops to the
                        // final 0.05 s wait.
                        if (WaitForPings())
                        {
                            return true;
                        }
                    }
                    break;
                case 1:
                    state = -1;

                    // Time.deltaTime is the length of the previous frame, so elapsedSeconds grows
                    // by one frame per step.
                    elapsedSeconds += Time.deltaTime;

                    // The limit in seconds is AppConfig.MaxCacheSize divided by 1000; for example,
                    // a value of 5000 allows 5 seconds of waiting before giving up.
                    if (elapsedSeconds > AppConfig.MaxCacheSize / 1000)
                    {
                        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnReloadDelayed() ping timeout: break");
                        // On timeout the pings are treated as finished anyway, and the lobby load
                        // still goes ahead.
                        FinishPinging();
                    }
                    else if (WaitForPings())
                    {
                        return true;
                    }
                    break;
                case 2:
                    state = -1;
                    // BeginLobbyLoad runs in every path, whether the pings finished, timed out or
                    // never started.
                    lobby.BeginLobbyLoad();
                    return false;
                default:
                    return false;
            }

            // Shared end for every path that broke out of the switch: a 0.05 s wait, after which
            // state 2 loads the lobby.
            currentValue = new WaitForSeconds(0.05f);
            state = 2;
            return true;
        }

        /// <summary>
        /// Checks both ping sets. When both are done it finishes pinging and returns false;
        /// otherwise it yields to the end of the frame with state 1 and returns true.
        /// </summary>
        private bool WaitForPings()
        {
            if (App42Manager.Instance.CustomCodeUrlsHaveBeenPinged() && AssetsManager.Instance2.DepotsUrlsHaveBeenPinged())
            {
                GameUtils.LogDebugIfEnabledFlag(
                    "SceneLobbyManager2.OnReloadDelayed() CustomCodeUrlsHaveBeenPinged && DepotsUrlsHaveBeenPinged: break");

                FinishPinging();
                return false;
            }

            currentValue = new WaitForEndOfFrame();
            state = 1;
            return true;
        }

        /// <summary>
        /// Static, and controlled by the outer class's static isEnergyRefreshing flag. The
        /// premature-kill option is enabled only while the flag is false, the ping manager exists,
        /// and it reports exactly one pingable URL. Every call then sets the flag, so later calls
        /// skip the check.
        /// </summary>
        private static void FinishPinging()
        {
            if (!isEnergyRefreshing && null != AssetsManager.Instance2.GetUrlPingManager() &&
            AssetsManager.Instance2.GetUrlPingManager().GetPingableUrlsCount() == 1)
            {
                App42Manager.Instance.EnableKillInfiniteRequestPrematureBasedOnMedianRequestsLifeTime();
            }

            isEnergyRefreshing = true;
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    /// <summary>
    /// Plays owner.fireworksParticles for 2 s and then stops them. Stop runs only if the routine is
    /// stepped again after the wait, so ending the coroutine early leaves the particles playing.
    /// </summary>
    private sealed class FireworksRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        public SceneLobbyManager2 owner;

        public FireworksRoutine(int state)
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
                    state = -1;
                    owner.fireworksParticles.Play();
                    currentValue = new WaitForSeconds(2f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    owner.fireworksParticles.Stop();
                    return false;
            }

            // Any state other than 0 or 1 ends without touching the particles.
            return false;
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    /// <summary>
    /// Shows a connecting animation with progress and waits until the asset manager is idle. It
    /// then queues the sketches data bundle, plus a thumbnail and an actors bundle for each sketch
    /// id of the current revision, and starts them with the sketch thumbnail callbacks.
    /// </summary>
    private sealed class LobbyUpdateIterator : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        public SceneLobbyManager2 owner;

        public LobbyUpdateIterator(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            SceneLobbyManager2 lobby = owner;

            switch (state)
            {
                case 0:
                    state = -1;
                    // The progress snapshot is reset before the animation appears, so this batch
                    // does not carry over the previous batch's progress.
                    AssetsManager.Instance2.GetLoadingProgressSnapshot().Reset();
                    CommonUserInterface.Instance.ShowConnectingAnimationWithProgress();
                    currentValue = new WaitForEndOfFrame();
                    state = 1;
                    return true;
                case 1:
                case 2:
                    state = -1;
                    break;
                default:
                    return false;
            }

            if (AssetsManager.Instance2.IsBusy())
            {
                GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OpenSketchesCdn(): AssetsManager.Instance.IsBusy()");
                currentValue = new WaitForSeconds(0.05f);
                state = 2;
                return true;
            }

            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleSketchesData);

            // The ids come from rows that match the app's current revision. An empty list leaves
            // only the sketches data bundle in the batch.
            List<int> indeces = JsonRowStore.Instance.CollectSidsByRevision(AppManager.Instance.GetRevision());

            for (int i = 0; i < indeces.Count; i++)
            {
                // Thumbnails use startDownloadAndProceed, while the other bundles use the default
                // action, and their final flag follows IsLowPowerLobbyMode. With ids 4 and 9, the
                // batch holds sketches data, then the thumbnail and actors for 4, then those for
                // 9.
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleSketchThumbnail, indeces[i], -1,
                    DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", lobby.IsLowPowerLobbyMode());

                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleSketchActors, indeces[i]);
            }

            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
            // The range 0 to 1 lets this batch fill the whole progress display.
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0.0f, 1.0f);
            AssetsManager.Instance2.DownloadQueuedAssetBundles(onSketchThumbnailsCdnSuccess, onSketchThumbnailsCdnFailed);

            return false;
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    /// <summary>
    /// Uses the same 0.25 s and end-of-frame delay as DelayedReloadRoutine, and ends with one call
    /// to RefreshAnthologyView on the owner.
    /// </summary>
    private sealed class DelayedLobbyRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        public SceneLobbyManager2 owner;

        public DelayedLobbyRoutine(int state)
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
                    state = -1;
                    currentValue = new WaitForSeconds(0.25f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    currentValue = new WaitForEndOfFrame();
                    state = 2;
                    return true;
                case 2:
                    state = -1;
                    owner.RefreshAnthologyView();
                    return false;
                default:
                    return false;
            }
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    /// <summary>
    /// Tears down lobby content, then loads the SceneTransitionFromLobby scene, with a 0.05 s pause
    /// between the two steps.
    /// </summary>
    private sealed class LeaveLobbyRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        public SceneLobbyManager2 owner;

        public LeaveLobbyRoutine(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            SceneLobbyManager2 lobby = owner;

            switch (state)
            {
                case 0:
                    state = -1;

                    // The static lobbyIsActive flag is cleared first, before any asset is
                    // destroyed.
                    lobbyIsActive = false;

                    lobby.HideRewardsPopover();

                    AssetLookup.UnloadAvatarPackBundle();

                    AssetLookup.UnloadAvatarExtensionBundle();

                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCutsceneView);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchView);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCollectableCard);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveOfferContent);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchThumbnail);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchActors);
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2);

                    // Mirrors the splash routine: the keep-alive pack is destroyed only when the
                    // anthology has splash audio turned off. With audio on, or with no anthology,
                    // the pack stays loaded.
                    if (null != lobby.currentAnthology && !lobby.currentAnthology.header.enableSplashScreenAudio)
                    {
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleKeepAlivePack);
                    }

                    // These profile, preview and live event kinds are destroyed only when
                    // PlatformChecks.IsFeatureOn() is false, the same condition the splash routine
                    // uses for the icons pack.
                    if (!PlatformChecks.IsFeatureOn())
                    {
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData2);
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData3);
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData4);
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5);
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileDataLocalized);
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyPreview2);
                        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveEventContent);
                    }

                    // The scene load waits for this pause, so the destroy calls and the load
                    // happen in different frames.
                    currentValue = new WaitForSeconds(0.05f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;

                    // Cached backend request data is cleared just before the scene changes.
                    BackendOperationsManager.Instance2.CleanCachedRequestsData();

                    SceneManager.LoadScene("SceneTransitionFromLobby");
                    return false;
            }

            // Any other state ends without loading a scene.
            return false;
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    /// <summary>
    /// Shows the connecting animation, waits 0.5 s and starts Facebook initialization. It then
    /// checks every 0.5 s, for at most six checks, before hiding the animation and opening
    /// settings.
    /// </summary>
    private sealed class FacebookInitRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        /// <summary>
        /// Number of initialization checks made so far; the loop stops it at 6.
        /// </summary>
        private int attemptCount;

        public FacebookInitRoutine(int state)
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
                    state = -1;
                    CommonUserInterface.Instance.ShowConnectingAnimation(96);
                    currentValue = new WaitForSeconds(0.5f);
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    FacebookManager.Instance.InitializeFacebookManager();
                    attemptCount = 0;
                    break;
                case 2:
                    state = -1;
                    // Counts the check that just waited.
                    attemptCount++;
                    break;
                default:
                    return false;
            }

            // Once initialized, attemptCount rises to 6 without yielding, so settings open in the
            // same step. If initialization never completes, there are six 0.5 s waits, about 3 s
            // after the init call, and settings still open.
            while (attemptCount < 6)
            {
                if (!FacebookManager.Instance.IsFacebookManagerInitialized())
                {
                    currentValue = new WaitForSeconds(0.5f);
                    state = 2;
                    return true;
                }

                attemptCount++;
            }

            // Settings open whether or not initialization succeeded.
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.ShowSettings(true, false, false);
            return false;
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    /// <summary>
    /// Follows the same steps as the sketches routine, but queues only the ProfileData4 bundle and
    /// hands off to the lobby wheel data callbacks.
    /// </summary>
    private sealed class OpenWheelOfFortuneRoutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object currentValue;

        public OpenWheelOfFortuneRoutine(int state)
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
                    state = -1;
                    AssetsManager.Instance2.GetLoadingProgressSnapshot().Reset();
                    CommonUserInterface.Instance.ShowConnectingAnimationWithProgress();
                    currentValue = new WaitForEndOfFrame();
                    state = 1;
                    return true;
                case 1:
                case 2:
                    state = -1;
                    break;
                default:
                    return false;
            }

            // While the asset manager is busy, checks again every 0.05 s with no limit.
            if (AssetsManager.Instance2.IsBusy())
            {
                GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OpenWheelOfFortuneCdn(): AssetsManager.Instance.IsBusy()");
                currentValue = new WaitForSeconds(0.05f);
                state = 2;
                return true;
            }

            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData4);

            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0.0f, 1.0f);
            AssetsManager.Instance2.DownloadQueuedAssetBundles(onLobbyWheelDataCdnSuccess, onLobbyWheelDataCdnFailed);

            return false;
        }

        object IEnumerator<object>.Current => currentValue;

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current => currentValue;
    }

    private sealed partial class LobbyRoutine2 : IEnumerator<object>, IEnumerator, IDisposable
    {
        private int state;

        private object current;

        public SceneLobbyManager2 owner;

        private int ownThemeId;

        /// <summary>
        /// The state passed in chooses the step the first MoveNext runs.
        /// </summary>
        public LobbyRoutine2(int state)
        {
            this.state = state;
        }

        void IDisposable.Dispose()
        {
        }
    }
}
