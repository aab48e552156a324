/*
 * Runs the story choice screen. It lets the player step through choice objects with the previous
 * button or a horizontal swipe, rebuilds premium cost displays and the premium hint for the viewed
 * choice, and plays sound, particles and a glow on the newest character when a choice is
 * confirmed. A set of bool flags (transitioning, fading out, fade check suspended, environment
 * changing, energy hint shown) is shared state: any one of them being set blocks navigation.
 * Swipes are tracked across frames: the press arms a gesture, and the release checks it and turns
 * it into a previous or next step. The one choice object that is fading is held in two fields, and
 * only the clear and hide helpers release it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using DG.Tweening;

public partial class ChoiceExtendedManager : MonoBehaviour
{
    #region CONSTANTS

    /// <summary>
    /// Public event-name strings for use with the event dispatcher. A listener matches on the exact
    /// text, so changing a value changes which handlers respond.
    /// </summary>
    public const string onChoiceExtendedPlayNewAmbient = "OnChoiceExtendedPlayNewAmbient";
    public const string onChoiceExtendedEnvironmentChange = "OnChoiceExtendedEnvironmentChange";
    public const string onChoiceExtendedLayerChange = "OnChoiceExtendedLayerChange";
    public const string onChoiceExtendedEnvironmentChangeOnInit = "OnChoiceExtendedEnvironmentChangeOnInit";
    public const string onChoiceExtendedPanelSlideShown = "OnChoiceExtendedPanelSlideShown";
    public const string onChoiceExtendedPanelSlideHidden = "OnChoiceExtendedPanelSlideHidden";
    public const string onChoiceExtendedPanelSlideShownComplete = "OnChoiceExtendedPanelSlideShownComplete";
    public const string onChoiceExtendedViewedChoiceChanged = "OnChoiceExtendedViewedChoiceChanged";

    /// <summary>
    /// Minimum gap in unscaled seconds between two accepted calls to
    /// PlayLoungeChoiceConfirmedEffects, so a pause or a changed time scale doesn't change it.
    /// </summary>
    private const float ConfirmedEffectCooldown = 0.5f;

    #endregion

    #region VARIABLES

    public TextMeshProUGUI choiceTitle;
    public TextMeshProUGUI itemTitle;
    public TextMeshProUGUI itemDescription;
    public Button prevButton;
    public Button nextButton;
    public GameObject choicePivot;
    public GameObject choicePremiumPrefab;
    public GameObject choiceStandardPrefab;
    public GameObject choiceStat0Prefab;
    public GameObject choiceStat1Prefab;
    public GameObject choiceStat2Prefab;
    public GameObject choiceStat3Prefab;
    public GameObject choiceStat4Prefab;
    public GameObject choiceStat5Prefab;
    public GameObject choiceStat6Prefab;
    public GameObject stat0InfoPrefab;
    public GameObject stat1InfoPrefab;
    public GameObject stat2InfoPrefab;
    public GameObject stat3InfoPrefab;
    public GameObject stat4InfoPrefab;
    public GameObject stat5InfoPrefab;
    public GameObject stat6InfoPrefab;
    public GameObject storyItemPivot;
    public GameObject storyItemPrefab;
    public GameObject storyItemPrefabPrem;
    public GameObject characterPivot;
    public GameObject slidingPanel;
    public Button slidingPanelButtonShow;
    public Button slidingPanelButtonHide;
    public GameObject currencyPivot;
    public GameObject premiumInfoPrefab;
    private GameObject statInfoInstance = null;
    public ParticleSystem premiumParticles = null;
    public ParticleSystem standardParticles = null;
    /// <summary>
    /// The premium hint object that UpdatePremiumHint switches on and off. While it is null, the
    /// hint logic does nothing.
    /// </summary>
    private GameObject premiumInfoInstance = null;
    private StoryChoiceList choiceSession;
    /// <summary>
    /// Position among the displayed choice objects. OnButtonPrevClick wraps it from 0 to the last
    /// index.
    /// </summary>
    private int currentChoiceIndex;
    /// <summary>
    /// Written only by SetLoungeSingleLookTitleExpand and ApplyTitleExpand, which both store the
    /// value unchanged.
    /// </summary>
    private float itemTitleExtraWidth;
    private bool flipLayout;
    /// <summary>
    /// Anchored position of the sliding panel, captured in Awake before anything moves the panel.
    /// </summary>
    private Vector2 panelRestPosition;
    private RectTransform slidingPanelRect;
    private AnimationCanvasGroupAlpha canvasGroupAlpha;
    private bool isTransitioning;
    private bool fadingOutBack;
    private AnimationTranslation storyItemSlide;
    private CharacterRenderTexturePool characterTexturePool;
    private bool fadeCheckSuspended;
    private bool environmentChanging;
    private bool hasShownEnergyHint;

    private const float ShortSlideStep = 0.05f;
    // A swipe must cover at least this fraction of screen width
    private const float MinSwipeWidthRatio = 0.12f;
    // Maximum time between swipe start and release to count as a swipe (vs slow drag)
    private const float MaxSwipeDuration = 0.8f;
    // Horizontal distance must be at least this many times the vertical distance
    private const float MinHorizontalSwipeRatio = 1.5f;

    private Func<bool> canProceedCheck;
    /// <summary>
    /// Used here as the armed-swipe flag. It is set on press when browsing is allowed, and cleared
    /// on cancel, a second finger or release.
    /// </summary>
    private bool arePopupHandlersRegistered;
    private float swipeStartTime;
    private bool hasConfirmedChoice;
    /// <summary>
    /// The choice object currently fading, and its canvas group. ClearFadingObject and
    /// HideFadingChoice own them and always null them once they let go.
    /// </summary>
    private GameObject fadingChoiceObject;
    private CanvasGroup fadingCanvasGroup;
    private StorySaveData analytics;
    private bool hasPendingChoice;
    private CustomWardrobeSettings wardrobeSettings;
    private bool hasPendingSprites;
    private Sprite defaultSprite;
    private Sprite alternateSprite;
    private bool choicesEnabled;

    #endregion

    /// <summary>
    /// Kills tweens on the group before destroying the object, so no tween keeps writing to a
    /// destroyed component. Both fields are nulled even when nothing was held.
    /// </summary>
    private void ClearFadingObject()
    {
        if (null != fadingChoiceObject)
        {
            if (null != fadingCanvasGroup)
            {
                fadingCanvasGroup.DOKill(false);
            }
            Destroy(fadingChoiceObject);
        }
        fadingChoiceObject = null;
        fadingCanvasGroup = null;
    }

    private void HideFadingChoice(bool animate)
    {
        if (null == fadingChoiceObject)
        {
            return;
        }

        // The fields are cleared before the fade starts, so a later clear or swipe can't destroy
        // the object mid-fade. The captured locals keep it alive for the delayed Destroy. Without
        // a canvas group, or with animate false, the object is removed at once.
        if (animate && null != fadingCanvasGroup)
        {
            GameObject fadingObject = fadingChoiceObject;
            CanvasGroup group = fadingCanvasGroup;
            fadingChoiceObject = null;
            fadingCanvasGroup = null;
            group.DOKill(false);
            group.DOFade(0f, 0.25f).OnComplete(() => Destroy(fadingObject));
            return;
        }

        ClearFadingObject();
    }

    /// <summary>
    /// Returns false whenever the sliding panel button is usable. Otherwise, only a hide button
    /// that exists, is active and is not interactable makes this false; a missing or inactive hide
    /// button counts as available.
    /// </summary>
    private bool IsHideButtonAvailable()
    {
        if (IsSlidingPanelButtonUsable())
        {
            return false;
        }
        return null == slidingPanelButtonHide || !slidingPanelButtonHide.gameObject.activeSelf || slidingPanelButtonHide.interactable;
    }

    /// <summary>
    /// Finds the first displayed object that maps to choiceIndex and redraws its premium view, but
    /// only if the index fits both Definitions and Choices. The hint is updated after any match,
    /// even when the object has no premium manager. If nothing matches, nothing happens.
    /// </summary>
    public void RefreshChoiceAt(int choiceIndex)
    {
        try
        {
            for (int i = 0; i < choiceObjects.Count; i++)
            {
                if (GetChoiceIndex(i) == choiceIndex)
                {
                    ChoicePremiumManager premiumManager = choiceObjects[i].GetComponent<ChoicePremiumManager>();
                    if (null != premiumManager && choiceIndex < choiceSession.ChoiceSource.ChoiceOptions.Count && choiceIndex < choiceSession.Choices.Count)
                    {
                        premiumManager.ShowFallbackText();
                        premiumManager.ShowChoice(choiceSession.ChoiceSource.ChoiceOptions[choiceIndex], choiceSession.Choices[choiceIndex], 1, -92, false,
                            choiceSession.ChoiceSource.NeedsSubscription(choiceIndex, LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)),
                            choiceSession.ChoiceSource.IgnoredEventId);
                        premiumManager.SetCostVisibility(true);
                        ApplyChoiceCostDisplay(premiumManager, choiceIndex);
                    }
                    UpdatePremiumHint();
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    public void SetLoungeSingleLookTitleExpand(float expand)
    {
        itemTitleExtraWidth = expand;
    }

    /// <summary>
    /// Clears environmentChanging, one of the five flags that gate OnButtonPrevClick.
    /// </summary>
    private void ResetNavigationCooldown()
    {
        environmentChanging = false;
    }

    /// <summary>
    /// Does nothing without a session or choice source. Only choices that are not free get their
    /// cost display reapplied.
    /// </summary>
    public void RefreshShopCostDisplays()
    {
        try
        {
            if (choiceSession == null || choiceSession.ChoiceSource == null)
            {
                return;
            }

            for (int i = 0; i < choiceObjects.Count; i++)
            {
                int choiceIndex = GetChoiceIndex(i);
                if (!IsChoiceFree(choiceIndex))
                {
                    ChoicePremiumManager premiumManager = choiceObjects[i].GetComponent<ChoicePremiumManager>();
                    if (null != premiumManager)
                    {
                        ApplyChoiceCostDisplay(premiumManager, choiceIndex);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Every gating flag must be false. With 3 choices, index 0 becomes 2. With no objects, the
    /// index stays the same, but SelectChoice and the dispatch still run.
    /// </summary>
    public void OnButtonPrevClick()
    {
        if (!isTransitioning && !fadingOutBack && !fadeCheckSuspended && !environmentChanging && !hasShownEnergyHint)
        {
            if (choiceObjects.Count > 0)
            {
                currentChoiceIndex--;
                if (currentChoiceIndex < 0)
                {
                    currentChoiceIndex = choiceObjects.Count - 1;
                }
            }
            UpdateChoiceData(currentChoiceIndex, false, -1);
            EventDispatcher.Instance.Dispatch("OnTryToFireNoteshowTimer", 0f);
        }
    }

    public void PlayLoungeChoiceConfirmedEffects(bool isPremium)
    {
        // Example: a call at 10.0 s is accepted, a call at 10.3 s is ignored, and a call at 10.6 s
        // is accepted. Only accepted calls move lastEffectTime.
        if (Time.unscaledTime - lastEffectTime < ConfirmedEffectCooldown)
        {
            return;
        }
        lastEffectTime = Time.unscaledTime;

        try
        {
            // PlaySfx reports whether it played, and short-circuiting stops at the first name that
            // works. So "sparkles" plays only when all three earlier names fail.
            if (!AudioManager.SharedInstance.PlaySfx("sparklesbundles", false)
                && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles", false)
                && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
            {
                AudioManager.SharedInstance.PlaySfx("sparkles", false);
            }

            if (isPremium)
            {
                premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
                premiumParticles.Play();
                // The particles start now, and PlayParticlesAfterDelay is started with a 2-second
                // argument.
                StartCoroutine(PlayParticlesAfterDelay(premiumParticles, 2f));
            }
            else
            {
                standardParticles.GetComponent<AnimationScale>().PlayAnimation();
                standardParticles.Play();
                StartCoroutine(PlayParticlesAfterDelay(standardParticles, 2f));
            }

            // The glow goes on the last character in the list, and only while not fading out and
            // when that entry has a pooled slot. If no acknowledge effect loads, the glow is
            // skipped.
            if (!fadingOutBack && npcCharacters.Count > 0)
            {
                CharacterRenderTexturePool.CharacterSlot slot = npcSlots[npcCharacters.Count - 1];
                if (slot != null)
                {
                    AssetCustomEffects effects = TransitionEffects.LoadAcknowledgeEffect();
                    if (null != effects)
                    {
                        TransitionEffects.StartAcknowledgeGlow(slot, effects, isPremium);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Needs the show button to exist, be active and be interactable. A missing button counts as
    /// unavailable, unlike the hide check.
    /// </summary>
    private bool IsShowButtonAvailable()
    {
        return null != slidingPanelButtonShow && slidingPanelButtonShow.gameObject.activeSelf && slidingPanelButtonShow.interactable;
    }

    /// <summary>
    /// Prefers the pooled slot's canvas group and falls back to the character object's component.
    /// Returns null when both are absent. slotIndex must be valid for both lists.
    /// </summary>
    private CanvasGroup GetEntryCanvasGroup(int slotIndex)
    {
        if (npcSlots[slotIndex] != null)
        {
            return npcSlots[slotIndex].canvasGroup;
        }
        if (null == npcCharacters[slotIndex])
        {
            return null;
        }
        return npcCharacters[slotIndex].GetComponent<CanvasGroup>();
    }

    private void UpdatePremiumHint()
    {
        if (!choicesEnabled || null == premiumInfoInstance)
        {
            return;
        }

        try
        {
            // The hint turns on if the viewed choice is available and among the hidden indices, or
            // if it costs at least 1. It then turns off again if that choice was already
            // purchased. Example: viewedIndex -1 gives cost -1, so there is no hint.
            int viewedIndex = GetViewedRemappedChoiceIndex();
            bool showHint = viewedIndex >= 0 && IsChoiceAvailable(viewedIndex) && hiddenChoiceIndices.Contains(viewedIndex);
            if ((viewedIndex >= 0 ? choiceSession.ChoiceSource.GetShopCurrencyChecked(viewedIndex) : -1) >= 1)
            {
                showHint = true;
            }
            if (showHint && viewedIndex < choiceSession.ChoiceSource.ChoiceOptions.Count
                && SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[viewedIndex], choiceSession.ChoiceSource.HasAvatarAssets, choiceSession.ChoiceSource.IgnoredEventId))
            {
                showHint = false;
            }
            // The start delay is set only when the hint goes from inactive to shown, so a hint
            // that is already visible isn't delayed again.
            if (showHint && !premiumInfoInstance.activeSelf)
            {
                AnimationCanvasGroupAlpha alpha = premiumInfoInstance.GetComponent<AnimationCanvasGroupAlpha>();
                if (null != alpha)
                {
                    alpha.delayAtStart = 48f;
                }
            }
            premiumInfoInstance.SetActive(showHint);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void SkipChoiceSwipeTutorial()
    {
        // The checkpoint is recorded before the dispatch. The same order is kept in the other
        // tutorial step handlers below.
        choiceSession.OnCheckpointReached(31);
        EventDispatcher.Instance.TriggerOrQueueD("Choice swipe tutorial frame container not available, tutorial skipped:", 523f);
    }

    /// <summary>
    /// A pooled slot goes back to the pool before both entries are cleared. Without a pool, the
    /// slot is just dropped.
    /// </summary>
    private void ReleaseEntryAt(int slotIndex)
    {
        if (null != characterTexturePool && npcSlots[slotIndex] != null)
        {
            characterTexturePool.ReleaseSlot(npcSlots[slotIndex]);
        }
        npcSlots[slotIndex] = null;
        npcCharacters[slotIndex] = null;
    }

    /// <summary>
    /// Must run every frame, because the mouse down and up checks and the touch phases are true
    /// only on the frame they happen. The first touch is read if any touch exists; otherwise the
    /// mouse is read.
    /// </summary>
    public void UpdateSwipeToBrowse()
    {
        try
        {
            bool began = false;
            bool ended = false;
            bool cancelled = false;
            Vector2 position = Vector2.zero;

            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                position = touch.position;
                if (touch.phase == TouchPhase.Began)
                {
                    began = true;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    ended = true;
                }
                else if (touch.phase == TouchPhase.Canceled)
                {
                    cancelled = true;
                }
                // A second finger cancels the gesture even if the first touch just ended.
                if (Input.touchCount > 1)
                {
                    cancelled = true;
                }
            }
            else
            {
                position = Input.mousePosition;
                if (Input.GetMouseButtonDown(0))
                {
                    began = true;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    ended = true;
                }
            }

            if (cancelled)
            {
                arePopupHandlersRegistered = false;
                return;
            }

            if (began)
            {
                // Only arms when browsing is allowed and the press isn't over blocking UI. Start
                // position and time are kept for the release check.
                arePopupHandlersRegistered = CanBrowseChoices(false) && !IsPointerOverBlockingUi(position);
                swipeStartPosition = position;
                swipeStartTime = Time.unscaledTime;
                return;
            }

            if (ended && arePopupHandlersRegistered)
            {
                arePopupHandlersRegistered = false;
                // Browsing is checked again on release, with true, because state may have changed
                // during the drag.
                if (!CanBrowseChoices(true))
                {
                    return;
                }
                if (Time.unscaledTime - swipeStartTime > MaxSwipeDuration)
                {
                    return;
                }
                Vector2 delta = position - swipeStartPosition;
                // Example: on a 1080-pixel-wide screen, the horizontal travel must be at least
                // 129.6 pixels.
                if (Mathf.Abs(delta.x) < Screen.width * MinSwipeWidthRatio)
                {
                    return;
                }
                // Example: dx 200 and dy 150 need at least 225 horizontal, so this is not a swipe.
                if (Mathf.Abs(delta.x) < Mathf.Abs(delta.y) * MinHorizontalSwipeRatio)
                {
                    return;
                }
                // The fading choice is faded out and the frame is recorded before navigating. A
                // leftward swipe (negative dx) goes to the previous choice, and a rightward one to
                // the next.
                HideFadingChoice(true);
                lastSwipeFrame = Time.frameCount;
                if (delta.x < 0f)
                {
                    OnButtonPrevClick();
                }
                else
                {
                    OnButtonNextClick();
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private bool IsLoggableMessage(string message)
    {
        if (message.Equals("SceneLobbyManager2.OnLiveProfileThemeBackgroundCdnFailed(): live profile theme ", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Indices 1 and 3 get their own labels. Every other value, including negative ones, falls back
    /// to the default label.
    /// </summary>
    private static string GetStatLabelForIndex(int statIndex)
    {
        if (statIndex == 1)
        {
            return AppConfig.Asset5EmojiIndex10;
        }
        if (statIndex == 3)
        {
            return AppConfig.Asset5EmojiIndex11;
        }
        return AppConfig.Asset5EmojiIndex9;
    }

    private CanvasGroup GetEntryCanvasGroupAlt(int slotIndex)
    {
        if (npcSlots[slotIndex] != null)
        {
            return npcSlots[slotIndex].canvasGroup;
        }
        if (null == npcCharacters[slotIndex])
        {
            return null;
        }
        return npcCharacters[slotIndex].GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Caches components and the panel's rest position. storyItemPivot and slidingPanel must be
    /// assigned, or this throws. DontDestroyOnLoad keeps the manager across scene loads.
    /// </summary>
    private void Awake()
    {
        storyItemSlide = storyItemPivot.GetComponent<AnimationTranslation>();
        canvasGroupAlpha = GetComponent<AnimationCanvasGroupAlpha>();
        slidingPanelRect = slidingPanel.GetComponent<RectTransform>();
        panelRestPosition = slidingPanelRect.anchoredPosition;
        DontDestroyOnLoad(gameObject);
    }

    private void OnTrialModeTutorialStep()
    {
        choiceSession.OnCheckpointReached(36);
        EventDispatcher.Instance.Dispatch("trialmode", 1729f);
    }

    private void OnStoryChoiceTutorialStep()
    {
        choiceSession.OnCheckpointReached(20);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnIncentiveThanksStep()
    {
        choiceSession.OnCheckpointReached(6);
        EventDispatcher.Instance.Dispatch("incentadthanks", 611f);
    }

    public void ApplyTitleExpand(float expand)
    {
        itemTitleExtraWidth = expand;
    }
}
