/*
 * Listens on the shared EventDispatcher for the outcome of an account-forget request and answers
 * in the UI. On success with Account.Instance2.IsSketchEnabled set, it logs out of Apple,
 * Facebook, Google Play Services and Steam, then shows a popup whose dismissal runs
 * RestartAfterForget; every other outcome shows the same error popup.
 */
using UnityEngine;
using UnityEngine.Events;

public class AccountForgetManager : MonoBehaviour
{
    /// <summary>
    /// Event names: publishers must raise exactly these strings for the handlers below to run.
    /// </summary>
    public const string onAccountForgetSuccess = "OnAccountForgetSuccess";

    public const string onAccountForgetException = "OnAccountForgetException";
    
    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handlers registered only while
        // this component is enabled.
        EventDispatcher.Instance.Subscribe(onAccountForgetSuccess, OnAccountForgetSuccess);

        EventDispatcher.Instance.Subscribe(onAccountForgetException, OnAccountForgetException);
    }

    void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC(onAccountForgetSuccess, OnAccountForgetSuccess);

        EventDispatcher.Instance.UnsubscribeC(onAccountForgetException, OnAccountForgetException);
    }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        
    }

    private void OnAccountForgetException()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();

        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("unknownerror"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
    }

    private void OnAccountForgetSuccess()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();

        // When IsSketchEnabled is false, a success is treated as a failure by calling
        // OnAccountForgetException.
        if(Account.Instance2.IsSketchEnabled)
        {
            AppleSignInManager.Instance.LogOut();

            FacebookManager.Instance.LogOut();
                
            GooglePlayServicesManager.Instance.LogOut();

            SteamSignInManager.Instance.LogOut();

            // RestartAfterForget is both the OK action and the close-button listener, so either
            // way of dismissing the popup leads to the reset and restart.
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("deleteprofilesuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartAfterForget, UiScreenId.popupBackendError, 0f, 28)
            .SetOnClickListenerButtonClose(RestartAfterForget);
        }
        else
        {   
            OnAccountForgetException();
        }
    }

    private void RestartAfterForget()
    {
        // All local state is reset before RestartApp is called, so each value is already set when
        // the restart runs.
        Account.Instance2.ResetAll();

        SceneRestartManager.clearProfile = true;

        PlatformChecks.CurrentServiceLevel = BuildVariant.full;

        LoadingEnvironmentCache.SetLiteModeFlag(false);

        LoadingEnvironmentCache.ResetRegistry();

        AppManager.Instance.RestartApp(true, false);
    }
}
