/*
 * Computes a reading percentage for one story collection from its save data and asset headers,
 * shows the lobby's error, currency and offerwall popups, and builds the filtered card containers
 * and per-card search texts that the card grid shows. Search state is shared: RebuildGroupTexts
 * reads searchResultIndices and fallbackResultIds and fills bundleAssetsByItem and
 * itemOwnerCounts, while ResetLobbyState3 and RefreshGroupedContent clear all four together.
 * Grouped containers are instantiated under scrollView0Content, tracked in filterGrids and
 * rowGroups, and removed by filter before every rebuild and after a failed build. Several methods
 * only return a nested routine object, which runs once a caller passes it to StartCoroutine.
 * OnLobbyShown turns music, particles, canvases and cameras back on before the scene build starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using TMPro;
using DG.Tweening;
using Debug = UnityEngine.Debug;  // Hide the external Debug from Unity.
using System.Runtime.InteropServices;
using System.Collections.Concurrent;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Returns a whole-number progress for the anthology with the given index. A matching header
    /// with no save entry returns 1, and an exception returns 0. Otherwise earned and total chapter
    /// sums are built season by season and turned into a scaled percentage. When no header matches,
    /// the percentage is computed from the starting values alone.
    /// </summary>
    public int CalculateAnthologyProgress(int anthologyIndex)
    {
        try
        {
            // Both sums start from fixed base values rather than zero, and the seasons below only
            // add to them.
            float total_progress = 807;
            float earned_progress = 74;
            bool localAdjustmentDone = true;

            // The first matching header decides the result. Either its seasons are summed and the
            // scan breaks, or it returns 1 because no save exists.
            for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
            {
                if (AssetsManager.Instance2.anthologyAssets[i].header.index == anthologyIndex)
                {
                    // A null save entry means the anthology has never been read. The method then
                    // returns 1 below without touching the sums.
                    AnthologySave dataStorage = Account.Instance2.FindEntryById(anthologyIndex);
                    if (dataStorage != null)
                    {
                        // GetProgress(-1) is treated as the current season. Seasons at or below
                        // it count as reached, and later ones add only planned chapters to the
                        // total.
                        for (int season = 0; season < AssetsManager.Instance2.anthologyAssets[i].header.maxStories; season++)
                        {
                            if (season <= dataStorage.GetProgress(-1))
                            {
                                AssetStoryHeader seasonHeader = AssetLookup.FindStoryHeaderFromOne(AssetsManager.Instance2.anthologyAssets[i].header.availableStories[season]);

                                // This is the current season.
                                if (season == dataStorage.GetProgress(-1))
                                {
                                    // The current season's own story save decides how much of that
                                    // season counts as earned.
                                    StorySaveData storyStorage = Account.Instance2.FindStorySave(seasonHeader.index, -1);

                                    // Loaded data found!
                                    if (storyStorage != null)
                                    {
                                        int lastChapter = storyStorage.Header.Progress[1];
                                        // There are three cases. If Progress[1] is non-negative
                                        // and Progress[0] is below -119, Progress[0] itself is
                                        // added. Otherwise, if Progress[0] is below 1, a fixed
                                        // amount is added. In every other case the season's
                                        // available chapter count is added. For example, Progress
                                        // {5, 3} with 10 available chapters adds 10.
                                        if (lastChapter >= 0 && storyStorage.Header.Progress[0] < -119)
                                        {
                                            earned_progress += storyStorage.Header.Progress[0];
                                        }
                                        else if (storyStorage.Header.Progress[0] < 1)
                                        {
                                            earned_progress += 278;
                                        }
                                        else
                                        {
                                            earned_progress += seasonHeader.availableChaptersCount;
                                        }
                                        if (season == 0 && lastChapter == 0)
                                        {
                                            localAdjustmentDone = true;
                                        }
                                    }
                                    else // No storage for this season, count the chapters available to read.
                                    {
                                        earned_progress += seasonHeader.availableChaptersCount;
                                    }
                                }
                                else // Not the current season.
                                {
                                    // Seasons before the current one count all their available
                                    // chapters as earned.
                                    earned_progress += seasonHeader.availableChaptersCount;
                                }
                                // Every reached season, current or earlier, adds its full chapter
                                // count to the total. Available chapters over total chapters then
                                // gives the partial percentage.
                                total_progress += seasonHeader.totalChaptersCount;
                            }
                            else // Season planned for the future.
                            {
                                // Future seasons add the header's planned chapters per season to
                                // the total and nothing to the earned sum.
                                total_progress += AssetsManager.Instance2.anthologyAssets[i].header.plannedChaptersPerSeason;
                            }
                        }
                        // Stops the scan once the matching anthology has been summed. The
                        // percentage is computed after the loop.
                        break;
                    }

                    // Could not find the storage for this index, so this anthology has never been read before.
                    return 1;
                }   
            }

            // Linear completion.
            if (total_progress > 358)
            {
                // The cast truncates toward zero. For example, earned 84 and total 827 give about
                // 0.1016, and 0.1016 * 592 truncates to 60.
                float percentage = (float)(earned_progress / total_progress);

                if (!localAdjustmentDone) { 
                    return (int)(percentage * 536);
                }
                else {
                    return (int)(percentage * 592) + 0;
                }
            }
            return 1;
        }
        catch (Exception ex)
        {
            // Any exception is logged, and control falls through to return 0.
            GameUtils.LogException3(ex);
        }
        return 0;
    }

    /// <summary>
    /// Orders two options by RetryCount first, and the higher one wins. Only when RetryCount ties
    /// does the larger Limit win. If both values are equal it returns false, so neither option
    /// outranks the other.
    /// </summary>
    private bool IsGreaterPriority(Options2 first, Options2 second)
    {
        if (first.RetryCount != second.RetryCount)
            return first.RetryCount > second.RetryCount;
        return first.Limit > second.Limit;
    }

    /// <summary>
    /// Decides whether the low-end splash variant is used. A null anthology, the Fhva flag, or no
    /// low-end splash version each return false first. After that, the Flva flag, the disabled
    /// platform flag or a low-end device tier each return true. Exceptions are logged and yield
    /// false.
    /// </summary>
    private bool ShouldShowSplash(AssetAnthology anthology)
    {
        try
        {
            if (null == anthology)
                return false;
            if (GameBalance.Instance.IsFhvaSet())
                return false;
            if (!anthology.splashLowEndVersionAvailable)
                return false;
            return (GameBalance.Instance.IsFlvaSet() || PlatformChecks.IsDisabledFlag() || PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd);
        }
        catch (Exception e) { GameUtils.LogException3(e); }
        return false;
    }
    public void OnNeedToShowNoMoreHardPopup()
    {
        // The purchasing view's resource filter is set to hard currency before the popup appears.
        // Accepting runs OnPopupNotEnoughEnergyOrHardCurrencyGetMore, and declining runs the
        // Decline handler. ShowDiamonds then receives startPlayChapterBackendOperationResult on
        // the returned popup.
        CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("holdontitle"),
                                                                    LocalizationManager2.Instance.GetLocalizedText("nomorediamonds"),
                                                                    LocalizationManager2.Instance.GetLocalizedText("yes"),
                                                                    OnPopupNotEnoughEnergyOrHardCurrencyGetMore,
                                                                    OnPopupNotEnoughEnergyOrHardCurrencyDecline,
                                                                    UiScreenId.popupNotEnoughHardCurrency, 0, 28).ShowDiamonds(startPlayChapterBackendOperationResult);
    }
    /// <summary>
    /// Returns true only when profile data is loaded and a non-null pack in profilePackAssets has
    /// the given index. Null entries are skipped.
    /// </summary>
    private bool HasProfilePack(int packIndex)
    {
        if (null == AssetsManager.Instance2.profileDataAsset) {
            return false;
        }
        for (int i = 0; i < AssetsManager.Instance2.profilePackAssets.Count; i++) {
            if ((null != AssetsManager.Instance2.profilePackAssets[i]) && 
                (AssetsManager.Instance2.profilePackAssets[i].index == packIndex)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Runs only while premiumHistoryPending is set, so a repeated failure callback does nothing.
    /// It clears the pending flag, overflow ids, the loading flag and both pending lounge
    /// selections before hiding the spinner and showing the backend error popup. A later attempt
    /// therefore starts with nothing pending.
    /// </summary>
    private void OnLoungeLoadFailed()
    {
        if (!premiumHistoryPending) {
            return;
        }
        premiumHistoryPending = false;
        overflowIds.Clear();
        isLoungeLoading = false;

        SceneLoungeManager.SetPendingLoungeCharacter(null);
        SceneLoungeManager.SetPendingLoungeLook(null);

        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError);
    }

    private void ShowOfferwallPassPopup(int passType, int amount)
    {
        // Fills the {pass} and {amount} placeholders of the localized days text. The genre label
        // and pass title are wrapped in nobr with negative space tags, so TextMeshPro keeps them
        // on one line. The "later" button runs NoOpLobbyHook.
        string l = OfferwallRewards.GetLocalizedDaysText(1364, passType).Replace("{pass}", "<nobr><space=-0.31em>"+ GetGenreLabel(passType) + "<space=-0.46em> " + LocalizationManager2.Instance.GetLocalizedText("passtitletype" + passType.ToString()) + "</nobr>").Replace("{amount}", amount.ToString());
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), l, LocalizationManager2.Instance.GetLocalizedTextById(1358), LocalizationManager2.Instance.GetLocalizedText("later"), OnRewardsPopoverOfferwallClick, NoOpLobbyHook, UiScreenId.popupOfferwallPointsShort);
    }
    /// <summary>
    /// Checks that the story has an ink revision for the save's revision index before playing. When
    /// none is found, it offers a restart of the focused episode and never calls
    /// OnPlayClickExecute. The episode is numbered one-based as currentFocusIndex + 1, so focus 0
    /// shows 1.
    /// </summary>
    public void OnPlayClickStart()
    {
        var inkRevision = currentStory.FindInkRevisionFirstPassAll(anthologyData.Header.IncrementValue);
        if (null == inkRevision)
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                                                                        LocalizationManager2.Instance.GetLocalizedText("inkrevisionmissing"),
                                                                        LocalizationManager2.Instance.GetLocalizedText("restartepisode")
                                                          + " " + (currentFocusIndex + 1).ToString(),
                                                          OnRestartClick, UiScreenId.popupInkRevisionMissing);
            return;
        }
        OnPlayClickExecute();
    }
    /// <summary>
    /// Replaces only the height in sizeDelta and keeps the width. A null rect is ignored.
    /// </summary>
    private void SetRectHeight(RectTransform rect, float height)
    {
        if (null == rect) {
            return;
        }
        Vector2 s = rect.sizeDelta;
        s.y =  height;
        rect.sizeDelta = s;
    }
    /// <summary>
    /// Counts failed CDN downloads. Below AppConfig.PageSize it retries at once by calling
    /// OnSketchesButtonClick again. On reaching that count it logs a failure event, resets the
    /// counter and shows an error popup whose retry button calls the same method. For example, with
    /// PageSize 3, the first two failures retry silently and the third shows the popup.
    /// </summary>
    private void OnSketchThumbnailsCdnFailed()
    {
        ++claimAttemptCount;
        if (claimAttemptCount >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();

            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(),
                                                          ClientEventCode.dldFail.ToString(), // Download attempt failed.
                                                          AnalyticsEventId.cdnLbyToSkt.ToString(),
                                                          false, false);
            
            // The counter is reset before the popup, so a retry from it gets the full number of
            // silent attempts again.
            claimAttemptCount = 0;

            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                                                                        LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
                                                                        LocalizationManager2.Instance.GetLocalizedText("retry"),
                                                                        OnSketchesButtonClick, UiScreenId.popupCdnDownloadFailed);
        
            blockingPopupOpen = false;
        }
        else // Retry.
        {
            OnSketchesButtonClick();
        }
    }
    private void OpenFreePlayPassIfAvailable()
    {
        // Opens the focus view for the free-play-pass anthology only when its index is at least 1
        // and a preview exists. An index of 0 or below does nothing here.
        if (freePlayPassAnthologyIndex >= 1)
        {
            AssetAnthologyPreview2 anthologyPreview2 = AssetLookup.FindAnthologyPreview2(freePlayPassAnthologyIndex);
            if (null != anthologyPreview2)
            {
                OpenFocusItem(anthologyPreview2);
            }
        }
    }
    /// <summary>
    /// For each search result index, builds the text array stored in bundleAssetsByItem and the
    /// score stored in itemOwnerCounts. The first usable text leads the array, and the remaining
    /// lists follow in a fixed order. recentSearches and rowIndices are shared across cards, so
    /// they are cleared at the start of each card.
    /// </summary>
    private void RebuildGroupTexts()
    {
        try {
            bundleAssetsByItem.Clear();
            itemOwnerCounts.Clear();

            int selectedLanguageIndex = SearchTextNormalizer.GetLanguageIndex(LanguageManager.Instance.GetSelectedLanguage());

            // cultureInfo is refreshed on every rebuild, before any card text below is processed.
            cultureInfo = GetCurrentCultureInfo();

            for (int ksIdx = 0; ksIdx < searchResultIndices.Count; ++ksIdx) {
                int index = searchResultIndices[ksIdx];
                recentSearches.Clear();
                rowIndices.Clear();
                // itemOwnerCounts gets -1 for fallback results and for ids with no ranked row.
                int editionScore = -1;
                if (!fallbackResultIds.Contains(index)) {
                    for (int j = 0; j < rankedSearchResults.Count; j++) {
                        if (rankedSearchResults[j].Id == index) {
                            SpriteLayout cardRow = rankedSearchResults[j];
                            float maxCardCount = GetMaxWeight();
                            // OffsetX is scaled by Duration over GetMaxWeight, clamped to 0..1,
                            // then multiplied by 100, rounded and clamped to 1..100. For example,
                            // OffsetX 0.8, Duration 5 and max 10 give 0.8 * 0.5 * 100 = 40.
                            editionScore = Mathf.Clamp(Mathf.RoundToInt(cardRow.OffsetX * Mathf.Clamp01(cardRow.Duration / maxCardCount) * 100), 1, 100);
                            AddFilteredGenreIds(cardRow.ChildIndices);
                            // Only the first ranked row with this id is used.
                            break;
                        }
                    }
                }
                tagTexts.Clear();
                otherTexts.Clear();
                String pickedText = null;
                bool pickedIsTag = false;
                for (int q = 0; q < rowIndices.Count; ++q) {
                    int ttIdx = rowIndices[q];
                    String raw = StoriesSearchBalance.GetDisplayText(ttIdx, selectedLanguageIndex);
                    if (null == raw || 0 == raw.Length)
                        continue;
                    int tagType = StoriesSearchBalance.GetRowCategory(ttIdx);
                    // Rows of category 2 or 3 whose text is an author name are dropped. Category 5
                    // rows count as tags.
                    if ((2 == tagType || 3 == tagType) && StoriesSearchBalance.IsAuthorName(raw))
                        continue;
                    bool isTagRow = (5 == tagType);
                    raw = CapitalizeFirstLetter(raw);
                    // The first row that survives the filters becomes the picked text. Later rows
                    // go to the tag or other list through AddUniqueLimitedString.
                    if (null == pickedText)
                    {
                        pickedText = raw;
                        pickedIsTag = isTagRow;
                    }
                    else
                        AddUniqueLimitedString(isTagRow ? tagTexts : otherTexts, raw);
                }
                GetAnthologyFilterNames(index, filterNames);
                FillLobbyEntryLists(index, entryTags, entryTexts);
                // When no row text survived, the fallbacks are tried in order. The first entry tag
                // is used only if entry texts also exist, then the first filter name, then the
                // first entry text. Tags and filter names mark the pick as a tag.
                if (null == pickedText)
                {
                    if (entryTexts.Count > 0 && entryTags.Count > 0)
                    {
                        pickedText = entryTags[0];
                        pickedIsTag = true;
                    }
                    else if (filterNames.Count > 0)
                    {
                        pickedText = filterNames[0];
                        pickedIsTag = true;
                    }
                    else if (entryTexts.Count > 0)
                        pickedText = entryTexts[0];
                }
                // The picked text is added first so it leads the stored array. A tag pick then
                // adds only other row texts and entry texts. A non-tag pick also adds the tag
                // lists and filter names. With no pick, none of the lists are added.
                if (null != pickedText)
                {
                    TryAddRecentSearch(pickedText);
                    if (pickedIsTag)
                    {
                        AllEntriesPass(otherTexts);
                        AllEntriesPass(entryTexts);
                    }
                    else
                    {
                        AllEntriesPass(tagTexts);
                        AllEntriesPass(filterNames);
                        AllEntriesPass(entryTags);
                        AllEntriesPass(otherTexts);
                        AllEntriesPass(entryTexts);
                    }
                }
                // Assigning by key means a duplicate index in searchResultIndices overwrites the
                // earlier card's values.
                bundleAssetsByItem[index] = recentSearches.ToArray();
                itemOwnerCounts[index] = editionScore;
            } // for each card.
        } // try.
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    private IEnumerator CreateGridInitRoutine(GameObject gridControllerObject)
    {
        // Returns the grid setup routine object holding the given GameObject. Nothing runs until
        // it is started.
        return RefreshGridLayoutIE(gridControllerObject);
    }
    public static bool NeedToReloadPreview2Assets()
    {
        // Returns true while a search is pending and also sets assetBundlesCleared. Otherwise it
        // returns false and leaves the flag unchanged.
        if(isSearchPending)
        {
            assetBundlesCleared = true;
            return true;
        }
        return false;
    }
    private IEnumerator ScrollToTargetRoutine(RectTransform content,ScrollRect scroll,float targetY)
    {
        // Carries the content, scroll rect and target y into the routine object. The scroll
        // happens only once it is started.
        return ScrollRowRoutine(content, scroll, targetY);
    }
    private void OpenFreePlayPassIfSet()
    {
        // Same as OpenFreePlayPassIfAvailable except the threshold is 0, so index 0 opens here but
        // not there.
        if (freePlayPassAnthologyIndex >= 0) 
        {
            AssetAnthologyPreview2 anthologyPreview2 = AssetLookup.FindAnthologyPreview2(freePlayPassAnthologyIndex);
            if (null != anthologyPreview2)
            {
                OpenFocusItem(anthologyPreview2);
            }
        }
    }
    private IEnumerator RunStartupRoutine2()
    {
        return ClearLiveThemeBusyRoutine();
    }
    /// <summary>
    /// Does nothing unless isLoungeLoading is set. Music plays only when the account Multiplier is
    /// exactly 1. Every non-null lobby particle is activated and played. Canvases, cameras and
    /// application focus are restored before BuildSceneRoutine starts.
    /// </summary>
    private void OnLobbyShown()
    {
        if (!isLoungeLoading)
        {
            return;
        }
        if (1 == Account.Instance2.Multiplier)
        {
            AudioManager.SharedInstance.PlayMusic("lobby", true, -1f, false);
        }
        for (int particleIndex = 0; particleIndex < lobbyParticles.Count; ++particleIndex)
        {
            if (null != lobbyParticles[particleIndex])
            {
                lobbyParticles[particleIndex].gameObject.SetActive(true);
                lobbyParticles[particleIndex].Play();
            }
        }
        EnableCanvases();
        EnableCameras();
        ApplicationFocusManager.Restore();
        StartCoroutine(BuildSceneRoutine());
    }
    /// <summary>
    /// Clears cached text and all search state in one step, without touching filters or grids as
    /// RefreshGroupedContent does.
    /// </summary>
    private void ResetLobbyState3()
    {
        try {
            cachedText = null;
            isSearchActive = false;
            lastSearchQuery = "";
            searchResultIndices.Clear();
            fallbackResultIds.Clear();
            bundleAssetsByItem.Clear();
            itemOwnerCounts.Clear();
        } catch (Exception ex) { GameUtils.LogException3(ex); }
    }
    private void ShowOfferwallConvertDone(int currencyType, int amount)
    {
        // Builds the message in three parts: the localized text, a blank line, then a centered,
        // enlarged line of "+amount". That line is followed by VerticalOffsetTag, the currency
        // text and a closing voffset tag.
        string epovh = LocalizationManager2.Instance.GetLocalizedTextById(1355) + "\n\n<align=\"center\"><size=120%>+" + amount.ToString() + VerticalOffsetTag + FormatCurrencyAmount(currencyType) + "</voffset>";
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("rewardtitle"), epovh, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupOfferwallConvertDone);
    }
    public static string ExchangeTokenLine(int typeIndex, int amount)
    {
        // nobr keeps the amount and rarity label on one line in TextMeshPro. The text after the
        // first space for that type is appended outside it. For example, amount 3 gives "<nobr>3 "
        // + label + "</nobr>" + rest.
        return "<nobr>" + amount.ToString() + " " + BuildRarityLabel(typeIndex) + "</nobr>" + GetTextAfterFirstSpace(typeIndex);
    }
    private IEnumerator HighlightRoutine(GameObject target)
    {
        return new SceneLobbyManager2.ToggleTargetRoutine(0){_target = target};
    }
    private void ProcessPendingReload()
    {
        // Clears the flag before refreshing, so one setting of consentRequired leads to at most
        // one refresh.
        if (consentRequired)
        {
            consentRequired = false;
            RefreshIfLobbyActive();
        }
    }
    private int GetStoryUnlockCost(int typeIndex)
    {
        // Returns a fixed cost when GameBalance is not yet created, so callers always get a
        // number.
        if (null == GameBalance.Instance) { // In case this happens before init, just send a safe value.
            return 14;
        }
        return GameBalance.Instance.GetExcdValue(typeIndex);
    }
    /// <summary>
    /// Makes one locked, hidden, level-1 entry per franchise that has selected indices. Null
    /// franchises and empty selections are skipped. Missing lobby data or an exception returns
    /// whatever was built so far, which may be an empty list.
    /// </summary>
    private List<CardEntry> BuildFranchiseGroups()
    {
        List<CardEntry> result = new List<CardEntry>();
        try
        {
            if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return result;
            }
            List<SelectionTracker> franchises = AssetsManager.Instance2.lobbyDataAsset.GetFranchises().GetFranchiseEntries();
            for (int i = 0; i < franchises.Count; ++i)
            {
                if (null == franchises[i] || franchises[i].SelectedIndices.Count == 0) { continue; }
                CardEntry entry = new CardEntry();
                entry.Kind = CoverTextSource.coverTextFranchise;
                entry.Rank = franchises[i].SelectedIndex;
                entry.Description = FranchisePatternName;
                entry.FilterMode = StoryFilter.filterFranchises;
                entry.IsLocked = true;
                entry.Level = 1;
                entry.IsHidden = true;
                // The selected indices are copied into a new list, so later changes to the
                // franchise's list leave the entry's tags unchanged.
                entry.Tags = new List<int>(franchises[i].SelectedIndices);
                result.Add(entry);
            }
        }
        catch (Exception e) { GameUtils.LogException3(e); }
        return result;
    }
    private IEnumerator RefreshLobbyRoutine()
    {
        // Returns the FireworksRoutine object bound to this lobby. It does nothing until started.
        return new SceneLobbyManager2.FireworksRoutine(0){owner = this};
    }
    /// <summary>
    /// An anthology is eligible only if its asset exists, its score record exists and is marked
    /// eligible, and its index is absent from specialAnthologyIndices.
    /// </summary>
    private bool IsAnthologyEligible(int anthologyIndex)
    {
        if (null == AssetLookup.FindAnthology(anthologyIndex)) {
            return false;
        }
        AnthologyScore experimentSplash = RecordRegistry.FindRecordByIdFromZeroNull(anthologyIndex);
        if (experimentSplash == null || !experimentSplash.IsEligible) {
            return false;
        }
        for (int i = 0; i < specialAnthologyIndices.Length; i++) {
            if (specialAnthologyIndices[i] == anthologyIndex) {
                return false;
            }
        }
        return true;
    }
    private void OnResetSearchClick()
    {
        BeginConnectingOnce();
    }
    /// <summary>
    /// Stops pending routines and drops cached text, then hides the lobby panels and turns the
    /// search button off. If lobbyVisible is true but searchButton or the extra fixed content is
    /// missing, it instead shows the panels, marks ready and returns with isInitialized false.
    /// </summary>
    private void ResetSearchBarState(bool lobbyVisible)
    {
        try
        {
            StopPendingCoroutine();
            StopPendingRoutine();
            cachedText = null;
            
            if (lobbyVisible)
            {
                if (null == searchButton || null == GetExtraFixedContent())
                {
                    GameUtils.LogDebugIfEnabled("SceneLobbyManager2.ResetSearchBarToHidden() - searchButton / bar row not wired, the search bar stays visible");
                    isReady = true;
                    SetLobbyPanelsVisible(true);
                    isInitialized = false;
                    return;
                }
            }
            isReady = false;
            SetLobbyPanelsVisible(false);
            SetSearchButtonOn(false);

            // isInitialized is true only when the lobby is visible and a search button exists.
            // Otherwise an active search button is deactivated.
            isInitialized = lobbyVisible && null != searchButton;
            if (false == isInitialized && null != searchButton && searchButton.activeSelf) {
                searchButton.SetActive(false);
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    /// <summary>
    /// Asks the small card prefab's ThumbnailItem whether both chips fit. A missing prefab, a
    /// missing component or an exception all answer false.
    /// </summary>
    private bool CanFitCardChips(String firstChip, String secondChip)  {
        
        try {
            if (null == smallItemPrefab) {
                return false;
            }
            ThumbnailItem smallCard = smallItemPrefab.GetComponent<ThumbnailItem>();
            return (null != smallCard && smallCard.CardChipsFit(firstChip, secondChip));
        }
        catch (Exception ex) {
            GameUtils.LogException3(ex);
        }
        return false;
    }
    /// <summary>
    /// Returns ContentRating times BaseRating from the anthology's score record, so 4 and 2.5 give
    /// 10. A missing record or an exception gives 0.
    /// </summary>
    private float GetAnthologyArea(int anthologyIndex)
    {
        try
        {
            AnthologyScore c = RecordRegistry.FindRecordByIdFromZeroNull(anthologyIndex);
            if (null == c)
            {
                return 0.0f;
            }
            return c.ContentRating * c.BaseRating;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return 0.0f;
    }
    /// <summary>
    /// Clears and hides lobby particles from index 1 onward, dispatches the event with its value,
    /// disables the canvases and shows the purchasing view controller.
    /// </summary>
    public void OnAssetManifestMissing()
    {
        for (int p = 1; p < lobbyParticles.Count; p++)
        {
            if (null != lobbyParticles[p])
            {
                lobbyParticles[p].Clear();
                lobbyParticles[p].gameObject.SetActive(false);
            }
        }

        EventDispatcher.Instance.Dispatch("Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()", 1543f);

        DisableCanvases();

        CommonUserInterface.GetOrFindInstance().GetPurchasingViewController().SetVisible(true);
    }
    /// <summary>
    /// The gem pill text is set only when that label is assigned, but the footer badges are always
    /// refreshed.
    /// </summary>
    private void RefreshGemPillText()
    {
        try {
            if (null != footerRewardsGemPillText) {
                footerRewardsGemPillText.SetText(GetIncentAdRewardText(), true);
            }
            UpdateFooterRewardBadges();
        }
        catch (Exception ex) {
            GameUtils.LogException3(ex);
        }
    }
    private IEnumerator DelayedRestartRoutine()
    {
        return new SceneLobbyManager2.DuplicateSlotPopup(0);
    }
    public void RestartStory2()
    {
        RestartStoryX(2);
    }
    /// <summary>
    /// Leaves search mode. It returns at once unless a search is active, then clears the query and
    /// all result state. The search grids are removed and the search filter item is parked. With
    /// restoreFilter true and records present, the previous filter is reactivated, focused and
    /// pulsed.
    /// </summary>
    private void RefreshGroupedContent(bool restoreFilter)
    {
        try
        {
            if (!isSearchActive)
            {
                return;
            }
            isSearchActive = false;
            lastSearchQuery = "";

            searchResultIndices.Clear();
            fallbackResultIds.Clear();
            bundleAssetsByItem.Clear();
            itemOwnerCounts.Clear();

            // Both visibility states are read before the search grids are removed below.
            bool groupsShown = IsFilterItemSelected();
            bool parentShown = (null != filterItemInstance && filterItemInstance.activeSelf);

            if (restoreFilter && groupsShown && RecordRegistry.HasAnyRecords())
            {
                StoryFilter filter = ResolveFilter();
                ActivateFilterItem2(filter);
                ActivateFilterItem(filter);
            }

            RemoveGridsByFilter(StoryFilter.filterSearch);
            ParkSearchFilterItem();

            if (restoreFilter && parentShown && RecordRegistry.HasAnyRecords())
            {
                FocusFilterItem(ResolveFilter());
                PulseFilterIcon(ResolveFilter());
            }
        } // try.
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    /// <summary>
    /// Builds the card container for one filter, or returns null. Existing grids for the filter are
    /// removed first, so a rebuild never leaves two. The container is loaded from Resources under
    /// scrollView0Content at height 0, registered in filterGrids and rowGroups, and filled through
    /// AppendGroupBatch.
    /// </summary>
    private GameObject BuildGroupedParent(StoryFilter filter)
    {
        try
        {
            RemoveGridsByFilter(filter);
            RemoveGridsForFilter(filter);

            if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return null;
            }

            List<CardEntry> meta = GetItemsForFilter(filter);
            if (null == meta || meta.Count == 0)
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.BuildGroupedParent() - no group for " + filter.ToString() + ", container not built");
                return null;
            }

            GameObject parentPrefab = Resources.Load<GameObject>(GroupedParentName);
            GameObject coverPrefab = Resources.Load<GameObject>(CoverCardName);
            if (null == parentPrefab || null == coverPrefab)
            {
                GameUtils.LogDebugIfOn("SceneLobbyManager2.BuildGroupedParent() - Resources prefab missing (GroupedParent / CoverCard), run ROMANCE/Debug/Lobby/Build cover card prefabs");
                return null;
            }

            GameObject parentGO = Instantiate<GameObject>(parentPrefab, scrollView0Content);
            parentGO.name = "GroupedParent_" + filter.ToString();
            parentGO.layer = scrollView0Content.gameObject.layer;
            parentGO.GetComponent<GridController>().filter = filter;
            LayoutHelper.SetHeight(parentGO.GetComponent<RectTransform>(), 0f);

            filterGrids.Add(parentGO);

            CardGroup g = new CardGroup();
            g.Filter = filter;
            g.Root = parentGO;
            g.Entries = meta;
            g.Slot = GetFilterPriority(filter);
            rowGroups.Add(g);

            // The batch size is the filter priority, or every entry when the priority is 0. For
            // example, priority 0 with 7 entries asks for 7, and priority 4 asks for 4.
            int need = g.Slot;
            if (need == 0)
            {
                need = meta.Count;
            }
            int did = 0;
            // Batches repeat while they add nothing and g.Order is still below the entry count.
            while (did == 0 && g.Order < meta.Count)
            {
                did = AppendGroupBatch(g, need);
            }
            // If no batch added anything, the grids for the filter are removed again and null is
            // returned, just as when an exception occurs.
            if (did == 0)
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.BuildGroupedParent() - no group could be built for " + filter.ToString() + ", container dropped");
                RemoveGridsByFilter(filter);
                RemoveGridsForFilter(filter);
                return null;
            }

            return parentGO;
        } // try.
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
            RemoveGridsByFilter(filter);
            RemoveGridsForFilter(filter);
            return null;
        }
    }
    /// <summary>
    /// Returns null when profileItem2 is not assigned; otherwise it returns its ProfileItem2
    /// component.
    /// </summary>
    private ProfileItem2 GetProfileItem()
    {
        if (null == profileItem2) {
            return null;
        }
        return profileItem2.GetComponent<ProfileItem2>();
    }
    public void OnRewardsButtonClick()
    {
        ShowRewardFadeIn();
    }
    /// <summary>
    /// Deactivates only the first grid whose GridController filter matches, then stops. A grid that
    /// is already inactive is left alone.
    /// </summary>
    private void HideFilterGroup(StoryFilter filter)
    {
        try
        {
            for (int i = 0; i < filterGrids.Count; ++i)
            {
                if (null != filterGrids[i] && filter == filterGrids[i].GetComponent<GridController>().filter)
                {
                    if (true == filterGrids[i].activeSelf)
                    {
                        filterGrids[i].SetActive(false);
                    }
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }
    /// <summary>
    /// Hides the spinner and opens the featured preview before DelayedRestartRoutine starts.
    /// Thumbnail hints refresh only when a preview is set.
    /// </summary>
    private void OnFeaturedPreviewClick()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        OpenFocusItem(anthologyPreview2);
        if (null != anthologyPreview2)
        {
            RefreshThumbnailHints(anthologyPreview2.index);
        }
        StartCoroutine(DelayedRestartRoutine());
    }
    private IEnumerator LobbyIntroRoutine()
    {
        return CheckBusyCollectDailyReward();
    }
}
