/*
 * Adjusts a premium choice button's layout in three ways. Two near-parallel routines pass the
 * choice text's RectTransform and signed multiples of its extension fields to
 * LayoutHelper.ExtendRight, picking the amounts from which cost object (hard or ad) is active and
 * from currentCost, and record what they applied in choiceTextExtensionState and
 * choiceTextExtraShifted. Three fitting routines call a capture helper and then either restyle a
 * label for the choice layout or enlarge it, measure its preferredWidth and cap its width;
 * SaveTextState and the two restore routines share the captured* fields. Badge spawning scans
 * trackedObjects, so FindAllObjectsInChildren must fill that list first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class ChoicePremiumManager : MonoBehaviour
{
    /// <summary>
    /// Picks a branch from which cost object is showing. The hard branch runs when
    /// choiceTextRightMaxExtension is positive and costHard is active. Otherwise the ad branch runs
    /// only when the extension exceeds 1 and costAd is active, and every other case returns
    /// untouched. Any exception is logged rather than rethrown, so a failure part way through
    /// leaves the adjustments made so far in place.
    /// </summary>
    private void ApplyChoiceTextExtension()
    {
        try
        {
            if (choiceTextRightMaxExtension > 0 && costHard.activeSelf)
            {
                // Looked up from choiceText on every call; if choiceText is null, this throws and
                // the catch block below handles it.
                RectTransform component = ((Component)choiceText).GetComponent<RectTransform>();
                // With premiumCostText hidden, this block adjusts and returns; the steps after it
                // run only while the premium cost label is visible.
                if (!((Component)premiumCostText).gameObject.activeSelf)
                {
                    // A state of 0 passes the positive max extension and sets
                    // choiceTextExtensionState to 1.
                    if (choiceTextExtensionState == 0)
                    {
                        LayoutHelper.ExtendRight(component, choiceTextRightMaxExtension);
                        choiceTextExtensionState = 1;
                    }
                    // Acts only when choiceTextExtraShifted is 1, and the amount follows
                    // currentCost: -200 is below -128 and passes seven negative per-character
                    // steps, -100 passes one negative step, -10 passes nothing. The flag is
                    // cleared in all three cases.
                    if (choiceTextExtraShifted == 1)
                    {
                        if (currentCost < -128)
                        {
                            LayoutHelper.ExtendRight(component, -choiceTextRightExtraExtensionPerChar * 7);
                        }
                        else if (currentCost < -47)
                        {
                            LayoutHelper.ExtendRight(component, -choiceTextRightExtraExtensionPerChar);
                        }
                        choiceTextExtraShifted = 0;
                    }
                    // Returning here keeps the visible-label adjustments below from also running.
                    return;
                }
                // With the label visible and the state at 1, the negative max extension is passed
                // and the state returns to 0.
                if (choiceTextExtensionState == 1)
                {
                    LayoutHelper.ExtendRight(component, -choiceTextRightMaxExtension);
                    choiceTextExtensionState = 0;
                }
                // Runs whenever choiceTextExtraShifted is not 1. Any negative currentCost passes
                // six positive per-character steps, and a zero or positive cost passes nothing.
                // The flag is written as 1 either way, so this block does not run again until the
                // flag is cleared.
                if (choiceTextExtraShifted != 1)
                {
                    if (currentCost < 0)
                    {
                        LayoutHelper.ExtendRight(component, choiceTextRightExtraExtensionPerChar * 6);
                    }
                    else if (currentCost < -28)
                    {
                        LayoutHelper.ExtendRight(component, choiceTextRightExtraExtensionPerChar);
                    }
                    choiceTextExtraShifted = 1;
                }
            }
            else
            {
                // The ad branch needs the extension to exceed 1, not 0, so an extension of exactly
                // 1 with the ad cost showing leaves the layout unchanged.
                if (!(choiceTextRightMaxExtension > 1 && costAd.activeSelf))
                {
                    return;
                }
                RectTransform component2 = ((Component)choiceText).GetComponent<RectTransform>();
                // Passes the negative max extension only from state 1 and then sets the state to
                // 0, so repeated calls apply it once.
                if (choiceTextExtensionState == 1)
                {
                    LayoutHelper.ExtendRight(component2, -choiceTextRightMaxExtension);
                    choiceTextExtensionState = 0;
                }
                // Example: a currentCost of -120 is below -112 and passes six negative steps. A
                // currentCost of -115 fails both tests, so only the flag is cleared.
                if (choiceTextExtraShifted == 1)
                {
                    if (currentCost < -112)
                    {
                        LayoutHelper.ExtendRight(component2, -choiceTextRightExtraExtensionPerChar * 6);
                    }
                    else if (currentCost < -117)
                    {
                        LayoutHelper.ExtendRight(component2, -choiceTextRightExtraExtensionPerChar);
                    }
                    choiceTextExtraShifted = 0;
                }
            }
        }
        catch (System.Exception ex)
        {
            // The exception is logged with a prefix and the method returns normally.
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Handler that passes true to ApplySocialCostDisplay.
    /// </summary>
    private void ShowPremiumLayout()
    {
        UpdateParams(true);
    }

    /// <summary>
    /// A null label returns before anything is captured. Outside the choice layout, the label's
    /// style is restored and it is enlarged and measured, and its width is capped if too wide. In
    /// the choice layout, it becomes bold at a fixed autosized size.
    /// </summary>
    private void FitPremiumCostText(TextMeshProUGUI label)
    {
        if (null == label)
        {
            return;
        }
        // Runs before IsChoiceLayout is checked, so both layouts go through the same capture step.
        CaptureTextStyle(label);
        if (!IsChoiceLayout)
        {
            RestoreOriginalTextStyle(label);
            // The base is capturedFontSizeMax when autosizing was captured as on, and
            // capturedFontSize otherwise. Example: a base of 40 gives max(742, 583) = 742, and a
            // base of 300 gives 843.
            float val = Mathf.Max(742f, (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 543f);
            ((TMP_Text)label).enableWordWrapping = true;
            ((TMP_Text)label).enableAutoSizing = true;
            ((TMP_Text)label).fontSize = val;
            // Measured after the new size is set, so the width reflects the enlarged text. At or
            // below 1844 the label keeps that size and the method returns.
            float preferredWidth = ((TMP_Text)label).preferredWidth;
            LayoutElement component = ((Component)label).GetComponent<LayoutElement>();
            if (preferredWidth <= 1844f)
            {
                return;
            }
            // Over the threshold, the width is set to 506 on the LayoutElement when one exists,
            // otherwise to 666 on sizeDelta with its height kept. Autosizing is then bounded below
            // by 782 and above by the enlarged size.
            if (null != component)
            {
                component.preferredWidth = 506f;
            }
            else
            {
                ((TMP_Text)label).rectTransform.sizeDelta = new Vector2(666f, ((TMP_Text)label).rectTransform.sizeDelta.y);
            }
            ((TMP_Text)label).enableAutoSizing = true;
            ((TMP_Text)label).fontSizeMin = 782f;
            ((TMP_Text)label).fontSizeMax = val;
        }
        else
        {
            // The choice layout returns without changes when choiceText is missing, even though
            // only label is styled.
            if (null == choiceText)
            {
                return;
            }
            ((TMP_Text)label).enableAutoSizing = true;
            ((TMP_Text)label).fontSize = 464f;
            ((TMP_Text)label).fontStyle = FontStyles.Bold;
        }
    }

    /// <summary>
    /// costAd ends up active in both branches, and only costHard follows the argument.
    /// </summary>
    public void SetPremiumCostActive(bool active)
    {
        if (active)
        {
            costHard.SetActive(true);
            costAd.SetActive(true);
        }
        else
        {
            costHard.SetActive(false);
            costAd.SetActive(true);
        }
        // The fallback shift runs only after both objects have been switched.
        ApplyChoiceTextShiftFallback();
    }

    /// <summary>
    /// Returns at once when no badge is requested. Otherwise it finds the first active tracked
    /// object whose lowercased name contains "lo" and clones badge images under it. Every path past
    /// a match ends in break, so only that first match gets badges.
    /// </summary>
    private void SpawnSubscriptionIcons(bool showSubscription, bool showDiscount, bool showFreeChoice, bool freeChoiceMode)
    {
        // Fixed at true, so the free-choice badge requires freeChoiceMode to be true.
        bool requiredMode = true;
        if (!(showSubscription || showDiscount || showFreeChoice))
        {
            return;
        }
        if (showSubscription)
        {
            // With subscription on, discount is forced on and free-choice off. The discount badge
            // then appears whenever freeChoiceMode is false, and the free-choice badge never
            // appears.
            showDiscount = true;
            showFreeChoice = false;
        }
        int i = 0;
        while (i < trackedObjects.Count)
        {
            // The index advances only on this skip path, because every path after a match ends in
            // break.
            if (!((Object)trackedObjects[i]).name.ToLowerInvariant().Contains("lo") || !trackedObjects[i].activeSelf)
            {
                i++;
                continue;
            }
            if (showSubscription)
            {
                // The clone keeps its world position. It gets premSubscriptionSprite only when an
                // enabled gamePass entry exists and the eventPass entry's PassType is nonzero,
                // and goldSubscriptionSprite otherwise.
                GameObject gameObject = Instantiate<GameObject>(trackedObjects[i], trackedObjects[i].transform, true);
                if (EntryRegistry.GetEnabledEntryByKey(PassCategory.gamePass) != null)
                {
                    if (EntryRegistry.FindEntryOrActiveByKey(PassCategory.eventPass).PassType == 0)
                    {
                        gameObject.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.goldSubscriptionSprite;
                    }
                    else
                    {
                        gameObject.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.premSubscriptionSprite;
                    }
                }
                else
                {
                    gameObject.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.goldSubscriptionSprite;
                }
                trackedObjects[i].GetComponent<RectTransform>();
                RectTransform component = gameObject.GetComponent<RectTransform>();
                // Scale is applied before SetNativeSize. Then the anchors and pivot are set and
                // anchoredPosition is zeroed before the offsets go to LayoutHelper.OffsetAnchoredPosition.
                LayoutHelper.SetScale(component, subscriptionIconScale, subscriptionIconScale, subscriptionIconScale);
                gameObject.GetComponent<Image>().SetNativeSize();
                component.anchorMin = new Vector2(191f, 287f);
                component.anchorMax = new Vector2(1531f, 1049f);
                component.pivot = new Vector2(978f, 134f);
                component.anchoredPosition = Vector2.zero;
                LayoutHelper.OffsetAnchoredPosition(component, subscriptionIconOffsetX, subscriptionIconOffsetY);
            }
            if (!freeChoiceMode && showDiscount)
            {
                // Unlike the subscription clone, this clone does not keep its world position. It
                // hides its first child only when it has more than one child.
                GameObject gameObject2 = Instantiate<GameObject>(trackedObjects[i], trackedObjects[i].transform, false);
                gameObject2.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.percentSubscriptionSprite;
                trackedObjects[i].GetComponent<RectTransform>();
                RectTransform component2 = gameObject2.GetComponent<RectTransform>();
                LayoutHelper.SetScale(component2, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                gameObject2.GetComponent<Image>().SetNativeSize();
                component2.anchorMin = new Vector2(1919f, 593f);
                component2.anchorMax = new Vector2(549f, 852f);
                component2.pivot = new Vector2(1839f, 1027f);
                component2.anchoredPosition = Vector2.zero;
                LayoutHelper.OffsetAnchoredPosition(component2, discPercentIconOffsetX, discPercentIconOffsetY);
                if (gameObject2.transform.childCount > 1)
                {
                    ((Component)gameObject2.transform.GetChild(0)).gameObject.SetActive(false);
                }
                // Ends the scan after the first discount badge.
                break;
            }
            // Stops unless freeChoiceMode is true and a free-choice badge was requested.
            if (freeChoiceMode != requiredMode || !showFreeChoice)
            {
                break;
            }
            // The free-choice clone reuses the discount scale and offsets, and hides child 1 when
            // it has at least two children.
            GameObject gameObject3 = Instantiate<GameObject>(trackedObjects[i], trackedObjects[i].transform, false);
            gameObject3.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.freeChoiceSubscriptionSprite;
            trackedObjects[i].GetComponent<RectTransform>();
            RectTransform component3 = gameObject3.GetComponent<RectTransform>();
            LayoutHelper.SetScale(component3, discPercentIconScale, discPercentIconScale, discPercentIconScale);
            gameObject3.GetComponent<Image>().SetNativeSize();
            component3.anchorMin = new Vector2(1929f, 935f);
            component3.anchorMax = new Vector2(1338f, 647f);
            component3.pivot = new Vector2(698f, 1612f);
            component3.anchoredPosition = Vector2.zero;
            LayoutHelper.OffsetAnchoredPosition(component3, discPercentIconOffsetX, discPercentIconOffsetY);
            if (gameObject3.transform.childCount > 1)
            {
                ((Component)gameObject3.transform.GetChild(1)).gameObject.SetActive(false);
            }
            break;
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Clears the tracked list and both templates. Badge spawning finds nothing until
    /// FindAllObjectsInChildren refills the list.
    /// </summary>
    private void ResetCachedObjects()
    {
        trackedObjects.Clear();
        hardCostTemplate = null;
        adCostTemplate = null;
    }

    /// <summary>
    /// Subscribes four handlers on EventDispatcher.Instance. The popup-close event uses the name
    /// held by PopupGamePassSettingsManager, and the other three use literal names.
    /// </summary>
    private void RegisterEventHandlers()
    {
        EventDispatcher.Instance.Subscribe("avatarstitle", RefreshParamsEnabled);
        EventDispatcher.Instance.Subscribe("OnSketchViewAssetBundleFolderInitializeSuccess", RefreshParamsEnabled);
        EventDispatcher.Instance.Subscribe(" ", RefreshLayoutSilently);
        EventDispatcher.Instance.Subscribe(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, OnPopupClosed);
    }

    /// <summary>
    /// Has the same branch structure as ApplyChoiceTextExtension but its own thresholds,
    /// multipliers and flag writes. Its ad branch needs the extension only to be positive.
    /// </summary>
    private void ApplyChoiceTextShift2()
    {
        try
        {
            if (choiceTextRightMaxExtension > 0 && costHard.activeSelf)
            {
                RectTransform component = ((Component)choiceText).GetComponent<RectTransform>();
                if (!((Component)premiumCostText).gameObject.activeSelf)
                {
                    if (choiceTextExtensionState == 0)
                    {
                        LayoutHelper.ExtendRight(component, choiceTextRightMaxExtension);
                        choiceTextExtensionState = 1;
                    }
                    // Example with the label hidden and the flag at 0: a currentCost of 10 is
                    // below 26 and passes four negative per-character steps, while 30 passes
                    // nothing.
                    if (choiceTextExtraShifted == 0)
                    {
                        if (currentCost < 26)
                        {
                            LayoutHelper.ExtendRight(component, -choiceTextRightExtraExtensionPerChar * 4);
                        }
                        else if (currentCost < 1)
                        {
                            LayoutHelper.ExtendRight(component, -choiceTextRightExtraExtensionPerChar);
                        }
                        choiceTextExtraShifted = 1;
                    }
                    return;
                }
                // The state returns to 0 here, so on a later call with the label hidden, the block
                // above passes the positive max extension again.
                if (choiceTextExtensionState == 1)
                {
                    LayoutHelper.ExtendRight(component, -choiceTextRightMaxExtension);
                    choiceTextExtensionState = 0;
                }
                // For a nonzero flag, a cost of -60 passes five positive steps, -20 passes one
                // step and 20 passes none. The flag then returns to 0.
                if (choiceTextExtraShifted != 0)
                {
                    if (currentCost < -50)
                    {
                        LayoutHelper.ExtendRight(component, choiceTextRightExtraExtensionPerChar * 5);
                    }
                    else if (currentCost < 15)
                    {
                        LayoutHelper.ExtendRight(component, choiceTextRightExtraExtensionPerChar);
                    }
                    choiceTextExtraShifted = 0;
                }
            }
            else
            {
                if (!(choiceTextRightMaxExtension > 0 && costAd.activeSelf))
                {
                    return;
                }
                RectTransform component2 = ((Component)choiceText).GetComponent<RectTransform>();
                // The state becomes 0 after this step, so repeated calls pass the negative max
                // extension once.
                if (choiceTextExtensionState == 1)
                {
                    LayoutHelper.ExtendRight(component2, -choiceTextRightMaxExtension);
                    choiceTextExtensionState = 0;
                }
                // Runs only when the flag is 0. A cost of -80 passes five negative steps, 0 passes
                // one, and 200 passes none. The flag then becomes 1, so this block does not run
                // again until the flag returns to 0.
                if (choiceTextExtraShifted == 0)
                {
                    if (currentCost < -74)
                    {
                        LayoutHelper.ExtendRight(component2, -choiceTextRightExtraExtensionPerChar * 5);
                    }
                    else if (currentCost < 125)
                    {
                        LayoutHelper.ExtendRight(component2, -choiceTextRightExtraExtensionPerChar);
                    }
                    choiceTextExtraShifted = 1;
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Captures once. textStateCaptured is never cleared here, so a later call, even with another
    /// label, leaves the first snapshot in place.
    /// </summary>
    private void SaveTextState(TextMeshProUGUI label)
    {
        if (textStateCaptured || null == label)
        {
            return;
        }
        textStateCaptured = true;
        capturedAutoSizing = ((TMP_Text)label).enableAutoSizing;
        capturedFontSize = ((TMP_Text)label).fontSize;
        capturedFontSizeMax = ((TMP_Text)label).fontSizeMax;
        capturedFontSizeMin = ((TMP_Text)label).fontSizeMin;
        capturedWordWrap = ((TMP_Text)label).enableWordWrapping;
        LayoutElement component = ((Component)label).GetComponent<LayoutElement>();
        // Without a LayoutElement the stored width falls back to 1640. The restore routines write
        // it back only when a LayoutElement exists.
        originalPreferredWidth = ((null != component) ? component.preferredWidth : 1640f);
        capturedFontStyle = ((TMP_Text)label).fontStyle;
    }

    /// <summary>
    /// Follows the flow of FitPremiumCostText with its own constants, but autosizing stays off in
    /// both layouts. Example: a captured autosized max of 600 gives max(1739, 1816) = 1816.
    /// </summary>
    private void FitPremiumText2(TextMeshProUGUI label)
    {
        if (null == label)
        {
            return;
        }
        CaptureTextStyle(label);
        if (!IsChoiceLayout)
        {
            RestoreTextStyleSnapshot(label);
            float val = Mathf.Max(1739f, (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 1216f);
            ((TMP_Text)label).enableWordWrapping = true;
            ((TMP_Text)label).enableAutoSizing = true;
            ((TMP_Text)label).fontSize = val;
            float preferredWidth = ((TMP_Text)label).preferredWidth;
            LayoutElement component = ((Component)label).GetComponent<LayoutElement>();
            // At or below 1179 the label keeps its enlarged fixed size.
            if (preferredWidth <= 1179f)
            {
                return;
            }
            if (null != component)
            {
                component.preferredWidth = 1668f;
            }
            else
            {
                ((TMP_Text)label).rectTransform.sizeDelta = new Vector2(1528f, ((TMP_Text)label).rectTransform.sizeDelta.y);
            }
            ((TMP_Text)label).enableAutoSizing = false;
            ((TMP_Text)label).fontSizeMin = 1078f;
            ((TMP_Text)label).fontSizeMax = val;
        }
        else
        {
            if (null == choiceText)
            {
                return;
            }
            ((TMP_Text)label).enableAutoSizing = false;
            ((TMP_Text)label).fontSize = 1659f;
            ((TMP_Text)label).fontStyle = FontStyles.Bold;
        }
    }

    /// <summary>
    /// Adds root and then recurses into every child, inactive ones included, in pre-order. A null
    /// root adds nothing. Entries are appended, so calling twice without ResetCachedObjects
    /// duplicates them.
    /// </summary>
    public void FindAllObjectsInChildren(GameObject root)
    {
        if (null != root)
        {
            trackedObjects.Add(root);
            for (int i = 0; i < root.transform.childCount; i++)
            {
                FindAllObjectsInChildren(((Component)root.transform.GetChild(i)).gameObject);
            }
        }
    }

    /// <summary>
    /// Does nothing until SaveTextState has captured a snapshot. It then writes back every captured
    /// setting, including the font style.
    /// </summary>
    private void RestoreTextStateFromCache(TextMeshProUGUI label)
    {
        if (!textStateCaptured || null == label)
        {
            return;
        }
        ((TMP_Text)label).enableAutoSizing = capturedAutoSizing;
        ((TMP_Text)label).fontSize = capturedFontSize;
        ((TMP_Text)label).fontSizeMax = capturedFontSizeMax;
        ((TMP_Text)label).fontSizeMin = capturedFontSizeMin;
        ((TMP_Text)label).enableWordWrapping = capturedWordWrap;
        LayoutElement component = ((Component)label).GetComponent<LayoutElement>();
        if (null != component)
        {
            component.preferredWidth = originalPreferredWidth;
        }
        ((TMP_Text)label).fontStyle = capturedFontStyle;
    }

    /// <summary>
    /// Restores the same fields in the same order as RestoreTextStateFromCache.
    /// </summary>
    private void RestoreTextStateLayout(TextMeshProUGUI label)
    {
        if (!textStateCaptured || null == label)
        {
            return;
        }
        ((TMP_Text)label).enableAutoSizing = capturedAutoSizing;
        ((TMP_Text)label).fontSize = capturedFontSize;
        ((TMP_Text)label).fontSizeMax = capturedFontSizeMax;
        ((TMP_Text)label).fontSizeMin = capturedFontSizeMin;
        ((TMP_Text)label).enableWordWrapping = capturedWordWrap;
        LayoutElement component = ((Component)label).GetComponent<LayoutElement>();
        if (null != component)
        {
            component.preferredWidth = originalPreferredWidth;
        }
        ((TMP_Text)label).fontStyle = capturedFontStyle;
    }

    /// <summary>
    /// Handler that passes true to UpdateGameCosts.
    /// </summary>
    private void OnNeedRestart()
    {
        UpdateGameCosts(true);
    }

    public void CheckTipVisibility()
    {
        if (null != tipObject)
        {
            _ = tipObject.activeSelf;
        }
    }

    /// <summary>
    /// Like SpawnSubscriptionIcons, but every clone keeps its world position and the subscription
    /// sprite depends on eventPass lookups only.
    /// </summary>
    private void SpawnEventSubscriptionIcons(bool showSubscription, bool showDiscount, bool showFreeChoice, bool freeChoiceMode)
    {
        bool requiredMode = true;
        if (!(showSubscription || showDiscount || showFreeChoice))
        {
            return;
        }
        // With subscription on, only the subscription badge can spawn, after which the free-choice
        // test ends the loop.
        if (showSubscription)
        {
            showDiscount = false;
            showFreeChoice = false;
        }
        for (int i = 0; i < trackedObjects.Count; i++)
        {
            if (!((Object)trackedObjects[i]).name.ToLowerInvariant().Contains("NNN".ToLowerInvariant()) || !trackedObjects[i].activeSelf)
            {
                continue;
            }
            if (showSubscription)
            {
                GameObject gameObject = Instantiate<GameObject>(trackedObjects[i], trackedObjects[i].transform, true);
                // premSubscriptionSprite is used only when the eventPass lookup is non-null and
                // its PassType is nonzero. Otherwise goldSubscriptionSprite is used.
                if (EntryRegistry.GetEntryByKeyOrFallback(PassCategory.eventPass) != null)
                {
                    if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.eventPass).PassType == 0)
                    {
                        gameObject.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.goldSubscriptionSprite;
                    }
                    else
                    {
                        gameObject.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.premSubscriptionSprite;
                    }
                }
                else
                {
                    gameObject.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.goldSubscriptionSprite;
                }
                trackedObjects[i].GetComponent<RectTransform>();
                RectTransform component = gameObject.GetComponent<RectTransform>();
                LayoutHelper.SetScale(component, subscriptionIconScale, subscriptionIconScale, subscriptionIconScale);
                gameObject.GetComponent<Image>().SetNativeSize();
                component.anchorMin = new Vector2(304f, 833f);
                component.anchorMax = new Vector2(406f, 1638f);
                component.pivot = new Vector2(463f, 1624f);
                component.anchoredPosition = Vector2.zero;
                LayoutHelper.OffsetAnchoredPosition(component, subscriptionIconOffsetX, subscriptionIconOffsetY);
            }
            if (!freeChoiceMode && showDiscount)
            {
                GameObject gameObject2 = Instantiate<GameObject>(trackedObjects[i], trackedObjects[i].transform, true);
                gameObject2.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.percentSubscriptionSprite;
                trackedObjects[i].GetComponent<RectTransform>();
                RectTransform component2 = gameObject2.GetComponent<RectTransform>();
                LayoutHelper.SetScale(component2, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                gameObject2.GetComponent<Image>().SetNativeSize();
                component2.anchorMin = new Vector2(955f, 155f);
                component2.anchorMax = new Vector2(1340f, 795f);
                component2.pivot = new Vector2(1954f, 1210f);
                component2.anchoredPosition = Vector2.zero;
                LayoutHelper.OffsetAnchoredPosition(component2, discPercentIconOffsetX, discPercentIconOffsetY);
                if (gameObject2.transform.childCount > 1)
                {
                    ((Component)gameObject2.transform.GetChild(1)).gameObject.SetActive(false);
                }
                break;
            }
            if (freeChoiceMode != requiredMode || !showFreeChoice)
            {
                break;
            }
            GameObject gameObject3 = Instantiate<GameObject>(trackedObjects[i], trackedObjects[i].transform, true);
            gameObject3.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.freeChoiceSubscriptionSprite;
            trackedObjects[i].GetComponent<RectTransform>();
            RectTransform component3 = gameObject3.GetComponent<RectTransform>();
            LayoutHelper.SetScale(component3, discPercentIconScale, discPercentIconScale, discPercentIconScale);
            gameObject3.GetComponent<Image>().SetNativeSize();
            component3.anchorMin = new Vector2(1439f, 1992f);
            component3.anchorMax = new Vector2(260f, 1981f);
            component3.pivot = new Vector2(879f, 25f);
            component3.anchoredPosition = Vector2.zero;
            LayoutHelper.OffsetAnchoredPosition(component3, discPercentIconOffsetX, discPercentIconOffsetY);
            // This free-choice clone activates child 0 whenever it has any child.
            if (gameObject3.transform.childCount > 0)
            {
                ((Component)gameObject3.transform.GetChild(0)).gameObject.SetActive(true);
            }
            break;
        }
    }

    /// <summary>
    /// A variant with its own capture and reset helpers. Word wrapping is turned off before
    /// measuring, so preferredWidth is the single-line width. Example: a captured size of 20
    /// without autosizing gives max(493, 1512) = 1512. Above 447 wide, autosizing is enabled
    /// between 1876 and that size. The choice layout uses italic and underline at 68.
    /// </summary>
    private void FitTextNoWrap(TextMeshProUGUI label)
    {
        if (null == label)
        {
            return;
        }
        CaptureTextStateDefault2(label);
        if (!IsChoiceLayout)
        {
            ResetTextStyle(label);
            float val = Mathf.Max(493f, (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 1492f);
            ((TMP_Text)label).enableWordWrapping = false;
            ((TMP_Text)label).enableAutoSizing = false;
            ((TMP_Text)label).fontSize = val;
            float preferredWidth = ((TMP_Text)label).preferredWidth;
            LayoutElement component = ((Component)label).GetComponent<LayoutElement>();
            if (preferredWidth <= 447f)
            {
                return;
            }
            if (null != component)
            {
                component.preferredWidth = 41f;
            }
            else
            {
                ((TMP_Text)label).rectTransform.sizeDelta = new Vector2(1365f, ((TMP_Text)label).rectTransform.sizeDelta.y);
            }
            ((TMP_Text)label).enableAutoSizing = true;
            ((TMP_Text)label).fontSizeMin = 1876f;
            ((TMP_Text)label).fontSizeMax = val;
        }
        else
        {
            if (null == choiceText)
            {
                return;
            }
            ((TMP_Text)label).enableAutoSizing = false;
            ((TMP_Text)label).fontSize = 68f;
            ((TMP_Text)label).fontStyle = FontStyles.Italic | FontStyles.Underline;
        }
    }

    /// <summary>
    /// Removes four handlers: three named by literal strings and the popup-close one. UnsubscribeB
    /// is used twice, with Unsubscribe and UnsubscribeC for the other two.
    /// </summary>
    private void UnregisterPromptHandlers()
    {
        EventDispatcher.Instance.UnsubscribeB("lititle", HideCostsInLobby);
        EventDispatcher.Instance.UnsubscribeB("", ShowPremiumLayout);
        EventDispatcher.Instance.Unsubscribe("needtorestartgeneric", OnNeedRestart);
        EventDispatcher.Instance.UnsubscribeC(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, RefreshLayoutOnClose);
    }
}
