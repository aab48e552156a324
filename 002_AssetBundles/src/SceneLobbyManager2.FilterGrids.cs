/*
 * Drives the lobby's story browsing and reward UI. Filter toggles and their grids are kept in step
 * with the focused anthology and the player's available entries, and each anthology is mapped to a
 * genre filter. Free-diamond, rewarded-ad, energy-timer and expired-pass indicators are computed
 * from account, pass and balance data. Named dispatcher events are routed to lobby handlers, and
 * an offerwall conversion passes through a chain of guards before its request starts. Failed
 * content downloads are retried, with an error popup after repeated failures. The sketch tables
 * are loaded on demand before the sketches view fades in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    #region class variables
    public List<Canvas> canvases = new List<Canvas>();
    public List<Camera> cameras = new List<Camera>();

    public float disclaimerImpersLifeTime = 5f;

    /// <summary>
    /// Starts at -1, meaning no operation; ConfirmOfferwallConvert stores the confirmed row here
    /// once every guard has passed.
    /// </summary>
    int pendingOperationIndex = -1;
    /// <summary>
    /// Row waiting for confirmation; -1 means none. ConfirmOfferwallConvert reads it and resets it,
    /// so one confirmation acts on a row only once.
    /// </summary>
    int pendingConvertIndex = -1;
    int pendingOfferwallRow = -1;
    int selectedIndex = -1;
    int pendingExchangeIndex = -1;
    int activeRequestRow = -1;
    int exchangeTileIndex = -1;

    int focusedAnthologyIndex = -1;

    /// <summary>
    /// Starts true and is cleared when the CDN failure popup is shown in HandleCdnDownloadFailure.
    /// </summary>
    bool blockingPopupOpen = true;
    bool pendingFirstEntry = true;

    List<int> liveProfileThemeIds = new List<int>();
    Dictionary<int, int> themeFailureCounts = new Dictionary<int, int>();
    List<int> blockedThemes = new List<int>();
    int focusedAnthologyIndex2 = -1;
    float lastScrollOffset = -1f;
    int lastKnownOfferCount = -1;
    int lastUnlockedAnthologyIndex = -1;
    string lastSearchQuery = "";
    List<int> searchCandidateIds = new List<int>();
    List<int> searchResultIndices = new List<int>();
    List<SpriteLayout> rankedSearchResults = new List<SpriteLayout>();
    HashSet<int> fallbackResultIds = new HashSet<int>();
    Dictionary<int, string[]> bundleAssetsByItem = new Dictionary<int, string[]>();
    Dictionary<int, int> itemOwnerCounts = new Dictionary<int, int>();
    List<string> recentSearches = new List<string>();
    List<int> queuedAnthologyIds = new List<int>();
    Dictionary<int, List<FilterCandidate>> genreCache = new Dictionary<int, List<FilterCandidate>>();
    List<int> filterIds = new List<int>();
    List<FilterCandidate> primaryCandidates = new List<FilterCandidate>();
    List<FilterCandidate> secondaryCandidates = new List<FilterCandidate>();
    List<string> localeCandidates = new List<string>();
    List<string> textList1 = new List<string>();
    List<string> textList2 = new List<string>();
    List<string> textList3 = new List<string>();
    List<string> textList4 = new List<string>();
    List<string> textList5 = new List<string>();
    List<string> textList6 = new List<string>();
    Dictionary<int, LobbyRequestInfo> resultCache = new Dictionary<int, LobbyRequestInfo>();
    List<GameObject> gridThumbnails = new List<GameObject>();
    List<int> displayedAnthologyIds = new List<int>();
    List<GameObject> cardItems = new List<GameObject>();
    List<GameObject> filterItemObjects = new List<GameObject>();
    List<GameObject> filterGrids = new List<GameObject>();
    List<GameObject> listThumbnails = new List<GameObject>();
    int currentPortraitIndex = -1;
    Vector2 searchBarAnchorPosition = Vector2.zero;
    List<CardGroup> rowGroups = new List<CardGroup>();
    int focusedTileIndex = -1;
    int cachedSelectionIndex = -1;
    string lastPopupKey = "";
    List<int> overflowIds = new List<int>();
    List<LoungeCharacter> lookEntries = new List<LoungeCharacter>();
    List<int> groupIndices = new List<int>();
    List<string> environmentNames = new List<string>();
    List<StoryEnvironmentManager> backEnvironmentList = new List<StoryEnvironmentManager>();
    List<StoryEnvironmentManager> frontEnvironmentList = new List<StoryEnvironmentManager>();
    List<string> pendingRefreshNames = new List<string>();
    List<string> pendingRemovalNames = new List<string>();
    #endregion

    #region class methods
    /// <summary>
    /// With at most one available entry, the toggle moves off the recently-played filter: the
    /// recently-played grid is shown and the focused anthology's thumbnail is removed from it.
    /// Otherwise the focused thumbnail is removed from every recently-played grid and that grid is
    /// re-run. The favourites grid is refreshed in both branches, with a flag telling which branch
    /// ran.
    /// </summary>
    public void RefreshFilterGrids()
    {
        StoryFilter filterEnum = StoryFilter.filterContinuePlaying;

        // The count comes from filtering the anthology assets against the account, so 0 and 1 both
        // take this branch.
        if (Account.Instance2.FilterAvailableEntryIds(AssetsManager.Instance2.anthologyAssets).Count <= 1)
        {

            FilterItem[] componentsInChildren = scrollView2Controller.GetComponentsInChildren<FilterItem>(false);
            for (int i = 0; i < componentsInChildren.Count<FilterItem>(); i++)
            {
                if (componentsInChildren[i].id == filterEnum)
                {
                    FilterItem changeFilter = null;
                    int currentIndex = componentsInChildren[i].transform.GetSiblingIndex();
                    int childCount = filterItemsParent.transform.childCount;

                    // The scan walks the siblings cyclically from the current item. With 5
                    // children and the current item at 3, the order is 3, 4, 0, 1, 2. The first
                    // step always hits the current item and is skipped because its id matches.
                    for (int j = 0; j < childCount; j++)
                    {
                        int nextIndex = (currentIndex + j) % childCount;
                        FilterItem nextFilter = filterItemsParent.transform.GetChild(nextIndex).GetComponent<FilterItem>();

                        // Missing components, inactive items, the recently-played filter itself
                        // and placeholder filters are never chosen, so the first active real
                        // filter after the current item wins.
                        if (nextFilter == null || !nextFilter.gameObject.activeSelf || filterEnum == nextFilter.id || nextFilter.id == StoryFilter.filterNone)
                        {
                            continue;
                        }

                        changeFilter = nextFilter;
                        if (changeFilter != null) break;
                    }

                    // If no other filter qualifies, the method returns here. The grids and the
                    // favourites refresh below are not touched.
                    if (changeFilter == null)
                    {
                        GameUtils.LogDebugLineIfEnabled("CLIENT.AVATAR.CLOTHES");

                        return;
                    }

                    changeFilter.toggle.isOn = true;

                    // The coroutine for the new filter starts only after that filter's toggle is
                    // on.
                    StartFilterCoroutine(changeFilter.id);

                    componentsInChildren[i].toggle.isOn = false;
                    componentsInChildren[i].gameObject.SetActive(false);
                }
            }

            // Inactive grids are included, because the recently-played grid may be hidden and is
            // activated below.
            GridController[] componentsInChildren2 = scrollView0Controller.GetComponentsInChildren<GridController>(true);
            foreach (GridController ce in componentsInChildren2)
            {
                if (ce.filter != filterEnum)
                {
                    continue;
                }

                if (IsUnsupportedFilter(filterEnum))
                {
                    continue;
                }

                ce.gameObject.SetActive(true);
                // Puts the grid at sibling index 3 among its siblings under the scroll content.
                ce.transform.SetSiblingIndex(3);

                ThumbnailItem[] componentsInChildren3 = ce.GetComponentsInChildren<ThumbnailItem>(true);
                for (int j = 0; j < componentsInChildren3.Length; j++)
                {
                    ThumbnailItem fontThumbnailItem = componentsInChildren3[j];
                    // Every thumbnail whose index equals the focused anthology is destroyed, so
                    // duplicate entries for that anthology are all removed.
                    if (fontThumbnailItem.index == focusItem.GetComponent<FocusItem>().currentAnthologyIndex)
                    {
                        Destroy(fontThumbnailItem.gameObject);
                    }
                }
            }

            RefreshFavoritesGrid(false);
        }
        else
        {
            GridController[] componentsInChildren1 = scrollView0Controller.GetComponentsInChildren<GridController>(true);
            for (int j = 0; j < componentsInChildren1.Length; j++)
            {
                GridController gridchild = componentsInChildren1[j];
                if (gridchild.filter != filterEnum)
                {
                    continue;
                }

                if (IsUnsupportedFilter(filterEnum))
                {
                    continue;
                }

                // Only active thumbnails are fetched here, unlike the branch above.
                ThumbnailItem[] componentsInChildren4 = gridchild.GetComponentsInChildren<ThumbnailItem>(false);
                // The loop starts at 1, so the first active thumbnail in the grid is never
                // removed.
                for (int i = 1; i < componentsInChildren4.Length; i++)
                {
                    ThumbnailItem thumbnailItem = componentsInChildren4[i];
                    if (thumbnailItem.index == focusItem.GetComponent<FocusItem>().currentAnthologyIndex)
                    {
                        Destroy(thumbnailItem.gameObject);
                        // The grid coroutine is restarted once for each destroyed thumbnail, not
                        // once per grid.
                        StartCoroutine(RunGridControllerCoroutine(gridchild.gameObject));
                    }
                }
            }

            RefreshFavoritesGrid(true);
        }

    }

    /// <summary>
    /// Substitutes balance values into lobby text. The defaults 0 and 1 are used when no
    /// GameBalance instance exists. For example, "ssmint" becomes "0" before balance data is loaded
    /// and the GetExcvf value afterwards.
    /// </summary>
    public static string ReplaceLobbyPlaceholders(string text)
    {
        int ssmIndex = 0;
        int anthologyIndex = 1;

        if (GameBalance.Instance != null)
        {
            ssmIndex = GameBalance.Instance.GetExcvf();
            anthologyIndex = GameBalance.GetInstance().GetExcvt();
        }

        return text.Replace("ssmint", ssmIndex.ToString())
                          .Replace("anthologiestitle", anthologyIndex.ToString() ?? "err");
    }

    void UpdatePassesExpiredBadge()
    {
        // Show the exclamation notification (Red dot) if the game pass has expired
        PassProductInfo activeGamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        var expiredGamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, false);

        // The badge is shown only when no active pass exists but the second lookup returns one. A
        // player who never had a pass sees no badge.
        passesButtonExpiredExclamation.SetActive
        (
            activeGamePass == null && expiredGamePass != null
        );

        // The footer badge copies the main badge's state, so the main badge must be set first.
        if (footerPassesExpiredExclamation != null)
            footerPassesExpiredExclamation.SetActive(passesButtonExpiredExclamation.activeSelf);
    }

    void UpdateFreeDiamondsText2()
    {
        //compute the diamonds with or without the multiplier
        PassProductInfo gamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);

        // The multiplier stays 1 without an active game pass. With a pass it is read from the
        // pass's balance slot. For example, a base value of 10 with a multiplier of 2 gives "+20".
        int diamondsMultiplier = 1;
        if (gamePass != null)
        {
            diamondsMultiplier = GameBalance.Instance.GetPurchaseSlotValueAlt(
                GameBalance.Instance.GetGpskuWithSuffix(gamePass.PassType), GamePassBalanceKey.gpbpIncentAdMultiplier,
                1 == Account.Instance2.CoinLimit);
        }

        notificationFreeDiamondsHiddenText.text = "+" + (GameBalance.Instance.GetIahcValue(0) * diamondsMultiplier).ToString();
        notificationFreeDiamondsHiddenText.SetText("+" + (GameBalance.Instance.GetIahcValue(0) * diamondsMultiplier).ToString(), true);
    }


    /// <summary>
    /// Applies the same visibility to the extra fixed content and the search bar, then asks for a
    /// layout rebuild of the scroll content. An exception is logged and stops the remaining steps,
    /// so the later panels may keep their old state.
    /// </summary>
    void SetLobbyPanelsVisible(bool visible)
    {
        try
        {
            // The extra content height is reset to -1 before the template is measured.
            SetExtraContentHeight(-1);

            RectTransform cardTemplate = GetExtraFixedContent();
            if (cardTemplate != null)
            {
                CacheItemHeight(cardTemplate);

                // The cached height is reapplied only when positive, so a template that measured
                // as zero keeps its layout.
                if (cachedItemHeight > 0)
                {
                    SetRectHeight(cardTemplate, cachedItemHeight);
                }

                // SetActive is called only on a real change, so repeated calls with the same flag
                // do not re-trigger activation.
                if (cardTemplate.gameObject.activeSelf != visible)
                {
                    cardTemplate.gameObject.SetActive(visible);
                }
            }

            if (null != lobbySearchBar)
            {
                // Alpha is reset to fully opaque whether the bar ends up shown or hidden.
                SetSearchBarAlpha(1);

                if (lobbySearchBar.gameObject.activeSelf != visible)
                {
                    lobbySearchBar.gameObject.SetActive(visible);
                }
            }

            if (null != scrollView0Content)
            {
                LayoutRebuilder.MarkLayoutForRebuild(scrollView0Content);
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Swaps the hidden free-diamonds notification for the visible one, then refreshes the amount
    /// text and the gem pill. It then opens a recorded one-button popup carrying
    /// incentAdResultAmount as its reward amount.
    /// </summary>
    void ShowFreeDiamondsReward()
    {
        CommonUserInterface.Instance.ResetConnectingAnimationState();
        notificationFreeDiamonds.SetActive(true);
        notificationFreeDiamondsHidden.SetActive(false);

        UpdateFreeDiamondsText2();

        RefreshGemPillText();

        CommonUserInterface.Instance.ShowOneButtonPopupRecorded
        (
            LocalizationManager2.GetInstance().GetFormattedText("stat1"),
            LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("abouttitle"),
            LocalizationManager2.Instance.GetPlainFormattedText(" part(s) ("),
            UiScreenId.screenTransition,
            1724f,
            -105
        )
        .SetRewardAmount(incentAdResultAmount);
    }

    /// <summary>
    /// Stores the full build variant on the account before logging the analytics event, then asks
    /// for a restart so the choice takes effect on the next launch.
    /// </summary>
    void OnFullGameSelected()
    {
        Account.Instance2.SetSyncState(BuildVariant.full);
        
        FirebaseAnalyticsManager.Instance.LogEvent
        (
            true,

            TelemetryEventCode.gmSelect.ToString(),
            ClientEventCode.gmFull.ToString(),
            AnalyticsEventId.gmLocSett.ToString(),

            false,
            false
        );

        ShowRestartRequiredPopup();
    }

    /// <summary>
    /// Binds the lobby handlers to their dispatcher event names. The same handlers are bound again
    /// on every call.
    /// </summary>
    void RegisterUiCallbacks()
    {
        EventDispatcher.Instance.Subscribe(" tokens ", OnLoungeOpenRequested);
        EventDispatcher.Instance.Subscribe("socialprivatenogiftcardsend", StartLoadingLobbyAssets);
        EventDispatcher.Instance.Subscribe(onBackendGetDefaultBundlesException, PlayLobbyExitSequence);
        EventDispatcher.Instance.Subscribe("importanttitle", HandleLoungeDownloadFailed);
        EventDispatcher.Instance.Subscribe("＃", TryFinishPendingLoad);
        EventDispatcher.Instance.Subscribe(", ", OnLoungeLoadFailed);
        EventDispatcher.Instance.Subscribe(SceneLoungeManager.onLoungeScreenLeft, OnLobbyShown);
    }

    /// <summary>
    /// Runs the energy countdown. The timer block is shown only while the score amount is exactly
    /// 0. Each time the timer reports a trigger, one point is added and the currency counters are
    /// refreshed.
    /// </summary>
    void UpdateEnergyTimer()
    {
        if (Account.Instance2.CurrentScore.Value() == 0)
        {
            energyTimerBlock.SetActive(true);

            textEnergyTimer.text = GameUtils.FormatDurationHms((int)energyTimer.GetRemainingSeconds());
            textEnergyTimer.SetText(GameUtils.FormatDurationHms((int)energyTimer.GetRemainingSeconds()), true);

            if (energyTimer.ConsumeTrigger())
            {
                Account.Instance2.CurrentScore.AddToValue(1);
                SetCurrencyCounters(-1, -1);
            }
        }
        else
        {
            energyTimerBlock.SetActive(false);
        }

        // While the amount is below 3, the remaining energy seconds are published to RewardOption.
        // The spin timer's remaining seconds are published on every call.
        if (Account.Instance2.CurrentScore.Value() < 3 && energyTimer != null)
        {
            RewardOption.energyFireTime = (int)energyTimer.GetRemainingSeconds();
        }

        RewardOption.spinFireTime = (int)spinsTimer.GetRemainingSeconds();
    }

    /// <summary>
    /// Lobby state is reset before the app restart is requested.
    /// </summary>
    void RestartGame()
    {
        ResetLobbyState3();

        AppManager.Instance.RestartApp(true, true);
    }

    /// <summary>
    /// The reward type is set to 1 and the account is saved before any ad is shown. If no rewarded
    /// ad is ready, the failure callback is dispatched so the same failure path runs as when an ad
    /// fails.
    /// </summary>
    void ShowRewardedAdOrFallback()
    {
        incentAdResultRewardType = 1;
        Account.Instance2.SaveAll();

        if (AdsManagerLP.Instance.IsReadyRewarded())
        {
            // The failed callback name is passed for both failure arguments, so both failure cases
            // end in one handler.
            AdsManagerLP.Instance.ShowAdRewarded(AdSuccessCallbackName, AdFailedCallbackName, AdFailedCallbackName);
            return;
        }

        EventDispatcher.Instance.Dispatch(AdFailedCallbackName, 0.1f);
    }

    /// <summary>
    /// Consent is saved as granted before the pending reload is processed.
    /// </summary>
    void OnPassActivated()
    {
        AdsConsentManager.SaveConsentChoice(true);
        ProcessPendingReload();
    }

    /// <summary>
    /// Counts consecutive CDN failures in cardIndex. Below AppConfig.PageSize, the backend sync is
    /// retried at once. On reaching it, the counter resets to 0, the failure is logged and a retry
    /// popup that calls StartBackendSync is shown. With a page size of 3, the third call shows the
    /// popup.
    /// </summary>
    void HandleCdnDownloadFailure()
    {
        cardIndex++;

        if (cardIndex >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();

            FirebaseAnalyticsManager.Instance.LogEvent
            (
                false,

                TelemetryEventCode.cdnActiv.ToString(),
                ClientEventCode.dldFail.ToString(),
                AnalyticsEventId.cdnLbyToPrf.ToString(),

                false,
                false
            );

            cardIndex = 0;

            CommonUserInterface.Instance.ShowGenericPopupOneOverride
            (
                LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
                LocalizationManager2.Instance.GetLocalizedText("retry"),
                new UnityAction(StartBackendSync),
                UiScreenId.popupCdnDownloadFailed,
                0f,
                28
            );

            blockingPopupOpen = false;
            return;
        }

        StartBackendSync();
    }

    /// <summary>
    /// Returns the first genre filter among an anthology's primary, secondary and tertiary filters,
    /// checked in that order. Browse filters such as All, Favorites or Search never count. If no
    /// match exists, filterNone is returned.
    /// </summary>
    StoryFilter FindFilterForAnthology(int anthologyIndex)
    {
        bool isGenreFilter(StoryFilter filter)
        {
            return filter != 0
                && filter != StoryFilter.filterAll
                && filter != StoryFilter.filterContinuePlaying
                && filter != StoryFilter.filterCompleted
                && filter != StoryFilter.filterFavorites
                && filter != StoryFilter.filterMostPopular
                && filter != StoryFilter.filterTopRated
                && filter != StoryFilter.filterSearch
                && filter != StoryFilter.filterNone;
        }

        StoryFilter result = StoryFilter.filterNone;

        foreach (AssetAnthology anthology in AssetsManager.Instance2.anthologyAssets)
        {
            AnthologyScore score = RecordRegistry.GetRecordDescriptionOrLog(anthology.header.index);

            // Anthologies with another index, or with no score record, are skipped. A matching
            // anthology with no genre filter does not end the search, so a later anthology with
            // the same index can still supply one.
            if (anthology.header.index != anthologyIndex || score == null)
            {
                continue;
            }

            if (isGenreFilter(score.PrimaryFilter))
            {
                return score.PrimaryFilter;
            }

            if (isGenreFilter(score.SecondaryFilter))
            {
                return score.SecondaryFilter;
            }

            if (isGenreFilter(score.TertiaryFilter))
            {
                return score.TertiaryFilter;
            }
        }

        return result;
    }

    /// <summary>
    /// The pending row is read and cleared first, then checked in order. The checks are: the
    /// offerwall is enabled, the row is in 0 to 3, no request is in flight, and no collectables are
    /// missing. Only then is the request state reset and the row's coroutine started.
    /// </summary>
    void ConfirmOfferwallConvert()
    {
        int convertIndex = pendingConvertIndex;
        pendingConvertIndex = -1;

        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall convert confirmed for " + convertIndex.ToString());

        if (!offerwallEnabled)
        {
            return;
        }

        if (convertIndex < 0 || convertIndex >= 4)
        {
            return;
        }

        if (OfferwallRequestInFlight())
        {
            OnOfferwallRowClickNotAvailable();
            return;
        }

        int missingCount = GetMissingCollectableCount();
        // When collectables are missing, a confirm popup with the missing count is shown instead,
        // and no request state is changed.
        if (missingCount > 0)
        {
            ShowConvertConfirmPopup(convertIndex, missingCount);
            return;
        }

        // These values are reset before the coroutine starts, so the coroutine starts from an
        // empty result and a count of 0.
        pendingOperationIndex = convertIndex;
        IsRequestPending = true;
        offerwallConvertResult = -1;
        offerwallConvertCurrencyIndex = -1;
        offerwallConvertCount = 0;

        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        StartCoroutine(RunThumbnailAnimation(convertIndex));
    }

    void OnOfferwallClosed()
    {
    }

    /// <summary>
    /// Opens a random collected anthology's focus item. Nothing happens when the collection is
    /// empty. If no preview exists for the chosen id, only the debug log runs.
    /// </summary>
    void PlayRandomReplayEpisode()
    {
        if (Account.Instance2.CollectionIds.Count > 0)
        {
            AssetAnthologyPreview2 preview = AssetLookup.FindAnthologyPreview2(Account.Instance2.CollectionIds[GameUtils.RandomIntRange(0, Account.Instance2.CollectionIds.Count)]);

            if (null != preview)
            {
                OpenFocusItem(preview);
            }

            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnRewardReplayEpisodeClick() getting one random out of " + Account.Instance2.CollectionIds.Count.ToString());
        }
    }

    /// <summary>
    /// Clears the pending flag so another daily-return request can be issued after the failure.
    /// </summary>
    void OnDailyReturnRequestFailed()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        dailyReturnRequestPending = false;
        GameUtils.LogDebugIfEnabled("SceneLobbyManager2: the daily return rewards data request failed");
    }

    /// <summary>
    /// Each sketch table is loaded from its assets only when it is still empty, so repeat visits
    /// reuse the loaded data. The sketch store's caches are cleared before the fade transition
    /// starts. A failure while starting the transition is logged and the view does not open.
    /// </summary>
    public void OpenSketchesFinal()
    {
        if (!SketchRegistry.IsLoaded())
        {
            SketchRegistry.LoadSketchFrames(AssetLookup.GetSketchFrames(), false);
        }

        if (!StepLoader.HasEntries())
        {
            StepLoader.LoadSketchActors(AssetLookup.GetSketchActors(), false);
        }

        if (!TextTableLoader.HasEntries12())
        {
            TextTableLoader.LoadSketchLayers(AssetLookup.GetSketchLayers(), false);
        }

        if (!CardImporter.HasAnyCardsStored())
        {
            CardImporter.ImportSketchDialogEntries(AssetLookup.GetSketchDialogs(), false);
        }

        SketchStore.Instance.ClearAllCaches();

        try
        {
            sketchesFade.SetActive(true);
            StartCoroutine(TransitionFocusRoutine(sketchesFade, sketchesItem, timeFocusItemAnimation, true));
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    #endregion
}
