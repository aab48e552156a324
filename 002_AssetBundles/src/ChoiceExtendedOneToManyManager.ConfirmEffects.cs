/*
 * Runs the choice screen's panel motion and confirm effects. On confirm, the cost recorded for the
 * current checkpoint chooses between premium and standard sound, particles and character effects,
 * and then a delayed coroutine starts. The choice handlers each record a checkpoint index and then
 * raise a dispatcher event. The open and close routines share the cached sliding panel rect and
 * its rest position: each snaps the panel to one end and tweens it to the other, and narrow
 * screens change the vertical offset. Awake or a cache helper must fill these references before
 * any animation runs, and the Initialize wrappers return render slots to the pool when setup
 * throws.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class ChoiceExtendedOneToManyManager : MonoBehaviour
{
    /// <summary>
    /// Fills the same references as Awake: the item pivot's translation animation, this object's
    /// alpha animation, and the sliding panel rect.
    /// </summary>
    private void CacheStoryPanelRefs()
    {
        storyItemTranslation = storyItemPivot.GetComponent<AnimationTranslation>();
        canvasGroupAlpha = GetComponent<AnimationCanvasGroupAlpha>();

        slidingPanelRect = slidingPanel.GetComponent<RectTransform>();

        // The anchored position read here becomes the rest position that every open and close
        // tween starts from or returns to, so reading it while the panel is away from rest moves
        // where later tweens land.
        initialPanelPosition = slidingPanelRect.anchoredPosition;

        // Keeps this object across scene loads, so the cached references and its event
        // subscriptions stay with it.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Unity calls this when the object is created, before OnEnable, so the rect and rest position
    /// are ready for the first panel animation.
    /// </summary>
    private void Awake()
    {
        storyItemTranslation = storyItemPivot.GetComponent<AnimationTranslation>();
        canvasGroupAlpha = GetComponent<AnimationCanvasGroupAlpha>();

        slidingPanelRect = slidingPanel.GetComponent<RectTransform>();

        initialPanelPosition = slidingPanelRect.anchoredPosition;

        DontDestroyOnLoad(gameObject);
    }

    private void PlayChoiceConfirmEffects()
    {
        // A cost above 1 at the current checkpoint index selects the premium branch. A null list
        // or an out-of-range checkpoint falls to the standard branch instead of throwing, so costs
        // [0, 3] give premium at checkpoint 1 and standard at checkpoint 2.
        if (null != ChoiceData.Meta.CostTotals && ChoiceData.GetCheckpoint() < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[ChoiceData.GetCheckpoint()] > 1)
        {
            // Each sound call runs only if the one before it returned false, so the chain stops at
            // the first success and the final call plays only when all three fail.
            if (!AudioManager.GetInstance().PlaySfxOptimized("p", true) && !AudioManager.GetInstanceChecked().PlaySfxOptimized("", true) && !AudioManager.SharedInstance.PlaySfxOptimized("no" + Account.Instance2.GetActiveEntry().AnthologyIndex.ToString(), true)) AudioManager.GetInstanceVerified().PlaySfxMode("' has no usable tokens", true);
            premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
            premiumParticles.Play();
            HideCharacterEffects(false);
            // Starts the premium follow-up coroutine; the standard path uses a different coroutine
            // and delay.
            StartCoroutine(WaitForDelay(1380f));
        }
        else
        {
            // Same fallback chain for the standard path: each call runs only when the previous one
            // returned false.
            if (!AudioManager.GetInstanceVerified().PlaySfx("profilenamelevellong", true) && !AudioManager.GetInstanceVerified().PlaySfxOptimized("OnChapterSnapshotsItemClose", false) && !AudioManager.GetInstance().PlaySfx("avatarcollectionsnotifdeleted" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), true)) AudioManager.GetSnapshotInstance().PlaySfxOptimized("<b>", true);
            standardParticles.GetComponent<AnimationScale>().PlayAnimation();
            standardParticles.Play();
            ShowCharacterEffects(false);
            StartCoroutine(WaitForDelay2(479f));
        }
        // Recording runs after the effects have started, and any exception is logged and
        // swallowed, so a failed record does not stop the confirm flow.
        try
        {
            // Records only when version is at least 5, a story context exists and the choice
            // prefix is non-empty. The text is the prefix, a comma and a space, and the
            // checkpoint, so prefix "ch2" at checkpoint 3 gives "ch2, 3".
            if (version >= 5 && storyContext != null && ChoiceData.Meta != null && ChoiceData.Meta.ChoicePrefix != null && ChoiceData.Meta.ChoicePrefix.Length > 0) storyContext.Body.LogEvent(ChoiceData.Meta.ChoicePrefix + ", " + ChoiceData.GetCheckpoint().ToString());
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Hides the back panel and starts the panel transition at once, then waits delay seconds
    /// before revealing the story item. The alpha fade plays only for the item speaker kind, while
    /// the item translation always plays.
    /// </summary>
    private IEnumerator CreateStoryRevealRoutine(float delay)
    {
        animationCanvasGroupBackPanel.gameObject.SetActive(false);
        AnimatePanelTransition2(false);
        yield return new WaitForSeconds(delay);
        if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.item)
        {
            canvasGroupAlpha.SetDirection(true);
            canvasGroupAlpha.PlayAnimation(false);
        }
        storyItemTranslation.SetDirection(true);
        storyItemTranslation.PlayAnimation();
    }

    /// <summary>
    /// Wraps Initialize2. If setup throws, it releases any NPC or player render slot already taken,
    /// clears the matching character manager, and rethrows.
    /// </summary>
    public bool Initialize(ChoiceContext context, StorySaveData saveData, SafeCounter[] counters, List<AssetStoryNpc> npcs)
    {
        try
        {
            return Initialize2(context, saveData, counters, npcs);
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
            // Slots are released only when a pool exists, and each slot field is nulled after
            // release so these handlers skip it the next time they run.
            if (null != renderTexturePool)
            {
                if (null != npcRenderSlot)
                {
                    renderTexturePool.ReleaseSlot(npcRenderSlot);
                    npcRenderSlot = null;
                    nonPlayerCharacterManager = null;
                }
                if (null != playerRenderSlot)
                {
                    renderTexturePool.ReleaseSlot(playerRenderSlot);
                    playerRenderSlot = null;
                    playerCharacterManager = null;
                }
            }
            // A bare throw rethrows the original exception with its stack trace after logging.
            throw;
        }
    }

    /// <summary>
    /// Maps a display position to its entry in DisplayIndices; callers must pass a position within
    /// that collection.
    /// </summary>
    private int GetChoiceIndex(int index)
    {
        return DisplayIndices[index];
    }

    /// <summary>
    /// Same cleanup as Initialize around PopulateChoices, but it logs with a prefix and hands slots
    /// back through the pool's other release calls.
    /// </summary>
    public bool TryInitializeWithPoolRelease(ChoiceContext context, StorySaveData saveData, SafeCounter[] counters, List<AssetStoryNpc> npcs)
    {
        try
        {
            return PopulateChoices(context, saveData, counters, npcs);
        }
        catch (System.Exception exception)
        {
            GameUtils.LogExceptionWithPrefix(exception);
            if (null != renderTexturePool)
            {
                if (null != npcRenderSlot)
                {
                    renderTexturePool.ReleaseSlot(npcRenderSlot);
                    npcRenderSlot = null;
                    nonPlayerCharacterManager = null;
                }
                if (null != playerRenderSlot)
                {
                    renderTexturePool.ReleaseSlot(playerRenderSlot);
                    playerRenderSlot = null;
                    playerCharacterManager = null;
                }
            }
            throw;
        }
    }

    private void ShowPremiumChoiceMessage()
    {
        // Like the other choice handlers, it records the checkpoint before raising the event, so
        // the checkpoint is already set when the event goes out.
        ChoiceData.OnCheckpointReached(5);
        EventDispatcher.Instance.TriggerOrQueueD("#F9FCFF", 1889f);
    }

    public float GetPremiumDelay()
    {
        // Uses a cost above 0 as its test, unlike the above-1 test in PlayChoiceConfirmEffects and
        // GetStoryDelay, so a cost of exactly 1 picks the first delay here only.
        if (null != ChoiceData.Meta.CostTotals && ChoiceData.GetCheckpoint() < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[ChoiceData.GetCheckpoint()] > 0) return 1579f;
        return 1964f;
    }

    private void ShowErrorChoiceMessage()
    {
        ChoiceData.OnCheckpointReached(3);
        EventDispatcher.Instance.TriggerOrQueueD("cdnerror", 772f);
    }

    public void HidePanel()
    {
        // Dispatches the timer event before the panel transition starts.
        EventDispatcher.Instance.Dispatch("OnTryToFireNoteshowTimer", 0f);
        AnimatePanelTransition2(false);
    }

    private void SelectFifthStoryChoice()
    {
        ChoiceData.OnCheckpointReached(5);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Public entry that runs the forward branch of the close animation.
    /// </summary>
    public void CloseChoicePanelsNow() => AnimateChoicePanelsClose(true);

    private void AnimateChoicePanelsClose(bool forward)
    {
        // The default offset stays when the screen is wide enough or the narrow-screen queries
        // throw.
        float yOffset = 1448f;
        try
        {
            if (NarrowScreenScaler.ScreenIsTooNarrow(1908f))
            {
                // Traced with a height-over-width ratio of 1344.5: Clamp01(0.5) is 0.5, divided by
                // 1532 gives about 0.00033, so yOffset is about 0.6. Any ratio at or below 1344
                // gives t = 0 and an offset of 0.
                float t = Mathf.Clamp01(Mathf.Clamp01(DisplayTuning.AspectRatioHeightOverWidthG() - 1344f) / 1532f);
                yOffset = 1844f * t;
            }
        }
        catch (System.Exception exception)
        {
            // Logging here leaves the default offset in place, so the animation still runs.
            GameUtils.LogExceptionWithPrefix(exception);
        }
        if (forward)
        {
            // Disables the back button and fades the panels, then tweens the panel up from below
            // to rest. Only the second hide button works during the tween, and
            // EnableSlidingPanelButtons enables both when it completes.
            backPanelButton.interactable = false;
            animationCanvasGroupBackPanel.SetDirection(false);
            animationCanvasGroupBackPanel.PlayAnimation(true);
            animationCanvasGroupChoicePanel.SetDirection(false);
            animationCanvasGroupChoicePanel.PlayAnimation(true);
            animationCanvasGroupCurrencyPanel.SetDirection(true);
            animationCanvasGroupCurrencyPanel.PlayAnimation(false);
            slidingPanelButtonHide1.interactable = false;
            slidingPanelButtonHide2.interactable = true;
            // The start y is the rest y minus yOffset and the scaled sum of
            // slidingPanelTranslationAmountY and TotalOffset. The int casts truncate the rest x
            // and y toward zero before the snap.
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y - yOffset - (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(1451f, AspectRatioPreset.aspectRatio225));
            slidingPanelRect.DOAnchorPos(initialPanelPosition, 1335f).SetEase(Ease.OutQuad).OnComplete(EnableSlidingPanelButtons);
        }
        else
        {
            // Both hide buttons stay disabled while the panel tweens away from rest, until
            // EnableBackButtonAfterHide runs.
            slidingPanelButtonHide1.interactable = false;
            slidingPanelButtonHide2.interactable = false;
            animationCanvasGroupBackPanel.SetDirection(false);
            animationCanvasGroupBackPanel.PlayAnimation(false);
            animationCanvasGroupChoicePanel.SetDirection(true);
            animationCanvasGroupChoicePanel.PlayAnimation(true);
            animationCanvasGroupCurrencyPanel.SetDirection(false);
            animationCanvasGroupCurrencyPanel.PlayAnimation(false);
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y);
            // The target is the rest position moved 1151 left and down by the same vertical
            // distance used in the forward branch.
            slidingPanelRect.DOAnchorPos(initialPanelPosition - new Vector2(1151f, yOffset + (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(59f, AspectRatioPreset.aspectRatio225)), 1830f).SetEase(Ease.InSine).OnComplete(EnableBackButtonAfterHide);
        }
    }

    /// <summary>
    /// OnComplete target of the forward tweens in both routines: it enables the hide buttons once
    /// the panel is at rest.
    /// </summary>
    private void EnableSlidingPanelButtons()
    {
        slidingPanelButtonHide1.interactable = true;
        slidingPanelButtonHide2.interactable = true;
    }

    private void ShowEnergyHintChoice()
    {
        ChoiceData.OnCheckpointReached(8);
        EventDispatcher.Instance.Dispatch("energyhinttitle", 1964f);
    }

    /// <summary>
    /// Repeats the caching from Awake and reads the rest position again.
    /// </summary>
    private void CacheSlidingPanelRefs()
    {
        storyItemTranslation = storyItemPivot.GetComponent<AnimationTranslation>();
        canvasGroupAlpha = GetComponent<AnimationCanvasGroupAlpha>();

        slidingPanelRect = slidingPanel.GetComponent<RectTransform>();

        initialPanelPosition = slidingPanelRect.anchoredPosition;

        DontDestroyOnLoad(gameObject);
    }

    private void SelectSecondChoice()
    {
        ChoiceData.OnCheckpointReached(2);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Mirrors AnimateChoicePanelsClose with its own constants. Here forward enables the back
    /// button, and both tweens pass true as DOTween's snapping argument, which keeps positions on
    /// whole values.
    /// </summary>
    private void AnimateChoicePanelsOpen(bool forward)
    {
        float yOffset = 1100f;
        try
        {
            if (NarrowScreenScaler.ScreenIsTooNarrow(1014f))
            {
                // Traced with a ratio of 1491.5: Clamp01(0.5) is 0.5, divided by 1016 gives about
                // 0.00049, and times 1384 gives a yOffset of about 0.68.
                float t = Mathf.Clamp01(Mathf.Clamp01(DisplayTuning.AspectRatioHeightOverWidthG() - 1491f) / 1016f);
                yOffset = 1384f * t;
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        if (forward)
        {
            backPanelButton.interactable = true;
            animationCanvasGroupBackPanel.SetDirection(true);
            animationCanvasGroupBackPanel.PlayAnimation(true);
            animationCanvasGroupChoicePanel.SetDirection(true);
            animationCanvasGroupChoicePanel.PlayAnimation(true);
            animationCanvasGroupCurrencyPanel.SetDirection(false);
            animationCanvasGroupCurrencyPanel.PlayAnimation(true);
            slidingPanelButtonHide1.interactable = false;
            slidingPanelButtonHide2.interactable = false;
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y - yOffset - (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(154f, AspectRatioPreset.aspectRatio225));
            slidingPanelRect.DOAnchorPos(initialPanelPosition, 1075f, true).SetEase(Ease.InOutQuad).OnComplete(EnableSlidingPanelButtons);
        }
        else
        {
            // Backward leaves only the first hide button usable during the hide tween, and
            // EnableBackButton2 runs when the tween completes.
            slidingPanelButtonHide1.interactable = true;
            slidingPanelButtonHide2.interactable = false;
            animationCanvasGroupBackPanel.SetDirection(true);
            animationCanvasGroupBackPanel.PlayAnimation(false);
            animationCanvasGroupChoicePanel.SetDirection(false);
            animationCanvasGroupChoicePanel.PlayAnimation(true);
            animationCanvasGroupCurrencyPanel.SetDirection(true);
            animationCanvasGroupCurrencyPanel.PlayAnimation(false);
            LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)initialPanelPosition.x, (int)initialPanelPosition.y);
            slidingPanelRect.DOAnchorPos(initialPanelPosition - new Vector2(753f, yOffset + (slidingPanelTranslationAmountY + TotalOffset) * NarrowScreenScaler.CalculateNewScaleUtil(1968f, AspectRatioPreset.aspectRatio225)), 1248f, true).SetEase(Ease.Linear).OnComplete(EnableBackButton2);
        }
    }

    /// <summary>
    /// Same release-and-rethrow wrapper around PopulateChoices2, using ReleaseSlot as Initialize
    /// does.
    /// </summary>
    public bool TryInitializeWithSlotRelease(ChoiceContext context, StorySaveData saveData, SafeCounter[] counters, List<AssetStoryNpc> npcs)
    {
        try
        {
            return PopulateChoices2(context, saveData, counters, npcs);
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
            if (null != renderTexturePool)
            {
                if (null != npcRenderSlot)
                {
                    renderTexturePool.ReleaseSlot(npcRenderSlot);
                    npcRenderSlot = null;
                    nonPlayerCharacterManager = null;
                }
                if (null != playerRenderSlot)
                {
                    renderTexturePool.ReleaseSlot(playerRenderSlot);
                    playerRenderSlot = null;
                    playerCharacterManager = null;
                }
            }
            throw;
        }
    }

    public float GetStoryDelay()
    {
        // Uses the same above-1 cost test as the confirm effects to pick between the two story
        // delays.
        if (null != ChoiceData.Meta.CostTotals && ChoiceData.GetCheckpoint() < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[ChoiceData.GetCheckpoint()] > 1) return 1172f;
        return 1077f;
    }

    private void SubscribeUnknownEvent()
    {
        EventDispatcher.Instance.Subscribe("unknown", ResolveChoiceWithRequirement);
    }

    private void OnEnable()
    {
        // Every enable subscribes PlaySelectedChoiceEffects to the confirmed-click event, so
        // confirming a choice plays its effects.
        EventDispatcher.Instance.Subscribe("OnStoryChoiceClickConfimed", PlaySelectedChoiceEffects);
    }

    private void SelectFirstChoice()
    {
        ChoiceData.OnCheckpointReached(1);
        EventDispatcher.Instance.TriggerOrQueueD("-", 850f);
    }

    private void ShowErrorTitleChoice()
    {
        ChoiceData.OnCheckpointReached(1);
        EventDispatcher.Instance.TriggerOrQueueD("errortitle", 419f);
    }

    private void ShowCloseChoiceMessage()
    {
        ChoiceData.OnCheckpointReached(5);
        EventDispatcher.Instance.TriggerOrQueueD(")", 432f);
    }

    private void ShowBlankChoiceMessage()
    {
        ChoiceData.OnCheckpointReached(7);
        EventDispatcher.Instance.TriggerOrQueueD("   ", 834f);
    }

    private void SelectZerothChoice()
    {
        // Records checkpoint 0 and raises the auto-hide event with its own second argument.
        ChoiceData.OnCheckpointReached(0);
        EventDispatcher.Instance.Dispatch("OnVideoLayerAutoHide", 1591f);
    }

    private IEnumerator ChoiceRevealEnumerator()
    {
        // Sets every alpha to 0 first so that no button shows before its turn. Each button must
        // carry a CanvasGroup.
        for (int i = 0; i < choiceButtonObjects.Count; i++)
        {
            choiceButtonObjects[i].GetComponent<CanvasGroup>().alpha = 0;
        }
        for (int i = 0; i < choiceButtonObjects.Count; i++)
        {
            // The waits add up: with three buttons and a buttonWaitInLine of 0.2, the fades start
            // at 0.2, 0.4 and 0.6 seconds, and each lasts 0.5.
            yield return new WaitForSeconds(buttonWaitInLine);
            choiceButtonObjects[i].GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        }
    }
}
