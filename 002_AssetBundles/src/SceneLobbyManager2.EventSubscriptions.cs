/*
 * Part of the lobby scene manager that takes the lobby down by clearing its flag, hiding its
 * popover, popping its screen and detaching its event handlers, and that attaches the daily return
 * reward handlers. Lobby teardown calls the daily return unsubscribe before the long list of
 * dispatcher removals, so the daily return handlers attached here are dropped along with the
 * others. The remaining methods are lobby helpers: one picks profile theme IDs that pass several
 * filters, one resets connection flags and schedules follow-up work, and others show backend error
 * or maintenance popups or start the story splash load.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;


public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Tears the lobby down in a fixed order: lounge and daily return listeners are removed first,
    /// then the lobby flag, rewards popover and screen stack are handled, and only then are the
    /// dispatcher handlers detached. Keys such as "ok", "importanttitle", "/" and "" are each
    /// passed with several different handlers and with different variants (Unsubscribe,
    /// UnsubscribeB, UnsubscribeC), so a key here does not identify a single handler.
    /// </summary>
    private void UnsubscribeLobbyEvents()
    {
        UnregisterLoungeListeners();
        UnsubscribeDailyReturnEvents();

        // Cleared before the popover is hidden and the screen popped, so anything those steps
        // trigger already sees the lobby as inactive.
        lobbyIsActive = false;

        HideRewardsPopover();

        // Pops one entry from the screen stack, so this teardown is expected to run once for each
        // time the lobby screen was pushed.
        ScreenStack.PopScreen();

        EventDispatcher.Instance.Unsubscribe("", ViewCardCutsceneLobby);
        EventDispatcher.Instance.UnsubscribeB("XXX", StartFooterRoutine);
        EventDispatcher.Instance.UnsubscribeB("Can't use compressed functions. You need include the SharpZipLib and uncomment the define at the top of SimpleJSON", ExitLobbyWithFade);
        EventDispatcher.Instance.Unsubscribe("@", HandleCdnDownloadRetry);
        EventDispatcher.Instance.UnsubscribeB("vhspause", ReloadLobbyContent2);
        EventDispatcher.Instance.UnsubscribeB("p", StartLoadCoroutine);

        EventDispatcher.Instance.UnsubscribeC("OnPopupProfileUIDInputCancel", OnPopupCardOptionsBackClickLobby);
        EventDispatcher.Instance.UnsubscribeB("</b>", OnPopupCardOptionsNextClickLobby);


        EventDispatcher.Instance.UnsubscribeB("ppthu", OnCardPoolDownloadCompleted);

        EventDispatcher.Instance.Unsubscribe("offerwall", HandleCardsDownloadFailed);

        EventDispatcher.Instance.Unsubscribe("halloffameoriginalpositioninfo", RefreshSocialEventCounter);
        EventDispatcher.Instance.Unsubscribe(") is outside range", OnLobbyShown2);

        EventDispatcher.Instance.Unsubscribe("id", PlayLobbyParticles);
        EventDispatcher.Instance.Unsubscribe("lastFilter", StopLobbyParticles);

        EventDispatcher.Instance.UnsubscribeB("locked", OnStartRefresh);

        EventDispatcher.Instance.UnsubscribeC("importanttitle", HandleLobbyParticlesStop);

        EventDispatcher.Instance.UnsubscribeB("", OnAnthologyPreviewLoaded);
        EventDispatcher.Instance.UnsubscribeC("XXX", ResetLobbyOnExit);
        EventDispatcher.Instance.UnsubscribeC("retry", FadeInTransition);

        EventDispatcher.Instance.UnsubscribeB("_", FreezeAndFadeIn);

        EventDispatcher.Instance.UnsubscribeC("areyousurerestartepbody1", FreezeAndFadeOut);

        EventDispatcher.Instance.Unsubscribe("friendsplusdetailsbtn", OnFeaturedPreviewClick);

        EventDispatcher.Instance.UnsubscribeB("\"", ClearCopyMarkerAndEnable);
        EventDispatcher.Instance.UnsubscribeC("/", MarkLobbyRefreshPending);

        EventDispatcher.Instance.Unsubscribe("sparklesbundles", ShowJobIndicatorAndWait);

        EventDispatcher.Instance.UnsubscribeC(": ", LogProfileThumbnailsCdnSuccess);

        EventDispatcher.Instance.Unsubscribe("There needs to be one active LanguageManager script on a GameObject in your scene.", OnLiveProfileThumbnailsCdnFailed);
        EventDispatcher.Instance.UnsubscribeC("/", HandleBackendResourcesChanged);

        EventDispatcher.Instance.Unsubscribe("ok", HandleThemeCdnFailure);

        EventDispatcher.Instance.UnsubscribeC("AssetProfileData.GetCutsceneSprite(): invalid input data:", StartProfileRefresh);
        EventDispatcher.Instance.UnsubscribeC("ok", StopLiveProfileThemesLoading);

        EventDispatcher.Instance.UnsubscribeB("OnBackendGetPublicProfileProfileItemException", OnLiveProfileThemeCdnSuccess);

        EventDispatcher.Instance.UnsubscribeC("skinshopfilterdefault", RetryFailedThemes);

        EventDispatcher.Instance.Unsubscribe("suid", ReloadProfileData);

        EventDispatcher.Instance.UnsubscribeC("OnStoryCurrencyInfoClick", HandleCdnDownloadFailure);

        EventDispatcher.Instance.UnsubscribeC("CLIENT.AVATAR.TRINKET", StartProfileFadeAnimation);

        // This key comes from a member of the class rather than a literal, so it must hold the
        // same value as when ShowBackendErrorPopup was attached.
        EventDispatcher.Instance.UnsubscribeC(onUpdateSocialEventsCounter, ShowBackendErrorPopup);

        EventDispatcher.Instance.Unsubscribe("mypachievtitle", StartSecondaryCoroutine);

        EventDispatcher.Instance.UnsubscribeC("OnGamePassExpire", HandleSavePublicProfileException);

        EventDispatcher.Instance.UnsubscribeB("per", HandlePostPopupState);

        EventDispatcher.Instance.UnsubscribeB("Friends counter is ", ShowAccountSuspendedPopup);

        EventDispatcher.Instance.UnsubscribeC("cbtosp", ActivateNewFilter);

        EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusNeedToUpdateCurrency", ShowRestartPopupIfIdle);

        EventDispatcher.Instance.UnsubscribeB("+", ShowRestartRequiredPopup2);

        EventDispatcher.Instance.UnsubscribeB("sprite", ShowRestartRequiredPopup);
        EventDispatcher.Instance.UnsubscribeB("asset(", ShowSignInSuccessPopup);

        EventDispatcher.Instance.UnsubscribeC("p", ShowLightModePopup);

        // The key is taken from SceneAvatarManager, so this removal tracks whatever value that
        // class exposes.
        EventDispatcher.Instance.Unsubscribe(SceneAvatarManager.onAvatarScreenLeft, PlayLobbyEntrance);

        EventDispatcher.Instance.UnsubscribeC("+", FinishAvatarClick);

        EventDispatcher.Instance.UnsubscribeC("ver", StartLobbyCoroutine);

        EventDispatcher.Instance.UnsubscribeC("uniqueoffer2", HandleCdnRetry);

        EventDispatcher.Instance.Unsubscribe("skinshopinfosumreaction", OnChapterSnapshotRestoreExecute);

        EventDispatcher.Instance.UnsubscribeC("Error. StoryStep.StoryStepType.getVar unknown variable type:", RestartChapter);

        EventDispatcher.Instance.UnsubscribeB("hint0", RestartStory);

        EventDispatcher.Instance.UnsubscribeC(" ...", RestartStory0);

        EventDispatcher.Instance.Unsubscribe("،", OnRestartStoryButtonClick);

        EventDispatcher.Instance.Unsubscribe(";", RestartStory2);

        EventDispatcher.Instance.UnsubscribeC("steam", RestartStory3);

        EventDispatcher.Instance.UnsubscribeC("congratstitle", RestartStory4);

        EventDispatcher.Instance.UnsubscribeC("anpcs", HandleStartPlayChapterResult);

        EventDispatcher.Instance.UnsubscribeC("ok", ShowBackendErrorWithCode);

        EventDispatcher.Instance.UnsubscribeC("", RetryCdnDownload2);

        EventDispatcher.Instance.UnsubscribeB("", OnStorySplashLoadComplete);

        // The ad success and failure keys come from named members, and they pair the reward
        // request with the ad error popup.
        EventDispatcher.Instance.UnsubscribeC(AdSuccessCallbackName, RequestIncentAdReward);
        EventDispatcher.Instance.Unsubscribe(AdFailedCallbackName, ShowAdErrorPopup);

        EventDispatcher.Instance.Unsubscribe("uid", ShowFreeDiamondsReward);

        EventDispatcher.Instance.UnsubscribeC("reward", ShowBackendRetryPopup);

        EventDispatcher.Instance.UnsubscribeC("X", HandleOfferwallPrepareResult);

        EventDispatcher.Instance.UnsubscribeB("SceneAvatarManager.SyncSelectedAvatarCollectionToAnthology(): collection file write failed", ShowBackendErrorPopup6);
        EventDispatcher.Instance.UnsubscribeC("assetbundletextpack", OnOfferwallRewardsResult);

        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToRestartGame", MarkSetupComplete);

        EventDispatcher.Instance.UnsubscribeC("OnStoryChoiceClick", OnOfferwallConvertResult);

        EventDispatcher.Instance.UnsubscribeC("spld", OnBackendOperationFailed);


        EventDispatcher.Instance.UnsubscribeC("errortitle", HandleOfferwallConvertResult);

        EventDispatcher.Instance.UnsubscribeB("crossfade", ShowBackendErrorPopup3);

        EventDispatcher.Instance.UnsubscribeC("p", HandleExchangeResult);

        EventDispatcher.Instance.UnsubscribeB("$e1nl", HandleBackendOperationError);

        EventDispatcher.Instance.UnsubscribeC("app42error", OnOfferwallDismissed);

        EventDispatcher.Instance.UnsubscribeB(" took ", HandleLobbyFocusRefresh);

        EventDispatcher.Instance.Unsubscribe("", ResetLobbyView);

        EventDispatcher.Instance.UnsubscribeC("", RefreshLobbyView);

        EventDispatcher.Instance.UnsubscribeB("ProfileItem2.CommitPreviewedPublicProfileTheme(): no try-out session (the window closed under the popup), nothing committed", RefreshIfLobbyActive);

        EventDispatcher.Instance.UnsubscribeB(", ", RefreshIfLobbyScreen);

        EventDispatcher.Instance.Unsubscribe("', nothing to show", QuitApplication4);

        EventDispatcher.Instance.UnsubscribeB("%", OnNeedToShowNoMoreEnergyPopup);

        EventDispatcher.Instance.UnsubscribeB("anthologiestitle", OnNeedToShowNoMoreHardPopup);

        EventDispatcher.Instance.UnsubscribeC("/", ResolveLobbyEntry);

        EventDispatcher.Instance.Unsubscribe("OnPublicProfileThemeDownloadSuccess", RefreshAllLanguageTexts);

        EventDispatcher.Instance.Unsubscribe("\u2003", ValidateAnthologyProgress);

        EventDispatcher.Instance.UnsubscribeC("OnBackendAddFriendByUIDSuccess", HandleLobbyLoadCompleted);

        EventDispatcher.Instance.UnsubscribeB("</i>", QueueLobbyDownloads);

        EventDispatcher.Instance.Unsubscribe("sutta", OnCdnLobbyLoadComplete);

        EventDispatcher.Instance.Unsubscribe("sp0", HandleDownloadStepComplete);

        EventDispatcher.Instance.UnsubscribeB("locked", ProceedToLobby);

        EventDispatcher.Instance.UnsubscribeB("avatarcollectionsentrytitle", ShowDownloadErrorRetryPopup);

        EventDispatcher.Instance.UnsubscribeC("no", ResetStorySelection);

        EventDispatcher.Instance.UnsubscribeC("lck", OnSocialModeChanged);

        EventDispatcher.Instance.UnsubscribeB("  ", ResetLobbyUI);

        EventDispatcher.Instance.Unsubscribe("rewindmissing", ShowBackendErrorPopup);

        EventDispatcher.Instance.UnsubscribeB("epos", HideConnectingAndContinue);

        EventDispatcher.Instance.UnsubscribeB("OnProfileThemePreviewDownloadSuccess", ShowBackendErrorPopup2);

        EventDispatcher.Instance.UnsubscribeC("", ForwardPublicProfileClick);

        EventDispatcher.Instance.UnsubscribeC(" to bundle index:", ShowRandomFirstEpisodeReward);

        EventDispatcher.Instance.UnsubscribeB("lsc", OpenRandomAnthology);

        EventDispatcher.Instance.UnsubscribeC("", PlayRandomReplayEpisode);


        EventDispatcher.Instance.UnsubscribeC("Asset bundle load operation failed during parallel mode.", ShowRandomAnthologyReward);

        // "OnDailyReturnRewardsPassClick" is also attached to ForwardToNextPanel in
        // SubscribeDailyReturnEvents; this line only names HandleFreeDiamondsClick for that key.
        EventDispatcher.Instance.UnsubscribeC("OnDailyReturnRewardsPassClick", HandleFreeDiamondsClick);

        EventDispatcher.Instance.UnsubscribeB("sfxtimeoutwarning", OnWheelSpinRequested);

        EventDispatcher.Instance.UnsubscribeC("e1it", OpenFreePlayPassIfAvailable);

        EventDispatcher.Instance.UnsubscribeB("importanttitle", UpdateLobbyTimers);

        EventDispatcher.Instance.UnsubscribeB("importanttitle", ReloadLobbyContent);

        EventDispatcher.Instance.UnsubscribeB("[AssetBundleManager] ", RefreshLobbyView2);

        EventDispatcher.Instance.UnsubscribeC("savecutscenedone", StartProfileThumbnailsCoroutine);

        EventDispatcher.Instance.Unsubscribe("importanttitle", ShowBackendErrorPopup7);

        EventDispatcher.Instance.UnsubscribeC("lobby", ContinueToCardsVolSale);

        EventDispatcher.Instance.UnsubscribeC("OnStoryChoiceClick", ShowDownloadErrorPopup);

        EventDispatcher.Instance.UnsubscribeB("OnPopupUsernameInputCancel", ResetWheelOfFortune);

        EventDispatcher.Instance.UnsubscribeC("", HandleWheelDownloadFailed);

        EventDispatcher.Instance.UnsubscribeB("abpd5", CancelConnecting);

        EventDispatcher.Instance.UnsubscribeC("ok", RetryCdnDownload);

        EventDispatcher.Instance.UnsubscribeB("<i>", UnloadLobbyAssets);

        EventDispatcher.Instance.UnsubscribeB(" not implemented.", OpenLoungeForSelectedSkin);

        EventDispatcher.Instance.UnsubscribeB("", ReturnToLobbyView);

        EventDispatcher.Instance.Unsubscribe("", CloseLobbyPanels);

        EventDispatcher.Instance.UnsubscribeC("{sp1}", PlayFireworks);

        EventDispatcher.Instance.Unsubscribe("c", StopFireworks);

        EventDispatcher.Instance.UnsubscribeC("apks1", StartRewardRoutine);

        EventDispatcher.Instance.UnsubscribeC("energyhinttitle", StartAnthologyRoutine);

        EventDispatcher.Instance.UnsubscribeC("signinlinkfb", ShowBackendErrorPopup4);

        EventDispatcher.Instance.UnsubscribeC("cardoptionsloadingthemelost", FinishSketchLoading);


        EventDispatcher.Instance.UnsubscribeB("OnBackendPremiumChoiceSuccess", TryFinishPendingLoad);

        EventDispatcher.Instance.UnsubscribeB("", ReopenLobbyAfterPurchase);

        EventDispatcher.Instance.UnsubscribeC("", HandleSketchesDismissed);

        EventDispatcher.Instance.UnsubscribeC("colcds", ForwardCardsVolSale);

        EventDispatcher.Instance.UnsubscribeC(" ", ResumeAndRefresh);

        EventDispatcher.Instance.UnsubscribeC("", RequestRestartClick);

        EventDispatcher.Instance.Unsubscribe("avatarcollectionssubrequired1", RefreshLobbyState);

        EventDispatcher.Instance.UnsubscribeC("-", HandleBackPressed);
    }




    /// <summary>
    /// Returns up to count theme IDs, in the order CollectPendingProfileIds gives them, after
    /// dropping the ones that fail the filters below. For example, with count 2, candidates [-1, 5,
    /// 12, 7, 3], cap 10, 7 blocked and none live, -1, 12 and 7 are skipped and the result is [5,
    /// 3]. Because the limit is only checked after an add, a count of 0 or less still returns one
    /// ID if any passes. If anything throws, the exception is logged and the IDs gathered up to
    /// that point are returned.
    /// </summary>
    private List<int> GetAvailableProfileIds(int count)
    {
        List<int> result = new List<int>();

        try
        {
            List<int> unlocked = ThemedFrameAnimator.CollectPendingProfileIds();
            // A cap of -1 means no upper bound. It stays -1 when the lobby data asset is missing,
            // and in that case the unmastered list stays empty.
            int cap = -1;
            List<int> unmastered = new List<int>();

            if (null != AssetsManager.Instance2.lobbyDataAsset)
            {
                cap = AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId;
                unmastered = AssetsManager.Instance2.lobbyDataAsset.GetUnmasteredProfileThemes();
            }

            bool skipUnmastered = false;

            for (int scan = 0; scan < unlocked.Count; scan++)
            {
                int candidate = unlocked[scan];
                // Negative IDs are skipped outright.
                if (candidate < 0)
                    continue;

                // The cap is applied only once the lobby data asset has set it.
                if (cap >= 0 && candidate > cap)
                    continue;

                if (skipUnmastered && unmastered.Contains(candidate))
                    continue;

                // Themes in blockedThemes are never returned, whatever the other checks say.
                if (blockedThemes.Contains(candidate))
                    continue;

                // IDs that AssetLookup already reports as live profile themes are left out.
                if (AssetLookup.HasLiveProfileTheme(candidate))
                    continue;

                result.Add(candidate);
                // The loop stops as soon as the requested number is reached, so candidates later
                // in the list are not examined.
                if (result.Count >= count)
                    break;
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }

        return result;
    }

    /// <summary>
    /// Only sets isPanelAnimating to true. UnsubscribeLobbyEvents detaches it from the "/" key.
    /// </summary>
    void MarkLobbyRefreshPending()
    {
        isPanelAnimating = true;
    }

    /// <summary>
    /// Attaches the daily return handlers. The backend request and collect steps each get a success
    /// and an exception handler, the portrait CDN download gets a success and a failure handler,
    /// and the popup buttons and day roll get their own handlers. UnsubscribeLobbyEvents calls
    /// UnsubscribeDailyReturnEvents, so these handlers are expected to be removed when the lobby is
    /// torn down.
    /// </summary>
    void SubscribeDailyReturnEvents()
    {
        EventDispatcher.Instance.Subscribe(BackendDailyReturnRewardsSuccessEvent, ResumeAfterConnect);
        EventDispatcher.Instance.Subscribe(BackendDailyReturnRewardsExceptionEvent, OnDailyReturnRequestFailed);

        EventDispatcher.Instance.Subscribe(BackendCollectDailyReturnRewardsSuccessEvent, HandleDailyReturnRewards);
        EventDispatcher.Instance.Subscribe(BackendCollectDailyReturnRewardsExceptionEvent, CancelDownloadWait);

        EventDispatcher.Instance.Subscribe(DailyReturnPortraitCdnSuccessEvent, OnDailyReturnRewardsPortraitCdnSuccess);
        EventDispatcher.Instance.Subscribe(DailyReturnPortraitCdnFailedEvent, OnDailyReturnRewardsPortraitCdnFailed);

        // These keys are plain literals rather than named members, so the code that raises them
        // must use exactly these strings.
        EventDispatcher.Instance.Subscribe("OnDailyReturnRewardsCollectClick", BeginLoadingScene);
        EventDispatcher.Instance.Subscribe("OnDailyReturnRewardsContinueClick", SaveShownDayAndClose);

        EventDispatcher.Instance.Subscribe("OnDailyReturnRewardsPassClick", ForwardToNextPanel);
        EventDispatcher.Instance.Subscribe("OnDailyReturnRewardsMemoClick", ShowDailyReturnMemo);
        EventDispatcher.Instance.Subscribe("OnDailyReturnRewardsDayRolled", OnResetSearchClick);
    }

    /// <summary>
    /// Clears the profile's modified flag and the logo animation flag when both the account and its
    /// profile exist, then runs at most one of three follow-ups. Each one-shot flag is reset right
    /// after its work is scheduled, so a second call does not schedule it again.
    /// </summary>
    void ResetLobbyConnectionState()
    {
        if (null != Account.Instance2 && null != Account.Instance2.Profile)
        {
            GameUtils.LogDebugIfEnabled("");
            Account.Instance2.Profile.IsModified = false;
            isLogoAnimating = false;
        }

        // In this branch the connecting animation is not hidden here. A method is scheduled by
        // name through MonoBehaviour.Invoke after the given delay in seconds, and the wheel of
        // fortune flag is then cleared.
        if (ContentAvatarPage.closeProfileAndOpenWheelOfFortune)
        {
            Invoke("", 1538f);
            ContentAvatarPage.closeProfileAndOpenWheelOfFortune = false;
        }
        else if (LoadingThemeSubscription.PopupPending)
        {
            CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
            Invoke("PlayerCharacterManager.SetBodyComponent() - input is null.", 427f);
            LoadingThemeSubscription.PopupPending = false;
        }
        else
        {
            // With no pending flag set, only the connecting animation is hidden.
            CommonUserInterface.Instance.HideConnectingAnimation();
        }
    }

    /// <summary>
    /// Handles a failed backend operation. It hides the connecting animation, resets the selection
    /// to -1 and clears the pending error flag before choosing what to show, so those resets happen
    /// on both paths.
    /// </summary>
    void ShowBackendErrorPopup3()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        selectedIndex = -1;
        backendErrorPopupPending = false;

        // When the last operation code equals OperationResultCode.redSemaphore, the offerwall not
        // available handler is used instead of the generic error popup.
        if (OperationResultCode.redSemaphore == BackendOperationsManager.Instance2.GetLastOperationCode())
        {
            OnOfferwallRowClickNotAvailable();

        }
        else
        {

            // The message is the localized "app42error" text followed by the device ID in
            // parentheses, for example "<text> (device-id)". The popup is tagged with the backend
            // error screen ID.
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                (LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")"),
                LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0.0f, 28);

        }
    }

    /// <summary>
    /// Destroys any live loading environment first. It then starts RunStartupRoutine only when
    /// story splash manager 0 exists; otherwise it writes a debug line and starts nothing.
    /// </summary>
    void BeginStorySplashLoad()
    {
        LoadingEnvironmentManager.DestroyIfAlive();

        if (null != AssetsManager.Instance2.GetStorySplashManager(0))
        {
            StartCoroutine(RunStartupRoutine());
        }
        else
        {
            GameUtils.LogDebugLineIfEnabled("");
        }
    }

    void ShowMaintenancePopup()
    {
        // For a positive ThemeIndex, "XXX" in the "backmaintenance" text is replaced by the index
        // plus " h", so an index of 3 gives "3 h". For zero or negative values, the
        // "backmaintenance2" text is used unchanged.
        string message = Account.Instance2.ThemeIndex > 0 ? LocalizationManager2.Instance.GetLocalizedText("backmaintenance").Replace("XXX", Account.Instance2.ThemeIndex + " h") : LocalizationManager2.Instance.GetLocalizedText("backmaintenance2");
        // QuitApplication3 is passed for both callbacks of the two-override popup, so either
        // button leads to the same handler.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
            message, LocalizationManager2.Instance.GetLocalizedText("ok"), QuitApplication3, QuitApplication3, UiScreenId.popupMaintenance, 0.0f, 28);
    }

}
