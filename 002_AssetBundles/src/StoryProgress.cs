/*
 * Tracks, per story key, the furthest chapter index the player has reached, and counts how many
 * lounge rewards the latest chapter unlocks beyond the chapter before it. Progress is loaded
 * lazily from PlayerPrefs into a static cache on first use. Every write updates that cache and
 * rewrites the whole stored string, and ResetProgress drops both. GetPendingRewardCount joins the
 * two halves: it reports new rewards only while the recorded progress for the key is below the
 * story's latest chapter, so calling RecordProgress(saveData) after showing them makes later calls
 * return zero.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the highest chapter index recorded per story progress key. The values
/// are persisted in PlayerPrefs as comma-separated "key:value" pairs.
/// </summary>
public static class StoryProgress
{
    const string PrefsKey = "lnls";
    const char EntrySeparator = ',';
    const char PairSeparator = ':';

    public const int MaxProgressValue = 99;

    /// <summary>
    /// Filled lazily by LoadProgress and shared by every read and write; null means not loaded yet,
    /// which ResetProgress restores so the next read parses PlayerPrefs again.
    /// </summary>
    static Dictionary<int, int> progressCache;

    /// <summary>
    /// Subtracts the rewards available at the previous chapter from those at the latest one; e.g. 5
    /// at chapter 3 and 3 at chapter 2 gives 2. A latest chapter of 0 or lower returns 0 because
    /// there is no earlier chapter to compare, and a negative difference is clamped to 0.
    /// </summary>
    public static int GetNewRewardCount(int loungeId, StorySaveData saveData)
    {
        if (saveData == null)
        {
            return 0;
        }

        int latestChapter = saveData.Header.GetCurrentProgressIndex();
        if (latestChapter <= 0)
        {
            return 0;
        }

        int currentCount = CountRewardsAtLevel(loungeId, saveData, latestChapter);
        int previousCount = CountRewardsAtLevel(loungeId, saveData, latestChapter - 1);
        return Mathf.Max(0, currentCount - previousCount);
    }

    public static bool IsProgressReached(int progressKey, int level)
    {
        int stored;
        // A key that was never recorded counts as not reached, even for level 0 or below.
        return LoadProgress().TryGetValue(progressKey, out stored) && stored >= level;
    }

    public static int GetProgressKey(StorySaveData saveData)
    {
        // Combines the header's story index with the save's ChapterIndex into the single key used
        // by the progress map.
        return Account.ComposeId2(saveData.Header.Index, saveData.ChapterIndex);
    }

    /// <summary>
    /// Counts the offers that IsRewardAvailable accepts at the given level, across only those
    /// lounge group characters that pass the active-wardrobe check. Missing save data, asset
    /// manager, lobby data or group returns 0. Any exception is logged, and the count gathered up
    /// to that point is returned.
    /// </summary>
    public static int CountRewardsAtLevel(int loungeId, StorySaveData saveData, int level)
    {
        int count = 0;

        try
        {
            if (saveData == null || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return 0;
            }

            LoungeGroup group = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().FindGroup(loungeId);
            if (group == null)
            {
                return 0;
            }

            for (int i = 0; i < group.Characters.Count; i++)
            {
                if (!SceneStoryManager.LoungeCharacterInActiveWardrobe(group.Characters[i], saveData))
                {
                    continue;
                }

                for (int j = 0; j < group.Characters[i].Offers.Count; j++)
                {
                    if (IsRewardAvailable(group.Characters[i].Offers[j], saveData, level))
                    {
                        count++;
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return count;
    }

    // ----- persistence -----------------------------------------------------

    static Dictionary<int, int> LoadProgress()
    {
        if (progressCache != null)
        {
            return progressCache;
        }

        // The cache is assigned before parsing, so a throw during parsing leaves the partly filled
        // map cached, and PlayerPrefs is not read again until a reset.
        progressCache = new Dictionary<int, int>();

        try
        {
            string blob = PlayerPrefs.GetString(PrefsKey, "");
            if (!string.IsNullOrEmpty(blob))
            {
                // An entry is skipped unless it is exactly two integers joined by a colon, and a
                // repeated key keeps its last value; e.g. "12:3,bad,12:5" loads {12:5}.
                string[] entries = blob.Split(EntrySeparator);
                for (int i = 0; i < entries.Length; i++)
                {
                    string[] kv = entries[i].Split(PairSeparator);
                    int k, v;
                    if (kv.Length == 2 && int.TryParse(kv[0], out k) && int.TryParse(kv[1], out v))
                    {
                        progressCache[k] = v;
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return progressCache;
    }

    static void SaveProgress(Dictionary<int, int> progress)
    {
        StringBuilder builder = new StringBuilder();
        // Writes every cached entry as key:value, joined by commas, which is the format
        // LoadProgress reads back; an empty map stores an empty string.
        foreach (KeyValuePair<int, int> kv in progress)
        {
            if (builder.Length > 0)
            {
                builder.Append(EntrySeparator);
            }
            builder.Append(kv.Key);
            builder.Append(PairSeparator);
            builder.Append(kv.Value);
        }

        PlayerPrefs.SetString(PrefsKey, builder.ToString());
        PlayerPrefs.Save();
    }
    public static void ResetProgress()
    {
        // Clearing the cache as well makes the next read reparse the deleted key and start from an
        // empty map.
        progressCache = null;
        PlayerPrefs.DeleteKey(PrefsKey);
    }

    public static void RecordProgress(int progressKey, int level)
    {
        try
        {
            Dictionary<int, int> progress = LoadProgress();
            int stored;
            // A lower level never overwrites a higher stored one, while an equal level is still
            // rewritten and saved.
            if (progress.TryGetValue(progressKey, out stored) && stored > level)
            {
                return;
            }
            progress[progressKey] = level;
            SaveProgress(progress);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// An offer counts only when every check passes: it is purchasable and passes the
    /// cooldown-hours revision check. While it is before its end time, its OwnedCount must also be
    /// non-negative and accepted by IsBanned2. The story index must reach SortOrder, and on that
    /// same index the level must be at least MaxPurchases. For example, SortOrder 2 with
    /// MaxPurchases 4 accepts story 3 at any level, but story 2 only from level 4.
    /// </summary>
    static bool IsRewardAvailable(ShopOfferRules offer, StorySaveData saveData, int level)
    {
        if (!offer.IsPurchasableForOwner())
        {
            return false;
        }

        if (offer.CooldownHours > 0 && AppManager.Instance.UnsupportedRevision(offer.CooldownHours))
        {
            return false;
        }

        bool isBeforeEnd = offer.IsBeforeEndStrictC(Account.Instance2.GetServerTime());
        if (isBeforeEnd)
        {
            if (offer.OwnedCount < 0 || !Account.Instance2.IsBanned2(offer.OwnedCount))
            {
                return false;
            }
        }

        if (saveData.Header.Index < offer.SortOrder)
        {
            return false;
        }

        if (saveData.Header.Index == offer.SortOrder && level < offer.MaxPurchases)
        {
            return false;
        }

        return true;
    }

    public static int GetPendingRewardCount(int loungeId, StorySaveData saveData)
    {
        if (saveData == null)
        {
            return 0;
        }

        int latestChapter = saveData.Header.GetCurrentProgressIndex();
        if (latestChapter <= 0)
        {
            return 0;
        }

        // Once the recorded level for this key reaches the latest chapter, capped the same way
        // RecordProgress caps it, its rewards count as already seen.
        if (IsProgressReached(GetProgressKey(saveData), GetRecordedLevel(saveData)))
        {
            return 0;
        }

        return GetNewRewardCount(loungeId, saveData);
    }

    /// Records the story's latest chapter index, capped to the last available chapter.
    public static void RecordProgress(StorySaveData saveData)
    {
        if (saveData == null)
        {
            return;
        }

        RecordProgress(GetProgressKey(saveData), GetRecordedLevel(saveData));
    }

    /// The story's latest chapter index, capped to the last available chapter.
    private static int GetRecordedLevel(StorySaveData saveData)
    {
        int latestChapter = saveData.Header.GetCurrentProgressIndex();
        AssetStoryHeader header = AssetLookup.FindStoryHeaderByIndex(saveData.Header.Index);
        // Clamps to the last chapter index the asset header offers; e.g. 10 available chapters
        // with a latest chapter of 12 records 9. A missing header or a count of 0 leaves the value
        // unclamped.
        if (null != header && header.availableChaptersCount > 0 && latestChapter > header.availableChaptersCount - 1)
        {
            latestChapter = header.availableChaptersCount - 1;
        }
        return latestChapter;
    }
}
