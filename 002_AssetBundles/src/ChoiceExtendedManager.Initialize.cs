using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
#if DOTween
using DG.Tweening;
#endif
using TMPro;

public partial class ChoiceExtendedManager : MonoBehaviour
{
    //***********************************************************************************//
    //Public event calls                                                                              
    //***********************************************************************************//
    #region Events
    //-----------------------------------------------------------------------------------//
    public bool Initialize(StoryChoiceList choiceList, StorySaveData saveData, SafeCounter[] statCounters, List<AssetStoryNpc> storyNpcs, CustomWardrobeSettings wardrobe)
    {
        storyNpcAssets = storyNpcs;

        analytics = saveData;

        wardrobeSettings = wardrobe;

        SetSlidingPanelVisible(true);

        choiceSession = choiceList;

        if (!IsInputDataValid())
        {
            return false;
        }
        //=================================================================================================//
        //Trim the choice data to match the available choices
        //=================================================================================================//
        if (null != choiceSession.Choices &&
           choiceSession.Choices.Count > 0 &&
           null != choiceSession.ChoiceSource)
        {
            //Dynamic choices: drop the extra cost entries
            if (choiceSession.ChoiceSource.Flags.Contains("dynamic"))
            {
                if (choiceSession.ChoiceSource.Costs.Count > choiceSession.Choices.Count)
                {
                    choiceSession.ChoiceSource.RemoveChoiceDataFromStart(choiceSession.ChoiceSource.Costs.Count - choiceSession.Choices.Count);
                }
            }
            else
            {
                try
                {
                    if (choiceSession.ChoiceSource.HasAnyChoiceCountMismatch(choiceSession.Choices.Count))
                    {
                        choiceSession.ChoiceSource.RemoveSuffixedRows(saveData.Body.GetRecordedVideoLayers());
                    }

                    //=================================================================================================//
                    //Check if we should disable bulk,RSA encryption has certain limitations
                    //=================================================================================================//
                    int premiumCount = 0;

                    for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++)
                    {
                        if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.premium)
                        {
                            premiumCount += 1;
                        }
                    }

                    if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeDiamonds, -1, choiceSession.ChoiceSource.IgnoredEventId) ||
                        premiumCount > AppConfig.SnapshotIntervalCount)
                    {
                        //Check whether the bulk option is the last one
                        bool isBulkLastChoiceIndex = false;
                        for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++)
                        {
                            if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.bulk &&
                                i == choiceSession.ChoiceSource.ChoiceOptions.Count - 1)
                            {
                                isBulkLastChoiceIndex = true;
                                break;
                            }
                        }

                        if (isBulkLastChoiceIndex)
                        {
                            if (premiumCount > AppConfig.SnapshotIntervalCount)
                            {
                                GameUtils.LogDebugIfEnabled("ChoiceExtendedManager.Initialize() - disabling bulk choice option as to comply with RSA encryption limits.");
                            }

                            choiceSession.RemoveTrailingExtendedChoices(1);

                            choiceSession.ChoiceSource.RemoveChoiceDataAtEndAlt(1);
                        }
                    }
                }
                catch (Exception e)
                {
                    GameUtils.LogException3(e);
                }
            }
        }
        //=================================================================================================//
        //Resolve the face asset aliases to their component ids
        //=================================================================================================//
        if (choiceSession.ChoiceSource.AssetAliases.Count > 0)
        {
            for (int i = 0; i < choiceSession.ChoiceSource.AssetAliases.Count; i++)
            {
                if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.face)
                {
                    AssetAvatarComponent avatarComponent = AssetLookup.FindAvatarComponentByAlias(AvatarPartSlot.face,
                                                                               analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.AssetAliases[i]),
                                                                               analytics.Body.GetActiveAvatar().Lines[0],
                                                                               wardrobeSettings);

                    if (null != avatarComponent)
                    {
                        choiceSession.ChoiceSource.Assets[i].Label = avatarComponent.id;
                    }
                    else
                    {
                        GameUtils.LogDebugIfOn("ERROR: ChoiceExtendedManager.Initialize() - finalAvatarComponentAsset is null.");
                    }
                }
                else
                {
                    GameUtils.LogDebugIfOn("ERROR: ChoiceExtendedManager.Initialize() - step.choiceMeta.choiceType is invalid:" + choiceSession.ChoiceSource.category.ToString());
                }
            }
        }
        //=================================================================================================//
        //Setup our valid choice indexes
        //=================================================================================================//
        if (null != choiceSession.Choices &&
            choiceSession.Choices.Count > 0)
        {
            //If any option is bulk, keep the original order
            if (null != choiceSession.ChoiceSource)
            {
                for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++)
                {
                    if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.bulk)
                    {
                        for (int j = 0; j < choiceSession.Choices.Count; j++)
                        {
                            choiceIndices.Add(j);
                        }
                        break;
                    }
                }
            }
            //Otherwise present premium options first, then the others
            if (choiceIndices.Count == 0) 
            {
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < choiceSession.Choices.Count; j++)
                    {
                        int optionType = 0;
                        if (null != choiceSession.ChoiceSource)
                        {
                            if ((j < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[j] > 0) || IsChoiceFree(j))
                            {
                                optionType = 1;
                            }
                            else if (j < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[j] > 0)
                            {
                                optionType = 2;
                            }
                        }
                        //First pass premium only, second pass everything else
                        if ((i == 0 && optionType == 1) || (i != 0 && optionType != 1))
                        {
                            choiceIndices.Add(j);
                        }
                    }
                }
            }
        }
        //=================================================================================================//
        //Heading with its story variables resolved
        //=================================================================================================//
        string finalTitle = choiceSession.ChoiceSource.GetLocalizedHeading();
        
        try
        {
            finalTitle = StoryVariables.ResolvePercentVariables(choiceSession.ChoiceSource.GetLocalizedHeading());
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        
        choiceTitle.SetText(finalTitle,true);
        //=================================================================================================//
        //Hide the arrows and widen the title if we have a cue or a single choice
        //=================================================================================================//
        if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.cue ||
            (null != choiceSession.Choices && choiceSession.Choices.Count == 1))
        {
            prevButton.gameObject.SetActive(false);
            nextButton.gameObject.SetActive(false);

            if (0 < itemTitleExtraWidth && null != itemTitle)
            {
                itemTitle.rectTransform.sizeDelta = new Vector2(itemTitle.rectTransform.sizeDelta.x + (2 * itemTitleExtraWidth), itemTitle.rectTransform.sizeDelta.y);
            }
        }
        //=================================================================================================//
        //Add options
        //=================================================================================================//
        if (null != choiceSession.Choices && choiceSession.Choices.Count > 0)
        {
            for (int i = 0; i < choiceSession.Choices.Count; i++)
            {
                GameObject choiceObject = null;
                //=================================================================================================//
                //Determine which type of option we are providing
                //=================================================================================================//
                int optionType = 0;
                if (null != choiceSession.ChoiceSource)
                {
                    if ((GetChoiceIndex(i) < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[GetChoiceIndex(i)] > 0) || IsChoiceFree(GetChoiceIndex(i)))
                    {
                        optionType = 1;
                    }
                    else if (GetChoiceIndex(i) < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[GetChoiceIndex(i)] > 0)
                    {
                        optionType = 2;
                    }
                }
                //=================================================================================================//
                //Stat choice
                //=================================================================================================//
                if (optionType == 2)
                {
                    switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)])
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

                    choiceObject.transform.SetParent(choicePivot.transform, false);

                    choiceObject.GetComponent<ChoiceStatManager>().Initialize(choiceSession.Choices[GetChoiceIndex(i)],
                                                                             choiceSession.ChoiceSource.Stats[GetChoiceIndex(i)],
                                                                             statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)]].Value(),
                                                                             500);

                    choiceObject.GetComponent<ChoiceStatManager>().ExtendRightSide();
                    //=================================================================================================//
                    //Create the stat info overlay once
                    //=================================================================================================//
                    try
                    {
                        if (null == statInfoInstance)
                        {
                            switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)])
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

                            statInfoInstance.GetComponent<StatPointInfoManager>().Initialize(choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)],
                                                                                        statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)]].Value());

                            try
                            {
                                if (choiceSession.ChoiceSource.Flags.Contains("hidestatinfo"))
                                {
                                    statInfoInstance.SetActive(false);
                                }
                            }
                            catch (Exception e)
                            {
                                GameUtils.LogException3(e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        GameUtils.LogException3(e);
                    }
                }
                //=================================================================================================//
                //Premium choice
                //=================================================================================================//
                else if (optionType == 1)
                {
                    choiceObject = Instantiate(choicePremiumPrefab);

                    choiceObject.transform.SetParent(choicePivot.transform, false);

                    if (hasPendingSprites && IsChoiceUnavailable(GetChoiceIndex(i)))
                    {
                        ApplyPremiumShopButtonStyle(choiceObject);
                    }

                    if ((IsChoiceFree(GetChoiceIndex(i)) &&
                         ProductTier.free == choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)].AssignTier()) ||
                         SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)],
                                                                  choiceSession.ChoiceSource.HasAvatarAssets,
                                                                  choiceSession.ChoiceSource.IgnoredEventId))
                    {
                        choiceObject.GetComponent<ChoicePremiumManager>().Initialize(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)],
                                                                              choiceSession.Choices[GetChoiceIndex(i)],
                                                                              0,
                                                                              500,
                                                                              false,
                                                                              choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(i), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)),
                                                                              choiceSession.ChoiceSource.IgnoredEventId);
                    }
                    else
                    {
                        if (null == premiumInfoInstance)
                        {
                            premiumInfoInstance = Instantiate(premiumInfoPrefab);

                            premiumInfoInstance.transform.SetParent(currencyPivot.transform, false);

                            premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().Initialize("OnStoryCurrencyInfoClick");
                        }

                        choiceObject.GetComponent<ChoicePremiumManager>().Initialize(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)],
                                                                              choiceSession.Choices[GetChoiceIndex(i)],
                                                                              choiceSession.ChoiceSource.Costs[GetChoiceIndex(i)],
                                                                              500,
                                                                              false,
                                                                              choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(i),
                                                                                                                  LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar,-1,-1)),
                                                                              choiceSession.ChoiceSource.IgnoredEventId);
                    }
                    choiceObject.GetComponent<ChoicePremiumManager>().SwitchCost(SceneStoryManager.QualifiesAsAdBasedChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)],
                                                                                                                            choiceSession.ChoiceSource.CostStrings[GetChoiceIndex(i)],
                                                                                                                            choiceSession.ChoiceSource.HasAvatarAssets));

                    ApplyChoiceCostDisplay(choiceObject.GetComponent<ChoicePremiumManager>(), GetChoiceIndex(i));
                }
                //=================================================================================================//
                //Standard choice
                //=================================================================================================//
                else
                {
                    choiceObject = Instantiate(choiceStandardPrefab);

                    choiceObject.transform.SetParent(choicePivot.transform, false);

                    choiceObject.GetComponent<ChoiceStandardManager>().Initialize(choiceSession.Choices[GetChoiceIndex(i)], 500);
                }

                Button button = choiceObject.GetComponent<Button>();

                if (GetChoiceIndex(i) == 0)
                {
                    button.onClick.AddListener(ChooseFirstOption);
                }
                else if (GetChoiceIndex(i) == 1)
                {
                    button.onClick.AddListener(SendStoryChoice1);
                }
                else if (GetChoiceIndex(i) == 2)
                {
                    button.onClick.AddListener(ChooseThirdOption);
                }
                else if (GetChoiceIndex(i) == 3)
                {
                    button.onClick.AddListener(SelectChoice3);
                }
                else if (GetChoiceIndex(i) == 4)
                {
                    button.onClick.AddListener(SelectStoryChoice4);
                }
                else if (GetChoiceIndex(i) == 5)
                {
                    button.onClick.AddListener(SelectStoryChoice5);
                }
                else if (GetChoiceIndex(i) == 6)
                {
                    button.onClick.AddListener(SendStoryChoice6);
                }
                else if (GetChoiceIndex(i) == 7)
                {
                    button.onClick.AddListener(SelectChoice7);
                }
                else if (GetChoiceIndex(i) == 8)
                {
                    button.onClick.AddListener(SelectChoice8);
                }
                else if (GetChoiceIndex(i) == 9)
                {
                    button.onClick.AddListener(HandleChoiceActionNine);
                }
                else if (GetChoiceIndex(i) == 10)
                {
                    button.onClick.AddListener(SelectStoryChoice10);
                }
                else if (GetChoiceIndex(i) == 11)
                {
                    button.onClick.AddListener(SendStoryChoice11);
                }
                else if (GetChoiceIndex(i) == 12)
                {
                    button.onClick.AddListener(SelectStoryChoice12);
                }
                else if (GetChoiceIndex(i) == 13)
                {
                    button.onClick.AddListener(HandleChoiceActionThirteen);
                }
                else if (GetChoiceIndex(i) == 14)
                {
                    button.onClick.AddListener(SelectStoryChoice14);
                }
                else if (GetChoiceIndex(i) == 15)
                {
                    button.onClick.AddListener(SelectChoice15);
                }
                else if (GetChoiceIndex(i) == 16)
                {
                    button.onClick.AddListener(SelectChoice16);
                }
                else if (GetChoiceIndex(i) == 17)
                {
                    button.onClick.AddListener(SelectChoice17);
                }
                else if (GetChoiceIndex(i) == 18)
                {
                    button.onClick.AddListener(SelectChoice18);
                }
                else if (GetChoiceIndex(i) == 19)
                {
                    button.onClick.AddListener(SelectChoice19);
                }
                else if (GetChoiceIndex(i) == 20)
                {
                    button.onClick.AddListener(OnStoryChoiceTutorialStep);
                }
                else if (GetChoiceIndex(i) == 21)
                {
                    button.onClick.AddListener(ShowStoryChoiceDialogue);
                }
                else if (GetChoiceIndex(i) == 22)
                {
                    button.onClick.AddListener(SelectStoryChoice77);
                }
                else if (GetChoiceIndex(i) == 23)
                {
                    button.onClick.AddListener(SelectChoice23);
                }
                else
                {
                    GameUtils.LogDebugIfOn("ChoiceExtendedManager - choice index " + GetChoiceIndex(i) + " exceeds the wired click listeners (0..23), the option will NOT respond");
                }

                choiceObject.SetActive(false);

                choiceObjects.Add(choiceObject);
            }
        }
        //=================================================================================================//
        //Restore a pending selection
        //=================================================================================================//
        if (pendingSelectionIndex >= 0)
        {
            for (int i = 0; i < choiceIndices.Count; i++)
            {
                if (choiceIndices[i] == pendingSelectionIndex)
                {
                    currentChoiceIndex = i;
                    break;
                }
            }

            pendingSelectionIndex = -1;
        }
        //Move to our current choice index
        UpdateChoiceData(currentChoiceIndex, true, 1);

        return (null != premiumInfoInstance);
    }
    #endregion
}
