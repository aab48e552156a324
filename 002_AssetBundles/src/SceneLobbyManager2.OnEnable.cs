/*
 * Prepares the lobby every time its object is enabled. It clears static flags that other screens
 * and stories may have left set, reports save-system error codes recorded since the last visit,
 * and sets scroll sensitivity and header spacing. It then pushes the lobby onto the screen stack
 * and fades the view in, unless a scene restart has already handled that. Next it registers
 * handlers on the shared EventDispatcher, keyed by literal event names or by names held in fields,
 * so popup choices, downloads, backend replies and ad or offerwall results reach lobby methods.
 * Only after every subscription is in place does it start LoadRoutine.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	/// <summary>
	/// Unity calls this on every activation, not only the first, so every reset below runs again
	/// each time the lobby is shown.
	/// </summary>
	private void OnEnable()
	{
		// Static settings-popup flags are cleared here so options another screen switched on or
		// off do not carry into the lobby's settings popup.
		PopupSettingsManager.enableVoiceOverOptionInSettigs = false;
		// Lite mode is set from the platform check on each enable, so a change in that check takes
		// effect the next time the lobby is shown.
		LoadingEnvironmentCache.SetLiteModeFlag(PlatformChecks.IsDisabledFlag());
		// The lobby-start event is logged only when the selected language passes the geo-zone
		// check, and at most once while isLobbyReadyForAnalytics stays true. The flag is set
		// before logging, so later enables skip this block.
		if (GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage()) && !isLobbyReadyForAnalytics)
		{
			isLobbyReadyForAnalytics = true;
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.lobbyHitNew.ToString(), ClientEventCode.lbyStart.ToString(), "", false, false);
		}
		// Cleared so progress percentage updates can run again during this load.
		doNotUpdatePercent = false;
		// An exception while starting the highlight coroutine is logged and swallowed, so the rest
		// of the setup, including every subscription below, still runs.
		try
		{
			StartCoroutine(HighlightRoutine(objectBeforeAds));
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		LobbyTopMatchSelectorManager.updatePlayerPrefsWithAvatarDataOnAwake = false;
		// -1 means no anthology is being played. The same value is written to
		// PlayerCharacterManager below and to Account when pending cloud data is processed.
		currentlyPlayingAnthology = -1;
		// Each error slot holds -1 when empty. A code of 0 or more is appended to that slot's
		// event name, so code 7 in slot 0 is sent as newSaveErr0 followed directly by 7.
		if (newSaveSystemErrorCode0 >= 0)
		{
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRep.ToString(), ClientEventCode.newSaveErr0.ToString() + newSaveSystemErrorCode0, "", true, true);
		}
		if (newSaveSystemErrorCode1 >= 0)
		{
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRep.ToString(), ClientEventCode.newSaveErr1.ToString() + newSaveSystemErrorCode1, "", true, true);
		}
		if (newSaveSystemErrorCode2 >= 0)
		{
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRep.ToString(), ClientEventCode.newSaveErr2.ToString() + newSaveSystemErrorCode2, "", true, true);
		}
		// All three slots go back to -1 after reporting, so the same error is not sent again on
		// the next enable.
		newSaveSystemErrorCode0 = -1;
		newSaveSystemErrorCode1 = -1;
		newSaveSystemErrorCode2 = -1;
		// Every lobby scroll view, including the reward list, gets the same sensitivity of 100, so
		// wheel and trackpad scrolling move at one speed throughout the lobby.
		scrollView0Controller.GetComponent<ScrollRect>().scrollSensitivity = 100f;
		scrollView1Controller.GetComponent<ScrollRect>().scrollSensitivity = 100f;
		scrollView2Controller.GetComponent<ScrollRect>().scrollSensitivity = 100f;
		rewardItemScrollRect.scrollSensitivity = 100f;
		// Resets state that a story or another screen may have left behind: no focus view open,
		// global back-button handling on, no current anthology index, and looped emotions wiped.
		FocusItem.isFocusOpened = false;
		SystemBackButtonManager.SetActiveGlobal(true);
		PlayerCharacterManager.SetCurrentAnthologyIndex(-1);
		PopupSettingsManager.forceHideSoundOption = false;
		EmotionLoopManager.WipeLoops();
		ApplicationFocusManager.Deactivate();
		// Header layout depends on the ratio DisplayTuning returns. Above 2.35, for example
		// 2640/1080 at about 2.44, the header uses spacing 3 and a 5-unit spacer. At or below
		// 2.35, for example 2520/1080 at about 2.33, it uses spacing 13 and a spacer height of -6.
		if (DisplayTuning.AspectRatioHeightOverWidthI() > 2.35f)
		{
			headerLayoutGroup.spacing = 3f;
			LayoutHelper.SetHeight(additionalHeaderSpacing.GetComponent<RectTransform>(), 5f);
		}
		else
		{
			headerLayoutGroup.spacing = 13f;
			LayoutHelper.SetHeight(additionalHeaderSpacing.GetComponent<RectTransform>(), -6f);
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeedPreset(SpeedPreset.Fast);
		// The visible free-diamonds notification is turned off and its hidden counterpart on
		// before the diamond and gem texts are refreshed.
		notificationFreeDiamonds.SetActive(false);
		notificationFreeDiamondsHidden.SetActive(true);
		UpdateFreeDiamondsText2();
		RefreshGemPillText();
		AssetsManager.CacheAssetBundle(TextFormatter.Format("assetbundlecommonpack0"));
		// The lobby is pushed onto ScreenStack on each enable.
		ScreenStack.PushScreen(UiScreenId.screenLobby);
		LoadingEnvironmentManager.AdoptOverlayElement(disclaimerImpers.rectTransform);
		// After a handled scene restart the fade-out is skipped. The flag is then cleared
		// unconditionally, so only the first enable after a restart skips it.
		if (!SceneRestartManager.sceneRestartManagerHit)
		{
			CommonUserInterface.Instance.GetFader().FadeOut();
		}
		SceneRestartManager.sceneRestartManagerHit = false;
		// Pending cloud data is applied only when something is queued. The active anthology index
		// is then set to -1 so no story counts as open after the data changes.
		if (!Account.Instance2.IsPendingEmpty())
		{
			Account.Instance2.ProcessPendingCloudData();
			Account.Instance2.ActiveAnthologyIndex = -1;
		}
		// Per-story flags are cleared so a skipped ad or language exclusion from the last story
		// does not apply to the next one.
		StorySplashManager.skipIntrusiveAd = false;
		PopupSettingsManager.excludeCurrentChapterMissingLanguages = false;
		EnsureRefreshCooldowns();
		// Literal event names must match exactly the names the raising code uses, and field-held
		// names must match that field's value. A mismatch leaves the handler unreached without any
		// error at this point.
		EventDispatcher.Instance.Subscribe("OnFullscreenCardOptionClickLobby", ViewCardCutsceneLobby);
		EventDispatcher.Instance.Subscribe(onStartLobbyLoop, StartLobbyLoop);
		EventDispatcher.Instance.Subscribe(onReturnToLobbyFromError, ReturnToLobbyFromError);
		EventDispatcher.Instance.Subscribe(onCdnDownloadRetry, HandleCdnDownloadRetry);
		EventDispatcher.Instance.Subscribe("OnBackendPassesReinitialized", ReloadLobbyContent2);
		// A successful unlock with SP continues straight into StartLoadCoroutine, while back and
		// next in the card options popup have their own handlers.
		EventDispatcher.Instance.Subscribe("OnPopupCardOptionsUnlockWithSpSuccessContinueLobby", StartLoadCoroutine);
		EventDispatcher.Instance.Subscribe("OnPopupCardOptionsBackClickLobby", OnPopupCardOptionsBackClickLobby);
		EventDispatcher.Instance.Subscribe("OnPopupCardOptionsNextClickLobby", OnPopupCardOptionsNextClickLobby);
		EventDispatcher.Instance.Subscribe(onCardPoolDownloadCompleted, OnCardPoolDownloadCompleted);
		EventDispatcher.Instance.Subscribe(onCardsDownloadFailed, HandleCardsDownloadFailed);
		EventDispatcher.Instance.Subscribe(onUpdateSocialEventsCounter, RefreshSocialEventCounter);
		// Lobby particles stop when a cutscene view shows and play again when the sketch view is
		// left.
		EventDispatcher.Instance.Subscribe("OnCutsceneViewLeft", OnLobbyShown2);
		EventDispatcher.Instance.Subscribe("OnSketchViewLeft", PlayLobbyParticles);
		EventDispatcher.Instance.Subscribe("OnCutsceneViewShow", StopLobbyParticles);
		EventDispatcher.Instance.Subscribe("OnCutsceneViewShowWI", OnStartRefresh);
		EventDispatcher.Instance.Subscribe("OnSketchViewShowWI", ResetOfferwallState);
		// Both the normal and the duplicate save-sync results are handled here, each by its own
		// method.
		EventDispatcher.Instance.Subscribe(onSaveSyncAnyResult, OnAnthologyPreviewLoaded);
		EventDispatcher.Instance.Subscribe("OnSaveSlotsUnlockContinueToPurchasingScreen", ResetLobbyOnExit);
		EventDispatcher.Instance.Subscribe("OnSaveSlotsItemSlotChanged", FadeInTransition);
		EventDispatcher.Instance.Subscribe("OnSaveSlotsItemSlotDeleted", FreezeAndFadeIn);
		EventDispatcher.Instance.Subscribe("OnSaveSlotsItemSlotDuplicated", FreezeAndFadeOut);
		EventDispatcher.Instance.Subscribe(onSaveSyncAnyResultDuplicate, OnFeaturedPreviewClick);
		EventDispatcher.Instance.Subscribe("OnApplicationBeforeRestart", ClearCopyMarkerAndEnable);
		// Each CDN download has a pair of handlers, one for success and one for failure. Missing
		// previews, profile thumbnails, own theme, live theme backgrounds and profile data each
		// have their own pair.
		EventDispatcher.Instance.Subscribe(onMissingPreview2CdnSuccess, ResetPendingFlag);
		EventDispatcher.Instance.Subscribe(onMissingPreview2CdnFailed, HideBackgroundJobAndRefresh);
		EventDispatcher.Instance.Subscribe(onLiveProfileThumbnailsCdnSuccess, LogProfileThumbnailsCdnSuccess);
		EventDispatcher.Instance.Subscribe(onLiveProfileThumbnailsCdnFailed, OnLiveProfileThumbnailsCdnFailed);
		EventDispatcher.Instance.Subscribe(onOwnPublicProfileThemeCdnSuccess, HandleThemeCdnSuccess);
		EventDispatcher.Instance.Subscribe(onOwnPublicProfileThemeCdnFailed, HandleThemeCdnFailure);
		EventDispatcher.Instance.Subscribe("OnLiveProfileThemesLoaderStart", StartProfileRefresh);
		EventDispatcher.Instance.Subscribe("OnLiveProfileThemesLoaderStop", StopLiveProfileThemesLoading);
		EventDispatcher.Instance.Subscribe(onLiveProfileThemeBackgroundCdnSuccess, OnLiveProfileThemeCdnSuccess);
		EventDispatcher.Instance.Subscribe(onLiveProfileThemeBackgroundCdnFailed, RetryFailedThemes);
		EventDispatcher.Instance.Subscribe(onLobbyProfileDataCdnSuccess, ReloadProfileData);
		EventDispatcher.Instance.Subscribe(onLobbyProfileDataCdnFailed, HandleCdnDownloadFailure);
		EventDispatcher.Instance.Subscribe(onNeedToRestartProfileItemAnimation, StartProfileFadeAnimation);
		EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileException, ShowBackendErrorPopup);
		// Public profile fetch and save each report success and exception on separate events.
		EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileSuccess, StartBackendSync);
		EventDispatcher.Instance.Subscribe(onBackendSavePublicProfileException, HandleSavePublicProfileException);
		EventDispatcher.Instance.Subscribe(onBackendSavePublicProfileSuccess, HandlePostPopupState);
		EventDispatcher.Instance.Subscribe(onLobbyManInTheMiddleAttackDetected, ShowAccountSuspendedPopup);
		EventDispatcher.Instance.Subscribe(onPopupUpdateWelcomeWhatsMoreClick, ActivateNewFilter);
		// A resolution change and the two settings-close restart events each route to a restart
		// popup. The settings popup can also request a sign-in notice or a game-mode notice.
		EventDispatcher.Instance.Subscribe("OnResolutionChanged", ShowRestartPopupIfIdle);
		EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToRestartGame", ShowRestartRequiredPopup2);
		EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToRestartGame2", ShowRestartRequiredPopup);
		EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToShowPostEnableNotif", ShowSignInSuccessPopup);
		EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToShowGameModeNotif", ShowLightModePopup);
		EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", RefreshLobbyView);
		EventDispatcher.Instance.Subscribe(SceneAvatarManager.onAvatarScreenLeft, PlayLobbyEntrance);
		// Lounge and daily-return handlers are registered by helper methods at this point in the
		// sequence, before the remaining subscriptions.
		RegisterLoungeListeners();
		SubscribeDailyReturnEvents();
		EventDispatcher.Instance.Subscribe(onRevealLobby, RevealLobby);
		EventDispatcher.Instance.Subscribe(onStartLobbyCoroutine, StartLobbyCoroutine);
		EventDispatcher.Instance.Subscribe(onCdnRetry, HandleCdnRetry);
		EventDispatcher.Instance.Subscribe("OnChapterSnapshotRestoreExecute", OnChapterSnapshotRestoreExecute);
		// Every story-restart variant from the restart popup, 0 through 4 plus the chapter and
		// plain story restart, maps to its own handler.
		EventDispatcher.Instance.Subscribe("OnPopupStoryRestartManagerRestartChapter", RestartChapter);
		EventDispatcher.Instance.Subscribe("OnPopupStoryRestartManagerRestartStory", RestartStory);
		EventDispatcher.Instance.Subscribe("OnPopupStoryRestartManagerRestartStory0", RestartStory0);
		EventDispatcher.Instance.Subscribe("OnPopupStoryRestartManagerRestartStory1", RestartStory1);
		EventDispatcher.Instance.Subscribe("OnPopupStoryRestartManagerRestartStory2", RestartStory2);
		EventDispatcher.Instance.Subscribe("OnPopupStoryRestartManagerRestartStory3", RestartStory3);
		EventDispatcher.Instance.Subscribe("OnPopupStoryRestartManagerRestartStory4", RestartStory4);
		EventDispatcher.Instance.Subscribe(onStartPlayChapterResult, HandleStartPlayChapterResult);
		EventDispatcher.Instance.Subscribe(onBackendErrorWithCode, ShowBackendErrorWithCode);
		EventDispatcher.Instance.Subscribe(onRetryCdnDownload2, RetryCdnDownload2);
		EventDispatcher.Instance.Subscribe(onStorySplashLoadComplete, OnStorySplashLoadComplete);
		// Ad results and incentive reward results arrive on separate callbacks. A successful ad
		// triggers the reward request, and that request's success or exception comes back on the
		// next two events.
		EventDispatcher.Instance.Subscribe(AdSuccessCallbackName, RequestIncentAdReward);
		EventDispatcher.Instance.Subscribe(AdFailedCallbackName, ShowAdErrorPopup);
		EventDispatcher.Instance.Subscribe(IncentRewardAdSuccessCallback, OnIncentAdRewardCollected);
		EventDispatcher.Instance.Subscribe(IncentRewardAdExceptionCallback, ShowBackendRetryPopup);
		// Offerwall prepare, rewards, convert and exchange results each have their own handler,
		// with errors routed to separate backend error popups.
		EventDispatcher.Instance.Subscribe(onOfferwallPrepareResult, HandleOfferwallPrepareResult);
		EventDispatcher.Instance.Subscribe(onOfferwallPrepareError, ShowBackendErrorPopup6);
		EventDispatcher.Instance.Subscribe(onOfferwallRewardsResult, OnOfferwallRewardsResult);
		EventDispatcher.Instance.Subscribe(onSetupComplete, MarkSetupComplete);
		EventDispatcher.Instance.Subscribe(onOfferwallConvertResult, OnOfferwallConvertResult);
		EventDispatcher.Instance.Subscribe(onBackendOperationFailed, OnBackendOperationFailed);
		EventDispatcher.Instance.Subscribe(onOfferwallConvertResult2, HandleOfferwallConvertResult);
		EventDispatcher.Instance.Subscribe(onOfferwallConvertError, ShowBackendErrorPopup3);
		EventDispatcher.Instance.Subscribe(onExchangeResult, HandleExchangeResult);
		EventDispatcher.Instance.Subscribe(onBackendOperationError, HandleBackendOperationError);
		EventDispatcher.Instance.Subscribe("OnOfferwallContentDismissed", OnOfferwallDismissed);
		// Closing the generic, daily-reward or return-reward popup refreshes the lobby through
		// handlers whose names suggest a check that the lobby is active or focused.
		EventDispatcher.Instance.Subscribe("OnGenericPopupManagerHide", HandleLobbyFocusRefresh);
		EventDispatcher.Instance.Subscribe("OnPopupOfferManagerContinueToPurchasingScreen", ResetLobbyView);
		EventDispatcher.Instance.Subscribe("OnDailyRewardPopupHide", RefreshIfLobbyActive);
		EventDispatcher.Instance.Subscribe("OnReturnRewardPopupHide", RefreshIfLobbyScreen);
		EventDispatcher.Instance.Subscribe(onQuitRequested, QuitApplication4);
		EventDispatcher.Instance.Subscribe(onNeedToShowNoMoreEnergyPopup, OnNeedToShowNoMoreEnergyPopup);
		EventDispatcher.Instance.Subscribe(onNeedToShowNoMoreHardPopup, OnNeedToShowNoMoreHardPopup);
		EventDispatcher.Instance.Subscribe("OnAccountSignInSuccess", ResolveLobbyEntry);
		EventDispatcher.Instance.Subscribe("OnLanguageChange", RefreshAllLanguageTexts);
		// Lobby assets download in rounds. Round-zero success goes to ValidateAnthologyProgress,
		// round-one success goes to OnCdnLobbyLoadComplete, and the failure callback goes to
		// HandleDownloadStepComplete.
		EventDispatcher.Instance.Subscribe(Round0AssetsDownloadSuccessMessage, ValidateAnthologyProgress);
		EventDispatcher.Instance.Subscribe(onLobbyLoadCompleted, HandleLobbyLoadCompleted);
		EventDispatcher.Instance.Subscribe(onQueueLobbyDownloads, QueueLobbyDownloads);
		EventDispatcher.Instance.Subscribe(RoundOneAssetsDownloadSuccessCallback, OnCdnLobbyLoadComplete);
		EventDispatcher.Instance.Subscribe(AssetsDownloadFailedCallback, HandleDownloadStepComplete);
		// Default bundle fetch results decide between the startup popups and a retry popup.
		EventDispatcher.Instance.Subscribe(onBackendGetDefaultBundlesSuccess, ShowLobbyStartupPopups);
		EventDispatcher.Instance.Subscribe(onBackendGetDefaultBundlesException, ShowDownloadErrorRetryPopup);
		EventDispatcher.Instance.Subscribe("OnApplicationFocusNeedToUpdateCurrency", ResetStorySelection);
		EventDispatcher.Instance.Subscribe("OnSocialModeChanged", OnSocialModeChanged);
		EventDispatcher.Instance.Subscribe("OnEmailSubscribeSuccess", HandleLoadFailure);
		EventDispatcher.Instance.Subscribe("OnEmailSubscribeException", ShowBackendErrorPopup);
		EventDispatcher.Instance.Subscribe("OnEmailUnsubscribeSuccess", HideConnectingAndContinue);
		EventDispatcher.Instance.Subscribe("OnEmailUnsubscribeException", ShowBackendErrorPopup2);
		// Each reward-option click in the rewards list maps to exactly one action, such as a
		// random episode, free diamonds, wheel spins or a play pass.
		EventDispatcher.Instance.Subscribe("OnRewardOptionProfileClick", ForwardPublicProfileClick);
		EventDispatcher.Instance.Subscribe("OnRewardFirstEpisodeClick", ShowRandomFirstEpisodeReward);
		EventDispatcher.Instance.Subscribe("OnRewardSubsequentEpisodeClick", OpenRandomAnthology);
		EventDispatcher.Instance.Subscribe("OnRewardReplayEpisodeClick", PlayRandomReplayEpisode);
		EventDispatcher.Instance.Subscribe("OnRewardStoryCompleteClick", ShowRandomAnthologyReward);
		EventDispatcher.Instance.Subscribe("OnRewardFreeDiamondsClick", HandleFreeDiamondsClick);
		EventDispatcher.Instance.Subscribe("OnRewardFreeSpinsClick", OnWheelSpinRequested);
		EventDispatcher.Instance.Subscribe("OnRewardFreePassPlayStore", OpenFreePlayPassIfSet);
		EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", RefreshLobbyTimers);
		EventDispatcher.Instance.Subscribe("OnCardVolumeUnlockContinueToPurchasingScreen", RebuildLobbyLayout);
		EventDispatcher.Instance.Subscribe("OnFriendsPlusUnlockContinueToPurchasingScreen", RefreshLobbyView2);
		// Drop-chance requests come in two pairs. One pair leads to profile thumbnails and the
		// other to the cards volume sale, each with its own error popup.
		EventDispatcher.Instance.Subscribe(onBackendGetDropChancesSuccess, StartProfileThumbnailsCoroutine);
		EventDispatcher.Instance.Subscribe(onBackendGetDropChancesException, ShowBackendErrorPopup7);
		EventDispatcher.Instance.Subscribe(onBackendGetDropChancesSuccess2, ContinueToCardsVolSale);
		EventDispatcher.Instance.Subscribe(onBackendGetDropChancesException2, ShowDownloadErrorPopup);
		// Wheel and skin-shop data downloads each report success and failure separately, and a
		// skin-shop failure retries the download.
		EventDispatcher.Instance.Subscribe(onLobbyWheelDataCdnSuccess, ResetWheelOfFortune);
		EventDispatcher.Instance.Subscribe(onLobbyWheelDataCdnFailed, HandleWheelDownloadFailed);
		EventDispatcher.Instance.Subscribe(onLobbySkinShopCdnSuccess, CancelConnecting);
		EventDispatcher.Instance.Subscribe(onLobbySkinShopCdnFailed, RetryCdnDownload);
		EventDispatcher.Instance.Subscribe("OnSkinShopClose", UnloadLobbyAssets);
		EventDispatcher.Instance.Subscribe("OnSkinShopCardSelected", OpenLoungeForSelectedSkin);
		// Several purchase flows leave the lobby for the purchasing screen, and each has its own
		// handler to restore or refresh the lobby view.
		EventDispatcher.Instance.Subscribe("OnSpinsUnlockContinueToPurchasingScreen", ReturnToLobbyView);
		EventDispatcher.Instance.Subscribe("OnCardUpgradeContinueToPurchasingScreen", RefreshLobbyLayout);
		// Fireworks can be started, stopped, or started with automatic hiding through the reward
		// routine.
		EventDispatcher.Instance.Subscribe(onLobbyStartFireworksEffect, PlayFireworks);
		EventDispatcher.Instance.Subscribe(onLobbyStopFireworksEffect, StopFireworks);
		EventDispatcher.Instance.Subscribe(onLobbyStartFireworksEffectAutoHide, StartRewardRoutine);
		// Sketch balance and sketch thumbnail results each come with a success handler and a
		// failure handler.
		EventDispatcher.Instance.Subscribe(onBackendGetSketchesBalanceSuccess, StartAnthologyRoutine);
		EventDispatcher.Instance.Subscribe(onBackendGetSketchesBalanceException, ShowBackendErrorPopup4);
		EventDispatcher.Instance.Subscribe(onSketchThumbnailsCdnSuccess, FinishSketchLoading);
		EventDispatcher.Instance.Subscribe(onSketchThumbnailsCdnFailed, OnSketchThumbnailsCdnFailed);
		EventDispatcher.Instance.Subscribe("OnGamePassUnlockContinueToPurchasingScreen", ReopenLobbyAfterPurchase);
		EventDispatcher.Instance.Subscribe("OnFullscreenLiveOfferContinueToPurchasingScreen", HandleSketchesDismissed);
		EventDispatcher.Instance.Subscribe("OnFullscreenLiveOfferContinueToCardsVolSaleMenu", ForwardCardsVolSale);
		EventDispatcher.Instance.Subscribe(onLiveOfferSuccessShowPassesWindow, ResumeAndRefresh);
		// The restart-chapter upsell sends its negative and positive answers to different
		// handlers.
		EventDispatcher.Instance.Subscribe("OnRestartChapterUpsellGetPassNegative", RequestRestartClick);
		EventDispatcher.Instance.Subscribe("OnRestartChapterUpsellGetPassPositive", RefreshLobbyState);
		EventDispatcher.Instance.Subscribe("onLoadingThemeSubscribeRequested", CloseProfileOrFocus);
		// StartCoroutine runs LoadRoutine up to its first yield before returning, so
		// ShowHideSocialFeatures runs after that first segment, in the same frame.
		StartCoroutine(LoadRoutine());
		ShowHideSocialFeatures();
	}
}
