/*
 * Lobby helpers for the scene manager: CDN download retries and their failure popup, backend error
 * popups, offerwall row clicks, footer reward badges, currency counters, scrolling to extra
 * content, batched premium history requests, chapter totals, the saved story filter, and the
 * teardown and queueing of asset bundles before a story loads. The methods share instance state
 * with the rest of the class. This state includes the retry counters, blockingPopupOpen,
 * pendingOfferwallRow, the offerwall prepare results and the running scroll coroutine.
 * StartLobbyAssetDownloads keeps a strict order: it destroys old bundles, queues new ones, and
 * only then starts the download with its success and failure callbacks.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	    /// <summary>
	    /// Counts one failed or finished step against AppConfig.Padding. Below the limit it
	    /// restarts RunOfferwallRoutine; at the limit it logs a download failure and offers a
	    /// popup. For example, with a limit of 3, the first two calls restart the routine and the
	    /// third shows the popup. A limit of 1 or less shows the popup on every call.
	    /// </summary>
	    private void HandleDownloadStepComplete()
    {
        cdnRetryCount3 ++;
        if(cdnRetryCount3 >= AppConfig.Padding)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(
                    false, 
                    TelemetryEventCode.cdnActiv.ToString(), 
                    ClientEventCode.dldFail.ToString(), 
                    AnalyticsEventId.cdnLbyLoad.ToString(), 
                    false, 
                    false);
            // Reset before the popup, so the next attempt after RefreshAnthologyView starts
            // counting from zero again.
            cdnRetryCount3 = 0;
            // Both buttons run RefreshAnthologyView, so either choice leads to the same refresh.
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
                    LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                    LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
                    LocalizationManager2.Instance.GetLocalizedText("retry"), 
                    RefreshAnthologyView,
                    RefreshAnthologyView, 
                    UiScreenId.popupCdnDownloadFailed, 
                    0.0f);
        }
        else
        {
            StartCoroutine(RunOfferwallRoutine());
        }       
    }

    private bool IsExploreUnlocked()
    {
        return ExploreTabAvailable();
    }

	    /// <summary>
	    /// Creates one thumbnail for each id, in the order CollectFilteredAnthologies returns them.
	    /// An empty list creates nothing, and nothing already under the parent is removed here.
	    /// </summary>
	    private void RefreshFilteredCards(StoryFilter filter, GameObject parent)
    {
        List<int> anthologyIds = CollectFilteredAnthologies(filter);
        for(int i = 0; i < anthologyIds.Count; i ++)
        {
            InstantiateThumbnailItem(anthologyIds[i], parent, filter);
        }
    }
	
	    /// <summary>
	    /// Decides whether the footer shows the gem pill, the wait badge or neither. The gem pill
	    /// takes precedence, so at most one of the two ends up active.
	    /// </summary>
	    private void UpdateFooterRewardBadges()
    {
        try
        {
            bool a = false;
            if (null != notificationFreeDiamonds && notificationFreeDiamonds.activeSelf) a = true;
            int iap = 0;
            if (Account.Instance2 != null) iap = Account.Instance2.SketchCount;

            bool ogReady = PlatformChecks.IsNeverAllowed();

            bool gemReady = false;
            bool showWait = false;

            // The gem pill needs the free diamonds notification to be visible and SketchCount to
            // be exactly zero. A positive SketchCount asks for the wait badge instead.
            if (ogReady && a && iap == 0) gemReady = true;
            if (ogReady && iap > 0) showWait = true;

            // Cooldown slot 4 can override either flag. A positive remaining time requests the
            // wait badge, and zero with ready content requests the gem. A negative value changes
            // neither flag.
            if (PlatformChecks.IsEnabledNow() && Account.Instance2 != null && OfferwallManagerTJ.Exists())
            {
                int supRem = Account.Instance2.GetRemainingCooldown(4);
                if (supRem > 0) showWait = true;
                else if (supRem == 0 && OfferwallManagerTJ.Instance.IsContentReady(4)) gemReady = true;
            }

            bool gemNext = gemReady;
            // Example: ogReady is true, SketchCount is 2, the cooldown is 0 and content is ready.
            // Both flags become true, so waitNext is false and only the gem pill shows.
            bool waitNext = !gemReady && showWait;

            // SetActive is called only on a real change, so an unchanged badge is not toggled on
            // every refresh.
            if (null != footerRewardsGemPill && footerRewardsGemPill.activeSelf != gemNext)
            {
                footerRewardsGemPill.SetActive(gemNext);
            }
            if (null != footerRewardsWaitBadge && footerRewardsWaitBadge.activeSelf != waitNext)
            {
                footerRewardsWaitBadge.SetActive(waitNext);
            }
        }
        catch (System.Exception oEx)
        {
            // On any exception the badges keep their previous state; the exception is only logged.
            GameUtils.LogException3(oEx);
        }
    }
	
	    /// <summary>
	    /// The lobby counts as busy while any of these is set. pendingOfferwallRow uses -1 for
	    /// "none" and is set to the row by OnOfferwallRowClick.
	    /// </summary>
	    public bool OfferwallRequestInFlight()
    {
        return IsRequestPending || backendErrorPopupPending || pendingOfferwallRow >= 0 || (object)energyTimerCoroutine != null;
    }
	
	    /// <summary>
	    /// Clears the account selection and opens the configured link before quitting, so both run
	    /// while the application is still alive.
	    /// </summary>
	    private void QuitApplication()
    {
        Account.Instance2.ResetSelection();
        GameUtils.OpenConfiguredLink();
        Application.Quit();
    }
	
	    /// <summary>
	    /// Stops the AnimationTranslation on the three shop buttons. A missing button, or a button
	    /// without that component, is skipped rather than failing.
	    /// </summary>
	    private void DisableButtonTranslations()
    {
        GameObject[] buttons = new GameObject[]{cardsVolSaleButton, passesButton, skinShopButton};
        for(int i = 0; i < buttons.Length; i ++)
        {
            if(null == buttons[i]) continue;
            AnimationTranslation translation = buttons[i].GetComponent<AnimationTranslation>();
            if(null != translation)
                translation.enabled = false;
        }
    }
	
    /// <summary>
    /// Plays the card options popup's flip and scale animation, then returns to
    /// ShowCardOptionsOrDownload to pick the next view.
    /// </summary>
    public void OnPopupCardOptionsBackClickLobby()
    {
        LobbyUserInterface.Instance.GetPopupCardOptions().
            FlipVerticalAnimatedPopupManagerAnimationsScale();
        ShowCardOptionsOrDownload();
    }

    private void ShowEmailCollectPopup2()
    {
        CommonUserInterface.Instance.ShowGenericPopup(
                LocalizationManager2.Instance.GetLocalizedText("emailcollecheader"),
                LocalizationManager2.Instance.GetLocalizedText("emailcollectthanks0"),
                LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupTools);
    }

    /// <summary>
    /// Sets the flag that IsPopupBlocking reports and that ShowDownloadErrorPopup and
    /// ClearCopyMarkerAndEnable also write.
    /// </summary>
    public void SetBlockingPopupOpen(bool open)
    {
        blockingPopupOpen = open;
    }
	
	    public void OnAdsConsentStripClick()
    {
        // Ignored while the offerwall is disabled.
        if(!offerwallEnabled)
        {
            return;
        }
        ShowAdsConsentPopup(false);
    }

    private void NoOpLobbyHook()
    {
    }

    /// <summary>
    /// The retry button calls OnCardsVolSaleClick. The blocking flag is cleared after the popup is
    /// shown.
    /// </summary>
    private void ShowDownloadErrorPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(
                LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                LocalizationManager2.Instance.GetLocalizedText("app42error"),
                LocalizationManager2.Instance.GetLocalizedText("retry"), 
                OnCardsVolSaleClick,
                UiScreenId.popupBackendError);
        blockingPopupOpen = false;
    }

    private void ClearCopyMarkerAndEnable()
    {
        // Marks a popup as blocking before the copy marker is cleared.
        blockingPopupOpen = true;
        SaveSlotsItem.ClearCopyMarker();
    }
	
	    /// <summary>
	    /// Clears the active request row and the error-shown flag first, so a later request starts
	    /// from a clean state.
	    /// </summary>
	    private void HandleBackendOperationError()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        activeRequestRow = -1;
        backendErrorShown = false;
        // A redSemaphore result is treated as the row being unavailable and gets that handling
        // instead of the generic error popup.
        if(OperationResultCode.redSemaphore ==
                BackendOperationsManager.Instance2.GetLastOperationCode())
        {
            OnOfferwallRowClickNotAvailable();
            return;
        }
        // The device id is appended in parentheses after the localized error text.
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("errortitle"),
            LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" +
            Account.Instance2.DeviceId + ")",
            LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError);
    }
	
	    /// <summary>
	    /// A negative argument, which is the default, means "read it from the account". Tea is read
	    /// from CurrentScore and diamonds from BestScore. Zero is a valid explicit amount. For
	    /// example, SetCurrencyCounters(50) shows 50 tea and takes diamonds from BestScore.
	    /// </summary>
	    private void SetCurrencyCounters(int teaAmount = -1, int diamondsAmount = -1)
    {
        if(teaAmount >= 0)
        {
            teaText.GetComponent<AnimationTextIncrement>().Set(teaAmount,-1,0);
        }
        else
        {
            teaText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.CurrentScore.Value(),-1,0);
        }

        if(diamondsAmount >= 0)
        {
            diamondsText.GetComponent<AnimationTextIncrement>().Set(diamondsAmount,-1,0);
        }
        else
        {
            diamondsText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.BestScore.Value(),-1,0);
        }
    }
	
	    private void DisableWheelCameras()
    {
        // Disables every camera in the wheel's lobbyCameras list; the list itself is left
        // unchanged.
        for(int i = 0; i < wheelItem.GetComponent<WheelItem>().lobbyCameras.Count; i ++)
        {
            wheelItem.GetComponent<WheelItem>().lobbyCameras[i].enabled = false;
        }
    }

    /// <summary>
    /// Dispatches the "lobby" entry's event, with 0.5f as the second argument, only when the entry
    /// exists, is Pending, and its pass still has time left. The pending entries are cleared in
    /// every case, so the promotion is used up even when nothing is dispatched.
    /// </summary>
    private void ConsumeLobbyPromotion()
    {
        if(null != EntryRegistry2.PeekCurrentNamed("lobby") && 
                EntryStatus.Pending == EntryRegistry2.PeekCurrentNamed("lobby").Status)
        {
            PassProductInfo passInfo = EntryRegistry.FindEntryById(
                    EntryRegistry2.PeekCurrentNamed("lobby").PassId);
            if(null != passInfo && passInfo.HasAnyTimeLeft())
            {
                EventDispatcher.Instance.Dispatch(
                        EntryRegistry2.PeekCurrentNamed("lobby").EventName, 0.5f);
            }
        }
        EntryRegistry2.ClearPending();
    }
	
	    private void OnLobbyEnterHook()
    {
        return;
    }
	
	    public bool IsPopupBlocking()
    {
        return blockingPopupOpen;
    }
	
	    /// <summary>
	    /// Resets every load counter, including cdnRetryCount3, which HandleDownloadStepComplete
	    /// compares against AppConfig.Padding.
	    /// </summary>
	    private void ResetLoadCounters()
    {
        cdnRetryCount3 = 0;
        cdnRetryCount2 = 0;
        cdnRetryCount = 0;
        claimAttemptCount = 0;
        filterIndex = 0;
        cardIndex = 0;
        cardDownloadAttempts = 0;
    }
	
	    private static string BuildNotFoundMessage(int id)
    {
        // Joins " not found.", the rarity label, a hyphen character and the id's text after its
        // first space.
        return " not found." + BuildRarityLabel(id) + "‐" + GetTextAfterFirstSpace(id);
    }
	
	    /// <summary>
	    /// Runs three checks in turn. A disabled offerwall does nothing. A missing manager or
	    /// unready content goes to the not-available handler. Otherwise the click records the row,
	    /// which makes OfferwallRequestInFlight true. It also resets both prepare results to -1,
	    /// shows the connecting animation and starts the currency fall routine.
	    /// </summary>
	    public void OnOfferwallRowClick(int row)
    {
        if(!offerwallEnabled)
        {
            return;
        }
        if(!OfferwallManagerTJ.Exists() || !OfferwallManagerTJ.Instance.IsContentReady(row))
        {
            OnOfferwallRowClickNotAvailable();
            return;
        }
        pendingOfferwallRow = row;
        offerwallPrepareResult = -1;
        offerwallPrepareCurrencyIndex = -1;
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        StartCoroutine(PlayCurrencyFallRoutine(row));
    }

    private void EnableCanvases()
    {
        // Enable all one by one...
        for(int n = 0; n < canvases.Count; n ++)
        {
            // Enables each canvas in list order.
            canvases[n].enabled = true;
        }
    }

    private void OnWheelSpinRequested()
    {
        // The wheel opens when the spin timer has elapsed, when no fire time is set (zero or
        // less), or when the player holds any keys. Otherwise an energy hint popup explains the
        // wait.
        if(spinsTimer.IsElapsed() || spinsFireTime <= 0 ||
            Account.Instance2.Keys.Value() > 0)
        {
            OnWheelOfFortuneClick();
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopup(
                    LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                    LocalizationManager2.Instance.GetLocalizedText("newrewardsitem16hint"),
                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
        }
    }

    private void ShowDailyReturnMemo()
    {
        // Builds the memo in three BuildPopupMessage steps. Each step adds icon markup with
        // TextMesh Pro space tags that adjust the glyph spacing, paired with a localization key.
        // The memo's button then opens the daily return rewards popup.
        string composedKey = ComposeKey();
        string message = "";
        message = BuildPopupMessage(message, 
                IconTagPrefixes[0] +
                AppConfig.Asset5EmojiGroupC[0] + 
                IconTagSuffixes[0] + ShortSpaceTag,
                "drcwmemoskintoken");
        message = BuildPopupMessage(message, 
                "<space=-0.31em>" + AppConfig.Asset5EmojiGroupD[0] +
                "<space=-0.28em><space=-0.11em>", "drcwmemoblueprint");
        message = BuildPopupMessage(message, composedKey + "<space=-0.06em>", "drcwmemotreasures");
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(
                LocalizationManager2.Instance.GetLocalizedText(""), message,
                LocalizationManager2.Instance.GetLocalizedText(""), ShowDailyReturnRewardsPopup, UiScreenId.popupDailyReturnRewardsMemo);
    }

    /// <summary>
    /// Scrolls so that the extra fixed content sits at a set line inside the viewport. The line
    /// lies FadeInDuration times the viewport height below the viewport's top edge.
    /// </summary>
    private void AdjustScrollToExtraContent()
    {
        try
        {
            // Returns early if any referenced object is missing or the lobby is not ready.
            if (null == scrollView2Controller || null == scrollView2Controller.scrollView0 ||
                null == scrollView2Controller.scrollView0Content ||
                null == scrollView2Controller.extraFixedContent) return;
            if (!isReady) return;

            ScrollRect scrollView = scrollView2Controller.scrollView0;
            RectTransform content = scrollView2Controller.scrollView0Content;
            // Falls back to the scroll view's own RectTransform when no viewport is assigned.
            RectTransform viewport = null != scrollView.viewport ? scrollView.viewport : scrollView.GetComponent<RectTransform>();
            RectTransform probe = scrollView2Controller.extraFixedContent;

            // Converts the probe's centre into the viewport's local space, so both y values can be
            // compared directly.
            Vector3 probeInViewportSpace = viewport.InverseTransformPoint(probe.TransformPoint(probe.rect.center));
            // Example: yMax is 500, the height is 1000 and FadeInDuration is 0.3, so the target
            // line is at 200. A probe at -100 gives moveContentBy = 300.
            float viewportProbeY = viewport.rect.yMax - FadeInDuration * viewport.rect.height;
            float moveContentBy = viewportProbeY - probeInViewportSpace.y;
            // Only scrolls when the probe is more than 1 unit below the line. A probe that is
            // already high enough, or above the line, is left alone.
            if (moveContentBy <= 1.0f) return;

            // Example: content 1500 tall in a 1000-unit viewport gives a maximum of 500. From 400,
            // a move of 300 would reach 700, which is clamped to 500.
            float maxScrollY = Mathf.Max(0.0f, content.rect.height - viewport.rect.height);
            float targetY = Mathf.Clamp(content.anchoredPosition.y + moveContentBy, 0.0f, maxScrollY);
            if (Mathf.Abs(targetY - content.anchoredPosition.y) <= 1.0f) return;

            // Stops any scroll that is still running, so only one coroutine moves the content at a
            // time.
            if (null != scrollCoroutine) StopCoroutine(scrollCoroutine);
            scrollCoroutine = StartCoroutine(ScrollToTargetRoutine(content, scrollView, targetY));
        }
        catch(System.Exception oEx)
        {
            GameUtils.LogException3(oEx);
        }
    }
	
	    private void RequestPremiumChoicesHistory()
    {
        try
        {
            // Does nothing unless a history request is pending and ids remain in the overflow
            // list.
            if(!premiumHistoryPending || overflowIds.Count == 0)
            {
                return;
            }

            List<int> batch = new List<int>();
            // Takes up to 8 ids from the front of the list and removes them. For example, 19 ids
            // send 8 now and leave 11 for later.
            while(overflowIds.Count > 0 && batch.Count < 8)
            {
                batch.Add(overflowIds[0]);
                overflowIds.RemoveAt(0);
            }

            // The success and failure callbacks are passed by method name as strings.
            BackendOperationsManager.Instance2.RequestGetPremiumChoicesHistory(
                    batch,
                    "OnLoungePremiumChoicesHistorySuccess",
                    "OnLoungePremiumChoicesHistoryException");
        }
        catch(System.Exception oEx)
        {
            GameUtils.LogException3(oEx);
            // A failure also reports the lounge load as failed, in addition to logging.
            OnLoungeLoadFailed();
        }
    }
	
	    /// <summary>
	    /// Sums the chapters for the anthology with the given index. Each story slot up to
	    /// maxStories adds the downloaded story's totalChaptersCount when its header is found, or
	    /// plannedChaptersPerSeason otherwise. For example, maxStories 3, one known story of 10
	    /// chapters and a plan of 12 give 10 + 12 + 12 = 34. If no anthology matches, the sum is 0.
	    /// If several assets share the index, all of them are summed.
	    /// </summary>
	    public int GetAnthologyTotalChaptersCount(int anthologyIndex)
    {
        try
        {
            int total = 0;
            for(int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i ++)
            {
                if(AssetsManager.Instance2.anthologyAssets[i].header.index == anthologyIndex)
                {
                    for(int i2 = 0;
                            i2 < AssetsManager.Instance2.anthologyAssets[i].header.maxStories; i2 ++)
                    {
                        // If the story asset has not yet been downloaded, use 
                        // plannedChaptersPerSeason for now, otherwise use the story asset data
                        if(i2 < AssetsManager.Instance2.anthologyAssets[i].header.availableStories.Count)
                        {
                            AssetStoryHeader storyHeader =
                                    AssetLookup.FindStoryHeaderByIndex(
                                        AssetsManager.Instance2.anthologyAssets[i].header.availableStories[i2]);
                            if(null != storyHeader)
                            {
                                total += storyHeader.totalChaptersCount;
                            }
                            else
                            {
                                total +=
                                    AssetsManager.Instance2.anthologyAssets[i].header.plannedChaptersPerSeason;
                            }
                        }
                        else
                        {
                            total +=
                                AssetsManager.Instance2.anthologyAssets[i].header.plannedChaptersPerSeason;
                        }
                    }   
                }
            }       
            return total;
        }           
        catch(System.Exception oEx)
        {           
            GameUtils.LogException3(oEx);
            // Any exception yields 0 instead of a partial total.
            return 0;
        }           
    }

    private bool IsLobbyDataReady2()
    {
        // Checks the manager, the lobby data asset and its readiness in that order, so no null is
        // dereferenced.
        return null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset
            && AssetsManager.Instance2.lobbyDataAsset.IsDataReady();
    }
	
	    private void SaveShownDayAndClose()
    {
        // The shown day is stored as a packed date key and saved at once. Without a snapshot the
        // popup is only closed.
        CalendarSnapshot snapshot = dailyReturnRewardsManager.GetData();
        if(null != snapshot)
        {
            PlayerPrefs.SetInt(ShownDayPrefKey, snapshot.PackDateKey());
            PlayerPrefs.Save();
        }
        HideLookPopup();
    }
	
	    private void ShowBackendRetryPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The retry button calls RequestIncentAdReward again.
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(
            LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" +
                Account.Instance2.DeviceId + ")",
                LocalizationManager2.Instance.GetLocalizedText("retry"), 
                RequestIncentAdReward, UiScreenId.popupBackendError);
    }
	
	    private string GetLastFilterOption()
    {
        // Defaults to the New filter when nothing is saved. The rules below run in order, and the
        // first match wins.
        string lastFilter = PlayerPrefs.GetString("lastFilter", StoryFilter.filterNew.ToString());
        // A player who has never tapped a filter gets Starter while it is available, whatever is
        // saved.
        if(!PlayerPrefs.HasKey("lastFilterTapped") && GetCachedAvailability())
            return StoryFilter.filterStarter.ToString();
        // A saved Starter falls back to New once Starter is no longer available.
        if(StoryFilter.filterStarter.ToString() == lastFilter && !GetCachedAvailability())
            return StoryFilter.filterNew.ToString();
        // Top Rated is replaced by Explore when Explore is unlocked, and Completed is replaced by
        // Continue Playing.
        if(StoryFilter.filterTopRated.ToString() == lastFilter && IsExploreUnlocked())
            return StoryFilter.filterExplore.ToString();
        if(StoryFilter.filterCompleted.ToString() == lastFilter)
            return StoryFilter.filterContinuePlaying.ToString();
        return lastFilter;
    }

    /// <summary>
    /// Returns how many shards are still needed to reach the balance target, or 0. For example, a
    /// target of 100 with 30 owned gives 70, and 120 owned gives 0. If GameBalance is missing, the
    /// target stays 0, so the result is also 0.
    /// </summary>
    private int GetRemainingRewardAmount(int rewardId)
    {
        int target = 0;
        if(null != GameBalance.Instance)
            target = GameBalance.Instance.GetOwpgpValue(rewardId);
            
        int owned = 0;
        if(null != Account.Instance2)
            owned = Account.Instance2.Shards.Value();
            
        if(target > 0 && owned < target)
            return target - owned;
        return 0;
    }

    private void StartLobbyAssetDownloads(AssetAnthology anthology)
    {
        // The icons pack is only torn down here when the feature is off. If the feature is on, it
        // is kept and requeued below when the anthology enables it.
        if(!PlatformChecks.IsFeatureOn())
        {
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack);
        }
        if(null != AssetsManager.Instance2.profileDataAsset)
        {
            // Profile assets are released before their bundles are destroyed, and all destroys
            // happen before UnloadPersistentAssetBundles.
            AssetsManager.Instance2.profileDataAsset.ReleaseAssets();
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
        AssetsManager.Instance2.UnloadPersistentAssetBundles();
        
        // Applies only to players with a zero login streak in their first 28 days. It stores the
        // current days since install under "erd" when the key is missing or differs. For example,
        // stored 4 on day 5 becomes 5.
        if(Account.Instance2.LoginStreak == 0 && Account.Instance2.GetDaysSinceInstall() < 28)
        {
            int n = -1;
            if (PlayerPrefs.HasKey("erd")) n = PlayerPrefs.GetInt("erd");
            if (n < 0 || n != Account.Instance2.GetDaysSinceInstall())
            {
                PlayerPrefs.SetInt("erd", Account.Instance2.GetDaysSinceInstall());
                PlayerPrefs.Save();
            }
        }

        FirebaseAnalyticsManager.Instance.LogEvent(
                false, 
                TelemetryEventCode.cdnActiv.ToString(), 
                ClientEventCode.dldStart.ToString(), 
                AnalyticsEventId.cdnLbyToSpl.ToString(), 
                false, 
                false);

        // Only loadIntoStory shows the animation with a progress display; other modes show the
        // plain one.
        if(StoryEntryMode.loadIntoStory == downloadMode)
        {
            CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(0);
        }
        else
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(0);
        }
        
        AudioManager.SharedInstance.KillMusic("");
        // The day-one event is logged only before one full day since install and with GemCount
        // exactly 1.
        if(Account.Instance2.GetDaysSinceInstall() < 1 && 1 == Account.Instance2.GemCount)
        {
            FirebaseAnalyticsManager.Instance.LogEvent(
                    true, 
                    TelemetryEventCode.d1Ret.ToString(), 
                    ClientEventCode.d1Board.ToString(), 
                    AnalyticsEventId.d1SplashCdnSt.ToString(), 
                    true, 
                    false);
        }

        currentStory = AssetLookup.FindStoryHeaderByIndex(Account.Instance2.ActiveAnthologyIndex);
        currentAnthology = AssetLookup.GetAnthologyByStoryUnsafe(Account.Instance2.ActiveAnthologyIndex, true);
        // Keep Alive
        if(null != currentStory && null != currentAnthology && currentAnthology.header.enableSplashScreenAudio)
        {
            int chapterIndex = Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex();
            if(chapterIndex < currentStory.chapterAssetPacks.Count)
            {
                // The tenth argument is true when the chapter's skip flag matches the default
                // display tag or a low-end device tier.
                AssetsManager.Instance2.QueueAssetBundleDownload(
                    AssetBundleKind.AssetBundleKeepAlivePack, currentAnthology.header.GetBundleIndex(),
                    -1, DownloadAction.finishDownloadAndProceed, true, false, false, null, -1,
                    currentStory.chapterAssetPacks[chapterIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag() ||
                        currentStory.chapterAssetPacks[chapterIndex].skipLoadKeepAliveBundlesForLowEndDevices && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd,
                    "", false, false);
            }
        }
        if(null != currentAnthology && currentAnthology.header.enableIconsPack)
        {
            AssetsManager.Instance2.QueueAssetBundleDownload(
                AssetBundleKind.AssetBundleIconsPack, currentAnthology.header.GetBundleIndex(),
                -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
        }
        if(null != currentAnthology)
        {
            AssetsManager.Instance2.QueueAssetBundleDownload(
                AssetBundleKind.AssetBundleProfilePack, currentAnthology.header.GetBundleIndex(),
                -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
        }
        // The splash bundle is always queued, keyed by the active anthology index. Its visibility
        // comes from ShouldShowSplash.
        AssetsManager.Instance2.QueueAssetBundleDownload(
                AssetBundleKind.AssetBundleStorySplash, Account.Instance2.ActiveAnthologyIndex,
                -1, DownloadAction.finishDownloadAndProceed, false, false, true, null, -1, false, "",
                ShouldShowSplash(currentAnthology), false);
        // The frame container is queued only while story flag 73 is unset.
        if(!Account.Instance2.IsStoryFlagSet(73))
        {
            AssetsManager.Instance2.QueueFrameContainerBundle(0);
        }

        // Starts the download only after everything is queued. Success goes to the round-one
        // callback and failure goes to AssetsDownloadFailedCallback.
        AssetsManager.Instance2.DownloadQueuedAssetBundles(RoundOneAssetsDownloadSuccessCallback, AssetsDownloadFailedCallback);
    }

    /// <summary>
    /// Shows only the ad timer hint popup and changes no timer or account state.
    /// </summary>
    public void OnAdTimerClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(
                LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                LocalizationManager2.Instance.GetLocalizedText("adhintbody"),
                LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
    }
}
