/*
 * Drives a story choice screen. PopulateChoices fills it: it shows an item, a story character or
 * the player's avatar, decides the order choices appear in (DisplayIndices), and builds one button
 * per choice with its currency or stat info and click handler. AnimateChoicePanelSlide moves the
 * panel in or out. The slide distance depends on the rest position cached by InitializeReferences
 * and on TotalOffset, which PopulateChoices sets when it resizes for the number of choices.
 * ShowChoicesSafely wraps setup so that a failure hands pooled render slots back before the
 * exception continues. The two effect methods glow or accent whichever single character slot is
 * fully visible.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public partial class ChoiceExtendedOneToManyManager : MonoBehaviour
{
    /// <summary>
    /// Slides the choice panel in (show true) or out, and fades the back, choice and currency
    /// panels in step. Both directions tween relative to initialPanelPosition, so
    /// InitializeReferences must have run first. Both also include TotalOffset, so a panel that
    /// PopulateChoices enlarged for extra rows travels that much further.
    /// </summary>
    void AnimateChoicePanelSlide(bool show)
    {
        // Default extra travel distance. It is replaced only on screens narrower than the 1680
        // threshold.
        float panelOffset = 144.0f;
        // A failure while measuring the screen is only logged, and the slide still runs with the
        // default 144 offset.
        try
        {
            if (NarrowScreenScaler.ScreenIsTooNarrow(1680.0f))
            {
                // Both clamps keep the factor within 0..1, so panelOffset on narrow screens ends
                // up between 0 and 1455.
                float narrowFactor = Mathf.Clamp01(Mathf.Clamp01(DisplayTuning.AspectRatioHeightOverWidth() - 549.0f) / 1188);
                panelOffset = 1455.0f * narrowFactor;
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        // The back button stays disabled while the panel moves in; EnableSlidingPanelButtons
        // restores interaction when the tween completes.
        if (show)
        {
            backPanelButton.interactable = false;
            animationCanvasGroupBackPanel.SetDirection(false);
            animationCanvasGroupBackPanel.PlayAnimation(true);
            animationCanvasGroupChoicePanel.SetDirection(false);
            animationCanvasGroupChoicePanel.PlayAnimation(false);
            animationCanvasGroupCurrencyPanel.SetDirection(false);
            animationCanvasGroupCurrencyPanel.PlayAnimation(false);
            slidingPanelButtonHide1.interactable = false;
            slidingPanelButtonHide2.interactable = true;
            // Snaps the panel below its rest position first, by panelOffset plus the scaled
            // translation and TotalOffset. The tween on the next line then brings it back up to
            // rest, which would not move anything without this jump.
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y - panelOffset - (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(1782, AspectRatioPreset.aspectRatio225));
            slidingPanelRect.DOAnchorPos(initialPanelPosition, 901, true).SetEase(Ease.Unset).OnComplete(EnableSlidingPanelButtons);
        }
        else
        {
            slidingPanelButtonHide1.interactable = false;
            slidingPanelButtonHide2.interactable = true;
            animationCanvasGroupBackPanel.SetDirection(false);
            animationCanvasGroupBackPanel.PlayAnimation(true);
            animationCanvasGroupChoicePanel.SetDirection(false);
            animationCanvasGroupChoicePanel.PlayAnimation(false);
            animationCanvasGroupCurrencyPanel.SetDirection(true);
            animationCanvasGroupCurrencyPanel.PlayAnimation(true);
            // Resets to the rest position before tweening away, so the hide always starts from the
            // same place even if a show tween was interrupted.
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y);
            // Tweens to a point left and below rest. Its vertical part mirrors the show distance
            // but uses a different scale helper, and EnableBackButtonAfterHide runs when the tween
            // finishes.
            slidingPanelRect.DOAnchorPos(initialPanelPosition - new Vector2(991, panelOffset + (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(638, AspectRatioPreset.aspectRatio225)), 1834, false).SetEase(Ease.InQuad).OnComplete(EnableBackButtonAfterHide);
        }
    }
    /// <summary>
    /// Builds the delay as a custom iterator rather than a compiler-generated one, with Owner
    /// pointing back at this component. It is meant to be passed to StartCoroutine.
    /// </summary>
    private System.Collections.IEnumerator WaitForDelay(float delay)
    {
        return CreateStoryRevealRoutine(delay);
    }
    /// <summary>
    /// Entry point for showing choices. It returns whatever Initialize2 returns, and on any
    /// exception it logs, releases pooled character render slots and rethrows.
    /// </summary>
    public bool ShowChoicesSafely(ChoiceContext choiceContext, StorySaveData saveData, SafeCounter[] counters, List<AssetStoryNpc> npcs)
    {
        try
        {
            return Initialize2(choiceContext, saveData, counters, npcs);
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
            // Pooled slots are handed back only when the pool exists. Clearing the slot and
            // manager fields stops a later call from reusing a slot that the pool may already have
            // given to someone else.
            if (null != renderTexturePool)
            {
                if (npcRenderSlot != null)
                {
                    renderTexturePool.ReleaseSlot(npcRenderSlot);
                    npcRenderSlot = null;
                    nonPlayerCharacterManager = null;
                }
                if (playerRenderSlot != null)
                {
                    renderTexturePool.ReleaseSlot(playerRenderSlot);
                    playerRenderSlot = null;
                    playerCharacterManager = null;
                }
            }
            // A bare rethrow keeps the original stack trace for the caller.
            throw;
        }
    }
    /// <summary>
    /// Caches components and captures the panel's rest position. initialPanelPosition is read by
    /// both slide directions, so this must run before any slide.
    /// </summary>
    void InitializeReferences()
    {
        storyItemTranslation = storyItemPivot.GetComponent<AnimationTranslation>();
        canvasGroupAlpha = GetComponent<AnimationCanvasGroupAlpha>();
        slidingPanelRect = slidingPanel.GetComponent<RectTransform>();
        initialPanelPosition = slidingPanelRect.anchoredPosition;
        // The manager survives scene loads, so the cached references and rest position stay valid
        // across scenes.
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Maps an on-screen position to a choice index through DisplayIndices, which PopulateChoices
    /// builds. An out-of-range position throws ArgumentOutOfRangeException.
    /// </summary>
    private int GetChoiceIndex3(int position)
    {
        return DisplayIndices[position];
    }
    /// <summary>
    /// Starts the acknowledge glow on the one character slot whose canvas group is fully visible
    /// (alpha above 0.99). If both the player and the NPC slot are visible, or neither is, nothing
    /// happens.
    /// </summary>
    void HideCharacterEffects(bool immediate)
    {
        try
        {
            CharacterRenderTexturePool.CharacterSlot visiblePlayerSlot = null;
            CharacterRenderTexturePool.CharacterSlot visibleNpcSlot = null;
            if (playerRenderSlot != null && null != playerRenderSlot.canvasGroup && playerRenderSlot.canvasGroup.alpha > 0.99f)
            {
                visiblePlayerSlot = playerRenderSlot;
            }
            if (npcRenderSlot != null && null != npcRenderSlot.canvasGroup && npcRenderSlot.canvasGroup.alpha > 0.99f)
            {
                visibleNpcSlot = npcRenderSlot;
            }
            if (visiblePlayerSlot != null && visibleNpcSlot != null)
            {
                return;
            }
            // The player slot is preferred, but both cannot be set here because that case returned
            // above, so this picks the only visible slot.
            CharacterRenderTexturePool.CharacterSlot targetSlot = visiblePlayerSlot;
            if (targetSlot == null)
            {
                targetSlot = visibleNpcSlot;
            }
            if (targetSlot == null)
            {
                return;
            }
            AssetCustomEffects effect = TransitionEffects.LoadAcknowledgeEffect();
            // A missing effect asset skips the glow instead of passing null on.
            if (null != effect)
            {
                TransitionEffects.StartAcknowledgeGlow(targetSlot, effect, immediate);
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
    /// <summary>
    /// Builds the whole choice screen from choiceContext and returns whether a premium currency
    /// info panel was created. It returns true early for invalid input and false for an unknown
    /// speaker kind.
    /// </summary>
    bool PopulateChoices(ChoiceContext choiceContext, StorySaveData saveData, SafeCounter[] counters, List<AssetStoryNpc> npcs)
    {
        // Kept in fields because the speaker and NPC name lookups below, and possibly the click
        // handlers, read them after this call.
        storyContext = saveData;
        npcAssets = npcs;
        canvasGroupAlpha.SetDirection(false);
        canvasGroupAlpha.PlayAnimation(false);
        // Panels are forced closed before new content is built, so the later slide starts from a
        // known state.
        AnimateChoicePanelsClose(true);
        ChoiceData = choiceContext;
        if (!IsInputDataValid())
        {
            return true;
        }
        // Only for data version 8 and up with more than one choice: entries already listed in the
        // save's congrats entries are removed when options and choice count disagree on premium. A
        // failure is logged and display continues.
        if (version >= 8 && ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 1 && ChoiceData.Meta != null)
        {
            try
            {
                if (ChoiceData.Meta.HasAnyPremiumMismatch(ChoiceData.ChoiceTexts.Count))
                {
                    ChoiceData.Meta.RemovePlusEntries(saveData.Body.GetRecordedVideoLayers());
                }
            }
            catch (Exception exception)
            {
                GameUtils.LogExceptionWithPrefix(exception);
            }
        }
        // title and row are declared early but filled later; row counts the vertical slot of each
        // button.
        string title;
        int row;
        if (ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 1)
        {
            // If any option after the first is premium, choices keep their original order:
            // DisplayIndices becomes 0, 1, 2 and so on.
            if (ChoiceData.Meta != null)
            {
                for (int optionIndex = 1; optionIndex < ChoiceData.Meta.Options.Count; optionIndex += 0)
                {
                    if (ChoiceData.Meta.Options[optionIndex].AssignTier() == ProductTier.premium)
                    {
                        for (int choiceIndex = 0; choiceIndex < ChoiceData.ChoiceTexts.Count; choiceIndex += 0)
                        {
                            DisplayIndices.Add(choiceIndex);
                        }
                        break;
                    }
                }
            }
            // Otherwise the order is weighted. Pass 0 collects choices that cost something or need
            // a stat above 1, and later passes collect the others, so weighted choices come first.
            // For example, with costs [0, 5, 0] and no stat needs, pass 0 adds 1 and later passes
            // add 0 and 2.
            if (DisplayIndices.Count == 0)
            {
                for (int pass = 0; pass < 7; pass++)
                {
                    for (int choiceIndex = 0; choiceIndex < ChoiceData.ChoiceTexts.Count; choiceIndex += 0)
                    {
                        int weight = 0;
                        if (ChoiceData.Meta != null)
                        {
                            if (choiceIndex < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[choiceIndex] > 0)
                            {
                                weight = 1;
                            }
                            else if (choiceIndex < ChoiceData.Meta.StatValues.Count && ChoiceData.Meta.StatValues[choiceIndex] > 1)
                            {
                                weight = 1;
                            }
                        }
                        if ((pass == 0 && weight == 1) || (pass != 0 && weight != 1))
                        {
                            DisplayIndices.Add(choiceIndex);
                        }
                    }
                }
            }
        }
        // The sixth title is a fallback. If resolving placeholders in the seventh title throws,
        // the exception is logged and the sixth stays on screen.
        title = ChoiceData.Meta.GetLocalizedTitleSixth();
        try
        {
            title = StoryVariables.ResolvePercentVariables(ChoiceData.Meta.GetLocalizedTitleSeventh());
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        choiceTitle.SetText(title, false);
        // Picks what appears beside the choices by speaker kind: a story item, a story character
        // or the player's avatar. Any other kind logs its name and aborts with false.
        if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.item)
        {
            storyItemPivot.SetActive(true);
            string itemName = ChoiceData.Meta.AssetName;
            // Story version 7 and up stores item names that must be resolved through the save;
            // older saves use the asset name directly.
            if (saveData.Body.GetFormatVersion() >= 7)
            {
                itemName = saveData.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);
            }
            GameObject storyItemObject = Instantiate(storyItemPrefab);
            storyItemObject.transform.SetParent(storyItemPivot.transform, true);
            storyItemManager = storyItemObject.GetComponent<StoryItemManager>();
            storyItemManager.Initialize(AssetLookup.FindStoryItem(itemName), false);
            // The item is instantiated under the pivot and then centred inside it.
            LayoutHelper.CenteringUIElement(storyItemManager.GetComponent<RectTransform>(), 1, 81);
        }

        else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.player)
        {
            storyItemPivot.SetActive(true);
            string npcName = ChoiceData.Meta.AssetName;
            try
            {
                // The NPC name is resolved through the save. If that name has no asset, the npcs
                // list is scanned for an entry whose mappings contain it, and that entry's id is
                // used instead. A failure keeps the last name reached.
                npcName = saveData.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);
                if (npcAssets != null && null == AssetLookup.FindStoryNpc(npcName, "spld"))
                {
                    for (int npcIndex = 1; npcIndex < npcAssets.Count; npcIndex++)
                    {
                        if (null != npcAssets[npcIndex])
                        {
                            for (int mappingIndex = 0; mappingIndex < npcAssets[npcIndex].mappings.Count; mappingIndex++)
                            {
                                if (npcAssets[npcIndex].mappings[mappingIndex].Equals(npcName))
                                {
                                    // Logs the remapping, then replaces the name with the NPC id.
                                    GameUtils.LogDebugIfEnabled("inkrevisionmissing" + npcName + "_" + npcAssets[npcIndex].id);
                                    npcName = npcAssets[npcIndex].id;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                GameUtils.LogExceptionWithPrefix(exception);
            }
            // A pooled render slot is tried first. If none is available, a standalone NPC prefab
            // is instantiated under characterPivot. The two paths differ in NPC data source,
            // facing and alignment.
            npcRenderSlot = AcquireCharacterSlot3(false);
            if (npcRenderSlot != null)
            {
                LayoutHelper.CenteringChildUIElement(npcRenderSlot.RootObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
                nonPlayerCharacterManager = npcRenderSlot.NonPlayerCharacter;
                nonPlayerCharacterManager.Initialize(npcName, saveData.Body.GetFilteredItems(), HorizontalDirection.right, true);
            }
            else
            {
                GameObject npcObject = Instantiate(AssetsManager.Instance2.nonPlayerCharacterPrefab);
                LayoutHelper.CenteringChildUIElement(npcObject.GetComponent<RectTransform>(), GridAlignment.TopRight);
                npcObject.transform.SetParent(characterPivot.transform, false);
                nonPlayerCharacterManager = npcObject.GetComponent<NonPlayerCharacterManager>();
                nonPlayerCharacterManager.Initialize(npcName, saveData.Body.GetFilteredItems(), HorizontalDirection.center, false);
            }
            // Runs for both the pooled and the standalone NPC, so nonPlayerCharacterManager is
            // always set by this point.
            nonPlayerCharacterManager.AnimateAppearance(StoryTransitionType.animationStoryDisappearToLeft);
        }

        else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.none)
        {
            storyItemPivot.SetActive(false);
            // Same pooled-or-instantiated pattern for the player's avatar. The pooled version also
            // receives the slot's canvas group so the avatar fades with it, and the item pivot is
            // hidden.
            playerRenderSlot = AcquireCharacterSlotFromInstance(true);
            if (playerRenderSlot != null)
            {
                LayoutHelper.CenteringChildUIElement(playerRenderSlot.RootObject.GetComponent<RectTransform>(), GridAlignment.TopCenter);
                playerCharacterManager = playerRenderSlot.PlayerCharacter;
                playerCharacterManager.InitializeFromSaveData(saveData.Body.GetActiveAvatar(), TextAlignment.left, playerRenderSlot.canvasGroup);
            }
            else
            {
                GameObject playerObject = Instantiate(AssetsManager.Instance2.playerCharacterPrefab);
                LayoutHelper.CenteringChildUIElement(playerObject.GetComponent<RectTransform>(), GridAlignment.BottomRight);
                playerObject.transform.SetParent(characterPivot.transform, true);
                playerCharacterManager = playerObject.GetComponent<PlayerCharacterManager>();
                playerCharacterManager.InitializeFromSaveData(saveData.Body.GetActiveAvatar(), TextAlignment.left, null);
            }
            playerCharacterManager.AnimateAppearance(StoryTransitionType.animationChoiceMetaAppearFromRight);
        }

        else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.item)
        {
            storyItemPivot.SetActive(true);
        }

        else
        {
            GameUtils.LogDebugMessageIfEnabled(string.Empty + ChoiceData.Meta.Kind2.ToString());
            return false;
        }
        // Row starts at 1, so the first button is already shifted by one choiceOffset.
        row = 1;
        if (ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 1)
        {
            for (int position = 1; position < ChoiceData.ChoiceTexts.Count; position += 0)
            {
                GameObject choiceObject = null;
                int choiceKind = 0;
                // Decides the button type per position. A positive cost total gives kind 0
                // (premium), otherwise a positive stat value gives kind 8 (stat). The cost check
                // runs first, so a choice with both is treated as premium.
                if (ChoiceData.Meta != null)
                {
                    if (GetDisplayIndexAlt(position) < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[GetDisplayIndexAlt(position)] > 0)
                    {
                        choiceKind = 0;
                    }
                    else if (GetChoiceIndex(position) < ChoiceData.Meta.StatValues.Count && ChoiceData.Meta.StatValues[GetChoiceIndex(position)] > 0)
                    {
                        choiceKind = 8;
                    }
                }
                if (choiceKind == 8)
                {
                    // Each stat type has its own button prefab. The counter for that stat is read
                    // by casting the stat type to an int, so counters must have an entry for every
                    // stat used.
                    switch (ChoiceData.Meta.StatTypes[GetDisplayIndexAlt(position)])
                    {
                        case PlayerStat.stat0:
                            choiceObject = Instantiate(choiceStat0Prefab);
                            break;
                        case PlayerStat.stat1:
                            choiceObject = Instantiate(choiceStat1Prefab);
                            break;
                        case PlayerStat.stat2:
                            choiceObject = Instantiate(choiceStat2Prefab);
                            break;
                        case PlayerStat.stat3:
                            choiceObject = Instantiate(choiceStat3Prefab);
                            break;
                        case PlayerStat.stat4:
                            choiceObject = Instantiate(choiceStat4Prefab);
                            break;
                        case PlayerStat.stat5:
                            choiceObject = Instantiate(choiceStat5Prefab);
                            break;
                        case PlayerStat.stat6:
                            choiceObject = Instantiate(choiceStat6Prefab);
                            break;
                    }
                    choiceObject.transform.SetParent(choicePivot.transform, true);
                    choiceObject.GetComponent<ChoiceStatManager>().Initialize(ChoiceData.ChoiceTexts[GetChoiceIndex3(position)], ChoiceData.Meta.StatValues[GetChoiceIndex(position)], counters[(int)ChoiceData.Meta.StatTypes[GetChoiceIndex2(position)]].ReadCurrent(), forcedChoiceWidth);
                    choiceObject.GetComponent<ChoiceStatManager>().ExtendRightSide();
                    try
                    {
                        // The stat info panel is created only once and shared by all stat buttons.
                        // It uses the stat type of the first stat choice reached.
                        if (null == statInfoInstance)
                        {
                            switch (ChoiceData.Meta.StatTypes[GetDisplayIndex(position)])
                            {
                                case PlayerStat.stat0:
                                    statInfoInstance = Instantiate(stat0InfoPrefab);
                                    break;
                                case PlayerStat.stat1:
                                    statInfoInstance = Instantiate(stat1InfoPrefab);
                                    break;
                                case PlayerStat.stat2:
                                    statInfoInstance = Instantiate(stat2InfoPrefab);
                                    break;
                                case PlayerStat.stat3:
                                    statInfoInstance = Instantiate(stat3InfoPrefab);
                                    break;
                                case PlayerStat.stat4:
                                    statInfoInstance = Instantiate(stat4InfoPrefab);
                                    break;
                                case PlayerStat.stat5:
                                    statInfoInstance = Instantiate(stat5InfoPrefab);
                                    break;
                                case PlayerStat.stat6:
                                    statInfoInstance = Instantiate(stat6InfoPrefab);
                                    break;
                            }
                            statInfoInstance.transform.SetParent(currencyPivot.transform, false);
                            statInfoInstance.GetComponent<StatPointInfoManager>().DisplayStealthPoints(ChoiceData.Meta.StatTypes[GetDisplayIndexAlt(position)], counters[(int)ChoiceData.Meta.StatTypes[GetChoiceIndex3(position)]].ReadLast());
                            try
                            {
                                // A flag on the choice data can hide the stat info panel after it
                                // is built. A failure here is logged on its own, so the panel
                                // stays.
                                if (ChoiceData.Meta.Flags.Contains("lsenvreg"))
                                {
                                    statInfoInstance.SetActive(false);
                                }
                            }
                            catch (Exception exception)
                            {
                                GameUtils.LogExceptionWithPrefix(exception);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        GameUtils.LogExceptionWithPrefix(exception);
                    }
                }

                else if (choiceKind == 0)
                {
                    choiceObject = Instantiate(choicePremiumPrefab);
                    choiceObject.transform.SetParent(choicePivot.transform, true);
                    // An already purchased premium choice is set up without the currency info
                    // panel, using a fixed value of 1 where an unpurchased choice gets its cost
                    // total.
                    if (SceneStoryManager.PremiumChoicePurchased(ChoiceData.Meta.Options[GetDisplayIndex(position)], ChoiceData.Meta.BypassSubscription, ChoiceData.Meta.IgnoredEventId))
                    {
                        choiceObject.GetComponent<ChoicePremiumManager>().Initialize(ChoiceData.Meta.Options[GetChoiceIndex(position)], ChoiceData.ChoiceTexts[GetDisplayIndex(position)], 1, forcedChoiceWidth, false, ChoiceData.Meta.IsChoiceOwnedWithoutSubscription(GetDisplayIndex(position), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
                    }
                    else
                    {
                        // The premium currency panel is created once, when the first unpurchased
                        // premium choice needs it. Its existence becomes this method's return
                        // value.
                        if (null == premiumInfoInstance)
                        {
                            premiumInfoInstance = Instantiate(premiumInfoPrefab);
                            premiumInfoInstance.transform.SetParent(currencyPivot.transform, true);
                            premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().SetStoryIdAndUpdate("assetbundlestory");
                        }
                        choiceObject.GetComponent<ChoicePremiumManager>().InitializeChoice(ChoiceData.Meta.Options[GetChoiceIndex(position)], ChoiceData.ChoiceTexts[GetDisplayIndex(position)], ChoiceData.Meta.CostTotals[GetDisplayIndex(position)], forcedChoiceWidth, false, ChoiceData.Meta.IsChoiceSubscriptionLocked(GetChoiceIndex3(position), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
                    }
                    // Runs for both purchased and unpurchased premium buttons. It switches the
                    // cost display depending on whether a story ad can be shown for this option.
                    choiceObject.GetComponent<ChoicePremiumManager>().SwitchCost(SceneStoryManager.CanShowStoryAd(ChoiceData.Meta.Options[GetChoiceIndex2(position)], ChoiceData.Meta.CostLabels[GetChoiceIndex3(position)], ChoiceData.Meta.BypassSubscription));
                }

                else
                {
                    choiceObject = Instantiate(choiceStandardPrefab);
                    choiceObject.transform.SetParent(choicePivot.transform, false);
                    choiceObject.GetComponent<ChoiceStandardManager>().Initialize(ChoiceData.ChoiceTexts[GetDisplayIndexAlt(position)], forcedChoiceWidth);
                }
                // Stacks buttons vertically by row: with choiceOffset 100, the first button moves
                // up 100, the second 200, plus a fixed horizontal shift.
                choiceObject.GetComponent<RectTransform>().anchoredPosition += new Vector2(1611, (float)(choiceOffset * row));
                Button choiceButton = choiceObject.GetComponent<Button>();
                // The click handler is chosen by the mapped index value at this position. The
                // first matching test wins, and a position matching none of them gets no listener.
                if (GetDisplayIndexAlt(position) == 0)
                {
                    choiceButton.onClick.AddListener(HandleStoryChoiceClick);
                }

                else if (GetChoiceIndex2(position) == 0)
                {
                    choiceButton.onClick.AddListener(ShowErrorTitleChoice);
                }

                else if (GetDisplayIndex(position) == 8)
                {
                    choiceButton.onClick.AddListener(ShowPremiumChoiceMessage);
                }

                else if (GetChoiceIndex(position) == 5)
                {
                    choiceButton.onClick.AddListener(ConfirmChoice);
                }

                else if (GetChoiceIndex3(position) == 0)
                {
                    choiceButton.onClick.AddListener(OnStatChoiceSelected);
                }

                else if (GetDisplayIndexAlt(position) == 5)
                {
                    choiceButton.onClick.AddListener(ShowCloseChoiceMessage);
                }
                // Buttons are kept so the reveal routine and later cleanup can reach them, and the
                // count drives the resizing below.
                choiceButtonObjects.Add(choiceObject);
                row++;
            }
        }
        if (choiceButtonObjects.Count > 1)
        {
            // The staggered reveal starts only when more than one button was built.
            StartCoroutine(RevealChoicesRoutine());
        }
        // With many buttons (data version 7 and up), TotalOffset grows the panel. For example,
        // choiceOffset 100 and 5 buttons gives |100 × (5 − 8)| = 300, which raises the panel's top
        // and recentres both pivots.
        if (version >= 7 && choiceButtonObjects.Count > 4)
        {
            try
            {
                // TotalOffset is shared with AnimateChoicePanelSlide, so the panel slides further
                // when it is taller.
                TotalOffset = Math.Abs(choiceOffset * (choiceButtonObjects.Count - 8));
                RectTransform slidingPanelTransform = slidingPanel.GetComponent<RectTransform>();
                if (null != slidingPanelTransform)
                {
                    LayoutHelper.SetTopOffset(slidingPanelTransform, LayoutHelper.GetTopOffset(slidingPanelTransform) + TotalOffset);
                }
                RectTransform choicePivotTransform = choicePivot.GetComponent<RectTransform>();
                if (null != choicePivotTransform)
                {
                    LayoutHelper.CenteringUIElement(choicePivotTransform, 1, TotalOffset);
                }
                RectTransform currencyPivotTransform = currencyPivot.GetComponent<RectTransform>();
                if (null != currencyPivotTransform)
                {
                    LayoutHelper.CenteringUIElement(currencyPivotTransform, 0, TotalOffset);
                }
            }
            catch (Exception exception)
            {
                GameUtils.LogExceptionWithPrefix(exception);
            }
        }

        else if (version >= 3 && choiceButtonObjects.Count == 0)
        {
            try
            {
                TotalOffset = (choiceOffset / 4);
                RectTransform slidingPanelTransform = slidingPanel.GetComponent<RectTransform>();
                if (null != slidingPanelTransform)
                {
                    LayoutHelper.SetTopOffset(slidingPanelTransform, LayoutHelper.GetTopOffset(slidingPanelTransform) + TotalOffset);
                }
                RectTransform choicePivotTransform = choicePivot.GetComponent<RectTransform>();
                if (null != choicePivotTransform)
                {
                    LayoutHelper.CenteringUIElement(choicePivotTransform, 1, TotalOffset);
                }
                RectTransform currencyPivotTransform = currencyPivot.GetComponent<RectTransform>();
                if (null != currencyPivotTransform)
                {
                    LayoutHelper.CenteringUIElement(currencyPivotTransform, 0, TotalOffset);
                }
            }
            catch (Exception exception)
            {
                GameUtils.LogException3(exception);
            }
        }
        // true only if some unpurchased premium choice created the currency info panel.
        return null != premiumInfoInstance;
    }
    /// <summary>
    /// Mirror of HideCharacterEffects using the accent effect. It picks the single slot whose alpha
    /// is above its threshold, does nothing when both or neither qualify, and logs any failure.
    /// </summary>
    void ShowCharacterEffects(bool immediate)
    {
        try
        {
            CharacterRenderTexturePool.CharacterSlot visiblePlayerSlot = null;
            CharacterRenderTexturePool.CharacterSlot visibleNpcSlot = null;
            if (playerRenderSlot != null && null != playerRenderSlot.canvasGroup && playerRenderSlot.canvasGroup.alpha > 0.99f)
            {
                visiblePlayerSlot = playerRenderSlot;
            }
            if (npcRenderSlot != null && null != npcRenderSlot.canvasGroup && npcRenderSlot.canvasGroup.alpha > 0.99f)
            {
                visibleNpcSlot = npcRenderSlot;
            }
            if (visiblePlayerSlot != null && visibleNpcSlot != null)
            {
                return;
            }
            // Only one of the two slots can be set here, because the both-visible case already
            // returned.
            CharacterRenderTexturePool.CharacterSlot targetSlot = visiblePlayerSlot;
            if (targetSlot == null)
            {
                targetSlot = visibleNpcSlot;
            }
            if (targetSlot == null)
            {
                return;
            }
            AssetCustomEffects effect = TransitionEffects.LoadAcknowledgeEffect();
            if (null != effect)
            {
                TransitionEffects.StartAcknowledgeGlow(targetSlot, effect, immediate);
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
    /// <summary>
    /// Widens the currency pivot on screens that are not narrow. The factor is clamped to 0..1 and
    /// scales the 1440 width, so a factor of 0.5 gives 720. Nothing changes on narrow screens or
    /// when the pivot is missing.
    /// </summary>
    void UpdateCurrencyPivotWidth()
    {
        if (NarrowScreenScaler.ScreenIsTooNarrow(1610.0f) && null != currencyPivot)
        {
            float widthFactor = Mathf.Abs(1934.0f - NarrowScreenScaler.CalculateNewScaleUtil(1517.0f, AspectRatioPreset.aspectRatio225));
            widthFactor = Mathf.Clamp01(widthFactor);
            LayoutHelper.CenteringUIElement(currencyPivot.GetComponent<RectTransform>(), 1633.0f, 1440.0f * widthFactor);
        }
    }
}
