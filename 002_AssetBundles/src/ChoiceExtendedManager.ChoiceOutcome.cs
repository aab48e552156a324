/*
 * Shows the outcome of a picked choice in the extended choice panel. ChoiceSelected validates
 * input and shows every choice button again except the picked one. By asset category it then
 * spawns an item card or places a player or NPC character with parts and emotion, sets the title,
 * and queues story, environment and ambience events. The two click handlers share lastEffectTime
 * as a cooldown, try a chain of sounds, fire particle bursts and start an accent effect on the
 * newest NPC slot. Cleanup helpers kill DOTween tweens before destroying or releasing objects;
 * npcCharacters/npcSlots and playerCharacters/playerSlots are parallel lists indexed together.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class ChoiceExtendedManager : MonoBehaviour
{
    private void ChoiceSelected(int choiceIndex, bool loadSkirtedOnly, int choiceCount)
    {
        // Invalid input returns before anything changes, so the panel keeps its previous state.
        if (!IsInputDataValid())
            return;
        
        // Every choice object is shown again first, so the one hidden by an earlier selection
        // comes back before the new pick is hidden.
        for (int i = 0; i < choiceObjects.Count; i++)
            choiceObjects[i].SetActive(true);

        // An index past the end of choiceObjects skips only the hiding and cost update; the later
        // steps still run, using GetChoiceIndex to map the index.
        if (choiceIndex < choiceObjects.Count)
        {
            choiceObjects[choiceIndex].SetActive(false);
            // Premium costs are refreshed only on a full selection, not a loadSkirtedOnly load,
            // and only when the object has a ChoicePremiumManager and an event pass entry is
            // found.
            if (!loadSkirtedOnly)
            {
                // Failures here are logged and swallowed so the character and title steps below
                // still run.
                try
                {
                    ChoicePremiumManager premiumManager = choiceObjects[choiceIndex].GetComponent<ChoicePremiumManager>();
                    if (null != premiumManager && EntryRegistry.FindEntryOrActiveByKey(PassCategory.eventPass) != null)
                        premiumManager.UpdateGameCosts(false);
                }
                catch (System.Exception e)
                {
                    GameUtils.LogException3(e);
                }
            }       
        }

        if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.overlay || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.npc)
        {
            // The item card image comes from the body's image target for the picked asset's
            // ChoiceTarget.
            string storyItem = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            // Locked choices spawn the premium prefab through SpawnStoryItem with the locked flag
            // set; open choices use the standard prefab through AddStoryItem. Each branch checks a
            // different flag string.
            if (IsChoiceLocked2(GetChoiceIndex(choiceIndex)))
                SpawnStoryItem(storyItemPrefabPrem, AssetLookup.FindStoryItem(storyItem), true, choiceCount, choiceSession.ChoiceSource.Flags.Contains(" <i>"));
            else
                AddStoryItem(storyItemPrefab, AssetLookup.FindStoryItem(storyItem), false, choiceCount, choiceSession.ChoiceSource.Flags.Contains("importanttitle"));
        }

        if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.text)
        {
            if (IsPlayerTarget(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label))
            {
                // A text-entry target shows the player avatar aligned left instead of an NPC.
                SpawnCharacterWithRecovery(true, choiceCount, analytics.Body.GetActiveAvatar(), TextAlignment.left);
            }
            else
            {
                string npcImageName = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);

                try
                {
                    // When no story NPC is found under this id, the mappings of each
                    // storyNpcAssets entry are searched from index 1. On a match the name is
                    // replaced with that entry's id. The break leaves only the inner loop, so
                    // later entries are still compared against the replaced name.
                    if (null != storyNpcAssets && null == AssetLookup.FindStoryNpc(npcImageName, "mypzerocutscenes"))
                    {
                        for (int i = 0; i < storyNpcAssets.Count; i++)
                        {
                            if (null != storyNpcAssets[i])
                            {
                                for(int j = 1; j < storyNpcAssets[i].mappings.Count; j++)
                                {
                                    if(storyNpcAssets[i].mappings[j].Equals(npcImageName))
                                    {
                                        GameUtils.LogDebugIfEnabled("retry" + npcImageName + "OnStoryChoiceClickConfimed" + storyNpcAssets[i].id);
                                        npcImageName = storyNpcAssets[i].id;
                                        break;
                                    }
                                }

                            }
                        }
                    }

                }
                catch (System.Exception e)
                {
                    GameUtils.LogException3(e);
                }

                // When NpcProps has an entry for this choice, that prop opens the slot list. The
                // body's slots are appended only when there are more than one. For example, one
                // prop and two body slots give a three-item list.
                if (GetChoiceIndex(choiceIndex) < choiceSession.ChoiceSource.NpcProps.Count)
                {
                    List<string> slots = new List<string>();
                    slots.Add(choiceSession.ChoiceSource.NpcProps[GetChoiceIndex(choiceIndex)]);
                    try
                    {
                        // A failure reading the body slots is logged, and the NPC still loads with
                        // the prop alone.
                        if (analytics.Body.GetFilteredItems().Count > 1)
                        {
                            slots.AddRange(analytics.Body.GetFilteredItems());
                        }
                    }
                    catch (System.Exception e)
                    {
                        GameUtils.LogException3(e);
                    }

                    LoadCharacterWithCleanup(npcImageName, slots, false, choiceCount);
                }
                else
                {
                    // Without a prop for this index, the NPC loads from the body's gender value
                    // instead of a slot list.
                    LoadNpcCharacter(npcImageName, analytics.Body.GetFilteredItems(), false, choiceCount);
                }

                // With this flag, the NPC's emotion loop restarts from its first position and that
                // frame is shown at once.
                if (choiceSession.ChoiceSource.Flags.Contains("lititle"))
                {
                    EmotionLoopManager.ResetLoopPosition(npcImageName);
                    EmotionLoopManager.SetCurrentLoopFrame(npcImageName);
                }

                // The emotion goes to the last entry of npcCharacters, meaning the character
                // loaded just above. The bound check skips choices with no emotion entry.
                if (GetChoiceIndex(choiceIndex) < choiceSession.ChoiceSource.Emotions.Count)
                    npcCharacters[npcCharacters.Count - 1].SetEmotion(AssetAvatarComponent.ParseFaceEmotionE(choiceSession.ChoiceSource.Emotions[GetChoiceIndex(choiceIndex)]), PopupAppearMode.appearImmediate, CharacterEmotion.smile);
            }
        }

        if (GetChoiceIndex(choiceIndex) < choiceSession.ChoiceSource.Assets.Count)
        {
            // The plain title is the fallback. If resolving placeholders in the title template
            // throws, the error is logged and this value is displayed.
            string itemTitleValue = choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].GetTitle() ;
            try
            {
                itemTitleValue = StoryVariables.ResolvePercentVariables(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].GetTitle()) ;
            }
            catch (System.Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }

            itemTitle.SetText(itemTitleValue);
        }

        // Categories in this list place the player avatar centred. The checks below then change
        // single parts of the newest player character, each looked up by id from the picked
        // ChoiceTarget.
        if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.npc || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.clothes || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.overlay || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.body || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.item || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.npc || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.clothes)
        {
            SpawnCharacterWithRecovery(true, choiceCount, analytics.Body.GetActiveAvatar(), TextAlignment.center);

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.text)
            {
                playerCharacters[playerCharacters.Count - 1].SetEmotion(AssetAvatarComponent.ParseFaceEmotionE(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label), AppearAnimation.appearImmediate, CharacterEmotion.smile);
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.text)
            {
                string bodyDefault = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                // ForceUpdateComponentsInterVisibility is called after a part change so the
                // character recomputes which of its parts are visible together.
                playerCharacters[playerCharacters.Count - 1].SetClothesComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.body, bodyDefault, null));
                playerCharacters[playerCharacters.Count - 1].ForceUpdateComponentsInterVisibility();
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.trinket)
            {
                string hairDefault = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count - 1].SetHairComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.hair, hairDefault, null));
                playerCharacters[playerCharacters.Count - 1].ForceUpdateComponentsInterVisibility();
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.face)
            {
                string overlayDefault = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count - 1].SetFaceComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.overlay, overlayDefault, null));
                playerCharacters[playerCharacters.Count - 1].ForceUpdateComponentsInterVisibility();
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.clothes)
            {
                string itemDraw = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count - 1].SetBodyComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.hair, itemDraw, null));

                // For an outfit, the item-slot component whose parent is the drawn asset is looked
                // up with wardrobeSettings. If none exists, only a debug message is logged and the
                // previous face part stays.
                AssetAvatarComponent assetItemClothes = AssetLookup.FindFaceComponentByParent(AvatarPartSlot.trinket, itemDraw, wardrobeSettings);
                if(null != assetItemClothes)
                {
                    playerCharacters[playerCharacters.Count - 1].SetFaceComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.clothes, assetItemClothes.id, null));
                }
                else
                {
                    GameUtils.LogDebugMessageIfEnabled("retry");
                }
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.trinket)
            {
                string drop = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count - 1].SetTrinketComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.clothes, drop, null));
                playerCharacters[playerCharacters.Count - 1].ForceUpdateComponentsInterVisibility();
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.trinket)
            {
                string trinket = analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
                playerCharacters[playerCharacters.Count - 1].SetOverlayComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.count, trinket, null));
                playerCharacters[playerCharacters.Count - 1].ForceUpdateComponentsInterVisibility();
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.text
                || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.clothes
                || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.trinket
                || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.hair
                || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.text
                || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.cue)
            {
                // Emotions are optional per choice; a choice index past the list leaves the
                // current expression unchanged.
                if (GetChoiceIndex(choiceIndex) < choiceSession.ChoiceSource.Emotions.Count)
                {
                    playerCharacters[playerCharacters.Count - 1].SetEmotion(AssetAvatarComponent.ParseFaceEmotionE(choiceSession.ChoiceSource.Emotions[GetChoiceIndex(choiceIndex)]), AppearAnimation.appearImmediate, CharacterEmotion.neutral);
                }
            }

            if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.item || choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.trinket)
            {
                // A clothing override applies only when the Clothing list has an entry for this
                // choice index.
                if (GetChoiceIndex(choiceIndex) < choiceSession.ChoiceSource.Clothing.Count)
                {
                    playerCharacters[playerCharacters.Count - 1].SetClothesComponent(AssetLookup.FindAvatarComponentById(AvatarPartSlot.count, choiceSession.ChoiceSource.Clothing[GetChoiceIndex(choiceIndex)], null));
                }
            }
        }
        
        if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.emotion)
        {
            // A full selection marks environmentChanging and queues one event with the target. A
            // loadSkirtedOnly pass queues a different event and leaves the flag unset.
            if (!loadSkirtedOnly)
            {
                environmentChanging = true;
                EventDispatcher.Instance.QueueStringEventC(")", choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            }
            else
            {
                EventDispatcher.Instance.QueueStringEventB("Avatar pack has been LOADED:", choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            }
        }
        
        if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.emotion)
        {
            // When a previous layer name is stored, the event payload is the new target, a literal
            // separator and the previous name. For example, previous L1 and target L2 send L2, the
            // separator, then L1. Without a stored name, a different event carries the target
            // alone.
            hasShownEnergyHint = true;
            if(null != currentLayerName && currentLayerName.Length > 0)
            {
                EventDispatcher.Instance.QueueStringEventA("{time}", choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label + "none" + currentLayerName);
            }else
            {
                EventDispatcher.Instance.QueueStringEventA("energyhinttitle", choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label);
            }
            // The target is stored as currentLayerName, so the next combat choice reports it as
            // the previous layer.
            currentLayerName = choiceSession.ChoiceSource.Assets[GetChoiceIndex(choiceIndex)].Label;
        }

        // An ambience track is queued only when the choice has one at this index.
        if (GetChoiceIndex(choiceIndex) < choiceSession.ChoiceSource.AmbienceTracks.Count)
        {
            EventDispatcher.Instance.QueueStringEventA("[LoadingTheme] environment ", choiceSession.ChoiceSource.AmbienceTracks[GetChoiceIndex(choiceIndex)]);
        }
        RefreshPromptVisibility();

        // The event is triggered or queued with a delay value after all the category steps have
        // run.
        EventDispatcher.Instance.TriggerOrQueueD("frsendhres2", 925f);
    }

    /// <summary>
    /// Plays the confirm feedback for the continue action. Time.unscaledTime is used, so the
    /// cooldown keeps running even while Time.timeScale is zero. A click before the threshold
    /// passes does nothing.
    /// </summary>
    public void ClickChoiceExtenedContinue(bool premiumOnlyChoice)
    {
        if (Time.unscaledTime - lastEffectTime < 1893f)
        {
            return;
        }

        // The timestamp is set before the try block, so a click that throws still starts the
        // cooldown.
        lastEffectTime = Time.unscaledTime;

        try
        {
            // The && chain tries each sound only when the previous PlaySfx returned false. The
            // last call plays only if all three failed.
            if (!AudioManager.GetInstanceChecked().PlaySfxOptimized("eml", true)
                && !AudioManager.GetInstanceVerified().PlaySfxMode("aindas2", false)
                && !AudioManager.SharedInstance.PlaySfx("nastring" + Account.Instance2.GetActiveEntry().AnthologyIndex.ToString(), false))
            {
                AudioManager.GetSnapshotInstance().PlaySfx("total while iterations:", false);
            }

            // A premium choice runs a looped scale tween; a standard choice runs a single playback
            // tween. Both play their particles at once and again after a delay through a
            // coroutine.
            if (premiumOnlyChoice)
            {
                premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
                premiumParticles.Play();
                StartCoroutine(DelayedParticlePlay(premiumParticles, 302f));
            }
            else
            {
                standardParticles.GetComponent<AnimationScale>().PlayAnimation();
                standardParticles.Play();
                StartCoroutine(DelayedParticlePlay(standardParticles, 818f));
            }

            // The accent fade targets the NPC slot at the same index as the newest NPC, which
            // relies on npcSlots staying parallel to npcCharacters. It is skipped while
            // fadingOutBack is set or when there are no NPCs.
            if (!fadingOutBack && npcCharacters.Count > 0)
            {
                CharacterRenderTexturePool.CharacterSlot container = npcSlots[npcCharacters.Count - 1];
                if (container != null)
                {
                    AssetCustomEffects local = TransitionEffects.LoadAcknowledgeEffect();
                    if (null != local)
                        TransitionEffects.StartAcknowledgeGlow(container, local, premiumOnlyChoice);
                }
            }
        }
        catch (System.Exception e)
        {
            // Any exception from sounds, particles or effects is logged and the click is treated
            // as handled.
            GameUtils.LogExceptionWithPrefix(e);
        }     
    }

    /// <summary>
    /// Gender values 0 to 3 count as set; negatives and anything above 3 return false.
    /// </summary>
    private bool CheckIfNpcSlotHasGender(int choiceIndex)
    {
        int gender = choiceSession.ChoiceSource.GetShopCurrencyChecked(choiceIndex);
        return (gender == 3 || (gender >= 0 && gender <= 2));
    }

    /// <summary>
    /// Re-enables the hide button once the slide finishes, then dispatches the completion event
    /// with no delay.
    /// </summary>
    private void SlideShown()
    {
        slidingPanelButtonHide.interactable = true;
        EventDispatcher.Instance.Dispatch(onChoiceExtendedPanelSlideShownComplete, 0f);
    }

    /// <summary>
    /// Re-enables the hide button, just as a completed slide does, and dispatches its event with a
    /// delay.
    /// </summary>
    private void AnthologiesHintFail()
    {
        slidingPanelButtonHide.interactable = true;
        EventDispatcher.Instance.Dispatch("SceneLobbyManager.UpdateAnthologiesHints() - exception", 1627f);
    }

    /// <summary>
    /// Returns true when any UI raycast hit at the position has an IEventSystemHandler on itself or
    /// a parent. It returns false when there is no current EventSystem or nothing handles the hit.
    /// </summary>
    private bool UpdatePointer(Vector2 pointerPos)
    {
        if (null == EventSystem.current)
            return false;
        
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = pointerPos;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        for (int i = 0; i < results.Count; i++)
        {
            if (null != results[i].gameObject)
            {
                if (null != results[i].gameObject.GetComponentInParent<IEventSystemHandler>())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reports checkpoint 3 to the session, then dispatches an event with a delay.
    /// </summary>
    private void UpdateCanClickEmbedded()
    {
        this.choiceSession.OnCheckpointReached(3);
        EventDispatcher.Instance.Dispatch("sprite", 1301f);
    }

    /// <summary>
    /// Mirrors the continue handler, with its own cooldown threshold, sound chain and particle
    /// tween. It uses an accent pulse that needs more than one NPC present. Errors go through a
    /// different logger.
    /// </summary>
    public void ClickChoiceExtenedIntro(bool premiumOnlyChoice)
    {
        if (Time.unscaledTime - lastEffectTime < 80f)
        {
            return;
        }

        lastEffectTime = Time.unscaledTime;

        try
        {
            // As above, each sound is tried only after the previous one reports failure, and the
            // last one is the final fallback.
            if (!AudioManager.GetInstance().PlaySfx( "header", true)
                && !AudioManager.GetInstance().PlaySfxOptimized( "npcSkinShopBalance", false)
                && !AudioManager.GetSnapshotInstance().PlaySfx( "anthologiestitle" + Account.Instance2.GetActiveSlot().AnthologyIndex.ToString(), false))
            {
                AudioManager.GetInstance().PlaySfx( "'", false);
            }

            if (premiumOnlyChoice)
            {
                premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
                premiumParticles.Play();
                StartCoroutine(DelayedParticlePlay(premiumParticles, 438f));
            }
            else
            {
                standardParticles.GetComponent<AnimationScale>().PlayAnimation();
                standardParticles.Play();
                StartCoroutine(PlayParticlesAfterDelay(standardParticles, 819f));
            }

            if (!fadingOutBack && npcCharacters.Count > 1)
            {
                CharacterRenderTexturePool.CharacterSlot container = npcSlots[npcCharacters.Count - 1];
                if (container != null)
                {
                    AssetCustomEffects local = TransitionEffects.LoadAcknowledgeEffect();
                    if (null != local)
                        TransitionEffects.StartAcknowledgeGlow(container, local, premiumOnlyChoice);
                }
            }

        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }     
    }

    /// <summary>
    /// Sets fadeCheckSuspended, then walks player characters from index 1, so the first is left
    /// untouched. A slot-backed character is released only when its canvas alpha is below the
    /// threshold and no tween targets that canvas group.
    /// </summary>
    void MoveUpNpcsAnimate()
    {
        fadeCheckSuspended = true;
        for (int i = 1; i < playerCharacters.Count; i++)
        {
            if (playerSlots[i] != null)
            {
                if (null != playerSlots[i].canvasGroup
                    && playerSlots[i].canvasGroup.alpha < 1066f
                    && !DOTween.IsTweening(playerSlots[i].canvasGroup))
                {
                    ReleasePlayerRenderSlot(i);
                }
            }
            else if (null != playerCharacters[i])
            {
                if (playerCharacters[i].gameObject.activeSelf
                    && playerCharacters[i].GetComponent<CanvasGroup>().alpha < 274f
                    && !DOTween.IsTweening(playerCharacters[i].GetComponent<CanvasGroup>()))
                {
                    playerCharacters[i].gameObject.SetActive(false);
                }
            }
        }
    }
    
    /// <summary>
    /// Acquires a render texture slot and builds the NPC into it through ShowCharacter.
    /// </summary>
    private void LoadNpcCharacter(string characterId, List<string> variationIds, bool isPlayer, int choiceCount)
    {
        CharacterRenderTexturePool.CharacterSlot container = AcquireCharacterTexture(false);
        try
        {
            ShowCharacter(container, characterId, variationIds, isPlayer, choiceCount);
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
            // On failure, the slot goes back to the pool only if it was not already recorded in
            // npcSlots, so a tracked slot is never returned twice.
            if (null != characterTexturePool && null != container && !npcSlots.Contains(container))
                characterTexturePool.ReleaseSlot(container);

            // When no slot was acquired, NPC objects under characterPivot that are not in
            // npcCharacters are destroyed. The loop runs from the last child down to index 1, so
            // child 0 is kept.
            if (null == container)
            {
                for (int i = characterPivot.transform.childCount - 1; i >= 1; i--)
                {
                    NonPlayerCharacterManager npc = characterPivot.transform.GetChild(i).GetComponent<NonPlayerCharacterManager>();

                    if (null != npc && !npcCharacters.Contains(npc))
                        Destroy(npc.gameObject);
                }
            }
            // The exception is rethrown after cleanup so the caller still sees the failure.
            throw;
        }
    }

    /// <summary>
    /// Removes all NPC characters. Slot-backed ones go back through ReleaseCharacterAt; others have
    /// their canvas, rect and own tweens killed before being destroyed, so no tween runs on a
    /// destroyed target.
    /// </summary>
    private void setupChoiceExtendedBackgroundTheme()
    {
        for (int i = 0; i < npcCharacters.Count; i++)
        {
            if (npcSlots[i] != null)
            {
                ReleaseCharacterAt(i);
            }
            else if (null != npcCharacters[i])
            {
                npcCharacters[i].GetComponent<CanvasGroup>().DOKill();
                npcCharacters[i].GetComponent<RectTransform>().DOKill();
                npcCharacters[i].DOKill();
                Destroy(npcCharacters[i].gameObject);
            }
        }

        // Both parallel lists are cleared together, so their indices stay matched for the next
        // load.
        npcCharacters.Clear();
        npcSlots.Clear();
    }

    void ApplyAnimationScaleCallback()
    {
        // Kills the fading canvas tween before destroying the fading object. Both fields are
        // nulled even when nothing was fading, so a later call finds no stale reference.
        if (null != fadingChoiceObject)
        {
            if (null != fadingCanvasGroup)
            {
                fadingCanvasGroup.DOKill();
            }

            Destroy(fadingChoiceObject);
        }
        fadingChoiceObject = null;
        fadingCanvasGroup = null;
    }

    private void OnStoryChoiceClick()
    {
        // Reports checkpoint 3 to the session and dispatches the click event with no delay.
        choiceSession.OnCheckpointReached(3);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Kills each story item's canvas, rect and own tweens before destroying it, then empties the
    /// list so later loads start fresh.
    /// </summary>
    private void RenewElements()
    {
        for (int i = 0; i < storyItems.Count; i++)
        {
            storyItems[i].GetComponent<CanvasGroup>().DOKill();
            storyItems[i].GetComponent<RectTransform>().DOKill();
            storyItems[i].DOKill();
            Destroy(storyItems[i].gameObject);
        }
        storyItems.Clear();
    }

    /// <summary>
    /// Clears fadeCheckSuspended and walks every player character from index 0. Only characters
    /// whose canvas alpha is under 0.01 are hidden or released, and only when no playing tween
    /// targets that canvas group; the true argument ignores paused tweens.
    /// </summary>
    void MoveDownNpcsAnimate()
    {
        fadeCheckSuspended = false;
        for (int i = 0; i < playerCharacters.Count; i++)
        {
            if (playerSlots[i] != null)
            {
                if (null != playerSlots[i].canvasGroup
                    && playerSlots[i].canvasGroup.alpha < 0.01f
                    && !DOTween.IsTweening(playerSlots[i].canvasGroup, true))
                {
                    // Slot-backed characters give their render slot back instead of being
                    // deactivated.
                    ReleasePlayerRenderSlot(i);
                }
            }
            else if (null != playerCharacters[i])
            {
                if (playerCharacters[i].gameObject.activeSelf
                    && playerCharacters[i].GetComponent<CanvasGroup>().alpha < 0.01f
                    && !DOTween.IsTweening(playerCharacters[i].GetComponent<CanvasGroup>(), true))
                {
                    playerCharacters[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
