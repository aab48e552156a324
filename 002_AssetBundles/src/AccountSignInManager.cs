/*
 * Drives account sign-in as a Unity component, holding the chosen login provider, the sign-in
 * mode, a queued provider and a hint id for the connecting animation. The Register methods attach
 * handlers to named EventDispatcher events, and the handlers either send a provider-specific
 * credential through BackendOperationsManager.Instance2.RequestAccountSignIn or react to an
 * outcome. The success, failure and cancel handlers hide the connecting animation and branch on
 * signInMode and on whether Account has pending cloud data. They then show a popup whose button
 * callbacks re-enter this class, for example a retry or DispatchSignInSuccess. The success and
 * failure handlers record the provider on Account and save it with SaveAll.
 */
using UnityEngine;

public partial class AccountSignInManager : MonoBehaviour {
    public const string onAccountSignInSuccess = "OnAccountSignInSuccess";
    private const string AccountSignInSuccessEvent = "OnAccountSignInRequestSuccess";
    private const string AccountSignInFailureEvent = "OnAccountSignInRequestException";
    private static AccountSignInManager instance;

    /// <summary>
    /// Provider used for the next request and for choosing popups in every outcome handler;
    /// LoginProvider.none is the guest path in RequestSignInForSource.
    /// </summary>
    private LoginProvider currentProvider;
    /// <summary>
    /// Sign-in mode: user and auto choose between the two popup sets in the success and failure
    /// handlers, and none sends HandleSignInOutcome down its queued-provider or retry-popup path.
    /// </summary>
    private SaveSource signInMode;
    /// <summary>
    /// Queued provider that HandleSignInOutcome promotes into currentProvider once and then clears;
    /// it is also passed through to StartSignInLogic and BeginSignIn.
    /// </summary>
    private LoginProvider pendingProvider;
    /// <summary>
    /// Passed unchanged to every ShowConnectingAnimationWithHint call and to StartSignInLogic and
    /// BeginSignIn, so all of them use the same hint.
    /// </summary>
    private byte connectingHintId;

