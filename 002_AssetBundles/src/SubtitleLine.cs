/*
 * Turns one script line into a subtitle step. The constructor pulls the per-language texts out of
 * the line's body(...) section, reads an optional wait(...) value and sizes Duration from the
 * length of the text in the selected language. The many LocalizedVariant methods share one
 * pattern: each indexes languageTexts by a language value from a LanguageManager instance and
 * chains an extract step with two token or punctuation passes of LocalizationTextParser. Progress
 * lives in CurrentState, which Advance moves forward by enum position and IsDone and IsAtTarget
 * read. The step must be constructed before any text method is called, because languageTexts is
 * filled only in the constructor.
 */
using System;
using UnityEngine;

/// <summary>
/// Derives from CutsceneStep, tags itself as subtitleShow and overrides the base step's state
/// queries with ones driven by SubtitleState.
/// </summary>
public class SubtitleLine : CutsceneStep
{
    /// <summary>
    /// Member order matters because Advance adds to the underlying integer (show=0, disappear=1,
    /// destroy=2, done=3), so reordering members changes which state a given step count reaches.
    /// </summary>
    public enum SubtitleState
    {
        show,
        disappear,
        destroy,
        done
    }

    /// <summary>
    /// Holds one entry per language and is filled once by the constructor. Every LocalizedVariant
    /// method indexes it with the integer value of a language, so that value must fall inside the
    /// array or the lookup throws IndexOutOfRangeException.
    /// </summary>
    private string[] languageTexts;

    public SubtitleState CurrentState;

    /// <summary>
    /// Set in the constructor from the processed text length and scaled by the same debug
    /// multiplier as WaitDuration.
    /// </summary>
    public float Duration;

    /// <summary>
    /// Stays -1 when the script line carries no wait. Otherwise it holds the parsed wait(...)
    /// value, already scaled by the debug duration multiplier.
    /// </summary>
    public float WaitDuration = -1;

    /// <summary>
    /// Returns the enum member name, such as show or done.
    /// </summary>
    public override string GetStateName() => CurrentState.ToString();

