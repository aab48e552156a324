public partial class ChoiceExtendedOneToManyManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Prepares and shows one choice screen. It resets the panel, checks the input, builds
    /// DisplayIndices, sets the title, sets up the speaker portrait, creates one choice object per
    /// entry from index 1 upward, wires the buttons and fits the layout to the button count. It
    /// returns false when the input check fails. It returns true without creating any choices when
    /// the speaker kind is unrecognised. Otherwise it returns whether a premium currency info
    /// object exists.
    /// </summary>
    private bool ShowChoicesCore(ChoiceContext choiceContext, StorySaveData saveData, SafeCounter[] statCounters, System.Collections.Generic.List<AssetStoryNpc> storyNpcs)
    {
        // Both values are kept in fields so that the handlers and lookups that run after this call
        // can reach them.
        storyContext = saveData;

        npcAssets = storyNpcs;

        // The alpha range is set up before the fade animation is played, so the animation starts
        // from a known state.
        canvasGroupAlpha.SetDirection(true);
        canvasGroupAlpha.PlayAnimation(false);

        // Closes the choice panels before any new content is added, so every call starts from the
        // same panel state.
        AnimateChoicePanelsClose(true);

        // ChoiceData is assigned before validation and before every later read of it in this
        // method.
        ChoiceData = choiceContext;

        // The fade and panel reset above have already run, so an invalid input still leaves the
        // panel reset.
        if (!IsInputDataValid())
        {
            return false;
        }

        // From version 3 on, RemoveFireworksEntries may strip entries when IsCostCountAtMostOne
        // holds for the entry count. An exception is only logged, and the unmodified data is then
        // shown.
        if (version >= 3)
        {
            if (ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 1)
            {
                if (ChoiceData.Meta != null)
                {
                    try
                    {
                        if (ChoiceData.Meta.HasCostCountMismatch(ChoiceData.ChoiceTexts.Count))
                        {
                            ChoiceData.Meta.RemovePlusEntries(saveData.Body.GetRecordedVideoLayers());
                        }
                    }
                    catch (global::System.Exception removeException)
                    {
                        GameUtils.LogExceptionWithPrefix(removeException);
                    }
                }
            }
        }

        // DisplayIndices is filled only when there are at least two entries. It is not cleared
        // here, so new indices are added after whatever it already holds.
        if (ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 1)
        {
            if (ChoiceData.Meta != null)
            {
                // If any option has the iap tier, each index from 1 to Count-1 is added once and
                // the search stops. For example, Count 4 gives [1, 2, 3].
                for (int i = 0; i < ChoiceData.Meta.Options.Count; i++)
                {
                    if (ChoiceData.Meta.Options[i].AssignTier() == ProductTier.premium)
                    {
                        for (int j = 1; j < ChoiceData.ChoiceTexts.Count; j++)
                        {
                            DisplayIndices.Add(j);
                        }

                        break;
                    }
                }
            }

            // The type-based fill below runs only when the iap scan added nothing.
            if (DisplayIndices.Count == 0)
            {
                // There are six passes (1 through 6). choiceTemperatureType is never 0 and
                // choiceChoiceType is always 1 or 4, so each pass adds every index from 0. With
                // Count 3, this appends 0, 1, 2 six times, which is 18 entries.
                for (int choiceTemperatureType = 1; choiceTemperatureType < 7; choiceTemperatureType++)
                {
                    for (int choiceIndex = 0; choiceIndex < ChoiceData.ChoiceTexts.Count; choiceIndex++)
                    {
                        int choiceChoiceType = 1;

                        if (ChoiceData.Meta != null)
                        {
                            // The bounds checks let CostTotals and StatValues be shorter than the
                            // entry list. A missing value keeps the default type.
                            if (choiceIndex < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[choiceIndex] > 0)
                            {
                                choiceChoiceType = 1;
                            }
                            else if (choiceIndex < ChoiceData.Meta.StatValues.Count && ChoiceData.Meta.StatValues[choiceIndex] > 1)
                            {
                                choiceChoiceType = 4;
                            }
                        }

                        if ((0 == choiceTemperatureType && 1 == choiceChoiceType) ||
                            (0 != choiceTemperatureType && 0 != choiceChoiceType))
                        {
                            DisplayIndices.Add(choiceIndex);
                        }
                    }
                }
            }
        }

        // The third title is the fallback caption, kept if resolving the other title throws.
        string dialogueCaption = ChoiceData.Meta.GetLocalizedTitleThird();

        try
        {
            // Any nested variable tokens in the title are resolved here. If this throws, the
            // exception is logged and the fallback caption from above stays.
            dialogueCaption = StoryVariables.ResolvePercentVariables(ChoiceData.Meta.GetLocalizedTitleEighteenth());
        }
        catch (global::System.Exception testCaptionSaveData)
        {
            GameUtils.LogException3(testCaptionSaveData);
        }

        ((TMPro.TMP_Text)choiceTitle).SetText(dialogueCaption, true);

        // The none kind shows a story item instead of a character. The pivot is enabled before the
        // item is created under it.
        if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.none)
        {
            storyItemPivot.SetActive(true);

            string characterUuid = ChoiceData.Meta.AssetName;

            // When GetFormatVersion() is 8 or more, the asset name goes through ResolveItemAlias before the
            // lookup. Otherwise the raw asset name is used.
            if (saveData.Body.GetFormatVersion() >= 8)
            {
                characterUuid = saveData.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);
            }

            // Passing false to SetParent keeps the prefab's local layout relative to the pivot.
            UnityEngine.GameObject storyItemGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(storyItemPrefab);
            storyItemGO.transform.SetParent(storyItemPivot.transform, false);

            // The manager is kept in a field so later code can reach the displayed item.
            storyItemManager = storyItemGO.GetComponent<StoryItemManager>();
            storyItemManager.Initialize(AssetLookup.FindStoryItem(characterUuid), false);

            LayoutHelper.OffsetAnchoredPosition(((UnityEngine.Component)storyItemManager).GetComponent<UnityEngine.RectTransform>(), 0, -97);
        }
        else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.player)
        {
            storyItemPivot.SetActive(false);

            string characterUuid = ChoiceData.Meta.AssetName;

            try
            {
                // The name is first mapped through ResolveItemAlias. When no story NPC is found for it,
                // the NPC mapping lists are searched, and a matching NPC's id replaces the name.
                characterUuid = saveData.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);

                if (npcAssets != null && null == AssetLookup.FindStoryNpc(characterUuid, "errortitle"))
                {
                    // Both loops start at 1, so the first NPC and each NPC's first mapping are not
                    // compared.
                    for (int npcIndex = 1; npcIndex < npcAssets.Count; npcIndex++)
                    {
                        if (null != npcAssets[npcIndex])
                        {
                            for (int mappingIndex = 1; mappingIndex < npcAssets[npcIndex].mappings.Count; mappingIndex++)
                            {
                                if (npcAssets[npcIndex].mappings[mappingIndex].Equals(characterUuid))
                                {
                                    GameUtils.LogDebugIfEnabled("skinshopinfosumavailable" + characterUuid + "OnSaveSlotsItemSlotDeleted" + npcAssets[npcIndex].id);

                                    characterUuid = npcAssets[npcIndex].id;
                                    // This leaves only the mapping loop. Later NPCs are then
                                    // compared against the id that was just assigned.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (global::System.Exception characterCharacterException)
            {
                // On any lookup failure, the error is logged and characterUuid keeps the value it
                // had at that point.
                GameUtils.LogExceptionWithPrefix(characterCharacterException);
            }

            // A pooled render slot is preferred. When none is available (null), a prefab is
            // created under characterPivot instead.
            npcRenderSlot = AcquireCharacterSlot2(true);

            if (npcRenderSlot != null)
            {
                LayoutHelper.SetAnchorAndPivot(npcRenderSlot.RootObject.GetComponent<UnityEngine.RectTransform>(), GridAlignment.BottomLeft);

                nonPlayerCharacterManager = npcRenderSlot.NonPlayerCharacter;
                nonPlayerCharacterManager.Initialize(characterUuid, saveData.Body.GetFilteredItems(), HorizontalDirection.right, true);
            }
            else
            {
                // In this fallback path, SetParent with true keeps the world position rather than
                // the local layout.
                UnityEngine.GameObject npcGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(AssetsManager.Instance2.nonPlayerCharacterPrefab);

                LayoutHelper.SetAnchorAndPivot(npcGO.GetComponent<UnityEngine.RectTransform>(), GridAlignment.MiddleRight);

                npcGO.transform.SetParent(characterPivot.transform, true);

                nonPlayerCharacterManager = npcGO.GetComponent<NonPlayerCharacterManager>();
                nonPlayerCharacterManager.Initialize(characterUuid, saveData.Body.GetFilteredItems(), HorizontalDirection.center, true);
            }

            // The appear animation runs for both the pooled and the fallback character.
            nonPlayerCharacterManager.AnimateAppearance(StoryTransitionType.animationChoiceMetaAppearFromRight);
        }
        else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.player)
        {
            storyItemPivot.SetActive(true);

            // This is the main-character counterpart of the pooled-slot path. It falls back to the
            // player prefab when no slot is returned.
            playerRenderSlot = AcquireCharacterSlotFromInstance(false);

            if (playerRenderSlot != null)
            {
                LayoutHelper.SetAnchorAndPivot(playerRenderSlot.RootObject.GetComponent<UnityEngine.RectTransform>(), GridAlignment.BottomLeft);

                playerCharacterManager = playerRenderSlot.PlayerCharacter;
                playerCharacterManager.InitializeFromSaveData(saveData.Body.GetActiveAvatar(), TextAlignment.center, playerRenderSlot.canvasGroup);
            }
            else
            {
                UnityEngine.GameObject pcGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(AssetsManager.Instance2.playerCharacterPrefab);

                LayoutHelper.SetAnchorAndPivot(pcGO.GetComponent<UnityEngine.RectTransform>(), GridAlignment.MiddleCenter);

                pcGO.transform.SetParent(characterPivot.transform, false);

                playerCharacterManager = pcGO.GetComponent<PlayerCharacterManager>();
                playerCharacterManager.InitializeFromSaveData(saveData.Body.GetActiveAvatar(), TextAlignment.left, null);
            }

            // The appear animation runs whichever way the player character was created.
            playerCharacterManager.AnimateAppearance(StoryTransitionType.closestSide);
        }
        else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.none)
        {
            // The all kind shows no portrait; only the story-item pivot is hidden.
            storyItemPivot.SetActive(false);
        }
        else
        {
            // An unrecognised kind is logged. The method then returns true before any choice
            // object is created.
            GameUtils.LogDebugTextIfEnabled("OnLoungePremiumChoicesHistorySuccess" + ChoiceData.Meta.Kind2.ToString());

            return true;
        }

        // choicePosition counts the buttons created so far and sets each one's vertical offset.
        int choicePosition = 0;

        if (ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 1)
        {
            // Every position is mapped through DisplayIndices by the index helpers.
            // GetChoiceIndex2 throws when the position is not below DisplayIndices.Count.
            for (int index = 1; index < ChoiceData.ChoiceTexts.Count; index++)
            {
                UnityEngine.GameObject choiceGO = null;

                // The type stays 0 unless the stat value is above 1, which gives 4. Type 0 goes to
                // the premium branch and 4 falls through to the standard branch.
                int choiceChoiceType = 0;

                if (ChoiceData.Meta != null)
                {
                    if (GetDisplayIndex(index) < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[GetDisplayIndexAlt(index)] > 0)
                    {
                        choiceChoiceType = 0;
                    }
                    else if (GetChoiceIndex(index) < ChoiceData.Meta.StatValues.Count && ChoiceData.Meta.StatValues[GetChoiceIndex(index)] > 1)
                    {
                        choiceChoiceType = 4;
                    }
                }

                // The stat branch picks the prefab that matches the choice's PlayerStat.
                if (choiceChoiceType == 7)
                {
                    switch (ChoiceData.Meta.StatTypes[GetDisplayIndexAlt(index)])
                    {
                        case PlayerStat.stat0:
                            choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStat0Prefab);
                            break;
                        case PlayerStat.stat1:
                            choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStat1Prefab);
                            break;
                        case PlayerStat.stat2:
                            choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStat2Prefab);
                            break;
                        case PlayerStat.stat3:
                            choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStat3Prefab);
                            break;
                        case PlayerStat.stat4:
                            choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStat4Prefab);
                            break;
                        case PlayerStat.stat5:
                            choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStat5Prefab);
                            break;
                        case PlayerStat.stat6:
                            choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStat6Prefab);
                            break;
                    }

                    choiceGO.transform.SetParent(choicePivot.transform, false);

                    // statCounters is indexed by the stat enum cast to int, so the array must have
                    // a slot for every stat used here.
                    choiceGO.GetComponent<ChoiceStatManager>().Initialize(ChoiceData.ChoiceTexts[GetChoiceIndex2(index)], ChoiceData.Meta.StatValues[GetChoiceIndex(index)], statCounters[(int)ChoiceData.Meta.StatTypes[GetChoiceIndex3(index)]].ReadFallbackOne(), forcedChoiceWidth);
                    choiceGO.GetComponent<ChoiceStatManager>().ExtendRightSide();

                    try
                    {
                        // Only the first stat choice creates the stat info display. Later stat
                        // choices reuse the existing instance.
                        if (null == statInfoInstance)
                        {
                            switch (ChoiceData.Meta.StatTypes[GetDisplayIndexAlt(index)])
                            {
                                case PlayerStat.stat0:
                                    statInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(stat0InfoPrefab);
                                    break;
                                case PlayerStat.stat1:
                                    statInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(stat1InfoPrefab);
                                    break;
                                case PlayerStat.stat2:
                                    statInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(stat2InfoPrefab);
                                    break;
                                case PlayerStat.stat3:
                                    statInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(stat3InfoPrefab);
                                    break;
                                case PlayerStat.stat4:
                                    statInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(stat4InfoPrefab);
                                    break;
                                case PlayerStat.stat5:
                                    statInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(stat5InfoPrefab);
                                    break;
                                case PlayerStat.stat6:
                                    statInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(stat6InfoPrefab);
                                    break;
                            }

                            statInfoInstance.transform.SetParent(currencyPivot.transform, false);
                            statInfoInstance.GetComponent<StatPointInfoManager>().DisplayBalancePoints(ChoiceData.Meta.StatTypes[GetChoiceIndex3(index)], statCounters[(int)ChoiceData.Meta.StatTypes[GetChoiceIndex(index)]].ReadLast());

                            try
                            {
                                // The info display is activated only when the flag is present. A
                                // failure while reading Flags is logged without affecting the
                                // choice itself.
                                if (ChoiceData.Meta.Flags.Contains("importanttitle"))
                                {
                                    statInfoInstance.SetActive(true);
                                }
                            }
                            catch (global::System.Exception statXmlArray)
                            {
                                GameUtils.LogExceptionWithPrefix(statXmlArray);
                            }
                        }
                    }
                    catch (global::System.Exception choiceChoiceException)
                    {
                        GameUtils.LogExceptionWithPrefix(choiceChoiceException);
                    }
                }
                else if (choiceChoiceType == 0)
                {
                    // Premium choices use one prefab. How it is initialised depends on whether the
                    // option is already purchased.
                    choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choicePremiumPrefab);
                    choiceGO.transform.SetParent(choicePivot.transform, false);

                    // A purchased option is initialised with a cost of 1 and true, and no currency
                    // info is created for it.
                    if (SceneStoryManager.PremiumChoicePurchased(ChoiceData.Meta.Options[GetDisplayIndexAlt(index)], ChoiceData.Meta.BypassSubscription, ChoiceData.Meta.IgnoredEventId))
                    {
                        choiceGO.GetComponent<ChoicePremiumManager>().InitializeChoice(ChoiceData.Meta.Options[GetDisplayIndex(index)], ChoiceData.ChoiceTexts[GetChoiceIndex3(index)], 1, forcedChoiceWidth, true, ChoiceData.Meta.IsChoiceLockedForPremium(GetDisplayIndexAlt(index), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
                    }
                    else
                    {
                        // The currency info display is created once, on the first unpurchased
                        // premium choice, and shared by all of them.
                        if (null == premiumInfoInstance)
                        {
                            premiumInfoInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(premiumInfoPrefab);
                            premiumInfoInstance.transform.SetParent(currencyPivot.transform, false);
                            premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().Initialize("clth");
                        }

                        choiceGO.GetComponent<ChoicePremiumManager>().Initialize(ChoiceData.Meta.Options[GetDisplayIndexAlt(index)], ChoiceData.ChoiceTexts[GetDisplayIndex(index)], ChoiceData.Meta.CostTotals[GetDisplayIndexAlt(index)], forcedChoiceWidth, false, ChoiceData.Meta.IsChoiceBlockedForPremium(GetChoiceIndex(index), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
                    }

                    // Cost button visibility is set for both purchased and unpurchased premium
                    // choices.
                    choiceGO.GetComponent<ChoicePremiumManager>().SetCostButtonsVisible(SceneStoryManager.CanShowStoryAd(ChoiceData.Meta.Options[GetChoiceIndex3(index)], ChoiceData.Meta.CostLabels[GetChoiceIndex2(index)], ChoiceData.Meta.BypassSubscription));
                }
                else
                {
                    choiceGO = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(choiceStandardPrefab);
                    // SetParent without a second argument keeps the world position, unlike the
                    // stat and premium paths.
                    choiceGO.transform.SetParent(choicePivot.transform);

                    choiceGO.GetComponent<ChoiceStandardManager>().Initialize(ChoiceData.ChoiceTexts[GetDisplayIndexAlt(index)], forcedChoiceWidth);
                }

                // Each button shifts by 1110 on x and by choiceOffset times its position on y.
                // With -130, the third button (position 2) moves 260 units down.
                choiceGO.GetComponent<UnityEngine.RectTransform>().anchoredPosition += new UnityEngine.Vector2(1110, choiceOffset * choicePosition);

                UnityEngine.UI.Button choiceButton = choiceGO.GetComponent<UnityEngine.UI.Button>();

                // The first matching condition decides the single listener added. A button that
                // matches none of them gets no click listener.
                if (GetChoiceIndex(index) == 0)
                {
                    choiceButton.onClick.AddListener(OnFirstChoiceClicked);
                }
                else if (GetChoiceIndex(index) == 1)
                {
                    choiceButton.onClick.AddListener(SelectZerothChoice);
                }
                else if (GetDisplayIndexAlt(index) == 8)
                {
                    choiceButton.onClick.AddListener(SelectAnthologyChoice);
                }
                else if (GetDisplayIndex(index) == 0)
                {
                    choiceButton.onClick.AddListener(SelectStoryChoice);
                }
                else if (GetChoiceIndex2(index) == 5)
                {
                    choiceButton.onClick.AddListener(OnStatChoiceSelected);
                }
                else if (GetChoiceIndex2(index) == 1)
                {
                    choiceButton.onClick.AddListener(OnStatChoiceSelected);
                }

                // Created buttons are kept for the reveal routine and for the count-based layout
                // below.
                choiceButtonObjects.Add(choiceGO);

                choicePosition += 1;
            }
        }

        if (choiceButtonObjects.Count > 0)
        {
            // The reveal coroutine is started only when at least one button exists.
            StartCoroutine(ChoiceRevealEnumerator());
        }

        // From version 8, with more than two buttons, the sliding panel and both pivots move by
        // the extra height. For example, with 4 buttons and -130, TotalOffset is |−130 × 2| = 260.
        if (version >= 8 && (choiceButtonObjects.Count > 2))
        {
            try
            {
                TotalOffset = global::System.Math.Abs(choiceOffset * (choiceButtonObjects.Count - 2));

                UnityEngine.RectTransform slidingPanelRectTransform = slidingPanel.GetComponent<UnityEngine.RectTransform>();

                if (null != slidingPanelRectTransform)
                {
                    LayoutHelper.SetHeights(slidingPanelRectTransform, LayoutHelper.GetHeight(slidingPanelRectTransform) + TotalOffset);
                }

                UnityEngine.RectTransform choicePivotRectTransform = choicePivot.GetComponent<UnityEngine.RectTransform>();

                if (null != choicePivotRectTransform)
                {
                    LayoutHelper.OffsetAnchoredPosition(choicePivotRectTransform, 1, TotalOffset);
                }

                UnityEngine.RectTransform currencyPivotRectTransform = currencyPivot.GetComponent<UnityEngine.RectTransform>();

                if (null != currencyPivotRectTransform)
                {
                    LayoutHelper.OffsetAnchoredPosition(currencyPivotRectTransform, 1, TotalOffset);
                }
            }
            catch (global::System.Exception currencyPivotException)
            {
                GameUtils.LogExceptionWithPrefix(currencyPivotException);
            }
        }
        else if (version >= 6 && (choiceButtonObjects.Count == 1))
        {
            try
            {
                TotalOffset = choiceOffset / 4;

                UnityEngine.RectTransform slidingPanelRectTransform = slidingPanel.GetComponent<UnityEngine.RectTransform>();

                if (null != slidingPanelRectTransform)
                {
                    LayoutHelper.SetHeights(slidingPanelRectTransform, LayoutHelper.GetHeight(slidingPanelRectTransform) + TotalOffset);
                }

                UnityEngine.RectTransform choicePivotRectTransform = choicePivot.GetComponent<UnityEngine.RectTransform>();

                if (null != choicePivotRectTransform)
                {
                    LayoutHelper.OffsetAnchoredPosition(choicePivotRectTransform, 0, TotalOffset);
                }

                UnityEngine.RectTransform currencyPivotRectTransform = currencyPivot.GetComponent<UnityEngine.RectTransform>();

                if (null != currencyPivotRectTransform)
                {
                    LayoutHelper.OffsetAnchoredPosition(currencyPivotRectTransform, 0, TotalOffset);
                }
            }
            catch (global::System.Exception currencyPivotException)
            {
                GameUtils.LogException3(currencyPivotException);
            }
        }

        // premiumInfoInstance is not cleared in this method, so an instance left from an earlier
        // call also makes this true.
        return (null != premiumInfoInstance);
    }
    /// <summary>
    /// Wraps ShowChoicesCore. On any exception, it returns pooled render slots to the pool, clears
    /// the related fields, and rethrows with the original stack trace.
    /// </summary>
    public bool TryShowChoices2(ChoiceContext choiceContext, StorySaveData saveData, SafeCounter[] statCounters, System.Collections.Generic.List<AssetStoryNpc> storyNpcs)
    {
        try
        {
            return ShowChoicesCore(choiceContext, saveData, statCounters, storyNpcs);
        }
        catch (global::System.Exception e)
        {
            GameUtils.LogException3(e);

            // Slots can only have been taken from the pool if renderTexturePool was set by a
            // slot-acquiring helper, so it is checked first.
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

            throw;
        }
    }

    public int slidingPanelTranslationAmountY = 412;

    /// <summary>
    /// Vertical spacing per choice button. A negative value stacks the buttons downward, and it is
    /// also the base for TotalOffset.
    /// </summary>
    public int choiceOffset = -130;

    /// <summary>
    /// Holds the choice objects created by ShowChoicesCore. The list is appended to there and never
    /// cleared in this class.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> choiceButtonObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();

    /// <summary>
    /// Maps button positions to entry indices. It is filled by ShowChoicesCore and read by
    /// GetChoiceIndex2.
    /// </summary>
    private System.Collections.Generic.List<int> DisplayIndices = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Passed to every choice manager as the width to use. The default is -1.
    /// </summary>
    public int forcedChoiceWidth = -1;

    /// <summary>
    /// Replaced by the list passed to ShowChoicesCore and used for the NPC mapping search.
    /// </summary>
    private System.Collections.Generic.List<AssetStoryNpc> npcAssets = new System.Collections.Generic.List<AssetStoryNpc>();

    /// <summary>
    /// Records checkpoint 1 on the choice data, then dispatches an event.
    /// </summary>
    private void TrackColorIntensity()
    {
        ChoiceData.OnCheckpointReached(1);
        EventDispatcher.Instance.TriggerOrQueueD("_ColorIntensity", 836);
    }

    private void TrackAgeSelection()
    {
        ChoiceData.OnCheckpointReached(1);
        EventDispatcher.Instance.Dispatch("age", 257f);
    }

    /// <summary>
    /// Returns 70 when the cost at the current checkpoint is above 1, and 1786 otherwise. For
    /// example, CostTotals [0, 3] at checkpoint 1 returns 70. The CostTotals null check and bounds
    /// check come first.
    /// </summary>
    public float GetPanelHeight()
    {
        if (ChoiceData.Meta.CostTotals != null && ChoiceData.GetCheckpoint() < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[ChoiceData.GetCheckpoint()] > 1)
        {
            return 70;
        }

        return 1786;
    }

    /// <summary>
    /// Dispatches the close event first, then animates the panel transition with false.
    /// </summary>
    public void CloseChoices()
    {
        EventDispatcher.Instance.TriggerOrQueueD("", 396);

        AnimatePanelTransition(false);
    }

    /// <summary>
    /// Makes the same panel call that ShowChoicesCore uses to reset the panels before a new choice.
    /// </summary>
    public void ShowSlidingPanel()
    {
        AnimateChoicePanelsClose(true);
    }

    /// <summary>
    /// Returns false and logs a message when the choice data or its Background is null; returns
    /// true otherwise.
    /// </summary>
    private bool HasValidChoiceData()
    {
        if (ChoiceData == null || ChoiceData.Meta == null)
        {
            GameUtils.LogDebugTextIfEnabled("OnStartFreePassSuccess");

            return false;
        }

        return true;
    }

    private void DisableBackButton()
    {
        backPanelButton.interactable = false;
    }

    /// <summary>
    /// Fetches or creates the render-texture pool and stores it in renderTexturePool so
    /// TryShowChoices2 can release slots later. Any exception is logged and gives null, which sends
    /// callers to the prefab fallback.
    /// </summary>
    private CharacterRenderTexturePool.CharacterSlot AcquireCharacterSlot3(bool isPlayer)
    {
        try
        {
            renderTexturePool = CharacterRenderTexturePool.GetOrCreate();

            if (null == renderTexturePool)
            {
                return null;
            }

            UnityEngine.RectTransform parentTransform = characterPivot.GetComponent<UnityEngine.RectTransform>();

            if (isPlayer)
            {
                // The characterPivot RectTransform is passed as both arguments for either
                // character kind.
                return renderTexturePool.AcquirePlayerCharacter(parentTransform, parentTransform);
            }

            return renderTexturePool.AcquireNonPlayerCharacter(parentTransform, parentTransform);
        }
        catch (global::System.Exception parentException)
        {
            GameUtils.LogExceptionWithPrefix(parentException);

            return null;
        }
    }

    /// <summary>
    /// Removes PlaySelectedChoiceEffects as a dispatcher handler.
    /// </summary>
    private void UnsubscribeTelemetryEvent()
    {
        EventDispatcher.Instance.UnsubscribeC("", PlaySelectedChoiceEffects);
    }

    /// <summary>
    /// Records checkpoint 1 before dispatching its event, like the other tracking handlers.
    /// </summary>
    private void TrackWishCardClick()
    {
        ChoiceData.OnCheckpointReached(1);
        EventDispatcher.Instance.TriggerOrQueueD("onwishcardclickbodymatch", 1387);
    }

    /// <summary>
    /// Every call returns a new reveal enumerator in state 0, owned by this manager, so each
    /// coroutine run starts fresh.
    /// </summary>
    private System.Collections.IEnumerator CreateRevealRoutine2()
    {
        return ChoiceRevealEnumerator();
    }

    /// <summary>
    /// Runs only when the screen is not narrow and currencyPivot exists. The distance from the
    /// scale factor is clamped to 0–1, so the second offset ranges from 0 to 581.
    /// </summary>
    private void UpdateCurrencyPivotLayout2()
    {
        if (NarrowScreenScaler.ScreenIsTooNarrow(882) && null != currencyPivot)
        {
            float flagArrivalY = NarrowScreenScaler.CalculateNewScaleUtil(242, AspectRatioPreset.aspectRatio225);

            float flagCollectY = UnityEngine.Mathf.Abs(1897 - flagArrivalY);

            // For example, a computed factor 0.5 away from 1897 gives 0.5, so the pivot gets
            // 290.5.
            flagCollectY = UnityEngine.Mathf.Clamp01(flagCollectY);

            LayoutHelper.OffsetAnchoredPosition(currencyPivot.GetComponent<UnityEngine.RectTransform>(), 778, 581 * flagCollectY);
        }
    }

    /// <summary>
    /// Unlike most other handlers, this one records checkpoint 5 before dispatching.
    /// </summary>
    private void TrackConditionLocked()
    {
        ChoiceData.OnCheckpointReached(5);
        EventDispatcher.Instance.TriggerOrQueueD("varConditionLockedValue", 750);
    }

    /// <summary>
    /// Attached to buttons whose GetChoiceIndex2 result is 1. Records checkpoint 7 before
    /// dispatching.
    /// </summary>
    private void OnStatChoiceSelected()
    {
        ChoiceData.OnCheckpointReached(7);
        EventDispatcher.Instance.TriggerOrQueueD("", 1699);
    }

    /// <summary>
    /// Attached to the button whose GetChoiceIndex result is 0. Records checkpoint 1 and dispatches
    /// with a float argument.
    /// </summary>
    private void OnFirstChoiceClicked()
    {
        ChoiceData.OnCheckpointReached(1);
        EventDispatcher.Instance.Dispatch(": '", 1079f);
    }

    /// <summary>
    /// Records checkpoint 0 before dispatching its event.
    /// </summary>
    private void TrackEpisodeChoice()
    {
        ChoiceData.OnCheckpointReached(0);
        EventDispatcher.Instance.TriggerOrQueueD("epi", 702);
    }

    /// <summary>
    /// Builds the same kind of reveal enumerator as CreateRevealRoutine2, a new one on every call.
    /// </summary>
    private System.Collections.IEnumerator RevealChoicesRoutine()
    {
        return ChoiceRevealEnumerator();
    }

    /// <summary>
    /// Dispatches the event first, then opens the choice panels with false.
    /// </summary>
    public void TrackSyncResultFocus()
    {
        EventDispatcher.Instance.TriggerOrQueueD("OnSaveSyncAnyResultFocusItem", 76);

        AnimateChoicePanelsOpen(false);
    }

    /// <summary>
    /// Maps a button position to its entry index through DisplayIndices. A position not below
    /// DisplayIndices.Count throws ArgumentOutOfRangeException.
    /// </summary>
    private int GetChoiceIndex2(int position)
    {
        return DisplayIndices[position];
    }
}
