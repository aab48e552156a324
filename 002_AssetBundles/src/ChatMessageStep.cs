/*
 * Turns one story line, its tags and its choices into a chat-message cutscene step holding text
 * and a speaker for each of 32 language slots, plus one row reader per choice. The constructor
 * does all the parsing; the overrides then walk CurrentPhase forward. BuildChoiceMessage and
 * BuildTimestampMessage read the parsed fields to fill a SaveRecord for the selected language.
 */
using System.Collections.Generic;
using System;
using Ink;
using Ink.Runtime;


public class ChatMessageStep : CutsceneStep {

  /// <summary>
  /// Stays -1 until OnCheckpointReached stores a value.
  /// </summary>
  private int checkpointIndex = -1;
  public List<StoryRowReader> Choices = new List<StoryRowReader>();public string Subject = "";
  public string Summary = "";
  public string Speaker = "";
  public string Emotion = "";
  public StoryStepChoiceMeta Variables;
  public ChatMessageStep.PlaybackPhase CurrentPhase;
  private string[]localizedTexts;
  private string[]localizedSpeakers;
  public ChatMessageStep(string text, List<string> tags, List<Choice> storyChoices) {
    LocalizationTextParser.SelectedIndex = LocalizationTextParser.ParseStatus;
    List<string> contentTags = new List<string>();
    List<string> hintTags = new List<string>();
    for (int tagIndex = 0; tagIndex < tags.Count; tagIndex++) {
      // Tags starting with "hint" are kept apart so that the n-th hint tag can be paired with the
      // n-th choice.
      if (!tags[tagIndex].StartsWith("hint"))	contentTags.Add(tags[tagIndex]);else hintTags.Add(tags[tagIndex]);
    }
    Type = CutsceneStep.CommandType.chatMessage;Subject = LocalizationTextParser.TakeSfxLine(contentTags);Summary = LocalizationTextParser.TakeVoiceoverLine(contentTags);Speaker = LocalizationTextParser.FindStoryItemLine(contentTags);Emotion = LocalizationTextParser.FindStoryItemImgLine(contentTags);Choices = new List<StoryRowReader>();
    for (int choiceIndex = 0; choiceIndex < storyChoices.Count; choiceIndex++) {
      // Only the choice whose index equals PendingChoiceIndex is marked ready, and the index is
      // reset to -1 after the loop so it affects only this step.
      StoryRowReader row = new StoryRowReader();if (choiceIndex == IgnoreChoiceStep.choiceIndex)row.IsReady = true;
      row.SourceChoice = storyChoices[choiceIndex];
      row.Rows = LocalizationTextParser.SplitLanguageText(storyChoices[choiceIndex].text,false);row.StripColonPrefix();try {
        // Hints apply only when BaseCount is 1 and a hint exists at the same position. A failing
        // conversion is logged and the choice is still added.
        if (1 == CutsceneStep.BaseCount && choiceIndex < hintTags.Count)
          row.ActiveIndex = LocalizationTextParser.HintNameToIndex(hintTags[choiceIndex]);
      } catch (System.Exception ex) {
        GameUtils.LogException3(ex);
      }
      Choices.Add(row);
    }IgnoreChoiceStep.choiceIndex = -1;string[]parts = LocalizationTextParser.SplitLanguageText(text,true);localizedTexts = new string[32];localizedSpeakers = new string[32];for (int lang = 0; lang < 32; lang++) {
      // pair[0] becomes the text and pair[1] the speaker, and escaped quotes (\") become plain
      // quotes.
      string[] pair = LocalizationTextParser.SplitColonPair(LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(parts[lang]))));localizedSpeakers[lang] = pair[1];if (pair[0].Contains("\\\""))localizedTexts[lang] = pair[0].Replace("\\\"","\"");else localizedTexts[lang] = pair[0];
    }for (int lang = 0; lang < 32; lang++) {
      // A language with text but no speaker borrows the first non-empty speaker in slot order. For
      // example, if slot 4 has text and no speaker, slot 0 is empty and slot 2 has one, slot 4
      // takes slot 2's speaker.
      if (localizedSpeakers[lang].Length == 0 && localizedTexts[lang].Length != 0) {
        for (int other = 0; other < 32; other++) {
          if (localizedSpeakers[other].Length != 0) {
            localizedSpeakers[lang] = localizedSpeakers[other];break;
          }
        }
      }
    }
  }
  public enum PlaybackPhase {
    
    show,waitForInput,executeChoice,hide,done
  }
  public override void Advance(int steps = 1) {
    // Moves by ordinal, so Advance(2) from show lands on executeChoice. Calls are ignored once the
    // phase is done.
    if (!IsDone())CurrentPhase = (ChatMessageStep.PlaybackPhase)Math.Min((int)CurrentPhase + steps, (int)PlaybackPhase.done);
  }
  public override void OnCheckpointReached(int checkpoint) {
    checkpointIndex = checkpoint;
  }
  public override int GetCheckpoint() {
    return checkpointIndex;
  }
  public override bool IsDone() {
    return CurrentPhase == PlaybackPhase.done;
  }
  public override bool IsBlocking() {
    return CurrentPhase == PlaybackPhase.waitForInput;
  }
  public override bool IsAtTarget() {
    // Compares the phase ordinal with target2, so target2 uses the same 0-to-4 numbering.
    return (int)CurrentPhase == target2;
  }
  public override string GetStateName() {
    return CurrentPhase.ToString();
  }
  public SaveRecord BuildChoiceMessage(ChatMetaStep message, int choiceIndex) {
    // An in-range index records that choice's selected-language row with IsModified true.
    // Otherwise the record falls back to the step's own text with IsModified false.
    SaveRecord record = new SaveRecord();if (choiceIndex >= 0 && Choices.Count > choiceIndex) {
      record.Primary = Choices[choiceIndex].ReadSelectedLanguageRow();record.IsModified = true;
    } else {
      record.Primary = GetCurrentLanguageText();record.IsModified = false;
    }record.Secondary = GetCurrentSpeakerName();record.Tertiary = Speaker;record.Detail = Emotion;record.Label = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");record.Stage = 2;if (message != null) {
      if (message.PlayerIcon.Equals(Speaker))record.Progress = 0;
      else if (message.SystemIcon.Equals(Speaker))record.Progress = 2;
      else record.Progress = 1;
    }return record;
  }
  public string GetCurrentSpeakerName() {
    // The selected language's enum value is used directly as the slot index.
    return localizedSpeakers[(int)LanguageManager.Instance.GetSelectedLanguage()];
  }
  public void DiscardChoicesAtEnd(int count) {
    if (count > 0) {
      // Removes the last count choices. For example, with 3 choices, count 1 drops index 2, while
      // count 3 or more removes nothing.
      if (Choices.Count > count)Choices.RemoveRange(Choices.Count - count, count);
    } else {
      GameUtils.LogDebugIfOn("StoryStepDialogPlayerCharacter.RemoveChoiceAtEnd - _choicesToRemove is <= 0.");
    }
  }
  public string GetCurrentLanguageText() {
    return localizedTexts[(int)LanguageManager.Instance.GetSelectedLanguage()];
  }
  public SaveRecord BuildTimestampMessage(ChatMetaStep message) {
    // Builds the same record as the out-of-range case of BuildChoiceMessage, with no IsModified
    // assignment.
    SaveRecord record = new SaveRecord();record.Primary = GetCurrentLanguageText();record.Secondary = GetCurrentSpeakerName();record.Tertiary = Speaker;record.Detail = Emotion;record.Label = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");record.Stage = 2;if (message != null) {
      if (message.PlayerIcon.Equals(Speaker))record.Progress = 0;
      else if (message.SystemIcon.Equals(Speaker))record.Progress = 2;
      else record.Progress = 1;
    }return record;
  }
}
