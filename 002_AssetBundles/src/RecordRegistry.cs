/*
 * Keeps one static list of AnthologyScore records that every method reads, clears or replaces. The
 * Load methods parse a bundled JSON text asset, pick an array by a key made of a fixed prefix and
 * the language name, and fill the list through one of the record's LoadFromJson methods. Each
 * loader first clears the list when reload is true, and otherwise returns early if its count guard
 * says data is already present. Because all loaders share this one list, data from any loader can
 * make another loader skip its file. Lookups and linked-id queries scan the list linearly, and the
 * sort methods build new lists by repeatedly picking the highest FinalScore.
 * ApplyRecordRankingBaseOne derives filters, keywords and a score limit from the list and hands
 * them to every record, so records must be loaded before it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Holds the balance records loaded from JSON data and provides lookup by index,
/// linked-record queries and score-based sorting.
/// </summary>
public class RecordRegistry
{
    /// <summary>
    /// Starts empty, so every lookup before a load yields null, an empty list or false. A loader
    /// that gets past its guard assigns a fresh list object rather than refilling the old one.
    /// </summary>
    private static List<AnthologyScore> records = new List<AnthologyScore>();

    /// <summary>
    /// True once at least one record is present; several loaders use a check of this kind to skip
    /// parsing when data is already in place.
    /// </summary>
    public static bool HasAnyRecords()
    {
        return records.Count > 0;
    }

    public static bool HasLoadedRecords()
    {
        return records.Count > 0;
    }

    /// <summary>
    /// The count must be above one, not above zero: with exactly one record this returns false,
    /// which matters wherever a loader uses such a check as its skip guard.
    /// </summary>
    public static bool HasMultipleRecords()
    {
        return records.Count > 1;
    }

    public static bool HasRecordsPresent()
    {
        return records.Count > 0;
    }

    /// <summary>
    /// Empties the list in place; every Clear and Reset method here does the same, and the loaders
    /// call one of them when reload is true.
    /// </summary>
    public static void ClearRecords()
    {
        records.Clear();
    }

    /// <summary>
    /// Scans every record from position 0 and returns the AnthologyIndex of each other record whose
    /// FirstTagId or SecondTagId equals id. A record that matches in both tags is added twice: a
    /// record with index 7 and both tags 3 gives [7, 7] for id 3. The record whose own index is id
    /// is skipped even if it tags itself. The result follows list order, and an empty list gives an
    /// empty result.
    /// </summary>
    public static List<int> GetLinkedRecordIds(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 0; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    /// <summary>
    /// With reload true the list is cleared first, so the guard that follows lets parsing go ahead.
    /// Without reload, any existing record, from this or any other loader, makes this return
    /// without reading the file.
    /// </summary>
    public static void LoadBlueprintRecords(TextAsset file, LanguageCode language, bool reload = false)
    {
        if (reload)
        {
            ClearRecordQueue();
        }

        if (HasLoadedRecords())
        {
            return;
        }

        // The array is chosen by joining the prefix with the capitalized language name, so one
        // file can hold a separate array for each language.
        var anthologiesArray = JSON.Parse(file.text)["drcwmemoblueprint" + GameUtils.CapitalizeFirstLetterAlt(language.ToString())].AsArray;

        // The list is replaced before the null check, so a missing array still leaves an empty
        // list behind.
        records = new List<AnthologyScore>();

        if (null != anthologiesArray)
        {
            // Parsing starts at element 1, so the array's first element never becomes a record; an
            // array of five elements yields four records.
            for (int i = 1; i < anthologiesArray.Count; i++)
            {
                records.Add(new AnthologyScore());
                // Each new record is appended first and then filled through the last index, so the
                // record is already in the list while LoadFromJsonG runs.
                records[records.Count - 1].LoadFromJsonG(anthologiesArray[i].AsObject);
            }
        }
        else
        {
            GameUtils.LogDebugTextIfEnabled("skinshopfilterbody");
        }
    }

    /// <summary>
    /// Follows the same flow as the other loaders, but its skip guard is HasMultipleRecordsGate,
    /// which needs more than one record. With exactly one record present, the file is parsed again
    /// and the list replaced even when reload is false.
    /// </summary>
    public static void LoadSrtRecords(TextAsset file, LanguageCode language, bool reload = false)
    {
        if (reload)
        {
            ClearRecordQueue();
        }

        if (HasMultipleRecordsGate())
        {
            return;
        }

        var anthologiesArray = JSON.Parse(file.text)["srt" + GameUtils.CapitalizeFirstLetterAlt(language.ToString())].AsArray;

        records = new List<AnthologyScore>();

        if (null != anthologiesArray)
        {
            for (int i = 1; i < anthologiesArray.Count; i++)
            {
                records.Add(new AnthologyScore());
                // Starts at element 1 like LoadBlueprintRecords and fills each record through
                // LoadFromJsonG.
                records[records.Count - 1].LoadFromJsonG(anthologiesArray[i].AsObject);
            }
        }
        else
        {
            GameUtils.LogDebugLineIfEnabled("exchangeGems");
        }
    }

    /// <summary>
    /// Builds a new list by selection: each outer pass scans all records for the highest FinalScore
    /// above 1619 not yet taken and appends it. The outer loop runs one pass per record, so every
    /// record scoring above 1619 is returned, and a record scoring 1619 or less never appears. Ties go to the
    /// earlier position because the comparison is strict. For example, scores 2000, 1700 and 1800
    /// give [2000, 1800, 1700] after three passes.
    /// </summary>
    public static List<AnthologyScore> GetRecordsSortedByScore()
    {
        List<AnthologyScore> retList = new List<AnthologyScore>();
        for (int i = 0; i < records.Count; i++)
        {
            // sort from high to low
            float highestMii = 1619;
            int highestIndex = -1;
            for (int j = 0; j < records.Count; j++)
            {
                // The Contains check keeps a taken record from being picked again, but it scans
                // retList on every comparison, so the cost of the sort grows with the cube of the
                // record count.
                if (records[j].FinalScore > highestMii && !retList.Contains(records[j]))
                {
                    highestMii = records[j].FinalScore;
                    highestIndex = j;
                }
            }
            // push to the main list
            if (highestIndex >= 0) retList.Add(records[highestIndex]);
        }
        return retList;
    }

    /// <summary>
    /// Returns the first record whose AnthologyIndex equals id, or null if none matches; if indexes
    /// repeat, later records with the same index are never returned.
    /// </summary>
    public static AnthologyScore FindRecordById(int id)
    {
        for (int i = 0; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        return null;
    }

    public static AnthologyScore FindRecordByIdFromStart(int id)
    {
        for (int i = 0; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        return null;
    }

    public static bool HasSeveralRecords()
    {
        return records.Count > 1;
    }

    /// <summary>
    /// Works like GetLinkedRecordIds, but the scan starts at position 1, so the first record in the
    /// list never contributes an id even if it tags id.
    /// </summary>
    public static List<int> GetLinkedRecordIdsSkipFirst(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 1; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    public static bool HasMultipleEntries()
    {
        return records.Count > 1;
    }

    /// <summary>
    /// Starts at position 1, so a record stored first is never found and null is returned for its
    /// index.
    /// </summary>
    public static AnthologyScore FindRecordByIdSkipFirst(int id)
    {
        for (int i = 1; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        return null;
    }

    public static void ResetRecords()
    {
        records.Clear();
    }

    public static bool HasAnyEntries()
    {
        return records.Count > 0;
    }

    public static bool IsRecordSetPopulated()
    {
        return records.Count > 0;
    }

    public static AnthologyScore FindRecordByIdFromSecond(int id)
    {
        for (int i = 1; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same selection as GetRecordsSortedByScore with a threshold of 1855 and one pass per
    /// record, so every record scoring above 1855 is placed. For example, scores 2000 and 1900 at
    /// positions 0 and 1 give [2000, 1900].
    /// </summary>
    public static List<AnthologyScore> SortRecordsByScoreMid()
    {
        List<AnthologyScore> retList = new List<AnthologyScore>();
        for (int i = 0; i < records.Count; i++)
        {
            // sort from high to low
            float highestMii = 1855;
            int highestIndex = -1;
            for (int j = 0; j < records.Count; j++)
            {
                if (records[j].FinalScore > highestMii && !retList.Contains(records[j]))
                {
                    highestMii = records[j].FinalScore;
                    highestIndex = j;
                }
            }
            // push to the main list
            if (highestIndex >= 0) retList.Add(records[highestIndex]);
        }
        return retList;
    }

    /// <summary>
    /// Returns the records ordered by score, from high to low.
    /// </summary>
    public static List<AnthologyScore> SortRecordsByScoreNegativeStart()
    {
        List<AnthologyScore> retList = new List<AnthologyScore>();
        // Runs one pass per record, so every record scoring above -1 is placed; for example,
        // scores 3, 5 and 4 give [5, 4, 3].
        for (int i = 0; i < records.Count; i++)
        {
            // sort from high to low
            float highestMii = -1;
            int highestIndex = -1;
            for (int j = 0; j < records.Count; j++)
            {
                if (records[j].FinalScore > highestMii && !retList.Contains(records[j]))
                {
                    highestMii = records[j].FinalScore;
                    highestIndex = j;
                }
            }
            // push to the main list
            if (highestIndex >= 0) retList.Add(records[highestIndex]);
        }
        return retList;
    }

    public static void ResetRecordStore()
    {
        records.Clear();
    }

    public static void ClearRecordCache()
    {
        records.Clear();
    }

    public static AnthologyScore FindRecordByIdSecond(int id)
    {
        for (int i = 1; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same scan as GetLinkedRecordIds from position 0; the result follows list order, not a sorted
    /// order.
    /// </summary>
    public static List<int> GetLinkedRecordIdsOrdered(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 0; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    #region recomended algorithm
    /// <summary>
    /// Loads a JSON file containing recommendation algorithm data and initializes the list of anthology balances.
    /// </summary>
    public static void LoadRecommendationBalance(TextAsset file, LanguageCode language, bool reload = false)
    {
        if (reload)
        {
            ClearRecordSnapshot();
        }

        // Guarded by HasAnyRecords, so a single existing record from any loader is enough to skip
        // this file unless reload is true.
        if (HasAnyRecords())
        {
            return;
        }

        var anthologiesArray = JSON.Parse(file.text)["recommendationAlgorithmBalance" + GameUtils.CapitalizeFirstLetterAlt(language.ToString())].AsArray;

        records = new List<AnthologyScore>();

        if (null != anthologiesArray)
        {
            // Unlike LoadBlueprintRecords and LoadSrtRecords, this loop starts at element 0, so
            // every array element becomes a record, filled through LoadFromJsonG.
            for (int i = 0; i < anthologiesArray.Count; i++)
            {
                records.Add(new AnthologyScore());
                records[records.Count - 1].LoadFromJsonG(anthologiesArray[i].AsObject);
            }
        }
        else
        {
            GameUtils.LogDebugIfOn("SRABalance.Initialize() - anthologiesArray is null.");
        }
    }
    #endregion recomended algorithm

    /// <summary>
    /// Starts at position 1, like GetLinkedRecordIdsSkipFirst, and adds an index twice when both
    /// tags match.
    /// </summary>
    public static List<int> GetLinkedRecordIdsSkipZero(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 1; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    public static void ClearRecordBuffer()
    {
        records.Clear();
    }

    public static void ClearRecordList()
    {
        records.Clear();
    }

    public static bool HasMultipleRecordsFlag()
    {
        return records.Count > 1;
    }

    public static List<int> GetLinkedRecordIdsSkipFirstAlt(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 1; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    /// <summary>
    /// Parses from element 0 and fills records through LoadFromJsonG, the same record loader that
    /// LoadSrtRecords uses, under its own key prefix.
    /// </summary>
    public static void LoadApkRecords(TextAsset file, LanguageCode language, bool reload = false)
    {
        if (reload)
        {
            ClearRecordPool();
        }

        if (HasLoadedRecords())
        {
            return;
        }

        var anthologiesArray = JSON.Parse(file.text)["apks2" + GameUtils.CapitalizeFirstLetterAlt(language.ToString())].AsArray;

        records = new List<AnthologyScore>();

        if (null != anthologiesArray)
        {
            for (int i = 0; i < anthologiesArray.Count; i++)
            {
                records.Add(new AnthologyScore());
                records[records.Count - 1].LoadFromJsonG(anthologiesArray[i].AsObject);
            }
        }
        else
        {
            GameUtils.LogDebugMessageIfEnabled("socialbadge");
        }
    }

    public static void ClearRecordPool()
    {
        records.Clear();
    }

    /// <summary>
    /// Gathers shared inputs and then rescores every record. includeFromContentIds selects source
    /// records whose primary filters and title keywords are collected without duplicates. Those two
    /// lists, together with includedInContentIds, includeFromContentIds, tabIndex and the score
    /// limit, are passed to each record's RecalculateScoreSeven.
    /// </summary>
    public static void ApplyRecordRankingBaseOne(List<int> includedInContentIds, List<int> includeFromContentIds, int tabIndex)
    {
        List<int> purchaseableContentIds = new List<int>();
        List<string> intanceIds = new List<string>();

        // The limit is the largest ViewScore but never below 1: ViewScores 0.5, 3 and 2 give 3,
        // while scores that are all under 1 leave it at 1.
        var limit = 1f;

        for (int i = 0; i < records.Count; i++)
        {
            if (records[i].ViewScore > limit)
            {
                limit = records[i].ViewScore;
            }
        }

        for (int i = 0; i < includeFromContentIds.Count; i++)
        {
            // Only the first record with a matching index is used, because of the break; ids with
            // no matching record add nothing.
            for (int j = 0; j < records.Count; j++)
            {
                if (records[j].AnthologyIndex == includeFromContentIds[i])
                {
                    // filterNone is left out, and each filter is stored once as its int value, so
                    // two source records that share a filter add it a single time.
                    if (records[j].PrimaryFilter != StoryFilter.filterNone && 
                        !purchaseableContentIds.Contains((int)records[j].PrimaryFilter))
                    {
                        purchaseableContentIds.Add((int)records[j].PrimaryFilter);
                    }
                    // Null and empty keywords are skipped; the rest are kept once each, in the
                    // order they are first seen.
                    if (records[j].TitleKeyword != null && records[j].TitleKeyword.Length > 0)
                    {
                        if (!intanceIds.Contains(records[j].TitleKeyword))
                        {
                          intanceIds.Add(records[j].TitleKeyword);
                        }
                    }
                    break;
                }
            }
        }
        // Runs only after all inputs are gathered, and rescores every record, including the source
        // records themselves.
        for (int i = 0; i < records.Count; i++)
        {
            records[i].RecalculateScoreSeven(includedInContentIds, purchaseableContentIds, includeFromContentIds, intanceIds, tabIndex, limit);
        }
    }

    public static bool HasMultipleRecordsCheck()
    {
        return records.Count > 1;
    }

    public static List<int> GetLinkedRecordIdsFromStart(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 0; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    /// <summary>
    /// Uses a threshold of 1500 and the same selection as SortRecordsByScoreMid, with one pass per
    /// record.
    /// </summary>
    public static List<AnthologyScore> SortRecordsByScoreCeiling()
    {
        List<AnthologyScore> retList = new List<AnthologyScore>();
        for (int i = 0; i < records.Count; i++)
        {
            // sort from high to low
            float highestMii = 1500;
            int highestIndex = -1;
            for (int j = 0; j < records.Count; j++)
            {
                if (records[j].FinalScore > highestMii && !retList.Contains(records[j]))
                {
                    highestMii = records[j].FinalScore;
                    highestIndex = j;
                }
            }
            // push to the main list
            if (highestIndex >= 0) retList.Add(records[highestIndex]);
        }
        return retList;
    }

    /// <summary>
    /// Scans from position 0 and logs a message carrying the id before returning null when nothing
    /// matches.
    /// </summary>
    public static AnthologyScore RequireRecordByIdMarked(int id)
    {
        for (int i = 0; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        GameUtils.LogDebugIfOn("%" + id.ToString());
        return null;
    }

    /// <summary>
    /// Skips when more than one record is present, parses from element 1 and fills records through
    /// LoadFromJsonG.
    /// </summary>
    public static void LoadPlusRecords(TextAsset file, LanguageCode language, bool reload = false)
    {
        if (reload)
        {
            ClearRecordCache();
        }

        if (HasMultipleRecordsThird())
        {
            return;
        }

        // The key here is the prefix "+" followed by the capitalized language name.
        var anthologiesArray = JSON.Parse(file.text)["+" + GameUtils.CapitalizeFirstLetterAlt(language.ToString())].AsArray;

        records = new List<AnthologyScore>();

        if (null != anthologiesArray)
        {
            for (int i = 1; i < anthologiesArray.Count; i++)
            {
                records.Add(new AnthologyScore());
                records[records.Count - 1].LoadFromJsonG(anthologiesArray[i].AsObject);
            }
        }
        else
        {
            GameUtils.LogDebugIfOn("");
        }
    }

    public static List<int> GetLinkedRecordIdsPlain(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 0; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    public static void ClearRecordSet()
    {
        records.Clear();
    }

    /// <summary>
    /// The count must be above one; this is the skip guard of LoadSrtRecords.
    /// </summary>
    public static bool HasMultipleRecordsGate()
    {
        return records.Count > 1;
    }

    /// <summary>
    /// Retrieves an anthology description by its ID.
    /// @param id The ID of the anthology to retrieve.
    /// @return The record corresponding to the given ID, or null if not found.
    /// </summary>
    public static AnthologyScore GetRecordDescriptionOrLog(int id)
    {
        for (int i = 0; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        // Logs the missing index before returning null, whereas FindRecordById returns null
        // without logging.
        GameUtils.LogDebugIfOn("SRABalance.GetAnthologyDesc() - returning null for anthology with index " + id.ToString());
        return null;
    }

    /// <summary>
    /// Uses a threshold of 657 and one pass per record. For example, scores 700, 900 and 800 at
    /// positions 0, 1 and 2 give [900, 800, 700].
    /// </summary>
    public static List<AnthologyScore> SortRecordsByScoreNext()
    {
        List<AnthologyScore> retList = new List<AnthologyScore>();
        for (int i = 0; i < records.Count; i++)
        {
            // sort from high to low
            float highestMii = 657;
            int highestIndex = -1;
            for (int j = 0; j < records.Count; j++)
            {
                if (records[j].FinalScore > highestMii && !retList.Contains(records[j]))
                {
                    highestMii = records[j].FinalScore;
                    highestIndex = j;
                }
            }
            // push to the main list
            if (highestIndex >= 0) retList.Add(records[highestIndex]);
        }
        return retList;
    }

    public static bool HasMultipleRecordsSecond()
    {
        return records.Count > 1;
    }

    /// <summary>
    /// Scans from position 0 and, on a miss, logs the built text with the id appended before
    /// returning null.
    /// </summary>
    public static AnthologyScore RequireRecordByIdDelete(int id)
    {
        for (int i = 0; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        GameUtils.LogDebugTextIfEnabled("Delete Value For " + id.ToString());
        return null;
    }

    public static bool HasMultipleRecordsThird()
    {
        return records.Count > 1;
    }

    public static void ClearRecordsPending()
    {
        records.Clear();
    }

    public static bool HasMultipleRecordsFourth()
    {
        return records.Count > 1;
    }

    public static void ClearRecordsQueue()
    {
        records.Clear();
    }

    public static bool HasRecordsAvailable()
    {
        return records.Count > 0;
    }

    public static void ClearRecordHistory()
    {
        records.Clear();
    }

    public static void ClearRecordSnapshot()
    {
        records.Clear();
    }

    public static List<int> GetLinkedRecordIdsSkipFirstB(int id)
    {
        // Especially look for all the content included in another content.
        List<int> includedFrom0Anthologies = new List<int>();

        for (int j = 1; j < records.Count; j++)
        {
            if (records[j].AnthologyIndex != id)
            {
                if (records[j].FirstTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }

                if (records[j].SecondTagId == id)
                {
                    includedFrom0Anthologies.Add(records[j].AnthologyIndex);
                }
            }
        }

        return includedFrom0Anthologies;
    }

    /// <summary>
    /// Guarded by HasMultipleRecordsCheck, which needs more than one record; parsing starts at
    /// element 1 and records are filled through LoadFromJsonG.
    /// </summary>
    public static void LoadFreeloaderRecords(TextAsset file, LanguageCode language, bool reload = false)
    {
        if (reload)
        {
            ClearRecordSnapshot();
        }

        if (HasMultipleRecordsCheck())
        {
            return;
        }

        var anthologiesArray = JSON.Parse(file.text)["requireFreeloader" + GameUtils.CapitalizeFirstLetterAlt(language.ToString())].AsArray;

        records = new List<AnthologyScore>();

        if (null != anthologiesArray)
        {
            for (int i = 1; i < anthologiesArray.Count; i++)
            {
                records.Add(new AnthologyScore());
                records[records.Count - 1].LoadFromJsonG(anthologiesArray[i].AsObject);
            }
        }
        else
        {
            GameUtils.LogDebugMessageIfEnabled("crossfade");
        }
    }

    public static void ClearRecordQueue()
    {
        records.Clear();
    }

    /// <summary>
    /// Same scan from position 0 as FindRecordById: the first match or null.
    /// </summary>
    public static AnthologyScore FindRecordByIdFromZeroNull(int id)
    {
        for (int i = 0; i < records.Count; i++)
        { if (records[i].AnthologyIndex == id)
            {
                return records[i];
            }
        }

        return null;
    }

    public static AnthologyScore RequireRecordByIdKeepFirst(int id) { return RequireRecordByIdMarked(id); }
    public static AnthologyScore RequireAvatarCollectionById(int id) { return RequireRecordByIdMarked(id); }
    public static AnthologyScore RequireThumbnailTagById(int id) { return RequireRecordByIdMarked(id); }
}
