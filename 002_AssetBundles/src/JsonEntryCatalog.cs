/*
 * Loads the "newReleases" array from a JSON text asset into a list of CounterBag rows, one per
 * month, and hands them out to callers. Populate runs lazily on the first call to any Get method.
 * It marks the catalog loaded before reading, so it runs at most once per instance, and the
 * SetSourceAsset methods only matter if called before that first Get. Each kept row stores its
 * year in Total, its month in Limit, and every other integer field in NamedCounts under a
 * lowercased key. The static LookupEntryValue methods read one counter by language, lowercasing
 * the same way, and return -1 for a null row or an absent key.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class JsonEntryCatalog
{
    /// <summary>
    /// Cached rows in the order they appear in the JSON array, minus skipped rows. The getters
    /// return this same list, so any change a caller makes to it or its bags is seen by every later
    /// caller.
    /// </summary>
    public List<CounterBag> Entries = new List<CounterBag>();
    /// <summary>
    /// Set at the start of Populate rather than at the end, so a missing asset or a parse failure
    /// still counts as loaded and is never retried. The list then stays empty or holds only the
    /// rows added before the failure.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Asset preferred over the lobby data asset when Populate runs; only the first non-null value
    /// passed to a SetSourceAsset method is kept.
    /// </summary>
    private TextAsset sourceAsset;

    /// <summary>
    /// Returns the counter stored in the row under the language's lowercased enum name, or -1 when
    /// the row is null or has no such key. A stored value of -1 cannot be told apart from a missing
    /// key.
    /// </summary>
    public static int LookupEntryValue01(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        // Both this call and the key-building in Populate use parameterless ToLower, so keys are
        // lowercased the same way on both sides; for a member named Xy the lookup key is "xy".
        string key = languageCode.ToString().ToLower();
        int result = -1;
        // TryGetValue sets result to 0 on a miss, so the explicit -1 below is what callers get,
        // not the initial value of result.
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Same lookup as LookupEntryValue01: a null row or absent key gives -1, otherwise the stored
    /// integer.
    /// </summary>
    public static int LookupEntryValue02(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue03(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue04(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Behaves exactly like LookupEntryValue01; the number in the name does not pick a different
    /// counter, only the language argument chooses the key.
    /// </summary>
    public static int LookupEntryValue16(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue17(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue19(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue20(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue14(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue15(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue12(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue13(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue11(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Also yields -1 for a null row, so it can take GetNewReleasesEntry's result directly even
    /// when no rows were loaded.
    /// </summary>
    public static int LookupEntryValue29(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue18(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue22(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Rebuilds Entries from the source asset: picks the asset, parses the JSON and turns each
    /// valid row into a CounterBag. Any exception is caught and logged, so the getters never throw
    /// from loading and return a short or empty list instead.
    /// </summary>
    private void Populate()
    {
        this.isLoaded = true;
        // Clearing makes a run start from scratch instead of appending to earlier rows.
        this.Entries.Clear();
        try
        {
            // An explicitly set asset wins; the lobby asset is used only when none was set. Each
            // link in the chain is null-checked, so a missing manager or lobby asset falls through
            // to the early return instead of throwing.
            TextAsset textAsset = this.sourceAsset;
            if (null == textAsset && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset)
            {
                textAsset = AssetsManager.Instance2.lobbyDataAsset.newReleasesBalance;
            }
            // With no asset at all Entries stays empty, and because isLoaded is already true it
            // stays empty for the life of this instance.
            if (null == textAsset)
            {
                return;
            }
            // The text must be an object whose "newReleases" member is an array of row objects,
            // each with a "ym" string plus counter fields.
            JSONArray asArray = JSON.Parse(textAsset.text)["newReleases"].AsArray;
            for (int num = 0; num < asArray.Count; num++)
            {
                JSONObject asObject = asArray[num].AsObject;
                CounterBag counterBag = new CounterBag();
                // The "ym" value is read as a string and handed to
                // ReleaseTimelineHub.TryParseYearMonth, which supplies year and month.
                string s = asObject["ym"];
                int year;
                int month;
                // A row is rejected when the parser reports failure or yields month 0. It is
                // logged with its array index and leaves no entry, so positions in Entries can
                // differ from positions in the JSON array: if row 1 of three is rejected, JSON row
                // 2 becomes Entries[1].
                if (!ReleaseTimelineHub.TryParseYearMonth(s, out year, out month) || month == 0)
                {
                    GameUtils.LogDebugIfEnabled(string.Concat(new string[]
                    {
                        "NewReleasesHub.Populate() - row ",
                        num.ToString(),
                        ": ym '",
                        s,
                        "' is not yyyy-mm, skipping"
                    }));
                }
                else
                {
                    // Total and Limit hold this row's parsed year and month, not counter values.
                    counterBag.Total = year;
                    counterBag.Limit = month;
                    JSONNode.Enumerator enumerator = asObject.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<string, JSONNode> keyValuePair = enumerator.Current;
                        // Every member except "ym" is a counter candidate. The comparison is
                        // case-sensitive, so a differently cased key goes through the integer
                        // parse below, where non-integer text is dropped.
                        if (!("ym" == keyValuePair.Key))
                        {
                            // The member value is taken in its string form and parsed, so only
                            // text that reads as a whole number becomes a counter.
                            string s2 = (string)keyValuePair.Value;
                            int num2 = 0;
                            // Values that are null, blank or not a plain integer after trimming
                            // are skipped without logging: " 12 " is stored as 12, while "1.5" or
                            // "abc" leave no key. TryParse also rejects numbers outside the int
                            // range.
                            if (s2 != null && s2.Trim().Length != 0 && int.TryParse(s2.Trim(), out num2))
                            {
                                // Keys are lowercased so language lookups match whatever casing
                                // the JSON uses. If two members differ only in case, the one
                                // enumerated later overwrites the earlier value.
                                counterBag.NamedCounts[keyValuePair.Key.ToLower()] = num2;
                            }
                        }
                    }
                    // Every row with a valid year-month is kept, even one with no counters;
                    // lookups on such a row always return -1.
                    this.Entries.Add(counterBag);
                }
            }
            // Reports how many rows were kept after all skips.
            GameUtils.LogDebugIfEnabledFlag("NewReleasesHub.Populate() - " + this.Entries.Count.ToString() + " month row(s)");
        }
        catch (Exception exception)
        {
            // A failure partway through the array keeps the rows already added; nothing is rolled
            // back.
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Runs the one-time load if needed, then returns the cached list itself, not a copy.
    /// </summary>
    public List<CounterBag> GetNewReleasesEntries()
    {
        if (!this.isLoaded)
        {
            this.Populate();
        }
        return this.Entries;
    }

    /// <summary>
    /// Same as GetNewReleasesEntries, returning the same list instance.
    /// </summary>
    public List<CounterBag> GetNewReleasesEntriesB()
    {
        if (!this.isLoaded)
        {
            this.Populate();
        }
        return this.Entries;
    }

    /// <summary>
    /// Returns the first kept row, which is the first valid row in file order, not necessarily the
    /// earliest month, since rows are never sorted.
    /// </summary>
    public CounterBag GetNewReleasesEntry()
    {
        if (!this.isLoaded)
        {
            this.Populate();
        }
        // An empty list, whether from no asset, no valid rows or a parse failure, yields null
        // here; the lookups accept null and then return -1.
        if (this.Entries.Count == 0)
        {
            return null;
        }
        return this.Entries[0];
    }

    /// <summary>
    /// Looks up the lowercased language name in NamedCounts; the row's year and month in Total and
    /// Limit play no part.
    /// </summary>
    public static int LookupEntryValue32(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue24(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue27(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue30(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue33(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue26(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue34(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue31(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Returns whatever integer was parsed for that language, which may be zero or negative if the
    /// JSON holds such a value.
    /// </summary>
    public static int LookupEntryValue05(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue06(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue07(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue08(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue09(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue10(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue21(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue23(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue25(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    public static int LookupEntryValue28(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Same null and missing-key handling as the other lookups: -1 for both, the stored value
    /// otherwise.
    /// </summary>
    public static int LookupEntryValue35(CounterBag counterBag, LanguageCode languageCode)
    {
        if (counterBag == null)
        {
            return -1;
        }
        string key = languageCode.ToString().ToLower();
        int result = -1;
        if (counterBag.NamedCounts.TryGetValue(key, out result))
        {
            return result;
        }
        return -1;
    }

    /// <summary>
    /// Stores the asset only if none is set yet, so the first non-null call wins and later calls
    /// are ignored; passing null while unset leaves it unset. A call after the first Get does not
    /// change Entries, because Populate does not run again.
    /// </summary>
    public void SetSourceAsset01(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    /// <summary>
    /// Same first-wins rule as SetSourceAsset01; every setter writes the one shared sourceAsset
    /// field.
    /// </summary>
    public void SetSourceAsset02(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset03(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset04(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset05(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset06(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset07(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset08(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset09(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    /// <summary>
    /// Same first-wins assignment as the other setters; calling several of them in a row keeps only
    /// the first non-null asset.
    /// </summary>
    public void SetSourceAsset10(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset11(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset12(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset13(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset14(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset15(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset16(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset17(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset18(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset19(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset20(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset21(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset22(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset23(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset24(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset25(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset26(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset27(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    public void SetSourceAsset28(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }

    /// <summary>
    /// Like every setter here, it only affects which asset Populate reads if it runs before the
    /// first Get call on this instance.
    /// </summary>
    public void SetSourceAsset29(TextAsset textAsset)
    {
        if (null == this.sourceAsset)
        {
            this.sourceAsset = textAsset;
        }
    }
}
