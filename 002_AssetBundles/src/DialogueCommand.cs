/*
 * Holds one dialogue step of a cutscene script. The constructor splits the command text into one
 * entry per language and takes a sound-effect line and a voiceover line from the lines that follow
 * it. Every text getter picks an entry by casting a language value from LanguageManager to an
 * array index. It then runs that entry through one LocalizationTextParser extract call and two
 * replacement calls, innermost first. The step moves through show, showDialog, waitForInput, hide
 * and done by Advance, and IsBlocking holds the script only in waitForInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DialogueCommand : CutsceneStep
{
    /// <summary>
    /// Advance and IsAtTarget work on the underlying integers (show 0 up to done 4), so these
    /// members must keep this order with done last.
    /// </summary>
    public enum DialogueState
    {
        show,
        showDialog,
        waitForInput,
        hide,
        done,
    }

    /// <summary>
    /// One entry per language, filled by SplitLanguageText in the constructor and indexed by a
    /// language enum cast to int. Any getter throws IndexOutOfRangeException when that index is not
    /// below the array length.
    /// </summary>
    private string[] languageTexts;

    /// <summary>
    /// Takes the entry for GetInstanceEleven's selected language and applies ExtractProfilePayload,
    /// then ReplaceProfileTokens on that result, then ReplaceUiTokens last; the nesting fixes this
    /// order.
    /// </summary>
    public string GetSelectedLanguageText()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceEleven().GetSelectedLanguage()])));
    }

    /// <summary>
    /// Same shape, but the index comes from GetInstanceNine's GetCurrentLanguageFour, and
    /// ReplaceLogTokens then ReplaceCleanupTokens follow the profile extract.
    /// </summary>
    public string GetVoiceLanguageText()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageFour()])));
    }

    /// <summary>
    /// Starts at show, the zero value, until Advance moves it; being a public field, outside code
    /// can also set it directly.
    /// </summary>
    public DialogueState CurrentState;

    /// <summary>
    /// Returns the member name, such as waitForInput; an integer that matches no member prints as
    /// its number.
    /// </summary>
    public override string GetStateName()
    {
        return CurrentState.ToString();
    }

    /// <summary>
    /// Uses GetInstanceEleven's GetCurrentLanguageThree for the index instead of
    /// GetSelectedLanguage, then applies the profile extract, log tokens and UI tokens.
    /// </summary>
    public string GetCurrentLanguageText()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()])));
    }

    /// <summary>
    /// Stays false unless the constructor finds the loop marker and parses a 1.
    /// </summary>
    public bool IsSfxLoop;

    /// <summary>
    /// Starts with ExtractBracketPayload and ends with ReplaceMarkupTokens, reading the index
    /// through GetInstanceFour's selected language.
    /// </summary>
    public string GetSelectedLanguageAltText()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()])));
    }

    /// <summary>
    /// Holds the result of TakeSfxLine from the constructor.
    /// </summary>
    public string combinedLines = "";
    /// <summary>
    /// Holds the result of TakeVoiceoverLine from the constructor.
    /// </summary>
    public string joinedText = "";

    /// <summary>
    /// A null followingLines throws at the copy loop, after only Type has been set. A null
    /// commandText throws at the Contains check, after combinedLines has been set.
    /// </summary>
    public DialogueCommand(string commandText, List<string> followingLines)
    {
        Type = CommandType.dialogTitle;

        // The parser helpers receive this copy and never the caller's list object, so whatever
        // they do to it stays inside this constructor.
        List<string> lines = new List<string>();

        for (int i = 0; i < followingLines.Count; i++)
        {
            lines.Add(followingLines[i]);
        }

        // Both Take calls read the same copy, the sound-effect call first.
        combinedLines = LocalizationTextParser.TakeSfxLine(lines);
        // Contains is an ordinal, case-sensitive match, so a text written as SFXLOOP skips the
        // parse and IsSfxLoop stays false.
        if (commandText.Contains("sfxloop"))
        {
            // Only a parsed value of exactly 1 gives true; 0, 2 or any other number leaves the
            // flag false.
            IsSfxLoop = LocalizationTextParser.ParseFirstInt(commandText, "sfxloop(", ')', true) == 1;
        }
        joinedText = LocalizationTextParser.TakeVoiceoverLine(lines);
        // The whole command text, loop marker included, goes to SplitLanguageText.
        languageTexts = LocalizationTextParser.SplitLanguageText(commandText, false);
    }

    /// <summary>
    /// Same three-stage pattern, with ExtractEmptyParents as the extract and the index from
    /// GetInstanceFive's GetCurrentLanguageFour.
    /// </summary>
    public string GetLocalizedText01()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractEmptyParents(languageTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()])));
    }

    public string GetLocalizedText02()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageThree()])));
    }

    public string GetLocalizedText03()
    {
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFive()])));
    }

    public string GetLocalizedText04()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageOne()])));
    }

    public string GetLocalizedText05()
    {
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFive()])));
    }


    /// <summary>
    /// Moves the state forward by steps enum positions unless it is already done. From show with
    /// steps 1 the result is showDialog (0+1), and from waitForInput with steps 2 it is done (2+2).
    /// The sum stops at done, so hide (3) plus 2 gives done (4) rather than a value that matches no
    /// member. A negative steps value moves the state backward.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentState = (DialogueState)Math.Min((int)CurrentState + steps, (int)DialogueState.done);
        }
    }

    /// <summary>
    /// Index from GetInstanceSix's GetCurrentLanguageFive, then ExtractEmptyParents,
    /// ReplaceProfileTokens and ReplaceMarkupTokens in that order.
    /// </summary>
    public string GetLocalizedText06()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(languageTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFive()])));
    }

    public string GetLocalizedText07()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageTwo()])));
    }

    /// <summary>
    /// Indexes through LanguageManager.Instance rather than a GetInstance accessor, and runs
    /// NormalizeFullWidthPunctuation between the hard-popup extract and the cleanup pass.
    /// </summary>
    public string GetLocalizedText08()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractHardPopupPayload(languageTexts[(int)LanguageManager.Instance.GetCurrentLanguageFive()])));
    }

    public string GetLocalizedText09()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.Instance.GetCurrentLanguageTwo()])));
    }

    public string GetLocalizedText10()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFour()])));
    }

    public string GetLocalizedText11()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageTwo()])));
    }

    public string GetLocalizedText12()
    {
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageThree()])));
    }

    /// <summary>
    /// NormalizeFullWidthPunctuation runs on the output of ExtractBracketPayload, before
    /// ReplaceMarkupTokens.
    /// </summary>
    public string GetLocalizedText13()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageThree()])));
    }

    public string GetLocalizedText14()
    {
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractErtPayload(languageTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageThree()])));
    }

    public string GetLocalizedText15()
    {
        // Uses GetInstanceOne's GetSelectedLanguage for the index, where most neighbouring getters
        // use a GetCurrentLanguage method.
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractHardPopupPayload(languageTexts[(int)LanguageManager.GetInstanceOne().GetSelectedLanguage()])));
    }

    public string GetLocalizedText16()
    {
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageSix()])));
    }

    public string GetLocalizedText17()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractErtPayload(languageTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageFive()])));
    }

    public string GetLocalizedText18()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractHardPopupPayload(languageTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageThree()])));
    }

    public string GetLocalizedText19()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(languageTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageThree()])));
    }

    /// <summary>
    /// Index from GetInstanceNine's GetCurrentLanguageThree, then ExtractAttemptPayload, full-width
    /// normalising and ReplaceTextTokens.
    /// </summary>
    public string GetLocalizedText20()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageThree()])));
    }

    public string GetLocalizedText21()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractEmptyParents(languageTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()])));
    }

    public string GetLocalizedText22()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageSix()])));
    }

    public string GetLocalizedText23()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(languageTexts[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }

    public string GetLocalizedText24()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageTwo()])));
    }

    public string GetLocalizedText25()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }

    public string GetLocalizedText26()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageTwo()])));
    }

    public string GetLocalizedText27()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()])));
    }

    public string GetLocalizedText28()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }

    public string GetLocalizedText29()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageTwo()])));
    }

    /// <summary>
    /// True only in done. Advance checks this first, so once done the state no longer moves.
    /// </summary>
    public override bool IsDone()
    {
        return CurrentState == DialogueState.done;
    }

    /// <summary>
    /// Only waitForInput blocks; every other state, done included, lets the script go on.
    /// </summary>
    public override bool IsBlocking()
    {
        return CurrentState == DialogueState.waitForInput;
    }

    public string GetLocalizedText30()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }

    public string GetLocalizedText31()
    {
        // Pairs ExtractEmptyParents with NormalizeFullWidthPunctuation and ends with
        // ReplaceKeyTokens, indexed by GetInstanceSix's selected language.
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractEmptyParents(languageTexts[(int)LanguageManager.GetInstanceSix().GetSelectedLanguage()])));
    }

    public string GetLocalizedText32()
    {
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageTwo()])));
    }

    public string GetLocalizedText33()
    {
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFive()])));
    }

    public string GetLocalizedText34()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractErtPayload(languageTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageSix()])));
    }

    public string GetLocalizedText35()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()])));
    }

    /// <summary>
    /// Index from GetInstanceNine's GetCurrentLanguageOne, then ExtractAttemptPayload,
    /// ReplaceProfileTokens and ReplaceHtmlTokens.
    /// </summary>
    public string GetLocalizedText36()
    {
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()])));
    }

    public string GetLocalizedText37()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceThree().GetSelectedLanguage()])));
    }

    public string GetLocalizedText38()
    {
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()])));
    }


    /// <summary>
    /// Compares the state's integer with target2 from CutsceneStep, so a target2 of 2 matches
    /// waitForInput and 4 matches done.
    /// </summary>
    public override bool IsAtTarget()
    {
        return (int)CurrentState == target2;
    }

    public string GetLocalizedText39()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageTwo()])));
    }


    /// <summary>
    /// Index from GetInstanceThree's GetCurrentLanguageFive, then ExtractHardPopupPayload,
    /// ReplaceProfileTokens and ReplaceCleanupTokens.
    /// </summary>
    public string GetLocalizedText40()
    {
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractHardPopupPayload(languageTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageFive()])));
    }

    public string GetLocalizedText41()
    {
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageThree()])));
    }

    public string GetLocalizedText42()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractHardPopupPayload(languageTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageTwo()])));
    }

    public string GetLocalizedText43()
    {
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractAttemptPayload(languageTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageSix()])));
    }

    public string GetLocalizedText44()
    {
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractProfilePayload(languageTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()])));
    }

    public string GetLocalizedText45()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractBracketPayload(languageTexts[(int)LanguageManager.Instance.GetCurrentLanguageOne()])));
    }

    /// <summary>
    /// Like every getter here, it throws when languageTexts is shorter than the language index, and
    /// it returns whatever the last replacement pass produces.
    /// </summary>
    public string GetLocalizedText46()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractHardPopupPayload(languageTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()])));
    }
}
