/*
 * Keeps the player's account state: which stories to offer next, recent and favourite plays,
 * progress bit flags, scores, save slots, game-pass ownership and community story entries from the
 * server. RebuildDrawQueue fills DrawQueue from the PrimaryIds, SecondaryIds, SecondaryIds2 and
 * AchievementIds pools. DrawNextIds then pops the front of DrawQueue and pairs it with recent
 * draws or upcoming entries. The queue is refilled only after it empties. Per-anthology
 * AnthologySave records are shared by the draw, favourite and ownership checks, and
 * GetOrCreateRecord adds a record the first time an index is seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public partial class Account
{
    public void ApplyPrimarySnapshots(JSONArray snapshots)
    {
        // The id list is replaced outright rather than merged, and the wish list is then
        // recomputed from it.
        SnapshotIds = GameUtils.JsonToIntList(snapshots);

        UpdateWishList();
    }

    /// <summary>
    /// Scans every chapter list, not only the active slot, for a header with this anthology index
    /// that reports the level.
    /// </summary>
    public bool HasAssetLevel(int storyId, int level)
    {
        for (int i = 0; i < ChapterLists.Length; i++)
        {
            for (int j = 0; j < ChapterLists[i].Count; j++)
            {
                if (ChapterLists[i][j].Header.Index == storyId && ChapterLists[i][j].Header.CachedChoiceMatches(level))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps only favourited records (Favorite above zero) whose anthology also appears among the
    /// non-null assets; the break stops a record being added twice when several assets share its
    /// index.
    /// </summary>
    public List<int> GetLoadedAssetIds(List<AssetAnthology> anthologyAssets)
    {
        List<int> result = new List<int>();

        for (int i = 0; i < AnthologyEntries.Count; i++)
        {
            if (AnthologyEntries[i].Favorite > 0)
            {
                for (int j = 0; j < anthologyAssets.Count; j++)
                {
                    if (null != anthologyAssets[j] && anthologyAssets[j].header.index == AnthologyEntries[i].AnthologyIndex)
                    {
                        result.Add(AnthologyEntries[i].AnthologyIndex);

                        break;
                    }
                }
            }
        }

        return result;
    }

    public bool ContainsUserProfile(LanguageCode language)
    {
        foreach (LobbyStoryData profile in Anthologies)
        {
            if (profile.Language == language)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Refills only once the queue is empty. The first pass takes primaries and slips in one
    /// secondary after every fourth primary, giving P0 P1 P2 P3 S0 P4 … up to 12 entries. n counts
    /// passes since the last add, so the loop ends after MaxIterations idle passes.
    /// </summary>
    private void RebuildDrawQueue()
    {
        if (DrawQueue.Count > 0)
        {
            return;
        }

        DrawQueue.Clear();

        int i = 0;
        int j = 0;
        int k = 0;
        int l = 0;
        int m = 0;
        int n = 0;

        do
        {
            if (i < PrimaryIds.Count)
            {
                DrawQueue.Add(PrimaryIds[i]);

                i += 1;

                n = 0;
            }

            // n is 0 here only when a primary was just added, or on the very first pass. With an
            // empty primary pool, at most one secondary is taken in this phase.
            if (i % 4 == 0 && n == 0 && j < SecondaryIds.Count)
            {
                DrawQueue.Add(SecondaryIds[j]);

                j += 1;

                n = 0;
            }

            n += 1;
        }
        while (n <= MaxIterations && DrawQueue.Count < 12);

        // The backfill runs only when the first pass gave six or fewer entries. k cycles through
        // its steps: steps 0 to 4 take a primary, falling back to a secondary; steps 5 to 7 take
        // from SecondaryIds2; later steps take achievements. k wraps to 0 at MaxIterations.
        if (DrawQueue.Count <= 6)
        {
            n = 0;

            do
            {
                if (k < 5)
                {
                    if (i < PrimaryIds.Count)
                    {
                        DrawQueue.Add(PrimaryIds[i]);

                        i += 1;

                        n = 0;
                    }
                    else if (j < SecondaryIds.Count)
                    {
                        DrawQueue.Add(SecondaryIds[j]);

                        j += 1;

                        n = 0;
                    }
                }
                else if (k < 8)
                {
                    if (l < SecondaryIds2.Count)
                    {
                        DrawQueue.Add(SecondaryIds2[l]);

                        l += 1;

                        n = 0;
                    }
                }
                else if (m < AchievementIds.Count)
                {
                    DrawQueue.Add(AchievementIds[m]);

                    m += 1;

                    n = 0;
                }

                k += 1;

                if (k >= MaxIterations)
                {
                    k = 0;
                }

                n += 1;
            }
            while (n <= MaxIterations && DrawQueue.Count < 12);
        }

        // Fewer than three entries means a full set of three cards cannot be shown.
        HasMinimumCards = DrawQueue.Count >= 3;
    }

    /// <summary>
    /// Ids below 30 map to bits 0 to 29 of StoryFlagsA, 30 to 59 to StoryFlagsB (45 becomes bit
    /// 15), and the rest to StoryFlagsC from bit 0.
    /// </summary>
    public void AddProgress(int progressId)
    {
        if (progressId < 30)
        {
            GameUtils.ClearBitSimple(ref StoryFlagsA, progressId);

            return;
        }

        if (progressId < 60)
        {
            GameUtils.ClearBitSimple(ref StoryFlagsB, progressId - 30); // 30-59

            return;
        }

        GameUtils.ClearBitSimple(ref StoryFlagsC, progressId - 60); // 60-...
    }

    public bool HasValidSchedule()
    {
        return CooldownSeconds2[0] >= 0;
    }

    /// <summary>
    /// Deletes the persistent Snapshots folder; a failure is logged and swallowed, so callers
    /// continue either way.
    /// </summary>
    public void OpenSnapshots()
    {
        try
        {
            PersistentFileHelper.DeletePersistentDirRecursiveFlag("Snapshots");
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// The pending array is reset even when there is no profile, so queued updates are dropped in
    /// that case.
    /// </summary>
    public void FlushPendingProfileUpdates()
    {
        if (null != Profile && PendingProfileUpdates.Count > 0)
        {
            GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");

            Profile.IsModified = true;
        }

        PendingProfileUpdates = new JSONArray();
    }

    /// <summary>
    /// Integer division: 3004512 gives series 3.
    /// </summary>
    public static int GetSeriesFromId(int storyId)
    {
        return storyId / 1000000;
    }

    public bool IsBanned2(int mapId)
    {
        return BannedIds.Contains(mapId);
    }

    /// <summary>
    /// Linear search; when no record matches, a new one is appended and returned, so the result is
    /// never null.
    /// </summary>
    public AnthologySave GetOrCreateRecord(int anthologyIndex)
    {
        for (int i = 0; i < AnthologyEntries.Count; i++)
        {
            if (AnthologyEntries[i].AnthologyIndex == anthologyIndex)
            {
                return AnthologyEntries[i];
            }
        }

        AnthologySave record = new AnthologySave();

        record.AnthologyIndex = anthologyIndex;

        AnthologyEntries.Add(record);

        return record;
    }

    /// <summary>
    /// A recorded entry for the game-balance SKU text is enough; otherwise a game-pass registry
    /// entry counts only when its PassType is 0.
    /// </summary>
    public bool HasGamePass()
    {
        if (HasEntry(GameBalance.GetInstance().GetSsskuText(), true))
        {
            return true;
        }

        PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);

        return null != passInfo && passInfo.PassType == 0;
    }

    public void OpenCollections()
    {
        try
        {
            PersistentFileHelper.DeletePersistentDirRecursiveFlag("Collections");
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public void SetProgressFromPoints(int progressId)
    {
        if (progressId < 31)
        {
            GameUtils.ClearBit(ref StoryFlagsA, progressId);

            return;
        }

        if (progressId < 103)
        {
            GameUtils.ClearBitSimple(ref StoryFlagsB, progressId + 78);

            return;
        }

        GameUtils.ClearBit(ref StoryFlagsC, progressId + 70);
    }

    public void ClearLastPlayed()
    {
        FavoriteIds.Clear();
    }

    /// <summary>
    /// Moves the story to the newest end of both lists. RecentStoryIds keeps three and FavoriteIds
    /// keeps two. For example, recent [5,9,7] plus a play of 4 drops 5 and gives [9,7,4], while a
    /// replay of 9 gives [5,7,9].
    /// </summary>
    public void RecordPlayedId(int storyId)
    {
        // last 3 games...
        if (RecentStoryIds.Contains(storyId))
        {
            RecentStoryIds.Remove(storyId);
        }

        if (RecentStoryIds.Count >= 3)
        {
            RecentStoryIds.RemoveAt(0);
        }

        RecentStoryIds.Add(storyId);

        // last 2 games...
        if (FavoriteIds.Contains(storyId))
        {
            FavoriteIds.Remove(storyId);
        }

        if (FavoriteIds.Count >= 2)
        {
            FavoriteIds.RemoveAt(0);
        }

        FavoriteIds.Add(storyId);
    }

    /// <summary>
    /// Clearing DrawQueue and RecentDraws too means the next draw starts a fresh queue with no
    /// carried-over pair.
    /// </summary>
    public void ResetAllIdLists()
    {
        PendingIds.Clear();

        QueuedIds.Clear();

        CollectionIds.Clear();

        SecondaryIds2.Clear();

        CompletedIds2.Clear();

        AchievementIds.Clear();

        DownloadedIds.Clear();

        PrimaryIds.Clear();

        SecondaryIds.Clear();

        CompletedIds.Clear();

        OrderedIds.Clear();

        DrawQueue.Clear();

        RecentDraws.Clear();
    }

    /// <summary>
    /// A missing counters object sets all three values to -1 rather than keeping older values.
    /// </summary>
    public void LoadEventCounters(JSONObject counters)
    {
        if (null != counters)
        {
            BestScoreIndex = counters["e"].AsInt;
            HeartCount = counters["h"].AsInt;
            DrawRefreshSeconds = counters["drs"].AsInt;
        }
        else
        {
            BestScoreIndex = -1;
            HeartCount = -1;
            DrawRefreshSeconds = -1;
        }
    }

    public bool HasNoDebt()
    {
        return OverdueAmount < 0 && PendingQuestId < 1 && DiscountLevel < 0 && MinimumStock >= 1;
    }

    /// <summary>
    /// Walks the server array from last to first, skipping profiles with empty Hobbies or Hobbies
    /// already seen, so the first occurrence from the end wins. The inner try lets one malformed
    /// entry be logged without losing the rest.
    /// </summary>
    public void LoadUserProfiles(JSONArray profiles)
    {
        SeenKeys = new List<string>();

        Anthologies = new List<LobbyStoryData>();

        try
        {
            for (int i = profiles.Count - 1; i >= 0; i--)
            {
                try
                {
                    JSONObject profileJson = profiles[i].AsObject;

                    // Each entry gets a fixed "rand" value of 1 before parsing.
                    profileJson.Add("rand", new JSONNumber(Convert.ToInt32(1f)));

                    LobbyStoryData profile = new LobbyStoryData();

                    profile.LoadCompact(profileJson, Instance.Profile);

                    if (profile.Hobbies.Length > 0 && (!SeenKeys.Contains(profile.Hobbies)))
                    {
                        Anthologies.Add(profile);

                        SeenKeys.Add(profile.Hobbies);
                    }
                }
                catch (Exception e)
                {
                    GameUtils.LogException3(e);
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Returns the gain over the stored baseline, so a positive result means the score rose;
    /// Current uses the current readings and any other type uses the best-score readings.
    /// </summary>
    public int CompareSortKeys(CurrencyType2 type)
    {
        if (type == CurrencyType2.Current)
        {
            return CurrentScore.ReadCurrent() - CurrentScoreBaseline.ReadCurrent();
        }

        return BestScore.ReadFirst() - BestScoreBaseline.ReadFirst();
    }

    public void ApplySecondarySnapshots(JSONArray snapshots)
    {
        // Same as ApplyPrimarySnapshots except the first array element is skipped.
        SnapshotIds = GameUtils.JsonToIntListSkipFirst(snapshots);

        UpdateWishList();
    }

    /// <summary>
    /// Marks the slot on the existing record only; no record is created. Titles start at index 1,
    /// and each content object is written to its own persistent file keyed by the entry's id. An
    /// exception stops the loop, but files already written stay.
    /// </summary>
    public void ShareImportantTitle(int anthologyIndex, int slotIndex, JSONArray titles)
    {
        try
        {
            AnthologySave record = FindAnthologyEntry(anthologyIndex);

            if (null != record)
            {
                record.ExtraSlots[slotIndex] = 1;
            }

            for (int i = 1; i < titles.Count; i++)
            {
                JSONObject titleJson = titles[i][ServerKeys.Content].AsObject;

                string titleId = titles[i]["XXX"];

                if (null != titleJson)
                {
                    PersistentFileHelper.PublishTextToPersistent(titleJson.ToString(), "importanttitle" + titleId);
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    public bool HasPendingRewards()
    {
        return AnthologyIndexIds.Count > 0;
    }

    public void SetTimeScale(float value)
    {
        MusicVolume = value;
    }

    /// <summary>
    /// Integer division: anthology 53 lies on page 2.
    /// </summary>
    public static int GetPageFromId(int anthologyIndex)
    {
        return anthologyIndex / 26;
    }

    public bool IsFavorite(int id)
    {
        return FavoriteIds2.Contains(id);
    }

    /// <summary>
    /// Uses the anthology record's active save slot, falling back to slot 0 when the asset or
    /// record is absent or the slot is out of range. Only that one chapter list is searched.
    /// </summary>
    public bool OwnsAsset(int storyId)
    {
        int slotIndex = 0;

        AssetAnthology anthologyAsset = AssetLookup.GetAnthologyByStoryUnsafe(storyId, true);

        if (null != anthologyAsset)
        {
            AnthologySave record = FindAnthologyEntry(anthologyAsset.header.index);

            if (null != record)
            {
                slotIndex = record.ActiveSaveSlot;
            }
        }
        else
        {
            GameUtils.LogDebugIfOn("Account.DeleteStorySave(), tempAnthologyAsset is null, using default slot index.");
        }

        if (slotIndex < 0 || slotIndex > ChapterLists.Length - 1)
        {
            slotIndex = 0;

            GameUtils.LogDebugIfOn("Account.StorySavePresent(), _slotIndex out of bounds.");
        }

        for (int i = 0; i < ChapterLists[slotIndex].Count; i++)
        {
            if (ChapterLists[slotIndex][i].Header.Index == storyId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the drawn id first, followed by two companions. When nothing has been drawn yet, the
    /// story being played, or else the fallback anthology, is first removed from the queue, as long
    /// as another entry would remain.
    /// </summary>
    public List<int> DrawNextIds(int fallbackAnthologyId)
    {
        List<int> drawnIds = new List<int>();

        // Refills first when the queue is already empty, e.g. right after the lists were reset.
        RebuildDrawQueue();

        if (RecentDraws.Count == 0)
        {
            AssetAnthology anthologyAsset = null;

            if (CurrentStoryIndex >= 0)
            {
                anthologyAsset = AssetLookup.GetAnthologyByStoryUnsafe(CurrentStoryIndex, false);
            }
            else if (fallbackAnthologyId >= 0)
            {
                anthologyAsset = AssetLookup.FindAnthology(fallbackAnthologyId);
            }

            if (null != anthologyAsset && DrawQueue.Count > 1 && DrawQueue.Contains(anthologyAsset.header.index))
            {
                DrawQueue.Remove(anthologyAsset.header.index);
            }
        }

        // Only the front entry is consumed, and its record advances its cycle index; entries added
        // below as companions are read without being removed.
        if (DrawQueue.Count > 0)
        {
            drawnIds.Add(DrawQueue[0]);

            AnthologySave record = GetOrCreateRecord(DrawQueue[0]);

            record?.AdvanceCycle();

            DrawQueue.RemoveAt(0);
        }

        // With no history, the companions are the next two queued ids. With one past draw, they
        // are that draw and the queue front. Otherwise they are the last two draws, e.g. history
        // [A,B] gives [X,A,B].
        if (RecentDraws.Count == 0)
        {
            if (DrawQueue.Count >= 1)
            {
                drawnIds.Add(DrawQueue[0]);
            }

            if (DrawQueue.Count >= 2)
            {
                drawnIds.Add(DrawQueue[1]);
            }
        }
        else if (RecentDraws.Count == 1)
        {
            drawnIds.Add(RecentDraws[0]);

            if (DrawQueue.Count >= 1)
            {
                drawnIds.Add(DrawQueue[0]);
            }
        }
        else if (RecentDraws.Count >= 2)
        {
            drawnIds.Add(RecentDraws[RecentDraws.Count - 2]);

            drawnIds.Add(RecentDraws[RecentDraws.Count - 1]);
        }

        // RecentDraws is held to at most two entries, oldest first, before the new draw is
        // appended.
        if (RecentDraws.Count >= 2)
        {
            RecentDraws.RemoveAt(0);
        }

        if (drawnIds.Count > 0)
        {
            RecentDraws.Add(drawnIds[0]);
        }

        // Refills only if this draw emptied the queue.
        RebuildDrawQueue();

        return drawnIds;
    }

    public void MarkSessionCheck()
    {
        LastCheckTime = DateTime.Now;
    }

    public double GetSessionSeconds()
    {
        return (DateTime.Now - StartTime).TotalSeconds;
    }

    public bool IsCooldownExpired()
    {
        // A threshold just above zero makes tiny leftover float values count as finished.
        return CooldownSeconds < 0.001f;
    }

    /// <summary>
    /// Only non-recurrent offers are stored, each id once. At more than 103 entries the
    /// second-oldest entry is dropped, so index 0 is always kept and the list holds at most 104
    /// ids.
    /// </summary>
    public void RememberMessage(OfferRecord offer)
    {
        if (!offer.IsRecurrent && !ErrorLog.Contains(offer.LiveOfferId))
        {
            if (ErrorLog.Count > 103)
            {
                ErrorLog.RemoveAt(1);
            }

            ErrorLog.Add(offer.LiveOfferId);
        }
    }
}
