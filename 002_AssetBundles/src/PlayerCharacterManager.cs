/*
 * Builds an on-screen character avatar from up to six parts: body, face, clothes, hair, trinket
 * and overlay. Each part is an AssetAvatarComponent whose sprite, offset, optional split-alpha
 * material and doNotRender flags are copied onto a matching UI Image. The setters and both
 * Initialize methods store parts and then call UpdateAvatarGraphicsV2. That method either orders
 * layers through the linked chain in UpdateAvatarGraphicsV3 or restores recorded sibling depths,
 * sharing componentsHierarchy, the frame lists and the material lists that OnDestroy releases.
 * Update steps frame animations and applies looped emotions through SetEmotion, which cross-fades
 * two face images, while DOTween drives entrance, exit and dialogue bubble placement.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCharacterManager : MonoBehaviour
{
    /// <summary>
    /// Seconds that ChangeEmotionCoroutine waits before it applies the second emotion of an
    /// appearDelayed SetEmotion call. The field is static, so every instance uses the same delay.
    /// </summary>
    public static float setEmotionDelay = 0.5f;

    /// <summary>
    /// Parent for the bubbles that ShowDialog instantiates; each bubble is positioned relative to
    /// this pivot.
    /// </summary>
    public GameObject dialogPivot;
    /// <summary>
    /// Parent under which InitializeExtensions places each cloned extension, anchored top-left.
    /// </summary>
    public GameObject extensionsPivot;

    /// <summary>
    /// Layer GameObjects in their default sibling order. ResetComponentsHierarchy puts entry i back
    /// at sibling index i. BuildComponentsLinks and UpdateComponentsHierarchyBasedOnComponentsLinks
    /// recognise each entry by a lowercase substring of its name: faceprev, facecur, trinket,
    /// clothes, hair or overlay.
    /// </summary>
    public List<GameObject> componentsHierarchy = new List<GameObject>();
    /// <summary>
    /// Parallel to componentsHierarchy and used by the V2 path: the sibling depth recorded for each
    /// layer. On the first update an empty list is filled with -1, meaning nothing recorded. A
    /// layer with a depth of 0 or more is moved back to that depth whenever its part is not being
    /// changed.
    /// </summary>
    public List<int> componentsHierarchyDepth = new List<int>();

    /// <summary>
    /// Doubly linked chain of part slots used only by the V3 path. It is rebuilt from
    /// componentsHierarchy names, rearranged by UpdateComponentLink, then read from its first entry
    /// to set the sibling order.
    /// </summary>
    private List<LinkedNode> componentsLinks = new List<LinkedNode>();


    /// <summary>
    /// Bubbles from ShowDialog that are still on screen. DisappearDialogs takes and empties the
    /// list, and OnDestroy destroys whatever remains in it.
    /// </summary>
    private List<GameObject> dialogs = new List<GameObject>();
    /// <summary>
    /// Extension instances created by InitializeExtensions. SetVisibility deactivates them,
    /// InvokeExtension triggers them by id, and DestroyPersonalisationExtensions removes them.
    /// </summary>
    private List<AssetAvatarExtension> extensions = new List<AssetAvatarExtension>();
    /// <summary>
    /// Images that were given a split-alpha material instance, so OnDestroy can detach the material
    /// from each before destroying it.
    /// </summary>
    private List<Image> materialImages = new List<Image>();
    /// <summary>
    /// Every material created from genericEtc1AlphaSplitMaterial. Each time a part that needs one
    /// is applied, a new instance is added here. All instances are destroyed together in OnDestroy.
    /// </summary>
    private List<Material> materialsReferences = new List<Material>();
    /// <summary>
    /// Frame sequences that Update plays for the trinket, clothes, hair and overlay layers. Each
    /// list is rebuilt when its part changes. It stays empty for a part without frames, which
    /// leaves that layer static.
    /// </summary>
    private List<AssetAvatarComponent> trinketFrames = new List<AssetAvatarComponent>();
    private List<AssetAvatarComponent> clothesFrames = new List<AssetAvatarComponent>();
    private List<AssetAvatarComponent> hairFrames = new List<AssetAvatarComponent>();
    private List<AssetAvatarComponent> overlayFrames = new List<AssetAvatarComponent>();

    /// <summary>
    /// One UI Image per layer. faceImagePrev holds the outgoing expression during a cross-fade
    /// while faceImageCur shows the incoming one.
    /// </summary>
    public Image bodyImage;
    public Image faceImagePrev;
    public Image faceImageCur;
    public Image clothesImage;
    public Image hairImage;
    public Image trinketImage;
    public Image overlayImage;
    /// <summary>
    /// Template copied for a part that supplies a spriteEtc1Alpha sprite valid for the current
    /// display. The copy receives that sprite's texture as "_AlphaTex".
    /// </summary>
    public Material genericEtc1AlphaSplitMaterial;

    /// <summary>
    /// Parts currently applied; any may be null. Every doNotRender check tests for null before
    /// reading a flag, so an absent part never hides another layer.
    /// </summary>
    private AssetAvatarComponent npcBody;
    private AssetAvatarComponent npcHair;
    private AssetAvatarComponent npcClothes;
    private AssetAvatarComponent npcFace;
    private AssetAvatarComponent npcTrinket;
    private AssetAvatarComponent npcOverlay;
    /// <summary>
    /// Taken from this GameObject in Awake. It is the fade target for appear and disappear when no
    /// face canvas group was passed in.
    /// </summary>
    private CanvasGroup bodyCanvasGroup;
    /// <summary>
    /// Optional group handed to the Initialize methods. When set, appear and disappear fade it
    /// instead of bodyCanvasGroup.
    /// </summary>
    private CanvasGroup faceCanvasGroup;
    /// <summary>
    /// Cross-fade time for face changes, in seconds. Unlike the appear and disappear times, it is
    /// not scaled by GameBalance.
    /// </summary>
    public static float animatedEmotionChangeTime = 0.2f;
    /// <summary>
    /// Base durations for appear and disappear. Every use multiplies them by
    /// GameBalance.Instance.GetAsf1Scale().
    /// </summary>
    public static float animationAppearTime = 0.2f;
    public static float animationDisappearTime = 0.2f;

    /// <summary>
    /// Bubble shift used by ShowDialog: 1.1 times this vector times each of two DisplayTuning curve
    /// values. A dialog prefab can supply its own vector to replace it. Its y is zero, so by
    /// default it only moves bubbles sideways.
    /// </summary>
    public static Vector2 maxCriticalAspectRatioOffset = new Vector2(-60.0f, 0.0f);
    /// <summary>
    /// Pixel distance of the entrance slide. The exit slide uses the larger distance below it.
    /// </summary>
    public static int appearTranslationAmount = 40;
    public static int disappearTranslationAmount = 80;
    /// <summary>
    /// Set through SetEmotionsSystemVersion. Only the value 2 makes SetEmotion delay the fade of
    /// the previous face for non-neutral emotions.
    /// </summary>
    private static int emotionsSystemVersion = 0;
    /// <summary>
    /// Set through SetCurrentAnthologyIndex. The default -1 always takes the V2 ordering path,
    /// while 25, 28, 29, or 35 and above try the V3 path first.
    /// </summary>
    private static int currentAnthologyIndex = -1;
    /// <summary>
    /// True when the avatar was loaded from save data whose Title is non-empty. While it is true,
    /// Update applies no looped emotions.
    /// </summary>
    private bool isRepeatingAvatar;
    private RectTransform rectTransform;
    /// <summary>
    /// Placement side. Its integer value multiplies the body x offset and the bubble x offset. The
    /// left and unset values also trigger extra root offsets when the body changes.
    /// </summary>
    private TextAlignment side;
    /// <summary>
    /// Body size difference, computed only when the split-alpha material applies to the body and 0
    /// otherwise. It drives the bubble height, the exit scale and the root offsets for the left and
    /// unset sides.
    /// </summary>
    private float npcBodyBounds_width;
    private float npcBodyBounds_height;
    /// <summary>
    /// Materials the images had in Awake. They are restored whenever a new part does not use a
    /// split-alpha instance.
    /// </summary>
    private Material bodyMaterial;
    private Material clothesMaterial;
    private Material hairMaterial;
    private Material trinketMaterial;
    private Material overlayMaterial;

    /// <summary>
    /// Number of V2 updates performed. Every call after the first resets the sibling order before
    /// reapplying recorded depths.
    /// </summary>
    private int repeatCount;
    /// <summary>
    /// Trinket animation state: a pooled timer made in CheckTimers and released in OnDestroy, the
    /// frame index wrapped to the frame count, and an unwrapped step counter used by the play-once
    /// rule. The clothes, hair and overlay fields below work the same way.
    /// </summary>
    private DecayingPoolItem animationTimer_Trinket;
    private int animationFrameIndex_Trinket;
    private int animationFrameTimer_Trinket;


    private DecayingPoolItem animationTimer_Clothes;
    private int animationFrameIndex_Clothes;
    private int animationFrameTimer_Clothes;


    private DecayingPoolItem animationTimer_Hair;
    private int animationFrameIndex_Hair;
    private int animationFrameTimer_Hair;


    private DecayingPoolItem animationTimer_Overlay;
    private int animationFrameIndex_Overlay;
    private int animationFrameTimer_Overlay;

    /// <summary>
    /// Body offsetWhenCentered values last applied while side is unset. They let a later body
    /// change move the root only by the difference.
    /// </summary>
    private int baseComponentsOffsetX;
    private int baseComponentsOffsetY;

    /// <summary>
    /// Set by PlayAvatarFramesOnce and never cleared in this class. Once set, every animated layer
    /// holds its last frame after stepping through its frame count.
    /// </summary>
    private bool playFramesOnce;

    /// <summary>
    /// Starts the exit tweens and returns at once; callers that must wait can use
    /// GetAnimationDisappearTime. It fades the face group when one was given, otherwise this
    /// object's group, to 0 with OutQuad easing. The two directional transitions also slide the
    /// root sideways and 5 px down and shrink it by GetAnimationScaleCoefficient over the same
    /// time. Any other transition type only fades.
    /// </summary>
    public void AnimateDisappearance(StoryTransitionType transitionType, bool hideFace = false)
    {
        if (null == this.faceCanvasGroup)
        {
            this.bodyCanvasGroup.DOFade(0.0f,
                (PlayerCharacterManager.animationDisappearTime * GameBalance.Instance.GetAsf1Scale())).SetEase(Ease.OutQuad);
        }
        else
        {
            this.faceCanvasGroup.DOFade(0.0f,
                (PlayerCharacterManager.animationDisappearTime * GameBalance.Instance.GetAsf1Scale())).SetEase(Ease.OutQuad);
        }

        if (transitionType == StoryTransitionType.animationStoryDisappearToLeft || transitionType == StoryTransitionType.animationStoryDisappearToRight)
        {
            // Left keeps the coefficient at 1, so x moves by -80 with the default amount. Right
            // flips it to -1, so x moves by +80.
            int coefficientX = 1;
            if (transitionType == StoryTransitionType.animationStoryDisappearToRight)
            {
                coefficientX = -1;
            }

            // The target is computed from the current position, so calling this while an appear
            // slide is still running measures from mid-slide.
            this.rectTransform.DOAnchorPos(this.rectTransform.anchoredPosition + new Vector2((float)(-disappearTranslationAmount * coefficientX), -5.0f), (PlayerCharacterManager.animationDisappearTime * GameBalance.Instance.GetAsf1Scale())).SetEase(Ease.OutQuad);
            // Multiplies the current scale by the coefficient. For example, a body bounds height
            // of 1024 gives 0.985, so the avatar ends at 98.5 % of its size.
            this.rectTransform.DOScale(this.rectTransform.localScale * this.GetAnimationScaleCoefficient(), (PlayerCharacterManager.animationDisappearTime * GameBalance.Instance.GetAsf1Scale()));
        }

        // Only reached when there is no face canvas group. In that case both face images also fade
        // out, over a fixed 0.1 s that GameBalance does not scale.
        if (hideFace && null == this.faceCanvasGroup)
        {

            faceImageCur.DOFade(0.0f,
                0.1f);
            faceImagePrev.DOFade(0.0f,
                0.1f);
        }
    }

    /// <summary>
    /// Creates any frame timer that is still missing from the pool. Awake calls it so that Update's
    /// timer checks find all four timers set.
    /// </summary>
    private void CheckTimers()
    {
        if (null == this.animationTimer_Trinket)
        {
            this.animationTimer_Trinket = DecayingPoolItem.CreateDefaultEntry(true);
        }
        if (null == this.animationTimer_Hair)
        {
            this.animationTimer_Hair = DecayingPoolItem.CreateDefaultEntry(true);
        }
        if (null == this.animationTimer_Clothes)
        {
            this.animationTimer_Clothes = DecayingPoolItem.CreateDefaultEntry(true);
        }
        if (null == this.animationTimer_Overlay)
        {
            this.animationTimer_Overlay = DecayingPoolItem.CreateDefaultEntry(true);
        }
    }

    /// <summary>
    /// Static, so the chosen update path applies to every instance on its next update. Layers
    /// already drawn are not redrawn by this call.
    /// </summary>
    public static void SetCurrentAnthologyIndex(int anthologyIndex)
    {
        PlayerCharacterManager.currentAnthologyIndex = anthologyIndex;
    }

    /// <summary>
    /// Same duration that AnimateDisappearance uses, for callers that wait until the exit has
    /// finished.
    /// </summary>
    public static float GetAnimationDisappearTime()
    {
        return PlayerCharacterManager.animationDisappearTime * GameBalance.Instance.GetAsf1Scale();
    }

    /// <summary>
    /// Only hides. Passing true leaves every color and extension untouched, so showing the avatar
    /// again depends on a later update or emotion call setting alpha back to 1.
    /// </summary>
    public void SetVisibility(bool visible)
    {
        if (!visible)
        {
            this.bodyImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.faceImagePrev.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.clothesImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.hairImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.trinketImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.overlayImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            // Extensions are deactivated rather than faded, and nothing in this method reactivates
            // them.
            for (int i = 0; i < this.extensions.Count; i++)
            {
                this.extensions[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Null input is logged and ignored, so the current hair stays. Otherwise only the hair layer
    /// is rebuilt. On the V3 path, any partial update also rebuilds the whole layer chain.
    /// </summary>
    public void SetHairComponent(AssetAvatarComponent npcComponentHair)
    {
        if (null == npcComponentHair)
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.SetHairComponent() - input is null.");
            return;
        }

        this.npcHair = npcComponentHair;
        this.UpdateAvatarGraphicsV2(false, false, false, true, false, false);
    }

    /// <summary>
    /// Sets the faded group's alpha to 0 first so the fade always starts from invisible, then fades
    /// it in over the scaled appear time. Directional transitions first jump the root away and then
    /// tween it back, so the root ends where it started. Any other transition type only fades.
    /// </summary>
    public void AnimateAppearance(StoryTransitionType transitionType)
    {

        if (null == this.faceCanvasGroup)
        {
            this.bodyCanvasGroup.alpha = 0.0f;
            this.bodyCanvasGroup.DOFade(1.0f,
                (PlayerCharacterManager.animationAppearTime * GameBalance.Instance.GetAsf1Scale())).SetEase(Ease.OutQuad);
        }
        else
        {
            this.faceCanvasGroup.alpha = 0.0f;
            this.faceCanvasGroup.DOFade(1.0f,
                (PlayerCharacterManager.animationAppearTime * GameBalance.Instance.GetAsf1Scale())).SetEase(Ease.OutQuad);
        }

        // animationDefaultCached enters from the left: coefficient -1 jumps x by -40 and y by -5,
        // then the tween moves +40 and +5 back to the start. animationStoryAppearFromRight uses
        // +1: x jumps by +40 and slides back.
        if (transitionType == StoryTransitionType.animationDefaultCached || transitionType == StoryTransitionType.animationStoryAppearFromRight)
        {
            int coefficientX = -1;
            if (transitionType == StoryTransitionType.animationStoryAppearFromRight)
            {
                coefficientX = 1;
            }
            // The offset must happen before anchoredPosition is read for the tween target. In the
            // reverse order the root would come to rest 40 px away from its place.
            LayoutHelper.OffsetAnchoredPosition(this.rectTransform, appearTranslationAmount * coefficientX, -5);
            this.rectTransform.DOAnchorPos(
                this.rectTransform.anchoredPosition + new Vector2((float)(-appearTranslationAmount * coefficientX), 5.0f),
                (PlayerCharacterManager.animationAppearTime * GameBalance.Instance.GetAsf1Scale()))
                    .SetEase(Ease.OutQuad);
        }
        // The choice-meta variants use the same sideways slide without the 5 px vertical dip.
        if (transitionType == StoryTransitionType.animationChoiceMetaAppearFromLeft || transitionType == StoryTransitionType.animationChoiceMetaAppearFromRight)
        {
            int coefficientX = -1;
            if (transitionType == StoryTransitionType.animationChoiceMetaAppearFromRight)
            {
                coefficientX = 1;
            }

            LayoutHelper.OffsetAnchoredPosition(this.rectTransform, appearTranslationAmount * coefficientX, 0);
            this.rectTransform.DOAnchorPos(
                this.rectTransform.anchoredPosition + new Vector2((float)(-appearTranslationAmount * coefficientX), 0.0f),
                (PlayerCharacterManager.animationAppearTime * GameBalance.Instance.GetAsf1Scale())).SetEase(Ease.OutQuad);
        }
    }

    /// <summary>
    /// Second half of an appearDelayed SetEmotion. After setEmotionDelay seconds it applies the
    /// stored emotion with a fade. The emotion has already been mapped by CheckEmotionCrossovers,
    /// and mapping it again returns the same value.
    /// </summary>
    IEnumerator ChangeEmotionCoroutine(CharacterEmotion emotion)
    {
        yield return new WaitForSeconds(PlayerCharacterManager.setEmotionDelay);
        this.SetEmotion(emotion, AppearAnimation.appearImmediateFade, CharacterEmotion.neutral);
    }

    /// <summary>
    /// Takes every current bubble and clears dialogs at once, so the bubble that ShowDialog adds
    /// right after starting this coroutine is kept. Each taken bubble plays its disappear
    /// animation. All of them are destroyed after
    /// DialogPlayerCharacterManager.GetDisappearAnimationLength() seconds.
    /// </summary>
    IEnumerator DisappearDialogs()
    {
        List<GameObject> dialogsToRemove = new List<GameObject>();
        for (int i = 0; i < this.dialogs.Count; i++)
        {
            dialogsToRemove.Add(this.dialogs[i]);
        }
        this.dialogs.Clear();

        for (int i = 0; i < dialogsToRemove.Count; i++)
        {
            dialogsToRemove[i].GetComponent<DialogPlayerCharacterManager>().DisappearAnimation(AnimationPhase.animationDisappearCached);
        }

        yield return new WaitForSeconds(DialogPlayerCharacterManager.GetDisappearAnimationLength());

        for (int i = 0; i < dialogsToRemove.Count; i++)
        {
            Object.Destroy(dialogsToRemove[i]);
        }
    }


    /// <summary>
    /// Replaces any shown bubble with a new one built from prefabDialogAvatar under dialogPivot,
    /// and returns what the bubble's Initialize reports. The bubble starts at the body offsets when
    /// a side is set and a body exists. It then rises by half the body bounds height, by a vertical
    /// extra made of three parts, and by an aspect-ratio shift. The three parts are the given or
    /// prefab offset, a per-choice offset and a text-length offset.
    /// </summary>
    public bool ShowDialog(GameObject prefabDialogAvatar, DialogueStep dialogData, SafeCounter[] dialogText, int additionalOffsetY, AnimationPhase animationKind)
    {
        StartCoroutine(DisappearDialogs());

        GameObject dialogObject = Object.Instantiate(prefabDialogAvatar);

        dialogObject.transform.SetParent(this.dialogPivot.transform, false);
        if (this.side != TextAlignment.unset)
        {
            if (null != this.npcBody)
            {
                // The bubble's x is the negated scaled body offsetX times the integer side value,
                // and its y is the positive scaled offsetY. These are the opposite signs of the
                // body image placement, and no body x scale is applied here.
                LayoutHelper.SetAnchoredPosition(dialogObject.GetComponent<RectTransform>(), -DisplayTuning.ScaleBy07111(this.npcBody.offsetX) * (int)this.side, DisplayTuning.ScaleBy07111(this.npcBody.offsetY));
            }
        }

        LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(), 0.0f, this.npcBodyBounds_height / 2.0f);

        int baseOffsetY = 0;

        int overTextLengthOffsetY = 0;

        // Zero means the caller gave no offset, so the prefab's additionalDialogOffsetY is used. A
        // caller therefore cannot force a zero extra when the prefab sets one.
        if (additionalOffsetY == 0)
        {
            additionalOffsetY = dialogObject.GetComponent<DialogPlayerCharacterManager>().additionalDialogOffsetY;
        }

        // Any exception while computing offsets or in PreInitialize is logged. The bubble is still
        // placed, using the offsets computed before the failure.
        try
        {
            // Only choices beyond three raise the bubble. The step per extra choice with a small
            // font is 32 compact, 48 mid-sized and 64 otherwise; with a regular font it is 64, 96
            // and 128. Example: five choices, regular font, neither compact nor mid-sized gives
            // (5-3)*128 = 256.
            if (null != dialogData && null != (dialogData.Choices) && (dialogData.Choices.Count > 3))
            {
                if (dialogObject.GetComponent<DialogPlayerCharacterManager>().isSmallFont)
                {
                    if (dialogObject.GetComponent<DialogPlayerCharacterManager>().choicesAreCompact)
                    {
                        baseOffsetY = (dialogData.Choices.Count - 3) * 32;

                    }
                    else
                    {
                        if (dialogObject.GetComponent<DialogPlayerCharacterManager>().choicesAreMidSized)
                        {
                            baseOffsetY = (dialogData.Choices.Count - 3) * 48;
                        }
                        else
                        {
                            baseOffsetY = (dialogData.Choices.Count - 3) * 64;
                        }
                    }
                }
                else
                {

                    if (dialogObject.GetComponent<DialogPlayerCharacterManager>().choicesAreCompact)
                    {
                        baseOffsetY = (dialogData.Choices.Count - 3) * 64;
                    }
                    else
                    {
                        if (dialogObject.GetComponent<DialogPlayerCharacterManager>().choicesAreMidSized)
                        {
                            baseOffsetY = (dialogData.Choices.Count - 3) * 96;
                        }
                        else
                        {
                            baseOffsetY = (dialogData.Choices.Count - 3) * 128;
                        }
                    }
                }
            }

            // Must run before GetLocalizedTextLength, which reads the text this call prepares.
            dialogObject.GetComponent<DialogPlayerCharacterManager>().PreInitialize(dialogData);

            if (null != dialogData && null != dialogData.Choices)
            {
                int localizedLength = dialogObject.GetComponent<DialogPlayerCharacterManager>().GetLocalizedTextLength();

                // With no choices, a small font adds length/4 beyond 256 characters, so 300 gives
                // 75. A regular font adds length/2 beyond 160, so 200 gives 100.
                if (dialogData.Choices.Count == 0)
                {
                    if (dialogObject.GetComponent<DialogPlayerCharacterManager>().isSmallFont)
                    {
                        if (localizedLength > (64 * 4))
                        {
                            overTextLengthOffsetY = localizedLength / (2 * 2);
                        }
                    }
                    else
                    {
                        if (localizedLength > (40 * 4))
                        {
                            overTextLengthOffsetY = localizedLength / (2);
                        }
                    }
                }
                else
                {
                    // With choices the thresholds are lower. A small font adds length/2 beyond
                    // 128, so 200 gives 100; a regular font adds the full length beyond 64, so 80
                    // gives 80.
                    if (dialogObject.GetComponent<DialogPlayerCharacterManager>().isSmallFont)
                    {
                        if (localizedLength > (64 * 2))
                        {
                            overTextLengthOffsetY = localizedLength / (2);
                        }
                    }
                    else
                    {
                        if (localizedLength > (32 * 2))
                        {
                            overTextLengthOffsetY = localizedLength;
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // The default shift is 1.1 times maxCriticalAspectRatioOffset scaled by AspectPowerCurve,
        // plus the same vector scaled by PowerCurveL. A prefab override replaces the vector and
        // drops the 1.1 factor. The summed vertical extras are added in the same call, so the
        // bubble moves only once here.
        if (!dialogObject.GetComponent<DialogPlayerCharacterManager>().enableMaxCriticalAspectRatioOffsetOverride)
        {
            LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(), 1.1f * PlayerCharacterManager.maxCriticalAspectRatioOffset * DisplayTuning.AspectPowerCurve() + 1.1f * PlayerCharacterManager.maxCriticalAspectRatioOffset * DisplayTuning.PowerCurveL() + new Vector2(0.0f, (float)additionalOffsetY + (float)baseOffsetY + (float)overTextLengthOffsetY));
        }
        else
        {
            LayoutHelper.OffsetAnchoredPosition(dialogObject.GetComponent<RectTransform>(), dialogObject.GetComponent<DialogPlayerCharacterManager>().maxCriticalAspectRatioOffsetOverride * DisplayTuning.AspectPowerCurve() + dialogObject.GetComponent<DialogPlayerCharacterManager>().maxCriticalAspectRatioOffsetOverride * DisplayTuning.PowerCurveL() + new Vector2(0.0f, (float)additionalOffsetY + (float)baseOffsetY + (float)overTextLengthOffsetY));
        }

        // The bubble is initialized with the active story and the given text before its appear
        // animation starts. The animation therefore plays on a fully configured bubble.
        bool canBeChanged = dialogObject.GetComponent<DialogPlayerCharacterManager>().Initialize(dialogData, Account.Instance2.GetActiveStory2(-1), dialogText);

        dialogObject.GetComponent<DialogPlayerCharacterManager>().AppearAnimation(animationKind);
        // The bubble is added only after DisappearDialogs has taken the old list, so the next
        // ShowDialog call will remove it.
        this.dialogs.Add(dialogObject);

        return canBeChanged;
    }

    /// <summary>
    /// Replaces all extensions. Old ones are destroyed first, and ids that AssetLookup cannot
    /// resolve are skipped. Each extension found is cloned, anchored top-left under
    /// extensionsPivot, and offset by its scaled offsetX and negated scaled offsetY. A repeated id
    /// produces a repeated clone.
    /// </summary>
    public void InitializeExtensions(List<string> extensionIds)
    {
        this.DestroyPersonalisationExtensions();

        for (int j = 0; j < extensionIds.Count; j++)
        {
            AssetAvatarExtension extension = AssetLookup.FindAvatarExtension(extensionIds[j]);
            if (null != extension)
            {
                GameObject extensionComponent = GameObject.Instantiate(extension.gameObject);
                // The anchor is set before parenting. SetParent with false keeps local values, so
                // the anchor and the following position stay relative to the pivot.
                LayoutHelper.SetAnchor(extensionComponent.GetComponent<RectTransform>(), GridAlignment.TopLeft);
                extensionComponent.transform.SetParent(this.extensionsPivot.transform, false);
                LayoutHelper.SetAnchoredPosition(extensionComponent.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(extension.offsetX), -DisplayTuning.ScaleBy07111(extension.offsetY));
                this.extensions.Add(extensionComponent.GetComponent<AssetAvatarExtension>());
            }
        }
    }

    /// <summary>
    /// Caches state the rest of the class depends on: the timers for Update, the canvas group and
    /// rect transform for the tweens, and each layer's starting material. That material is restored
    /// whenever a part does not use a split-alpha instance.
    /// </summary>
    private void Awake()
    {
        this.CheckTimers();

        this.bodyCanvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        this.rectTransform = this.gameObject.GetComponent<RectTransform>();

        this.bodyMaterial = this.bodyImage.material;
        this.clothesMaterial = this.clothesImage.material;
        this.hairMaterial = this.hairImage.material;
        this.trinketMaterial = this.trinketImage.material;
        this.overlayMaterial = this.overlayImage.material;
    }

    /// <summary>
    /// Static, so the chosen face-fade behaviour applies to every instance's next SetEmotion call.
    /// </summary>
    public static void SetEmotionsSystemVersion(int emotionsSystemVersion)
    {
        PlayerCharacterManager.emotionsSystemVersion = emotionsSystemVersion;
    }

    /// <summary>
    /// Recomputes layer alphas from the doNotRender flags without touching sprites or order. Each
    /// present part is hidden when any other present part carries the matching flag, and shown
    /// otherwise. Layers whose part is absent keep their current alpha.
    /// </summary>
    public void ForceUpdateComponentsInterVisibility()
    {
        if (null != this.npcClothes)
        {
            if ((null != this.npcOverlay && this.npcOverlay.doNotRenderClothes)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderClothes)
                || (null != this.npcFace && this.npcFace.doNotRenderClothes)
                || (null != this.npcBody && this.npcBody.doNotRenderClothes)
                || (null != this.npcHair && this.npcHair.doNotRenderClothes))
            {
                this.clothesImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.clothesImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        if (null != this.npcHair)
        {
            if ((null != this.npcClothes && this.npcClothes.doNotRenderHair)
                || (null != this.npcOverlay && this.npcOverlay.doNotRenderHair)
                || (null != this.npcFace && this.npcFace.doNotRenderHair)
                || (null != this.npcBody && this.npcBody.doNotRenderHair)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderHair))
            {
                this.hairImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.hairImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        if (null != this.npcTrinket)
        {
            if ((null != this.npcClothes && this.npcClothes.doNotRenderTrinket)
                || (null != this.npcOverlay && this.npcOverlay.doNotRenderTrinket)
                || (null != this.npcFace && this.npcFace.doNotRenderTrinket)
                || (null != this.npcBody && this.npcBody.doNotRenderTrinket)
                || (null != this.npcHair && this.npcHair.doNotRenderTrinket))
            {
                this.trinketImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.trinketImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        if (null != this.npcOverlay)
        {
            if ((null != this.npcClothes && this.npcClothes.doNotRenderOverlay)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderOverlay)
                || (null != this.npcFace && this.npcFace.doNotRenderOverlay)
                || (null != this.npcBody && this.npcBody.doNotRenderOverlay)
                || (null != this.npcHair && this.npcHair.doNotRenderOverlay))
            {
                this.overlayImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.overlayImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        // The face is only ever hidden here. Making it visible again is left to SetEmotion or a
        // face update, because its visible alpha depends on the current emotion.
        if (null != this.npcFace)
        {
            if ((null != this.npcClothes && this.npcClothes.doNotRenderFace)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderFace)
                || (null != this.npcOverlay && this.npcOverlay.doNotRenderFace)
                || (null != this.npcBody && this.npcBody.doNotRenderFace)
                || (null != this.npcHair && this.npcHair.doNotRenderFace))
            {
                this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                this.faceImagePrev.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }

        if (null != this.npcBody)
        {
            if ((null != this.npcClothes && this.npcClothes.doNotRenderBody)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderBody)
                || (null != this.npcFace && this.npcFace.doNotRenderBody)
                || (null != this.npcOverlay && this.npcOverlay.doNotRenderBody)
                || (null != this.npcHair && this.npcHair.doNotRenderBody))
            {
                this.bodyImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.bodyImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Used when emotionsSystemVersion is 2. It waits half the change time (0.1 s with the default)
    /// so the new face starts appearing before the old one fades. Then it fades faceImagePrev over
    /// the full change time, but only if that image is still active.
    /// </summary>
    IEnumerator AnimatedEmotionDeusSet()
    {
        yield return new WaitForSeconds(PlayerCharacterManager.animatedEmotionChangeTime / 2.0f);
        if (null != this.faceImagePrev)
        {
            if (this.faceImagePrev.gameObject.activeSelf)
            {
                this.faceImagePrev.DOFade(0.0f,
                    PlayerCharacterManager.animatedEmotionChangeTime);
            }
        }
    }

    /// <summary>
    /// Null input is logged and ignored, so the current trinket stays. Otherwise only the trinket
    /// layer is rebuilt, which on the V2 path includes its dependency on the current clothes.
    /// </summary>
    public void SetTrinketComponent(AssetAvatarComponent npcComponentTrinket)
    {
        if (null == npcComponentTrinket)
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.SetTrinketComponent() - input is null.");
            return;
        }

        this.npcTrinket = npcComponentTrinket;
        this.UpdateAvatarGraphicsV2(false, false, false, false, true, false);
    }

    /// <summary>
    /// Maps a requested emotion onto one the face provides. An exact match returns at once.
    /// Otherwise paired emotions stand in for each other: smile and laugh, fear and surprise,
    /// sadness and disappointment. Any other case, including no face, gives neutral. Example: a
    /// face with only neutral and laugh returns laugh when asked for smile, and neutral when asked
    /// for fear.
    /// </summary>
    private CharacterEmotion CheckEmotionCrossovers(CharacterEmotion emotion)
    {
        if (null != this.npcFace)
        {
            bool hasSmile = false;
            bool hasLaugh = false;
            bool hasFear = false;
            bool hasSurprise = false;
            bool hasSadness = false;
            bool hasDisappointment = false;

            // Because of the early return, the flags only matter once the whole list has been
            // scanned without an exact match.
            for (int i = 0; i < this.npcFace.emotions.Count; i++)
            {
                if (this.npcFace.emotions[i].type == emotion)
                {
                    return emotion;
                }

                if (this.npcFace.emotions[i].type == CharacterEmotion.smile)
                {
                    hasSmile = true;
                }
                else if (this.npcFace.emotions[i].type == CharacterEmotion.laugh)
                {
                    hasLaugh = true;
                }
                else if (this.npcFace.emotions[i].type == CharacterEmotion.fear)
                {
                    hasFear = true;
                }
                else if (this.npcFace.emotions[i].type == CharacterEmotion.surprise)
                {
                    hasSurprise = true;
                }
                else if (this.npcFace.emotions[i].type == CharacterEmotion.sadness)
                {
                    hasSadness = true;
                }
                else if (this.npcFace.emotions[i].type == CharacterEmotion.disappointment)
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
        }

        return CharacterEmotion.neutral;
    }

    /// <summary>
    /// Replaces all six parts at once, any of which may be null, and rebuilds every layer. Side and
    /// the optional face canvas group are stored before the update, because body placement reads
    /// the side and later fades read the group.
    /// </summary>
    public void InitializeFromComponents(AssetAvatarComponent npcComponentBody,
        AssetAvatarComponent npcComponentHair,
        AssetAvatarComponent npcComponentClothes,
        AssetAvatarComponent npcComponentFace,
        AssetAvatarComponent npcComponentTrinket,
        AssetAvatarComponent npcComponentOverlay,
        TextAlignment partySide,
        CanvasGroup optionalCanvasGroup = null)
    {
        this.npcBody = npcComponentBody;
        this.npcHair = npcComponentHair;
        this.npcClothes = npcComponentClothes;
        this.npcFace = npcComponentFace;
        this.npcTrinket = npcComponentTrinket;
        this.npcOverlay = npcComponentOverlay;
        this.faceCanvasGroup = optionalCanvasGroup;
        this.side = partySide;

        this.UpdateAvatarGraphicsV2(true, true, true, true, true, true);
    }

    /// <summary>
    /// Uses the body bounds height, which is zero unless split-alpha applies. A height of 0 gives
    /// 0.97, 1024 gives 0.985, and 2048 or more gives 1.0. Negative heights count by their absolute
    /// value.
    /// </summary>
    public float GetAnimationScaleCoefficient()
    {
        float coefficient = Mathf.Abs(this.npcBodyBounds_height) / 2048.0f;
        coefficient = Mathf.Clamp01(coefficient);
        return Mathf.Lerp(0.97f, 1.0f, coefficient);
    }

    /// <summary>
    /// Applies changed parts like the V2 path, but orders layers through the linked chain. When the
    /// order may change, it resets sibling order, rebuilds the chain from object names, moves each
    /// present part's node after the layer its hierarchyPosition names, and writes the chain back
    /// as sibling indices. Exceptions propagate to UpdateAvatarGraphicsV2, which then runs its own
    /// path.
    /// </summary>
    private void UpdateAvatarGraphicsV3(
        bool bodyChanged,
        bool faceChanged,
        bool clothesChanged,
        bool hairChanged,
        bool trinketChanged,
        bool overlayChanged)
    {
        bool hierarchyChanged = false;
        // Any partial update counts as a hierarchy change, so the single-part setters always
        // rebuild the chain. A full update rebuilds it only when the clothes, hair, trinket or
        // overlay asks for a non-default position.
        if (!bodyChanged || !faceChanged || !clothesChanged || !hairChanged || !trinketChanged || !overlayChanged)
        {
            hierarchyChanged = true;
        }
        else if (null != this.npcClothes && this.npcClothes.hierarchyPosition != AvatarLayerOrder.unchanged)
        {
            hierarchyChanged = true;
        }
        else if (null != this.npcHair && this.npcHair.hierarchyPosition != AvatarLayerOrder.unchanged)
        {
            hierarchyChanged = true;
        }
        else if (null != this.npcTrinket && this.npcTrinket.hierarchyPosition != AvatarLayerOrder.unchanged)
        {
            hierarchyChanged = true;
        }
        else if (null != this.npcOverlay && this.npcOverlay.hierarchyPosition != AvatarLayerOrder.unchanged)
        {
            hierarchyChanged = true;
        }

        // Reset must come before BuildComponentsLinks, which reads names in list order, and before
        // UpdateComponentLink, which relies on the fresh default chain.
        if (hierarchyChanged)
        {
            this.ResetComponentsHierarchy();
            this.BuildComponentsLinks();
        }

        if (bodyChanged)
        {
            if (null != this.npcBody)
            {
                // With a side set, the body image gets the scaled offsetX times the side value
                // times its own x scale, and the negated scaled offsetY. It is then moved 1 px
                // lower in every case.
                if (this.side != TextAlignment.unset)
                {
                    LayoutHelper.SetAnchoredPosition(this.bodyImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcBody.offsetX) * (int)this.side * this.bodyImage.GetComponent<RectTransform>().localScale.x, -DisplayTuning.ScaleBy07111(this.npcBody.offsetY));
                }
                LayoutHelper.OffsetAnchoredPosition(this.bodyImage.GetComponent<RectTransform>(), 0, -1);
                this.bodyImage.sprite = this.npcBody.sprite;

                // Split alpha applies only on the default display tag. Screens taller than 1200
                // use the part's HD flag and others its SD flag. When the part has no
                // spriteEtc1Alpha, or its flag is off, the material cached in Awake is restored.
                if (null != this.npcBody.spriteEtc1Alpha
                    && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcBody.spriteEtc1AlphaApplyToDefHD)
                    || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcBody.spriteEtc1AlphaApplyToDefSD)))
                {
                    this.bodyImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                    this.materialsReferences.Add(this.bodyImage.material);
                    this.bodyImage.material.SetTexture("_AlphaTex", this.npcBody.spriteEtc1Alpha.texture);
                    this.materialImages.Add(this.bodyImage);
                    // Bounds are the scaled sprite texture size minus the scaled
                    // spriteEtc1AlphaOriginal size. This is the only place they become non-zero.
                    this.npcBodyBounds_width = DisplayTuning.ScaleIfTallBy07111(this.bodyImage.sprite.texture.width) - DisplayTuning.ScaleBy07111(this.npcBody.spriteEtc1AlphaOriginalWidth);
                    this.npcBodyBounds_height = DisplayTuning.ScaleIfTallBy07111(this.bodyImage.sprite.texture.height) - DisplayTuning.ScaleBy07111(this.npcBody.spriteEtc1AlphaOriginalHeight);
                }
                else
                {
                    this.bodyImage.material = this.bodyMaterial;
                    this.npcBodyBounds_width = 0;
                    this.npcBodyBounds_height = 0;
                }

                // Native size is taken after the sprite and material are set, so the image matches
                // the new sprite.
                this.bodyImage.SetNativeSize();
                if ((null != this.npcOverlay && this.npcOverlay.doNotRenderBody)
                    || (null != this.npcTrinket && this.npcTrinket.doNotRenderBody)
                    || (null != this.npcFace && this.npcFace.doNotRenderBody)
                    || (null != this.npcClothes && this.npcClothes.doNotRenderBody)
                    || (null != this.npcHair && this.npcHair.doNotRenderBody))
                {
                    this.bodyImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                else
                {
                    this.bodyImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }

                // Root moves for the body. Left shifts the whole avatar down by the bounds height.
                // Unset moves it by the change in offsetWhenCentered since the last body, plus
                // half the bounds width and minus the bounds height. Example with zero bounds:
                // base (0,0) and a body at (30,10) moves the root by (30,10); a following body at
                // (20,10) moves it by (-10,0).
                if ((this.side == TextAlignment.left))
                {
                    LayoutHelper.OffsetAnchoredPosition(this.gameObject.GetComponent<RectTransform>(), 0.0f, -this.npcBodyBounds_height);
                }
                else if ((this.side == TextAlignment.unset))
                {
                    LayoutHelper.OffsetAnchoredPosition(this.gameObject.GetComponent<RectTransform>(), this.npcBody.offsetWhenCenteredX - this.baseComponentsOffsetX + this.npcBodyBounds_width * 1.0f / 2.0f, this.npcBody.offsetWhenCenteredY - this.baseComponentsOffsetY - this.npcBodyBounds_height);
                    this.baseComponentsOffsetX = this.npcBody.offsetWhenCenteredX;
                    this.baseComponentsOffsetY = this.npcBody.offsetWhenCenteredY;
                }
            }
        }

        if (clothesChanged)
        {
            if (null != this.npcClothes)
            {
                // When the part has frames, its own entry comes first if
                // useAvatarComponentSpriteAsFirstFrame is set, followed by the frames in order.
                // Example: the flag set and two frames give three entries. A part without frames
                // leaves the list empty, so Update never animates it even with the flag set.
                this.clothesFrames.Clear();
                if (this.npcClothes.frames.Count > 0)
                {
                    if (this.npcClothes.useAvatarComponentSpriteAsFirstFrame)
                    {
                        this.clothesFrames.Add(this.npcClothes);
                    }
                    for (int i = 0; i < this.npcClothes.frames.Count; i++)
                    {
                        this.clothesFrames.Add(this.npcClothes.frames[i]);
                    }
                }


                LayoutHelper.SetAnchoredPosition(this.clothesImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcClothes.offsetX), -DisplayTuning.ScaleBy07111(this.npcClothes.offsetY));
                this.clothesImage.sprite = this.npcClothes.sprite;

                if (null != this.npcClothes.spriteEtc1Alpha
                    && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcClothes.spriteEtc1AlphaApplyToDefHD)
                    || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcClothes.spriteEtc1AlphaApplyToDefSD)))
                {
                    this.clothesImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                    this.materialsReferences.Add(this.clothesImage.material);
                    this.clothesImage.material.SetTexture("_AlphaTex", this.npcClothes.spriteEtc1Alpha.texture);
                    this.materialImages.Add(this.clothesImage);
                }
                else
                {
                    this.clothesImage.material = this.clothesMaterial;
                }

                this.clothesImage.SetNativeSize();

                if ((null != this.npcOverlay && this.npcOverlay.doNotRenderClothes)
                    || (null != this.npcTrinket && this.npcTrinket.doNotRenderClothes)
                    || (null != this.npcFace && this.npcFace.doNotRenderClothes)
                    || (null != this.npcBody && this.npcBody.doNotRenderClothes)
                    || (null != this.npcHair && this.npcHair.doNotRenderClothes))
                {
                    this.clothesImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                else
                {
                    this.clothesImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
        }

        // Link moves are applied in the order clothes, hair, trinket, overlay, whether or not that
        // part changed. A later move can therefore reposition nodes placed by an earlier one.
        if (null != this.npcClothes && hierarchyChanged)
        {
            this.UpdateComponentLink(AvatarPartSlot.clothes, this.npcClothes.hierarchyPosition, this.npcClothes);
        }

        if (hairChanged)
        {
            if (null != this.npcHair)
            {
                this.hairFrames.Clear();
                if (this.npcHair.frames.Count > 0)
                {
                    if (this.npcHair.useAvatarComponentSpriteAsFirstFrame)
                    {
                        this.hairFrames.Add(this.npcHair);
                    }
                    for (int i = 0; i < this.npcHair.frames.Count; i++)
                    {
                        this.hairFrames.Add(this.npcHair.frames[i]);
                    }
                }

                LayoutHelper.SetAnchoredPosition(this.hairImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcHair.offsetX), -DisplayTuning.ScaleBy07111(this.npcHair.offsetY));
                this.hairImage.sprite = this.npcHair.sprite;

                if (null != this.npcHair.spriteEtc1Alpha
                    && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcHair.spriteEtc1AlphaApplyToDefHD)
                    || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcHair.spriteEtc1AlphaApplyToDefSD)))
                {
                    this.hairImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                    this.materialsReferences.Add(this.hairImage.material);
                    this.hairImage.material.SetTexture("_AlphaTex", this.npcHair.spriteEtc1Alpha.texture);
                    this.materialImages.Add(this.hairImage);
                }
                else
                {
                    this.hairImage.material = this.hairMaterial;
                }

                this.hairImage.SetNativeSize();
                if ((null != this.npcClothes && this.npcClothes.doNotRenderHair)
                    || (null != this.npcOverlay && this.npcOverlay.doNotRenderHair)
                    || (null != this.npcBody && this.npcBody.doNotRenderHair)
                    || (null != this.npcFace && this.npcFace.doNotRenderHair)
                    || (null != this.npcTrinket && this.npcTrinket.doNotRenderHair))
                {
                    this.hairImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                else
                {
                    this.hairImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
        }

        if (null != this.npcHair && hierarchyChanged)
        {
            this.UpdateComponentLink(AvatarPartSlot.hair, this.npcHair.hierarchyPosition, this.npcHair);
        }

        if (faceChanged)
        {
            if (null != this.npcFace)
            {
                // The face resets to an empty, transparent pair of images. Only a face whose
                // neutral differs from the body shows its neutral sprite at once; otherwise
                // nothing shows until SetEmotion picks a sprite.
                LayoutHelper.SetAnchoredPosition(this.faceImageCur.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcFace.offsetX), -DisplayTuning.ScaleBy07111(this.npcFace.offsetY));
                this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                this.faceImageCur.sprite = null;

                this.faceImagePrev.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                this.faceImagePrev.sprite = null;

                if (this.npcFace.neutralEmotionIsDifferentFromBody)
                {
                    for (int j = 0; j < this.npcFace.emotions.Count; j++)
                    {
                        if (this.npcFace.emotions[j].type == CharacterEmotion.neutral)
                        {
                            this.faceImageCur.sprite = this.npcFace.emotions[j].sprite;
                            this.faceImageCur.SetNativeSize();

                            this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                            break;
                        }
                    }
                }

                LayoutHelper.SetAnchoredPosition(this.faceImagePrev.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcFace.offsetX), -DisplayTuning.ScaleBy07111(this.npcFace.offsetY));
                // This check can hide the neutral face again when another part forbids the face.
                if ((null != this.npcOverlay && this.npcOverlay.doNotRenderFace)
                    || (null != this.npcTrinket && this.npcTrinket.doNotRenderFace)
                    || (null != this.npcBody && this.npcBody.doNotRenderFace)
                    || (null != this.npcClothes && this.npcClothes.doNotRenderFace)
                    || (null != this.npcHair && this.npcHair.doNotRenderFace))
                {
                    this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    this.faceImagePrev.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }

                // The previous-face image stays inactive until SetEmotion needs it for a
                // cross-fade.
                this.faceImagePrev.gameObject.SetActive(false);
            }
        }

        if (trinketChanged)
        {
            if (null != this.npcTrinket)
            {
                this.trinketFrames.Clear();
                if (this.npcTrinket.frames.Count > 0)
                {
                    if (this.npcTrinket.useAvatarComponentSpriteAsFirstFrame)
                    {
                        this.trinketFrames.Add(this.npcTrinket);
                    }
                    for (int i = 0; i < this.npcTrinket.frames.Count; i++)
                    {
                        this.trinketFrames.Add(this.npcTrinket.frames[i]);
                    }
                }

                LayoutHelper.SetAnchoredPosition(this.trinketImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcTrinket.offsetX), -DisplayTuning.ScaleBy07111(this.npcTrinket.offsetY));
                this.trinketImage.sprite = this.npcTrinket.sprite;
                if (null != this.npcTrinket.spriteEtc1Alpha
                    && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcTrinket.spriteEtc1AlphaApplyToDefHD)
                    || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcTrinket.spriteEtc1AlphaApplyToDefSD)))
                {
                    this.trinketImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                    this.materialsReferences.Add(this.trinketImage.material);
                    this.trinketImage.material.SetTexture("_AlphaTex", this.npcTrinket.spriteEtc1Alpha.texture);
                    this.materialImages.Add(this.trinketImage);
                }
                else
                {
                    this.trinketImage.material = this.trinketMaterial;
                }

                this.trinketImage.SetNativeSize();
                if ((null != this.npcClothes && this.npcClothes.doNotRenderTrinket)
                    || (null != this.npcOverlay && this.npcOverlay.doNotRenderTrinket)
                    || (null != this.npcFace && this.npcFace.doNotRenderTrinket)
                    || (null != this.npcBody && this.npcBody.doNotRenderTrinket)
                    || (null != this.npcHair && this.npcHair.doNotRenderTrinket))
                {
                    this.trinketImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                else
                {
                    this.trinketImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
        }

        if (null != this.npcTrinket && hierarchyChanged)
        {
            this.UpdateComponentLink(AvatarPartSlot.trinket, this.npcTrinket.hierarchyPosition, this.npcTrinket);
        }

        if (overlayChanged)
        {
            if (null != this.npcOverlay)
            {
                this.overlayFrames.Clear();
                if (this.npcOverlay.frames.Count > 0)
                {
                    if (this.npcOverlay.useAvatarComponentSpriteAsFirstFrame)
                    {
                        this.overlayFrames.Add(this.npcOverlay);
                    }
                    for (int i = 0; i < this.npcOverlay.frames.Count; i++)
                    {
                        this.overlayFrames.Add(this.npcOverlay.frames[i]);
                    }
                }

                LayoutHelper.SetAnchoredPosition(this.overlayImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcOverlay.offsetX), -DisplayTuning.ScaleBy07111(this.npcOverlay.offsetY));
                this.overlayImage.sprite = this.npcOverlay.sprite;

                if (null != this.npcOverlay.spriteEtc1Alpha
                    && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcOverlay.spriteEtc1AlphaApplyToDefHD)
                    || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcOverlay.spriteEtc1AlphaApplyToDefSD)))
                {
                    this.overlayImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                    this.materialsReferences.Add(this.overlayImage.material);
                    this.overlayImage.material.SetTexture("_AlphaTex", this.npcOverlay.spriteEtc1Alpha.texture);
                    this.materialImages.Add(this.overlayImage);
                }
                else
                {
                    this.overlayImage.material = this.overlayMaterial;
                }

                this.overlayImage.SetNativeSize();
                if ((null != this.npcClothes && this.npcClothes.doNotRenderOverlay)
                    || (null != this.npcTrinket && this.npcTrinket.doNotRenderOverlay)
                    || (null != this.npcFace && this.npcFace.doNotRenderOverlay)
                    || (null != this.npcBody && this.npcBody.doNotRenderOverlay)
                    || (null != this.npcHair && this.npcHair.doNotRenderOverlay))
                {
                    this.overlayImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
                else
                {
                    this.overlayImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
        }

        if (null != this.npcOverlay && hierarchyChanged)
        {
            this.UpdateComponentLink(AvatarPartSlot.overlay, this.npcOverlay.hierarchyPosition, this.npcOverlay);
        }

        // Writes the rearranged chain back into sibling order; it runs last so every link move
        // above is included.
        if (hierarchyChanged)
        {
            this.UpdateComponentsHierarchyBasedOnComponentsLinks();
        }
    }

    /// <summary>
    /// Turns componentsHierarchy names into a doubly linked chain of slots, in list order, by
    /// lowercase substring: faceprev gives the body slot and facecur the face slot, followed by
    /// trinket, clothes, hair and overlay. The first name that matches none of them ends the chain,
    /// so only the leading run of recognised objects is linked. A new list is built on every call.
    /// </summary>
    private void BuildComponentsLinks()
    {
        LinkedNode previousLink = null;
        this.componentsLinks = new List<LinkedNode>();

        for (int i = 0; i < this.componentsHierarchy.Count; i++)
        {
            // previousLink is the last node added before this object; it is read from the second
            // object onward and links the new node behind it.
            if (i > 0)
            {
                previousLink = this.componentsLinks[this.componentsLinks.Count - 1];
            }

            bool stop = false;
            string componentName = this.componentsHierarchy[i].name.ToLower();
            if (componentName.Contains("faceprev"))
            {
                this.componentsLinks.Add(new LinkedNode());
                this.componentsLinks[this.componentsLinks.Count - 1].Item = AvatarPartSlot.body;
            }
            else if (componentName.Contains("facecur"))
            {
                this.componentsLinks.Add(new LinkedNode());
                this.componentsLinks[this.componentsLinks.Count - 1].Item = AvatarPartSlot.face;
            }
            else if (componentName.Contains("trinket"))
            {
                this.componentsLinks.Add(new LinkedNode());
                this.componentsLinks[this.componentsLinks.Count - 1].Item = AvatarPartSlot.trinket;
            }
            else if (componentName.Contains("clothes"))
            {
                this.componentsLinks.Add(new LinkedNode());
                this.componentsLinks[this.componentsLinks.Count - 1].Item = AvatarPartSlot.clothes;
            }
            else if (componentName.Contains("hair"))
            {
                this.componentsLinks.Add(new LinkedNode());
                this.componentsLinks[this.componentsLinks.Count - 1].Item = AvatarPartSlot.hair;
            }
            else if (componentName.Contains("overlay"))
            {
                this.componentsLinks.Add(new LinkedNode());
                this.componentsLinks[this.componentsLinks.Count - 1].Item = AvatarPartSlot.overlay;
            }
            else
            {
                stop = true;
            }

            if (stop)
            {
                break;
            }

            if (null != previousLink)
            {
                this.componentsLinks[this.componentsLinks.Count - 1].Previous = previousLink;
                previousLink.Next = this.componentsLinks[this.componentsLinks.Count - 1];
            }
        }
    }

    /// <summary>
    /// Moves the slot's node so it sits directly after the node named by hierarchyPosition.
    /// afterBodyAndFace anchors on face, and the other positions anchor on trinket, clothes, hair
    /// or overlay. Example: the chain face, trinket, clothes, hair with hair set to afterTrinket
    /// becomes face, trinket, hair, clothes. Only Next and Previous change; componentsLinks keeps
    /// its list order.
    /// </summary>
    private void UpdateComponentLink(AvatarPartSlot slot, AvatarLayerOrder hierarchyPosition, AssetAvatarComponent component)
    {
        if (hierarchyPosition == AvatarLayerOrder.unchanged)
        {
            return;
        }

        // A position that names the slot itself cannot be satisfied, so it is logged and ignored.
        if ((slot == AvatarPartSlot.body && hierarchyPosition == AvatarLayerOrder.afterBodyAndFace)
            || (slot == AvatarPartSlot.face && hierarchyPosition == AvatarLayerOrder.afterBodyAndFace)
            || (slot == AvatarPartSlot.trinket && hierarchyPosition == AvatarLayerOrder.afterTrinket)
            || (slot == AvatarPartSlot.clothes && hierarchyPosition == AvatarLayerOrder.afterClothes)
            || (slot == AvatarPartSlot.hair && hierarchyPosition == AvatarLayerOrder.afterHair)
            || (slot == AvatarPartSlot.overlay && hierarchyPosition == AvatarLayerOrder.afterOverlay))
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.UpdateComponentLink() - invalid custom hierarchy for " + component.id + ", " + slot.ToString() + "/" + hierarchyPosition.ToString());
            return;
        }

        // Returns early for four pairs that are already adjacent: trinket after face, clothes
        // after trinket, hair after clothes and overlay after hair.
        for (int i = 0; i < this.componentsLinks.Count; i++)
        {
            LinkedNode link = this.componentsLinks[i];
            if (null != link && null != link.Next)
            {
                if ((link.Item == AvatarPartSlot.face && hierarchyPosition == AvatarLayerOrder.afterBodyAndFace && slot == AvatarPartSlot.trinket && link.Next.Item == AvatarPartSlot.trinket)
                    || (link.Item == AvatarPartSlot.trinket && hierarchyPosition == AvatarLayerOrder.afterTrinket && slot == AvatarPartSlot.clothes && link.Next.Item == AvatarPartSlot.clothes)
                    || (link.Item == AvatarPartSlot.clothes && hierarchyPosition == AvatarLayerOrder.afterClothes && slot == AvatarPartSlot.hair && link.Next.Item == AvatarPartSlot.hair)
                    || (link.Item == AvatarPartSlot.hair && hierarchyPosition == AvatarLayerOrder.afterHair && slot == AvatarPartSlot.overlay && link.Next.Item == AvatarPartSlot.overlay))
                {
                    GameUtils.LogDebugIfEnabled("PlayerCharacterManager.UpdateComponentLink() - skipping updating custom hierarchy for " + component.id + ", because it is already set for " + slot.ToString() + "/" + hierarchyPosition.ToString());
                    return;
                }
            }
        }

        LinkedNode componentLink = null;
        for (int i = 0; i < this.componentsLinks.Count; i++)
        {
            if (this.componentsLinks[i].Item == slot)
            {
                componentLink = this.componentsLinks[i];
                break;
            }
        }

        // A slot with no node, for example one outside the leading run of recognised names, cannot
        // be moved and is only logged.
        if (null == componentLink)
        {
            GameUtils.LogDebugIfOn("PlayerCharacterManager.UpdateComponentLink() - componentLink is null.");
            return;
        }

        // Visits every node whose slot is the anchor; the loop does not stop after a move.
        for (int i = 0; i < this.componentsLinks.Count; i++)
        {
            AvatarPartSlot item = this.componentsLinks[i].Item;
            if ((item == AvatarPartSlot.face && hierarchyPosition == AvatarLayerOrder.afterBodyAndFace)
                || (item == AvatarPartSlot.trinket && hierarchyPosition == AvatarLayerOrder.afterTrinket)
                || (item == AvatarPartSlot.clothes && hierarchyPosition == AvatarLayerOrder.afterClothes)
                || (item == AvatarPartSlot.hair && hierarchyPosition == AvatarLayerOrder.afterHair)
                || (item == AvatarPartSlot.overlay && hierarchyPosition == AvatarLayerOrder.afterOverlay))
            {
                LinkedNode nextLink = this.componentsLinks[i].Next;
                if (nextLink == componentLink)
                {
                    GameUtils.LogDebugIfEnabled("PlayerCharacterManager.UpdateComponentLink() - skipping updating custom hierarchy for " + component.id + ", because it's hierarchy is already as needed:" + hierarchyPosition.ToString());
                    return;
                }

                // The node is unlinked first. A node at either end of the chain only logs its
                // missing neighbour.
                if (null != componentLink.Previous)
                {
                    componentLink.Previous.Next = componentLink.Next;
                }
                else
                {
                    GameUtils.LogDebugIfEnabled("PlayerCharacterManager.UpdateComponentLink() - componentsLinks[i].prev is null");
                }

                if (null != componentLink.Next)
                {
                    componentLink.Next.Previous = componentLink.Previous;
                }
                else
                {
                    GameUtils.LogDebugIfEnabled("PlayerCharacterManager.UpdateComponentLink() - componentsLinks[i].next is null");
                }

                // The node is then spliced between the anchor and the anchor's old next node, and
                // all four pointers are updated.
                this.componentsLinks[i].Next = componentLink;
                componentLink.Next = nextLink;
                if (null != nextLink)
                {
                    nextLink.Previous = componentLink;
                }
                else
                {
                    GameUtils.LogDebugIfEnabled("PlayerCharacterManager.UpdateComponentLink() - pt1 is null");
                }
                componentLink.Previous = this.componentsLinks[i];
            }
        }
    }

    /// <summary>
    /// Null input is logged and ignored, so the current face stays. Otherwise the face images are
    /// reset, and SetEmotion must run to show anything other than a differing neutral.
    /// </summary>
    public void SetFaceComponent(AssetAvatarComponent npcComponentFace)
    {
        if (null == npcComponentFace)
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.SetFaceComponent() - input is null.");
            return;
        }

        this.npcFace = npcComponentFace;
        this.UpdateAvatarGraphicsV2(false, true, false, false, false, false);
    }

    /// <summary>
    /// Null input is logged and ignored, so the current clothes stay. Otherwise only the clothes
    /// layer is rebuilt; a trinket that depends on clothes is not recomputed by this call.
    /// </summary>
    public void SetClothesComponent(AssetAvatarComponent npcComponentClothes)
    {
        if (null == npcComponentClothes)
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.SetClothesComponent() - input is null.");
            return;
        }

        this.npcClothes = npcComponentClothes;
        this.UpdateAvatarGraphicsV2(false, false, true, false, false, false);
    }

    /// <summary>
    /// Releases everything this component allocated or references. Timers go back to the pool and
    /// are nulled. Tweens on the canvas group, root and face images are killed without completing.
    /// Bubbles and extensions are destroyed, and materials are detached from their images before
    /// the instances are destroyed.
    /// </summary>
    private void OnDestroy()
    {
        DecayingPoolItem.ReleaseInstance(this.animationTimer_Trinket);
        this.animationTimer_Trinket = null;
        DecayingPoolItem.ReleaseInstance(this.animationTimer_Overlay);
        this.animationTimer_Overlay = null;
        DecayingPoolItem.ReleaseInstance(this.animationTimer_Hair);
        this.animationTimer_Hair = null;
        DecayingPoolItem.ReleaseInstance(this.animationTimer_Clothes);
        this.animationTimer_Clothes = null;

        this.npcBody = null;
        this.npcHair = null;
        this.npcClothes = null;
        this.npcFace = null;
        this.npcTrinket = null;
        this.npcOverlay = null;

        this.bodyImage.sprite = null;
        this.faceImagePrev.sprite = null;
        this.faceImageCur.sprite = null;
        this.clothesImage.sprite = null;
        this.hairImage.sprite = null;
        this.trinketImage.sprite = null;
        this.overlayImage.sprite = null;

        for (int i = 0; i < this.dialogs.Count; i++)
        {
            Object.Destroy(this.dialogs[i]);
        }
        this.dialogs.Clear();

        this.DestroyPersonalisationExtensions();

        // DOKill(false) stops these tweens where they are instead of jumping them to their end
        // values.
        this.bodyCanvasGroup.DOKill(false);
        this.rectTransform.DOKill(false);
        this.faceImageCur.DOKill(false);
        this.faceImagePrev.DOKill(false);

        // Each image's material is cleared before the instances are destroyed, so no image keeps a
        // reference to a destroyed material.
        for (int i = 0; i < this.materialImages.Count; i++)
        {
            this.materialImages[i].material = null;
        }
        this.materialImages.Clear();

        for (int i = 0; i < this.materialsReferences.Count; i++)
        {
            Object.Destroy(this.materialsReferences[i]);
        }
        this.materialsReferences.Clear();

        this.bodyMaterial = null;
        this.clothesMaterial = null;
        this.hairMaterial = null;
        this.trinketMaterial = null;
        this.overlayMaterial = null;

        this.hairFrames.Clear();
        this.overlayFrames.Clear();
        this.clothesFrames.Clear();
        this.trinketFrames.Clear();
    }

    /// <summary>
    /// Applies changed parts and keeps layer order through componentsHierarchyDepth. For the
    /// anthology indices listed below it tries V3 first and returns if that succeeds; an exception
    /// there is logged and this path runs instead. A flagged, present part gets its sprite,
    /// position, frames, material, native size, alpha and any custom sibling index. Otherwise its
    /// layer is moved back to its recorded depth, if one exists.
    /// </summary>
    private void UpdateAvatarGraphicsV2(
        bool bodyChanged,
        bool faceChanged,
        bool clothesChanged,
        bool hairChanged,
        bool trinketChanged,
        bool overlayChanged)
    {
        if (currentAnthologyIndex == 25
            || currentAnthologyIndex == 28
            || currentAnthologyIndex == 29
            || currentAnthologyIndex >= 35)
        {
            try
            {
                this.UpdateAvatarGraphicsV3(
                    bodyChanged,
                    faceChanged,
                    clothesChanged,
                    hairChanged,
                    trinketChanged,
                    overlayChanged);

                return;
            }
            catch (System.Exception ex)
            {
                GameUtils.LogDebugIfOn("PlayerCharacterManager.UpdateAvatarGraphicsV2() - exception raised:" + ex.ToString());
            }
        }

        // From the second call on, sibling order is first reset to list order, so the depth
        // restores below always start from the same base.
        if (this.repeatCount > 0)
        {
            this.ResetComponentsHierarchy();
        }

        // On the first call an empty depth list gets one -1 per layer, meaning no depth has been
        // recorded yet.
        if (componentsHierarchyDepth.Count == 0)
        {
            for (int i = 0; i < componentsHierarchy.Count; i++)
            {
                componentsHierarchyDepth.Add(-1);
            }
        }
        this.repeatCount++;

        if (bodyChanged && null != this.npcBody)
        {
            if (this.side != TextAlignment.unset)
            {
                LayoutHelper.SetAnchoredPosition(this.bodyImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcBody.offsetX) * (int)this.side * this.bodyImage.GetComponent<RectTransform>().localScale.x, -DisplayTuning.ScaleBy07111(this.npcBody.offsetY));
            }
            LayoutHelper.OffsetAnchoredPosition(this.bodyImage.GetComponent<RectTransform>(), 0, -1);
            this.bodyImage.sprite = this.npcBody.sprite;

            if (null != this.npcBody.spriteEtc1Alpha
                && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcBody.spriteEtc1AlphaApplyToDefHD)
                || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcBody.spriteEtc1AlphaApplyToDefSD)))
            {
                this.bodyImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                this.materialsReferences.Add(this.bodyImage.material);
                this.bodyImage.material.SetTexture("_AlphaTex", this.npcBody.spriteEtc1Alpha.texture);
                this.materialImages.Add(this.bodyImage);
                this.npcBodyBounds_width = DisplayTuning.ScaleIfTallBy07111(this.bodyImage.sprite.texture.width) - DisplayTuning.ScaleBy07111(this.npcBody.spriteEtc1AlphaOriginalWidth);
                this.npcBodyBounds_height = DisplayTuning.ScaleIfTallBy07111(this.bodyImage.sprite.texture.height) - DisplayTuning.ScaleBy07111(this.npcBody.spriteEtc1AlphaOriginalHeight);
            }
            else
            {
                this.bodyImage.material = this.bodyMaterial;
                this.npcBodyBounds_width = 0;
                this.npcBodyBounds_height = 0;
            }

            this.bodyImage.SetNativeSize();
            if ((null != this.npcOverlay && this.npcOverlay.doNotRenderBody)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderBody)
                || (null != this.npcFace && this.npcFace.doNotRenderBody)
                || (null != this.npcClothes && this.npcClothes.doNotRenderBody)
                || (null != this.npcHair && this.npcHair.doNotRenderBody))
            {
                this.bodyImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.bodyImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            // Same root moves as in the V3 path: left moves the avatar down by the bounds height,
            // and unset moves it by the difference to the previous centered offsets.
            if ((this.side == TextAlignment.left))
            {
                LayoutHelper.OffsetAnchoredPosition(this.gameObject.GetComponent<RectTransform>(), 0.0f, -this.npcBodyBounds_height);
            }
            else if ((this.side == TextAlignment.unset))
            {
                LayoutHelper.OffsetAnchoredPosition(this.gameObject.GetComponent<RectTransform>(), this.npcBody.offsetWhenCenteredX - this.baseComponentsOffsetX + this.npcBodyBounds_width * 1.0f / 2.0f, this.npcBody.offsetWhenCenteredY - this.baseComponentsOffsetY - this.npcBodyBounds_height);
                this.baseComponentsOffsetX = this.npcBody.offsetWhenCenteredX;
                this.baseComponentsOffsetY = this.npcBody.offsetWhenCenteredY;
            }
        }
        else
        {
            // When the body is not being changed, it returns to its recorded depth if one exists.
            // This path records depths only for clothes, hair, trinket and overlay, so the body
            // and face have a depth only when the list already held one.
            for (int i = 0; i < this.componentsHierarchy.Count; i++)
            {
                if (this.componentsHierarchy[i] == this.bodyImage.gameObject)
                {
                    if (this.componentsHierarchyDepth[i] < 0)
                    {
                        break;
                    }
                    this.bodyImage.gameObject.transform.SetSiblingIndex(componentsHierarchyDepth[i]);
                    break;
                }
            }
        }

        if (clothesChanged && null != this.npcClothes)
        {
            this.clothesFrames.Clear();
            if (this.npcClothes.frames.Count > 0)
            {
                if (this.npcClothes.useAvatarComponentSpriteAsFirstFrame)
                {
                    this.clothesFrames.Add(this.npcClothes);
                }
                for (int i = 0; i < this.npcClothes.frames.Count; i++)
                {
                    this.clothesFrames.Add(this.npcClothes.frames[i]);
                }
            }


            LayoutHelper.SetAnchoredPosition(this.clothesImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcClothes.offsetX), -DisplayTuning.ScaleBy07111(this.npcClothes.offsetY));
            this.clothesImage.sprite = this.npcClothes.sprite;
            // A custom position sets the sibling index to the enum's integer value plus the part's
            // increment, plus one more for afterClothes and afterHair. The depth list stores the
            // enum value alone, and that plain value is what later restores use.
            if (this.npcClothes.hierarchyPosition != AvatarLayerOrder.unchanged)
            {
                if (this.npcClothes.hierarchyPosition == AvatarLayerOrder.afterClothes
                    || this.npcClothes.hierarchyPosition == AvatarLayerOrder.afterHair)
                {

                    this.clothesImage.gameObject.transform.SetSiblingIndex((int)this.npcClothes.hierarchyPosition + (int)this.npcClothes.additionalHierarchiPositionIncrement + 1);
                }
                else
                {
                    this.clothesImage.gameObject.transform.SetSiblingIndex((int)this.npcClothes.hierarchyPosition + (int)this.npcClothes.additionalHierarchiPositionIncrement);
                }

                for (int j = 0; j < this.componentsHierarchy.Count; j++)
                {
                    if (this.componentsHierarchy[j] == this.clothesImage.gameObject)
                    {
                        this.componentsHierarchyDepth[j] = (int)this.npcClothes.hierarchyPosition;
                        break;
                    }
                }
            }

            if (null != this.npcClothes.spriteEtc1Alpha
                && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcClothes.spriteEtc1AlphaApplyToDefHD)
                || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcClothes.spriteEtc1AlphaApplyToDefSD)))
            {
                this.clothesImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                this.materialsReferences.Add(this.clothesImage.material);
                this.clothesImage.material.SetTexture("_AlphaTex", this.npcClothes.spriteEtc1Alpha.texture);
                this.materialImages.Add(this.clothesImage);
            }
            else
            {
                this.clothesImage.material = this.clothesMaterial;
            }

            this.clothesImage.SetNativeSize();

            if ((null != this.npcOverlay && this.npcOverlay.doNotRenderClothes)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderClothes)
                || (null != this.npcFace && this.npcFace.doNotRenderClothes)
                || (null != this.npcBody && this.npcBody.doNotRenderClothes)
                || (null != this.npcHair && this.npcHair.doNotRenderClothes))
            {
                this.clothesImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.clothesImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
        else
        {
            // When the clothes are not being changed, they return to their recorded depth; a depth
            // of -1 leaves them where the reset put them.
            for (int i = 0; i < this.componentsHierarchy.Count; i++)
            {
                if (this.componentsHierarchy[i] == this.clothesImage.gameObject)
                {
                    if (this.componentsHierarchyDepth[i] < 0)
                    {
                        break;
                    }
                    this.clothesImage.gameObject.transform.SetSiblingIndex(componentsHierarchyDepth[i]);
                    break;
                }
            }
        }

        if (hairChanged && null != this.npcHair)
        {
            this.hairFrames.Clear();
            if (this.npcHair.frames.Count > 0)
            {
                if (this.npcHair.useAvatarComponentSpriteAsFirstFrame)
                {
                    this.hairFrames.Add(this.npcHair);
                }
                for (int i = 0; i < this.npcHair.frames.Count; i++)
                {
                    this.hairFrames.Add(this.npcHair.frames[i]);
                }
            }

            LayoutHelper.SetAnchoredPosition(this.hairImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcHair.offsetX), -DisplayTuning.ScaleBy07111(this.npcHair.offsetY));
            this.hairImage.sprite = this.npcHair.sprite;
            // Hair uses the same index rule as clothes: enum value plus increment, plus one for
            // afterClothes or afterHair.
            if (this.npcHair.hierarchyPosition != AvatarLayerOrder.unchanged)
            {
                if (this.npcHair.hierarchyPosition == AvatarLayerOrder.afterClothes
                    || this.npcHair.hierarchyPosition == AvatarLayerOrder.afterHair)
                {

                    this.hairImage.gameObject.transform.SetSiblingIndex((int)this.npcHair.hierarchyPosition + (int)this.npcHair.additionalHierarchiPositionIncrement + 1);
                }
                else
                {
                    this.hairImage.gameObject.transform.SetSiblingIndex((int)this.npcHair.hierarchyPosition + (int)this.npcHair.additionalHierarchiPositionIncrement);
                }

                for (int j = 0; j < this.componentsHierarchy.Count; j++)
                {
                    if (this.componentsHierarchy[j] == this.hairImage.gameObject)
                    {
                        this.componentsHierarchyDepth[j] = (int)this.npcHair.hierarchyPosition;
                        break;
                    }
                }
            }

            if (null != this.npcHair.spriteEtc1Alpha
                && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcHair.spriteEtc1AlphaApplyToDefHD)
                || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcHair.spriteEtc1AlphaApplyToDefSD)))
            {
                this.hairImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                this.materialsReferences.Add(this.hairImage.material);
                this.hairImage.material.SetTexture("_AlphaTex", this.npcHair.spriteEtc1Alpha.texture);
                this.materialImages.Add(this.hairImage);
            }
            else
            {
                this.hairImage.material = this.hairMaterial;
            }

            this.hairImage.SetNativeSize();
            if ((null != this.npcClothes && this.npcClothes.doNotRenderHair)
                || (null != this.npcOverlay && this.npcOverlay.doNotRenderHair)
                || (null != this.npcBody && this.npcBody.doNotRenderHair)
                || (null != this.npcFace && this.npcFace.doNotRenderHair)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderHair))
            {
                this.hairImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.hairImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
        else
        {
            // When the hair is not being changed, it returns to its recorded depth if one exists.
            for (int i = 0; i < this.componentsHierarchy.Count; i++)
            {
                if (this.componentsHierarchy[i] == this.hairImage.gameObject)
                {
                    if (this.componentsHierarchyDepth[i] < 0)
                    {
                        break;
                    }
                    this.hairImage.gameObject.transform.SetSiblingIndex(componentsHierarchyDepth[i]);
                    break;
                }
            }
        }

        if (faceChanged && null != this.npcFace)
        {
            LayoutHelper.SetAnchoredPosition(this.faceImageCur.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcFace.offsetX), -DisplayTuning.ScaleBy07111(this.npcFace.offsetY));
            this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.faceImageCur.sprite = null;

            this.faceImagePrev.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            this.faceImagePrev.sprite = null;

            // Only a face whose neutral differs from the body shows its neutral sprite at once;
            // otherwise the face stays empty until SetEmotion picks a sprite.
            if (this.npcFace.neutralEmotionIsDifferentFromBody)
            {
                for (int j = 0; j < this.npcFace.emotions.Count; j++)
                {
                    if (this.npcFace.emotions[j].type == CharacterEmotion.neutral)
                    {
                        this.faceImageCur.sprite = this.npcFace.emotions[j].sprite;
                        this.faceImageCur.SetNativeSize();

                        this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                        break;
                    }
                }
            }

            LayoutHelper.SetAnchoredPosition(this.faceImagePrev.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcFace.offsetX), -DisplayTuning.ScaleBy07111(this.npcFace.offsetY));
            if ((null != this.npcOverlay && this.npcOverlay.doNotRenderFace)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderFace)
                || (null != this.npcBody && this.npcBody.doNotRenderFace)
                || (null != this.npcClothes && this.npcClothes.doNotRenderFace)
                || (null != this.npcHair && this.npcHair.doNotRenderFace))
            {
                this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                this.faceImagePrev.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }

            // The previous-face image stays inactive until a cross-fade in SetEmotion activates
            // it.
            this.faceImagePrev.gameObject.SetActive(false);
        }
        else
        {
            // When the face is not being changed, faceImageCur returns to its recorded depth, if
            // the list holds one.
            for (int i = 0; i < this.componentsHierarchy.Count; i++)
            {
                if (this.componentsHierarchy[i] == this.faceImageCur.gameObject)
                {
                    if (this.componentsHierarchyDepth[i] < 0)
                    {
                        break;
                    }
                    this.faceImageCur.gameObject.transform.SetSiblingIndex(componentsHierarchyDepth[i]);
                    break;
                }
            }
        }

        if (trinketChanged && null != this.npcTrinket)
        {
            this.trinketFrames.Clear();
            if (this.npcTrinket.frames.Count > 0)
            {
                if (this.npcTrinket.useAvatarComponentSpriteAsFirstFrame)
                {
                    this.trinketFrames.Add(this.npcTrinket);
                }
                for (int i = 0; i < this.npcTrinket.frames.Count; i++)
                {
                    this.trinketFrames.Add(this.npcTrinket.frames[i]);
                }
            }


            // When the trinket lists dependant components, the current clothes id selects a
            // dependency description. That description may set the sibling index to its position
            // plus the trinket's increment, and it always adds its offsets. No clothes, or no
            // match, means no override.
            AvatarComponentDependencyDesc dependencyDesc = null;
            int additionalOffsetX = 0;
            int additionalOffsetY = 0;
            if (null != this.npcTrinket.dependantComponents && this.npcTrinket.dependantComponents.Count > 0)
            {
                if (null != this.npcClothes)
                {
                    dependencyDesc = this.npcTrinket.FindDependencyD(this.npcClothes.id);
                    if (null != dependencyDesc)
                    {
                        if (dependencyDesc.hierarchyPosition != AvatarLayerOrder.unchanged)
                        {
                            this.trinketImage.gameObject.transform.SetSiblingIndex((int)dependencyDesc.hierarchyPosition + (int)this.npcTrinket.additionalHierarchiPositionIncrement);
                            for (int j = 0; j < this.componentsHierarchy.Count; j++)
                            {
                                if (this.componentsHierarchy[j] == this.trinketImage.gameObject)
                                {
                                    this.componentsHierarchyDepth[j] = (int)dependencyDesc.hierarchyPosition;
                                    break;
                                }
                            }
                        }
                        additionalOffsetX = dependencyDesc.offsetX;
                        additionalOffsetY = dependencyDesc.offsetY;
                    }
                }
            }
            else if (this.npcTrinket.hierarchyPosition != AvatarLayerOrder.unchanged)
            {
                if (null != this.npcClothes
                    && this.npcClothes.flag == ClothesFlags.flagVariableClothesHierarchy
                    && this.npcTrinket.flag == ClothesFlags.flagVariableClothesHierarchy
                    && this.npcTrinket.hierarchyPosition == AvatarLayerOrder.afterBodyAndFace)
                {
                    this.trinketImage.gameObject.transform.SetSiblingIndex(3
                        + (int)this.npcTrinket.additionalHierarchiPositionIncrement);

                    for (int j = 0; j < this.componentsHierarchy.Count; j++)
                    {
                        if (this.componentsHierarchy[j] == this.trinketImage.gameObject)
                        {
                            this.componentsHierarchyDepth[j] = 3;
                            break;
                        }
                    }
                }
                else
                {
                    this.trinketImage.gameObject.transform.SetSiblingIndex((int)this.npcTrinket.hierarchyPosition
                        + (int)this.npcTrinket.additionalHierarchiPositionIncrement);

                    for (int j = 0; j < this.componentsHierarchy.Count; j++)
                    {
                        if (this.componentsHierarchy[j] == this.trinketImage.gameObject)
                        {
                            this.componentsHierarchyDepth[j] = (int)this.npcTrinket.hierarchyPosition;
                            break;
                        }
                    }
                }
            }

            // Dependency offsets are added before scaling; for example, a trinket offsetX of 10
            // plus a dependency offsetX of 5 is scaled as 15.
            LayoutHelper.SetAnchoredPosition(this.trinketImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcTrinket.offsetX + additionalOffsetX), -DisplayTuning.ScaleBy07111(this.npcTrinket.offsetY + additionalOffsetY));
            this.trinketImage.sprite = this.npcTrinket.sprite;
            if (null != this.npcTrinket.spriteEtc1Alpha
                && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcTrinket.spriteEtc1AlphaApplyToDefHD)
                || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcTrinket.spriteEtc1AlphaApplyToDefSD)))
            {
                this.trinketImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                this.materialsReferences.Add(this.trinketImage.material);
                this.trinketImage.material.SetTexture("_AlphaTex", this.npcTrinket.spriteEtc1Alpha.texture);
                this.materialImages.Add(this.trinketImage);
            }
            else
            {
                this.trinketImage.material = this.trinketMaterial;
            }

            this.trinketImage.SetNativeSize();
            if ((null != this.npcClothes && this.npcClothes.doNotRenderTrinket)
                || (null != this.npcOverlay && this.npcOverlay.doNotRenderTrinket)
                || (null != this.npcFace && this.npcFace.doNotRenderTrinket)
                || (null != this.npcBody && this.npcBody.doNotRenderTrinket)
                || (null != this.npcHair && this.npcHair.doNotRenderTrinket))
            {
                this.trinketImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            else
            {
                this.trinketImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
        else
        {
            // When the trinket is not being changed, it returns to its recorded depth if one
            // exists.
            for (int i = 0; i < this.componentsHierarchy.Count; i++)
            {
                if (this.componentsHierarchy[i] == this.trinketImage.gameObject)
                {
                    if (this.componentsHierarchyDepth[i] < 0)
                    {
                        break;
                    }
                    this.trinketImage.gameObject.transform.SetSiblingIndex(componentsHierarchyDepth[i]);
                    break;
                }
            }
        }

        if (overlayChanged && null != this.npcOverlay)
        {
            this.overlayFrames.Clear();
            if (this.npcOverlay.frames.Count > 0)
            {
                if (this.npcOverlay.useAvatarComponentSpriteAsFirstFrame)
                {
                    this.overlayFrames.Add(this.npcOverlay);
                }
                for (int i = 0; i < this.npcOverlay.frames.Count; i++)
                {
                    this.overlayFrames.Add(this.npcOverlay.frames[i]);
                }
            }

            LayoutHelper.SetAnchoredPosition(this.overlayImage.GetComponent<RectTransform>(), DisplayTuning.ScaleBy07111(this.npcOverlay.offsetX), -DisplayTuning.ScaleBy07111(this.npcOverlay.offsetY));
            this.overlayImage.sprite = this.npcOverlay.sprite;
            // Overlay uses the same index rule as clothes and hair.
            if (this.npcOverlay.hierarchyPosition != AvatarLayerOrder.unchanged)
            {
                if (this.npcOverlay.hierarchyPosition == AvatarLayerOrder.afterClothes
                    || this.npcOverlay.hierarchyPosition == AvatarLayerOrder.afterHair)
                {

                    this.overlayImage.gameObject.transform.SetSiblingIndex((int)this.npcOverlay.hierarchyPosition + (int)this.npcOverlay.additionalHierarchiPositionIncrement + 1);
                }
                else
                {
                    this.overlayImage.gameObject.transform.SetSiblingIndex((int)this.npcOverlay.hierarchyPosition + (int)this.npcOverlay.additionalHierarchiPositionIncrement);
                }

                for (int j = 0; j < this.componentsHierarchy.Count; j++)
                {
                    if (this.componentsHierarchy[j] == this.overlayImage.gameObject)
                    {
                        this.componentsHierarchyDepth[j] = (int)this.npcOverlay.hierarchyPosition;
                        break;
                    }
                }
            }

            if (null != this.npcOverlay.spriteEtc1Alpha
                && ((DisplayTuning.IsDefaultTag() && DisplayTuning.IsScreenTallerThan1200() && this.npcOverlay.spriteEtc1AlphaApplyToDefHD)
                || (DisplayTuning.IsDefaultTag() && !DisplayTuning.IsScreenTallerThan1200() && this.npcOverlay.spriteEtc1AlphaApplyToDefSD)))
            {
                this.overlayImage.material = new Material(this.genericEtc1AlphaSplitMaterial);
                this.materialsReferences.Add(this.overlayImage.material);
                this.overlayImage.material.SetTexture("_AlphaTex", this.npcOverlay.spriteEtc1Alpha.texture);
                this.materialImages.Add(this.overlayImage);
            }
            else
            {
                this.overlayImage.material = this.overlayMaterial;
            }

            this.overlayImage.SetNativeSize();
            if ((null != this.npcClothes && this.npcClothes.doNotRenderOverlay)
                || (null != this.npcTrinket && this.npcTrinket.doNotRenderOverlay)
                || (null != this.npcFace && this.npcFace.doNotRenderOverlay)
                || (null != this.npcBody && this.npcBody.doNotRenderOverlay)
                || (null != this.npcHair && this.npcHair.doNotRenderOverlay))
            {
                this.overlayImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                // Both returns end the method, because the overlay is the last layer handled.
                return;
            }
            else
            {
                this.overlayImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                return;
            }
        }
        else
        {
            // When the overlay is not being changed, it returns to its recorded depth; with no
            // recorded depth the loop stops and the method ends.
            for (int i = 0; i < this.componentsHierarchy.Count; i++)
            {
                if (this.componentsHierarchy[i] == this.overlayImage.gameObject)
                {
                    if (this.componentsHierarchyDepth[i] < 0)
                    {
                        break;
                    }
                    this.overlayImage.gameObject.transform.SetSiblingIndex(componentsHierarchyDepth[i]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Invokes every extension with a matching id, so repeated ids fire repeatedly. An unknown id
    /// does nothing.
    /// </summary>
    public void InvokeExtension(string extensionId)
    {
        for (int i = 0; i < this.extensions.Count; i++)
        {
            if (this.extensions[i].extensionId.Equals(extensionId))
            {
                this.extensions[i].InvokeExtension();
            }
        }
    }

    /// <summary>
    /// Null input is logged and ignored, so the current overlay stays. Otherwise only the overlay
    /// layer is rebuilt.
    /// </summary>
    public void SetOverlayComponent(AssetAvatarComponent npcComponentOverlay)
    {
        if (null == npcComponentOverlay)
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.SetOverlayComponent() - input is null.");
            return;
        }

        this.npcOverlay = npcComponentOverlay;
        this.UpdateAvatarGraphicsV2(false, false, false, false, false, true);
    }

    private void Start()
    {

    }

    /// <summary>
    /// Writes the chain into sibling order. Starting from componentsLinks[0] and following Next,
    /// each node's layer object gets the next index, counting up from 0. A node's object is the
    /// first componentsHierarchy entry whose derived slot equals the node's slot. At most six nodes
    /// are visited.
    /// </summary>
    public void UpdateComponentsHierarchyBasedOnComponentsLinks()
    {
        AvatarPartSlot currentElement = AvatarPartSlot.body;
        int componentsHierarchyOffset = 0;

        int safeGuard = 0;
        LinkedNode currentLink = this.componentsLinks[0];
        if (null != currentLink)
        {
            while (true)
            {
                safeGuard++;

                // A name matching none of the substrings keeps the slot derived for the previous
                // name, starting at body, and the value carries over from one node's scan to the
                // next. The faceprev object therefore takes whichever slot came before it.
                for (int i = 0; i < componentsHierarchy.Count; i++)
                {
                    if (componentsHierarchy[i].name.ToLower().Contains("facecur"))
                    {
                        currentElement = AvatarPartSlot.face;
                    }
                    else if (componentsHierarchy[i].name.ToLower().Contains("trinket"))
                    {
                        currentElement = AvatarPartSlot.trinket;
                    }
                    else if (componentsHierarchy[i].name.ToLower().Contains("clothes"))
                    {
                        currentElement = AvatarPartSlot.clothes;
                    }
                    else if (componentsHierarchy[i].name.ToLower().Contains("hair"))
                    {
                        currentElement = AvatarPartSlot.hair;
                    }
                    else if (componentsHierarchy[i].name.ToLower().Contains("overlay"))
                    {
                        currentElement = AvatarPartSlot.overlay;
                    }

                    // The first matching object takes the index and the scan stops. A node with no
                    // matching object consumes no index.
                    if (currentLink.Item == currentElement)
                    {
                        componentsHierarchy[i].gameObject.transform.SetSiblingIndex(componentsHierarchyOffset);
                        componentsHierarchyOffset++;
                        break;
                    }
                }
                // The walk ends at the chain's end or after six nodes, whichever comes first.
                if (null == currentLink.Next || (safeGuard >= 6))
                {
                    break;
                }
                currentLink = currentLink.Next;
            }
        }
    }

    /// <summary>
    /// Rebuilds the avatar from a saved entry whose Lines hold part ids by position: 0 body, 1
    /// hair, 2 clothes, 3 face, 4 trinket, 5 overlay, so Lines needs at least six entries. A
    /// non-empty Title marks the avatar as repeating, which turns off looped emotions. Tags become
    /// extensions, which are created before the graphics update.
    /// </summary>
    public void InitializeFromSaveData(DialogEntry lastValidPlayerStats,
        TextAlignment partySide,
        CanvasGroup optionalCanvasGroup = null)
    {
        this.npcBody = AssetLookup.FindAvatarComponentById(AvatarPartSlot.body, lastValidPlayerStats.Lines[0], null);
        this.npcHair = AssetLookup.FindAvatarComponentById(AvatarPartSlot.hair, lastValidPlayerStats.Lines[1], null);
        this.npcTrinket = AssetLookup.FindAvatarComponentById(AvatarPartSlot.trinket, lastValidPlayerStats.Lines[4], null);
        this.npcOverlay = AssetLookup.FindAvatarComponentById(AvatarPartSlot.overlay, lastValidPlayerStats.Lines[5], null);
        this.npcClothes = AssetLookup.FindAvatarComponentById(AvatarPartSlot.clothes, lastValidPlayerStats.Lines[2], null);
        this.npcFace = AssetLookup.FindAvatarComponentById(AvatarPartSlot.face, lastValidPlayerStats.Lines[3], null);
        this.faceCanvasGroup = optionalCanvasGroup;
        this.side = partySide;
        this.isRepeatingAvatar = null != (lastValidPlayerStats.Title) && (lastValidPlayerStats.Title.Length > 0);

        this.InitializeExtensions(lastValidPlayerStats.Tags);

        this.UpdateAvatarGraphicsV2(true, true, true, true, true, true);
    }

    /// <summary>
    /// Null input is logged and ignored, so the current body stays. Otherwise the body layer, its
    /// bounds and the root offsets for the current side are recomputed.
    /// </summary>
    public void SetBodyComponent(AssetAvatarComponent npcComponentBody)
    {
        if (null == npcComponentBody)
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.SetBodyComponent() - input is null.");
            return;
        }

        this.npcBody = npcComponentBody;
        this.UpdateAvatarGraphicsV2(true, false, false, false, false, false);
    }

    /// <summary>
    /// Compares each stored part, by reference, with the part the saved entry resolves to, using
    /// the same index mapping as InitializeFromSaveData. The first mismatch returns false.
    /// Extensions, Title and side are not compared.
    /// </summary>
    public bool IsEqual(DialogEntry lastValidPlayerStats)
    {
        if (this.npcBody != AssetLookup.FindAvatarComponentById(AvatarPartSlot.body, lastValidPlayerStats.Lines[0], null))
        {
            return false;
        }

        if (this.npcHair != AssetLookup.FindAvatarComponentById(AvatarPartSlot.hair, lastValidPlayerStats.Lines[1], null))
        {
            return false;
        }

        if (this.npcTrinket != AssetLookup.FindAvatarComponentById(AvatarPartSlot.trinket, lastValidPlayerStats.Lines[4], null))
        {
            return false;
        }

        if (this.npcClothes != AssetLookup.FindAvatarComponentById(AvatarPartSlot.clothes, lastValidPlayerStats.Lines[2], null))
        {
            return false;
        }

        if (this.npcFace != AssetLookup.FindAvatarComponentById(AvatarPartSlot.face, lastValidPlayerStats.Lines[3], null))
        {
            return false;
        }

        if (this.npcOverlay != AssetLookup.FindAvatarComponentById(AvatarPartSlot.overlay, lastValidPlayerStats.Lines[5], null))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shows an emotion on the face, cross-fading from the current sprite. Both requested emotions
    /// first go through CheckEmotionCrossovers. Immediate work happens for appearImmediate, for
    /// appearImmediateFade, for appearDelayed with a non-neutral emotionAfterDelay, and for any
    /// call on a face whose neutral differs from the body. appearDelayed shows emotionAfterDelay
    /// now and then, after setEmotionDelay, shows emotion.
    /// </summary>
    public void SetEmotion(CharacterEmotion emotion, AppearAnimation animationType, CharacterEmotion emotionAfterDelay = CharacterEmotion.neutral)
    {
        if (null == this.npcFace)
        {
            GameUtils.LogDebugIfEnabled("PlayerCharacterManager.SetEmotion() - npcAsset is null.");
            return;
        }

        emotion = this.CheckEmotionCrossovers(emotion);
        emotionAfterDelay = this.CheckEmotionCrossovers(emotionAfterDelay);

        if (animationType == AppearAnimation.appearImmediate || animationType == AppearAnimation.appearImmediateFade
            || (animationType == AppearAnimation.appearDelayed && emotionAfterDelay != CharacterEmotion.neutral)
            || this.npcFace.neutralEmotionIsDifferentFromBody)
        {
            CharacterEmotion emotionCurr = emotion;
            if (animationType == AppearAnimation.appearDelayed)
            {
                emotionCurr = emotionAfterDelay;
            }

            // The current sprite is copied into the previous image at full alpha. If there is no
            // sprite, the previous image is deactivated. A neutral target fades it over the change
            // time. Any other target fades it only when emotionsSystemVersion is 2, after half the
            // change time; otherwise it stays fully visible beneath.
            this.faceImagePrev.sprite = this.faceImageCur.sprite;

            this.faceImagePrev.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            this.faceImagePrev.SetNativeSize();

            if (null == this.faceImagePrev.sprite)
            {
                this.faceImagePrev.gameObject.SetActive(false);
            }
            else
            {
                this.faceImagePrev.gameObject.SetActive(true);
                if (emotionCurr == CharacterEmotion.neutral)
                {
                    this.faceImagePrev.DOFade(0.0f,
                        PlayerCharacterManager.animatedEmotionChangeTime);
                }
                else
                {
                    if (emotionsSystemVersion == 2)
                    {
                        StartCoroutine(AnimatedEmotionDeusSet());
                    }
                }
            }

            // There is no break, so the last matching entry wins. If no entry matches,
            // faceImageCur keeps its old sprite.
            for (int i = 0; i < this.npcFace.emotions.Count; i++)
            {
                if (this.npcFace.emotions[i].type == emotionCurr)
                {
                    this.faceImageCur.sprite = this.npcFace.emotions[i].sprite;
                    this.faceImageCur.SetNativeSize();
                }
            }

            // appearImmediateFade fades the new face in from 0. The exception is neutral on a face
            // whose neutral differs from the body, which snaps to full alpha. Every other type
            // also snaps to full alpha.
            if (animationType == AppearAnimation.appearImmediateFade)
            {
                if (this.npcFace.neutralEmotionIsDifferentFromBody && emotionCurr == CharacterEmotion.neutral)
                {
                    this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
                else
                {
                    this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    this.faceImageCur.DOFade(1.0f,
                        PlayerCharacterManager.animatedEmotionChangeTime);
                }
            }
            else
            {
                this.faceImageCur.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        // The delayed step is scheduled even when nothing was shown immediately, so appearDelayed
        // always ends on emotion.
        if (animationType == AppearAnimation.appearDelayed)
        {
            StartCoroutine(ChangeEmotionCoroutine(emotion));
        }
    }

    /// <summary>
    /// Switches every animated layer to stop on its last frame. This class has no call that
    /// switches looping back on.
    /// </summary>
    public void PlayAvatarFramesOnce()
    {
        this.playFramesOnce = true;
    }

    /// <summary>
    /// Destroys every extension object and clears the list at once, so callers that add new
    /// extensions right after do not mix old and new ones.
    /// </summary>
    private void DestroyPersonalisationExtensions()
    {
        for (int i = 0; i < this.extensions.Count; i++)
        {
            Object.Destroy(this.extensions[i].gameObject);
        }
        this.extensions.Clear();
    }

    /// <summary>
    /// Sets sibling indices from 0 upward, which leaves the list order as the sibling order of
    /// these layers.
    /// </summary>
    public void ResetComponentsHierarchy()
    {
        for (int i = 0; i < this.componentsHierarchy.Count; i++)
        {
            this.componentsHierarchy[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Each animated layer advances when its timer reports expiry, and the timer then restarts with
    /// the part's frameChangeInterval. A layer is skipped when its image, timer or part is missing
    /// or when it has no frames. Afterwards an emotion from EmotionLoopManager is applied, unless
    /// the avatar is repeating or a part hides the face.
    /// </summary>
    void Update()
    {
        if (null != this.trinketImage && null != this.animationTimer_Trinket && null != this.npcTrinket
            && this.trinketFrames.Count > 0 && this.animationTimer_Trinket.IsExpiredMirror())
        {
            // Catch-up step: the integer part of GetLastRatioFraction is added as extra frames,
            // but only while the index is 0; later steps always advance by one. Example: 4 frames,
            // index 0 and a fraction of 2 give an offset of 2, an index of (0+1+2)%4 = 3, and a
            // step counter that grows by 3.
            int frameOffset = (int)this.animationTimer_Trinket.GetLastRatioFraction();
            if (this.animationFrameIndex_Trinket > 0)
            {
                frameOffset = 0;
            }

            this.animationTimer_Trinket.ResetTo((float)this.npcTrinket.frameChangeInterval);

            this.animationFrameTimer_Trinket = this.animationFrameTimer_Trinket + 1 + frameOffset;
            // The index wraps; for example, with 4 frames, index 3 advances to 0.
            this.animationFrameIndex_Trinket = (this.animationFrameIndex_Trinket + 1 + frameOffset) % this.trinketFrames.Count;

            if (this.trinketFrames.Count > 0)
            {
                this.trinketImage.sprite = this.trinketFrames[this.animationFrameIndex_Trinket % this.trinketFrames.Count].sprite;

                try
                {
                    // Play-once rule: when the unwrapped step counter reaches the frame count, the
                    // last frame is shown instead. With 3 frames, the third step and every later
                    // one show the last frame, while the index keeps cycling underneath.
                    if (this.playFramesOnce && this.animationFrameTimer_Trinket >= this.trinketFrames.Count)
                    {
                        this.trinketImage.sprite = this.trinketFrames[this.trinketFrames.Count - 1].sprite;
                    }
                }
                catch (System.Exception ex)
                {
                    GameUtils.LogDebugIfOn("PlayerCharacterManager.Update() - exception raised:" + ex.ToString());
                }
            }
        }

        // Clothes frames follow the same timer, catch-up and play-once rules as the trinket, using
        // the clothes' own interval.
        if (null != this.clothesImage && null != this.animationTimer_Clothes && null != this.npcClothes
            && this.clothesFrames.Count > 0 && this.animationTimer_Clothes.IsExpiredMirror())
        {
            int frameOffset = (int)this.animationTimer_Clothes.GetLastRatioFraction();
            if (this.animationFrameIndex_Clothes > 0)
            {
                frameOffset = 0;
            }

            this.animationTimer_Clothes.ResetTo((float)this.npcClothes.frameChangeInterval);

            this.animationFrameTimer_Clothes = this.animationFrameTimer_Clothes + 1 + frameOffset;
            this.animationFrameIndex_Clothes = (this.animationFrameIndex_Clothes + 1 + frameOffset) % this.clothesFrames.Count;

            if (this.clothesFrames.Count > 0)
            {
                this.clothesImage.sprite = this.clothesFrames[this.animationFrameIndex_Clothes % this.clothesFrames.Count].sprite;

                try
                {
                    if (playFramesOnce && this.animationFrameTimer_Clothes >= this.clothesFrames.Count)
                    {
                        this.clothesImage.sprite = this.clothesFrames[this.clothesFrames.Count - 1].sprite;
                    }
                }
                catch (System.Exception ex)
                {
                    GameUtils.LogDebugIfOn("PlayerCharacterManager.Update() - exception raised:" + ex.ToString());
                }
            }
        }

        // Hair frames follow the same rules, using the hair's own interval.
        if (null != this.hairImage && null != this.animationTimer_Hair && null != this.npcHair
            && this.hairFrames.Count > 0 && this.animationTimer_Hair.IsExpiredMirror())
        {
            int frameOffset = (int)this.animationTimer_Hair.GetLastRatioFraction();
            if (this.animationFrameIndex_Hair > 0)
            {
                frameOffset = 0;
            }

            this.animationTimer_Hair.ResetTo((float)this.npcHair.frameChangeInterval);

            this.animationFrameTimer_Hair = this.animationFrameTimer_Hair + 1 + frameOffset;
            this.animationFrameIndex_Hair = (this.animationFrameIndex_Hair + 1 + frameOffset) % this.hairFrames.Count;

            if (this.hairFrames.Count > 0)
            {
                this.hairImage.sprite = this.hairFrames[this.animationFrameIndex_Hair % this.hairFrames.Count].sprite;

                try
                {
                    if (playFramesOnce && this.animationFrameTimer_Hair >= this.hairFrames.Count)
                    {
                        this.hairImage.sprite = this.hairFrames[this.hairFrames.Count - 1].sprite;
                    }
                }
                catch (System.Exception ex)
                {
                    GameUtils.LogDebugIfOn("PlayerCharacterManager.Update() - exception raised:" + ex.ToString());
                }
            }
        }

        // Overlay frames follow the same rules, using the overlay's own interval.
        if (null != this.overlayImage && null != this.animationTimer_Overlay && null != this.npcOverlay
            && this.overlayFrames.Count > 0 && this.animationTimer_Overlay.IsExpiredMirror())
        {
            int frameOffset = (int)this.animationTimer_Overlay.GetLastRatioFraction();
            if (this.animationFrameIndex_Overlay > 0)
            {
                frameOffset = 0;
            }

            this.animationTimer_Overlay.ResetTo((float)this.npcOverlay.frameChangeInterval);

            this.animationFrameTimer_Overlay = this.animationFrameTimer_Overlay + 1 + frameOffset;
            this.animationFrameIndex_Overlay = (this.animationFrameIndex_Overlay + 1 + frameOffset) % this.overlayFrames.Count;

            if (this.overlayFrames.Count > 0)
            {
                this.overlayImage.sprite = this.overlayFrames[this.animationFrameIndex_Overlay % this.overlayFrames.Count].sprite;

                try
                {
                    if (playFramesOnce && this.animationFrameTimer_Overlay >= this.overlayFrames.Count)
                    {
                        this.overlayImage.sprite = this.overlayFrames[this.overlayFrames.Count - 1].sprite;
                    }
                }
                catch (System.Exception ex)
                {
                    GameUtils.LogDebugIfOn("PlayerCharacterManager.Update() - exception raised:" + ex.ToString());
                }
            }
        }

        if (!this.isRepeatingAvatar)
        {
            // A result of CharacterEmotion.count means there is nothing to apply this frame. Any
            // other value is shown with a fade, but only if no present part forbids the face.
            CharacterEmotion defaultEmotion = EmotionLoopManager.TickPlayOnceLoop("yes");
            if (defaultEmotion != CharacterEmotion.count)
            {
                if (!(null != this.npcClothes && this.npcClothes.doNotRenderFace))
                {
                    if (!(null != this.npcTrinket && this.npcTrinket.doNotRenderFace))
                    {
                        if (!(null != this.npcOverlay && this.npcOverlay.doNotRenderFace))
                        {
                            if (!(null != this.npcBody && this.npcBody.doNotRenderFace))
                            {
                                if (!(null != this.npcHair && this.npcHair.doNotRenderFace))
                                {
                                    this.SetEmotion(defaultEmotion, AppearAnimation.appearImmediateFade, CharacterEmotion.neutral);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
