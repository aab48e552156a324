/*
 * Sends a sign-in request to the backend using an identifier from whichever provider is current,
 * and shows a retry popup when sign-in fails. StartSignInForProvider clears cached request data
 * and then chooses where the identifier comes from based on currentProvider. It passes
 * AccountSignInSuccessEvent and AccountSignInFailureEvent as the request callbacks.
 * ShowSignInError picks its popup text from the backend's last result code and its layout from
 * signInMode. Every button on that popup calls OnSignInRetry, which restarts sign-in through
 * StartSignInLogic using the stored provider, mode, pending provider and hint id.
 */
#region

using UnityEngine;

#endregion

// Controls the aspects of a player signing into his account. 
public partial class AccountSignInManager : MonoBehaviour
{
    /// <summary>
    /// Because the stored fields are reused, a retry repeats the same provider and mode. For the
    /// token provider the animation is skipped here, since the token branch of
    /// StartSignInForProvider shows the same connecting hint itself.
    /// </summary>
    public void OnSignInRetry()
    {
        if(currentProvider != LoginProvider.token)
        {
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(
                LocalizationManager2.Instance.GetLocalizedText("hintsigning"), connectingHintId);
        }

        StartSignInLogic(currentProvider, signInMode, pendingProvider, connectingHintId);
    }

    private void StartSignInForProvider()
    {
        // This runs before every branch, including the fallback branch that sends no request.
        BackendOperationsManager.Instance2.CleanCachedRequestsData();

        if(currentProvider == LoginProvider.facebook)
        {
            // Facebook is the only provider whose identifier is validated before sending. Invalid
            // data goes straight to the error popup, and no backend request is made.
            if(BackendOperationsManager.Instance2.IsAccountSignInDataValid(FacebookManager.Instance.GetUserId(),
                currentProvider))
            {
                BackendOperationsManager.Instance2.RequestAccountSignIn(FacebookManager.Instance.GetUserId(),
                    currentProvider, AccountSignInSuccessEvent, AccountSignInFailureEvent);
            }
            else
            {
                ShowSignInError();
            }
        }
        else if(currentProvider == LoginProvider.google)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                GooglePlayServicesManager.Instance.GetUserId(), currentProvider, AccountSignInSuccessEvent,
                AccountSignInFailureEvent);
        }
        else if(currentProvider == LoginProvider.apple)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                AppleSignInManager.Instance.GetUserId(), currentProvider, AccountSignInSuccessEvent,
                AccountSignInFailureEvent);
        }
        else if(currentProvider == LoginProvider.steam)
        {
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                SteamSignInManager.Instance.GetUserId(), currentProvider, AccountSignInSuccessEvent,
                AccountSignInFailureEvent);
        }
        else if(currentProvider == LoginProvider.token)
        {
            // This is the only branch that shows the connecting animation itself.
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(
                LocalizationManager2.Instance.GetLocalizedText("hintsigning"), connectingHintId);

            // Token sign-in sends the user id and password as one string joined by "$". For
            // example, user id "abc" and password "xyz" are sent as "abc$xyz".
            BackendOperationsManager.Instance2.RequestAccountSignIn(
                UserpassSignInManager.Instance.GetUserId() + "$" +
                UserpassSignInManager.Instance.GetPassword(), currentProvider, AccountSignInSuccessEvent,
                AccountSignInFailureEvent);
        }
        else if(currentProvider == LoginProvider.device)
        {
            // The identifier is whatever GameUtils.GenerateRandomIdAlt returns on this call; it is
            // not read from any provider manager.
            BackendOperationsManager.Instance2.RequestAccountSignIn(GameUtils.GenerateRandomIdAlt(), currentProvider,
                AccountSignInSuccessEvent, AccountSignInFailureEvent);
        }
        else
        {
            // Any other provider only writes a debug log. No request is sent and no error popup is
            // shown.
            GameUtils.LogDebugIfOn(
                "AccountSignInManager.OnAnyProviderLoginSuccess() - sign in source not implemented.");
        }
    }

    private void ShowSignInError()
    {
        // The animation is hidden first, before the popup opens.
        CommonUserInterface.Instance.HideConnectingAnimation();

        OperationResultCode result = BackendOperationsManager.Instance2.GetLastOperationCode();
        // The three input-related codes share the "app42error" message and the
        // popupBackendErrorSignIn screen id. Every other code falls to the default case, which
        // uses "unknownerror" and popupSignInError.
        switch(result)
        {
            case OperationResultCode.INPUT_NOT_INITIALIZED:
            case OperationResultCode.INPUT_NOT_STRING:
            case OperationResultCode.INPUT_NOT_DOUBLE:
                // In auto mode a two-button popup is shown, with OnSignInRetry wired to both
                // buttons. Other modes get a one-button popup. Either way, the only action offered
                // is a retry, and ApplicationFocusManager.Restore runs right after the popup
                // opens.
                if(signInMode == SaveSource.auto)
                {
                    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
                        LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                        LocalizationManager2.Instance.GetLocalizedText("app42error"),
                        LocalizationManager2.Instance.GetLocalizedText("retry"), OnSignInRetry, OnSignInRetry,
                        UiScreenId.popupBackendErrorSignIn, 0f, 28);
                    ApplicationFocusManager.Restore();
                }
                else
                {
                    CommonUserInterface.Instance.ShowGenericPopupOneOverride(
                        LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                        LocalizationManager2.Instance.GetLocalizedText("app42error"),
                        LocalizationManager2.Instance.GetLocalizedText("retry"), OnSignInRetry,
                        UiScreenId.popupBackendErrorSignIn, 0f, 28);
                    ApplicationFocusManager.Restore();
                }
                break;
            // The default case mirrors the branch above; only the message key and the screen id
            // differ.
            default:
                if(signInMode == SaveSource.auto)
                {
                    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
                        LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                        LocalizationManager2.Instance.GetLocalizedText("unknownerror"),
                        LocalizationManager2.Instance.GetLocalizedText("retry"), OnSignInRetry, OnSignInRetry,
                        UiScreenId.popupSignInError, 0f, 28);
                    ApplicationFocusManager.Restore();
                }
                else
                {
                    CommonUserInterface.Instance.ShowGenericPopupOneOverride(
                        LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                        LocalizationManager2.Instance.GetLocalizedText("unknownerror"),
                        LocalizationManager2.Instance.GetLocalizedText("retry"), OnSignInRetry,
                        UiScreenId.popupSignInError, 0f, 28);
                    ApplicationFocusManager.Restore();
                }
                break;
        }
    }
}
