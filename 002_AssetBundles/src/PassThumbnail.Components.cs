/*
 * Builds the text and button state of one pass card for the premium and gold pass types, and opens
 * the info and duration popups for that card. UpdateComponents looks up the pass in the entry
 * registry and takes one of two branches. If the pass is not found, it shows prices and benefit
 * values from balance data with the buy button visible. If it is found, it shows the owned pass's
 * own values and a renewal or expiry footer. Both branches fill a localized template by replacing
 * fixed placeholder tokens, then force an immediate refresh. The other members read the same
 * passType to choose localization keys, emoji and popup variants.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;
using System.Runtime.CompilerServices;

public partial class PassThumbnail : MonoBehaviour
{
    #region Methods

    /// <summary>
    /// Only premiumPass and goldGamePass build any text here. For any other passType, only the
    /// refresh timer reset and the direct Update call run.
    /// </summary>
    public void UpdateComponents()
    {
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            // The registry is queried on every call, so currentPass changes as soon as the pass is
            // bought or removed. A null result selects the not-owned branch below.
            currentPass = EntryRegistry.FindEntryByStringKey(GameBalance.Instance.GetGpskuWithSuffix((int)passType));
            activeGamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
            string text = "";

            if (currentPass == null)
            {
                if (passType == PassProductType.premiumGamePass)
                {
                    // The template key ends with the incentive-ad multiplier from balance data.
                    // For example, a multiplier of 2 selects "passpremiumlockeddescX2", so each
                    // multiplier value needs its own localized entry. The last argument is true
                    // only when CoinLimit is 1.
                    text = LocalizationManager2.Instance.GetLocalizedText("passpremiumlockeddescX" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
                }
                else
                {
                    text = LocalizationManager2.Instance.GetLocalizedText("passgoldlockeddescX" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
                }

                // When CoinLimit is 1 and balance reports a difference for this value,
                // Asset4EmojiIndex11 is added after the bold number. Otherwise the number appears
                // bold on its own. The same pattern repeats for undos and discount.
                if (1 == Account.Instance2.CoinLimit
                && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpChoicesCount))
                {
                    text = text.Replace("AAA", AppConfig.Asset4EmojiIndex3);
                    text = text.Replace("XXX", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpChoicesCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    text = text.Replace("AAA", AppConfig.Asset4EmojiIndex3);
                    text = text.Replace("XXX", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpChoicesCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>");
                }

                if (1 == Account.Instance2.CoinLimit
                && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpUndosCount))
                {
                    text = text.Replace("BBB", AppConfig.Asset4EmojiIndex2);
                    text = text.Replace("YYY", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpUndosCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    text = text.Replace("BBB", AppConfig.Asset4EmojiIndex2);
                    text = text.Replace("YYY", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpUndosCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>");
                }

                if (1 == Account.Instance2.CoinLimit
                && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpEndDiscount))
                {
                    text = text.Replace("CCC", AppConfig.Asset4EmojiIndex0);
                    // The discount is written as a percentage inside the bold tags. For example, a
                    // value of 15 becomes "<b>15%</b>".
                    text = text.Replace("ZZZ", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpEndDiscount, 1 == Account.Instance2.CoinLimit).ToString() + "%</b>" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    text = text.Replace("CCC", AppConfig.Asset4EmojiIndex0);
                    text = text.Replace("ZZZ", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpEndDiscount, 1 == Account.Instance2.CoinLimit).ToString() + "%</b>");
                }

                // These tokens are filled the same way in both branches, because they come from
                // balance data for the pass type and not from the owned entry.
                text = text.Replace("DDD", AppConfig.Asset4EmojiIndex1);
                text = text.Replace("EEE", AppConfig.Asset4EmojiIndex4);
                // The duration is formatted by FormatDurationHoursMinutes and then given the
                // localized "hoursshort" suffix.
                text = text.Replace("JJJ", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetErtValue((int)passType)) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
                text = text.Replace("KKK", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetSrtValue((int)passType)) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
                text = text.Replace("LLL", "" + GameBalance.Instance.GetMfsValue((int)passType));
                text = text.Replace("MMM", "" + GameBalance.Instance.GetShcdDifference((int)passType) + "%");
                text = text.Replace("NNN", AppConfig.Asset2EmojiIndex108 + GameBalance.Instance.GetHcfcValue((int)passType));

                // III takes a different emoji for each pass type: Asset4EmojiIndex9 for premium
                // and Asset4EmojiIndex8 for gold.
                if (passType == PassProductType.premiumGamePass)
                {
                    text = text.Replace("III", AppConfig.Asset4EmojiIndex9);
                }
                else if (passType == PassProductType.goldGamePass)
                {
                    text = text.Replace("III", AppConfig.Asset4EmojiIndex8);
                }

                textDescription.SetText(text);
                textDescription.text = text;

                // A pass that is not owned always shows the buy button. ToggleDescriptionOffset
                // runs after each change to the button's visibility.
                buttonAction.gameObject.SetActive(true);
                ToggleDescriptionOffset();

                // The price line uses its own template, so replacing YYY here has no link to the
                // undos token YYY in the description.
                text = LocalizationManager2.Instance.GetLocalizedText("passpricetitle");
                text = text.Replace("YYY", GetLocalizedCostData(GameBalance.Instance.GetGpskuWithSuffix((int)passType)));

                textButtonAction.SetText(text);
                textButtonAction.text = text;

                // The timer and footer describe an owned pass only, so they are hidden while it is
                // not owned.
                textTimer.gameObject.SetActive(false);
                textFooter.gameObject.SetActive(false);
            }
            else
            {
                // The owned branch uses the "unlocked" template keys, still chosen by the balance
                // multiplier.
                if (passType == PassProductType.premiumGamePass)
                {
                    text = LocalizationManager2.Instance.GetLocalizedText("passpremiumunlockeddescX" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
                }
                else
                {
                    text = LocalizationManager2.Instance.GetLocalizedText("passgoldunlockeddescX" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
                }

                if (1 == Account.Instance2.CoinLimit
                && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpChoicesCount))
                {
                    text = text.Replace("AAA", AppConfig.Asset4EmojiIndex3);
                    // Once owned, the counts shown come from the pass entry itself (Choices,
                    // Undos, Discount) instead of from balance data. The emoji marker still
                    // depends on CoinLimit and the balance difference.
                    text = text.Replace("XXX", "<b>" + currentPass.Choices.ToString() + "</b>" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    text = text.Replace("AAA", AppConfig.Asset4EmojiIndex3);
                    text = text.Replace("XXX", "<b>" + currentPass.Choices.ToString() + "</b>");
                }

                if (1 == Account.Instance2.CoinLimit
                && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpUndosCount))
                {
                    text = text.Replace("BBB", AppConfig.Asset4EmojiIndex2);
                    text = text.Replace("YYY", "<b>" + currentPass.Undos.ToString() + "</b>" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    text = text.Replace("BBB", AppConfig.Asset4EmojiIndex2);
                    text = text.Replace("YYY", "<b>" + currentPass.Undos.ToString() + "</b>");
                }

                if (1 == Account.Instance2.CoinLimit
                && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpEndDiscount))
                {
                    text = text.Replace("CCC", AppConfig.Asset4EmojiIndex0);
                    text = text.Replace("ZZZ", "<b>" + currentPass.Discount.ToString() + "%</b>" + AppConfig.Asset4EmojiIndex11);
                }
                else
                {
                    text = text.Replace("CCC", AppConfig.Asset4EmojiIndex0);
                    text = text.Replace("ZZZ", "<b>" + currentPass.Discount.ToString() + "%</b>");
                }

                text = text.Replace("DDD", AppConfig.Asset4EmojiIndex1);
                text = text.Replace("EEE", AppConfig.Asset4EmojiIndex4);
                text = text.Replace("JJJ", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetErtValue((int)passType)) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
                text = text.Replace("KKK", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetSrtValue((int)passType)) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
                text = text.Replace("LLL", "" + GameBalance.Instance.GetMfsValue((int)passType));
                text = text.Replace("MMM", "" + GameBalance.Instance.GetShcdDifference((int)passType) + "%");
                text = text.Replace("NNN", AppConfig.Asset2EmojiIndex108 + GameBalance.Instance.GetHcfcValue((int)passType));

                if (passType == PassProductType.premiumGamePass)
                {
                    text = text.Replace("III", AppConfig.Asset4EmojiIndex9);
                }
                else if (passType == PassProductType.goldGamePass)
                {
                    text = text.Replace("III", AppConfig.Asset4EmojiIndex8);
                }

                textDescription.SetText(text);
                textDescription.text = text;

                text = LocalizationManager2.Instance.GetLocalizedText("passpricetitle");
                text = text.Replace("YYY", GetLocalizedCostData(GameBalance.Instance.GetGpskuWithSuffix((int)passType)));

                textButtonAction.SetText(text);
                textButtonAction.text = text;

                // A pass with time left hides the buy button and shows the timer and footer.
                // Renewal is checked first, so an entry with both auto and manual time shows the
                // renewal notice.
                if (currentPass.HasAnyTimeLeft())
                {
                    buttonAction.gameObject.SetActive(false);
                    ToggleDescriptionOffset();
                    textTimer.gameObject.SetActive(true);
                    textFooter.gameObject.SetActive(true);

                    if (currentPass.HasAutoTimeLeft())
                    {
                        text = LocalizationManager2.Instance.GetLocalizedText("passrenewsinshort");
                        // The seconds until automatic renewal are formatted as whole days into
                        // XXX.
                        text = text.Replace("XXX", GameUtils.FormatDaysOnly(currentPass.GetAutoTimerSeconds()));

                        textFooter.SetText(text);
                        textFooter.text = text;
                    }
                    else if (currentPass.HasManualTime())
                    {
                        text = LocalizationManager2.Instance.GetLocalizedText("passexpiresinshort");
                        // For manual time, the count from GetManualTimerCount is formatted with
                        // the same days-only formatter.
                        text = text.Replace("XXX", GameUtils.FormatDaysOnly(currentPass.GetManualTimerCount()));

                        textFooter.SetText(text);
                        textFooter.text = text;
                    }
                }
                else
                {
                    // An owned entry with no time left goes back to the purchasable layout, with
                    // the buy button visible and the timer and footer hidden.
                    buttonAction.gameObject.SetActive(true);
                    ToggleDescriptionOffset();
                    textTimer.gameObject.SetActive(false);
                    textFooter.gameObject.SetActive(false);
                }
            }
        }

        // Puts refreshTimer past refreshInterval and then runs Update once right away, instead of
        // waiting for the next frame.
        refreshTimer = refreshInterval + 1.0f;

        Update();
    }

    /// <summary>
    /// Returns a duration label for a number of months or units given by value. An empty startTitle
    /// returns a plain localized key, such as "gamepassduration6" for 6.
    /// </summary>
    string BuildDurationLabel(int value, string startTitle)
    {
        if (startTitle.Length == 0)
        {
            return LocalizationManager2.Instance.GetLocalizedText("gamepassduration" + value.ToString());
        }

        // With a non-empty startTitle, the button template gets the pass-type emoji in XXX,
        // startTitle in YYY and the value in ZZZ. The whole label is wrapped in <nobr> so it stays
        // on one line.
        string name = passType == PassProductType.goldGamePass ? AppConfig.Asset4EmojiIndex8 : AppConfig.Asset4EmojiIndex9;
        return "<nobr>" + LocalizationManager2.Instance.GetLocalizedText("gamepassdurationbutton").Replace("XXX", name).Replace("YYY", startTitle).Replace("ZZZ", value.ToString()) + "</nobr>";
    }

    public void OnLoungeUnavailable()
    {
    }

    #endregion



    #region Misc

    string lastActionName = "";

    #endregion

    #region Component callers

    private void Start()
    {

    }

    public void PurchaseProductWeb()
    {
        // Only the two pass types handled in UpdateComponents can start a web purchase. For any
        // other type, this method does nothing.
        if (passType == PassProductType.premiumGamePass || passType == PassProductType.goldGamePass)
        {
            // The four-button chooser is only offered when the web variant resources are ready.
            // Otherwise the base product popup opens directly.
            if (AreWebResourcesReady())
            {
                // The four options are 1, 3, 6 and 12. Only the 1 option has an empty suffix,
                // while the others use the "a_web", "b_web" and "c_web" suffixes. The click, pick
                // and dismiss handlers are passed in the order the popup API expects.
                CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(LocalizationManager2.Instance.GetLocalizedText("gamepassdurationtitle"), LocalizationManager2.Instance.GetLocalizedText("gamepassdurationbody"),
                GetLocalizedLabel(1, ""),
                GetLocalizedLabel(3, "a_web"),
                GetLocalizedLabel(6, "b_web"),
                GetLocalizedLabel(12, "c_web"),
                LogPurchaseClicked, TrackWebDurationPick,
                OnWebPickClicked, OnWebPickClicked2, OnPopupDismissed,
                UiScreenId.popupGamePassDuration, 0.0f, 28);
            }
            else
            {
                // The fallback logs the reason and then opens the resources popup with an empty
                // suffix.
                GameUtils.LogDebugIfEnabledFlag("PassThumbnail.PurchaseProductWeb(): duration variant rows unavailable, falling back to the base product.");
                OpenProductResourcesPopup("");
            }
        }
    }

    public void OnInfoClick()
    {
        string text = "";

        // The info text key has the same multiplier suffix as the card description. For a pass
        // type other than these two, text stays empty.
        if (passType == PassProductType.premiumGamePass)
        {
            text = LocalizationManager2.Instance.GetLocalizedText("passinfobtndesc0X" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
        }
        else if (passType == PassProductType.goldGamePass)
        {
            text = LocalizationManager2.Instance.GetLocalizedText("passinfobtndesc1X" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)passType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
        }

        // With Theme 0, every occurrence of one fixed token in the text is replaced by another
        // before display.
        if (Account.Instance2.Theme == 0)
        {
            text = text.Replace("ffd496", "23819D");
        }

        // The final popup argument depends on text length: under 750 gives 23, under 850 gives 22,
        // under 950 gives 21, and longer gives 20. For example, a 900-character text gets 21.
        // Empty text falls in the first band.
        if (text.Length < 750)
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), text, LocalizationManager2.Instance.GetLocalizedText("continue"), ShowPassInfoPopup2, UiScreenId.popupEnergyHint, 0.0f, 23);
        }
        else if (text.Length < 850)
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), text, LocalizationManager2.Instance.GetLocalizedText("continue"), ShowPassInfoPopup2, UiScreenId.popupEnergyHint, 0.0f, 22);
        }
        else if (text.Length < 950)
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), text, LocalizationManager2.Instance.GetLocalizedText("continue"), ShowPassInfoPopup2, UiScreenId.popupEnergyHint, 0.0f, 21);
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), text, LocalizationManager2.Instance.GetLocalizedText("continue"), ShowPassInfoPopup2, UiScreenId.popupEnergyHint, 0.0f, 20);
        }
    }

    public void OnPurchasingViewLeave()
    {
    }

    string BuildLocalizedCost(int value, string startTitle)
    {
        // The cost key is the pass's info-button title text joined with startTitle. Its localized
        // cost and the value are passed on to BuildCardText.
        return BuildCardText(value, GetLocalizedCostData(GameBalance.Instance.GetPassInfoBtnTitleText((int)passType) + startTitle));
    }

    #endregion
}
