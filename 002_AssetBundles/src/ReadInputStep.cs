// Dynamic Dialog Box
public class ReadInputStep : CutsceneStep {
    // Read input
    private string[] titles;
    /// <summary>
    /// Empty by default; ParseContentTypeStory treats empty or null as NumberFormat.standard.
    /// </summary>
    private string contentType = "";
    // Lifetime
    public enum ViewState { start, waitForTextInput, hide, done }
    /// <summary>
    /// Advance moves through this enum by integer value, so the declaration order of ViewState sets
    /// the lifecycle order.
    /// </summary>
    public ViewState state = ViewState.start;
    // Common dialog
    public string[] placeholders;
    public string variableValue = "";
    /// <summary>
    /// Stays empty unless the command text contains "show".
    /// </summary>
    public string showValue = "";

    public ReadInputStep(string command) {
        Type = CommandType.readInput;
        variableValue = LocalizationTextParser.ExtractValueAfter(command, "var(", ')', true);
        // Placeholders and titles become per-language arrays, later indexed by the selected
        // language's integer value.
        placeholders = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(command, "placeholder(", ')', false), false);
        titles = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(command, "title(", ')', false), false);
        // This is a plain substring test on the whole command, not a check for the "show(" token
        // itself.
        if (command.Contains("show")) {
            showValue = LocalizationTextParser.ExtractValueAfter(command, "show(", ')', true);
        }
        if (command.Contains("contenttype")) {
            contentType = LocalizationTextParser.ExtractValueAfter(command, "contenttype(", ')', true);
        }
    }

    public override string GetStateName() {
        return state.ToString();
    }

    public override bool IsAtTarget() {
        // Compares the state's integer value against the inherited target2.
        return (int)this.state == target2;
    }

    public string GetLocalizedTitleP() {
        // The title passes through three steps in order: pilcrow payload extraction, full-width
        // punctuation normalization, then markup token replacement.
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.titles[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }

    public string GetLocalizedPlaceholderI() {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.placeholders[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }

    public override void Advance(int step = 1) {
        if (!this.IsDone()) {
            // Adds step to the integer state; for example, from start (0) with step 2 the state
            // becomes hide (2).
            this.state = (ViewState)((int)this.state + step);
        }
    }

    public override bool IsDone() {
        return this.state == ViewState.done;
    }

    public NumberFormat ParseContentTypeStory() {
        if (this.contentType == null || this.contentType.Length == 0) {
            return NumberFormat.standard;
        }

        // Only the first two NumberFormat values are tried, matched by exact, case-sensitive name.
        for (int i = 0; 2 > i; i++) {
            NumberFormat format = (NumberFormat)i;
            if (this.contentType.Equals(format.ToString())) {
                return format;
            }
        }

        // Any unmatched name is logged and falls back to standard.
        GameUtils.LogError2("StoryStepDialogReadInput.GetContentType() - unknown type.");
        return NumberFormat.standard;
    }

    public override bool IsBlocking() {
        return false;
    }
}
