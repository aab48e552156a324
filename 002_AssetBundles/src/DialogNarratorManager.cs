/*
 * Builds and animates the narrator dialog box for one story step. Initialize reads a StoryDialogue
 * and orders its lines into m_sortedSubChoicesIndices: a bulk tier keeps the source order,
 * otherwise orb-cost lines come first. It then creates one button per line from the free, premium
 * or per-stat prefab and wires each button to a handler for its original line index. A click or
 * the timeout reports the chosen index through OnCheckpointReached and the "OnStoryChoiceClick"
 * event, and the confirm event then releases the countdown. Update drives the countdown display,
 * the warning sound and the automatic pick, and OnDestroy tears down buttons, widgets and tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class DialogNarratorManager : MonoBehaviour
{
    public int additionalDialogOffsetY; // Used to move the dialog box a bit to the top/bottom to avoid getting the text cut-off.
    /// <summary>
    /// Selects the divisor in GetAdditionalVerticalOffset: 4 for a small font, 2 otherwise.
    /// </summary>
    public bool isSmallFont = false;
    public bool adjustVerticalOffsetBasedOnTextLength = false; // For narrations without a title, when the dialog box gets too small sometimes the narration text can get cut-off on the edge of the canvas. This option adjust the additionalDialogOffsetY based on the amount of character in the narration.

    /// <summary>
    /// Final scale each choice button tweens up to when it appears, and the original scale handed
    /// to each button's AnimationPress.
    /// </summary>
    public float choicesScaleCoefficient = 1.0f;

    public const float buttonFadeInTime = 0.35f; // In seconds.
    public const float buttonWaitInLine = 0.25f; // In seconds.
    public const float firstButtonWaitInLine = 0.30f; // In seconds.

    public const float animationAppearFadeTime = 0.35f; // In seconds.
    public const float animationAppearScaleTime = 0.25f; // In seconds.
    public const float animationAppearTranslateTime = 0.25f; // In seconds.
    public const float animationDisappearFadeTime = 0.2f; // In seconds.
    public const float animationDisappearTranslateTime = 0.5f; // In seconds.
    public const float fadeOutTime = 0.5f; // In seconds.

    /// <summary>
    /// Starting local scale of the box in AppearAnimation, which then tweens it to
    /// DisplayTuning.LerpAspectLevelE().
    /// </summary>
    public Vector3 animationAppearScaleCoef = new Vector3(0.9f, 0.9f, 0.9f);
    /// <summary>
    /// AppearAnimation offsets the box by the negative of this vector and then tweens its anchored
    /// position by the vector itself.
    /// </summary>
    public Vector2 animationAppearTranslationAmount = new Vector2(-30.0f, 5.0f);
    /// <summary>
    /// Added to the anchored position by DisappearAnimation; (0, 32) slides the box 32 units up.
    /// </summary>
    public Vector2 animationDisappearTranslationAmount = new Vector2(0.0f, 32.0f);
    /// <summary>
    /// Vertical step between choice buttons: the button at display position i gets choiceOffset * i
    /// added to its y, so with -130 the third button moves 260 units down.
    /// </summary>
    public int choiceOffset = -130;

    /// <summary>
    /// Horizontal nudge applied to every choice button, multiplied by
    /// DisplayTuning.HalfPowerCurveC() first.
    /// </summary>
    public static Vector2 maxCriticalAspectRatioOffset = new Vector2(-30.0f, 0.0f);
    public int maxTitleCharactersCount = 128;
    public bool textTypeAnimation = true;
    /// <summary>
    /// When positive, a title that is exactly "..." or the single ellipsis character is moved
    /// vertically by this many units; zero or negative leaves the title where it is.
    /// </summary>
    public int genericNarratorTitleDisplacement;
    /// <summary>
    /// Prefabs picked per line: standard for free lines, premium for orb costs, and one stat prefab
    /// per PlayerStat value for stat costs.
    /// </summary>
    public GameObject choiceStandardPrefab;
    public GameObject choicePremiumPrefab;
    public GameObject choiceStat0Prefab;
    public GameObject choiceStat1Prefab;
    public GameObject choiceStat2Prefab;
    public GameObject choiceStat3Prefab;
    public GameObject choiceStat4Prefab;
    public GameObject choiceStat5Prefab;
    public GameObject choiceStat6Prefab;
    /// <summary>
    /// Parent of every choice button; SetParent is called with worldPositionStays false, so each
    /// button keeps its prefab's local layout under this pivot.
    /// </summary>
    public GameObject choicesPivot;
    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textBody;
    public TextMeshProUGUI textBodyTypeAnimation;
    /// <summary>
    /// Countdown widgets; timerParent is only activated when the narrator sets a positive timeout.
    /// </summary>
    public GameObject timerParent;
    public TextMeshProUGUI textTimer;
    public Image imageTimerFillDefault;
    public Image imageTimerFillRed;
    public GameObject timerArrowPivot;
    public GameObject decorObject;
    /// <summary>
    /// Parent for the single premium currency widget or stat widget created during Initialize.
    /// </summary>
    public GameObject currencyPivot;
    public GameObject premiumInfoPrefab;
    public GameObject stat0InfoPrefab;
    public GameObject stat1InfoPrefab;
    public GameObject stat2InfoPrefab;
    public GameObject stat3InfoPrefab;
    public GameObject stat4InfoPrefab;
    public GameObject stat5InfoPrefab;
    public GameObject stat6InfoPrefab;

    /// <summary>
    /// At most one of each is created while the buttons are built, and both are destroyed in
    /// OnDestroy.
    /// </summary>
    private GameObject premiumInfoInstance;
    private GameObject statPointInfoInstance;
    /// <summary>
    /// Button objects in display order, which is the sorted order rather than the line order.
    /// </summary>
    private List<GameObject> choicesButtons = new List<GameObject>();
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;
    /// <summary>
    /// Becomes true once a click is accepted; while it is false, Update keeps adding frame time to
    /// SceneStoryManager.choiceDecisionTime.
    /// </summary>
    private bool m_canChoose;
    private StoryDialogue m_narrationToDisplay;
    /// <summary>
    /// Save data whose Body supplies the language for custom events and receives the recorded
    /// choice in OnChoiceConfirmed.
    /// </summary>
    private StorySaveData m_choiceAnimationData;
    /// <summary>
    /// Countdown pool item; it is null when there is no timeout or after it has been released, and
    /// then Update skips all timer work.
    /// </summary>
    private DecayingPoolItem m_secondsToDecide;
    /// <summary>
    /// Character count of the resolved, capitalized body text, read by GetAdditionalVerticalOffset.
    /// </summary>
    private int m_bodyTextLength;
    /// <summary>
    /// Display position of the first free button, used by the automatic pick on timeout; it stays
    /// -1 if every shown line costs something.
    /// </summary>
    private int m_firstPremiumOrStatsItemIndex = -1;
    /// <summary>
    /// Maps display position to line index: entry i is the line shown by the i-th button.
    /// </summary>
    private List<int> m_sortedSubChoicesIndices = new List<int>();
    /// <summary>
    /// Frame countdown that blocks repeat clicks. A click sets it to 20, and Update lowers it by
    /// one per frame down to -1. Clicks are ignored while it is above zero.
    /// </summary>
    private int m_onTimeoutCheckTimer = -1;

    /// <summary>
    /// Only a null narration is rejected; Initialize handles null Lines or a null Narrator itself.
    /// </summary>
    private bool InputDataIsValid()
    {
        if (m_narrationToDisplay == null)
        {
            GameUtils.LogDebugIfOn("DialogPlayerCharacterManager.InputDataIsValid() - step is null.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the whole dialog and returns true only when a premium currency widget was created,
    /// that is, when at least one premium line shown is still unpaid. Run it once per instance,
    /// because m_sortedSubChoicesIndices and choicesButtons are only appended to here.
    /// </summary>
    public bool Initialize(StoryDialogue story, StorySaveData choiceAnimationData, SafeCounter[] stats)
    {
        m_narrationToDisplay = story;
        m_choiceAnimationData = choiceAnimationData;

        // With no narration it returns before touching any widget, so the box stays at the zero
        // alpha set in Awake.
        if (!InputDataIsValid())
        {
            return false;
        }

        if (m_narrationToDisplay.Lines != null && m_narrationToDisplay.Lines.Count > 0)
        {
            if (m_narrationToDisplay.Narrator != null)
            {
                // Dynamic events trim orbCosts down to one value per line; for example, 5 costs
                // and 3 lines removes 2 values.
                if (m_narrationToDisplay.Narrator.Flags.Contains("dynamic"))
                {
                    if (m_narrationToDisplay.Narrator.Costs.Count > m_narrationToDisplay.Lines.Count)
                    {
                        m_narrationToDisplay.Narrator.RemoveChoiceDataFromStart(m_narrationToDisplay.Narrator.Costs.Count - m_narrationToDisplay.Lines.Count);
                    }
                }
                else
                {
                    // Other events fill their custom values only when the narrator accepts the
                    // line count; any exception is logged and building continues with the values
                    // as they are.
                    try
                    {
                        if (m_narrationToDisplay.Narrator.HasAnyChoiceCountMismatch(m_narrationToDisplay.Lines.Count))
                        {
                            m_narrationToDisplay.Narrator.RemoveSuffixedRows(choiceAnimationData.Body.GetRecordedVideoLayers());
                        }
                    }
                    catch (System.Exception e)
                    {
                        GameUtils.LogException3(e);
                    }
                }
            }

            // a bulk choice type keeps the choices in their original order
            if (m_narrationToDisplay.Narrator != null)
            {
                // The first bulk entry found fills the mapping with the identity order 0..n-1 and
                // stops the scan; if there is none, the list stays empty for the sort below.
                for (int i = 0; i < m_narrationToDisplay.Narrator.ChoiceOptions.Count; i++)
                {
                    if (m_narrationToDisplay.Narrator.ChoiceOptions[i].AssignTier() == ProductTier.bulk)
                    {
                        for (int j = 0; j < m_narrationToDisplay.Lines.Count; j++)
                        {
                            m_sortedSubChoicesIndices.Add(j);
                        }

                        break;
                    }
                }
            }

            // premium choices first, then all the other choices
            if (m_sortedSubChoicesIndices.Count == 0)
            {
                // Two passes: pass 0 takes lines with an orb cost above zero, and pass 1 takes
                // every other line, each pass keeping line order. Example: orbCosts [0, 5, 0] with
                // statCosts [0, 0, 3] gives [1, 0, 2]. Stat-cost lines count as non-premium here,
                // and lines beyond the cost lists count as free.
                for (int tmpType = 0; tmpType < 2; tmpType++)
                {
                    for (int tmpSubChoiceIndex = 0; tmpSubChoiceIndex < m_narrationToDisplay.Lines.Count; tmpSubChoiceIndex++)
                    {
                        int costType = 0;

                        if (m_narrationToDisplay.Narrator != null)
                        {
                            if (tmpSubChoiceIndex < m_narrationToDisplay.Narrator.Costs.Count && m_narrationToDisplay.Narrator.Costs[tmpSubChoiceIndex] > 0)
                            {
                                costType = 1;
                            }
                            else if (tmpSubChoiceIndex < m_narrationToDisplay.Narrator.Stats.Count && m_narrationToDisplay.Narrator.Stats[tmpSubChoiceIndex] > 0)
                            {
                                costType = 2;
                            }
                        }

                        if ((tmpType == 0 && costType == 1) || (tmpType != 0 && costType != 1))
                        {
                            m_sortedSubChoicesIndices.Add(tmpSubChoiceIndex);
                        }
                    }
                }
            }
        }

        // Both texts pass through ResolvePercentVariables before display; only the body is
        // capitalized and has its length stored.
        string localizedTitle = story.GetSecondaryText12();
        localizedTitle = StoryVariables.ResolvePercentVariables(localizedTitle);
        string localizedTextToDisplay = StoryVariables.ResolvePercentVariables(story.GetPrimaryText14());
        localizedTextToDisplay = GameUtils.CapitalizeFirstLetterAlt(localizedTextToDisplay);
        m_bodyTextLength = localizedTextToDisplay.Length;

        textTitle.fontSizeMin = 12;
        textTitle.SetText(localizedTitle);

        if (genericNarratorTitleDisplacement > 0)
        {
            if (localizedTitle.Equals("...") || localizedTitle.Equals("…"))
            {
                LayoutHelper.OffsetPosition(textTitle.GetComponent<RectTransform>(), 0, genericNarratorTitleDisplacement);
            }
        }

        // The static body gets the full text at once; with typing on, Awake has made it
        // transparent and the AnimationTextType copy reveals the same text.
        textBody.SetText(localizedTextToDisplay);
        if (textTypeAnimation)
        {
            textBodyTypeAnimation.GetComponent<AnimationTextType>().Initialize(localizedTextToDisplay);
        }
        SceneStoryManager.localizedLine = "...: " + localizedTextToDisplay;

        // A countdown exists only with a narrator and a positive timeout; otherwise
        // m_secondsToDecide stays null.
        if (m_narrationToDisplay.Narrator != null && m_narrationToDisplay.Narrator.TimerSeconds > 0)
        {
            m_secondsToDecide = DecayingPoolItem.CreateValueEntry((float)m_narrationToDisplay.Narrator.TimerSeconds, true);
            timerParent.SetActive(true);
        }

        // Counts the buttons already placed, so each new button is shifted one choiceOffset
        // further than the previous one.
        int additionalVerticalOffset = 0;
        // The decoration is hidden first and shown again only when the narration has lines to
        // choose from.
        if (decorObject != null)
        {
            decorObject.SetActive(false);
        }

        if (m_narrationToDisplay.Lines != null && m_narrationToDisplay.Lines.Count > 0)
        {
            if (decorObject != null)
            {
                decorObject.SetActive(true);
            }

            // i is the display position; GetIndexForSortedChoiceIndex(i) gives the line index used
            // for text, costs and the click handler.
            for (int i = 0; i < m_narrationToDisplay.Lines.Count; i++)
            {
                GameObject choiceInstance = null;
                int costType = 0; // 0 Free, 1 Premium, 2 Stat

                // Cost styling applies only to requireResources events; any other kind, or a
                // missing narrator, shows every line as a standard free choice even if it has
                // costs.
                if (m_narrationToDisplay.Narrator != null && m_narrationToDisplay.Narrator.category == StoryStepChoiceMeta.AssetCategory.text)
                {
                    if (GetIndexForSortedChoiceIndex(i) < m_narrationToDisplay.Narrator.Costs.Count && m_narrationToDisplay.Narrator.Costs[GetIndexForSortedChoiceIndex(i)] > 0)
                    {
                        costType = 1;
                    }
                    else if (GetIndexForSortedChoiceIndex(i) < m_narrationToDisplay.Narrator.Stats.Count && m_narrationToDisplay.Narrator.Stats[GetIndexForSortedChoiceIndex(i)] > 0)
                    {
                        costType = 2;
                    }
                }

                if (costType == 2)
                {
                    switch (m_narrationToDisplay.Narrator.StatTypes[GetIndexForSortedChoiceIndex(i)])
                    {
                        case PlayerStat.stat0:
                            {
                                choiceInstance = Instantiate(choiceStat0Prefab);
                                break;
                            }
                        case PlayerStat.stat1:
                            {
                                choiceInstance = Instantiate(choiceStat1Prefab);
                                break;
                            }
                        case PlayerStat.stat2:
                            {
                                choiceInstance = Instantiate(choiceStat2Prefab);
                                break;
                            }
                        case PlayerStat.stat3:
                            {
                                choiceInstance = Instantiate(choiceStat3Prefab);
                                break;
                            }
                        case PlayerStat.stat4:
                            {
                                choiceInstance = Instantiate(choiceStat4Prefab);
                                break;
                            }
                        case PlayerStat.stat5:
                            {
                                choiceInstance = Instantiate(choiceStat5Prefab);
                                break;
                            }
                        case PlayerStat.stat6:
                            {
                                choiceInstance = Instantiate(choiceStat6Prefab);
                                break;
                            }
                    }

                    choiceInstance.transform.SetParent(choicesPivot.transform, false);
                    LayoutHelper.OffsetPosition(choiceInstance.GetComponent<RectTransform>(), maxCriticalAspectRatioOffset * DisplayTuning.HalfPowerCurveC());
                    // Gives the stat button its line text, the stat cost and the player's current
                    // value of that stat, read from stats at the PlayerStat's integer value.
                    choiceInstance.GetComponent<ChoiceStatManager>().Initialize(m_narrationToDisplay.Lines[GetIndexForSortedChoiceIndex(i)], m_narrationToDisplay.Narrator.Stats[GetIndexForSortedChoiceIndex(i)], stats[(int)m_narrationToDisplay.Narrator.StatTypes[GetIndexForSortedChoiceIndex(i)]].Value(),-1);
                    choiceInstance.GetComponent<ChoiceStatManager>().ExtendRightSide();

                    // Stats info. Only one instance.
                    try
                    {
                        // Only the first stat-gated line in display order creates the stat widget,
                        // so the widget shows that line's stat even when other lines use different
                        // stats. The outer catch logs any failure and the loop goes on.
                        if (null == statPointInfoInstance)
                        {
                            switch (m_narrationToDisplay.Narrator.StatTypes[GetIndexForSortedChoiceIndex(i)])
                            {
                                case PlayerStat.stat0:
                                    {
                                        statPointInfoInstance = Instantiate(stat0InfoPrefab);
                                        break;
                                    }
                                case PlayerStat.stat1:
                                    {
                                        statPointInfoInstance = Instantiate(stat1InfoPrefab);
                                        break;
                                    }
                                case PlayerStat.stat2:
                                    {
                                        statPointInfoInstance = Instantiate(stat2InfoPrefab);
                                        break;
                                    }
                                case PlayerStat.stat3:
                                    {
                                        statPointInfoInstance = Instantiate(stat3InfoPrefab);
                                        break;
                                    }
                                case PlayerStat.stat4:
                                    {
                                        statPointInfoInstance = Instantiate(stat4InfoPrefab);
                                        break;
                                    }
                                case PlayerStat.stat5:
                                    {
                                        statPointInfoInstance = Instantiate(stat5InfoPrefab);
                                        break;
                                    }
                                case PlayerStat.stat6:
                                    {
                                        statPointInfoInstance = Instantiate(stat6InfoPrefab);
                                        break;
                                    }
                            }

                            statPointInfoInstance.transform.SetParent(currencyPivot.transform, false);
                            statPointInfoInstance.GetComponent<StatPointInfoManager>().Initialize(m_narrationToDisplay.Narrator.StatTypes[GetIndexForSortedChoiceIndex(i)], stats[(int)m_narrationToDisplay.Narrator.StatTypes[GetIndexForSortedChoiceIndex(i)]].Value());

                            try
                            {
                                // Event types containing "hidestatinfo" still create the widget
                                // but hide it.
                                if (m_narrationToDisplay.Narrator.Flags.Contains("hidestatinfo"))
                                {
                                    statPointInfoInstance.SetActive(false);
                                }
                            }
                            catch (System.Exception e)
                            {
                                GameUtils.LogException3(e);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        GameUtils.LogException3(e);
                    }
                }
                else if (costType == 1)
                {
                    choiceInstance = Instantiate(choicePremiumPrefab);
                    LayoutHelper.OffsetPosition(choiceInstance.GetComponent<RectTransform>(), maxCriticalAspectRatioOffset * DisplayTuning.HalfPowerCurveC());
                    choiceInstance.transform.SetParent(choicesPivot.transform, false);

                    // Lines already purchased are shown at cost 0 and create no currency widget.
                    // Unpaid lines show their orb cost and create the shared currency widget once.
                    if (SceneStoryManager.PremiumChoicePurchased(m_narrationToDisplay.Narrator.ChoiceOptions[GetIndexForSortedChoiceIndex(i)], m_narrationToDisplay.Narrator.HasAvatarAssets, m_narrationToDisplay.Narrator.IgnoredEventId))
                    {
                        choiceInstance.GetComponent<ChoicePremiumManager>().Initialize(m_narrationToDisplay.Narrator.ChoiceOptions[GetIndexForSortedChoiceIndex(i)], m_narrationToDisplay.Lines[GetIndexForSortedChoiceIndex(i)], 0, -1, false, m_narrationToDisplay.Narrator.NeedsSubscription(GetIndexForSortedChoiceIndex(i), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), m_narrationToDisplay.Narrator.IgnoredEventId);
                    }
                    else
                    {
                        if (null == premiumInfoInstance)
                        {
                            premiumInfoInstance = Instantiate(premiumInfoPrefab);
                            premiumInfoInstance.transform.SetParent(currencyPivot.transform, false);
                            premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().Initialize("OnStoryCurrencyInfoClick");
                        }

                        choiceInstance.GetComponent<ChoicePremiumManager>().Initialize(m_narrationToDisplay.Narrator.ChoiceOptions[GetIndexForSortedChoiceIndex(i)], m_narrationToDisplay.Lines[GetIndexForSortedChoiceIndex(i)], m_narrationToDisplay.Narrator.Costs[GetIndexForSortedChoiceIndex(i)], -1, false, m_narrationToDisplay.Narrator.NeedsSubscription(GetIndexForSortedChoiceIndex(i), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), m_narrationToDisplay.Narrator.IgnoredEventId);
                    }

                    // Both paths then let SwitchCost choose the cost display from whether
                    // QualifiesAsAdBasedChoice accepts this line's choice type, its cost type and
                    // the narrator's ad setting.
                    choiceInstance.GetComponent<ChoicePremiumManager>().SwitchCost(SceneStoryManager.QualifiesAsAdBasedChoice(m_narrationToDisplay.Narrator.ChoiceOptions[GetIndexForSortedChoiceIndex(i)], m_narrationToDisplay.Narrator.CostStrings[GetIndexForSortedChoiceIndex(i)], m_narrationToDisplay.Narrator.HasAvatarAssets));
                }
                else // costType == 0
                {
                    // Records the first free button's display position for the automatic pick in
                    // OnChoosingTimeout.
                    if (m_firstPremiumOrStatsItemIndex < 0)
                    {
                        m_firstPremiumOrStatsItemIndex = i;
                    }

                    choiceInstance = Instantiate(choiceStandardPrefab);
                    choiceInstance.transform.SetParent(choicesPivot.transform, false);
                    LayoutHelper.OffsetPosition(choiceInstance.GetComponent<RectTransform>(), maxCriticalAspectRatioOffset * DisplayTuning.HalfPowerCurveC());
                    choiceInstance.GetComponent<ChoiceStandardManager>().Initialize(m_narrationToDisplay.Lines[GetIndexForSortedChoiceIndex(i)], -1);
                }

                // Added to the position the prefab and the horizontal nudge already gave, so the
                // buttons stack in display order.
                choiceInstance.GetComponent<RectTransform>().anchoredPosition += new Vector2(0.0f, (float)(choiceOffset * additionalVerticalOffset));

                Button choiceButton = choiceInstance.GetComponent<Button>();
                // Handlers are bound by line index, not display position, so a click reports the
                // same index whatever order the buttons appear in; lines with index 6 or above get
                // no handler.
                if (GetIndexForSortedChoiceIndex(i) == 0)
                {
                    choiceButton.onClick.AddListener(OnFirstChoiceSelected);
                }
                else if (GetIndexForSortedChoiceIndex(i) == 1)
                {
                    choiceButton.onClick.AddListener(OnSecondChoiceSelected);
                }
                else if (GetIndexForSortedChoiceIndex(i) == 2)
                {
                    choiceButton.onClick.AddListener(OnThirdChoiceSelected);
                }
                else if (GetIndexForSortedChoiceIndex(i) == 3)
                {
                    choiceButton.onClick.AddListener(OnFourthChoiceSelected);
                }
                else if (GetIndexForSortedChoiceIndex(i) == 4)
                {
                    choiceButton.onClick.AddListener(OnFifthChoiceSelected);
                }
                else if (GetIndexForSortedChoiceIndex(i) == 5)
                {
                    choiceButton.onClick.AddListener(OnSixthChoiceSelected);
                }


                choicesButtons.Add(choiceInstance);
                additionalVerticalOffset++;
            }
        }

        // With no buttons, nothing is faded in and the decision clock is not reset.
        if (choicesButtons.Count > 0)
        {
            SceneStoryManager.choiceDecisionTime = 0.0f;
            StartCoroutine(OnAnimationFinishedAppearing());
        }

        // Failures while setting the press scale are logged and do not change the return value.
        try
        {
            for (int i = 0; i < choicesButtons.Count; i++)
            {
                if (null != choicesButtons[i])
                {
                    AnimationPress animationButtonPress = choicesButtons[i].GetComponent<AnimationPress>();
                    if (null != animationButtonPress)
                    {
                        animationButtonPress.SetOriginalScaleCoefficient(choicesScaleCoefficient);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }

        return (null != premiumInfoInstance);
    }

    /// <summary>
    /// Initialize fills the mapping with exactly one entry per line before reading it; an index
    /// outside that range throws.
    /// </summary>
    private int GetIndexForSortedChoiceIndex(int choiceSortedIndex)
    {
        return m_sortedSubChoicesIndices[choiceSortedIndex];
    }

    /// <summary>
    /// Hides every button at once, then waits firstButtonWaitInLine when typing is on. It then
    /// reveals the buttons one by one, 0.25 s apart (scaled by GetAsf2Scale). Each button fades in
    /// and grows from 0.65 to choicesScaleCoefficient over 0.35 s with an overshooting ease. The
    /// loop waits only the stagger, not the tweens. Example with both scales at 1 and typing on:
    /// the buttons start at 0.55, 0.80 and 1.05 s.
    /// </summary>
    private IEnumerator OnAnimationFinishedAppearing()
    {
        for (int i = 0; i < choicesButtons.Count; i++)
        {
            choicesButtons[i].GetComponent<CanvasGroup>().alpha = 0.0f;
        }

        if (textTypeAnimation)
        {
            yield return new WaitForSeconds(firstButtonWaitInLine * GameBalance.Instance.GetAsf2Scale());
        }

        for (int i = 0; i < choicesButtons.Count; i++)
        {
            yield return new WaitForSeconds(0.25f * GameBalance.Instance.GetAsf2Scale());

            choicesButtons[i].GetComponent<CanvasGroup>().DOFade(1.0f, 0.35f * GameBalance.Instance.GetAsf1Scale());
            RectTransform rect = choicesButtons[i].GetComponent<RectTransform>();
            LayoutHelper.SetAnimationScale(rect, 0.65f, 0.65f, 0.65f);
            rect.DOScale(choicesScaleCoefficient, 0.35f * GameBalance.Instance.GetAsf1Scale()).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Call after Initialize to show the box: it fades the CanvasGroup up from the 0 set in Awake,
    /// scales from animationAppearScaleCoef and slides in over 0.25 s, all scaled by GetAsf0Scale.
    /// </summary>
    public void AppearAnimation()
    {
        if (textTypeAnimation)
        {
            StartCoroutine(StartTypeAnimation());
        }

        canvasGroup.DOFade(1.0f, 0.35f * GameBalance.Instance.GetAsf0Scale());
        rectTransform.localScale = animationAppearScaleCoef;
        rectTransform.DOScale(DisplayTuning.LerpAspectLevelE(), 0.25f * GameBalance.Instance.GetAsf0Scale());
        // The casts truncate toward zero, while the tween below adds the unrounded vector; with
        // whole-number amounts such as the default (-30, 5), the two match.
        LayoutHelper.OffsetPosition(rectTransform, (int)(-animationAppearTranslationAmount.x), (int)(-animationAppearTranslationAmount.y));
        rectTransform.DOAnchorPos(rectTransform.anchoredPosition + animationAppearTranslationAmount, 0.25f * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.InSine);
    }

    /// <summary>
    /// Fades out over animationDisappearFadeTime and slides by animationDisappearTranslationAmount
    /// over 0.5 s; the object is not destroyed here.
    /// </summary>
    public void DisappearAnimation()
    {
        canvasGroup.DOFade(0.0f, animationDisappearFadeTime * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.OutQuad);
        rectTransform.DOAnchorPos(rectTransform.anchoredPosition + animationDisappearTranslationAmount, 0.5f * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// Delays the typing until animationDisappearFadeTime, scaled by GetAsf1Scale, has passed after
    /// AppearAnimation starts it.
    /// </summary>
    private IEnumerator StartTypeAnimation()
    {
        yield return new WaitForSeconds(animationDisappearFadeTime * GameBalance.Instance.GetAsf1Scale());

        textBodyTypeAnimation.GetComponent<AnimationTextType>().PlayAnimation();
    }

    /// <summary>
    /// Caches the components the animation methods use and starts fully transparent, so nothing
    /// shows before AppearAnimation. With typing on, the static body is made transparent so only
    /// the typed copy is seen; with typing off, the typed copy is disabled.
    /// </summary>
    private void Awake()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        rectTransform = gameObject.GetComponent<RectTransform>();

        canvasGroup.alpha = 0.0f;

        if (textTypeAnimation)
        {
            textBody.alpha = 0.0f;
        }
        else
        {
            textBodyTypeAnimation.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A fixed 1 s scaled by GetAsf0Scale, which covers the 0.2 s fade and the 0.5 s slide of
    /// DisappearAnimation under the same scale.
    /// </summary>
    public static float GetDisappearAnimationLength()
    {
        return 1.0f * GameBalance.Instance.GetAsf0Scale();
    }

    /// <summary>
    /// Adds an offset only when adjustVerticalOffsetBasedOnTextLength is set and the body is longer
    /// than 160 characters: length / 4 with a small font, length / 2 otherwise, using integer
    /// division. Example: 210 characters gives 52 with a small font or 105 with a normal one; 160
    /// or fewer gives 0.
    /// </summary>
    public int GetAdditionalVerticalOffset()
    {
        int additionalOffsetSoOneLineDoesNotFeelSoLonely = 0;

        if (adjustVerticalOffsetBasedOnTextLength)
        {
            if (isSmallFont)
            {
                if (m_bodyTextLength > 160)
                {
                    return m_bodyTextLength / 4;
                }
            }
            else
            {
                if (m_bodyTextLength > 160)
                {
                    return m_bodyTextLength / 2;
                }
            }

            return additionalOffsetSoOneLineDoesNotFeelSoLonely;
        }
        else
        {
            return additionalOffsetSoOneLineDoesNotFeelSoLonely;
        }
    }

    #region Flushed
    /// <summary>
    /// Subscribes only while enabled; OnDisable removes the same handler, so a disabled box no
    /// longer reacts to confirmations.
    /// </summary>
    void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("OnStoryChoiceClickConfimed", OnChoiceConfirmed);
    }

    void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnStoryChoiceClickConfimed", OnChoiceConfirmed);
    }

    /// <summary>
    /// Releasing and nulling the countdown stops Update's timer display and any later timeout.
    /// Then, when save data and character variable names are present, it records those names joined
    /// by "+" to the chosen checkpoint; any failure is logged.
    /// </summary>
    private void OnChoiceConfirmed()
    {
        if (m_secondsToDecide != null)
        {
            DecayingPoolItem.ReleaseInstance(m_secondsToDecide);
        }
        m_secondsToDecide = null;

        try
        {
            if (m_choiceAnimationData != null && m_narrationToDisplay.Narrator != null && m_narrationToDisplay.Narrator.MapTarget != null && m_narrationToDisplay.Narrator.MapTarget.Length > 0)
            {
                m_choiceAnimationData.Body.LogEvent(m_narrationToDisplay.Narrator.MapTarget + "+" + m_narrationToDisplay.GetCheckpoint().ToString());
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Runs every frame: it counts decision time until a click is accepted, lowers the click
    /// debounce and drives the countdown.
    /// </summary>
    private void Update()
    {
        if (!m_canChoose)
        {
            SceneStoryManager.choiceDecisionTime += Time.deltaTime;
        }

        if (m_onTimeoutCheckTimer >= 0)
        {
            m_onTimeoutCheckTimer--;
        }

        if (m_secondsToDecide != null)
        {
            // Remaining seconds are truncated for display, so 4.9 s shows as 4.
            int secondsInt = (int)m_secondsToDecide.GetRemainingCopy();
            textTimer.SetText(secondsInt.ToString());
            // The same normalized ratio drives both fills and the arrow, which turns through -360
            // degrees over the full ratio range.
            imageTimerFillDefault.fillAmount = m_secondsToDecide.ComputeRatioNormalized();
            imageTimerFillRed.fillAmount = m_secondsToDecide.ComputeRatioNormalized();
            timerArrowPivot.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_secondsToDecide.ComputeRatioNormalized() * -360.0f);

            // The warning fires once, because activating the red fill stops this block from
            // running again; it is also skipped once the narration has a non-negative checkpoint.
            if (secondsInt < 5 && !imageTimerFillRed.gameObject.activeSelf && m_narrationToDisplay.GetCheckpoint() < 0)
            {
                // Tries the generic warning sound, then a variant suffixed with the account
                // language code, and plays "timeoutwarning" only when both report failure.
                if (!AudioManager.SharedInstance.PlaySfx("sfxtimeoutwarning", false) && !AudioManager.SharedInstance.PlaySfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
                {
                    AudioManager.SharedInstance.PlaySfx("timeoutwarning", false);
                }
                imageTimerFillRed.gameObject.SetActive(true);
            }

            // When the countdown reports its pending flag and no checkpoint is set, the automatic
            // pick starts and the UI stays frozen until OnChoosingTimeout resumes it.
            if (m_secondsToDecide.TryConsumePendingFlag() && m_narrationToDisplay.GetCheckpoint() < 0)
            {
                StartCoroutine(OnChoosingTimeout());
                CommonUserInterface.Instance.FreezeUX();
            }
        }
    }

    /// <summary>
    /// Releases the countdown, unbinds, stops and destroys each button, destroys the info widgets,
    /// and kills the box's own tweens so none keep running on destroyed objects.
    /// </summary>
    private void OnDestroy()
    {
        if (m_secondsToDecide != null)
        {
            DecayingPoolItem.ReleaseInstance(m_secondsToDecide);
        }
        m_secondsToDecide = null;

        for (int i = 0; i < choicesButtons.Count; i++)
        {
            choicesButtons[i].GetComponent<Button>().onClick.RemoveAllListeners();
            choicesButtons[i].GetComponent<CanvasGroup>().DOKill();
            Destroy(choicesButtons[i]);
        }

        choicesButtons.Clear();

        if (null != premiumInfoInstance)
        {
            Destroy(premiumInfoInstance);
        }

        if (null != statPointInfoInstance)
        {
            Destroy(statPointInfoInstance);
        }

        DOTween.Kill(rectTransform);
        DOTween.Kill(canvasGroup);
    }

    /// <summary>
    /// Ignores the click unless the narration is blocking and the 20-frame debounce has run out. An
    /// accepted click stops decision timing, silences all three warning sound names and reports
    /// line index 0.
    /// </summary>
    private void OnFirstChoiceSelected()
    {
        if (!m_narrationToDisplay.IsBlocking() || m_onTimeoutCheckTimer > 0)
        {
            return;
        }

        m_canChoose = true;
        m_onTimeoutCheckTimer = 20;

        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);

        m_narrationToDisplay.OnCheckpointReached(0);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Same checks and steps as OnFirstChoiceSelected, reporting line index 1.
    /// </summary>
    private void OnSecondChoiceSelected()
    {
        if (!m_narrationToDisplay.IsBlocking() || m_onTimeoutCheckTimer > 0)
        {
            return;
        }

        m_canChoose = true;
        m_onTimeoutCheckTimer = 20;

        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);

        m_narrationToDisplay.OnCheckpointReached(1);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnThirdChoiceSelected()
    {
        if (!m_narrationToDisplay.IsBlocking() || m_onTimeoutCheckTimer > 0)
        {
            return;
        }

        m_canChoose = true;
        m_onTimeoutCheckTimer = 20;

        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);

        m_narrationToDisplay.OnCheckpointReached(2);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnFourthChoiceSelected()
    {
        if (!m_narrationToDisplay.IsBlocking() || m_onTimeoutCheckTimer > 0)
        {
            return;
        }

        m_canChoose = true;
        m_onTimeoutCheckTimer = 20;

        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);

        m_narrationToDisplay.OnCheckpointReached(3);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnFifthChoiceSelected()
    {
        if (!m_narrationToDisplay.IsBlocking() || m_onTimeoutCheckTimer > 0)
        {
            return;
        }

        m_canChoose = true;
        m_onTimeoutCheckTimer = 20;

        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);

        m_narrationToDisplay.OnCheckpointReached(4);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Same checks and steps as OnFirstChoiceSelected, reporting line index 5, the highest index
    /// any button is bound to.
    /// </summary>
    private void OnSixthChoiceSelected()
    {
        if (!m_narrationToDisplay.IsBlocking() || m_onTimeoutCheckTimer > 0)
        {
            return;
        }

        m_canChoose = true;
        m_onTimeoutCheckTimer = 20;

        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);

        m_narrationToDisplay.OnCheckpointReached(5);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Silences the warning and fades the timer out. It then plays the auto-choice animation on the
    /// first displayed button and waits ChoiceStandardManager.autoChoiceAnimationTime. Finally it
    /// unfreezes the UI and reports m_firstPremiumOrStatsItemIndex as if that choice had been
    /// clicked.
    /// </summary>
    private IEnumerator OnChoosingTimeout()
    {
        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);

        timerParent.GetComponent<AnimationCanvasGroupAlpha>().SetDirection(true);
        timerParent.GetComponent<AnimationCanvasGroupAlpha>().PlayAnimation(false);

        choicesButtons[0].GetComponent<ChoiceStandardManager>().ShowAutoChoiceAnimation();

        yield return new WaitForSeconds(ChoiceStandardManager.autoChoiceAnimationTime);

        CommonUserInterface.Instance.ResumeUX();
        // Passes the display position recorded for the first free button; no debounce or
        // IsBlocking check applies on this path.
        m_narrationToDisplay.OnCheckpointReached(m_firstPremiumOrStatsItemIndex);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }
    #endregion
}
