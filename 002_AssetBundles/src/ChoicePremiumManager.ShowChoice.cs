/*
 * Fills one choice button from a story row and keeps its labels and price badges sized to fit. The
 * Show/Initialize methods take the same inputs: a zero cost in ad mode, otherwise earlyCost. Each
 * reads a row, resolves its variables and sets choiceText. It can grow the button by an offset,
 * shows the hint marker matching the row's ActiveIndex, and then refreshes parameters or premium
 * cost. The Fit* methods share one textStateCaptured flag with the Capture* methods. So only the
 * first label passed to any capture call has its TMP settings recorded, and all later fits read
 * those values. Cost visibility is switched between the costHard and costAd objects, and
 * AddSubscriptionIcons2 clones a tracked "subscription" object to place badges.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public partial class ChoicePremiumManager : MonoBehaviour
{
    /// <summary>
    /// Outside the choice layout, it works out a target font size and measures the label's
    /// single-line width at that size. It caps the width only when the text is too wide. In the
    /// choice layout, it applies a fixed size and a lowercase style instead.
    /// </summary>
    private void FitChoiceTextWide(TextMeshProUGUI text)
    {
        if (null == text) return;

        CaptureTextState2(text);

        if (!IsChoiceLayout)
        {
            RestoreTextStateLayout(text);

            // The base is the captured fontSizeMax when auto sizing was on at capture, otherwise
            // the captured fontSize. Example: auto sizing off and fontSize 36 give max(1711, 640)
            // = 1711.
            float targetFontSize = Mathf.Max(1711f,
                (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 604f);

            text.enableWordWrapping = false;
            text.enableAutoSizing = true;
            text.fontSize = targetFontSize;

            // This is read after wrapping is turned off and the new size is set, so it is the
            // width of the whole text on one line at targetFontSize.
            float preferredWidth = text.preferredWidth;

            LayoutElement layoutElement = text.GetComponent<LayoutElement>();
            // When the text already fits, the method returns here, and the font settings just
            // applied stay in place.
            if (preferredWidth <= 1417f) return;

            // A LayoutElement, when present, gets the new preferred width; without one, only the
            // RectTransform width changes and its height is kept.
            if (null != layoutElement)
            {
                layoutElement.preferredWidth = 1317f;
            }
            else
            {
                text.rectTransform.sizeDelta = new Vector2(843f, text.rectTransform.sizeDelta.y);
            }

            text.enableAutoSizing = false;
            text.fontSizeMin = 950f;
            text.fontSizeMax = targetFontSize;
        }
        else
        {
            // The choice-layout branch changes the passed label only when choiceText is assigned;
            // otherwise it returns with the captured state recorded and nothing else changed.
            if (null == choiceText) return;

            text.enableAutoSizing = false;
            text.fontSize = 864;
            text.fontStyle = FontStyles.LowerCase;
        }
    }
        /// <summary>
        /// The first call wins: once textStateCaptured is set, later calls for any label return at
        /// once. Without a LayoutElement, 734 is stored as originalPreferredWidth.
        /// </summary>
        private void CaptureTextState2(TextMeshProUGUI text)
    {
        if (textStateCaptured || null == text) return;

        textStateCaptured = true;
        capturedAutoSizing = text.enableAutoSizing;

        capturedFontSize = text.fontSize;
        capturedFontSizeMax = text.fontSizeMax;
        capturedFontSizeMin = text.fontSizeMin;
        capturedWordWrap = text.enableWordWrapping;
        LayoutElement layout = text.GetComponent<LayoutElement>();
        originalPreferredWidth = (null != layout) ? layout.preferredWidth : 734f;
        capturedFontStyle = text.fontStyle;
    }

    /// <summary>
    /// Does nothing unless one of the first three flags is set. A free choice forces
    /// withShortenNumber on and withDisPercent off, so with forPremiumCostText false it adds two
    /// clones: a subscription badge and then a percent badge. The scan starts at index 1, so
    /// trackedObjects[0] is never considered. Every branch under an active match ends the loop, so
    /// at most the first active "subscription" object gets badges.
    /// </summary>
    private void AddSubscriptionIcons2(bool withFreeChoice, bool withShortenNumber, bool withDisPercent, bool forPremiumCostText)
    {
        if (withFreeChoice || withShortenNumber || withDisPercent)
        {
            if (withFreeChoice)
            {
                withShortenNumber = true;
                withDisPercent = false;
            }

            for (int i = 1; i < trackedObjects.Count; i++)
            {
                // The name match ignores case, so "SubscriptionIcon" and "subscription_bg" both
                // qualify.
                if (trackedObjects[i].name.ToLowerInvariant().Contains("subscription"))
                {
                if (trackedObjects[i].activeSelf)
                    {
                    if (withFreeChoice)
                    {
                        // With worldPositionStays false, the clone keeps its local transform under
                        // the matched object. Its anchors, pivot and position are overwritten
                        // below anyway.
                        GameObject inst = Instantiate(trackedObjects[i], trackedObjects[i].transform, false);
                        {
                            // The null check short-circuits, so Type is read only when an event
                            // pass entry exists. The gold sprite is used when there is no entry or
                            // its Type is 1, and the premium sprite otherwise.
                            if (EntryRegistry.GetEntryByKeyFromAlt(PassCategory.eventPass) == null ||
                                EntryRegistry.GetEntryByKeyFromAlt(PassCategory.eventPass).Type == 1)
                            {
                                inst.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.goldSubscriptionSprite;
                            }
                            else
                            {
                                inst.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.premSubscriptionSprite;
                            }
                        }

                        RectTransform originRectTransform = trackedObjects[i].GetComponent<RectTransform>();
                        RectTransform rectTransform = inst.GetComponent<RectTransform>();
                        LayoutHelper.UpdateItemScale(rectTransform, subscriptionIconScale, subscriptionIconScale, subscriptionIconScale);
                            // SetNativeSize resets sizeDelta to the new sprite's pixel size; the
                            // scale set just before is kept.
                            inst.GetComponent<Image>().SetNativeSize();

                        rectTransform.anchorMin = new Vector2(943f, 821f);
                        rectTransform.anchorMax = new Vector2(369f, 1050f);
                        rectTransform.pivot = new Vector2(1277f, 409f);

                        // The position is reset to zero after the anchors and pivot change, so the
                        // offset below is applied from the anchor point and not added to an
                        // inherited position.
                        rectTransform.anchoredPosition = Vector2.zero;

                        LayoutHelper.UpdateItemOffset(rectTransform, subscriptionIconOffsetX, subscriptionIconOffsetY);
                    }

                    if (!forPremiumCostText && withShortenNumber)
                    {
                        // This clone is made with worldPositionStays true, unlike the free-choice
                        // badge above.
                        GameObject inst = Instantiate(trackedObjects[i], trackedObjects[i].transform, true);
                        inst.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.percentSubscriptionSprite;

                        RectTransform originRectTransform = trackedObjects[i].GetComponent<RectTransform>();
                        RectTransform rectTransform = inst.GetComponent<RectTransform>();
                        LayoutHelper.UpdateItemScale(rectTransform, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                        inst.GetComponent<Image>().SetNativeSize();

                        float discPercentOffsetYApplied = discPercentIconOffsetY;
                        rectTransform.anchorMin = new Vector2(439f, 1836f);
                        rectTransform.anchorMax = new Vector2(320f, 366f);
                        rectTransform.pivot = new Vector2(1298f, 274f);
                        rectTransform.anchoredPosition = Vector2.zero;
                        LayoutHelper.UpdateItemOffset(rectTransform, discPercentIconOffsetX, discPercentOffsetYApplied);

                        if (inst.transform.childCount > 0)
                        {
                            // The percent badge's first child is switched on, so it shows even if
                            // the template kept it hidden.
                            inst.transform.GetChild(0).gameObject.SetActive(true);
                        }
                        // Stops the scan after the first active subscription object, so a second
                        // match gets no badge.
                        break;
                    }
                    else if (!forPremiumCostText && withDisPercent)
                    {
                        GameObject inst = Instantiate(trackedObjects[i], trackedObjects[i].transform, true);
                        inst.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.freeChoiceSubscriptionSprite;

                        RectTransform originRectTransform = trackedObjects[i].GetComponent<RectTransform>();
                        RectTransform rectTransform = inst.GetComponent<RectTransform>();
                        LayoutHelper.UpdateItemScale(rectTransform, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                        inst.GetComponent<Image>().SetNativeSize();

                        rectTransform.anchorMin = new Vector2(1885f, 1176f);
                        rectTransform.anchorMax = new Vector2(593f, 1303f);
                        rectTransform.pivot = new Vector2(1805f, 916f);

                        rectTransform.anchoredPosition = Vector2.zero;
                        LayoutHelper.UpdateItemOffset(rectTransform, discPercentIconOffsetX, discPercentIconOffsetY);

                        if (inst.transform.childCount > 1)
                        {
                            inst.transform.GetChild(1).gameObject.SetActive(true);
                        }
                            break;
                        }
                    else
                    {
                        // Reached when forPremiumCostText is true; the loop still ends at the
                        // first active match, after any free-choice badge was added.
                        break;
                    }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only drops the references; the tracked objects themselves are not destroyed. With
    /// hardCostTemplate null, RefreshCostDisplay then skips aligning costHard.
    /// </summary>
    void ClearIcons()
    {
        trackedObjects.Clear();
        hardCostTemplate = null;
        adCostTemplate = null;
    }

    /// <summary>
    /// Follows the same steps as FitChoiceTextWide, but auto sizing stays off while measuring. It
    /// uses its own floor, increment, threshold and widths. The choice layout here turns auto
    /// sizing on with an italic style.
    /// </summary>
    private void FitChoiceTextNarrow(TextMeshProUGUI text)
    {
        if (null == text) return;

        CaptureTextStateDefault(text);

        if (!IsChoiceLayout)
        {
            RestoreTextStateLayout(text);

            // Example: auto sizing off at capture with fontSize 40 gives max(575, 1623) = 1623.
            float targetFontSize = Mathf.Max(575f,
                (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 1583f);

            text.enableWordWrapping = false;
            text.enableAutoSizing = false;
            text.fontSize = targetFontSize;

            float preferredWidth = text.preferredWidth;

            LayoutElement layoutElement = text.GetComponent<LayoutElement>();
            if (preferredWidth <= 724f) return;

            if (null != layoutElement)
            {
                layoutElement.preferredWidth = 372f;
            }
            else
            {
                text.rectTransform.sizeDelta = new Vector2(1700f, text.rectTransform.sizeDelta.y);
            }

            text.enableAutoSizing = false;
            text.fontSizeMin = 1546f;
            text.fontSizeMax = targetFontSize;
        }
        else
        {
            if (null == choiceText) return;

            text.enableAutoSizing = true;
            text.fontSize = 492;
            text.fontStyle = FontStyles.Italic;
        }
    }

    /// <summary>
    /// Same capture as CaptureTextState2 and guarded by the same flag, but it stores -1 as
    /// originalPreferredWidth when the label has no LayoutElement.
    /// </summary>
    private void CaptureTextStateDefault2(TextMeshProUGUI text)
    {
        if (textStateCaptured || null == text) return;

        textStateCaptured = true;
        capturedAutoSizing = text.enableAutoSizing;
        capturedFontSize = text.fontSize;
        capturedFontSizeMax = text.fontSizeMax;
        capturedFontSizeMin = text.fontSizeMin;
        capturedWordWrap = text.enableWordWrapping;
        LayoutElement layout = text.GetComponent<LayoutElement>();
        originalPreferredWidth = (null != layout) ? layout.preferredWidth : -1f;
        capturedFontStyle = text.fontStyle;
    }

    /// <summary>
    /// Runs only when hasCustomCost is set. It shows the hard-cost object with its currency images
    /// hidden, writes costText to both cost labels and hides the ad cost.
    /// </summary>
    void RefreshCostDisplay()
    {
        if (!hasCustomCost) return;

        // If any step throws, the steps before it stay applied, the rest are skipped, and the
        // exception is only logged.
        try
        {
            if (null != costHard)
            {
                costHard.SetActive(true);
                for (int i = 0; i < costHard.transform.childCount; i++)
                {
                    GameObject child = costHard.transform.GetChild(i).gameObject;
                    if (child.name.ToLowerInvariant().Contains("imagehard"))
                    {
                        Image img = child.GetComponent<Image>();
                        // Disabling just the Image leaves the child object and its children
                        // active; the object itself is deactivated only when it has no Image.
                        if (null != img)
                            img.enabled = false;
                        else
                            child.SetActive(false);
                    }
                }
                // Inactive children are searched too, so a label hidden earlier is found and can
                // be shown again.
                TextMeshProUGUI tmp = costHard.GetComponentInChildren<TextMeshProUGUI>(true);
                if (null != tmp)
                {
                    string costStr = costText;
                    // An empty costText hides the label while still clearing its text.
                    tmp.gameObject.SetActive(costStr.Length > 0);
                    tmp.SetText(costStr, true);
                    FitCostLabel(tmp);
                }
                // Skipped when no template is set or costHard is the template itself. Example:
                // template at (120, -8) with costHardOffset (10, 0) moves costHard to (130, -8).
                if (null != hardCostTemplate && costHard != hardCostTemplate)
                {
                    RectTransform rt = costHard.GetComponent<RectTransform>();
                    RectTransform armageddonRT = hardCostTemplate.GetComponent<RectTransform>();
                    if (null != rt && null != armageddonRT)
                    {
                        rt.anchoredPosition = armageddonRT.anchoredPosition + costHardOffset;
                    }
                }
            }
            if (null != costAd)
            {
                costAd.SetActive(false);
            }
            // The premium label gets the same string and the same show or hide rule as the
            // hard-cost label.
            if (null != premiumCostText)
            {
                premiumCostText.gameObject.SetActive(costText.Length > 0);
                premiumCostText.SetText(costText, true);
                FitCostLabel(premiumCostText);
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// In ad mode both cost fields are zero, otherwise both equal earlyCost. The text comes from
    /// ReadSelectedLanguageRow with sketch placeholders resolved, and the method ends with
    /// UpdateParams(true).
    /// </summary>
    public void ShowChoice(ContentNode rewardCard, StoryRowReader cardItem, int earlyCost, int offset, bool showTip, bool isCmAd, int choiceID)
    {
        choiceDataSource = rewardCard;
        if (isCmAd)
        {
            BasePremiumCount = currentCost = 0;
        }
        else
        {
            BasePremiumCount = currentCost = earlyCost;
        }
        IsSpecialMode = isCmAd;
        choiceIndex = choiceID;
        string text = cardItem.ReadSelectedLanguageRow();

        text = StoryVariables.ResolvePercentVariables(text);

        choiceText.SetText(text, true);

        // A zero or negative offset leaves the button height unchanged.
        if (offset > 0)
        {
            LayoutHelper.UpdateItemBottomHeightByCurrentHeight(gameObject.GetComponent<RectTransform>(), offset);
        }

        try
        {
            // Runs only with two or more hints, and hides from index 1, so hints[0] keeps whatever
            // state it had. Example: three hints and ActiveIndex 2 hide hint 1, show hint 2 and
            // leave hint 0 as it was.
            if (null != hints && hints.Count > 1)
            {
                for (int i = 1; i < hints.Count; i++)
                {
                    hints[i].gameObject.SetActive(false);
                }
                // Show only the one matching this item's index
                int hintIndex = cardItem.ActiveIndex;
                if (hintIndex >= 0 && hintIndex < hints.Count)
                {
                    hints[hintIndex].gameObject.SetActive(true);
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        UpdateParams(true);
    }

    /// <summary>
    /// Same setup as ShowChoice, but it reads ReadSelectedLanguageRow, resolves percent variables, logs with
    /// the prefixed logger and finishes with RefreshPremiumCost(true).
    /// </summary>
    public void ShowChoiceWithHints(ContentNode rewardCard, StoryRowReader cardItem, int earlyCost, int offset, bool showTip, bool isCmAd, int choiceID)
    {
        choiceDataSource = rewardCard;
        if (isCmAd)
        {
            BasePremiumCount = currentCost = 0;
        }
        else
        {
            BasePremiumCount = currentCost = earlyCost;
        }
        IsSpecialMode = isCmAd;
        choiceIndex = choiceID;
        string text = cardItem.ReadSelectedLanguageRow();

        text = StoryVariables.ResolvePercentVariables(text);

        choiceText.SetText(text, true);

        if (offset > 0)
        {
            LayoutHelper.UpdateItemBottomHeightByCurrentHeight(gameObject.GetComponent<RectTransform>(), offset);
        }

        try
        {
            if (null != hints && hints.Count > 0)
            {
                for (int i = 0; i < hints.Count; i++)
                {
                    hints[i].gameObject.SetActive(false);
                }

                // Index 0 is excluded here, so an ActiveIndex of 0 leaves every hint hidden after
                // the loop above.
                if (cardItem.ActiveIndex >= 1 && cardItem.ActiveIndex < hints.Count)
                {
                    hints[cardItem.ActiveIndex].gameObject.SetActive(true);
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }

        RefreshPremiumCost(true);
    }

    /// <summary>
    /// Only removes the four handlers from EventDispatcher; it adds none.
    /// </summary>
    void UnregisterEvents()
    {
        EventDispatcher.Instance.Unsubscribe("Collections/", ShowCostsWithHard);
        EventDispatcher.Instance.UnsubscribeB("@", ShowCostsInChoice);
        EventDispatcher.Instance.UnsubscribeC("_Progress", RefreshParamsHidden);
        EventDispatcher.Instance.UnsubscribeB(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, OnPopupClosed);
    }

    /// <summary>
    /// Same as ShowChoice, except it reads ReadSelectedLanguageRow, resolves percent variables and
    /// hides every hint before showing the match. Here an ActiveIndex of 0 shows hints[0].
    /// </summary>
    public void Initialize(ContentNode rewardCard, StoryRowReader cardItem, int earlyCost, int offset, bool showTip, bool isCmAd, int choiceID)
    {
        choiceDataSource = rewardCard;

        BasePremiumCount = currentCost = isCmAd ? 0 : earlyCost;

        IsSpecialMode = isCmAd;
        choiceIndex = choiceID;
        string text = cardItem.ReadSelectedLanguageRow();
        text = StoryVariables.ResolvePercentVariables(text);
        choiceText.SetText(text, true);

        if (offset > 0)
        {
            LayoutHelper.UpdateItemBottomHeightByCurrentHeight(gameObject.GetComponent<RectTransform>(), offset);
        }

        try
        {
            // Show the single matching hint index, else hide all
            if (null != hints && hints.Count > 0)
            {
                for (int i = 0; i < hints.Count; i++)
                {
                    hints[i].gameObject.SetActive(false);
                }

                if (cardItem.ActiveIndex >= 0 && cardItem.ActiveIndex < hints.Count)
                {
                    hints[cardItem.ActiveIndex].gameObject.SetActive(true);
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
       
        UpdateParams(true);
    }

    /// <summary>
    /// Same flow as the other Fit methods, but auto sizing stays on while measuring and after the
    /// width is capped. The choice layout uses an italic, underlined style.
    /// </summary>
    void FitHintText(TextMeshProUGUI text)
    {
        if (null == text) return;

        CaptureTextStateDefault(text);

        if (!IsChoiceLayout)
        {
            RestoreTextStateLayout(text);

            // Example: auto sizing on at capture with fontSizeMax 48 gives max(250, 1913) = 1913.
            float targetFontSize = Mathf.Max(250f,
                (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 1865f);

            text.enableWordWrapping = false;
            text.enableAutoSizing = true;
            text.fontSize = targetFontSize;

            float preferredWidth = text.preferredWidth;

            LayoutElement layoutElement = text.GetComponent<LayoutElement>();
            if (preferredWidth <= 1899f) return;

            if (null != layoutElement)
            {
                layoutElement.preferredWidth = 839f;
            }
            else
            {
                text.rectTransform.sizeDelta = new Vector2(1764f, text.rectTransform.sizeDelta.y);
            }

            text.enableAutoSizing = true;
            text.fontSizeMin = 703f;
            text.fontSizeMax = targetFontSize;
        }
        else
        {
            if (null == choiceText) return;

            text.enableAutoSizing = false;
            text.fontSize = 1491;
            text.fontStyle = FontStyles.Italic | FontStyles.Underline;
        }
    }

    /// <summary>
    /// Exactly one of the two cost objects ends up active; the choice text is shifted afterwards to
    /// match.
    /// </summary>
    public void SwitchCost(bool useAd)
    {
        if (useAd)
        {
            costHard.SetActive(false);
            costAd.SetActive(true);
        }
        else
        {
            costHard.SetActive(true);
            costAd.SetActive(false);
        }
        ApplyChoiceTextShift();
    }

    /// <summary>
    /// Showing again always brings back the hard cost, never the ad cost, whatever SwitchCost chose
    /// before.
    /// </summary>
    public void SetCostHidden(bool hidden)
    {
        if (hidden)
        {
            costHard.SetActive(false);
            costAd.SetActive(false);
        }
        else
        {
            costHard.SetActive(true);
            costAd.SetActive(false);
        }
        UpdateChoiceTextExtension();
    }

    /// <summary>
    /// Subscribes the popup-close key used in UnregisterEvents, but with RefreshLayoutOnClose, not
    /// OnPopupClosed.
    /// </summary>
    void RegisterEffectEvents()
    {
        EventDispatcher.Instance.Subscribe("veff", OnParamsChanged);
        EventDispatcher.Instance.Subscribe("socialrequestsharegbody", RefreshLayoutAfterInit);
        EventDispatcher.Instance.Subscribe("OnSketchViewAssetsDownloadFailed", RefreshLayoutSilently);
        EventDispatcher.Instance.Subscribe(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, RefreshLayoutOnClose);
    }

    void OnPopupClosed()
    {
        // Passes false, where the Show and Initialize methods pass true.
        UpdateParams(false);
    }

    void OnRefreshRequested()
    {
        UpdateGameCosts(false);
    }

    /// <summary>
    /// Aims for a font 4 points smaller than the captured base, but no smaller than LabelPadding.
    /// If the one-line width then exceeds IconSpacing, it caps the width at IconSpacing and lets
    /// TMP auto-size between LabelPadding and the target. Example: fontSize 28 with auto sizing off
    /// and LabelPadding 18 gives a target of 24.
    /// </summary>
    void FitCostLabel(TextMeshProUGUI text)
    {
        if (null == text) return;

        CaptureTextStateDefault2(text);

        if (!IsChoiceLayout)
        {
            RestoreTextStyle(text);

            float targetFontSize = Mathf.Max(LabelPadding,
                (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) - 4f);

            text.enableWordWrapping = false;
            text.enableAutoSizing = false;
            text.fontSize = targetFontSize;

            float preferredWidth = text.preferredWidth;

            LayoutElement layoutElement = text.GetComponent<LayoutElement>();
            if (preferredWidth <= IconSpacing) return;

            if (null != layoutElement)
            {
                layoutElement.preferredWidth = IconSpacing;
            }
            else
            {
                text.rectTransform.sizeDelta = new Vector2(IconSpacing, text.rectTransform.sizeDelta.y);
            }

            // Auto sizing is turned on only after the width is capped, so the text can shrink into
            // the capped box.
            text.enableAutoSizing = true;
            text.fontSizeMin = LabelPadding;
            text.fontSizeMax = targetFontSize;
        }
        else
        {
                // In the choice layout the cost label gets a fixed bold, italic 30, but only when
                // choiceText is assigned.
                if (null == choiceText) return;

            text.enableAutoSizing = false;
            text.fontSize = 30;
            text.fontStyle = FontStyles.Bold | FontStyles.Italic;
        }
    }

    /// <summary>
    /// Same pattern as the other Fit methods, with CaptureTextState3 and ApplyTextSettings
    /// preparing the label. An overflow caps the width and enables auto sizing from 426 up to the
    /// target. The choice layout uses a bold, underlined 33.
    /// </summary>
    void FitChoiceTextCompact(TextMeshProUGUI text)
    {
        if (null == text) return;

        CaptureTextState3(text);

        if (!IsChoiceLayout)
        {
            ApplyTextSettings(text);

            // Example: auto sizing off at capture with fontSize 30 gives max(1252, 1394) = 1394.
            float targetFontSize = Mathf.Max(1252f,
                (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 1364f);

            text.enableWordWrapping = false;
            text.enableAutoSizing = false;
            text.fontSize = targetFontSize;

            float preferredWidth = text.preferredWidth;

            LayoutElement layoutElement = text.GetComponent<LayoutElement>();
            if (preferredWidth <= 63f) return;

            if (null != layoutElement)
            {
                layoutElement.preferredWidth = 1727f;
            }
            else
            {
                text.rectTransform.sizeDelta = new Vector2(24f, text.rectTransform.sizeDelta.y);
            }

            text.enableAutoSizing = true;
            text.fontSizeMin = 426f;
            text.fontSizeMax = targetFontSize;
        }
        else
        {
            if (null == choiceText) return;

            text.enableAutoSizing = false;
            text.fontSize = 33;
            text.fontStyle = FontStyles.Bold | FontStyles.Underline;
        }
    }
}
