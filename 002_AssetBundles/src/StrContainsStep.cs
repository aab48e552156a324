/*
 * Parses one cutscene script line into a non-blocking step that names a value to read from
 * get(...), a value to write from set(...), and a per-language text array taken from value(...).
 * The many text accessors share one pattern. With no parsed array they return a fixed fallback
 * string. Otherwise they index the array by a language value from LanguageManager and pass the
 * entry through three LocalizationTextParser calls, innermost first. Progress lives in State,
 * which Advance moves from start to done and which IsDone, IsAtTarget and GetStateName all read.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Keeps the parsed line data in public fields and a two-value State that the CutsceneStep
/// overrides below read and change.
/// </summary>
public class StrContainsStep : CutsceneStep
{
    /// <summary>
    /// Holds one entry per language, filled by the constructor; every accessor treats null as no
    /// text and returns its fallback instead of indexing. Any language value cast to int must be a
    /// valid index here, so the array needs an entry for every language the managers can report.
    /// </summary>
    public string[] Arguments;
    /// <summary>
    /// No initializer sets it, so it begins at start (0), the enum default.
    /// </summary>
    public ScriptStepState State; // step 

    /// <summary>
    /// Compares the numeric step, 0 or 1, with the inherited target2, so a target of 1 is met
    /// exactly when the step is done.
    /// </summary>
    public override bool IsAtTarget() {
        return (int)State == target2;
    }

    /// <summary>
    /// Worked path: with Arguments null this returns its fixed string; otherwise the entry at
    /// GetCurrentLanguageFour's index goes through ExtractProfilePayload, then ReplaceLogTokens,
    /// then ReplaceTextTokens, each taking the previous result.
    /// </summary>
    public string CollectDailyRewardsSuccessMessage() {
        if (Arguments == null) return "OnBackendCollectDailyReturnRewardsSuccess";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractProfilePayload(Arguments[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFour()])));

    }
    /// <summary>
    /// Differs from the accessor above only in which manager instance and getter give the index and
    /// in ExtractEmptyParents as the first step.
    /// </summary>
    public string CollectDailyKeyText() {
        if (Arguments == null) return "gcdsch";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()])));
    }
    public string SfxStatReceivedText() {
        if (Arguments == null) return "sfxstatreceived";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractErtPayload(Arguments[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageTwo()])));
    }

    /// <summary>
    /// Always false, whatever State holds.
    /// </summary>
    public override bool IsBlocking() {
        return false;
    }

    /// <summary>
    /// Takes its index from LanguageManager.Instance.GetSelectedLanguage rather than a numbered
    /// GetInstance call, and returns an empty string when no array is present.
    /// </summary>
    public string SelectedLanguageText() {
        if (Arguments == null) return "";
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(Arguments[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }
    /// <summary>
    /// NormalizeFullWidthPunctuation runs between extraction and ReplaceMarkupTokens, so the markup
    /// step sees text that has already been normalized.
    /// </summary>
    public string OkText() {
        if (Arguments == null) return "ok";
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractHardPopupPayload(Arguments[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageTwo()])));
    }
    public string PlaceholderXxxText() {
        if (Arguments == null) return "XXX";
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractHardPopupPayload(Arguments[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageThree()])));
    }
    public string ApplicationFocusSyncSuccessText() {
        if (Arguments == null) return "OnApplicationFocusBasicSyncSuccess";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFour()])));
    }
    public string GetTextByEntry() {
        if (Arguments == null) return "";
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractBracketPayload(Arguments[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageSix()])));
    }
    public string SaveToCloudButtonText() {
        if (Arguments == null) return "savetocloudbtn";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractBracketPayload(Arguments[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageThree()])));
    }
    public string LoungeTitlesText() {
        if (Arguments == null) return "loungetitles";
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractPilcrowPayload(Arguments[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageFour()])));
    }
    /// <summary>
    /// Its fallback is a single space, not an empty string.
    /// </summary>
    public string SpaceText() {
        if (Arguments == null) return " ";
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(Arguments[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageThree()])));
    }
    public string DrcwRenewText() {
        if (Arguments == null) return "drcwrenew";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractErtPayload(Arguments[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFive()])));
    }
    public string XxText() {
        if (Arguments == null) return "xx";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractErtPayload(Arguments[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()])));
    }
    public string GetOfferwallRewardsExceptionText() {
        if (Arguments == null) return "OnBackendGetOfferwallRewardsException";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceFive().GetSelectedLanguage()])));
    }
    /// <summary>
    /// True only at done; Advance checks this first, so once done, later Advance calls leave State
    /// unchanged.
    /// </summary>
    public override bool IsDone() {
        return State == ScriptStepState.done;
    }
    public string PassNoMoreUndosText() {
        if (Arguments == null) return "passnotmoreundos";
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageOne()])));
    }
    public string SingleLetterText() {
        if (Arguments == null) return "a";
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractAttemptPayload(Arguments[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageSix()])));
    }
    public string RunCustomCodePrefixText() {
        if (Arguments == null) return "Run custom code: ";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractErtPayload(Arguments[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()])));
    }
    public string WwwText() {
        if (Arguments == null) return "WWW";
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractAttemptPayload(Arguments[(int)LanguageManager.GetInstanceSix().GetSelectedLanguage()])));
    }
    public string UidText() {
        if (Arguments == null) return "uid";
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractHardPopupPayload(Arguments[(int)LanguageManager.GetInstanceEight().GetSelectedLanguage()])));
    }
    public string DuplicateCutsceneWarningText() {
        if (Arguments == null) return "Removing duplicated cutscene data entry:";
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceTen().GetSelectedLanguage()])));
    }
    public string ImportantTitleText() {
        if (Arguments == null) return "importanttitle";
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageThree()])));
    }
    public string EmptyFallbackText() {
        if (Arguments == null) return "";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractHardPopupPayload(Arguments[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFour()])));
    }
    public string PaymentSuccessText() {
        if (Arguments == null) return "pmtsuccess";
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractAttemptPayload(Arguments[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageOne()])));
    }
    /// <summary>
    /// Field initializers run before the constructor body, so this empty default is always replaced
    /// by what ExtractValueAfter returns for get(.
    /// </summary>
    public string GetValue = "";
    public string SetValue = "";
    /// <summary>
    /// Each of the three parts comes from its own search over the whole line, so none of them
    /// depends on the result of another.
    /// </summary>
    public StrContainsStep(string line) {
        Type = CommandType.strContains;
        GetValue = LocalizationTextParser.ExtractValueAfter(line, "get(", ')', true);
        SetValue = LocalizationTextParser.ExtractValueAfter(line, "set(", ')', true);
        // value( is extracted with the last flag false, while get( and set( pass true. The result
        // is then split into the per-language entries that the accessors index.
        Arguments = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(line, "value(", ')', false), false);
    }
    public string SfxVolumeText() {
        if (Arguments == null) return "sfxvol";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractProfilePayload(Arguments[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageOne()])));
    }
    public string IdText() {
        if (Arguments == null) return "id";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractErtPayload(Arguments[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFour()])));
    }
    public string PaymentError013Text() {
        if (Arguments == null) return "pmterror013";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractPilcrowPayload(Arguments[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()])));
    }
    public string MonitorKillHintText() {
        if (Arguments == null) return "MonitorAndKillInfiniteRequest() can kill ";
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractErtPayload(Arguments[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageFour()])));
    }
    public string EmsvText() {
        if (Arguments == null) return "emsv";
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractBracketPayload(Arguments[(int)LanguageManager.GetInstanceThree().GetSelectedLanguage()])));
    }
    public string FavouritesText() {
        if (Arguments == null) return "fvrt";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractPilcrowPayload(Arguments[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFive()])));
    }
    public string AvatarCollectionEditText() {
        if (Arguments == null) return "OnAvatarCollectionEdit";
        return LocalizationTextParser.ReplaceUiTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageSix()])));
    }
    public string SlashText() {
        if (Arguments == null) return "/";
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractBracketPayload(Arguments[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageTwo()])));
    }
    /// <summary>
    /// Concatenating the enum gives its name, "start" or "done".
    /// </summary>
    public override string GetStateName() {
        return ""+State;
    }

    public string DefaultTextFallback() {
        if (Arguments == null) return "";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFive()])));
    }

    /// <summary>
    /// Has only two steps: from start, Advance(1) gives 0 + 1 = 1, which is done.
    /// </summary>
    public enum ScriptStepState
    {  // base progression 
        start = 0,
        done = 1,
    }
    /// <summary>
    /// Adds steps to the numeric value only while not done. With the default of 1, start (0)
    /// becomes done (1), and further calls do nothing.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (IsDone() == false)
        {
            State += steps;// progress step 
        }

    }
    public string ZeroCutscenesText() {
        if (Arguments == null) return "mypzerocutscenes";
        return LocalizationTextParser.ReplaceCleanupTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractAttemptPayload(Arguments[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFour()])));
    }
    /// <summary>
    /// One of several accessors that return an empty string when there is no array. They differ
    /// only in the language getter and the three parser calls.
    /// </summary>
    public string BlankTextFallback() {
        if (Arguments == null) return "";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceLogTokens(LocalizationTextParser.ExtractPilcrowPayload(Arguments[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageFour()])));
    }
    public string EmptyRingHintText() {
        if (Arguments == null) return ", the ring stays empty";
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageOne()])));
    }
    public string UndoPremiumChoiceExceptionText() {
        if (Arguments == null) return "OnBackendUndoPremiumChoiceException";
        return LocalizationTextParser.ReplaceHtmlTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractHardPopupPayload(Arguments[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageThree()])));
    }
    /// <summary>
    /// The fallback is returned as is, without passing through any parser call; only array entries
    /// are extracted and replaced.
    /// </summary>
    public string CardUpgradeCostErrorText() {
        if (Arguments == null) return "ProfileItem2.GetCardUpgradeLocalizedCostData() - productData is null.";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractProfilePayload(Arguments[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()])));
    }
    public string FriendsAcceptClickText() {
        if (Arguments == null) return "OnFriendsPopupManagerAcceptClick";
        return LocalizationTextParser.ReplaceKeyTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractEmptyParents(Arguments[(int)LanguageManager.GetInstanceThree().GetSelectedLanguage()])));
    }
    /// <summary>
    /// Indexed by GetCurrentLanguageOne from GetInstanceThree; the extraction step runs on the raw
    /// entry before either replacement step.
    /// </summary>
    public string RetryText() {
        if (Arguments == null) return "retry";
        return LocalizationTextParser.ReplaceTextTokens(LocalizationTextParser.ReplaceProfileTokens(LocalizationTextParser.ExtractErtPayload(Arguments[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()])));
    }
}
