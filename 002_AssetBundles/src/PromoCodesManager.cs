/*
 * Takes a promo code typed into a popup, keeps only its letters and digits, and asks the backend
 * to consume it while a connecting animation is shown. The two event names passed with the request
 * are the same ones this component subscribes to, so the outcome comes back through those
 * handlers. Subscriptions exist only while the component is enabled. On success, the public static
 * backendOperationResult (never assigned in this class) picks between a reward popup, built from
 * the account's score differences, and an invalid-code popup. On exception, an error popup offers
 * a retry that resends the last stored code.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Manages validating and Read Promo Codes.
/// </summary>
public class PromoCodesManager : MonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Kept in a field rather than passed along, so the retry button can resend the same code
    /// without the input being read again.
    /// </summary>
    string secretTokenIdf = "";

    public const string onPromoCodeConsumeSuccess = "OnPromoCodeConsumeSuccess";
    public const string onPromoCodeConsumeException = "OnPromoCodeConsumeException";

    public static int backendOperationResult;

    #endregion

    #region METHODS

    void Awake()
    {
        // Keeps the manager and its event subscriptions alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("OnPopupPromoCodesReadInputEndEdit", OnPopupPromoCodesReadInputEndEdit);
        EventDispatcher.Instance.Subscribe(onPromoCodeConsumeSuccess, OnPromoCodeConsumeSuccess);
        EventDispatcher.Instance.Subscribe(onPromoCodeConsumeException, OnPromoCodeConsumeException);
    }

    void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnPopupPromoCodesReadInputEndEdit", OnPopupPromoCodesReadInputEndEdit);
        EventDispatcher.Instance.UnsubscribeC(onPromoCodeConsumeSuccess, OnPromoCodeConsumeSuccess);
        EventDispatcher.Instance.UnsubscribeC(onPromoCodeConsumeException, OnPromoCodeConsumeException);
    }

    void OnPopupPromoCodesReadInputEndEdit()
    {
        // If filtering leaves nothing, no request is sent and no feedback is shown.
        secretTokenIdf = GameUtils.FilterAlphanumeric(EventDispatcher.Instance.GetStringData());

        if (secretTokenIdf.Length > 0)
        {
            RequestReceived();
        }
    }

    void RequestReceived()
    {
        CommonUserInterface.Instance.ShowConnectingAnimation(128);
        // Success and failure come back as dispatches of these two event names, which OnEnable
        // subscribed to.
        BackendOperationsManager.Instance2.RequestConsumePromoCode(secretTokenIdf, onPromoCodeConsumeSuccess, onPromoCodeConsumeException);
    }

    void OnPromoCodeConsumeSuccess()
    {
        // The animation is hidden before any branch, so it also goes away when no popup follows.
        CommonUserInterface.Instance.HideConnectingAnimation();

        // Only a result of 1 counts as a consumed code; any other value shows the invalid-code
        // popup.
        if (backendOperationResult == 1)
        {
            int diamondsToLoad = Account.Instance2.GetScoreDifference(CurrencyType2.hardCurrency);
            int energyToLoad = Account.Instance2.GetScoreDifference(CurrencyType2.energy);

            //Show popup.
            if(!CommonUserInterface.Instance.AnyGenericPopupIsActive())
            {
                if (diamondsToLoad > 0 || energyToLoad > 0)
                {
                    // Picks one popup variant. For example, diamonds 50 and energy 0 calls
                    // ShowDiamonds(50). If both are zero, no popup is shown and no currency
                    // refresh is dispatched.
                    if (diamondsToLoad > 0 && energyToLoad > 0)
                    {
                        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("youreceived"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPopupRewardClose, OnPopupRewardClose, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowDiamondsAndEnergy(diamondsToLoad, energyToLoad);
                    }
                    else
                    {
                        if (diamondsToLoad > 0)
                        {
                            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("youreceived"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPopupRewardClose, OnPopupRewardClose, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowDiamonds(diamondsToLoad);
                        }
                        else
                        {
                            if (energyToLoad > 0)
                            {
                                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("youreceived"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPopupRewardClose, OnPopupRewardClose, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowEnergy(energyToLoad);
                            }
                        }
                    }
                }
            }
            else
            {
                // When another popup is already open, the reward popup is skipped, but the
                // currency refresh that closing it would have triggered is still dispatched.
                if (diamondsToLoad > 0 || energyToLoad > 0)
                {
                    EventDispatcher.Instance.Dispatch("OnApplicationFocusNeedToUpdateCurrency", 0f);
                }
            }
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("promocodeinvalid2"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
        }
    }

    void OnPopupRewardClose()
    {
        // Used for both the confirm and the close callbacks, so the currency refresh runs however
        // the reward popup is dismissed.
        EventDispatcher.Instance.Dispatch("OnApplicationFocusNeedToUpdateCurrency", 0f);
    }

    void OnPromoCodeConsumeException()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // Retry calls RequestReceived directly, reusing the stored secretTokenIdf.
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("retry"), RequestReceived, UiScreenId.popupBackendError, 0f, 28);
    }

    #endregion
}
