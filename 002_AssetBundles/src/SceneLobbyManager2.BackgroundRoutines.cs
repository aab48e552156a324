/*
 * Runs the lobby's background coroutines and backend requests. One loop fetches, one at a time,
 * the low preview2 bundle for the first focused thumbnail that lacks one. A second loop batches
 * live profile theme downloads while the profile window is open. The flags isPanelAnimating and
 * isLiveProfileThemeBackgroundPending hold each loop back until a delay routine clears them. The
 * offerwall close check polls for rewards using energyCountdownSeconds as its result signal. The
 * purchase and exchange routines each wait up to five seconds for App42Manager to go idle before
 * sending their request.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Each pass waits for quiet, redraws the grid thumbnails, finds the first missing focus index
    /// and queues its download, ending only when AssetLookup.ArePreviewsComplete is true; every
    /// exit path hides backgroundJobIndicator.
    /// </summary>
    IEnumerator DownloadMissingLowPreview2AssetsRoutine()
    {
        GameUtils.LogDebugIfEnabled("Mini version preview2 assets loaded:" + AssetsManager.Instance2.anthologyPreview2AssetsMini.Count.ToString());
        // The log labels treat currentTabIndex as the high-version count, so 12 loaded entries
        // with currentTabIndex 3 log low 9 and high 3.
        GameUtils.LogDebugIfEnabled("Low version preview2 assets loaded:" + (AssetsManager.Instance2.anthologyPreview2Assets.Count - currentTabIndex).ToString());
        GameUtils.LogDebugIfEnabled("High version preview2 assets loaded:" + currentTabIndex.ToString());
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.DownloadMissingLowPreview2Assets(): Start!");
        // When IsFdmvaSet is true no preview is ever fetched and the coroutine ends at once.
        if (GameBalance.Instance.IsFdmvaSet())
        {
            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.DownloadMissingLowPreview2Assets(): Exit!");
            if (backgroundJobIndicator.activeSelf)
            {
                backgroundJobIndicator.SetActive(false);
            }
            yield break;
        }
        // Refilled from GetFocusIndices on every pass, so the set of checked indices follows what
        // the grid currently shows.
        List<int> missingEntries = null;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Wait until any background job pending is processed.
            if (AssetsManager.Instance2.IsBusy() || blockingPopupOpen || isPanelAnimating)
            {
                while (AssetsManager.Instance2.IsBusy() || blockingPopupOpen || isPanelAnimating)
                {
                    // The indicator is hidden while a blocking popup is open, but it is left alone
                    // while only a download is pending.
                    if (blockingPopupOpen && backgroundJobIndicator.activeSelf)
                    {
                        backgroundJobIndicator.SetActive(false);
                    }
                    yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                // With nothing blocking, the indicator is hidden and the loop pauses one short
                // step before checking again.
                if (backgroundJobIndicator.activeSelf)
                {
                    backgroundJobIndicator.SetActive(false);
                }
                yield return new WaitForSeconds(0.05f);
            }
            yield return new WaitForEndOfFrame();
            // C# forbids yield inside a try that has a catch, so every wait in this loop sits
            // outside this block.
            try
            {
                // Update thumbnails with downloaded content
                foreach (GameObject item in gridThumbnails)
                {
                    // Redrawing each pass picks up whatever preview2 asset AssetLookup now finds,
                    // so finished downloads appear without a separate refresh.
                    ThumbnailItem thumbnail = item.GetComponent<ThumbnailItem>();
                    // Update the thumbnails 
                    thumbnail.UpdateGraphics(AssetLookup.FindAnthologyPreview2(thumbnail.index));
                }
                missingEntries = GetFocusIndices();
                // j keeps the first focus index with no entry in anthologyPreview2Assets; e.g.
                // focus [4,5,6] with entries for 4 and 6 gives j = 5, while an empty focus list
                // leaves j at -1.
                int j = -1;
                // Check if any visible thumbnail is missing the content of both versions
                for (int i = 0; i < missingEntries.Count; i++)
                {
                    j = missingEntries[i];
                    for (int k = 0; k < AssetsManager.Instance2.anthologyPreview2Assets.Count; k++)
                    {
                        if (AssetsManager.Instance2.anthologyPreview2Assets[k].index == missingEntries[i])
                        {
                            j = -1;
                            break;
                        }
                    }
                    if (j >= 0)
                    {
                        break;
                    }
                }
                // c3 is set when a missing index exists but a popup, a pending theme batch or a
                // busy AssetsManager makes this pass skip both branches and retry later.
                bool c3 = false;
                if (j >= 0)
                {
                    if (blockingPopupOpen || isLiveProfileThemeBackgroundPending || AssetsManager.Instance2.IsBusy())
                    {
                        c3 = true;
                    }
                }
                // Download Preview image 2 Low version if it was missing
                if (j >= 0 && !c3)
                {
                    // Setting isPanelAnimating before queueing keeps only one preview download in
                    // flight, since the wait phase blocks until ClearBusyFlagRoutine resets it.
                    isPanelAnimating = true;
                    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAnthologyPreview2, j, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", true, false);
                    // The outcome is delivered through onMissingPreview2CdnSuccess or
                    // onMissingPreview2CdnFailed.
                    AssetsManager.Instance2.DownloadQueuedAssetBundles(onMissingPreview2CdnSuccess, onMissingPreview2CdnFailed, true);
                }
                else if (!c3)
                {
                    // Check if all assets were loaded.
                    filterState = ItemUseAction.none;
                    // With no focused index missing, the loop ends only if every preview is
                    // complete; otherwise it keeps polling for later focus changes.
                    if (AssetLookup.ArePreviewsComplete())
                    {
                        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.DownloadMissingLowPreview2Assets(): Break, AssetsManagerUtils.AllAssetAnthologyPreview2LowAssetsLoaded() is true!");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the coroutine for good after logging; downloads resume only
                // if it is started again.
                GameUtils.LogException3(ex);
                if (backgroundJobIndicator.activeSelf)
                {
                    backgroundJobIndicator.SetActive(false);
                }
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.DownloadMissingLowPreview2Assets(): Exit!");
        GameUtils.LogDebugIfEnabled("Mini version preview2 assets loaded:" + AssetsManager.Instance2.anthologyPreview2AssetsMini.Count.ToString());
        GameUtils.LogDebugIfEnabled("Low version preview2 assets loaded:" + (AssetsManager.Instance2.anthologyPreview2Assets.Count - currentTabIndex).ToString());
        GameUtils.LogDebugIfEnabled("High version preview2 assets loaded:" + currentTabIndex.ToString());
        if (backgroundJobIndicator.activeSelf)
        {
            backgroundJobIndicator.SetActive(false);
        }
        yield return null;
    }

    #region save after open reward

    // Saves the progress and syncs it with the backend.
    void StartSaveSyncSequence()
    {
        // Does nothing when anthologyPreview2 is null. A failed hint update is logged and the save
        // still proceeds: local SaveAll, then the sync animation, then the chapter snapshot and
        // avatar collection saves are queued, and finally RequestSaveSync runs with one callback
        // for both outcomes.
        if (null != anthologyPreview2)
        {
            try
            {
                UpdateAnthologiesHints();
            }
            catch (Exception ex)
            {
                GameUtils.LogException3(ex);
            }
            Account.Instance2.SaveAll();
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);
            BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
            BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
            BackendOperationsManager.Instance2.RequestSaveSync(onSaveSyncAnyResult, onSaveSyncAnyResult);
            // The four static slot flags are cleared as soon as the sync is requested, not in the
            // callback, so they are reset even when the sync fails.
            SaveSlotsItem.slotDeleted = SaveSlotsItem.slotEdited = SaveSlotsItem.slotChanged = SaveSlotsItem.slotDuplicated = false;
        }
    }

    /// <summary>
    /// Scans from index 1, skipping entry 0, and returns the id of the first active object whose
    /// FilterItem has a defined id; null entries and objects without the component are passed over,
    /// and newFilterSupernatural is returned when none match or the list has fewer than two items.
    /// </summary>
    StoryFilter FindActiveFilterId()
    {
        for (int i = 1; i < filterItemObjects.Count; i++)
        {
            FilterItem curr = null == filterItemObjects[i] ? null : filterItemObjects[i].GetComponent<FilterItem>();
            if (null != curr && StoryFilter.filterNone != curr.id && filterItemObjects[i].activeSelf)
            {
                return curr.id;
            }
        }
        return StoryFilter.newFilterSupernatural;
    }

    #endregion

    #region private classes

    /// <summary>
    /// Plain data holder; Tags starts as an empty list so entries can be added without a null
    /// check, while the other fields keep their defaults.
    /// </summary>
    private class LobbyRequestInfo
    {
        public string Id;
        public string Name;
        public string Description;
        public bool IsSelected;
        public List<string> Tags = new List<string>();
    }
    /// <summary>
    /// Plain data holder whose fields all start at their defaults: null label, zero progress and
    /// false flags.
    /// </summary>
    private class FilterCandidate
    {
        public string Label;
        public float Progress;
        public bool IsVisible;
        public bool IsLocked;
        public bool IsNew;
    }


    #endregion

    #region background jobs

    // Clears the missing preview download flag after a delay.
    private IEnumerator ClearBusyFlagRoutine()
    {
        // Once isPanelAnimating is false, the preview loop's wait phase releases and the next
        // missing preview can be queued.
        yield return new WaitForSeconds(3.0f);
        isPanelAnimating = false;
    }

    // Download assets to have the live profile themes available locally.
    private IEnumerator DownloadLiveProfileThemesRoutine()
    {
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2._DownloadLiveProfileThemesBackground(): Start!");
        while (true)
        {
            yield return new WaitForSeconds(0.05f);
            // Runs only while the profile window is open and no CDN work, preview download, theme
            // batch or AssetsManager job is in progress.
            if (!ProfileItem2.profileWindowActive || isCdnBusy || isPanelAnimating || isLiveProfileThemeBackgroundPending || AssetsManager.Instance2.IsBusy())
            {
                continue;
            }
            // The ids come from GetAvailableProfileIds given GetTimeOfDayRewardAmount; an empty
            // list means nothing to fetch this tick.
            List<int> missingEntries = GetAvailableProfileIds(GetTimeOfDayRewardAmount());
            if (0 == missingEntries.Count)
            {
                continue;
            }
            // Marking the batch pending before queueing makes later ticks skip and makes the
            // preview loop defer through c3 until ClearLiveThemeBusyRoutine runs.
            isLiveProfileThemeBackgroundPending = true;
            liveProfileThemeIds = missingEntries;
            isLiveProfileThemeDownloading = false;
            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2._DownloadLiveProfileThemesBackground(): downloading live profile themes " + JoinIntList(missingEntries) + ", impostors:" + ThemedFrameAnimator.GetControllerCount().ToString());
            // All ids are queued first, then one DownloadQueuedAssetBundles call starts the whole
            // batch with the background callbacks.
            for(int i = 0; i < missingEntries.Count; i++)
            {
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleLiveProfileTheme, missingEntries[i], -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
            }
            AssetsManager.Instance2.DownloadQueuedAssetBundles(onLiveProfileThemeBackgroundCdnSuccess, onLiveProfileThemeBackgroundCdnFailed, true);
        }
    }

    // Clears the live profile theme download flag after a delay.
    private IEnumerator ClearLiveThemeBusyRoutine()
    {
        yield return new WaitForSeconds(3.0f);
        // Clearing the flag reopens the theme loop's gate and lets the preview loop download
        // again.
        isLiveProfileThemeBackgroundPending = false;
    }
      
    #endregion

    #region offerwall

    /// <summary>
    /// Sends at most _attempts reward requests within at most twice as many rounds; e.g. _attempts
    /// 3 gives up to three requests over six rounds spaced four seconds apart. An
    /// energyCountdownSeconds value of 1 at any checkpoint ends the checks and sets _bypassClose.
    /// </summary>
    private IEnumerator OfferwallCloseCheckRoutine(bool _showAnimation, string _reason, int _attempts, bool _recheckPopup)
    {
        if (_showAnimation)
        {
            ignoreConnectionAnimation = true;
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedTextById(1349), 96);
        }
        // Both signals are reset first so a later true or 1 can only come from this run.
        isPrefetching = false;
        energyCountdownSeconds = 0;
        bool _bypassClose = false;

        var _saveAttempts = 0;
        var _checkAttempts = 0;
        var _restartCount = 0;
        while (_attempts > _saveAttempts && _checkAttempts < _attempts * 2)
        {
            _checkAttempts++;
            // The first round runs immediately; each later round waits four seconds first.
            if (_checkAttempts > 1)
            {
                yield return new WaitForSeconds(4.0f);
            }
            if (!offerwallEnabled)
            {
                break;
            }
            if (1 == energyCountdownSeconds)
            {
                _bypassClose = true;
                break;
            }
            float _timeCellapsed = 0f;
            // Waits at most five seconds, twenty 0.25-second steps, for the lobby to go idle; if
            // it is still busy the round is used up but no request is sent.
            while (IsLobbyBusy() && 5f > _timeCellapsed)
            {
                yield return new WaitForSeconds(0.25f);
                _timeCellapsed += 0.25f;
            }
            if (1 == energyCountdownSeconds)
            {
                _bypassClose = true;
                break;
            }
            if (IsLobbyBusy())
            {
                GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OfferwallCloseCheckRoutine(" + _reason + ") round " + _checkAttempts.ToString() + " - backend busy, nothing sent");
                continue;
            }
            // Zeroed before the request so the wait below can detect a fresh result.
            energyCountdownSeconds = 0;
            offerwallRewardsCredited = 0;
            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OfferwallCloseCheckRoutine(" + _reason + ") attempt " + ++_saveAttempts);
            BackendOperationsManager.Instance2.RequestGetOfferwallRewards(onOfferwallOnCloseCheckSuccess, onOfferwallOnCloseCheckFailed);
            float _waited150 = 0f;
            float _postCompleteWait = 0f;
            // Waits for a result up to 150 seconds, but stops once App42Manager has been idle for
            // two straight seconds; any busy reading resets that count, so three busy seconds then
            // idle breaks near five seconds.
            while (0 == energyCountdownSeconds && 150f > _waited150)
            {
                yield return new WaitForSeconds(0.25f);
                _waited150 += 0.25f;

                if (App42Manager.Instance.IsBusy())
                {
                    _postCompleteWait = 0f;
                }
                else
                {
                    _postCompleteWait += 0.25f;
                    if (2f <= _postCompleteWait)
                    {
                        break;
                    }
                }
            }
            if (1 == energyCountdownSeconds)
            {
                _bypassClose = true;
                break;
            }
            // If isPrefetching was set during the run, the counters restart from zero, and
            // _restartCount allows this only once.
            if (isPrefetching && 1 > _restartCount)
            {
                isPrefetching = false;
                _restartCount++;
                _saveAttempts = 0;
                _checkAttempts = 0;
                GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OfferwallCloseCheckRoutine(" + _reason + ") - restarted for a new close");
            }
        }
        // energyTimerCoroutine and isPrefetching are cleared and the connection UI is dismissed
        // before any follow-up popup is considered.
        energyTimerCoroutine = null;
        isPrefetching = false;
        if (_showAnimation)
        {
            ignoreConnectionAnimation = false;
            CommonUserInterface.Instance.HideConnectingAnimation();
        }
        CancelConnecting(true);
        if (_bypassClose || offerwallAnnouncePending)
        {
            // Waits up to RefreshSeconds for blocking popups to close; rewards are shown only when
            // an announcement is pending, nothing blocks and the offerwall is still enabled, so
            // _bypassClose alone shows nothing.
            float _waited15 = 0f;
            while (IsAnyBlockingPopupActive() && RefreshSeconds > _waited15)
            {
                yield return new WaitForSeconds(0.25f);
                _waited15 += 0.25f;
            }
            if (offerwallAnnouncePending && !IsAnyBlockingPopupActive() && offerwallEnabled)
            {
                ShowOfferwallRewards(null);
            }
        }
        else if (0 < _saveAttempts || _recheckPopup)
        {
            // A filter refresh starts only when _recheckPopup is set and the offerwall is enabled;
            // sent attempts alone trigger nothing further.
            if (offerwallEnabled && _recheckPopup)
            {
                StartCoroutine(RunFilterRefreshRoutine());
            }
        }
        yield break;
    }

    #endregion

    #region buy offerwall points
    // Offerwall buy points: waits for the backend, then prepares the offerwall
    IEnumerator CurrencyCoroutine(int _currencyIndex)
    {
        // Polls up to five seconds; if the backend is still busy, pendingOfferwallRow is cleared
        // to -1 and the row is reported unavailable instead of sending RequestPrepareOfferwall.
        float _waited = 0f;
        while (App42Manager.Instance.IsBusy() && 5f > _waited)
        {
            yield return new WaitForSeconds(0.25f);
            _waited += 0.25f;
        }
        if (App42Manager.Instance.IsBusy())
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            pendingOfferwallRow = -1;
            OnOfferwallRowClickNotAvailable();
            yield break;
        }
        BackendOperationsManager.Instance2.RequestPrepareOfferwall(_currencyIndex, onPrepareOfferwallSuccess, onPrepareOfferwallFailed);
    }

    // Offerwall buy points: wait index loaded successfully
    IEnumerator ShowOfferwallRoutine(int _currencyIndex)
    {
        // Waits up to RetrySeconds for the content to be ready but tries Show either way; a false
        // result from Show cancels the connection and reports the row unavailable.
        float _waited = 0f;
        while (!OfferwallManagerTJ.Instance.IsContentReady(_currencyIndex) && RetrySeconds > _waited)
        {
            yield return new WaitForSeconds(0.25f);
            _waited += 0.25f;
        }
        // When StartConnectingRoutine returns false, the animation is hidden here instead.
        if (!StartConnectingRoutine())
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
        }
        if (!OfferwallManagerTJ.Instance.Show(_currencyIndex))
        {
            CancelConnecting(true);
            OnOfferwallRowClickNotAvailable();
        }
    }
    #endregion

    #region exchange offerwall points    
    // Offerwall exchange points: waits for the backend, then converts the points
    IEnumerator ConvertOfferwallPointsRoutine(int _targetIndex)
    {
        // Same five-second wait; on timeout it clears pendingOperationIndex and IsRequestPending
        // before reporting the row unavailable.
        float _waited = 0f;
        while (App42Manager.Instance.IsBusy() && 5f > _waited)
        {
            yield return new WaitForSeconds(0.25f);
            _waited += 0.25f;
        }
        if (App42Manager.Instance.IsBusy())
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            pendingOperationIndex = -1;
            IsRequestPending = false;
            OnOfferwallRowClickNotAvailable();
            yield break;
        }
        BackendOperationsManager.Instance2.RequestConvertOfferwallPoints(_targetIndex, onConvertOfferwallPointsSuccess, onConvertOfferwallPointsFailed);
    }
    #endregion

    #region exchange offerwall points pass   
    // Offerwall exchange points pass: waits for the backend, then converts the points
    IEnumerator ConvertOfferwallPassRoutine(int _tier)
    {
        // Same five-second wait; on timeout selectedIndex is reset to -1 and
        // backendErrorPopupPending is cleared so the callbacks find no pending row.
        float _waited = 0f;
        while (App42Manager.Instance.IsBusy() && 5f > _waited)
        {
            yield return new WaitForSeconds(0.25f);
            _waited += 0.25f;
        }
        if (App42Manager.Instance.IsBusy())
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            selectedIndex = -1;
            backendErrorPopupPending = false;
            OnOfferwallRowClickNotAvailable();
            yield break;
        }
        BackendOperationsManager.Instance2.RequestConvertOfferwallPointsPass(_tier, onConvertOfferwallPointsPassSuccess, onConvertOfferwallPointsPassFailed);
    }
    #endregion

    #region exchange gems 
    // Exchange gems: waits for the backend, then exchanges the gems
    IEnumerator ExchangeGemsRoutine(int _x)
    {
        // Same five-second wait; _x is passed unchanged to RequestExchangeGems, and on timeout
        // activeRequestRow and backendErrorShown are reset.
        float _waited = 0f;
        while (App42Manager.Instance.IsBusy() && 5f > _waited)
        {
            yield return new WaitForSeconds(0.25f);
            _waited += 0.25f;
        }
        if (App42Manager.Instance.IsBusy())
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            activeRequestRow = -1;
            backendErrorShown = false;
            OnOfferwallRowClickNotAvailable();
            yield break;
        }
        BackendOperationsManager.Instance2.RequestExchangeGems(_x, onExchangeGemsSuccess, onExchangeGemsFailed);
    }
    #endregion
}
