/*
 * Drives one story character's portrait on screen. Initialize resolves the character's state list
 * through the lounge rules. It then picks body, overlay and face art from the per-state asset
 * variants, falls back to the base asset, and sets up frame animations on pooled timers. Update
 * advances body, face and prop frames, while SetEmotion swaps faces by cross-fading a previous and
 * a current face image. ShowDialog and the appear, disappear and fade methods place dialog bubbles
 * and tween the character through DOTween. Several timing values are static and so are shared by
 * every character, and OnDestroy releases what Initialize built.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NonPlayerCharacterManager : MonoBehaviour
{
    /// <summary>
    /// Seconds an appearDelayed emotion waits before SetEmotionDelayedRoutine applies the requested
    /// emotion.
    /// </summary>
    public static float setEmotionDelay = 0.5f;
    /// <summary>
    /// Base duration of a face cross-fade; the face fades in SetEmotion multiply it by
    /// emotionFadeTimeMultiplier.
    /// </summary>
    public static float animatedEmotionChangeTime = 0.2f;
    public static float animationAppearTime = 0.2f;
    /// <summary>
    /// One-shot appear fade time in seconds. Any value above zero is used by the next
    /// AnimateAppearance call of any character and is then reset to -1.
    /// </summary>
    public static float animationAppearTimeCustom = -1;
    /// <summary>
    /// Base asset for the character, or null when the lookup in Initialize failed; most methods
    /// return early on null.
    /// </summary>
    private AssetStoryNpc npcAsset;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;
    /// <summary>
    /// Disappear fade and slide duration before the Asf1Scale factor; GetAnimationDisappearTime
    /// returns the scaled value.
    /// </summary>
    public static float animationDisappearTime = 0.2f;
    /// <summary>
    /// Dialog shift that ShowDialog scales by the display curves, unless the dialog supplies its
    /// own override.
    /// </summary>
    public static Vector2 maxCriticalAspectRatioOffset = new Vector2(60, 0);
    /// <summary>
    /// Horizontal distance the character starts away from its place when sliding in;
    /// disappearTranslationAmount is how far it slides when leaving.
    /// </summary>
    public static int appearTranslationAmount = 40;
    public static int disappearTranslationAmount = 80;

    /// <summary>
    /// Parent of the dialog bubbles that ShowDialog creates.
    /// </summary>
    public GameObject dialogPivot;

    /// <summary>
    /// Parent of the overlay images; an overlay's hierarchyPosition can move its sibling index.
    /// </summary>
    public GameObject overlayPivot;

    public Image bodyImage;

    /// <summary>
    /// faceImagePrev holds the outgoing face during an emotion change, while faceImageCur shows the
    /// new one.
    /// </summary>
    public Image faceImagePrev;

    public Image faceImageCur;

    /// <summary>
    /// Template cloned for overlays and for the body frames image; Initialize deactivates it after
    /// cloning.
    /// </summary>
    public Image overlayImagePrefab;

    public List<Image> overlayImages = new List<Image>();

    /// <summary>
    /// Live dialog bubbles. DestroyDialogsRoutine empties this at once and destroys the objects
    /// after their disappear animation.
    /// </summary>
    [NonSerialized]
    private List<GameObject> dialogs = new List<GameObject>();

    /// <summary>
    /// Asset variants found for each effective state, in state order. Earlier entries win for the
    /// body sprite, body offset and face offset, and later ones win for emotion sprites.
    /// </summary>
    [NonSerialized]
    private List<AssetStoryNpc> stateNpcAssets = new List<AssetStoryNpc>();

    [NonSerialized]
    private string npcId;

    [NonSerialized]
    private AcompStep lastDialogStep;

    /// <summary>
    /// True after DestroyDialogs or MarkDialogsDestroyedByStep, and false again once ShowDialog
    /// adds a bubble.
    /// </summary>
    [NonSerialized]
    private bool dialogsDestroyedByStep;

    /// <summary>
    /// True after FadeOut; AnimateAppearance clears it.
    /// </summary>
    [NonSerialized]
    private bool fadedOutByStep;

    /// <summary>
    /// Stored by RecordLineEmotion for callers to read back; SetEmotion does not read it.
    /// </summary>
    [NonSerialized]
    private CharacterEmotion lastEmotionRequested;

    [NonSerialized]
    private CharacterEmotion lastDelayedDefaultEmotionRequested;

    /// <summary>
    /// Screen side; its integer value multiplies horizontal offsets in Initialize and ShowDialog.
    /// </summary>
    [NonSerialized]
    private HorizontalDirection npcSide;

    /// <summary>
    /// Source material copied for each body sprite that uses a separate alpha texture.
    /// </summary>
    public Material genericEtc1AlphaSplitMaterial;

    /// <summary>
    /// Set by DisableFadeOnAppearAndDisappar; a custom fade canvas group still fades regardless.
    /// </summary>
    [NonSerialized]
    private bool fadeDisabled;

    /// <summary>
    /// When set, appear, disappear and FadeOut tween this group instead of the character's own
    /// CanvasGroup.
    /// </summary>
    [NonSerialized]
    private CanvasGroup customFadeCanvasGroup;

    /// <summary>
    /// Set by SetVisibility(false); it blocks SetEmotion and the emotion loop in Update.
    /// </summary>
    [NonSerialized]
    private bool isHidden;

    /// <summary>
    /// Difference between the scaled body texture size and the scaled original size of an
    /// alpha-split body, or zero otherwise. Placement, dialog offsets and the disappear scale all
    /// use it.
    /// </summary>
    [NonSerialized]
    private float etc1OffsetX;

    [NonSerialized]
    private float etc1OffsetY;

    /// <summary>
    /// Material the body image had in Awake; it is restored whenever the chosen body sprite needs
    /// no alpha texture.
    /// </summary>
    [NonSerialized]
    private Material defaultBodyMaterial;

    /// <summary>
    /// Images whose material OnDestroy clears; createdMaterials owns the Material instances that
    /// OnDestroy destroys.
    /// </summary>
    [NonSerialized]
    private List<Image> etc1Images = new List<Image>();

    [NonSerialized]
    private List<Material> createdMaterials = new List<Material>();

    /// <summary>
    /// True while the face shown is the scream sprite. Outside version 2, leaving scream makes the
    /// previous face fade out.
    /// </summary>
    [NonSerialized]
    private bool screamShown;

    /// <summary>
    /// When true, the face animation follows bodyFrameIndex instead of its own timer.
    /// </summary>
    [NonSerialized]
    private bool emotionSyncedWithBody;

    [NonSerialized]
    private AssetStoryNpcAnimation npcAnimation;

    /// <summary>
    /// Extra image for body animation frames, created under bodyImage in Initialize and destroyed
    /// in OnDestroy.
    /// </summary>
    [NonSerialized]
    private Image bodyFramesImage;

    /// <summary>
    /// Pooled timers, returned to DecayingPoolItem in OnDestroy.
    /// </summary>
    [NonSerialized]
    private DecayingPoolItem bodyFramesTimer;

    [NonSerialized]
    private int bodyFrameIndex;

    [NonSerialized]
    private AssetStoryNpcAnimationEmotionDesc emotionAnimation;

    [NonSerialized]
    private DecayingPoolItem emotionFramesTimer;

    [NonSerialized]
    private int emotionFrameIndex;

    /// <summary>
    /// animatedPropImages, animatedProps and propSyncedWithBody are parallel lists indexed
    /// together.
    /// </summary>
    [NonSerialized]
    private List<Image> animatedPropImages = new List<Image>();

    [NonSerialized]
    private List<AssetStoryNpcAnimationPropDesc> animatedProps = new List<AssetStoryNpcAnimationPropDesc>();

    [NonSerialized]
    private List<bool> propSyncedWithBody = new List<bool>();

    [NonSerialized]
    private DecayingPoolItem propFramesTimer;

    /// <summary>
    /// Grows on every prop tick without wrapping; each prop takes it modulo its own frame count.
    /// </summary>
    [NonSerialized]
    private int propFrameIndex;

    /// <summary>
    /// Stored by Initialize so that EffectiveLoungePropsChanged resolves states the same way.
    /// </summary>
    [NonSerialized]
    private bool ignoreLoungeDelay;

    /// <summary>
    /// States passed in by the caller; effectiveStates holds these after the lounge rules add and
    /// remove entries.
    /// </summary>
    [NonSerialized]
    private List<string> activatedStates = new List<string>();

    [NonSerialized]
    private List<string> effectiveStates = new List<string>();

    /// <summary>
    /// Static, so a custom appear fade on one character stretches the next SetEmotion fade of any
    /// character. SetEmotion resets it to 1 after one use.
    /// </summary>
    private static float emotionFadeTimeMultiplier = 1f;

    /// <summary>
    /// Selects the face fade behaviour. Version 2 always fades the old face out and skips the
    /// fade-in when the sprite is unchanged.
    /// </summary>
    private static int emotionsSystemVersion = 0;

    private void Start()
    {
    }

    private void Update()
    {
        // Each frame while visible, asks EmotionLoopManager for this character's next emotion;
        // CharacterEmotion.count means no change, and loop emotions fade in.
        if (null != this.npcAsset && !isHidden)
        {
            CharacterEmotion loopEmotion = EmotionLoopManager.TickPlayOnceLoop(npcAsset.id);
            if (loopEmotion != CharacterEmotion.count)
            {
                SetEmotion(loopEmotion, PopupAppearMode.appearImmediateFade);
            }
        }
        // Body frames advance only when an animation with body frames, the frames image and its
        // timer all exist, and the timer reports expiry.
        if (null != this.npcAnimation && null != bodyFramesImage && bodyFramesTimer != null
            && npcAnimation.HasAnyBodyFrames() && bodyFramesTimer.IsExpiredMirror())
        {
            {
                // The integer part of GetLastRatioFraction is added as extra frames, but only
                // while the index is 0. With 4 frames, index 0 and a value of 2.x, the next index
                // is (0+1+2)%4 = 3. From any later index the step is exactly one.
                int skippedFrames = (int)bodyFramesTimer.GetLastRatioFraction();
                if (bodyFrameIndex > 0)
                {
                    skippedFrames = 0;
                }
                bodyFramesTimer.ResetTo(npcAnimation.bodyFrameChangeInterval);
                this.bodyFrameIndex = (bodyFrameIndex + 1 + skippedFrames) % npcAnimation.bodyFrames.Count;
                bodyFramesImage.sprite = npcAnimation.bodyFrames[bodyFrameIndex];
                // A body-synced face uses the body index modulo its own frame count: body index 5
                // with 3 face frames shows face frame 2.
                if (emotionSyncedWithBody && emotionAnimation != null)
                {
                    emotionFrameIndex = bodyFrameIndex % emotionAnimation.frames.Count;
                    this.faceImageCur.sprite = emotionAnimation.frames[emotionFrameIndex];
                }
                // Props flagged as body-synced are stepped here, and the prop timer below skips
                // them.
                for (var i = 0; i < animatedPropImages.Count; i++)
                {
                    if (i < propSyncedWithBody.Count && propSyncedWithBody[i] && null != animatedPropImages[i]
                        && animatedProps[i].frames.Count > 0)
                    {
                        animatedPropImages[i].sprite = animatedProps[i].frames[
                                bodyFrameIndex % animatedProps[i].frames.Count];
                    }
                }
            }
        }
        // Independent face animation on its own timer; it runs only when the face is not synced
        // with the body.
        if (null != this.npcAnimation && emotionAnimation != null && emotionFramesTimer != null
            && !emotionSyncedWithBody && emotionFramesTimer.IsExpiredMirror())
        {
            {
                int skippedFrames = (int)emotionFramesTimer.GetLastRatioFraction();
                if (emotionFrameIndex > 0)
                {
                    skippedFrames = 0;
                }
                emotionFramesTimer.ResetTo(npcAnimation.emotionFrameChangeInterval);
                emotionFrameIndex = (emotionFrameIndex + 1 + skippedFrames) % emotionAnimation.frames.Count;
                this.faceImageCur.sprite = emotionAnimation.frames[emotionFrameIndex];
            }
        }
        // One shared timer for all props not synced with the body, using the same frame-skip rule
        // as the body.
        if (null != this.npcAnimation && animatedPropImages.Count > 0 && propFramesTimer != null
            && propFramesTimer.IsExpiredMirror())
        {
            {
                int skippedFrames = (int)propFramesTimer.GetLastRatioFraction();
                if (propFrameIndex > 0)
                {
                    skippedFrames = 0;
                }
                propFramesTimer.ResetTo(npcAnimation.propFrameChangeInterval);
                propFrameIndex = propFrameIndex + 1 + skippedFrames;
                for (var i = 0; i < animatedPropImages.Count; i++)
                {
                    if (i < propSyncedWithBody.Count && propSyncedWithBody[i])
                    {
                        // body frames overlay animation uses body frames timer
                        continue;
                    }
                    if (null != animatedPropImages[i] && animatedProps[i].frames.Count > 0)
                    {
                        animatedPropImages[i].sprite =
                                animatedProps[i].frames[propFrameIndex % animatedProps[i].frames.Count];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies and clears the list first, so a dialog added right after the call (as ShowDialog
    /// does) is kept. Each copied dialog plays its disappear animation and is destroyed after
    /// GetDisappearAnimationLength seconds.
    /// </summary>
    IEnumerator DestroyDialogsRoutine()
    {
        List<GameObject> dialogsToDestroy = new List<GameObject>();
        for (var i = 0; i < this.dialogs.Count; i++)
        {
            dialogsToDestroy.Add(this.dialogs[i]);
        }
        this.dialogs.Clear();
        for (var i = 0; i < dialogsToDestroy.Count; i++)
        {
            var dialogMng = dialogsToDestroy[i].GetComponent<DialogNonPlayerCharacterManager>();
            dialogMng.DisappearAnimation(AnimationPhase.animationDisappearCached);
        }
        yield return new WaitForSeconds(DialogNonPlayerCharacterManager.GetDisappearAnimationLength());
        for (var i = 0; i < dialogsToDestroy.Count; i++)
        {
            Destroy(dialogsToDestroy[i]);
        }
    }

    /// <summary>
    /// Deactivates the bubbles but leaves them in the list, so a later DestroyDialogs still
    /// destroys them.
    /// </summary>
    public void HideDialogsAtOnce()
    {
        for (var i = 0; i < this.dialogs.Count; i++)
        {
            if (null != this.dialogs[i])
            {
                this.dialogs[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the flag without destroying anything.
    /// </summary>
    public void MarkDialogsDestroyedByStep()
    {
        dialogsDestroyedByStep = true;
    }

    public bool DialogsDestroyedByStep()
    {
        return dialogsDestroyedByStep;
    }

    /// <summary>
    /// Sets the flag and starts the delayed destroy; the objects stay in the scene until the wait
    /// ends.
    /// </summary>
    public void DestroyDialogs()
    {
        dialogsDestroyedByStep = true;
        StartCoroutine(DestroyDialogsRoutine());
    }

    /// <summary>
    /// Used by appearDelayed mode. After setEmotionDelay seconds it applies the requested emotion
    /// with a fade, which SetEmotion ignores if the character is hidden by then.
    /// </summary>
    IEnumerator SetEmotionDelayedRoutine(CharacterEmotion _emotion)
    {
        yield return new WaitForSeconds(setEmotionDelay);
        SetEmotion(_emotion, PopupAppearMode.appearImmediateFade);
    }

    /// <summary>
    /// Returns true at once when ignoreDelay is set. Otherwise the rule is active only when
    /// GameBalance.IsLngfeEnabled holds, the loader's JIBOHKFFCAC check passes for the anthology on
    /// screen, an interest exists, and the current save's LookupValue value for that interest's
    /// Label equals loungeId. Any exception is logged and counts as inactive.
    /// </summary>
    private static bool IsLoungeRuleActive(string loungeId, bool ignoreDelay)
    {
        try
        {
            if (ignoreDelay)
            {
                return true;
            }
            LoungeDataLoader loungeData = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub();
            if (!GameBalance.Instance.IsLngfeEnabled()
                || !loungeData.JIBOHKFFCAC(loungeId, LoungeDataLoader.GetAnthologyIndexOnScreen()))
            {
                return false;
            }
            NameRegistry interest = loungeData.FindInterestByEventKey(loungeId, LoungeDataLoader.GetAnthologyIndexOnScreen());
            StorySaveData currentSave = Account.Instance2.ResolveCurrentStory();
            return interest != null && currentSave != null
                   && loungeId.Equals(currentSave.Body.LookupValue(interest.Label));
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    /// <summary>
    /// Adds the variant's TagNames when the selected language is Russian and its ItemNames
    /// otherwise, skipping names already present. It does nothing when the variant is missing, the
    /// list is empty or the rule is inactive. Exceptions are logged and leave states as changed so
    /// far.
    /// </summary>
    private static void AddLanguageStates(string loungeId, List<string> states, bool ignoreDelay)
    {
        try
        {
            ShopOfferRules rules = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub()
                                                .FindVariantByKey(loungeId, LoungeDataLoader.GetAnthologyIndexOnScreen());
            if (rules == null)
            {
                return;
            }
            List<string> names = LanguageCode.ru == LanguageManager.Instance.GetSelectedLanguage()
                                         ? rules.TagNames
                                         : rules.ItemNames;
            if (names == null || names.Count == 0)
            {
                return;
            }
            if (!IsLoungeRuleActive(loungeId, ignoreDelay))
            {
                return;
            }
            for (int i = 0; i < names.Count; i++)
            {
                if (!states.Contains(names[i]))
                {
                    states.Add(names[i]);
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Removes every occurrence of each ImageNames entry; the empty while body is needed because
    /// List.Remove drops only the first match.
    /// </summary>
    private static void RemoveExcludedStates(string loungeId, List<string> states)
    {
        try
        {
            ShopOfferRules rules = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub()
                                                .FindVariantByKey(loungeId, LoungeDataLoader.GetAnthologyIndexOnScreen());
            if (rules == null || rules.ImageNames == null || rules.ImageNames.Count == 0)
            {
                return;
            }
            for (int i = 0; i < rules.ImageNames.Count; i++)
            {
                while (states.Remove(rules.ImageNames[i]))
                {
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Returns a new list and never changes the caller's. loungeId is the asset id up to its first
    /// space, so "anna casual" becomes "anna". Language states are added first, then rule pairs,
    /// then exclusions, so an excluded name is removed even if it was passed in or added. A missing
    /// id or loader, or an inactive rule, returns the unchanged copy.
    /// </summary>
    private static List<string> ResolveLoungeStates(string npcAssetId, List<string> states, bool ignoreDelay)
    {
        List<string> result = new List<string>(states);
        try
        {
            if (npcAssetId == null || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return result;
            }
            string loungeId = npcAssetId;
            if (loungeId.Contains(" "))
            {
                loungeId = loungeId.Substring(0, loungeId.IndexOf(" "));
            }
            if (!IsLoungeRuleActive(loungeId, ignoreDelay))
            {
                return result;
            }
            AddLanguageStates(loungeId, result, ignoreDelay);
            List<StringPair> rules = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().GetRules(loungeId);
            if (rules != null)
            {
                for (int i = 0; i < rules.Count; i++)
                {
                    // Rule pairs are tested against the original states, not result, so a state
                    // added by one pair never triggers another pair.
                    if (states.Contains(rules[i].FirstText) && !result.Contains(rules[i].SecondText))
                    {
                        result.Add(rules[i].SecondText);
                    }
                }
            }
            RemoveExcludedStates(loungeId, result);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        return result;
    }

    /// <summary>
    /// Recomputes the states with the stored delay flag and compares them with effectiveStates by
    /// count and membership, ignoring order. Returns false before Initialize and on any exception.
    /// </summary>
    public bool EffectiveLoungePropsChanged()
    {
        try
        {
            if (npcId == null)
            {
                return false;
            }
            List<string> states = ResolveLoungeStates(npcId, activatedStates, ignoreLoungeDelay);
            if (states.Count != effectiveStates.Count)
            {
                return true;
            }
            for (int i = 0; i < states.Count; i++)
            {
                if (!effectiveStates.Contains(states[i]))
                {
                    return true;
                }
            }
            return false;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    /// <summary>
    /// Starts destroying the current bubbles, then builds the new one under dialogPivot. Several
    /// LayoutHelper calls are stacked on its RectTransform: side body offset, alpha-split offset,
    /// aspect-ratio shift, asset dialog offset and a text-length offset. PreInitialize runs before
    /// the text length is read, and Initialize and AppearAnimation run only after all offsets; the
    /// bubble is then tracked for the next destroy.
    /// </summary>
    public void ShowDialog(GameObject prefab, AcompStep dialogStep, AnimationPhase appearTag)
    {
        this.lastDialogStep = dialogStep;
        this.dialogsDestroyedByStep = false;
        // The routine takes its snapshot of dialogs now, before the new bubble is added, so the
        // new bubble survives.
        StartCoroutine(DestroyDialogsRoutine());
        GameObject dialogObject = (GameObject) Instantiate(prefab);
        dialogObject.transform.SetParent(this.dialogPivot.transform, false);
        // The body offset is negated by the side value; a centered character skips it.
        if (HorizontalDirection.center != npcSide && null != npcAsset)
        {
            LayoutHelper.SetAnchoredPosition(dialogObject.GetComponent<RectTransform>(),
                -DisplayTuning.ScaleBy07111(npcAsset.bodyOffsetX) * (int) this.npcSide,
                DisplayTuning.ScaleBy07111(npcAsset.bodyOffsetY));
        }

        // Passes the negated alpha-split x offset and half of its y offset.
        LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(), -etc1OffsetX, etc1OffsetY / 2);
        // The default shift is 1.1 × maxCriticalAspectRatioOffset × (AspectPowerCurve +
        // PowerCurveL); a dialog override drops the 1.1 factor.
        if (!dialogObject.GetComponent<DialogNonPlayerCharacterManager>().enableMaxCriticalAspectRatioOffsetOverride)
        {
            LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(),
                1.1f * NonPlayerCharacterManager.maxCriticalAspectRatioOffset * DisplayTuning.AspectPowerCurve()
                + 1.1f * NonPlayerCharacterManager.maxCriticalAspectRatioOffset * DisplayTuning.PowerCurveL());
        }
        else
        {
            LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(),
                dialogObject.GetComponent<DialogNonPlayerCharacterManager>().maxCriticalAspectRatioOffsetOverride
                * DisplayTuning.AspectPowerCurve()
                + dialogObject.GetComponent<DialogNonPlayerCharacterManager>()
                      .maxCriticalAspectRatioOffsetOverride
                * DisplayTuning.PowerCurveL());
        }

        // The asset's dialog offset applies only when dialogOffsetAppliesToNpcSide is set.
        if (null != this.npcAsset && this.npcAsset.dialogOffsetAppliesToNpcSide)
        {
            LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(), 0, this.npcAsset.dialogOffsetY);
        }

        dialogObject.GetComponent<DialogNonPlayerCharacterManager>().PreInitialize(dialogStep);

        // estimate addition offset for dialog lines longer than two text lines
        int additionalOffset = 0;
        try
        {
            if (dialogStep != null)
            {
                var dialogMng = dialogObject.GetComponent<DialogNonPlayerCharacterManager>();
                var textLength = dialogMng.GetLocalizedTextLength();
                // Integer division: a normal font with 200 characters gives 200/4 = 50, and a
                // small font with 400 gives 400/8 = 50. At or below 180 (normal) or 300 (small)
                // characters the extra offset is 0.
                if (dialogMng.isSmallFont)
                {
                    if (textLength > 300)
                    {
                        additionalOffset = textLength / 8;
                    }

                }
                else
                {
                    if (textLength > 180)
                    {
                        additionalOffset = textLength / 4;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // A failure here only loses the extra offset; the bubble is still placed and shown.
            GameUtils.LogException3(e);
        }

        // Adds the bubble's own dialogOffsetY plus the text-length estimate.
        LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(),
                                0,
                                dialogObject.GetComponent<DialogNonPlayerCharacterManager>().dialogOffsetY + additionalOffset);

        dialogObject.GetComponent<DialogNonPlayerCharacterManager>().Initialize(dialogStep);
        dialogObject.GetComponent<DialogNonPlayerCharacterManager>().AppearAnimation(appearTag);
        dialogs.Add(dialogObject);
    }

    /// <summary>
    /// Clears fadedOutByStep and fades in from alpha 0. For the slide tags it also moves the
    /// character from a start offset back into place.
    /// </summary>
    public void AnimateAppearance(StoryTransitionType animationTag)
    {
        fadedOutByStep = false;
        CanvasGroup toFade = this.canvasGroup;
        // A custom fade group always fades, even with fading disabled; fadeDisabled affects only
        // the character's own group.
        Boolean doFade = !fadeDisabled;
        if (null != this.customFadeCanvasGroup)
        {
            toFade = this.customFadeCanvasGroup;
            doFade = true;
        }

        if (doFade)
        {
            toFade.alpha = 0;
            // The one-shot custom time is not scaled by Asf1Scale and is reset to -1 after use. It
            // also sets the shared multiplier: custom 1.0 and appearTime 0.2 give 1.0/0.2×0.5 =
            // 2.5, so the next face fade takes 0.2×2.5 = 0.5 s.
            if (animationAppearTimeCustom > 0)
            {
                if (null != npcAsset && !npcAsset.isMissingBody && !npcAsset.disableEmotionFade
                    && animationAppearTime > 0.0001)
                {
                    emotionFadeTimeMultiplier = animationAppearTimeCustom / animationAppearTime * 0.5f;
                }
                toFade.DOFade(1, animationAppearTimeCustom).SetEase(Ease.OutQuad);
                animationAppearTimeCustom = -1;
            }
            else
            {
                toFade.DOFade(1, animationAppearTime * GameBalance.Instance.GetAsf1Scale())
                .SetEase(Ease.OutQuad);
            }
        }

        // Only the slide tags move the character; other tags just fade.
        if (animationTag == StoryTransitionType.animationStoryAppearFromLeft
            || animationTag == StoryTransitionType.animationStoryAppearFromRight)
        {
            int direction = 1;
            if (animationTag == StoryTransitionType.animationStoryAppearFromLeft)
            {
                direction = -1;
            }

            // Passes (40×direction, −5) to OffsetAnchoredPosition. The tween target then adds the opposite
            // vector, so the two cancel over the slide. FromLeft uses direction −1.
            LayoutHelper.OffsetAnchoredPosition(rectTransform, NonPlayerCharacterManager.appearTranslationAmount * direction,
                                    -5);
            rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(
                                            -NonPlayerCharacterManager.appearTranslationAmount * direction, 5),
                                    animationAppearTime * GameBalance.Instance.GetAsf1Scale(), false)
            .SetEase(Ease.OutQuad);
        }
        else if (animationTag == StoryTransitionType.animationChoiceMetaAppearFromLeft
                 || animationTag == StoryTransitionType.animationChoiceMetaAppearFromRight)
        {
            int direction = 1;
            if (animationTag == StoryTransitionType.animationChoiceMetaAppearFromLeft)
            {
                direction = -1;
            }

            // Same slide for the choice tags, with no vertical component.
            LayoutHelper.OffsetAnchoredPosition(rectTransform, NonPlayerCharacterManager.appearTranslationAmount * direction,
                                    0);
            rectTransform.DOAnchorPos(rectTransform.anchoredPosition
                                        + new Vector2(-NonPlayerCharacterManager.appearTranslationAmount * direction, 0),
                                    animationAppearTime * GameBalance.Instance.GetAsf1Scale(), false)
            .SetEase(Ease.OutQuad);
        }
    }

    /// <summary>
    /// Fades out and, for the story slide tags, slides by disappearTranslationAmount and shrinks by
    /// GetAnimationScaleCoefficient. Faces fade separately only when no custom group is set.
    /// </summary>
    public void AnimateDisappearance(StoryTransitionType animationTag)
    {
        if (null != this.customFadeCanvasGroup)
        {
            this.customFadeCanvasGroup.DOFade(0, animationDisappearTime * GameBalance.Instance.GetAsf1Scale())
            .SetEase(Ease.OutQuad);
        }
        else if (!fadeDisabled)
        {
            canvasGroup.DOFade(0, animationDisappearTime * GameBalance.Instance.GetAsf1Scale()).SetEase(Ease.OutQuad);
        }

        if (StoryTransitionType.animationStoryDisappearToLeft == animationTag
            || StoryTransitionType.animationStoryDisappearToRight == animationTag)
        {
            // ToLeft gives direction 1 and a move of −80 on x, and ToRight gives −1 and +80; both
            // also move −5 on y.
            int direction = -1;
            if (StoryTransitionType.animationStoryDisappearToLeft == animationTag)
            {
                direction = 1;
            }
            rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(
                    -NonPlayerCharacterManager.disappearTranslationAmount
                    * direction, -5),
                animationDisappearTime * GameBalance.Instance.GetAsf1Scale(), false).SetEase(
                Ease.OutQuad);
            // The scale runs together with the slide over the same duration.
            rectTransform.DOScale(rectTransform.localScale * GetAnimationScaleCoefficient(),
                animationDisappearTime * GameBalance.Instance.GetAsf1Scale());
        }

        if (null == this.customFadeCanvasGroup && null != npcAsset)
        {
            // Faces of characters with normal emotion fades vanish in 0.1 s, and those of
            // missing-body or no-fade characters in 0.5 s, both multiplied by Asf0Scale.
            if (!npcAsset.isMissingBody && !npcAsset.disableEmotionFade)
            {
                if (npcAsset.emotions.Count > 0)
                {
                    faceImageCur.DOFade(0, 0.1f * GameBalance.Instance.GetAsf0Scale());
                    faceImagePrev.DOFade(0, 0.1f * GameBalance.Instance.GetAsf0Scale());
                }
            }
            else
            {
                if (npcAsset.emotions.Count > 0)
                {
                    faceImageCur.DOFade(0, 0.5f * GameBalance.Instance.GetAsf0Scale());
                    faceImagePrev.DOFade(0, 0.5f * GameBalance.Instance.GetAsf0Scale());
                }
            }
        }
    }

    /// <summary>
    /// Sets fadedOutByStep and fades over the given duration, without Asf1Scale. With a custom
    /// group it returns early and leaves the faces untouched.
    /// </summary>
    public void FadeOut(float duration)
    {
        fadedOutByStep = true;
        if (null != this.customFadeCanvasGroup)
        {
            this.customFadeCanvasGroup.DOFade(0, duration).SetEase(Ease.OutQuad);
            return;
        }

        canvasGroup.DOFade(0, duration).SetEase(Ease.OutQuad);
        if (null != npcAsset && !npcAsset.isMissingBody && !npcAsset.disableEmotionFade
            && npcAsset.emotions.Count > 0)
        {
            faceImageCur.DOFade(0, 0.1f * GameBalance.Instance.GetAsf0Scale());
            faceImagePrev.DOFade(0, 0.1f * GameBalance.Instance.GetAsf0Scale());
        }
    }

    public bool FadedOutByStep()
    {
        return fadedOutByStep;
    }

    /// <summary>
    /// Kills the face tweens without completing them, so a running fade cannot raise alpha after
    /// SetVisibility zeroes it.
    /// </summary>
    public void HideAtOnce()
    {
        if (null != faceImageCur)
        {
            faceImageCur.DOKill(false);
        }

        if (null != faceImagePrev)
        {
            faceImagePrev.DOKill(false);
        }

        SetVisibility(false);
    }

    /// <summary>
    /// Releases what Initialize built: it destroys dialogs and runtime materials, kills tweens,
    /// removes the body frames object and returns the three pooled timers. Runtime Material
    /// instances are not freed with the GameObject, hence the explicit Destroy.
    /// </summary>
    void OnDestroy()
    {
        bodyImage.sprite = null;
        faceImagePrev.sprite = null;
        faceImageCur.sprite = null;
        overlayImages.Clear();
        stateNpcAssets.Clear();
        this.npcAsset = null;
        for (var i = 0; i < this.dialogs.Count; i++)
        {
            UnityEngine.Object.Destroy(this.dialogs[i]);
        }

        this.dialogs.Clear();

        // Tweens are killed so that none keeps running on the destroyed objects.
        canvasGroup.DOKill();
        rectTransform.DOKill();
        faceImageCur.DOKill();
        faceImagePrev.DOKill();

        overlayImages.Clear();
        for (var i = 0; i < etc1Images.Count; i++)
        {
            etc1Images[i].material = null;
        }

        etc1Images.Clear();

        for (var i = 0; i < createdMaterials.Count; i++)
        {
            UnityEngine.Object.Destroy(createdMaterials[i]);
        }

        createdMaterials.Clear();
        defaultBodyMaterial = null;

        npcAnimation = null;
        emotionAnimation = null;
        if (null != bodyFramesImage)
        {
            bodyFramesImage.sprite = null;
            UnityEngine.Object.Destroy(bodyFramesImage.gameObject);
            bodyFramesImage = null;
        }

        animatedPropImages.Clear();
        animatedProps.Clear();
        propSyncedWithBody.Clear();
        emotionSyncedWithBody = false;
        if (null != bodyFramesTimer)
        {
            DecayingPoolItem.ReleaseInstance(bodyFramesTimer);
            bodyFramesTimer = null;
        }

        if (null != emotionFramesTimer)
        {
            DecayingPoolItem.ReleaseInstance(emotionFramesTimer);
            emotionFramesTimer = null;
        }

        if (null != propFramesTimer)
        {
            DecayingPoolItem.ReleaseInstance(propFramesTimer);
            propFramesTimer = null;
        }
    }

    /// <summary>
    /// Runs these steps in order: store side, id and states; look up the base asset; resolve
    /// effective states and their variants; choose body sprite, material and offsets; place by
    /// side; create body frames, overlays and props; set face offsets and keep the face hidden
    /// until SetEmotion. It exits early and hidden when the asset is missing, and with states
    /// unresolved when the asset has no body sprite.
    /// </summary>
    public void Initialize(string npcAssetId, List<string> activatedStatesIs, HorizontalDirection side,
                           bool ignoreDelay = false)
    {
        npcSide = side;
        npcId = npcAssetId;
        // States are appended to activatedStates, not replaced.
        for (var i = 0; i < activatedStatesIs.Count; i++)
        {
            this.activatedStates.Add(activatedStatesIs[i]);
        }

        // The base asset is looked up with an empty state; variants are looked up below with each
        // state name.
        this.npcAsset = AssetLookup.FindStoryNpc(npcAssetId, "");
        if (null == this.npcAsset)
        {
            SetVisibility(false);
            GameUtils.LogDebugIfEnabled("NonPlayerCharacterManager.Initialize() - npcAsset (" + npcAssetId + ") is null.");
            return;
        }

        // Runs for every asset found, before the body sprite check.
        LayoutHelper.OffsetAnchoredPosition(base.gameObject.GetComponent<RectTransform>(), 0, -1);
        if (null == npcAsset.bodySprite)
        {
            GameUtils.LogDebugIfEnabled("NonPlayerCharacterManager.Initialize() - npcAsset.bodySprite (" + npcAssetId + ") is null.");
            return;
        }

        var stories = ResolveLoungeStates(npcAssetId, activatedStatesIs,
                                              ignoreDelay);
        this.effectiveStates = new List<string>(stories);
        this.ignoreLoungeDelay = ignoreDelay;
        stateNpcAssets.Clear();
        for (int j = 0; j < stories.Count; j++)
        {
            // States without a variant are dropped without a message.
            AssetStoryNpc aNpc = AssetLookup.FindStoryNpc(npcAssetId, stories[j]);
            if (null != aNpc)
            {
                stateNpcAssets.Add(aNpc);
            }
        }

        bool bodySpriteAssigned = false;
        bodyImage.sprite = null;
        // The first variant with a body sprite wins. An alpha texture gets a fresh material copy
        // only on the default tag, with the HD or SD flag chosen by IsScreenTallerThan1200.
        for (int j = 0; j < stateNpcAssets.Count; j++)
        {
            if (null != this.stateNpcAssets[j].bodySprite)
            {
                bodyImage.sprite = this.stateNpcAssets[j].bodySprite;
                if (this.stateNpcAssets[j].bodySpriteEtc1Alpha != null
                    && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200()
                         && this.stateNpcAssets[j].bodySpriteEtc1AlphaApplyToDefHD)
                        || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200()
                            && this.stateNpcAssets[j].bodySpriteEtc1AlphaApplyToDefSD)))
                {
                    bodyImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                    createdMaterials.Add(bodyImage.material);
                    bodyImage.material.SetTexture("_AlphaTex", this.stateNpcAssets[j].bodySpriteEtc1Alpha.texture);
                    etc1Images.Add(bodyImage);
                    // With a scaled texture width of 1100 and a scaled original width of 1024,
                    // etc1OffsetX is 76.
                    etc1OffsetX = DisplayTuning.ScaleIfTallBy07111(bodyImage.sprite.texture.width)
                                  - DisplayTuning.ScaleBy07111(this.stateNpcAssets[j]
                                                                .bodySpriteEtc1AlphaOriginalWidth);
                    etc1OffsetY = DisplayTuning.ScaleIfTallBy07111(bodyImage.sprite.texture.height)
                                  - DisplayTuning.ScaleBy07111(this.stateNpcAssets[j].bodySpriteEtc1AlphaOriginalHeight);
                }
                else
                {
                    bodyImage.material = defaultBodyMaterial;
                    etc1OffsetX = 0;
                    etc1OffsetY = 0;
                }

                // Breaks without applying an offset when both variant offsets are zero, or when
                // centered and the variant lacks applyOffsetsOnCenterAppearScenario.
                // bodySpriteAssigned then stays false, so the base asset's offsets below apply
                // instead.
                if ((stateNpcAssets[j].bodyOffsetX == 0 && stateNpcAssets[j].bodyOffsetY == 0) ||
                    (HorizontalDirection.center == npcSide &&
                     !(HorizontalDirection.center == npcSide && stateNpcAssets[j].applyOffsetsOnCenterAppearScenario)))
                {
                    break;
                }
                LayoutHelper.SetAnchoredPosition(base.gameObject.GetComponent<RectTransform>(),
                                        DisplayTuning.ScaleBy07111(stateNpcAssets[j].bodyOffsetX) * (int) npcSide, -DisplayTuning.ScaleBy07111(stateNpcAssets[j].bodyOffsetY));
                bodySpriteAssigned = true;
                break;
            }
        }

        // No variant had a body sprite, so the base sprite is used with the same material rules.
        if (null == bodyImage.sprite)
        {
            bodyImage.sprite = this.npcAsset.bodySprite;
            if (npcAsset.bodySpriteEtc1Alpha != null
                && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200()
                     && npcAsset.bodySpriteEtc1AlphaApplyToDefHD)
                    || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200()
                        && npcAsset.bodySpriteEtc1AlphaApplyToDefSD)))
            {
                bodyImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                createdMaterials.Add(bodyImage.material);
                bodyImage.material.SetTexture("_AlphaTex", npcAsset.bodySpriteEtc1Alpha.texture);
                etc1Images.Add(bodyImage);
                etc1OffsetX = DisplayTuning.ScaleIfTallBy07111(bodyImage.sprite.texture.width)
                              - DisplayTuning.ScaleBy07111(npcAsset.bodySpriteEtc1AlphaOriginalWidth);
                etc1OffsetY = DisplayTuning.ScaleIfTallBy07111(bodyImage.sprite.texture.height)
                              - DisplayTuning.ScaleBy07111(npcAsset.bodySpriteEtc1AlphaOriginalHeight);
            }
            else
            {
                bodyImage.material = defaultBodyMaterial;
                etc1OffsetX = 0;
                etc1OffsetY = 0;
            }
        }

        // Base offsets apply when no variant offset was applied: always for side characters, and
        // for centered ones only with applyOffsetsOnCenterAppearScenario.
        if (!bodySpriteAssigned)
        {
            if (HorizontalDirection.center != npcSide
                || (HorizontalDirection.center == npcSide && npcAsset.applyOffsetsOnCenterAppearScenario))
            {
                LayoutHelper.SetAnchoredPosition(base.gameObject.GetComponent<RectTransform>(),
                                        DisplayTuning.ScaleBy07111(this.npcAsset.bodyOffsetX) * (int) npcSide,
                                        -DisplayTuning.ScaleBy07111(this.npcAsset.bodyOffsetY));
            }
        }

        // Alpha-split placement: left multiplies x by the side value, right uses it as is, and
        // centered uses half of it plus the asset's centered offsets.
        if (HorizontalDirection.left == npcSide)
        {
            LayoutHelper.OffsetAnchoredPosition(base.gameObject.GetComponent<RectTransform>(), etc1OffsetX * (int) npcSide,
                                    -etc1OffsetY);
        }
        else if (HorizontalDirection.right == npcSide)
        {
            LayoutHelper.OffsetAnchoredPosition(base.gameObject.GetComponent<RectTransform>(), etc1OffsetX,
                                    -etc1OffsetY);
        }
        else if (HorizontalDirection.center == npcSide)
        {
            LayoutHelper.OffsetAnchoredPosition(base.gameObject.GetComponent<RectTransform>(),
                                    npcAsset.offsetWhenCenteredX + etc1OffsetX / 2,
                                    -etc1OffsetY + npcAsset.offsetWhenCenteredY);
        }

        bodyImage.SetNativeSize();
        // A missing body keeps its layout but is drawn fully transparent.
        if (this.npcAsset.isMissingBody)
        {
            this.bodyImage.color = new Color32(255, 255, 255, 0);
        }

        npcAnimation = AssetLookup.FindStoryNpcAnimation(this.npcAsset.id, stories);
        // Frame animation is dropped whenever any body uses an alpha texture.
        if (null != npcAnimation && etc1Images.Count > 0)
        {
            GameUtils.LogDebugIfEnabled("NonPlayerCharacterManager.Initialize() - npc animation skipped for etc1 alpha-split npc:"
                           + this.npcAsset.id);
            npcAnimation = null;
        }

        // Body frames go into a clone of the overlay template placed as the first child of
        // bodyImage. The clone is activated explicitly because the template ends up inactive. With
        // bodyFramesReplaceBody the static body is made transparent.
        if (null != npcAnimation && npcAnimation.HasAnyBodyFrames())
        {
            GameObject bodyFramesObject = Instantiate(this.overlayImagePrefab.gameObject);
            bodyFramesObject.transform.SetParent(bodyImage.transform, false);
            bodyFramesObject.layer = bodyImage.gameObject.layer;
            bodyFramesObject.transform.SetSiblingIndex(0);
            bodyFramesObject.SetActive(true);
            bodyFramesImage = bodyFramesObject.GetComponent<Image>();
            bodyFramesImage.sprite = npcAnimation.bodyFrames[0];
            bodyFramesImage.color = new Color(1, 1, 1, 1);
            bodyFramesImage.SetNativeSize();
            LayoutHelper.SetAnchoredPosition(bodyFramesImage.GetComponent<RectTransform>(),
                                    DisplayTuning.ScaleBy07111(npcAnimation.bodyFramesOffsetX), -DisplayTuning.ScaleBy07111(npcAnimation.bodyFramesOffsetY));
            bodyFrameIndex = 0;
            if (null == bodyFramesTimer)
            {
                bodyFramesTimer = DecayingPoolItem.CreateDefaultEntry(true);
            }
            bodyFramesTimer.ResetTo(npcAnimation.bodyFrameChangeInterval);
            if (npcAnimation.bodyFramesReplaceBody)
            {
                this.bodyImage.color = new Color32(255, 255, 255, 0);
            }
        }

        // Each variant overlay sprite gets its own clone under overlayPivot, placed with the
        // variant's overlay offsets.
        for (int j = 0; j < stateNpcAssets.Count; j++)
        {
            if (null != this.stateNpcAssets[j].overlaySprite)
            {
                GameObject overlayImageGo = (GameObject) UnityEngine.Object.Instantiate(overlayImagePrefab.gameObject);
                overlayImageGo.transform.SetParent(overlayPivot.transform, false);
                var image = overlayImageGo.GetComponent<Image>();
                image.sprite = this.stateNpcAssets[j].overlaySprite;
                overlayImages.Add(image);
                image.SetNativeSize();
                LayoutHelper.SetAnchoredPosition(image.GetComponent<RectTransform>(),
                                        DisplayTuning.ScaleBy07111(stateNpcAssets[j].overlayOffsetX),
                                        -DisplayTuning.ScaleBy07111(stateNpcAssets[j].overlayOffsetY));
                // Moves overlayPivot to the index given by hierarchyPosition, one further when a
                // body frames image was created. With several overlays, the last one that sets a
                // position wins.
                if (this.stateNpcAssets[j].hierarchyPosition !=
                    StoryNpcOverlayComponentHierarchyPosition.unchanged)
                {
                    int n = (int) this.stateNpcAssets[j].hierarchyPosition;
                    if (null != bodyFramesImage)
                    {
                        n++;
                    }

                    this.overlayPivot.transform.SetSiblingIndex(n);
                }

                // A matching animated prop replaces the static overlay with its first frame and
                // offsets, and joins the parallel prop lists.
                if (null != npcAnimation)
                {
                    AssetStoryNpcAnimationPropDesc propDesc =
                            npcAnimation.FindPropByNameScan(stateNpcAssets[j].property);
                    if (propDesc != null)
                    {
                        image.sprite = propDesc.frames[0];
                        image.SetNativeSize();
                        LayoutHelper.SetAnchoredPosition(image.GetComponent<RectTransform>(),
                                                DisplayTuning.ScaleBy07111(propDesc.offsetX), -DisplayTuning.ScaleBy07111(propDesc.offsetY));
                        animatedPropImages.Add(image);
                        animatedProps.Add(propDesc);
                        propSyncedWithBody.Add(
                                npcAnimation.IsFrameAtBodyEndWhenSyncedSingle(propDesc.frames.Count));
                    }
                }
            }
        }

        // The prop timer is created only when a prop was added, which means npcAnimation is not
        // null here.
        if (animatedPropImages.Count > 0)
        {
            propFrameIndex = 0;
            if (null == propFramesTimer)
            {
                propFramesTimer = DecayingPoolItem.CreateDefaultEntry(true);
            }
            propFramesTimer.ResetTo(npcAnimation.propFrameChangeInterval);
        }

        // Deactivated only after all clones were made.
        overlayImagePrefab.gameObject.SetActive(false);
        if (null != this.npcAsset && this.npcAsset.emotions.Count > 0)
        {
            bool faceOffsetFound = false;
            // For face offsets, the first variant with emotions decides; zero offsets break out
            // and fall back to the base asset's face offset.
            for (int j = 0; j < stateNpcAssets.Count; j++)
            {
                if (stateNpcAssets[j].emotions.Count > 0)
                {
                    if (stateNpcAssets[j].faceOffsetX == 0 && stateNpcAssets[j].faceOffsetY == 0)
                    {
                        break;
                    }
                    LayoutHelper.SetAnchoredPosition(faceImageCur.GetComponent<RectTransform>(),
                                            DisplayTuning.ScaleBy07111(stateNpcAssets[j].faceOffsetX),
                                            -DisplayTuning.ScaleBy07111(stateNpcAssets[j].faceOffsetY));
                    LayoutHelper.SetAnchoredPosition(faceImagePrev.GetComponent<RectTransform>(),
                                            DisplayTuning.ScaleBy07111(stateNpcAssets[j].faceOffsetX),
                                            -DisplayTuning.ScaleBy07111(stateNpcAssets[j].faceOffsetY));
                    faceOffsetFound = true;
                    break;
                }
            }

            if (!faceOffsetFound)
            {
                LayoutHelper.SetAnchoredPosition(faceImageCur.GetComponent<RectTransform>(),
                                        DisplayTuning.ScaleBy07111(this.npcAsset.faceOffsetX),
                                        -DisplayTuning.ScaleBy07111(this.npcAsset.faceOffsetY));
                LayoutHelper.SetAnchoredPosition(faceImagePrev.GetComponent<RectTransform>(),
                                        DisplayTuning.ScaleBy07111(this.npcAsset.faceOffsetX),
                                        -DisplayTuning.ScaleBy07111(this.npcAsset.faceOffsetY));
            }

            // The face stays invisible until SetEmotion; missing-body and no-fade characters get
            // neutral immediately.
            faceImageCur.color = new Color(1, 1, 1, 0);
            faceImagePrev.gameObject.SetActive(false);
            if (this.npcAsset.isMissingBody || this.npcAsset.disableEmotionFade)
            {
                SetEmotion(CharacterEmotion.neutral, PopupAppearMode.appearImmediate);
            }
        }
        else
        {
            // Characters without emotions never show a face.
            faceImageCur.gameObject.SetActive(false);
            faceImagePrev.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Captures defaultBodyMaterial before Initialize can replace the body material.
    /// </summary>
    void Awake()
    {
        this.canvasGroup = gameObject.GetComponent<CanvasGroup>();
        this.rectTransform = gameObject.GetComponent<RectTransform>();
        defaultBodyMaterial = bodyImage.material;
    }

    /// <summary>
    /// Hiding zeroes the alpha of the body, faces, template, overlays and body frames. Passing true
    /// only clears isHidden and restores no colour; the character reappears through later tweens or
    /// SetEmotion.
    /// </summary>
    public void SetVisibility(bool visible)
    {
        isHidden = !visible;
        if (!visible)
        {
            bodyImage.color = new Color(1, 1, 1, 0);
            faceImageCur.color = new Color(1, 1, 1, 0);
            faceImagePrev.color = new Color(1, 1, 1, 0);
            overlayImagePrefab.color = new Color(1, 1, 1, 0);
            for (int i = 0; i < overlayImages.Count; i++)
            {
                overlayImages[i].color = new Color(1, 1, 1, 0);
            }

            if (null != bodyFramesImage)
            {
                bodyFramesImage.color = new Color(1, 1, 1, 0);
            }
        }
    }

    /// <summary>
    /// Same rule as Initialize's face offset, but for faceImageCur only; used when no emotion
    /// animation supplies its own offset.
    /// </summary>
    private void ApplyDefaultFaceOffset()
    {
        bool faceOffsetFound = false;
        for (int i = 0; i < stateNpcAssets.Count; i++)
        {
            if (stateNpcAssets[i].emotions.Count > 0)
            {
                if (stateNpcAssets[i].faceOffsetX == 0 && stateNpcAssets[i].faceOffsetY == 0)
                {
                    break;
                }
                LayoutHelper.SetAnchoredPosition(faceImageCur.GetComponent<RectTransform>(),
                                        DisplayTuning.ScaleBy07111(stateNpcAssets[i].faceOffsetX),
                                        -DisplayTuning.ScaleBy07111(stateNpcAssets[i].faceOffsetY));
                faceOffsetFound = true;
                break;
            }
        }

        if (!faceOffsetFound && null != npcAsset)
        {
            LayoutHelper.SetAnchoredPosition(faceImageCur.GetComponent<RectTransform>(),
                                    DisplayTuning.ScaleBy07111(npcAsset.faceOffsetX),
                                    -DisplayTuning.ScaleBy07111(npcAsset.faceOffsetY));
        }
    }

    /// <summary>
    /// Does nothing when hidden, without an asset or without emotions. Both emotions first go
    /// through FindNearestEmotion. Immediate modes swap the face now. appearDelayed shows the
    /// mapped default now only if it is not neutral, then applies the requested emotion with a fade
    /// after setEmotionDelay.
    /// </summary>
    public void SetEmotion(CharacterEmotion requestedEmotion, PopupAppearMode appearMode,
                           CharacterEmotion delayedDefaultEmotion = CharacterEmotion.neutral)
    {
        if (isHidden) return;
        if (null == npcAsset)
        {
            GameUtils.LogDebugIfEnabled("NonPlayerCharacterManager.SetEmotion() - npcAsset is null.");
            return;
        }

        if (npcAsset.emotions.Count == 0)
        {
            return;
        }

        // Missing-body and no-fade characters never fade faces.
        if (npcAsset.isMissingBody || npcAsset.disableEmotionFade)
        {
            appearMode = PopupAppearMode.appearImmediate;
        }

        requestedEmotion = FindNearestEmotion(requestedEmotion);
        delayedDefaultEmotion = FindNearestEmotion(delayedDefaultEmotion);
        // appearDelayed with a neutral default skips the swap and only schedules the delayed
        // change. The default is mapped before this check, so a default the character lacks may
        // become neutral here.
        if (PopupAppearMode.appearImmediate == appearMode || PopupAppearMode.appearImmediateFade == appearMode
            || (PopupAppearMode.appearDelayed == appearMode && delayedDefaultEmotion != CharacterEmotion.neutral))
        {
            var emotion = requestedEmotion;
            if (PopupAppearMode.appearDelayed == appearMode)
            {
                emotion = delayedDefaultEmotion;
            }

            // The outgoing face copies the current sprite and position at full alpha, so the
            // change can cross-fade.
            faceImagePrev.sprite = faceImageCur.sprite;
            faceImagePrev.GetComponent<RectTransform>().anchoredPosition =
                    faceImageCur.GetComponent<RectTransform>().anchoredPosition;
            faceImagePrev.color = new Color(1, 1, 1, 1);
            faceImagePrev.SetNativeSize();
            if (null == faceImagePrev.sprite || npcAsset.disableEmotionFade)
            {
                this.faceImagePrev.gameObject.SetActive(false);
            }
            else
            {
                this.faceImagePrev.gameObject.SetActive(true);
                // Version 2 always fades the old face. Otherwise it fades only toward neutral, for
                // missing-body characters, or when leaving scream; in other cases it stays opaque.
                if (2 == emotionsSystemVersion)
                {
                    faceImagePrev.DOFade(0, NonPlayerCharacterManager.animatedEmotionChangeTime * emotionFadeTimeMultiplier);
                }
                else if (CharacterEmotion.neutral == emotion || npcAsset.isMissingBody
                         || (screamShown
                             && emotion != CharacterEmotion.scream)
                           )
                {
                    faceImagePrev.DOFade(0, NonPlayerCharacterManager.animatedEmotionChangeTime * emotionFadeTimeMultiplier);
                }
            }

            faceImageCur.sprite = null;
            // There is no break, so the last matching variant emotion wins, and variants take
            // precedence over the base asset.
            for (int i = 0; i < stateNpcAssets.Count; i++)
            {
                for (var o = 0; o < stateNpcAssets[i].emotions.Count; o++)
                {
                    if (stateNpcAssets[i].emotions[o].type == emotion)
                    {
                        faceImageCur.sprite = stateNpcAssets[i].emotions[o].sprite;
                    }
                }
            }

            if (null == faceImageCur.sprite)
            {
                for (var o = 0; o < npcAsset.emotions.Count; o++)
                {
                    if (npcAsset.emotions[o].type == emotion)
                    {
                        faceImageCur.sprite = npcAsset.emotions[o].sprite;
                    }
                }
            }

            // screamShown becomes true only when a scream sprite was actually found.
            if (null != faceImageCur.sprite)
            {
                if (emotion == CharacterEmotion.scream)
                {
                    screamShown = true;
                }
                else
                {
                    screamShown = false;
                }
            }
            else
            {
                screamShown = false;
            }

            var previousEmotionAnimation = emotionAnimation;
            emotionAnimation = null;
            bool shouldHideIncompleteAnimation = false;
            // An animated emotion overrides the static sprite. With
            // fallbackToAnimatedNeutralOrNothing, a missing animation falls back to animated
            // neutral, and the face is hidden when that is missing too.
            if (null != npcAnimation)
            {
                emotionAnimation = npcAnimation.FindEmotionByType(emotion);
                if (emotionAnimation == null && npcAnimation.fallbackToAnimatedNeutralOrNothing)
                {
                    emotionAnimation = npcAnimation.FindEmotionByType(CharacterEmotion.neutral);
                    if (emotionAnimation == null)
                    {
                        shouldHideIncompleteAnimation = true;
                    }
                }
            }

            if (emotionAnimation != null)
            {
                emotionSyncedWithBody = npcAnimation.IsFrameAtBodyEndWhenSyncedSingle(emotionAnimation.frames.Count);
                bool sameAnimation = emotionAnimation == previousEmotionAnimation;
                // Synced faces jump to the body's index. An unsynced face keeps its index when the
                // same animation is requested again, so its frames do not restart.
                if (this.emotionSyncedWithBody)
                {
                    this.emotionFrameIndex = this.bodyFrameIndex % this.emotionAnimation.frames.Count;
                }
                else
                {
                    if (!sameAnimation)
                    {
                        this.emotionFrameIndex = 0;
                    }
                }

                faceImageCur.sprite = this.emotionAnimation.frames[this.emotionFrameIndex];
                LayoutHelper.SetAnchoredPosition(faceImageCur.GetComponent<RectTransform>(),
                                        DisplayTuning.ScaleBy07111(this.emotionAnimation.offsetX),
                                        -DisplayTuning.ScaleBy07111(this.emotionAnimation.offsetY));
                if (emotionFramesTimer == null)
                {
                    emotionFramesTimer = DecayingPoolItem.CreateDefaultEntry(true);
                }

                // The timer restarts only for a new animation or a synced one, so repeating an
                // unsynced emotion keeps its rhythm.
                if (!sameAnimation || this.emotionSyncedWithBody)
                {
                    emotionFramesTimer.ResetTo(npcAnimation.emotionFrameChangeInterval);
                }
            }
            else
            {
                emotionSyncedWithBody = false;  // SetEmotion for incomplete animation frames sequemce will use default sprite
                                                // if any
                if (shouldHideIncompleteAnimation)
                {
                    faceImageCur.sprite = null;
                }
                // Without an animation the face returns to the variant or base face offset,
                // replacing any offset an earlier animation applied.
                ApplyDefaultFaceOffset();
            }

            faceImageCur.SetNativeSize();
            if (PopupAppearMode.appearImmediateFade == appearMode)
            {
                if (emotionsSystemVersion == 2)
                {
                    // An unchanged sprite skips the fade-in and completes the old face's fade at
                    // once, so the face does not flicker.
                    if (this.faceImageCur.sprite != this.faceImagePrev.sprite)
                    {
                        faceImageCur.color = new Color(1, 1, 1, 0);
                        faceImageCur.DOFade(1, NonPlayerCharacterManager.animatedEmotionChangeTime * emotionFadeTimeMultiplier);
                    }
                    else
                    {
                        faceImageCur.color = new Color(1, 1, 1, 1);
                        faceImagePrev.DOComplete();
                    }
                }
                else
                {
                    faceImageCur.color = new Color(1, 1, 1, 0);
                    faceImageCur.DOFade(1, NonPlayerCharacterManager.animatedEmotionChangeTime * emotionFadeTimeMultiplier);
                }
            }
            else
            {
                faceImageCur.color = new Color(1, 1, 1, 1);
            }

            // Kills both face tweens, hides the current face now and fades the old one out.
            if (shouldHideIncompleteAnimation)
            {
                this.faceImageCur.DOKill(false);
                faceImageCur.color = new Color(1, 1, 1, 0);

                this.faceImagePrev.DOKill(false);
                faceImagePrev.DOFade(0, NonPlayerCharacterManager.animatedEmotionChangeTime * emotionFadeTimeMultiplier);
            }

            // One-shot: the multiplier set by AnimateAppearance applies to this change only.
            emotionFadeTimeMultiplier = 1;
        }

        if (PopupAppearMode.appearDelayed == appearMode)
        {
            // Schedules the requested emotion, already mapped, not the default.
            StartCoroutine(SetEmotionDelayedRoutine(requestedEmotion));
        }
    }

    /// <summary>
    /// Only stores the values; nothing here applies them.
    /// </summary>
    public void RecordLineEmotion(CharacterEmotion emotion, CharacterEmotion delayedDefaultEmotion)
    {
        lastEmotionRequested = emotion;
        lastDelayedDefaultEmotionRequested = delayedDefaultEmotion;
    }

    public CharacterEmotion GetLastEmotionRequested()
    {
        return lastEmotionRequested;
    }

    public CharacterEmotion GetLastDelayedDefaultEmotionRequested()
    {
        return lastDelayedDefaultEmotionRequested;
    }

    /// <summary>
    /// Static, so it applies to every character.
    /// </summary>
    public static void SetEmotionsSystemVersion(int version)
    {
        emotionsSystemVersion = version;
    }

    /// <summary>
    /// Resolves in this order: exact match in any variant; the paired emotion among the variants
    /// (smile↔laugh, fear↔surprise, sadness↔disappointment); neutral if a variant has it; the same
    /// checks on the base asset; the base's first emotion if it lacks neutral; otherwise neutral.
    /// Smile with a variant holding laugh gives laugh. Fear with a base holding only smile and
    /// laugh gives whichever is listed first.
    /// </summary>
    CharacterEmotion FindNearestEmotion(CharacterEmotion emotion)
    {
        if (null != npcAsset)
        {
            bool hasNeutral = false;
            bool hasSmile = false;
            bool hasLaugh = false;
            bool hasFear = false;
            bool hasSurprise = false;
            bool hasSadness = false;
            bool hasDisappointment = false;
            if (stateNpcAssets.Count > 0)
            {
                for (int i = 0; i < stateNpcAssets.Count; i++)
                {
                    for (var o = 0; o < stateNpcAssets[i].emotions.Count; o++)
                    {
                        if (stateNpcAssets[i].emotions[o].type == emotion)
                        {
                            return emotion;
                        }

                        if (CharacterEmotion.neutral == stateNpcAssets[i].emotions[o].type)
                        {
                            hasNeutral = true;
                        }
                        else if (stateNpcAssets[i].emotions[o].type == CharacterEmotion.smile)
                        {
                            hasSmile = true;
                        }
                        else if (stateNpcAssets[i].emotions[o].type == CharacterEmotion.laugh)
                        {
                            hasLaugh = true;
                        }
                        else if (stateNpcAssets[i].emotions[o].type == CharacterEmotion.fear)
                        {
                            hasFear = true;
                        }
                        else if (stateNpcAssets[i].emotions[o].type == CharacterEmotion.surprise)
                        {
                            hasSurprise = true;
                        }
                        else if (stateNpcAssets[i].emotions[o].type == CharacterEmotion.sadness)
                        {
                            hasSadness = true;
                        }
                        else if (stateNpcAssets[i].emotions[o].type == CharacterEmotion.disappointment)
                        {
                            hasDisappointment = true;
                        }
                    }
                }

                if (emotion == CharacterEmotion.smile && hasLaugh)
                {
                    return CharacterEmotion.laugh;
                }

                if (emotion == CharacterEmotion.laugh && hasSmile)
                {
                    return CharacterEmotion.smile;
                }

                if (emotion == CharacterEmotion.fear && hasSurprise)
                {
                    return CharacterEmotion.surprise;
                }

                if (emotion == CharacterEmotion.surprise && hasFear)
                {
                    return CharacterEmotion.fear;
                }

                if (emotion == CharacterEmotion.sadness && hasDisappointment)
                {
                    return CharacterEmotion.disappointment;
                }

                if (emotion == CharacterEmotion.disappointment && hasSadness)
                {
                    return CharacterEmotion.sadness;
                }

                if (hasNeutral)
                {
                    return CharacterEmotion.neutral;
                }

                // Flags are reset so that only the base asset's emotions count in the second pass.
                hasNeutral = false;
                hasSmile = false;
                hasLaugh = false;
                hasFear = false;
                hasSurprise = false;
                hasSadness = false;
                hasDisappointment = false;
            }

            for (var o = 0; o < npcAsset.emotions.Count; o++)
            {
                if (npcAsset.emotions[o].type == emotion)
                {
                    return emotion;
                }

                if (CharacterEmotion.neutral == npcAsset.emotions[o].type)
                {
                    hasNeutral = true;
                }
                else if (npcAsset.emotions[o].type == CharacterEmotion.smile)
                {
                    hasSmile = true;
                }
                else if (npcAsset.emotions[o].type == CharacterEmotion.laugh)
                {
                    hasLaugh = true;
                }
                else if (npcAsset.emotions[o].type == CharacterEmotion.fear)
                {
                    hasFear = true;
                }
                else if (npcAsset.emotions[o].type == CharacterEmotion.surprise)
                {
                    hasSurprise = true;
                }
                else if (npcAsset.emotions[o].type == CharacterEmotion.sadness)
                {
                    hasSadness = true;
                }
                else if (npcAsset.emotions[o].type == CharacterEmotion.disappointment)
                {
                    hasDisappointment = true;
                }
            }

            if (emotion == CharacterEmotion.smile && hasLaugh)
            {
                return CharacterEmotion.laugh;
            }

            if (emotion == CharacterEmotion.laugh && hasSmile)
            {
                return CharacterEmotion.smile;
            }

            if (emotion == CharacterEmotion.fear && hasSurprise)
            {
                return CharacterEmotion.surprise;
            }

            if (emotion == CharacterEmotion.surprise && hasFear)
            {
                return CharacterEmotion.fear;
            }

            if (emotion == CharacterEmotion.sadness && hasDisappointment)
            {
                return CharacterEmotion.disappointment;
            }

            if (emotion == CharacterEmotion.disappointment && hasSadness)
            {
                return CharacterEmotion.sadness;
            }

            if (!hasNeutral && npcAsset.emotions.Count > 0)
            {
                return npcAsset.emotions[0].type;
            }
        }

        // Reached with a null asset, or when the base has neutral but neither a match nor a pair.
        return CharacterEmotion.neutral;
    }

    public string GetNpcId()
    {
        return npcId;
    }

    /// <summary>
    /// Scaled by the current Asf1Scale, matching the duration AnimateDisappearance uses.
    /// </summary>
    public static float GetAnimationDisappearTime()
    {
        return NonPlayerCharacterManager.animationDisappearTime * GameBalance.Instance.GetAsf1Scale();
    }

    /// <summary>
    /// Static, so it affects whichever character next calls AnimateAppearance; a value of 0 or
    /// below keeps the normal duration.
    /// </summary>
    public static void SetCustomFadeInTime(float time)
    {
        animationAppearTimeCustom = time;
    }

    public static float GetCustomFadeInTime()
    {
        return animationAppearTimeCustom;
    }

    public void SetCustomFadeCanvasGroup(CanvasGroup fadeGroup)
    {
        customFadeCanvasGroup = fadeGroup;
    }

    /// <summary>
    /// Affects only the character's own CanvasGroup; a custom fade group still fades.
    /// </summary>
    public void DisableFadeOnAppearAndDisappar()
    {
        fadeDisabled = true;
    }

    public void SetLastDialogStep(AcompStep dialogStep)
    {
        this.lastDialogStep = dialogStep;
    }

    public AcompStep GetLastDialogStep()
    {
        return lastDialogStep;
    }

    /// <summary>
    /// Linear from 0.97 at etc1OffsetY 0 up to 1.0 at a magnitude of 2048 or more; 1024 gives
    /// 0.985. A character without an alpha-split body therefore shrinks to 97% when sliding out.
    /// </summary>
    public float GetAnimationScaleCoefficient()
    {
        float ratio = Mathf.Abs(etc1OffsetY) / 2048f;
        ratio = Mathf.Clamp01(ratio);
        return Mathf.Lerp(0.97f, 1f, ratio);
    }

    /// <summary>
    /// Unlike EffectiveLoungePropsChanged, this compares the caller's raw states with
    /// activatedStates in order, so the same states in another order count as different.
    /// </summary>
    public Boolean IsEqual(string npcAssetId, List<string> states)
    {
        if (npcId.Equals(npcAssetId) && activatedStates.Count == states.Count)
        {
            for (int i = 0; i < states.Count; i++)
            {
                if (!(activatedStates[i].Equals(states[i])))
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }
}
