/*
 * Builds one narrator dialogue step from a line of text, its Ink choices and its tags, then tracks
 * how far that step has moved through its stages. The constructor does all the parsing once. It
 * takes out the bubble flag and sorts the other tags into sound tags and hint tags. It then splits
 * the text into 32 per-language text and name pairs, fills in missing names, and wraps each choice
 * in a StoryRowReader. After that, texts and names are only read, through getters that index them
 * by a LanguageManager language number, while the trim methods cut choices off the end of Lines.
 * The CutsceneStep overrides read and move CurrentStep along the PresentationStep order and store
 * one checkpoint int.
 */
using UnityEngine;
using System.Collections.Generic;
using Ink.Runtime;

public class StoryDialogue: CutsceneStep
{
    /// <summary>
    /// The numeric order of these members is the stage order. Advance adds to the int value and
    /// IsAtTarget compares it, so show is 0 and done is 5, and inserting or reordering members
    /// changes which stage a given step count reaches.
    /// </summary>
    public enum PresentationStep
    {
        show,
        showDialog,
        waitForInput,
        executeChoice,
        hide,
        done,
    }

    /// <summary>
    /// Holds -1 from construction until OnCheckpointReached stores a value, and GetCheckpoint
    /// returns whatever was stored last.
    /// </summary>
    private int                 checkpoint      = -1;
    /// <summary>
    /// Per-language spoken text with 32 entries, filled once in the constructor and indexed by
    /// language number; an index outside 0 to 31 from a language getter throws
    /// IndexOutOfRangeException.
    /// </summary>
    private string[] texts;
    /// <summary>
    /// Per-language speaker name with the same indexing as texts; after construction a name stays
    /// empty only where that language's text is empty too, or where no language had a name at all.
    /// </summary>
    private string[] names;

    /// <summary>
    /// Has no initializer, so it starts at show, the enum's zero value; within this class only
    /// Advance changes it.
    /// </summary>
    public PresentationStep CurrentStep;

    /// <summary>
    /// The constructor replaces this list with a new one, so each step owns its own list, holding
    /// one entry per Ink choice in the order Ink gave them.
    /// </summary>
    public List<StoryRowReader>         Lines          = new List<StoryRowReader>();
    public StoryStepChoiceMeta          Narrator;

    /// <summary>
    /// True only when the tag list held "bubble"; that tag is taken out before the sound and hint
    /// sorting, so it never reaches either list.
    /// </summary>
    public bool                 IsBubbleStyle;
    /// <summary>
    /// Built by TakeSfxLine from the tags that are neither "bubble" nor start with "hint".
    /// </summary>
    public string               tags            = "";
    /// <summary>
    /// Built by TakeVoiceoverLine from the same sounds list, after TakeSfxLine has already been
    /// called on it.
    /// </summary>
    public string               tagSummary      = "";


