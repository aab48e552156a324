/*
 * Drives the choice screen's sliding panel and fades. The panel's resting position is cached once,
 * and DOTween slides the panel between that position and a lower hidden one, while the back,
 * choice and currency canvas groups fade in opposite directions. Each direction disables its
 * buttons first and re-enables the other set only when the slide completes, so a transition cannot
 * be triggered twice mid-tween. Choice handlers record an index in ChoiceData and dispatch a named
 * event. ReleaseResources returns render slots and destroys spawned objects.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The manager for the choice screen for the extended one to many type of stories.
/// </summary>
public partial class ChoiceExtendedOneToManyManager : MonoBehaviour 
{
    private void CacheComponents2()
    {
        // Cache the animation for the story item pivot, the animation canvas group alpha, the sliding panel rect transform, and the initial position of the sliding panel.
        storyItemTranslation = storyItemPivot.GetComponent<AnimationTranslation>();
        canvasGroupAlpha = GetComponent<AnimationCanvasGroupAlpha>();

        slidingPanelRect = slidingPanel.GetComponent<RectTransform>();
        // This is the shown, resting position; both slide directions are computed relative to it,
        // so it must be captured before any transition moves the panel.
        initialPanelPosition = slidingPanelRect.anchoredPosition;

        // The ChoiceExtendedOneToManyManager (and all of its child gameobjects) remain active when the scene changes
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Starts the panel transition in the hiding direction.
    /// </summary>
    public void HidePanel2()
    {
        AnimatePanelTransition(false);
    }

    private void EnableBackButton2()
    {
        backPanelButton.interactable = true;
    }

    // Informs the choice context about the click and dispatches the story choice click event with no delay.
    private void HandleStoryChoiceClick()
    {
        ChoiceData.OnCheckpointReached(0);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    // Called when the sliding panel has finished moving out.
    private void EnableBackButtonAfterHide()
    {
        backPanelButton.interactable = true;
    }

    // This method is called either to show the panel (back) or to hide it.
    private void AnimatePanelTransition2(bool back)
    {
        // Fixes an issue with Samsung Z Flip 3 and similar mobile phones with narrow screens.
        // The sliding panel doesn't hide/appear properly and the story card texts appear behind the UI stats.
        // This variables takes care of this situation by adjusting the sliding panel hiding position.
        float modifierY = 0f;
        // If the narrow-screen check throws, the exception is logged and modifierY stays 0, so the
        // slide still runs with the unadjusted offset.
        try
        {
            if (NarrowScreenScaler.ScreenIsTooNarrow(850f))
            {
                // Aspect ratio 2.25 or below gives t = 0 and no extra offset; 2.425 gives (0.175 /
                // 0.35) = 0.5, so modifierY = 1.5; from about 2.6 upward t clamps to 1 and
                // modifierY = 3.
                float t = Mathf.Clamp01(Mathf.Clamp01(DisplayTuning.AspectRatioHeightOverWidthI() - 2.25f) / 0.3499999f);
                var y = Mathf.Lerp(0f, 3f, t);
                modifierY = y;
            }
        }
        catch(System.Exception e)
        {
            GameUtils.LogException3(e);
        }

        if (back)
        {
            // One can only click once on the back button.
            backPanelButton.interactable = false;
            // When showing, the back panel fades with direction true while the choice and currency
            // panels use false; the hide branch swaps these.
            animationCanvasGroupBackPanel.SetDirection(true);
            animationCanvasGroupBackPanel.PlayAnimation(false);
            //show
            animationCanvasGroupChoicePanel.SetDirection(false);
            animationCanvasGroupChoicePanel.PlayAnimation(false);
            //show
            animationCanvasGroupCurrencyPanel.SetDirection(false);
            animationCanvasGroupCurrencyPanel.PlayAnimation(false);
            // The hide buttons stay disabled until the drop finishes, when the completion callback
            // turns them back on.
            slidingPanelButtonHide1.interactable = false;
            slidingPanelButtonHide2.interactable = false;

            // The panel is snapped to the hidden position (rest y minus modifierY minus the scaled
            // translation plus TotalOffset) before tweening up, so the slide always starts from
            // the same place.
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y - modifierY - (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225));
            slidingPanelRect.DOAnchorPos(initialPanelPosition, 0.5f).SetEase(Ease.OutSine).OnComplete(EnableSlidingPanelButtons);  //let it drop back down
        }
        else
        {
            slidingPanelButtonHide1.interactable = false;
            slidingPanelButtonHide2.interactable = false;

            animationCanvasGroupBackPanel.SetDirection(false);
            animationCanvasGroupBackPanel.PlayAnimation(false);
            animationCanvasGroupChoicePanel.SetDirection(true);
            animationCanvasGroupChoicePanel.PlayAnimation(false);
            animationCanvasGroupCurrencyPanel.SetDirection(true);
            animationCanvasGroupCurrencyPanel.PlayAnimation(false);

            // Hiding first snaps the panel to rest, then tweens it down by the same offset the
            // show branch starts from, keeping both directions symmetric.
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y);
            // The back button, disabled when showing, becomes clickable again only once this slide
            // completes.
            slidingPanelRect.DOAnchorPos(initialPanelPosition - new Vector2(0f, modifierY + (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225)), 0.5f).SetEase(Ease.OutSine).OnComplete(EnableBackButtonAfterHide);
        }
    }

    public void OpenChoicePanel()
    {
        AnimateChoicePanelsOpen(true);
    }

    public float GetChoiceExecutedAnimationTime()
    {
        // This variable determines how long (in seconds) the animation for the executed choice takes.
        float choiceExecutedAnimationTime = 0.5f;

        // The count check keeps the index in range. For example, costs [0, 5] at checkpoint 1
        // give 2.5 seconds; at checkpoint 2 the index is out of range, so the default 0.5 is
        // kept.
        if (ChoiceData.Meta.CostTotals != null && ChoiceData.GetCheckpoint() < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[ChoiceData.GetCheckpoint()] > 0)
        {
            choiceExecutedAnimationTime = 2.5f;
        }

        return choiceExecutedAnimationTime;
    }

    /// <summary>
    /// Cleans up resources.
    /// </summary>
    private void ReleaseResources()
    {
        // Passing true completes a running slide instead of just stopping it, so its OnComplete
        // callback still runs before teardown.
        slidingPanelRect.DOKill(true);

        if (null != renderTexturePool)
        {
            if (npcRenderSlot != null)
            {
                // Each slot is released only when it is non-null and then set to null, so repeated
                // calls do not release it again.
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

        // Every entry is destroyed here before the Clear below removes it from the list.
        for (int i = 0; i < choiceButtonObjects.Count; i++)
        {
            choiceButtonObjects[i].GetComponent<Button>().onClick.RemoveAllListeners();
            choiceButtonObjects[i].GetComponent<CanvasGroup>().DOKill();
            Destroy(choiceButtonObjects[i]);
        }

        choiceButtonObjects.Clear();

        npcAssets = null;

        // Each reference is checked before Destroy and the managers are nulled afterwards, so a
        // second call skips them.
        if (null != storyItemManager)
        {
            Destroy(storyItemManager);
            storyItemManager = null;
        }
        if (null != nonPlayerCharacterManager)
        {
            Destroy(nonPlayerCharacterManager);
            nonPlayerCharacterManager = null;
        }
        if (null != playerCharacterManager)
        {
            Destroy(playerCharacterManager);
            playerCharacterManager = null;
        }
        if (null != premiumInfoInstance)
        {
            Destroy(premiumInfoInstance);
        }
        if (null != statInfoInstance)
        {
            Destroy(statInfoInstance);
        }
    }

    //Called whenever the manager is hidden
    private void OnDisable()
    {
        // Unsubscribing on disable stops PlaySelectedChoiceEffects from running while the manager
        // is hidden.
        EventDispatcher.Instance.UnsubscribeC("OnStoryChoiceClickConfimed", PlaySelectedChoiceEffects);
    }

    private void SelectSmallChoice()
    {
        // Records choice index 8 and dispatches the "small" event with no delay.
        ChoiceData.OnCheckpointReached(8);
        EventDispatcher.Instance.Dispatch("small", 0f);
    }

    // Shows the panel.
    public void ShowPanel()
    {
        // Passing true takes the show branch, which starts from the hidden offset and disables the
        // back button until the next hide.
        AnimatePanelTransition2(true);
    }
}
