/*
 * Drives the lobby scene's story hints, search button, reward popups and navigation.
 * UpdateAnthologiesHints rebuilds four parallel hint arrays indexed by anthology header index:
 * state, base state, icon and hint state. RefreshThumbnailHints later reads those arrays to
 * decorate grid and list thumbnails. Other methods restart the focused anthology, open the lounge
 * for a skin picked in the skin shop, and build the daily rewards text. Awake sets the static
 * Instance, logs device-capability telemetry and caches panel layout. Most UI methods catch
 * exceptions and log them through GameUtils.LogException3, so a failure stops only the rest of
 * that method.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Walks every row group and each of its covers, using the cover's own group index to pick the
    /// matching entry. Texts change only when TryGetCoverText succeeds, so a cover keeps its old
    /// title when no text is found. One exception ends the whole pass, including later groups.
    /// </summary>
    private void RefreshCoverTexts()
    {
        try
        {
            for (int i = 0; i < rowGroups.Count; i++)
            {
                CardGroup group = rowGroups[i];
                // Groups that are null or have no root are skipped, but the walk goes on to the
                // next group.
                if (group == null || null == group.Root)
                {
                    continue;
                }
                for (int c = 0; c < group.Covers.Count; c++)
                {
                    CoverCardItem cover = group.Covers[c];
                    if (null == cover)
                    {
                        continue;
                    }
                    int groupIndex = cover.GetGroupIndex();
                    // Bounds check on the cover's index: with 3 entries, an index of 3 or -1
                    // leaves that cover untouched.
                    if (groupIndex >= 0 && groupIndex < group.Entries.Count)
                    {
                        string coverTitle;
                        string coverSubtitle;
                        if (TryGetCoverText(group.Entries[groupIndex], out coverTitle, out coverSubtitle))
                        {
                            cover.SetCoverTexts(coverTitle, coverSubtitle);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Replaces all four arrays with new ones of fixed length 81, then writes hintNone into the
    /// first anthologyDisplayOrder.Length slots. Slots are addressed by anthology header index, not
    /// list position, so every header index used below must fit the arrays.
    /// </summary>
    public void UpdateAnthologiesHints()
    {
        anthologyStates = new StoryHintKind[81];
        baseHintStates = new StoryHintKind[81];
        anthologyIcons = new StoryHintKind[81];
        anthologyHintStates = new StoryHintKind[81];
        for (int i = 0; i < anthologyDisplayOrder.Length; i++)
        {
            anthologyStates[i] = StoryHintKind.hintNone;
            baseHintStates[i] = StoryHintKind.hintNone;
            anthologyIcons[i] = StoryHintKind.hintNone;
            anthologyHintStates[i] = StoryHintKind.hintNone;
        }
        try
        {
            // isProfileDirty becomes true when the lobby data asset is missing. If the lookup
            // throws, the flag keeps its previous value.
            isProfileDirty = null == AssetsManager.Instance2.lobbyDataAsset;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        bool lobbyDataAvailable = IsLobbyDataAvailable();
        try
        {
            // For each anthology asset, gathers its score record, active save, current chapter and
            // story header. It then checks the selected language against the revision stored in
            // the save header (IncrementValue).
            for (int c = 0; c < AssetsManager.Instance2.anthologyAssets.Count; c++)
            {
                int anthologyIndex = AssetsManager.Instance2.anthologyAssets[c].header.index;
                AnthologyScore score = RecordRegistry.GetRecordDescriptionOrLog(anthologyIndex);
                StorySaveData save = GetActiveAnthologyStorySafe(anthologyIndex);
                int chapter = save.Header.GetCurrentProgressIndex();
                AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(save.Header.Index);
                bool languageSupported = IsLanguageSupported(storyHeader, chapter, save.Header.IncrementValue, LanguageManager.Instance.GetSelectedLanguage());
                try
                {
                    // Language fallback runs only for languages other than en and ru, and only
                    // when the chapter index is below the number of chapter asset packs. If the
                    // latest ink revision supports the language, the chapter is restarted silently
                    // and the save adopts that revision, so the story counts as playable.
                    // RestartChapterSilent runs before the new revision is written into the
                    // header.
                    if (!languageSupported && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.en && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.ru && chapter < storyHeader.chapterAssetPacks.Count)
                    {
                        int latestRevision = storyHeader.GetLatestInkRevision(chapter);
                        if (IsLanguageSupported(storyHeader, chapter, latestRevision, LanguageManager.Instance.GetSelectedLanguage()))
                        {
                            RestartChapterSilent(storyHeader, save);
                            languageSupported = true;
                            save.Header.IncrementValue = latestRevision;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors in the fallback are logged here, so the hint evaluation below still
                    // runs for this anthology.
                    GameUtils.LogException3(ex);
                }
                // Precedence is: completed first, then locked or unsupported language, then the
                // normal new or continue hints. All four arrays get the same value in the first
                // two branches.
                if (storyHeader.IsChapterOverTotalStrict(chapter))
                {
                    anthologyStates[anthologyIndex] = StoryHintKind.hintCompleted;
                    baseHintStates[anthologyIndex] = StoryHintKind.hintCompleted;
                    anthologyIcons[anthologyIndex] = StoryHintKind.hintCompleted;
                    anthologyHintStates[anthologyIndex] = StoryHintKind.hintCompleted;
                }
                else if (storyHeader.IsChapterLockedTrue(chapter) || !languageSupported)
                {
                    // Defaults to in-development. Available lobby data turns the hint into
                    // discontinued, and that wins over a hiatus tag: with lobby data present and a
                    // hiatus tag, the result is hintDiscontinued.
                    StoryHintKind hint = StoryHintKind.hintInDevelopment;
                    if (lobbyDataAvailable)
                    {
                        hint = StoryHintKind.hintDiscontinued;
                    }
                    else if (score != null && score.HasHiatusTag())
                    {
                        hint = StoryHintKind.hintOnHiatus;
                    }
                    anthologyStates[anthologyIndex] = hint;
                    baseHintStates[anthologyIndex] = hint;
                    anthologyIcons[anthologyIndex] = hint;
                    anthologyHintStates[anthologyIndex] = hint;
                }
                else
                {
                    // The icon takes the score's StoryHintValue when any of the five filters is
                    // filterNew. The hint state becomes new-story only if that value is
                    // hintNewStory and completion is zero or less.
                    if (score != null)
                    {
                        if (score.PrimaryFilter == StoryFilter.filterNew || score.SecondaryFilter == StoryFilter.filterNew || score.TertiaryFilter == StoryFilter.filterNew || score.FourthFilter == StoryFilter.filterNew || score.FifthFilter == StoryFilter.filterNew)
                        {
                            anthologyIcons[anthologyIndex] = score.StoryHintValue;
                            if (anthologyIcons[anthologyIndex] == StoryHintKind.hintNewStory && anthologyCompletionPercents[anthologyIndex] <= 0)
                            {
                                anthologyHintStates[anthologyIndex] = StoryHintKind.hintNewStory;
                            }
                        }
                    }
                    // Any positive completion sets state, base state and hint state to
                    // continue-playing, but the icon keeps its new-story value. Example:
                    // StoryHintValue hintNewStory at 40% gives icon hintNewStory and the other
                    // three hintContinuePlaying.
                    if (anthologyCompletionPercents[anthologyIndex] > 0)
                    {
                        anthologyStates[anthologyIndex] = StoryHintKind.hintContinuePlaying;
                        baseHintStates[anthologyIndex] = StoryHintKind.hintContinuePlaying;
                        anthologyHintStates[anthologyIndex] = StoryHintKind.hintContinuePlaying;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // One try covers the whole loop, so an exception on one anthology stops the later
            // ones, which keep their reset values.
            GameUtils.LogException3(ex);
        }
    }

    private void StartProfileFadeAnimation()
    {
        // Runs the focus transition coroutine on the profile fade and profile item, lasting
        // timeFocusItemAnimation, with the final flag false.
        StartCoroutine(TransitionFocusRoutine(profileFade2, profileItem2, timeFocusItemAnimation, false));
    }

    /// <summary>
    /// Reads the last chapter snapshot from the focused item. If reading it throws, the method
    /// continues as if there were no snapshot.
    /// </summary>
    public void RestartStory0()
    {
        PlayerProgress restoreDesc = null;
        try
        {
            restoreDesc = focusItem.GetComponent<FocusItem>().chapterSnapshotsItem.GetLastChapterSnapshotRestoreDesc();
        }
        catch (Exception ex)
        {
            restoreDesc = null;
            GameUtils.LogException3(ex);
        }
        // For languages other than en and ru, the snapshot's Score selects the story in
        // availableStories and its Lives is passed as the chapter, checked at revision -1. An
        // unsupported language routes to OnPlaySoonClick and returns before anything is reset.
        if (restoreDesc != null && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.en && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.ru)
        {
            try
            {
                AssetStoryHeader storyHeader = null;
                if (null!=currentAnthology)
                {
                    storyHeader = AssetLookup.FindStoryHeaderByIndex(currentAnthology.header.availableStories[restoreDesc.Score]);
                }
                if (storyHeader != null && !IsLanguageSupported(storyHeader, restoreDesc.Lives, -1, LanguageManager.Instance.GetSelectedLanguage()))
                {
                    OnPlaySoonClick();
                    return;
                }
            }
            catch (Exception ex2)
            {
                GameUtils.LogException3(ex2);
            }
        }
        HideStoryRestartPopup();
        if (null!=currentAnthology)
        {
            // The bound is read once before any reset, and the loop includes it. Progress 2 resets
            // stories 0, 1 and 2; progress -1 resets none. Indices past availableStories or
            // stories the account does not own are skipped.
            for (int last = Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).GetProgress(-1), i = 0; i <= last; i++)
            {
                if (i < currentAnthology.header.availableStories.Count && Account.Instance2.OwnsAsset(currentAnthology.header.availableStories[i]))
                {
                    Account.Instance2.GetStorySaveSafe(currentAnthology.header.availableStories[i], -1).ResetState(true);
                }
            }
            // Progress goes back to 0 only after the per-story resets, which needed the old value
            // as their bound.
            Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).SetProgress(0, -1);
        }
        // Clearable ids are cleared even when no anthology is current. The focus is then refreshed
        // before play starts.
        Account.Instance2.ClearClearableIds();
        UpdateAnthologyFocus(anthologyPreview2);
        OnPlayClickStart();
    }

    /// <summary>
    /// Does nothing while the offerwall is disabled. Each text comes from a separate
    /// LocalizationManager2.CreateLoggedInstance call.
    /// </summary>
    public void ShowOfferwallUnavailablePopup()
    {
        if (!offerwallEnabled)
        {
            return;
        }
        CommonUserInterface.Instance.ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("instd"), LocalizationManager2.CreateLoggedInstance().GetFormattedTextById(10), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("UpdateGameModeOnOffState"), UiScreenId.popupOfferwallUnavailable, 1274f, -76);
    }

    private void ForwardToNextPanel()
    {
        // Passes straight through to the game passes screen.
        ShowGamePassesScreen();
    }

    private void OpenLoungeForSelectedSkin()
    {
        // Acts only while the lobby is the top screen. Otherwise the selected entry stays stored
        // for a later call.
        if (ScreenStack.PeekScreen() != UiScreenId.screenLobby)
        {
            return;
        }

        ItemData entry = SkinShopItem.lastSelectedEntry;
        // The static selection is cleared before the null check, so each selected entry is handled
        // at most once.
        SkinShopItem.lastSelectedEntry = null;

        if (entry == null)
        {
            return;
        }

        try
        {
            // The skin shop closes, the badge refreshes and the profile-data bundle is destroyed
            // before the availability checks. These steps happen even when a not-available popup
            // follows.
            CommonUserInterface.Instance.GetSkinShop().InstantClose();
            RefreshSkinShopNewSkinsBadge();
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5);
            if (!AssetLookup.HasAnthologyPreview(entry.GroupId))
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion);
                return;
            }
            AssetAnthologyPreview2 preview = AssetLookup.FindAnthologyPreview2(entry.GroupId);
            LoungeGroup loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetLoungeGroups().GetCategoryById(entry.GroupId);
            // A missing or unavailable lounge group, or the IsLngfeEnabled check returning false,
            // shows the same not-available popup used for a missing preview.
            if (loungeGroup == null || !loungeGroup.IsAvailable || !GameBalance.Instance.IsLngfeEnabled())
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion);
                return;
            }
            InitStoryChapterInformation2(preview);
            SetPendingRefresh(true);
            // The character (DisplayName) and look (Description) are stored on SceneLoungeManager
            // before the open-request event is dispatched, so they are already set when it is
            // handled.
            SceneLoungeManager.SetPendingLoungeCharacter(entry.DisplayName);
            SceneLoungeManager.SetPendingLoungeLook(entry.Description);
            EventDispatcher.Instance.Dispatch(onLobbyLoungeOpenRequested, 0f);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private void ShowAdErrorPopup()
    {
        // Like the offerwall popup, the ad error popup appears only while the offerwall is
        // enabled.
        if (!offerwallEnabled)
        {
            return;
        }
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("adserrorbody"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupIncentAd0Failed);
    }

    private void ExitToMainMenu()
    {
        // Lobby state is reset before the blurred restart begins.
        ResetLobbyState3();
        AppManager.GetInstanceOrWarnEmpty().BeginBlurRestart(true, true);
    }

    private void SetSearchButtonOn(bool isOn)
    {
        try
        {
            if (null == searchButtonImage)
            {
                return;
            }

            // Sprites load lazily, choosing the "@HD" suffix on screens taller than 1200 and "@SD"
            // otherwise. While either sprite is still null, both loads are retried on every call.
            if (null == normalSprite || null == highlightSprite)
            {
                string suffix = "@SD";
                if (DisplayTuning.IsScreenTallerThan1200())
                {
                    suffix = "@HD";
                }

                normalSprite = Resources.Load<Sprite>(LobbySearchButtonName + suffix);
                highlightSprite = Resources.Load<Sprite>(LobbySearchButtonOnName + suffix);
            }

            Sprite sprite = normalSprite;
            if (isOn)
            {
                sprite = highlightSprite;
            }

            if (null == sprite)
            {
                // isHighlighted works as a one-time guard, so the missing-sprite message is logged
                // once. The button keeps whatever sprite it already shows.
                if (!isHighlighted)
                {
                    isHighlighted = true;
                    GameUtils.LogDebugIfEnabled("SceneLobbyManager2.SetSearchButtonOn() - sprite lobbysearchbutton / lobbysearchbuttonon not found in Resources, the button keeps its scene sprite");
                }
                return;
            }

            // Assigns only when the sprite actually changes.
            if (searchButtonImage.sprite != sprite)
            {
                searchButtonImage.sprite = sprite;
            }
        }
        catch (Exception lex)
        {
            GameUtils.LogException3(lex);
        }
    }

    private void ShowDailyRewardsPopup(List<int> rewardCounts, List<int> passRewardCounts)
    {
        String dailyText = "";
        String passText = "";
        // Looks at no more than 16 reward slots. Each slot's pass share is clamped between 0 and
        // the slot's total, and the daily text gets the rest. Example: total 5, pass 7 gives pass
        // 5 and daily 0; pass -2 gives pass 0 and daily 5.
        for (int i = 0; i < rewardCounts.Count && i < 16; i++)
        {
            int passCount = 0;
            if (i < passRewardCounts.Count)
            {
                passCount = Mathf.Clamp(passRewardCounts[i], 0, rewardCounts[i]);
            }
            dailyText = AppendBonusText(dailyText, i, rewardCounts[i] - passCount);
            passText = AppendBonusText(passText, i, passCount);
        }
        String bodyKey = "drcwcollectedboth";
        // Pass text is tested first, so when both texts are empty the daily-only body is used.
        if (passText.Length == 0)
        {
            bodyKey = "drcwcollecteddaily";
        }
        else if (dailyText.Length == 0)
        {
            bodyKey = "drcwcollectedpass";
        }
        // The no-pass footer applies only when there is no pass text and the current calendar
        // snapshot's ResolvePriceKindMode returns -1. In that case the return-rewards popup
        // replaces this one, and the tier sections below are not added.
        bool noPass = passText.Length == 0 && CalendarSnapshot.Current != null && -1 == CalendarSnapshot.Current.ResolvePriceKindMode();
        String footerKey = "drcwcollectedkeep";
        if (noPass)
        {
            footerKey = "drcwcollectednopass";
        }
        String message = LocalizationManager2.Instance.GetLocalizedText(bodyKey).Replace("{dailyrewards}", dailyText).Replace("{passrewards}", passText) + "\n\n" + LocalizationManager2.Instance.GetLocalizedText(footerKey);
        if (noPass)
        {
            ShowDailyReturnRewardsPopup(message);
            return;
        }
        String skinTokens = "";
        // Slots 6 to 10 with positive counts add tier stars to the skinTokens section, and slots
        // 11 to 15 feed blueprints. Each non-empty section goes under its own memo key.
        for (int j = 6; j < 11 && j < rewardCounts.Count; j++)
        {
            if (rewardCounts[j] > 0)
            {
                skinTokens += BuildTierStarsText(j);
            }
        }
        String blueprints = "";
        for (int k = 11; k < 16 && k < rewardCounts.Count; k++)
        {
            if (rewardCounts[k] > 0)
            {
                blueprints += BuildTierStarsText(k);
            }
        }
        if (skinTokens.Length > 0)
        {
            message = BuildPopupMessage(message, skinTokens + ShortSpaceTag, "drcwmemoskintoken");
        }
        if (blueprints.Length > 0)
        {
            message = BuildPopupMessage(message, blueprints + "<space=-0.11em>", "drcwmemoblueprint");
        }
        // Receives the daily return rewards popup's hide animation time.
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText(""), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupDailyReturnRewardsCollected, dailyReturnRewardsManager.animatedPopupManager.GetHideAnimationTime());
    }

    private void CancelOfferwallConvert()
    {
        // Logs the pending index before resetting it to -1.
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall convert cancelled for " + pendingConvertIndex);
        pendingConvertIndex = -1;
    }

    private void HandleLobbyParticlesStop()
    {
        // Stops the particles and disables the cameras.
        StopLobbyParticles();
    }

    /// <summary>
    /// Grid thumbnails always show anthologyStates. List thumbnails choose by their parent
    /// GridController's filter: filterNew shows the icon array, filterSearch shows
    /// GetDisplayHintStatus, and anything else, including a parent without a GridController, shows
    /// anthologyStates.
    /// </summary>
    private void RefreshThumbnailHints(int anthologyIndex)
    {
        try
        {
            // thumbnails
            foreach (GameObject thumbnailObject in gridThumbnails)
            {
                // A thumbnail object without ThumbnailItem throws here, which ends the refresh for
                // all remaining thumbnails.
                ThumbnailItem thumbnail = thumbnailObject.GetComponent<ThumbnailItem>();
                if (thumbnail.index == anthologyIndex)
                {
                    thumbnail.UpdateAnthologieHint(anthologyStates[anthologyIndex]);
                }
            }

            // thumbnails in picked grids have a separate hint based on a separate array
            foreach (GameObject listObject in listThumbnails)
            {
                ThumbnailItem listThumbnail = listObject.GetComponent<ThumbnailItem>();
                if (listThumbnail.index == anthologyIndex)
                {
                    StoryHintKind hint = anthologyStates[anthologyIndex];
                    GridController grid = listObject.transform.parent.GetComponent<GridController>();
                    if (null!=grid&&StoryFilter.filterNew== grid.filter)
                    {
                        hint = anthologyIcons[anthologyIndex];
                    }
                    else if (null != grid && StoryFilter.filterSearch == grid.filter)
                    {
                        hint = GetDisplayHintStatus(anthologyIndex);
                    }
                    listThumbnail.UpdateAnthologieHint(hint);
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void StopLobbyParticles()
    {
        // Null entries are skipped. Cameras are disabled after every particle system has stopped.
        for (int i = 0; i < lobbyParticles.Count; i++)
        {
            if (null != lobbyParticles[i])
            {
                lobbyParticles[i].Stop();
            }
        }
        DisableCameras();
    }

    private void GetAnthologyFilterNames(int anthologyIndex, List<string> filterNames)
    {
        // The list is cleared first, so a missing score leaves the caller with an empty list.
        filterNames.Clear();
        AnthologyScore score = RecordRegistry.GetRecordDescriptionOrLog(anthologyIndex);
        if (score == null)
        {
            return;
        }

        // Only the first three filters are named, and none, search and newFilterLgbtq are left
        // out. Each name is localized by its enum text and added through AddUniqueLimitedString.
        StoryFilter[] filters = new StoryFilter[] { score.PrimaryFilter, score.SecondaryFilter, score.TertiaryFilter };

        for (int i = 0; i < filters.Length; i++)
        {
            if (StoryFilter.filterNone != filters[i] && StoryFilter.filterSearch != filters[i] && StoryFilter.newFilterLgbtq != filters[i])
            {
                AddUniqueLimitedString(filterNames, LocalizationManager2.Instance.GetLocalizedText(filters[i].ToString()));
            }
        }
    }

    /// <summary>
    /// True for the nine filters listed, false for every other value.
    /// </summary>
    public static bool IsGroupedFilter(StoryFilter filter)
    {
        switch (filter)
        {
            case StoryFilter.filterNew:
            case StoryFilter.filterAll:
            case StoryFilter.filterContinuePlaying:
            case StoryFilter.filterMostPopular:
            case StoryFilter.filterFavorites:
            case StoryFilter.filterSearch:
            case StoryFilter.filterFranchises:
            case StoryFilter.filterExplore:
            case StoryFilter.filterStarter:
                return true;
            default:
                return false;
        }
    }

    private void HandlePostPopupState()
    {
        // At most one follow-up runs, each 0.25 s later through Invoke, which needs a method with
        // that exact name on this component. The static flag is cleared right away so it fires
        // once. The wheel-of-fortune branch does not hide the connecting animation.
        isLogoAnimating = false;
        if (ContentAvatarPage.closeProfileAndOpenWheelOfFortune)
        {
            Invoke("OnWheelOfFortuneClick", 0.25f);
            ContentAvatarPage.closeProfileAndOpenWheelOfFortune = false;
        }
        else if (LoadingThemeSubscription.PopupPending)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            Invoke("ShowGamePassesScreen", 0.25f);
            LoadingThemeSubscription.PopupPending = false;
        }
        else
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
        }
    }

    private void HideRewardsPopover()
    {
        try
        {
            if (null != rewardsPopover && rewardsPopover.IsOpen())
            {
                rewardsPopover.HideImmediate();
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void Awake()
    {
        // Sets the static Instance before anything else in Awake runs.
        Instance = this;
        cutsceneStarted = false;

        EnsureOfferTimer();

        isSearchPending = false;

        // The language event is sent only when the country code is "de". The techDef events below
        // report resolution and texture format, tier, video, RAM loading and post-processing
        // support.
        if (GeoLocationManager.GetCountryCode().Equals("de"))
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.lang.ToString(), LanguageManager.Instance.GetSelectedLanguage().ToString(), GeoLocationManager.GetCountryCode(), true, true);
        }

        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), DisplayTuning.GetResolutionTierLabel(), DisplayTuning.GetTextureFormatTag(), true, true);
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), ClientEventCode.tier.ToString(), PlatformChecks.GetCurrentTier().ToString(), true, true);
        
        if (PlatformChecks.IsAlwaysReady())
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), ClientEventCode.video.ToString(), AnalyticsEventId.vidsup.ToString(), true, true);
        }
        else
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), ClientEventCode.video.ToString(), AnalyticsEventId.vidnosup.ToString(), true, true);
        }
        
        if (PlatformChecks.IsFeatureOn())
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), ClientEventCode.ram.ToString(), AnalyticsEventId.resloadskp.ToString(), true, true);
        }
        else
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), ClientEventCode.ram.ToString(), AnalyticsEventId.resloadalw.ToString(), true, true);
        }
        if (PlatformChecks.IsAlwaysSupported())
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), ClientEventCode.post.ToString(), AnalyticsEventId.postsup.ToString(), true, true);
        }
        else
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.techDef.ToString(), ClientEventCode.post.ToString(), AnalyticsEventId.postnosup.ToString(), true, true);
        }

        // Both buttons must carry a RectTransform and a CanvasGroup. Their starting anchored
        // positions are stored as the panels' rest positions.
        leftPanelRect = recommendedSetupButton.GetComponent<RectTransform>();
        rightPanelRect = shuffleButton.GetComponent<RectTransform>();
        leftPanelStartPosition = leftPanelRect.anchoredPosition;
        rightPanelStartPosition = rightPanelRect.anchoredPosition;
        leftPanelGroup = recommendedSetupButton.GetComponent<CanvasGroup>();
        rightPanelGroup = shuffleButton.GetComponent<CanvasGroup>();

        CacheSearchButtonLayout();

        ImageFrameAnimation.SetAnimationSystemVersionOverride(-1);

        EnsureRefreshCooldowns();

        // CoinCount goes up by one each time Awake runs, and the loading progress snapshot is
        // reset to 0.
        Account.Instance2.CoinCount++;
        AssetsManager.Instance2.GetLoadingProgressSnapshot().Reset(0);
    }

    bool IsLobbyBusy()
    {
        // Busy when App42 or the assets manager is busy; a null assets manager is tolerated.
        if (App42Manager.Instance.IsBusy())
        {
            return true;
        }
        if (null != AssetsManager.Instance2 && AssetsManager.Instance2.IsBusy())
        {
            return true;
        }
        // The connection animation blocks only when neither ignoreConnectionAnimation nor
        // connectingAnimationActive is set. Example: animation on and connectingAnimationActive
        // true gives not busy.
        bool bToBlock = CommonUserInterface.Instance.ConnectionAnimationEnabled();
        if (ignoreConnectionAnimation)
        {
            bToBlock = false;
        }
        if (connectingAnimationActive)
        {
            bToBlock = false;
        }
        if (bToBlock)
        {
            return true;
        }
        return false;
    }

    private void ShowFeatureUnavailablePopup()
    {
        // Uses the same generic one-button popup layout as the lounge message, with the
        // featurenotavailable text.
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("featurenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion);
    }

    void ClearRowGroups()
    {
        rowGroups.Clear();
        // isPatternLoaded is reset together with the list, so the flag never claims a pattern for
        // groups that are gone.
        isPatternLoaded = false;
    }

    private void PlayLobbyParticles()
    {
        // Each non-null system is reactivated before Play, and then all cameras are enabled.
        for (int i = 0; i < lobbyParticles.Count; i++)
        {
            if (null != lobbyParticles[i])
            {
                lobbyParticles[i].gameObject.SetActive(true);
                lobbyParticles[i].Play();
            }
        }
        EnableAllCameras();
    }

    private void StopFilterPulse()
    {
        try
        {
            // Both the instance and its FilterItem component may be absent, and either case is
            // skipped quietly.
            if (null == filterItemInstance)
            {
                return;
            }

            FilterItem filterItem = filterItemInstance.GetComponent<FilterItem>();
            if (null != filterItem)
            {
                filterItem.StopPulse();
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    public void OnSocialModeChanged()
    {
        // Social mode changes re-run the show/hide logic for social features.
        ShowHideSocialFeatures();
    }

    private void ResetSearch()
    {
        try
        {
            // The order matters: the input field loses focus before its selection and text are
            // reset. Search results are cleared, both pending routines are stopped, and only then
            // does the popup animation start again in idleCoroutine.
            isReady = false;
            SetSearchButtonOn(false);
            if (null != lobbySearchBar)
            {
                if (null != lobbySearchBar.inputField && lobbySearchBar.inputField.isFocused)
                {
                    lobbySearchBar.inputField.DeactivateInputField();
                }
                ClearSearchBarSelection();
                lobbySearchBar.ResetField();
            }
            OnSearchClear();
            StopPendingCoroutine();
            StopPendingRoutine();
            idleCoroutine = StartCoroutine(RunPopupAnimation(false, false));
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
}
