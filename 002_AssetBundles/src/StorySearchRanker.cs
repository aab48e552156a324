/*
 * Ranks a list of candidate story indices against a query string and fills a results list, best
 * match first. RankStories turns the query into tokens. For each token, CollectTermMatches fills
 * the shared termMatches list with index terms that match exactly, by prefix, by a trimmed suffix
 * or within a bounded edit distance, each with a tier. The postings of those terms then write each
 * story's best contribution per token into buffers owned by StoriesSearchBalance. Hidden postings
 * are held back and kept only beside a same-row neighbour, and each story's cells are then summed,
 * scaled, cut and sorted. All working lists are static and reused on every call, so calls must not
 * overlap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tuning values are public static fields that can be changed at run time, and LoadDefaults puts
/// them back.
/// </summary>
public static class StorySearchRanker {
    /// <summary>
    /// Tokens past this count are removed after parsing, so later words of a long query never
    /// score.
    /// </summary>
    public static int MaxQueryTokens = 8;

    /// <summary>
    /// Multiplier for postings whose Width lacks the UI language flag: a tier-1.0 hit there
    /// contributes 0.7 of the same hit in the UI language.
    /// </summary>
    public static float OtherLanguageWeight = 0.7f;

    /// <summary>
    /// Multiplies every contribution made by an all-digit token.
    /// </summary>
    public static float DigitTokenWeight = 0.5f;

    /// <summary>
    /// Starting tier for a longer index key that begins with a complete token's key, less
    /// LengthPenaltyStep per extra character: "dragon" to "dragons" gives 0.7 - 0.1 = 0.6.
    /// </summary>
    public static float PrefixBaseTier = 0.7f;

    /// <summary>
    /// Starting tier for an index key of at least 5 characters that is a proper prefix of the token
    /// key, less LengthPenaltyStep per removed character.
    /// </summary>
    public static float SuffixBaseTier = 0.6f;

    public static float LengthPenaltyStep = 0.1f;

    /// <summary>
    /// Floor for prefix-extension tiers only: a strict scan with 6 extra characters gives 0.9 - 0.6
    /// = 0.3, raised to 0.4. Suffix tiers are not floored.
    /// </summary>
    public static float MinPrefixTier = 0.4f;

    /// <summary>
    /// Limits both the extra characters of a non-strict prefix match and the removed characters
    /// that still use SuffixBaseTier.
    /// </summary>
    public static int MaxPrefixExtension = 4;

    /// <summary>
    /// The three strict values apply only to the last token, and only when the query does not end
    /// on a token boundary.
    /// </summary>
    public static float StrictPrefixTier = 0.9f;

    public static int StrictMaxExtension = 32;

    public static int StrictMinLength = 3;

    /// <summary>
    /// Tier for a suffix match that removes more than MaxPrefixExtension characters, used only when
    /// allowLongSuffix is set.
    /// </summary>
    public static float LongSuffixTier = 0.5f;

    public static float OneEditTier = 0.5f;

    public static float TwoEditTier = 0.3f;

    /// <summary>
    /// Length cap of the fuzzy candidate list kept by AddFuzzyMatch.
    /// </summary>
    public static int MaxFuzzyCandidates = 8;

    /// <summary>
    /// Minimum key length for fuzzy candidates and for keys made by stripping another language's
    /// suffixes.
    /// </summary>
    public static int MinFuzzyLength = 5;

    /// <summary>
    /// A prefix scan examines at most this many sorted keys per token, counting ones it skips.
    /// </summary>
    public static int MaxPrefixScan = 64;

    public static float ReservedTierWeight = 0.1f;

    /// <summary>
    /// Score = scoreSum * (0.5 + 0.5 * matchedIdf / idfTotal), so a story that matches half the
    /// query's idf keeps 0.75 of its summed contributions.
    /// </summary>
    public static float CoverageBlend = 0.5f;

    /// <summary>
    /// Applied when a story has at least two hits and two consecutive tokens hit the same row.
    /// </summary>
    public static float ProximityBoost = 1.15f;

    /// <summary>
    /// If no story reaches this score, the result list is emptied.
    /// </summary>
    public static float MinTopScore = 0.05f;

    /// <summary>
    /// Cut = min(0.5 * top, 0.3), raised to at least 0.15 * top. Top 0.4 gives cut 0.2, top 2.0
    /// gives 0.3, and top 4.0 gives 0.6.
    /// </summary>
    public static float ResultCutCap = 0.3f;

    public static float ResultCutFloorRatio = 0.15f;

    /// <summary>
    /// Tier of a match found through ShortKey, and also the tier cap for postings marked
    /// IsFavorite.
    /// </summary>
    public static float ShortFormTier = 0.9f;

    /// <summary>
    /// Caps idf for postings at Level 2 or 3.
    /// </summary>
    public static float FuzzyIdfCap = 0.5f;

    /// <summary>
    /// In the all-stopword fallback a term counts only if it IsSelected and its Index (logged as
    /// df) is at most this.
    /// </summary>
    public static int MaxKeywordDf = 6;

    /// <summary>
    /// Postings at Level 5 use an idf of at least this.
    /// </summary>
    public static float MinIdfFloor = 1f;

    /// <summary>
    /// Filled by SplitTokens on each call.
    /// </summary>
    private static readonly List<string> rawTokens = new List<string>(16);

    private static readonly List<QueryToken> queryTokens = new List<QueryToken>(8);

    /// <summary>
    /// Rebuilt by CollectTermMatches for each token and read straight after by RankStories, so it
    /// must be used up before the next token is collected.
    /// </summary>
    private static readonly List<TermMatch> termMatches = new List<TermMatch>(96);

    /// <summary>
    /// Hidden postings wait here until every token has written its cells.
    /// </summary>
    private static readonly List<PendingSecondaryHit> pendingSecondaryHits = new List<PendingSecondaryHit>(32);

    /// <summary>
    /// Grows and never shrinks. Only the first tokenCount entries are read, so stale values past
    /// that do no harm.
    /// </summary>
    private static float[] tokenIdfs = new float[8];

    /// <summary>
    /// Makes the language fallback message appear only once.
    /// </summary>
    private static bool languageWarningLogged;

    /// <summary>
    /// Reused for the per-token trace line.
    /// </summary>
    private static readonly System.Text.StringBuilder logBuilder = new System.Text.StringBuilder(256);

    /// <summary>
    /// Insertion sort with IsRankedBefore. An item moves only past items ranked strictly lower, so
    /// ties keep the candidate-list order the results were built in.
    /// </summary>
    private static void SortResults(List<SpriteLayout> results) {
        for (int i = 1; i < results.Count; i++) {
            SpriteLayout current = results[i];
            int j = i - 1;
            while (0 <= j && IsRankedBefore(current, results[j])) {
                results[j + 1] = results[j];
                j--;
            }
            results[j + 1] = current;
        }
    }

    /// <summary>
    /// Sets every tuning field back to the same value as its initializer.
    /// </summary>
    public static void LoadDefaults() {
        MaxQueryTokens = 8;
        OtherLanguageWeight = 0.7f;
        DigitTokenWeight = 0.5f;
        PrefixBaseTier = 0.7f;
        SuffixBaseTier = 0.6f;
        LengthPenaltyStep = 0.1f;
        MinPrefixTier = 0.4f;
        MaxPrefixExtension = 4;
        StrictPrefixTier = 0.9f;
        StrictMaxExtension = 32;
        StrictMinLength = 3;
        LongSuffixTier = 0.5f;
        OneEditTier = 0.5f;
        TwoEditTier = 0.3f;
        MaxFuzzyCandidates = 8;
        MinFuzzyLength = 5;
        MaxPrefixScan = 64;
        ReservedTierWeight = 0.1f;
        CoverageBlend = 0.5f;
        ProximityBoost = 1.15f;
        MinTopScore = 0.05f;
        ResultCutCap = 0.3f;
        ResultCutFloorRatio = 0.15f;
        ShortFormTier = 0.9f;
        FuzzyIdfCap = 0.5f;
        MaxKeywordDf = 6;
        MinIdfFloor = 1f;
    }

    /// <summary>
    /// Binary search over keys sorted by ordinal Label, comparing only the first length characters,
    /// for the first key not below text's prefix. Among labels sharing that prefix the
    /// exactly-length one sorts first, so "castle" is found for text "castles" and length 6 even if
    /// "castler" exists. Returns null when that first key is longer or differs. Expects length no
    /// greater than text.Length.
    /// </summary>
    private static SaveData FindKeyOfLength(SaveData[] keys, string text, int length) {
        int low = 0;
        int high = keys.Length;
        while (low < high) {
            int mid = low + ((high - low) >> 1);
            if (string.CompareOrdinal(keys[mid].Label, 0, text, 0, length) < 0) {
                low = mid + 1;
            }
            else {
                high = mid;
            }
        }
        if (low < keys.Length) {
            SaveData entry = keys[low];
            if (entry.Label.Length == length && string.CompareOrdinal(entry.Label, 0, text, 0, length) == 0) {
                return entry;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps termMatches ordered by tier descending and then by Index descending, capped at
    /// MaxFuzzyCandidates. A candidate whose position would fall at or past the cap is dropped.
    /// Otherwise it is inserted and the list's last entry is trimmed if the cap is exceeded. Called
    /// only after the exact and prefix stages found nothing, so the list holds fuzzy matches alone.
    /// </summary>
    private static void AddFuzzyMatch(SaveData term, float tier) {
        int insertAt = termMatches.Count;
        for (int i = 0; i < termMatches.Count; i++) {
            TermMatch existing = termMatches[i];
            if (existing.Tier < tier || (existing.Tier == tier && existing.Term.Index < term.Index)) {
                insertAt = i;
                break;
            }
        }
        if (insertAt >= MaxFuzzyCandidates) {
            return;
        }
        TermMatch added = default(TermMatch);
        added.Term = term;
        added.Tier = tier;
        added.Kind = 2;
        termMatches.Insert(insertAt, added);
        if (termMatches.Count > MaxFuzzyCandidates) {
            termMatches.RemoveAt(termMatches.Count - 1);
        }
    }

    /// <summary>
    /// Kind codes used in termMatches: 0 exact, 1 prefix, 2 fuzzy. Any other value logs as exact.
    /// </summary>
    private static string GetMatchKindName(int kind) {
        if (1 == kind) {
            return "prefix";
        }
        if (2 == kind) {
            return "fuzzy";
        }
        return "exact";
    }

    /// <summary>
    /// Removes duplicates by term reference. A term seen again keeps the higher tier together with
    /// that tier's kind, so an exact 1.0 hit later found as a 0.6 prefix stays exact. Equal or
    /// lower tiers change nothing.
    /// </summary>
    private static void AddMatch(SaveData term, float tier, int kind) {
        for (int i = 0; i < termMatches.Count; i++) {
            if (termMatches[i].Term == term) {
                if (tier > termMatches[i].Tier) {
                    TermMatch updated = termMatches[i];
                    updated.Tier = tier;
                    updated.Kind = kind;
                    termMatches[i] = updated;
                }
                return;
            }
        }
        TermMatch added = default(TermMatch);
        added.Term = term;
        added.Tier = tier;
        added.Kind = kind;
        termMatches.Add(added);
    }

    /// <summary>
    /// Orders by OffsetY (weight times score), then by Duration (score), then by Order (language
    /// hits), then by Layer (hits), each descending. Returns false when all four are equal.
    /// </summary>
    private static bool IsRankedBefore(SpriteLayout left, SpriteLayout right) {
        if (left.OffsetY != right.OffsetY) {
            return left.OffsetY > right.OffsetY;
        }
        if (left.Duration != right.Duration) {
            return left.Duration > right.Duration;
        }
        if (left.Order != right.Order) {
            return left.Order > right.Order;
        }
        return left.Layer > right.Layer;
    }

    /// <summary>
    /// Index of the first key whose Label is ordinally not less than key, or keys.Length if none
    /// is. Every label starting with key follows from there as one contiguous run.
    /// </summary>
    private static int LowerBound(SaveData[] keys, string key) {
        int low = 0;
        int high = keys.Length;
        while (low < high) {
            int mid = low + ((high - low) >> 1);
            if (string.CompareOrdinal(keys[mid].Label, key) < 0) {
                low = mid + 1;
            }
            else {
                high = mid;
            }
        }
        return low;
    }

    /// <summary>
    /// Numeric tokens try only their exact key. Fallback tokens try only an exact key that passes
    /// the keyword filter. Other tokens try the exact, folded and short forms; then other-language
    /// stems if nothing matched; then prefix and suffix scans; and finally fuzzy matching only if
    /// the list is still empty. token.Length is the folded length, while the scans measure against
    /// Key.
    /// </summary>
    private static void CollectTermMatches(QueryToken token, int languageIndex, bool isIncompleteLast, bool allowLongSuffix, bool stopwordFallback) {
        termMatches.Clear();
        Dictionary<string, SaveData> postings = StoriesSearchBalance.PostingsByKey;
        SaveData term;
        if (token.IsNumeric) {
            if (postings.TryGetValue(token.Key, out term)) {
                AddMatch(term, 1f, 0);
            }
            return;
        }
        if (stopwordFallback) {
            if (postings.TryGetValue(token.Key, out term) && term.IsSelected && term.Index <= MaxKeywordDf) {
                AddMatch(term, 1f, 0);
            }
            return;
        }
        if (postings.TryGetValue(token.Key, out term)) {
            AddMatch(term, 1f, 0);
        }
        if (!string.Equals(token.Folded, token.Key, StringComparison.Ordinal) && postings.TryGetValue(token.Folded, out term)) {
            AddMatch(term, 1f, 0);
        }
        if (token.ShortKey != null && postings.TryGetValue(token.ShortKey, out term)) {
            AddMatch(term, ShortFormTier, 0);
        }
        // Runs only when no exact form matched. It strips each of the other eight language
        // indices' suffixes from the folded token and keeps stems that differ from Key and Folded
        // and have at least MinFuzzyLength characters.
        if (termMatches.Count == 0 && token.Length >= 4) {
            for (int otherLanguage = 0; otherLanguage < 9; otherLanguage++) {
                if (otherLanguage != languageIndex) {
                    string stripped = SearchTextNormalizer.RemoveSuffixes(otherLanguage, token.Folded);
                    if (!string.Equals(stripped, token.Key, StringComparison.Ordinal) && !string.Equals(stripped, token.Folded, StringComparison.Ordinal) && stripped.Length >= MinFuzzyLength && postings.TryGetValue(stripped, out term)) {
                        AddMatch(term, 1f, 0);
                    }
                }
            }
        }
        // An incomplete last token of 3 or more characters is prefix-scanned in strict mode; a
        // complete token needs 5.
        int minPrefixLength = (isIncompleteLast ? StrictMinLength : 5);
        if (token.Length >= minPrefixLength) {
            float baseTier = (isIncompleteLast ? StrictPrefixTier : PrefixBaseTier);
            int maxExtension = (isIncompleteLast ? StrictMaxExtension : MaxPrefixExtension);
            SaveData[] keys = StoriesSearchBalance.Keys;
            int position = LowerBound(keys, token.Key);
            int scanned = 0;
            // Stops at the first label that no longer starts with the key. The token's own key has
            // extension 0 and is skipped, but it still counts toward MaxPrefixScan.
            while (position < keys.Length && scanned < MaxPrefixScan && StartsWithOrdinal(keys[position].Label, token.Key)) {
                SaveData candidate = keys[position];
                position++;
                scanned++;
                // Only an incomplete last token can be shorter than 5 here, and its candidates
                // must be IsSelected or IsDirty.
                if (token.Length < 5 && !candidate.IsSelected && !candidate.IsDirty) {
                    continue;
                }
                int extension = candidate.Label.Length - token.Key.Length;
                if (0 >= extension || extension > maxExtension) {
                    continue;
                }
                // Strict example: "dra" to "dragon" is 3 extra characters, so 0.9 - 0.3 = 0.6.
                float tier = baseTier - LengthPenaltyStep * (float)extension;
                if (tier < MinPrefixTier) {
                    tier = MinPrefixTier;
                }
                AddMatch(candidate, tier, 1);
            }
            if (token.Length >= 5) {
                // Tries each proper prefix of the key from 5 characters up. For "castles",
                // "castle" (1 removed) gets 0.5 and "castl" (2 removed) gets 0.4. More than 4 are
                // removed only for keys of 10 or more characters.
                for (int length = 5; length < token.Key.Length; length++) {
                    term = FindKeyOfLength(keys, token.Key, length);
                    if (term != null) {
                        int removed = token.Key.Length - length;
                        if (removed <= MaxPrefixExtension) {
                            AddMatch(term, SuffixBaseTier - LengthPenaltyStep * (float)removed, 1);
                        }
                        else if (allowLongSuffix) {
                            AddMatch(term, LongSuffixTier, 1);
                        }
                    }
                }
            }
        }
        // Fuzzy matching is a last resort, for tokens of 5 or more characters that matched
        // nothing.
        if (termMatches.Count != 0 || token.Length < 5) {
            return;
        }
        // A 6-character key with one edit scans buckets 5 to 7. A 9-character key with two edits
        // scans 7 to 11, clamped to the last bucket.
        int maxEdits = ((token.Length >= 8) ? 2 : 1);
        List<SaveData>[] keysByLength = StoriesSearchBalance.KeysByLength;
        int minLength = token.Key.Length - maxEdits;
        if (minLength < MinFuzzyLength) {
            minLength = MinFuzzyLength;
        }
        int maxLength = token.Key.Length + maxEdits;
        if (maxLength > keysByLength.Length - 1) {
            maxLength = keysByLength.Length - 1;
        }
        for (int length = minLength; length <= maxLength; length++) {
            List<SaveData> bucket = keysByLength[length];
            if (bucket == null) {
                continue;
            }
            for (int j = 0; j < bucket.Count; j++) {
                SaveData candidate = bucket[j];
                // Candidates must not be IsActive and must pass the script and prefix checks
                // before the bounded distance is computed. One edit gets OneEditTier and anything
                // else within the bound gets TwoEditTier.
                if (!candidate.IsActive && SearchTextNormalizer.SameScript(candidate.Label, token.Key) && SearchTextNormalizer.IsSimilarPrefix(candidate.Label, token.Key)) {
                    int distance = SearchTextNormalizer.BoundedEditDistance(token.Key, candidate.Label, maxEdits);
                    if (distance <= maxEdits) {
                        AddFuzzyMatch(candidate, (1 == distance) ? OneEditTier : TwoEditTier);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The length check stops a shorter text from being compared past its end. The comparison is
    /// ordinal, so culture plays no part.
    /// </summary>
    private static bool StartsWithOrdinal(string text, string prefix) {
        if (text.Length < prefix.Length) {
            return false;
        }
        return string.CompareOrdinal(text, 0, prefix, 0, prefix.Length) == 0;
    }

    /// <summary>
    /// Empty strings and whitespace-only strings count as blank, along with null.
    /// </summary>
    private static bool IsNullOrWhiteSpace(string text) {
        if (text == null) {
            return true;
        }

        for (int i = 0; i < text.Length; i++) {
            if (!char.IsWhiteSpace(text[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Results are cleared first, so every early return leaves the list empty. Each result's Id is
    /// a story index taken from candidates. The search index is built lazily when it is missing and
    /// a source exists.
    /// </summary>
    internal static void RankStories(string query, LanguageCode uiLanguage, List<int> candidates, List<SpriteLayout> results, bool logDetails) {
        results.Clear();
        if (!StoriesSearchBalance.IsBuilt() && StoriesSearchBalance.HasSource()) {
            StoriesSearchBalance.EnsureBuilt();
        }
        if (StoriesSearchBalance.AnthologyCount == 0 || candidates == null || IsNullOrWhiteSpace(query)) {
            if (logDetails) {
                GameUtils.LogDebugIfEnabledFlag("StoriesSearchRanker: nothing to search (anthologies " + StoriesSearchBalance.AnthologyCount + ", candidates " + ((candidates == null) ? "null" : candidates.Count.ToString()) + ", query '" + query + "')");
            }
            return;
        }

        // An unknown UI language is searched as index 0.
        int languageIndex = SearchTextNormalizer.GetLanguageIndex(uiLanguage);
        if (languageIndex < 0) {
            if (!languageWarningLogged) {
                GameUtils.LogDebugIfEnabled("StoriesSearchRanker - non-lobby UI language " + uiLanguage.ToString() + ", searching as en");
                languageWarningLogged = true;
            }
            languageIndex = 0;
        }
        // When set, postings marked IsLocked are skipped.
        bool hideLocked = StoriesSearchBalance.IsDerivedIncluded() && LanguageCode.ru == uiLanguage;
        int languageFlag = SearchTextNormalizer.GetLanguageFlag(languageIndex);
        // Only language index 7 allows long suffix matches.
        bool allowLongSuffix = 7 == languageIndex;
        string normalized = SearchTextNormalizer.ReplaceSymbolsWithWords(query);
        bool lastTokenIncomplete = false;
        // True when the normalized text ends in a character that IsTokenBoundary rejects. The
        // final token then gets the strict prefix settings.
        if (normalized.Length > 0) {
            lastTokenIncomplete = !SearchTextNormalizer.IsTokenBoundary(normalized[normalized.Length - 1]);
        }
        SearchTextNormalizer.SplitTokens(normalized, rawTokens);
        queryTokens.Clear();
        for (int j = 0; j < rawTokens.Count; j++) {
            string raw = rawTokens[j];
            QueryToken parsed = default(QueryToken);
            parsed.Raw = raw;
            // Digit tokens skip the stopword and length filters, so even a single digit is kept.
            // They have no ShortKey.
            if (SearchTextNormalizer.IsAllDigits(raw)) {
                parsed.Key = raw;
                parsed.Folded = raw;
                parsed.Length = raw.Length;
                parsed.IsNumeric = true;
                queryTokens.Add(parsed);
                continue;
            }
            string lower = SearchTextNormalizer.ToLowerCase(raw);
            // Non-digit tokens under 2 characters and stopwords are dropped. Key is the stem of
            // the folded form.
            if (lower.Length >= 2 && !SearchTextNormalizer.IsStopword(languageIndex, lower)) {
                string folded = SearchTextNormalizer.FoldToLowerAndStrip(lower);
                parsed.Folded = folded;
                parsed.Key = SearchTextNormalizer.StemWord(languageIndex, folded);
                parsed.ShortKey = SearchTextNormalizer.StripTrailingVowels(languageIndex, folded);
                parsed.Length = folded.Length;
                queryTokens.Add(parsed);
            }
            else if (j == rawTokens.Count - 1) {
                lastTokenIncomplete = false;
            }
        }

        bool stopwordFallback = false;
        // Used when every raw token was dropped. All raw tokens come back with only a folded Key,
        // single letters included, and Folded and ShortKey stay null.
        if (queryTokens.Count == 0 && 0 < rawTokens.Count) {
            stopwordFallback = true;
            for (int j = 0; j < rawTokens.Count; j++) {
                QueryToken fallbackToken = default(QueryToken);
                fallbackToken.Raw = rawTokens[j];
                fallbackToken.Key = SearchTextNormalizer.FoldToLowerAndStrip(SearchTextNormalizer.ToLowerCase(rawTokens[j]));
                fallbackToken.Length = fallbackToken.Key.Length;
                queryTokens.Add(fallbackToken);
            }
        }
        if (queryTokens.Count == 0) {
            if (logDetails) {
                GameUtils.LogDebugIfEnabledFlag("StoriesSearchRanker: query '" + query + "' has no usable tokens");
            }
            return;
        }
        // Extra tokens are trimmed from the end.
        if (queryTokens.Count > MaxQueryTokens) {
            lastTokenIncomplete = false;
            queryTokens.RemoveRange(MaxQueryTokens, queryTokens.Count - MaxQueryTokens);
        }

        int tokenCount = queryTokens.Count;
        // Buffer cells are addressed as storyIndex * BufferRows + tokenIndex. The buffers are
        // cleared completely because they persist between calls. used marks in-range candidates,
        // and out-of-range indices are ignored.
        StoriesSearchBalance.EnsureBuffers(tokenCount);
        int bufferRows = StoriesSearchBalance.BufferRows;
        int maxAind = StoriesSearchBalance.MaxAind;
        float[] scores = StoriesSearchBalance.Scores;
        ushort[] rows = StoriesSearchBalance.Masks;
        bool[] matched = StoriesSearchBalance.Matched;
        float[] weights = StoriesSearchBalance.Weights;
        bool[] used = StoriesSearchBalance.Used;
        Array.Clear(scores, 0, scores.Length);
        Array.Clear(rows, 0, rows.Length);
        Array.Clear(matched, 0, matched.Length);
        Array.Clear(weights, 0, weights.Length);
        Array.Clear(used, 0, used.Length);
        for (int j = 0; j < candidates.Count; j++) {
            int candidate = candidates[j];
            if (0 <= candidate && candidate <= maxAind) {
                used[candidate] = true;
            }
        }
        if (tokenIdfs.Length < tokenCount) {
            tokenIdfs = new float[tokenCount];
        }
        pendingSecondaryHits.Clear();
        if (logDetails) {
            GameUtils.LogDebugIfEnabledFlag("StoriesSearchRanker: query '" + query + "' ui " + SearchTextNormalizer.GetLanguageCode(languageIndex) + " tokens " + tokenCount + ((stopwordFallback == true) ? " (all-stopwords fallback)" : "") + ((lastTokenIncomplete == true) ? " (last token incomplete)" : "") + ((hideLocked == true) ? " (lgbtq hidden)" : "") + " candidates " + candidates.Count);
        }

        List<AvatarComponentData> storyRows = StoriesSearchBalance.Rows;
        for (int tokenIndex = 0; tokenIndex < tokenCount; tokenIndex++) {
            QueryToken token = queryTokens[tokenIndex];
            CollectTermMatches(token, languageIndex, lastTokenIncomplete && tokenIndex == tokenCount - 1, allowLongSuffix, stopwordFallback);
            // A token's idf is the highest Weight among its matched terms. A token with no match
            // keeps 1, so it still counts in idfTotal and lowers every story's coverage.
            float tokenIdf = 1f;
            if (termMatches.Count > 0) {
                tokenIdf = 0f;
                for (int j = 0; j < termMatches.Count; j++) {
                    if (termMatches[j].Term.Weight > tokenIdf) {
                        tokenIdf = termMatches[j].Term.Weight;
                    }
                }
            }
            tokenIdfs[tokenIndex] = tokenIdf;
            if (logDetails) {
                logBuilder.Length = 0;
                logBuilder.Append("  token[").Append(tokenIndex).Append("] '").Append(token.Raw).Append("' key='").Append(token.Key).Append("'");
                if (token.Folded != null && !string.Equals(token.Folded, token.Key, StringComparison.Ordinal)) {
                    logBuilder.Append(" folded='").Append(token.Folded).Append("'");
                }
                if (token.ShortKey != null) {
                    logBuilder.Append(" short='").Append(token.ShortKey).Append("'");
                }
                if (token.IsNumeric) {
                    logBuilder.Append(" digit");
                }
                logBuilder.Append(" tokenIdf=").Append(tokenIdf.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture)).Append(" cands=").Append(termMatches.Count);
                GameUtils.LogDebugIfEnabledFlag(logBuilder.ToString());
                for (int j = 0; j < termMatches.Count; j++) {
                    TermMatch logged = termMatches[j];
                    GameUtils.LogDebugIfEnabledFlag("    cand '" + logged.Term.Label + "' " + GetMatchKindName(logged.Kind) + " tier=" + logged.Tier.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " df=" + logged.Term.Index + " idf=" + logged.Term.Weight.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " postings=" + logged.Term.Entries.Length);
                }
            }
            for (int matchIndex = 0; matchIndex < termMatches.Count; matchIndex++) {
                TermMatch match = termMatches[matchIndex];
                RawFlagsHeader[] entries = match.Term.Entries;
                for (int entryIndex = 0; entryIndex < entries.Length; entryIndex++) {
                    RawFlagsHeader posting = entries[entryIndex];
                    // A posting must be an in-range candidate, fit the category for this match
                    // kind, not be locked while hideLocked is set, and not be IsNew outside the
                    // fallback.
                    if (posting.Index <= maxAind && used[posting.Index] && StoriesSearchBalance.IsCategoryMatchAllowed(posting.Level, match.Kind) && ((!hideLocked) || (!posting.IsLocked)) && (!posting.IsNew || stopwordFallback)) {
                        bool isPrimaryCategory = posting.Level == 0 || 1 == posting.Level;
                        bool matchesLanguage = (posting.Width & languageFlag) != 0;
                        // In the fallback only Level 0 or 1 postings in the UI language count.
                        if (!stopwordFallback || (isPrimaryCategory == true && matchesLanguage != false)) {
                            float languageWeight = (matchesLanguage ? 1f : OtherLanguageWeight);
                            float idf = match.Term.Weight;
                            if ((2 == posting.Level || 3 == posting.Level) && idf > FuzzyIdfCap) {
                                idf = FuzzyIdfCap;
                            }
                            if (5 == posting.Level && idf < MinIdfFloor) {
                                idf = MinIdfFloor;
                            }
                            float tier = match.Tier;
                            if (posting.IsFavorite && tier > ShortFormTier) {
                                tier = ShortFormTier;
                            }
                            // Example: Slot 80, tier 0.6, language 0.7, idf 2.0 gives 0.8 * 0.6 *
                            // 0.7 * 2.0 = 0.672, with rawScore 0.42.
                            float contribution = ((float)posting.Slot / 100f) * tier * languageWeight * idf * (token.IsNumeric ? DigitTokenWeight : 1f);
                            float rawScore = tier * languageWeight;
                            if (logDetails) {
                                GameUtils.LogDebugIfEnabledFlag("      aind " + posting.Index + " row '" + storyRows[posting.Height].Id + "' " + StoriesSearchBalance.GetCategoryName(posting.Level) + " w=" + posting.Slot + " tier=" + tier.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " lang=" + languageWeight.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " idf=" + idf.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " c=" + contribution.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + ((posting.IsHidden == true) ? " secondary(pending)" : ""));
                            }
                            // Hidden postings are deferred because their neighbour cells must be
                            // final before they can be judged.
                            if (posting.IsHidden) {
                                PendingSecondaryHit hit = default(PendingSecondaryHit);
                                hit.EntryIndex = posting.Index;
                                hit.TokenIndex = tokenIndex;
                                hit.RowId = posting.Height;
                                hit.Contribution = contribution;
                                hit.MatchesLanguage = matchesLanguage;
                                hit.RawScore = rawScore;
                                pendingSecondaryHits.Add(hit);
                            }
                            else {
                                // Each cell keeps its largest contribution, along with that same
                                // posting's row, language flag and raw score.
                                int slot = posting.Index * bufferRows + tokenIndex;
                                if (contribution > scores[slot]) {
                                    scores[slot] = contribution;
                                    rows[slot] = posting.Height;
                                    matched[slot] = matchesLanguage;
                                    weights[slot] = rawScore;
                                }
                            }
                        }
                    }
                }
            }
        }

        // A pending hit is kept only if the previous or next token has a positive cell on the same
        // row. Resolved hits are written as the loop goes, so an earlier resolved hit can be the
        // neighbour that resolves a later one.
        for (int j = 0; j < pendingSecondaryHits.Count; j++) {
            PendingSecondaryHit pending = pendingSecondaryHits[j];
            int cell = pending.EntryIndex * bufferRows + pending.TokenIndex;
            bool resolved = false;
            if (0 < pending.TokenIndex) {
                int previous = cell - 1;
                if (0f < scores[previous] && rows[previous] == pending.RowId) {
                    resolved = true;
                }
            }
            if (!resolved && pending.TokenIndex < tokenCount - 1) {
                int next = cell + 1;
                if (0f < scores[next] && rows[next] == pending.RowId) {
                    resolved = true;
                }
            }
            if (logDetails) {
                GameUtils.LogDebugIfEnabledFlag("  secondary aind " + pending.EntryIndex + " token[" + pending.TokenIndex + "] row '" + storyRows[pending.RowId].Id + "' c=" + pending.Contribution.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + ((resolved == true) ? " resolved" : " dropped (no same-row neighbour)"));
            }
            if (resolved && pending.Contribution > scores[cell]) {
                scores[cell] = pending.Contribution;
                rows[cell] = pending.RowId;
                matched[cell] = pending.MatchesLanguage;
                weights[cell] = pending.RawScore;
            }
        }

        float idfTotal = 0f;
        for (int j = 0; j < tokenCount; j++) {
            idfTotal += tokenIdfs[j];
        }
        // Guards the division when every token idf is zero.
        if (idfTotal <= 0f) {
            idfTotal = 1f;
        }
        float topScore = 0f;
        for (int j = 0; j < candidates.Count; j++) {
            int storyIndex = candidates[j];
            if (storyIndex < 0 || storyIndex > maxAind || !used[storyIndex]) {
                continue;
            }
            // Clearing used means a story listed twice among the candidates is scored only once.
            used[storyIndex] = false;
            float scoreSum = 0f;
            float matchedIdf = 0f;
            int hits = 0;
            int languageHits = 0;
            bool adjacent = false;
            float weightedRaw = 0f;
            int baseSlot = storyIndex * bufferRows;
            for (int tokenIndex = 0; tokenIndex < tokenCount; tokenIndex++) {
                int cell = baseSlot + tokenIndex;
                if (scores[cell] <= 0f) {
                    continue;
                }
                scoreSum += scores[cell];
                matchedIdf += tokenIdfs[tokenIndex];
                weightedRaw += weights[cell] * tokenIdfs[tokenIndex];
                hits++;
                if (matched[cell]) {
                    languageHits++;
                }
                // Adjacency means two consecutive tokens whose best postings lie on the same row.
                if (0 < tokenIndex && 0f < scores[cell - 1] && rows[cell - 1] == rows[cell]) {
                    adjacent = true;
                }
            }
            if (hits == 0) {
                continue;
            }
            // Example: scoreSum 1.2, matchedIdf 2, idfTotal 3 gives 1.2 * (0.5 + 0.5 * 0.667) =
            // 1.0. With adjacency and two hits it becomes 1.15.
            float score = scoreSum * (CoverageBlend + (1f - CoverageBlend) * matchedIdf / idfTotal);
            if (adjacent && hits >= 2) {
                score *= ProximityBoost;
            }
            SpriteLayout result = default(SpriteLayout);
            result.Id = storyIndex;
            // Layer holds hits, Order holds language hits, OffsetX is the idf-weighted raw score
            // and OffsetY the sort key. ChildIndices gives each token's row, or -1 where the token
            // missed.
            result.Duration = score;
            result.Layer = hits;
            result.Order = languageHits;
            result.OffsetX = weightedRaw / idfTotal;
            result.OffsetY = result.OffsetX * score;
            result.ChildIndices = new int[tokenCount];
            for (int tokenIndex = 0; tokenIndex < tokenCount; tokenIndex++) {
                int cell = baseSlot + tokenIndex;
                result.ChildIndices[tokenIndex] = ((scores[cell] > 0f) ? rows[cell] : (-1));
            }
            results.Add(result);
            if (score > topScore) {
                topScore = score;
            }
        }

        if (topScore < MinTopScore) {
            if (logDetails) {
                GameUtils.LogDebugIfEnabledFlag("  top " + topScore.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " < MIN_TOP - no results (" + results.Count + " scored)");
            }
            results.Clear();
            return;
        }

        // The cut depends only on the top score. Kept results are compacted in place and keep
        // their order.
        float cut = 0.5f * topScore;
        if (cut > ResultCutCap) {
            cut = ResultCutCap;
        }
        if (cut < ResultCutFloorRatio * topScore) {
            cut = ResultCutFloorRatio * topScore;
        }
        int kept = 0;
        for (int j = 0; j < results.Count; j++) {
            if (results[j].Duration >= cut) {
                results[kept] = results[j];
                kept++;
            }
        }
        if (kept < results.Count) {
            results.RemoveRange(kept, results.Count - kept);
        }

        SortResults(results);
        if (logDetails) {
            GameUtils.LogDebugIfEnabledFlag("  top " + topScore.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " cut " + cut.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " results " + results.Count);
            for (int j = 0; j < results.Count; j++) {
                SpriteLayout ranked = results[j];
                GameUtils.LogDebugIfEnabledFlag("    #" + (j + 1) + " aind " + ranked.Id + " score " + ranked.Duration.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " order " + ranked.OffsetY.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " hits " + ranked.Layer + " uiHits " + ranked.Order);
            }
        }
    }

    /// <summary>
    /// Holds one hidden posting's values until neighbour checks can run. Its fields mirror the four
    /// buffer cells.
    /// </summary>
    private struct PendingSecondaryHit {
        public int EntryIndex;
        public int TokenIndex;
        public ushort RowId;
        public float Contribution;
        public bool MatchesLanguage;
        public float RawScore;
    }

    /// <summary>
    /// Kind is 0 for exact, 1 for prefix and 2 for fuzzy.
    /// </summary>
    private struct TermMatch {
        public SaveData Term;
        public float Tier;
        public int Kind;
    }

    /// <summary>
    /// Length is the folded length, which for fallback tokens equals Key's length. Folded and
    /// ShortKey are null for fallback tokens.
    /// </summary>
    private struct QueryToken {
        public string Raw;
        public string Key;
        public string Folded;
        public string ShortKey;
        public int Length;
        public bool IsNumeric;
    }
}
