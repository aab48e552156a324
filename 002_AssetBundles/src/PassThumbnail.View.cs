/*
 * Fills a pass thumbnail's texts and visibility, and turns its buttons into analytics, link and
 * purchase calls. UpdateView does its text work only for the gold and premium game pass types. It
 * starts each text from a localized template and fills it with a chain of Replace calls, using
 * balance values, emoji glyphs and formatted durations. It then shows or hides the action button,
 * the timer and the footer, depending on whether a pass entry exists and has time left. Click
 * handlers log an analytics event first, sometimes store lastActionName, and then open a link, a
 * popup or a purchase flow. AdjustDescriptionHeight keeps the descriptionRaised flag in step with
 * the button's visibility.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public partial class PassThumbnail : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the description, the button label, and the timer and footer visibility from the
    /// current pass entry and the balance data. It ends by rescheduling the refresh and calling
    /// UpdateGamePassState, and both of those run for every passType.
    /// </summary>
    public void UpdateView()
    {
        // Other pass types skip all text work and go straight to the refresh reset at the end.
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            // The entry is looked up by the SKU string for this pass type. A null result selects
            // the first branch, which shows the offer text built only from balance values.
            currentPass = EntryRegistry.FindEntryByStringKey(GameBalance.Instance.GetGpskuWithSuffix((int)passType));
            activeGamePass = EntryRegistry.FindEntryByKeyFlagged(PassCategory.eventPass, true);

            // This placeholder is reassigned in both branches below before it is shown.
            string markedText = "Error. FadeDst(), layer ";
            if (currentPass == null)
            {
                if (passType == PassProductType.goldGamePass)
                {
                    // The localization key is a prefix joined with a balance number, so the
                    // template chosen depends on that value. The comparison with CoinLimit is
                    // passed in as a bool flag.
                    markedText = LocalizationManager2.GetInstance().GetFormattedText("csnffb" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpStartDiscountHof, 1 == Account.Instance2.CoinLimit).ToString());
                }
                else
                {
                    markedText = LocalizationManager2.Instance.GetDecoratedText("dcenv" + GameBalance.GetInstance().GetPurchaseSlotValue(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpStartDiscountHof, 1 == Account.Instance2.CoinLimit).ToString());
                }

                // Each if/else pair below swaps one token for an emoji glyph and then injects a
                // balance number. Which pair runs depends on CoinLimit and on a balance comparison
                // for that slot.
                if (1 == Account.Instance2.CoinLimit && GameBalance.GetInstance().HasPurchaseSlotMismatch(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpStartDiscount))
                {
                    markedText = markedText.Replace("onThemeChange", AppConfig.Asset4EmojiIndex3);
                    markedText = markedText.Replace("s)", "saveslotsduplicatepos" + GameBalance.GetInstance().GetPurchaseSlotValue(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpChoicesCount, 1 == Account.Instance2.CoinLimit).ToString() + "   " + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    markedText = markedText.Replace("%", AppConfig.Asset4EmojiIndex3);
                    markedText = markedText.Replace("apks1", "p" + GameBalance.Instance.GetPurchaseSlotValue(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpStartDiscount, 1 == Account.Instance2.CoinLimit).ToString() + " ");
                }

                if (0 == Account.Instance2.CoinLimit && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpChoicesCountHof))
                {
                    markedText = markedText.Replace("XXX", AppConfig.Asset4EmojiIndex2);
                    markedText = markedText.Replace("XXX", "" + GameBalance.Instance.GetPurchaseSlotValue(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpDiscountIncrementHof, 0 == Account.Instance2.CoinLimit) + "Character " + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    markedText = markedText.Replace("ironsource", AppConfig.Asset4EmojiIndex2);
                    markedText = markedText.Replace("sknothingtoshow", "(" + GameBalance.GetInstance().GetPurchaseSlotValueAlt(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpChoicesCount, 0 == Account.Instance2.CoinLimit) + "Starting non-parallel download:");
                }

                if (0 == Account.Instance2.CoinLimit && GameBalance.GetInstance().HasPurchaseSlotMismatch(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpStartDiscount))
                {
                    markedText = markedText.Replace("lcdp", AppConfig.Asset4EmojiIndex0);
                    markedText = markedText.Replace("", "cz" + GameBalance.Instance.GetPurchaseSlotValue(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpStartDiscount, 0 == Account.Instance2.CoinLimit).ToString() + "backmaintenance" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    markedText = markedText.Replace("snapundo", AppConfig.Asset4EmojiIndex0);
                    markedText = markedText.Replace(", slot ", "rwp" + GameBalance.Instance.GetPurchaseSlotValue(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpChoicesCountHof, 1 == Account.Instance2.CoinLimit).ToString() + "Starting non-parallel download:");
                }

                // After the conditional pairs, the remaining tokens are filled in the same way for
                // both pass types. Durations go through FormatDurationHoursMinutes and get a
                // localized suffix appended.
                markedText = markedText.Replace("", AppConfig.Asset4EmojiIndex1);
                markedText = markedText.Replace("ok", AppConfig.Asset4EmojiIndex4);
                markedText = markedText.Replace(" ", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetErtValue((int)passType)) + LocalizationManager2.GetInstance().TranslateKey("OnLoungePremiumChoicesHistorySuccess"));
                markedText = markedText.Replace("OnSceneLobbyManagerExitSyncSuccess", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetPlusValue((int)passType)) + LocalizationManager2.GetInstance().GetText("0 / "));
                // The values are converted with ToString before they are inserted, so each token
                // receives the number as text.
                markedText = markedText.Replace("[Lounge] skin sku unknown to the purchasing balance, purchase ignored: ", GameBalance.GetInstance().GetMfsValue((int)passType).ToString() ?? "OnBackendRequestSpinWheelException");
                markedText = markedText.Replace("importanttitle", GameBalance.GetInstance().GetShcdDifference((int)passType).ToString() + "OnSketchThumbnailPublish");
                markedText = markedText.Replace("errortitle", AppConfig.Asset2EmojiIndex108 + GameBalance.GetInstance().GetStoryValue((int)passType).ToString());

                // The currency glyph depends on the pass type: index 9 for gold and index 8 for
                // premium. BuildGiftMessage and BuildCardText use the same mapping.
                if (passType == PassProductType.goldGamePass)
                {
                    markedText = markedText.Replace("hdr", AppConfig.Asset4EmojiIndex9 ?? "Cached, app42 reponse received, not dispatched:");
                }
                else if (passType == PassProductType.premiumGamePass)
                {
                    markedText = markedText.Replace("<space=-0.04em>", AppConfig.Asset4EmojiIndex8 ?? "OnSketchThumbnailPublish");
                }

                textDescription.SetText(markedText, true);
                textDescription.text = markedText;

                // With no entry there is nothing to act on, so the button is hidden before the
                // layout update that follows.
                buttonAction.gameObject.SetActive(false);
                UpdateDescriptionLayout2();

                markedText = LocalizationManager2.GetInstance().TranslateKey("\n\n");
                markedText = markedText.Replace("lsenvreg", GetPassDescription(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType)));
                textButtonAction.SetText(markedText, true);
                textButtonAction.text = markedText;

                // Without an entry there is no countdown, so only the footer stays visible.
                textTimer.gameObject.SetActive(false);
                textFooter.gameObject.SetActive(true);
            }
            else
            {
                // An entry exists, so the tokens below are filled from the entry's own Choices,
                // Undos and Discount instead of balance defaults.
                if (passType == PassProductType.goldGamePass)
                {
                    markedText = LocalizationManager2.Instance.GetFormattedText("<" + GameBalance.GetInstance().GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpStartDiscount, 0 == Account.Instance2.CoinLimit).ToString());
                }
                else
                {
                    markedText = LocalizationManager2.Instance.GetLocalizedText("p" + GameBalance.GetInstance().GetPurchaseSlotValueAlt(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpStartDiscount, 1 == Account.Instance2.CoinLimit).ToString());
                }

                // This is the same CoinLimit-gated pair pattern as in the first branch, but it
                // compares different balance keys.
                if (1 == Account.Instance2.CoinLimit && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.GetInstance().GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpStartDiscount))
                {
                    markedText = markedText.Replace("mini", AppConfig.Asset4EmojiIndex3);
                    markedText = markedText.Replace("p", "src" + currentPass.Choices + "uid" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    markedText = markedText.Replace("profRand", AppConfig.Asset4EmojiIndex3);
                    markedText = markedText.Replace("StorySaveBody.GetAvatarWithIndexInListWardrobe(), unsupported wardrobe index:", "t" + currentPass.Choices + "");
                }

                if (0 == Account.Instance2.CoinLimit && GameBalance.Instance.HasPurchaseSlotMismatch(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpEndDiscount))
                {
                    markedText = markedText.Replace("ProfileItem2.OnPublicProfileThemeDownloadSuccess(): theme ", AppConfig.Asset4EmojiIndex2);
                    markedText = markedText.Replace("chtopn", "OnBackendRequestCollectGiftSuccess" + currentPass.Undos + "episode" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    markedText = markedText.Replace("SD", AppConfig.Asset4EmojiIndex2);
                    markedText = markedText.Replace("white", "OnPopupCardOptionsUnlockWithSpSuccessContinue" + currentPass.Undos + "false");
                }

                if (0 == Account.Instance2.CoinLimit && GameBalance.Instance.HasPurchaseSlotMismatch(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpUndosCount))
                {
                    markedText = markedText.Replace(" • ", AppConfig.Asset4EmojiIndex0);
                    markedText = markedText.Replace(";", ""+ "upgradeToGiftCard" + currentPass.Discount + "" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    markedText = markedText.Replace("OnProfileThemePreviewDownloadSuccess", AppConfig.Asset4EmojiIndex0);
                    markedText = markedText.Replace("", ""+ "not_found" + currentPass.Discount + "");
                }

                // These are the shared tokens, filled as in the first branch, except the last one
                // uses GetConfirmTitleValue.
                markedText = markedText.Replace(":", AppConfig.Asset4EmojiIndex1);
                markedText = markedText.Replace("UpdateLoveInterestsOnOffState", AppConfig.Asset4EmojiIndex4);
                markedText = markedText.Replace("OnLoadingThemeSelectorDownloadSuccess", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetErtValue((int)passType)) + LocalizationManager2.GetInstance().GetFormattedText("asp"));
                markedText = markedText.Replace("ProfileItem2.OpenProfileThemesPage(): the ", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetPlusValue((int)passType)) + LocalizationManager2.Instance.GetFormattedText("uid not found"));
                markedText = markedText.Replace("rsl", GameBalance.Instance.GetMfsValue((int)passType).ToString() ?? "black");
                markedText = markedText.Replace(" for ", GameBalance.GetInstance().GetShcdDifference((int)passType).ToString() + "...");
                markedText = markedText.Replace("isa", AppConfig.Asset2EmojiIndex108 + GameBalance.GetInstance().GetConfirmTitleValue((int)passType).ToString());

                if (passType == PassProductType.goldGamePass)
                {
                    markedText = markedText.Replace("OnAppleLoginFailed", AppConfig.Asset4EmojiIndex9 ?? "no");
                }
                else if (passType == PassProductType.premiumGamePass)
                {
                    markedText = markedText.Replace("", AppConfig.Asset4EmojiIndex8 ?? "clthcm");
                }

                textDescription.SetText(markedText, true);
                textDescription.text = markedText;

                markedText = LocalizationManager2.Instance.GetLocalizedText("aindas");
                markedText = markedText.Replace("$en", GetPassDescription(GameBalance.Instance.GetGpskuWithSuffix((int)passType)));
                textButtonAction.SetText(markedText, true);
                textButtonAction.text = markedText;

                // The button is hidden in both cases. Time left selects ToggleDescriptionLayout
                // and shows both the timer and the footer. Otherwise ToggleDescriptionOffset runs
                // and the footer is hidden.
                if (currentPass.HasAnyTimeLeft())
                {
                    buttonAction.gameObject.SetActive(false);
                    ToggleDescriptionLayout();

                    textTimer.gameObject.SetActive(true);
                    textFooter.gameObject.SetActive(true);

                    // The footer shows the automatic timer in minutes when IsAutoTimerHigh is
                    // true. Otherwise it shows the manual total in days. If neither check passes,
                    // the footer stays visible and keeps its previous text.
                    if (currentPass.IsAutoTimerHigh())
                    {
                        markedText = LocalizationManager2.Instance.GetLocalizedText("OnProfileMessageClosed");
                        markedText = markedText.Replace("ProfileItem2._DownloadOtherPlayersPublicProfileTheme(): the pipeline refused the download of theme ", GameUtils.FormatMinutesSimple(currentPass.GetAutoTimerValue()));
                        textFooter.SetText(markedText, false);
                        textFooter.text = markedText;
                    }
                    else if (currentPass.HasManualTime())
                    {
                        markedText = LocalizationManager2.GetInstance().GetFormattedText("OnStorySplashManagerAssetBundleFolderInitializeSuccess");
                        markedText = markedText.Replace("OnFriendPlusUpgradeClick", GameUtils.FormatDaysOnly(currentPass.GetManualTimerTotal()));
                        textFooter.SetText(markedText, true);
                        textFooter.text = markedText;
                    }
                }
                else
                {
                    buttonAction.gameObject.SetActive(false);
                    ToggleDescriptionOffset();

                    // With no time left the timer stays visible and the footer is hidden.
                    textTimer.gameObject.SetActive(true);
                    textFooter.gameObject.SetActive(false);
                }
            }
        }

        // Adds a fixed 258 to refreshInterval. For example, an interval of 60 gives 318.
        refreshTimer = refreshInterval + 258f;
        UpdateGamePassState();
    }

    /// <summary>
    /// Looks up the product by SKU plus the locationID suffix. A missing product passes an empty
    /// price string to BuildDurationLabel.
    /// </summary>
    private string GetLocalizedLabel(int index, string locationID)
    {
        ProductInfo contentItem = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetGpskuWithSuffix((int)passType) + locationID);
        return BuildDurationLabel(index, contentItem != null ? contentItem.FormatPriceLabel() : "");
    }

    /// <summary>
    /// Forwards to UpdateComponents. UnregisterCommonEvents detaches this handler from the
    /// "doublerewardtut" event.
    /// </summary>
    public void OnApplicationFocusBasicSyncSuccess()
    {
        UpdateComponents();
    }

    /// <summary>
    /// The event id is the enum name followed by the pass type's integer value. If passType
    /// converts to 3, for example, the id is "dur12m3".
    /// </summary>
    private void TrackAndReset()
    {
        FirebaseAnalyticsManager.AcquireInstance().LogFlagEvent(false, TelemetryEventCode.uwCr.ToString(), ClientEventCode.durPickWhatsBack.ToString(), AnalyticsEventId.dur12m.ToString() + ((int)passType).ToString(), false, false);
        // lastActionName is stored before InitializePremiumPurchase runs.
        lastActionName = "aindas";
        InitializePremiumPurchase();
    }

    public void NoOp()
    {

    }

    /// <summary>
    /// Does anything only for gold and premium passes. When the starter pack is available it shows
    /// a four-button popup, with labels built by GetLocalizedLabel and LookupPassText and five
    /// callbacks. The return keeps the shop link from also opening.
    /// </summary>
    public void ShowPurchasePopup()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            if (IsStarterPackAvailable())
            {
                CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(LocalizationManager2.GetInstance().GetLocalizedText("+"), LocalizationManager2.Instance.GetPlainFormattedText(""), GetLocalizedLabel(0, "OnBackendRequestSendGiftCardSuccess"), LookupPassText(1, "usyncs"), GetLocalizedLabel(6, "ok"), LookupPassText(-10, "anthologiestitle"), new UnityEngine.Events.UnityAction(LogPurchaseClicked), new UnityEngine.Events.UnityAction(LogStoreNavigation), new UnityEngine.Events.UnityAction(OnSecondaryClicked), new UnityEngine.Events.UnityAction(OnWebPickClicked2), new UnityEngine.Events.UnityAction(OnPassDisabled), UiScreenId.popupPassPurchase, 1597f, 22);
                return;
            }
            // Without the starter pack, it writes a debug line and opens the shop link.
            GameUtils.LogDebugIfEnabledFlag("");
            OpenShopLink("yes");
        }
    }

    /// <summary>
    /// Each call builds a new UnityAction. In C#, delegates made from the same instance method
    /// compare equal, so removal depends on the dispatcher comparing them that way.
    /// </summary>
    private void UnregisterBridgeEvents()
    {
        EventDispatcher.Instance.Unsubscribe("abpv", new UnityEngine.Events.UnityAction(OnPassViewOpened));
        EventDispatcher.Instance.Unsubscribe("uid", new UnityEngine.Events.UnityAction(RefreshPassState));
    }

    /// <summary>
    /// Initializes the manager from GetPurchaseManager before starting the web purchase.
    /// InitPurchasePremium differs only in using GetUnityPurchaseManager.
    /// </summary>
    private void InitPurchaseGold()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
            PurchaseProductWeb();
        }
    }

    private void InitPurchasePremium()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            PurchaseManagerBridge.Instance.GetUnityPurchaseManager().Initialize();
            PurchaseProductWeb();
        }
    }

    /// <summary>
    /// Detaches OnCommonEvent and OnApplicationFocusBasicSyncSuccess from their events.
    /// </summary>
    private void UnregisterCommonEvents()
    {
        EventDispatcher.Instance.UnsubscribeC("common", new UnityEngine.Events.UnityAction(OnCommonEvent));
        EventDispatcher.Instance.UnsubscribeC("doublerewardtut", new UnityEngine.Events.UnityAction(OnApplicationFocusBasicSyncSuccess));
    }

    /// <summary>
    /// Logs the analytics event first, then opens the product's web link under a fixed suffix.
    /// </summary>
    private void OnDownloadRequested()
    {
        FirebaseAnalyticsManager.LocateInstance().LogLayerEvent(true, TelemetryEventCode.uwCr.ToString(), ClientEventCode.durPickTombola.ToString(), AnalyticsEventId.free.ToString() + ((int)passType).ToString(), true, false);
        OpenProductWebLink("s");
    }

    /// <summary>
    /// Does nothing for other pass types. A product not found under the SKU plus locationID only
    /// produces a debug line.
    /// </summary>
    private void OpenProductWebLink(string locationID)
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            ProductInfo contentItem2 = EntryRanking.SharedInstanceEpsilon().FindEntryByNameEpsilon(GameBalance.GetInstance().GetGpskuWithSuffix((int)passType) + locationID);
            if (contentItem2 != null)
            {
                // Joins the product text and the device id with a comma. For example, "X" and "D"
                // give "X,D".
                string markedText = contentItem2.ChooseLocalizedText09() + "," + Account.Instance2.DeviceId;
                // The link is stored in the static field before the event is dispatched and the
                // resource is shown, so both of those happen after it is set.
                ProductThumbnailManager.lastAccessedProductWebLink = markedText;
                EventDispatcher.Instance.Dispatch("socdnd", 1030f);
                CommonUserInterface.Instance.ShowOnlineResourcesByIdentifier(markedText, 5);
            }
            else
            {
                GameUtils.LogDebugLineIfEnabled("app42error" + locationID + "sp0");
            }
        }
    }

    /// <summary>
    /// Logs the web-pick analytics event, then opens the resources popup.
    /// </summary>
    private void OnWebPickClicked()
    {
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickWeb.ToString(), AnalyticsEventId.dur6m.ToString() + ((int)passType).ToString(), false, false);
        OpenProductResourcesPopup("b_web");
    }

    /// <summary>
    /// For pass types other than gold and premium the initial literal is kept, and the Replace
    /// chain below runs on it.
    /// </summary>
    private void ShowLoadingPopup()
    {
        string markedText = "acfe";
        if (passType == PassProductType.goldGamePass)
        {
            markedText = LocalizationManager2.Instance.GetText(", shopcur:" + GameBalance.Instance.GetPurchaseSlotValue(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpDiscountIncrementHof, 1 == Account.Instance2.CoinLimit).ToString());
        }
        else if (passType == PassProductType.premiumGamePass)
        {
            markedText = LocalizationManager2.GetInstance().GetLocalizedText("congratstitle" + GameBalance.GetInstance().GetPurchaseSlotValue(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)passType), GamePassBalanceKey.gpbpDiscountIncrementHof, 1 == Account.Instance2.CoinLimit).ToString());
        }
        markedText = markedText.Replace("SceneLobbyManager2.LobbyLoungePart2(), lounge environment not found:", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetErtValue((int)passType)) + LocalizationManager2.GetInstance().GetDecoratedText("congratstitle"));
        markedText = markedText.Replace("drcwmemonote", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.ReadSimulatedIntWithFallback((int)passType)) + LocalizationManager2.CreateLoggedInstance().GetDecoratedText("hidestatinfo"));
        markedText = markedText.Replace("ok", GameBalance.GetInstance().GetMfsValue((int)passType).ToString() ?? "BackendOperationsManager.RequestUpdateUserPublicProfileFriends, exception while initializing RSACryptoServiceProvider:");
        markedText = markedText.Replace("OnSaveSlotsExpiredPassSubscribePositive", "acli22" + GameBalance.GetInstance().GetShcdDifference((int)passType).ToString() + "errortitle");
        markedText = markedText.Replace(" ", AppConfig.Asset2EmojiIndex108);
        markedText = markedText.Replace("OnGetCdnDataBeforeOnDemandSuccess", GameBalance.Instance.GetConfirmTitleValue((int)passType).ToString() ?? "ok");

        // An extra replacement runs only when the account's Theme is 0.
        if (Account.Instance2.Theme == 0)
        {
            markedText = markedText.Replace("ProfileItem2.OnProfileThemeRibbonApply(): theme ", "hofcoff");
        }

        // Text length chooses the popup. For example, a 58-character text opens the short popup
        // with the recorded call, and a 59-character text opens the regular one.
        if (markedText.Length < 59)
        {
            CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.GetInstance().TranslateKey("onwishcardclickbodymatch"), markedText, LocalizationManager2.Instance.GetFormattedText("Loaded asset bundle:"), UiScreenId.popupPassInfoShort, 1692f, 89);
            return;
        }

        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.GetInstance().GetText(LocalizationManager2.CreateLoggedInstance().GetText("OnGenericPopupManagerHide")), markedText, LocalizationManager2.GetInstance().GetText("[LoadingEnv] "), UiScreenId.popupPassInfo, 397f, 77);
    }

    /// <summary>
    /// Logs the analytics event, then opens the product body link.
    /// </summary>
    private void OnSecondaryClicked()
    {
        FirebaseAnalyticsManager.AcquireInstance().LogSettingsEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickLog.ToString(), AnalyticsEventId.under100000.ToString() + ((int)passType).ToString(), true, true);
        OpenProductBodyLink(")");
    }

    /// <summary>
    /// markedText must not be null, because Length is read first. An empty string returns a catalog
    /// text whose key ends with the index digits, so index 2 appends "2".
    /// </summary>
    private string BuildGiftMessage(int index, string markedText)
    {

        if (markedText.Length == 0)
        {
            return LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("OnPopupStoryRestartManagerRestartStory0" + index.ToString());
        }

        // Premium uses glyph index 8, and every other type uses index 9.
        string fmCurrencyName = passType == PassProductType.premiumGamePass ? AppConfig.Asset4EmojiIndex8 : AppConfig.Asset4EmojiIndex9;

        // Otherwise the template gets the currency glyph, the given text and the index, and is
        // wrapped between two fixed strings.
        return "OnBackendRequestCollectGiftSuccess" + LocalizationManager2.Instance.TranslateKey("sia").Replace("PurchaseManagerUnity.OnBackendValidateTransactionSuccess().", fmCurrencyName).Replace("", markedText).Replace("\n\n", index.ToString()) + "nxt";
    }

    /// <summary>
    /// Logs the payment analytics event, then opens the shop link with a fixed id.
    /// </summary>
    private void HandlePaymentError()
    {
        FirebaseAnalyticsManager.LookupInstance().LogFlagEvent(false, TelemetryEventCode.uwCr.ToString(), ClientEventCode.LogScore.ToString(), AnalyticsEventId.free.ToString() + ((int)passType).ToString(), false, false);
        OpenShopLink("pmterror001");
    }

    /// <summary>
    /// descriptionRaised records whether the tall height is applied, so the height only changes
    /// when the button's state disagrees with the flag. Example: the button is hidden and the flag
    /// is false, so the height becomes 1996 and the flag becomes true. Later calls do nothing until
    /// the button is shown again, which sets the height to 718.
    /// </summary>
    private void AdjustDescriptionHeight()
    {
        if (descriptionRaised)
        {
            if (buttonAction.gameObject.activeSelf)
            {
                LayoutHelper.SetHeight(textDescription.GetComponent<RectTransform>(), 718f);
                descriptionRaised = false;
            }
        }
        else
        {
            if (!buttonAction.gameObject.activeSelf)
            {
                LayoutHelper.SetHeight(textDescription.GetComponent<RectTransform>(), 1996f);
                descriptionRaised = true;
            }
        }
    }

    /// <summary>
    /// locationID must not be null. An empty locationID returns a localized text keyed by a prefix
    /// plus the index. Otherwise the template is filled with the currency glyph, locationID and
    /// index.
    /// </summary>
    private string BuildCardText(int index, string locationID)
    {
        if (locationID.Length == 0)
        {
            return LocalizationManager2.CreateLoggedInstance().GetLocalizedText("\n" + index.ToString());
        }

        string displayCurrencyCode = passType == PassProductType.premiumGamePass ? AppConfig.Asset4EmojiIndex8 : AppConfig.Asset4EmojiIndex9;

        return "lsn" + LocalizationManager2.Instance.GetFormattedText("ProfileItem2.OnAllCollectableCardsDownloadSuccess(): the pool ended but the scroll index card is still not resident").Replace(" far card(s), unloading unused assets", displayCurrencyCode).Replace("cardstitle", locationID).Replace("assetbundleanthology", index.ToString()) + "ok";
    }

    /// <summary>
    /// Initializes the manager from GetPurchaseManager as InitPurchaseGold does, but then opens the
    /// pass purchase instead of the web purchase.
    /// </summary>
    private void InitPurchaseBoth()
    {
        if (passType == PassProductType.goldGamePass || passType == PassProductType.premiumGamePass)
        {
            PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
            OpenPassPurchase();
        }
    }

    /// <summary>
    /// This empty handler is still referenced by the "common" unsubscription in
    /// UnregisterCommonEvents.
    /// </summary>
    public void OnCommonEvent()
    {

    }

    /// <summary>
    /// Logs the store analytics event and stores lastActionName before InitPurchaseGold runs.
    /// </summary>
    private void OnStoreClicked()
    {
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickStore.ToString(), AnalyticsEventId.dur12m.ToString() + ((int)passType).ToString(), false, false);
        lastActionName = "c";
        InitPurchaseGold();
    }
}
