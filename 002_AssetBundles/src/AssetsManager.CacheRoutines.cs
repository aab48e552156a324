/*
 * Tears down and reloads cached content bundles, initializes bundle-group manifests, and handles
 * what follows a download run. CleanCacheRoutine unloads bundles, can wipe the disk cache and
 * force a restart, then points the bundle manager at depotUrl and loads the common manifest.
 * FolderInitEnumerator initializes one bundle group and reports the outcome through named
 * dispatcher events. DownloadRunRoutine waits for downloads to drain, purges failed entries, then
 * resumes MainLoop or restarts SetupRoutine. The routines share isClean, bundleState, depotUrl and
 * pingManager, and each calls ResumeLoading first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public partial class AssetsManager : MonoBehaviour {

    public IEnumerator CleanCacheRoutine() {

        // The teardown runs only while isClean is false; when it is true the routine goes straight
        // to logging and manifest setup.
        if (!this.isClean) {

            AssetBundles.AsyncLoadEnumerator.ResumeLoading();
            this.bundleManagerReset = true;

            // Destroys assets for every kind value from 0 through 52, passing -1 for each.
            for (int kind = 0; kind < 53; kind++) {
                this.DestroyAssetBundleAssets((AssetBundleKind)kind, -1);
            }

            this.UnloadPersistentAssetBundles();
            AssetBundles.AssetBundleManager.UnloadAllAssetBundles();

            // When cacheDirty is set, loaded objects are unloaded too, the disk cache is cleared
            // between one-second pauses while the notice popup shows, and the user is moved to a
            // restart popup.
            if (this.cacheDirty) {

                AssetBundle.UnloadAllAssetBundles(true);
                CommonUserInterface.Instance.ShowGenericPopupNoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("cleancachebody"), UiScreenId.popupTools, 0f, 28);

                yield return new WaitForSeconds(1f);

                Caching.ClearCache();

                yield return new WaitForSeconds(1f);

                CommonUserInterface.Instance.HideGenericPopupNoButtons();
                this.cacheDirty = false;
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("restartrequiredtitle"), LocalizationManager2.Instance.GetLocalizedText("restartrequiredbody"), LocalizationManager2.Instance.GetLocalizedText("continue"), new UnityAction(this.QuitApplication), new UnityAction(this.QuitApplication), UiScreenId.popupEnergyHint, 0f, 28);
                CommonUserInterface.Instance.HideConnectingAnimation();

                // Both restart buttons quit the application, and this very long wait keeps the
                // routine from continuing into manifest loading.
                yield return new WaitForSeconds(31536000f);
            }
        }

        AssetBundles.AssetBundleManager.LogLoadedAssetBundlesCount();

        // hasPendingUpdate stays true during URL and manifest setup and is cleared on every exit
        // path below.
        this.hasPendingUpdate = true;

        // The body ends the coroutine on its first pass, so an empty depotUrl leaves isClean and
        // hasPendingUpdate false and skips manifest loading.
        while (this.depotUrl.Length == 0) {
            this.isClean = false;
            this.hasPendingUpdate = false;
            yield break;
        }

        AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(this.depotUrl, GameUtils.JsonToStringList(this.remoteManifest));
        // A cancelled earlier load is logged as a timeout and as a retry with the current retry
        // count, and the flag is reset before initializing again; the hint popup appears only if
        // no other generic popup is up.
        if (AssetBundles.AsyncLoadEnumerator.IsCancelled) {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRepCdn.ToString(), ClientEventCode.cdnCmnTimeout.ToString(), "", false, false);
            AssetBundles.AsyncLoadEnumerator.IsCancelled = false;
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRepCdn.ToString(), ClientEventCode.cdnCmnTimeoutRetry.ToString(), AssetBundles.AsyncLoadEnumerator.RetryCount.ToString(), false, false);
            if (!CommonUserInterface.Instance.AnyGenericPopupIsActive()) {
                CommonUserInterface.Instance.ShowGenericPopupNoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("commonbundlehint"), UiScreenId.popupTools, 0f, 28);
            }
        }

        IEnumerator initialize = AssetBundles.AssetBundleManager.Initialize(AnthologyKind.Common.ToString(), 0);
        if (initialize != null) {
            yield return this.StartCoroutine(initialize);
        }

        AssetBundles.ManifestLoadOperation operation = AssetBundles.AssetBundleManager.GetAssetBundleLoadManifestOperation();

        // A missing operation, or one whose IsReady returns true, leaves isClean false and, in
        // zones that may be firewalled for the selected language, advances pingManager past
        // depotUrl; otherwise isClean becomes true.
        if (operation == null || operation.IsReady()) {
            this.isClean = false;
            if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage())) {

                this.pingManager.Next(this.depotUrl);

                this.UpdateUrlPingManagerState();
            }
        } else {

            this.isClean = true;
        }

        AssetBundles.AssetBundleManager.ResetAssetBundleLoadManifestOperation();

        this.hasPendingUpdate = false;

        CommonUserInterface.Instance.HideGenericPopupNoButtons();
    }

    public IEnumerator FolderInitEnumerator(string _onFailedEvent, string _onSuccessEvent) {

        AssetBundles.AsyncLoadEnumerator.ResumeLoading();

        this.bundleState = LoadState.Progress;

        // An already initialized group succeeds after one frame, skipping manifest loading and the
        // failed-cache cleanup.
        if (AssetBundles.AssetBundleManager.ManifestInitialized((int)this.bundleGroup)) {

            yield return new WaitForEndOfFrame();

            this.bundleState = LoadState.Success;
            this.SetIdle();
            EventDispatcher.Instance.Dispatch(_onSuccessEvent, 0f);
        } else {

            IEnumerator initialize = AssetBundles.AssetBundleManager.Initialize(this.bundleGroup.ToString(), (int)this.bundleGroup);
            if (initialize != null) {
                yield return this.StartCoroutine(initialize);
            }

            AssetBundles.ManifestLoadOperation operation = AssetBundles.AssetBundleManager.GetAssetBundleLoadManifestOperation();
            // manifestReady is true only when an operation exists and IsReady returns false, the
            // same test CleanCacheRoutine uses for isClean.
            bool manifestReady = !(operation == null || operation.IsReady());

            AssetBundles.AssetBundleManager.ResetAssetBundleLoadManifestOperation();

            yield return new WaitForEndOfFrame();

            this.LogLoadingState("folder init done, cleaning failed cache entries: " + AssetBundles.AssetBundleManager.DescribeDownloadingErrors());
            AssetBundles.AssetBundleManager.CleanFailedAssetBundleCache();

            // Both branches set bundleState and call SetIdle before dispatching, so event
            // listeners see the final state.
            if (!manifestReady) {
                if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage())) {
                    this.pingManager.Next(this.depotUrl);
                    this.UpdateUrlPingManagerState();
                }
                this.bundleState = LoadState.Failed;
                this.SetIdle();
                EventDispatcher.Instance.Dispatch(_onFailedEvent, 0f);
            } else {
                this.bundleState = LoadState.Success;
                this.SetIdle();
                EventDispatcher.Instance.Dispatch(_onSuccessEvent, 0f);
            }
        }

        AssetBundles.AssetBundleManager.LogLoadedAssetBundlesCount();
    }

    private IEnumerator DownloadRunRoutine() {

        AssetBundles.AsyncLoadEnumerator.ResumeLoading();

        yield return this.StartCoroutine(this.ProcessPendingDownloadsRoutine());

        // Waits frame by frame until loadedCount is zero and the manager is not busy, so the
        // cleanup below never overlaps active downloads.
        while (this.loadedCount > 0 || AssetBundles.AssetBundleManager.IsBusy()) {

            yield return null;
        }

        if (this.bundleState == LoadState.Failed)
            this.UnloadStoryAssetBundles();
        
        this.LogLoadingState("download run " + this.bundleState.ToString() + ", cleaning failed cache entries: " + AssetBundles.AssetBundleManager.DescribeDownloadingErrors());
        AssetBundles.AssetBundleManager.CleanFailedAssetBundleCache();
        
        this.loadedCount = 0;

        this.CleanupDownloadQueue();

        if (this.bundleState == LoadState.Success) {

            this.StartCoroutine(this.MainLoop());
        } else {

            if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage())) {

                this.pingManager.Next(this.depotUrl);
                this.UpdateUrlPingManagerState();
            }

            // Serial loading is forced only when isClean is set and no firewall check is pending;
            // the analytics event fires only when the flag first turns on.
            if (this.isClean && !this.firewallCheckPending) {
                if (!this.forceNoParallelLoad)
                    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRepCdn.ToString(), ClientEventCode.cdnForceOne.ToString(), "", false, false);
                this.forceNoParallelLoad = true; 
            }

            // Pending requests are dropped before SetupRoutine restarts loading, so the retry
            // begins with no queued requests.
            AssetBundles.AssetBundleManager.CleanPendingRequests();

            this.StartCoroutine(this.SetupRoutine());
        }
    }
}
