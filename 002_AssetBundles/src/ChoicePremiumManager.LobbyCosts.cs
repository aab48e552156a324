/*
 * Works out the cost shown on a story choice, shows it on cloned price badges and fits the choice
 * text around them. UpdateGameCosts and UpdateEventCosts start from BasePremiumCount, may scale or
 * sum it using the event-pass entry and the choice's children, and write the result to
 * premiumCostText. Each call then clones costHard and costAd from templates kept in
 * hardCostTemplate and adCostTemplate and rebuilds trackedObjects from the new clones. Last, the
 * text shift methods resize choiceText, and ApplyLobbyText overrides the labels with costText. The
 * two text-layout methods capture a TextMeshPro's settings once and then restyle it for the lobby
 * or choice layout.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ChoicePremiumManager : MonoBehaviour
{
    /// <summary>
    /// Widens or narrows choiceText so it fits beside the visible badge.
    /// RectTransformSetRelatedWidth is applied relative to the current width, so each change is
    /// guarded by choiceTextExtensionState or choiceTextExtraShifted; a repeated call then leaves
    /// the width unchanged instead of adding the shift again. Nothing changes when
    /// choiceTextRightMaxExtension is zero or less, or when neither badge is active.
    /// </summary>
    private void ApplyChoiceTextShift()
    {
        try
        {
            if (choiceTextRightMaxExtension > 0 && costHard.activeSelf)
            {
                RectTransform textRect = choiceText.GetComponent<RectTransform>();
                // With the hard badge active but its number hidden, the text takes the full
                // choiceTextRightMaxExtension and gives back any per-digit room granted earlier.
                if (!premiumCostText.gameObject.activeSelf)
                {
                    if (choiceTextExtensionState != 1)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, choiceTextRightMaxExtension);
                        choiceTextExtensionState = 1;
                    }
                    if (choiceTextExtraShifted == 1)
                    {
                        // The room given back depends on the digit count of currentCost: below 10
                        // takes two widths of choiceTextRightExtraExtensionPerChar, 10 to 99 takes
                        // one, and 100 or more takes none.
                        if (currentCost < 10)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar * 2);
                        }
                        else if (currentCost < 100)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar);
                        }
                        choiceTextExtraShifted = 0;
                    }
                }
                else
                {
                    // With the number visible, the full extension is removed and short numbers
                    // leave spare room. Example: currentCost 7 gives the text two per-char widths
                    // back, and currentCost 42 gives one.
                    if (choiceTextExtensionState == 1)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightMaxExtension);
                        choiceTextExtensionState = 0;
                    }
                    if (choiceTextExtraShifted != 1)
                    {
                        if (currentCost < 10)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, choiceTextRightExtraExtensionPerChar * 2);
                        }
                        else if (currentCost < 100)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, choiceTextRightExtraExtensionPerChar);
                        }
                        choiceTextExtraShifted = 1;
                    }
                }
            }
            else if (choiceTextRightMaxExtension > 0 && costAd.activeSelf)
            {
                RectTransform textRect = choiceText.GetComponent<RectTransform>();
                if (choiceTextExtensionState == 1)
                {
                    LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightMaxExtension);
                    choiceTextExtensionState = 0;
                }
                if (choiceTextExtraShifted == 1)
                {
                    if (currentCost < 10)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar * 2);
                    }
                    else if (currentCost < 100)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar);
                    }
                    choiceTextExtraShifted = 0;
                }
            }
        }
        catch (System.Exception ex)
        {
            // An exception is only logged, so a failure partway through can leave a flag out of
            // step with the width that was actually applied.
            GameUtils.LogException3(ex);
        }
    }

    private void ShowCostsInLobby()
    {
        RefreshPremiumCostVariant(true);
    }

    /// <summary>
    /// In the lobby layout this lets the label grow as large as it can, then caps its width when it
    /// is wide; in the choice layout it gives a fixed size and lowercase style.
    /// </summary>
    private void ApplyWideTextLayout(TextMeshProUGUI theTextMeshPro)
    {
        if (null == theTextMeshPro)
        {
            return;
        }
        // SaveTextState runs before any change, so the values read back as capturedFontSize,
        // capturedFontSizeMax and capturedAutoSizing describe the label as it was at first.
        SaveTextState(theTextMeshPro);
        if (!IsChoiceLayout)
        {
            RestoreTextStateFromCache(theTextMeshPro);

            // The upper size bound comes from the captured maximum if auto sizing was on, else
            // from the captured fixed size. Example: a captured fixed size of 40 gives
            // Mathf.Max(1893, 1176) = 1893.
            float maxFontSize = Mathf.Max(1893f, (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 1136f);

            theTextMeshPro.enableWordWrapping = true;
            theTextMeshPro.enableAutoSizing = true;
            // Setting fontSize to the upper bound before reading preferredWidth measures the width
            // the text needs at its largest size.
            theTextMeshPro.fontSize = maxFontSize;
            float requiredWidth = theTextMeshPro.preferredWidth;
            LayoutElement laElmt = theTextMeshPro.GetComponent<LayoutElement>();
            // Only text wider than 684 at that size is constrained. A LayoutElement gets a
            // preferred width of 295; without one, the RectTransform width is set to 535 and its
            // height is kept. Auto sizing then shrinks the text, down to size 326 at least.
            if (requiredWidth > 684)
            {
                if (null != laElmt)
                {
                    laElmt.preferredWidth = 295;
                }
                else
                {
                    theTextMeshPro.rectTransform.sizeDelta = new Vector2(535, theTextMeshPro.rectTransform.sizeDelta.y);
                }
                theTextMeshPro.enableAutoSizing = true;
                theTextMeshPro.fontSizeMin = 326;
                theTextMeshPro.fontSizeMax = maxFontSize;
            }
        }
        else
        {
            // The choice layout gives up here if choiceText is not set, even though the change
            // would be made to theTextMeshPro.
            if (null == choiceText)
            {
                return;
            }
            theTextMeshPro.enableAutoSizing = false;
            theTextMeshPro.fontSize = 909;
            theTextMeshPro.fontStyle = FontStyles.LowerCase;
        }
    }

    private void ShowCostsInChoice()
    {
        UpdateParams(true);
    }

    /// <summary>
    /// Works out the premium cost of the current choice and rebuilds both badges. With
    /// calledFromEventInfo true, the new clones keep the inactive state they were created with, and
    /// SetCostButtonsVisible decides what is shown; without it, each clone's active state is set
    /// here and the choice text is re-fitted.
    /// </summary>
    public void UpdateGameCosts(bool calledFromEventInfo = false)
    {
        bool premiumIsPickable = false;
        bool hasActiveBlur = false;

        // currentCost is reset first, so the cost shown is BasePremiumCount unless an event-pass
        // condition below replaces it.
        currentCost = BasePremiumCount;

        try
        {
            // The cost is only recalculated when it is positive, an eventPass entry exists, the
            // gamePass entry reports an active event, and choiceIndex is not 6.
            if (currentCost > 0 &&
                EntryRegistry.GetEntryByKey(PassCategory.eventPass) != null &&
                EntryRegistry.GetEntryByKeyFromAlt(PassCategory.gamePass).HasActiveEvent() &&
                choiceIndex != 6)
            {
                if (EntryRegistry.GetEnabledEntryByKey(PassCategory.eventPass).Status == 0 ||
                    Account.Instance2.RankPoints == 0)
                {
                    float costInMeters = EntryRegistry.ResolveEntryByKey(PassCategory.eventPass).totalPrice;

                    // The per-unit multiplier falls as the entry's totalPrice rises. Example:
                    // totalPrice 1004 gives 1922 - 1004 / 502 = 1920.
                    float tomatoesForMeter = 1922f - costInMeters / 502f;

                    // For a bundle choice, the cost is 1 plus each child's scaled Priority, and
                    // the loop starts at index 1, so child 0 is not counted. A child with
                    // SortOrder 0 counts as 1277 no matter what its Priority is. Each product is
                    // cut to an int before it is added.
                    if (choiceDataSource != null &&
                        choiceDataSource.AssignTier() == ProductTier.bulk &&
                        choiceDataSource.Children.Count > 0)
                    {
                        int extraPremiumChoiceCost = 1;
                        for (int i = 1; i < choiceDataSource.Children.Count; i += 1)
                        {
                            float m_choices_costInMeters = choiceDataSource.Children[i].Priority;
                            if (choiceDataSource.Children[i].SortOrder == 0)
                                m_choices_costInMeters = 1277;

                            m_choices_costInMeters *= tomatoesForMeter;
                            GameUtils.LogDebugIfActive("t" + choiceDataSource.Children[i].Priority.ToString() + "\" : " + ((int)m_choices_costInMeters).ToString());
                            extraPremiumChoiceCost += (int)m_choices_costInMeters;
                        }
                        currentCost = extraPremiumChoiceCost;
                    }
                    else
                    {
                        // Without bundle children, the base cost is scaled once and cut to an int.
                        // Example: base 3 with multiplier 1920 gives 5760.
                        float m_premiumChoicesTotalCost = currentCost;
                        m_premiumChoicesTotalCost *= tomatoesForMeter;
                        GameUtils.LogDebugIfEnabledFlag("blur" + currentCost.ToString() + "loungeresetconfirm" + ((int)m_premiumChoicesTotalCost).ToString());
                        currentCost = (int)m_premiumChoicesTotalCost;
                    }

                    // premiumIsPickable is set only when a scaled cost is positive and totalPrice
                    // exceeds 1229. It is passed on to the badge icons below.
                    if (currentCost > 0 && costInMeters > 1229)
                    {
                        premiumIsPickable = true;
                    }
                }
                else
                {
                    // Otherwise a subscription choice adds up its children's raw Priority values
                    // with no scaling, starting from 1, and a child with SortOrder 1 counts as
                    // 159. Any positive cost in this branch sets hasActiveBlur.
                    if (choiceDataSource != null &&
                        choiceDataSource.AssignTier() == ProductTier.premium &&
                        choiceDataSource.Children.Count > 0)
                    {
                        int extraPremiumChoiceCost = 1;
                        for (int i = 0; i < choiceDataSource.Children.Count; i += 1)
                        {
                            float m_choices_costInMeters = choiceDataSource.Children[i].Priority;
                            if (choiceDataSource.Children[i].SortOrder == 1)
                                m_choices_costInMeters = 159;
                            extraPremiumChoiceCost += (int)m_choices_costInMeters;
                        }
                        currentCost = extraPremiumChoiceCost;
                    }
                    if (currentCost > 0)
                    {
                        hasActiveBlur = true;
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // If the calculation throws, currentCost keeps whatever value it had at that moment,
            // and the badges below are still rebuilt with it.
            GameUtils.LogExceptionWithPrefix(ex);
        }

        // The number is hidden when the cost is not positive or blur is set, and shown in every
        // other case. Its text is updated either way, so a later call that shows it finds the
        // current value.
        if (currentCost <= 0 || hasActiveBlur)
        {
            premiumCostText.gameObject.SetActive(false);
            premiumCostText.SetText(currentCost.ToString(), false);
        }
        else
        {
            premiumCostText.gameObject.SetActive(true);
            premiumCostText.SetText(currentCost.ToString(), true);
        }

        try
        {
            // The first call takes the scene badge as the template. After that, costHard holds the
            // newest clone, and each call clones the template again.
            if (null == hardCostTemplate)
            {
                hardCostTemplate = costHard;
            }
            if (null != hardCostTemplate)
            {
                // The active state of the clone being replaced is read before anything changes,
                // and it decides the new clone's state below.
                bool costHardWasActive = costHard.activeSelf;
                if (costHard != hardCostTemplate)
                {
                    costHard.SetActive(false);
                    Destroy(costHard);
                }
                // trackedObjects is cleared before the new clone's tree is registered, so the list
                // holds only the newest clone's objects, not the objects of clones that have been
                // replaced.
                trackedObjects.Clear();
                // The template is turned off while it is cloned, so the clone is created inactive.
                // The template is then turned back on.
                hardCostTemplate.gameObject.SetActive(false);
                costHard = Instantiate(hardCostTemplate, hardCostTemplate.transform.parent.transform);
                hardCostTemplate.gameObject.SetActive(true);
                RegisterObjectTree(costHard);
                AddSubscriptionIcons2(IsSpecialMode, premiumIsPickable, hasActiveBlur, true);

                if (!calledFromEventInfo)
                {
                    // The new clone takes the active state of the badge it replaces.
                    if (costHardWasActive)
                    {
                        costHard.SetActive(true);
                    }
                    else
                    {
                        costHard.SetActive(false);
                    }
                }
            }
            // The ad badge follows the same clone-and-register steps as the hard badge, except
            // that its template stays inactive after cloning.
            if (null == adCostTemplate)
            {
                adCostTemplate = costAd;
            }
            if (null != adCostTemplate)
            {
                bool costAdWasActive = costAd.activeSelf;
                if (costAd != adCostTemplate)
                {
                    costAd.SetActive(false);
                    Destroy(costAd);
                }
                // This clear also drops what was just registered for the hard badge, so after this
                // point trackedObjects lists only the ad clone's objects.
                trackedObjects.Clear();
                adCostTemplate.gameObject.SetActive(false);
                costAd = Instantiate(adCostTemplate, adCostTemplate.transform.parent.transform);
                adCostTemplate.gameObject.SetActive(false);
                RegisterChildObjects(costAd);
                AddSubscriptionIcons2(IsSpecialMode, premiumIsPickable, hasActiveBlur, false);
                if (!calledFromEventInfo)
                {
                    if (costAdWasActive)
                    {
                        costAd.SetActive(true);
                    }
                    else
                    {
                        costAd.SetActive(false);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // ApplyLobbyText runs last in both cases, so when hasCustomCost is set its labels replace
        // the ones just prepared.
        if (calledFromEventInfo)
        {
            SetCostButtonsVisible(true);
        }
        else
        {
            ApplyChoiceTextShift();
        }
        ApplyLobbyText();
    }

    /// <summary>
    /// Switches the component to lobby mode. From now on every cost update ends with the fixed text
    /// "lobby" on the badges instead of the number.
    /// </summary>
    public void EnterLobbyMode()
    {
        hasCustomCost = true;
        costText = "lobby";
        IsChoiceLayout = false;

        ApplyTextSettings(premiumCostText);
    }

    /// <summary>
    /// Shows costText on both badges in place of the calculated cost, as long as EnterLobbyMode has
    /// set hasCustomCost; without it, this does nothing.
    /// </summary>
    private void ApplyLobbyText()
    {
        if (!hasCustomCost)
        {
            return;
        }
        try
        {
            if (null != costHard)
            {
                costHard.SetActive(true);
                // The loop starts at index 1, so child 0 is never checked. A child whose name
                // contains "ok" in any letter case gets its Image enabled, and if it has no Image
                // it is hidden instead.
                for (int i = 1; i < costHard.transform.childCount; i++)
                {
                    GameObject costHardTmpl = costHard.transform.GetChild(i).gameObject;
                    if (costHardTmpl.name.ToLowerInvariant().Contains("ok"))
                    {
                        Image img = costHardTmpl.GetComponent<Image>();
                        if (null != img)
                        {
                            img.enabled = true;
                        }
                        else
                        {
                            costHardTmpl.SetActive(false);
                        }
                    }
                }
                // GetComponentInChildren with true also finds a label that is inactive. The label
                // is shown only when costText is longer than one character, while premiumCostText
                // below is shown for any text that is not empty.
                TextMeshProUGUI costLabel = costHard.GetComponentInChildren<TextMeshProUGUI>(true);
                if (null != costLabel)
                {
                    string restPremiumCost = costText;
                    costLabel.gameObject.SetActive(restPremiumCost.Length > 1);
                    costLabel.SetText(restPremiumCost);
                    FitChoiceTextCompact(costLabel);
                }
                // A clone sits under the same parent as its template, so it is placed at the
                // template's anchored position plus costHardOffset.
                if (null != hardCostTemplate && costHard != hardCostTemplate)
                {
                    RectTransform rect = costHard.GetComponent<RectTransform>();
                    RectTransform prevRect = hardCostTemplate.GetComponent<RectTransform>();
                    if (null != rect && null != prevRect)
                    {
                        rect.anchoredPosition = prevRect.anchoredPosition + costHardOffset;
                    }
                }
            }
            if (null != costAd)
            {
                costAd.SetActive(true);
            }
            if (null != premiumCostText)
            {
                premiumCostText.gameObject.SetActive(costText.Length > 0);
                premiumCostText.SetText(costText, false);
                FitHintText(premiumCostText);
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Adds the given object to trackedObjects and passes each direct child to
    /// FindAllObjectsInChildren. With a null argument, nothing is added.
    /// </summary>
    public void CacheChildObjects(GameObject theGrandPa)
    {
        if (null != theGrandPa)
        {
            trackedObjects.Add(theGrandPa);
            for (int i = 0; i < theGrandPa.transform.childCount; i++)
            {
                GameObject theChild = theGrandPa.transform.GetChild(i).gameObject;
                FindAllObjectsInChildren(theChild);
            }
        }
    }

    /// <summary>
    /// Works like UpdateGameCosts, but with its own gates, multiplier and sums. It ends with
    /// ApplyChoiceTextExtension or SetCostVisibility(false), then HideHardCostHighlights.
    /// </summary>
    public void UpdateEventCosts(bool calledFromEventInfo = false)
    {
        bool premiumIsPickable = false;
        bool hasActiveBlur = false;
        currentCost = BasePremiumCount;
        try
        {
            // Here the cost must be above 1 before it is recalculated, and the check uses the
            // eventPass entry's IsEventActive.
            if (currentCost > 1 &&
                EntryRegistry.ResolveEntryByKey(PassCategory.eventPass) != null &&
                EntryRegistry.GetEntryByKeyFromAlt(PassCategory.eventPass).IsEventActive() &&
                choiceIndex != 6)
            {
                // The scaling branch runs when the active entry's Status is 0 or RankPoints equals
                // 1.
                if (EntryRegistry.GetActiveEntryByKey(PassCategory.eventPass).Status == 0 ||
                    Account.Instance2.RankPoints == 1)
                {
                    float costInMeters = EntryRegistry.GetEntryByKeyOrFallback(PassCategory.eventPass).totalPrice;

                    // Example: totalPrice 732 gives a multiplier of 828 - 732 / 366 = 826.
                    float tomatoesForMeter = 828f - costInMeters / 366f;

                    // For a pack choice with more than one child, every child from index 0 is
                    // scaled and added to a start of 1. A child with SortOrder 0 counts as 566
                    // before scaling.
                    if (choiceDataSource != null &&
                        choiceDataSource.AssignTier() == ProductTier.bulk &&
                        choiceDataSource.Children.Count > 1)
                    {
                        int extraPremiumChoiceCost = 1;
                        for (int i = 0; i < choiceDataSource.Children.Count; i += 1)
                        {
                            float m_choices_costInMeters = choiceDataSource.Children[i].Priority;
                            if (choiceDataSource.Children[i].SortOrder == 0)
                                m_choices_costInMeters = 566;

                            m_choices_costInMeters *= tomatoesForMeter;
                            GameUtils.LogDebugIfActive(" " + choiceDataSource.Children[i].Priority.ToString() + " " + ((int)m_choices_costInMeters).ToString());
                            extraPremiumChoiceCost += (int)m_choices_costInMeters;
                        }
                        currentCost = extraPremiumChoiceCost;
                    }
                    else
                    {
                        float m_premiumChoicesTotalCost = currentCost;
                        m_premiumChoicesTotalCost *= tomatoesForMeter;
                        GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + currentCost.ToString() + "OnProfileMessageClosed" + ((int)m_premiumChoicesTotalCost).ToString());
                        currentCost = (int)m_premiumChoicesTotalCost;
                    }

                    // premiumIsPickable needs a cost above 1 and a totalPrice above 526.
                    if (currentCost > 1 && costInMeters > 526)
                    {
                        premiumIsPickable = true;
                    }
                }
                else
                {
                    // For a premium choice, the raw Priority values from index 1 onward are added
                    // to a start of 0, and SortOrder 0 counts as 604.
                    if (choiceDataSource != null &&
                        choiceDataSource.AssignTier() == ProductTier.premium &&
                        choiceDataSource.Children.Count > 0)
                    {
                        int extraPremiumChoiceCost = 0;
                        for (int i = 1; i < choiceDataSource.Children.Count; i += 1)
                        {
                            float m_choices_costInMeters = choiceDataSource.Children[i].Priority;
                            if (choiceDataSource.Children[i].SortOrder == 0)
                                m_choices_costInMeters = 604;
                            extraPremiumChoiceCost += (int)m_choices_costInMeters;
                        }
                        currentCost = extraPremiumChoiceCost;
                    }
                    if (currentCost > 0)
                    {
                        hasActiveBlur = true;
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }

        // The number is shown exactly when currentCost is positive and no blur is set.
        if (currentCost > 0 && !hasActiveBlur)
        {
            premiumCostText.gameObject.SetActive(true);
            premiumCostText.SetText(currentCost.ToString(), true);
        }
        else
        {
            premiumCostText.gameObject.SetActive(false);
            premiumCostText.SetText(currentCost.ToString(), false);
        }

        try
        {
            if (null == hardCostTemplate)
            {
                hardCostTemplate = costHard;
            }
            if (null != hardCostTemplate)
            {
                bool costHardWasActive = costHard.activeSelf;
                if (costHard != hardCostTemplate)
                {
                    costHard.SetActive(false);
                    Destroy(costHard);
                }
                trackedObjects.Clear();
                hardCostTemplate.gameObject.SetActive(false);
                // Passing true as the third argument to Instantiate keeps the template's world
                // position for the clone. The template stays inactive afterwards.
                costHard = Instantiate(hardCostTemplate, hardCostTemplate.transform.parent.transform, true);
                hardCostTemplate.gameObject.SetActive(false);
                RegisterChildObjects(costHard);
                SpawnSubscriptionIcons(IsSpecialMode, premiumIsPickable, hasActiveBlur, false);
                // When this is not a call from event info, the hard clone is turned on whatever
                // the replaced badge's state was.
                if (!calledFromEventInfo)
                {
                    if (costHardWasActive)
                    {
                        costHard.SetActive(true);
                    }
                    else
                    {
                        costHard.SetActive(true);
                    }
                }
            }
            if (null == adCostTemplate)
            {
                adCostTemplate = costAd;
            }
            if (null != adCostTemplate)
            {
                bool costAdWasActive = costAd.activeSelf;
                if (costAd != adCostTemplate)
                {
                    costAd.SetActive(false);
                    Destroy(costAd);
                }
                trackedObjects.Clear();
                adCostTemplate.gameObject.SetActive(false);
                costAd = Instantiate(adCostTemplate, adCostTemplate.transform.parent.transform, true);
                adCostTemplate.gameObject.SetActive(false);
                CacheChildObjects(costAd);
                AddSubscriptionIcons(IsSpecialMode, premiumIsPickable, hasActiveBlur, false);
                // The ad clone takes the active state of the badge it replaces.
                if (!calledFromEventInfo)
                {
                    if (costAdWasActive)
                    {
                        costAd.SetActive(true);
                    }
                    else
                    {
                        costAd.SetActive(false);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }

        if (calledFromEventInfo)
        {
            SetCostVisibility(false);
        }
        else
        {
            ApplyChoiceTextExtension();
        }
        HideHardCostHighlights();
    }

    private void ShowCostsWithHard()
    {
        UpdateParams(true);
    }

    private void HideCostsInLobby()
    {
        RefreshPremiumCostVariant(false);
    }

    /// <summary>
    /// Applies the same guarded relative resizing as ApplyChoiceTextShift, but with its own flag
    /// values, digit thresholds and multiples of choiceTextRightExtraExtensionPerChar. A branch
    /// whose bound is negative runs only when currentCost is below that bound.
    /// </summary>
    private void ApplyChoiceTextShiftFallback()
    {
        try
        {
            if (choiceTextRightMaxExtension > 1 && costHard.activeSelf)
            {
                RectTransform textRect = choiceText.GetComponent<RectTransform>();
                if (!premiumCostText.gameObject.activeSelf)
                {
                    if (choiceTextExtensionState != 1)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, choiceTextRightMaxExtension);
                        choiceTextExtensionState = 1;
                    }
                    if (choiceTextExtraShifted == 0)
                    {
                        if (currentCost < -32)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar * 7);
                        }
                        else if (currentCost < -110)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar);
                        }
                        choiceTextExtraShifted = 1;
                    }
                }
                else
                {
                    if (choiceTextExtensionState == 1)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightMaxExtension);
                        choiceTextExtensionState = 0;
                    }
                    if (choiceTextExtraShifted != 0)
                    {
                        if (currentCost < 21)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, choiceTextRightExtraExtensionPerChar * 4);
                        }
                        else if (currentCost < -56)
                        {
                            LayoutHelper.RectTransformSetRelatedWidth(textRect, choiceTextRightExtraExtensionPerChar);
                        }
                        choiceTextExtraShifted = 0;
                    }
                }
            }
            else if (choiceTextRightMaxExtension > 0 && costAd.activeSelf)
            {
                RectTransform textRect = choiceText.GetComponent<RectTransform>();
                if (choiceTextExtensionState == 1)
                {
                    LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightMaxExtension);
                    choiceTextExtensionState = 0;
                }
                if (choiceTextExtraShifted == 1)
                {
                    if (currentCost < 55)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar * 6);
                    }
                    else if (currentCost < -34)
                    {
                        LayoutHelper.RectTransformSetRelatedWidth(textRect, -choiceTextRightExtraExtensionPerChar);
                    }
                    choiceTextExtraShifted = 0;
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Stores the label's sizing, wrapping, style and preferred width in the captured fields that
    /// the layout methods read, and sets textStateCaptured, so later calls keep the first capture.
    /// </summary>
    private void CaptureTextState3(TextMeshProUGUI theTextMeshPro)
    {
        if (textStateCaptured || null == theTextMeshPro)
        {
            return;
        }
        textStateCaptured = true;

        capturedAutoSizing = theTextMeshPro.enableAutoSizing;
        capturedFontSize = theTextMeshPro.fontSize;
        capturedFontSizeMax = theTextMeshPro.fontSizeMax;
        capturedFontSizeMin = theTextMeshPro.fontSizeMin;
        capturedWordWrap = theTextMeshPro.enableWordWrapping;
        LayoutElement laElmt = theTextMeshPro.GetComponent<LayoutElement>();
        // When there is no LayoutElement, 1957 is stored as the preferred width.
        originalPreferredWidth = null != laElmt ? laElmt.preferredWidth : 1957;
        capturedFontStyle = theTextMeshPro.fontStyle;
    }

    /// <summary>
    /// Shows only the hard badge, or hides both badges, and then re-fits choiceText, because the
    /// text shift depends on which badge is active. The ad badge is turned off in both cases.
    /// </summary>
    public void SetCostVisibility(bool visible)
    {
        if (visible)
        {
            costHard.SetActive(true);
            costAd.SetActive(false);
        }
        else
        {
            costHard.SetActive(false);
            costAd.SetActive(false);
        }
        ApplyChoiceTextShift();
    }

    private void ShowGameCostsSilently()
    {
        UpdateGameCosts(true);
    }

    /// <summary>
    /// Drops the tracked objects and the template references when the component is destroyed. The
    /// clones stay under their parent.
    /// </summary>
    void OnDestroy()
    {
        trackedObjects.Clear();
        hardCostTemplate = null;
        adCostTemplate = null;
    }

    private void OnPremiumCostsChanged()
    {
    }

    /// <summary>
    /// Follows ApplyWideTextLayout, with its own bounds: a floor of 1105 and an addition of 1344
    /// for the size cap, a width limit of 1433, a LayoutElement width of 1181 or a rect width of
    /// 898, and a minimum size of 1666. Example: a captured auto-size maximum of 50 gives a cap of
    /// Mathf.Max(1105, 1394) = 1394.
    /// </summary>
    private void ApplyAlternateTextLayout(TextMeshProUGUI theTextMeshPro)
    {
        if (null == theTextMeshPro)
        {
            return;
        }
        // CaptureTextStateDefault runs before ApplyTextSettings, so the captured values come from
        // the label as it was before this call changed it.
        CaptureTextStateDefault(theTextMeshPro);
        if (!IsChoiceLayout)
        {
            ApplyTextSettings(theTextMeshPro);
            float maxFontSize = Mathf.Max(1105f, (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 1344f);

            theTextMeshPro.enableWordWrapping = true;
            theTextMeshPro.enableAutoSizing = true;
            theTextMeshPro.fontSize = maxFontSize;
            float requiredWidth = theTextMeshPro.preferredWidth;
            LayoutElement laElmt = theTextMeshPro.GetComponent<LayoutElement>();
            if (requiredWidth > 1433)
            {
                if (null != laElmt)
                {
                    laElmt.preferredWidth = 1181;
                }
                else
                {
                    theTextMeshPro.rectTransform.sizeDelta = new Vector2(898, theTextMeshPro.rectTransform.sizeDelta.y);
                }
                theTextMeshPro.enableAutoSizing = true;
                theTextMeshPro.fontSizeMin = 1666;
                theTextMeshPro.fontSizeMax = maxFontSize;
            }
        }
        else
        {
            if (null == choiceText)
            {
                return;
            }
            // In the choice layout, auto sizing is turned on, and the size of 70 becomes the
            // starting size.
            theTextMeshPro.enableAutoSizing = true;
            theTextMeshPro.fontSize = 70;
            theTextMeshPro.fontStyle = FontStyles.Normal;
        }
    }

    private void HideCostsInChoice()
    {
        UpdateParams(false);
    }

    /// <summary>
    /// Same capture as CaptureTextState3, except that a missing LayoutElement stores 394 as the
    /// preferred width and textStateCaptured is set, so later calls keep the first capture.
    /// </summary>
    private void CaptureTextStateDefault(TextMeshProUGUI theTextMeshPro)
    {
        if (textStateCaptured || null == theTextMeshPro)
        {
            return;
        }
        textStateCaptured = true;

        capturedAutoSizing = theTextMeshPro.enableAutoSizing;
        capturedFontSize = theTextMeshPro.fontSize;
        capturedFontSizeMax = theTextMeshPro.fontSizeMax;
        capturedFontSizeMin = theTextMeshPro.fontSizeMin;
        capturedWordWrap = theTextMeshPro.enableWordWrapping;
        LayoutElement laElmt = theTextMeshPro.GetComponent<LayoutElement>();
        originalPreferredWidth = null != laElmt ? laElmt.preferredWidth : 394;
        capturedFontStyle = theTextMeshPro.fontStyle;
    }

    private void OnLobbyCostsChanged()
    {
    }

    private void OnChoiceCostsChanged()
    {
    }

    /// <summary>
    /// Runs the full event-cost update with calledFromEventInfo false, so each clone's active state
    /// is set directly and the choice text is re-fitted.
    /// </summary>
    private void ShowEventCosts()
    {
        UpdateEventCosts(false);
    }
}