    /// <summary>
    /// Entry point and the retry callback of HandleSignInOutcome's failure popup. The connecting
    /// animation is skipped when no provider is set, but StartSignInLogic always runs with all four
    /// state fields, so a guest retry still starts sign-in, just without the animation.
    /// </summary>
    public void ShowConnectingAndStartSignIn() {
        if (currentProvider != LoginProvider.none) {
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetDecoratedText(""), connectingHintId);
        }
        StartSignInLogic(currentProvider, signInMode, pendingProvider, connectingHintId);
    }

    /// <summary>
    /// Wires lounge-related events to sign-in handlers. HandleSignInOutcome is bound under three
    /// separate names and HandleSignInResult and HandleSignInResult2 under one each, so several
    /// different events end in the same outcome logic. Several names are identical, so those
    /// handlers share one key.
    /// </summary>
    private void RegisterLoungeEventHandlers() {
        EventDispatcher.Instance.Subscribe("OnLoungePremiumChoicesHistorySuccess", new UnityEngine.Events.UnityAction(RequestSignIn));
        EventDispatcher.Instance.Subscribe("OnCutsceneViewAssetBundleFolderInitializeSuccess", new UnityEngine.Events.UnityAction(HandleSignInFallback));
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(StartSignInForProvider));
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(SwitchProviderAndRetry));
        EventDispatcher.Instance.Subscribe("OnSaveSlotsItemSlotChanged", new UnityEngine.Events.UnityAction(ShowConnectionLostPopup));
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(HandleSignInOutcome));
        EventDispatcher.Instance.Subscribe("Collections", new UnityEngine.Events.UnityAction(ContinueLoginFlow));
        EventDispatcher.Instance.Subscribe("acts", new UnityEngine.Events.UnityAction(HandleSignInOutcome));
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(ShowAccountRecoveryPopup));
        EventDispatcher.Instance.Subscribe("CameraCharacterPool", new UnityEngine.Events.UnityAction(HandleSignInOutcome));
        EventDispatcher.Instance.Subscribe("lrewsnap", new UnityEngine.Events.UnityAction(HandleLoginRetry));
        EventDispatcher.Instance.Subscribe("0", new UnityEngine.Events.UnityAction(HandleSignInResult));
        EventDispatcher.Instance.Subscribe("hoursshort", new UnityEngine.Events.UnityAction(HandleSignInResult2));
    }

    /// <summary>
    /// Reacts to an outcome with no direct result data and uses only the stored fields. With mode
    /// none it either moves to a queued provider or offers a retry popup. With any other mode it
    /// resets the animation state and shows one of two popups, chosen from the provider and a value
    /// held by EventDispatcher. Every branch that shows a popup finishes with an
    /// ApplicationFocusManager resolve call.
    /// </summary>
    private void HandleSignInOutcome() {
        if (signInMode == SaveSource.none) {
            if ((int)pendingProvider != 0) {
                // The queued provider is moved into currentProvider and then cleared before
                // ResumeSignIn. A second outcome event with nothing queued therefore falls through
                // to the retry popup instead of restarting the same provider.
                currentProvider = pendingProvider;
                pendingProvider = LoginProvider.none;
                ResumeSignIn();
                return;
            }
            // No queued provider is left. The animation is hidden before the popup, whose first
            // callback retries through ShowConnectingAndStartSignIn and whose second ends the flow
            // through DispatchSignInSuccess.
            CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
            CommonUserInterface.Instance.ShowOneButtonNegativePopup(LocalizationManager2.CreateLoggedInstance().GetText("Starting non-parallel download:"), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("loungepurchasebody"), LocalizationManager2.GetInstance().GetText("Asset bundle load operation failed during parallel mode."), new UnityEngine.Events.UnityAction(ShowConnectingAndStartSignIn), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), UiScreenId.popupSignInRetry, 264f, 64);
            ApplicationFocusManager.ResolvePendingDisableDeferred();
        } else {
            CommonUserInterface.Instance.ResetConnectingAnimationState();
            // Both conditions must hold: a Game Center provider with GetIntDataC returning 36
            // shows the popup with the OnSignInRetry callback. Game Center with any other value,
            // or any other provider, takes the else branch.
            if (currentProvider == LoginProvider.gameCenter && EventDispatcher.Instance.GetIntDataC() == 36) {
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetPlainFormattedText("Products fetched successfully for {0} products."), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("exctk"), LocalizationManager2.GetInstance().TranslateKey(""), new UnityEngine.Events.UnityAction(OnSignInRetry), UiScreenId.popupSessionExpired, 1101f, -65);
            } else {
                // Default popup for a non-none mode. Its only callback,
                // ContinueSignInAfterConnect, restarts through BeginSignIn with the current
                // fields.
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("ProfileItem2.RevertPreviewedPublicProfileTheme(): back to theme "), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("loop"), LocalizationManager2.CreateLoggedInstance().TranslateKey(""), new UnityEngine.Events.UnityAction(ContinueSignInAfterConnect), UiScreenId.popupConnectionLost, 1495f, 59);
            }
            ApplicationFocusManager.ResolvePendingDisableThree();
        }
    }

    /// <summary>
    /// Returns signInMode; GetSignInFlowKind returns the same field.
    /// </summary>
    public SaveSource GetSignInFlow() {
        return signInMode;
    }

    /// <summary>
    /// Wires popup-related events. RequestSignInForSource, ShowLinkAccountPopup, HandleSourceSignIn
    /// and HandleSignInFallback are each bound under two names here, so either event of a pair
    /// triggers the same handler.
    /// </summary>
    private void RegisterPopupEventHandlers() {
        EventDispatcher.Instance.Subscribe("signature is invalid", new UnityEngine.Events.UnityAction(HandleSignInOutcome));
        EventDispatcher.Instance.Subscribe("no", new UnityEngine.Events.UnityAction(ShowLinkAccountPopup));
        EventDispatcher.Instance.Subscribe("ok", new UnityEngine.Events.UnityAction(RequestSignInForSource));
        EventDispatcher.Instance.Subscribe("congratstitle", new UnityEngine.Events.UnityAction(ShowLinkAccountPopup));
        EventDispatcher.Instance.Subscribe("{time}", new UnityEngine.Events.UnityAction(ShowSignInErrorPopup));
        EventDispatcher.Instance.Subscribe("profilenametitleshort", new UnityEngine.Events.UnityAction(RequestSignInForSource));
        EventDispatcher.Instance.Subscribe("JJJ", new UnityEngine.Events.UnityAction(ContinueLoginFlow));
        EventDispatcher.Instance.Subscribe("OnPopupOfferManagerContinueToPurchasingScreen", new UnityEngine.Events.UnityAction(HandleSourceSignIn));
        EventDispatcher.Instance.Subscribe("\u2002", new UnityEngine.Events.UnityAction(HandleSignInFallback));
        EventDispatcher.Instance.Subscribe(")", new UnityEngine.Events.UnityAction(RequestSignIn));
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(OnSignInRequestFailed));
        EventDispatcher.Instance.Subscribe("stat5long", new UnityEngine.Events.UnityAction(HandleSourceSignIn));
        EventDispatcher.Instance.Subscribe("+", new UnityEngine.Events.UnityAction(ShowSyncFailurePopup));
    }

    /// <summary>
    /// Sends one sign-in request whose credential depends on currentProvider. The first matching
    /// branch returns, so at most one request goes out per call. Cached request data is cleared
    /// before any branch runs, including the branch that only logs.
    /// </summary>
    private void RequestSignInForSource() {
        BackendOperationsManager.Instance2.CleanCachedRequestsData();
        // Facebook sends a request only when IsAccountSignInDataValid accepts the Facebook user
        // name, and the request carries the display name. Otherwise FacebookManager.LogIn is
        // called and no request is made in this call.
        if (currentProvider == LoginProvider.facebook) {
            if (BackendOperationsManager.Instance2.IsAccountSignInDataValid(FacebookManager.GetInstanceForVelocity().GetUserName(), currentProvider)) {
                BackendOperationsManager.Instance2.RequestAccountSignIn(FacebookManager.GetInstanceForVelocity().GetDisplayName(), currentProvider, "mps", "serversync");
                return;
            }
            FacebookManager.Instance.LogIn();
            return;
        }
        if (currentProvider == LoginProvider.googlePlay) {
            // Google Play passes the server auth code from GooglePlayServicesManager directly as
            // the credential.
            BackendOperationsManager.Instance2.RequestAccountSignIn(GooglePlayServicesManager.Instance.GetServerAuthCode(), currentProvider, "SceneLobbyManager2._DownloadLiveProfileThemesBackground(): Start!", "OnBackendInitiateSteamTransactionFailed");
            return;
        }
        if (currentProvider == LoginProvider.steam) {
            BackendOperationsManager.Instance2.RequestAccountSignIn(AppleSignInManager.FindOrLogDeleteProfile().GetStoredUserId(), currentProvider, "assetbundlelobbydata", "importanttitle");
            return;
        }
        if (currentProvider == LoginProvider.googlePlay) {
            BackendOperationsManager.Instance2.RequestAccountSignIn(SteamSignInManager.GetManager().GetUserId(), currentProvider, "e1it", "CLIENT.POSTEFFECTS.NOISEDIGITAL");
            return;
        }
        if (currentProvider == LoginProvider.apple) {
            // Apple shows the connecting animation here first, then sends the Userpass user id and
            // password joined around a fixed separator string as a single credential.
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetPlainFormattedText(" "), connectingHintId);
            BackendOperationsManager.Instance2.RequestAccountSignIn(UserpassSignInManager.GetInstanceCheckSyncStart().GetCurrentUserId() + "b_web" + UserpassSignInManager.GetInstanceCheckEmpty().GetCurrentPassword(), currentProvider, "OnStoryInterfaceHeaderAvatarClick", "[Lounge] $SKINAPPLIED: no mapping row with shop index ");
            return;
        }
        if (currentProvider == LoginProvider.none) {
            // With no provider a random id tail from GameUtils is sent, so every guest request
            // carries a freshly generated id.
            BackendOperationsManager.Instance2.RequestAccountSignIn(GameUtils.GenerateRandomIdTail(), currentProvider, "[Lounge] half-authored shop row (", "A");
            return;
        }
        // Reached for a provider with no branch above; only a debug line is logged and no request
        // is sent.
        GameUtils.LogDebugTextIfEnabled("analogglitch20ovr_1");
    }

    /// <summary>
    /// Failure handler. It hides the animation, stores the provider's integer value in
    /// ShopRefreshCount, shows a popup chosen by mode, pending data and provider, and always ends
    /// with SaveAll, so the stored value is persisted whatever branch ran.
    /// </summary>
    private void HandleSignInRequestFailure() {
        CommonUserInterface.Instance.HideConnectingAnimation();
        Account.Instance2.ShopRefreshCount = (int)currentProvider;
        if (signInMode == SaveSource.user) {
            // Pending cloud data takes priority over the provider checks: both popup callbacks are
            // DispatchSignInSuccess, so either button ends the flow.
            if (!Account.Instance2.IsPendingEmpty()) {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnAvatarScreenAssetsDownloadFailed"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("</b>"), LocalizationManager2.GetInstance().TranslateKey("Open Web"), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), UiScreenId.popupExchangeLocked, 643f, 75);
                ApplicationFocusManager.ResolvePendingDisable();
            } else if (currentProvider == LoginProvider.none) {
                // Each provider-specific popup in this chain takes no callbacks and is followed by
                // its own ApplicationFocusManager resolve call.
                CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.CreateLoggedInstance().TranslateKey("Video: "), LocalizationManager2.Instance.GetText("≡"), LocalizationManager2.CreateLoggedInstance().GetText("Shaders/VideoGlitchNoiseDigital"), UiScreenId.popupSignInFailedGuest, 1993f, 97);
                ApplicationFocusManager.ResolvePendingDisableDeferred();
            } else if (currentProvider == LoginProvider.device) {
                CommonUserInterface.GetOrFindInstance().ShowGenericPopup(LocalizationManager2.GetInstance().GetLocalizedText("OnVideoLayerAutoHide"), LocalizationManager2.GetInstance().GetFormattedText(""), LocalizationManager2.Instance.GetText("socialjoinyes"), UiScreenId.popupSignInFailedDevice, 172f, -120);
                ApplicationFocusManager.ResolvePendingDisableDeferred();
            } else if (currentProvider == LoginProvider.token) {
                CommonUserInterface.Instance.ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetDecoratedText(""), LocalizationManager2.CreateLoggedInstance().GetText("center"), LocalizationManager2.CreateLoggedInstance().GetFormattedText(""), UiScreenId.popupSignInFailedUserpass, 261f, 30);
                ApplicationFocusManager.ResolvePendingDisableDeferred();
            } else if (currentProvider == LoginProvider.token) {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("OnLiveProfileThemesLoaderStart"), LocalizationManager2.GetInstance().GetDecoratedText("PlayerCharacterManager.SetClothesComponent() - input is null."), LocalizationManager2.Instance.TranslateKey("fpsku"), UiScreenId.popupCraftCardOwned, 1287f, -84);
                ApplicationFocusManager.ResolvePendingDisableDeferred();
            } else if (currentProvider == LoginProvider.device) {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetText(""), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("franchisesBalance"), LocalizationManager2.GetInstance().GetPlainFormattedText(", from:"), UiScreenId.popupSignInFailedGeneric, 114f, -41);
                ApplicationFocusManager.ResolvePendingDisableTwo();
            } else {
                // A user-mode failure for a provider without a branch only logs, so no popup
                // appears, but the SaveAll below still runs.
                GameUtils.LogDebugMessageIfEnabled("{skin}");
            }
        } else if (signInMode == SaveSource.auto) {
            // In auto mode, pending data is processed before its popup opens. The popup's first
            // button calls ApplyDefaultFriendLimit and its second calls DispatchSignInSuccess.
            if (!Account.Instance2.IsPendingEmpty()) {
                Account.Instance2.ProcessPendingCloudData();
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("title"), LocalizationManager2.GetInstance().GetLocalizedText("null"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("episode"), new UnityEngine.Events.UnityAction(ApplyDefaultFriendLimit), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), UiScreenId.popupCloudSaveFound, 1176f, -47);
                ApplicationFocusManager.ResolvePendingDisable();
            } else {
                // With no pending data, an analytics scene event is logged and the thanks message
                // is shown. GemCount is then set to 1 and TicketCount to 0; the success path sets
                // TicketCount to 1 instead.
                FirebaseAnalyticsManager.FindInstance().LogSceneEvent(false, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.cdViewCardFull.ToString(), AnalyticsEventId.d1AdSplashEnd.ToString(), false, false);
                ShowThanksMessage();
                Account.Instance2.GemCount = 1;
                Account.Instance2.TicketCount = 0;
            }
        } else {
            // Any mode other than user or auto only logs here, yet the account is still saved
            // below.
            GameUtils.LogDebugTextIfEnabled(")");
        }
        Account.Instance2.SaveAll();
    }

    /// <summary>
    /// Callback of the connection-lost popup. The token provider skips the connecting animation,
    /// and every provider then restarts through BeginSignIn with the four current state fields.
    /// </summary>
    public void ContinueSignInAfterConnect() {
        if (currentProvider != LoginProvider.token) {
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetPlainFormattedText("Anthology not ready to be played:"), connectingHintId);
        }
        BeginSignIn(currentProvider, signInMode, pendingProvider, connectingHintId);
    }

    /// <summary>
    /// Success handler with the same shape as HandleSignInRequestFailure: it hides the animation,
    /// records the provider in ShopRefreshCount, picks a congratulations popup by mode, pending
    /// data and provider, and saves. Every popup branch here calls ApplicationFocusManager.Restore.
    /// </summary>
    private void HandleSignInRequestSuccess() {
        CommonUserInterface.Instance.HideConnectingAnimation();
        Account.Instance2.ShopRefreshCount = (int)currentProvider;
        if (signInMode == SaveSource.user) {
            // When pending data exists in user mode, the provider is not checked: the
            // restart-style popup is shown and both of its buttons dispatch success.
            if (!Account.Instance2.IsPendingEmpty()) {
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("signinsuccessrestart"), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), UiScreenId.popupSignInSuccess, 0f, 28);
                ApplicationFocusManager.Restore();
            } else if (currentProvider == LoginProvider.facebook) {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("signinlinkfb"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInSuccess, 0f, 28);
                ApplicationFocusManager.Restore();
            } else if (currentProvider == LoginProvider.google) {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInSuccess, 0f, 28);
                ApplicationFocusManager.Restore();
            } else if (currentProvider == LoginProvider.apple) {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("signinlinkapl"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInSuccess, 0f, 28);
                ApplicationFocusManager.Restore();
            } else if (currentProvider == LoginProvider.steam) {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("signinlinksteam"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInSuccess, 0f, 28);
                ApplicationFocusManager.Restore();
            } else if (currentProvider == LoginProvider.token) {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("signinlinkuserpass"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInSuccess, 0f, 28);
                ApplicationFocusManager.Restore();
            } else {
                // Unhandled provider in user mode: only a debug message, no popup, though SaveAll
                // still runs.
                GameUtils.LogDebugIfOn("AccountSignInManager.OnAccountSignInRequestSuccess() - sign in source not implemented.");
            }
        } else if (signInMode == SaveSource.auto) {
            if (!Account.Instance2.IsPendingEmpty()) {
                // Pending cloud data is processed before the popup so its data is applied
                // whichever button is pressed; both buttons dispatch success.
                Account.Instance2.ProcessPendingCloudData();
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("signinsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), UiScreenId.popupSignInSuccess, 0f, 28);
                ApplicationFocusManager.Restore();
            } else {
                // With no pending data, a new-user analytics event is logged and success is
                // dispatched immediately without a popup. GemCount and TicketCount are both set to
                // 1 afterwards.
                FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.d1Board.ToString(), AnalyticsEventId.d1NewUsr.ToString(), true, false);
                DispatchSignInSuccess();
                Account.Instance2.GemCount = 1;
                Account.Instance2.TicketCount = 1;
            }
        } else {
            GameUtils.LogDebugIfOn("AccountSignInManager.OnSignInSuccess() - sign in source not implemented.");
        }
        Account.Instance2.SaveAll();
    }

    /// <summary>
    /// Returns signInMode, the same value as GetSignInFlow.
    /// </summary>
    public SaveSource GetSignInFlowKind() {
        return signInMode;
    }

    /// <summary>
    /// Removes handlers through the Unsubscribe, UnsubscribeB and UnsubscribeC variants. It returns
    /// early while AppManager.isQuitting is set, so during shutdown none of these calls reach
    /// EventDispatcher.Instance.
    /// </summary>
    private void UnregisterNetworkEventHandlers() {
        if (AppManager.isQuitting) {
            return;
        }
        EventDispatcher.Instance.UnsubscribeB("SceneStoryAssetPackSharedClient", new UnityEngine.Events.UnityAction(RequestSignInByProvider));
        EventDispatcher.Instance.UnsubscribeB("assetpack", new UnityEngine.Events.UnityAction(ResumeSignIn));
        EventDispatcher.Instance.Unsubscribe("", new UnityEngine.Events.UnityAction(RequestSignInByProvider));
        EventDispatcher.Instance.UnsubscribeB("", new UnityEngine.Events.UnityAction(ContinueLoginFlow));
        EventDispatcher.Instance.UnsubscribeB("spns", new UnityEngine.Events.UnityAction(ShowSignInProgressPopup));
        EventDispatcher.Instance.Unsubscribe("OnBackendGetPublicProfileProfileItemException", new UnityEngine.Events.UnityAction(RequestSignInForSource));
        EventDispatcher.Instance.Unsubscribe("frsmmsg64", new UnityEngine.Events.UnityAction(ResumeSignIn));
        EventDispatcher.Instance.Unsubscribe("continue", new UnityEngine.Events.UnityAction(HandleSignInOutcome));
        EventDispatcher.Instance.UnsubscribeC("?uid=", new UnityEngine.Events.UnityAction(HandleSignInFallback));
        EventDispatcher.Instance.UnsubscribeC("OnPopupUsernameInputEndEdit", new UnityEngine.Events.UnityAction(RequestSignInForSource));
        EventDispatcher.Instance.UnsubscribeC("$e1ru", new UnityEngine.Events.UnityAction(OnSignInRequestFailed));
        EventDispatcher.Instance.UnsubscribeB("ContentProfileThemesPage.AddThemePreviewPart(): preview part ", new UnityEngine.Events.UnityAction(HandleSourceSignIn));
        EventDispatcher.Instance.UnsubscribeC("tm", new UnityEngine.Events.UnityAction(ShowSignInErrorPopup));
    }

    /// <summary>
    /// Wires retry-related events. RequestSignInForSource is bound under four names and
    /// ContinueLoginFlow under three. HandleSignInRequestSuccess is also reached from an event
    /// here, so a success can arrive either through this subscription or through a direct call.
    /// </summary>
    private void RegisterRetryEventHandlers() {
        EventDispatcher.Instance.Subscribe(" (loaded via the ", new UnityEngine.Events.UnityAction(RequestSignInByProvider));
        EventDispatcher.Instance.Subscribe("minDaysFromInstall", new UnityEngine.Events.UnityAction(ContinueLoginFlow));
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(RequestSignInForSource));
        EventDispatcher.Instance.Subscribe(")", new UnityEngine.Events.UnityAction(HandleLoginRetry));
        EventDispatcher.Instance.Subscribe("retry", new UnityEngine.Events.UnityAction(ShowConnectionLostPopup));
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(StartSignInForProvider));
        EventDispatcher.Instance.Subscribe("ok", new UnityEngine.Events.UnityAction(HandleSocialLoginResult));
        EventDispatcher.Instance.Subscribe("p", new UnityEngine.Events.UnityAction(RequestSignInForSource));
        EventDispatcher.Instance.Subscribe(" than for ", new UnityEngine.Events.UnityAction(ContinueLoginFlow));
        EventDispatcher.Instance.Subscribe("KKK", new UnityEngine.Events.UnityAction(RequestSignInForSource));
        EventDispatcher.Instance.Subscribe(" not found.", new UnityEngine.Events.UnityAction(ResumeSignIn));
        EventDispatcher.Instance.Subscribe("sfav", new UnityEngine.Events.UnityAction(HandleSignInRequestSuccess));
        EventDispatcher.Instance.Subscribe("flip_down", new UnityEngine.Events.UnityAction(ShowSignInError2));
    }

    /// <summary>
    /// Cancel handler. It hides the animation and shows a retry popup; only the auto mode adds a
    /// second button that ends the flow through DispatchSignInSuccess. The early return after the
    /// auto branch means exactly one popup and one Restore call per cancel.
    /// </summary>
    private void HandleSignInCancelled() {
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (signInMode == SaveSource.auto) {
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("signincancel"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(OnSignInRetry), new UnityEngine.Events.UnityAction(DispatchSignInSuccess), UiScreenId.popupSignInError, 0f, 28);
            ApplicationFocusManager.Restore();
            return;
        }
        // Mode user, none or any other non-auto value gets the one-button version, whose only
        // action is OnSignInRetry.
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("signincancel"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(OnSignInRetry), UiScreenId.popupSignInError, 0f, 28);
        ApplicationFocusManager.Restore();
    }
}