    /// <summary>
    /// Every variant below has this shape, with the calls applied innermost first: pick the entry
    /// for the current language, extract its payload, then run two passes (here, normalizing
    /// full-width punctuation and then replacing key tokens). The variants differ only in which
    /// LanguageManager instance, language getter and parser passes they chain.
    /// </summary>
    public string LocalizedVariant01() => LocalizationTextParser.ReplaceKeyTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceSix().GetSelectedLanguage()])));

    public string LocalizedVariant02() => LocalizationTextParser.ReplaceKeyTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractEmptyParents(
                languageTexts[(int) LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()])));

    public string LocalizedVariant03() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractPilcrowPayload(
                languageTexts[(int) LanguageManager.GetInstanceSeven().GetCurrentLanguageOne()])));

    public string LocalizedVariant04() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractProfilePayload(
                languageTexts[(int) LanguageManager.GetInstanceFour().GetCurrentLanguageThree()])));

    /// <summary>
    /// Reports that this step does not block, in every state.
    /// </summary>
    public override bool IsBlocking() => false;

    public string LocalizedVariant05() => LocalizationTextParser.ReplaceCleanupTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractProfilePayload(
                languageTexts[(int) LanguageManager.GetInstanceThree().GetCurrentLanguageSix()])));

    public string LocalizedVariant06() => LocalizationTextParser.ReplaceKeyTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceFive().GetCurrentLanguageFive()])));

    /// <summary>
    /// Moves the state forward by the given number of enum positions; for example, show with steps
    /// 2 becomes destroy. Once the state is done the call leaves it unchanged.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentState = (SubtitleState) Math.Min((int) CurrentState + steps, (int) SubtitleState.done);
        }
    }

    public string LocalizedVariant07() => LocalizationTextParser.ReplaceUiTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractPilcrowPayload(
                languageTexts[(int) LanguageManager.GetInstanceNine().GetSelectedLanguage()])));

    public string LocalizedVariant08() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractAttemptPayload(
                languageTexts[(int) LanguageManager.GetInstanceOne().GetCurrentLanguageFour()])));

    public string LocalizedVariant09() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractEmptyParents(
                languageTexts[(int) LanguageManager.GetInstanceThree().GetCurrentLanguageFour()])));

    public string LocalizedVariant10() => LocalizationTextParser.ReplaceHtmlTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractAttemptPayload(
                languageTexts[(int) LanguageManager.GetInstanceOne().GetCurrentLanguageOne()])));

    public string LocalizedVariant11() => LocalizationTextParser.ReplaceUiTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceTen().GetCurrentLanguageFive()])));

    public string LocalizedVariant12() => LocalizationTextParser.ReplaceKeyTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractAttemptPayload(
                languageTexts[(int) LanguageManager.GetInstanceTen().GetCurrentLanguageFour()])));

    public string LocalizedVariant13() => LocalizationTextParser.ReplaceCleanupTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractPilcrowPayload(
                languageTexts[(int) LanguageManager.GetInstanceEight().GetCurrentLanguageThree()])));

    public string LocalizedVariant14() => LocalizationTextParser.ReplaceCleanupTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()])));

    public string LocalizedVariant15() => LocalizationTextParser.ReplaceTextTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractEmptyParents(
                languageTexts[(int) LanguageManager.GetInstanceTen().GetCurrentLanguageFour()])));

    public string LocalizedVariant16() => LocalizationTextParser.ReplaceUiTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceTwo().GetCurrentLanguageThree()])));

    public string LocalizedVariant17() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractEmptyParents(
                languageTexts[(int) LanguageManager.Instance.GetSelectedLanguage()])));

    public string LocalizedVariant18() => LocalizationTextParser.ReplaceHtmlTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceTwo().GetCurrentLanguageThree()])));

    public string LocalizedVariant19() => LocalizationTextParser.ReplaceKeyTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractHardPopupPayload(
                languageTexts[(int) LanguageManager.GetInstanceFive().GetCurrentLanguageThree()])));

    public string LocalizedVariant20() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractBracketPayload(
                languageTexts[(int) LanguageManager.GetInstanceEight().GetCurrentLanguageThree()])));

    public SubtitleLine(string line)
    {
        // Copies the parser's ParseStatus into its static SelectedIndex before any parsing, so
        // every SubtitleLine that is built sets this shared parser state.
        LocalizationTextParser.SelectedIndex = LocalizationTextParser.ParseStatus;
        Type = CutsceneStep.CommandType.subtitleShow;
        // Takes the text between body( and the next ) and splits it into the per-language array.
        // This must happen before Duration is computed, because LocalizedVariant23 reads
        // languageTexts.
        languageTexts =
            LocalizationTextParser.SplitLanguageText(
                LocalizationTextParser.ExtractValueAfter(
                    line,
                    "body(",
                    ')',
                    false),
                false);
        // Only lines that contain wait get a WaitDuration. The value is the first float between
        // wait( and ), which is then scaled by the debug multiplier.
        if (line.Contains("wait"))
        {
            WaitDuration = LocalizationTextParser.ParseFirstFloat(
                line,
                "wait(",
                ')',
                true);
            WaitDuration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
        }
        // Display time adds 0.08 per character of the processed selected-language text to a base
        // of 1. For example, a 50-character line gives 1 + 50 × 0.08 = 5 before the multiplier.
        Duration = 1f + LocalizedVariant23()
                               .Length *
                           0.08f;
        Duration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
    }

    /// <summary>
    /// Compares the integer position of CurrentState with target2, so a target of 2 is reached at
    /// destroy.
    /// </summary>
    public override bool IsAtTarget() => (int) CurrentState == target2;

    public string LocalizedVariant21() => LocalizationTextParser.ReplaceUiTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractHardPopupPayload(
                languageTexts[(int) LanguageManager.GetInstanceThree().GetCurrentLanguageTwo()])));

    public string LocalizedVariant22() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceSix().GetCurrentLanguageFive()])));

    /// <summary>
    /// The constructor sizes Duration from this variant's result, so changing its passes changes
    /// how long every subtitle stays on screen.
    /// </summary>
    public string LocalizedVariant23() => LocalizationTextParser.ReplaceMarkupTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractPilcrowPayload(
                languageTexts[(int) LanguageManager.Instance.GetSelectedLanguage()])));

    public string LocalizedVariant24() => LocalizationTextParser.ReplaceKeyTokens(
        LocalizationTextParser.NormalizeFullWidthPunctuation(
            LocalizationTextParser.ExtractPilcrowPayload(
                languageTexts[(int) LanguageManager.GetInstanceEleven().GetCurrentLanguageSix()])));

    public string LocalizedVariant25() => LocalizationTextParser.ReplaceCleanupTokens(
        LocalizationTextParser.ReplaceLogTokens(
            LocalizationTextParser.ExtractPilcrowPayload(
                languageTexts[(int) LanguageManager.GetInstanceFour().GetCurrentLanguageFive()])));

    /// <summary>
    /// Advance stops changing the state once this returns true.
    /// </summary>
    public override bool IsDone() => CurrentState == SubtitleState.done;

    public string LocalizedVariant26() => LocalizationTextParser.ReplaceHtmlTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractPilcrowPayload(
                languageTexts[(int) LanguageManager.GetInstanceTen().GetCurrentLanguageSix()])));

    public string LocalizedVariant27() => LocalizationTextParser.ReplaceCleanupTokens(
        LocalizationTextParser.ReplaceProfileTokens(
            LocalizationTextParser.ExtractErtPayload(
                languageTexts[(int) LanguageManager.GetInstanceNine().GetCurrentLanguageSix()])));
}
