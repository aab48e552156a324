/*
 * Drives part of the lobby screen. It opens a live-event focus card (or asks for an app restart
 * when a needed anthology is missing) and builds the "new" filter card from the lobby catalog
 * entry. It ranks and caches per-anthology genre and tag suggestions from the search balance
 * table, and retries failed live-profile theme downloads up to a block limit. The remaining
 * methods show the offerwall conversion, ads-consent, reward and backend-error popups, and remove
 * the daily-return reward handlers from the event dispatcher. Most shared state lives in fields
 * such as the genre cache, theme failure counters and pending-request flags.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;
using System.Security.Cryptography;
using UnityEngine.Purchasing;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    public void OnCurrencyDiamontsClick()
    {
        // The resource filter is set before the shared currency handler runs, so the purchasing
        // view opens already limited to hard currency.
        CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
        OnCurrencyClick();
    }
    /// <summary>
    /// Puts a RectMask2D on the extra fixed content so its children are clipped to its rect; it
    /// does nothing when that transform is null, and a second call adds no second mask.
    /// </summary>
    void AddRectMaskIfMissing()
    {
        RectTransform rectTransform = GetExtraFixedContent();
        if (null == rectTransform) return;

        if (null == rectTransform.GetComponent<RectMask2D>())
        {
            rectTransform.gameObject.AddComponent<RectMask2D>();
        }
    }
    void ShowAdsConsentPopup(bool required)
    {
        // The flag is stored before the popup opens so the button and close callbacks can read
        // which consent case they are handling.
        consentRequired = required;
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedTextById(1340), LocalizationManager2.Instance.GetLocalizedTextById(1341), LocalizationManager2.Instance.GetLocalizedTextById(1342), LocalizationManager2.Instance.GetLocalizedTextById(1343), new UnityAction(OnPassActivated), new UnityAction(DisableLobbyInteraction), new UnityAction(RefreshStoryStateAfterPopup), UiScreenId.popupAdsConsent);
    }
    void OpenFocusItemLounge()
    {
        if (null != focusItem)
        {
            focusItem.GetComponent<FocusItem>().OpenLounge();
        }
    }

    /// <summary>
    /// Handles a failed live-profile theme download batch: it takes the pending id list, counts one
    /// more failure per theme, blocks themes that reach three failures, and restarts the startup
    /// routine.
    /// </summary>
    private void RetryFailedThemes()
    {
        // The pending list is taken and replaced first, so ids queued from now on start a fresh
        // batch and this one is processed only once.
        List<int> failedIds = liveProfileThemeIds;
        liveProfileThemeIds = new List<int>();

        // If a download is still flagged as running, only the flags are cleared and the taken ids
        // are dropped without counting failures or restarting startup.
        if (isLiveProfileThemeDownloading)
        {
            isLiveProfileThemeDownloading = false;
            isLiveProfileThemeBackgroundPending = false;
            return;
        }

        for (int i = 0; i < failedIds.Count; i++)
        {
            int themeId = failedIds[i];
            // Negative ids are skipped, and so are themes already present locally, which therefore
            // never gain failure counts.
            if (themeId < 0) continue;
            if (AssetLookup.HasLiveProfileTheme(themeId)) continue;

            // TryGetValue leaves attempts at 0 for a theme not seen before, so its first failure
            // stores 1.
            int attempts = 0;
            themeFailureCounts.TryGetValue(themeId, out attempts);
            attempts++;
            themeFailureCounts[themeId] = attempts;

            GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OnLiveProfileThemeBackgroundCdnFailed(): live profile theme " + themeId + " attempt " + attempts);

            // Worked example: a theme that failed twice before reaches 3 here and is added to
            // blockedThemes; the Contains check keeps it from being listed twice on later
            // failures.
            if (attempts >= 3)
            {
                if (!blockedThemes.Contains(themeId)) blockedThemes.Add(themeId);
            }
        }

        isLiveProfileThemeDownloading = false;
        // The flag is cleared before the startup routine is restarted, so that routine sees no
        // download in progress.
        StartCoroutine(RunStartupRoutine2());
    }
    /// <summary>
    /// Opens the focus card for a live event. When an anthology is needed but cannot be resolved,
    /// it shows a restart popup instead; any exception is logged and the card stays closed.
    /// </summary>
    void OpenLiveEventFocusItem(RemoteConfigRecord liveEvent, AssetLiveEventContent content)
    {
        try
        {
            if (null == content || liveEvent == null) return;

            AssetAnthology anthology = AssetLookup.GetAnthologyForContextWithFallback(liveEvent, Account.Instance2.CurrentStoryIndex);
            bool needsAnthology = true;
            // Free avatar, free tea, free diamonds and message (default) rewards show no story, so a
            // missing anthology does not block them.
            if (liveEvent.Kind == LiveEventRewardKind.liveEventFreeAvatar || liveEvent.Kind == LiveEventRewardKind.liveEventMessage || liveEvent.Kind == LiveEventRewardKind.liveEventFreeTea || liveEvent.Kind == LiveEventRewardKind.liveEventFreeDiamonds)
            {
                needsAnthology = false;
            }
            if (null == anthology && needsAnthology)
            {
                try
                {
                    // For a bonus-story event the current story index is set from the event before
                    // the restart popup, so the restarted app starts on that story; a failure here
                    // is logged and the popup still shows.
                    if (liveEvent.Kind == LiveEventRewardKind.liveEventBonusStory)
                    {
                        Account.Instance2.CurrentStoryIndex = liveEvent.ReadValue30();
                    }
                }
                catch (System.Exception ex)
                {
                    GameUtils.LogException3(ex);
                }

                // Both the button and the close action restart the application, so this popup
                // cannot be dismissed without a restart.
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
                                                                 LocalizationManager2.Instance.GetLocalizedText("needtorestartspecialepisode"),
                                                                 LocalizationManager2.Instance.GetLocalizedText("ok"),
                                                                 new UnityAction(RestartApplication),
                                                                 new UnityAction(RestartApplication),
                                                                 UiScreenId.popupSignInSuccess);
            }
            else
            {
                // An anthology can be null here only for the reward kinds that need none, and then
                // the chapter information is left unchanged.
                if (null != anthology)
                {
                    AssetAnthologyPreview2 preview = null;
                    preview = AssetLookup.FindAnthologyPreview2(anthology.header.index);

                    if (null != preview)
                    {
                        anthologyPreview2 = preview;
                        InitStoryChapterInformation2(anthologyPreview2);
                    }
                    else
                    {
                        GameUtils.LogDebugIfOn("SceneLobbyManager.OpenCardFocusItem() - could not find AssetAnthologyPreview2 for anthology with index:" + anthology.header.index);
                    }
                }
                // The fade object is activated and the card content filled before the transition
                // coroutine starts, so the animation runs on an up-to-date card.
                focusFade.SetActive(true);
                focusItem.GetComponent<FocusItem>().UpdateCardContent(liveEvent, content);
                StartCoroutine(TransitionBackgroundRoutine(focusFade, focusItem, timeFocusItemAnimation, true));
            }
        }
        catch (System.Exception ex2)
        {
            GameUtils.LogException3(ex2);
        }
    }

    /// <summary>
    /// Returns ranked genre and tag suggestions for one anthology, built from the search balance
    /// rows and memoised in genreCache by anthology index.
    /// </summary>
    private List<FilterCandidate> GetCachedGenres(int anthologyIndex)
    {
        List<FilterCandidate> genres = null;
        // A cached list is returned as the same instance, so callers that modify it change the
        // cached copy.
        if (genreCache.TryGetValue(anthologyIndex, out genres)) return genres;

        genres = new List<FilterCandidate>();

        try
        {
            // With no source, or when IsFdlssSet is true, no rows are read and the list stays
            // empty.
            if (StoriesSearchBalance.HasSource() && !GameBalance.Instance.IsFdlssSet())
            {
                if (!StoriesSearchBalance.IsBuilt())
                {
                    StoriesSearchBalance.EnsureBuilt();
                }

                if (null == cultureInfo)
                {
                    cultureInfo = GetCurrentCultureInfo();
                }

                // The language index picks which localized display text is read for each row
                // further down.
                int languageIndex = SearchTextNormalizer.GetLanguageIndex(LanguageManager.Instance.GetSelectedLanguage());

                // The anthology's primary, secondary and tertiary filter keys are used to rank
                // genre rows; with no score record all three are empty strings.
                AnthologyScore score = RecordRegistry.GetRecordDescriptionOrLog(anthologyIndex);
                string primaryKey = score == null ? "" : GetFilterKeyName(score.PrimaryFilter);
                string secondaryKey = score == null ? "" : GetFilterKeyName(score.SecondaryFilter);
                string tertiaryKey = score == null ? "" : GetFilterKeyName(score.TertiaryFilter);

                // filterIds is a shared field that receives the row ids for this anthology and is
                // reused on every call.
                StoriesSearchBalance.GetRowsByAind(anthologyIndex, filterIds);
                for (int i = 0; i < filterIds.Count; i++)
                {
                    int rowId = filterIds[i];
                    int category = StoriesSearchBalance.GetRowCategory(rowId);
                    // Only rows of categories 4 and 5 become candidates; derived rows, rows with
                    // zero or negative weight, author matches and censor-exempt rows are dropped
                    // first.
                    if (4 == category || 5 == category)
                    {
                        if (StoriesSearchBalance.IsDerivedRow(rowId) ||
                            StoriesSearchBalance.GetRowWeight(rowId) <= 0 ||
                            StoriesSearchBalance.IsAuthorMatch(rowId) ||
                            StoriesSearchBalance.IsCensorExempt(rowId))
                        {
                            continue;
                        }

                        string conceptRef = StoriesSearchBalance.GetRowConceptRef(rowId) ?? "";
                        if ("genre_lgbtq" == conceptRef) continue;

                        FilterCandidate candidate = new FilterCandidate();
                        if (5 == category)
                        {
                            // Worked example: concept "genre_romance" gives key "romance"; if that
                            // equals the primary key the score is 100, the secondary 90, the
                            // tertiary 80, and any other genre 70.
                            string genreKey = conceptRef.StartsWith("genre_") ? conceptRef.Substring("genre_".Length) : conceptRef;
                            candidate.IsVisible = true;
                            candidate.IsNew = true;
                            candidate.Progress = genreKey == primaryKey ? 100f :
                                                 genreKey == secondaryKey ? 90f :
                                                 genreKey == tertiaryKey ? 80f : 70f;
                        }
                        else
                        {
                            // Category 4 rows are scored from their row weight, shifted by
                            // RetrySeconds or by 15 depending on the concept kind, and marked
                            // visible, locked or both.
                            float weight = StoriesSearchBalance.GetRowWeight(rowId);
                            string conceptKind = StoriesSearchBalance.GetRowConceptKind(rowId);

                            // Author and lgbtq kinds are skipped here as well as by the earlier
                            // checks, so they never become suggestions.
                            if ("author" == conceptKind || "lgbtq" == conceptKind) continue;

                            if ("creature" == conceptKind)
                            {
                                candidate.IsVisible = true;
                                candidate.Progress = weight + RetrySeconds;
                            }
                            else if ("trope" == conceptKind)
                            {
                                candidate.IsVisible = true;
                                candidate.IsLocked = true;
                                candidate.Progress = weight;
                            }
                            else if ("place" == conceptKind || "era" == conceptKind)
                            {
                                candidate.IsLocked = true;
                                candidate.Progress = weight + RetrySeconds;
                            }
                            else if ("role" == conceptKind)
                            {
                                candidate.IsLocked = true;
                                candidate.Progress = weight - RetrySeconds;
                            }
                            else
                            {
                                candidate.IsLocked = true;
                                candidate.Progress = weight - 15f;
                            }
                        }

                        string displayText = StoriesSearchBalance.GetDisplayText(rowId, languageIndex);
                        // Rows whose text is missing, empty or longer than MaxNameLength are
                        // dropped, and no candidate is added for them.
                        if (displayText == null || displayText.Length == 0 || displayText.Length > MaxNameLength) continue;

                        candidate.Label = CapitalizeFirstLetter(displayText);
                        bool duplicate = false;
                        // Duplicates are matched on the capitalised label ignoring case; the first
                        // row in the order returned by GetRowsByAind is kept, even if a later
                        // duplicate would score higher.
                        for (int y = 0; y < genres.Count; y++)
                        {
                            if (string.Equals(genres[y].Label, candidate.Label, StringComparison.OrdinalIgnoreCase))
                            {
                                duplicate = true;
                                break;
                            }
                        }
                        if (!duplicate)
                        {
                            genres.Add(candidate);
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // The list is cached whenever a source exists or IsFdlssSet is true, including an empty or
        // partial list left by an exception; otherwise nothing is cached and a later call builds
        // it again.
        if (StoriesSearchBalance.HasSource() || GameBalance.Instance.IsFdlssSet())
        {
            genreCache[anthologyIndex] = genres;
        }

        return genres;
    }

    /// <summary>
    /// Every call only removes the daily-return handlers, one per backend, CDN or
    /// button event, from the dispatcher and subscribes none.
    /// </summary>
    private void UnsubscribeDailyReturnEvents()
    {
        EventDispatcher.Instance.UnsubscribeC(BackendDailyReturnRewardsSuccessEvent, new UnityAction(ResumeAfterConnect));
        EventDispatcher.Instance.UnsubscribeC(BackendDailyReturnRewardsExceptionEvent, new UnityAction(OnDailyReturnRequestFailed));
        EventDispatcher.Instance.UnsubscribeC(BackendCollectDailyReturnRewardsSuccessEvent, new UnityAction(HandleDailyReturnRewards));
        EventDispatcher.Instance.UnsubscribeC(BackendCollectDailyReturnRewardsExceptionEvent, new UnityAction(CancelDownloadWait));
        EventDispatcher.Instance.UnsubscribeC(DailyReturnPortraitCdnSuccessEvent, new UnityAction(OnDailyReturnRewardsPortraitCdnSuccess));
        EventDispatcher.Instance.UnsubscribeC(DailyReturnPortraitCdnFailedEvent, new UnityAction(OnDailyReturnRewardsPortraitCdnFailed));
        EventDispatcher.Instance.UnsubscribeC("OnDailyReturnRewardsCollectClick", new UnityAction(BeginLoadingScene));
        EventDispatcher.Instance.UnsubscribeC("OnDailyReturnRewardsContinueClick", new UnityAction(SaveShownDayAndClose));
        EventDispatcher.Instance.UnsubscribeC("OnDailyReturnRewardsPassClick", new UnityAction(ForwardToNextPanel));
        EventDispatcher.Instance.UnsubscribeC("OnDailyReturnRewardsMemoClick", new UnityAction(ShowDailyReturnMemo));
        EventDispatcher.Instance.UnsubscribeC("OnDailyReturnRewardsDayRolled", new UnityAction(OnResetSearchClick));
    }
    public void OnAvatarClickProceed()
    {
        // The connecting animation is shown before the lobby routine starts, so it covers the wait
        // until that routine finishes.
        CommonUserInterface.Instance.ShowConnectingAnimation();

        StartCoroutine(LobbyRoutine());
    }
    /// <summary>
    /// Shows a confirm popup for converting offerwall points into the given currency; points and
    /// amount stay 0 when GameBalance has no instance.
    /// </summary>
    private void ShowOfferwallConvertConfirm(int currency)
    {
        int points = 0;
        int amount = 0;
        if (GameBalance.Instance != null)
        {
            points = GameBalance.Instance.GetOwpk();
            amount = GameBalance.Instance.GetOwpuValue(currency);
        }
        // Worked example: with amount 50 the text ends "+50", then the tag held in
        // VerticalOffsetTag and the currency text, centred at 120% size; the closing </voffset>
        // pairs with that tag.
        string content = LocalizationManager2.Instance.GetLocalizedTextById(1359)
            .Replace("{points}", points.ToString())
            + "\n\n<align=\"center\"><size=120%>+" + amount + VerticalOffsetTag + FormatCurrencyAmount(currency) + "</voffset>";

        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall convert confirm popup for " + currency +
                                " (" + points + " points -> " + amount + ")");

        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
            LocalizationManager2.Instance.GetLocalizedText("confirmtitle"),
            content,
            LocalizationManager2.Instance.GetLocalizedTextById(1354),
            LocalizationManager2.Instance.GetLocalizedText("cancel"),
            new UnityAction(ConfirmOfferwallConvert),
            new UnityAction(CancelOfferwallConvert),
            UiScreenId.popupOfferwallConvertConfirm);
    }
    private void ClearCachedText()
    {
        cachedText = null;
    }
    private void StartRewardRoutine()
    {
        StartCoroutine(RefreshLobbyRoutine());
    }
    /// <summary>
    /// Picks the story save for an anthology's default slot, clamped to the anthology's story list.
    /// </summary>
    public StorySaveData GetActiveAnthologyStorySafe(int anthologyIndex)
    {
        AssetAnthology anthology = AssetLookup.FindAnthology(anthologyIndex);
        AnthologySave save = Account.Instance2.FindAnthologyEntry(anthologyIndex);
        // With no save entry the first available story is used.
        if (null == save)
        {
            return Account.Instance2.GetStorySaveSafe(anthology.header.availableStories[0], -1);
        }

        // Worked example: with 3 available stories and a default slot of 5 the index is clamped to
        // the last story, index 2.
        if (save.GetDefaultSlotValue(-1) >= anthology.header.availableStories.Count)
        {
            return Account.Instance2.GetStorySaveSafe(anthology.header.availableStories[anthology.header.availableStories.Count - 1], -1);
        }
        return Account.Instance2.GetStorySaveSafe(anthology.header.availableStories[save.GetDefaultSlotValue(-1)], -1);
    }

    private void FinishSketchLoading()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The claim attempt counter is reset before the sketches open, and blockingPopupOpen is
        // cleared only after OpenSketchesFinal returns.
        claimAttemptCount = 0;
        OpenSketchesFinal();
        blockingPopupOpen = false;
    }

    /// <summary>
    /// Builds the single card for the "new" filter, or an empty list when no anthology matches that
    /// filter or an exception is caught.
    /// </summary>
    private List<CardEntry>  BuildNewFilterItems()
    {
        List<CardEntry> result = new List<CardEntry>();
        try
        {
            List<int> anthologyIds = CollectFilteredAnthologies(StoryFilter.filterNew);
            if (0 == anthologyIds.Count)
            {
                return result;
            }

            // The catalog entry is optional; without it total and limit stay 0 and the fallback
            // card is used.
            CounterBag entry = null;
            if (null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset)
            {
                entry = AssetsManager.Instance2.lobbyDataAsset.GetEntryCatalog().GetNewReleasesEntry();
            }

            int total = 0;
            int limit = 0;
            int coverId = -1;
            if (null != entry)
            {
                total = entry.Total;
                limit = entry.Limit;
                coverId = JsonEntryCatalog.LookupEntryValue31(entry, LanguageManager.Instance.GetSelectedLanguage());
            }

            // A positive cover id for the selected language gives the CoverNew card, created
            // hidden; otherwise the CoverNewFallback card is used with cover id 0 and stays
            // visible.
            if (coverId > 0)
            {
                CardEntry item = CreateFilterItem(CoverNew,
                                                  coverId,
                                                  total,
                                                  limit,
                                                  "",
                                                  NewPattern,
                                                  StoryFilter.filterNew,
                                                  anthologyIds);
                item.IsVisible = false;
                result.Add(item);
            }
            else
            {
                result.Add(CreateFilterItem(CoverNewFallback,
                                            0,
                                            total,
                                            limit,
                                            "",
                                            NewPattern,
                                            StoryFilter.filterNew,
                                            anthologyIds));
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        return result;
    }

    /// <summary>
    /// Packs filter card data into a CardEntry; cover id, total and limit are stored in the Width,
    /// Height and Priority fields as shown.
    /// </summary>
    private CardEntry CreateFilterItem(string title,
                                       int coverId,
                                       int total,
                                       int limit,
                                       string subtitle,
                                       string description,
                                       StoryFilter filter,
                                       List<int> anthologyIds)
    {
        return new CardEntry
        {
            Kind = CoverTextSource.coverTextClient,
            Title = title,
            Width = coverId,
            Height = total,
            Priority = limit,
            Subtitle = subtitle,
            Description = description,
            FilterMode = filter,
            IsLocked = false,
            Level = 1,
            IsHidden = false,
            Tags = new List<int>(anthologyIds)
        };
    }

    /// <summary>
    /// Clears the pending request state before any popup, so a new request can start from either
    /// popup.
    /// </summary>
    private void OnBackendOperationFailed()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        pendingOperationIndex = -1;
        IsRequestPending = false;
        // A redSemaphore result shows the offerwall-not-available popup and skips the generic
        // error.
        if (OperationResultCode.redSemaphore == BackendOperationsManager.Instance2.GetLastOperationCode())
        {
            OnOfferwallRowClickNotAvailable();
            return;
        }
        // The generic error text ends with the device id in brackets, so a reported error can be
        // matched to the device.
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                                                      LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")",
                                                      LocalizationManager2.Instance.GetLocalizedText("ok"),
                                                      UiScreenId.popupBackendError);
    }

    private void HandleLoadFailure()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        ShowEmailCollectPopup2();
    }

    /// <summary>
    /// Uses the filter from GetActiveFilter2 while its tab is active, and otherwise falls back to
    /// GetActiveFilter.
    /// </summary>
    StoryFilter ResolveFilter()
    {
        StoryFilter filter = GetActiveFilter2();
        if (!IsFilterTabActive(filter))
        {
            filter = GetActiveFilter();
        }
        return filter;
    }

    static string GetGenreLabel(int id)
    {
        return OfferwallRewards.GetOfferwallSubtitle(id);
    }

    private void ActivateNewFilter()
    {
        ActivateFilter(StoryFilter.filterNew);
    }

    /// <summary>
    /// Swaps the free-diamonds notification for its hidden version and refreshes both diamond texts
    /// before the reward popup shows incentAdResultAmount.
    /// </summary>
    private void OnIncentAdRewardCollected()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        notificationFreeDiamonds.SetActive(false);
        notificationFreeDiamondsHidden.SetActive(true);
        UpdateFreeDiamondsText2();
        RefreshGemPillText();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("rewardtitle"), LocalizationManager2.Instance.GetLocalizedText("incentadthanks"), LocalizationManager2.Instance.GetLocalizedText("collect"), UiScreenId.popupIncentAd0Success).ShowDiamonds(incentAdResultAmount);
    }
}
