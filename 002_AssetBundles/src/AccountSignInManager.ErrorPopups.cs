/*
 * Shows the sign-in flow's result and error popups and sends account sign-in requests to the
 * backend for the selected login provider. Most popup methods hide or reset the connecting
 * animation first. They then choose a popup from the signInMode field and sometimes from the
 * backend's last operation code, wire the popup buttons to other sign-in methods as UnityAction
 * callbacks, and finish with an ApplicationFocusManager call. The two request methods clear cached
 * backend request data, then branch on currentProvider, read a credential from that provider's
 * manager and pass it to RequestAccountSignIn. ProcessProviderState records the provider on the
 * Account, picks a popup or dispatches success depending on pending cloud data, and always saves
 * the account.
 */
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using DG.Tweening;

public partial class AccountSignInManager : MonoBehaviour
{
    /// <summary>
    /// Returns the signInMode field as it stands, with no side effects; callers see whichever mode
    /// the sign-in flow last set.
    /// </summary>
    public SaveSource GetSignInMode2()
    {
        return this.signInMode;
    }

    /// <summary>
    /// Uses ResetConnectingAnimationState rather than HideConnectingAnimation, unlike the sibling
    /// popup methods, before choosing one of four popups from the operation code and signInMode.
    /// </summary>
    private void ShowSignInFailurePopup()
    {
        CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
        // The backend's last operation code is cast to int so it can be range-checked, which means
        // this popup depends on that code still holding the sign-in result when it runs.
        int resultCode = (int)BackendOperationsManager.Instance2.GetLastOperationCode();
        // Codes 0 through 5 inclusive take this branch, so a code of 3 lands here, while 6 or -1
        // falls through to the signInMode checks further down.
        if (resultCode >= 0 && resultCode <= 5)
        {
            // With no save source chosen, the popup offers two actions: the first button resumes
            // sign-in and the second retries through RetrySignIn2.
            if (this.signInMode == SaveSource.none)
            {
                CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(LocalizationManager2.Instance.TranslateKey("A"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("itsubv"), LocalizationManager2.GetInstance().GetFormattedText(" waits for the pipeline, left to it"), new UnityAction(this.ResumeSignIn), new UnityAction(this.RetrySignIn2), UiScreenId.popupUserLevelInfo, 1520f, 115);
                ApplicationFocusManager.ResolvePendingDisableThree();
            }
            else
            {
                // Any other mode gets a single positive button that repeats the last sign-in
                // attempt.
                CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.Instance.GetLocalizedText("Asset bundle load operation failed during parallel mode."), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("OnCutsceneViewLeft"), LocalizationManager2.Instance.GetFormattedText(", resetting to zero."), new UnityAction(this.RetryLastSignIn), UiScreenId.popupLoading, 1872f, 121);
                ApplicationFocusManager.ResolvePendingDisable();
            }
        }
        else if (this.signInMode == SaveSource.none)
        {
            // Outside the 0–5 range with mode none, the positive action continues sign-in after
            // connecting and the negative action shows the connecting animation and starts sign-in
            // again.
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("dps"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetFormattedText("anthologiestitle"), new UnityAction(this.ContinueSignInAfterConnect), new UnityAction(this.ShowConnectingAndStartSignIn), UiScreenId.popupSkinShopInfo, 1691f, -102);
            ApplicationFocusManager.ResolvePendingDisableDeferred();
        }
        else
        {
            // Outside the range in any other mode, the only way forward is
            // ContinueSignInAfterConnect.
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetText("anthology"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText(""), LocalizationManager2.Instance.GetText("OnBackendExchangeGemsSuccess"), new UnityAction(this.ContinueSignInAfterConnect), UiScreenId.popupSkinCardUnlocked, 1568f, -80);
            ApplicationFocusManager.ResolvePendingDisableTwo();
        }
    }

