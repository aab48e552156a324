/*
 * Reacts to the outcome of account sign-in attempts. After a backend reply or a provider switch,
 * it reads the last operation code from BackendOperationsManager and the current signInMode, then
 * shows one popup whose buttons lead back into the retry or continue methods of this partial
 * class. Each popup is followed at once by one ApplicationFocusManager call. OnEnable wires the
 * provider login events and the account sign-in success and failure events to their handlers. The
 * instance-clearing methods release the shared static instance only while it still points to this
 * object.
 */
using UnityEngine;
using UnityEngine.Events;

public partial class AccountSignInManager : MonoBehaviour
{
    /// <summary>
    /// Handles the reply to a sign-in request. The connecting animation is reset first so it does
    /// not stay on screen behind the popup that follows. The branch is chosen by the last operation
    /// code first, then by signInMode.
    /// </summary>
    private void HandleSignInResult2()
    {
        CommonUserInterface.Instance.ResetConnectingAnimationState();

        OperationResultCode lastOperationCode = BackendOperationsManager.Instance2.GetLastOperationCode();
        // Authorization and client-request failures get their own popups. In auto mode the popup
        // offers RetrySignIn2 and RetryLastSignIn, while any other mode offers a single
        // ContinueSignInAfterConnect action.
        if (lastOperationCode == OperationResultCode.AuthorizationFailed || lastOperationCode == OperationResultCode.ClientRequestFailed)
        {
            if (signInMode == SaveSource.auto)
            {
                CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("loungelockedinfo"), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("p"),
                    LocalizationManager2.Instance.GetPlainFormattedText("compr"), new UnityAction(RetrySignIn2), new UnityAction(RetryLastSignIn), UiScreenId.popupBackendErrorAutoSignIn, 1574f, 77);

                ApplicationFocusManager.ResolvePendingDisableTwo();
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("per"), LocalizationManager2.CreateLoggedInstance().GetFormattedText("{token}"),
                   LocalizationManager2.Instance.GetFormattedText("OnStorySplashManagerAssetsDownloadSuccess"), new UnityAction(ContinueSignInAfterConnect), UiScreenId.popupTools, 1701f, 20);

                ApplicationFocusManager.Restore();
            }
        }
        else if (signInMode == SaveSource.none)
        {
            CommonUserInterface.Instance.ShowOneButtonNegativePopup(LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText(" did not arrive with its art (resident: "), LocalizationManager2.CreateLoggedInstance().GetFormattedText(""),
                LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("pid"), new UnityAction(OnSignInRetry), new UnityAction(ContinueSignInAfterConnect), UiScreenId.screenOnboarding, 1671f, -120);

            ApplicationFocusManager.ResolvePendingDisable();
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetPlainFormattedText("<align=\"center\"><alpha=#88>"), LocalizationManager2.GetInstance().GetDecoratedText("sp2"),
                LocalizationManager2.GetInstance().TranslateKey("OnBackendValidateTransactionException"), new UnityAction(OnSignInRetry), UiScreenId.popupOfferwallPointsShort, 964f, 46);

            ApplicationFocusManager.ResolvePendingEnable();
        }
    }

    /// <summary>
    /// Clears the static instance only when it refers to this object, so destroying a stale
    /// duplicate leaves a newer live instance in place.
    /// </summary>
    private void ClearInstanceOnDestroy2()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// With no save source chosen, a provider queued in pendingProvider becomes the current one and
    /// the sign-in is retried at once. The queue is cleared before retrying so the same switch is
    /// not applied again on a later call. Without a queued provider, a popup offers RetryLastSignIn
    /// or DispatchSignInSuccess instead.
    /// </summary>
    private void SwitchProviderAndRetry()
    {
        if (signInMode == SaveSource.none)
        {
            if (pendingProvider != LoginProvider.none)
            {
                currentProvider = pendingProvider;
                pendingProvider = LoginProvider.none;

                OnSignInRetry();
            }
            else
            {
                // Only the popup path resets the connecting animation; the immediate-retry path
                // above leaves it as it is.
                CommonUserInterface.Instance.ResetConnectingAnimationState();

                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.CreateLoggedInstance().TranslateKey(""), LocalizationManager2.GetInstance().TranslateKey("CLIENT.SCREEN.AVATAR."),
                    LocalizationManager2.GetInstance().TranslateKey("PurchasingViewManager.OnValidatePendingProcessed(): no balance row for validated product "), new UnityAction(RetryLastSignIn), new UnityAction(DispatchSignInSuccess), UiScreenId.screenSketch, 356f, 39);

                ApplicationFocusManager.ResolvePendingDisable();
            }
        }
        else
        {
            // In any other sign-in mode nothing is retried automatically, and the user gets a
            // one-button popup instead.
            CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();

            // Apple sign-in gets a separate message when the dispatcher's integer data equals 104,
            // and its button calls RetryLastSignIn. The general case restarts through
            // ShowConnectingAndStartSignIn.
            if (currentProvider == LoginProvider.apple && EventDispatcher.Instance.GetIntData() == 104)
            {
                CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetFormattedText("uid"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("OnBackendGetPublicProfileSuccess"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("p"), new UnityAction(RetryLastSignIn), UiScreenId.popupBackendErrorSignIn, 1882f, 50);
            }
            else
            {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.Instance.GetLocalizedText("noiseanalog_1"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("Asset bundle load operation failed during parallel mode."), LocalizationManager2.GetInstance().GetLocalizedText("TV dots"), new UnityAction(ShowConnectingAndStartSignIn), UiScreenId.popupCraftCardOwned, 1470f, 123);
            }

            ApplicationFocusManager.ResolvePendingEnableDeferred();
        }
    }

    /// <summary>
    /// Hides the connecting animation rather than resetting it, then picks a popup the same way as
    /// HandleSignInResult2 but keyed on a different group of codes.
    /// </summary>
    private void HandleSignInRequestFinished()
    {
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();

        OperationResultCode lastOperationCode = BackendOperationsManager.Instance2.GetLastOperationCode();
        // Six codes for missing, invalid or undecipherable request data and for server or
        // client-settings errors share one branch. For example, CouldNotDecipherToken in auto mode
        // shows the two-button popup (RetrySignIn2, RetryLastSignIn), while in any other mode it
        // shows one button that calls ShowConnectingAndStartSignIn.
        if (lastOperationCode == OperationResultCode.RequiredParameterWasMissing || lastOperationCode == OperationResultCode.InvalidParameter || lastOperationCode == OperationResultCode.RequestWasInvalid || lastOperationCode == OperationResultCode.CouldNotDecipherToken || lastOperationCode == OperationResultCode.UnexpectedServerError || lastOperationCode == OperationResultCode.ClientSettingsWereNotDefined)
        {
            if (signInMode == SaveSource.auto)
            {
                CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(LocalizationManager2.CreateLoggedInstance().TranslateKey("comp"), LocalizationManager2.Instance.TranslateKey(""),
                    LocalizationManager2.CreateLoggedInstance().GetText("importanttitle"), new UnityAction(RetrySignIn2), new UnityAction(RetryLastSignIn), UiScreenId.popupBackendErrorSignOut, 1309f, -22);

                ApplicationFocusManager.ResolvePendingDisable();
            }
            else
            {
                CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("srt"), LocalizationManager2.Instance.GetFormattedText("p"),
                    LocalizationManager2.GetInstance().TranslateKey("ProfileItem2.CanShowOtherPlayersPublicProfileTheme(): theme "), new UnityAction(ShowConnectingAndStartSignIn), UiScreenId.none, 562f, -19);

                ApplicationFocusManager.ResolvePendingEnableDeferred();
            }
        }
        else if (signInMode == SaveSource.none)
        {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetPlainFormattedText("p"), LocalizationManager2.GetInstance().GetText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("bver"), new UnityAction(ContinueSignInAfterConnect), new UnityAction(ContinueSignInAfterConnect), UiScreenId.popupBackendErrorRetry, 147f, -10);

            ApplicationFocusManager.ResolvePendingDisableDeferred();
        }
        else
        {
            CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.Instance.GetPlainFormattedText("blur"), LocalizationManager2.CreateLoggedInstance().TranslateKey(" cached requests."), LocalizationManager2.CreateLoggedInstance().GetText("p"), new UnityAction(ResumeSignIn), UiScreenId.popupBackendErrorStartPlayChapter, 155f, -93);

            ApplicationFocusManager.ResolvePendingDisable();
        }
    }

    /// <summary>
    /// Uses the same guard as ClearInstanceOnDestroy2, applied when the component is disabled.
    /// </summary>
    private void ClearInstanceOnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Google Play Services, Facebook, Apple, Steam and user/password each send success to
    /// StartSignInForProvider and failure to OnSignInRequestFailed. Only Facebook also has a cancel
    /// event.
    /// </summary>
    private void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("OnGooglePlayServicesLoginSuccess", new UnityAction(StartSignInForProvider));
        EventDispatcher.Instance.Subscribe("OnGooglePlayServicesLoginFailed", new UnityAction(OnSignInRequestFailed));
        EventDispatcher.Instance.Subscribe("OnFacebookLoginSuccess", new UnityAction(StartSignInForProvider));
        EventDispatcher.Instance.Subscribe("OnFacebookLoginFailed", new UnityAction(OnSignInRequestFailed));
        EventDispatcher.Instance.Subscribe("OnFacebookLoginCanceled", new UnityAction(HandleSignInCancelled));
        EventDispatcher.Instance.Subscribe("OnAppleLoginSuccess", new UnityAction(StartSignInForProvider));
        EventDispatcher.Instance.Subscribe("OnAppleLoginFailed", new UnityAction(OnSignInRequestFailed));
        EventDispatcher.Instance.Subscribe("OnSteamLoginSuccess", new UnityAction(StartSignInForProvider));
        EventDispatcher.Instance.Subscribe("OnSteamLoginFailed", new UnityAction(OnSignInRequestFailed));
        EventDispatcher.Instance.Subscribe("OnUserpassLoginSuccess", new UnityAction(StartSignInForProvider));
        EventDispatcher.Instance.Subscribe("OnUserpassLoginFailed", new UnityAction(OnSignInRequestFailed));
        // The account-level events use the shared name fields, so publishers must raise those same
        // strings for these handlers to run.
        EventDispatcher.Instance.Subscribe(AccountSignInSuccessEvent, new UnityAction(HandleSignInRequestSuccess));
        EventDispatcher.Instance.Subscribe(AccountSignInFailureEvent, new UnityAction(ShowSignInError));
    }
}
