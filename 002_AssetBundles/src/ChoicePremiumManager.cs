/*
 * Computes the premium price shown for a story choice and rebuilds its hard-currency and ad cost
 * buttons to display it. UpdateParams starts from BasePremiumCount and applies an active game
 * pass, either as a percentage discount or as a free choice, summing child items for bulk sources.
 * It then writes the price text and clones fresh copies of the two cost button templates. Each
 * clone is scanned into trackedObjects, and AddSubscriptionIcons attaches a subscription, discount
 * or free-choice badge to its hard-currency image. The two event handlers choose silent or visible
 * refreshes, and ClearCachedObjects drops the templates so the next update captures them again.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Premium Manager for choice dialogue.
/// </summary>
public partial class ChoicePremiumManager : MonoBehaviour
{
    // Refereces for Inspector data
    public TextMeshProUGUI choiceText;
    public TextMeshProUGUI premiumCostText;
    public GameObject tipObject;
    public GameObject costHard;
    public GameObject costAd;
    public List<Image> hints;
    public float subscriptionIconOffsetX;
    public int choiceTextRightMaxExtension;

    /// <summary>
    /// Starting price for every UpdateParams call; discounts and bulk sums are computed from it
    /// afresh each time, never from the previous result.
    /// </summary>
    private int BasePremiumCount;
    /// <summary>
    /// Passed to AddSubscriptionIcons as showSubscription, so when true the subscription badge
    /// replaces any discount or free-choice badge.
    /// </summary>
    private bool IsSpecialMode;
    /// <summary>
    /// Cost objects captured from costHard and costAd on the first update; every later update
    /// clones these, so costHard and costAd then point to the latest clone.
    /// </summary>
    private GameObject hardCostTemplate;
    private GameObject adCostTemplate;
    /// <summary>
    /// When this is a bulk-tier node with children, the price is the sum of its children's Priority
    /// values instead of BasePremiumCount.
    /// </summary>
    private ContentNode choiceDataSource;
    private bool hasCustomCost;
    private bool IsChoiceLayout;
    private bool textStateCaptured;
    private bool capturedAutoSizing;
    private float capturedFontSize;
    private float capturedFontSizeMax;
    private float capturedFontSizeMin;
    private FontStyles capturedFontStyle;

    private const float IconSpacing = 180f;
    private const float LabelPadding = 12f;
    private const float LabelOffset = -4f;

    #region Event handlers

    /// <summary>
    /// Silent refresh: the new clones stay active as instantiated, and the update ends with
    /// SwitchCost(false).
    /// </summary>
    private void OnParamsChangedSilently()
    {
        UpdateParams(true);
    }

    /// <summary>
    /// Visible refresh: each new clone copies the active state of the clone it replaces.
    /// </summary>
    private void OnParamsChanged()
    {
        UpdateParams(false);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The latest clones are destroyed and costHard and costAd hold the templates again, with the
    /// clones' visibility, so the next UpdateParams captures the templates again.
    /// </summary>
    private void ClearCachedObjects()
    {
        this.trackedObjects.Clear();
        this.costHard = this.RestoreCostTemplate(this.costHard, this.hardCostTemplate);
        this.costAd = this.RestoreCostTemplate(this.costAd, this.adCostTemplate);
        this.hardCostTemplate = null;
        this.adCostTemplate = null;
    }

    private void OnDisabledClearCache()
    {
        this.trackedObjects.Clear();
        this.costHard = this.RestoreCostTemplate(this.costHard, this.hardCostTemplate);
        this.costAd = this.RestoreCostTemplate(this.costAd, this.adCostTemplate);
        this.hardCostTemplate = null;
        this.adCostTemplate = null;
    }

    private GameObject RestoreCostTemplate(GameObject current, GameObject template)
    {
        if (null == template || current == template)
        {
            return current;
        }
        if (null != current)
        {
            template.SetActive(current.activeSelf);
            UnityEngine.Object.Destroy(current);
        }
        return template;
    }

    public void UpdateTipVisibility()
    {
    }

    public void RefreshTipState()
    {
    }

    /// <summary>
    /// Marks the choice as having a custom cost in choice layout and restores premiumCostText's
    /// captured text style.
    /// </summary>
    public void ShowFallbackText()
    {
        this.hasCustomCost = true;
        this.costText = "";
        this.IsChoiceLayout = true;
        this.RestoreTextStyleSnapshot(premiumCostText);
    }

    private void AddSubscriptionIcons(bool showSubscription, bool showDiscount, bool showFreeChoice, bool isAdCost)
    {
        if (showSubscription || showDiscount || showFreeChoice)
        {
            // The subscription badge wins: once it is shown, no discount or free-choice badge is
            // added.
            if (showSubscription)
            {
                showDiscount = false;
                showFreeChoice = false;
            }
            for (int i = 0; i < trackedObjects.Count; i++)
            {
                // Only the first active object whose lower-cased name contains imagehard gets
                // badges; the break below stops the scan there, and if nothing matches, no badge
                // is added.
                if (trackedObjects[i].name.ToLowerInvariant().Contains("imagehard") && trackedObjects[i].activeSelf)
                {
                    if (showSubscription)
                    {
                        // The badge is a copy of the matched image, parented to it, so it inherits
                        // the image's components and children before its sprite, scale and
                        // placement are overwritten.
                        GameObject subscriptionIcon = UnityEngine.Object.Instantiate(trackedObjects[i], trackedObjects[i].transform);
                        // With no game-pass entry, or with tier 1, the gold sprite is used; any
                        // other tier uses the premium sprite.
                        if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) != null)
                        {
                            if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass).SubscriptionTier == 1)
                            {
                                subscriptionIcon.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.goldSubscriptionSprite;
                            }
                            else
                            {
                                subscriptionIcon.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.premSubscriptionSprite;
                            }
                        }
                        else
                        {
                            subscriptionIcon.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.goldSubscriptionSprite;
                        }
                        // Scale is set before SetNativeSize, which resizes the rect to the sprite;
                        // the rect is then centred on its parent and shifted by the configured
                        // offset.
                        RectTransform iconRect = subscriptionIcon.GetComponent<RectTransform>();
                        LayoutHelper.SetScale(iconRect, subscriptionIconScale, subscriptionIconScale, subscriptionIconScale);
                        subscriptionIcon.GetComponent<Image>().SetNativeSize();
                        iconRect.anchorMin = new Vector2(0.5f, 0.5f);
                        iconRect.anchorMax = new Vector2(0.5f, 0.5f);
                        iconRect.pivot = new Vector2(0.5f, 0.5f);
                        iconRect.anchoredPosition = Vector2.zero;
                        LayoutHelper.SetOffset(iconRect, subscriptionIconOffsetX, subscriptionIconOffsetY);
                    }
                    // Discount and free-choice badges go only on the hard-currency button, never
                    // on the ad one; if both flags are set, the discount takes precedence.
                    if (!isAdCost && showDiscount)
                    {
                        GameObject discountIcon = UnityEngine.Object.Instantiate(trackedObjects[i], trackedObjects[i].transform);
                        discountIcon.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.percentSubscriptionSprite;
                        RectTransform iconRect = discountIcon.GetComponent<RectTransform>();
                        LayoutHelper.SetScale(iconRect, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                        discountIcon.GetComponent<Image>().SetNativeSize();
                        iconRect.anchorMin = new Vector2(0.5f, 0.5f);
                        iconRect.anchorMax = new Vector2(0.5f, 0.5f);
                        iconRect.pivot = new Vector2(0.5f, 0.5f);
                        iconRect.anchoredPosition = Vector2.zero;
                        LayoutHelper.SetOffset(iconRect, discPercentIconOffsetX, discPercentIconOffsetY);
                        // The copied image's first child is hidden so that only the badge sprite
                        // shows.
                        if (discountIcon.transform.childCount > 0)
                        {
                            discountIcon.transform.GetChild(0).gameObject.SetActive(false);
                        }
                    }
                    else if (!isAdCost && showFreeChoice)
                    {
                        GameObject freeChoiceIcon = UnityEngine.Object.Instantiate(trackedObjects[i], trackedObjects[i].transform);
                        freeChoiceIcon.GetComponent<Image>().sprite = AssetsManager.Instance2.lobbyDataAsset.freeChoiceSubscriptionSprite;
                        RectTransform iconRect = freeChoiceIcon.GetComponent<RectTransform>();
                        LayoutHelper.SetScale(iconRect, discPercentIconScale, discPercentIconScale, discPercentIconScale);
                        freeChoiceIcon.GetComponent<Image>().SetNativeSize();
                        iconRect.anchorMin = new Vector2(0.5f, 0.5f);
                        iconRect.anchorMax = new Vector2(0.5f, 0.5f);
                        iconRect.pivot = new Vector2(0.5f, 0.5f);
                        iconRect.anchoredPosition = Vector2.zero;
                        LayoutHelper.SetOffset(iconRect, discPercentIconOffsetX, discPercentIconOffsetY);
                        if (freeChoiceIcon.transform.childCount > 0)
                        {
                            freeChoiceIcon.transform.GetChild(0).gameObject.SetActive(false);
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Update params.
    /// </summary>
    /// <param name="silent">Keep the active state of the cost objects untouched.</param>
    public void UpdateParams(bool silent = false)
    {
        // The game pass applies only when the cost is positive, the pass entry exists and is
        // active, and choiceIndex is not 2; otherwise currentCost stays at BasePremiumCount and no
        // badge flag is set.
        bool showDiscount = false;
        bool showFreeChoice = false;
        currentCost = BasePremiumCount;
        try
        {
            if (this.currentCost > 0 && EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) != null && EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass).IsActive() && this.choiceIndex != 2)
            {
                // When no free choices are left, or RankPoints is 1, the discount path runs;
                // otherwise the choice is treated as free.
                if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass).FreeChoicesLeft == 0 || Account.Instance2.RankPoints == 1)
                {
                    float discountPercent = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass).DiscountPercent;
                    // Multiplier for the remaining price: a 25 percent discount gives 0.75, so a
                    // cost of 10 becomes 7.5, truncated to 7.
                    float num = 1f - discountPercent / 100f;
                    if (this.choiceDataSource != null && this.choiceDataSource.AssignTier() == ProductTier.bulk && this.choiceDataSource.Children.Count > 0)
                    {
                        int num2 = 0;

                        // Each child is discounted and truncated separately before summing, and
                        // children with SortOrder 1 count as zero. Example at 25 percent:
                        // priorities 10, 5 with SortOrder 1, and 8 give 7 + 0 + 6 = 13.
                        for (int i = 0; i < this.choiceDataSource.Children.Count; i++)
                        {
                            float itemCost = (float)this.choiceDataSource.Children[i].Priority;
                            if (this.choiceDataSource.Children[i].SortOrder == 1)
                            {
                                itemCost = 0f;
                            }
                            itemCost *= num;
                            GameUtils.LogDebugIfEnabledFlag("ChoicePremiumManager.Initialize(): original cost discounted by bulk purchase:" + this.choiceDataSource.Children[i].Priority.ToString() + ", discounted cost:" + ((int)itemCost).ToString());
                            num2 += (int)itemCost;
                        }
                        this.currentCost = num2;
                    }
                    else
                    {
                        float discountedCost = (float)this.currentCost;
                        discountedCost *= num;
                        GameUtils.LogDebugIfEnabledFlag("ChoicePremiumManager.Initialize(): original cost:" + this.currentCost.ToString() + ", discounted cost:" + ((int)discountedCost).ToString());
                        this.currentCost = (int)discountedCost;
                    }
                    // The discount badge appears only if a positive price remains and the discount
                    // is above zero; a 100 percent discount leaves 0 and shows no badge.
                    if (this.currentCost > 0 && discountPercent > 0f)
                    {
                        showDiscount = true;
                    }
                }
                else
                {
                    // Free-choice path: bulk children are summed without any discount, with
                    // SortOrder 1 children again counting as zero; a non-bulk cost stays at
                    // BasePremiumCount.
                    if (this.choiceDataSource != null && this.choiceDataSource.AssignTier() == ProductTier.bulk && this.choiceDataSource.Children.Count > 0)
                    {
                        int num3 = 0;
                        for (int j = 0; j < this.choiceDataSource.Children.Count; j++)
                        {
                            float itemCost2 = (float)this.choiceDataSource.Children[j].Priority;
                            if (this.choiceDataSource.Children[j].SortOrder == 1)
                            {
                                itemCost2 = 0f;
                            }
                            num3 += (int)itemCost2;
                        }
                        this.currentCost = num3;
                    }
                    // The free-choice badge takes the place of the price text, which the check
                    // below hides.
                    if (this.currentCost > 0)
                    {
                        showFreeChoice = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A failure while pricing is only logged; the display continues with currentCost as
            // last assigned.
            GameUtils.LogException3(ex);
        }
        // The number is written even when the text is hidden, so it is already correct if the
        // object is shown later.
        if (this.currentCost > 0 && !showFreeChoice)
        {
            this.premiumCostText.gameObject.SetActive(true);
            this.premiumCostText.SetText(this.currentCost.ToString(), true);
        }
        else
        {
            this.premiumCostText.gameObject.SetActive(false);
            this.premiumCostText.SetText(this.currentCost.ToString(), true);
        }

        try
        {
            // The first call captures the inspector object as the template.
            if (null == this.hardCostTemplate)
            {
                this.hardCostTemplate = this.costHard;
            }
            if (null != this.hardCostTemplate)
            {
                // Read before costHard is replaced, so the new clone can inherit the visibility of
                // the one it replaces.
                bool hardWasActive = this.costHard.activeSelf;
                // On later calls costHard is the previous clone; it is hidden and destroyed, not reused.
                if (this.costHard != this.hardCostTemplate)
                {
                    this.costHard.SetActive(false);
                    UnityEngine.Object.Destroy(this.costHard);
                }
                this.trackedObjects.Clear();
                // The template is activated only for the Instantiate call so the clone starts
                // active under the same parent; the template is then hidden again so that only the
                // clone shows.
                this.hardCostTemplate.gameObject.SetActive(true);
                this.costHard = UnityEngine.Object.Instantiate<GameObject>(this.hardCostTemplate, this.hardCostTemplate.transform.parent.transform, false);
                this.hardCostTemplate.gameObject.SetActive(false);
                // trackedObjects was cleared above, so AddSubscriptionIcons searches only this
                // clone's hierarchy.
                this.FindAllObjectsInChildren(this.costHard);
                this.AddSubscriptionIcons(this.IsSpecialMode, showDiscount, showFreeChoice, false);
                // In a silent update the clone stays active as instantiated; otherwise it takes
                // the previous clone's visibility.
                if (!silent)
                {
                    if (hardWasActive)
                    {
                        this.costHard.SetActive(true);
                    }
                    else
                    {
                        this.costHard.SetActive(false);
                    }
                }
            }
            if (null == this.adCostTemplate)
            {
                this.adCostTemplate = this.costAd;
            }
            if (null != this.adCostTemplate)
            {
                bool adWasActive = this.costAd.activeSelf;
                if (this.costAd != this.adCostTemplate)
                {
                    this.costAd.SetActive(false);
                    UnityEngine.Object.Destroy(this.costAd);
                }
                // Same cloning sequence as the hard-currency button; passing isAdCost as true
                // limits this button to the subscription badge.
                this.trackedObjects.Clear();
                this.adCostTemplate.gameObject.SetActive(true);
                this.costAd = UnityEngine.Object.Instantiate<GameObject>(this.adCostTemplate, this.adCostTemplate.transform.parent.transform, false);
                this.adCostTemplate.gameObject.SetActive(false);
                this.FindAllObjectsInChildren(this.costAd);
                this.AddSubscriptionIcons(this.IsSpecialMode, showDiscount, showFreeChoice, true);
                if (!silent)
                {
                    if (adWasActive)
                    {
                        this.costAd.SetActive(true);
                    }
                    else
                    {
                        this.costAd.SetActive(false);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        // Silent updates finish with SwitchCost(false), while visible ones call
        // ApplyChoiceTextShift instead; RefreshCostDisplay runs in both cases.
        if (silent)
        {
            this.SwitchCost(false);
        }
        else
        {
            this.ApplyChoiceTextShift();
        }
        this.RefreshCostDisplay();
    }
    #endregion
}
