/// <summary>
/// Holds a notification step built from one script line: per-language titles and bodies, an
/// optional sprite name and a delay. The constructor fills these once. Each Localized method picks
/// one string from titles or bodies by casting a LanguageManager language value to an array index.
/// It then runs that string through three LocalizationTextParser calls, innermost Extract first.
/// Progress is a two-value state that Advance moves from show to done, and the step never reports
/// blocking.
/// </summary>
public class SendNotifStep : CutsceneStep
{
	/// <summary>
	/// Ordinals are show 0 and done 1, so one Advance() from show reaches done.
	/// </summary>
	public enum TextState
	{
		show,
		done
	}

	/// <summary>
	/// Starts at show, the default zero value, because no constructor assigns it.
	/// </summary>
	public TextState state;

	/// <summary>
	/// Stays empty unless the script line contains lisprite.
	/// </summary>
	public string SpriteName = "";

	public int DelayMilliseconds = 1800;

	/// <summary>
	/// One entry per language, indexed by the integer value of a LanguageManager language; assigned
	/// only in the constructor and not changed afterwards.
	/// </summary>
	private string[] bodies;

	private string[] titles;

	/// <summary>
	/// Reads the body for the ordinal from GetInstanceFive's GetCurrentLanguageSix; an ordinal at
	/// or past bodies.Length throws IndexOutOfRangeException. The Extract call sees the raw entry,
	/// then NormalizeFullWidthPunctuation and ReplaceMarkupTokens each work on the previous result, so reordering
	/// them changes what each pass receives.
	/// </summary>
	public string LocalizedBody1()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageSix()])));
	}

	/// <summary>
	/// Same lookup-then-three-passes shape as LocalizedBody1; LocalizedTitle6 and LocalizedBody22
	/// share this attempt extraction and full-width normalization and differ only in the outer
	/// call.
	/// </summary>
	public string LocalizedBody2()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageFive()])));
	}

	/// <summary>
	/// Uses the Instance property rather than a GetInstance method; LocalizedBody7 runs the
	/// identical chain on bodies with the same language source, so a title and body from one node
	/// are processed alike.
	/// </summary>
	public string LocalizedTitle1()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.Instance.GetSelectedLanguage()])));
	}

	/// <summary>
	/// Moves the state forward by steps ordinals; from show (0), Advance() gives done (1), and
	/// calls made once done change nothing.
	/// </summary>
	public override void Advance(int steps = 1)
	{
		if (!this.IsDone())
		{
			this.state = (TextState)this.state + steps;
		}
	}

	public override bool IsDone()
	{
		return this.state == TextState.done;
	}

	/// <summary>
	/// Body3, Body9, Body14 and Body20 all run ExtractPilcrowPayload, then NormalizeFullWidthPunctuation, then
	/// ReplaceMarkupTokens; they differ only in which LanguageManager accessor supplies the index, so
	/// they return the same text only when those accessors give the same value.
	/// </summary>
	public string LocalizedBody3()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageFour()])));
	}

	public string LocalizedBody4()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFour()])));
	}

	/// <summary>
	/// Bracket extraction feeds the profile pass and then the HTML pass; LocalizedBody6 and
	/// LocalizedBody8 start from the same extraction but follow it with the log pass.
	/// </summary>
	public string LocalizedTitle2()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageFour()])));
	}

	/// <summary>
	/// Body5 and Body10 share empty-parents extraction, log pass and HTML pass while reading bodies
	/// through different language sources; LocalizedTitle21 applies the same chain to titles.
	/// </summary>
	public string LocalizedBody5()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEight().GetSelectedLanguage()])));
	}

	public string LocalizedBody6()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFive()])));
	}

	public string LocalizedTitle3()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFour()])));
	}

	public string LocalizedBody7()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.Instance.GetSelectedLanguage()])));
	}

	/// <summary>
	/// Title4 and Title8 both start with ExtractPilcrowPayload and end with ReplaceMarkupTokens,
	/// differing only in the middle pass: profile tokens here, log tokens there.
	/// </summary>
	public string LocalizedTitle4()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageSix()])));
	}

	public string LocalizedBody8()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()])));
	}

	public string LocalizedBody9()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageThree()])));
	}

	public string LocalizedTitle5()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceEleven().GetSelectedLanguage()])));
	}

	public string LocalizedBody10()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFive()])));
	}

	public string LocalizedTitle6()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()])));
	}

	/// <summary>
	/// Title7, Title10 and Body11 share the chain of empty-parents extraction, full-width
	/// normalization and HTML pass.
	/// </summary>
	public string LocalizedTitle7()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageThree()])));
	}

	/// <summary>
	/// Title8 and Title10 both index titles through GetInstanceFour's GetSelectedLanguage, so they
	/// read the same title entry and differ only in their last two passes.
	/// </summary>
	public string LocalizedTitle8()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()])));
	}

	/// <summary>
	/// HardPopup extraction also starts the chains of Body12, Title12, Body15, Title16 and Title20;
	/// only the passes after it set these results apart.
	/// </summary>
	public string LocalizedTitle9()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageOne()])));
	}

	public string LocalizedBody11()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()])));
	}

	public string LocalizedTitle10()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()])));
	}

	/// <summary>
	/// Profile extraction, then the profile pass, then cleanup; LocalizedTitle19 keeps the same
	/// extraction and cleanup but normalizes full-width punctuation in between.
	/// </summary>
	public string LocalizedTitle11()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()])));
	}

	/// <summary>
	/// Returns the enum member name, show or done; an ordinal outside the enum prints as its
	/// number, for example 2.
	/// </summary>
	public override string GetStateName()
	{
		return this.state.ToString();
	}

	public string LocalizedBody12()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceTwo().GetSelectedLanguage()])));
	}

	public string LocalizedTitle12()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitle13()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageSix()])));
	}

	public string LocalizedBody13()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceNine().GetSelectedLanguage()])));
	}

	/// <summary>
	/// Always false, so this step, unlike ChatNode in waitForInput, never reports blocking in any
	/// state.
	/// </summary>
	public override bool IsBlocking()
	{
		return false;
	}

	public string LocalizedBody14()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.Instance.GetCurrentLanguageOne()])));
	}

	public string LocalizedTitle14()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()])));
	}

	/// <summary>
	/// Ert extraction appears only here, in LocalizedTitle17 and in LocalizedBody23, each following
	/// it with a different pair of passes.
	/// </summary>
	public string LocalizedTitle15()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageTwo()])));
	}

	public string LocalizedBody15()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFour()])));
	}

	/// <summary>
	/// Body16 and Body21 read the same body entry through GetInstanceOne's GetSelectedLanguage and
	/// share the first two steps, differing only in the final text or markup pass.
	/// </summary>
	public string LocalizedBody16()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceOne().GetSelectedLanguage()])));
	}

	public string LocalizedTitle16()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageSix()])));
	}

	public string LocalizedBody17()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()])));
	}

	public string LocalizedTitle17()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageSix()])));
	}

	public string LocalizedTitle18()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()])));
	}

	public string LocalizedBody18()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageOne()])));
	}

	/// <summary>
	/// Body18 and Body19 share attempt extraction and the log pass; the outer HTML or markup pass
	/// and the language accessor are the only differences.
	/// </summary>
	public string LocalizedBody19()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageOne()])));
	}

	public string LocalizedBody20()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.Instance.GetCurrentLanguageFive()])));
	}

	public string LocalizedTitle19()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageSix()])));
	}

	public string LocalizedBody21()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceOne().GetSelectedLanguage()])));
	}

	public string LocalizedBody22()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()])));
	}

	public string LocalizedTitle20()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()])));
	}

	public string LocalizedBody23()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()])));
	}

	/// <summary>
	/// Compares the state ordinal with the inherited target2; with show 0 and done 1, a target2
	/// outside 0 to 1 never matches.
	/// </summary>
	public override bool IsAtTarget()
	{
		return (int)this.state == target2;
	}

	/// <summary>
	/// Body24 and Body4 both take attempt extraction followed by the profile pass, ending in the UI
	/// and text passes respectively.
	/// </summary>
	public string LocalizedBody24()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.Instance.GetSelectedLanguage()])));
	}

	public string LocalizedTitle21()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageOne()])));
	}

	public string LocalizedTitle22()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()])));
	}

	/// <summary>
	/// Reads every field from the single script line once, so later accessors never parse it again.
	/// </summary>
	public SendNotifStep(string line)
	{
		// Tags the step as a sendNotif command, as ChatNode and EnableLocalizationExtensionStep set chatClose and
		// enableLocalizationExtension.
		this.Type = CommandType.sendNotif;
		// ExtractValueAfter is given body( and the closing character ')', and the result is split
		// into the per-language array that every LocalizedBody method indexes; titles on the next
		// line follow the same pattern.
		this.bodies = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(line, "body(", ')', false), false);
		this.titles = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(line, "title(", ')', false), false);
		// The delay is read unconditionally, unlike the sprite, so the 1800 initializer is
		// replaced on every construction.
		this.DelayMilliseconds = LocalizationTextParser.ParseFirstInt(line, "delay(", ')', true);
		// string.Contains is an ordinal, case-sensitive substring check, so SpriteName is set only
		// when lisprite appears in exactly that case.
		if (line.Contains("lisprite"))
		{
			this.SpriteName = LocalizationTextParser.ExtractValueAfter(line, "lisprite(", ')', true);
		}
	}

	/// <summary>
	/// Pilcrow extraction, log pass, UI pass, indexed through GetInstanceTwo's
	/// GetCurrentLanguageTwo; LocalizedTitle22 shares the extraction and outer UI pass but uses the
	/// profile pass in between.
	/// </summary>
	public string LocalizedBody25()
	{
		return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.bodies[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageTwo()])));
	}
}
