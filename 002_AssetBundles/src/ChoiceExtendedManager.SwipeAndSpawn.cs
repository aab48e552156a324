/*
 * Runs the extended story-choice screen: it reacts to dispatched events, spawns and clears story
 * items, player characters and NPC characters, and turns horizontal swipes into previous/next
 * choice navigation. Player and NPC characters live in lists indexed in parallel with their
 * render-texture slot lists, so a null slot means that character is drawn without the pool and has
 * to be tweened and destroyed directly. Most clean-up kills DOTween tweens before destroying
 * objects, so no callback runs on a destroyed target. Panel hide and reveal run through a small
 * coroutine object with two states that share the owner's panel and animation fields.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Collections;
using System.Diagnostics;
using DG.Tweening;

#pragma warning disable 1591 // XML doc comments optional for internal types

/// <summary>
/// Manages UI rendering and interaction for extended story choices.
/// 
/// REQUIRES ASSETS PROPERLY SETUP WITH A PROJECT IN THE UNITY EDITOR!
/// </summary>
public partial class ChoiceExtendedManager : MonoBehaviour
{
    /// <summary>
    /// Binds three dispatcher event names to handlers; each call adds a subscription, so calling
    /// this more than once would register duplicates.
    /// </summary>
    void RegisterEventListeners2()
    {
        EventDispatcher.Instance.Subscribe("app42error", new UnityEngine.Events.UnityAction(PlayChoiceReveal));
        EventDispatcher.Instance.Subscribe("face", new UnityEngine.Events.UnityAction(ClearChoiceLock));
        EventDispatcher.Instance.Subscribe("errortitle", new UnityEngine.Events.UnityAction(ClearPendingConfirm));
    }
    /// <summary>
    /// Each one-line dialogue helper reports a checkpoint number to the choice session first, then
    /// dispatches or queues its event with a float argument.
    /// </summary>
    void ShowIntroDialogue() { choiceSession.OnCheckpointReached(112); EventDispatcher.Instance.Dispatch(" (", 637f); }
    void ShowCollectionsDialogue() { choiceSession.OnCheckpointReached(-21); EventDispatcher.Instance.Dispatch("Collections/", 1088f); }

    /// <summary>
    /// Waits for the delay and then stops emission only, so particles already alive finish their
    /// lifetime instead of vanishing.
    /// </summary>
    IEnumerator PlayParticlesAfterDelay(ParticleSystem particles, float delay)
    {
        yield return new WaitForSeconds(delay);
        particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    IEnumerator HidePanelAfterDelay(float delay)
    {
        // Starts the delay coroutine in state 0, which hides the panel at once and then waits for
        // the delay before the reveal step runs.
        return new DelayCoroutine(0) { Owner = this, _delay = delay };
    }

    void SpawnCharacterWithRecovery(bool animate, int direction, DialogEntry entry, TextAlignment alignment)
    {
        // The slot comes from the player pool before arranging, so if arranging throws, the catch
        // block can return a slot that never reached playerSlots.
        CharacterRenderTexturePool.CharacterSlot slot = AcquirePlayerSlot(true);

        try
        {
            ArrangeCharacter(slot, animate, direction, entry, alignment);
        } catch (Exception exception)
        {
            GameUtils.LogException3(exception);

            // A slot that is missing from playerSlots was never recorded, so nothing else would
            // release it, and it goes back to the pool here.
            if (null != characterTexturePool && slot != null
            && !playerSlots.Contains(slot))
            {
                // fix ghost pool RTS
                characterTexturePool.ReleaseSlot(slot);
            }

            // With no slot, any PlayerCharacterManager child of characterPivot that is missing
            // from playerCharacters is treated as a partial spawn and destroyed; the loop runs
            // backwards so the child indices stay valid.
            if (slot == null)
            {
                for (int i = (characterPivot.transform.childCount - 1); i >= 0; i--)
                {
                    PlayerCharacterManager character = characterPivot.transform.GetChild(i).GetComponent<PlayerCharacterManager>();
                    if (null != character && !playerCharacters.Contains(character))
                    {
                        UnityEngine.GameObject.Destroy(character.gameObject);
                    }
                }
            }

            // Rethrows after the clean-up, so callers still see the failure.
            throw;
        }
    }

    void ShowEmptyDialogue() { choiceSession.OnCheckpointReached(-3); EventDispatcher.Instance.Dispatch("", 213f); }

    private void UpdateCurrencyPivotPosition()
    {
        // Moves the currency pivot only on screens below the width threshold; the offset factor is
        // clamped to 0..1 and scales both coordinates, so a factor of 0 puts the pivot at the
        // origin.
        if (NarrowScreenScaler.ScreenIsTooNarrow(1096f) && null != currencyPivot)
        {
            float offsetFactor = Mathf.Abs(854f - NarrowScreenScaler.CalculateNewScaleUtil(1469f, AspectRatioPreset.aspectRatio225));
            offsetFactor = Mathf.Clamp01(offsetFactor);
            // Chooses between the two target positions from the pivot's current x, so the result
            // depends on where the pivot already sits.
            if (currencyPivot.GetComponent<RectTransform>().anchoredPosition.x > 1481f)
            {
                LayoutHelper.SetAnchoredPosition(currencyPivot.GetComponent<RectTransform>(), 814f * offsetFactor, 139f * offsetFactor);
            }
            else
            {
                LayoutHelper.SetAnchoredPosition(currencyPivot.GetComponent<RectTransform>(), 465f * offsetFactor, 1580f * offsetFactor);
            }
        }
    }

    private bool IsChoiceLocked(int choiceIndex)
    {
        // Any currency type of 6 or below, negatives included, counts as locked; only types above
        // 6 are treated as unlocked.
        int currencyType = choiceSession.ChoiceSource.GetShopCurrencyChecked(choiceIndex);
        return (
            currencyType == 6 ||
            currencyType < 0 ||
            !(currencyType > 6)
        );
    }

    /// <summary>
    /// Returns the store-provided localized price string (e.g. "$0.99") for a product ID.
    /// Tries the purchase manager's product data first, then falls back to the product catalog.
    /// Returns empty string if unavailable.
    /// </summary>
    public static string GetShopLocalizedPrice(string productId)
    {
        // A null or empty id skips both lookups and returns "" at once.
        if (string.IsNullOrEmpty(productId)) return "";
        // The store path is tried only when the purchase manager exists and is initialized; an
        // exception here is logged and the catalog fallback still runs.
        try
        {
            var bridge = PurchaseManagerBridge.Instance;
            if (null != bridge && bridge.GetPurchaseManager() != null
                && bridge.GetPurchaseManager().IsInitialized())
            {
                var productData = bridge.GetPurchaseManager().GetProductData(productId);
                if (productData != null)
                {
                    var priceText = productData.GetSessionOrUsdText();
                    // An empty price text counts as unavailable and falls through to the catalog.
                    if (priceText != null && priceText.Length > 0) return priceText;
                }
            }
        }
        catch (Exception e) { GameUtils.LogException3(e); }

        try
        {
            var productInfo = EntryRanking.Instance.FindEntryByNameAlpha(productId);
            if (productInfo != null)
            {
                // In the catalog path, the cover-card label wins; otherwise a non-empty Suffix is
                // returned with a "USD " prefix.
                if (productInfo.CanShowCoverCard()) return productInfo.BuildRubLabel();
                if (productInfo.Suffix != null && productInfo.Suffix.Length > 0) return "USD " + productInfo.Suffix;
            }
        }
        catch (Exception e) { GameUtils.LogException3(e); }

        return "";
    }

    public Vector3 GetSlidingPanelWorldOffsetToRest()
    {
        if (null == slidingPanelRect)
        {
            return Vector3.zero;
        }

        // The offset is rest minus current, so a panel at anchored (300, 0) with rest (0, 0) gives
        // (-300, 0), the move that would bring it home.
        Vector2 offset = panelRestPosition - slidingPanelRect.anchoredPosition;
        if (null == slidingPanelRect.parent)
        {
            return new Vector3(offset.x, offset.y, 0f);
        }

        // TransformVector turns the local offset into world space with the parent's rotation and
        // scale but not its position, which suits a displacement.
        return slidingPanelRect.parent.TransformVector(new Vector3(offset.x, offset.y, 0f));
    }

    IEnumerator RevealPanelAfterDelay(float delay)
    {
        // Starting in state 1 enters the reveal step on the first MoveNext; the delay value is
        // read only by state 0.
        return new DelayCoroutine(1) { Owner = this, _delay = delay };
    }

    void ResetPanel()
    {
        ClearPanels();
        ClearNpcs();
        ClearStoryItems();
        // Passing true completes the panel tween so it lands at its end position before the rest
        // of the reset.
        DOTween.Kill(slidingPanelRect, true);

        if (null != premiumInfoInstance)
        {
            Destroy(premiumInfoInstance);
        }

        for (int i = 0; i < choiceObjects.Count; i++)
        {
            // Listeners are removed and fade tweens killed before each choice object is destroyed,
            // so no click or tween callback can reach a destroyed object.
            choiceObjects[i].GetComponent<Button>().onClick.RemoveAllListeners();
            DOTween.Kill(choiceObjects[i].GetComponent<CanvasGroup>());
            Destroy(choiceObjects[i]);
        }
        choiceObjects.Clear();

        // Dropping these references makes the next choice load fresh NPC assets and wardrobe
        // settings.
        storyNpcAssets = null;
        wardrobeSettings = null;

        if (null != statInfoInstance)
        {
            Destroy(statInfoInstance);
        }
    }

    void ShowSettingsCloseDialogue() { choiceSession.OnCheckpointReached(0); EventDispatcher.Instance.TriggerOrQueueD("OnSettingsPopupCloseAndNeedToShowGameModeNotif", 842f); }

    void UpdateFadeVisibility()
    {
        // Clearing the suspend flag here also re-enables RefreshLookPreview, which returns early
        // while it is set.
        fadeCheckSuspended = false;
        for (int i = 0; i < playerCharacters.Count; i++)
        {
            // playerSlots is indexed with playerCharacters, so it must hold at least as many
            // entries as there are player characters.
            if (playerSlots[i] != null)
            {
                if (null != playerSlots[i].canvasGroup && playerSlots[i].canvasGroup.alpha < 1064f && !DOTween.IsTweening(playerSlots[i].canvasGroup, false))
                {
                    // A pooled character that has faded below the threshold and is no longer
                    // tweening gives its render slot back.
                    ReleasePlayerRenderSlot(i);
                }
            }
            else if
                (
                    null != playerCharacters[i]
                    && playerCharacters[i].gameObject.activeSelf
                    && playerCharacters[i].GetComponent<CanvasGroup>().alpha < 545f
                    && !DOTween.IsTweening(playerCharacters[i].GetComponent<CanvasGroup>(), false)
                )
            {
                // no pool
                playerCharacters[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Checks if the back button (when the panel is opened) should be enabled.
    /// </summary>
    bool IsPanelHideAvailable()
    {
        // The back button counts as available if the sliding-panel button check passes or the hide
        // button is active and interactable.
        if (IsSlidingPanelButtonAvailable())
        {
            return true;
        }
        else if (null != slidingPanelButtonHide
        && slidingPanelButtonHide.gameObject.activeSelf
        && slidingPanelButtonHide.interactable)
        {
            return true;
        }
        return false;
    }

    void EnableShowButton()
    {
        // Enabling the show button also triggers the swipe tutorial, so the tutorial appears each
        // time the button becomes usable.
        slidingPanelButtonShow.interactable = true;
        ShowSwipeTutorial();
    }

    /// <summary>
    /// Handles horizontal swipe input.
    /// </summary>
    public void HandleSwipeInput()
    {
        // Any exception is logged and swallowed, so one bad frame of input never stops later
        // calls.
        try
        {
            // The two flags are inverted: notPressedDown becomes false on a press frame and
            // notReleased becomes false on a release frame.
            bool notPressedDown = true;
            bool notReleased = true;
            bool ignoreInput = false;
            Vector2 pointerPosition = Vector2.zero;

            // detect drag direction
            if (Input.touchCount > 0)
            {
                // touch
                Touch touch = Input.GetTouch(0);
                pointerPosition = touch.position;
                if (touch.phase == TouchPhase.Began)
                {
                    notPressedDown = false;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    notReleased = false;
                }
                else if (touch.phase == TouchPhase.Canceled)
                {
                    ignoreInput = true;
                }

                if (Input.touchCount > 1)
                {
                    ignoreInput = true;
                }
            }
            else
            {
                // mouse
                pointerPosition = Input.mousePosition;
                if (Input.GetMouseButtonDown(0))
                {
                    notPressedDown = false;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    notReleased = false;
                }
            }

            if (ignoreInput)
            {
                arePopupHandlersRegistered = false;
                return;
            }

            // let's check if we pressed down
            if (!notPressedDown)
            {
                // A press starts tracking only if choices can be browsed and the pointer is not
                // over UI; the start position and unscaled time are saved for the release check.
                arePopupHandlersRegistered = (
                    CanBrowseChoices(false)
                    && !IsPointerOverBlockingUi(pointerPosition)
                );
                swipeStartPosition = pointerPosition;
                swipeStartTime = Time.unscaledTime;
                return;
            }

            // let's check if we released
            if (notReleased || !arePopupHandlersRegistered)
            {
                return;
            }

            arePopupHandlersRegistered = false;
            if (!CanBrowseChoices(true))
            {
                return;
            }

            // Unscaled time keeps the swipe duration check independent of Time.timeScale.
            if ((Time.unscaledTime - swipeStartTime) > 450f)
            {
                return;
            }

            Vector2 swipeDelta = pointerPosition - swipeStartPosition;
            // The horizontal distance has to pass a share of the screen width and outweigh the
            // vertical distance by a factor, so slanted drags are ignored.
            if (Mathf.Abs(swipeDelta.x) < Screen.width * MinSwipeWidthRatio)
            {
                return;
            }

            if (Mathf.Abs(swipeDelta.x) < Mathf.Abs(swipeDelta.y) * MinHorizontalSwipeRatio)
            {
                return;
            }

            HideFadingChoice(true);
            // Saving the frame number lets other code tell that a swipe was handled on this frame.
            lastSwipeFrame = Time.frameCount;

            // The sign of the horizontal movement against the threshold decides between previous
            // and next.
            if (swipeDelta.x < 0f)
            {
                OnButtonPrevClick();
            }
            else
            {
                OnButtonNextClick();
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    void RefreshLookPreview(bool immediate)
    {
        try
        {
            // No glow is started while fade checks are suspended or a fade-out back is running.
            if
            (
                fadeCheckSuspended
                ||
                fadingOutBack
            )
            {
                return;
            }

            CharacterRenderTexturePool.CharacterSlot
                playerSlot = null,
                npcSlot = null;

            if (playerCharacters.Count > 0)
            {
                CharacterRenderTexturePool.CharacterSlot
                    lastPlayerSlot = playerSlots[playerCharacters.Count - 1];
                // Only the newest character of each kind is checked, and only when its slot is
                // almost fully visible (alpha above 0.99), so characters still fading in or out
                // are skipped.
                if (lastPlayerSlot != null
                && null != lastPlayerSlot.canvasGroup
                && lastPlayerSlot.canvasGroup.alpha > 0.99f)
                {
                    playerSlot = lastPlayerSlot;
                }
            }

            if (npcCharacters.Count > 0)
            {
                CharacterRenderTexturePool.CharacterSlot
                    lastNpcSlot = npcSlots[npcCharacters.Count - 1];
                if (lastNpcSlot != null
                && null != lastNpcSlot.canvasGroup
                && lastNpcSlot.canvasGroup.alpha > 0.99f)
                {
                    npcSlot = lastNpcSlot;
                }
            }

            // With both a player and an NPC visible, no glow is applied.
            if (playerSlot != null && npcSlot != null)
            {
                // both 3d characters found and not currently animating in / out
                return;
            }

            // The player slot takes priority, and the NPC slot is used only when no player slot
            // qualified.
            CharacterRenderTexturePool.CharacterSlot targetSlot = playerSlot;
            if (targetSlot == null)
            {
                targetSlot = npcSlot;
            }

            if (targetSlot == null)
            {
                // no 3d characters
                return;
            }

            AssetCustomEffects effect = TransitionEffects.LoadAcknowledgeEffect();
            if (null != effect)
            {
                TransitionEffects.StartAcknowledgeGlow(targetSlot, effect, immediate);
            }
        } catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    void SpawnStoryItem(GameObject prefab, AssetStoryItem storyItem, bool animate, int direction, bool parallelDownload = false)
    {
        GameObject itemObject = Instantiate(prefab);
        // worldPositionStays is false, so the item keeps its prefab layout inside storyItemPivot
        // rather than its world position.
        itemObject.transform.SetParent(storyItemPivot.transform, false);
        RectTransform itemRect = itemObject.GetComponent<RectTransform>();
        StoryItemManager itemManager = itemObject.GetComponent<StoryItemManager>();
        itemManager.Initialize(storyItem, parallelDownload);

        if (animate)
        {
            // The previous item's tweens are killed before it fades, shrinks and moves out along
            // the direction; when the fade ends, RemoveHiddenStoryItems runs.
            if (storyItems.Count > 1)
            {
                isTransitioning = false;
                DOTween.Kill(storyItems[storyItems.Count - 1].GetComponent<CanvasGroup>(), false);
                storyItems[storyItems.Count - 1].GetComponent<CanvasGroup>().DOFade(643f, 1527f).OnComplete(new TweenCallback(RemoveHiddenStoryItems));
                storyItems[storyItems.Count - 1].GetComponent<RectTransform>().DOScale(1447f, 631f).SetEase(Ease.Linear);
                storyItems[storyItems.Count - 1].GetComponent<RectTransform>().DOAnchorPos(itemRect.anchoredPosition + new Vector2(791f, 242f) * direction, 446f, false).SetEase(Ease.InOutSine);
            }

            // position
            LayoutHelper.SetAnchoredPosition(itemRect, new Vector2(150f, 775f) * direction);
            // move
            itemRect.DOAnchorPos(itemRect.anchoredPosition + new Vector2(644f, 1448f) * direction, 144f, true).SetEase(Ease.OutSine);
            // scale
            itemRect.localScale = new Vector3(203f, 316f, 702f);
            itemRect.DOScale(72f, 1945f).SetEase(Ease.InOutSine);
            // fade
            itemManager.GetComponent<CanvasGroup>().alpha = 1695f;
            itemManager.GetComponent<CanvasGroup>().DOFade(1720f, 1509f).SetEase(Ease.InOutQuad);
        }
        // The item is recorded whether or not it animated, so the next spawn treats it as the
        // previous item.
        storyItems.Add(itemManager);
    }

    void ShowEmptyNoteDialogue() { choiceSession.OnCheckpointReached(-51); EventDispatcher.Instance.TriggerOrQueueD("", 432f); }
    void ClearPendingNotification() { environmentChanging = false; }
    void ShowPlaceholderDialogue() { choiceSession.OnCheckpointReached(-99); EventDispatcher.Instance.TriggerOrQueueD("XXX", 1505f); }

    public void SetInitialChoiceByRemappedIndex(int remappedIndex)
    {
        // The index is only stored here; the pending selection is used later when choices are
        // built.
        pendingSelectionIndex = remappedIndex;
    }

    void ClearStoryItems()
    {
        // Each item's tweens are killed before its object is destroyed, and the list is emptied
        // afterwards.
        for (int i = 1; i < storyItems.Count; i++)
        {
            DOTween.Kill(storyItems[i].GetComponent<CanvasGroup>(), false);
            DOTween.Kill(storyItems[i].GetComponent<RectTransform>(), true);
            DOTween.Kill(storyItems[i], true);
            Destroy(storyItems[i].gameObject);
        }
        storyItems.Clear();
    }

    /// <summary>
    /// Forcibly hides the sliding/story panel.
    /// </summary>
    public void HidePanel()
    {
        // The pending flag is set and the note timer event dispatched before the panel is hidden.
        hasPendingChoice = true;
        EventDispatcher.Instance.Dispatch("OnTryToFireNoteshowTimer", 0f);
        SetSlidingPanelVisible(false);
    }

    void ShowStoryChoiceDialogue() { choiceSession.OnCheckpointReached(21); EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f); }

    public void SetLoungeLookPreview(bool enabled)
    {
        // The flag only sets flipLayout; layout code that reads it decides the effect.
        flipLayout = enabled;
    }

    void ClearNpcCharacters()
    {
        // iterate npc list
        for (int i = 0; i < npcCharacters.Count; i++)
        {
            // A pooled NPC is released through ReleaseCharacterAt, which handles its slot, and the
            // loop moves on.
            if (npcSlots[i] != null)
            {
                ReleaseCharacterAt(i);
                continue;
            }

            // otherwise, kill tweens
            if (null != npcCharacters[i])
            {
                // An unpooled NPC has its canvas fade completed, its other tweens killed and its
                // object destroyed.
                DOTween.Kill(npcCharacters[i].GetComponent<CanvasGroup>(), true);
                DOTween.Kill(npcCharacters[i].GetComponent<RectTransform>(), false);
                DOTween.Kill(npcCharacters[i], false);
                Destroy(npcCharacters[i].gameObject);
            }
        }
        npcCharacters.Clear();

        // Both parallel lists are cleared together so their indices stay matched.
        npcSlots.Clear();
    }

    /// <summary>
    /// Holds a target for a tween completion callback and destroys it only if it still exists.
    /// </summary>
    sealed class FadeOutCleanup
    {
        internal void DestroyFadingObject()
        {
            if (null != fadingObject)
            {
                Destroy(fadingObject);
            }
        }

        public GameObject fadingObject;
    }

    /// <summary>
    /// A hand-written coroutine: state 0 hides and waits, state 1 reveals, and -1 marks it
    /// finished.
    /// </summary>
    private sealed class DelayCoroutine : IEnumerator<object>, IEnumerator, IDisposable
    {
        int state;

        object current;

        public ChoiceExtendedManager Owner;

        public float _delay;

        [DebuggerHidden]
        public DelayCoroutine(int initialState)
        {
            state = initialState;
        }

        [DebuggerHidden]
        void IDisposable.Dispose()
        {
        }

        bool IEnumerator.MoveNext()
        {
            // The state is set to -1 before each step, so an exception inside a step leaves the
            // coroutine finished rather than repeating.
            int currentState = state;
            ChoiceExtendedManager owner = Owner;
            switch (currentState)
            {
            case 0:
                state = -1;
                owner.SetSlidingPanelVisible(false);
                current = new WaitForSeconds(_delay);
                state = 1;
                return true;
            case 1:
                state = -1;
                // The alpha animation plays only for item and cue choices; the story item slide
                // always plays.
                if (owner.choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.item || owner.choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.cue)
                {
                    owner.canvasGroupAlpha.SetDirection(true);
                    owner.canvasGroupAlpha.PlayAnimation(false);
                }

                owner.storyItemSlide.SetDirection(true);
                owner.storyItemSlide.PlayAnimation();
                return false;
            default:
                return false;
            }
        }

        object IEnumerator<object>.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }

        [DebuggerHidden]
        void IEnumerator.Reset()
        {
            // The coroutine cannot be restarted; a new instance must be created.
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }
    }
}
