/*
 * Stages player characters on the choice screen, styles paid choice buttons, and reacts to a
 * confirmed choice with sound, particles, a panel hide and an analytics record. ArrangeCharacter
 * either reuses a pooled slot or creates a new prefab instance. It then slides, scales and fades
 * the character in while pushing the current top player and top NPC back. It appends to
 * playerCharacters and playerSlots together, so their indices stay paired. OnEnable subscribes the
 * confirm and transition handlers to dispatcher events. Most methods catch and log exceptions
 * instead of passing them up.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System;
using UnityEngine.Purchasing;

public partial class ChoiceExtendedManager : MonoBehaviour
{
    /// <summary>
    /// A null slot means a fresh instance is made under characterPivot. Direction sets which side
    /// the movement comes from, and its sign flips both the entry offset and the push given to
    /// outgoing characters.
    /// </summary>
    private void ArrangeCharacter(CharacterRenderTexturePool.CharacterSlot slot, bool animate, int direction, DialogEntry entry, TextAlignment alignment)
    {
        GameObject characterObject;
        PlayerCharacterManager playerCharacterManager;
        CanvasGroup group;

        if (slot != null)  // Reuse pooled slot
        {
            // A pooled root is not reparented here. Its own CanvasGroup is passed to
            // InitializeFromSaveData, while a new instance passes null and its CanvasGroup is read
            // afterwards.
            characterObject = slot.RootObject;
            LayoutHelper.SetAnchorPreset(characterObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
            playerCharacterManager = slot.PlayerCharacter;
            playerCharacterManager.InitializeFromSaveData(entry, alignment, slot.canvasGroup);
            group = slot.canvasGroup;
        }
        else  // Create new character
        {
            characterObject = Instantiate(AssetsManager.Instance2.playerCharacterPrefab);
            LayoutHelper.SetAnchorPreset(characterObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
            // With worldPositionStays false, the anchor preset and local values set just above
            // stay as they are under the pivot.
            characterObject.transform.SetParent(characterPivot.transform, false);
            playerCharacterManager = characterObject.GetComponent<PlayerCharacterManager>();
            playerCharacterManager.InitializeFromSaveData(entry, alignment, null);
            group = playerCharacterManager.GetComponent<CanvasGroup>();
        }
        // A failure while reading tags or playing frames is only logged, so the character is still
        // placed and animated.
        try
        {
            if (choiceSession != null && choiceSession.ChoiceSource != null && choiceSession.ChoiceSource.Flags.Contains("playavatarframesonce"))
            {
                playerCharacterManager.PlayAvatarFramesOnce();
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }

        if (animate)  // Animate entrance
        {
            // When TryEnterCharacter returns true, tweens use pendingDuration instead of the 0.4
            // second default, and the fade and sideways steps guarded by entered are skipped.
            bool entered = TryEnterCharacter(slot, direction);
            float duration = 0.4f;
            if (entered)
            {
                duration = pendingDuration;
            }
            if (playerCharacters.Count > 0)  // Exit top character with sideways movement
            {
                CanvasGroup playerGroup = GetPlayerCanvasGroup(playerCharacters.Count - 1);
                PlayerCharacterManager topPlayer = playerCharacters[playerCharacters.Count - 1];
                if (null != playerGroup && null != topPlayer)
                {
                    if (false == entered)
                    {   
                        // DOKill stops tweens still running on the group so the new fade does not
                        // compete with them. RemoveFinishedPlayers runs once the fade reaches
                        // zero.
                        fadeCheckSuspended = true;
                        ShortcutExtensions.DOKill(playerGroup);
                        ShortcutExtensions46.DOFade(playerGroup, 0f, 0.4f).OnComplete(MoveDownNpcsAnimate);
                        ShortcutExtensions46.DOAnchorPos(topPlayer.GetComponent<RectTransform>(), topPlayer.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * (float)direction , 0.4f).SetEase(Ease.OutQuad);
                    }
                    // The outgoing character is rescaled whether or not the entry succeeded, using
                    // the same duration as the incoming slide.
                    ShortcutExtensions.DOScale(topPlayer.GetComponent<RectTransform>(), TransitionEffects.ScaleFromOne(topPlayer.GetAnimationScaleCoefficient(), currentScaleImpact), duration).SetEase(Ease.OutQuad);
                }
            }
            if (npcCharacters.Count > 0)  // Exit top NPC similarly
            {
                CanvasGroup npcGroup = GetEntryCanvasGroup(npcCharacters.Count - 1);
                NonPlayerCharacterManager topNpc = npcCharacters[npcCharacters.Count - 1];
                if (null != npcGroup && null != topNpc)
                {
                    if (false == entered)
                    {
                        ShortcutExtensions.DOKill(npcGroup);
                        ShortcutExtensions46.DOFade(npcGroup, 0f, 0.4f).OnComplete(RemoveFinishedNpcs);
                        ShortcutExtensions46.DOAnchorPos(topNpc.GetComponent<RectTransform>(), topNpc.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * (float)direction , 0.4f).SetEase(Ease.OutQuad);
                    }
                    ShortcutExtensions.DOScale(topNpc.GetComponent<RectTransform>(), TransitionEffects.ScaleFromOne(topNpc.GetAnimationScaleCoefficient(), currentScaleImpact), duration).SetEase(Ease.OutQuad);
                }
            }
            // The character is first shifted back by 50 units and then tweened forward by 50, so
            // it ends where it started. For example, with direction 1 and anchoredPosition (0,0),
            // it moves from (-50,0) to (0,0).
            LayoutHelper.OffsetAnchoredPosition(characterObject.GetComponent<RectTransform>(), new Vector2(-50f, 0f) * (float)direction);
            ShortcutExtensions46.DOAnchorPos(characterObject.GetComponent<RectTransform>(), characterObject.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * (float)direction, duration).SetEase(Ease.OutQuad);
            // The character starts at the reduced scale that was given to outgoing characters and
            // grows to 1 over the same duration.
            float startScale = TransitionEffects.ScaleFromOne(playerCharacterManager.GetAnimationScaleCoefficient(), currentScaleImpact);
            characterObject.GetComponent<RectTransform>().localScale = new Vector3(startScale, startScale, startScale);
            ShortcutExtensions.DOScale(characterObject.GetComponent<RectTransform>(), 1f, duration).SetEase(Ease.OutQuad);
            if (false == entered)
            {   
                // Alpha is forced to 0 before the fade so the fade always starts from invisible.
                // When entered is true, alpha is left unchanged.
                group.alpha = 0f;
                ShortcutExtensions46.DOFade(group, 1f, 0.4f).SetEase(Ease.OutQuad);
            }
        }
        else  // Set immediately for instant spawn
        {
            // Instant placement only sets alpha. Position and scale keep the values from
            // initialization.
            group.alpha = 1f;
        }
        playerCharacters.Add(playerCharacterManager);
        // The slot may be null for a new instance. It is still added so list indices match
        // playerCharacters.
        playerSlots.Add(slot);  // Store with slot
    }
    public void RefreshPremiumChoices()
    {
        try
        {
            if (choiceSession == null || choiceSession.ChoiceSource == null)  // Guard against invalid template
            {
                return;
            }
            // The loop starts at 1, so choiceObjects[0] is never given a cost display.
            // GetChoiceIndex maps a button position to the choice index used by the source.
            for (int i = 1; i < choiceObjects.Count; ++i)
            {
                int choiceIndex = GetChoiceIndex(i);
                // Only paid choices whose object has a ChoicePremiumManager get a cost display.
                // Free choices are left untouched.
                if (false == IsChoiceFree(choiceIndex))
                {
                    ChoicePremiumManager premiumManager = choiceObjects[i].GetComponent<ChoicePremiumManager>();
                    if (null != premiumManager)
                    {
                        ApplyChoiceCostDisplay(premiumManager, choiceIndex);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void ApplyChoiceSprites(GameObject choiceObject)
    {
        try
        {
            if (null == choiceObject)
            {
                return;
            }
            // Resolve sprites from cache; fallback to prefab
            Sprite normalSprite = defaultSprite;
            Sprite pressedSprite = alternateSprite;
            if (null == normalSprite || null == pressedSprite)
            {
                if (null != choicePremiumPrefab)
                {
                    Image prefabImage = choicePremiumPrefab.GetComponent<Image>();
                    Button prefabButton = choicePremiumPrefab.GetComponent<Button>();
                    if (null == normalSprite && null != prefabImage)
                    {
                        normalSprite = prefabImage.sprite;
                    }
                    if (null == pressedSprite && null != prefabButton)
                    {
                        pressedSprite = prefabButton.spriteState.pressedSprite;
                    }
                }
            }
            // Without a normal sprite the button is left unchanged. A missing pressed sprite alone
            // is tolerated because it falls back to the normal one.
            if (null == normalSprite)
            {
                GameUtils.LogDebugIfEnabled("Value:");
                return;
            }
            // Override Image.sprite and draw it sliced
            var image = choiceObject.GetComponent<Image>();
            if (null != image)
            {
                image.sprite = normalSprite;
                image.type = Image.Type.Sliced;
            }
            // Use the pressed sprite for highlighted, pressed and selected states and clear the disabled one
            var button = choiceObject.GetComponent<Button>();
            if (null != button)
            {
                // SpriteState is a struct, so it is edited as a copy and written back to
                // button.spriteState at the end.
                SpriteState spriteState = button.spriteState;
                spriteState.highlightedSprite = (null != pressedSprite ? pressedSprite : normalSprite);
                spriteState.pressedSprite  = (null != pressedSprite ? pressedSprite : normalSprite);
                    spriteState.selectedSprite = (null != pressedSprite ? pressedSprite : normalSprite);
                    spriteState.disabledSprite = null;
                    button.transition = Selectable.Transition.SpriteSwap;
                    button.spriteState = spriteState;
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    private void OnEnable()
    {
        // Confirm, environment-change and layer-change events route to OnChoiceConfirmed,
        // ResetNavigationCooldown and ClearPendingConfirm respectively.
        EventDispatcher.Instance.Subscribe("OnStoryChoiceClickConfimed", OnChoiceConfirmed);
        EventDispatcher.Instance.Subscribe("OnStoryScreenChoiceExtendedManagerEnvironmentChangeComplete", ResetNavigationCooldown);  // Handle transition complete
        EventDispatcher.Instance.Subscribe("OnStoryScreenChoiceExtendedManagerLayerChangeComplete", ClearPendingConfirm);  // Handle transition complete
    }
    public void BeginClose()
    {
        // The pending flag is set before the sliding panel is shown.
        hasPendingChoice = true;
        SetSlidingPanelVisible(true);
    }
    private bool IsChoiceUnavailable(int choiceIndex)
    {
        int choiceType = choiceSession.ChoiceSource.GetShopCurrencyChecked(choiceIndex);
        // Only type 1 counts as available. For example, 0 returns true, 1 returns false, 2 returns
        // true and 3 returns true.
        return choiceType == 2 || choiceType < 1 || choiceType > 2;
    }
    private void ReleaseCharacterAt(int index)  // Clear specific NPC
    {
        // The slot goes back to the pool only when both a pool and a slot exist.
        if (null != characterTexturePool && npcSlots[index] != null)
        {
            characterTexturePool.ReleaseSlot(npcSlots[index]);  // Release tex/slot
        }
        // The entries are nulled rather than removed, so the indices of the other NPCs stay the
        // same.
        npcSlots[index] = null;
        npcCharacters[index] = null;
    }
    /// <summary>
    /// Returns false when a singleton is missing, when the parsed id is negative, or when anything
    /// throws. It never returns true for an id that fails to parse to a non-negative value.
    /// </summary>
    private static bool IsOptionAvailable(string optionId)
    {
        try
        {
            if (GameBalance.Instance == null || Account.Instance2 == null)  // Null checks
            {
                return false;
            }
            int storyId = GameBalance.Instance.ParseSkskuSuffix(optionId);
            return storyId >= 0 && Account.Instance2.IsStoryUnlocked(storyId);  // Unlocked if the id is valid and the story is unlocked
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
            return false;
        }
    }
    private void ResetSaveSlot()
    {
        // The checkpoint returns to 0 before the refresh event is dispatched, so listeners see the
        // reset state.
        choiceSession.OnCheckpointReached(0);
        EventDispatcher.Instance.Dispatch("saveslotscopymarked", 967f);  // Request refresh
    }
    private void OnChoiceConfirmed()
    {
        // Flags are updated and the fading choice hidden before any effect is chosen.
        hasConfirmedChoice = true;
        arePopupHandlersRegistered = false;
        HideFadingChoice(true);
        // The premium branch needs a price list, a checkpoint inside its range and a positive
        // price. For example, with prices [0,5], checkpoint 1 is premium, while checkpoint 0 or 2
        // is standard.
        if (choiceSession.ChoiceSource.Costs != null && choiceSession.GetCheckpoint() < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[choiceSession.GetCheckpoint()] > 0)
        {
            // The && chain stops at the first PlaySfx that returns true and tries the
            // fallback-slot variant third. Plain sparkles plays only when all three fail.
            if (!AudioManager.SharedInstance.PlaySfx("sparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
            {
                AudioManager.SharedInstance.PlaySfx("sparkles", false);
            }
            premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
            premiumParticles.Play();
            RefreshLookPreview(true);
            // Premium choices keep the panel up for 2 seconds so the particles can be seen.
            // Standard choices hide it with no delay.
            StartCoroutine(HidePanelAfterDelay(2f));
        }
        else
        {
            if (!AudioManager.SharedInstance.PlaySfx("sparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
            {
                AudioManager.SharedInstance.PlaySfx("sparkles", false);
            }
            standardParticles.GetComponent<AnimationScale>().PlayAnimation();
            standardParticles.Play();
            RefreshLookPreview(false);
            StartCoroutine(HidePanelAfterDelay(0f));
        }
        try
        {
            // Only a non-empty story key is recorded, as key plus checkpoint, so a key ab at
            // checkpoint 3 gives ab+3. Any failure here is logged without undoing the effects
            // above.
            if (analytics != null && choiceSession.ChoiceSource != null && choiceSession.ChoiceSource.MapTarget != null && choiceSession.ChoiceSource.MapTarget.Length > 0)
            {
                analytics.Body.LogEvent(choiceSession.ChoiceSource.MapTarget + "+" + choiceSession.GetCheckpoint());
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
}
