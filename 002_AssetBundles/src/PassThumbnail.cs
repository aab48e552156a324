/*
 * Drives a store thumbnail for the premium and gold game passes, showing an active, paused or
 * expired state and routing taps to purchase flows. Update polls every refreshInterval seconds,
 * looks up this pass and the currently active game pass, and toggles the state objects, action
 * button, timer and footer to match. When an active pass's refill timer runs out, or a pass that
 * was shown as active is found expired, it asks the backend to refresh subscriptions and sync.
 * OnActionClick and the other entry points check for a conflicting active pass, initialize the
 * purchase manager or log analytics before opening the duration, store or web purchase screens.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class PassThumbnail : MonoBehaviour
{
    public const string onGamePassUnlockContinueToPurchasingScreen = "OnGamePassUnlockContinueToPurchasingScreen";
    public PassProductType passType;
    public PassCategory passCategory;
    public TextMeshProUGUI textDescription = null;
    public TextMeshProUGUI textTimer = null;
    public TextMeshProUGUI textFooter = null;
    public Button buttonAction = null;
    public TextMeshProUGUI textButtonAction = null;
    public Button buttonInfo = null;
    public GameObject stateActive = null;
    public GameObject statePaused = null;
    public GameObject stateExpired = null;
    public GameObject imageLogo = null;
    public GameObject imageLogoIcon = null;
    /// <summary>
    /// Lookup of this thumbnail's own pass, refreshed on every poll in Update and on every
    /// OnActionClick.
    /// </summary>
    private PassProductInfo currentPass = null;
    /// <summary>
    /// The game pass reported as active, compared by reference with currentPass to tell the active
    /// state from the paused one.
    /// </summary>
    private PassProductInfo activeGamePass = null;
    /// <summary>
    /// Seconds accumulated since the last poll; Update resets it to zero after each poll, even when
    /// the poll is skipped.
    /// </summary>
    private float refreshTimer = 0f;
    /// <summary>
    /// True only after a poll has shown the active state, so the expired branch can tell a pass
    /// that just ran out from one that was already expired.
    /// </summary>
    private bool hasShownState = false;
    private bool descriptionRaised = false;



    /// <summary>
    /// Fires the continue event before opening the purchasing screen, then buys the SKU formed by
    /// this pass's base SKU plus suffix; other pass types do nothing.
    /// </summary>
    private void PurchaseProductForPass(string suffix)
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            EventDispatcher.Instance.Dispatch(onGamePassUnlockContinueToPurchasingScreen, 0f);
            CommonUserInterface.Instance.GetPurchasingViewManager().ShowAndPurchaseProduct(GameBalance.Instance.GetGpskuWithSuffix((int)passType) +
                suffix, true);
        }
    }
    private void Update()
    {
        // The state is polled on an interval rather than every frame, so a change appears up to
        // refreshInterval seconds late.
        refreshTimer += Time.deltaTime;
        if (refreshTimer > refreshInterval)
        {
            if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
            {
                // While the backend manager is busy the whole poll is skipped, but the timer below
                // is still reset, so the next attempt waits a full interval.
                if (!App42Manager.Instance.IsBusy())
                {
                    currentPass = EntryRegistry.FindEntryByStringKey(GameBalance.Instance.GetGpskuWithSuffix((int)passType));
                    activeGamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
                    if (currentPass != null)
                    {
                        // Three outcomes: time left and this is the active pass shows active, time
                        // left but another pass is active shows paused, no time left shows
                        // expired.
                        if (currentPass.HasAnyTimeLeft())
                        {
                            if (activeGamePass == currentPass)
                            {
                                // Each SetActive is guarded by activeSelf so objects only change
                                // on a real transition, which matters for ToggleDescriptionOffset:
                                // it runs only when the action button actually flips, keeping the
                                // description offset paired with the button's visibility.
                                if (!stateActive.gameObject.activeSelf) { stateActive.gameObject.SetActive(true); }
                                if (stateExpired.gameObject.activeSelf) { stateExpired.gameObject.SetActive(false); }
                                if (statePaused.gameObject.activeSelf) { statePaused.gameObject.SetActive(false); }
                                if (buttonAction.gameObject.activeSelf) { buttonAction.gameObject.SetActive(false); ToggleDescriptionOffset(); }
                                if (!textTimer.gameObject.activeSelf) { textTimer.gameObject.SetActive(true); }
                                if (!textFooter.gameObject.activeSelf) { textFooter.gameObject.SetActive(true); }
                                // The timer shows the refill countdown, not the overall active
                                // time, formatted as hours, minutes and seconds.
                                textTimer.SetText(AppConfig.Asset4EmojiIndex6 + GameUtils.FormatDurationHms(currentPass.GetRefillTimerSeconds()), true);
                                hasShownState = true;
                                // The refill timer reaching about zero while more than one second
                                // of active time remains triggers a forced refresh and sync; this
                                // repeats on each poll for as long as the condition holds and the
                                // backend is not busy.
                                if (!App42Manager.Instance.IsBusy() && currentPass.GetRefillTimerSeconds() <= 0.001f && currentPass.GetActiveTimerSeconds() > 1f)
                                {
                                    BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                    CommonUserInterface.Instance.ShowConnectingAnimationTopWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 128);
                                    BackendOperationsManager.Instance2.RequestBasicSync("OnApplicationFocusBasicSyncSuccess", "OnApplicationFocusBasicSyncEcxeption", false);
                                }
                            }
                            else
                            {
                                if (stateActive.gameObject.activeSelf) { stateActive.gameObject.SetActive(false); }
                                if (stateExpired.gameObject.activeSelf) { stateExpired.gameObject.SetActive(false); }
                                if (!statePaused.gameObject.activeSelf) { statePaused.gameObject.SetActive(true); }
                                if (buttonAction.gameObject.activeSelf) { buttonAction.gameObject.SetActive(false); ToggleDescriptionOffset(); }
                                if (textTimer.gameObject.activeSelf) { textTimer.gameObject.SetActive(false); }
                                if (textFooter.gameObject.activeSelf) { textFooter.gameObject.SetActive(false); }
                                // Clearing the flag here means a pass that goes from paused
                                // straight to expired does not trigger the expiry sync.
                                hasShownState = false;
                            }
                        }
                        else
                        {
                            if (stateActive.gameObject.activeSelf) { stateActive.gameObject.SetActive(false); }
                            if (!stateExpired.gameObject.activeSelf) { stateExpired.gameObject.SetActive(true); }
                            if (statePaused.gameObject.activeSelf) { statePaused.gameObject.SetActive(false); }
                            if (!buttonAction.gameObject.activeSelf) { buttonAction.gameObject.SetActive(true); ToggleDescriptionOffset(); }
                            if (textTimer.gameObject.activeSelf) { textTimer.gameObject.SetActive(false); }
                            if (textFooter.gameObject.activeSelf) { textFooter.gameObject.SetActive(false); }
                            // Syncs once on the transition from active to expired: the flag is
                            // true only if the previous poll showed active, and the line after
                            // this block clears it so later polls stay quiet.
                            if (hasShownState && !App42Manager.Instance.IsBusy())
                            {
                                textFooter.gameObject.SetActive(false);
                                BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                CommonUserInterface.Instance.ShowConnectingAnimationTopWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 128);
                                BackendOperationsManager.Instance2.RequestBasicSync("OnApplicationFocusBasicSyncSuccess", "OnApplicationFocusBasicSyncEcxeption", false);
                            }
                            hasShownState = false;
                        }
                    }
                }
            }
            refreshTimer = 0f;
        }
    }
    /// <summary>
    /// Succeeds only if the base product and its a_web, b_web and c_web variants all exist in the
    /// catalog with non-empty localized text, and each variant's Tickets value is exactly 1; for a
    /// base SKU "X" it checks "X", "Xa_web", "Xb_web" and "Xc_web" and stops at the first failure.
    /// </summary>
    private bool AreWebResourcesReady()
    {
        string productName = GameBalance.Instance.GetGpskuWithSuffix((int)passType);
        string[] suffixes = new string[]
        {
    "",
    "a_web",
    "b_web",
    "c_web"
        };
        for (int index = 0; index < suffixes.Length; index++)
        {
            ProductInfo productInfo = EntryRanking.Instance.FindEntryByNameAlpha(productName + suffixes[index]);
            if (productInfo == null || string.IsNullOrEmpty(productInfo.ChooseLocalizedText01()))
            {
                return false;
            }
            // The Tickets check is skipped for index 0, so the base product may have any Tickets
            // value.
            if (index != 0 && 1 != productInfo.Tickets.Value())
            {
                return false;
            }
        }
        return true;
    }
    private void InitializePremiumPurchase()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            // The purchase manager is initialized before the purchase flow starts, and only for
            // the two game pass types.
            PurchaseManagerBridge.GetInstanceOrFind().GetUnityPurchaseManager().Initialize();
            OnPurchaseButtonClicked();
        }
    }
    private void InitializePremiumPass()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            PurchaseManagerBridge.GetInstanceOrFind().GetUnityPurchaseManager().Initialize();
            OpenPassPurchase();
        }
    }
    public void RefreshPassState()
    {
        UpdateView();
    }
    public void OnActionClick()
    {
        currentPass = EntryRegistry.FindEntryByStringKey(GameBalance.Instance.GetGpskuWithSuffix((int)passType));
        activeGamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        // A warning appears only when another game pass is active with time left; with no active
        // pass, an expired one, or this same pass active, the duration popup opens directly.
        if (activeGamePass != null && activeGamePass.HasAnyTimeLeft() && currentPass != activeGamePass)
        {
            // Compares this pass's numeric type with the active pass's type: if this is 2 and the
            // active one is 1, the user is asked to confirm and "yes" continues to
            // ShowDurationPopup; if this is equal or lower, only an informational popup appears
            // and nothing is bought.
            if ((int)passType > activeGamePass.PassType)
            {
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("passtrytobuyhigherorder"),
                    LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), ShowDurationPopup, OnPopupDismissed, OnPopupDismissed, UiScreenId.popupTools, 0f, 28);
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("passtrytobuyloweroder"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            }
        }
        else
        {
            ShowDurationPopup();
        }
    }
    private void ClearPassSlot()
    {
    }
    private void ResetPassDisplay()
    {
    }
    public void OnPassViewOpened()
    {
    }
    private void OnPopupDismissed()
    {
    }
    private bool CanShowPassAction()
    {
        return false;
    }
    private void OnPassDeactivated()
    {
    }
    private bool IsPassEnabled()
    {
        return true;
    }
    /// <summary>
    /// Combines count with the localized cost data of the SKU formed from this pass's base SKU and
    /// the given suffix, and lets BuildDurationLabel produce the text.
    /// </summary>
    private string GetLocalizedCostText(int count, string suffix)
    {
        return BuildDurationLabel(count, GetLocalizedCostData(GameBalance.Instance.GetGpskuWithSuffix((int)passType) + suffix));
    }
    public string GetProductDescription(string productId)
    {
        // Both the store-side product data and the catalog entry must be found; if either is
        // missing the method logs and returns an empty string.
        LocalizedTextResolver productData2 = PurchaseManagerBridge.GetInstance().GetUnityPurchaseManager().GetProductData(productId);
        ProductInfo productCatalogItem2 = EntryRanking.SharedInstanceNu().FindEntryByNameDelta(productId);
        if (productData2 != null && productCatalogItem2 != null)
        {
            // Entries that allow a cover card return their friend label; all others return their
            // Suffix converted to a string.
            if (productCatalogItem2.CanShowCoverCard())
            {
                return productCatalogItem2.BuildFriendLabel();
            }
            return "" + productCatalogItem2.Suffix;
        }
        GameUtils.LogDebugTextIfEnabled("");
        return "";
    }
    private void ClearPassCallbacks()
    {
    }
    private void HandleGoldPassWebFallback()
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            ProductInfo productData = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetGpskuWithSuffix((int)passType));
            if (productData != null)
            {
                // Stores the product's localized link with the device id appended as a uid query
                // parameter, so it is in place before PurchaseProductWeb runs; if the product is
                // not found the static keeps whatever value it already held.
                ProductThumbnailManager.lastAccessedProductWebLink = productData.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId;
            }
            // The fader is faded out before the web purchase starts.
            CommonUserInterface.Instance.GetFader().FadeOut(null);
            PurchaseProductWeb();
        }
    }
    private void OnPassBackendReady()
    {
    }
    private void TrackWebDurationPick()
    {
        // Logs the web duration pick with the dur3m id followed by this pass's numeric type, then
        // opens the resources popup for the a_web variant.
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickWeb.ToString(), AnalyticsEventId.dur3m.ToString() + ((int)passType).ToString(), false, false);
        OpenProductResourcesPopup("a_web");
    }
    private void TrackStorePassPick()
    {
        // Logs the store pick with the dur1m id plus the numeric pass type, and clears
        // lastActionName before starting the gold purchase.
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickStore.ToString(), AnalyticsEventId.dur1m.ToString() + ((int)passType).ToString(), false, false);
        lastActionName = "";
        InitPurchaseGold();
    }
}
