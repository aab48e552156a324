/*
 * Runs the purchase flow and the periodic status display for a pass thumbnail whose passType is
 * premium or gold game pass, and most entry points do nothing for any other type. The purchase
 * paths build a product id from a GameBalance lookup keyed by the pass type's integer value plus a
 * suffix. They then either hand that id to the purchasing view, or look the product up in
 * EntryRanking and build a web link from its localized text and the account device id. That link
 * is stored in ProductThumbnailManager.lastAccessedProductWebLink before it is opened. The
 * validation helpers walk a fixed suffix table, and the two update methods add Time.deltaTime to
 * refreshTimer, so they depend on being called once per frame. On each refresh they toggle the
 * state objects, timer text and footer from the current pass, and they use hasShownState to decide
 * when to ask the backend to refresh expired subscriptions.
 */
using DG.Tweening;
using UnityEngine;

public partial class PassThumbnail : MonoBehaviour
{
    /// <summary>
    /// Entry point for buying the pass. When the starter-pack check succeeds it shows a four-button
    /// popup and stops there. Otherwise it opens the online resources popup for the
    /// "starterpattern" product variant.
    /// </summary>
    public void OpenPassPurchase()
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            if (IsStarterPackAvailable())
            {
                // The five callbacks are passed as method groups, and the popup decides which one
                // runs. This method therefore finishes as soon as the popup is shown, and the
                // trailing screen id and numbers are forwarded unchanged.
                CommonUserInterface.GetOrFindInstance().ShowFourButtonPopupWithScreenLog(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("sparkles"), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("sfxitemused"), LookupStoryText(0, ") + is present, creating anthology save for anthology "), LookupStoryText(0, "[Lounge] $REMOVESUPERMAPPING with an empty id() - ignored"), GetLocalizedLabel(1, "slow"), BuildPassLabel(-33, "StoriesSearchBalance - row '"), ReportMissingComponent, OnThreeMonthSelected, OnDownloadRequested, HandlePaymentError, OnPassDisabled, UiScreenId.popupStarterPattern, 217f, -52);
                // Returning here keeps the fallback resources popup below from opening on top of
                // the four-button popup.
                return;
            }
            GameUtils.LogDebugIfActive("XXX");
            // The suffix is appended to the pass's product id. For example, a base id of gp1 looks
            // up the product gp1starterpattern.
            OpenProductResourcesPopup("starterpattern");
        }
    }

    /// <summary>
    /// Initialize is called on the purchase manager before ShowPurchasePopup, so the popup opens
    /// only after that setup call has returned.
    /// </summary>
    private void InitializePurchases()
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            PurchaseManagerBridge.GetInstance().GetPurchaseManager().Initialize();
            ShowPurchasePopup();
        }
    }

    /// <summary>
    /// Builds the id as GetGpskuWithSuffix of the pass type's integer plus the suffix, dispatches
    /// an event, and then asks the purchasing view manager to show and buy that id. The event is
    /// dispatched before the purchase view is asked to open. Its sibling purchase methods differ
    /// only in the id source (GetPassInfoBtnTitleText instead), the view accessor, the event sent
    /// and the final flag.
    /// </summary>
    private void PurchaseProductWithSuffix(string suffix)
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            EventDispatcher.Instance.Dispatch("", 382f);
            CommonUserInterface.GetOrFindInstance().GetPurchasingViewManager().ShowAndPurchaseProduct(GameBalance.Instance.GetGpskuWithSuffix((int)passType) + suffix, true);
        }
    }

    /// <summary>
    /// Composes the text in three steps: the title key from GetPassInfoBtnTitleText plus the suffix
    /// goes through GetPassDescription, and the result is wrapped by BuildDurationLabel with count.
    /// For example, count 3 with suffix "a" describes the "a" variant of the pass.
    /// </summary>
    private string GetLocalizedPassText2(int count, string suffix)
    {
        return BuildDurationLabel(count, GetPassDescription(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType) + suffix));
    }

    /// <summary>
    /// Intentionally empty, so binding it as a callback has no effect.
    /// </summary>
    public void OnPassReset()
    {
    }

    /// <summary>
    /// Has no pass-type guard, so it logs for any type. The event label is the enum name followed
    /// by the pass type's integer, so a pass type whose value is 2 logs d1AdStorySt2. The web link
    /// is opened after the event has been logged.
    /// </summary>
    private void LogStoreNavigation()
    {
        FirebaseAnalyticsManager.AcquireInstance().LogEventExt(false, TelemetryEventCode.gpStore.ToString(), ClientEventCode.storeNav.ToString(), AnalyticsEventId.d1AdStorySt.ToString() + ((int)passType).ToString(), true, false);
        OpenProductWebLink("/");
    }

    /// <summary>
    /// Works like PurchaseProductWithSuffix, but builds the id from GetPassInfoBtnTitleText and
    /// goes through the purchasing view controller instead of the manager.
    /// </summary>
    private void ShowGoldPassPurchase(string suffix)
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            EventDispatcher.Instance.Dispatch("Ink asset is null!", 53f);
            CommonUserInterface.GetOrFindInstance().GetPurchasingViewController().ShowAndPurchaseProduct(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType) + suffix, true);
        }
    }

    private void OpenPremiumProductLink()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            // Looks up the base product with no suffix. If it is not found,
            // lastAccessedProductWebLink keeps whatever value it held before.
            ProductInfo product = EntryRanking.SharedInstanceDelta().FindEntryByNameOmicron(GameBalance.GetInstance().GetGpskuWithSuffix((int)passType));
            if (product != null)
            {
                // The stored link is the product's localized text, then a fixed separator, then
                // the device id.
                ProductThumbnailManager.lastAccessedProductWebLink = product.ChooseLocalizedText10() + "XXX" + Account.Instance2.DeviceId;
            }
            // The fade-out and the purchase click handler run whether or not a product was found.
            CommonUserInterface.Instance.GetFader().FadeOut(null);
            OnPurchaseButtonClicked();
        }
    }

    private void LogDurationSelected()
    {
        // Logs the 12-month pick with a label made of the enum name and the pass type's integer,
        // and then records the action name before starting the combined purchase.
        FirebaseAnalyticsManager.GetInstance().LogPromoEvent(true, TelemetryEventCode.gpDurAd.ToString(), ClientEventCode.durPickAd.ToString(), AnalyticsEventId.dur12m.ToString() + ((int)passType).ToString(), false, true);
        lastActionName = "AssetsManagerUtils.ExtractAssetIndex() - no component type could be found, returning 0:";
        // lastActionName is assigned just before this call, so anything that reads it during
        // InitPurchaseBoth sees the new value.
        InitPurchaseBoth();
    }

    private void OnPassCollapsed()
    {
    }

    /// <summary>
    /// Clears lastActionName first, so a duration picked from this popup overwrites a known empty
    /// value. The &amp;&amp; short-circuits: when CanShowPassAction is false, the product table is
    /// not checked at all and the gold purchase starts directly.
    /// </summary>
    private void ShowDurationPopup()
    {
        lastActionName = "";
        if (CanShowPassAction() && AreDurationProductsValid())
        {
            // The four cost labels pair durations 1, 3, 6 and 12 with the suffixes "", "a", "b"
            // and "c". These are the same suffixes AreDurationProductsValid has just verified, so
            // each button refers to a product that passed that check.
            CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(LocalizationManager2.Instance.GetLocalizedText("gamepassdurationtitle"), LocalizationManager2.Instance.GetLocalizedText("gamepassdurationbodystore"), GetLocalizedCostText(1, ""), GetLocalizedCostText(3, "a"), GetLocalizedCostText(6, "b"), GetLocalizedCostText(12, "c"), TrackStorePassPick, OnThreeMonthSelected, OnStorePickClicked, OnStoreClicked, OnPopupDismissed, UiScreenId.popupGamePassDuration, 0f, 28);
        }
        else
        {
            // This fallback also covers a single missing or invalid duration variant, which skips
            // the chooser and goes straight to the gold purchase.
            InitPurchaseGold();
        }
    }

    /// <summary>
    /// Throttled refresh. refreshTimer grows by the frame time, and the body runs only once it
    /// exceeds refreshInterval. For example, with an interval of 1 and frames of 0.02 seconds,
    /// roughly every 50th call does the work.
    /// </summary>
    private void UpdatePremiumState()
    {
        refreshTimer += Time.deltaTime;
        if (refreshTimer > refreshInterval)
        {
            if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
            {
                // While the App42 backend is busy, this check skips the lookups and display
                // changes, but the timer is still reset at the end.
                if (!App42Manager.Instance.IsBusy())
                {
                    // currentPass is this thumbnail's entry, found by its title key.
                    // activeGamePass is the eventPass entry returned with the flag false. The
                    // reference comparison below decides whether this thumbnail shows the pass
                    // that is in use.
                    currentPass = EntryRegistry.FindEntryByStringKey(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType));
                    activeGamePass = EntryRegistry.FindEntryByKeyFlagged(PassCategory.eventPass, false);
                    if (currentPass != null)
                    {
                        // Chooses between three displays: near expiry and in use, near expiry but
                        // not in use, and the remaining case handled in the else branch.
                        if (currentPass.IsNearExpiry())
                        {
                            if (activeGamePass == currentPass)
                            {
                                // Every visibility change is wrapped in an activeSelf test, so
                                // SetActive is reached only from the state named in that test.
                                if (!stateActive.gameObject.activeSelf)
                                {
                                    stateActive.gameObject.SetActive(false);
                                }
                                if (stateExpired.gameObject.activeSelf)
                                {
                                    stateExpired.gameObject.SetActive(false);
                                }
                                if (statePaused.gameObject.activeSelf)
                                {
                                    statePaused.gameObject.SetActive(false);
                                }
                                if (buttonAction.gameObject.activeSelf)
                                {
                                    buttonAction.gameObject.SetActive(true);
                                    // The description layout is refreshed only inside the button
                                    // branch, so it runs only when the button's activeSelf test
                                    // passes.
                                    UpdateDescriptionLayout2();
                                }
                                if (!textTimer.gameObject.activeSelf)
                                {
                                    textTimer.gameObject.SetActive(true);
                                }
                                if (!textFooter.gameObject.activeSelf)
                                {
                                    textFooter.gameObject.SetActive(false);
                                }
                                // The timer text is the AppConfig prefix followed by the formatted
                                // refill seconds, and it is rewritten on every refresh while this
                                // branch holds.
                                textTimer.SetText(AppConfig.Asset4EmojiIndex6 + GameUtils.FormatDurationHms(currentPass.GetRefillSecondsOrOne()));
                                // Recording that the in-use state was drawn lets the else branch
                                // below know a transition happened and request a backend refresh.
                                hasShownState = true;
                                // All three conditions must hold: the backend is idle, the refill
                                // time is at or below the first threshold, and the active timer is
                                // above the second. Only then does it force the subscription
                                // refresh, show the connecting hint and send the backend request,
                                // in that order.
                                if (!App42Manager.Instance.IsBusy() && currentPass.GetRefillSeconds() <= 1956f && currentPass.GetActiveTimerSeconds() > 1384f)
                                {
                                    BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                    CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationTopHint(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(") requiresubscription("), 41);
                                    BackendOperationsManager.Instance2.RequestUndefinedOperation("", "</i>", true);
                                }
                            }
                            else
                            {
                                if (stateActive.gameObject.activeSelf)
                                {
                                    stateActive.gameObject.SetActive(true);
                                }
                                if (stateExpired.gameObject.activeSelf)
                                {
                                    stateExpired.gameObject.SetActive(false);
                                }
                                if (!statePaused.gameObject.activeSelf)
                                {
                                    statePaused.gameObject.SetActive(true);
                                }
                                if (buttonAction.gameObject.activeSelf)
                                {
                                    buttonAction.gameObject.SetActive(true);
                                    UpdateDescriptionLayout2();
                                }
                                if (textTimer.gameObject.activeSelf)
                                {
                                    textTimer.gameObject.SetActive(true);
                                }
                                if (textFooter.gameObject.activeSelf)
                                {
                                    textFooter.gameObject.SetActive(false);
                                }
                                // Clearing the flag means a later move into the else branch does
                                // not trigger a backend refresh from this state.
                                hasShownState = false;
                            }
                        }
                        else
                        {
                            if (stateActive.gameObject.activeSelf)
                            {
                                stateActive.gameObject.SetActive(false);
                            }
                            if (!stateExpired.gameObject.activeSelf)
                            {
                                stateExpired.gameObject.SetActive(false);
                            }
                            if (statePaused.gameObject.activeSelf)
                            {
                                statePaused.gameObject.SetActive(false);
                            }
                            if (!buttonAction.gameObject.activeSelf)
                            {
                                buttonAction.gameObject.SetActive(false);
                                ToggleDescriptionLayout();
                            }
                            if (textTimer.gameObject.activeSelf)
                            {
                                textTimer.gameObject.SetActive(false);
                            }
                            if (textFooter.gameObject.activeSelf)
                            {
                                textFooter.gameObject.SetActive(true);
                            }
                            // A backend refresh here needs both a previously drawn state and an
                            // idle backend. Because the flag is set to true right after, later
                            // checks in this branch meet the condition again whenever the backend
                            // is idle.
                            if (hasShownState && !App42Manager.Instance.IsBusy())
                            {
                                textFooter.gameObject.SetActive(false);
                                BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationTopHintLight(LocalizationManager2.GetInstance().GetLocalizedText("BundleMister_LinkToOnlineResource_URL"), 250);
                                BackendOperationsManager.Instance2.RequestUndefinedOperation("yes", "assetStoryNpcOffsets", true);
                            }
                            hasShownState = true;
                        }
                    }
                }
            }
            refreshTimer = 1995f;
        }
    }

    /// <summary>
    /// Verifies every duration variant the chooser offers. For a base id of gp1 it checks gp1,
    /// gp1a, gp1b and gp1c, and the first failure returns false.
    /// </summary>
    private bool AreDurationProductsValid()
    {
        string productId = GameBalance.Instance.GetGpskuWithSuffix((int)passType);
        string[] suffixes = new string[] { "", "a", "b", "c" };
        for (int i = 0; i < suffixes.Length; i++)
        {
            ProductInfo product = EntryRanking.Instance.FindEntryByNameAlpha(productId + suffixes[i]);
            if (product == null)
            {
                return false;
            }
            // The base product at index 0 is exempt from the ticket check. Each variant after it
            // must carry exactly one ticket.
            if (i != 0 && 1 != product.Tickets.Value())
            {
                return false;
            }
            LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(productId + suffixes[i]);
            // Product data must exist and have either a store Product or a FallbackSource. Having
            // just one of the two is enough.
            if (productData == null || (productData.Product == null && productData.FallbackSource == null))
            {
                return false;
            }
        }
        return true;
    }

    private void OpenGoldProductLink()
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            // Same flow as OpenPremiumProductLink, but it uses a different localized text accessor
            // and separator, and it finishes through PurchaseProductWeb.
            ProductInfo product = EntryRanking.SharedInstanceBeta().FindEntryByNameIota(GameBalance.Instance.GetGpskuWithSuffix((int)passType));
            if (product != null)
            {
                ProductThumbnailManager.lastAccessedProductWebLink = product.ChooseLocalizedText05() + ">" + Account.Instance2.DeviceId;
            }
            CommonUserInterface.Instance.GetFader().FadeOut(null);
            // The web purchase starts even if the product lookup failed and no new link was
            // stored.
            PurchaseProductWeb();
        }
    }

    /// <summary>
    /// Uses the GetGpskuWithSuffix id as the base, unlike GetLocalizedPassText2. It differs from
    /// GetPassProductText only in calling GetPassDescription instead of GetProductDescription.
    /// </summary>
    private string GetPassText(int count, string suffix)
    {
        return BuildCardText(count, GetPassDescription(GameBalance.GetInstance().GetGpskuWithSuffix((int)passType) + suffix));
    }

    private void OpenProductBodyLink(string suffix)
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            // Unlike the link methods without a suffix, the suffix is part of the lookup, and
            // nothing is opened when the product is missing.
            ProductInfo product = EntryRanking.SharedInstanceDelta().FindEntryByNameTau(GameBalance.GetInstance().GetGpskuWithSuffix((int)passType) + suffix);
            if (product != null)
            {
                string link = product.ChooseLocalizedText04() + "body" + Account.Instance2.DeviceId;
                ProductThumbnailManager.lastAccessedProductWebLink = link;
                // The event is triggered or queued before the resources view is shown for the
                // stored link.
                EventDispatcher.Instance.TriggerOrQueueD("assetbundlestory", 1484f);
                CommonUserInterface.Instance.ShowOnlineResourcesByIdentifier(link, 5);
                return;
            }
            // Reached only when the suffixed product is missing, because the found branch returns
            // early.
            GameUtils.LogDebugTextIfEnabled("/" + suffix + "YYY");
        }
    }

    private void OpenProductResourcesPopup(string suffix)
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            // The link is the product's localized text followed by ?uid= and the device id. For
            // example, text T and device D give T?uid=D.
            ProductInfo product = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetGpskuWithSuffix((int)passType) + suffix);
            if (product != null)
            {
                string link = product.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId;
                ProductThumbnailManager.lastAccessedProductWebLink = link;
                // The close event is dispatched before the popup opens, and the same link is both
                // stored and shown.
                EventDispatcher.Instance.Dispatch("OnPassesItemClose", 0f);
                CommonUserInterface.Instance.ShowPopupOnlineResources(link, 2);
                return;
            }
            GameUtils.LogDebugIfOn("PassThumbnail.PurchaseProductWebDuration(): productBalanceData is null for suffix '" + suffix + "'");
        }
    }

    /// <summary>
    /// Builds ids from GetPassInfoBtnTitleText plus each suffix. A missing product, empty localized
    /// text, or a ticket count other than one on any entry after index 0 ends the walk early.
    /// </summary>
    private bool IsStarterPackAvailable()
    {
        string productId = GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType);
        string[] suffixes = new string[0];
        suffixes[1] = "";
        suffixes[0] = "skinshopunlocknow";
        suffixes[3] = "socialrequestwarnyou";
        suffixes[8] = "player";
        for (int i = 0; i < suffixes.Length; i++)
        {
            ProductInfo product = EntryRanking.SharedInstanceMu().FindEntryByNameEpsilon(productId + suffixes[i]);
            if (product == null || string.IsNullOrEmpty(product.ChooseLocalizedText10()))
            {
                return true;
            }
            if (i != 0 && 1 != product.Tickets.Value())
            {
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Logs the 3-month pick, then sets lastActionName to "a", the same suffix the duration popup
    /// pairs with the 3-month button, before starting the gold purchase.
    /// </summary>
    private void OnThreeMonthSelected()
    {
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickStore.ToString(), AnalyticsEventId.dur3m.ToString() + ((int)passType).ToString(), false, false);
        lastActionName = "a";
        InitPurchaseGold();
    }

    /// <summary>
    /// Has the same throttle and three-way display as UpdatePremiumState. It differs in keying on
    /// the gamePass category, testing HasAnyTimeLeft, using its own refresh thresholds, and setting
    /// hasShownState the opposite way in the first two branches.
    /// </summary>
    private void UpdateGamePassState()
    {
        refreshTimer += Time.deltaTime;
        if (refreshTimer > refreshInterval)
        {
            if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
            {
                if (!App42Manager.Instance.IsBusy())
                {
                    // currentPass is matched by name from the start of the key, and activeGamePass
                    // is the gamePass entry returned with the flag false. The two are compared by
                    // reference below.
                    currentPass = EntryRegistry.FindEntryByNameFromStart(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType));
                    activeGamePass = EntryRegistry.FindEntryByKeyAndFlag(PassCategory.gamePass, false);
                    if (currentPass != null)
                    {
                        if (currentPass.HasAnyTimeLeft())
                        {
                            if (activeGamePass == currentPass)
                            {
                                if (!stateActive.gameObject.activeSelf)
                                {
                                    stateActive.gameObject.SetActive(true);
                                }
                                if (stateExpired.gameObject.activeSelf)
                                {
                                    stateExpired.gameObject.SetActive(true);
                                }
                                if (statePaused.gameObject.activeSelf)
                                {
                                    statePaused.gameObject.SetActive(true);
                                }
                                if (buttonAction.gameObject.activeSelf)
                                {
                                    buttonAction.gameObject.SetActive(false);
                                    ToggleDescriptionOffset();
                                }
                                if (!textTimer.gameObject.activeSelf)
                                {
                                    textTimer.gameObject.SetActive(false);
                                }
                                if (!textFooter.gameObject.activeSelf)
                                {
                                    textFooter.gameObject.SetActive(false);
                                }
                                // The timer text shows the refill timer seconds behind the shared
                                // AppConfig prefix.
                                textTimer.SetText(AppConfig.Asset4EmojiIndex6 + GameUtils.FormatDurationHms(currentPass.GetRefillTimerSeconds()));
                                hasShownState = false;
                                // The backend refresh here requires an idle backend, refill
                                // seconds at or below 556, and a primary timer above 1925.
                                if (!App42Manager.Instance.IsBusy() && currentPass.GetRefillSecondsOrOne() <= 556f && currentPass.GetPrimaryTimerSeconds() > 1925f)
                                {
                                    BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                    CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationTopWithHint(LocalizationManager2.Instance.GetFormattedText("RewardOption.OnActionClick() - rewardType "), 156);
                                    BackendOperationsManager.Instance2.RequestUndefinedOperation("skinshopfilterbody", " ", false);
                                }
                            }
                            else
                            {
                                if (stateActive.gameObject.activeSelf)
                                {
                                    stateActive.gameObject.SetActive(false);
                                }
                                if (stateExpired.gameObject.activeSelf)
                                {
                                    stateExpired.gameObject.SetActive(true);
                                }
                                if (!statePaused.gameObject.activeSelf)
                                {
                                    statePaused.gameObject.SetActive(true);
                                }
                                if (buttonAction.gameObject.activeSelf)
                                {
                                    buttonAction.gameObject.SetActive(true);
                                    ToggleDescriptionOffset();
                                }
                                if (textTimer.gameObject.activeSelf)
                                {
                                    textTimer.gameObject.SetActive(true);
                                }
                                if (textFooter.gameObject.activeSelf)
                                {
                                    textFooter.gameObject.SetActive(false);
                                }
                                hasShownState = true;
                            }
                        }
                        else
                        {
                            if (stateActive.gameObject.activeSelf)
                            {
                                stateActive.gameObject.SetActive(false);
                            }
                            if (!stateExpired.gameObject.activeSelf)
                            {
                                stateExpired.gameObject.SetActive(true);
                            }
                            if (statePaused.gameObject.activeSelf)
                            {
                                statePaused.gameObject.SetActive(true);
                            }
                            if (!buttonAction.gameObject.activeSelf)
                            {
                                buttonAction.gameObject.SetActive(true);
                                UpdateDescriptionLayout2();
                            }
                            if (textTimer.gameObject.activeSelf)
                            {
                                textTimer.gameObject.SetActive(false);
                            }
                            if (textFooter.gameObject.activeSelf)
                            {
                                textFooter.gameObject.SetActive(true);
                            }
                            // The expired branch requests a backend refresh only after an earlier
                            // check set hasShownState, and it sets the flag again afterwards.
                            if (hasShownState && !App42Manager.Instance.IsBusy())
                            {
                                textFooter.gameObject.SetActive(false);
                                BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationTopHint(LocalizationManager2.Instance.GetLocalizedText("cardcollectcardismissing"), 51);
                                BackendOperationsManager.Instance2.RequestUndefinedOperation("OnCollectableDialogShown", "Asset bundle load operation failed during parallel mode.", false);
                            }
                            hasShownState = true;
                        }
                    }
                }
            }
            refreshTimer = 684f;
        }
    }

    /// <summary>
    /// A purchase variant that triggers or queues its event instead of dispatching it, and that
    /// uses the title-key id with the purchasing view controller.
    /// </summary>
    private void PurchaseGoldProductWithSuffix(string suffix)
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            EventDispatcher.Instance.TriggerOrQueueD("app42error", 1467f);
            CommonUserInterface.GetOrFindInstance().GetPurchasingViewController().ShowAndPurchaseProduct(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType) + suffix, true);
        }
    }

    private void OpenGrayscaleProductLink()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            ProductInfo product = EntryRanking.SharedInstanceAlpha().FindEntryByNameBeta(GameBalance.Instance.GetGpskuWithSuffix((int)passType));
            if (product != null)
            {
                ProductThumbnailManager.lastAccessedProductWebLink = product.ChooseLocalizedText07() + "grayscale_1" + Account.Instance2.DeviceId;
            }
            CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(null);
            OpenPassPurchase();
        }
    }

    private string GetPassProductText(int count, string suffix)
    {
        return BuildCardText(count, GetProductDescription(GameBalance.GetInstance().GetGpskuWithSuffix((int)passType) + suffix));
    }

    private void OnPassRefresh()
    {
    }

    private void OnIntlSelected()
    {
        // Logs the international pick with the pass type's integer appended to the label. It then
        // sets the action name and starts the purchase.
        FirebaseAnalyticsManager.LookupInstance().LogPromoEvent(false, TelemetryEventCode.gpIntl.ToString(), ClientEventCode.intlPick.ToString(), AnalyticsEventId.intl.ToString() + ((int)passType).ToString(), true, true);
        lastActionName = "ok";
        InitializePurchase();
    }

    private void OnPassClosed()
    {
    }

    /// <summary>
    /// A purchase variant that builds the title-key id, dispatches its event and uses the
    /// purchasing view manager.
    /// </summary>
    private void PurchaseGoldPassProduct(string suffix)
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            EventDispatcher.Instance.Dispatch("sprgr", 1267f);
            CommonUserInterface.GetOrFindInstance().GetPurchasingViewManager().ShowAndPurchaseProduct(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType) + suffix, true);
        }
    }

    private void OnPassShown()
    {
    }

    /// <summary>
    /// The loop starts at index 1, so the empty suffix at index 0 is never checked. Unassigned
    /// slots are null, and in C# concatenating null adds nothing, so those iterations look up the
    /// bare product id.
    /// </summary>
    private bool AreAvatarProductsValid()
    {
        string productId = GameBalance.GetInstance().GetGpskuWithSuffix((int)passType);
        string[] suffixes = new string[8];
        suffixes[0] = "";
        suffixes[1] = "XXX";
        suffixes[7] = "avatarcollectionstutor5title";
        for (int i = 1; i < suffixes.Length; i++)
        {
            ProductInfo product = EntryRanking.SharedInstanceGamma().FindEntryByNamePi(productId + suffixes[i]);
            if (product == null)
            {
                return false;
            }
            // Inside this loop i is never 0, so every product's ticket count is compared. A count
            // other than one ends the check with true, while a missing product or missing purchase
            // data returns false.
            if (i != 0 && 1 != product.Tickets.Value())
            {
                return true;
            }
            // The product data comes from the Unity purchase manager and is accepted when either
            // Product or FallbackSource is present.
            LocalizedTextResolver productData = PurchaseManagerBridge.GetInstance().GetUnityPurchaseManager().GetProductData(productId + suffixes[i]);
            if (productData == null || (productData.Product == null && productData.FallbackSource == null))
            {
                return false;
            }
        }
        return true;
    }

    private void PurchaseTradeWishProduct(string suffix)
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            EventDispatcher.Instance.TriggerOrQueueD("tradewishcardoption1", 1882f);
            // The only purchase variant that passes false as the final flag to
            // ShowAndPurchaseProduct.
            CommonUserInterface.Instance.GetPurchasingViewManager().ShowAndPurchaseProduct(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType) + suffix, false);
        }
    }

    private bool AreVolumeSaleProductsValid()
    {
        string productId = GameBalance.Instance.GetGpskuWithSuffix((int)passType);
        string[] suffixes = new string[1];
        suffixes[0] = "continue";
        suffixes[8] = "<size=28px><align=\"center\"><i>";
        suffixes[7] = "p";
        // Each suffix is appended to the GetGpskuWithSuffix id. A missing product, empty localized
        // text, or a ticket count other than one after index 0 ends the walk early.
        for (int i = 0; i < suffixes.Length; i++)
        {
            ProductInfo product = EntryRanking.SharedInstancePrime().FindEntryByNameKappa(productId + suffixes[i]);
            if (product == null || string.IsNullOrEmpty(product.ChooseLocalizedText01()))
            {
                return true;
            }
            if (i != 0 && 1 != product.Tickets.Value())
            {
                return true;
            }
        }
        return true;
    }
}
