/*
 * Runs account sign-in for several login providers. SignIn stores the requested provider, fallback
 * provider, save mode and connecting hint in shared fields, shows a connecting animation and
 * either sends a backend request at once or asks that provider's manager to log in first. The
 * request senders read currentProvider to choose the identifier passed to
 * BackendOperationsManager.RequestAccountSignIn. The result handlers mostly hide or reset the
 * connecting animation, pick a popup by signInMode and provider, and then resolve a pending
 * ApplicationFocusManager state. Handlers are attached to EventDispatcher by string event names
 * and detached unless the app is quitting, while several static accessors lazily find and cache
 * the scene instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.EventSystems;

public partial class AccountSignInManager : MonoBehaviour
{
    /// <summary>
    /// Shows the popup for a failed backend operation; the result code selects one of two groups,
    /// and signInMode then selects the popup and the focus-resolve call within that group.
    /// </summary>
    void ShowOperationErrorPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The code is read from BackendOperationsManager as it stands now, so this must run after
        // the backend has recorded the failed operation.
        OperationResultCode operationCode = BackendOperationsManager.Instance2.GetLastOperationCode();
        switch (operationCode)
        {
            // These five API connection and processing codes fall through to one shared branch.
            case OperationResultCode.APIServerConnectionError:
            case OperationResultCode.APIClientConnectionError:
            case OperationResultCode.APIProcessingError:
            case OperationResultCode.APIInternalServerError:
            case OperationResultCode.APIUnknownError:
                // In SaveSource.none mode a two-button popup is used, with RetrySignIn2 on both
                // buttons, so either choice retries.
                if (signInMode == SaveSource.none)
                {
                    CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(
                        LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("gpsasar"),
                        LocalizationManager2.GetInstance().GetLocalizedText("</i>"),
                        LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("s, "),
                        RetrySignIn2,
                        RetrySignIn2,
                        UiScreenId.popupSignInConnectionError,
                        1364f,
                        -96);

                    ApplicationFocusManager.ResolvePendingDisableTwo();
                }
                else
                {
                    // Every other sign-in mode gets a single-button popup that also retries
                    // through RetrySignIn2.
                    CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(
                        LocalizationManager2.Instance.GetLocalizedText("lititle"),
                        LocalizationManager2.CreateLoggedInstance().GetText("g6pw_seemsto"),
                        LocalizationManager2.GetInstance().GetDecoratedText("btnback"),
                        RetrySignIn2,
                        UiScreenId.popupIncentAd1Success,
                        1601f,
                        74);

                    ApplicationFocusManager.ResolvePendingDisableDeferred();
                }
                break;
            // Covers every result code not listed above.
            default:
                if (signInMode == SaveSource.none)
                {
                    // OnSignInRetry and ContinueSignInAfterConnect are the two callbacks, so the
                    // user can retry or carry on without retrying.
                    CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(
                        LocalizationManager2.GetInstance().GetDecoratedText("ant"),
                        LocalizationManager2.CreateLoggedInstance().GetFormattedText("apks2"),
                        LocalizationManager2.Instance.GetPlainFormattedText("+"),
                        OnSignInRetry,
                        ContinueSignInAfterConnect,
                        UiScreenId.popupEnergyHint,
                        1912f,
                        58);

                    ApplicationFocusManager.ResolvePendingDisableDeferred();
                }
                else
                {
                    // This is the only branch that retries through RetryLastSignIn and resolves
                    // focus with ResolvePendingEnableFinal.
                    CommonUserInterface.Instance.ShowGenericPopupOneOverride(
                        LocalizationManager2.CreateLoggedInstance().GetDecoratedText("fruidres"),
                        LocalizationManager2.Instance.GetLocalizedText(""),
                        LocalizationManager2.GetInstance().GetLocalizedText("p"),
                        RetryLastSignIn,
                        UiScreenId.popupStoreUpdateAvailable,
                        1710f,
                        74);

                    ApplicationFocusManager.ResolvePendingEnableFinal();
                }
                break;
        }
    }

    /// <summary>
    /// Entry point for a sign-in attempt; it stores the state first because the request senders and
    /// result handlers read these fields later. For example, SignIn(google, auto, apple) records
    /// google as current and apple as the fallback.
    /// </summary>
    public void SignIn(LoginProvider provider, SaveSource source, LoginProvider fallbackProvider, byte hintId = 0)
    {
        // A focus disable is queued before the attempt starts; each popup branch in the result
        // handlers later calls one of the ApplicationFocusManager Resolve methods.
        ApplicationFocusManager.QueueDisableFromCooldown();

        connectingHintId = hintId;

        // The fallback is used once by HandleSignInConflict in auto mode and then cleared.
        pendingProvider = fallbackProvider;

        currentProvider = provider;
        signInMode = source;

        // Steam skips the connecting animation at this point; every other provider shows it with
        // the stored hint.
        if (currentProvider != LoginProvider.steam)
        {
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("congratstitle"), connectingHintId);
        }

        // For LoginProvider.none, RequestSignIn runs when FacebookManager reports logging enabled;
        // otherwise ShareLink is called on that manager instead.
        if (currentProvider == LoginProvider.none)
        {
            if (FacebookManager.GetInstanceForCdn().IsLoggingEnabled())
            {
                RequestSignIn();
            }
            else
            {
                FacebookManager.GetInstanceForLeaderboard().ShareLink();
            }
        }
        else if (currentProvider == LoginProvider.google)
        {
            // When Google Play Services can show UI, the request is sent right away; otherwise
            // LogIn is called with the save mode so that the login can finish first.
            if (GooglePlayServicesManager.GetOrFindInstance().CanShowUI())
            {
                SendProviderSignInRequest();
            }
            else
            {
                GooglePlayServicesManager.GetOrFindInstance().LogIn(source);
            }
        }
        else if (currentProvider == LoginProvider.apple)
        {
            // An active Apple session leads straight to RequestSignInByProvider; without one, the
            // Apple manager is asked to log in.
            if (AppleSignInManager.FindOrLogCloudInit().HasActiveSession())
            {
                RequestSignInByProvider();
            }
            else
            {
                AppleSignInManager.FindOrLogMissingInstance().LogIn();
            }
        }
        else if (currentProvider == LoginProvider.steam)
        {
            // A signed-in Steam user starts the provider sign-in at once; otherwise a token is
            // requested first.
            if (SteamSignInManager.GetInstance().IsSignedIn())
            {
                StartSignInForProvider();
            }
            else
            {
                SteamSignInManager.GetInstance().RequestToken();
            }
        }
        else if (currentProvider == LoginProvider.facebook)
        {
            // Only the user save mode goes through the userpass manager's session check here.
            if (source == SaveSource.user)
            {
                if (UserpassSignInManager.GetInstanceCheckOk().IsIncompleteSession())
                {
                    SendProviderSignInRequest();
                }
                else
                {
                    UserpassSignInManager.GetInstanceCheckStat().LogIn();
                }
            }
            else
            {
                // In other modes currentProvider is switched to apple before sending, so
                // SendProviderSignInRequest takes its apple branch.
                GameUtils.LogDebugTextIfEnabled("assetbundleprofiledata2");
                currentProvider = LoginProvider.apple;
                SendProviderSignInRequest();

                // The connecting animation is shown a second time, with a different text key,
                // after the request has gone out.
                CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(
                   LocalizationManager2.Instance.GetDecoratedText("pvp_matchfound"),
                   connectingHintId);
            }
        }
        else if (currentProvider == LoginProvider.userpass)
        {
            // Userpass needs no provider login step; SendAccountSignInRequest shows its own
            // connecting animation.
            SendAccountSignInRequest();
        }
        else
        {
            // Any other provider value is only logged, and no request is sent.
            GameUtils.LogDebugMessageIfEnabled("c_web");
        }
    }

    /// <summary>
    /// Handles a sign-in conflict. In auto mode a stored fallback provider gets one retry;
    /// otherwise a popup is shown. With SignIn(google, auto, apple), the first conflict sets
    /// current to apple and pending to none and resumes, and a second conflict reaches the popup.
    /// </summary>
    private void HandleSignInConflict()
    {
        if (signInMode == SaveSource.auto)
        {
            if (pendingProvider != LoginProvider.none)
            {
                currentProvider = pendingProvider;
                // The fallback is cleared before resuming, so a repeated conflict cannot loop back
                // to the same provider.
                pendingProvider = LoginProvider.none;

                ResumeSignIn();
            }
            else
            {
                // The animation state is reset rather than hidden before this popup, which offers
                // ResumeSignIn or ShowThanksMessage.
                CommonUserInterface.Instance.ResetConnectingAnimationState();

                CommonUserInterface.Instance.ShowOneButtonNegativePopup(
                    LocalizationManager2.GetInstance().GetPlainFormattedText("AnalyticsManager.SetOptIn() - fail:"),
                    LocalizationManager2.Instance.TranslateKey("popup2"),
                    LocalizationManager2.GetInstance().GetLocalizedText(" entries from the user hidden list (ongoing) as obsolete."),
                    ResumeSignIn,
                    ShowThanksMessage,
                    UiScreenId.popupAccountLinkConfirm,
                    1533f,
                    95);

                ApplicationFocusManager.ResolvePendingRestore();
            }
        }
        else
        {
            // Any mode other than auto hides the animation and shows a one-button popup.
            CommonUserInterface.Instance.HideConnectingAnimation();

            // A userpass attempt whose dispatcher int data equals -86 gets its own popup, whose
            // button restarts sign-in with the connecting animation.
            if (currentProvider == LoginProvider.userpass && EventDispatcher.Instance.GetIntData() == -86)
            {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(
                    LocalizationManager2.GetInstance().GetDecoratedText("g6pw_23standardjackpot"),
                    LocalizationManager2.Instance.TranslateKey("excvf"),
                    LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnVideoLayerPlaybackEndsSoon"),
                    ShowConnectingAndStartSignIn,
                    UiScreenId.popupUserpassSignIn,
                    1352f,
                    20);
            }
            else
            {
                // In all other cases the button retries through RetryLastSignIn.
                CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(
                    LocalizationManager2.CreateLoggedInstance().GetFormattedText("mail_error"),
                    LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("OnSaveSyncAnyResultDuplicate"),
                    LocalizationManager2.CreateLoggedInstance().TranslateKey("OnLobbyProfileDataCdnFailed"),
                    RetryLastSignIn,
                    UiScreenId.popupGamePassDuration,
                    463f,
                    29);
            }

            // Both non-auto popups finish by resolving focus with ResolvePendingDisableThree.
            ApplicationFocusManager.ResolvePendingDisableThree();
        }
    }

    /// <summary>
    /// Lazily finds the scene's AccountSignInManager and caches it in the shared static instance.
    /// When none is found it logs and returns null, and the next call searches again.
    /// FindInstanceOrReport, Instance and FindInstanceOrWarn follow the same pattern and differ
    /// only in the text they log.
    /// </summary>
    public static AccountSignInManager FindInstanceQuiet()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;
            if (instance == null)
            {
                GameUtils.LogDebugLineIfEnabled("");
            }
        }

        return instance;
    }

    /// <summary>
    /// Raises the event held in onAccountSignInSuccess through EventDispatcher.
    /// </summary>
    private void DispatchSignInSuccess()
    {
        EventDispatcher.Instance.Dispatch(onAccountSignInSuccess, 1f);
    }

    /// <summary>
    /// Keeps this GameObject alive when a new scene loads, so the cached instance and its sign-in
    /// state last between scenes.
    /// </summary>
    private void KeepAcrossScenes()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public static AccountSignInManager FindInstanceOrReport()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;
            if (instance == null)
            {
                GameUtils.LogDebugIfOn("sslind");
            }
        }

        return instance;
    }

    /// <summary>
    /// Attaches handlers to EventDispatcher by string name. StartSignInForProvider is attached
    /// under three different names, so any of those events starts a provider sign-in.
    /// </summary>
    private void SubscribeSignInEvents()
    {
        EventDispatcher.Instance.Subscribe(" not found, replacing with ", StartSignInForProvider);
        EventDispatcher.Instance.Subscribe("p", ResumeSignIn);
        EventDispatcher.Instance.Subscribe("SceneLobbyManager2._DownloadCardsPool(): downloading ", StartSignInForProvider);
        EventDispatcher.Instance.Subscribe("jackpotsJp2", RetrySignIn);
        EventDispatcher.Instance.Subscribe("SceneLobbyManager2.BuildGroupedParent() - Resources prefab missing (GroupedParent / CoverCard), run ROMANCE/Debug/Lobby/Build cover card prefabs", ShowSignInFailure);
        EventDispatcher.Instance.Subscribe("OnLoungePremiumChoicesHistorySuccess", SendProviderSignInRequest);
        EventDispatcher.Instance.Subscribe("ishof", ShowLinkAccountPopup);
        EventDispatcher.Instance.Subscribe("Premium profile theme audio still downloading when user requested to stop it, bundle path:", StartSignInForProvider);
        EventDispatcher.Instance.Subscribe("XXX", HandleLoginRetry);
        EventDispatcher.Instance.Subscribe("flame", SendAccountSignInRequest);
        EventDispatcher.Instance.Subscribe("musreward", ContinueLoginFlow);
        EventDispatcher.Instance.Subscribe(" <i>", ProcessProviderState);
        EventDispatcher.Instance.Subscribe("StorageManager2.LoadAccountSignInResponse()", ShowSignInError);
    }

    /// <summary>
    /// Used as a popup callback in AnalyzeAccountSignInResponse and
    /// OnRequestAccountSignInException.
    /// </summary>
    private void DispatchAvatarClothesEvent()
    {
        EventDispatcher.Instance.Dispatch("CLIENT.AVATAR.CLOTHES", 557f);
    }

    /// <summary>
    /// Processes a sign-in response. It hides the animation, records the provider and branches on
    /// save mode and on whether pending cloud data exists. SaveAll runs at the end on every path,
    /// so all changes made here are persisted.
    /// </summary>
    private void AnalyzeAccountSignInResponse()
    {
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();

        // The enum is cast to int, so the stored number depends on the order of the LoginProvider
        // members.
        Account.Instance2.ShopRefreshCount = (int)currentProvider;

        // In user mode, pending cloud data takes priority over the provider-specific popups.
        if (signInMode == SaveSource.user)
        {
            if (!Account.Instance2.IsPendingEmpty())
            {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(
                    LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("jpfp"),
                    LocalizationManager2.GetInstance().GetText("coddsm"),
                    LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("{n}"),
                    ApplyDefaultFriendLimit,
                    ShowThanksMessage,
                    UiScreenId.popupCloudSaveConflict,
                    270f,
                    29);

                ApplicationFocusManager.ResolvePendingRestore();
            }
            else if (currentProvider == LoginProvider.none)
            {
                // For LoginProvider.none this is a plain one-button popup with no callback,
                // followed by ResolvePendingEnable.
                CommonUserInterface.Instance.ShowOneButtonPopupPlain(
                    LocalizationManager2.CreateLoggedInstance().GetText(""),
                    LocalizationManager2.Instance.GetLocalizedText("LobbyUiManager.OnOpenSite(), showed accountSignIn popup for more than an hour."),
                    LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("offline2"),
                    UiScreenId.popupSettings,
                    1250f,
                    -116);

                ApplicationFocusManager.ResolvePendingEnable();
            }
            else if (currentProvider == LoginProvider.google)
            {
                CommonUserInterface.Instance.ShowOneButtonPopupPlain(
                    LocalizationManager2.GetInstance().GetFormattedText("Optional public profile theme preview bundle failed to load, continuing without it:"),
                    LocalizationManager2.Instance.TranslateKey("hdr"),
                    LocalizationManager2.CreateLoggedInstance().GetFormattedText("uniqueoffer2"),
                    UiScreenId.popupGoogleSignInError,
                    1547f,
                    -11);

                ApplicationFocusManager.ResolvePendingDisableDeferred();
            }
            else if (currentProvider == LoginProvider.google)
            {
                CommonUserInterface.GetOrFindInstance().ShowGenericPopup(
                    LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("var"),
                    LocalizationManager2.GetInstance().GetDecoratedText("x$"),
                    LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("SceneLobbyManager2.LobbyLoungePart2(), no eligible lounge characters"),
                    UiScreenId.popupGoogleAccountInUse,
                    686f,
                    108);

                ApplicationFocusManager.ResolvePendingRestore();
            }
            else if (currentProvider == LoginProvider.token)
            {
                // A token provider gets its own error popup and a deferred focus resolve.
                CommonUserInterface.GetOrFindInstance().ShowGenericPopup(
                    LocalizationManager2.GetInstance().GetText("anthology"),
                    LocalizationManager2.CreateLoggedInstance().GetLocalizedText("OnDailyReturnRewardsPortraitCdnFailed"),
                    LocalizationManager2.GetInstance().GetDecoratedText(", index:"),
                    UiScreenId.popupTokenSignInError,
                    914f,
                    47);

                ApplicationFocusManager.ResolvePendingDisableDeferred();
            }
            else if (currentProvider == LoginProvider.google)
            {
                CommonUserInterface.Instance.ShowOneButtonPopupRecorded(
                    LocalizationManager2.Instance.GetFormattedText("string_not_found"),
                    LocalizationManager2.Instance.GetPlainFormattedText("OnProfileThemePreviewDownloadFailed"),
                    LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("/"),
                    UiScreenId.popupStoreUpdateAvailable,
                    1659f,
                    8);

                ApplicationFocusManager.ResolvePendingRestore();
            }
            else
            {
                // Providers with no branch here only log; no popup is shown and focus is not
                // resolved.
                GameUtils.LogDebugIfOn("ok");
            }
        }
        else if (signInMode == SaveSource.none)
        {
            // In none mode, existing pending cloud data is processed before a two-button popup
            // offers ShowThanksMessage or the avatar clothes event.
            if (!Account.Instance2.IsPendingEmpty())
            {
                Account.Instance2.ProcessPendingCloudData();

                CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(
                    LocalizationManager2.Instance.GetLocalizedText("featurenotavailable"),
                    LocalizationManager2.GetInstance().GetFormattedText("ok"),
                    LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("chsnapguid2"),
                    ShowThanksMessage,
                    DispatchAvatarClothesEvent,
                    UiScreenId.popupRestoreProgress,
                    1068f,
                    97);

                ApplicationFocusManager.ResolvePendingDisableDeferred();
            }
            else
            {
                // With no pending data, an analytics event is logged, the thanks message is shown
                // and the gem and ticket counts are set to zero.
                FirebaseAnalyticsManager.RetrieveInstance().LogPromoEvent(
                    false, TelemetryEventCode.bugRep.ToString(), ClientEventCode.InvalidOfflineModeFlag.ToString(),
                    AnalyticsEventId.AccountSignInStart.ToString(), true, false);

                ShowThanksMessage();

                // These zero values are written out by the SaveAll call below.
                Account.Instance2.GemCount = 0;
                Account.Instance2.TicketCount = 0;
            }
        }
        else
        {
            // Other modes only log, but they still reach SaveAll.
            GameUtils.LogDebugLineIfEnabled("asv");
        }

        Account.Instance2.SaveAll();
    }

    /// <summary>
    /// Sends the backend sign-in request, taking its identifier from the manager that matches
    /// currentProvider. Cached request data is cleared first so that the new request starts clean.
    /// </summary>
    private void SendAccountSignInRequest()
    {
        BackendOperationsManager.Instance2.CleanCachedRequestsData();

        if (currentProvider == LoginProvider.facebook)
        {
            // Facebook data is checked before sending; if the check fails,
            // HandleSignInRequestFinished runs and no request is made.
            if (BackendOperationsManager.Instance2.IsAccountSignInDataValid(FacebookManager.GetInstanceForLog().GetLocale(), currentProvider))
            {
                BackendOperationsManager.Instance2.RequestAccountSignIn(
                    FacebookManager.GetInstanceChecked().GetProfileUrl(),
                    currentProvider,
                    "socialrequestsharegr",
                    "Public profile themes are disabled by the balance (fdppt), bundle skipped:"
                    );
            }
            else
            {
                HandleSignInRequestFinished();
            }
        }
        else if (currentProvider == LoginProvider.guest)
        {
            // The guest branch uses the Google Play player id as its identifier.
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                GooglePlayServicesManager.Instance.GetPlayerId(),
                currentProvider,
                "",
                "ok"
                );
        }
        else if (currentProvider == LoginProvider.apple)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                AppleSignInManager.FindOrLogDraft().GetAccountId(),
                currentProvider,
                "sfxvol",
                "ProfileItem2.CommitPreviewedPublicProfileTheme(): no public profile object, theme "
                );
        }
        else if (currentProvider == LoginProvider.token)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                SteamSignInManager.GetInstance().GetUserId(),
                currentProvider,
                "OnSketchThumbnailEmptyClick",
                "..."
                );
        }
        else if (currentProvider == LoginProvider.userpass)
        {
            // Userpass shows the connecting animation here because SignIn does not show one on
            // this path.
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(
                LocalizationManager2.Instance.GetPlainFormattedText("Asset bundle assets destroyed:"),
                connectingHintId);

            // The identifier is the user id, a fixed separator string and the current password
            // joined into one string.
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                UserpassSignInManager.GetInstanceCheckEmpty().GetUserId() + "OnBackendCollectDailyReturnRewardsSuccess" + UserpassSignInManager.GetInstanceCheckSyncStart().GetCurrentPassword(),
                currentProvider,
                "cdnerror",
                "assetbundlestory"
                );
        }
        else if (currentProvider == LoginProvider.device)
        {
            // The device branch takes its identifier from GameUtils.GenerateRandomIdTail on each
            // call.
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                GameUtils.GenerateRandomIdTail(),
                currentProvider,
                "uid",
                "−"
                );
        }
        else
        {
            // Any other provider only logs, and no request is sent.
            GameUtils.LogDebugIfOn("deleteprofilebody");
        }
    }

    /// <summary>
    /// Unity calls this on shutdown; the flag makes UnsubscribeSignInEvents return early while the
    /// app is quitting.
    /// </summary>
    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    /// <summary>
    /// Handles an exception from the sign-in request. Both branches reset the animation, show a
    /// popup whose button calls RetryLastSignIn and resolve focus with the deferred call.
    /// </summary>
    void OnRequestAccountSignInException()
    {
        CommonUserInterface.Instance.ResetConnectingAnimationState();

        // Auto mode also gives the user a second action that raises the avatar clothes event.
        if (signInMode == SaveSource.auto)
        {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(
                LocalizationManager2.Instance.GetFormattedText("PlayerCharacterManager.UpdateAvatarGraphicsV2() - exception raised:"),
                LocalizationManager2.GetInstance().GetFormattedText("offertitle2"),
                LocalizationManager2.Instance.TranslateKey("hdr"),
                RetryLastSignIn,
                DispatchAvatarClothesEvent,
                UiScreenId.popupAccountSignInRetry,
                944f,
                -45);

            ApplicationFocusManager.ResolvePendingDisableDeferred();
        }
        else
        {
            CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(
            LocalizationManager2.GetInstance().GetDecoratedText(" Руб."),
            LocalizationManager2.Instance.GetText("{spins}"),
            LocalizationManager2.Instance.GetText("t"),
            RetryLastSignIn,
                UiScreenId.popupSignInUnavailable,
                1370f,
                54);

            ApplicationFocusManager.ResolvePendingDisableDeferred();
        }
    }

    /// <summary>
    /// This is the standard accessor; its log text says that exactly one active
    /// AccountSignInManager is expected in the scene.
    /// </summary>
    public static AccountSignInManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;
                if (instance == null)
                {
                    GameUtils.LogDebugIfOn("There needs to be one active AccountSignInManager script on a GameObject in your scene.");
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Sets the same quitting flag as OnApplicationQuit; because this is not a Unity message name,
    /// it runs only when called directly.
    /// </summary>
    void MarkQuitting()
    {
        AppManager.isQuitting = true;
    }

    public static AccountSignInManager FindInstanceOrWarn()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;
            if (instance == null)
            {
                GameUtils.LogDebugLineIfEnabled("-");
            }
        }

        return instance;
    }

    /// <summary>
    /// A second request sender, used after a provider login; it maps currentProvider to identifiers
    /// from different managers than SendAccountSignInRequest does.
    /// </summary>
    void SendProviderSignInRequest()
    {
        BackendOperationsManager.Instance2.CleanCachedRequestsData();

        if (currentProvider == LoginProvider.facebook)
        {
            // If the Facebook avatar URL fails the validity check, HandleSignInErrorCode runs
            // instead of sending a request.
            if (BackendOperationsManager.Instance2.IsAccountSignInDataValid(FacebookManager.GetInstanceForLeaderboard().GetAvatarUrl(), currentProvider))
            {
                BackendOperationsManager.Instance2.RequestAccountSignIn(
                    FacebookManager.GetInstanceForVelocity().GetAvatarUrl(),
                    currentProvider,
                    "OnRewardFreeSpinsClick",
                    "vhspauseovr"
                    );
            }
            else
            {
                HandleSignInErrorCode();
            }
        }
        else if (currentProvider == LoginProvider.apple)
        {
            // The apple branch takes its account id from GooglePlayServicesManager.
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                GooglePlayServicesManager.Instance.GetAccountId(),
                currentProvider,
                "Timer",
                "OnPurchasingViewLeave"
                );
        }
        else if (currentProvider == LoginProvider.device)
        {
            // The first device branch takes the account id from AppleSignInManager.
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                AppleSignInManager.FindOrLogDeleteProfile().GetAccountId(),
                currentProvider,
                "OnSketchThumbnailDuplicatePositive",
                "RequestGetUserPublicProfile(): userPublicProfileRefreshRequired"
                );
        }
        else if (currentProvider == LoginProvider.steam)
        {
            // Steam sends the access token as the identifier.
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                SteamSignInManager.FindInstance().GetAccessToken(),
                currentProvider,
                "</i>",
                "sind"
                );
        }
        else if (currentProvider == LoginProvider.device)
        {
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(
                LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("sutta"),
                connectingHintId);

            BackendOperationsManager.Instance2.RequestAccountSignIn(
                UserpassSignInManager.Instance.GetSessionUserId() + "flip_up" + UserpassSignInManager.GetInstanceCheckEmpty().GetCurrentPassword(),
                currentProvider,
                "' ",
                "{pass}"
                );
        }
        else if (currentProvider == LoginProvider.guest)
        {
            // The guest branch uses GameUtils.GenerateRandomIdTail for its identifier.
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                GameUtils.GenerateRandomIdTail(),
                currentProvider,
                "XXX",
                "OnSaveSlotSelect"
                );
        }
        else
        {
            GameUtils.LogDebugIfOn(")");
        }
    }

    /// <summary>
    /// Detaches handlers from EventDispatcher, using three unsubscribe variants that pair each
    /// string name with a handler.
    /// </summary>
    private void UnsubscribeSignInEvents()
    {
        // During shutdown nothing is detached, so EventDispatcher is never touched once the
        // quitting flag is set.
        if (AppManager.isQuitting)
        {
            return;
        }

        EventDispatcher.Instance.Unsubscribe("UpdateComponentTitleDesc() failed - AssetAvatarComponentType.trinket is null.", RequestSignIn);
        EventDispatcher.Instance.UnsubscribeC("id", ShowLinkAccountPopup);
        EventDispatcher.Instance.UnsubscribeC("socialprivatenorandom", SendProviderSignInRequest);
        EventDispatcher.Instance.UnsubscribeB("ERROR: GetSRABalance(), AssetsManager.Instance.headersPacksAssets is empty.", HandleSignInFallback);
        EventDispatcher.Instance.UnsubscribeC("Error. MoveEnvironment(), environment ", ShowSignInFailure);
        EventDispatcher.Instance.UnsubscribeC("OnStoryScreenChoiceExtendedManagerLayerChangeComplete", RequestSignInForSource);
        EventDispatcher.Instance.UnsubscribeB("$SHOWHINTS", HandleSignInConflict);
        EventDispatcher.Instance.Unsubscribe("max", RequestSignInByProvider);
        EventDispatcher.Instance.Unsubscribe(" ", OnSignInRequestFailed);
        EventDispatcher.Instance.Unsubscribe("OnBackendConvertOfferwallPointsException", RequestSignInForSource);
        EventDispatcher.Instance.UnsubscribeB("stat1long", ResumeSignIn);
        EventDispatcher.Instance.UnsubscribeB("layervideo", HandleSignInRequestFailure);
        EventDispatcher.Instance.UnsubscribeB("holdontitle", ShowOperationErrorPopup);
    }
}
