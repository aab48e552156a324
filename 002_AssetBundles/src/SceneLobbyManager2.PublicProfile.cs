/*
 * Builds a preference profile for story recommendations and runs most of the lobby's entry points:
 * starting the lobby load or sign-in, opening the player's public profile, retrying downloads,
 * quitting and going back. Several handlers ask Account.Instance2 whether a one-time hint flag is
 * set and add it with AddToBucket on the first pass. The hint popup's button then calls the same
 * handler again, so the real action runs on the second pass. State shared across calls, such as
 * blockingPopupOpen, isLogoAnimating, cdnRetryCount4 and the cached timers, lives in fields of
 * this partial class. Most handlers wrap their work in try/catch and only log failures through
 * GameUtils.LogException3, so the lobby keeps running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Fills a fresh AvatarPartData with per-filter weights, the list of reachable anthologies, a
    /// stable hash of the device and the current week and day buckets. If any step throws, the
    /// exception is logged and the partly filled state is still returned, so callers never get
    /// null.
    /// </summary>
    private AvatarPartData BuildPlayerLobbyState()
    {
        AvatarPartData state = new AvatarPartData();
        try
        {
            List<int> endedStories = Account.Instance2.GetEndedStories();
            // highlighted marks filters that already got the full weight of 1.0, so the concept
            // pass below will not overwrite them.
            bool[] highlighted = new bool[state.Weights.Length];
            List<int> highlightIds = new List<int>();
            for (int I = 0; I < endedStories.Count; I += 1)
            {
                // Ended-story values are used directly as filter indices into Weights, so values
                // outside the array are skipped, not thrown on.
                if (0 <= endedStories[I] && endedStories[I] < state.Weights.Length)
                {
                    if (ItemRanker.IsHighlightKind((StoryFilter)endedStories[I]))
                    {
                        highlighted[endedStories[I]] = true;
                        state.Weights[endedStories[I]] = 1.0f;
                        // highlightIds stays free of duplicates because it feeds the Version hash
                        // below, and a repeated id would change that hash.
                        if (!highlightIds.Contains(endedStories[I]))
                        {
                            highlightIds.Add(endedStories[I]);
                        }
                    }
                }
            }
            state.Offsets = Account.Instance2.GetFullyAvailableAnthologies();
            List<int> availableIndices = Account.Instance2.GetAvailableAnthologyIndices();
            // Ids becomes the union of available and fully available anthologies, in that order,
            // keeping the first position of each. For example, available [4, 7] and fully
            // available [7, 9] give Ids [4, 7, 9].
            for (int J = 0; J < availableIndices.Count; J += 1)
            {
                state.Ids.Add(availableIndices[J]);
            }
            for (int K = 0; K < state.Offsets.Count; K += 1)
            {
                if (!state.Ids.Contains(state.Offsets[K]))
                {
                    state.Ids.Add(state.Offsets[K]);
                }
            }
            state.Tags = Account.Instance2.GetLoadedAssetIds(AssetsManager.Instance2.anthologyAssets);
            float[] conceptWeights = new float[state.Weights.Length];
            // Each reachable anthology adds 0.15 to its first starter concept and 0.05 to its
            // second; later concepts are ignored.
            for (int J = 0; J < state.Ids.Count; J += 1)
            {
                List<StoryFilter> concepts = GetStarterConcepts(state.Ids[J]);
                for (int S = 0; S < concepts.Count && S < 2; S += 1)
                {
                    float bonus = 0.05f;
                    if (S == 0)
                    {
                        bonus = 0.15f;
                    }
                    conceptWeights[(int)concepts[S]] += bonus;
                }
            }
            // Non-highlighted filters get their summed concept weight clamped to the range 0 to
            // 0.3. For example, a filter that is first in one anthology and second in two sums to
            // 0.15 + 0.05 + 0.05 = 0.25 and is kept; a filter that is first in three sums to 0.45
            // and becomes 0.3.
            for (int index = 0; index < state.Weights.Length; index += 1)
            {
                if (!highlighted[index])
                {
                    state.Weights[index] = Mathf.Clamp(conceptWeights[index], 0.0f, 0.3f);
                }
            }
            bool isRegionalPromo = false;
            bool isForced = false;
            state.IsActive = isForced || (isRegionalPromo && LanguageCode.ru == LanguageManager.Instance.GetSelectedLanguage());
            // The hash seed falls back from the device id to the client version to the start-time
            // ticks, so Id is always derived from a non-empty string.
            string seed = Account.Instance2.DeviceId;
            if (seed == null || seed.Length == 0)
            {
                seed = Account.Instance2.ClientVersion;
            }
            if (seed == null || seed.Length == 0)
            {
                seed = Account.Instance2.StartTime.Ticks.ToString();
            }
            state.Id = ItemRanker.HashString(seed);
            state.Version = ItemRanker.HashIdSets(state.Id, highlightIds, state.Ids);
            // Integer division buckets server time into two counters. A server time of 1,209,600
            // gives Index 1,209,600 / 604,800 = 2 and Priority 1,209,600 / 86,400 = 14.
            long serverTime = Account.Instance2.GetServerTime();
            state.Index = (int)(serverTime / 604800);
            state.Priority = (int)(serverTime / 86400);
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        return state;
    }


    private void ResetLobbyState2()
    {

    }

    /// <summary>
    /// The two negative TextMesh Pro space tags pull the rarity glyph closer to the text on each
    /// side, and a plain space follows before the short card name.
    /// </summary>
    private static string BuildRarityLabel(int rarity)
    {
        return "<space=-0.31em>" + ExchangeRarityGlyph(rarity) + "<space=-0.38em> " + GetShortCardName(rarity);
    }

    private void OnLiveProfileThumbnailsCdnFailed()
    {
        GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OnLiveProfileThumbnailsCdnFailed()");
    }

    /// <summary>
    /// Lobby state is reset before the restart request so nothing from this session is carried into
    /// the restart call.
    /// </summary>
    private void QuitAndRestartApp()
    {
        ResetLobbyState3();
        AppManager.Instance.RestartApp(true, false);
    }

    /// <summary>
    /// Returns true at once for list-style filters such as top rated, favorites or search, since
    /// those are not tied to an anthology's own filters. For any other filter, it scans every
    /// loaded anthology's five filter slots. Anthologies whose score record is null are skipped,
    /// and an empty asset list gives false.
    /// </summary>
    private bool IsFilterMatchingAnyAnthology(StoryFilter filter)
    {
        switch (filter)
        {
            case StoryFilter.filterTopRated:
            case StoryFilter.filterMostPopular:
            case StoryFilter.filterContinuePlaying:
            case StoryFilter.filterCompleted:
            case StoryFilter.filterFavorites:
            case StoryFilter.filterSearch:
                {
                    return true;
                }
        }
        foreach (AssetAnthology A in AssetsManager.Instance2.anthologyAssets)
        {
            AnthologyScore score = RecordRegistry.GetRecordDescriptionOrLog(A.header.index);
            if (score != null)
            {
                if (score.PrimaryFilter == filter)
                {
                    return true;
                }
                if (score.SecondaryFilter == filter)
                {
                    return true;
                }
                if (score.TertiaryFilter == filter)
                {
                    return true;
                }
                if (score.FourthFilter == filter)
                {
                    return true;
                }
                if (score.FifthFilter == filter)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each timer is acquired only when its field is null, so repeated calls reuse the same pooled
    /// timers. The daily reward timer runs for 86,400 seconds, one day.
    /// </summary>
    private void EnsureRefreshCooldowns()
    {
        if (energyTimer == null)
        {
            energyTimer = PooledTimer.Acquire(1000000.0f);
        }
        if (HardTimerState == null)
        {
            HardTimerState = PooledTimer.Acquire(1000000.0f);
        }
        if (dailyRewardTimer == null)
        {
            dailyRewardTimer = PooledTimer.Acquire(86400.0f);
        }
    }

    /// <summary>
    /// Each failed download calls OnSkinShopClick again until the count reaches AppConfig.PageSize.
    /// At that point the spinner is hidden, the failure is logged and the count is reset to zero,
    /// and a popup's retry button restarts the cycle. For example, with PageSize 3, the first two
    /// failures retry silently and the third shows the popup.
    /// </summary>
    private void RetryCdnDownload()
    {
        cdnRetryCount4 += 1;
        if (cdnRetryCount4 >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnLbyToSks.ToString(), false, false);
            cdnRetryCount4 = 0;
            // blockingPopupOpen is cleared here so the error popup is not treated as blocked by an
            // earlier flow.
            blockingPopupOpen = false;
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(OnSkinShopClick), UiScreenId.popupCdnDownloadFailed, 0, 28);
        }
        else
        {
            OnSkinShopClick();
        }
    }

    private void StartProfileThumbnailsCoroutine()
    {
        StartCoroutine(IdleRoutine());
    }

    /// <summary>
    /// Joins up to three parts with bullet separators and skips a second or third part that is null
    /// or empty. For example, ("A", "", "C") gives "A • C".
    /// </summary>
    public static string BuildSharedPitchLine(string first, string second, string third)
    {
        string line = first;
        if (second != null && 0 < second.Length)
        {
            line += " • " + second;
        }
        if (third != null && 0 < third.Length)
        {
            line += " • " + third;
        }
        return line;
    }

    private void ResetSetupStep()
    {
        pendingSetupStep = 0;
    }

    /// <summary>
    /// Saves all account data before Application.Quit, since nothing after Quit is guaranteed to
    /// run.
    /// </summary>
    private void QuitApplication4()
    {
        Account.Instance2.SaveAll();
        Application.Quit();
    }

    /// <summary>
    /// Quit needs confirmation; only the popup's yes button reaches OnQuitClickPart2.
    /// </summary>
    public void OnQuitClick()
    {
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("confirmexit"), LocalizationManager2.Instance.GetLocalizedText("yes"), new UnityEngine.Events.UnityAction(OnQuitClickPart2), UiScreenId.popupQuitConfirm, 0, 28);
    }

    private void UnloadLobbyAssets()
    {
        // Profile bundle assets are destroyed only while the lobby is the top screen, so screens
        // stacked above it keep their assets.
        if (ScreenStack.PeekScreen() != UiScreenId.screenLobby)
        {
            return;
        }
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5, -1);
        RefreshSkinShopNewSkinsBadge();
    }

    /// <summary>
    /// Applies a fixed series of progress changes, makes onboarding start at step 8, and fades out.
    /// ReturnToOnboarding runs only after the fade completes.
    /// </summary>
    public void StartOnboardingReplay()
    {
        Account.Instance2.AddProgress(108);
        Account.Instance2.AddProgress(-56);
        Account.Instance2.SetProgressFromPoints(-105);
        Account.Instance2.AddProgress(33);
        Account.Instance2.SetProgressFromPoints(21);
        SceneOnboardingManager.startAtStep = 8;
        CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(ReturnToOnboarding);
    }

    /// <summary>
    /// Shows the player's own profile page with a focus transition, advances the one-time profile
    /// hints, and logs the size of the collection and the completed count. A null profile returns
    /// before anything changes.
    /// </summary>
    private void OpenUserPublicProfile2(LobbyStoryData profile)
    {
        try
        {
            if (profile == null)
            {
                return;
            }
            ContentAvatarPage.closeProfileAndOpenWheelOfFortune = false;
            LoadingThemeSubscription.PopupPending = false;
            // While isLogoAnimating is set, a modified profile keeps its IsModified flag so
            // OnPublicProfileClick can still send a copy of it. Otherwise the flag is cleared on
            // open.
            if (isLogoAnimating && profile.IsModified)
            {
                GameUtils.LogDebugIfEnabled("SocialStatsUserPublicProfile.modified kept (a push failed), OpenUserPublicProfile()");
            }
            else
            {

                GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = false, OpenUserPublicProfile()");
                profile.IsModified = false;
            }
            profileFade2.SetActive(true);
            profileItem2.GetComponent<ProfileItem2>().UpdateContent(profile, ProfilePageKind.MyProfile);
            StartCoroutine(TransitionFocusRoutine(profileFade2, profileItem2, timeFocusItemAnimation, true));
            // The first qualifying open sets flag 23 with no popup. The next one sets the
            // MaxAnimationFrames flag and shows the intro popup, but only when no notifications
            // are queued, so later opens show nothing.
            if (!Account.Instance2.HasNoParts())
            {
                if (!Account.Instance2.IsStoryFlagSet(23))
                {
                    Account.Instance2.AddToBucket(23);
                }
                else if (!Account.Instance2.IsStoryFlagSet(MaxAnimationFrames))
                {
                    Account.Instance2.AddToBucket(MaxAnimationFrames);
                    if (NotificationQueue2.Instance.CountPending() == 0)
                    {
                        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("mypsuspintrobody"), LocalizationManager2.Instance.GetLocalizedText("mypsuspintrobtn"), UiScreenId.popupTools, 0.75f, 28);
                    }
                }
            }
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socView.ToString(), "", false, false);
            // A separate try keeps an analytics failure from reaching the outer catch; by this
            // point the profile page is already shown.
            try
            {
                List<int> chapterIds = profile.GetChapterIds();
                // LoginStreak equal to 1 selects the ecnmyPayer event code, and any other value
                // selects ecnmyFree. Buckets are upper bounds, so 37 chapters log under50, and
                // counts above 1000 log nothing.
                if (Account.Instance2.LoginStreak == 1)
                {
                    if (chapterIds.Count <= 10)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyPayer.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under10.ToString(), false, false);
                    }
                    else if (chapterIds.Count <= 50)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyPayer.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under50.ToString(), false, false);

                    }
                    else if (chapterIds.Count <= 100)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyPayer.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under100.ToString(), false, false);

                    }
                    else if (chapterIds.Count <= 500)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyPayer.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under500.ToString(), false, false);

                    }
                    else if (chapterIds.Count <= 1000)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyPayer.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under1000.ToString(), false, false);
                    }
                }
                else
                {
                    if (chapterIds.Count <= 10)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyFree.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under10.ToString(), false, false);

                    }
                    else if (chapterIds.Count <= 50)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyFree.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under50.ToString(), false, false);

                    }
                    else if (chapterIds.Count <= 100)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyFree.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under100.ToString(), false, false);

                    }
                    else if (chapterIds.Count <= 500)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyFree.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under500.ToString(), false, false);
                    }
                    else if (chapterIds.Count <= 1000)
                    {
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ecnmyFree.ToString(), ClientEventCode.colCds.ToString(), AnalyticsEventId.under1000.ToString(), false, false);
                    }
                }
                // The completed count uses its own buckets up to 100. For example, 25 logs
                // under30, and values above 100 log no event.
                int completedCount = profile.GetCompletedCount();
                if (completedCount <= 10)
                {
                    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frCount.ToString(), AnalyticsEventId.under10.ToString(), false, false);
                }
                else if (completedCount <= 30)
                {
                    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frCount.ToString(), AnalyticsEventId.under30.ToString(), false, false);
                }
                else if (completedCount <= 50)
                {
                    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frCount.ToString(), AnalyticsEventId.under50.ToString(), false, false);
                }
                else if (completedCount <= 100)
                {
                    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frCount.ToString(), AnalyticsEventId.under100.ToString(), false, false);
                }
            }
            catch (Exception exception)
            {
                GameUtils.LogException3(exception);
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Fills the {from} and {to} placeholders with the game-balance exchange values, or with 0 when
    /// GameBalance.Instance is null. For example, "{from}-{to}" with 5 and 20 gives "5-20".
    /// </summary>
    public static string ExchangeVolumeRangeText(string text)
    {
        int fromValue = 0;
        int toValue = 0;

        if (null != GameBalance.Instance)
        {
            fromValue = GameBalance.Instance.GetExcvf();
            toValue = GameBalance.Instance.GetExcvt();
        }

        return text.Replace("{from}", fromValue.ToString()).Replace("{to}", toValue.ToString());
    }

    /// <summary>
    /// Comparing second to first sorts by Progress from high to low. For candidates with Progress 3
    /// and 7, the result is positive, so 7 is placed first.
    /// </summary>
    private static int CompareByRankDescending(SceneLobbyManager2.FilterCandidate first, SceneLobbyManager2.FilterCandidate second)
    {
        return second.Progress.CompareTo(first.Progress);
    }

    /// <summary>
    /// Resets lobby flags and caches, then either starts sign-in when there is no device id, or
    /// shows the loading hint and requests bundles. The bundle request either resumes the previous
    /// story or stays in the lobby. Both request paths report back through
    /// onBackendGetDefaultBundlesSuccess or onBackendGetDefaultBundlesException.
    /// </summary>
    private void BeginLobbyLoad()
    {
        lobbyIsActive = false;
        HideRewardsPopover();
        AssetsManager.Instance2.SetMaxNumberOfParallelDownloads(GameBalance.Instance.GetMnpd());
        offerwallEnabled = false;
        lobbyIsLoading = true;
        ClearCachedText();
        DestroyCachedObjects();
        isLoadingIntoStory = false;
        // Clearing ActiveAnthologyIndex to -1 means the loadIntoStory branch below cannot be
        // chosen on this load.
        if (Account.Instance2.CoinCount > 2)
        {
            Account.Instance2.ActiveAnthologyIndex = -1;
        }
        if (Account.Instance2.DeviceId == null || Account.Instance2.DeviceId.Length == 0)
        {
            StartSignIn();
        }
        else
        {
            // Resuming needs both indices to be non-negative and an entry to exist for the
            // previous anthology; otherwise the lobby loads without entering a story.
            if (Account.Instance2.ActiveAnthologyIndex >= 0 && Account.Instance2.PreviousAnthologyIndex >= 0 && Account.Instance2.FindAnthologyEntry(Account.Instance2.PreviousAnthologyIndex) != null)
            {
                downloadMode = StoryEntryMode.loadIntoStory;
            }
            else
            {
                downloadMode = StoryEntryMode.stayInLobby;
            }
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintloading"), 0);
            CalendarSnapshot.Current = null;
            if (StoryEntryMode.loadIntoStory == downloadMode)
            {
                isLoadingIntoStory = true;
                // The story progress is applied and cached request data cleared before the chapter
                // request is made, so the request is built from the restored progress.
                Account.Instance2.ApplyStoryProgress(Account.Instance2.GetActiveStory2(Account.Instance2.GetOrCreateRecord(Account.Instance2.PreviousAnthologyIndex).ActiveSaveSlot), 0);
                BackendOperationsManager.Instance2.CleanCachedRequestsData();
                BackendOperationsManager.Instance2.RequestLoadDefaultBundlesAndStartPlayChapter(Account.ComposeId2(Account.Instance2.ActiveAnthologyIndex, Account.Instance2.GetOrCreateRecord(Account.Instance2.PreviousAnthologyIndex).ActiveSaveSlot),
                                                                                                    Account.Instance2.GetActiveStory2
                                                                                                        (Account.Instance2.GetOrCreateRecord(Account.Instance2.PreviousAnthologyIndex).ActiveSaveSlot).Header.GetCurrentProgressIndex(),
                                                                                                    Account.Instance2.PreviousAnthologyIndex,
                                                                                                    onBackendGetDefaultBundlesSuccess,
                                                                                                    onBackendGetDefaultBundlesException);
            }
            else
            {
                BackendOperationsManager.Instance2.RequestLoadDefaultBundles(onBackendGetDefaultBundlesSuccess, onBackendGetDefaultBundlesException, false);
            }
        }
    }
    /// <summary>
    /// Runs after the bundle request finishes. It hides the spinner and clears the request row and
    /// the error flag. A success code opens the next popup; any other code shows an error popup
    /// whose body includes the device id.
    /// </summary>
    private void HandleBundlesLoadResult()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        activeRequestRow = -1;
        backendErrorShown = false;
        if (OperationResultCode.success == BackendOperationsManager.Instance2.GetLastOperationCode())
        {
            ShowOfferwallUnavailablePopup();
        }
        else
        {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetFormattedText("friendsmaxlimitdefault"), LocalizationManager2.GetInstance().GetDecoratedText("spld") + "r1" + Account.Instance2.DeviceId + "asp", LocalizationManager2.CreateLoggedInstance().GetDecoratedText("q"), UiScreenId.popupGenericError, 1499.0f, 14);
        }
    }

    public void OnPublicProfileClick()
    {
        // The copy of a modified profile is taken before RefreshUserProfile is called, and only
        // while isLogoAnimating is set. A failure while serializing is logged, and the click goes
        // on without a copy.
        SimpleJSON.JSONObject pendingProfileJson = null;
        try
        {
            if (isLogoAnimating && Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
            {
                pendingProfileJson = Account.Instance2.Profile.ToJson();
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        Account.Instance2.RefreshUserProfile();
        if (pendingProfileFetches > 0)
        {
            Account.Instance2.CommitCurrentStory();
        }
        // Without a pending save, only the limitation popup is shown. With one, the first click
        // shows the explainer and sets flag 17, and the explainer's continue button calls this
        // method again to proceed.
        if (Account.Instance2.HasPendingSave())
        {
            if (!Account.Instance2.IsStoryFlagSet(17))
            {
                Account.Instance2.AddToBucket(17);
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(
                    LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                    LocalizationManager2.Instance.GetLocalizedText("myprofilewhatis"),
                    LocalizationManager2.Instance.GetLocalizedText("continue"),
                    new UnityEngine.Events.UnityAction(OnPublicProfileClick),
                    UiScreenId.popupTools, 0.0f, 28);
            }
            else
            {
                // Asset operations are stopped and blockingPopupOpen is set before the profile
                // fetch or the lobby routine starts.
                blockingPopupOpen = true;
                AssetsManager.Instance2.ForceStopAllOperations();
                if (Account.Instance2.Profile == null)
                {
                    Account.Instance2.FixCompletedChapters();
                    CommonUserInterface.Instance.ShowConnectingAnimation(96);
                    BackendOperationsManager.Instance2.QueueBasicSync();
                    SimpleJSON.JSONObject operationsJSONObject = null;
                    // When a copy exists, default operations are sent with it and isLogoAnimating
                    // is cleared, so the copy is sent only once.
                    if (null != pendingProfileJson)
                    {
                        GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OnPublicProfileClick(): the copy of a failed push goes with the profile fetch");
                        operationsJSONObject = ProfileItem2.GetDefaultOperationsJsonObject(1, true);
                        isLogoAnimating = false;
                    }
                    BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, pendingProfileJson, operationsJSONObject, onBackendGetPublicProfileSuccess, onBackendGetPublicProfileException, false);
                }
                else
                {
                    StartCoroutine(RunLobbyRoutine3());
                }
            }
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("myprofilelimitation"), LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupTools, 0, 28);
        }
    }

    /// <summary>
    /// The first call shows the recommendation tutorial and sets flag 9; its continue button calls
    /// this method again, which then finalizes.
    /// </summary>
    public void OnSetupRecommended()
    {
        if (!Account.Instance2.IsStoryFlagSet(9))
        {
            Account.Instance2.AddToBucket(9);
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("tutrecommbody"), LocalizationManager2.Instance.GetLocalizedText("continue"), new UnityEngine.Events.UnityAction(OnSetupRecommended), UiScreenId.popupTools, 0, 28);
        }
        else
        {
            OnSetupRecommendedFinalize();
        }
    }

    /// <summary>
    /// The expired exclamation shows when either the game pass or the event pass lookup returns an
    /// entry. The footer badge mirrors it and is optional, so it is null-checked.
    /// </summary>
    private void RefreshPassExpiredBadges()
    {
        PassCategory passCategory = PassCategory.gamePass;
        PassProductInfo gamePassInfo = EntryRegistry.FindEntryByKeyAlt(passCategory, true);

        passCategory = PassCategory.eventPass;
        PassProductInfo eventPassInfo = EntryRegistry.FindEntryByKeyOrDefault(passCategory, true);

        passesButtonExpiredExclamation.SetActive((gamePassInfo != null) || (eventPassInfo != null));
        if (null != footerPassesExpiredExclamation) { footerPassesExpiredExclamation.SetActive(passesButtonExpiredExclamation.activeSelf); }
    }

    private void ClearLobbyCaches()
    {
        filterItemInstance = null;
        isSearchActive = false;
        lastSearchQuery = "";
        searchResultIndices.Clear();
        fallbackResultIds.Clear();
        bundleAssetsByItem.Clear();
        itemOwnerCounts.Clear();
        // The fade coroutine is stopped before its handle is dropped, so it cannot keep running
        // against cleared state.
        if (null != fadeCoroutine)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
    }

    /// <summary>
    /// Thumbnails are created in the order CollectFilteredAnthologies returns; an empty list leaves
    /// the container unchanged.
    /// </summary>
    private void PopulateFilterSection(StoryFilter filter, GameObject container)
    {
        List<int> anthologyIndices = CollectFilteredAnthologies(filter);
        for (int I = 0; I < anthologyIndices.Count; I += 1)
        {
            CreateThumbnail(anthologyIndices[I], container, filter);
        }
    }

    /// <summary>
    /// Google sign-in is used when Google Play is available, with device passed as the second
    /// provider. Otherwise device sign-in runs with none as the second provider.
    /// </summary>
    private void StartSignIn()
    {
        if (PlatformChecks.IsGooglePlayAvailable())
        {
            AccountSignInManager.Instance.StartSignInLogic(LoginProvider.google, SaveSource.auto, LoginProvider.device, 0);
        }
        else
        {
            AccountSignInManager.Instance.StartSignInLogic(LoginProvider.device, SaveSource.auto, LoginProvider.none, 0);

        }
    }

    private void RefreshPreview()
    {
        // Nothing happens when no preview is assigned; otherwise it is focused, and the refresh
        // loop starts after that.
        if (null != anthologyPreview2)
        {
            OpenFocusItem(anthologyPreview2);
            StartCoroutine(RefreshLoopRoutine());
        }


    }

    private void RecheckLobbyContent()
    {
        StartOfferwallCloseCheck("recheck", true);
    }

    /// <summary>
    /// Back closes the profile focus when the profile window is open, setting PopupPending, which
    /// opening the profile cleared. Otherwise back opens the game passes screen. Errors are only
    /// logged.
    /// </summary>
    private void OnBackPressed()
    {
        try
        {
            if (ProfileItem2.profileWindowActive && (null != profileItem2))
            {
                LoadingThemeSubscription.PopupPending = true;
                profileItem2.GetComponent<ProfileItem2>().CloseFocus();
            }
            else
            {
                ShowGamePassesScreen();
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
}
