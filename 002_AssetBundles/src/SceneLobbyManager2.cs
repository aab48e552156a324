/*
 * Builds the lobby's story filter tabs and the ordered list of search candidates, and opens the
 * character lounge after a chain of checks, using flags shared across several handlers. A lounge
 * request consumes one-shot flags into isLoungeReady and isLoungeCollapsed, marks isLoungeLoading
 * and asks for the premium choices history. The events wired in RegisterLoungeListeners then carry
 * loading on until LobbyLoungePart2 hands characters and environments to the lounge scene or rolls
 * the lobby back. Offerwall and exchange clicks end in localized popups keyed by UiScreenId, with
 * the pending offerwall row read once and reset to -1. DumpSearchState reads the search,
 * filter-chip and grid state into one text line for debugging without changing any of it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    private void ShowExchangeLockedPopup(int tile)
    {
        // A negative tier means the tile maps to no exchange tier, so the generic
        // offerwall-unavailable popup is shown instead; that popup itself does nothing while
        // offerwallEnabled is false.
        int tier = ResolveAssetBundleIndex(tile);
        if (tier < 0) { OnOfferwallRowClickNotAvailable(); return; }
        // Text 1375 names a single pass. For tier 0 it is replaced on the next line by text 1382,
        // which names the passes for tier and tier + 1 (0 and 1).
        string msg = LocalizationManager2.Instance.GetLocalizedTextById(1375).Replace("{pass}", ExchangePassLine(tier));
        if (tier < 1) msg = LocalizationManager2.Instance.GetLocalizedTextById(1382).Replace("{pass1}", ExchangeTierLine(tier)).Replace("{pass2}", ExchangeTierLine(tier + 1));
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: exchange locked popup for tile " + tile + " (tier " + tier + ")");
        // CloseRewardsPopover and OnLobbyEnterHook are passed as the two button callbacks, next to
        // the localized footer-passes label and the "later" label.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), msg, LocalizationManager2.Instance.GetLocalizedTextById(footerPassesTextIndex), LocalizationManager2.Instance.GetLocalizedText("later"), CloseRewardsPopover, OnLobbyEnterHook, UiScreenId.popupExchangeLocked, 0f, 28);
    }

    private void StartLobbyCoroutine()
    {
        StartCoroutine(WaitForLobbyReadyRoutine());
    }

    /// <summary>
    /// Only reads state, so it can be called at any time for diagnostics. Any exception is logged
    /// and appended as an EXCEPTION line, and the text gathered up to that point is still returned.
    /// </summary>
    public string DumpSearchState()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        try
        {
            // A null cachedText is printed as an empty pending string so the dump keeps its shape.
            sb.Append("LobbySearch dump: active=" + isSearchActive + " query='" + lastSearchQuery + "' pending='" + (cachedText == null ? "" : cachedText) + "'");
            sb.Append(" candidates=" + searchCandidateIds.Count + " results=" + searchResultIndices.Count + " padded=" + fallbackResultIds.Count);
            sb.Append(" scenario=" + filterState + " lastFilter=" + PlayerPrefs.GetString("lastFilter", "") + " lobbyIsLoading=" + lobbyIsLoading + " focusOpened=" + FocusItem.isFocusOpened);
            sb.Append(" barAvailable=" + (null != lobbySearchBar && lobbySearchBar.gameObject.activeSelf) + " barText='" + (null == lobbySearchBar ? "" : lobbySearchBar.GetText()) + "'");
            sb.Append("\nresults=");
            // Each result index is tagged "(pad)" when it also appears in fallbackResultIds, which
            // separates real matches from padding entries.
            for (int i = 0; i < searchResultIndices.Count; i++)
                sb.Append(searchResultIndices[i] + (fallbackResultIds.Contains(searchResultIndices[i]) ? "(pad)" : "") + " ");
            string chipState = "none";
            // The chip state reads as visibility/toggle/sibling index/child count, for example
            // "parked/off/sibling7/8" after ParkSearchFilterItem has moved the chip to the end of
            // eight filter items.
            if (null != filterItemInstance)
                chipState = (filterItemInstance.activeSelf ? "shown" : "parked") + "/" + (filterItemInstance.GetComponent<Toggle>().isOn ? "on" : "off") + "/sibling" + filterItemInstance.transform.GetSiblingIndex() + "/" + filterItemsParent.childCount;
            sb.Append("\nchip=" + chipState + " filterItems=" + filterItemObjects.Count);
            int liveSearchParents = 0, liveSearchCards = 0, liveParentCards = 0, liveNullSmall = 0, emptyParents = 0;
            for (int i = 0; i < filterGrids.Count; i++)
            {
                if (null == filterGrids[i]) continue;
                liveParentCards += filterGrids[i].transform.childCount;
                // Grouped filters nest their cards below row objects, so the direct child count is
                // taken back out and replaced by every ThumbnailItem found in the subtree,
                // inactive ones included.
                if (IsGroupedFilter(filterGrids[i].GetComponent<GridController>().filter))
                {
                    liveParentCards -= filterGrids[i].transform.childCount;
                    liveParentCards += filterGrids[i].GetComponentsInChildren<ThumbnailItem>(true).Length;
                }
                if (filterGrids[i].transform.childCount == 0) emptyParents++;
                // Only grids for the search filter list their cards. A child without a
                // ThumbnailItem prints "?" instead of an index.
                if (StoryFilter.filterSearch == filterGrids[i].GetComponent<GridController>().filter)
                {
                    liveSearchParents++;
                    liveSearchCards += filterGrids[i].transform.childCount;
                    sb.Append("\nsearch grid " + (filterGrids[i].activeSelf ? "shown" : "hidden") + " cards=");
                    for (int j = 0; j < filterGrids[i].transform.childCount; j++)
                    {
                        ThumbnailItem ti = filterGrids[i].transform.GetChild(j).GetComponent<ThumbnailItem>();
                        sb.Append((null == ti ? "?" : ti.index.ToString()) + " ");
                    }
                }
            }
            for (int i = 0; i < listThumbnails.Count; i++)
                if (null == listThumbnails[i]) liveNullSmall++;
            int lastChild = scrollView0Content.childCount;
            // -1 marks an empty scrollView0Content, which keeps it apart from a last child that
            // has zero cards.
            int lastCards = lastChild > 0 ? scrollView0Content.GetChild(lastChild - 1).childCount : -1;
            sb.Append("\nsmallItemsParents=" + filterGrids.Count + " searchParents=" + liveSearchParents + " searchCards=" + liveSearchCards + " parentCards=" + liveParentCards + " smallItems=" + listThumbnails.Count + " nullSmallItems=" + liveNullSmall + " emptyParents=" + emptyParents + " scrollView0Content children=" + lastChild + " lastChildCards=" + lastCards);
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
            sb.Append("\nEXCEPTION " + ex.Message);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the chosen target label, or null when there are no cached candidates for plannedId
    /// or no weighted pick succeeds. actionsOut is cleared first, so it is empty on a null return
    /// and otherwise holds at most six distinct labels.
    /// </summary>
    private string CollectFilterKeys(int plannedId, List<string> actionsOut)
    {
        actionsOut.Clear();
        List<FilterCandidate> cands = GetCachedGenres(plannedId);
        if (cands == null || cands.Count == 0) return null;

        // unplayedCandidates and fallbackCandidates are shared fields reused as output buffers, so
        // every later FilterAndSortItems call refills the list the next pick reads.
        FilterAndSortItems(cands, true, null, unplayedCandidates);
        FilterCandidate target = PickWeightedEntry(unplayedCandidates, 0);
        // When the true-flag pass yields no pick, the false-flag pass gives a second chance before
        // giving up.
        if (target == null)
        {
            FilterAndSortItems(cands, false, null, fallbackCandidates);
            target = PickWeightedEntry(fallbackCandidates, 0);
        }
        if (target == null) return null;

        // The target's label is passed to this pass. Its weighted pick goes first in actionsOut,
        // and the remaining entries fill the list up to four labels, skipping duplicates.
        FilterAndSortItems(cands, false, target.Label, fallbackCandidates);
        FilterCandidate nextUp = PickWeightedEntry(fallbackCandidates, 0);
        if (nextUp != null)
            actionsOut.Add(nextUp.Label);
        for (int i = 0; i < fallbackCandidates.Count && actionsOut.Count < 4; i++)
            if (!actionsOut.Contains(fallbackCandidates[i].Label))
                actionsOut.Add(fallbackCandidates[i].Label);

        // This second true-flag pass tops the list up to six labels. When the target is new, other
        // new candidates are skipped so that at most one new entry comes with it.
        FilterAndSortItems(cands, true, target.Label, unplayedCandidates);
        for (int i = 0; i < unplayedCandidates.Count && actionsOut.Count < 6; i++)
        {
            if (target.IsNew && unplayedCandidates[i].IsNew) continue;
            if (!actionsOut.Contains(unplayedCandidates[i].Label))
                actionsOut.Add(unplayedCandidates[i].Label);
        }

        return target.Label;
    }

    public void OnCardsVolSaleClick()
    {
        // Setting the count to -1 makes the next comparison with a real offer count see a change.
        lastKnownOfferCount = -1;
        Account.Instance2.CommitCurrentStory();
        // blockingPopupOpen stays set while the connecting animation runs. FinishAvatarClick is
        // one of the places that clears it.
        blockingPopupOpen = true;
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        // Without a populated sheet table the drop chances balance is requested first; otherwise a
        // basic sync is enough. Both routes report success to onBackendGetDropChancesSuccess2.
        if (!SheetTable.Instance.IsPopulated())
        {
            BackendOperationsManager.Instance2.RequestGetDropChancesBalance(onBackendGetDropChancesSuccess2, onBackendGetDropChancesException2);
            return;
        }
        BackendOperationsManager.Instance2.RequestBasicSync(onBackendGetDropChancesSuccess2, onBackendGetDropChancesSuccess2, false);
    }

    /// <summary>
    /// Rebuilds searchCandidateIds from scratch: eligible ids from the account's ready list come
    /// first in their given order, followed by all other eligible anthology ids in descending
    /// order. An exception is logged and leaves whatever was collected before it.
    /// </summary>
    private void RebuildSearchCandidates()
    {
        searchCandidateIds.Clear();
        try
        {
            List<int> recencyAnthologyIds = Account.Instance2.GetReadyIds();
            if (recencyAnthologyIds != null)
            {
                for (int k = 0; k < recencyAnthologyIds.Count; k++)
                {
                    // The Contains checks keep each id once even when the ready list or the asset
                    // list repeats it.
                    if (IsAnthologyEligible(recencyAnthologyIds[k]) && !searchCandidateIds.Contains(recencyAnthologyIds[k]))
                        searchCandidateIds.Add(recencyAnthologyIds[k]);
                }
            }

            List<int> remainingAnthologyIds = new List<int>();
            for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
            {
                if (null == AssetsManager.Instance2.anthologyAssets[i])
                    continue;
                int anthologyId = AssetsManager.Instance2.anthologyAssets[i].header.index;
                if (IsAnthologyEligible(anthologyId) && !searchCandidateIds.Contains(anthologyId) && !remainingAnthologyIds.Contains(anthologyId))
                {
                    // Insertion sort into descending order: the id goes before the first smaller
                    // entry, or at the end. Inserting 7 into [9, 5] stops at j = 1 and gives [9,
                    // 7, 5], while 3 finds no smaller entry and is appended.
                    int insertIndex = remainingAnthologyIds.Count;
                    for (int j = 0; j < remainingAnthologyIds.Count; j++)
                    {
                        if (anthologyId > remainingAnthologyIds[j])
                        {
                            insertIndex = j;
                            break;
                        }
                    }
                    remainingAnthologyIds.Insert(insertIndex, anthologyId);
                }
            }
            searchCandidateIds.AddRange(remainingAnthologyIds);
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    public void OnOfferwallRowClickNotAvailable()
    {
        // With the offerwall turned off, the click ends silently and no popup appears.
        if (!offerwallEnabled) return;
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedTextById(1337), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupOfferwallUnavailable, 0f, 28);
    }

    void HandlePlayClick()
    {
        OnPlayClickStart();
    }

    /// <summary>
    /// Second stage of opening the lounge. It needs the lounge scene manager and the current story
    /// save, and either loads both into the lounge or undoes the loading state so the lobby stays
    /// usable.
    /// </summary>
    private void LobbyLoungePart2()
    {
        SceneLoungeManager loungeManager = AssetsManager.Instance2.GetSceneLoungeManager(0);
        StorySaveData saveData = Account.Instance2.ResolveCurrentStory();
        // On this bail-out the pending lounge character and look are cleared and isLoungeLoading
        // is reset, so a later request is not ignored as already loading.
        if (null == loungeManager || saveData == null)
        {
            GameUtils.LogDebugIfOn("SceneLobbyManager2.LobbyLoungePart2(), lounge scene or save missing");
            isLoungeLoading = false;
            SceneLoungeManager.SetPendingLoungeCharacter(null);
            SceneLoungeManager.SetPendingLoungeLook(null);
            CommonUserInterface.Instance.GetFader().FadeOut(null);
            return;
        }

        // With no eligible characters the lobby is restored in full: the popup is shown, the
        // particles are played again, the one-shot mode flags are cleared and the scene is rebuilt
        // by BuildSceneRoutine.
        if (lookEntries.Count == 0)
        {
            GameUtils.LogDebugIfOn("SceneLobbyManager2.LobbyLoungePart2(), no eligible lounge characters");
            isLoungeLoading = false;
            SceneLoungeManager.SetPendingLoungeCharacter(null);
            SceneLoungeManager.SetPendingLoungeLook(null);
            CommonUserInterface.Instance.GetFader().FadeOut(null);
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0f, 28);
            for (int i = 0; i < lobbyParticles.Count; i++)
            {
                if (null != lobbyParticles[i])
                {
                    lobbyParticles[i].gameObject.SetActive(true);
                    lobbyParticles[i].Play();
                }
            }
            isLoungeReady = false;
            isLoungeCollapsed = false;
            StartCoroutine(BuildSceneRoutine());
            return;
        }

        EventDispatcher.Instance.Dispatch("OnNeedToDeactivateFocusItemCloseButton", 0f);
        DisableLobbyCameras2();
        DisableCanvases();
        // Particles are cleared before being disabled so no leftover particles show when the lobby
        // returns.
        for (int i = 0; i < lobbyParticles.Count; i++)
        {
            if (null != lobbyParticles[i])
            {
                lobbyParticles[i].Clear();
                lobbyParticles[i].gameObject.SetActive(false);
            }
        }

        LoadSuggestedCards(saveData);
        // The mode flags captured in OnLoungeOpenRequested are handed over before
        // SetLoungeCharacters, so the lounge receives them together with its characters.
        SceneLoungeManager.SetPendingLoungeMode(isLoungeReady, isLoungeCollapsed);
        SceneLoungeManager.SetPendingLoungeLoveInterestsStripHidden(isLoungeExpanded);
        loungeManager.SetLoungeCharacters(lookEntries);

        // groupIndices is read in step with environmentNames, so it needs at least as many
        // entries. A back environment is required for each name; the front one is optional and
        // goes into the same group slot.
        for (int i = 0; i < environmentNames.Count; i++)
        {
            StoryEnvironmentManager contextData = FindEnvironmentByName(backEnvironmentList, environmentNames[i], saveData);
            if (null == contextData)
            {
                GameUtils.LogDebugIfOn("SceneLobbyManager2.LobbyLoungePart2(), lounge environment not found:" + environmentNames[i]);
                continue;
            }
            loungeManager.SetLoungeEnvironment(groupIndices[i], contextData.gameObject);

            StoryEnvironmentManager transitionContextData = FindEnvironmentByName(frontEnvironmentList, environmentNames[i], saveData);
            if (null != transitionContextData)
                loungeManager.SetLoungeEnvironment(groupIndices[i], transitionContextData.gameObject);
        }

        loungeManager.Show(false);
        AudioManager.SharedInstance.FadeMusic(1f, 1f);
    }

    private void UpdateFreeDiamondsNotification()
    {
        PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        // Without an active game pass the reward is shown unmultiplied. For example, a base value
        // of 5 with a pass multiplier of 2 shows "+10".
        int incentAdMultiplier = 1;
        if (null != passInfo)
        {
            // The last argument is true when the account's CoinLimit is 1.
            incentAdMultiplier = GameBalance.Instance.GetPurchaseSlotValueAlt(
                GameBalance.Instance.GetGpskuWithSuffix(passInfo.PassType),
                GamePassBalanceKey.gpbpIncentAdMultiplier,
                1 == Account.Instance2.CoinLimit);
        }

        notificationFreeDiamondsText.text = "+" + (GameBalance.Instance.GetIahcValue(0) * incentAdMultiplier);
        notificationFreeDiamondsText.SetText("+" + (GameBalance.Instance.GetIahcValue(0) * incentAdMultiplier), true);
    }

    private void PulseSearchFilterChip()
    {
        try
        {
            // Only a chip that is actually visible in the hierarchy is pulsed, so a parked or
            // hidden chip is left alone.
            if (null == filterItemInstance || !filterItemInstance.activeInHierarchy) return;
            FilterItem filterItem = filterItemInstance.GetComponent<FilterItem>();
            if (null != filterItem) filterItem.PulseIcon();
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void RegisterLoungeListeners()
    {
        // The lounge flow runs through these events: the open request, asset bundle folder init,
        // asset download success or failure, and the premium choices history result requested at
        // the end of OnLoungeOpenRequested. The lounge-left event brings the lobby back through
        // OnLobbyShown.
        EventDispatcher.Instance.Subscribe(onLobbyLoungeOpenRequested, OnLoungeOpenRequested);

        EventDispatcher.Instance.Subscribe(onLobbyLoungeAssetBundleFolderInitializeSuccess, StartLoadingLobbyAssets);
        EventDispatcher.Instance.Subscribe(onLobbyLoungeAssetsDownloadSuccess, StopLobbyAndFadeIn);
        EventDispatcher.Instance.Subscribe(onLobbyLoungeAssetsDownloadFailed, HandleLoungeDownloadFailed);
        EventDispatcher.Instance.Subscribe("OnLoungePremiumChoicesHistorySuccess", TryFinishPendingLoad);
        EventDispatcher.Instance.Subscribe("OnLoungePremiumChoicesHistoryException", OnLoungeLoadFailed);
        EventDispatcher.Instance.Subscribe(SceneLoungeManager.onLoungeScreenLeft, OnLobbyShown);
    }

    /// <summary>
    /// The explore tab shows when lobby data is present and explore-ready, has explore texts for
    /// the selected language, and at least one planned concept has a non-empty name in that
    /// language. Any exception hides the tab.
    /// </summary>
    private bool ExploreTabAvailable()
    {
        try
        {
            if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
                return false;
            if (!AssetsManager.Instance2.lobbyDataAsset.IsExploreReady())
                return false;
            if (!AssetsManager.Instance2.lobbyDataAsset.HasExploreTexts(LanguageManager.Instance.GetSelectedLanguage()))
                return false;
            List<LobbyEntry> exploreTabPlanned = BuildExplorePlan();
            if (exploreTabPlanned == null || exploreTabPlanned.Count == 0)
                return false;
            ExploreConceptCatalog lobbyRows = AssetsManager.Instance2.lobbyDataAsset.GetExploreCatalog();
            LanguageCode language = LanguageManager.Instance.GetSelectedLanguage();
            for (int planIndex = 0; planIndex < exploreTabPlanned.Count; planIndex++)
            {
                string storyName = lobbyRows.ReadExplorePartZero(exploreTabPlanned[planIndex].Label, language);
                if (storyName != null && storyName.Length > 0)
                    return true;
            }
            GameUtils.LogDebugIfEnabled("SceneLobbyManager2.ExploreTabAvailable() - no planned concept has a name in the text pack explore tab (older text pack bundle?), tab hidden");
            return false;
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
            return false;
        }
    }

    private bool IsGamePassLevelReached(int secondSlotGamePass)
    {
        // Until the entry registry has synced, the level counts as not reached even if a pass
        // would later be found.
        if (!EntryRegistry.IsSyncComplete())
            return false;
        PassProductInfo progressionRow = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        if (progressionRow == null)
            return false;
        // PassType is compared as an ordered level, so any active pass at or above the requested
        // level qualifies.
        return progressionRow.PassType >= secondSlotGamePass;
    }

    private void FinishAvatarClick()
    {
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
        CommonUserInterface.Instance.GetFader().FadeIn(OnAvatarClickPart2);
        // Indexing starts at 1, so the first particle system keeps playing while the others stop.
        for (int i = 1; i < lobbyParticles.Count; i++) { if (null != lobbyParticles[i]) lobbyParticles[i].Stop(); }
        ResetLoadCounters();
        blockingPopupOpen = false;
    }

    private void SetSearchBarAlpha2(float normalizedAlpha)
    {
        if (null != lobbySearchBar && null != lobbySearchBar.canvasGroup)
        {
            // Alpha is clamped to 0..1, so a value of 1.4 gives full opacity. Nothing happens if
            // the bar or its canvas group is missing.
            lobbySearchBar.canvasGroup.alpha = Mathf.Clamp01(normalizedAlpha);
            lobbySearchBar.canvasGroup.blocksRaycasts = normalizedAlpha >= 0.999f;
        }
    }

    private void ShowBackendErrorPopup5()
    {
        // The device id is added in parentheses after the error text.
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
    }

    /// <summary>
    /// Hides the search filter chip and forces it off without firing its toggle listeners, then
    /// moves it after every other filter item. DumpSearchState reports the result as "parked".
    /// </summary>
    private void ParkSearchFilterItem()
    {
        try
        {
            if (null == filterItemInstance) return;
            StopFilterPulse();
            if (filterItemInstance.activeSelf)
                filterItemInstance.SetActive(false);
            Toggle toggle = filterItemInstance.GetComponent<Toggle>();
            if (null != toggle && toggle.isOn)
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.ParkSearchFilterItem() - chip still on after restore (restore target missing?), forcing off");
                // SetIsOnWithoutNotify avoids calling OnFilterSelected, so forcing the chip off
                // does not change the selected filter.
                toggle.SetIsOnWithoutNotify(false);
                filterItemInstance.GetComponent<FilterItem>().SetInactiveText();
            }
            filterItemInstance.transform.SetAsLastSibling();
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Rebuilds the filter tab row in a fixed order, skipping filters that are unavailable or would
    /// be empty. The remembered last filter is selected, or the first tab when none matches, and
    /// the selected tab is centered by a coroutine.
    /// </summary>
    private void BuildFilterItems()
    {
        ClearRowGroups();
        ClearLobbyEntries();
        ResetCachedSelection();
        Transform toggleToTurnOn = null;
        foreach (StoryFilter filterMenuKey in new StoryFilter[]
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
        })
        {
            if (!IsFilterAvailable(filterMenuKey)) continue;
            // The starter tab is dropped once lobby data is available. Top rated needs at least
            // two reserved ids and explore still locked.
            if (StoryFilter.filterStarter == filterMenuKey && IsLobbyDataAvailable()) continue;
            if (StoryFilter.filterTopRated == filterMenuKey && Account.Instance2.GetReservedIds().Count < 2) continue;
            if (StoryFilter.filterTopRated == filterMenuKey && IsExploreUnlocked()) continue;
            if (StoryFilter.filterMostPopular == filterMenuKey && EntryLoader.FilteredEntries.Count == 0) continue;
            // Continue playing stays when there is partial progress or any unlocked anthology;
            // only when both counts are zero is it skipped.
            if (StoryFilter.filterContinuePlaying == filterMenuKey && CountPartialProgress() == 0 && CountUnlockedAnthologies() == 0) continue;
            if (StoryFilter.filterCompleted == filterMenuKey) continue;
            if (StoryFilter.filterFavorites == filterMenuKey && Account.Instance2.GetLoadedAssetIds(AssetsManager.Instance2.anthologyAssets).Count == 0) continue;
            GameObject filterItem = Instantiate<GameObject>(filterItemPrefab, filterItemsParent);
            filterItemObjects.Add(filterItem);
            filterItem.GetComponent<Toggle>().group = toogleGroupOnFilterItemsParent;
            // The remembered option is compared with the enum name, so a renamed StoryFilter
            // member would no longer match and the first tab would be chosen instead.
            if (filterMenuKey.ToString() == GetLastFilterOption())
                toggleToTurnOn = filterItem.transform;
            filterItem.GetComponent<FilterItem>().SetContent(filterMenuKey, new UnityAction<StoryFilter>(OnFilterSelected), scrollView2Controller);
        }
        try
        {
            if (null == toggleToTurnOn && filterItemObjects.Count > 0)
                toggleToTurnOn = filterItemObjects[0].transform;
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        FilterAddGlow = StartCoroutine(CenterFilterItemRoutine(toggleToTurnOn));
    }

    private void HandleOfferwallPrepareResult()
    {
        // The pending row is consumed and reset to -1 before any branch runs, so each prepare
        // result is handled once.
        int tile = pendingOfferwallRow;
        pendingOfferwallRow = -1;
        // 0 leads on to the offer flow, 3 shows the cooldown popup, and any other value shows the
        // unavailable popup. The connecting animation is hidden on every path except the one that
        // starts CurrencyFlowRoutine.
        if (offerwallPrepareResult == 0)
        {
            if (!OfferwallManagerTJ.Exists())
            {
                CommonUserInterface.Instance.HideConnectingAnimation();
                OnOfferwallRowClickNotAvailable();
                return;
            }
            if (Account.Instance2.GetRemainingCooldown(tile) > 0)
            {
                CommonUserInterface.Instance.HideConnectingAnimation();
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedTextById(1335).Replace("{time}", GameUtils.FormatDurationHms(Account.Instance2.GetRemainingCooldown(tile))), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupOfferwallUnavailable, 0f, 28);
                return;
            }
            OfferwallManagerTJ.Instance.SetInboxId(Account.Instance2.ShareUrl);
            StartCoroutine(CurrencyFlowRoutine(tile));
        }
        else if (3 == offerwallPrepareResult)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedTextById(1335).Replace("{time}", GameUtils.FormatDurationHms(Account.Instance2.GetRemainingCooldown(tile))), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupOfferwallUnavailable, 0f, 28);
        }
        else
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            OnOfferwallRowClickNotAvailable();
        }
    }

    private void QuitApplication3()
    {
        Application.Quit();
    }

    private void OnLoungeOpenRequested()
    {
        // The one-shot flags isLoungeShown and isLoungeDownloaded are copied and cleared at once,
        // so they apply only to this request, even when it is then ignored.
        isLoungeReady = isLoungeShown;
        isLoungeCollapsed = isLoungeDownloaded;
        isLoungeShown = false;
        isLoungeDownloaded = false;
        if (!isLoungeReady)
        {
            SceneLoungeManager.SetPendingLoungeCharacter(null);
            SceneLoungeManager.SetPendingLoungeLook(null);
        }

        // A request that arrives while a lounge load is already running is dropped.
        if (isLoungeLoading) return;
        if (!IsLobbyDataReady2())
        {
            ShowFeatureUnavailablePopup();
            return;
        }

        if (null == currentAnthology || null == currentAnthology.header)
            return;
        StorySaveData testSave = Account.Instance2.ResolveCurrentStory();
        if (testSave == null) return;

        // Outside ready mode, a story with no progress gets a hint popup. The text key depends on
        // whether playable assets exist, and a fallback key is passed in case the first has no
        // text.
        if (!isLoungeReady && !testSave.Body.HasActiveSlot())
        {
            bool starterFirstPlayProgressHint = HasPlayableAssets(testSave);
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizeWithFallback(starterFirstPlayProgressHint ? "loungeplayfirstprogress" : "loungeplayfirst", starterFirstPlayProgressHint ? "loungeplayfirst" : "loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0.1f, 28);
            return;
        }

        // The static header indices are set before the permission check, so they already point at
        // this story even if the lounge is then refused.
        StoryInterfaceHeaderManager.anthologyIndex = currentAnthology.header.index;
        StoryInterfaceHeaderManager.storyIndex = testSave.Header.Index;

        // Ready mode checks for shop rows listed in shop mode; otherwise it checks for lounge
        // characters in wardrobes the save has visited.
        bool loungeEntryPermittedForTile = isLoungeReady ? SceneStoryManager.AnyShopRowListedInShopMode(currentAnthology.header.index) : SceneStoryManager.AnyLoungeCharacterInVisitedWardrobes(currentAnthology.header.index, testSave);
        if (!loungeEntryPermittedForTile)
        {
            SceneLoungeManager.SetPendingLoungeCharacter(null);
            SceneLoungeManager.SetPendingLoungeLook(null);
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0f, 28);
            return;
        }

        // From this point the request counts as in progress. Download attempts and pending refresh
        // names start fresh, and the premium choices history reply continues the flow through the
        // listeners in RegisterLoungeListeners.
        isLoungeLoading = true;
        loungeDownloadAttempts = 0;
        pendingRefreshNames.Clear();
        eligibilityChecker = Account.Instance2.GetStoryAvailability(currentAnthology.header.index);
        RequestPremiumChoicesHistory(testSave);
    }

    private void ClearIsaFlag()
    {
        StartOfferwallCloseCheck("isa", false);
    }

    private void ResetPendingFlag()
    {
        isPanelAnimating = false;
    }
}
