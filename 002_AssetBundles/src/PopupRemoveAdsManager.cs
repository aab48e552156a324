/*
 * Shows a remove-ads offer and routes the player's answer. Show logs an analytics event, writes
 * the title with the price when both product lookups succeed, then activates the popup. Closing
 * logs, dispatches the dismissed event and hides the popup. Accepting initializes purchasing,
 * logs, hides and starts a fade, and OpenPurchasingScreen then dispatches the continue event and
 * opens the store for removeAdsProductId.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PopupRemoveAdsManager : MonoBehaviour
{
    public const string onPopupRemoveAdsManagerDismissed = "OnPopupRemoveAdsManagerDismissed";
    public const string onPopupRemoveAdsManagerContinueToPurchasingScreen = "OnPopupRemoveAdsManagerContinueToPurchasingScreen";

    /// <summary>
    /// Static rather than const, so this id can be reassigned at runtime, and every lookup and
    /// purchase here reads it.
    /// </summary>
    public static string removeAdsProductId = "sails_remove_ads";

    public TextMeshProUGUI titleText;
    public AnimatedPopupManager animatedPopupManager;

    private void OpenPurchasingScreen()
    {
        EventDispatcher.Instance.Dispatch(onPopupRemoveAdsManagerContinueToPurchasingScreen, 0f);
        CommonUserInterface.Instance.GetPurchasingViewManager().ShowAndPurchaseProduct(removeAdsProductId, true);
    }

    private void Start()
    {
    }

    public void OnRemoveAdsClick()
    {
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        FirebaseAnalyticsManager.Instance.LogEvent(     false, TelemetryEventCode.mntActiv.ToString(), ClientEventCode.mntRemAds.ToString(), AnalyticsEventId.mntRemAdsCont.ToString(),     false, false);
        animatedPopupManager.Hide();
        // OpenPurchasingScreen is handed to the fader as a callback rather than called here, so
        // the continue event and store screen come from the fader.
        CommonUserInterface.Instance.GetFader().FadeIn(OpenPurchasingScreen);
    }

    public void Show()
    {
        FirebaseAnalyticsManager.Instance.LogEvent(     false, TelemetryEventCode.mntActiv.ToString(), ClientEventCode.mntRemAds.ToString(), AnalyticsEventId.mntRemAdsShow.ToString(),     false, false);
        var productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(removeAdsProductId);
        var subscriptionInfo = EntryRanking.Instance.FindEntryByNameAlpha(removeAdsProductId);
        // Both lookups must return non-null for the title to change; otherwise the title keeps its
        // previous text, and the popup still opens.
        if (productData != null && subscriptionInfo != null)
        {

            titleText.SetText(LocalizationManager2.Instance.GetLocalizedText("paytitle") + " USD " + subscriptionInfo.Suffix);
        }
        else
        {
            GameUtils.LogDebugIfOn("PopupRemoveAdsManager.Show() - productData is null.");
        }

        gameObject.SetActive(true);
    }

    public void OnCloseClick()
    {
        FirebaseAnalyticsManager.Instance.LogEvent(     false, TelemetryEventCode.mntActiv.ToString(), ClientEventCode.mntRemAds.ToString(), AnalyticsEventId.mntRemAdsClose.ToString(),     false, false);
        EventDispatcher.Instance.Dispatch(onPopupRemoveAdsManagerDismissed, 0f);
        animatedPopupManager.Hide();
    }
}
