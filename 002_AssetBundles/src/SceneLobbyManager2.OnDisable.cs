/*
 * Handles several lobby events: a failed public-profile save, a return to onboarding, an offerwall
 * convert click, a saved search query, a purchase return and the rewards popover. OnDisable tears
 * the lobby down by clearing lobbyIsActive, hiding the popover, popping the screen stack and
 * removing every dispatcher subscription. Several handlers share flags with the rest of the
 * partial class. lobbyIsActive gates ShowRewardsPopover, offerwallEnabled gates both offerwall
 * entry points, and cachedText holds a query until the search bar can take it. Delayed follow-ups
 * go through Invoke with method names as strings, so renaming those methods breaks the calls
 * without a compile error.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Diagnostics;
using UnityEngine.SceneManagement;

public partial class SceneLobbyManager2 : MonoBehaviour {
    /// <summary>
    /// Runs on the save-profile exception event. It marks the local profile as modified when one
    /// exists, then chooses exactly one follow-up: the wheel of fortune, the game passes screen, or
    /// just hiding the connecting animation.
    /// </summary>
    private void HandleSavePublicProfileException() {
        // Both Instance2 and Profile are checked because either can be null here; with no profile,
        // the method skips the modified flag and goes straight to the follow-up checks.
        if(Account.Instance2 != null && Account.Instance2.Profile != null) {
            GameUtils.LogDebugIfEnabled("SocialStatsUserPublicProfile.modified = true, OnBackendSavePublicProfileException()");
            Account.Instance2.Profile.IsModified = true;
            isLogoAnimating = true;
        } //if

        // The wheel request takes priority over a pending game-passes popup; when both flags are
        // set, only the wheel opens and PopupPending stays set for a later call.
        if(ContentAvatarPage.closeProfileAndOpenWheelOfFortune) {
            // Invoke looks the method up by name string after a 0.25 s delay. The flag is cleared
            // right after scheduling, so a second exception before the delay ends does not
            // schedule the wheel twice.
            Invoke("OnWheelOfFortuneClick", 0.25f);
            ContentAvatarPage.closeProfileAndOpenWheelOfFortune = false;
            // This early return skips the HideConnectingAnimation call at the end, leaving the
            // connecting animation visible in the wheel path.
            return;
        } //if

        if(LoadingThemeSubscription.PopupPending) {
            // The connecting animation is hidden before the delayed ShowGamePassesScreen call,
            // because the early return below bypasses the hide at the end of the method.
            CommonUserInterface.Instance.HideConnectingAnimation();

            Invoke("ShowGamePassesScreen", 0.25f);
            LoadingThemeSubscription.PopupPending = false;
            return;
        } //if

        // This is reached only when neither follow-up flag was set.
        CommonUserInterface.Instance.HideConnectingAnimation();
    }

    /// <summary>
    /// Leaves the lobby for the onboarding scene. Running downloads are stopped first so none can
    /// finish against lobby bundle assets that are destroyed on the next line.
    /// </summary>
    private void ReturnToOnboarding() {
        // Set first, before any teardown, so the lobby is already marked as blocked by a popup
        // while the teardown and scene load run.
        blockingPopupOpen = true;

        AssetsManager.Instance2.ForceStopAllOperations();
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2, -1);

        // SceneManager.LoadScene finishes in the next frame rather than immediately, so the
        // fade-out below still runs on this frame.
        SceneManager.LoadScene("SceneOnboarding");
        CommonUserInterface.Instance.GetFader().FadeOut();
    }

    /// <summary>
    /// Entry point for the offerwall convert buttons. Every guard returns silently, so a click that
    /// fails a check shows nothing.
    /// </summary>
    public void OnOfferwallConvertClick(int index) {
        if(!offerwallEnabled) {
            return;
        } //if

        // Only indices 0 through 3 are accepted. For example, index 3 passes, while 4 or -1 return
        // without any popup.
        if(index < 0 || index >= 4) {
            return;
        } //if

        // Ignores repeat clicks while an earlier offerwall request is still pending, so one
        // conversion cannot be sent twice.
        if(OfferwallRequestInFlight()) {
            return;
        } //if

        // When collectables are missing, a different popup gets the index together with the count.
        // pendingConvertIndex is not updated on that path, so it keeps its previous value.
        var missingCount = GetMissingCollectableCount();
        if(missingCount > 0) {
            ShowConvertConfirmPopup(index, missingCount);
            return;
        } //if

        // The index is stored before the confirm popup opens, so it is already set whenever that
        // popup is shown.
        pendingConvertIndex = index;
        ShowOfferwallConvertConfirm(index);
    }
    
    /// <summary>
    /// Applies a saved search query to the lobby search bar at most once. The query is consumed
    /// before any check, so every early return after that point drops it for good.
    /// </summary>
    private void TryApplyPendingSearchQuery() {
        try {
            if(string.IsNullOrEmpty(cachedText)) {
                return;
            } //if

            // cachedText is copied and cleared first. For example, if cachedText is "abc", query
            // becomes "abc" and cachedText becomes null, so a second call returns at the empty
            // check above.
            var query = cachedText;
            cachedText = null;

            // A missing bar or one that is inactive in the hierarchy drops the query with a debug
            // log and does not restore it.
            if(null == lobbySearchBar || !lobbySearchBar.gameObject.activeInHierarchy) {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.TryApplyPendingSearchQuery() - bar not active in hierarchy, restored query '" + query + "' dropped");
                return;
            } //if

            // These two balance checks also drop the query, but without a log, because cachedText
            // is already null.
            if(GameBalance.Instance.IsFdlssSet() || !StoriesSearchBalance.HasSource()) {
                return;
            } //if

            lobbySearchBar.SetQueryAndApply(query);
        } catch(Exception e) {
            GameUtils.LogException3(e);
        } //try
    }

    /// <summary>
    /// Parameterless wrapper so the continue action can be passed as a UnityAction; OnDisable
    /// removes it from the onBackendGetDropChancesSuccess2 event.
    /// </summary>
    private void ContinueToCardsVolSale() {
        OnCardsVolSaleClickContinue();
    }

    /// <summary>
    /// Tears the lobby down whenever the component is disabled. lobbyIsActive goes false before the
    /// popover is hidden, so ShowRewardsPopover refuses to reopen it from then on.
    /// </summary>
    private void OnDisable() {
        UnregisterLoungeListeners();
        UnsubscribeDailyReturnEvents();
        
        lobbyIsActive = false;

        HideRewardsPopover();

        // Pops the top of the shared screen stack; ReopenLobbyAfterPurchase compares that top with
        // screenLobby, so this pop changes what it sees.
        ScreenStack.PopScreen();

        // Each call builds a fresh UnityAction over a method of this instance. C# delegates over
        // the same method and target compare equal, so the handler named here must be the same
        // method as in its subscription.
        EventDispatcher.Instance.UnsubscribeC("OnFullscreenCardOptionClickLobby", new UnityAction(ViewCardCutsceneLobby));

        // Lobby loop, error return, CDN retry and pass reinitialisation handlers are removed
        // first, followed by the card popup handlers.
        EventDispatcher.Instance.UnsubscribeC(onLobbyLoopStart, new UnityAction(StartLobbyLoop));
        EventDispatcher.Instance.UnsubscribeC(onReturnToLobbyFromError, new UnityAction(ReturnToLobbyFromError));
        EventDispatcher.Instance.UnsubscribeC(onCdnDownloadRetry, new UnityAction(HandleCdnDownloadRetry));
        EventDispatcher.Instance.UnsubscribeC("OnBackendPassesReinitialized", new UnityAction(ReloadLobbyContent2));

        EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsUnlockWithSpSuccessContinueLobby", new UnityAction(StartLoadCoroutine));

        // Card option Back and Next handlers come as a pair and are removed together.
        EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsBackClickLobby", new UnityAction(OnPopupCardOptionsBackClickLobby));
        EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsNextClickLobby", new UnityAction(OnPopupCardOptionsNextClickLobby));

        // Card-pool download results; the handlers for success and for failure are removed
        // together.
        EventDispatcher.Instance.UnsubscribeC(onCardPoolDownloadCompleted, new UnityAction(OnCardPoolDownloadCompleted));
        EventDispatcher.Instance.UnsubscribeC(onCardsDownloadFailed, new UnityAction(HandleCardsDownloadFailed));

        EventDispatcher.Instance.UnsubscribeC(onUpdateSocialEventsCounter, new UnityAction(RefreshSocialEventCounter));

        // Handlers for cutscene and sketch views starting and stopping, which drive lobby
        // particles and refreshes.
        EventDispatcher.Instance.UnsubscribeC("OnCutsceneViewLeft", new UnityAction(OnLobbyShown2));
        EventDispatcher.Instance.UnsubscribeC("OnSketchViewLeft", new UnityAction(PlayLobbyParticles));
        EventDispatcher.Instance.UnsubscribeC("OnCutsceneViewShow", new UnityAction(StopLobbyParticles));
        EventDispatcher.Instance.UnsubscribeC("OnCutsceneViewShowWI", new UnityAction(OnStartRefresh));
        
        EventDispatcher.Instance.UnsubscribeC("OnSketchViewShowWI", new UnityAction(ResetOfferwallState));

        EventDispatcher.Instance.UnsubscribeC(onSaveSyncAnyResult, new UnityAction(OnAnthologyPreviewLoaded));

        // Save-slot handlers for unlock, change, delete and duplicate, plus the duplicate
        // save-sync result.
        EventDispatcher.Instance.UnsubscribeC("OnSaveSlotsUnlockContinueToPurchasingScreen", new UnityAction(ResetLobbyOnExit));
        EventDispatcher.Instance.UnsubscribeC("OnSaveSlotsItemSlotChanged", new UnityAction(FadeInTransition));
        EventDispatcher.Instance.UnsubscribeC("OnSaveSlotsItemSlotDeleted", new UnityAction(FreezeAndFadeIn));
        EventDispatcher.Instance.UnsubscribeC("OnSaveSlotsItemSlotDuplicated", new UnityAction(FreezeAndFadeOut));
        EventDispatcher.Instance.UnsubscribeC(onSaveSyncAnyResultDuplicate, new UnityAction(OnFeaturedPreviewClick));

        EventDispatcher.Instance.UnsubscribeC("OnApplicationBeforeRestart", new UnityAction(ClearCopyMarkerAndEnable));

        // CDN results come in success and failed pairs, for preview, thumbnails, theme, theme
        // background and profile data; each pair is removed together so no half stays attached.
        EventDispatcher.Instance.UnsubscribeC(onMissingPreview2CdnSuccess, new UnityAction(ResetPendingFlag));
        EventDispatcher.Instance.UnsubscribeC(onMissingPreview2CdnFailed, new UnityAction(HideBackgroundJobAndRefresh));

        EventDispatcher.Instance.UnsubscribeC(onLiveProfileThumbnailsCdnSuccess, new UnityAction(LogProfileThumbnailsCdnSuccess));
        EventDispatcher.Instance.UnsubscribeC(onLiveProfileThumbnailsCdnFailed, new UnityAction(OnLiveProfileThumbnailsCdnFailed));

        EventDispatcher.Instance.UnsubscribeC(onOwnPublicProfileThemeCdnSuccess, new UnityAction(HandleThemeCdnSuccess));
        EventDispatcher.Instance.UnsubscribeC(onOwnPublicProfileThemeCdnFailed, new UnityAction(HandleThemeCdnFailure));

        EventDispatcher.Instance.UnsubscribeC("OnLiveProfileThemesLoaderStart", new UnityAction(StartProfileRefresh));
        EventDispatcher.Instance.UnsubscribeC("OnLiveProfileThemesLoaderStop", new UnityAction(StopLiveProfileThemesLoading));

        EventDispatcher.Instance.UnsubscribeC(onLiveProfileThemeBackgroundCdnSuccess, new UnityAction(OnLiveProfileThemeCdnSuccess));
        EventDispatcher.Instance.UnsubscribeC(onLiveProfileThemeBackgroundCdnFailed, new UnityAction(RetryFailedThemes));

        EventDispatcher.Instance.UnsubscribeC(onLobbyProfileDataCdnSuccess, new UnityAction(ReloadProfileData));
        EventDispatcher.Instance.UnsubscribeC(onLobbyProfileDataCdnFailed, new UnityAction(HandleCdnDownloadFailure));

        EventDispatcher.Instance.UnsubscribeC(onNeedToRestartProfileItemAnimation, new UnityAction(StartProfileFadeAnimation));

        // Public-profile get and save results. HandleSavePublicProfileException above is the
        // handler removed on the save-exception line.
        EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileException, new UnityAction(ShowBackendErrorPopup));
        EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileSuccess, new UnityAction(StartBackendSync));

        EventDispatcher.Instance.UnsubscribeC(onBackendSavePublicProfileException, new UnityAction(HandleSavePublicProfileException));
        EventDispatcher.Instance.UnsubscribeC(onBackendSavePublicProfileSuccess, new UnityAction(HandlePostPopupState));

        EventDispatcher.Instance.UnsubscribeC(onLobbyManInTheMiddleAttackDetected, new UnityAction(ShowAccountSuspendedPopup));

        EventDispatcher.Instance.UnsubscribeC(onPopupUpdateWelcomeWhatsMoreClick, new UnityAction(ActivateNewFilter));

        // Settings and resolution events that lead to restart or notification popups; these use
        // string literals rather than name fields.
        EventDispatcher.Instance.UnsubscribeC("OnResolutionChanged", new UnityAction(ShowRestartPopupIfIdle));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToRestartGame", new UnityAction(ShowRestartRequiredPopup2));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToRestartGame2", new UnityAction(ShowRestartRequiredPopup));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToShowPostEnableNotif", new UnityAction(ShowSignInSuccessPopup));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToShowGameModeNotif", new UnityAction(ShowLightModePopup));

        // This event name comes from SceneAvatarManager rather than from this class.
        EventDispatcher.Instance.UnsubscribeC(SceneAvatarManager.onAvatarScreenLeft, new UnityAction(PlayLobbyEntrance));

        // Reveal, coroutine start, CDN retry and snapshot restore handlers.
        EventDispatcher.Instance.UnsubscribeC(onRevealLobby, new UnityAction(RevealLobby));
        EventDispatcher.Instance.UnsubscribeC(onStartLobbyCoroutine, new UnityAction(StartLobbyCoroutine));
        EventDispatcher.Instance.UnsubscribeC(onCdnRetry, new UnityAction(HandleCdnRetry));
        EventDispatcher.Instance.UnsubscribeC("OnChapterSnapshotRestoreExecute", new UnityAction(OnChapterSnapshotRestoreExecute));

        // Each story-restart event name has its own handler, from the generic restart through
        // variants 0 to 4.
        EventDispatcher.Instance.UnsubscribeC("OnPopupStoryRestartManagerRestartChapter", new UnityAction(RestartChapter));
        EventDispatcher.Instance.UnsubscribeC("OnPopupStoryRestartManagerRestartStory", new UnityAction(RestartStory));
        EventDispatcher.Instance.UnsubscribeC("OnPopupStoryRestartManagerRestartStory0", new UnityAction(RestartStory0));
        EventDispatcher.Instance.UnsubscribeC("OnPopupStoryRestartManagerRestartStory1", new UnityAction(RestartStory1));
        EventDispatcher.Instance.UnsubscribeC("OnPopupStoryRestartManagerRestartStory2", new UnityAction(RestartStory2));
        EventDispatcher.Instance.UnsubscribeC("OnPopupStoryRestartManagerRestartStory3", new UnityAction(RestartStory3));
        EventDispatcher.Instance.UnsubscribeC("OnPopupStoryRestartManagerRestartStory4", new UnityAction(RestartStory4));
        
        // Chapter start result, backend error codes and the rewarded-ad success and failure
        // callbacks.
        EventDispatcher.Instance.UnsubscribeC(onStartPlayChapterResult, new UnityAction(HandleStartPlayChapterResult));
        EventDispatcher.Instance.UnsubscribeC(onBackendErrorWithCode, new UnityAction(ShowBackendErrorWithCode));
        EventDispatcher.Instance.UnsubscribeC(onCdnDownloadRetry2, new UnityAction(RetryCdnDownload2));
        EventDispatcher.Instance.UnsubscribeC(onStorySplashLoadComplete, new UnityAction(OnStorySplashLoadComplete));
        EventDispatcher.Instance.UnsubscribeC(AdSuccessCallbackName, new UnityAction(RequestIncentAdReward));
        EventDispatcher.Instance.UnsubscribeC(AdFailedCallbackName, new UnityAction(ShowAdErrorPopup));
        EventDispatcher.Instance.UnsubscribeC(IncentRewardAdSuccessCallback, new UnityAction(OnIncentAdRewardCollected));
        EventDispatcher.Instance.UnsubscribeC(IncentRewardAdExceptionCallback, new UnityAction(ShowBackendRetryPopup));

        // Offerwall prepare, rewards, convert and exchange results, with their backend error
        // handlers.
        EventDispatcher.Instance.UnsubscribeC(onOfferwallPrepareResult, new UnityAction(HandleOfferwallPrepareResult));
        EventDispatcher.Instance.UnsubscribeC(onBackendError6, new UnityAction(ShowBackendErrorPopup6));
        EventDispatcher.Instance.UnsubscribeC(onOfferwallRewardsResult, new UnityAction(OnOfferwallRewardsResult));

        EventDispatcher.Instance.UnsubscribeC(onSetupComplete, new UnityAction(MarkSetupComplete));
        EventDispatcher.Instance.UnsubscribeC(onOfferwallConvertResult, new UnityAction(OnOfferwallConvertResult));
        EventDispatcher.Instance.UnsubscribeC(onBackendOperationFailed, new UnityAction(OnBackendOperationFailed));
        EventDispatcher.Instance.UnsubscribeC(onOfferwallConvertResult2, new UnityAction(HandleOfferwallConvertResult));
        EventDispatcher.Instance.UnsubscribeC(onBackendError3, new UnityAction(ShowBackendErrorPopup3));
        EventDispatcher.Instance.UnsubscribeC(onExchangeResult, new UnityAction(HandleExchangeResult));
        EventDispatcher.Instance.UnsubscribeC(onBackendOperationError, new UnityAction(HandleBackendOperationError));
        
        // Dismissing the offerwall content, closing a generic popup and leaving purchasing screens
        // all lead to lobby refreshes.
        EventDispatcher.Instance.UnsubscribeC("OnOfferwallContentDismissed", new UnityAction(OnOfferwallDismissed));

        EventDispatcher.Instance.UnsubscribeC("OnGenericPopupManagerHide", new UnityAction(HandleLobbyFocusRefresh));
        
        EventDispatcher.Instance.UnsubscribeC("OnPopupOfferManagerContinueToPurchasingScreen", new UnityAction(ResetLobbyView));
        
        EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", new UnityAction(RefreshLobbyView));

        // Daily and return reward popups closing, and application quit.
        EventDispatcher.Instance.UnsubscribeC("OnDailyRewardPopupHide", new UnityAction(RefreshIfLobbyActive));
        EventDispatcher.Instance.UnsubscribeC("OnReturnRewardPopupHide", new UnityAction(RefreshIfLobbyScreen));
        EventDispatcher.Instance.UnsubscribeC(onQuitApplication, new UnityAction(QuitApplication4));

        // Handlers for the out-of-energy and out-of-hard-currency popups.
        EventDispatcher.Instance.UnsubscribeC(onNeedToShowNoMoreEnergyPopup, new UnityAction(OnNeedToShowNoMoreEnergyPopup));
        EventDispatcher.Instance.UnsubscribeC(onNeedToShowNoMoreHardPopup, new UnityAction(OnNeedToShowNoMoreHardPopup));

        EventDispatcher.Instance.UnsubscribeC("OnAccountSignInSuccess", new UnityAction(ResolveLobbyEntry));

        EventDispatcher.Instance.UnsubscribeC("OnLanguageChange", new UnityAction(RefreshAllLanguageTexts));

        // Startup download chain: the round 0 and round 1 asset results, lobby load, download
        // queueing and default bundles.
        EventDispatcher.Instance.UnsubscribeC(Round0AssetsDownloadSuccessMessage, new UnityAction(ValidateAnthologyProgress));
        EventDispatcher.Instance.UnsubscribeC(onLobbyLoadCompleted, new UnityAction(HandleLobbyLoadCompleted));
        EventDispatcher.Instance.UnsubscribeC(onQueueLobbyDownloads, new UnityAction(QueueLobbyDownloads));
        EventDispatcher.Instance.UnsubscribeC(RoundOneAssetsDownloadSuccessCallback, new UnityAction(OnCdnLobbyLoadComplete));
        EventDispatcher.Instance.UnsubscribeC(AssetsDownloadFailedCallback, new UnityAction(HandleDownloadStepComplete));
        EventDispatcher.Instance.UnsubscribeC(onBackendGetDefaultBundlesSuccess, new UnityAction(ShowLobbyStartupPopups));
        EventDispatcher.Instance.UnsubscribeC(onBackendGetDefaultBundlesException, new UnityAction(ShowDownloadErrorRetryPopup));

        // Application focus, social mode and email subscribe and unsubscribe results.
        EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusNeedToUpdateCurrency", new UnityAction(ResetStorySelection));
        
        EventDispatcher.Instance.UnsubscribeC("OnSocialModeChanged", new UnityAction(OnSocialModeChanged));

        EventDispatcher.Instance.UnsubscribeC("OnEmailSubscribeSuccess", new UnityAction(HandleLoadFailure));
        EventDispatcher.Instance.UnsubscribeC("OnEmailSubscribeException", new UnityAction(ShowBackendErrorPopup));
        EventDispatcher.Instance.UnsubscribeC("OnEmailUnsubscribeSuccess", new UnityAction(HideConnectingAndContinue));
        EventDispatcher.Instance.UnsubscribeC("OnEmailUnsubscribeException", new UnityAction(ShowBackendErrorPopup2));

        // Clicks on reward options in the rewards popover, one handler per reward kind.
        EventDispatcher.Instance.UnsubscribeC("OnRewardOptionProfileClick", new UnityAction(ForwardPublicProfileClick));
        EventDispatcher.Instance.UnsubscribeC("OnRewardFirstEpisodeClick", new UnityAction(ShowRandomFirstEpisodeReward));
        EventDispatcher.Instance.UnsubscribeC("OnRewardSubsequentEpisodeClick", new UnityAction(OpenRandomAnthology));
        EventDispatcher.Instance.UnsubscribeC("OnRewardReplayEpisodeClick", new UnityAction(PlayRandomReplayEpisode));
        EventDispatcher.Instance.UnsubscribeC("OnRewardStoryCompleteClick", new UnityAction(ShowRandomAnthologyReward));
        EventDispatcher.Instance.UnsubscribeC("OnRewardFreeDiamondsClick", new UnityAction(HandleFreeDiamondsClick));
        EventDispatcher.Instance.UnsubscribeC("OnRewardFreeSpinsClick", new UnityAction(OnWheelSpinRequested));
        EventDispatcher.Instance.UnsubscribeC("OnRewardFreePassPlayStore", new UnityAction(OpenFreePlayPassIfSet));

        // Focus sync and unlock events that continue to a purchasing screen.
        EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", new UnityAction(RefreshLobbyTimers));

        EventDispatcher.Instance.UnsubscribeC("OnCardVolumeUnlockContinueToPurchasingScreen", new UnityAction(RebuildLobbyLayout));
        EventDispatcher.Instance.UnsubscribeC("OnFriendsPlusUnlockContinueToPurchasingScreen", new UnityAction(RefreshLobbyView2));

        // Drop-chance results come in two success and exception pairs; the second success pair is
        // routed through ContinueToCardsVolSale.
        EventDispatcher.Instance.UnsubscribeC(onBackendGetDropChancesSuccess, new UnityAction(StartProfileThumbnailsCoroutine));
        EventDispatcher.Instance.UnsubscribeC(onBackendGetDropChancesException, new UnityAction(ShowBackendErrorPopup7));
        EventDispatcher.Instance.UnsubscribeC(onBackendGetDropChancesSuccess2, new UnityAction(ContinueToCardsVolSale));
        EventDispatcher.Instance.UnsubscribeC(onBackendGetDropChancesException2, new UnityAction(ShowDownloadErrorPopup));

        // Wheel and skin shop CDN results, skin shop close and card selection.
        EventDispatcher.Instance.UnsubscribeC(onLobbyWheelDataCdnSuccess, new UnityAction(ResetWheelOfFortune));
        EventDispatcher.Instance.UnsubscribeC(onLobbyWheelDataCdnFailed, new UnityAction(HandleWheelDownloadFailed));

        EventDispatcher.Instance.UnsubscribeC(onLobbySkinShopCdnSuccess, new UnityAction(CancelConnecting));
        EventDispatcher.Instance.UnsubscribeC(onLobbySkinShopCdnFailed, new UnityAction(RetryCdnDownload));

        EventDispatcher.Instance.UnsubscribeC("OnSkinShopClose", new UnityAction(UnloadLobbyAssets));

        EventDispatcher.Instance.UnsubscribeC("OnSkinShopCardSelected", new UnityAction(OpenLoungeForSelectedSkin));

        // Spins and card upgrade unlocks that continue to a purchasing screen.
        EventDispatcher.Instance.UnsubscribeC("OnSpinsUnlockContinueToPurchasingScreen", new UnityAction(ReturnToLobbyView));
        EventDispatcher.Instance.UnsubscribeC("OnCardUpgradeContinueToPurchasingScreen", new UnityAction(RefreshLobbyLayout));

        // Fireworks start, stop and auto-hide handlers.
        EventDispatcher.Instance.UnsubscribeC(onLobbyStartFireworksEffect, new UnityAction(PlayFireworks));
        EventDispatcher.Instance.UnsubscribeC(onLobbyStopFireworksEffect, new UnityAction(StopFireworks));
        EventDispatcher.Instance.UnsubscribeC(onLobbyStartFireworksEffectAutoHide, new UnityAction(StartRewardRoutine));

        // Sketch balance and sketch thumbnail results.
        EventDispatcher.Instance.UnsubscribeC(onBackendGetSketchesBalanceSuccess, new UnityAction(StartAnthologyRoutine));
        EventDispatcher.Instance.UnsubscribeC(onBackendGetSketchesBalanceException, new UnityAction(ShowBackendErrorPopup4));
        EventDispatcher.Instance.UnsubscribeC(onSketchThumbnailsCdnSuccess, new UnityAction(FinishSketchLoading));
        EventDispatcher.Instance.UnsubscribeC(onSketchThumbnailsCdnFailed, new UnityAction(OnSketchThumbnailsCdnFailed));

        // Game pass and live offer events that continue to purchasing, including
        // ReopenLobbyAfterPurchase below.
        EventDispatcher.Instance.UnsubscribeC("OnGamePassUnlockContinueToPurchasingScreen", new UnityAction(ReopenLobbyAfterPurchase));
        EventDispatcher.Instance.UnsubscribeC("OnFullscreenLiveOfferContinueToPurchasingScreen", new UnityAction(HandleSketchesDismissed));
        EventDispatcher.Instance.UnsubscribeC("OnFullscreenLiveOfferContinueToCardsVolSaleMenu", new UnityAction(ForwardCardsVolSale));

        EventDispatcher.Instance.UnsubscribeC(onLiveOfferSuccessShowPassesWindow, new UnityAction(ResumeAndRefresh));

        // Restart-chapter upsell answers and the loading-theme subscribe request; this last event
        // name starts with a lowercase letter, unlike the others, and must match its subscription
        // exactly.
        EventDispatcher.Instance.UnsubscribeC("OnRestartChapterUpsellGetPassNegative", new UnityAction(RequestRestartClick));
        EventDispatcher.Instance.UnsubscribeC("OnRestartChapterUpsellGetPassPositive", new UnityAction(RefreshLobbyState));

        EventDispatcher.Instance.UnsubscribeC("onLoadingThemeSubscribeRequested", new UnityAction(CloseProfileOrFocus));
    }

    private void CloseLobbyPanels() {
        DisableCanvases();
    }

    /// <summary>
    /// Runs when a game pass unlock continues to the purchasing screen. It does nothing unless the
    /// lobby is on top of the screen stack.
    /// </summary>
    private void ReopenLobbyAfterPurchase() {
        if(ScreenStack.PeekScreen() != UiScreenId.screenLobby) {
            return;
        } //if
            
        // The reopen flag is set before the passes view closes, so it is already set by the time
        // the purchasing screen is left and the passes view is due to reopen.
        PassesItem.reopenOnPurchasingScreenLeft = true;
        CommonUserInterface.Instance.GetGamePasses().InstantClose();
        
        DisableCanvases();
    }

    /// <summary>
    /// Opens the rewards popover only while the offerwall is enabled, the lobby is active and the
    /// popover reference exists. After OnDisable clears lobbyIsActive, this call always returns
    /// without showing anything.
    /// </summary>
    private void ShowRewardsPopover() {
        if(!offerwallEnabled || !lobbyIsActive || null == rewardsPopover) {
            return;
        } //if

        // Returning when the popover is already open avoids calling Show a second time on an open
        // popover.
        if(rewardsPopover.IsOpen()) {
            return;
        } //if

        isDownloadingAssets = true;
        rewardsPopover.Show();
    }
}