    /// <summary>
    /// Requires non-null text, choices and storyTags, since all are used directly; storyTags is
    /// changed in place, because a bubble tag is removed from the caller's own list.
    /// </summary>
    public StoryDialogue(string                 text
                       , List<Choice>           choices
                       , List<string>           storyTags
                         )
    {
        // Sets the parser's SelectedIndex from its ParseStatus before any of the parsing calls
        // below run.
        LocalizationTextParser.SelectedIndex = LocalizationTextParser.ParseStatus;
        Type = CommandType.dialogNarrator;

        // List.Remove drops only the first "bubble", so a second copy would stay and fall into
        // sounds below; Contains and Remove match whole tags, so a tag such as "bubble2" is not
        // taken.
        if (storyTags.Contains("bubble"))
        {
            IsBubbleStyle = true;
            storyTags.Remove("bubble");
        }

        List<string> sounds     = new List<string>();
        List<string> hints      = new List<string>();

        // Tags starting with "hint" go to hints and all others to sounds, each keeping its order;
        // hints are later paired with choices by position, so the third hint tag serves the third
        // choice.
        for (int i = 0; i < storyTags.Count; i++)
        {
            if (!storyTags[i].StartsWith("hint"))
            {
                sounds.Add(storyTags[i]);
            }
            else
            {
                hints.Add(storyTags[i]);
            }
        }

        // Keep this order: TakeSfxLine runs on sounds before TakeVoiceoverLine reads the same
        // list.
        tags            = LocalizationTextParser.TakeSfxLine(sounds);
        tagSummary      = LocalizationTextParser.TakeVoiceoverLine(sounds);

        // The dialogue text is split with true, while choice text later uses false; the loop below
        // reads entries 0 to 31, so the returned array must have at least 32 entries.
        string[] nameAndProperties  = LocalizationTextParser.SplitLanguageText(text, true);

        // One slot per language, 32 in all, matching the loop bounds here and the index range the
        // getters may use.
        texts = new string[32];
        names = new string[32];
        for (int i = 0; i < 32; i++)
        {
            // The helpers run innermost first: ExtractPilcrowPayload, then
            // NormalizeFullWidthPunctuation, then ReplaceMarkupTokens, and SplitColonPair last.
            // The code below expects its result to hold the text at [0] and the name at [1].
            string[] resultArray    = LocalizationTextParser.SplitColonPair(LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(nameAndProperties[i]))));

