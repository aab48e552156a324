/*
 * Refreshes the extended choice screen whenever the browsed option changes. UpdateChoiceData shows
 * only that option's object. It then branches on the category of choiceSession.ChoiceSource to
 * preview a story item, load an NPC, or change a part, emotion or outfit on the last player
 * character. Environment, layer and ambient changes are not applied here but are sent as events
 * through EventDispatcher.Instance. environmentChanging is raised by a non-initial environment
 * event and cleared by OnEnvironmentChangeFinished, and currentLayerName persists between calls so
 * each layer event can carry the previous layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
public partial class ChoiceExtendedManager:MonoBehaviour
  {
    /// <summary>
    /// choiceIndex addresses choiceObjects directly, while every lookup into the choice source's
    /// lists goes through GetChoiceIndex(choiceIndex). isInitial marks the first display: it skips
    /// the premium refresh and sends the environment on its separate init event.
    /// </summary>
    void UpdateChoiceData(int choiceIndex, bool isInitial, int characterSlot)
    {
        // Returning here, before anything is hidden, leaves the previous preview untouched when
        // the input is invalid.
        if(!IsInputDataValid())
            return;
        // Hiding every option object first means at most one is active after the next step.
        for(var a=0; a<choiceObjects.Count; a++)
        {
            choiceObjects[a].SetActive(false);
        }

        // An index at or past the object count leaves every option object hidden, but the category
        // previews below still run.
        if(choiceIndex<choiceObjects.Count)
        {
            choiceObjects[choiceIndex].SetActive(true);            
            if(!isInitial)
            {
                // Failures from the premium component are logged and swallowed so the rest of the
                // preview still updates.
                try
                {
                    ChoicePremiumManager premiumManager = choiceObjects[choiceIndex].GetComponent<ChoicePremiumManager>();
                    if(null!=premiumManager)
                    {
                        // UpdateParams(false) runs only when the registry returns an entry for the
                        // gamePass category; otherwise the premium component keeps its state.
                        if(EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass)!=null)
                        {
                            premiumManager.UpdateParams(false);
                        }
                    }
                }
                catch(Exception premiumException)
                {
                    GameUtils.LogException3(premiumException);
                }
            }
        }
        // Cue and item choices both preview a story item and differ only in prefab:
        // storyItemPrefabPrem when IsChoiceAvailable holds for the mapped index, storyItemPrefab
        // otherwise. The "fullscreen" flag is passed through in both cases.
        if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.cue || choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.item)
        {
            string itemId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            if(IsChoiceAvailable(GetChoiceIndex(choiceIndex)))
            {
                AddStoryItem(storyItemPrefabPrem, AssetLookup.FindStoryItem(itemId), true, characterSlot, choiceSession.ChoiceSource.Flags.Contains("fullscreen"));            
            }
            else
            {
                AddStoryItem(storyItemPrefab, AssetLookup.FindStoryItem(itemId), true, characterSlot, choiceSession.ChoiceSource.Flags.Contains("fullscreen"));            
            } 
        }
        if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.npc)
        {
            // When the asset's Label value passes IsPlayerTarget, the player character is
            // shown centred instead of an NPC, and the NPC emotion step is skipped.
            if(IsPlayerTarget(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label))
            {
                ShowChoiceCharacterChecked(true, characterSlot, analytics.Body.GetActiveAvatar(), TextAlignment.center);
            }
            else
            {
                string npcId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                try
                {
                    // Remapping runs only when storyNpcAssets exists and the id is not found
                    // directly. The first entry whose mappings contain npcId replaces it with that
                    // entry's id. The break leaves only the inner loop, so later entries are
                    // compared against the new id. For example, if entry 0 maps "x" to "y" and
                    // entry 3's mappings contain "y", the result is entry 3's id.
                    if(storyNpcAssets!=null && null==AssetLookup.FindStoryNpc(npcId, ""))
                    {
                        for(var a=0; a<storyNpcAssets.Count; a++)
                        {
                            if(null!=storyNpcAssets[a])
                            {
                                for(var b=0; b<storyNpcAssets[a].mappings.Count; b++)
                                {
                                    if(storyNpcAssets[a].mappings[b].Equals(npcId))
                                    {
                                        GameUtils.LogDebugIfEnabled($"Character {npcId} not found, replacing with {storyNpcAssets[a].id}");
                                        npcId = storyNpcAssets[a].id;
                                        break;
                                    }
                                }
                            }
                            
                        }
                    }
                }
                catch(Exception mappingException)
                {
                    GameUtils.LogException3(mappingException);   
                }
                // When the option has its own NPC prop, that prop comes first, followed by
                // GetFilteredItems() from analytics.Body. If fetching those throws, the list keeps only
                // the option's prop. Without a per-option prop, GetFilteredItems() is passed as is.
                if(GetChoiceIndex(choiceIndex)<choiceSession.ChoiceSource.NpcProps.Count)
                {
                    List<string> npcProps = new List<string>();
                    npcProps.Add(choiceSession.ChoiceSource.NpcProps[GetChoiceIndex(choiceIndex)]);                    
                    try
                    {
                        if(analytics.Body.GetFilteredItems().Count>0)
                        {
                            npcProps.AddRange(analytics.Body.GetFilteredItems());
                        }
                    }
                    catch(Exception propsException)
                    {
                        GameUtils.LogException3(propsException);   
                    }
                    LoadCharacterWithCleanup(npcId, npcProps, true, characterSlot); 
                }
                else
                {
                    LoadCharacterWithCleanup(npcId, analytics.Body.GetFilteredItems(), true, characterSlot);
                }
                // With the "emlooprestart" flag, the NPC's emotion loop is reset and its current
                // frame set before any per-option emotion is applied.
                if(choiceSession.ChoiceSource.Flags.Contains("emlooprestart"))
                {
                    EmotionLoopManager.ResetLoopPosition(npcId);
                    EmotionLoopManager.SetCurrentLoopFrame(npcId);
                }

                // The emotion goes to the last entry of npcCharacters, so this relies on the
                // character just loaded being last in that list.
                if(GetChoiceIndex(choiceIndex)<choiceSession.ChoiceSource.Emotions.Count)
                {
                    npcCharacters[npcCharacters.Count-1].SetEmotion(AssetAvatarComponent.ParseFaceEmotionE(choiceSession.ChoiceSource.Emotions[GetChoiceIndex(choiceIndex)]), PopupAppearMode.appearImmediate, CharacterEmotion.neutral);
                }
            }
        }
        // The raw GetTitle() text is the default. It is replaced by its percent-variable
        // resolution, and if resolving throws, the raw text is shown. With no asset at this index,
        // itemTitle keeps its previous text.
        if(GetChoiceIndex(choiceIndex)<choiceSession.ChoiceSource.Assets.Count)
        {
            string title = choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].GetTitle();
            try
            {
                title = StoryVariables.ResolvePercentVariables(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].GetTitle());
            }
            catch(Exception titleException)
            {
                GameUtils.LogException3(titleException);
            }
            itemTitle.SetText(title, true);
        }
        // Every avatar category first shows the player character centred, then changes only the
        // last entry of playerCharacters. Each part category converts the asset value with
        // ResolveItemAlias, sets the matching slot, and then calls
        // ForceUpdateComponentsInterVisibility.
        if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.emotion ||
           choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.clothes ||
           choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.hair ||
           choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.face ||
           choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.body ||
           choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.trinket ||
           choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.overlay
          )
        {
            ShowChoiceCharacterChecked(true, characterSlot, analytics.Body.GetActiveAvatar(), TextAlignment.center);
            // Emotion options parse the asset value directly as a face emotion, without the
            // ResolveItemAlias conversion the part categories use.
            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.emotion)
            {
                playerCharacters[playerCharacters.Count-1].SetEmotion(AssetAvatarComponent.ParseFaceEmotionE(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label), AppearAnimation.appearImmediate, CharacterEmotion.neutral);
            }

            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.clothes)
            {
                string clothesId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count-1].SetClothesComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.clothes, clothesId, null));
                playerCharacters[playerCharacters.Count-1].ForceUpdateComponentsInterVisibility();
            }

            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.hair)
            {
                string hairId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);

                playerCharacters[playerCharacters.Count-1].SetHairComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.hair, hairId, null));
                playerCharacters[playerCharacters.Count-1].ForceUpdateComponentsInterVisibility();

            }

            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.face)
            {
                string faceId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count-1].SetFaceComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.face, faceId, null));
                playerCharacters[playerCharacters.Count-1].ForceUpdateComponentsInterVisibility();

            }

            // Changing the body also sets a face. FindFaceComponentByParent with the body id and
            // wardrobeSettings supplies a face, whose id is looked up again and applied. If none
            // is returned, a debug message is logged and the previous face stays.
            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.body)
            {
                string bodyId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count-1].SetBodyComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.body, bodyId, null));
                AssetAvatarComponent firstAvailableFaceAsset = AssetLookup.FindFaceComponentByParent(AvatarPartSlot.face, bodyId, wardrobeSettings);
                if(null!=firstAvailableFaceAsset)
                {
                    playerCharacters[playerCharacters.Count-1].SetFaceComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.face, firstAvailableFaceAsset.id, null));
                }
                else{
                    GameUtils.LogDebugIfOn($"ERROR: UpdateChoiceData(): - firstAvailableFaceAsset is null.");
                }
                playerCharacters[playerCharacters.Count-1].ForceUpdateComponentsInterVisibility();
            }

            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.trinket)
            {
                string trinketId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);

                playerCharacters[playerCharacters.Count-1].SetTrinketComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.trinket, trinketId, null));
                playerCharacters[playerCharacters.Count-1].ForceUpdateComponentsInterVisibility();
            }

            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.overlay)
            {
                string overlayId = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);

                playerCharacters[playerCharacters.Count-1].SetOverlayComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.overlay, overlayId, null));
                playerCharacters[playerCharacters.Count-1].ForceUpdateComponentsInterVisibility();
            }

            // Part categories, that is all except emotion, can also carry a per-option emotion. It
            // is applied after the part, and only when the Emotions list reaches this index.
            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.clothes ||
               choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.hair ||
               choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.face ||
               choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.body ||
               choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.overlay ||
               choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.trinket
              )
            {
                if(GetChoiceIndex(choiceIndex)<choiceSession.ChoiceSource.Emotions.Count)
                {
                    playerCharacters[playerCharacters.Count-1].SetEmotion(AssetAvatarComponent.ParseFaceEmotionE(choiceSession.ChoiceSource.Emotions[GetChoiceIndex(choiceIndex)]), AppearAnimation.appearImmediate, CharacterEmotion.neutral);   
                }
            }

            // Trinket and overlay options can also dress the player in the option's Clothing
            // entry, which is looked up by its raw id without the ResolveItemAlias conversion.
            if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.trinket ||
               choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.overlay
              )
            {
                if(GetChoiceIndex(choiceIndex)<choiceSession.ChoiceSource.Clothing.Count)
                {
                    playerCharacters[playerCharacters.Count-1].SetClothesComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.clothes, choiceSession.ChoiceSource.Clothing[GetChoiceIndex(choiceIndex)], null));
                }
            }
        }

        // Environment changes are only announced here. A browse raises environmentChanging until
        // OnEnvironmentChangeFinished clears it. The initial display uses the separate init event
        // and leaves the flag as it is.
        if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.environment)
        {
            if(!isInitial)
            {
                environmentChanging = true;
                EventDispatcher.Instance.Dispatch(onChoiceExtendedEnvironmentChange, choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            }else
            {
                EventDispatcher.Instance.Dispatch(onChoiceExtendedEnvironmentChangeOnInit, choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            }
        }
        // The payload is the new layer's value, plus a comma and the previous layer when one was
        // recorded. For example, browsing first to "A" sends "A"; browsing next to "B" sends "B,A"
        // and records "B". Any layer choice also sets hasShownEnergyHint to true.
        if(choiceSession.ChoiceSource.category==StoryStepChoiceMeta.AssetCategory.layer)
        {
            hasShownEnergyHint = true;
            if(currentLayerName!=null && currentLayerName.Length>0)
            {
                EventDispatcher.Instance.Dispatch(onChoiceExtendedLayerChange, choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label+","+currentLayerName);
            }else
            {
                EventDispatcher.Instance.Dispatch(onChoiceExtendedLayerChange, choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            }
            currentLayerName = choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label;
        }
        // An ambient event goes out only when the source has a track for this option; otherwise
        // this call does not touch the ambience.
        if(GetChoiceIndex(choiceIndex)<choiceSession.ChoiceSource.AmbienceTracks.Count)
        {
            EventDispatcher.Instance.Dispatch(onChoiceExtendedPlayNewAmbient, choiceSession.ChoiceSource.AmbienceTracks[GetChoiceIndex(choiceIndex)]);
        }
        // These last two steps run for every category, after all previews are done, so listeners
        // on the viewed-choice event see the updated screen. The event payload is always 0f.
        UpdatePremiumChoiceVisibility();
        EventDispatcher.Instance.Dispatch(onChoiceExtendedViewedChoiceChanged, 0f);
    }

    /// <summary>
    /// Clears the environmentChanging flag that the environment branch of UpdateChoiceData raises
    /// when it dispatches a non-initial change.
    /// </summary>
    void OnEnvironmentChangeFinished()
    {
        environmentChanging = false;
    }
  }