    /// <summary>
    /// Hides the connecting animation, then offers either a retry or ApplyDefaultFriendLimit when
    /// mode is none, or a single resume button otherwise.
    /// </summary>
    private void ShowConnectionLostPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (this.signInMode == SaveSource.none)
        {
            CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.CreateLoggedInstance().GetLocalizedText(""), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("mypsuspintrobody"), LocalizationManager2.Instance.TranslateKey("avatarstitle"), new UnityAction(this.RetrySignIn2), new UnityAction(this.ApplyDefaultFriendLimit), UiScreenId.popupPurchasingNotInitialized, 1312f, -17);
            ApplicationFocusManager.ResolvePendingDisableThree();
        }
        else
        {
            CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("avind"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetPlainFormattedText("ok"), new UnityAction(this.ResumeSignIn), UiScreenId.screenLoading, 1491f, 17);
            ApplicationFocusManager.ResolvePendingDisableFinal();
        }
    }

    /// <summary>
    /// Hides the connecting animation and asks how to continue. In mode none the negative button
    /// shows the thanks message instead of continuing; in other modes the only button restarts
    /// through OnSignInRetry.
    /// </summary>
    private void ShowSignInProgressPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (this.signInMode == SaveSource.none)
        {
            CommonUserInterface.Instance.ShowOneButtonNegativePopup(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnSketchViewShowWI"), LocalizationManager2.CreateLoggedInstance().TranslateKey("wind"), LocalizationManager2.Instance.TranslateKey(" lobby's first preview part is not resident, the page stays empty"), new UnityAction(this.ContinueSignInAfterConnect), new UnityAction(this.ShowThanksMessage), UiScreenId.popupSignInQuestion, 1873f, 101);
            ApplicationFocusManager.Restore();
        }
        else
        {
            CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.CreateLoggedInstance().GetFormattedText(", as anthology "), LocalizationManager2.CreateLoggedInstance().GetFormattedText("energyhinttitle"), LocalizationManager2.GetInstance().TranslateKey(" did not arrive with its art (resident: "), new UnityAction(this.OnSignInRetry), UiScreenId.popupSignInRetry, 1731f, -89);
            ApplicationFocusManager.ResolvePendingEnableFinal();
        }
    }

    /// <summary>
    /// Uses a different code window (1 through 7) and branches on mode auto rather than none. A
    /// code of 0, which the failure popup treats as in range, falls outside here and takes the
    /// later branches.
    /// </summary>
    private void HandleSignInErrorCode()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        int resultCode = (int)BackendOperationsManager.Instance2.GetLastOperationCode();
        if (resultCode >= 1 && resultCode <= 7)
        {
            // In auto mode the first button repeats the last sign-in and the second continues
            // after connect.
            if (this.signInMode == SaveSource.auto)
            {
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("SocialStatsUserPublicProfile.modified = false, OnAddFriendByProfileId()"), LocalizationManager2.CreateLoggedInstance().GetText("errortitle"), LocalizationManager2.Instance.GetText("{passrewards}"), new UnityAction(this.RetryLastSignIn), new UnityAction(this.ContinueSignInAfterConnect), UiScreenId.popupReferralComplete, 391f, 20);
                ApplicationFocusManager.Restore();
            }
            else
            {
                // Outside auto mode the single button reconnects and starts sign-in from the
                // beginning.
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.GetInstance().GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetPlainFormattedText("p"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("importanttitle"), new UnityAction(this.ShowConnectingAndStartSignIn), UiScreenId.popupSignInConflict, 1417f, 12);
                ApplicationFocusManager.ResolvePendingEnable();
            }
        }
        else if (this.signInMode == SaveSource.auto)
        {
            // For codes outside 1–7 in auto mode, the user picks between repeating the last
            // attempt and OnSignInRetry.
            CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(LocalizationManager2.Instance.TranslateKey("CLIENT.POSTEFFECTS.ANALOGGLITCH20.OVR"), LocalizationManager2.GetInstance().GetDecoratedText("Anthology not ready to be played:"), LocalizationManager2.Instance.TranslateKey("profilenametitleshort"), new UnityAction(this.RetryLastSignIn), new UnityAction(this.OnSignInRetry), UiScreenId.popupProfilePreview, 1378f, -124);
            ApplicationFocusManager.ResolvePendingEnable();
        }
        else
        {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetText("Video:"), LocalizationManager2.Instance.GetFormattedText("ok"), LocalizationManager2.GetInstance().GetLocalizedText(""), new UnityAction(this.ShowConnectingAndStartSignIn), UiScreenId.popupPassCraftCardError, 1191f, -120);
            ApplicationFocusManager.ResolvePendingDisableThree();
        }
    }

    /// <summary>
    /// Skips unsubscribing while the application is quitting, so the dispatcher is not touched
    /// during shutdown; ClearQuittingFlag re-enables this path.
    /// </summary>
    private void UnregisterHintHandlers()
    {
        if (AppManager.isQuitting)
        {
            return;
        }
        // Each call wraps the handler in a new UnityAction. C# delegates compare equal when they
        // wrap the same method on the same instance, and a matching removal depends on that. The
        // event name and the Unsubscribe, UnsubscribeB or UnsubscribeC variant both need to match
        // the registration.
        EventDispatcher.Instance.Unsubscribe("hint6", new UnityAction(this.StartSignInForProvider));
        EventDispatcher.Instance.Unsubscribe("spns", new UnityAction(this.HandleLoginRetry));
        EventDispatcher.Instance.Unsubscribe("SocialStatsUserPublicProfile.modified = false, OnPopupProfileUIDInputEndEdit()", new UnityAction(this.RequestSignInForSource));
        EventDispatcher.Instance.UnsubscribeC("OnContinueToSendSimpleMessage", new UnityAction(this.ShowLinkAccountPopup));
        EventDispatcher.Instance.UnsubscribeC(" ", new UnityAction(this.ShowSignInErrorPopup));
        // StartSignInForProvider also appears under the plain Unsubscribe above; here it is
        // removed through the B variant under another event name. ShowLinkAccountPopup likewise
        // appears under both C and B.
        EventDispatcher.Instance.UnsubscribeB("%20", new UnityAction(this.StartSignInForProvider));
        EventDispatcher.Instance.UnsubscribeB("sindbns", new UnityAction(this.ShowLinkAccountPopup));
        EventDispatcher.Instance.UnsubscribeC("errortitle", new UnityAction(this.RequestSignIn));
        EventDispatcher.Instance.Unsubscribe(" ", new UnityAction(this.HandleSignInFallback));
        EventDispatcher.Instance.UnsubscribeC("", new UnityAction(this.HandleSignInOutcome));
        EventDispatcher.Instance.UnsubscribeC("pptfcm", new UnityAction(this.SwitchProviderAndRetry));
        EventDispatcher.Instance.UnsubscribeB("XXX", new UnityAction(this.HandleSignInCancelled));
        EventDispatcher.Instance.UnsubscribeC("cleancachebody", new UnityAction(this.HandleSignInRequestFinished));
    }

    /// <summary>
    /// In mode none, a queued pendingProvider takes priority over the error popup; other modes
    /// always end in a popup followed by Restore.
    /// </summary>
    private void RetrySignIn()
    {
        if (this.signInMode == SaveSource.none)
        {
            if (this.pendingProvider != LoginProvider.none)
            {
                // Moving pendingProvider into currentProvider and then clearing it means the
                // queued provider is used for one retry only; a second call finds none and shows
                // the popup.
                this.currentProvider = this.pendingProvider;
                this.pendingProvider = LoginProvider.none;
                this.OnSignInRetry();
            }
            else
            {
                // With nothing queued, the animation state is reset and the user chooses between
                // resuming and dispatching sign-in success.
                CommonUserInterface.Instance.ResetConnectingAnimationState();
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetDecoratedText("_not_found"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("tbits"), LocalizationManager2.Instance.GetFormattedText("string_not_found"), new UnityAction(this.ResumeSignIn), new UnityAction(this.DispatchSignInSuccess), UiScreenId.popupSignInError, 1459f, -34);
                ApplicationFocusManager.ResolvePendingEnable();
            }
        }
        else
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            // A Facebook sign-in whose dispatcher int data equals -17 gets its own popup with a
            // resume button; every other case offers OnSignInRetry.
            if (this.currentProvider == LoginProvider.facebook && EventDispatcher.Instance.GetIntDataB() == -17)
            {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.Instance.GetPlainFormattedText("acomp2"), LocalizationManager2.GetInstance().GetLocalizedText("face"), LocalizationManager2.GetInstance().GetPlainFormattedText(""), new UnityAction(this.ResumeSignIn), UiScreenId.popupPurchasingNotInitialized, 1254f, 87);
            }
            else
            {
                CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("ImageBack"), LocalizationManager2.CreateLoggedInstance().TranslateKey("TopMatchEntriesAvailableForDisplay(): "), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("dialogOffsetYPlayerSideSeparate"), new UnityAction(this.OnSignInRetry), UiScreenId.popupEnergyInfo, 289f, 23);
            }
            // Runs after either popup in this branch, so focus is restored regardless of which one
            // was shown.
            ApplicationFocusManager.Restore();
        }
    }

    /// <summary>
    /// Clears cached backend requests before anything else, so a new sign-in request does not run
    /// with data left over from an earlier attempt.
    /// </summary>
    private void RequestSignIn()
    {
        BackendOperationsManager.Instance2.CleanCachedRequestsData();
        // The none branch is the only one here that validates before sending. If the data check
        // fails, no request goes out and the failure popup is shown directly.
        if (this.currentProvider == LoginProvider.none)
        {
            if (BackendOperationsManager.Instance2.IsAccountSignInDataValid(FacebookManager.GetInstanceForTitle().GetAppId(), this.currentProvider))
            {
                // The profile URL is sent as the credential, with the current provider value
                // passed alongside so the backend knows which kind of sign-in this is.
                BackendOperationsManager.Instance2.RequestAccountSignIn(FacebookManager.Instance.GetProfileUrl(), this.currentProvider, "OnLobbyLoungeOpenRequested", "WWW");
                return;
            }
            this.ShowSignInFailurePopup();
            return;
        }
        else if (this.currentProvider == LoginProvider.facebook)
        {
            // Each provider branch returns right after sending, so at most one request is issued
            // per call.
            BackendOperationsManager.Instance2.RequestAccountSignIn(GooglePlayServicesManager.GetOrFindInstance().GetUserId(), this.currentProvider, "ChoicePremiumManager.Initialize(): original cost:", ". This is not critical.");
            return;
        }
        else if (this.currentProvider == LoginProvider.apple)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(AppleSignInManager.FindOrLogCloudInit().GetAccountId(), this.currentProvider, "Trading/Wished cards userPublicProfile.modified = true hit", "no");
            return;
        }
        else if (this.currentProvider == LoginProvider.steam)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(SteamSignInManager.FindInstance().GetUserId(), this.currentProvider, "OnChapterSnapshotsItemClose", "abpv");
            return;
        }
        else if (this.currentProvider == LoginProvider.device)
        {
            // The device branch shows a connecting animation tied to connectingHintId before
            // sending, which the other branches here do not do.
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.CreateLoggedInstance().TranslateKey("p"), this.connectingHintId);
            // The credential is built by joining the current user id, a fixed separator string and
            // the current password into one string.
            BackendOperationsManager.Instance2.RequestAccountSignIn(UserpassSignInManager.GetInstanceCheckSyncStart().GetCurrentUserId() + "skinshoppreview" + UserpassSignInManager.GetInstanceCheckSyncStart().GetCurrentPassword(), this.currentProvider, "retry", "OnBackendCraftCardSuccess");
            return;
        }
        else if (this.currentProvider == LoginProvider.token)
        {
            // The token branch sends a freshly generated random id, so each call sends a different
            // credential.
            BackendOperationsManager.Instance2.RequestAccountSignIn(GameUtils.GenerateRandomIdRedirect(), this.currentProvider, "cardschar", "");
            return;
        }
        // Providers not matched above, such as google or userpass, send nothing and only write a
        // debug line.
        GameUtils.LogDebugLineIfEnabled("/");
    }

    /// <summary>
    /// Hides the connecting animation and picks a popup from the last operation code and whether
    /// the mode is auto.
    /// </summary>
    private void ShowSyncFailurePopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        int resultCode = (int)BackendOperationsManager.Instance2.GetLastOperationCode();
        // Uses a 0 through 4 window; for example, code 4 stays here while 5 reaches the branches
        // below. The return after this block keeps the later popups from being shown as well.
        if (resultCode >= 0 && resultCode <= 4)
        {
            if (this.signInMode == SaveSource.auto)
            {
                // In auto mode the user chooses between continuing after connect and repeating the
                // last sign-in.
                CommonUserInterface.Instance.ShowOneButtonNegativePopup(LocalizationManager2.GetInstance().GetLocalizedText(""), LocalizationManager2.CreateLoggedInstance().GetText("serversync"), LocalizationManager2.Instance.GetPlainFormattedText("<i>"), new UnityAction(this.ContinueSignInAfterConnect), new UnityAction(this.RetryLastSignIn), UiScreenId.popupSeasonComplete, 1084f, -21);
                ApplicationFocusManager.Restore();
            }
            else
            {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.Instance.GetText("ProfileItem2.OpenProfileThemesPage(): the "), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("NEWSAVE: New anthology with backend index "), LocalizationManager2.GetInstance().GetDecoratedText("file://"), new UnityAction(this.OnSignInRetry), UiScreenId.popupTbitsBuyError, 27f, 87);
                ApplicationFocusManager.ResolvePendingRestore();
            }
            return;
        }
        // For codes outside 0–4, auto mode gets a resume-or-repeat popup and returns. Every other
        // mode falls through to the single RetrySignIn2 button.
        if (this.signInMode == SaveSource.auto)
        {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.CreateLoggedInstance().TranslateKey(""), LocalizationManager2.GetInstance().GetDecoratedText("analogglitch20_2"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText(","), new UnityAction(this.ResumeSignIn), new UnityAction(this.RetryLastSignIn), UiScreenId.popupSyncFailed, 165f, 73);
            ApplicationFocusManager.ResolvePendingEnableDeferred();
            return;
        }
        CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.GetInstance().GetText("sfxtimeoutwarning"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText(" not found."), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("hacomp1"), new UnityAction(this.RetrySignIn2), UiScreenId.popupSyncRetry, 1529f, -11);
        ApplicationFocusManager.Restore();
    }

    /// <summary>
    /// Hands an event with the value 814 to the dispatcher's TriggerOrQueueD. It serves as a popup
    /// button callback in ProcessProviderState.
    /// </summary>
    private void ShowPendingNotice()
    {
        EventDispatcher.Instance.TriggerOrQueueD("", 814f);
    }

    /// <summary>
    /// Records the provider and then, depending on signInMode and whether pending account data
    /// exists, shows a popup or dispatches success. The account is saved in every branch.
    /// </summary>
    private void ProcessProviderState()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The provider's enum value is stored as an int in ShopRefreshCount before any branch
        // runs, so it is persisted even when only a debug line is written.
        Account.Instance2.ShopRefreshCount = (int)this.currentProvider;
        if (this.signInMode == SaveSource.user)
        {
            // In user mode, pending account data takes priority over the provider-specific popups
            // and offers either the pending notice or success dispatch.
            if (!Account.Instance2.IsPendingEmpty())
            {
                CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(LocalizationManager2.GetInstance().TranslateKey("F2"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("lobby"), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(""), new UnityAction(this.ShowPendingNotice), new UnityAction(this.DispatchSignInSuccess), UiScreenId.popupMarketingOfferTimeLimited, 1356f, -7);
                ApplicationFocusManager.ResolvePendingDisableTwo();
            }
            else if (this.currentProvider == LoginProvider.facebook)
            {
                // With no pending data, the popup depends on which provider was used. These popups
                // pass no UnityAction callbacks.
                CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.CreateLoggedInstance().GetFormattedText("ERROR: GetAchievementSprite(), achievement sprite "), LocalizationManager2.Instance.GetFormattedText("errortitle"), LocalizationManager2.CreateLoggedInstance().GetText(" ("), UiScreenId.popupNotEnoughHardCurrency, 177f, -40);
                ApplicationFocusManager.ResolvePendingDisableTwo();
            }
            else if (this.currentProvider == LoginProvider.device)
            {
                CommonUserInterface.Instance.ShowOneButtonPopupPlain(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("p"), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("yes"), LocalizationManager2.Instance.GetPlainFormattedText("seasonshort"), UiScreenId.popupBonusEpisodeWarning, 150f, 17);
                ApplicationFocusManager.ResolvePendingDisableDeferred();
            }
            else if (this.currentProvider == LoginProvider.userpass)
            {
                CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.CreateLoggedInstance().GetFormattedText("OnMissingPreview2CdnFailed"), LocalizationManager2.GetInstance().GetDecoratedText("PurchaseManagerSteam.OnPurchasePendingProcess(): Validation already in progress, will finish processing purchase at a later date. Product - "), LocalizationManager2.Instance.GetText("OnAllCollectableCardsDownloadSuccessLobby"), UiScreenId.popupQuitConfirm, 1544f, -94);
                ApplicationFocusManager.ResolvePendingDisableTwo();
            }
            else if (this.currentProvider == LoginProvider.apple)
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.GetInstance().TranslateKey("ChoiceExtendedOneToManyManager.Initialize() - choice type not supported:"), LocalizationManager2.GetInstance().TranslateKey("unsynced"), LocalizationManager2.Instance.GetLocalizedText("skemptyhint"), UiScreenId.popupAccountLinked, 8f, -60);
                ApplicationFocusManager.ResolvePendingDisableThree();
            }
            else if (this.currentProvider == LoginProvider.none)
            {
                CommonUserInterface.Instance.ShowOneButtonPopupPlain(LocalizationManager2.Instance.GetDecoratedText("Starting non-parallel download:"), LocalizationManager2.CreateLoggedInstance().GetFormattedText("socialtradegiftcardmissingbody"), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("_ZoomA"), UiScreenId.popupWatchAdDoubleReward, 733f, 8);
                ApplicationFocusManager.ResolvePendingEnable();
            }
            else
            {
                // Providers without their own popup in user mode, such as google, steam or token,
                // only produce a debug line.
                GameUtils.LogDebugTextIfEnabled("YYY");
            }
        }
        else if (this.signInMode == SaveSource.none)
        {
            if (!Account.Instance2.IsPendingEmpty())
            {
                // In mode none, pending cloud data is processed before the popup appears, so
                // whichever button the user presses runs against the already processed account.
                Account.Instance2.ProcessPendingCloudData();
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetLocalizedText("SceneLobbyManager2.ComputeStarterTabAvailable() - no starter concept has a name in the text pack explore tab (older text pack bundle?), tab hidden"), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("YYY"), LocalizationManager2.GetInstance().GetFormattedText("favstostr2"), new UnityAction(this.ShowPendingNotice), new UnityAction(this.ShowThanksMessage), UiScreenId.popupChapterSnapshotsPage, 1547f, -86);
                ApplicationFocusManager.ResolvePendingEnableDeferred();
            }
            else
            {
                // With no pending data, an analytics promo event is logged and success is
                // dispatched. After that, GemCount is set to 1 and TicketCount to 0 on the
                // account.
                FirebaseAnalyticsManager.LocateInstance().LogPromoEvent(true, TelemetryEventCode.gnrSelect.ToString(), ClientEventCode.flwrAdBlueBrown.ToString(), AnalyticsEventId.lba.ToString(), true, true);
                this.DispatchSignInSuccess();
                Account.Instance2.GemCount = 1;
                Account.Instance2.TicketCount = 0;
            }
        }
        else
        {
            // Modes other than user and none, auto for example, only write a debug line here, but
            // still reach the save below.
            GameUtils.LogDebugTextIfEnabled("storyloaderr5");
        }
        // Saves the account after every branch, storing ShopRefreshCount and any counts or
        // processed data changed above.
        Account.Instance2.SaveAll();
    }

    /// <summary>
    /// Resets the quitting flag, so UnregisterHintHandlers no longer returns early.
    /// </summary>
    private void ClearQuittingFlag()
    {
        AppManager.isQuitting = false;
    }

    /// <summary>
    /// Works like RequestSignIn but maps providers to different credentials. None and token are not
    /// handled here and only produce a debug line.
    /// </summary>
    private void RequestSignInByProvider()
    {
        BackendOperationsManager.Instance2.CleanCachedRequestsData();
        if (this.currentProvider == LoginProvider.facebook)
        {
            // Facebook is validated against the user id but signs in with the session key, so both
            // values must be available. If validation fails, ShowSignInError runs and nothing is
            // sent.
            if (BackendOperationsManager.Instance2.IsAccountSignInDataValid(FacebookManager.Instance.GetUserId(), this.currentProvider))
            {
                BackendOperationsManager.Instance2.RequestAccountSignIn(FacebookManager.GetInstanceForTitle().GetSessionKey(), this.currentProvider, "[LoadingEnv] ", "");
                return;
            }
            this.ShowSignInError();
            return;
        }
        else if (this.currentProvider == LoginProvider.google)
        {
            // Google sends the server auth code from the Play Services manager without a prior
            // validity check.
            BackendOperationsManager.Instance2.RequestAccountSignIn(GooglePlayServicesManager.GetOrFindInstance().GetServerAuthCode(), this.currentProvider, "ok", "");
            return;
        }
        else if (this.currentProvider == LoginProvider.apple)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(AppleSignInManager.FindOrLogDeleteProfile().GetUserIdentifier(), this.currentProvider, " is already on its way", "sfxchatnotification");
            return;
        }
        else if (this.currentProvider == LoginProvider.steam)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(SteamSignInManager.GetOrFindInstance().GetSessionTicket(), this.currentProvider, "OnPopupProfileNicknameInputEndEdit", "InkUtils.ResolveCustomVariables(), breaking from infinite while loop, input is:");
            return;
        }
        else if (this.currentProvider == LoginProvider.userpass)
        {
            // The userpass branch shows the connecting animation with connectingHintId, then sends
            // user id, separator and password joined into one credential string.
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetText("ZZZ"), this.connectingHintId);
            BackendOperationsManager.Instance2.RequestAccountSignIn(UserpassSignInManager.GetInstanceCheckEmpty().GetUserId() + "skus" + UserpassSignInManager.GetInstanceCheckYes().GetPassword(), this.currentProvider, "SceneLobbyManager2.OpenSketchesCdn(): AssetsManager.Instance.IsBusy()", "{pass}");
            return;
        }
        else if (this.currentProvider == LoginProvider.device)
        {
            // The device branch sends a newly generated random id each time, so repeated calls do
            // not reuse a credential.
            BackendOperationsManager.Instance2.RequestAccountSignIn(GameUtils.GenerateRandomIdRedirect(), this.currentProvider, "OnAvatarScreenAssetsDownloadFailed", "p");
            return;
        }
        GameUtils.LogDebugMessageIfEnabled(" ");
    }
}
