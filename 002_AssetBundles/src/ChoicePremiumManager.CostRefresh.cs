/*
 * Works out the premium price of one story choice and rebuilds the choice's hard-currency and ad
 * cost buttons from template objects. InitializeChoice2 has to run first: it stores the content
 * node, the base cost, the special-mode flag and the index that the refresh methods read.
 * RefreshPremiumCost and RefreshPremiumCostVariant each start again from BasePremiumCount. When an
 * event pass entry is active they scale that cost or sum child priorities, then clone the button
 * templates, refill trackedObjects and add badges. The badge spawner clones a marker child found
 * in trackedObjects, and the text helpers resize TextMeshPro labels from captured state.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public partial class ChoicePremiumManager : MonoBehaviour
{
    /// <summary>
    /// Recomputes currentCost from the stored base and shows it. It then replaces costHard and
    /// costAd with fresh clones of their templates and asks for badges for each clone.
    /// c_ForceShowDuringBuild true leaves each clone as instantiated instead of restoring its
    /// earlier visibility, and hands visibility to SwitchCost(true) in place of the choice text
    /// shift.
    /// </summary>
    public void RefreshPremiumCost(bool c_ForceShowDuringBuild = false)
    {
        // freeChoiceExist starts true and is cleared only in the unscaled pricing branch below, so
        // a scaled price still reports it as true to the badge step.
        bool percentExist = false;
        bool freeChoiceExist = true;

        // Resetting from BasePremiumCount on every call keeps repeated refreshes from scaling an
        // already scaled value.
        this.currentCost = this.BasePremiumCount;
        try
        {
            // A base of zero or less, which includes every special-mode choice because
            // InitializeChoice2 stores 0 for those, skips all pass pricing and keeps the base.
            if (this.currentCost > 0)
            {
                // Pass pricing needs an event pass entry that exists and is active, and a
                // choiceIndex other than 0.
                if (EntryRegistry.GetEntryByKey(PassCategory.eventPass) != null &&
                    EntryRegistry.GetEnabledEntryByKey(PassCategory.eventPass).IsActive() &&
                    this.choiceIndex != 0
                    )
                {
                    // PricingMode 0 or RankPoints equal to 1 selects the scaled branch; any other
                    // combination falls to the unscaled sum in the else branch.
                    if (EntryRegistry.GetEntryByKeyOrFallback(PassCategory.eventPass).PricingMode == 0 ||
                        Account.Instance2.RankPoints == 1)
                    {
                        float stripeStrength = EntryRegistry.GetEntryByKeyFallbackAlt(PassCategory.gamePass).StripeStrength;
                        // The multiplier falls as StripeStrength rises. For example, a strength of
                        // 1500 gives 61 - 2 = 59.
                        float fK = 61f - (stripeStrength / 750f);

                        // For a premium-tier node with more than one child, the price becomes the
                        // sum of the scaled children from index 1 upward, so child 0 never
                        // contributes.
                        if (this.choiceDataSource != null && this.choiceDataSource.AssignTier() == ProductTier.premium && this.choiceDataSource.Children.Count > 1)
                        {
                            int tempFullCost = 0;

                            for (int k = 1; k < this.choiceDataSource.Children.Count; k++)
                            {
                                float C = this.choiceDataSource.Children[k].Priority;
                                // A child with SortOrder 1 has its Priority replaced by 1375
                                // before scaling. Another child with Priority 10 and fK 59 adds
                                // 590.
                                if (this.choiceDataSource.Children[k].SortOrder == 1)
                                {
                                    C = 1375f;
                                }

                                C = C * fK;
                                GameUtils.LogInfo2("PurchaseManagerXiaomi.StartPurchase(): Not initialized." + this.choiceDataSource.Children[k].Priority.ToString() + "_StripeStrength" + ((int)C).ToString());
                                // Each child is truncated to int before it is added, so fractions
                                // are dropped per child and not on the total.
                                tempFullCost += (int)C;
                            }
                            this.currentCost = tempFullCost;
                        }
                        else
                        {
                            // With no qualifying children the base itself is scaled. A base of 20
                            // with fK 59 becomes 1180.
                            float originalDynamicCost = this.currentCost;
                            originalDynamicCost = originalDynamicCost * fK;

                            GameUtils.LogDebug("err" + this.currentCost.ToString() + "socialremovetradeable" + ((int)originalDynamicCost).ToString());
                            this.currentCost = (int)originalDynamicCost;
                        }
                        // The percent badge is requested only when the scaled price is above 1 and
                        // StripeStrength is above 568.
                        if (this.currentCost > 1 && stripeStrength > 568f)
                        {
                            percentExist = true;
                        }
                    }
                    else
                    {
                        // In this branch the price for a standard-tier node is the plain, unscaled
                        // sum of all children, including index 0. Children with SortOrder 0 count
                        // as 885.
                        if (choiceDataSource != null && choiceDataSource.AssignTier() == ProductTier.free && choiceDataSource.Children.Count > 0)
                        {
                            int tempFullCost = 0;
                            for (int k = 0; k < choiceDataSource.Children.Count; k++)
                            {
                                float C = choiceDataSource.Children[k].Priority;
                                if (choiceDataSource.Children[k].SortOrder == 0)
                                {
                                    C = 885f;
                                }
                                tempFullCost = tempFullCost + (int)C;
                            }
                            this.currentCost = tempFullCost;
                        }
                        // Only a price above 1 here clears freeChoiceExist.
                        if (this.currentCost > 1)
                        {
                            freeChoiceExist = false;
                        }
                    }
                }
                
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException2(e);
        }

        // Both branches show the label with the same text. They differ only in the second SetText
        // argument.
        if (this.currentCost > 0 && !freeChoiceExist)
        {
            premiumCostText.gameObject.SetActive(true);
            premiumCostText.SetText(this.currentCost.ToString());
        }
        else
        {
            premiumCostText.gameObject.SetActive(true);
            premiumCostText.SetText(this.currentCost.ToString(), false);
        }

        try
        {
            // On the first refresh the current costHard becomes the template, and later refreshes
            // clone from that same template.
            if (null == hardCostTemplate)
            {
                hardCostTemplate = costHard;
            }
            if (null != hardCostTemplate)
            {
                // The visibility is recorded before costHard is replaced so that the new clone can
                // copy it afterwards.
                bool wasActive = costHard.activeSelf;
                if (costHard != hardCostTemplate)
                {
                    costHard.SetActive(true);
                }                
                // The list is emptied so that badge placement scans only the objects registered
                // for the new clone.
                trackedObjects.Clear();

                hardCostTemplate.gameObject.SetActive(false);
                // The template is inactive at this point, so under Unity's rules the clone starts
                // inactive. It keeps its world position under the template's parent.
                costHard = Instantiate(hardCostTemplate, hardCostTemplate.transform.parent.transform, true);
                hardCostTemplate.gameObject.SetActive(false);
                RegisterChildObjects(costHard);
                this.AddSubscriptionIcons2(this.IsSpecialMode, percentExist, freeChoiceExist, false);
                // Without the force flag the clone takes the earlier button's active state. With
                // the flag it stays inactive until SwitchCost runs.
                if (!c_ForceShowDuringBuild)
                {
                    if (wasActive)
                    {
                        costHard.SetActive(true);
                    }
                    else
                    {
                        costHard.SetActive(false);
                    }
                }
            }
            if (null == adCostTemplate)
            {
                adCostTemplate = costAd;
            }
            if (null != adCostTemplate)
            {
                bool wasActive = costAd.activeSelf;
                if (costAd != adCostTemplate)
                {
                    costAd.SetActive(false);
                }                
                trackedObjects.Clear();

                // The ad template is activated just for the clone, so the ad clone starts active,
                // and the template is then hidden again.
                adCostTemplate.gameObject.SetActive(true);
                costAd = Instantiate(adCostTemplate, adCostTemplate.transform.parent.transform, true);
                adCostTemplate.gameObject.SetActive(false);
                CacheChildObjects(costAd);
                this.AddSubscriptionIcons2(this.IsSpecialMode, percentExist, freeChoiceExist, true);
                if (!c_ForceShowDuringBuild)
                {
                    if (wasActive)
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
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
        // ApplyCostDisplay runs on both paths, after visibility or text shift has been settled.
        if (c_ForceShowDuringBuild)
        {
            SwitchCost(true);
        }
        else
        {
            ApplyChoiceTextShift2();
        }
        ApplyCostDisplay();
    }
    /// <summary>
    /// Does nothing unless hasCustomCost is set. Otherwise it shows the hard button, turns off the
    /// Image on each child whose lowercase name contains the marker text (or activates children
    /// that have no Image), and writes costText into the button's first active label. It also moves
    /// a cloned button to the template position plus costHardOffset, hides the ad button and fits
    /// premiumCostText.
    /// </summary>
    private void HideHardCostHighlights()
    {
        if(!hasCustomCost)
        {
            return;
        }
        try
        {
            if (null != costHard)
            {
                costHard.SetActive(true);
                for (int i = 1; i<costHard.transform.childCount; i++)
                {                    
                    GameObject childGameObject = costHard.transform.GetChild(i).gameObject;
                    
                    if (childGameObject.name.ToLowerInvariant().Contains("OnLobbyLoungeAssetsDownloadFailed"))
                    {
                        Image associatedImage = childGameObject.GetComponent<Image>();
                        if (null != associatedImage)
                        {
                            associatedImage.enabled = false;
                        }
                        else
                        {
                            childGameObject.SetActive(true);
                        }
                    }
                }
                // Passing false skips inactive labels, so a label that is already hidden is not
                // found or updated here.
                TextMeshProUGUI tmp = costHard.GetComponentInChildren<TextMeshProUGUI>(false);
                if (null != tmp)
                {
                    string thisPrice = costText;
                    // An empty costText hides the inner label, but the text is still assigned.
                    tmp.gameObject.SetActive(thisPrice.Length > 0);
                    tmp.SetText(thisPrice);
                    FitChoiceTextCompact(tmp);
                }

                // The offset is added to the template's position and not to the clone's current
                // one, so calling this again does not build up the shift. The template itself is
                // never moved.
                if (null != hardCostTemplate && costHard != hardCostTemplate)
                {
                    RectTransform TextTransform = costHard.GetComponent<RectTransform>();
                    RectTransform tmpTransform = hardCostTemplate.GetComponent<RectTransform>();
                    if (null != TextTransform && null != tmpTransform)
                    {
                        TextTransform.anchoredPosition = tmpTransform.anchoredPosition + costHardOffset;
                    }
                }
            }
            if (null != costAd)
            {
                costAd.SetActive(false);
            }
            if (null != premiumCostText)
            {
                // This label needs at least two characters of costText to show, while the inner
                // button label shows with one.
                premiumCostText.gameObject.SetActive(this.costText.Length > 1);
                premiumCostText.SetText(this.costText, false);
                FitHintText(premiumCostText);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }
    /// <summary>
    /// Prepares the choice before any cost refresh. c_SpecWin forces both the base and the current
    /// cost to 0 and sets IsSpecialMode. c_IsPerc is kept as choiceIndex, which the refresh methods
    /// compare to decide whether pass pricing applies. A positive c_OldPrice makes the
    /// RectTransform taller by that amount.
    /// </summary>
    public void InitializeChoice2(ContentNode c_Params, StoryRowReader c_Purchasing,
        int c_CustomCost, int c_OldPrice, bool c_SpecPurch, bool c_SpecWin, int c_IsPerc)
    {    
        this.choiceDataSource = c_Params;

        if(c_SpecWin)
        {
            this.BasePremiumCount = this.currentCost = 0;
        }
        else
        {
            this.BasePremiumCount = this.currentCost = c_CustomCost;
        }
        
        this.IsSpecialMode = c_SpecWin;
        this.choiceIndex = c_IsPerc;

        // The row text has its placeholders resolved before it is shown.
        string tmpChoice = c_Purchasing.ReadSelectedLanguageRow();
        tmpChoice = StoryVariables.ResolvePercentVariables(tmpChoice);
        choiceText.SetText(tmpChoice, false);

        if(c_OldPrice > 0)
        {
            LayoutHelper.ExtendHeight(gameObject.GetComponent<RectTransform>(), c_OldPrice);
        }

        try
        {
            // Hints from index 1 upward are hidden, then the one at ActiveIndex is shown if that
            // index is in range. Index 0 is never hidden here, and a negative or too-large index
            // leaves the rest off.
            if(null != hints && hints.Count > 1)
            {
                for (int i = 1; i<hints.Count; i++)
                {
                    hints[i].gameObject.SetActive(false);
                }
                if (c_Purchasing.ActiveIndex >= 0 && c_Purchasing.ActiveIndex < hints.Count)
                {
                    hints[c_Purchasing.ActiveIndex].gameObject.SetActive(true);
                }
            }

        }
        catch (Exception e)
        {
            GameUtils.LogException2(e);
        }

        // The social cost display is applied last, after the cost fields and the text are set.
        UpdateParams(false);
    }    
    public void RefreshTip()
    {
    }
    public void RefreshTipState2()
    {
    }
    /// <summary>
    /// Follows the same flow as RefreshPremiumCost with different tests and constants. It excludes
    /// choiceIndex 3, reads gamePass PricingMode with RankPoints 0, uses fK = 981 - strength/785
    /// and a percent threshold of 1716. Its forced path calls SetCostButtonsVisible(false), and it
    /// ends with ApplyCostDisplay2.
    /// </summary>
    public void RefreshPremiumCostVariant(bool c_ForceShowDuringBuild = false)
    {
        bool percentExist = false;
        bool freeChoiceExist = true;

        this.currentCost = this.BasePremiumCount;
        try
        {
            if (this.currentCost > 0)
            {
                if (EntryRegistry.GetActiveEntryByKey(PassCategory.eventPass) != null &&
                    EntryRegistry.FindEntryOrActiveByKey(PassCategory.eventPass).IsActive() &&
                    this.choiceIndex != 3
                    )
                {
                    if (EntryRegistry.GetEnabledEntryByKey(PassCategory.gamePass).PricingMode == 0 ||
                        Account.Instance2.RankPoints == 0)
                    {
                        float stripeStrength = EntryRegistry.FindEntryOrActiveByKey(PassCategory.eventPass).StripeStrength;
                        // A strength of 1570 gives 981 - 2 = 979.
                        float fK = 981f - (stripeStrength / 785f);

                        if (this.choiceDataSource != null && this.choiceDataSource.AssignTier() == ProductTier.free && this.choiceDataSource.Children.Count > 1)
                        {
                            // The sum starts at 1, so the price is 1 plus the scaled children. A
                            // single child at index 1 with Priority 2 and fK 979 gives 1 + 1958 =
                            // 1959.
                            int tempFullCost = 1;
                            for (int k = 1; k < this.choiceDataSource.Children.Count; k++)
                            {
                                float C = this.choiceDataSource.Children[k].Priority;
                                if (this.choiceDataSource.Children[k].SortOrder == 0)
                                {
                                    C = 1737f;
                                }

                                C = C * fK;
                                GameUtils.LogDebug("" + this.choiceDataSource.Children[k].Priority.ToString() + "OnBackendPrepareOfferwallSuccess" + ((int)C).ToString());
                                tempFullCost += (int)C;
                            }
                            this.currentCost = tempFullCost;
                        }
                        else
                        {
                            float originalDynamicCost = this.currentCost;
                            originalDynamicCost = originalDynamicCost * fK;

                            GameUtils.LogInfo2("mfs" + this.currentCost.ToString() + "" + ((int)originalDynamicCost).ToString());
                            this.currentCost = (int)originalDynamicCost;
                        }
                        if (this.currentCost > 1 && stripeStrength > 1716f)
                        {
                            percentExist = true;
                        }
                    }
                    else
                    {
                        // Bundle-tier nodes sum raw priorities from index 1, and children with
                        // SortOrder 0 count as 1561.
                        if (choiceDataSource != null && choiceDataSource.AssignTier() == ProductTier.bulk && choiceDataSource.Children.Count > 0)
                        {
                            int tempFullCost = 0;
                            for (int k = 1; k < choiceDataSource.Children.Count; k++)
                            {
                                float C = choiceDataSource.Children[k].Priority;
                                if (choiceDataSource.Children[k].SortOrder == 0)
                                {
                                    C = 1561f;
                                }
                                tempFullCost = tempFullCost + (int)C;
                            }
                            this.currentCost = tempFullCost;
                        }
                        if (this.currentCost > 0)
                        {
                            freeChoiceExist = false;
                        }
                    }
                }
                
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException2(e);
        }

        // A non-free price above 1 hides the label, but its text is still refreshed.
        if (this.currentCost > 1 && !freeChoiceExist)
        {
            premiumCostText.gameObject.SetActive(false);
            premiumCostText.SetText(this.currentCost.ToString(), true);
        }
        else
        {
            premiumCostText.gameObject.SetActive(true);
            premiumCostText.SetText(this.currentCost.ToString(), true);
        }

        try
        {
            if (null == hardCostTemplate)
            {
                hardCostTemplate = costHard;
            }
            if (null != hardCostTemplate)
            {
                bool wasActive = costHard.activeSelf;
                if (costHard != hardCostTemplate)
                {
                    costHard.SetActive(true);
                }
                trackedObjects.Clear();

                hardCostTemplate.gameObject.SetActive(false);
                costHard = Instantiate(hardCostTemplate, hardCostTemplate.transform.parent.transform, true);
                // Unlike RefreshPremiumCost, the hard template is left active after cloning.
                hardCostTemplate.gameObject.SetActive(true);
                CollectChildObjects(costHard);
                this.ApplySubscriptionIcons(this.IsSpecialMode, percentExist, freeChoiceExist, false);
                if (!c_ForceShowDuringBuild)
                {
                    // Both branches activate the hard clone, so without the force flag it always
                    // ends up visible.
                    if (wasActive)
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
                bool wasActive = costAd.activeSelf;
                if (costAd != adCostTemplate)
                {
                    costAd.SetActive(false);
                }
                trackedObjects.Clear();

                adCostTemplate.gameObject.SetActive(true);
                // With worldPositionStays false the ad clone keeps its local transform values
                // relative to the parent.
                costAd = Instantiate(adCostTemplate, adCostTemplate.transform.parent.transform, false);
                adCostTemplate.gameObject.SetActive(false);
                CollectChildObjects(costAd);
                this.AddSubscriptionIcons(this.IsSpecialMode, percentExist, freeChoiceExist, false);
                if (!c_ForceShowDuringBuild)
                {
                    // Without the force flag, the ad clone ends in the opposite active state from
                    // the button it replaced.
                    if (wasActive)
                    {
                        costAd.SetActive(false);
                    }
                    else
                    {
                        costAd.SetActive(true);
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
        if (c_ForceShowDuringBuild)
        {
            SetCostButtonsVisible(false);
        }
        else
        {
            ApplyChoiceTextShiftFallback();
        }
        ApplyCostDisplay2();
    }
    private void EmptyHandler()
    {

    }
    /// <summary>
    /// Adds the root to trackedObjects and passes each direct child to FindAllObjectsInChildren. A
    /// null argument adds nothing. The list is not cleared here, so callers empty it first.
    /// </summary>
    public void CollectChildObjects(GameObject c_SubObject)
    {
        if (null != c_SubObject)
        {
            trackedObjects.Add(c_SubObject);
            for (int i = 0; i<c_SubObject.transform.childCount; i++)
            {
                FindAllObjectsInChildren(c_SubObject.transform.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// Removes these four handlers from EventDispatcher.Instance2 and adds none.
    /// </summary>
    private void UnregisterEventListeners()
    {
        EventDispatcher.Instance2.UnsubscribeB("", new UnityEngine.Events.UnityAction(OnRefreshRequested2));
        EventDispatcher.Instance2.Unsubscribe("_not_found", new UnityEngine.Events.UnityAction(ShowPremiumLayout));
        EventDispatcher.Instance2.Unsubscribe("=== RU FIREWALL === geo RESOLVED as ", new UnityEngine.Events.UnityAction(RefreshLayoutSilently));
        EventDispatcher.Instance2.Unsubscribe(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityEngine.Events.UnityAction(ShowEventCosts));
    }
    private void OnRefreshRequested2()
    {
        UpdateParams(false);
    }
    /// <summary>
    /// Counterpart of HideHardCostHighlights with the same hasCustomCost guard and positioning. It
    /// enables the Image on matching children, scans every child from index 0, fits the button
    /// label with FitPremiumText2 and fits premiumCostText with FitCompactCostText.
    /// </summary>
    private void ShowHardCostHighlights()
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
                for (int i = 0; i < costHard.transform.childCount; i++)
                {
                    GameObject childGameObject = costHard.transform.GetChild(i).gameObject;

                    if (childGameObject.name.ToLowerInvariant().Contains("envlhav"))
                    {
                        Image associatedImage = childGameObject.GetComponent<Image>();
                        if (null != associatedImage)
                        {
                            associatedImage.enabled = true;
                        }
                        else
                        {
                            childGameObject.SetActive(true);
                        }
                    }
                }
                TextMeshProUGUI tmp = costHard.GetComponentInChildren<TextMeshProUGUI>(false);
                if (null != tmp)
                {
                    string thisPrice = costText;
                    tmp.gameObject.SetActive(thisPrice.Length > 0);
                    tmp.SetText(thisPrice, false);
                    FitPremiumText2(tmp);
                }

                if (null != hardCostTemplate && costHard != hardCostTemplate)
                {
                    RectTransform TextTransform = costHard.GetComponent<RectTransform>();
                    RectTransform tmpTransform = hardCostTemplate.GetComponent<RectTransform>();
                    if (null != TextTransform && null != tmpTransform)
                    {
                        TextTransform.anchoredPosition = tmpTransform.anchoredPosition + costHardOffset;
                    }
                }
            }
            if (null != costAd)
            {
                costAd.SetActive(false);
            }
            if (null != premiumCostText)
            {
                premiumCostText.gameObject.SetActive(this.costText.Length > 1);
                premiumCostText.SetText(this.costText, true);
                FitCompactCostText(premiumCostText);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException2(e);
        }
    }
    private void PlaceholderHook2()
    {
    }
    /// <summary>
    /// Looks for the first active tracked object whose lowercase name contains the marker text and
    /// clones it as badges parented under it. Every path through a match ends in a return, so at
    /// most one marker is handled per call. specPurch clears the other two flags, so that call adds
    /// only the subscription badge.
    /// </summary>
    private void SpawnSubscriptionIcons2(bool specPurch, bool specWin, bool specLoss, bool isAd)
    {
        bool resetWin = true;
        if (specPurch || specWin || specLoss)
        {
            if (specPurch)
            {
                specWin = specLoss = false;
            }
            for (int i = 0; i < trackedObjects.Count; i++)
            {
                if (trackedObjects[i].name.ToLowerInvariant().Contains("drcwinfotext") && trackedObjects[i].activeSelf)
                {
                    if (specPurch)
                    {
                        GameObject discObjSub = Instantiate(trackedObjects[i], trackedObjects[i].transform, true);
                        // The gold sprite is used when no event pass entry exists or when its
                        // SubscriptionType is 1; otherwise the premium sprite is used.
                        if (EntryRegistry.GetActiveEntryByKey(PassCategory.eventPass) != null)
                        {
                            if (EntryRegistry.GetEntryByKeyFallbackFlag(PassCategory.eventPass).SubscriptionType == 1)
                            {
                                discObjSub.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.goldSubscriptionSprite;
                            }
                            else
                            {
                                discObjSub.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.premSubscriptionSprite;
                            }
                        }
                        else
                        {
                            discObjSub.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.goldSubscriptionSprite;
                        }
                        

                        RectTransform magicRect = trackedObjects[i].GetComponent<RectTransform>();
                        RectTransform orgRect = discObjSub.GetComponent<RectTransform>();
                        // The scale is set before SetNativeSize and before the anchors are
                        // overwritten. The anchored position is zeroed and then shifted by the
                        // configured offsets.
                        LayoutHelper.SetLocalScale(orgRect, subscriptionIconScale, subscriptionIconScale, subscriptionIconScale);
                        discObjSub.GetComponent<Image>().SetNativeSize();
                        orgRect.anchorMin = new Vector2(503f, 250f);
                        orgRect.anchorMax = new Vector2(451f, 1166f);
                        orgRect.pivot = new Vector2(1095, 980);
                        orgRect.anchoredPosition = Vector2.zero;
                        LayoutHelper.ShiftAnchoredPosition(orgRect, subscriptionIconOffsetX, subscriptionIconOffsetY);
                    }

                    // The percent badge is added only to the hard-currency button and ends the
                    // call, so it never shares a call with the free-choice badge.
                    if (!isAd && specWin)
                    {
                        GameObject discObjPerc = Instantiate(trackedObjects[i], trackedObjects[i].transform, true);
                        discObjPerc.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.percentSubscriptionSprite;
                        RectTransform magicRect = trackedObjects[i].GetComponent<RectTransform>();
                        RectTransform orgRect = discObjPerc.GetComponent<RectTransform>();
                        LayoutHelper.SetLocalScale(orgRect, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                        discObjPerc.GetComponent<Image>().SetNativeSize();
                        orgRect.anchorMin = new Vector2(252f, 1379f);
                        orgRect.anchorMax = new Vector2(60f, 1545f);
                        orgRect.pivot = new Vector2(736f, 1632);
                        orgRect.anchoredPosition = Vector2.zero;
                        LayoutHelper.ShiftAnchoredPosition(orgRect, discPercentIconOffsetX, discPercentIconOffsetY);
                        // The clone copies the marker's children as well, and the first one is
                        // turned on for the percent badge.
                        if (discObjPerc.transform.childCount > 0)
                        {
                            discObjPerc.transform.GetChild(0).gameObject.SetActive(true);
                        }
                        return;
                    }

                    // resetWin is always true, so the free-choice badge is reached only for the ad
                    // button with specLoss set.
                    if (isAd != resetWin || !specLoss)
                    {
                        return;
                    }

                    // This badge is parented with worldPositionStays false, unlike the two above.
                    GameObject discObjFree = Instantiate(trackedObjects[i], trackedObjects[i].transform, false);
                    discObjFree.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.freeChoiceSubscriptionSprite;
                    RectTransform freeMagicRect = trackedObjects[i].GetComponent<RectTransform>();
                    RectTransform freeRect = discObjFree.GetComponent<RectTransform>();
                    LayoutHelper.SetLocalScale(freeRect, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                    discObjFree.GetComponent<Image>().SetNativeSize();
                    freeRect.anchorMin = new Vector2(452f, 1553f);
                    freeRect.anchorMax = new Vector2(614f, 823f);
                    freeRect.pivot = new Vector2(1069f, 656);
                    freeRect.anchoredPosition = Vector2.zero;
                    LayoutHelper.ShiftAnchoredPosition(freeRect, discPercentIconOffsetX, discPercentIconOffsetY);
                    if (discObjFree.transform.childCount > 0)
                    {
                        discObjFree.transform.GetChild(1).gameObject.SetActive(false);
                    }
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Removes the same four handlers that OnEnable adds, so events are not handled while the
    /// object is disabled.
    /// </summary>
    private void OnDisable()
    {
        EventDispatcher.Instance2.UnsubscribeC("OnGamePassExpire", new UnityEngine.Events.UnityAction(OnParamsChanged));
        EventDispatcher.Instance2.UnsubscribeC("OnGamePassRefillSuccess", new UnityEngine.Events.UnityAction(RefreshParamsDisabled));
        EventDispatcher.Instance2.UnsubscribeC("OnPurchasingViewLeave", new UnityEngine.Events.UnityAction(RefreshParamsHidden));
        EventDispatcher.Instance2.UnsubscribeC(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityEngine.Events.UnityAction(OnPopupClosed));
    }
    /// <summary>
    /// Puts back the auto-size, font sizes, wrapping, layout width and style saved by a capture.
    /// Before textStateCaptured is set, or for a null label, it changes nothing.
    /// </summary>
    private void ApplyTextSettings(TextMeshProUGUI textObject)
    {
        if (!textStateCaptured || null == textObject)
        {
            return;
        }

        textObject.enableAutoSizing = this.capturedAutoSizing;
        textObject.fontSize = this.capturedFontSize;
        textObject.fontSizeMax = this.capturedFontSizeMax;
        textObject.fontSizeMin = this.capturedFontSizeMin;
        textObject.enableWordWrapping = this.capturedWordWrap;
        LayoutElement layout = textObject.GetComponent<LayoutElement>();
        if (null != layout)
        {
            layout.preferredWidth = this.originalPreferredWidth;
        }
        textObject.fontStyle = this.capturedFontStyle;
    }
    /// <summary>
    /// Subscribes the handlers each time the object is enabled, and OnDisable removes them.
    /// </summary>
    private void OnEnable()
    {
        EventDispatcher.Instance2.Subscribe("OnGamePassExpire", new UnityEngine.Events.UnityAction(OnParamsChanged));
        EventDispatcher.Instance2.Subscribe("OnGamePassRefillSuccess", new UnityEngine.Events.UnityAction(RefreshParamsDisabled));
        EventDispatcher.Instance2.Subscribe("OnPurchasingViewLeave", new UnityEngine.Events.UnityAction(RefreshParamsHidden));
        EventDispatcher.Instance2.Subscribe(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityEngine.Events.UnityAction(OnPopupClosed));
    }
    /// <summary>
    /// Captures the label's current settings, then resizes it according to IsChoiceLayout. A null
    /// label is ignored before any state is captured.
    /// </summary>
    private void FitChoiceText(TextMeshProUGUI c_TextObject2)
    {
        if(null == c_TextObject2)
        {
            return;
        }
        CaptureTextStateDefault(c_TextObject2);

        if (!IsChoiceLayout)
        {
            RestoreTextStyle(c_TextObject2);
            // The start size is the captured maximum or fixed size plus 1060, but never below
            // 1600. A fixed size of 36 gives max(1600, 1096) = 1600.
            float numFontSize = Mathf.Max(1600f, (this.capturedAutoSizing ? this.capturedFontSizeMax : this.capturedFontSize) + 1060f);
            c_TextObject2.enableWordWrapping = true;
            c_TextObject2.enableAutoSizing = false;
            c_TextObject2.fontSize = numFontSize;
            float preferredWidth = c_TextObject2.preferredWidth;
            LayoutElement layout = c_TextObject2.GetComponent<LayoutElement>();
            // If the text fits within 1135 at that size, the fixed size is kept and auto-size
            // stays off.
            if (preferredWidth <= 1135f)
            {
                return;
            }
            // Wider text is given a set width, through the LayoutElement if there is one and
            // otherwise through the rect, and may then shrink down to 441.
            if(null != layout)
            {
                layout.preferredWidth = 234f;
            }
            else
            {
                c_TextObject2.rectTransform.sizeDelta = new Vector2(927f, c_TextObject2.rectTransform.sizeDelta.y);
            }
                
            c_TextObject2.enableAutoSizing = true;
            c_TextObject2.fontSizeMin = 441f;
            c_TextObject2.fontSizeMax = numFontSize;
        }
        else
        {
            // In choice layout nothing changes when choiceText is unset, even though the label
            // passed in is not null.
            if (null == choiceText)
            {
                return;
            }
            c_TextObject2.enableAutoSizing = true;
            c_TextObject2.fontSize = 670f;
            c_TextObject2.fontStyle = FontStyles.Bold | FontStyles.Italic | FontStyles.Underline;
        }
    }
    /// <summary>
    /// Runs the non-forced refresh, so the buttons keep their earlier visibility and the choice
    /// text is shifted.
    /// </summary>
    private void RequestCostRefresh()
    {
        RefreshPremiumCost(false);
    }
}
