/*
 * Builds and shows the info popups for a gold or premium pass card, logs which purchase choice the
 * player tapped, and keeps the description's height matched to the action button. The popup
 * builders start from a localized template chosen by passType. They replace a fixed series of
 * placeholder tokens with GameBalance values read for the same pass index, then pick one of two
 * popup calls by the finished text's length. Each tap handler logs an analytics event whose last
 * id appends the numeric pass type. It then either sets lastActionName and starts a purchase, or
 * opens a web link or resources popup. passType, lastActionName and descriptionRaised are the
 * state these methods share.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public partial class PassThumbnail : MonoBehaviour
{
    /// <summary>
    /// The template key joins a prefix to the balance value stored under oldPrice for this pass's
    /// SKU, passing whether CoinLimit is zero. For any passType other than gold or premium, the
    /// literal default string stays as the template.
    /// </summary>
    void ShowPassPopup2()
    {
        string priceText = "skinshopinfosumavailable";
        if (passType == PassProductType.goldGamePass)
        {
            priceText = LocalizationManager2.CreateLoggedInstance().GetFormattedText("xx" + GameBalance.GetInstance().GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.oldPrice, Account.Instance2.CoinLimit == 0).ToString());
        }
        else if (passType == PassProductType.premiumGamePass)
        {
            priceText = LocalizationManager2.GetInstance().GetFormattedText("OnBackendCraftCardException" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.GetInstance().GetGpskuWithSuffix((int)passType), GamePassBalanceKey.oldPrice, Account.Instance2.CoinLimit == 0).ToString());
        }
        // The replacements run in order on one string, so text inserted by an earlier step can be
        // matched by a later one. ERT and SRT durations are formatted as hours and minutes and
        // followed by a localized suffix.
        priceText = priceText.Replace("\nEXCEPTION ", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetErtValue((int)passType)) + LocalizationManager2.GetInstance().GetFormattedText("fvrt"));
        priceText = priceText.Replace("High version preview2 assets loaded:", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetSrtValue((int)passType)) + LocalizationManager2.CreateLoggedInstance().TranslateKey("sponsortitle"));
        priceText = priceText.Replace("<<INSERT>>", GameBalance.GetInstance().GetMfsValue((int)passType).ToString() ?? "  ");
        // The SHCD difference is wrapped between two fixed strings before it is inserted.
        priceText = priceText.Replace(" arrived on another player's profile, not applied", "OnLiveProfileThemeDownloadSuccess" + GameBalance.GetInstance().GetShcdDifference((int)passType).ToString() + "lf3");
        priceText = priceText.Replace("OnStoryInterfaceHeaderFastForwardEnable", AppConfig.Asset2EmojiIndex108);
        priceText = priceText.Replace("_Dir", GameBalance.GetInstance().GetStoryValue((int)passType).ToString() ?? "analogglitch20ovr_1");

        // Theme is cast to int, so this extra replacement runs only for the enum member whose
        // value is zero.
        if ((int)Account.Instance2.Theme == 0)
        {
            priceText = priceText.Replace("spectrum", "storyAssetPackManager[i].environmentsFrontList[j] is null!");
        }

        // A text of 146 characters takes the plain one-button popup. A text of 147 or more takes
        // the recorded variant, which has its own title, screen id, height and last argument.
        if (priceText.Length < 147)
        {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().TranslateKey("id"), priceText, LocalizationManager2.GetInstance().GetText("Starting parallel download:"), UiScreenId.popupValentineOfferInfo, 1432f, 101);
        }
        else
        {
            CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.GetInstance().GetFormattedText(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnChoiceExtendedPanelSlideHidden")), priceText, LocalizationManager2.Instance.GetText("app42error"), UiScreenId.screenAvatar, 1932f, 70);
        }
    }

    /// <summary>
    /// descriptionRaised records which of the two heights was last applied, so SetRectTransform
    /// runs only when the button's visibility has changed. With the button visible and the flag
    /// set, the rect goes to 1305 and the flag clears. With the button hidden and the flag clear,
    /// it goes to 1661 and the flag sets. The other two combinations do nothing.
    /// </summary>
    void ToggleDescriptionLayout()
    {
        if (descriptionRaised)
        {
            if (buttonAction.gameObject.activeSelf)
            {
                LayoutHelper.SetRectTransform(textDescription.GetComponent<RectTransform>(), 1305f);
                descriptionRaised = false;
            }
        }
        else if (!buttonAction.gameObject.activeSelf)
        {
            LayoutHelper.SetRectTransform(textDescription.GetComponent<RectTransform>(), 1661f);
            descriptionRaised = true;
        }
    }
    public void OnPassSelected()
    {
        
    }

    /// <summary>
    /// Logs through LogSettingsEvent with the 6m id plus the pass type, then sets lastActionName
    /// before starting the gold purchase.
    /// </summary>
    void OnCdnHighAnalyticsClick()
    {
        FirebaseAnalyticsManager.RetrieveInstance().LogSettingsEvent(true, TelemetryEventCode.topmatchback6m28m.ToString(), ClientEventCode.cdnSigHigh.ToString(), AnalyticsEventId.dur6m.ToString() + ((int)passType).ToString(), true, false);
        lastActionName = "JJJ";
        InitPurchaseGold();
    }

    /// <summary>
    /// Resets hasShownState and puts refreshTimer 1286 past refreshInterval. It then draws the view
    /// once with UpdateView before subscribing, so the first view does not wait for an event. The
    /// empty event name is bound to NoOp.
    /// </summary>
    void InitializeListeners()
    {
        hasShownState = false;
        refreshTimer = refreshInterval + 1286f;
        UpdateView();
        EventDispatcher.Instance.Subscribe("", new UnityEngine.Events.UnityAction(NoOp));
        EventDispatcher.Instance.Subscribe("avatarcollectionssubrequired1", new UnityEngine.Events.UnityAction(OnApplicationFocusBasicSyncSuccess));
    }

    /// <summary>
    /// message must not be null, since its Length is read first. With an empty message, the key is
    /// just the count's digits; for example, count 3 looks up "3". Otherwise three tokens in a
    /// formatted template are replaced: a tag chosen by pass type (gold gets one AppConfig asset,
    /// every other type the other), then the message, then the count. The result is wrapped between
    /// fixed prefix and suffix strings.
    /// </summary>
    string BuildLabelText(int count, string message)
    {
        if (message.Length == 0)
        {
            return LocalizationManager2.CreateLoggedInstance().GetLocalizedText(message + count.ToString());
        }

        string passPopupTag = passType == PassProductType.goldGamePass ? AppConfig.Asset4EmojiIndex8 : AppConfig.Asset4EmojiIndex9;
        return "lcdp" + LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("ProfileItem2.OnProfileThemePreviewsEndReached(): theme ").Replace("OnCutsceneViewShow", passPopupTag).Replace("Npc id has been destroyed according to on demand data:", message).Replace("Loaded asset bundle:", count.ToString()) + "loungeresetconfirm";
    }

    /// <summary>
    /// Logs a promo event, then opens the product web link. Unlike the store handlers, it neither
    /// sets lastActionName nor starts a purchase.
    /// </summary>
    void OnGeoFailedClicked()
    {
        FirebaseAnalyticsManager.GetInstance().LogPromoEvent(true, TelemetryEventCode.srvGeoFailed.ToString(), ClientEventCode.daynotpublic.ToString(), AnalyticsEventId.progresstext1m.ToString() + ((int)passType).ToString(), true, true);
        OpenProductWebLink(")");
    }

    /// <summary>
    /// Clears lastActionName so InitPurchaseBoth starts with an empty action name, after logging a
    /// layer event.
    /// </summary>
    void OnPassCancelled()
    {
        FirebaseAnalyticsManager.LookupInstance().LogLayerEvent(false, TelemetryEventCode.changingmsg6mind.ToString(), ClientEventCode.dateExpiredPast.ToString(), AnalyticsEventId.progresstext1m.ToString() + ((int)passType).ToString(), true, false);
        lastActionName = "";
        InitPurchaseBoth();
    }

    /// <summary>
    /// Logs the web choice with the 12m id, then opens the resources popup for the web channel
    /// instead of purchasing directly.
    /// </summary>
    void OnWebPickClicked2()
    {
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickWeb.ToString(), AnalyticsEventId.dur12m.ToString() + ((int)passType).ToString(), false, false);
        OpenProductResourcesPopup("c_web");
    }

    /// <summary>
    /// Follows the same flow as the CDN handler: log, set lastActionName, then InitPurchaseGold. If
    /// passType's value were 2, the logged id would be the 6m name followed by "2".
    /// </summary>
    void OnStorePickClicked()
    {
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickStore.ToString(), AnalyticsEventId.dur6m.ToString() + ((int)passType).ToString(), false, false);
        lastActionName = "b";
        InitPurchaseGold();
    }

    /// <summary>
    /// Follows the same steps as ShowPassPopup2 but reads the hideAction slot. Gold uses
    /// GetPurchaseSlotValue and premium uses the Alt variant. It also fills the plus-time and HCFC
    /// tokens.
    /// </summary>
    void ShowPassDetailPopup()
    {
        string message = "";
        if (passType == PassProductType.goldGamePass)
        {
            message = LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(", " + GameBalance.Instance.GetPurchaseSlotValue(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.hideAction, Account.Instance2.CoinLimit == 0).ToString());
        }
        else if (passType == PassProductType.premiumGamePass)
        {
            message = LocalizationManager2.CreateLoggedInstance().TranslateKey("s" + GameBalance.GetInstance().GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.hideAction, Account.Instance2.CoinLimit == 1).ToString());
        }
        message = message.Replace("Critical error, could not load asset bundle:", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetErtValue((int)passType)) + LocalizationManager2.CreateLoggedInstance().GetLocalizedText("OnBackendValidateTransactionSuccess"));
        message = message.Replace("youreceived", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetPlusValue((int)passType)) + LocalizationManager2.GetInstance().GetDecoratedText("$REMOVESUPERMAPPING"));
        message = message.Replace("<space=-0.04em>", GameBalance.Instance.GetMfsValue((int)passType).ToString() ?? "CommonUserInterface.ShowProfileThemeSettings(): no popup wired, run ROMANCE/Debug/Public profile theme/Build theme settings popup");
        message = message.Replace("Starting parallel download:", " from " + GameBalance.Instance.GetShcdDifference((int)passType).ToString() + "");
        message = message.Replace("UpdateTopMatchData(): topMatchAnthology != currentAnthology.header.index", AppConfig.Asset2EmojiIndex108);
        message = message.Replace("mouse hit:", GameBalance.Instance.GetHcfcValue((int)passType).ToString() ?? "YourStory/FlagShadow");
        
        if ((int)Account.Instance2.Theme == 0)
        {
            message = message.Replace("socialfriendmatchtitle", "lgbtq");
        }

        // The length threshold here is 112 rather than 147, and each branch passes its own title,
        // screen id, height and offset.
        if (message.Length < 112)
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.GetInstance().TranslateKey("ert"), message, LocalizationManager2.GetInstance().GetDecoratedText("avatarcollectionstutor0body"), UiScreenId.popupFindMail, 1465f, 73);
        }
        else
        {
            CommonUserInterface.GetOrFindInstance().ShowGenericPopup(LocalizationManager2.Instance.GetPlainFormattedText(LocalizationManager2.Instance.TranslateKey("OnPurchasingNotInitialized")), message, LocalizationManager2.Instance.GetPlainFormattedText("app42error"), UiScreenId.popupPassInfo, 709f, -71);
        }
    }

    bool IsPassAvailable()
    {
        return false;
    }

    void OnPassClosed3()
    {

    }
}
