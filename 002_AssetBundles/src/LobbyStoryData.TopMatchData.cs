/*
 * Serialises a player's public profile to JSON and derives the ranked story-progress lists that go
 * into it. ToJson packs the texts, favourites and flags, and embeds the top-match data through
 * BuildTopMatchJson. InitTopMatchData2 reads a balance table and the account's story saves to
 * build two lists of completion percentages: TopMatches for fully available stories and
 * OngoingTopMatchEntries for the rest. It then hands both lists to the account. CompareWith2
 * scores overlap with another profile, and the smaller helpers parse cuts, notes and checksum
 * strings into lists. LoadNotes must run before HasNotes, and InitTopMatchData2 before
 * GetTopMatches.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

public partial class LobbyStoryData
{
    /// <summary>
    /// Rebuilds CutRecords from Cuts, grouping records that share a BaseIndex next to each other.
    /// Cuts that ApplyBracketRecord rejects are dropped.
    /// </summary>
    public void BuildUnlockGates()
    {
        // A fresh list is assigned first, so a call with no parsable cuts leaves CutRecords empty
        // rather than keeping an older result.
        CutRecords = new List<TextRecord>();

        List<TextRecord> records = new List<TextRecord>();
        List<int> baseIndexes = new List<int>();

        // Cuts are scanned from last to first, so both the group order and the order inside each
        // group follow that reversed scan.
        for (int i = Cuts.Count - 1; i >= 0; i--)
        {
            TextRecord record = new TextRecord();
            if (record.ApplyBracketRecord(Cuts[i]))
            {
                records.Add(record);

                // baseIndexes records each distinct BaseIndex once, in the order it is first met
                // during the reversed scan.
                if (!baseIndexes.Contains(record.BaseIndex))
                {
                    baseIndexes.Add(record.BaseIndex);
                }
            }
        }

        if (baseIndexes.Count > 0)
        {
            // Outputs one group per distinct BaseIndex. For example, if Cuts[0..2] parse to base
            // indexes 2, 1, 2, the scan yields records r2, r1, r0 with baseIndexes [2, 1], and
            // CutRecords becomes r2, r0, r1.
            for (int i = 0; i < baseIndexes.Count; i++)
            {
                for (int j = 0; j < records.Count; j++)
                {
                    if (records[j].BaseIndex == baseIndexes[i])
                    {
                        CutRecords.Add(records[j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns DarkSlotCount for the dark variant and BrightThemeIndex for every other variant.
    /// ToJson writes the same two fields as pptd and pptb.
    /// </summary>
    public int GetPpt(ThemeVariant AlighmentId)
    {
        if (ThemeVariant.dark == AlighmentId)
        {
            return DarkSlotCount;
        }
        return BrightThemeIndex;
    }

    /// <summary>
    /// Collects the second separator-delimited field of every favourite cut that contains the
    /// skinshopinfounlockgate marker. Any exception is logged, and the ids gathered so far are
    /// returned.
    /// </summary>
    public List<string> GetSkinShopUnlockIds()
    {
        List<string> ids = new List<string>();
        try
        {
            // The loop starts at index 0, so every favourite cut is examined.
            for (int i = 0; i < FavoriteCuts.Count; i++)
            {
                string cut = FavoriteCuts[i];
                if (cut.Contains("skinshopinfounlockgate"))
                {
                    // A matching cut with fewer than two non-empty parts throws at Lines[1]. The
                    // catch below then ends the scan early.
                    string[] Lines = GameUtils.SplitRemoveEmpty(cut, '\uFF83');
                    ids.Add(Lines[1]);
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }

        return ids;
    }

    /// <summary>
    /// Sets MatchPercent to the share of candidate names the two profiles have in common, measured
    /// against the shorter list. ExtraIds collects the numeric suffix of each shared name.
    /// </summary>
    public void CompareWith2(LobbyStoryData other)
    {
        // MatchPercent is cleared before the null check, so a null profile gives 0 and leaves
        // ExtraIds as it was.
        MatchPercent = 0;
        if (other == null)
        {
            return;
        }

        ExtraIds = new List<int>();

        try
        {

            List<string> smaller = null;
            List<string> larger = null;

            // The comparison is always divided by the shorter list. For example, if this profile
            // has 4 names and the other has 6, with 3 shared, the result is 3 / 4 = 75 percent,
            // whichever side is called.
            if (GetCandidateNames().Count > other.GetCandidateNames().Count)
            {
                smaller = other.GetCandidateNames();
                larger = GetCandidateNames();
            }
            else
            {
                smaller = GetCandidateNames();
                larger = other.GetCandidateNames();
            }

            if (smaller.Count > 0)
            {
                float matches = 0;
                // Scans the larger list and tests membership in the smaller one, so each shared
                // name is counted once per occurrence in the larger list.
                for (int i = 0; i < larger.Count; i++)
                {
                    if (smaller.Contains(larger[i]))
                    {
                        matches += 1f;

                        // Strips the userpublicprofileanthology prefix and parses the rest as an
                        // integer. A name with a non-numeric remainder throws, and the catch ends
                        // scoring with MatchPercent still 0.
                        ExtraIds.Add(int.Parse(larger[i].Replace("userpublicprofileanthology", "")));
                    }
                }

                // The float division is truncated by the cast. For example, 2 matches over 3 names
                // gives 66.67, stored as 66.
                MatchPercent = (int)((matches / smaller.Count) * 100f);
            }
            else
            {
                MatchPercent = 0;
            }


        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
    /// <summary>
    /// Builds the profile JSON for upload. Note that it has a side effect: it clears
    /// HasFavoriteOverride after writing it.
    /// </summary>
    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject();
        json.Add("thmstr", Theme);

        // The profile is marked off (1) if any of the three free texts fails the word filter for
        // the selected language, if the account reports HasNoParts, or if IsOff is already set.
        // Otherwise it is 0.
        if (WordFilter.Instance.IsOffensive(Credo, LanguageManager.Instance.GetSelectedLanguage()) ||
            WordFilter.Instance.IsOffensive(AboutText, LanguageManager.Instance.GetSelectedLanguage()) ||
            WordFilter.Instance.IsOffensive(Nickname, LanguageManager.Instance.GetSelectedLanguage()) ||
            Account.Instance2.HasNoParts() || IsOff)
        {
            json.Add("off", 1);
        }
        else
        {
            json.Add("off", 0);
        }



        // Text fields are stored as UTF-8 bytes in Base64, which keeps any characters intact
        // inside the JSON string. Empty texts are written as empty strings.
        if (Nickname.Length > 0)
        {
            json.Add("nick", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Nickname)));
            // nick2 holds the lower-cased nickname, encoded the same way, beside the original.
            json.Add("nick2", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes((Nickname.ToLowerInvariant()))));
        }
        else
        {
            json.Add("nick", "");
            json.Add("nick2", "");
        }

        if (Credo.Length > 0)
        {
            json.Add("credo", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Credo)));
        }
        else
        {
            json.Add("credo", "");
        }

        if (AboutText.Length > 0)
        {
            json.Add("love", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(AboutText)));
        }
        else
        {
            json.Add("love", "");
        }

        json.Add("com", CommentCount);
        json.Add("ong", OngoingCount);
        json.Add("not", NotificationCount);

        // Favourite characters and stories are each split across two keys by the ranges 0–6 and
        // 6–12. Favourite cuts use a single range of 0–18.
        json.Add("favchrstr", GameUtils.JsonSliceRange(favoriteCharacters, 0, 6));
        json.Add("favchrstr2", GameUtils.JsonSliceRange(favoriteCharacters, 6, 12));

        json.Add("favstostr", GameUtils.JsonSliceRange(favoriteStories, 0, 6));
        json.Add("favstostr2", GameUtils.JsonSliceRange(favoriteStories, 6, 12));
        json.Add("favcut", GameUtils.JsonSliceRange(FavoriteCuts, 0, 18));

        // Adds the cut data to the same JSON object in chunks; the keys it writes are set inside
        // SplitCutsIntoChunks.
        SplitCutsIntoChunks(json);

        json.Add("ccc", CheerCount);
        json.Add("tmd", BuildTopMatchJson());
        json.Add("htme", CompletedTopMatchIds);
        json.Add("htmeo", HiddenTopMatchesOngoing);
        json.Add("foldcutsto", FoldedCutIds);
        json.Add("bdgsspr", BadgeSprites);
        // frcnt holds GetCompletedCount, written beside the top-match data from BuildTopMatchJson.
        json.Add("frcnt", GetCompletedCount());

        JSONArray forcedFavorites = new JSONArray();
        // With an override, ffavmod is 1 and ffav lists registered favourite keys, up to a limit
        // that depends on whether the account owns the game pass. Without one, or with no keys,
        // ffav is an empty array.
        if (HasFavoriteOverride)
        {
            json.Add("ffavmod", 1);

            if (Favorites != null && Favorites.RegisteredKeys.Count > 0)
            {
                int limit = GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass());
                forcedFavorites = GameUtils.ListStringsToJson(Favorites.RegisteredKeys, limit);
            }

        }
        else
        {
            json.Add("ffavmod", 0);
        }
        json.Add("ffav", forcedFavorites);

        // The override flag is consumed here, so only the next serialisation after it is raised
        // reports ffavmod 1.
        HasFavoriteOverride = false;

        json.Add("tdgcds", Account.Instance2.PremiumChoices);
        json.Add("wshcds", Account.Instance2.PendingProfileUpdates);

        json.Add("socdnd", MinLevel);

        // pptb and pptd are sent only while HasPptOverride is set. This method never clears that
        // flag.
        if (HasPptOverride)
        {
            json.Add("pptb", BrightThemeIndex);
            json.Add("pptd", DarkSlotCount);
        }

        return json;
    }

    /// <summary>
    /// Replaces LockedEntries with one entry per element of notes, from index 1 on. Each element is
    /// an array holding a Base64 UTF-8 label at [0] and an attempt count at [1].
    /// </summary>
    public void LoadNotes(JSONArray notes)
    {
        LockedEntries = new List<FetchOptions>();
        try
        {
            // A null array or a bad element throws and ends loading. Entries added before that
            // point stay, including the one whose label failed to decode, which keeps its default
            // values.
            for (int i = 1; i < notes.Count; i++)
            {

                JSONObject note = notes[i].AsObject;
                LockedEntries.Add(new FetchOptions());
                LockedEntries[LockedEntries.Count - 1].Label = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(note[0]));
                LockedEntries[LockedEntries.Count - 1].Attempts = note[1].AsInt;
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Counts checksum strings whose anthology id appears in ownedIds and also resolves through
    /// AssetLookup.FindAnthology.
    /// </summary>
    public int CountOwnedMatches(int[] ownedIds)
    {
        int count = 0;
        try
        {
            for (int i = 0; i < ChecksumStrings.Count; i++)
            {
                string checksum = ChecksumStrings[i];
                // The id is the text before the first "id", with every "a" removed. For example,
                // "a12id…" gives "a12", then "12", then 12. A string without "id" makes Substring
                // throw, and the count so far is returned.
                checksum = checksum.Substring(0, checksum.IndexOf("id"));

                checksum = checksum.Replace("a", "");
                int anthologyId = int.Parse(checksum);
                bool owned = false;
                // A null ownedIds means nothing is owned, so every checksum is skipped and the
                // result is 0.
                if (ownedIds != null)
                {
                    for (int j = 0; j < ownedIds.Length; j++)
                    {
                        if (ownedIds[j] == anthologyId)
                        {
                            owned = true;
                            break;
                        }
                    }
                }

                if (owned && null != AssetLookup.FindAnthology(anthologyId))
                {
                    count++;
                }
            }
            return count;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return count;
        }
    }

    /// <summary>
    /// LockedEntries is created by LoadNotes, so that method must run first.
    /// </summary>
    public bool HasNotes()
    {
        return LockedEntries.Count > 0;
    }

    /// <summary>
    /// Builds TopMatches and OngoingTopMatchEntries from the balance table and the account's story
    /// saves. It then flags a change if the result differs from ThemeDetails, stores it in prefs,
    /// and passes both lists to the account.
    /// </summary>
    public void InitTopMatchData2()
    {
        try
        {
            // Runs once per instance. The flag is set before the table loads, so a missing table
            // is not retried later.
            if (isInitialized)
            {
                return;
            }

            GameUtils.LogDebugIfEnabled("InitTopMatchDataLocal()");

            isInitialized = true;


            JSONArray balance = AssetsManager.Instance2.profileDataAsset.LoadTopMatchBalance();

            // These early returns exit the whole method, so neither PushTopMatchDataToPrefs nor
            // SetEntryLists runs on these paths. A caught exception, by contrast, falls through to
            // both.
            if (null == balance)
            {
                return;
            }


            List<TextJoiner> completedMatches = new List<TextJoiner>();
            List<TextJoiner> ongoingMatches = new List<TextJoiner>();

            TopMatches = new List<TextJoiner>();
            OngoingTopMatchEntries = new List<TextJoiner>();


            // Each balance row names a story variable (var), an anthology (ant), a maximum (max),
            // and optional condition and lock variables with the values they must equal.
            for (int i = balance.Count - 1; i >= 0; i--)
            {
                bool notCompletedStory = false;

                JSONObject entry = balance[i].AsObject;


                string varName = entry["var"];
                varName = varName.Replace(" ", "");

                string antText = entry["ant"];
                antText = antText.Replace(" ", "");

                string sprite = entry["sprite"];
                sprite = sprite.Replace(" ", "");

                string maxText = entry["max"];
                maxText = maxText.Replace(" ", "");

                // A row needs var, ant and max to be non-empty after spaces are removed. Otherwise
                // it is skipped.
                if (varName.Length == 0 || antText.Length == 0 || maxText.Length == 0)
                {
                    continue;
                }

                int anthologyId = entry["ant"].AsInt;
                int maxValue = entry["max"].AsInt;

                string varCondition = entry["varCondition"];
                varCondition = varCondition.Replace(" ", "");

                int varConditionValue = entry["varConditionValue"].AsInt;

                string varConditionLocked = entry["varConditionLocked"];
                varConditionLocked = varConditionLocked.Replace(" ", "");

                int varConditionLockedValue = entry["varConditionLockedValue"].AsInt;

                AssetAnthology anthology = AssetLookup.FindAnthology(anthologyId);
                if (null != anthology)
                {
                    // An anthology with fewer available stories than its maximum counts as not
                    // completed. Its matches go to the ongoing list.
                    if (anthology.header.maxStories != anthology.header.availableStories.Count)
                    {
                        notCompletedStory = true;
                    }

                    // The last available story must also have all its chapters available, or the
                    // anthology is again treated as not completed.
                    AssetStoryHeader lastStoryHeader = AssetLookup.FindStoryHeaderByIndex(anthology.header.availableStories[anthology.header.availableStories.Count - 1]);
                    if (null != lastStoryHeader)
                    {
                        if (lastStoryHeader.totalChaptersCount != lastStoryHeader.availableChaptersCount)
                        {
                            notCompletedStory = true;
                        }

                        AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyId);
                        if (null != anthologySave)
                        {
                            // Free save slots are always scanned. Paid slots are added when the
                            // account has premium access or holds the game-pass entry.
                            int slotCount = GameBalance.Instance.GetSsfree();
                            if (Account.Instance2.HasPremiumAccess() || Account.Instance2.HasEntry(GameBalance.Instance.GetGpskuWithSuffix(1), true))
                            {
                                slotCount += GameBalance.Instance.GetSspaid();
                            }

                            for (int j = 0; j < slotCount; j++)
                            {
                                int storyIndex = anthologySave.GetDefaultSlotValue(j);
                                // A negative stored story index or an empty slot means the slot is
                                // skipped.
                                if (storyIndex >= 0 && Account.Instance2.HasStoriesInSlot(j))
                                {
                                    // A stored index past the last available story is clamped to
                                    // that last story.
                                    if (storyIndex > anthology.header.availableStories.Count - 1)
                                    {
                                        storyIndex = anthology.header.availableStories.Count - 1;
                                    }

                                    StorySaveData storySave = Account.Instance2.FindStorySave(anthology.header.availableStories[storyIndex], j);

                                    // If that story has no save in this slot, the story before it
                                    // is tried once.
                                    if ((null == storySave) && storyIndex > 0)
                                    {
                                        storyIndex--;
                                        storySave = Account.Instance2.FindStorySave(anthology.header.availableStories[storyIndex], j);
                                    }

                                    if (null != storySave)
                                    {
                                        try
                                        {
                                            // For selected languages other than the default and
                                            // Russian, the anthology becomes not completed when
                                            // the final chapter's latest ink revision does not
                                            // list the selected language. This is checked only
                                            // when the chapter asset packs go beyond the total
                                            // chapter count.
                                            if (!notCompletedStory && (LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.en) && (LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.ru)
                                                && lastStoryHeader.totalChaptersCount < lastStoryHeader.chapterAssetPacks.Count)
                                            {
                                                if (lastStoryHeader.chapterAssetPacks[lastStoryHeader.totalChaptersCount - 1].inkRevisions.Count > 0
                                                    && !lastStoryHeader.chapterAssetPacks[lastStoryHeader.totalChaptersCount - 1].inkRevisions[lastStoryHeader.chapterAssetPacks[lastStoryHeader.totalChaptersCount - 1].inkRevisions.Count - 1].supportedLanguages.Contains(LanguageManager.Instance.GetSelectedLanguage()))
                                                {
                                                    notCompletedStory = true;
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            GameUtils.LogException3(e);
                                        }


                                        // A save with no variables is replaced by the save of the
                                        // previous story, if there is one, and otherwise dropped.
                                        if (storySave.Body.BlockedNames.Count == 0)
                                        {
                                            storySave = null;

                                            if (storyIndex > 0)
                                            {
                                                storyIndex--;
                                                storySave = Account.Instance2.FindStorySave(anthology.header.availableStories[storyIndex], j);

                                            }
                                        }

                                        if (null != storySave)
                                        {
                                            string varKey = "";
                                            string varValue = "";

                                            bool conditionMet = true;

                                            // When a condition variable is named, the match counts
                                            // only if that variable exists in the save and parses
                                            // to varConditionValue. A missing or non-integer value
                                            // fails the condition.
                                            if (varCondition.Length > 0)
                                            {
                                                varKey = varCondition;
                                                varValue = storySave.Body.FindSuffixedValue(ref varKey);
                                                if (null != varValue && varValue.Length > 0)
                                                {
                                                    try
                                                    {
                                                        if (int.Parse(varValue) == varConditionValue)
                                                        {
                                                            conditionMet = true;
                                                        }
                                                        else
                                                        {
                                                            conditionMet = false;
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        conditionMet = false;

                                                        GameUtils.LogException3(e);
                                                    }
                                                }
                                                else
                                                {
                                                    conditionMet = false;
                                                }
                                            }

                                            int locked = 0;
                                            // The lock flag becomes 1 only when the named lock
                                            // variable parses to varConditionLockedValue. It stays
                                            // 0 for a missing, different or unparsable value.
                                            if (varConditionLocked.Length > 0)
                                            {
                                                varKey = varConditionLocked;
                                                varValue = storySave.Body.FindSuffixedValue(ref varKey);
                                                if (null != varValue && varValue.Length > 0)
                                                {
                                                    try
                                                    {
                                                        if (int.Parse(varValue) == varConditionLockedValue)
                                                        {
                                                            locked = 1;
                                                        }
                                                        else
                                                        {
                                                            locked = 0;
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        locked = 0;
                                                        GameUtils.LogException3(e);
                                                    }

                                                }
                                                else
                                                {
                                                    locked = 0;
                                                }

                                            }

                                            varKey = varName;
                                            varValue = "";

                                            if (conditionMet)
                                            {
                                                varValue = storySave.Body.FindSuffixedValue(ref varKey);

                                                if (null != varValue && varValue.Length > 0)
                                                {
                                                    try
                                                    {
                                                        TextJoiner match = new TextJoiner();

                                                        // The percent is value over max, times 100,
                                                        // truncated. For example, 37 out of 50 gives 74.
                                                        // Clamping keeps overshooting or negative values
                                                        // inside the 0–100 range.
                                                        float value = int.Parse(varValue);
                                                        float max = maxValue;
                                                        match.SecondNumber = (int)(100f * value / max);

                                                        match.SecondNumber = Math.Clamp(match.SecondNumber, 0, 100);


                                                        // Head joins the variable name and the anthology id,
                                                        // FirstNumber holds the anthology id used by the
                                                        // per-anthology cap below, and FifthNumber holds the
                                                        // slot.
                                                        match.Head = varName + anthologyId.ToString();
                                                        match.Tail = sprite;
                                                        match.ThirdNumber = locked;
                                                        match.FourthNumber = Account.Instance2.CompareCardOrder(match);
                                                        match.FirstNumber = anthologyId;
                                                        match.FifthNumber = j;

                                                        // Only matches above 0 percent are kept. The
                                                        // not-completed flag then decides which of the two
                                                        // working lists receives the match.
                                                        if (match.SecondNumber > 0)
                                                        {
                                                            if (notCompletedStory)
                                                            {
                                                                AddOrUpdateTopMatch(ongoingMatches, match);
                                                            }
                                                            else
                                                            {
                                                                AddOrUpdateTopMatch(completedMatches, match);
                                                            }
                                                        }


                                                        continue;

                                                    }
                                                    catch (Exception e)
                                                    {
                                                        GameUtils.LogException3(e);
                                                    }

                                                }
                                                else
                                                {
                                                    GameUtils.LogDebugIfEnabled("AssetProfileData.InitializeTopMatchData, varValue is null for " + varName);
                                                }
                                            }


                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            // Selection sort by percent, highest first. With a strict comparison, the earliest
            // entry wins ties. Every kept match is above 0, so a pick always succeeds while the
            // list is non-empty.
            int iterations = 0;
            while (ongoingMatches.Count > 0)
            {
                int bestPercent = -1;
                int bestIndex = -1;
                for (int i = 0; i < ongoingMatches.Count; i++)
                {
                    if (ongoingMatches[i].SecondNumber > bestPercent)
                    {
                        bestPercent = ongoingMatches[i].SecondNumber;
                        bestIndex = i;
                    }
                }

                if (bestIndex >= 0)
                {
                    OngoingTopMatchEntries.Add(ongoingMatches[bestIndex]);
                    ongoingMatches.RemoveAt(bestIndex);
                }

                // Once the pick just made is 4 percent or less and at least 10 entries have been
                // chosen, the remaining low entries are dropped. For example, with 12 candidates
                // where 11 are above 4, all 11 are kept, and the 12th is taken only while fewer
                // than 10 have been chosen.
                if (bestPercent <= 4 && bestPercent >= 0)
                {
                    if (OngoingTopMatchEntries.Count >= 10)
                    {
                        break;
                    }
                }

                iterations++;
                // The iteration ceiling bounds the loop independently of the list size.
                if (iterations > 100000)
                {
                    break;
                }
            }
            GameUtils.LogDebugIfEnabled("total while iterations:" + iterations);

            try
            {
                // Caps each anthology at 10 ongoing entries. Because the list is already sorted by
                // percent, the lowest extras are removed first. Each removal restarts the whole
                // pass until a pass removes nothing.
                iterations = 0;
                bool notWhiledone = true;
                while (notWhiledone)
                {
                    notWhiledone = false;

                    // i - 1 covers anthology ids -1 through 79. Entries with other ids are never
                    // capped.
                    for (int i = 0; i < 81; i++)
                    {
                        int perAnthologyCount = 0;
                        for (int j = 0; j < OngoingTopMatchEntries.Count; j++)
                        {
                            if (OngoingTopMatchEntries[j].FirstNumber == i - 1)
                            {
                                // When i is 54, which is anthology id 53, the entries are counted
                                // without limit.
                                if (perAnthologyCount < 10 || i == 54)
                                {
                                    perAnthologyCount++;
                                }
                                else
                                {
                                    notWhiledone = true;

                                    GameUtils.LogDebugIfEnabled("Trimming topMatchOngoing.Count by removing " + OngoingTopMatchEntries[j].Head + " having a percent of " + OngoingTopMatchEntries[j].SecondNumber);
                                    OngoingTopMatchEntries.RemoveAt(j);
                                    break;
                                }

                            }
                        }
                    }

                    iterations++;
                    if (iterations > 1000000)
                    {
                        break;
                    }
                }
                GameUtils.LogDebugIfEnabled("total while iterations:" + iterations);

            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }




            //trim last topMatch into 1000
            try
            {
                // Leaves at most 1000 entries once the per-anthology cap is done.
                if (OngoingTopMatchEntries.Count > 1000)
                {
                    OngoingTopMatchEntries.RemoveRange(999, OngoingTopMatchEntries.Count - 1000);//pastram 1000 de jocuri
                }


            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }



            // The completed list goes through the same sort, low-percent cutoff, per-anthology cap
            // and 1000-entry limit to produce TopMatches.
            iterations = 0;
            while (completedMatches.Count > 0)
            {
                int bestPercent = -1;
                int bestIndex = -1;
                for (int i = 0; i < completedMatches.Count; i++)
                {
                    if (completedMatches[i].SecondNumber > bestPercent)
                    {
                        bestPercent = completedMatches[i].SecondNumber;
                        bestIndex = i;
                    }
                }

                if (bestIndex >= 0)
                {
                    TopMatches.Add(completedMatches[bestIndex]);
                    completedMatches.RemoveAt(bestIndex);
                }

                if (bestPercent <= 4 && bestPercent >= 0)
                {
                    if (TopMatches.Count >= 10)
                    {
                        break;
                    }
                }

                iterations++;
                if (iterations > 100000)
                {
                    break;
                }
            }
            GameUtils.LogDebugIfEnabled("total while iterations:" + iterations);

            try
            {
                iterations = 0;
                bool notWhiledone = true;
                while (notWhiledone)
                {
                    notWhiledone = false;

                    for (int i = 0; i < 81; i++)
                    {
                        int perAnthologyCount = 0;
                        for (int j = 0; j < TopMatches.Count; j++)
                        {
                            if (TopMatches[j].FirstNumber == i - 1)
                            {
                                if (perAnthologyCount < 10 || i == 54)
                                {
                                    perAnthologyCount++;
                                }
                                else
                                {
                                    notWhiledone = true;

                                    GameUtils.LogDebugIfEnabled("Trimming topMatch.Count by removing " + TopMatches[j].Head + " having a percent of " + TopMatches[j].SecondNumber);
                                    TopMatches.RemoveAt(j);
                                    break;
                                }

                            }
                        }
                    }

                    iterations++;
                    if (iterations > 1000000)
                    {
                        break;
                    }
                }
                GameUtils.LogDebugIfEnabled("total while iterations:" + iterations);

            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }




            //trim last topMatch into 1000
            try
            {
                if (TopMatches.Count > 1000)
                {
                    TopMatches.RemoveRange(999, TopMatches.Count - 1000);//pastram 1000 de jocuri
                }


            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }




            // Compares the serialised top-match data with ThemeDetails and raises IsModified on
            // any difference, so an unchanged result leaves the flag as it was.
            if (!ThemeDetails.ToString().Equals(BuildTopMatchJson().ToString()))
            {
                IsModified = true;
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        // This runs even after a caught exception, storing whatever lists were built.
        PushTopMatchDataToPrefs();

        try
        {
            // Both lists are handed to the account together. A failure here is logged and does not
            // affect the stored prefs.
            Account.Instance2.SetEntryLists(GetTopMatches(), GetSecondaryMatches());
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

    }

    /// <summary>
    /// Returns the list built by InitTopMatchData2 itself, not a copy, so a caller that changes it
    /// also changes this profile's data.
    /// </summary>
    public List<TextJoiner> GetTopMatches()
    {
        return TopMatches;
    }

}