            // The name is stored as split, with no quote unescaping; only the text part is
            // unescaped below.
            names[i] = resultArray[1];   //  Name.
            // An escaped quote, a backslash before a double quote, becomes a plain quote, so the
            // text He said \"hi\" is stored as He said "hi"; texts without that sequence are
            // stored unchanged.
            if (resultArray[0].Contains("\\\""))
            {
                texts[i] = resultArray[0].Replace("\\\"", "\"");
            }
            else
            {
                texts[i] = resultArray[0];    //	Text.
            }
        }

        // Language fallbacks.
        for (int i = 0; i < 32; i++)
        {
            // A language borrows a name only if it has text and no name. The scan starts at 0 and
            // takes the first non-empty name, so every filled name equals the lowest-indexed name
            // present before this loop. With names "", "Ava", "" and text in all three, entries 0
            // and 2 both become Ava.
            if (names[i].Length == 0 && texts[i].Length != 0)
            {
                for (int i2 = 0; i2 < 32; i2++)
                {
                    if (names[i2].Length != 0)
                    {
                        names[i] = names[i2];
                        break;
                    }
                }
            }
        }

        // Built fresh on every construction, so Lines starts with exactly one entry per Ink choice
        // until a trim method cuts the tail.
        Lines = new List<StoryRowReader>();
        for (int i = 0; i < choices.Count; i++)
        {
            StoryRowReader step = new StoryRowReader();
            step.SourceChoice = choices[i];
            // StripColonPrefix is called only after Rows has been assigned from the split choice
            // text.
            step.Rows = LocalizationTextParser.SplitLanguageText(choices[i].text, false);
            step.StripColonPrefix();

            // A hint applies only when CutsceneStep.BaseCount is 1 and a hint exists at the same
            // position; other choices keep the default ActiveIndex. If HintNameToIndex throws, the
            // exception goes to GameUtils.LogException3 and the choice is still added, so a bad
            // hint tag never drops a choice.
            try
            {
                if (CutsceneStep.BaseCount == 1 && i < hints.Count)
                {
                    step.ActiveIndex = LocalizationTextParser.HintNameToIndex(hints[i]);
                }
            }
            catch (System.Exception exception)
            {
                GameUtils.LogException3(exception);
            }

            Lines.Add(step);
        }
    }


    /// <summary>
    /// Removes the last count choices, but only when Lines holds more than count entries. With 4
    /// choices and count 2, RemoveRange(2, 2) drops entries 2 and 3; with 2 choices and count 2
    /// nothing is removed. A count of 0 or less removes nothing and passes a fixed string to a
    /// GameUtils debug call instead.
    /// </summary>
    public void TrimLines01(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("assetbundleprofiledata2");
    }

    /// <summary>
    /// Same rule as TrimLines01: Lines must hold strictly more choices than count, so trimming
    /// always leaves at least one choice when Lines was not empty.
    /// </summary>
    public void TrimLines02(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("VER:");
    }

    /// <summary>
    /// Lines.Count - count is the first index removed; because Count is greater than count here,
    /// that index is at least 1, so the first choice always survives.
    /// </summary>
    public void TrimLines03(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("{n}");
    }

    /// <summary>
    /// With 5 choices and count 4 only the first choice is left; with a count of 5 or more all five
    /// stay.
    /// </summary>
    public void TrimLines04(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("importanttitle");
    }

    /// <summary>
    /// Unlike the methods above, this one needs count of at least 2. A count of 1 takes the
    /// GameUtils branch and removes nothing, while with 3 choices and count 2 the last two go.
    /// </summary>
    public void TrimLines05(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("SceneLobbyManager2: offerwall convert confirmed for ");
    }

    /// <summary>
    /// Counts of 0 or 1 only reach the GameUtils call; larger counts cut the tail under the same
    /// more-than-count rule.
    /// </summary>
    public void TrimLines06(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("SceneLoungeManager.Show() failed - anthologyHeader is null.");
    }

    public void TrimLines07(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("XXX");
    }

    public void TrimLines08(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("YYY");
    }

    public void TrimLines09(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("continue");
    }

    /// <summary>
    /// Uses the count &gt; 0 threshold; a count equal to or above the number of choices leaves
    /// Lines as it is, so this never clears every choice.
    /// </summary>
    public void TrimLines10(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("StoryStepDialogNarrator.RemoveChoiceAtEnd - _choicesToRemove is <= 0.");
    }

    public void TrimLines11(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled(")");
    }

    public void TrimLines12(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("p");
    }

    /// <summary>
    /// Needs count above 1. With 6 choices, count 5 removes entries 1 to 5 and keeps one, while
    /// count 6 keeps all six.
    /// </summary>
    public void TrimLines13(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("DontDestroyOnLoad");
    }

    public void TrimLines14(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("onFriendsPopupOpenMessageHistory");
    }

    public void TrimLines15(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("ContentProfileThemesPage.PopulateContentProfileThemes(): the ");
    }

    public void TrimLines16(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("areyousurerestartepbody0");
    }

    /// <summary>
    /// RemoveRange is reached only when both checks pass, so its start index and length always fall
    /// inside the list and it does not throw here.
    /// </summary>
    public void TrimLines17(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("\n<alpha=#C0>...\n");
    }

    public void TrimLines18(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("OnCutsceneViewAssetsDownloadSuccess");
    }

    public void TrimLines19(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("ProfileItem2.OnProfileThemePreviewsEndReached(): theme ");
    }

    public void TrimLines20(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("OnPassesItemClose");
    }

    public void TrimLines21(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("acomp2");
    }

    /// <summary>
    /// Count 1 takes the GameUtils branch here, while TrimLines21 above would remove the last
    /// choice for the same call.
    /// </summary>
    public void TrimLines22(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("Quit");
    }

    public void TrimLines23(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("/");
    }

    /// <summary>
    /// The else branch runs only for counts below 2; a count that passes but is not below
    /// Lines.Count does nothing and calls nothing.
    /// </summary>
    public void TrimLines24(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("");
    }

    public void TrimLines25(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("<i>");
    }

    public void TrimLines26(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("rep");
    }

    public void TrimLines27(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("noisedigitalovr");
    }

    public void TrimLines28(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("aindas1");
    }

    public void TrimLines29(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("ok");
    }

    /// <summary>
    /// Accepts count 1: with 2 choices it removes the second, and with 1 choice nothing happens.
    /// </summary>
    public void TrimLines30(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("sph");
    }

    public void TrimLines31(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("suid");
    }

    public void TrimLines32(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("PurchaseManagerSteam.OnErrorInitializeGamingServices(): Error - ");
    }

    public void TrimLines33(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("OnOnDemandResourcesDownloadSuccess");
    }

    public void TrimLines34(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("OnBackendGetDropChancesException2");
    }

    /// <summary>
    /// The lower limit of 2 applies here, and after any removal at least one choice remains, as in
    /// every trim method.
    /// </summary>
    public void TrimLines35(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugIfOn("e1jp");
    }

    public void TrimLines36(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("fire");
    }

    public void TrimLines37(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("");
    }

    public void TrimLines38(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("ok");
    }

    public void TrimLines39(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("Loaded asset bundle:");
    }

    public void TrimLines40(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("Critical error, could not load asset bundle:");
    }

    /// <summary>
    /// Choices removed here are gone from Lines for the rest of this step's life; nothing in the
    /// class rebuilds them from the Ink choices.
    /// </summary>
    public void TrimLines41(int count)
    {
        if (count > 1)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("congratstitle");
    }

    public void TrimLines42(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("OnPurchaseSuccess - invalid state.");
    }

    public void TrimLines43(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("htme");
    }

    public void TrimLines44(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("shown");
    }

    public void TrimLines45(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugLineIfEnabled("_AlphaTex");
    }

    public void TrimLines46(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("\"");
    }

    public void TrimLines47(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("ProfileItem2.OnProfileThemePreviewsEndReached(): public profile themes are disabled by the balance (fdppt), preview part ");
    }

    public void TrimLines48(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugMessageIfEnabled("StoryNotificationsManager.PopNotifications(topli): top match percent is higher (");
    }

    public void TrimLines49(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("OnBackendExchangeGemsSuccess");
    }

    /// <summary>
    /// Cuts from the tail only, so earlier choices keep their positions and any ActiveIndex set
    /// from their hints.
    /// </summary>
    public void TrimLines50(int count)
    {
        if (count > 0)
        {
            if (Lines.Count > count)
            {
                Lines.RemoveRange(
                    Lines.Count - count
                    , count);
            }
        }
        else GameUtils.LogDebugTextIfEnabled("BackendOperationsManager.RequestGetSocialStatsAvatar, exception while initializing RSACryptoServiceProvider:");
    }
    
    /// <summary>
    /// Returns the member name, such as waitForInput; a value that matches no member prints as its
    /// number instead.
    /// </summary>
    public override string GetStateName()
    {
        return CurrentStep.ToString();
    }

    /// <summary>
    /// True only at done (5); once this holds, Advance no longer moves the stage.
    /// </summary>
    public override bool IsDone()
    {
        return CurrentStep == PresentationStep.done;
    }

    /// <summary>
    /// Compares CurrentStep's number, not its name, with the inherited target2, so a target2 of 2
    /// matches waitForInput.
    /// </summary>
    public override bool IsAtTarget()
    {
        return (int)CurrentStep == target2;
    }

    /// <summary>
    /// Only waitForInput reports true; every other stage, executeChoice included, reports false.
    /// </summary>
    public override bool IsBlocking()
    {
        return CurrentStep == PresentationStep.waitForInput;
    }

    /// <summary>
    /// Adds steps to the stage number, stopping at done. From show, Advance() gives showDialog and
    /// Advance(3) gives executeChoice. From hide, Advance(2) gives done. A negative steps value
    /// moves backwards.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentStep = (PresentationStep)System.Math.Min((int)CurrentStep + steps, (int)PresentationStep.done);
        }
    }

    /// <summary>
    /// Returns -1 until OnCheckpointReached has been called.
    /// </summary>
    public override int GetCheckpoint ()
    {
        return checkpoint;
    }

    /// <summary>
    /// Overwrites any earlier checkpoint with no order check, so a lower value replaces a higher
    /// one.
    /// </summary>
    public override void OnCheckpointReached(int newCheckpoint)
    {
        checkpoint = newCheckpoint;      
    }


    /// <summary>
    /// Casts the language value from the LanguageManager accessor to int and uses it directly as
    /// the texts index, so it must lie in 0 to 31. Text gets no fallback from another language,
    /// unlike names, so the result may be empty.
    /// </summary>
    public string GetPrimaryText01()
    {
        return texts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText02()
    {
        return texts[(int)LanguageManager.GetInstanceTwo().GetSelectedLanguage()];
    }

    public string GetPrimaryText03()
    {
        return texts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()];
    }

    public string GetPrimaryText04()
    {
        return texts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()];
    }

    /// <summary>
    /// Reads through LanguageManager.Instance rather than a numbered accessor; the result is still
    /// the texts entry at that language's number.
    /// </summary>
    public string GetPrimaryText05()
    {
        return texts[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    public string GetPrimaryText06()
    {
        return texts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText07()
    {
        return texts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText08()
    {
        return texts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFive()];
    }

    public string GetPrimaryText09()
    {
        return texts[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    public string GetPrimaryText10()
    {
        return texts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFour()];
    }

    public string GetPrimaryText11()
    {
        return texts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()];
    }

    public string GetPrimaryText12()
    {
        return texts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()];
    }

    public string GetPrimaryText13()
    {
        return texts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageTwo()];
    }

    /// <summary>
    /// Escaped quotes were already turned into plain quotes during construction, so the returned
    /// text needs no further unescaping.
    /// </summary>
    public string GetPrimaryText14()
    {
        return texts[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    public string GetPrimaryText15()
    {
        return texts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageSix()];
    }

    public string GetPrimaryText16()
    {
        return texts[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText17()
    {
        return texts[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()];
    }

    public string GetPrimaryText18()
    {
        return texts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText19()
    {
        return texts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText20()
    {
        return texts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFive()];
    }

    public string GetPrimaryText21()
    {
        return texts[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFive()];
    }

    public string GetPrimaryText22()
    {
        return texts[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFour()];
    }

    /// <summary>
    /// Reads the array on every call, so a language change between two calls returns different
    /// entries from the same step.
    /// </summary>
    public string GetPrimaryText23()
    {
        return texts[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    public string GetPrimaryText24()
    {
        return texts[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText25()
    {
        return texts[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()];
    }

    public string GetPrimaryText26()
    {
        return texts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageThree()];
    }

    public string GetPrimaryText27()
    {
        return texts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageFour()];
    }

    /// <summary>
    /// Because text has no fallback, an empty result here means that language's text was empty
    /// after parsing.
    /// </summary>
    public string GetPrimaryText28()
    {
        return texts[(int)LanguageManager.GetInstanceFive().GetSelectedLanguage()];
    }

    public string GetPrimaryText29()
    {
        return texts[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageSix()];
    }

    public string GetPrimaryText30()
    {
        return texts[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageTwo()];
    }

    public string GetPrimaryText31()
    {
        return texts[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageOne()];
    }

    public string GetPrimaryText32()
    {
        return texts[(int)LanguageManager.GetInstanceSix().GetSelectedLanguage()];
    }

    public string GetPrimaryText33()
    {
        return texts[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    public string GetPrimaryText34()
    {
        return texts[(int)LanguageManager.Instance.GetCurrentLanguageThree()];
    }

    public string GetPrimaryText35()
    {
        return texts[(int)LanguageManager.GetInstanceTen().GetSelectedLanguage()];
    }

    public string GetPrimaryText36()
    {
        return texts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()];
    }

    public string GetPrimaryText37()
    {
        return texts[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()];
    }

    public string GetPrimaryText38()
    {
        return texts[(int)LanguageManager.GetInstanceSix().GetSelectedLanguage()];
    }

    public string GetPrimaryText39()
    {
        return texts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()];
    }

    /// <summary>
    /// Same lookup as GetPrimaryText39, through GetInstanceNine().GetCurrentLanguageOne().
    /// </summary>
    public string GetPrimaryText40()
    {
        return texts[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()];
    }

    /// <summary>
    /// Returns the speaker name at the current language number. Through the constructor's fallback,
    /// a language with text but no name gets the lowest-indexed name that existed, so partly
    /// translated lines still show a speaker.
    /// </summary>
    public string GetSecondaryText01()
    {
        return names[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    public string GetSecondaryText02()
    {
        return names[(int)LanguageManager.GetInstanceSeven().GetSelectedLanguage()];
    }

    public string GetSecondaryText03()
    {
        return names[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFour()];
    }

    public string GetSecondaryText04()
    {
        return names[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageTwo()];
    }

    /// <summary>
    /// Name and text are read through separate calls, so a name getter and a text getter that use
    /// different accessors can return entries from different languages.
    /// </summary>
    public string GetSecondaryText05()
    {
        return names[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageTwo()];
    }

    public string GetSecondaryText06()
    {
        return names[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageThree()];
    }

    public string GetSecondaryText07()
    {
        return names[(int)LanguageManager.GetInstanceSix().GetSelectedLanguage()];
    }

    public string GetSecondaryText08()
    {
        return names[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText09()
    {
        return names[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageFour()];
    }

    public string GetSecondaryText10()
    {
        return names[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText11()
    {
        return names[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()];
    }

    public string GetSecondaryText12()
    {
        return names[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    public string GetSecondaryText13()
    {
        return names[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText14()
    {
        return names[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFour()];
    }

    public string GetSecondaryText15()
    {
        return names[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFive()];
    }

    /// <summary>
    /// The index must be 0 to 31, since names has exactly 32 entries.
    /// </summary>
    public string GetSecondaryText16()
    {
        return names[(int)LanguageManager.Instance.GetCurrentLanguageThree()];
    }

    public string GetSecondaryText17()
    {
        return names[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText18()
    {
        return names[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()];
    }

    public string GetSecondaryText19()
    {
        return names[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageSix()];
    }

    public string GetSecondaryText20()
    {
        return names[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText21()
    {
        return names[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText22()
    {
        return names[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText23()
    {
        return names[(int)LanguageManager.GetInstanceFive().GetSelectedLanguage()];
    }

    public string GetSecondaryText24()
    {
        return names[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageOne()];
    }

    public string GetSecondaryText25()
    {
        return names[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageSix()];
    }

    public string GetSecondaryText26()
    {
        return names[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()];
    }

    public string GetSecondaryText27()
    {
        return names[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFive()];
    }

    public string GetSecondaryText28()
    {
        return names[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageFive()];
    }

    public string GetSecondaryText29()
    {
        return names[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()];
    }

    public string GetSecondaryText30()
    {
        return names[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()];
    }

    public string GetSecondaryText31()
    {
        return names[(int)LanguageManager.Instance.GetCurrentLanguageTwo()];
    }

    public string GetSecondaryText32()
    {
        return names[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()];
    }

    public string GetSecondaryText33()
    {
        return names[(int)LanguageManager.GetInstanceOne().GetSelectedLanguage()];
    }

    public string GetSecondaryText34()
    {
        return names[(int)LanguageManager.GetInstanceEight().GetSelectedLanguage()];
    }

    public string GetSecondaryText35()
    {
        return names[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFive()];
    }

    public string GetSecondaryText36()
    {
        return names[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageFour()];
    }

    public string GetSecondaryText37()
    {
        return names[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFive()];
    }

    public string GetSecondaryText38()
    {
        return names[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()];
    }

    public string GetSecondaryText39()
    {
        return names[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageTwo()];
    }

    public string GetSecondaryText40()
    {
        return names[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()];
    }

    /// <summary>
    /// An empty result means this language had no text, so no name was borrowed, or no language had
    /// a name at all.
    /// </summary>
    public string GetSecondaryText41()
    {
        return names[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFive()];
    }
}
