/*
 * Builds one dialogue step from an Ink line's text, its tags and its choices, and then serves the
 * result per language. The constructor separates the tags into a bubble flag, hint tags and
 * expression tags. It wraps each Ink choice in a StoryRowReader. It splits the text into 32
 * language slots, each holding a colon pair. The step's progress lives in State, which Advance
 * moves forward by its integer value. The base class reads IsBlocking, IsDone and IsAtTarget to
 * pace playback, and the RemoveChoicesAtEnd variants trim surplus choices afterwards.
 */
using System.Collections.Generic;

public class DialogueStep : CutsceneStep {
    private string[] _textsTranslate;
    private string[] _texts;
    /// <summary>
    /// Stays -1 until OnCheckpointReached stores an index, and GetCheckpoint returns it unchanged.
    /// </summary>
    private int _index = -1;
    public StoryStepChoiceMeta Character;
    public string Emotion;
    public string Pose;
    public DialogueState State;
    public List<StoryRowReader> Choices;
    public string Portrait;
    public string Animation;
    public bool UsesBubble;

    /// <summary>
    /// The order matters because Advance adds to the integer value, so inserting a member shifts
    /// every later state.
    /// </summary>
    public enum DialogueState {
        show,
        waitForEnvmove,
        showCharacter,
        waitForInput,
        executeChoice,
        hide,
        done
    }
    /// <summary>
    /// Returns the second part of the colon pair for the selected language, so that value must lie
    /// between 0 and 31.
    /// </summary>
    public string GetSpeakerName() {
        return _texts[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }
    /// <summary>
    /// Removes the last N choices only when more than N exist, so the list is never emptied. For
    /// example, 4 choices with N=2 keep the first two, while 2 choices with N=2 are left untouched.
    /// Zero or a negative N only logs.
    /// </summary>
    public void RemoveChoicesAtEndLogged(int choicesToRemove) {
        if (choicesToRemove > 0) {
            if (Choices.Count > choicesToRemove) {
                Choices.RemoveRange(Choices.Count - choicesToRemove, choicesToRemove);
            }
        } else {
            GameUtils.LogDebugIfOn("StoryStepDialogPlayerCharacter.RemoveChoiceAtEnd - _choicesToRemove is <= 0.");
        }
    }
    public string GetSpeakerNameAlternate() {
        return _texts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageOne()];
    }
    public string GetTextPrimary() {
        return _textsTranslate[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()];
    }
    public string GetTextSecondary() {
        return _textsTranslate[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()];
    }
    /// <summary>
    /// Compares the numeric state with the inherited target2 value rather than with a named state.
    /// </summary>
    public override bool IsAtTarget() {
        return (int)State == target2;
    }
    public string GetSpeakerNameDefault() {
        return _texts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()];
    }
    public DialogueStep(string text,
                                List<string> tags,
                                List<Ink.Runtime.Choice> choices) {
        _index = -1;
        CharacterEmotion accessory = CharacterEmotion.neutral;
        this.Emotion = accessory.ToString();
        accessory = CharacterEmotion.neutral;
        this.Pose = accessory.ToString();
        Choices = new List<StoryRowReader>();
        Portrait = "";
        Animation = "";

        LocalizationTextParser.SelectedIndex = LocalizationTextParser.ParseStatus;

        // The bubble tag is removed here so that the expression parsing below never sees it.
        if (tags.Contains("bubble")) {
            UsesBubble = true;
            tags.Remove("bubble");
        }

        List<string> emoteTagsChoicesPerLine = new List<string>();
        List<string> hintTags = new List<string>();
        // Tags that start with "hint" are kept in their original order, because the choice loop
        // pairs the nth hint tag with the nth choice.
        for (int j = 0; j < tags.Count; j++) {
            if (!tags[j].StartsWith("hint")) {
                emoteTagsChoicesPerLine.Add(tags[j]);
            } else {
                hintTags.Add(tags[j]);
            }
        }

        Type = CutsceneStep.CommandType.dialogPlayerCharacter;

        //emotions
        accessory = LocalizationTextParser.TakeFirstExpressionFromLines(emoteTagsChoicesPerLine);
        this.Emotion = accessory.ToString();
        // Pose is read by a second call on the same list, made after Emotion has been read.
        accessory = LocalizationTextParser.TakeFirstExpressionFromLines(emoteTagsChoicesPerLine);
        this.Pose = accessory.ToString();

        Portrait = LocalizationTextParser.TakeSfxLine(emoteTagsChoicesPerLine);
        Animation = LocalizationTextParser.TakeVoiceoverLine(emoteTagsChoicesPerLine);

        this.Choices = new List<StoryRowReader>();

        for (int j = 0; j < choices.Count; j++) {
            StoryRowReader line = new StoryRowReader();
            // Marks the choice whose index matches the shared choiceIndex. The index is reset to
            // -1 after the loop so that a later step does not reuse it.
            if (j == IgnoreChoiceStep.choiceIndex) {
                line.IsReady = true;
            }

            line.SourceChoice = choices[j];
            line.Rows = LocalizationTextParser.SplitLanguageText(choices[j].text, false);
            line.StripColonPrefix();

            try {
                // Hints apply only when BaseCount is 1. Choices beyond the number of hint tags
                // keep their default ActiveIndex. If the lookup throws, the error is logged and
                // the choice is still added.
                if (1 == CutsceneStep.BaseCount) {
                    if (j < hintTags.Count) {
                        line.ActiveIndex = LocalizationTextParser.HintNameToIndex(hintTags[j]);
                    }
                }
            } catch (System.Exception e) {
                GameUtils.LogException3(e);
            }

            this.Choices.Add(line);
        }
        IgnoreChoiceStep.choiceIndex = -1;

        // The split must yield at least 32 entries, or the loop below throws an index error.
        string[] textsTranslate = LocalizationTextParser.SplitLanguageText(text, true);
        _textsTranslate = new string[32];
        _texts = new string[32];
        for (int i = 0; i < 32; i++) {
            string[] temp = LocalizationTextParser.SplitColonPair(LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(textsTranslate[i]))));
            _texts[i] = temp[1];
            // An escaped quote in the first part, written as backslash plus quote, is turned back
            // into a plain quote.
            if (temp[0].Contains("\\\"")) {
                _textsTranslate[i] = temp[0].Replace("\\\"", "\"");
            } else {
                _textsTranslate[i] = temp[0];
            }
        }

        // A slot that has first-part text but an empty second part borrows the second part from
        // the lowest slot that has one. For example, if slot 3 lacks it and slot 0 holds "A", slot
        // 3 gets "A". If no slot has one, the value stays empty.
        for (int i = 0; i < 32; i++) {
            if (_texts[i].Length == 0 && _textsTranslate[i].Length != 0) {
                for (int j = 0; j < 32; j++) {
                    if (_texts[j].Length != 0) {
                        _texts[i] = _texts[j];
                        break;
                    }
                }
            }
        }
    }
    public string GetTextDefault() {
        return _textsTranslate[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageFive()];
    }
    /// <summary>
    /// Trims choices by the same rule as RemoveChoicesAtEndLogged, logging an empty message when N
    /// is not positive.
    /// </summary>
    public void RemoveChoicesAtEndSilently(int choicesToRemove) {
        if (choicesToRemove > 0) {
            if (Choices.Count > choicesToRemove) {
                Choices.RemoveRange(Choices.Count - choicesToRemove, choicesToRemove);
            }
        } else {
            GameUtils.LogDebugMessageIfEnabled("");
        }
    }
    public string GetSpeakerNameShort() {
        return _texts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageSix()];
    }
    /// <summary>
    /// Steps through the enum by speed. For example, speed 2 from show skips waitForEnvmove and
    /// lands on showCharacter. Once the state is done, nothing changes.
    /// </summary>
    public override void Advance(int speed = 1) {
        if (!IsDone()) {
            State = (DialogueStep.DialogueState)System.Math.Min((int)State + speed, (int)DialogueState.done);
        }
    }
    public override int GetCheckpoint() {
        return _index;
    }
    public string GetNameFallback() {
        return _texts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageFour()];
    }
    public override void OnCheckpointReached(int index) {
        this._index = index;
    }
    /// <summary>
    /// Same trim rule, logging "$" when N is not positive.
    /// </summary>
    public void RemoveChoicesAtEndDollar(int choicesToRemove) {
        if (choicesToRemove > 0) {
            if (Choices.Count > choicesToRemove) {
                Choices.RemoveRange(Choices.Count - choicesToRemove, choicesToRemove);
            }
        } else {
            GameUtils.LogDebugMessageIfEnabled("$");
        }
    }
    public string GetTextShort() {
        return _textsTranslate[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageFour()];
    }
    public string GetSpeakerNameLong() {
        return _texts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageTwo()];
    }

    public override string GetStateName() {
        return this.State.ToString();
    }
    /// <summary>
    /// Same trim rule, logging an empty line when N is not positive.
    /// </summary>
    public void RemoveChoicesAtEndUnnamed(int choicesToRemove) {
        if (choicesToRemove > 0) {
            if (Choices.Count > choicesToRemove) {
                Choices.RemoveRange(Choices.Count - choicesToRemove, choicesToRemove);
            }
        } else {
            GameUtils.LogDebugLineIfEnabled("");
        }
    }

    /// <summary>
    /// Only waitForInput holds playback, which leaves the player time to read the line or pick a
    /// choice.
    /// </summary>
    public override bool IsBlocking() {
        return State == DialogueState.waitForInput;
    }
    /// <summary>
    /// Returns the first part of the colon pair for the selected language.
    /// </summary>
    public string GetTextSelectedLanguage() => _textsTranslate[(int)LanguageManager.Instance.GetSelectedLanguage()];
    public string GetTextAlternate() {
        return _textsTranslate[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()];
    }
    /// <summary>
    /// Same trim rule, logging "abpd" when N is not positive.
    /// </summary>
    public void RemoveChoicesAtEndAbpd(int choicesToRemove) {
        if (choicesToRemove > 0) {
            if (Choices.Count > choicesToRemove) {
                Choices.RemoveRange(Choices.Count - choicesToRemove, choicesToRemove);
            }
        } else {
            GameUtils.LogDebugLineIfEnabled("abpd");
        }
    }
    public string GetTextByLanguage() {
        return _textsTranslate[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()];
    }
    /// <summary>
    /// Same trim rule, logging "hide" when N is not positive.
    /// </summary>
    public void RemoveChoicesAtEndHide(int choicesToRemove) {
        if (choicesToRemove > 0) {
            if (Choices.Count > choicesToRemove) {
                Choices.RemoveRange(Choices.Count - choicesToRemove, choicesToRemove);
            }
        } else {
            GameUtils.LogDebugLineIfEnabled("hide");
        }
    }
    public string GetTextFallback() {
        return _textsTranslate[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFour()];
    }
    /// <summary>
    /// Done is the last enum member, so Advance stops changing the state once it is reached.
    /// </summary>
    public override bool IsDone() {
        return State == DialogueState.done;
    }
}
