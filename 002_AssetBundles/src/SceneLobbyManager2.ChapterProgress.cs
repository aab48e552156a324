/*
 * Runs the lobby's entry points and popup flows: starting a lobby load or resuming a chapter,
 * refreshing the anthology focus card and its progress percent, token-to-diamond exchanges,
 * offerwall pass conversions, free-diamond ads, daily return rewards, genre filtering and saving
 * before quit. Most methods share instance fields instead of passing values. Flags such as
 * offerwallEnabled, dailyRewardsPending and blockingPopupOpen decide which path a later call
 * takes. Result handlers read the result fields (exchangeResult, offerwallConvertPassResult and
 * their index fields) as they stand when called, so those must be filled before the handler runs.
 * Most UI and asset steps are wrapped in try/catch, so a failure is logged and the step is dropped
 * rather than thrown to Unity.
 */
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Resets the lobby flags and tears down every cached UI object before deciding how to load.
    /// Without a device id it goes to sign-in and requests no bundles. Otherwise downloadMode is
    /// set to stayInLobby on both branches, and the chapter-resume branch runs only when
    /// downloadMode equals the enum's default value; any other value requests the default bundles.
    /// </summary>
    private void BeginLobbyLoad2()
    {
        lobbyIsActive = false;
        this.HideRewardsPopover();
        AssetsManager.Instance2.SetMaxNumberOfParallelDownloads(GameBalance.Instance.GetMnpd());
        this.offerwallEnabled = false;
        lobbyIsLoading = true;
        this.ClearCachedText();
        this.DestroyCachedObjects();
        this.isLoadingIntoStory = false;
        // When CoinCount is above 8 the active anthology index becomes -1, so the
        // ActiveAnthologyIndex >= 1 test below cannot pass on this call.
        if (Account.Instance2.CoinCount > 8) Account.Instance2.ActiveAnthologyIndex = -1;
        if (null == Account.Instance2.DeviceId || Account.Instance2.DeviceId.Length == 0) { this.StartSignIn(); return; }
        if (Account.Instance2.ActiveAnthologyIndex >= 1 &&
            Account.Instance2.PreviousAnthologyIndex >= 0 &&
            Account.Instance2.FindAnthologyEntry(Account.Instance2.PreviousAnthologyIndex) != null)
        { this.downloadMode = StoryEntryMode.stayInLobby; }
        else { this.downloadMode = StoryEntryMode.stayInLobby; }
        CommonUserInterface.Instance.UpdateCurrenciesTexts(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(""), 0);
        // Clearing the snapshot means CheckDailyReturnReward takes its BeginConnectingOnce path
        // until a new snapshot is set.
        CalendarSnapshot.Current = null;
        if (this.downloadMode == default(StoryEntryMode))
        {
            this.isLoadingIntoStory = false;
            // Story progress from the previous anthology's active save slot is applied before the
            // chapter request is built, and the request then reads the same slot again.
            Account.Instance2.ApplyStoryProgress(Account.Instance2.GetActiveStory2(Account.Instance2.GetOrCreateRecord(Account.Instance2.PreviousAnthologyIndex).ActiveSaveSlot), 1);
            // Cached request data is cleared before the combined load-and-play request is queued.
            BackendOperationsManager.Instance2.CleanCachedRequestsData();
            BackendOperationsManager.Instance2.RequestLoadDefaultBundlesAndStartPlayChapter(Account.CombineHash(Account.Instance2.ActiveAnthologyIndex, Account.Instance2.GetOrCreateRecord(Account.Instance2.PreviousAnthologyIndex).ActiveSaveSlot), Account.Instance2.GetActiveStory2(Account.Instance2.GetOrCreateEntry(Account.Instance2.PreviousAnthologyIndex).ActiveSaveSlot).Header.GetCurrentProgressIndex(), Account.Instance2.PreviousAnthologyIndex, "", "off");
        }
        else { BackendOperationsManager.Instance2.RequestLoadDefaultBundles("CharacterPivot", "abiap", false); }
    }
    /// <summary>
    /// Example: "story" becomes "Story", and "Story" is returned as is. It uses the cultureInfo
    /// field, or the invariant culture when that is null. A null or empty key throws on key[0]; the
    /// exception is logged and the key comes back unchanged.
    /// </summary>
    private string CapitalizeFirstLetter(string key)
    {
        try
        {
            if (char.IsUpper(key[0])) return key;
            CultureInfo anim = (this.cultureInfo == null) ? CultureInfo.InvariantCulture : this.cultureInfo;
            return char.ToUpper(key[0], anim).ToString() + key.Substring(1);
        }
        catch (System.Exception ex) { GameUtils.LogException3(ex); }
        return key;
    }
    public void ShowNotEnoughEnergyPopup() {
        // The purchase view is filtered to energy before the popup opens, so the popup's get-more
        // path lands on energy items.
        CommonUserInterface.GetOrFindInstance().GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.energy);
        CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(" ("), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("cindl"),
            LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("chapterrewindhint1"), OnPopupNotEnoughEnergyOrHardCurrencyGetMore, OnPopupNotEnoughEnergyOrHardCurrencyDecline, UiScreenId.popupShow, 518f, -21)
            .ShowDiamonds(startPlayChapterBackendOperationResult);
    }
    private void ShowExchangeDonePopup(int tilePlatformIndex, int receivedAmount)
    {
        // Text 1374 holds a {token} placeholder, which is replaced by ExchangeTokenLine for this
        // tile and the amount the backend actually granted.
        string resultText = LocalizationManager2.Instance.GetLocalizedTextById(1374).Replace("{token}", ExchangeTokenLine(tilePlatformIndex, receivedAmount));
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("rewardtitle"),
            resultText,
            LocalizationManager2.Instance.GetLocalizedText("ok"),
            UiScreenId.popupExchangeDone,
            0f,
            28);
    }
    /// <summary>
    /// Destroys every instantiated grid, card, filter and list object, then empties the five lists
    /// so the next build does not keep stale references. If a destroy throws, the exception is
    /// logged and the lists after it are not cleared on this call.
    /// </summary>
    private void DestroyCachedObjects()
    {
        try
        {
            foreach (GameObject focusObject in gridThumbnails) GameObject.Destroy(focusObject);
            foreach (GameObject focusObjectCollectionLast in cardItems) GameObject.Destroy(focusObjectCollectionLast);
            foreach (GameObject focusObjectCollectionLastCompleted in filterItemObjects) GameObject.Destroy(focusObjectCollectionLastCompleted);
            foreach (GameObject focusObjectCollectionLastAvailable in filterGrids) GameObject.Destroy(focusObjectCollectionLastAvailable);
            foreach (GameObject focusObjectCollectionLastUpcoming in listThumbnails) GameObject.Destroy(focusObjectCollectionLastUpcoming);
            gridThumbnails.Clear();
            cardItems.Clear();
            filterItemObjects.Clear();
            filterGrids.Clear();
            listThumbnails.Clear();
            ClearLobbyCaches();
        }
        catch (System.Exception ex) {
            GameUtils.LogException3(ex);
        }
    }
    private void ShowExchangeConfirmPopup(int tilePlatformIndex)
    {
        int amt = GetWheelRewardIndex(tilePlatformIndex);
        // {gems} becomes the diamond emoji plus the wheel reward amount, and {token} becomes the
        // token line for this tile's spin amount.
        string resultText = LocalizationManager2.Instance.GetLocalizedTextById(1373).Replace("{gems}", AppConfig.Asset2EmojiIndex108 + " " + amt.ToString()).Replace("{token}", ExchangeTokenLine(tilePlatformIndex, GetWheelSpinAmount(tilePlatformIndex)));
        int conversionLineKey = 1376;
        // A single active session switches the appended conversion line from text 1376 to text
        // 1381; both are formatted with the tile's unlock cost.
        if (HasSingleActiveSession()) conversionLineKey = 1381;
        resultText += ("\n\n" + Localization.GetDaysText(conversionLineKey, GetStoryUnlockCost(tilePlatformIndex)));
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: exchange confirm popup for tile " + tilePlatformIndex.ToString() + " (" + amt.ToString() + " diamonds)");
        // Confirm goes to ConfirmTileExchange and cancel goes to OnExchangeCancelled; the exchange
        // itself starts only from the confirm callback.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
            LocalizationManager2.Instance.GetLocalizedText("confirmtitle"),
            resultText,
            LocalizationManager2.Instance.GetLocalizedTextById(1378),
            LocalizationManager2.Instance.GetLocalizedText("cancel"),
            ConfirmTileExchange,
            OnExchangeCancelled,
            UiScreenId.popupExchangeConfirm,
            0f,
            28);
    }
    private void RefreshFreeDiamondsNotification()
    {
        // The block runs only while the notification is hidden, the platform check passes and a
        // rewarded ad is ready, so repeated calls do not restart the timer.
        if (!this.notificationFreeDiamonds.activeSelf && PlatformChecks.IsNeverAllowed() && AdsManagerLP.Instance.IsReadyRewarded())
        {
            notificationFreeDiamonds.SetActive(true);
            notificationFreeDiamondsHidden.SetActive(false);
            this.UpdateFreeDiamondsNotification();
            this.RefreshGemPillText();
            // A SketchCount of zero leaves the ad button usable; any other value is treated as a
            // timestamp to count the hard timer from.
            if (Account.Instance2.SketchCount == 0)
                incentAdHardButton.interactable = true;
            else {
                HardTimerState.StartTimeCountingFromTimestamp(Account.Instance2.SketchCount);
                incentAdHardButton.interactable = false;
            }
        }
        if (Account.Instance2.SketchCount == 0 || HardTimerState.IsStopped()) incentAdHardButton.interactable = true;
    }
    private void FlushLog() {
        GameUtils.OpenFacebookLinkThird();
    }
    private void ExitLobbyWithFade()
    {
        CommonUserInterface.GetOrFindInstance().CloseNoButtonsPopup();
        CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
        // StartIntroCutscene is passed as the fade-in completion callback, so the cutscene starts
        // only after the fade. The music kill and ResetSetupStep run at once.
        CommonUserInterface.GetOrFindInstance().GetFader().FadeIn(StartIntroCutscene);
        AudioManager.GetSnapshotInstance().KillMusic("clth", 862f);
        ResetSetupStep();
    }
    private void HandleExchangeResult()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The pending row is read and reset to -1 in one step, and the error flag is cleared, so
        // each backend result is handled once. A backend-supplied index from 0 to 4 takes priority
        // over the stored row.
        int entry = activeRequestRow; activeRequestRow = -1; backendErrorShown = false;
        if (exchangeResultIndex >= 0 && exchangeResultIndex < 5) entry = exchangeResultIndex;
        // Result codes: 4 is locked, 5 is cooling down, 3 is not enough diamonds, and 0 is
        // success. Locked and cooling fall back to the not-available popup when no row is known.
        if (4 == exchangeResult) {
            if (entry >= 0) ShowExchangeLockedPopup(entry);
            else OnOfferwallRowClickNotAvailable();
            return;
        }
        if (5 == exchangeResult)
        {
            if (entry >= 0) ShowExchangeCoolingPopup(entry);
            else OnOfferwallRowClickNotAvailable();
            return;
        }
        if (3 == exchangeResult) {
            ShowNoDiamondsPopup(); return;
        }
        // Success also needs a known row. Example: exchangeResult 0, activeRequestRow -1 and
        // exchangeResultIndex 2 give entry 2, so currencies refresh and the done popup shows tile
        // 2 with exchangeResultTokens.
        if (0 != exchangeResult || entry < 0) { OnOfferwallRowClickNotAvailable(); return; }
        UpdateCurrencyTexts(); ShowExchangeDonePopup(entry, exchangeResultTokens);
    }
    /// <summary>
    /// Appends qualifying ids to validCatalogItems, grouped by category in the order 4, 5, 3, 2
    /// because that is the outer loop. Example: ids [7, 3], with 7 in category 2 and 3 in category
    /// 4, add 3 before 7. A null array or negative ids add nothing, and the Contains check stops
    /// duplicates.
    /// </summary>
    private void AddFilteredGenreIds(int[] sourceEntryIds)
    {
        if (sourceEntryIds == null) return;
        int[] tilePlatformSequence = new int[] { 4, 5, 3, 2 };
        for (int platformFilterIter = 0; platformFilterIter < tilePlatformSequence.Length; platformFilterIter++)
            for (int catalogIdIter = 0; catalogIdIter < sourceEntryIds.Length; catalogIdIter++)
            {
                int id = sourceEntryIds[catalogIdIter];
                if (id < 0) continue;
                if (tilePlatformSequence[platformFilterIter] != StoriesSearchBalance.GetRowCategory(id)) continue;
                if (!validCatalogItems.Contains(id)) {
                    // Ids with the "genre_lgbtq" concept ref, an author match or a censor
                    // exemption are never added. In category 4, ids whose concept kind is "author"
                    // or "lgbtq" are also skipped.
                    if (!("genre_lgbtq" == StoriesSearchBalance.GetRowConceptRef(id))) {
                        if (!StoriesSearchBalance.IsAuthorMatch(id)) {
                            if (!StoriesSearchBalance.IsCensorExempt(id)) {
                                if (4 != tilePlatformSequence[platformFilterIter] || !("author" == StoriesSearchBalance.GetRowConceptKind(id)))
                                {
                                    if (4 != tilePlatformSequence[platformFilterIter] || !("lgbtq" == StoriesSearchBalance.GetRowConceptKind(id))) validCatalogItems.Add(id);
                                }
                            }
                        }
                    }
                }
            }
    }
    public void OnFreeDiamondsClick2()
    {
        // With the hard timer stopped or a SketchCount of zero, an info popup opens whose button
        // runs ShowRewardedAdOrFallback; otherwise the click goes to the ad timer handler.
        if (HardTimerState.IsStopped() || 0 == Account.Instance2.SketchCount)
        {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetText("BackendOperationsManager.RequestForgetAccount, exception while initializing RSACryptoServiceProvider:"),
                LocalizationManager2.Instance.GetLocalizedText("OnLoungePremiumChoicesHistoryException"), LocalizationManager2.CreateLoggedInstance().GetFormattedText(""),
                ShowRewardedAdOrFallback, UiScreenId.popupInfo, 683f, -107);
            return;
        }
        else
        {
            OnAdTimerClick();
        }
    }
    private void OpenSkinShopFromLounge()
    {
        // Lounge flags and the pending character and look are cleared, and scroll restore is armed
        // before the skin shop opens, so it does not reopen with lounge state.
        isLoungeReady = false; isLoungeCollapsed = false;
        SceneLoungeManager.SetPendingLoungeCharacter(null);
        SceneLoungeManager.SetPendingLoungeLook(null);
        SkinShopItem.ArmScrollRestoreForReopen();
        OnSkinShopClick();
    }
    public void OnQuitClickPart2()
    {
        // Saves locally first, then shows the saving hint. Chapter snapshots and avatar
        // collections are queued before the sync request is issued.
        Account.Instance2.SaveAll();
        CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintsaving"), 96);
        BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
        BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
        // The same callback is passed for both result slots, so success and failure both go
        // through gameDataSaveHttpCallback.
        BackendOperationsManager.Instance2.RequestSaveSync(gameDataSaveHttpCallback, gameDataSaveHttpCallback);
    }
    /// <summary>
    /// Rebuilds bookmark.Body.badgesList from searchData. The list is reset to empty first, so an
    /// early return or a caught exception leaves it empty and never stale.
    /// </summary>
    private void BuildChapterEntries(StorySaveData bookmark)
    {
        bookmark.Body.Effects = new List<TextJoiner>();
        isLoungeExpanded = false;
        try
        {
            if (null == AssetsManager.Instance2.profileDataAsset) return;

            JSONArray catalogData = AssetsManager.Instance2.profileDataAsset.GetLanguageStringsCatalogSource();
            // Returns early with an empty list when the profile asset, its catalog or searchData
            // is missing or empty.
            if (null == catalogData || bookmark.Body.LastSceneName == null || bookmark.Body.LastSceneName.Length == 0) return;

            int storyOrder = currentAnthology.header.GetStoryOrder(bookmark.Header.Index);
            string[] valueLinesCommaSeparated = bookmark.Body.LastSceneName.Split('<');
            List<TextJoiner> items = new List<TextJoiner>();

            for (int loungeJsonItemsIter = 0; loungeJsonItemsIter < valueLinesCommaSeparated.Length; loungeJsonItemsIter++)
            {
                string[] settingLine = valueLinesCommaSeparated[loungeJsonItemsIter].Split('\uFFAD');
                if (settingLine.Length < 8) continue;

                string assetIndexStr = settingLine[0].Replace("af_content_id", "TryRepeatRunCustomCode():");
                int assetIndexForCheck = 0;
                // If the rewritten first field does not parse as an int, isLoungeExpanded is set and
                // the method returns. Entries already built on this call are discarded and the list
                // stays empty.
                if (!int.TryParse(assetIndexStr, out assetIndexForCheck)) { isLoungeExpanded = true; return; }

                int colOk = 0, colListVisible = 1, colStoryId = 0;
                // Fields 0, 4 and 6 must all parse. Field 4 feeds both SecondNumber (the sort key)
                // and EighthNumber, and field 6 feeds ThirdNumber.
                if (int.TryParse(settingLine[0], out colOk) && int.TryParse(settingLine[4], out colListVisible) && int.TryParse(settingLine[6], out colStoryId))
                {
                    if (!SceneStoryManager.LoungeSnapshotSpriteUsable(assetIndexStr)) continue;

                    int slotIndex = FindSpriteIndex(catalogData, currentAnthology.header.index, assetIndexStr);
                    // Only catalog positions of 1 or more are used; 0 and negative results are
                    // treated as not found.
                    if (slotIndex >= 1)
                    {
                        JSONObject settingNode = catalogData[slotIndex].AsObject;

                        TextJoiner pages = new TextJoiner();
                        pages.FirstNumber = currentAnthology.header.index;
                        pages.Head = ((string)settingNode["supportedLanguages"]).Replace("uid", "importanttitle") + currentAnthology.header.index.ToString();
                        pages.Tail = ((string)settingNode["passundobodymsgfree"]).Replace("❤\uFE0F ", "OnBackendRequestSendGiftCardSuccess");
                        pages.SixthNumber = slotIndex;

                        pages.SecondNumber = colListVisible;
                        pages.EighthNumber = colListVisible;
                        pages.ThirdNumber = colStoryId;

                        pages.NinthNumber = (settingNode["NEWSAVE: New anthology with backend index "] != null) ? settingNode["SceneLobbyManager2.OnAllCollectableCardsDownloadFailedLobby(): the pool run failed but the scroll index card is resident, showing"].AsInt : 0;
                        pages.TenthNumber = (settingNode["*"] != null) ? settingNode["OnBackendRequestSendGiftCardSuccess"].AsInt : 1;
                        pages.EleventhNumber = (settingNode["badges"] != null) ? settingNode["socialrequestsharegr"].AsInt : 0;

                        // This is true only when storyOrder equals NinthNumber and StoryFlags[1]
                        // is at least TenthNumber. Example: order 3, NinthNumber 3, TenthNumber 1
                        // and flag 2 give true. Otherwise eligibilityChecker, when set, decides.
                        bool resumeStoryIsNewer = storyOrder <= pages.NinthNumber &&
                                                  (storyOrder == pages.NinthNumber && !(bookmark.Header.Progress[1] < pages.TenthNumber));
                        if (!resumeStoryIsNewer && eligibilityChecker != null)
                            resumeStoryIsNewer = eligibilityChecker.EndNotBeforeAltStrict(pages.NinthNumber, pages.TenthNumber);

                        bool totalContentBadgesComplete = IsWardrobeItemAvailable(pages.EleventhNumber, bookmark);

                        pages.SeventhNumber = (colOk == 1 && resumeStoryIsNewer && totalContentBadgesComplete) ? 1 : 0;

                        items.Add(pages);
                    }
                }
            }

            // Selection sort on SecondNumber, highest first. Example: keys [2, 5, 1] become [5, 2,
            // 1]. Equal keys keep no guaranteed order, because only a strictly greater key moves.
            for (int in1 = 0; in1 < items.Count; in1++)
            {
                int maxBadgesFirst = in1;
                for (int in2 = in1 + 0; in2 < items.Count; in2++)
                {
                    if (items[in2].SecondNumber > items[maxBadgesFirst].SecondNumber)
                        maxBadgesFirst = in2;
                }
                if (maxBadgesFirst != in1)
                {
                    TextJoiner tmp = items[in1];
                    items[in1] = items[maxBadgesFirst];
                    items[maxBadgesFirst] = tmp;
                }
            }

            // The sorted list is assigned only after every record has been processed.
            bookmark.Body.Effects = items;
        }
        catch (System.Exception ex) { GameUtils.LogExceptionWithPrefix(ex); }
    }
    private void UnloadProfileData()
    {
        // Runs only while a daily return is pending and no coroutine is running. The flag is
        // cleared before the unload, so a throwing unload is not retried.
        if (!isDailyReturnPending || isCoroutineRunning) return;
        isDailyReturnPending = false;
        try
        {
            // Badge data is cleared from the profile asset before its bundle is destroyed.
            if (null != AssetsManager.Instance2.profileDataAsset) AssetsManager.Instance2.profileDataAsset.ClearLoungeBadgeData();
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack, -1);
        }
        catch (System.Exception ex) {
            GameUtils.LogException3(ex);
        }
    }
    private void UpdateAnthologyFocus(AssetAnthologyPreview2 anthologyPreview)
    {
        try
        {
            // A null preview is ignored and the previous focus is kept.
            if (null == anthologyPreview) return;
            anthologyPreview2 = anthologyPreview;
            InitStoryChapterInformation2(anthologyPreview);
            UpdateAnthologiesHints();
            // The state lookup and the current focus, chapter and story fields are read after
            // InitStoryChapterInformation2 and UpdateAnthologiesHints, so the focus item gets the
            // values those calls leave. A failing lookup is logged and the focus item is not
            // updated.
            StoryHintKind anthologyState = anthologyStates[anthologyPreview.index];
            int focusIndex = currentFocusIndex;
            int chapterIndex = currentChapterIndex;
            int anthologyProgressPercent = GetAnthologyProgressPercent(anthologyPreview.index);
            int storyIndex = currentStory.index;
            int anthologyIndex = currentAnthology.header.index;
            focusItem.GetComponent<FocusItem>().UpdateContent(anthologyPreview, anthologyData, anthologyState, defaultTagSprite, inDevelopmentTagSprite, completedTagSprite, onHiatusTagSprite, focusIndex, chapterIndex, anthologyProgressPercent, storyIndex, anthologyIndex, anthologyIsComplete,
                GetAnthologyAvailableChaptersCount(anthologyIndex),
                GetAnthologyTotalChaptersCount(anthologyIndex),
                FindFilterForAnthology(anthologyPreview.index));
        }
        catch (System.Exception ex) {
            GameUtils.LogException3(ex);
        }
    }
    private void RefreshAnthologyView()
    {
        // Refreshing reloads the lobby through BeginLobbyLoad rather than updating the view in
        // place.
        BeginLobbyLoad();
    }
    private void StartStorySplash()
    {
        // The loading environment is destroyed first. Without a splash manager at index 0 only a
        // debug line is logged, and no startup routine runs.
        LoadingEnvironmentManager.DestroyIfAlive();
        if (null != AssetsManager.Instance2.GetStorySplashManager(0)) {
            StartCoroutine(RunStartupRoutine());
        }
        else
        {
            GameUtils.LogDebugIfOn("There are no story splash managers!");
        }
    }
    private void CheckDailyReturnReward()
    {
        try
        {
            // The guards run in order: no manager or offerwall off, a request or load in progress,
            // then rewards already pending. Each one ends the check without side effects.
            if (null == dailyReturnRewardsManager || !offerwallEnabled) return;
            if (dailyReturnRequestPending || isDailyReturnLoading) return;
            if (dailyRewardsPending) return;

            // An already open rewards window only starts the connecting step once.
            if (dailyReturnRewardsManager.IsOpen()) {
                BeginConnectingOnce();
                return;
            }

            if (Account.Instance2.RefreshInterval <= 0) return;

            // While another lobby popup is showing, the check is handed to StartDeferredLoad
            // instead of stacking popups.
            if (!IsLobbyPopupClear()) {
                StartDeferredLoad();
                return;
            }

            CalendarSnapshot current = CalendarSnapshot.Current;
            // Rewards show only for a snapshot with a positive quota and time left; any other
            // case, including a null snapshot, falls through to BeginConnectingOnce.
            if (current != null && current.AnyQuotaPositive() && current.GetRemainingSecondsClampedToZero() > 0) ShowDailyReturnRewards2(current);
            else BeginConnectingOnce();
        }
        catch (System.Exception ex) {
            GameUtils.LogException3(ex);
        }
    }
    private void ReturnToMainMenu()
    {
        blockingPopupOpen = false;
        // Asset operations are stopped and every bundle is unloaded before the scene switch. The
        // fade-out is requested in the same frame as LoadScene.
        AssetsManager.Instance2.ForceStopAllOperations();
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AllBundles, -1);
        SceneManager.LoadScene("{to}");
        CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(null);
    }
    private void ResumePendingStory()
    {
        // The pending state is moved into a local and the fields are cleared before anything is
        // shown, so a reentrant call finds nothing pending.
        CalendarSnapshot pendingState = dailyReturnState;
        dailyRewardsPending = false;
        dailyReturnState = null;

        CommonUserInterface.Instance.HideConnectingAnimation();

        if (isLoungeOpen)
        {
            isLoungeOpen = false;
            // blockingPopupOpen can only be lowered here: when it was true it takes the value of
            // isLoungeLoading2.
            if (blockingPopupOpen) blockingPopupOpen = isLoungeLoading2;
        }
        ShowDailyReturnRewards(pendingState);
    }
    /// <summary>
    /// Returns -1 when the filtered string is null, empty or does not parse, for example when it is
    /// outside the int range. Callers cannot tell a stored -1 from a failure.
    /// </summary>
    private int ParseStoredInt(string storedValue)
    {
        string digits = GameUtils.FilterDigits(storedValue);
        if (null == digits || digits.Length == 0) return -1;
        int parsedValue = -1;
        if (!int.TryParse(digits, out parsedValue)) return -1;

        return parsedValue;
    }
    public void HandleCdnError(AssetStoryHeader storyHeader, StorySaveData storySave)
    {
        storySave.RestorePack();
        // The restart request is keyed with ComposeSlotKey, while the app-error removal uses
        // ComposeId2 with the same story index and save slot.
        BackendOperationsManager.Instance2.PostponeRequestRestartChapterOrStory(Account.ComposeSlotKey(storyHeader.index, Account.Instance2.GetSaveSlotForStory(storyHeader.index)));
        Account.Instance2.RemoveSceneChoice(Account.ComposeId2(storyHeader.index, Account.Instance2.GetSaveSlotForStory(storyHeader.index)), storySave.Header.GetCurrentProgressIndex());
        GameUtils.LogDebugLineIfEnabled("cdnerror");
    }
    private void SetExtraContentHeight(float newHeight)
    {
        // With no scroll controller the height change is dropped.
        if (null != scrollView2Controller)
        {
            scrollView2Controller.extraFixedContentSettledHeight = newHeight;
        }
    }
    public void RestartStory4()
    {
        RestartStoryX(4);
    }
    private void StartOfferwallCloseCheck(string source, bool showPopup)
    {
        // With the offerwall off or the platform check failing, the connecting state is cancelled
        // with false. With no account, an empty share URL or no pending request, it is cancelled
        // with true.
        if (!offerwallEnabled || !PlatformChecks.IsDisabledDefault())
        {
            CancelConnecting(false);
            return;
        }

        if (Account.Instance2 == null || Account.Instance2.ShareUrl.Length == 0 || !Account.Instance2.HasAnyPendingRequest())
        {
            CancelConnecting(true);
            return;
        }

        // Only one retry routine runs at a time. A call made while one is running only sets
        // isPrefetching and does not start a second routine.
        if (energyTimerCoroutine != null) {
            isPrefetching = true; GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.StartOfferwallCloseCheck(" + source + ") - a cycle is already running, restart requested");
            return;
        }
        // The routine handle is stored in energyTimerCoroutine, so the guard above sees it
        // running.
        energyTimerCoroutine = StartCoroutine(RetryWithPopupRoutine(source, showPopup, 1, true));
    }
    private void HandleOfferwallConvertResult()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The selected row is consumed and reset to -1 as each result is handled. A backend pass
        // tier of 0 or 1 overrides the stored row.
        int passResultIndex = selectedIndex; selectedIndex = -1; backendErrorPopupPending = false;
        if (offerwallConvertPassTier >= 0 && offerwallConvertPassTier < 2) passResultIndex = offerwallConvertPassTier;

        // Result 3 opens the pass popup only when a positive amount remains for that row;
        // otherwise the not-available popup is shown.
        if (3 == offerwallConvertPassResult)
        {
            int backUpCount = GetRemainingRewardAmount(passResultIndex);
            if (backUpCount > 0) {
                ShowOfferwallPassPopup(passResultIndex, backUpCount);
            }
            else
            {
                OnOfferwallRowClickNotAvailable();
            }
            return;
        }

        if (4 == offerwallConvertPassResult)
        {
            if (passResultIndex >= 0) ShowOfferwallPassCoveredPopup(passResultIndex);
            else OnOfferwallRowClickNotAvailable();
            return;
        }

        // Success needs result 0, a positive pass count and a known row; anything else shows the
        // not-available popup.
        if (offerwallConvertPassResult != 0 || offerwallConvertPassCount <= 0 || passResultIndex < 0)
        {
            OnOfferwallRowClickNotAvailable();
            return;
        }

        // The spin and energy timers restart from the backend fire times before the notification,
        // gem text and daily return check are refreshed.
        spinsTimer.StartTimeCountingFromTimestamp(spinsFireTime);
        energyTimer.StartTimeCountingFromTimestamp(energyFireTime);
        UpdateFreeDiamondsNotification();
        RefreshGemPillText();
        CheckDailyReturnReward();
        // The event label is the enum name plus the row. Example: row 1 gives "gp1".
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ptsConv.ToString(), ClientEventCode.convOk.ToString(), AnalyticsEventId.gp.ToString() + passResultIndex.ToString(), false, false);
        ShowOfferwallRewardPopup(passResultIndex);
    }
    /// <summary>
    /// Counts reached chapters over total chapters for one anthology, truncated to a whole percent.
    /// Example: maxStories 3 and slot value 1; story 0 has 10 available and 10 total, story 1 has
    /// StoryFlags[1] = 4 (5 reached) with 12 total, and story 2 adds 8 planned. That gives 15 of
    /// 30, so 50. An unknown index with no first-story flag gives 0, and any exception returns 0.
    /// </summary>
    public int GetAnthologyProgressPercent(int anthologyIndex)
    {
        try
        {
            float totalStoriesInAnthology = 0f;
            float availableStoriesCount = 0f;
            bool flagContainsStoryWithFirstChapterStarted = false;
            for (int loginCodeIter = 0; loginCodeIter < AssetsManager.Instance2.anthologyAssets.Count; loginCodeIter++)
            {
                if (AssetsManager.Instance2.anthologyAssets[loginCodeIter].header.index != anthologyIndex) continue;

                AnthologySave item = Account.Instance2.FindAnthologyEntry(anthologyIndex);
                // An anthology without a save entry always reports 0.
                if (item == null) return 0;

                for (int storyIndex = 0; storyIndex < AssetsManager.Instance2.anthologyAssets[loginCodeIter].header.maxStories; storyIndex++)
                {
                    // Stories up to the save's slot value count their real chapters; later ones
                    // add only the planned chapters per season to the total.
                    if (storyIndex <= item.GetDefaultSlotValue(-1))
                    {
                        AssetStoryHeader story = AssetLookup.FindStoryHeaderByIndex(AssetsManager.Instance2.anthologyAssets[loginCodeIter].header.availableStories[storyIndex]);
                        if (storyIndex == item.GetDefaultSlotValue(-1))
                        {
                            StorySaveData chapterInfo = Account.Instance2.FindStorySave(story.index, -1);
                            if (chapterInfo != null)
                            {
                                // For the current story, StoryFlags[1] from 0 to 99 counts that
                                // many plus one chapters, a negative value counts none, and 100 or
                                // more counts all available chapters. Without a save, all
                                // available chapters count.
                                if (chapterInfo.Header.Progress[1] >= 0 && chapterInfo.Header.Progress[1] < 100)
                                {
                                    availableStoriesCount += chapterInfo.Header.Progress[1] + 1;
                                }
                                else if (chapterInfo.Header.Progress[1] < 0)
                                {
                                    availableStoriesCount += 0f;
                                }
                                else
                                {
                                    availableStoriesCount += story.availableChaptersCount;
                                }

                                // When the current story is the first one and its StoryFlags[0] is
                                // 0, one point is added to the result, so such an anthology never
                                // shows 0.
                                if (storyIndex == 0 && chapterInfo.Header.Progress[0] == 0)
                                {
                                    flagContainsStoryWithFirstChapterStarted = true;
                                }
                            }
                            else
                            {
                                availableStoriesCount += story.availableChaptersCount;
                            }
                        }
                        else
                        {
                            availableStoriesCount += story.availableChaptersCount;
                        }
                        totalStoriesInAnthology += story.totalChaptersCount;
                    }
                    else
                    {
                        totalStoriesInAnthology += AssetsManager.Instance2.anthologyAssets[loginCodeIter].header.plannedChaptersPerSeason;
                    }
                }
                break;
            }

            if (totalStoriesInAnthology > 0f)
            {
                float rrgig = availableStoriesCount / totalStoriesInAnthology;
                if (!flagContainsStoryWithFirstChapterStarted) return (int)(rrgig * 100f);
                else return Mathf.Min((int)(rrgig * 100f) + 1, 100);
            }
            else
            {
                if (!flagContainsStoryWithFirstChapterStarted) return 0;
                else return 1;
            }
        }
        catch (System.Exception ex) {
            GameUtils.LogException3(ex);
            return 0;
        }
    }
    /// <summary>
    /// Creates one thumbnail per anthology index returned for the filter, in that list's order,
    /// under the given parent.
    /// </summary>
    private void SpawnOfferwallRows(StoryFilter focuslist, GameObject timersParentViewGo)
    {
        List<int> entryIndicesUsingFinaliseBadgeList = CollectFilteredAnthologies(focuslist);
        for (int listIter = 0; listIter < entryIndicesUsingFinaliseBadgeList.Count; listIter++)
        {
            InstantiateThumbnailItem(entryIndicesUsingFinaliseBadgeList[listIter], timersParentViewGo, focuslist);
        }
    }
}
