/*
 * Holds a story-script hint step. The text inside body(...) is split into one entry per language,
 * and the display time is derived from the length of one language's text. Each GetBodyText variant
 * indexes that array with a language value from a LanguageManager accessor. It extracts a payload
 * and runs it through two token-replacement passes, innermost call first. The step moves through
 * show, delayBeforeDisappear, disappear and destroy to done, and it never blocks the script.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HintStep : CutsceneStep
{
    public enum HintStepState
    {
        show = 0,
        delayBeforeDisappear,
        disappear,
        destroy,
        done
    }

    public HintStepState State;

    /// <summary>
    /// Indexed by casting a language value to int, so every getter assumes that value is a valid
    /// index into this array.
    /// </summary>
    private string[] bodyTexts;


    //these are used more than once, and this is used for optimization
    public float DisplayDuration; //time

    /// <summary>
    /// ExtractEmptyParents runs on the entry first, then ReplaceLogTokens, then ReplaceTextTokens.
    /// The other variants differ only in which accessor picks the language and which three helpers
    /// run.
    /// </summary>
    public string GetBodyTextByLanguage()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractEmptyParents(bodyTexts[(int) LanguageManager.GetInstanceSeven().GetCurrentLanguageFive()])));
    }

    public string GetBodyTextAlternate()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractHardPopupPayload(bodyTexts[(int) LanguageManager.GetInstanceSix().GetCurrentLanguageTwo()])));
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public string GetBodyTextThird()
    {
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractHardPopupPayload(bodyTexts[(int) LanguageManager.GetInstanceEight().GetCurrentLanguageThree()])));
    }

    public string GetBodyTextFourth()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(bodyTexts[(int) LanguageManager.GetInstanceEight().GetCurrentLanguageOne()])));
    }

    public string GetBodyTextFifth()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractAttemptPayload(bodyTexts[(int) LanguageManager.GetInstanceTwo().GetCurrentLanguageOne()])));
    }

    public override bool IsAtTarget()
    {
        return (int) State == target2;
    }

    public string GetBodyTextSixth()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractBracketPayload(bodyTexts[(int) LanguageManager.GetInstanceNine().GetCurrentLanguageFive()])));
    }

    public string GetBodyTextSeventh()
    {
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractPilcrowPayload(bodyTexts[(int) LanguageManager.GetInstanceNine().GetCurrentLanguageSix()])));
    }

    public string GetBodyTextEighth()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractEmptyParents(bodyTexts[(int) LanguageManager.GetInstanceFive().GetCurrentLanguageOne()])));
    }

    public string GetBodyTextNinth()
    {
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractErtPayload(bodyTexts[(int) LanguageManager.GetInstanceThree().GetCurrentLanguageOne()])));
    }

    /// <summary>
    /// This variant reads LanguageManager.Instance.GetSelectedLanguage, and it is the one the
    /// constructor uses to size the display time.
    /// </summary>
    public string GetBodyTextTenth()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(bodyTexts[(int) LanguageManager.Instance.GetSelectedLanguage()])));
    }

    public string GetBodyTextEleventh()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractEmptyParents(bodyTexts[(int) LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()])));
    }

    public string GetBodyTextTwelfth()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractErtPayload(bodyTexts[(int) LanguageManager.GetInstanceEight().GetSelectedLanguage()])));
    }

    public string GetBodyTextThirteenth()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractHardPopupPayload(bodyTexts[(int) LanguageManager.GetInstanceTen().GetCurrentLanguageSix()])));
    }

    public override void Advance(int s = 1)
    {
        if (!IsDone())
        {
            State = (HintStepState) ((int) State + s);
        }
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override bool IsDone()
    {
        return State == HintStepState.done;
    }

    /// <summary>
    /// Sets the parser's shared static SelectedIndex from ParseStatus before any text is parsed.
    /// The display time is 1 plus 0.08 per character, then scaled: a 50-character text gives 1 + 50
    /// × 0.08 = 5 before the speed factor.
    /// </summary>
    public HintStep(string fullCommand)
    {
        LocalizationTextParser.SelectedIndex = LocalizationTextParser.ParseStatus;
        Type = CutsceneStep.CommandType.hintShow;

        // Both parser calls here receive false for the last argument, where the other steps pass
        // true.
        bodyTexts = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(fullCommand, "body(", ')', false), false);

        //add extra time to allow the amount of visible text
        DisplayDuration = 1f + GetBodyTextTenth().Length * 0.08f;

        //apply speed factor. If you have 2x speed, the time will be shorter
        DisplayDuration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
    }
}
