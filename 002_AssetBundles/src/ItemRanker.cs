/*
 * Options are ranked deterministically into at most 40 entries. BuildRanking filters and
 * deduplicates each option's values, scores fit and capacity, and turns fit into a percentile
 * among the candidates. It adds two seeded hash terms so ties break the same way on every run,
 * then sorts by that rank. Entries are then drawn greedily. An entry is deferred when its values
 * or dominant kind repeat one of the last two picks, every fifth slot prefers a low-percentile
 * entry, and each value is used at most three times. The helpers share the usage dictionary and
 * the picked list that BuildRanking passes down.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Deterministic ranking of options: weighted scoring, FNV-1a based hashing
/// and ordering that avoids repeating recently used values or groups.
/// </summary>
public static class ItemRanker
{
    public const int MinChainLength = 1;
    public const int RecentWindowSize = 3;
    public const int TopPickCount = 3;
    public const int RefreshEvery = 5;
    /// <summary>
    /// Caps the number of entries BuildRanking's loop can return.
    /// </summary>
    public const int MaxResults = 40;
    public const int ExclusionWindow = 2;

    private const float RankWeight = 0.5f;
    private const float CapacityWeight = 0.2f;
    private const float PrimaryHashWeight = 0.25f;
    private const float SecondaryHashWeight = 0.05f;
    private const float LowRankThreshold = 0.3f;
    private const float ScoreQuantization = 0.0001f;
    private const int MaxUsesPerValue = 3;

    public const int RepeatLookback = 2;
    public const float BaseScale = 1f;
    public const float SoftCap = 0.3f;
    public const float MidWeight = 0.15f;
    public const float SmallWeight = 0.05f;

    private const float PrimaryKindWeight = 0.7f;
    private const float SecondaryKindWeight = 0.2f;
    private const float OtherKindWeight = 0.1f;
    private const float KindScoreWeight = 0.7f;
    private const float IdsWeight = 0.25f;
    private const float TagsWeight = 0.25f;
    private const float OffsetsPenalty = 0.2f;

    /// <summary>
    /// The result is 0.7 times the mean kind score, plus 0.25 times the share of values in Ids but
    /// not Offsets, plus 0.25 times the share in Tags, minus 0.2 times the share in Offsets,
    /// clamped to [0,1]. Example: three values with mean kind score 0.6, one id-only, one tagged
    /// and one in Offsets give 0.42 + 0.083 + 0.083 - 0.067 = 0.52.
    /// </summary>
    private static float ComputeFitScore(
        List<int> values,
        AvatarPartData data,
        System.Func<int, List<StoryFilter>> getKinds)
    {
        float kindScoreSum = 0f;
        int idOnlyHits = 0;
        int offsetHits = 0;
        int tagHits = 0;
        for (int i = 0; i < values.Count; i++) {
            kindScoreSum += KindScore(values[i], data, getKinds);
            bool inOffsets = data.Offsets.Contains(values[i]);
            bool inIds = data.Ids.Contains(values[i]);
            bool inTags = data.Tags.Contains(values[i]);
            if (!inOffsets && inIds) {
                idOnlyHits++;
            }
            if (inOffsets) {
                offsetHits++;
            }
            if (inTags) {
                tagHits++;
            }
        }
        // BuildRanking only calls this with at least one value, so count is never zero here.
        float count = values.Count;
        return Mathf.Clamp01(0.7f * (kindScoreSum / count) + 0.25f * (idOnlyHits / count) + 0.25f * (tagHits / count) - 0.2f * (offsetHits / count));
    }

    /// <summary>
    /// True when the dominant kind of the values equals that of one of the last picked entries.
    /// </summary>
    private static bool SharesRecentGroup(
        List<int> values,
        List<LobbyEntry> picked,
        int lookback,
        System.Func<int, List<StoryFilter>> getKinds)
    {
        // If none of the values has a kind, there is no group to repeat and the check passes.
        int kind = DominantKind(values, getKinds);
        if (kind < 0) {
            return false;
        }
        // Only the last lookback picks are compared; with one pick and lookback 2, start clamps to
        // 0.
        int start = picked.Count - lookback;
        if (start < 0) {
            start = 0;
        }
        for (int i = start; i < picked.Count; i++) {
            if (picked[i].Kind == kind) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// First (up to three) values of the entry that have been used fewer than three times.
    /// </summary>
    private static List<int> TakeAvailableValues(LobbyEntry entry, Dictionary<int, int> usage)
    {
        List<int> list = new List<int>();
        // Values are scanned in the entry's stored order, which BuildRanking sorts by descending
        // value score, so the best-scoring values still under the cap are kept first.
        for (int i = 0; i < entry.Tags.Count; i++) {
            int value = entry.Tags[i];
            int used = 0;
            usage.TryGetValue(value, out used);
            // A value already used three times is skipped, and the list stops at three, so one
            // pick spends at most three values.
            if (used < 3) {
                list.Add(value);
                if (list.Count >= 3) {
                    break;
                }
            }
        }
        return list;
    }

    public static uint HashString(string text)
    {
        return Fnv1aHash(0u, 0, text);
    }

    /// <summary>
    /// Deterministic pseudo-random value in [0,1).
    /// </summary>
    public static float HashToUnit(uint seed, int salt, string text)
    {
        // This keeps the low 24 bits and divides by 2^24, so the result lies in [0,1) and every
        // step is exact in a float; for example, bits 8388608 give 0.5.
        uint bits = (uint)((int)(Fnv1aHash(seed, salt, text) & 16777215u));
        return (float)bits / 1.6777216E+07f;
    }

    /// <summary>
    /// Most frequent first kind among the first three values, or -1.
    /// </summary>
    private static int DominantKind(List<int> values, System.Func<int, List<StoryFilter>> getKinds)
    {
        List<int> kinds = new List<int>();
        List<int> counts = new List<int>();
        // Only the first kind of each of the first three values is counted.
        for (int i = 0; i < values.Count && i < 3; i++) {
            List<StoryFilter> valueKinds = getKinds.Invoke(values[i]);
            if (valueKinds != null && valueKinds.Count != 0) {
                int kind = (int)valueKinds[0];
                int index = kinds.IndexOf(kind);
                if (index < 0) {
                    kinds.Add(kind);
                    counts.Add(1);
                } else {
                    counts[index]++;
                }
            }
        }
        int bestKind = -1;
        int bestCount = 0;
        for (int j = 0; j < kinds.Count; j++) {
            // The strict comparison keeps the kind seen first on a tie, so kinds 4 and 7 seen once
            // each give 4.
            if (counts[j] > bestCount) {
                bestKind = kinds[j];
                bestCount = counts[j];
            }
        }
        return bestKind;
    }

    /// <summary>
    /// Stable insertion sort by descending score.
    /// </summary>
    private static List<int> SortByScoreDescending(List<int> values, System.Func<int, float> getValueScore)
    {
        // The input is copied and each score is computed once, so the caller's list is untouched
        // and getValueScore runs once per value.
        List<int> list = new List<int>(values);
        List<float> scores = new List<float>();
        for (int i = 0; i < list.Count; i++) {
            scores.Add(getValueScore.Invoke(list[i]));
        }
        for (int j = 1; j < list.Count; j++) {
            int value = list[j];
            float score = scores[j];
            int k = j - 1;
            // Stopping at equal scores keeps values with the same score in their input order.
            for (; k >= 0 && scores[k] < score; k--) {
                list[k + 1] = list[k];
                scores[k + 1] = scores[k];
            }
            list[k + 1] = value;
            scores[k + 1] = score;
        }
        return list;
    }

    private static float KindScore(
        int value,
        AvatarPartData data,
        System.Func<int, List<StoryFilter>> getKinds)
    {
        // Values without kinds score zero.
        List<StoryFilter> kinds = getKinds.Invoke(value);
        if (kinds == null || kinds.Count == 0) {
            return 0f;
        }
        float sum = 0f;
        // Up to three kinds are weighted 0.7, 0.2 and 0.1 by position, each times data.Weights at
        // that kind, and kinds outside the array add nothing. For example, first and second kinds
        // with weights 1.0 and 0.5 give 0.7 + 0.1 = 0.8.
        for (int i = 0; i < kinds.Count && i < 3; i++) {
            int kind = (int)kinds[i];
            if (kind >= 0 && kind < data.Weights.Length) {
                float weight = OtherKindWeight;
                if (i == 0) {
                    weight = 0.7f;
                } else if (1 == i) {
                    weight = 0.2f;
                }
                sum += weight * data.Weights[kind];
            }
        }
        return Mathf.Clamp01(sum);
    }

    private static void SortByRankDescending(List<LobbyEntry> entries)
    {
        // This is an in-place insertion sort on Rank, highest first, and entries with equal
        // rank keep their order.
        for (int i = 1; i < entries.Count; i++) {
            LobbyEntry entry = entries[i];
            int k = i - 1;
            for (; k >= 0 && entries[k].Rank < entry.Rank; k--) {
                entries[k + 1] = entries[k];
            }
            entries[k + 1] = entry;
        }
    }

    public static uint HashIdSets(
        uint seed,
        List<int> firstIds,
        List<int> secondIds)
    {
        // Both lists are copied and sorted, so the hash ignores input order and leaves the
        // caller's lists unchanged; a null list counts as empty.
        List<int> first = new List<int>();
        if (firstIds != null) {
            first.AddRange(firstIds);
        }
        first.Sort();
        List<int> second = new List<int>();
        if (secondIds != null) {
            second.AddRange(secondIds);
        }
        second.Sort();
        // Each id ends with a comma and '|' separates the sets, so [1,2] with [] builds "1,2,|"
        // while [1] with [2] builds "1,|2,", and the two hash differently.
        StringBuilder stringBuilder = new StringBuilder();
        foreach (int id in first) {
            stringBuilder.Append(id);
            stringBuilder.Append(',');
        }
        stringBuilder.Append('|');
        foreach (int id in second) {
            stringBuilder.Append(id);
            stringBuilder.Append(',');
        }
        return Fnv1aHash(seed, 0, stringBuilder.ToString());
    }

    private static bool OverlapsRecent(
        List<int> values,
        List<LobbyEntry> picked,
        int lookback)
    {
        // Returns true as soon as any value appears among the stored values of one of the last
        // lookback picks.
        int start = picked.Count - lookback;
        if (start < 0) {
            start = 0;
        }
        for (int i = start; i < picked.Count; i++) {
            for (int j = 0; j < values.Count; j++) {
                if (picked[i].Tags.Contains(values[j])) {
                    return true;
                }
            }
        }
        return false;
    }

    public static uint Fnv1aHash(uint seed, int salt, string text)
    {
        // This is the 32-bit FNV-1a offset basis and prime. Seed and salt are folded in one byte
        // at a time from low to high, then each UTF-16 char as its low byte and then its high
        // byte. A null text hashes only the seed and salt.
        uint hash = 2166136261u;
        hash = (hash ^ (seed & 255u)) * 16777619u;
        hash = (hash ^ ((seed >> 8) & 255u)) * 16777619u;
        hash = (hash ^ ((seed >> 16) & 255u)) * 16777619u;
        hash = (hash ^ ((seed >> 24) & 255u)) * 16777619u;
        uint saltBits = (uint)salt;
        hash = (hash ^ (saltBits & 255u)) * 16777619u;
        hash = (hash ^ ((saltBits >> 8) & 255u)) * 16777619u;
        hash = (hash ^ ((saltBits >> 16) & 255u)) * 16777619u;
        hash = (hash ^ ((saltBits >> 24) & 255u)) * 16777619u;
        if (text != null) {
            for (int i = 0; i < text.Length; i++) {
                hash = (hash ^ (uint)(text[i] & '\u00ff')) * 16777619u;
                hash = (hash ^ (uint)((text[i] >> 8) & '\u00ff')) * 16777619u;
            }
        }
        return hash;
    }

    public static bool IsHighlightKind(StoryFilter kind)
    {
        // Each unsigned subtraction tests a range, so kinds 1 to 6 and 13 to 16 return true and
        // all others return false.
        if ((uint)(kind - 1) <= 5u || (uint)(kind - 13) <= 3u) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the first entry, in list order, whose values still under the cap share
    /// nothing with the last two picks and whose dominant kind differs from theirs. It returns -1
    /// if no entry passes. With lowRankOnly set, only entries flagged IsLowRank are considered.
    /// </summary>
    private static int FindPlaceable(
        List<LobbyEntry> entries,
        List<LobbyEntry> picked,
        Dictionary<int, int> usage,
        bool lowRankOnly,
        System.Func<int, List<StoryFilter>> getKinds)
    {
        for (int i = 0; i < entries.Count; i++) {
            if (lowRankOnly && !entries[i].IsLowRank) {
                continue;
            }
            List<int> values = TakeAvailableValues(entries[i], usage);
            if (!OverlapsRecent(values, picked, 2) &&
                !SharesRecentGroup(values, picked, 2, getKinds)) {
                return i;
            }
        }
        return -1;
    }

    public static List<LobbyEntry> BuildRanking(
        List<Options2> options,
        AvatarPartData data,
        System.Func<int, bool> isAllowed,
        System.Func<int, List<StoryFilter>> getKinds,
        System.Func<int, float> getValueScore)
    {
        List<LobbyEntry> result = new List<LobbyEntry>();
        try {
            // Any null argument yields an empty list.
            if (options == null || data == null || isAllowed == null || getKinds == null || getValueScore == null) {
                return result;
            }
            List<LobbyEntry> candidates = new List<LobbyEntry>();
            for (int i = 0; i < options.Count; i++) {
                Options2 option = options[i];
                if (option == null || !option.IsVisible) {
                    continue;
                }
                // When data.IsActive is set, enabled options are left out.
                if (data.IsActive && option.IsEnabled) {
                    continue;
                }
                List<int> values = new List<int>();
                for (int j = 0; j < option.Values.Count; j++) {
                    int value = option.Values[j];
                    // Duplicate and disallowed values are dropped, and the remaining values keep
                    // their first-seen order.
                    if (!values.Contains(value) && isAllowed.Invoke(value)) {
                        values.Add(value);
                    }
                }
                if (values.Count < 1) {
                    continue;
                }
                float fitScore = ComputeFitScore(values, data, getKinds);
                // Capacity is clamped to 1–9, divided by 9 and scaled by how full the three value
                // slots are. For example, capacity 6 with two values gives 6/9 × 2/3 ≈ 0.444.
                float fill = Mathf.Min(1f, values.Count / 3f);
                float capacityScore = (float)Mathf.Clamp(option.Capacity, 1, 9) / 9f * fill;
                LobbyEntry entry = new LobbyEntry();
                entry.Label = option.Title;
                entry.Tags = SortByScoreDescending(values, getValueScore);
                entry.FitScore = fitScore;
                entry.CapacityScore = capacityScore;
                entry.Kind = DominantKind(entry.Tags, getKinds);
                candidates.Add(entry);
            }
            // A zero Version falls back to Id, so the hash terms still vary between data sets.
            uint seed = data.Version;
            if (seed == 0u) {
                seed = data.Id;
            }
            List<int> quantized = new List<int>();
            for (int k = 0; k < candidates.Count; k++) {
                // Fit scores are rounded to steps of 0.0001 so that nearly equal floats tie when
                // percentiles are computed.
                quantized.Add(Mathf.RoundToInt(candidates[k].FitScore / ScoreQuantization));
            }
            for (int l = 0; l < candidates.Count; l++) {
                int lower = 0;
                int equal = 0;
                for (int m = 0; m < candidates.Count; m++) {
                    if (quantized[m] < quantized[l]) {
                        lower++;
                    } else if (quantized[m] == quantized[l]) {
                        equal++;
                    }
                }
                float percentile = 1f;
                if (candidates.Count > 1) {
                    // Ties count half, which places the candidate at the middle of its tie group.
                    // With five candidates, one lower and two equal including itself, the
                    // percentile is (1 + 0.5) / 3 ... divided by 4, giving 0.375. A lone candidate
                    // gets 1.
                    percentile = (lower + 0.5f * (equal - 1)) / (candidates.Count - 1);
                }
                candidates[l].Percentile = percentile;
                // The two salts differ, so the hash terms are independent of each other, and the
                // same seed and title always give the same values.
                float primaryHash = HashToUnit(seed, data.Index, candidates[l].Label);
                float secondaryHash = HashToUnit(seed, 100000 + data.Priority, candidates[l].Label);
                // The weights sum to 1, and every term lies in [0,1], so the rank stays within
                // [0,1].
                candidates[l].Rank = 0.5f * percentile + 0.2f * candidates[l].CapacityScore + 0.25f * primaryHash + 0.05f * secondaryHash;
                // Flags candidates in roughly the bottom 30% by fit, which the fifth-slot rule
                // prefers.
                candidates[l].IsLowRank = percentile < 0.3f;
            }
            SortByRankDescending(candidates);
            Dictionary<int, int> usage = new Dictionary<int, int>();
            List<LobbyEntry> deferred = new List<LobbyEntry>();
            // Every pass removes an entry from candidates or deferred, or moves a candidate into
            // deferred exactly once, so the loop always ends.
            while ((candidates.Count > 0 || deferred.Count > 0) && result.Count < MaxResults) {
                LobbyEntry next = null;
                // Slots 5, 10, 15 and so on first try a flagged low-rank entry, looking in
                // deferred before candidates.
                if ((result.Count + 1) % 5 == 0) {
                    int deferredIndex = FindPlaceable(deferred, result, usage, true, getKinds);
                    if (deferredIndex >= 0) {
                        next = deferred[deferredIndex];
                        deferred.RemoveAt(deferredIndex);
                    } else {
                        int candidateIndex = FindPlaceable(candidates, result, usage, true, getKinds);
                        if (candidateIndex >= 0) {
                            next = candidates[candidateIndex];
                            candidates.RemoveAt(candidateIndex);
                        }
                    }
                }
                // Otherwise the earliest deferred entry that now fits is taken.
                if (next == null) {
                    int placeableIndex = FindPlaceable(deferred, result, usage, false, getKinds);
                    if (placeableIndex >= 0) {
                        next = deferred[placeableIndex];
                        deferred.RemoveAt(placeableIndex);
                    }
                }
                // When nothing deferred fits, the top-ranked candidate is tried. If it clashes
                // with the last two picks, it moves to deferred and the loop restarts. Once
                // candidates run out, the oldest deferred entry is placed even though it clashes.
                if (next == null) {
                    if (candidates.Count <= 0) {
                        next = deferred[0];
                        deferred.RemoveAt(0);
                    } else {
                        next = candidates[0];
                        candidates.RemoveAt(0);
                        List<int> available = TakeAvailableValues(next, usage);
                        if (OverlapsRecent(available, result, 2) ||
                            SharesRecentGroup(available, result, 2, getKinds)) {
                            deferred.Add(next);
                            continue;
                        }
                    }
                }
                // Values are read again against current usage, and an entry with no value left
                // under the cap is dropped rather than added. A placed entry keeps only the values
                // it took and recomputes its dominant kind, so later overlap and group checks see
                // what was actually used.
                List<int> taken = TakeAvailableValues(next, usage);
                if (taken.Count >= 1) {
                    for (int n = 0; n < taken.Count; n++) {
                        int used = 0;
                        usage.TryGetValue(taken[n], out used);
                        usage[taken[n]] = used + 1;
                    }
                    next.Tags = taken;
                    next.Kind = DominantKind(taken, getKinds);
                    result.Add(next);
                }
            }
        } catch (System.Exception ex) {
            // After an exception is logged, the entries placed so far are still returned.
            GameUtils.LogException3(ex);
        }
        return result;
    }
}
