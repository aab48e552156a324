/*
 * Lobby handlers that move the player from the lobby into play, keep the filter tabs and
 * favourites grid in step with the account, and run the offerwall-pass and daily-return flows. The
 * restore and restart paths both read the focused item's last chapter snapshot and check language
 * support first. They then reset owned story saves in the anthology, set the current story, clear
 * clearable ids, refresh the focus and call OnPlayClickStart. Favourites changes remove thumbnails
 * and then call RefreshFavoritesGrid, which rebuilds the grouped layout through rowGroups and
 * filterGrids. Those two lists are shared with BuildFilterTabs and UpdateVisibleThumbnails.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;
using TMPro;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Restores the snapshot's story and chapter and starts play. chDesc.Score is used as the
    /// story's position in currentAnthology.header.availableStories, and chDesc.Lives is the value
    /// passed as the chapter to IsLanguageSupported and LoadChapterSnapshot.
    /// </summary>
    public void OnChapterSnapshotRestoreExecute()
    {
        PlayerProgress chDesc = null;
        // If the focus item or its snapshot list throws, the error is logged and chDesc stays
        // null, so every later block is skipped and the method does nothing.
        try
        {
            chDesc = focusItem.GetComponent<FocusItem>().chapterSnapshotsItem.GetLastChapterSnapshotRestoreDesc();
        }
        catch (System.Exception ex)
        {
            chDesc = null;
            GameUtils.LogException3(ex);
        }

        // English and Russian skip the language check. For any other selected language, a story
        // that does not support the snapshot's chapter shows the play-soon screen and ends the
        // method before any save is touched.
        if (chDesc != null && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.en && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.ru)
        {
            try
            {
                AssetStoryHeader assetStoryHeader = null;

                if (null != currentAnthology)
                {
                    assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(currentAnthology.header.availableStories[chDesc.Score]);
                }

                if (null != assetStoryHeader)
                {
                    if (!IsLanguageSupported(assetStoryHeader, chDesc.Lives, -1, LanguageManager.Instance.GetSelectedLanguage()))
                    {
                        OnPlaySoonClick();
                        return;
                    }
                }
            }
            catch (System.Exception ex)
            {
                GameUtils.LogException3(ex);
            }
        }
        // Only a snapshot flagged IsSelected, with an anthology in focus, leads to a restore.
        if (chDesc != null && chDesc.IsSelected && (null != currentAnthology))
        {
            int lastStoryIndex = Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).GetProgress(-1);
            // Stories after the snapshot's story, up to the last story index the record holds, are
            // reset. For example, Score 1 and last index 3 reset stories 2 and 3, so no later
            // story keeps progress past the restored point.
            if (chDesc.Score < lastStoryIndex)
            {
                for (int storyIndex = chDesc.Score + 1; storyIndex <= lastStoryIndex; storyIndex++)
                {
                    // The bounds check covers a record whose last index runs past the list, and
                    // unowned stories are left alone.
                    if (storyIndex < currentAnthology.header.availableStories.Count && Account.Instance2.OwnsAsset(currentAnthology.header.availableStories[storyIndex]))
                    {
                        Account.Instance2.GetStorySaveSafe(currentAnthology.header.availableStories[storyIndex], -1).ResetState(true);
                    }
                }
            }
            // The current story is moved to the snapshot's story before its save is fetched, so
            // the record and anthologyData point at the same story.
            Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).SetProgress(chDesc.Score, -1);
            currentStory = AssetLookup.FindStoryHeaderByIndex(currentAnthology.header.availableStories[chDesc.Score]);
            anthologyData = Account.Instance2.GetStorySaveSafe(currentAnthology.header.availableStories[chDesc.Score], -1);
            // The backend request, choice removal and play start happen only when
            // LoadChapterSnapshot succeeds. If it fails, later stories are already reset and the
            // current story is already changed, but play does not start.
            if (null != currentStory && anthologyData != null && anthologyData.LoadChapterSnapshot(chDesc.Lives))
            {
                // The same composed id (story index plus that story's save slot) is used for both
                // the postponed restart request and for removing the recorded choice of the
                // restored scene.
                BackendOperationsManager.Instance2.PostponeRequestRestartChapterOrStory(Account.ComposeId2(currentStory.index, Account.Instance2.GetSaveSlotForStory(currentStory.index)));
                Account.Instance2.RemoveSceneChoice(Account.ComposeId2(currentStory.index, Account.Instance2.GetSaveSlotForStory(currentStory.index)), anthologyData.Header.GetCurrentProgressIndex());
                Account.Instance2.ClearClearableIds();
                UpdateAnthologyFocus(anthologyPreview2);
                OnPlayClickStart();
            }
        }
    }
    /// <summary>
    /// Sums availableChaptersCount over the stories of every anthology asset whose header index
    /// matches. Only the first maxStories entries count, and only those that exist in
    /// availableStories. For example, maxStories 3 with two listed stories of 5 and 4 chapters
    /// gives 9. Missing headers add nothing, an unknown index gives 0, and any exception returns 0
    /// rather than a partial sum.
    /// </summary>
    public int GetAnthologyAvailableChaptersCount(int indexAnthology)
    {
        int filterCount = 0;
        try
        {
            for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
            {
                if (AssetsManager.Instance2.anthologyAssets[i].header.index == indexAnthology)
                {
                    int maxStories = AssetsManager.Instance2.anthologyAssets[i].header.maxStories;
                    for (int j = 0; j < maxStories; j++)
                    {
                        if (j < AssetsManager.Instance2.anthologyAssets[i].header.availableStories.Count)
                        {
                            AssetStoryHeader h = AssetLookup.FindStoryHeaderByIndex(AssetsManager.Instance2.anthologyAssets[i].header.availableStories[j]);
                            if (h != null)
                            {
                                filterCount += h.availableChaptersCount;
                            }
                        }
                    }
                }
            }

            return filterCount;

        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);

            return 0;
        }
    }
    /// <summary>
    /// Walks backwards so RemoveAt does not shift unvisited entries. Null groups are dropped along
    /// with the groups for the given filter.
    /// </summary>
    private void RemoveGridsForFilter(StoryFilter gridSearch)
    {
        for (int i = rowGroups.Count - 1; i >= 0; i--)
        {
            if (rowGroups[i] == null || rowGroups[i].Filter == gridSearch)
            {
                rowGroups.RemoveAt(i);
            }
        }
    }

    public void OnEnergyTimerClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("energyhintbody"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }
    /// <summary>
    /// True only when GameBalance.Instance exists and GetExcst() returns exactly 1. A missing
    /// instance yields false instead of throwing.
    /// </summary>
    private static bool HasSingleActiveSession()
    {
        if (GameBalance.Instance == null)
        {
            return false;
        }
        else
        {
            return GameBalance.Instance.GetExcst() == 1;
        }
    }
    /// <summary>
    /// Restarts from the given story position and starts play. The language gate uses the
    /// snapshot's story and chapter, not the chapter argument, and a snapshot read failure just
    /// skips the gate.
    /// </summary>
    public void RestartStoryX(int chapter)
    {
        PlayerProgress chDesc = null;
        try
        {
            chDesc = focusItem.GetComponent<FocusItem>().chapterSnapshotsItem.GetLastChapterSnapshotRestoreDesc();
        }
        catch (System.Exception ex)
        {
            chDesc = null;
            GameUtils.LogException3(ex);
        }
        if (chDesc != null && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.en && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.ru)
        {
            try
            {
                AssetStoryHeader assetStoryHeader = null;
                if (null != currentAnthology)
                {
                    assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(currentAnthology.header.availableStories[chDesc.Score]);
                }
                if (null != assetStoryHeader)
                {
                    if (!IsLanguageSupported(assetStoryHeader, chDesc.Lives, -1, LanguageManager.Instance.GetSelectedLanguage()))
                    {
                        OnPlaySoonClick();
                        return;
                    }
                }
            }
            catch (System.Exception ex)
            {
                GameUtils.LogException3(ex);
            }
        }

        // The restart popup is hidden only after the gate passes. The play-soon path returns with
        // the popup still open.
        HideStoryRestartPopup();

        if (null != currentAnthology)
        {
            // Unlike the restore path, the reset includes the starting story itself. For example,
            // chapter 1 with last index 3 resets stories 1, 2 and 3 if they are owned and listed.
            int maxStories = Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).GetProgress(-1);

            for (int i = chapter; i <= maxStories; i++)
            {
                if (i < currentAnthology.header.availableStories.Count && Account.Instance2.OwnsAsset(currentAnthology.header.availableStories[i]))
                {
                    Account.Instance2.GetStorySaveSafe(currentAnthology.header.availableStories[i], -1).ResetState(true);
                }
            }
            Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).SetProgress(chapter, -1);
        }

        // These last steps run even with no anthology in focus, so play starts without any save
        // being reset.
        Account.Instance2.ClearClearableIds();

        UpdateAnthologyFocus(anthologyPreview2);
        OnPlayClickStart();
    }
    private void ShowRewardFadeIn()
    {
        try
        {
            // The fade object is activated before the transition coroutine starts, so the
            // animation runs on a visible object. Any exception is logged and the fade may stay
            // active.
            rewardFade.SetActive(true);
            StartCoroutine(TransitionFocusRoutine(rewardFade, rewardItem, timeFocusItemAnimation, true));
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    /// <summary>
    /// Rebuilds the grouped favourites layout, and only when favourites use grouped mode. The
    /// highlight argument decides whether a missing grid may switch the tab to favourites.
    /// </summary>
    private void RefreshFavoritesGrid(bool highlight)
    {
        try
        {
            StoryFilter filter = StoryFilter.filterFavorites;

            if (IsGroupedFilter(filter) == false)
            {
                return;
            }

            GameObject gameObject = null;

            // Finds the first live grid whose GridController filter is favourites. Null slots in
            // filterGrids are skipped.
            for (int i = 0; i < filterGrids.Count; i++)
            {
                if (null != filterGrids[i] && filter == filterGrids[i].GetComponent<GridController>().filter)
                {
                    gameObject = filterGrids[i];
                    break;
                }
            }

            if (null == gameObject)
            {
                if (highlight)
                {
                    // isPatternLoaded becomes true the first time an existing favourites grid is
                    // rebuilt below. From then on this branch no longer depends on IsOciilSet.
                    if (GameBalance.Instance.IsOciilSet() == false || isPatternLoaded)
                    {
                        // The favourites tab is switched on only when exactly one loaded asset id
                        // exists for the anthologies.
                        if (1 == Account.Instance2.GetLoadedAssetIds(AssetsManager.Instance2.anthologyAssets).Count)
                        {
                            FilterItem[] filterItems = scrollView2Controller.GetComponentsInChildren<FilterItem>(true);

                            for (int i = 0; i < filterItems.Length; i++)
                            {
                                if (filter == filterItems[i].id)
                                {
                                    filterItems[i].toggle.isOn = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                return;
            }

            // Whether the grid was active is read before the grids and row groups are removed.
            // Only a grid that was active, with favourites as the current match, gets rebuilt.
            bool isActive = gameObject.activeSelf;

            isPatternLoaded = true;

            RemoveGridsByFilter(filter);
            RemoveGridsForFilter(filter);

            if (!isActive || IsFilterMatch(filter) == false)
            {
                return;
            }

            GameObject tabGameObject = BuildGroupedParent(filter);

            if (null != tabGameObject)
            {
                tabGameObject.SetActive(true);
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
    /// <summary>
    /// Called once the connection finishes. The connecting animation and the pending flag are
    /// cleared first, so every exit below leaves them reset.
    /// </summary>
    private void ResumeAfterConnect()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        dailyReturnRequestPending = false;
        CalendarSnapshot snapshot = CalendarSnapshot.Current;
        // Nothing more happens when CalendarSnapshot.LoadCount equals dailyReturnDay or no
        // calendar snapshot is present.
        if (CalendarSnapshot.LoadCount == dailyReturnDay || snapshot == null)
        {
            return;
        }
        // An already open rewards panel is refreshed in place with the new snapshot and portrait
        // instead of being reopened.
        if (dailyReturnRewardsManager.IsOpen())
        {
            dailyReturnRewardsManager.Refresh(snapshot);
            LoadDailyReturnPortrait();
            return;
        }
        if (!ShouldShowDailyReward(snapshot))
        {
            return;
        }
        // When another lobby popup is showing, the rewards are deferred through StartDeferredLoad
        // instead of stacking a second popup.
        if (!IsLobbyPopupClear())
        {
            StartDeferredLoad();
            return;
        }
        ShowDailyReturnRewards2(snapshot);
    }
    private void OnSparklesPressed()
    {
        GameUtils.LogDebugIfEnabled("sparkles");

        // isCoroutineRunning is set before branching, so it is also set when the method returns
        // early because the rewards manager is busy.
        isCoroutineRunning = true;
        if (dailyRewardsPending)
        {
            ResumePendingStory();
        }
        else
        {
            if (dailyReturnRewardsManager.IsBusy())
            {
                return;
            }
            UnloadProfileData();
        }
    }
    public void OnCurrencyCupClick()
    {
        // The resources filter is set before OnCurrencyClick runs, so the purchasing view is
        // already filtered to energy.
        CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.energy);
        OnCurrencyClick();
    }
    /// <summary>
    /// Removes the focused anthology from the favourites view after it is unfavourited. When no
    /// loaded asset ids remain, the favourites tab is also hidden and another tab is selected. Both
    /// paths finish with RefreshFavoritesGrid(false), so the grouped layout is rebuilt without the
    /// tab switching back to favourites.
    /// </summary>
    public void OnFavoritesDeactivate()
    {
        StoryFilter favoritesFilter = StoryFilter.filterFavorites;

        if (Account.Instance2.GetLoadedAssetIds(AssetsManager.Instance2.anthologyAssets).Count <= 0)
        {
            FilterItem[] containers = scrollView2Controller.GetComponentsInChildren<FilterItem>(true);

            for (int i = 0; i < containers.Count(); i++)
            {
                if (containers[i].id == favoritesFilter)
                {
                    FilterItem switchFilterItem = null;
                    int index = containers[i].transform.GetSiblingIndex();
                    int count = filterItemsParent.transform.childCount;

                    for (int j = 1; j < count; j++)
                    {
                        // Searches the siblings in a loop that wraps around, starting just after
                        // the favourites tab. For example, index 6 among 9 children checks 7, 8,
                        // 0, 1 … 5, and takes the first active tab that is neither favourites nor
                        // search.
                        int childIndex = (index + j) % count;

                        FilterItem candidate = filterItemsParent.transform.GetChild(childIndex).GetComponent<FilterItem>();
                        if (null == candidate || false == candidate.gameObject.activeSelf) { continue; }

                        if (favoritesFilter != candidate.id && StoryFilter.filterSearch != candidate.id)
                        {
                            switchFilterItem = candidate;
                            break;
                        }
                    }

                    // With no other tab to show, the method returns before hiding anything, so
                    // favourites stays the selected tab.
                    if (null == switchFilterItem)
                    {
                        GameUtils.LogDebugIfOn("SceneLobbyManager2.OnFavoritesDeactivate() - no active filter tab left to switch to");
                        return;
                    }

                    // The replacement tab is selected and its filter started before the favourites
                    // toggle is turned off. This order means a tab is always selected.
                    switchFilterItem.toggle.isOn = true;
                    StartFilterCoroutine(switchFilterItem.id);

                    containers[i].toggle.isOn = false;
                    containers[i].gameObject.SetActive(false);
                }
            }

            GridController[] gridControllers = scrollView0Controller.GetComponentsInChildren<GridController>(true);

            foreach (GridController gridController in gridControllers)
            {
                // Non-grouped favourites grids are hidden and moved to a fixed sibling position.
                // Only the thumbnails whose index matches the focused anthology are destroyed.
                if (gridController.filter == favoritesFilter && false == IsGroupedFilter(favoritesFilter))
                {
                    gridController.gameObject.SetActive(false);
                    gridController.transform.SetSiblingIndex(4);

                    ThumbnailItem[] thumbnails = gridController.GetComponentsInChildren<ThumbnailItem>(true);
                    foreach (ThumbnailItem container in thumbnails)
                    {
                        if (container.index == focusItem.GetComponent<FocusItem>().currentAnthologyIndex)
                        {
                            Destroy(container.gameObject);
                        }
                    }
                }
            }

            RefreshFavoritesGrid(false);
        }
        else
        {
            GridController[] gridControllers = scrollView0Controller.GetComponentsInChildren<GridController>(true);

            foreach (GridController gridController in gridControllers)
            {
                // Favourites remain here, so the grid stays visible. A grid refresh coroutine is
                // started for each thumbnail of the focused anthology that gets destroyed.
                if (gridController.filter == favoritesFilter && false == IsGroupedFilter(favoritesFilter))
                {
                    ThumbnailItem[] containers = gridController.GetComponentsInChildren<ThumbnailItem>(true);
                    foreach (ThumbnailItem container in containers)
                    {
                        if (container.index == focusItem.GetComponent<FocusItem>().currentAnthologyIndex)
                        {
                            Destroy(container.gameObject);
                            StartCoroutine(RunGridRefresh(gridController.gameObject));
                        }
                    }
                }
            }

            RefreshFavoritesGrid(false);
        }
    }
    /// <summary>
    /// Queues the story asset pack that holds a wardrobe music clip. It returns 1 when a download
    /// was queued and 0 for every skip or exception. A null currentAnthology throws and is logged,
    /// which also returns 0.
    /// </summary>
    private int QueueWardrobeMusicDownload(CounterRecord offerwallInterstitialAsset)
    {
        try
        {
            // The record must name a clip, and its FourthCounter, used as the story index, must be
            // positive.
            if (null == offerwallInterstitialAsset.NoteText || 0 == offerwallInterstitialAsset.NoteText.Length
                || 0 >= offerwallInterstitialAsset.FourthCounter)
            {
                return 0;
            }

            if (!DisplayTuning.IsEnabledFlagG() || Account.Instance2.IsCooldownExpired())
            {
                return 0;
            }

            // Only stories listed in the focused anthology are queued. Others are logged and
            // skipped.
            if (!currentAnthology.header.availableStories.Contains(offerwallInterstitialAsset.FourthCounter))
            {
                GameUtils.LogDebugIfEnabled("[Lounge/lobby] wardrobe music pack mps:" + offerwallInterstitialAsset.FourthCounter.ToString()
                    + " is OUTSIDE the anthology's story family - not queued (clip:" + offerwallInterstitialAsset.NoteText + ")");
                return 0;
            }

            if (AudioManager.SharedInstance.AudioClipAvailable(AudioChannel.music, offerwallInterstitialAsset.NoteText))
            {
                return 0;
            }

            // The dedupe key joins both counters. For example, FourthCounter 12 and FifthCounter 3
            // give "abs12asp3".
            string key = "abs" + offerwallInterstitialAsset.FourthCounter.ToString() + "asp" + offerwallInterstitialAsset.FifthCounter.ToString();

            if (pendingRefreshNames.Contains(key))
            {
                return 0;
            }
            else
            {
                // The key is recorded before the download is queued. If the queue call throws, the
                // key stays recorded and later calls for the same pack return 0.
                pendingRefreshNames.Add(key);
            }

            string assetBundleName = TextFormatter.GetAssetBundleName(AssetBundleKind.AssetBundleStoryAssetPack, offerwallInterstitialAsset.FourthCounter, offerwallInterstitialAsset.FifthCounter, -1);

            // queuedBundleNames keeps each bundle name once, even when different records resolve
            // to the same pack.
            if (false == queuedBundleNames.Contains(assetBundleName))
            {
                queuedBundleNames.Add(assetBundleName);
            }

            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, offerwallInterstitialAsset.FourthCounter,
                 offerwallInterstitialAsset.FifthCounter, DownloadAction.startDownloadAndProceed, true, true, false, null, 900000, false, "", false, false);
            return 1;
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }

        return 0;
    }
    private void CloseFocusAndFadeToLobby()
    {
        focusItem.GetComponent<FocusItem>().CloseFocus();

        // RefreshPreview runs as the fader's tween callback, not right after CloseFocus.
        CommonUserInterface.Instance.GetFader().FadeOut(new TweenCallback(RefreshPreview));
    }
    private void CloseFocusAndHideThumbnail()
    {
        focusItem.GetComponent<FocusItem>().CloseFocus();

        if (null != anthologyPreview2)
        {
            // Listeners get the preview's index before the fade starts. StartSaveSyncSequence then
            // runs as the fade callback.
            EventDispatcher.Instance.Dispatch("OnNeedToHideThumbnailTagObject", anthologyPreview2.index);
        }

        CommonUserInterface.Instance.GetFader().FadeOut(new TweenCallback(StartSaveSyncSequence));
    }
    private void OnOfferwallPassConfirmed()
    {
        // The pending tier is read and reset to -1 at once, so a confirmation is used up even when
        // one of the checks below ends the method.
        int offerwallTier = pendingExchangeIndex;
        pendingExchangeIndex = -1;

        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall pass confirmed for tier " + offerwallTier.ToString());

        if (!offerwallEnabled)
        {
            return;
        }

        // Only tiers 0 and 1 go on. Any other value, including the -1 reset value, is ignored.
        if (offerwallTier < 0 || offerwallTier >= 2)
        {
            return;
        }

        // The checks run in a fixed order: an exchange request in flight, then a pass level
        // already reached, then passes already held. Each shows its own popup and stops before any
        // exchange starts.
        if (OfferwallRequestInFlight())
        {
            OnOfferwallRowClickNotAvailable();
            return;
        }

        if (IsGamePassLevelReached(offerwallTier))
        {
            ShowOfferwallPassCoveredPopup(offerwallTier);
            return;
        }

        int passesHeld = GetRemainingRewardAmount(offerwallTier);
        if (passesHeld > 0)
        {
            ShowOfferwallPassPopup(offerwallTier, passesHeld);
            return;
        }

        // The tier and the cleared conversion fields are set before the connecting animation and
        // ExchangeTierRoutine start, so the routine begins from empty result fields.
        selectedIndex = offerwallTier;
        backendErrorPopupPending = true;
        offerwallConvertPassResult = -1;
        offerwallConvertPassTier = -1;
        offerwallConvertPassCount = 0;
        CommonUserInterface.Instance.ShowConnectingAnimation(96);

        StartCoroutine(ExchangeTierRoutine(offerwallTier));
    }
    /// <summary>
    /// Maps an item count to a TextMeshPro rich-text snippet, with &lt;space&gt; tags adjusting the
    /// spacing. The branches are 0, 1, 2–4, 5, 6–10 and 11–15, and any other value, including
    /// negatives, gives an empty string.
    /// </summary>
    private static string BuildTierStarsText(int wardrobeItems)
    {
        if (0 == wardrobeItems)
        {
            return AppConfig.Asset2EmojiIndex108;
        }
        else if (1 == wardrobeItems)
        {
            return TierOnePrefix + AppConfig.Asset2EmojiIndex3 + TierOneSuffix;
        }
        else if (wardrobeItems >= 2 && wardrobeItems < 5)
        {
            // For counts 2 to 4 the amount is shifted down by two. For example, 3 formats the
            // amount 1.
            return "<space=-0.06em>" + FormatCurrencyAmount(wardrobeItems - 2) + TierFewSuffix;
        }
        else if (5 == wardrobeItems)
        {
            return "<space=-0.04em>" + FormatCurrencyAmount(3) + "<space=-0.06em>";
        }
        else if (wardrobeItems >= 6 && wardrobeItems < 10 + 1)
        {
            // Counts 6 to 10 index three parallel arrays at count − 6. For example, 8 uses entry
            // 2, so each array needs at least five entries.
            return IconTagPrefixes[wardrobeItems - 6] + AppConfig.Asset5EmojiGroupC[wardrobeItems - 6] + IconTagSuffixes[wardrobeItems - 6];
        }
        else if (wardrobeItems >= 11 && wardrobeItems < 15 + 1)
        {
            // Counts 11 to 15 index AppConfig.Asset5EmojiGroupD at count − 11.
            return "<space=-0.31em>" + AppConfig.Asset5EmojiGroupD[wardrobeItems - 11] + TierManySuffix;
        }

        return "";
    }
    private void OnFilterSelected (StoryFilter filter)
    {
        StartFilterCoroutine(filter);
    }
    /// <summary>
    /// Hiatus and discontinued share one tag sprite, and completed and play-again share another.
    /// Any other hint gets the default sprite.
    /// </summary>
    private Sprite GetTagSprite(StoryHintKind hintKind)
    {
        if (hintKind == StoryHintKind.hintInDevelopment)
        {
            return inDevelopmentTagSprite;
        }
        else if (hintKind == StoryHintKind.hintOnHiatus || hintKind == StoryHintKind.hintDiscontinued)
        {
            return onHiatusTagSprite;
        }
        else if (hintKind == StoryHintKind.hintCompleted || hintKind == StoryHintKind.hintPlayAgain)
        {
            return completedTagSprite;
        }
        return defaultTagSprite;
    }
    private void EnableAllCameras()
    {
        for (int i = 0; i < cameras.Count; i++)
        {
            cameras[i].enabled = true;
        }
    }
    private void ReloadLobbyContent()
    {
        DisableCanvases();
    }
    /// <summary>
    /// True when any non-null, active tab object carries this filter id. Each object is expected to
    /// hold a FilterItem component.
    /// </summary>
    private bool IsFilterTabActive(StoryFilter filter)
    {
        for (int i = 0; i < filterItemObjects.Count; i++)
        {
            if (null != filterItemObjects[i] && filterItemObjects[i].activeSelf && filterItemObjects[i].GetComponent<FilterItem>().id == filter)
            {
                return true;
            }
        }

        return false;
    }
    private void LogProfileThumbnailsCdnSuccess()
    {
        // Logs whether profileDataAsset6 is currently loaded.
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnLiveProfileThumbnailsCdnSuccess(): resident=" + (null != AssetsManager.Instance2.profileDataAsset6).ToString());
    }
    /// <summary>
    /// Adds cards for row groups that are active, have a non-zero Slot and still have entries past
    /// Order, as long as they are near the visible area.
    /// </summary>
    private void UpdateVisibleThumbnails()
    {
        try
        {
            for (int i = 0; i < rowGroups.Count; i++)
            {
                CardGroup group = rowGroups[i];

                if (group == null || group.Root == null || group.Slot == 0 || group.Order >= group.Entries.Count || group.Root.activeInHierarchy == false)
                {
                    continue;
                }

                RectTransform scrollView0Mask = scrollView0Content.parent as RectTransform;

                if (scrollView0Mask == null)
                {
                    continue;
                }

                Vector3[] corners = new Vector3[4];

                // GetWorldCorners fills the corners starting at the bottom-left, so corners[0] is
                // the group's bottom edge in world space, which is then mapped into the mask's
                // local space.
                group.Root.GetComponent<RectTransform>().GetWorldCorners(corners);

                float y1 = scrollView0Mask.InverseTransformPoint(corners[0]).y;

                // Groups whose bottom lies more than one mask height below the mask's bottom are
                // skipped. For example, with yMin −500 and height 1000, a bottom at −1600 gives
                // 1100 and is skipped, while a bottom at −1200 gives 700 and is appended.
                if (scrollView0Mask.rect.yMin - y1 > scrollView0Mask.rect.height * 1.0f)
                {
                    continue;
                }

                AppendGroupBatch(group, group.Slot);
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
    private void ResetGridRefreshFlag()
    {
        isOfferwallOpen = false;
    }
    /// <summary>
    /// Returns the looked-up string from its first space onward, with the space kept. For example,
    /// "ab cd" gives " cd", and a string with no space gives "".
    /// </summary>
    private static string GetTextAfterFirstSpace(int countryIndex)
    {
        string countryString = Localization.GetStringByOffset(countryIndex);

        int charIndex = countryString.IndexOf(' ');

        if (charIndex < 0)
        {
            return "";
        }

        return countryString.Substring(charIndex);
    }
    private System.Globalization.CultureInfo GetCurrentCultureInfo()
    {
        try
        {
            LanguageCode lastLanguage = LanguageManager.Instance.GetSelectedLanguage();

            // The language enum name goes through FixLanguageCode into a culture name. If that
            // name cannot be resolved, the catch falls back to the invariant culture.
            return System.Globalization.CultureInfo.GetCultureInfo(LanguageManager.FixLanguageCode(lastLanguage.ToString()));
        }
        catch (System.Exception)
        {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
    }
    private bool TryGetCoverText(
        CardEntry entry,
        out string title,
        out string subtitle)
    {
        // Both outputs are set to empty first, so every return path leaves them assigned.
        title = "";
        subtitle = "";
        try
        {
            if (null == entry || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset || null == LanguageManager.Instance)
            {
                return false;
            }
            LanguageCode lastLanguage = LanguageManager.Instance.GetSelectedLanguage();
            // Franchise entries look up their text by Rank, and explore entries by Label. Both
            // count as found only when the title is non-empty, while the subtitle may be empty.
            if (CoverTextSource.coverTextFranchise == entry.Kind)
            {
                FranchiseRepository franchises = AssetsManager.Instance2.lobbyDataAsset.GetFranchises();
                title = franchises.ResolveDetailText(entry.Rank, lastLanguage);
                subtitle = franchises.ResolveNameToken(entry.Rank, lastLanguage);
                return null != title && title.Length > 0;
            }
            if (CoverTextSource.coverTextExplore == entry.Kind)
            {
                ExploreConceptCatalog exploreConcepts = AssetsManager.Instance2.lobbyDataAsset.GetExploreConcepts();
                title = exploreConcepts.ReadExplorePartZero(entry.Label, lastLanguage);
                subtitle = exploreConcepts.ReadExplorePartOne(entry.Label, lastLanguage);
                return null != title && title.Length > 0;
            }
            // All other entries are formatted from their own fields by LocalizationHelper.
            return LocalizationHelper.TryFormatEntry(entry.Title, entry.Width, entry.Height, entry.Priority, entry.Subtitle, out title, out subtitle);
        }
        catch (System.Exception exception)
        {
            // An exception returns false, but a title assigned before the failure stays in the
            // output.
            GameUtils.LogException3(exception);

            return false;
        }
    }
    private void NoOpUpdate()
    {
    }
    private void ReturnToLobbyFromError()
    {
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        CommonUserInterface.Instance.HideConnectingAnimation();
        // StartIntroCutscene runs as the fader's callback, and the music kill and setup-step reset
        // are issued right after the fade begins.
        CommonUserInterface.Instance.GetFader().FadeIn(new TweenCallback(StartIntroCutscene));
        AudioManager.SharedInstance.KillMusic("", -1f);
        ResetSetupStep();
    }
    private void BuildFilterTabs()
    {
        // Tabs are considered in this order, and any tab that fails its condition below is
        // skipped.
        StoryFilter[] availableFilters = new StoryFilter[]
        {
            StoryFilter.filterStarter,
            StoryFilter.filterNew,
            StoryFilter.filterTopRated,
            StoryFilter.filterExplore,
            StoryFilter.filterFranchises,
            StoryFilter.filterMostPopular,
            StoryFilter.filterFavorites,
            StoryFilter.filterContinuePlaying,
            StoryFilter.filterAll
        };

        for (int i = 0; i < availableFilters.Length; i++)
        {
            // A new closure per pass gives filterGrids.Exists a predicate bound to this tab's
            // filter.
            FilterItemClosure filterClosure = new FilterItemClosure();
            filterClosure.filter = availableFilters[i];
            if (IsFilterAvailable(filterClosure.filter) == false)
            {
                continue;
            }
            // Starter is hidden when lobby data is available. Top-rated needs at least two
            // reserved ids and explore still locked.
            if (StoryFilter.filterStarter == filterClosure.filter && IsLobbyDataAvailable())
            {
                continue;
            }
            if (StoryFilter.filterTopRated == filterClosure.filter && Account.Instance2.GetReservedIds().Count < 2)
            {
                continue;
            }
            if (StoryFilter.filterTopRated == filterClosure.filter && IsExploreUnlocked())
            {
                continue;
            }
            if (StoryFilter.filterMostPopular == filterClosure.filter && EntryLoader.FilteredEntries.Count == 0)
            {
                continue;
            }
            // Continue-playing needs either partly played stories or unlocked anthologies.
            // Favourites needs at least one loaded asset id.
            if (StoryFilter.filterContinuePlaying == filterClosure.filter && CountPartialProgress() == 0 && CountUnlockedAnthologies() == 0)
            {
                continue;
            }
            if (StoryFilter.filterCompleted == filterClosure.filter)
            {
                continue;
            }
            if (StoryFilter.filterFavorites == filterClosure.filter && Account.Instance2.GetLoadedAssetIds(AssetsManager.Instance2.anthologyAssets).Count == 0)
            {
                continue;
            }

            // The saved filter option is parsed again for each tab. An unparsable value is logged
            // and falls back to filterNew.
            string sortBy = GetLastFilterOption();
            StoryFilter filter = StoryFilter.filterNew;

            try
            {
                filter = (StoryFilter)System.Enum.Parse(typeof(StoryFilter), sortBy);
            }
            catch (System.Exception exception)
            {
                GameUtils.LogException3(exception);

                filter = StoryFilter.filterNew;
            }

            // Clear Search
            if (StoryFilter.filterSearch == filter)
            {
                filter = StoryFilter.filterNew;
            }

            // In this mode no grids are built here. Only the tab matching the saved filter starts
            // its filter coroutine.
            if (GameBalance.Instance.IsOciilSet())
            {
                if (filter == filterClosure.filter)
                {
                    // Set filter to activate the item
                    StartFilterCoroutine(filter);
                }
            }
            else
            {
                if (IsGroupedFilter(filterClosure.filter))
                {
                    // A grouped filter gets a parent only if filterGrids has none for it yet. Then
                    // the saved filter is started again, once for each surviving tab.
                    if (filterGrids.Exists(filterClosure.MatchesFilter) == false)
                    {
                        BuildGroupedParent(filterClosure.filter);
                    }

                    // Set filter to activate the item
                    StartFilterCoroutine(filter);
                }
                else
                {
                    // A non-grouped tab gets a new grid under the scroll content. The grid is
                    // registered in filterGrids, gets its offerwall rows, and is filled by
                    // UpdateGrid before the saved filter is started.
                    GameObject newGridController = Instantiate<GameObject>(smallItemParentPrefab, scrollView0Content);
                    newGridController.GetComponent<GridController>().filter = filterClosure.filter;
                    filterGrids.Add(newGridController);
                    SpawnOfferwallRows(filterClosure.filter, newGridController);
                    newGridController.GetComponent<GridController>().UpdateGrid();

                    // Set filter to activate the item
                    StartFilterCoroutine(filter);
                }
            }
        }
    }
}
