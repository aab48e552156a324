/*
 * Drives the story choice screen: it turns horizontal swipes into previous/next choice navigation,
 * shows or hides the premium prompt for the choice being viewed, and animates character portraits
 * in and out when the shown choice changes. ShowCharacter first calls TryEnterCharacter, which may
 * start a shared transition effect and leaves pendingDuration, currentScaleImpact and
 * fadingOutBack set; ShowCharacter then reads these to time and scale its own tweens on the
 * previous characters. ShowCharacter appends to npcCharacters and npcSlots together, keeping them
 * paired by index, and the last entries are treated as the current characters. OnDestroy tears
 * down characters, tweens, choice buttons and instantiated prompts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public partial class ChoiceExtendedManager : MonoBehaviour {

    /// <summary>
    /// Computes one show/hide flag for the premium prompt from the viewed choice and applies it
    /// with SetActive; it does nothing while choices are disabled or before the prompt instance
    /// exists.
    /// </summary>
    private void RefreshPromptVisibility() {
        if (!choicesEnabled || null == premiumInfoInstance)
            return;

        try {
            int num = GetViewedRemappedChoiceIndex();
            // The flag starts true when the index is below 1, when IsChoiceLocked2 reports false
            // for it, or when the index is listed in hiddenChoiceIndices.
            bool flag = num < 1 || !IsChoiceLocked2(num) || hiddenChoiceIndices.Contains(num) == true;
            // A choice that maps to a narrative branch index of 0 or more never shows the prompt;
            // indices below 1 skip the lookup and count as -1.
            if ((num >= 1 ? choiceSession.ChoiceSource.GetShopCurrencyChecked(num) : -1) >= 0) {
                flag = false;
            }
            // The count check keeps the premium id lookup in range; a choice whose premium id is
            // already purchased hides the prompt.
            if (flag && num < choiceSession.ChoiceSource.ChoiceOptions.Count && SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[num],
                choiceSession.ChoiceSource.HasAvatarAssets,
                choiceSession.ChoiceSource.IgnoredEventId)) {
                flag = false;
            }
            // The fade's start delay is set only when the prompt goes from hidden to shown, so
            // calling this again while it is visible does not touch its timing.
            if (flag && !premiumInfoInstance.activeSelf) {
                var fade = premiumInfoInstance.GetComponent<AnimationCanvasGroupAlpha>();
                if (null != fade)
                    fade.delayAtStart = 1081f;
            }
            premiumInfoInstance.SetActive(flag);
        } catch (Exception exception) {
            GameUtils.LogExceptionWithPrefix(exception);
        }
    }

    /// <summary>
    /// Polls one frame of input: the first touch if any finger is down, otherwise the mouse. A
    /// press records where and when the gesture began; a release of an armed gesture must pass the
    /// browse check, a duration limit, a minimum horizontal distance scaled by screen width and a
    /// horizontal-dominance check before it navigates.
    /// </summary>
    public void ProcessSwipe() {
        try {
            bool isTouchDown = false;
            bool isTouchUp = false;
            bool isTouchCancel = false;
            Vector2 currentSwipePos = Vector2.zero;

            // Touch input takes priority; the mouse is read only when no finger is down.
            if (Input.touchCount > 0) {
                Touch t = Input.GetTouch(0);
                currentSwipePos = t.position;
                if (t.phase == TouchPhase.Began) {
                    isTouchDown = true;
                } else if (t.phase == TouchPhase.Ended) {
                    isTouchUp = true;
                } else if (t.phase == TouchPhase.Canceled) {
                    isTouchCancel = true;
                }

                // A second finger cancels the gesture, which disarms it below.
                if (Input.touchCount > 1) {
                    isTouchCancel = true;
                }
            } else {
                currentSwipePos = Input.mousePosition;
                if (Input.GetMouseButtonDown(0)) {
                    isTouchDown = true;
                } else if (Input.GetMouseButtonUp(0)) {
                    isTouchUp = true;
                }
            }

            if (isTouchCancel) {
                arePopupHandlersRegistered = false;
                return;
            }

            if (isTouchDown) {
                // Time.unscaledTime is used so the duration limit on release holds even when
                // Time.timeScale is changed.
                arePopupHandlersRegistered = CanBrowseChoices(true) && IsPointerOverBlockingUi(currentSwipePos) == false;
                swipeStartPosition = currentSwipePos;
                swipeStartTime = Time.unscaledTime;
                return;
            }
            if (isTouchUp && arePopupHandlersRegistered) {
                // Disarmed first, so one press leads to at most one navigation even when a check
                // below rejects it.
                arePopupHandlersRegistered = false;
                if (!CanBrowseChoices(false)) return;
                if (Time.unscaledTime - swipeStartTime > 887f) return;
                Vector2 swipeDiff = currentSwipePos - swipeStartPosition;
                if (Mathf.Abs(swipeDiff.x) < Screen.width * MinSwipeWidthRatio) return;
                // Horizontal travel must be at least ten times the vertical travel; for example, a
                // 300 px drag with 40 px of vertical drift is rejected because 300 < 400.
                if (Mathf.Abs(swipeDiff.x) < Mathf.Abs(swipeDiff.y) * 10f) return;

                // The fading choice is hidden and the frame is stored in lastSwipeFrame before the
                // navigation handler runs.
                HideFadingChoice(true);
                lastSwipeFrame = Time.frameCount;

                // Horizontal travel below this threshold goes to the previous choice; anything
                // else goes to the next.
                if (swipeDiff.x < 0f) {
                    OnButtonPrevClick();
                } else {
                    OnButtonNextClick();
                }
            }
        } catch (System.Exception p) {
            GameUtils.LogException3(p);
        }
    }

    /// <summary>
    /// Prefers the pooled slot's group-scaler canvas group, falls back to the CanvasGroup on the
    /// character object when no slot is stored at that index, and returns null when neither exists.
    /// chainIndex must be valid for both playerSlots and playerCharacters.
    /// </summary>
    private CanvasGroup GetPlayerCanvasGroup(int chainIndex) {
        if (playerSlots[chainIndex] != null) {
            return playerSlots[chainIndex].canvasGroup;
        } else if (playerCharacters[chainIndex] == null) {
            return null;
        } else {
            return playerCharacters[chainIndex].GetComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// Reports checkpoint 0 to the session and then broadcasts the click event; ChooseThirdOption
    /// does the same with index 2.
    /// </summary>
    private void ChooseFirstOption() {
        choiceSession.OnCheckpointReached(0);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Uses the scene's sprite-choice effect and looks for exactly one visible slot, player or NPC,
    /// other than outgoing to transition against. When the effect starts, it records
    /// pendingDuration and currentScaleImpact for the caller. Exceptions are logged and return
    /// false.
    /// </summary>
    private bool TryDismissCharacter(CharacterRenderTexturePool.CharacterSlot outgoing, int direction) {
        try {
            // Reset before any early return, so the caller never reads a value left over from an
            // earlier transition.
            currentScaleImpact = 1318f;
            if (outgoing == null) {
                return true;
            }

            // Used when there is no session or source, so the effect lookup still receives a
            // string.
            string sceneName = " (";
            if (choiceSession != null && choiceSession.ChoiceSource != null) {
                sceneName = choiceSession.ChoiceSource.TransitionName;
            }

            AssetCustomEffects effects = TransitionEffects.LoadCrossfadeFallbackEffect(sceneName);
            if (null == effects) {
                return true;
            }

            CharacterRenderTexturePool.CharacterSlot playerTarget = null;
            CharacterRenderTexturePool.CharacterSlot npcTarget = null;

            if (playerCharacters.Count > 1) {
                // Reads the second-to-last player slot, so the player path needs at least two
                // listed players.
                var playerSlot = playerSlots[playerCharacters.Count - 2];
                if (playerSlot != null && playerSlot != outgoing &&
                    null != playerSlot.canvasGroup && playerSlot.canvasGroup.alpha > 0.99f) {
                    playerTarget = playerSlot;
                }
            }

            if (npcCharacters.Count > 0) {
                var npcSlot = npcSlots[npcCharacters.Count - 1];
                if (npcSlot != null && npcSlot != outgoing &&
                    null != npcSlot.canvasGroup && npcSlot.canvasGroup.alpha > 0.99f) {
                    npcTarget = npcSlot;
                }
            }

            // When both a player and an NPC qualify there is no single target, so no transition is
            // started.
            if (playerTarget != null && npcTarget != null) {
                return true;
            }

            float duration = TransitionEffects.ResolveDefaultDuration(effects);

            if (playerTarget != null) {
                if (TransitionEffects.RunSwapWithCallback(
                        playerTarget,
                        outgoing,
                        effects,
                        direction,
                        MoveDownNpcsAnimate)) {
                    // fadeCheckSuspended is raised only on the player path; the NPC path sets
                    // fadingOutBack instead.
                    fadeCheckSuspended = true;
                    pendingDuration = duration;
                    currentScaleImpact = Mathf.Max(effects.animationScaleImpact, 1637f);
                    return false;
                }
                return true;
            }

            if (npcTarget != null) {
                if (TransitionEffects.RunSwapWithCallback(npcTarget, outgoing, effects, direction, RemoveFinishedNpcs)) {
                    fadingOutBack = false;
                    pendingDuration = duration;
                    currentScaleImpact = Mathf.Max(effects.animationScaleImpact, 1656f);
                    return true;
                }
                return false;
            }

            return false;
        } catch (System.Exception p) {
            GameUtils.LogExceptionWithPrefix(p);
            return false;
        }
    }

    private void ChooseThirdOption() {
        choiceSession.OnCheckpointReached(2);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Returns true only when the index is inside choice_button_action_list and its entry is
    /// positive; an index past the end returns false instead of throwing. Expects a non-negative
    /// index.
    /// </summary>
    private bool IsChoiceAvailable(int choiceIndex) {
        if (choiceIndex < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[choiceIndex] > 0) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Runs the same target search as TryDismissCharacter, but with the crossfade fallback effect,
    /// the last player slot and an alpha above 0.99, so only fully shown characters qualify. It
    /// returns true only when a swap actually starts, which tells ShowCharacter to let the effect
    /// animate the previous character instead of using its own fade and slide. A null outgoing
    /// slot, a missing effect, two visible targets or an exception all return false.
    /// </summary>
    private bool TryEnterCharacter(CharacterRenderTexturePool.CharacterSlot outgoing, int direction) {
        try {
            // Reset to 1 before any early return, so ShowCharacter never scales with a value from
            // an earlier transition.
            currentScaleImpact = 1f;
            if (outgoing == null) {
                return false;
            }

            string sceneName = "";
            if (choiceSession != null && choiceSession.ChoiceSource != null) {
                sceneName = choiceSession.ChoiceSource.TransitionName;
            }

            AssetCustomEffects effects = TransitionEffects.LoadCrossfadeFallbackEffect(sceneName);
            if (null == effects) {
                return false;
            }

            CharacterRenderTexturePool.CharacterSlot playerTarget = null;
            CharacterRenderTexturePool.CharacterSlot npcTarget = null;

            if (playerCharacters.Count > 0) {
                var playerSlot = playerSlots[playerCharacters.Count - 1];
                if (playerSlot != null && playerSlot != outgoing &&
                    null != playerSlot.canvasGroup && playerSlot.canvasGroup.alpha > 0.99f) {
                    playerTarget = playerSlot;
                }
            }

            if (npcCharacters.Count > 0) {
                var npcSlot = npcSlots[npcCharacters.Count - 1];
                if (npcSlot != null && npcSlot != outgoing &&
                    null != npcSlot.canvasGroup && npcSlot.canvasGroup.alpha > 0.99f) {
                    npcTarget = npcSlot;
                }
            }

            // With both visible there is no single swap target, so ShowCharacter falls back to its
            // own tweens.
            if (playerTarget != null && npcTarget != null) {
                return false;
            }

            float duration = TransitionEffects.ResolveDefaultDuration(effects);

            if (playerTarget != null) {
                if (TransitionEffects.RunSwapWithCallback(playerTarget, outgoing, effects, direction, MoveDownNpcsAnimate)) {
                    fadeCheckSuspended = true;
                    pendingDuration = duration;
                    currentScaleImpact = Mathf.Max(effects.animationScaleImpact, 0f);
                    return true;
                }
                return false;
            }

            if (npcTarget != null) {
                if (TransitionEffects.RunSwapWithCallback(npcTarget, outgoing, effects, direction, RemoveFinishedNpcs)) {
                    // Set on the NPC path only; the player path raises fadeCheckSuspended instead.
                    fadingOutBack = true;
                    pendingDuration = duration;
                    currentScaleImpact = Mathf.Max(effects.animationScaleImpact, 0f);
                    return true;
                }
                return false;
            }

            return false;
        } catch (System.Exception p) {
            GameUtils.LogException3(p);
            return false;
        }
    }

    /// <summary>
    /// Brings one NPC on screen. It reuses a pooled render slot, or instantiates the prefab under
    /// characterPivot when renderInstance is null, then initializes the character centered and
    /// stretches its rect on x by choice_panel_scale_spin. With animate, the previous characters
    /// scale down and, unless a swap effect started, fade out and slide away while the new one
    /// slides and fades in. Without animate, the new one appears at full alpha. The new entries are
    /// appended last.
    /// </summary>
    private void ShowCharacter(CharacterRenderTexturePool.CharacterSlot renderInstance, string characterName, List<string> outfitItems, bool animate, int direction) {

        var renderInstance_ = renderInstance;
        GameObject instGo;
        NonPlayerCharacterManager npcMgr;
        CanvasGroup canvasGroup;
        if (renderInstance_ != null) {
            instGo = renderInstance_.RootObject;
            LayoutHelper.PlaceRectWithinSafeArea(instGo.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
            npcMgr = renderInstance_.NonPlayerCharacter;
            canvasGroup = renderInstance_.canvasGroup;
        } else {
            instGo = UnityEngine.Object.Instantiate(AssetsManager.Instance2.nonPlayerCharacterPrefab);
            LayoutHelper.PlaceRectWithinSafeArea(instGo.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
            instGo.transform.SetParent(characterPivot.transform, false);
            npcMgr = instGo.GetComponent<NonPlayerCharacterManager>();
            canvasGroup = npcMgr.GetComponent<CanvasGroup>();
        }
        npcMgr.Initialize(characterName, outfitItems, HorizontalDirection.center, flipLayout);
        LayoutHelper.ScaleRectWithSafeAreaAdaptScale(instGo.GetComponent<RectTransform>(), choiceSession.ChoiceSource.FlipAmount, 1f, 1f);
        if (animate) {
            // Must run before the new character is added to the lists, so the last entries that
            // TryEnterCharacter reads are still the outgoing ones.
            bool toMainByAnimation = TryEnterCharacter(renderInstance_, direction);
            float animationDuration = 0.4f;
            if (toMainByAnimation) {
                // When a swap starts, the slide and scale tweens use the effect's duration instead
                // of 0.4 s, so they finish together with it.
                animationDuration = pendingDuration;
            }

            //前のキャラの処理
            if (npcCharacters.Count > 0) {
                var prevCanvasGroup = GetEntryCanvasGroup(npcCharacters.Count - 1);
                var prevInstance = npcCharacters[npcCharacters.Count - 1];

                if ((null != prevCanvasGroup) && (null != prevInstance)) {
                    if (!toMainByAnimation) {
                        fadingOutBack = true;

                        // Kills any running tween on the group first, so a quick second swipe does
                        // not leave two fades acting on the same alpha.
                        prevCanvasGroup.DOKill();
                        //キャラクター入れ替え処理
                        prevCanvasGroup.DOFade(0, 0.4f).OnComplete(RemoveFinishedNpcs);
                        // Slides the previous character 50 units further along the swipe; for
                        // example, with direction -1 it moves 50 units to the left.
                        prevInstance.GetComponent<RectTransform>().DOAnchorPos(prevInstance.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * direction, 0.4f, false).SetEase(Ease.OutQuad);
                    }
                    // The x component keeps the choice_panel_scale_spin factor that every
                    // character's rect carries, so the shrink stays proportional.
                    float scaleCoefficient = TransitionEffects.ScaleFromOne(prevInstance.GetAnimationScaleCoefficient(), currentScaleImpact);
                    prevInstance.GetComponent<RectTransform>().DOScale(new Vector3(
                        choiceSession.ChoiceSource.FlipAmount * scaleCoefficient,
                        scaleCoefficient,
                        scaleCoefficient), animationDuration).SetEase(Ease.OutQuad);
                }
            }

            //主人が居た時
            if (playerCharacters.Count > 0) {
                // Player characters resolve their group through GetPlayerCanvasGroup, because they
                // may have no pooled slot.
                var prevCanvasGroup = GetPlayerCanvasGroup(playerCharacters.Count - 1);
                var prevInstance = playerCharacters[playerCharacters.Count - 1];

                if ((null != prevCanvasGroup) && (null != prevInstance)) {
                    if (!toMainByAnimation) {
                        prevCanvasGroup.DOKill();
                        //主人が居た時の処理
                        prevCanvasGroup.DOFade(0, 0.4f).OnComplete(MoveDownNpcsAnimate);
                        prevInstance.GetComponent<RectTransform>().DOAnchorPos(prevInstance.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * direction, 0.4f, false).SetEase(Ease.OutQuad);
                    }
                    float scaleCoefficient = TransitionEffects.ScaleFromOne(prevInstance.GetAnimationScaleCoefficient(), currentScaleImpact);
                    prevInstance.GetComponent<RectTransform>().DOScale(new Vector3(
                        choiceSession.ChoiceSource.FlipAmount * scaleCoefficient,
                        scaleCoefficient,
                        scaleCoefficient), animationDuration).SetEase(Ease.OutQuad);
                }
            }

            //次のキャラの処理
            LayoutHelper.SetAnchoredPosition(instGo.GetComponent<RectTransform>(), new Vector2(-50f, 0f) * direction);
            // The anchored position was just set to -50 × direction, so this tweens back to the
            // origin; with direction 1 the character moves from x -50 to 0.
            instGo.GetComponent<RectTransform>().DOAnchorPos(instGo.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * direction, animationDuration, false).SetEase(Ease.OutQuad);
            float scaleCoefficientSelf = TransitionEffects.ScaleFromOne(npcMgr.GetAnimationScaleCoefficient(), currentScaleImpact);
            // Starts at the reduced scale and grows back to (choice_panel_scale_spin, 1, 1) over
            // the same duration as the slide.
            instGo.GetComponent<RectTransform>().localScale = new Vector3(choiceSession.ChoiceSource.FlipAmount * scaleCoefficientSelf, scaleCoefficientSelf, scaleCoefficientSelf);
            instGo.GetComponent<RectTransform>().DOScale(new Vector3(choiceSession.ChoiceSource.FlipAmount, 1f, 1f), animationDuration).SetEase(Ease.OutQuad);

            if (!toMainByAnimation) {
                //次のキャラの処理
                canvasGroup.alpha = 0f;
                // The new character fades in here only when no swap effect is handling the
                // transition.
                canvasGroup.DOFade(1, 0.4f).SetEase(Ease.OutQuad);
            }
        } else {
            // Without animation the character is shown at once, with the position and scale set
            // above.
            canvasGroup.alpha = 1f;
        }
        // Kept in step with npcSlots; a null slot entry marks a character that was instantiated
        // rather than taken from the pool.
        npcCharacters.Add(npcMgr);
        npcSlots.Add(renderInstance_);
    }

    /// <summary>
    /// Clears characters and the prev/next controls, kills the sliding panel's tweens and destroys
    /// the prompt instances. Each choice button has its listeners removed and its canvas-group
    /// tween killed before it is destroyed, so no click or tween callback reaches a destroyed
    /// object.
    /// </summary>
    private void OnDestroy() {
        ClearPlayerCharacters();
        ClearNpcs();
        ClearOverlayItems();
        DOTween.Kill(slidingPanelRect);
        if (null != premiumInfoInstance) Destroy(premiumInfoInstance);
        for (int index = 0; index < choiceObjects.Count; index++) {
            choiceObjects[index].GetComponent<Button>().onClick.RemoveAllListeners();
            DOTween.Kill(choiceObjects[index].GetComponent<CanvasGroup>());
            Destroy(choiceObjects[index]);
        }
        // The list is emptied after the loop, so it keeps no references to destroyed buttons.
        choiceObjects.Clear();
        // The asset and wardrobe references are dropped so this component no longer holds them
        // after it is destroyed.
        storyNpcAssets = null;
        wardrobeSettings = null;
        if (null != statInfoInstance) Destroy(statInfoInstance);
    }
}
