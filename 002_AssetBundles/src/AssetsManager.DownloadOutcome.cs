/*
 * Finishes a bundle download one frame late through two coroutines. Each one marks the manager
 * idle, dispatches the name held in a one-shot field or else a default event, and then logs the
 * loaded bundle count. Before that, the failure path pauses if a firewall check or skip request is
 * pending.
 */
using AssetBundles;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AssetsManager : MonoBehaviour
{
    IEnumerator DownloadFailureRoutine()
    {
        yield return new WaitForEndOfFrame();

        if (firewallCheckPending || AsyncLoadEnumerator.IsSkipRequested)
        {
            this.isPaused = true;
            if (AsyncLoadEnumerator.IsSkipRequested)
            {
                FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.bugRep.ToString(), ClientEventCode.handBfix.ToString(), AnalyticsEventId.bugCdnDdlck.ToString(), false, false);
                // Clearing the flag stops the same skip request from being logged again.
                AsyncLoadEnumerator.IsSkipRequested = false;
            }
        }

        this.SetIdle();

        if (this.downloadBaseUrl == null)
        {
            EventDispatcher.Instance.Dispatch(onAssetsManagerDownloadFailed, 0f);
        }
        else
        {
            string text = this.downloadBaseUrl;
            // Nulling the field before dispatch makes the stored name one-shot, so later failures
            // fall back to the default event.
            this.downloadBaseUrl = null;
            EventDispatcher.Instance.Dispatch(text, 0f);
        }
        AssetBundleManager.LogLoadedAssetBundlesCount();
    }
    IEnumerator DownloadSuccessRoutine()
    {
        yield return new WaitForEndOfFrame();
        this.SetIdle();

        if (this.localCachePath == null)
        {
            EventDispatcher.Instance.Dispatch(onAssetsManagerDownloadSuccess, 0f);
        }
        else
        {
            string text = this.localCachePath;
            this.localCachePath = null;
            EventDispatcher.Instance.Dispatch(text, 0f);
        }
        AssetBundleManager.LogLoadedAssetBundlesCount();
    }
}
