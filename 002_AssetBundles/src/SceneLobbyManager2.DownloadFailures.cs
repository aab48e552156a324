/*
 * Handles lobby follow-ups. Failed content downloads are retried by calling the same entry action
 * again until a counter reaches AppConfig.PageSize. At that point the counter resets, a
 * download-failure event goes to Firebase Analytics, and a localized retry popup replaces the
 * connecting animation. Other members pick filter icons from the filter prefab's sprite array,
 * keep up to five recent searches and send the free-diamonds button to an ad popup or the ad
 * timer. The rest restart the lobby timers and promotion, and load the daily-return portrait,
 * starting a download coroutine only when its pack is missing. The failure and stop paths share
 * the blockingPopupOpen flag, and each of them clears it.
 */
using System;
using SimpleJSON;

public partial class SceneLobbyManager2 : UnityEngine.MonoBehaviour
{
    private void HandleCardsDownloadFailed()
    {
        // When the offerwall is open and the carousel's current card is locked, the failure does
        // not count as an attempt, and the card flow is simply reopened.
        if (this.isOfferwallOpen && CardCarousel.Instance.IsCurrentCardLocked())
        {
            GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OnAllCollectableCardsDownloadFailedLobby(): the pool run failed but the scroll index card is resident, showing");
            this.ShowCardOptionsOrDownload();
            return;
        }
        // Each failure counts one attempt. With a limit of 3, the first and second failures retry
        // at once, and the third shows the popup with the counter back at 0.
        this.cardDownloadAttempts++;
        if (this.cardDownloadAttempts >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.HideGenericPopupNoButtons();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnPrfToCrd.ToString(), false, false);
            // The counter is reset before the popup, so pressing retry starts a fresh run of
            // attempts.
            this.cardDownloadAttempts = 0;
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), this.ShowCardOptionsOrDownload, this.ResetGridRefreshFlag, UiScreenId.popupCdnDownloadFailed, 0f, 28);
            this.blockingPopupOpen = false;
        }
        else
        {
            this.ShowCardOptionsOrDownload();
        }
    }

    /// <summary>
    /// Does nothing for a null pack or a null TierIds list.
    /// </summary>
    private void QueueNpcAnimationPack(ShopOfferRules pack)
    {
        if (pack == null || pack.TierIds == null)
        {
            return;
        }
        for (int i = 0; i < pack.TierIds.Count; i++)
        {
            int bundleId = pack.TierIds[i];
            // Integer division picks the anthology part of the id: 1200345 / 100000 gives 12, so
            // that bundle is queued only while the current anthology id is 12.
            if (bundleId / 100000 != this.currentAnthology.header.GetAnthologyId())
            {
                GameUtils.LogDebugIfEnabled("[Lounge/lobby] npc animation pack of another anthology skipped: " + bundleId.ToString() + " (" + pack.Label + ")");
            }
            else
            {
                AssetsManager.Instance2.QueueNpcAnimationBundle(bundleId);
            }
        }
    }

    private void ApplyPreviewSprites(AssetAnthologyPreview2 preview, System.String[] spriteNames)
    {
        try
        {
            // The sprite names and portrait index are held in fields only while OpenFocusItem
            // runs. The finally block clears them even when it throws, so later calls never see
            // stale values.
            this.pendingSpriteNames = spriteNames;
            // A null preview gives -1, the same value the finally block restores.
            this.currentPortraitIndex = (null == preview) ? -1 : preview.index;
            this.OpenFocusItem(preview);
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        finally
        {
            this.pendingSpriteNames = null;
            this.currentPortraitIndex = -1;
        }
        return;
    }

    private void HandleWheelDownloadFailed()
    {
        // filterIndex is the wheel-download attempt counter here. It follows the card retry
        // scheme, but has no offerwall shortcut, and its popup has one button that reruns
        // OnWheelOfFortuneClick.
        this.filterIndex++;
        if (this.filterIndex >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnLbyToWof.ToString(), false, false);
            this.filterIndex = 0;
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), this.OnWheelOfFortuneClick, UiScreenId.popupCdnDownloadFailed, 0f, 28);
            this.blockingPopupOpen = false;
        }
        else
        {
            this.OnWheelOfFortuneClick();
        }
    }

    private void OnHigherTierQuestionYes()
    {
        int tier = this.pendingExchangeIndex;
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall pass higher tier question answered yes for tier " + tier.ToString());
        // Only tiers 0 and 1 go on to the confirmation. Any other pending value, including -1,
        // stops after the log line.
        if (tier < 0 || tier >= 2)
        {
            return;
        }
        this.ShowOfferwallPassConfirm(tier, 0.25f);
    }

    private void RefreshLobbyState()
    {
        this.ShowGamePassesScreen();
    }

    private void ForwardCardsVolSale()
    {
        this.OnCardsVolSaleClick();
    }

    private void DisableWheelCanvases()
    {
        // Every lobby canvas of the wheel item is disabled. This method never turns any of them
        // back on.
        for (int i = 0; i < this.wheelItem.GetComponent<WheelItem>().lobbyCanvases.Count; i = i + 1)
        {
            this.wheelItem.GetComponent<WheelItem>().lobbyCanvases[i].enabled = false;
        }
    }

    /// <summary>
    /// Any missing prefab, component or sprite array, or an out-of-range value, gives null.
    /// Exceptions are logged and also give null.
    /// </summary>
    private UnityEngine.Sprite GetFilterSpriteSkipDefault(StoryFilter filter)
    {
        try
        {
            if (null == this.filterItemPrefab)
            {
                return null;
            }
            FilterItem item = this.filterItemPrefab.GetComponent<FilterItem>();
            if (null == item || item.sprites == null)
            {
                return null;
            }
            int spriteIndex = (int)filter;
            // Index 0 is rejected here, so the filter whose enum value is 0 gets no icon. With a
            // 4-element array, value 3 returns sprites[3] and value 4 returns null.
            if (spriteIndex < 1 || spriteIndex >= item.sprites.Length)
            {
                return null;
            }
            return item.sprites[spriteIndex];
        }
        catch (System.Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
        return null;
    }

    private int GetWheelSpinAmount(int rewardIndex)
    {
        // Without a GameBalance instance the spin amount falls back to 1.
        if (GameBalance.Instance == null)
        {
            return 1;
        }
        return GameBalance.Instance.GetExctkValue(rewardIndex);
    }

    public void OnSkinShopClick()
    {
        // If any of the three readiness checks fails, only the unavailable popup is shown.
        if (!this.IsLobbyDataReady2() || !GameBalance.Instance.IsLngfeEnabled() || !JsonArrayHolder.Instance.HasArrayData())
        {
            this.ShowFeatureUnavailablePopup();
            return;
        }
        // With no skins, only an OK popup appears. LocalizeWithFallback receives two keys for its
        // text.
        if (!CardRepository.HasAnyLounge())
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizeWithFallback("skinshopnoskinslanguage", "skinshopempty"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0f, 28);
        }
        else
        {
            this.StartCoroutine(this.OpenSkinShopRoutine());
        }
        return;
    }

    private StoryFilter GetActiveFilter()
    {
        // Scans in list order and returns the id of the first active, non-search filter object.
        // Null entries and objects without a FilterItem are skipped. If nothing matches, filterNew
        // is returned.
        for (int i = 0; i < this.filterItemObjects.Count; i = i + 1)
        {
            FilterItem item = (null == this.filterItemObjects[i]) ? null : this.filterItemObjects[i].GetComponent<FilterItem>();
            if (null != item && StoryFilter.filterSearch != item.id && this.filterItemObjects[i].activeSelf)
            {
                return item.id;
            }
        }
        return StoryFilter.filterNew;
    }

    private void HandleLoungeDownloadFailed()
    {
        this.loungeDownloadAttempts++;
        if (this.loungeDownloadAttempts >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnLbyToLng.ToString(), false, false);
            this.loungeDownloadAttempts = 0;
            this.blockingPopupOpen = false;
            this.isLoungeLoading = false;
            // When the lounge was not ready, the pending character and look are cleared, so a
            // later open starts without them.
            if (!this.isLoungeReady)
            {
                SceneLoungeManager.SetPendingLoungeCharacter(null);
                SceneLoungeManager.SetPendingLoungeLook(null);
            }
            this.UnloadAudioBundles();
            // A ready lounge gets retry and cancel buttons, wired to RefreshAndUpdateLayout and
            // OpenSkinShopFromLounge. Otherwise the single button reruns OnLoungeOpenRequested.
            if (this.isLoungeReady)
            {
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), LocalizationManager2.Instance.GetLocalizedText("cancel"), this.RefreshAndUpdateLayout, this.OpenSkinShopFromLounge, UiScreenId.popupCdnDownloadFailed, 0f, 28);
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), this.OnLoungeOpenRequested, UiScreenId.popupCdnDownloadFailed, 0f, 28);
            }
        }
        else
        {
            // Below the limit, the pending refresh names are cleared before the load coroutine
            // starts again.
            this.pendingRefreshNames.Clear();
            this.StartCoroutine(this.LoadLoungeRoutine());
        }
    }

    public void OnFreeDiamondsClick()
    {
        // The watch-ad popup appears when the hard timer has elapsed or SketchCount is 0.
        // Otherwise the tap goes to OnAdTimerClick.
        if (this.HardTimerState.IsElapsed() || Account.Instance2.SketchCount == 0)
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("freediamonds"), LocalizationManager2.Instance.GetLocalizedText("freediamondsbody"), LocalizationManager2.Instance.GetLocalizedText("watchvideo"), this.ShowRewardedAdOrFallback, UiScreenId.popupWatchAdGetFreeDiamonds, 0f, 28);
            return;
        }
        this.OnAdTimerClick();
    }

    private int GetWheelRewardIndex(int rewardIndex)
    {
        if (GameBalance.Instance == null)
        {
            return 0;
        }
        return GameBalance.Instance.GetExcgpValue(rewardIndex);
    }

    private bool TryAddRecentSearch(System.String searchText)
    {
        // Returns false only when the text is new and five searches are already stored. Null,
        // empty or over-long text, and case-insensitive duplicates, return true and add nothing.
        if (searchText == null || searchText.Length == 0 || searchText.Length > MaxNameLength)
        {
            return true;
        }
        // Capitalizing first means stored entries share one form. The duplicate check ignores case
        // anyway, so "paris" matches a stored "Paris".
        searchText = CapitalizeFirstLetter(searchText);
        for (int i = 0; i < this.recentSearches.Count; i++)
        {
            if (System.String.Equals(this.recentSearches[i], searchText, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        // With five stored searches, a sixth distinct search returns false and the list stays
        // unchanged, because nothing is evicted.
        if (this.recentSearches.Count >= 5)
        {
            return false;
        }
        this.recentSearches.Add(searchText);
        return true;
    }

    public void OnRestartClick()
    {
        // When a prequel is required, NeedToCompletePrequelAnthology has already called
        // OnNeedToCompleteAnthology, so the restart just stops.
        if (this.NeedToCompletePrequelAnthology())
        {
            return;
        }
        PassProductInfo passProgress = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
        // Passes true when no game-pass entry is found and false when one exists.
        this.focusItem.GetComponent<FocusItem>().ShowChapterSnapshots(null == passProgress);
        return;
    }

    public void OnFreeDiamondsClickNotAvaiable()
    {
        // The ads error popup appears only while the offerwall is enabled.
        if (!this.offerwallEnabled)
        {
            return;
        }
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("adserrorbody"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    private void StopLobbyAndFadeIn()
    {
        this.AdoptStoryEnvironments();
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.GetFader().FadeIn(this.LobbyLoungePart2);
        // Only non-null particle systems are stopped, and load counters reset after the fade-in
        // has been requested.
        for (int i = 0; i < this.lobbyParticles.Count; i = i + 1)
        {
            if (null != this.lobbyParticles[i])
            {
                this.lobbyParticles[i].Stop();
            }
        }
        this.ResetLoadCounters();
        this.blockingPopupOpen = false;
    }

    private bool IsStoryPlayable(int storyIndex)
    {
        try
        {
            // A story is playable only if it is eligible and carries no hiatus tag. A missing
            // score counts as playable, and any exception makes it unplayable.
            if (!this.IsAnthologyEligible(storyIndex))
            {
                return false;
            }
            AnthologyScore score = RecordRegistry.FindRecordByIdFromZeroNull(storyIndex);
            if (score != null && score.HasHiatusTag())
            {
                return false;
            }
            return true;
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return false;
    }

    public void OnExchangeInfoClick()
    {
        if (!this.offerwallEnabled)
        {
            return;
        }
        // Both the title and the body are localized by id and passed through
        // ExchangeVolumeRangeText.
        CommonUserInterface.Instance.ShowGenericPopup(ExchangeVolumeRangeText(LocalizationManager2.Instance.GetLocalizedTextById(1377)), ExchangeVolumeRangeText(LocalizationManager2.Instance.GetLocalizedTextById(1379)), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupExchangeInfo, 0f, 28);
    }

    private int GetFilterMaxItems(StoryFilter filter)
    {
        // Every filter gets the same cap of 6, and the argument is not used.
        return 6;
    }

    private void ResetCachedSelection()
    {
        this.cachedEntries = null;
        // -1 is the "none" value this class also uses for the portrait and exchange tile indices.
        this.focusedTileIndex = -1;
        this.cachedSelectionIndex = -1;
    }

    private void RefreshLobbyView2()
    {
        this.DisableCanvases();
    }

    private void EnableCameras()
    {
        for (int i = 0; i < this.cameras.Count; i = i + 1)
        {
            this.cameras[i].enabled = true;
        }
    }

    private UnityEngine.Sprite GetFilterSpriteAllowDefault(StoryFilter filter)
    {
        try
        {
            if (null == this.filterItemPrefab)
            {
                return null;
            }
            FilterItem item = this.filterItemPrefab.GetComponent<FilterItem>();
            if (null == item || item.sprites == null)
            {
                return null;
            }
            int spriteIndex = (int)filter;
            // Unlike GetFilterSpriteSkipDefault, index 0 is accepted here, and exceptions go
            // through LogException3.
            if (spriteIndex < 0 || spriteIndex >= item.sprites.Length)
            {
                return null;
            }
            return item.sprites[spriteIndex];
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return null;
    }

    private void RefreshLobbyContent()
    {
        this.ShowGamePassesScreen();
    }

    private void OnExchangeCancelled()
    {
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: exchange cancelled for tile " + this.exchangeTileIndex.ToString());
        this.exchangeTileIndex = -1;
    }

    private void ForwardPublicProfileClick()
    {
        this.OnPublicProfileClick();
    }

    private CardGroup FindTileEntry(StoryFilter filter)
    {
        // Scans from the end, so RemoveAt never shifts an entry not yet visited. Groups for this
        // filter whose Root is null are pruned and the scan goes on, so the last live match in the
        // list is returned.
        for (int i = this.rowGroups.Count - 1; i >= 0; i--)
        {
            if (this.rowGroups[i] != null && this.rowGroups[i].Filter == filter)
            {
                if (null == this.rowGroups[i].Root)
                {
                    this.rowGroups.RemoveAt(i);
                }
                else
                {
                    return this.rowGroups[i];
                }
            }
        }
        return null;
    }

    private void UpdateLobbyTimers()
    {
        // The spins, energy and optional daily-reward timers restart from their stored fire times
        // before the notification, gem text and daily-return checks run.
        this.spinsTimer.StartTimer(spinsFireTime);
        this.energyTimer.ResetWithDelay(energyFireTime);
        this.UpdateFreeDiamondsNotification();
        this.RefreshGemPillText();
        if (this.dailyRewardTimer != null)
        {
            this.dailyRewardTimer.StartTimer(dailyRewardFireTime);
        }
        this.CheckDailyReturnReward();
        try
        {
            // The promotion is consumed only when no live-offer overlay, purchasing view or
            // generic popup is showing, so it never opens on top of another view. Exceptions are
            // logged and do not undo the timer restarts above.
            if (!CommonUserInterface.Instance.GetLiveOfferOverlay().gameObject.activeSelf && !CommonUserInterface.Instance.GetPurchasingViewController().gameObject.activeSelf && !CommonUserInterface.GetOrFindInstance().AnyGenericPopupIsActive())
            {
                this.ConsumeLobbyPromotion();
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private UnityEngine.RectTransform GetExtraFixedContent()
    {
        if (null == this.scrollView2Controller)
        {
            return null;
        }
        return this.scrollView2Controller.extraFixedContent;
    }

    private static System.String BuildPopupMessage(System.String message, System.String prefix, System.String textKey)
    {
        // Adds a blank line only when text is already there. ("", "A", key) gives "A " plus the
        // localized text, while ("X", "A", key) gives "X", a blank line, then "A " and the text. A
        // null message throws.
        if (message.Length > 0)
        {
            message += "\n\n";
        }
        return message + prefix + " " + LocalizationManager2.Instance.GetLocalizedText(textKey);
    }

    private int CountUnlockedAnthologies2()
    {
        int unlockedCount = 0;
        for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i = i + 1)
        {
            AssetAnthology anthology = AssetsManager.Instance2.anthologyAssets[i];
            var entry = Account.Instance2.FindAnthologyEntry(anthology.header.index);
            // Only anthologies with an account entry whose progress passes the header's IsUnlocked
            // are counted. Anthologies with no entry are skipped.
            if (entry != null && anthology.header.IsUnlocked(entry.GetProgress(-1)))
            {
                unlockedCount++;
            }
        }
        return unlockedCount;
    }

    private bool IsFilterAvailable(StoryFilter filter)
    {
        // Grouped filters are checked with IsFilterMatch, and all others must match at least one
        // anthology.
        if (IsGroupedFilter(filter))
        {
            return this.IsFilterMatch(filter);
        }
        return this.IsFilterMatchingAnyAnthology(filter);
    }

    private void LoadDailyReturnPortrait()
    {
        try
        {
            System.String spriteName = this.dailyReturnRewardsManager.GetPortraitSpriteName();
            if (spriteName == null || spriteName.Length == 0)
            {
                return;
            }
            // A name whose parsed pack index is negative is ignored.
            int packIndex = ParseStoredInt(spriteName);
            if (packIndex < 0)
            {
                return;
            }
            // If the pack is already present, the portrait sprite is set at once, with no
            // coroutine.
            if (HasProfilePack(packIndex))
            {
                this.dailyReturnRewardsManager.SetPortrait(spriteName, AssetsManager.Instance2.profileDataAsset.GetPortraitSprite(spriteName, false));
                return;
            }
            // While a download is pending, this flag stops a second coroutine from starting.
            if (this.isCoroutineRunning)
            {
                return;
            }
            // A name equal to lastPopupKey is not requested again.
            if (spriteName.Equals(this.lastPopupKey))
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2: the daily return rewards portrait pack " + packIndex.ToString() + " did not bring " + spriteName + ", the ring stays empty");
                return;
            }
            // The flag is set before StartCoroutine because the coroutine body starts running
            // right away. A nested call made before its first yield then returns at the check
            // above.
            this.isCoroutineRunning = true;
            this.dailyReturnCoroutine = this.StartCoroutine(LoadAnthologySpriteRoutine(spriteName, packIndex));
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private static System.String JoinIntList(System.Collections.Generic.List<int> values)
    {
        // Joins values with commas and no trailing comma: [3, 7, 12] gives "3,7,12", and an empty
        // list gives an empty string.
        System.String joined = "";
        for (int i = 0; i < values.Count; i = i + 1)
        {
            if (i > 0)
            {
                joined += ",";
            }
            joined += values[i].ToString();
        }
        return joined;
    }

    private static System.String FormatWheelCount(int amount)
    {
        // Always formats with false as the second argument.
        return FormatLabelText(amount, false);
    }

    private void RefreshLobbyLayout()
    {
        this.DisableCanvases();
    }

    public bool NeedToCompletePrequelAnthology()
    {
        try
        {
            // A negative requirement means there is no prequel. Otherwise the required story
            // counts as finished only when IsChapterOverTotalStrict holds for its saved current
            // chapter, and a missing header also counts as finished.
            if (this.currentAnthology.header.completedStoryIndexRequirement >= 0)
            {
                AssetStoryHeader requiredStory = AssetLookup.FindStoryHeaderByIndex(this.currentAnthology.header.completedStoryIndexRequirement);
                if (null != requiredStory && !requiredStory.IsChapterOverTotalStrict(Account.Instance2.GetStorySaveSafe(requiredStory.index, -1).Header.GetCurrentProgressIndex()))
                {
                    AssetAnthology requiredAnthology = AssetLookup.GetAnthologyByStorySafe(requiredStory.index);
                    // Returns true after the callback. An exception anywhere returns false, and
                    // the caller then goes ahead.
                    this.OnNeedToCompleteAnthology(requiredAnthology.header.index);
                    return true;
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return false;
    }

    private static int FindSpriteIndex(JSONArray entries, int anthologyIndex, System.String targetSprite)
    {
        // Returns the index of the first entry whose "ant" equals anthologyIndex and whose sprite
        // matches, or -1 if there is none.
        for (int i = 0; i < entries.Count; i = i + 1)
        {
            JSONObject entry = entries[i].AsObject;
            if (entry["ant"].AsInt == anthologyIndex)
            {
                System.String spriteName = "";
                if (entry["sprite"] != null)
                {
                    // Spaces are removed from the stored name but not from targetSprite, and the
                    // comparison is exact and case-sensitive. An entry whose sprite is null keeps
                    // an empty name.
                    spriteName = ((System.String)entry["sprite"]).Replace(" ", "");
                }
                if (spriteName.Equals(targetSprite))
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
