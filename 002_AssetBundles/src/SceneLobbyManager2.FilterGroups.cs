/*
 * Lobby screen behaviour for SceneLobbyManager2. It queues asset bundle downloads for anthology
 * previews, live events, the lobby offer, lobby and profile data and the custom fader, then starts
 * them with a completion callback and a failure callback. It builds card group specs for the "all"
 * and explore filters from anthology lists and lobby data, ordering groups and their members with
 * in-place insertion sorts. It also handles filter items, the search bar, daily return rewards,
 * random reward picks, cover texts and timer cleanup on destroy. Many methods catch any exception,
 * log it with GameUtils.LogException3 and return whatever they have built so far.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Manages the operation of the 2nd version of the Lobby Screen.
/// </summary>
public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Queues up the download of the bundle required by the custom fader of the current anthology, when one is configured.
    /// Custom faders are skipped on low end devices.
    /// </summary>
	private void QueueFaderDownload()
    {
        // Note: A body-surrounded try/catch is used to prevent any unhandled exceptions from bubbling up Unity.
        try
        {
            // Low end devices, and the case where PlatformChecks.IsDisabledFlag is set, queue
            // nothing, so the anthology opens without its custom fader bundle.
            if (PlatformChecks.IsDisabledFlag() || PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
            {
                return;
            }

            // A null result means the anthology has no custom fader configured; the argument is
            // passed through as is.
            CustomFaderSettings customFader = currentAnthology.header.GetCustomFaderConfigured(100);

            if (customFader == null)
            {
                return;
            }

            // Unlike the lobby bundles queued with startDownloadAndProceed, this one uses
            // finishDownloadAndProceed. Queuing only adds the bundle; the download itself runs
            // when the queue is processed elsewhere.
            AssetsManager.Instance2.QueueAssetBundleDownload(
                AssetBundleKind.AssetBundleCustomFader, customFader.assetIndex,
                -1, DownloadAction.finishDownloadAndProceed, false, false,
                false, null, -1, false, "", false, false);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
    
    /// <summary>
    /// Opens a random anthology among the released anthologies with progress.
    /// </summary>
    private void ShowRandomAnthologyReward()
    {
        // An empty list does nothing at all, not even the debug log.
        List<int> anthologyIndexList = Account.Instance2.GetReleasedAnthologiesWithProgress(AssetsManager.Instance2.anthologyAssets);

        if (anthologyIndexList.Count > 0)
        {
            // RandomIntRange(0, Count) supplies the list position. The value stored there is an
            // anthology index, which is then looked up for its preview.
            AssetAnthologyPreview2 anthologyItem = AssetLookup.FindAnthologyPreview2(anthologyIndexList[GameUtils.RandomIntRange(0, anthologyIndexList.Count)]);

            // A failed lookup skips opening the focus item, but the debug log below is still
            // written.
            if (null != anthologyItem)
            {
                OpenFocusItem(anthologyItem);
            }

            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnRewardStoryCompleteClick() getting one random out of " + anthologyIndexList.Count.ToString());
        }
    }

    /// <summary>
    /// Builds one group for each tracking entry of the anthologies shown by the "all" filter, plus one group
    /// for the anthologies that have no entry.
    /// </summary>
    private List<CardEntry> BuildFilterGroups()
    {
        // This list is returned even when an exception stops the build, so callers may get only
        // the groups completed before the failure.
        List<CardEntry> exploreSpecs = new List<CardEntry>();

        try
        {
            // Only anthologies passing the "all" filter are grouped. With none, or with no lobby
            // data asset, the result is an empty list.
            List<int> anthologiesInStandardTabs = CollectFilteredAnthologies(StoryFilter.filterAll);

            if (anthologiesInStandardTabs.Count == 0 || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return exploreSpecs;
            }

            ReleaseTimelineHub lobbyDataAsset2 = AssetsManager.Instance2.lobbyDataAsset.GetLobbyData2();

            // conceptorder records each distinct group key in order of first appearance;
            // anthologiesByConcept maps each key to its members.
            List<int> conceptorder = new List<int>();
            Dictionary<int, List<int>> anthologiesByConcept = new Dictionary<int, List<int>>();
            List<int> anthologiesWithoutConcept = new List<int>();

            for (int i = 0; i < anthologiesInStandardTabs.Count; i++)
            {
                // An anthology without a tracking entry goes to the undated group, which is built
                // last with key 0.
                TrackingState association = lobbyDataAsset2.GetEntryById17(anthologiesInStandardTabs[i]);

                if (association == null)
                {
                    anthologiesWithoutConcept.Add(anthologiesInStandardTabs[i]);
                    continue;
                }

                // The entry's Count value is the group key. The first time a key is seen it gets a
                // new list and is appended to conceptorder.
                if (!anthologiesByConcept.ContainsKey(association.Count))
                {
                    anthologiesByConcept[association.Count] = new List<int>();
                    conceptorder.Add(association.Count);
                }

                anthologiesByConcept[association.Count].Add(anthologiesInStandardTabs[i]);
            }

            // Orders the groups in descending order.
            for (int i = 1; i < conceptorder.Count; i++)
            {
                int selected = conceptorder[i];
                int j = i - 1;

                // The strict < comparison stops at an equal or larger value, so the selected key
                // lands right after it.
                while (j >= 0 && conceptorder[j] < selected)
                {
                    conceptorder[j + 1] = conceptorder[j];
                    j--;
                }

                conceptorder[j + 1] = selected;
            }

            for (int i = 0; i < conceptorder.Count; i++)
            {
                // Every key in conceptorder has a list, since the two were filled together.
                List<int> anthologyList = anthologiesByConcept[conceptorder[i]];

                // Orders the anthologies of the group in descending order.
                for (int j = 1; j < anthologyList.Count; j++)
                {
                    int selected = anthologyList[j];
                    int k = j - 1;

                    while (k >= 0 && anthologyList[k] < selected)
                    {
                        anthologyList[k + 1] = anthologyList[k];
                        k--;
                    }

                    anthologyList[k + 1] = selected;
                }

                // Each dated group carries its key as the third argument and its sorted member
                // list, which is passed on rather than copied here.
                exploreSpecs.Add(CreateFilterItem(CoverYearName, anthologyList.Count, conceptorder[i], 0, "", AllPatternName, StoryFilter.filterAll, anthologyList));
            }

            // The undated group is added only when at least one anthology lacked an entry, so it
            // never appears empty.
            if (anthologiesWithoutConcept.Count > 0)
            {
                // Sorted descending the same way as the dated groups.
                for (int i = 1; i < anthologiesWithoutConcept.Count; i++)
                {
                    int selected = anthologiesWithoutConcept[i];
                    int j = i - 1;

                    while (j >= 0 && anthologiesWithoutConcept[j] < selected)
                    {
                        anthologiesWithoutConcept[j + 1] = anthologiesWithoutConcept[j];
                        j--;
                    }

                    anthologiesWithoutConcept[j + 1] = selected;
                }

                // The undated group always comes after all dated groups and passes 0 where dated
                // groups pass their key.
                exploreSpecs.Add(CreateFilterItem(CoverUndatedName, anthologiesWithoutConcept.Count, 0, 0, "", AllPatternName, StoryFilter.filterAll, anthologiesWithoutConcept));
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return exploreSpecs;
    }

    /// <summary>
    /// Queues the downloads needed by the lobby (anthology previews, live events, live offer, lobby and profile data)
    /// and starts downloading them.
    /// </summary>
    private void QueueLobbyDownloads()
    {
        // Recommendation and search balance data are loaded only once; later calls find them
        // already present and skip this.
        if (!RecordRegistry.HasAnyRecords())
        {
            RecordRegistry.LoadRecommendationBalance(AssetLookup.GetRecommendationBalance(), LanguageManager.Instance.GetSelectedLanguage(), false);
        }

        if (!StoriesSearchBalance.HasSource())
        {
            // A failure here is logged and the rest of the lobby queueing continues without search
            // balance data.
            try
            {
                StoriesSearchBalance.Initialize(AssetLookup.GetStoriesSearchBalance2(), false, false);
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
        }

        // Anthology assets are applied to the account and their properties refreshed before any
        // download decision, because CanShowAnthology is evaluated below.
        Account.Instance2.ApplyAnthologies(AssetsManager.Instance2.anthologyAssets);

        UpdateAnthologiesPropertiesV2(false, false);

        // The shuffle button stays hidden and the right panel is marked as not moving until
        // loading completes.
        shuffleButton.SetActive(false);
        isRightPanelMoving = false;

        EntryLoader.FilterEntriesByAnthologyZeroZero(AssetsManager.Instance2.anthologyAssets);

        // Previews and live event content are queued only when no first story offering is selected
        // (negative). Otherwise only the offer, lobby and profile bundles are queued.
        if (selectedFirstStoryOffering < 0)
        {
            for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
            {
                AssetAnthology anthology = AssetsManager.Instance2.anthologyAssets[i];

                // The last two flags come from CanShowAnthology with false and with true, so each
                // preview is queued with both visibility answers.
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAnthologyPreview2, anthology.header.index, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", CanShowAnthology(anthology, false), CanShowAnthology(anthology, true));
            }

            for (int i = 0; i < LiveEventsManager.Instance.liveEvents.Count; i++)
            {
                RemoteConfigRecord liveEvent = LiveEventsManager.Instance.liveEvents[i];

                // Only events that are not active and allowed for the selected language are
                // queued. ShouldQueueLiveEvent runs only for these, and its side effect on
                // currentTabIndex happens once per queued event.
                if (!liveEvent.IsActive && liveEvent.IsCodeAllowed19(LanguageManager.Instance.GetSelectedLanguage()))
                {
                    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleLiveEventContent, liveEvent.Priority, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, liveEvent.Note, ShouldQueueLiveEvent(liveEvent), false);
                }
            }
        }

        // A null result means no lobby offer is available, and no offer bundle is queued.
        OfferRecord lobbyOffer = EntryRegistry2.SelectAvailableEntry("lobby", false);

        if (lobbyOffer != null)
        {
            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleLiveOfferContent, lobbyOffer.AssetIndex, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
        }

        // Lobby data, lobby data 2 and profile data are queued on every call, whichever branch ran
        // above.
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleLobbyData, 0, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
        AssetsManager.Instance2.QueueLobbyData2Bundle();
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData, 0, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);

        // Progress ranges by case: a selected first story offering uses 0.25 to 0.8, loading into
        // a story uses 0.2 to 0.9, and otherwise 0.2 to 1.0.
        if (selectedFirstStoryOffering >= 0)
        {
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgressTargets(0.25f, 0.8f);
        }
        else if (downloadMode == StoryEntryMode.loadIntoStory)
        {
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgressTargets(0.2f, 0.9f);
        }
        else
        {
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgressTargets(0.2f, 1.0f);
        }
        
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgressCutie(SpeedPreset.Normal);

        // All queued bundles start downloading here. onLobbyLoadCompleted runs on success and
        // AssetsDownloadFailedCallback on failure, so everything must be queued before this call.
        AssetsManager.Instance2.DownloadQueuedAssetBundles(onLobbyLoadCompleted, AssetsDownloadFailedCallback, false);

        // The analytics event is logged right after the download starts, not after it completes.
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldStart.ToString(), AnalyticsEventId.cdnLbyLoadPt2.ToString(), false, false);
    }

    /// <summary>
    /// Whether the bundle of a live event is to be queued with its extra flag on, according to the balance settings and the device tier.
    /// </summary>
    private bool ShouldQueueLiveEvent(RemoteConfigRecord liveEvent)
    {
        try
        {
            // Every path that returns false adds one to currentTabIndex, including the exception
            // path. Paths that return true leave it unchanged.
            if (GameBalance.Instance.IsFhvaSet())
            {
                currentTabIndex += 1;

                return false;
            }

            // Non-default events never get the flag.
            if (!liveEvent.IsDefault)
            {
                currentTabIndex += 1;

                return false;
            }

            // Either balance flag or the platform disabled flag forces true before the device tier
            // is checked.
            if (GameBalance.Instance.IsFlvaSet() || PlatformChecks.IsDisabledFlag())
            {
                return true;
            }

            // Only low end devices reach true here. Other tiers add one to currentTabIndex and get
            // false.
            if (PlatformChecks.GetCurrentTier() != DeviceTier.lowEnd)
            {
                currentTabIndex += 1;
            }

            return PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);

            currentTabIndex += 1;

            return false;
        }
    }

    /// <summary>
    /// Opens the daily return rewards window. When the portrait of the rewards has a profile pack that is not
    /// available yet, a connecting animation is shown while the portrait is loaded first.
    /// </summary>
    /// <param name="snapshot">Daily return rewards state.</param>
    private void ShowDailyReturnRewards2(CalendarSnapshot snapshot)
    {
        // While a portrait load is pending, further calls are ignored, so the window cannot be
        // queued twice.
        if (dailyRewardsPending)
        {
            return;
        }

        // MessageText holds the portrait asset name; its numeric profile pack is parsed from it,
        // and -1 is kept when the name is null or empty.
        string portraitAssetName = snapshot.MessageText;
        int profilePack = -1;

        if (portraitAssetName != null && portraitAssetName.Length > 0)
        {
            profilePack = ParseStoredInt(portraitAssetName);
        }

        // The window opens at once when there is no pack, the pack is already available, or a
        // coroutine is already running; only the remaining case waits for the portrait.
        if (profilePack < 0 || HasProfilePack(profilePack) || isCoroutineRunning)
        {
            ShowDailyReturnRewards(snapshot);

            return;
        }

        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: daily return rewards window waits for the portrait " + portraitAssetName + " (profile pack " + profilePack.ToString() + ")");

        dailyRewardsPending = true;
        // The snapshot is stored so the window can be shown with it once the portrait coroutine
        // finishes.
        dailyReturnState = snapshot;

        CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedTextById(1349), 96);

        // The previous blockingPopupOpen value is kept in isLoungeLoading2 before it is forced
        // true.
        isLoungeLoading2 = blockingPopupOpen;
        blockingPopupOpen = true;
        isLoungeOpen = true;
        isCoroutineRunning = true;

        // The coroutine handle is kept in dailyReturnCoroutine, and isCoroutineRunning stays set
        // while it runs.
        dailyReturnCoroutine = StartCoroutine(LoadAnthologySpriteRoutine(portraitAssetName, profilePack));
    }

    /// <summary>
    /// Pulses the icon of the first active filter item of the given filter.
    /// </summary>
    private void PulseFilterIcon(StoryFilter filter)
    {
        try
        {
            // Null entries and entries without a FilterItem are skipped. Only the first active
            // item whose id matches pulses.
            for (int i = 0; i < filterItemObjects.Count; i++)
            {
                FilterItem filterItem = null == filterItemObjects[i] ? null : filterItemObjects[i].GetComponent<FilterItem>();

                if (null != filterItem && filter == filterItem.id && filterItemObjects[i].activeInHierarchy)
                {
                    filterItem.PulseIcon();

                    return;
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Builds the groups shown by the EXPLORE filter, one for each entry of the explore plan that has a name
    /// in the explore text pack for the selected language.
    /// </summary>
    /// <returns>Specs for the explore groups.</returns>
    private List<CardEntry> BuildExploreSpecs()
    {
        List<CardEntry> specList = new List<CardEntry>();

        try
        {
            // A null plan, a missing manager or a missing lobby data asset yields an empty list.
            List<LobbyEntry> explorePlan = BuildExplorePlan();
            
            if (null == explorePlan || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return specList;
            }

            ExploreConceptCatalog conceptCatalog = AssetsManager.Instance2.lobbyDataAsset.GetExploreConceptCatalog();

            LanguageCode languageCode = LanguageManager.Instance.GetSelectedLanguage();

            for (int i = 0; i < explorePlan.Count; i++)
            {
                // The group name is read for the selected language. Entries without a name are
                // logged and left out, so the spec count can be smaller than the plan.
                string name = conceptCatalog.ReadExplorePartZero(explorePlan[i].Label, languageCode);

                if (string.IsNullOrEmpty(name))
                {
                    GameUtils.LogDebugIfEnabled("SceneLobbyManager2.BuildExploreSpecs() - concept " + explorePlan[i].Label + " has no name in the text pack explore tab, group skipped");

                    continue;
                }

                // Every explore spec is built with IsLocked true, Level 1 and not hidden.
                CardEntry spec = new CardEntry
                {
                    Kind = CoverTextSource.coverTextExplore,
                    Label = explorePlan[i].Label,
                    Description = ExplorePatternName,
                    FilterMode = StoryFilter.filterExplore,
                    IsLocked = true,
                    Level = 1,
                    IsHidden = false,
                    Tags = new List<int>(explorePlan[i].Tags)
                };

                specList.Add(spec);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return specList;
    }
    
    /// <summary>
    /// Whether a wardrobe item is available for a story: no item, an item of the active wardrobe mix (or the
    /// story's own wardrobe when there is no mix), or an item already visited in the lounge.
    /// </summary>
    private bool IsWardrobeItemAvailable(int wardrobeIndex, StorySaveData storyData)
    {
        // A negative index means the story asks for no item, which is always available.
        if (wardrobeIndex < 0) {
            return true;
        }

        // With a mix list, only membership counts. Without one, the story's own wardrobe matches,
        // or any item matches when the story has none (negative). Example: no mix, story wardrobe
        // 2, item 5 falls through to the lounge visit check.
        List<int> mixed = SceneStoryManager.GetActiveWardrobeMixList(storyData);

        if (null != mixed)
        {
            if (mixed.Contains(wardrobeIndex)) {
                return true;
            }
        }
        else
        {
            if (storyData.Body.WardrobeIndex == wardrobeIndex || storyData.Body.WardrobeIndex < 0) {
                return true;
            }
        }

        return SceneStoryManager.LoungeWardrobeVisited(wardrobeIndex, storyData);
    }

    private void StartLobbyLoop()
    {
        StartCoroutine(RunDailyCheckRoutine());
    }

    /// <summary>
    /// Returns the localized text of a key, or the one of the fallback key when the first is missing.
    /// </summary>
    private static string LocalizeWithFallback(string key, string fallbackKey)
    {
        // A null or empty text, or one ending with "_not_found", switches to the fallback key. The
        // fallback text is returned without the same check.
        string text = LocalizationManager2.Instance.GetLocalizedText(key);

        if (text == null || text.Length == 0 || text.EndsWith("_not_found"))
        {
            return LocalizationManager2.Instance.GetLocalizedText(fallbackKey);
        }

        return text;
    }

    /// <summary>
    /// Opens a random anthology among the ones that can be unlocked.
    /// </summary>
    private void ShowRandomFirstEpisodeReward()
    {
        // Same flow as ShowRandomAnthologyReward, but picks from the unlockable anthologies.
        List<int> anthologyIndexList = Account.Instance2.GetUnlockableAnthologies();

        if (anthologyIndexList.Count > 0)
        {
            AssetAnthologyPreview2 anthologyItem = AssetLookup.FindAnthologyPreview2(anthologyIndexList[GameUtils.RandomIntRange(0, anthologyIndexList.Count)]);

            if (null != anthologyItem)
            {
                OpenFocusItem(anthologyItem);
            }

            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnRewardFirstEpisodeClick() getting one random out of " + anthologyIndexList.Count.ToString());
        }
    }

    /// <summary>
    /// Anthologies listed in fallbackResultIds show as suggested, except those in development, on
    /// hiatus or discontinued, which keep their state. Others return their stored state unchanged.
    /// </summary>
    private StoryHintKind GetDisplayHintStatus(int anthologyIndex)
    {
        StoryHintKind anthologyPurpose = anthologyStates[anthologyIndex];

        if (fallbackResultIds.Contains(anthologyIndex))
        {
            if (StoryHintKind.hintInDevelopment != anthologyPurpose && StoryHintKind.hintOnHiatus != anthologyPurpose && StoryHintKind.hintDiscontinued != anthologyPurpose)
            {
                anthologyPurpose = StoryHintKind.hintSuggested;
            }

            return anthologyPurpose;
        }

        return anthologyPurpose;
    }
    
    /// <summary>
    /// Thin wrappers that hand back enumerators, so callers can pass them to StartCoroutine.
    /// </summary>
    private IEnumerator RunGridControllerCoroutine(GameObject gridControllerGO)
    {
        return RefreshGridLayoutIE(gridControllerGO);
    }

    private IEnumerator RunLobbyRoutine()
    {
        return new FacebookInitRoutine(0);
    }

    private void StartRefreshRoutine()
    {
        StartCoroutine(RunStartupRoutine());
    }

    /// <summary>
    /// The connecting animation is hidden before the email collect popup is shown.
    /// </summary>
    private void HideConnectingAndContinue()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        ShowEmailCollectPopup();
    }

    public void OnSearchButtonClick()
    {
        try
        {
            // Clicks are ignored while the lobby loads, is inactive or has the focus item open.
            // Otherwise isReady switches between resetting the search and opening the bar.
            if (lobbyIsLoading || !lobbyIsActive || IsFocusOpen())
            {
                return;
            }

            if (isReady)
            {
                ResetSearch();
            }
            else
            {
                ShowSearchBar(true);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private void OnDestroy()
    {
        // The static Instance is cleared only when it points to this object, and this runs outside
        // the try, so a failure releasing timers cannot leave it pointing here.
        if (this == Instance)
        {
            Instance = null;
        }

        try
        {
            // The pooled timer slots are given back before the cached text and objects are
            // cleared.
            PooledTimer.ReleaseSlot(energyTimer);
            PooledTimer.ReleaseSlot(HardTimerState);
            PooledTimer.ReleaseSlot(dailyRewardTimer);
            PooledTimer.ReleaseSlot(spinsTimer);

            dailyRewardTimer = null;
            energyTimer = null;
            HardTimerState = null;

            ClearCachedText();
            DestroyCachedObjects();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private void ClearPendingRequest()
    {
        // Dropping the filtered groups makes them be rebuilt on next use.
        filteredPatternGroups = null;
    }

    private void RefreshIfLobbyActive()
    {
        // Currency texts refresh only when the lobby is the top screen.
        if (ScreenStack.PeekScreen() != UiScreenId.screenLobby)
        {
            return;
        }

        UpdateCurrencyTexts();
    }

    private IEnumerator RunCurrencyRoutine(int currencyIndex)
    {
        return CurrencyCoroutine(currencyIndex);
    }

    /// <summary>
    /// Gives the focus to the input field of the lobby search bar, when it is open and the lobby is shown at the top.
    /// </summary>
    private void FocusLobbySearchBar()
    {
        try
        {
            // Each guard quietly skips the focus: no search bar or input field, bar inactive,
            // lobby busy or inactive, focus item open, search not ready, another screen on top, a
            // popup open, or the content scrolled to offsetMax.y of 256 or more.
            if (null == lobbySearchBar || null == lobbySearchBar.inputField || !lobbySearchBar.gameObject.activeInHierarchy)
            {
                return;
            }

            if (lobbyIsLoading || !lobbyIsActive || IsFocusOpen() || !isReady)
            {
                return;
            }

            if (ScreenStack.PeekScreen() != UiScreenId.screenLobby || CommonUserInterface.Instance.AnyGenericPopupIsActive())
            {
                return;
            }

            if (null != scrollView0Content && scrollView0Content.offsetMax.y >= 256f)
            {
                return;
            }

            // Any previous selection is cleared before the input field is selected and activated,
            // so the caret goes to the search field.
            ClearSearchBarSelection();
            lobbySearchBar.inputField.Select();
            lobbySearchBar.inputField.ActivateInputField();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private IEnumerator RunLobbyTimer()
    {
        return new LobbyTimerCoroutine(0) { owner = this };
    }

    /// <summary>
    /// Fills the results with the visible (or unlocked) candidates, except the one with the excluded label, sorted by rank.
    /// </summary>
    private static void FilterAndSortItems(List<FilterCandidate> candidates, bool useVisibility, string excludedLabel, List<FilterCandidate> results)
    {
        // The results list is cleared first, so a caller can reuse the same list between calls.
        results.Clear();

        for (int i = 0; i < candidates.Count; i++)
        {
            FilterCandidate candidate = candidates[i];

            // The flag chooses the test: IsVisible when useVisibility is true, otherwise IsLocked.
            if (useVisibility ? candidate.IsVisible : candidate.IsLocked)
            {
                // A null excludedLabel keeps every candidate. Otherwise the label comparison
                // ignores case, so "Drama" also excludes "drama".
                if (excludedLabel == null || !string.Equals(candidate.Label, excludedLabel, StringComparison.OrdinalIgnoreCase))
                {
                    results.Add(candidate);
                }
            }
        }

        // List.Sort is not stable, so candidates with equal rank may not keep their input order.
        results.Sort(CompareByRankDescending);
    }

    /// <summary>
    /// Shows the favorites filter, creating its filter item when it does not exist yet.
    /// </summary>
    public void OnFavoritesActivate()
    {
        StoryFilter filter = StoryFilter.filterFavorites;
        FilterItem[] filterItems = scrollView2Controller.GetComponentsInChildren<FilterItem>(true);

        // An existing favorites item is reused and shown again. Only when none exists, including
        // inactive ones, is a new item created below.
        if (Array.Exists(filterItems, item => item.id == StoryFilter.filterFavorites))
        {
            foreach (FilterItem filterItem in filterItems)
            {
                if (filterItem.id != filter)
                {
                    continue;
                }

                filterItem.gameObject.SetActive(true);

                foreach (GridController gridController in scrollView0Controller.GetComponentsInChildren<GridController>(true))
                {
                    // Only ungrouped grids of the favorites filter get the focused anthology's
                    // thumbnail.
                    if (gridController.filter != filter || IsGroupedFilter(filter))
                    {
                        continue;
                    }

                    // An empty grid turns the favorites toggle on.
                    if (gridController.transform.childCount == 0)
                    {
                        filterItem.toggle.isOn = true;
                    }

                    int currentAnthologyIndex = focusItem.GetComponent<FocusItem>().currentAnthologyIndex;

                    if (!gridController.gameObject.activeSelf)
                    {
                        // An inactive grid is activated and the canvases updated before the
                        // thumbnail is created, then hidden again when the toggle is off, so the
                        // grid keeps its visibility.
                        gridController.gameObject.SetActive(true);
                        Canvas.ForceUpdateCanvases();

                        InstantiateThumbnailItem(focusItem.GetComponent<FocusItem>().currentAnthologyIndex, gridController.gameObject, filter);

                        foreach (Transform child in gridController.transform)
                        {
                            // The focused anthology's thumbnail is moved to the front of the grid.
                            if (focusItem.GetComponent<FocusItem>().currentAnthologyIndex == child.GetComponent<ThumbnailItem>().index)
                            {
                                child.SetAsFirstSibling();
                            }
                        }

                        if (!filterItem.toggle.isOn)
                        {
                            gridController.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        InstantiateThumbnailItem(currentAnthologyIndex, gridController.gameObject, filter);

                        foreach (Transform child in gridController.transform)
                        {
                            if (focusItem.GetComponent<FocusItem>().currentAnthologyIndex == child.GetComponent<ThumbnailItem>().index)
                            {
                                child.SetAsFirstSibling();
                            }
                        }
                    }
                }

                // The favorites grid refreshes once for each matching filter item.
                RefreshFavoritesGrid(true);
            }

            return;
        }

        GameObject newFilterItem = Instantiate(filterItemPrefab, filterItemsParent);
        // The new item is added to filterItemObjects, so PulseFilterIcon can find it. It joins the
        // toggle group before being turned on, so switching it on goes through the group.
        filterItemObjects.Add(newFilterItem);
        newFilterItem.GetComponent<Toggle>().group = toogleGroupOnFilterItemsParent;
        newFilterItem.GetComponent<FilterItem>().SetContent(filter, HandleOperationComplete, scrollView2Controller);
        newFilterItem.transform.SetAsFirstSibling();
        newFilterItem.GetComponent<Toggle>().isOn = true;
    }

    public void ShowPurchaseFailedPopup()
    {
        // Nothing is shown when the offerwall is disabled.
        if (!offerwallEnabled)
        {
            return;
        }

        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(
            LocalizationManager2.Instance.GetDecoratedText("avatarstitle"),
            LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText(""),
            LocalizationManager2.CreateLoggedInstance().GetDecoratedText("OnPurchaseFailed"),
            UiScreenId.popupPurchaseFailed, 907f, -35);
    }

    /// <summary>
    /// Returns the reward name of a currency, darkened for the bright theme and prefixed when asked.
    /// </summary>
    private static string FormatLabelText(int currencyIndex, bool addPrefix)
    {
        string text = OfferwallRewards.GetRewardName(currencyIndex);
        // Only currency indices 3 and 4 are darkened, and only in the bright theme. Every ">" in
        // the name gets the color attribute, so each tag in it changes.
        bool isDarkenedCurrency = 3 == currencyIndex || 4 == currencyIndex;
        bool isBrightTheme = Account.Instance2 != null && Account.Instance2.GetBrightness() == ThemeVariant.bright;

        if (isDarkenedCurrency && isBrightTheme)
        {
            text = text.Replace(">", " color=#000000>");
        }

        // The prefix is added after the color replacement, so any ">" it contains is left
        // untouched. Only index 4 with addPrefix gets it.
        if (addPrefix && 4 == currencyIndex)
        {
            text = HighlightPrefix + text;
        }

        return text;
    }

    private void RefreshAndUpdateLayout()
    {
        SetPendingRefresh(isLoungeCollapsed);
        OnLoungeOpenRequested();
    }

    private void HandleLobbyFocusRefresh()
    {
        // The popup flag is read and cleared before the screen check, so it is used up even when
        // the lobby is not on top and the rewards popover is not shown.
        bool showRewards = popupShownThisSession;
        popupShownThisSession = false;

        if (ScreenStack.PeekScreen() != UiScreenId.screenLobby)
        {
            return;
        }

        UpdateCurrencyTexts();

        if (showRewards)
        {
            ShowRewardsPopover();
        }
    }

    /// <summary>
    /// Stops loading the live profile themes, aborting the downloads in flight.
    /// </summary>
    private void StopLiveProfileThemesLoading()
    {
        // The stop flag is set before the coroutine is stopped and downloads are aborted.
        liveProfileThemesStopRequested = true;

        if (panelCoroutine != null)
        {
            StopCoroutine(panelCoroutine);
            panelCoroutine = null;
        }

        // The abort runs only when a background theme is pending, theme ids are listed and the
        // asset manager is busy. isLiveProfileThemeDownloading is set before
        // ForceStopAllOperations is called.
        if (isLiveProfileThemeBackgroundPending && liveProfileThemeIds.Count > 0 && AssetsManager.Instance2.IsBusy())
        {
            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnLiveProfileThemesLoaderStop(): aborting the in-flight live profile themes " + JoinIntList(liveProfileThemeIds));

            isLiveProfileThemeDownloading = true;
            AssetsManager.Instance2.ForceStopAllOperations();
        }

        // Filter state, failure counts, blocked themes and the blocking popup flag reset only when
        // the profile window is not active.
        if (!ProfileItem2.profileWindowActive && isFilterActive)
        {
            isFilterActive = false;
            themeFailureCounts.Clear();
            blockedThemes.Clear();
            blockingPopupOpen = false;
        }
    }

    private IEnumerator RunDailyCheckRoutine()
    {
        return PreloadCutsceneRoutine();
    }

    /// <summary>
    /// Joins the non-empty parts and the suffix with bullets.
    /// </summary>
    public static string BuildSharedPitchLine(string[] parts, string suffix)
    {
        string line = "";

        if (parts != null)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                // Null and empty parts are skipped. Example: parts ["A", null, "", "B"] with
                // suffix "C" give "A • B • C". A null array gives just the suffix, and empty
                // inputs give "".
                if (parts[i] != null && parts[i].Length != 0)
                {
                    line = line + (0 < line.Length ? " • " : "") + parts[i];
                }
            }
        }

        if (suffix != null && 0 < suffix.Length)
        {
            line = line + (0 < line.Length ? " • " : "") + suffix;
        }

        return line;
    }

    /// <summary>
    /// Raises the success event of the avatar screen offer when its pass still has time left, then clears the current entry.
    /// </summary>
    private void CheckAvatarScreenOffer()
    {
        // The success event is dispatched only when the pass found for the current avatar screen
        // entry's SKU still has time left. ClearCurrent runs on every path.
        if (EntryRegistry2.PeekByName("none") != null && EntryRegistry2.PeekCurrentEntry("asp").Kind == 0)
        {
            PassProductInfo passInfo = EntryRegistry.FindEntryByNameFromStart(EntryRegistry2.PeekCurrentNamed("CLIENT.SCREEN.AVATAR.").IapSku);

            if (passInfo != null && passInfo.HasAnyTimeLeft())
            {
                EventDispatcher.Instance.Dispatch(EntryRegistry2.PeekCurrentEntry("itemstitle").OnSuccessEvent, 1235f);
            }
        }

        EntryRegistry2.ClearCurrent();
    }

    /// <summary>
    /// Sets the cover texts of every cover card of the rows.
    /// </summary>
    private void ApplyCoverTexts()
    {
        try
        {
            for (int i = 0; i < rowGroups.Count; i++)
            {
                CardGroup group = rowGroups[i];

                // Null groups, groups without a root and null covers are skipped.
                if (group == null || null == group.Root)
                {
                    continue;
                }

                for (int j = 0; j < group.Covers.Count; j++)
                {
                    CoverCardItem cover = group.Covers[j];

                    if (null == cover)
                    {
                        continue;
                    }

                    int groupIndex = cover.GetGroupIndex();

                    // A cover whose group index is outside the entries is left as is. So is one
                    // for which TryGetCoverText returns false, which keeps its earlier texts.
                    if (groupIndex >= 0 && groupIndex < group.Entries.Count)
                    {
                        string title = "";
                        string subtitle = "";

                        if (TryGetCoverText(group.Entries[groupIndex], out title, out subtitle))
                        {
                            cover.SetCoverTexts(title, subtitle);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private void OnOfferwallRewardsResult()
    {
        // The unlinked count is only logged. The credited count alone decides the countdown: 1
        // when anything was credited, otherwise 2.
        if (offerwallRewardsUnlinked > 0)
        {
            GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OnBackendGetOfferwallRewardsSuccess() - the backend unlinked the inbox (" + offerwallRewardsUnlinked.ToString() + ")");
        }

        if (offerwallRewardsCredited > 0)
        {
            energyCountdownSeconds = 1;

            return;
        }

        energyCountdownSeconds = 2;
    }

    private bool IsHintUnavailable(string hint)
    {
        // The comparison is against the enum names and is case-sensitive. These are the same three
        // kinds that GetDisplayHintStatus keeps from being shown as suggested.
        return StoryHintKind.hintInDevelopment.ToString().Equals(hint)
            || StoryHintKind.hintOnHiatus.ToString().Equals(hint)
            || StoryHintKind.hintDiscontinued.ToString().Equals(hint);
    }

    private IEnumerator RunOfferwallRoutine()
    {
        return new DelayedLobbyRoutine(0) { owner = this };
    }
}
