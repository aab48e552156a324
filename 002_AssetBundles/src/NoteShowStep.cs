/*
 * Defines cutscene steps and a JSON helper. NoteShowStep parses its definition string once, in
 * its constructor, into per-language title and body arrays, an optional icon name and delay, and a
 * display duration based on the cleaned body length. After that, each of its Localized accessors
 * picks the entry for the current language and passes it through one extract step and two replace
 * or normalize steps of LocalizationTextParser. Both step classes move through their state enums
 * only by Advance, which adds to the state until it equals done; they report progress through
 * IsDone and IsAtTarget and never block. BubbleView only holds the scene objects a bubble is drawn
 * with, and JsonArrayUtility wraps arrays in an object so Unity's JsonUtility can write and read
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every accessor indexes titleTexts or bodyTexts by the integer value of the current language, so
/// an array with fewer entries than that index throws IndexOutOfRangeException.
/// </summary>
public class NoteShowStep : CutsceneStep
{
    /// <summary>
    /// Filled only in the constructor, one entry per language in the order SplitLanguageText
    /// returns them.
    /// </summary>
    private string[] bodyTexts; //body
	private string[] titleTexts; //title
	/// <summary>
	/// Never set in the constructor, so it starts at show, the enum's first member, and changes
	/// only through Advance.
	/// </summary>
	public NoteShowStep.BubbleState state;
	/// <summary>
	/// Computed once in the constructor from the body in the language selected at that moment; a
	/// later language change does not recompute it.
	/// </summary>
	public float displayDuration;
	/// <summary>
	/// Stays 0 unless the definition contains delay, in which case ParseFirstFloat reads it from
	/// the text after delay(.
	/// </summary>
	public float delaySeconds;

	/// <summary>
	/// The entry is extracted first, its full-width punctuation is normalized, and markup tokens
	/// are replaced last. The accessors below follow the same extract, then normalize or replace,
	/// then replace order, with different steps and language getters.
	/// </summary>
	public string LocalizedTitleText01()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractErtPayload(this.titleTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText02()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractAttemptPayload(this.titleTexts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageOne()])));
	}

	public string LocalizedBodyText01()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractHardPopupPayload(this.bodyTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText03()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractEmptyParents(this.titleTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()])));
	}

	/// <summary>
	/// Advance checks this before changing state, so once a step reaches done it stays there.
	/// </summary>
	public override bool IsDone()
	{
		return this.state == NoteShowStep.BubbleState.done;
	}

	/// <summary>
	/// Unlike most body accessors, this one runs ReplaceLogTokens where others normalize
	/// punctuation, so its output can keep full-width punctuation.
	/// </summary>
	public string LocalizedBodyText02()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					bodyTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageThree()])));
	}

	public string LocalizedBodyText03()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractHardPopupPayload(
					bodyTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageTwo()])));
	}

	public string LocalizedTitleText04()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractProfilePayload(
					titleTexts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageTwo()])));
	}

	public string LocalizedTitleText05()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractProfilePayload(
					titleTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFour()])));
	}

	public string LocalizedBodyText04()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractHardPopupPayload(
					bodyTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageOne()])));
	}

	public string LocalizedBodyText05()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractEmptyParents(
					bodyTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFive()])));
	}

	public string LocalizedBodyText06()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					bodyTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageFour()])));
	}

	public string LocalizedTitleText06()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractAttemptPayload(
					titleTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageTwo()])));
	}

	public string LocalizedBodyText07()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFive()])));
	}

	public string LocalizedTitleText07()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					titleTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()])));
	}

	public string LocalizedTitleText08()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractBracketPayload(
					titleTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageOne()])));
	}

	public string LocalizedBodyText08()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractAttemptPayload(
					this.bodyTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFive()])));
	}

	/// <summary>
	/// Compares the numeric state with target2 from CutsceneStep, so targets follow the BubbleState
	/// declaration order: show is 0, disappear is 2, done is 4.
	/// </summary>
	public override bool IsAtTarget()
	{
		return (int)this.state == target2;
	}

	/// <summary>
	/// Gives the member name, such as delayBeforeDisappear; a value that matches no member is
	/// formatted as its number, such as "5".
	/// </summary>
	public override string GetStateName()
	{
		return this.state.ToString();
	}

	public string LocalizedBodyText09()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractErtPayload(
					this.bodyTexts[(int)LanguageManager.Instance.GetCurrentLanguageTwo()])));
	}

	/// <summary>
	/// Despite its name, this reads bodyTexts, so it returns a cleaned body entry rather than a
	/// title.
	/// </summary>
	public string LocalizedTitleText09()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractErtPayload(
					this.bodyTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageOne()])));
	}

	public string LocalizedTitleText10()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					titleTexts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageFive()])));
	}

	public string LocalizedTitleText11()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractHardPopupPayload(
					this.titleTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageThree()])));
	}

	public string LocalizedTitleText12()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					titleTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageTwo()])));
	}

	/// <summary>
	/// Indexes by GetSelectedLanguage, the same getter as LocalizedBodyText26, which sets the
	/// display duration.
	/// </summary>
	public string LocalizedBodyText10()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractErtPayload(
					bodyTexts[(int)LanguageManager.GetInstanceThree().GetSelectedLanguage()])));
	}

	public string LocalizedTitleText13()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					titleTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageThree()])));
	}

	public string LocalizedBodyText11()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					bodyTexts[(int)LanguageManager.GetInstanceEleven().GetSelectedLanguage()])));
	}

	public string LocalizedTitleText14()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractAttemptPayload(
					titleTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()])));
	}

	public string LocalizedBodyText12()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractAttemptPayload(
					bodyTexts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageFour()])));
	}

	public string LocalizedBodyText13()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractBracketPayload(
					bodyTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()])));
	}

	public string LocalizedBodyText14()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					bodyTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()])));
	}

	public string LocalizedBodyText15()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractAttemptPayload(
					bodyTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageTwo()])));
	}

	public string LocalizedTitleText15()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractHardPopupPayload(
					this.titleTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageOne()])));
	}

	public string LocalizedTitleText16()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					titleTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFive()])));
	}

	public string LocalizedBodyText16()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					bodyTexts[(int)LanguageManager.Instance.GetCurrentLanguageFour()])));
	}

	public string LocalizedBodyText17()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceTwo().GetSelectedLanguage()])));
	}
	/// <summary>
	/// Stays empty when the definition has no icon text.
	/// </summary>
	public string IconName = ""; //iconName
	/// <summary>
	/// Parses a definition that holds title( and body( sections and, optionally, icon( and delay(
	/// sections, each ended by ')'.
	/// </summary>
	public NoteShowStep(string definition)
	{
		// Sets shared static state on LocalizationTextParser before the parse calls below. It is
		// not restored afterwards, so the value stays for every later user of the parser.
		LocalizationTextParser.SelectedIndex = LocalizationTextParser.ParseStatus;
		Type = CommandType.noteShow;
		// The text after body(, up to the ')' delimiter, is split into per-language entries; this
		// assignment must come before the duration line, which reads bodyTexts.
		bodyTexts = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(definition, "body(", ')', false), false);
		titleTexts = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(definition, "title(", ')', false), false);
        // The duration is 1 plus 0.08 for each character of the cleaned body. For example, a
        // 50-character body gives 1 + 50 × 0.08 = 5, and an empty body gives 1.
        displayDuration = 1 + LocalizedBodyText26().Length * 0.08f;
		// Multiplies the duration by the value GetDurationMultiplier returns for 1f from the app's debug
		// settings.
		displayDuration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
		// A plain substring test over the whole definition, so the word icon anywhere, body text
		// included, runs the icon( extraction.
		if(definition.Contains("icon"))
		{
			IconName = LocalizationTextParser.ExtractValueAfter(definition, "icon(", ')', true);
		}

		// The same substring test as for icon: delay appearing anywhere in the definition leads to
		// ParseFirstFloat on delay(.
		if (definition.Contains("delay"))
		{
			delaySeconds = LocalizationTextParser.ParseFirstFloat(definition, "delay(", ')', true);
		}
	}

	/// <summary>
	/// Uses the selected-language getter, like LocalizedBodyText26, but replaces profile tokens
	/// where that one normalizes punctuation.
	/// </summary>
	public string LocalizedBodyText18()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					bodyTexts[(int)LanguageManager.GetInstanceSeven().GetSelectedLanguage()])));
	}

	public string LocalizedTitleText17()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractErtPayload(
					titleTexts[(int)LanguageManager.Instance.GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText18()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractHardPopupPayload(
					titleTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText19()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractHardPopupPayload(
					titleTexts[(int)LanguageManager.Instance.GetCurrentLanguageThree()])));
	}

	public string LocalizedBodyText19()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()])));
	}

	public string LocalizedTitleText20()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					titleTexts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageSix()])));
	}

	public string LocalizedBodyText20()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText21()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractErtPayload(
					titleTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageTwo()])));
	}

	/// <summary>
	/// Adds count to the numeric state with no clamp. From destroy (3), Advance() gives done (4),
	/// but Advance(2) gives 5. That value matches no member, so IsDone stays false and later calls
	/// keep adding.
	/// </summary>
	public override void Advance(int count = 1)
	{
		if (!IsDone())
		{
			this.state += count;
		}
	}

	public string LocalizedBodyText21()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractErtPayload(
					this.bodyTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageThree()])));
	}

	public string LocalizedTitleText22()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractProfilePayload(
					this.titleTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFive()])));
	}

	public string LocalizedTitleText23()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractProfilePayload(
					this.titleTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFive()])));
	}

	public string LocalizedBodyText22()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					this.bodyTexts[(int)LanguageManager.GetInstanceTen().GetSelectedLanguage()])));
	}

	public string LocalizedTitleText24()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					titleTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageTwo()])));
	}

	public string LocalizedTitleText25()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractAttemptPayload(
					titleTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText26()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractEmptyParents(
					titleTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText27()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractAttemptPayload(
					titleTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText28()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractBracketPayload(
					titleTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageThree()])));
	}

	public string LocalizedTitleText29()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					titleTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageSix()])));
	}

	public string LocalizedBodyText23()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractBracketPayload(
					bodyTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageSix()])));
	}

	public string LocalizedBodyText24()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractBracketPayload(
					bodyTexts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageTwo()])));
	}

	public string LocalizedBodyText25()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractBracketPayload(
					bodyTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()])));
	}

	/// <summary>
	/// The only accessor the constructor calls. Its output length drives displayDuration, so
	/// changing its cleanup steps changes how long bubbles stay shown.
	/// </summary>
	public string LocalizedBodyText26()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractPilcrowPayload(
					this.bodyTexts[(int)LanguageManager.Instance.GetSelectedLanguage()])));
	}

	public string LocalizedBodyText27()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageOne()])));
	}

	/// <summary>
	/// Always reports the step as non-blocking.
	/// </summary>
	public override bool IsBlocking()
	{
		return false;
	}

	public string LocalizedBodyText28()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageTwo()])));
	}

	public string LocalizedBodyText29()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					bodyTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()])));
	}

	public string LocalizedTitleText30()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractPilcrowPayload(
					titleTexts[(int)LanguageManager.Instance.GetSelectedLanguage()])));
	}

	public string LocalizedTitleText31()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractAttemptPayload(
					this.titleTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageOne()])));
	}

	public string LocalizedBodyText30()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					bodyTexts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageThree()])));
	}

	public string LocalizedBodyText31()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractEmptyParents(
					this.bodyTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageThree()])));
	}

	/// <summary>
	/// Takes the bracket payload of the selected-language body, normalizes punctuation, then
	/// replaces text tokens.
	/// </summary>
	public string LocalizedBodyText32()
	{
		return LocalizationTextParser.ReplaceTextTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractBracketPayload(
					bodyTexts[(int)LanguageManager.Instance.GetSelectedLanguage()])));
	}

	public string LocalizedTitleText32()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractEmptyParents(
					titleTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageThree()])));
	}

	public string LocalizedTitleText33()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					titleTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()])));
	}

	public string LocalizedBodyText33()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractEmptyParents(
					bodyTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageFive()])));
	}

	public string LocalizedTitleText34()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractAttemptPayload(
					titleTexts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText35()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractErtPayload(
					titleTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageTwo()])));
	}

	public string LocalizedBodyText34()
	{
		return LocalizationTextParser.ReplaceCleanupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFive()])));
	}

	public string LocalizedTitleText36()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceProfileTokens(
				LocalizationTextParser.ExtractProfilePayload(
					titleTexts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageTwo()])));
	}

	public string LocalizedBodyText35()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractAttemptPayload(
					bodyTexts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitleText37()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractPilcrowPayload(
					titleTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()])));
	}

	public string LocalizedBodyText36()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(
			LocalizationTextParser.NormalizeFullWidthPunctuation(
				LocalizationTextParser.ExtractErtPayload(
					bodyTexts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageFour()])));
	}

	public string LocalizedTitleText38()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractHardPopupPayload(
					titleTexts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()])));
	}

	public string LocalizedBodyText37()
	{
		return LocalizationTextParser.ReplaceUiTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractPilcrowPayload(
					bodyTexts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageThree()])));
	}

	public string LocalizedBodyText38()
	{
		return LocalizationTextParser.ReplaceKeyTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractProfilePayload(
					bodyTexts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()])));
	}

	public string LocalizedBodyText39()
	{
		return LocalizationTextParser.ReplaceHtmlTokens(
			LocalizationTextParser.ReplaceLogTokens(
				LocalizationTextParser.ExtractBracketPayload(
					bodyTexts[(int)LanguageManager.GetInstanceTwo().GetSelectedLanguage()])));
	}
	/// <summary>
	/// Advance walks these members in declared order, and IsAtTarget compares their numbers.
	/// Reordering or inserting members changes both the sequence and the meaning of target2 values.
	/// </summary>
	public enum BubbleState
	{
		show,
		delayBeforeDisappear,
		disappear,
		destroy,
		done
	}
}

/// <summary>
/// Holds the scene objects one bubble is shown with: the TextMesh Pro label for its text, the icon
/// object and the background object.
/// </summary>
public class BubbleView
{
	public TMPro.TextMeshProUGUI TextLabel; //bodyText
    public GameObject IconObject;
	public GameObject BackgroundObject;
}

/// <summary>
/// A cutscene step with only two states that carries no data of its own; its Type marks it for
/// avatar setup.
/// </summary>
public class UseAvatarConfigV2Step : CutsceneStep
{
    public AvatarState state;
	public override string GetStateName()
	{
		return this.state.ToString();
	}
	public override bool IsDone()
	{
		return this.state == AvatarState.done;
	}

	/// <summary>
	/// The definition string is ignored; only the command type is set, and state starts at start.
	/// </summary>
	public UseAvatarConfigV2Step(string definition)
	{
		Type = CommandType.useAvatarConfigV2;
	}
    /// <summary>
    /// One Advance from start reaches done, and later calls do nothing. Advance(2) from start gives
    /// 2, which is not done and matches no member.
    /// </summary>
    public override void Advance(int count = 1)
	{
		if (!IsDone())
		{
			this.state += count;
		}
	}

	/// <summary>
	/// start is 0 and done is 1, so target2 values outside that range are never matched by a normal
	/// sequence of single steps.
	/// </summary>
	public override bool IsAtTarget()
	{
		return (int)state == target2;
	}

	public override bool IsBlocking()
	{
		return false;
	}

	/// <summary>
	/// Order matters as in BubbleState: Advance adds to the numeric value, so done must stay the
	/// last member.
	/// </summary>
	public enum AvatarState
	{
		start,
		done
	}
}

/// <summary>
/// Unity's JsonUtility cannot write or read a bare top-level array, so these helpers put the array
/// in a Wrapper object under the field name array.
/// </summary>
public class JsonArrayUtility
{
  /// <summary>
  /// Copies the list into a new array of the same length, then serializes the wrapper. A list of 1
  /// and 2 gives {"array":[1,2]}, not a bare array.
  /// </summary>
  public static string ListToJson<T>(List<T> list) {
    T[] array = new T[list.Count];
    for (int i = 0; i < list.Count; i++) {
      array[i] = list[i];
    }
    return JsonUtility.ToJson(new Wrapper<T>{array = array});
  }

  /// <summary>
  /// Expects a bare JSON array and wraps it in an object with the key array before parsing. For
  /// example, "[1,2]" becomes { "array": [1,2]} and returns {1, 2}. Output from ListToJson or
  /// ArrayToJson already has the wrapper, so passing it here wraps it a second time.
  /// </summary>
  public static T[] JsonToArray<T>(string json) {
    json = "{ \"array\": "+json+"}";
    Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
    return wrapper.array;
  }

  /// <summary>
  /// Serializes the given array directly through the wrapper, with the same {"array":[...]} shape
  /// as ListToJson.
  /// </summary>
  public static string ArrayToJson<T>(T[] array) {
    return JsonUtility.ToJson(new Wrapper<T>{array = array});
  }

  /// <summary>
  /// Must stay marked Serializable with a public field named array, because JsonUtility only
  /// handles serializable types and JsonToArray builds the key "array" by hand.
  /// </summary>
  [Serializable]
  private class Wrapper<T> {
    public T[] array;
  }
}
