/*
 * Runs a four-panel onboarding flow where the player picks one to three genres from ten, saves
 * them to the account, and then restarts the app. The static start step chooses the first panel in
 * Awake and also picks which thank-you text appears at the end. Each continue handler fades the
 * screen in, swaps panels while the screen is covered, and fades back out. Genre picks are kept as
 * bits in one int, and every toggle redraws the selection, counter and lock visuals from that int.
 * A resolution change while this object is enabled offers a restart.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SceneOnboardingManager : MonoBehaviour
{
    public static readonly string _obStep = "LG5cQc77y87I3kmM+CCo4o89+LjKjjlvJPAizLCRFafr49FtpDaiO9S7IaOZNQLSYuChl";

    // The step the onboarding opens at.
    public static int startAtStep = 0;

    /// <summary>
    /// Awake hides all four panels and then shows exactly one of them.
    /// </summary>
    public GameObject step0;
    public GameObject step1, step3;
    public GameObject step2;

    public List<GameObject> animList;

    /// <summary>
    /// selectionList, activeList and inactiveList are indexed from 0 to GENRE_COUNT - 1, so each
    /// needs at least ten entries.
    /// </summary>
    public List<GameObject> selectionList;

    public List<GameObject> activeList;

    public List<GameObject> inactiveList;

    public List<GameObject> lgbtqContent;

    public TextMeshProUGUI counterText;

    public GameObject buttonPositiveParent;

    public Button buttonPositive;

    private const int MAX_SELECTIONS = 3;

    private const int GENRE_COUNT = 10;

    /// <summary>
    /// Bit i is set when genre i is selected. For example, picking genres 0, 2 and 5 gives 1 + 4 +
    /// 32 = 37.
    /// </summary>
    private int _genre;

    public void OnStep0Continue()
    {
        // The panel swap is deferred to the fade-in callback, so it happens only once the screen
        // is covered.
        CommonUserInterface.Instance.GetFader().FadeIn(0.6f, () => OnStep0Continue_Part2());
    }

    void OnStep0Continue_Part2()
    {
        step0.SetActive(false);
        step1.SetActive(true);
        CommonUserInterface.Instance.GetFader().FadeOut(0.6f);
    }

    public void OnStep1Continue()
    {
        CommonUserInterface.Instance.GetFader().FadeIn(0.6f, () => OnStep1Continue_Part2());
    }

    void OnStep1Continue_Part2()
    {
        step1.SetActive(false);
        step2.SetActive(true);
        CommonUserInterface.Instance.GetFader().FadeOut(0.6f);
    }

    public void OnStep2Continue()
    {
        CommonUserInterface.Instance.GetFader().FadeIn(0.6f, () => OnStep2Continue_Part2());
    }

    void OnStep2Continue_Part2()
    {
        step2.SetActive(false);
        step3.SetActive(true);
        CommonUserInterface.Instance.GetFader().FadeOut(0.6f);
    }

    public void OnTermsClick()
    {
        Application.OpenURL(AppConfig.TermsOfUseUrl);
    }

    /// <summary>
    /// Toggles bit `genre` and rebuilds every dependent visual from the whole mask rather than from
    /// the single change.
    /// </summary>
    public void OnGenreClick(int genre)
    {
        buttonPositiveParent.GetComponent<AnimationCanvasGroupAlpha>().enabled = false;
        if (GameUtils.IsBitSet(_genre, genre))
        {
            GameUtils.ClearBitSimple(ref _genre, genre);
        }
        else
        {
            GameUtils.SetBit(ref _genre, genre);
        }

        // The hint animations show only while nothing is selected.
        if (_genre != 0)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                animList[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < animList.Count; i++)
            {
                animList[i].SetActive(true);
            }
        }

        // turn selection on/off
        int count = 0;
        for (int i = 0; i < GENRE_COUNT; i++)
        {
            if (GameUtils.IsBitSet(_genre, i))
            {
                selectionList[i].SetActive(true);
                count++;
            }
            else
            {
                selectionList[i].SetActive(false);
            }
        }

        // update counter
        counterText.text = count + " / " + MAX_SELECTIONS;
        counterText.SetText(count + " / " + MAX_SELECTIONS);
        // The count is never negative, so these two branches cover every value. Continue is usable
        // once one genre is picked.
        if (count >= 1)
        {
            // enable continue
            buttonPositiveParent.GetComponent<CanvasGroup>().alpha = 1;
            buttonPositive.interactable = true;
        }
        else if (count == 0)
        {
            buttonPositiveParent.GetComponent<CanvasGroup>().alpha = 0.5f;
            buttonPositive.interactable = false;
        }

        // With three picks, every unpicked genre swaps to its inactive look. Going from mask 37 to
        // 33 (deselecting genre 2) drops the count to 2, and the else branch restores all ten
        // genres.
        if (count >= MAX_SELECTIONS)
        {
            // lock the genres that are not selected
            for (int i = 0; i < GENRE_COUNT; i++)
            {
                if (!GameUtils.IsBitSet(_genre, i)) {
                    inactiveList[i].SetActive(true);
                    activeList[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < GENRE_COUNT; i++)
            {
                inactiveList[i].SetActive(false);
                activeList[i].SetActive(true);
            }
        }
    }

    public void OnStep3Continue()
    {
        // Both popup callbacks lead to the same exit, so closing the popup and pressing continue
        // act alike.
        if (startAtStep == 0) {
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("onboardingthankyoutitle"), 
                LocalizationManager2.Instance.GetLocalizedText("onboardingthankyoubody0"), 
                LocalizationManager2.Instance.GetLocalizedText("continue"), () => MainPart(), () => MainPart(), UiScreenId.popupTools, 0f, 28);
        } else {
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("onboardingthankyoutitle"), 
                LocalizationManager2.Instance.GetLocalizedText("onboardingthankyoubody1"), 
                LocalizationManager2.Instance.GetLocalizedText("continue"), () => OnCommonEndingActionExitGame(), () => OnCommonEndingActionExitGame(), UiScreenId.popupTools, 0f, 28);
        }

        // Save
        Account.Instance2.ClearSeenIds();
        Account.Instance2.ResetAllIdLists();
        Account.Instance2.CurrentStoryIndex = -1;
        Account.Instance2.ActiveAnthologyIndex = -1;
        Account.Instance2.ClearLastPlayed();
        Account.Instance2.ResetEntryCounters();
        // Each selected index is mapped to a StoryFilter. Its int value is stored as a seen id and
        // also sent as an analytics label "gnr" plus that value.
        for (int i = 0; i < GENRE_COUNT; i++)
        {
            if (GameUtils.IsBitSet(_genre, i))
            {
                int j = (int)ConvertImageGenreToPlayerGenre(i);
                Account.Instance2.AddSeenId(j);
                FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.gnrSelect.ToString(), "gnr" + j,
                    AnalyticsEventId.gmLocOnb.ToString(), false, false);
            }
        }
    }

    void MainPart()
    {
        OnCommonEndingActionExitGame();
    }

    void OnCommonEndingActionExitGame()
    {
        // This check only writes a debug log; the exit continues either way.
        if (SceneLobbyManager2.NeedToReloadPreview2Assets())
        {
            GameUtils.LogDebugIfEnabled("High/low version preview 2 assets scheme will be re-loaded: recommended setup changed.");
        }

        // The restart is requested only after the fade-in has covered the screen.
        CommonUserInterface.Instance.GetFader().FadeIn(() => OnNeedToRestart());
    }

    private void OnNeedToRestart()
    {
        AppManager.Instance.RestartApp(false, false);
    }

    private void OnLiteModeSelected()
    {
        // The chosen variant is stored, an analytics event is logged, and then the shared
        // thank-you popup leads to the common exit.
        Account.Instance2.SetSyncState(BuildVariant.lite);
        FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.gmSelect.ToString(), ClientEventCode.gmLite.ToString(),
            AnalyticsEventId.gmLocOnb.ToString(), false, false);
        ShowModeThankYou();
    }

    private void OnFullModeSelected()
    {
        Account.Instance2.SetSyncState(BuildVariant.full);
        FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.gmSelect.ToString(), ClientEventCode.gmFull.ToString(),
            AnalyticsEventId.gmLocOnb.ToString(), false, false);
        ShowModeThankYou();
    }

    private void ShowModeThankYou()
    {
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("onboardingthankyoutitle"),
            LocalizationManager2.Instance.GetLocalizedText("lightmodeoutrobody0"),
            LocalizationManager2.Instance.GetLocalizedText("continue"), () => OnCommonEndingActionExitGame(), () => OnCommonEndingActionExitGame(), UiScreenId.popupTools, 0.15f, 28);
    }

    void Awake()
    {
        step0.SetActive(false);
        step1.SetActive(false);
        step2.SetActive(false);
        step3.SetActive(false);

        // Any value other than 0, 1 or 2, such as -1 or 7, falls through to step3.
        if (startAtStep == 0)
        {
            step0.SetActive(true);
            return;
        }

        if (startAtStep == 1)
        {
            step1.SetActive(true);
            return;
        }

        if (startAtStep == 2)
        {
            step2.SetActive(true);
            return;
        }

        step3.SetActive(true);
    }

    void OnEnable()
    {
        // This subscription is paired with the unsubscribe in OnDisable, so the dispatcher does
        // not keep calling this handler after the object is disabled.
        EventDispatcher.Instance.Subscribe("OnResolutionChanged", OnResolutionChanged);

        // Resets the counter text to zero for display only; the _genre mask itself is not cleared
        // here.
        counterText.text = "0 / " + MAX_SELECTIONS;
        counterText.SetText("0 / " + MAX_SELECTIONS);
    }

    void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnResolutionChanged", OnResolutionChanged);
    }

    private void OnResolutionChanged()
    {
        // If either manager reports busy, the resolution event is ignored and no restart is
        // offered.
        if (!App42Manager.Instance.IsBusy() && !AssetsManager.Instance2.IsBusy())
        {
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
                LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"),
                LocalizationManager2.Instance.GetLocalizedText("ok"), () => RestartAfterResolutionChange(), () => RestartAfterResolutionChange(), UiScreenId.popupSignInSuccess, 0.2f, 28);
            AudioManager.SharedInstance.ResetAudioSettings();
        }
    }

    private void RestartAfterResolutionChange()
    {
        AppManager.Instance.RestartApp(true, false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Maps a grid index to a StoryFilter. Indexes 0 to 8 map one to one, while 9 and every other
    /// value fall to the default, newFilterLgbtq.
    /// </summary>
    private StoryFilter ConvertImageGenreToPlayerGenre(int imageGenre)
    {
        switch (imageGenre)
        {
            case 0: return StoryFilter.newFilterSupernatural;
            case 1: return StoryFilter.newFilterFantasy;
            case 2: return StoryFilter.newFilterDrama;
            case 3: return StoryFilter.newFilterSizzling;
            case 4: return StoryFilter.newFilterContemporary;
            case 5: return StoryFilter.newFilterSciFi;
            case 6: return StoryFilter.newFilterAdventure;
            case 7: return StoryFilter.newFilterHorror;
            case 8: return StoryFilter.newFilterThriller;
            default: return StoryFilter.newFilterLgbtq;
        }
    }
}
