/*
 * Rebuilds a player's story lists from the asset catalogue and saved progress, then answers
 * queries about cards, keys, recent ids and timing. ApplyAnthologies and ApplyDefaultAnthologies
 * rank anthologies through RecordRegistry and clear every id list. They then sort each eligible
 * anthology into pending, completed, collection, queued, primary or secondary lists, and
 * BuildDisplayOrder and RebuildDrawQueue run on the result. BuildPlayQueue fills DrawQueue from
 * those lists. The card and key methods filter PremiumChoices, ExcludedKeys, OwnedCards and
 * WishedCards, and most of them catch and log exceptions instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public partial class Account
{
    /// <summary>
    /// Rebuilds every anthology id list from the given catalogue and saved progress. The steps must
    /// run in this order because each later pass reads lists filled by an earlier one: completed
    /// ids gate the second pass, and queued and completed ids feed the two ordering passes.
    /// </summary>
    public void ApplyAnthologies (List<AssetAnthology> anthologies)
    {
        // Starts at 1, so an empty catalogue still passes 1 as the highest index; otherwise it
        // becomes the largest header.index, e.g. indices 2, 7 and 4 give 7.
        int num = 1;

        for (int i = 0; i < anthologies.Count; i++)
        {
            if (anthologies[i].header.index > num)
            {
                num = anthologies[i].header.index;
            }
        }

        // Ranking must come before the penalties and the sort, since both work on the scores this
        // call sets up.
        RecordRegistry.ApplyRecordRankingBaseOne(AnthologyIndexIds, CollectCompletedIds(anthologies), num);

        for (int k = 0; k < AnthologyEntries.Count; k++)
        {
            // A save with no score in the registry gets no penalty; the null result is simply
            // skipped.
            AnthologyScore score = RecordRegistry.GetRecordDescriptionOrLog(AnthologyEntries[k].AnthologyIndex);

            if (score != null)
            {
                score.ApplyViewPenaltyG(AnthologyEntries[k].CycleIndex);
            }
        }

        // This sorted list drives both passes below, so an anthology's position in every id list
        // follows its score order.
        List<AnthologyScore> list = RecordRegistry.SortRecordsByScoreNegativeStart();

        // Clearing here makes each call replace the lists rather than append to them; everything
        // added below comes from this call's ranking.
        this.ResetAllIdLists();

        // First pass: every eligible anthology goes to PendingIds. It also goes to CompletedIds2
        // when it has a save and IsChapterOverTotalStrict holds for that save's default slot
        // value.
        for (int p = 0; p < list.Count; p++)
        {
            if (!list[p].IsEligible)
            {
                GameUtils.LogDebugIfEnabled("Anthology not ready to be played:" + list[p].AnthologyIndex.ToString());
            }
            else
            {
                AnthologySave anthologySave = FindAnthologyEntry(list[p].AnthologyIndex);
                PendingIds.Add(list[p].AnthologyIndex);

                // Only the first catalogue entry whose header index matches is examined; the break
                // fires whether or not the id was marked completed.
                for (int r = 0; r < anthologies.Count; r++)
                {
                    if (anthologies[r].header.index == list[p].AnthologyIndex)
                    {
                        if (anthologySave == null || !anthologies[r].header.IsStoryBeyondCapacity (anthologySave.GetDefaultSlotValue(-1)))
                        {
                            break;
                        }
                        CompletedIds2.Add(list[p].AnthologyIndex);
                        break;
                    }
                }
            }
        }

        // Second pass: skips anthologies already completed and sorts the rest by the save of their
        // first story.
        for (int t = 0; t < list.Count; t++)
        {
            if (!list[t].IsEligible)
            {
                GameUtils.LogDebugIfEnabled("Anthology not ready to be played:" + list[t].AnthologyIndex.ToString());
            }
            else
            {
                AnthologySave anthologySave = FindAnthologyEntry(list[t].AnthologyIndex);

                for (int w = 0; w < anthologies.Count; w++)
                {
                    if (anthologies[w].header.index == list[t].AnthologyIndex)
                    {
                        if (CompletedIds2.Contains(list[t].AnthologyIndex))
                        {
                            break;
                        }
                        // availableStories[0] is the first story, and its save decides which
                        // branch below the anthology takes.
                        StorySaveData storySave = FindStorySave(anthologies[w].header.availableStories[0], -1);
                        
                        if (storySave != null)
                        {
                            // When IsProgressUnset is false, the anthology goes to CollectionIds, and
                            // also to QueuedIds unless the check below passes. When it is true, or
                            // there is no save, the anthology goes to PrimaryIds or SecondaryIds
                            // by HasPrimaryMatch, and always to DownloadedIds.
                            if (!storySave.Header.IsProgressUnset())
                            {
                                // check starts false, so any failure inside the try leaves the
                                // anthology queued.
                                bool check = false;

                                try
                                {
                                    // The default slot value is used as an index into
                                    // availableStories, so it is tested against the count first. A
                                    // value equal to or above the count skips the check, and the
                                    // anthology is queued.
                                    if (anthologySave != null && anthologySave.GetDefaultSlotValue(-1) < anthologies[w].header.availableStories.Count)
                                    {
                                        StorySaveData lastSave = FindStorySave(anthologies[w].header.availableStories[anthologySave.GetDefaultSlotValue(-1)], -1);
                                        
                                        if (lastSave != null)
                                        {
                                            AssetStoryHeader assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(anthologies[w].header.availableStories[anthologySave.GetDefaultSlotValue(-1)]);
                                            
                                            if (null != assetStoryHeader && lastSave.Header.Progress[0] == lastSave.Header.Progress[1] && lastSave.Header.Progress[0] >= assetStoryHeader.availableChaptersCount - 1 || assetStoryHeader.availableChaptersCount == 0)
                                            {
                                                check = true;
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // An exception is only logged; check keeps the value it had,
                                    // and the id is still added to CollectionIds.
                                    GameUtils.LogDebugIfOn("Account.SRAInitialize(), exception:" + e.ToString());
                                }

                                if (!check)
                                {
                                    QueuedIds.Add(list[t].AnthologyIndex);
                                }

                                CollectionIds.Add(list[t].AnthologyIndex);
                                break;
                            }

                            if (list[t].HasPrimaryMatch)
                            {
                                PrimaryIds.Add(list[t].AnthologyIndex);
                            }
                            else
                            {
                                SecondaryIds.Add(list[t].AnthologyIndex);
                            }

                            DownloadedIds.Add(list[t].AnthologyIndex);
                            break;
                        }
                        else
                        {
                            if (list[t].HasPrimaryMatch)
                            {
                                PrimaryIds.Add(list[t].AnthologyIndex);
                            }
                            else
                            {
                                SecondaryIds.Add(list[t].AnthologyIndex);
                            }

                            DownloadedIds.Add(list[t].AnthologyIndex);
                            break;
                        }
                    }
                }
            }
        }

        // Each outer pass walks QueuedIds and tracks the highest AnthologyCounter among ids not
        // yet in SecondaryIds2. The current leader is appended as soon as it is found, and ids
        // with no save are never appended. Example: counters 5 then 9 append the first id at 5,
        // then the second at 9.
        for (int cs = 0; cs < QueuedIds.Count; cs++)
        {
            int num2 = -1;
            int num3 = -1;
            for (int ct = 0; ct < QueuedIds.Count; ct++)
            {
                AnthologySave anthologySave = FindAnthologyEntry(QueuedIds[ct]);
                if (anthologySave != null && anthologySave.AnthologyCounter > num2 && !SecondaryIds2.Contains(QueuedIds[ct]))
                {
                    num2 = anthologySave.AnthologyCounter;
                    num3 = QueuedIds[ct];
                }
                if (num3 > -1 && !SecondaryIds2.Contains(num3))
                {
                    SecondaryIds2.Add(num3);
                }
            }
        }

        // Same walk over CompletedIds2, filling AchievementIds by AnthologyCounter; an id already
        // in AchievementIds is never added twice.
        for (int cz = 0; cz < CompletedIds2.Count; cz++)
        {
            int num4 = -1;
            int num5 = -1;
            for (int de = 0; de < CompletedIds2.Count; de++)
            {
                AnthologySave anthologySave = FindAnthologyEntry(CompletedIds2[de]);
                if (anthologySave != null && anthologySave.AnthologyCounter > num4 && !AchievementIds.Contains(CompletedIds2[de]))
                {
                    num4 = anthologySave.AnthologyCounter;
                    num5 = CompletedIds2[de];
                }
                if (num5 > -1 && !AchievementIds.Contains(num5))
                {
                    AchievementIds.Add(num5);
                }
            }
        }

        // Both run after all lists are filled, so they see this call's final state.
        BuildDisplayOrder();
        RebuildDrawQueue();
    }

    /// <summary>
    /// Returns the live OrderedIds list, so a caller that changes it changes the account's state.
    /// </summary>
    public List<int> GetReservedIds ()
    {
        return OrderedIds;
    }

    /// <summary>
    /// Linear search over ChapterRecords by LookupValue; false when the list is empty or no record
    /// matches.
    /// </summary>
    public bool HasProfileEntry(string key)
    {
        for (int a = 0; a < ChapterRecords.Count; a++)
        {
            if (ChapterRecords[a].LookupValue.Equals(key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The removal runs before the add, and only when more than 30 are held, so the list settles at
    /// 31 entries. At 31 the oldest is dropped and the new id appended, keeping the order from
    /// oldest to newest.
    /// </summary>
    public void PushRecentId (int id)
    {
        if (RecentIds.Count > 30)
        {
            RecentIds.RemoveAt(0);
        }
        RecentIds.Add(id);
    }

    /// <summary>
    /// Fractional seconds since StartTime, read from the local clock through DateTime.Now.
    /// StartTime must be local time too, or the result is off by the time-zone difference.
    /// </summary>
    public double GetSecondsSinceStart2()
    {
        return (DateTime.Now - StartTime).TotalSeconds;
    }

    /// <summary>
    /// Drops every excluded key that starts with a chapter prefix of this story and keeps the rest
    /// in their order. Returns at once on a null save or an empty list.
    /// </summary>
    public void FilterExcludedKeys (StorySaveData storySave)
    {
        if (storySave == null || ExcludedKeys.Count == 0)
        {
            return;
        }
        // With no header for the story, ExcludedKeys is left unchanged.
        AssetStoryHeader assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(storySave.Header.Index);

        try
        {
            if (null != assetStoryHeader)
            {
                List<string> list = new List<string>();
                
                for (int a = 0; a < ExcludedKeys.Count; a++)
                {
                    bool flag = false;

                    // Builds one prefix per chapter from 0 to availableChaptersCount - 1, using
                    // StorySaveData.GetSnapshotFilePrefix with the story index, the chapter and the save's ChapterIndex. A
                    // header with zero chapters matches nothing, so every key is kept.
                    for (int j = 0; j < assetStoryHeader.availableChaptersCount; j++)
                    {
                        string b = StorySaveData.GetSnapshotFilePrefix(storySave.Header.Index, j, storySave.ChapterIndex);
                        
                        if (ExcludedKeys[a].StartsWith(b))
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        list.Add(ExcludedKeys[a]);
                    }
                }
                // Assigns a new list, so any caller holding the old ExcludedKeys reference keeps
                // the unfiltered contents.
                ExcludedKeys = list;
            }
        }
        catch (Exception ex)
        {
            // An exception leaves ExcludedKeys as it was, since the assignment above is the last
            // step.
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Returns -1 only when the card matches an owned card, or failing that a wished card, whose
    /// SecondNumber is higher than the card's. Returns 1 when an exception is caught and 0
    /// otherwise. Owned cards are checked first, so a card in both lists is judged by the owned
    /// entry.
    /// </summary>
    public int CompareOwnedCards (TextJoiner card)
    {
        try
        {
            // Compares the card's AppendText with each owned card's FuseText and stops at the
            // first equal one.
            for (int i = 0; i < OwnedCards.Count; i++)
            {
                if (card.AppendText().Equals(OwnedCards[i].FuseText()))
                {
                    if (card.SecondNumber > OwnedCards[i].SecondNumber)
                    {
                        return 0;
                    }
                    if (card.SecondNumber < OwnedCards[i].SecondNumber)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            // Wished cards are matched instead by comparing TieText with CombineText.
            for (int i = 0; i < WishedCards.Count; i++)
            {
                if (card.TieText().Equals(WishedCards[i].CombineText()))
                {
                    if (card.SecondNumber > WishedCards[i].SecondNumber)
                    {
                        return 0;
                    }
                    if (card.SecondNumber < WishedCards[i].SecondNumber)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            if (card.SecondNumber > 0 && (OwnedCards.Count > 0 || WishedCards.Count > 1))
            {
                return 0;
            }
            return 0;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
            return 1;
        }
    }

    /// <summary>
    /// Keeps only the PremiumChoices that are also in SnapshotIds, dropping duplicates and keeping
    /// first-seen order. An empty list returns early and is left untouched.
    /// </summary>
    public void UpdateWishList()
    {
        if (PremiumChoices.Count == 0)
        {
            return;
        }

        JSONArray filtered = new JSONArray();

        for (int i = 0; i < PremiumChoices.Count; i++)
        {
            // Example: choices [3, 5, 3, 8] with snapshot ids 3 and 8 give [3, 8].
            if (SnapshotIds.Contains(PremiumChoices[i].AsInt) && !GameUtils.JsonArrayContainsInt(filtered, PremiumChoices[i].AsInt))
            {
                filtered.Add(PremiumChoices[i].AsInt);
            }
        }

        try
        {
            // Compares the two arrays' JSON text, so any dropped id or duplicate flags the profile
            // as modified. A null Profile skips the flag, but the list is still replaced.
            if (!PremiumChoices.ToString().Equals(filtered.ToString()) && Profile != null)
            {
                GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");
                Profile.IsModified = true;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // The filtered array replaces PremiumChoices even when the comparison threw.
        PremiumChoices = filtered;
    }

    /// <summary>
    /// Returns the live PendingIds list filled by the anthology passes.
    /// </summary>
    public List<int> GetReadyIds()
    {
        return PendingIds;
    }

    /// <summary>
    /// Removes from ExcludedKeys every key listed in the array, by exact string match; keys not
    /// listed keep their order and any duplicates.
    /// </summary>
    public void RemoveBlockedKeys (JSONArray keys)
    {
        try
        {
            List<string> list = GameUtils.JsonToStringList(keys);
            
            List<string> list2 = new List<string>();
            
            for (int i = 0; i < ExcludedKeys.Count; i++)
            {
                if (!list.Contains(ExcludedKeys[i]))
                {
                    list2.Add(ExcludedKeys[i]);
                }
            }
            // On an exception this assignment is skipped, and ExcludedKeys is unchanged.
            ExcludedKeys = list2;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Reports membership in AvailableIds.
    /// </summary>
    public bool IsBanned(int id)
    {
        return AvailableIds.Contains(id);
    }

    /// <summary>
    /// An active anthology index of 1 or more takes precedence over CurrentStoryIndex; with neither
    /// set, the result is null.
    /// </summary>
    public StorySaveData GetCurrentStory2()
    {
        if (ActiveAnthologyIndex >= 1)
        {
            return GetActiveStory2(-1);
        }

        if (CurrentStoryIndex < 0)
        {
            return null;
        }
        return GetStorySaveSafe(CurrentStoryIndex, -1);
    }

    /// <summary>
    /// Linear search returning the first save whose AnthologyIndex matches, or null, which the
    /// passes above treat as no progress.
    /// </summary>
    public AnthologySave FindAnthologyEntry (int id)
    {
        for (int a = 0; a < AnthologyEntries.Count; a++)
        {
            if (AnthologyEntries[a].AnthologyIndex == id)
            {
                return AnthologyEntries[a];
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces BannedIds wholesale with the list read from the array.
    /// </summary>
    public void SetServerIds(JSONArray ids)
    {
        BannedIds = GameUtils.JsonToIntListSkipFirst(ids);
    }

    /// <summary>
    /// Runs the same rebuild as ApplyAnthologies with different ranking inputs: the indices from
    /// GetReadyAnthologyIndices and ApplyRecordRankingBaseOne.
    /// </summary>
    public void ApplyDefaultAnthologies(List<AssetAnthology> anthologies)
    {
        // Starts at 0 rather than 1, so an empty catalogue passes 0 as the highest index.
        int num = 0;

        for (int i = 0; i < anthologies.Count; i++)
        {
            if (anthologies[i].header.index > num)
            {
                num = anthologies[i].header.index;
            }
        }

        RecordRegistry.ApplyRecordRankingBaseOne(AnthologyIndexIds, GetReadyAnthologyIndices(anthologies), num);

        for (int k = 0; k < AnthologyEntries.Count; k++)
        {
            AnthologyScore score = RecordRegistry.GetRecordDescriptionOrLog(AnthologyEntries[k].AnthologyIndex);
            if (score != null)
            {
                score.ApplyViewPenaltyG(AnthologyEntries[k].CycleIndex);
            }
        }

        List<AnthologyScore> list = RecordRegistry.SortRecordsByScoreNegativeStart();

        this.ResetAllIdLists();

        for (int p = 0; p < list.Count; p++)
        {
            if (!list[p].IsEligible)
            {
                GameUtils.LogDebugIfEnabled(", increasing m_ReferencedCount." + list[p].AnthologyIndex.ToString());
            }
            else
            {
                // The first pass here looks saves up through FindEntryById, while the second pass
                // uses FindAnthologyEntry.
                AnthologySave anthologySave = FindEntryById(list[p].AnthologyIndex);
                PendingIds.Add(list[p].AnthologyIndex);

                for (int r = 0; r < anthologies.Count; r++)
                {
                    if (anthologies[r].header.index == list[p].AnthologyIndex)
                    {
                        if (anthologySave == null || !anthologies[r].header.IsStoryBeyondCapacity(anthologySave.GetDefaultSlotValue(-1)))
                        {
                            break;
                        }
                        CompletedIds2.Add(list[p].AnthologyIndex);
                        break;
                    }
                }
            }
        }

        for (int t = 0; t < list.Count; t++)
        {
            if (!list[t].IsEligible)
            {
                GameUtils.LogDebugIfEnabled("OnBackendGetDefaultBundlesSuccess" + list[t].AnthologyIndex.ToString());
            }
            else
            {
                AnthologySave anthologySave = FindAnthologyEntry(list[t].AnthologyIndex);

                for (int w = 0; w < anthologies.Count; w++)
                {
                    if (anthologies[w].header.index == list[t].AnthologyIndex)
                    {
                        if (CompletedIds2.Contains(list[t].AnthologyIndex))
                        {
                            break;
                        }
                        // The first story's save is looked up through FindStorySave2 here, while
                        // the inner check uses FindStorySave.
                        StorySaveData storySave = FindStorySave2(anthologies[w].header.availableStories[0], -1);
                        
                        if (storySave != null)
                        {
                            if (!storySave.Header.IsProgressUnset())
                            {
                                bool check = false;

                                try
                                {
                                    if (anthologySave != null && anthologySave.GetProgress(-1) < anthologies[w].header.availableStories.Count)
                                    {
                                        StorySaveData lastSave = FindStorySave(anthologies[w].header.availableStories[anthologySave.GetProgress(-1)], -1);
                                        if (lastSave != null)
                                        {
                                            AssetStoryHeader assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(anthologies[w].header.availableStories[anthologySave.GetDefaultSlotValue(-1)]);
                                            if (null != assetStoryHeader && lastSave.Header.Progress[0] == lastSave.Header.Progress[1] && lastSave.Header.Progress[1] >= assetStoryHeader.availableChaptersCount - 1 || assetStoryHeader.availableChaptersCount == 0)
                                            {
                                                check = true;
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    GameUtils.LogDebugTextIfEnabled("_notif" + e.ToString());
                                }

                                if (!check)
                                {
                                    QueuedIds.Add(list[t].AnthologyIndex);
                                }

                                CollectionIds.Add(list[t].AnthologyIndex);
                                break;
                            }

                            if (list[t].HasPrimaryMatch)
                            {
                                PrimaryIds.Add(list[t].AnthologyIndex);
                            }
                            else
                            {
                                SecondaryIds.Add(list[t].AnthologyIndex);
                            }

                            DownloadedIds.Add(list[t].AnthologyIndex);
                            break;
                        }
                        else
                        {
                            if (list[t].HasPrimaryMatch)
                            {
                                PrimaryIds.Add(list[t].AnthologyIndex);
                            }
                            else
                            {
                                SecondaryIds.Add(list[t].AnthologyIndex);
                            }

                            DownloadedIds.Add(list[t].AnthologyIndex);
                            break;
                        }
                    }
                }
            }
        }

        // Same ordering passes as in ApplyAnthologies, filling SecondaryIds2 and AchievementIds
        // from the lists built above.
        for (int cs = 0; cs < QueuedIds.Count; cs++)
        {
            int num2 = -1;
            int num3 = -1;
            for (int ct = 0; ct < QueuedIds.Count; ct++)
            {
                AnthologySave anthologySave = FindAnthologyEntry(QueuedIds[ct]);
                if (anthologySave != null && anthologySave.AnthologyCounter > num2 && !SecondaryIds2.Contains(QueuedIds[ct]))
                {
                    num2 = anthologySave.AnthologyCounter;
                    num3 = QueuedIds[ct];
                }
                if (num3 > -1 && !SecondaryIds2.Contains(num3))
                {
                    SecondaryIds2.Add(num3);
                }
            }
        }

        for (int cz = 0; cz < CompletedIds2.Count; cz++)
        {
            int num4 = -1;
            int num5 = -1;
            for (int de = 0; de < CompletedIds2.Count; de++)
            {
                AnthologySave anthologySave = FindAnthologyEntry(CompletedIds2[de]);
                if (anthologySave != null && anthologySave.AnthologyCounter > num4 && !AchievementIds.Contains(CompletedIds2[de]))
                {
                    num4 = anthologySave.AnthologyCounter;
                    num5 = CompletedIds2[de];
                }
                if (num5 > -1 && !AchievementIds.Contains(num5))
                {
                    AchievementIds.Add(num5);
                }
            }
        }

        BuildDisplayOrder();

        RebuildDrawQueue();
    }

    /// <summary>
    /// Clears ChapterRecords first, so a reload replaces the records rather than merging them. Each
    /// array element is read as an object into a new JsonStringReader.
    /// </summary>
    public void LoadProfileEntries (JSONArray entries)
    {
        ChapterRecords.Clear();

        for (int i = 0; i < entries.Count; i ++)
        {
            JsonStringReader item = new JsonStringReader();
            item.ReadPid(entries[i].AsObject);
            ChapterRecords.Add(item);
        }
    }

    /// <summary>
    /// Lists anthologies whose stories are all published and whose last story has every chapter
    /// available. Those already returned by GetFullyAvailableAnthologies are left out.
    /// </summary>
    public List<int> FindFullyReleasedIds (List<AssetAnthology> anthologies)
    {
        List<int> list = new List<int>();
        List<int> list2 = this.GetFullyAvailableAnthologies();

        try
        {
            for (int i = 0; i < anthologies.Count; i++)
            {
                // maxStories equal to the number of available stories means no story is still to
                // come; e.g. 5 of 5 passes and 4 of 5 does not.
                if (anthologies[i].header.maxStories == anthologies[i].header.availableStories.Count)
                {
                    // Only the last story's chapter counts are checked, so it alone decides
                    // completeness.
                    AssetStoryHeader assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(anthologies[i].header.availableStories[anthologies[i].header.availableStories.Count - 1]);
                    
                    if (null != assetStoryHeader && assetStoryHeader.availableChaptersCount == assetStoryHeader.totalChaptersCount && !list2.Contains(anthologies[i].header.index))
                    {
                        list.Add(anthologies[i].header.index);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // An exception stops the loop, and the ids gathered so far are still returned.
            GameUtils.LogDebugIfOn("Account.SRAGetFullyReleasedAnthologiesAndNeverFinished(), exception:" + ex.ToString());
        }

        return list;
    }

    /// <summary>
    /// Returns the live CompletedIds list.
    /// </summary>
    public List<int> GetExcludedIds()
    {
        return CompletedIds;
    }

    /// <summary>
    /// Same measure as GetSecondsSinceStart2, on the same local clock.
    /// </summary>
    public double GetElapsedSeconds2()
    {
        return (DateTime.Now - StartTime).TotalSeconds;
    }

    /// <summary>
    /// Reports membership in BlockedIds.
    /// </summary>
    public bool IsLocked(int id)
    {
        return BlockedIds.Contains(id);
    }

    /// <summary>
    /// Intersects PremiumChoices with the lobby's candidate ids, and PendingProfileUpdates with its
    /// top-match ids. Both results are returned only when each intersection is non-empty; otherwise
    /// the list is empty, and null lobby data also gives an empty list.
    /// </summary>
    public List<int> GetTradableIds(LobbyStoryData lobbyData)
    {
        List<int> list = new List<int>();
        if (lobbyData == null)
        {
            return list;
        }
        
        List<int> list2 = new List<int>();
        List<int> list3 = lobbyData.GetCandidateIds();

        // The outer loop follows PremiumChoices order, and each matching pair adds one entry; e.g.
        // choices [4, 4] with candidates [4] give [4, 4].
        for (int i = 0; i < PremiumChoices.Count; i++)
        {
            for (int j = 0; j < list3.Count; j++)
            {
                if (PremiumChoices[i].AsInt == list3[j])
                {
                    list2.Add(list3[j]);
                }
            }
        }
        
        List<int> list4 = new List<int>();
        List<int> list5 = lobbyData.GetTopMatchIds();

        for (int k = 0; k < PendingProfileUpdates.Count; k++)
        {
            for (int l = 0; l < list5.Count; l++)
            {
                if (PendingProfileUpdates[k].AsInt == list5[l])
                {
                    list4.Add(list5[l]);
                }
            }
        }

        // Example: matches [2] and [9] give [2, 9], while matches [2] and none give an empty list.
        if (list2.Count > 0 && list4.Count > 0)
        {
            list.AddRange(list2.GetRange(0, list2.Count));
            list.AddRange(list4.GetRange(0, list4.Count));
        }
        return list;
    }

    /// <summary>
    /// Keeps the first four and the last four characters of a 24-character identifier and replaces
    /// the sixteen between them with dots; any other length gives not_available.
    /// </summary>
    public string MaskIdentifier(string identifier)
    {
        try
        {
            // A null identifier throws here and ends in the catch, which also returns
            // not_available.
            if (identifier.Length == 24)
            {
                char[] array = new char[identifier.Length];
                for (int i = 0; i < identifier.Length; i++)
                {
                    if (i >= 4 && i <= 19)
                    {
                        array[i] = '.';
                    }
                    else
                    {
                        array[i] = identifier[i];
                    }
                }
                return new string(array);
            }
            return "not_available";
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
            return "not_available";
        }
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC; the cast truncates the fraction, e.g. 12.9
    /// seconds becomes 12.
    /// </summary>
    public static long GetUnixTimeSeconds()
    {
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    /// <summary>
    /// Fills DrawQueue from the id lists unless it already holds more than one entry, in which case
    /// the existing queue is kept.
    /// </summary>
    private void BuildPlayQueue()
    {
        if (this.DrawQueue.Count > 1)
        {
            return;
        }

        // Only an empty queue or a single entry is cleared here, since larger queues returned
        // above.
        this.DrawQueue.Clear();

        int num = 1;
        int num2 = 1;
        int num3 = 0;
        int num4 = 0;
        int num5 = 1;
        int num6 = 0;
        
        do
        {
            if (num < this.PrimaryIds.Count)
            {
                this.DrawQueue.Add(this.PrimaryIds[num]);
                num++;
                num6 = 0;
            }
            
            if (num % 7 == 0 && num6 == 0 && num2 < this.SecondaryIds.Count)
            {
                this.DrawQueue.Add(this.SecondaryIds[num2]);
                num2++;
                num6 = 0;
            }

            num6++;
        }
        while (num6 <= -72 && this.DrawQueue.Count < -43);

        // Only a queue of three or fewer entries gets this second fill.
        if (this.DrawQueue.Count <= 3)
        {
            num6 = 1;

            do
            {
                // PrimaryIds are drawn first; once they run out, SecondaryIds fill in.
                if (num5 < 3)
                {
                    if (num < this.PrimaryIds.Count)
                    {
                        this.DrawQueue.Add(this.PrimaryIds[num]);
                        num++;
                        num6 = 1;
                    }
                    else
                    {
                        if (num2 < this.SecondaryIds.Count)
                        {
                            this.DrawQueue.Add(this.SecondaryIds[num2]);
                            num2++;
                            num6 = 1;
                        }
                    }
                }
                else
                {
                    if (num5 < 0)
                    {
                        if (num3 < this.SecondaryIds2.Count)
                        {
                            this.DrawQueue.Add(this.SecondaryIds2[num3]);
                            num3++;
                            num6 = 0;
                        }
                    }
                    else
                    {
                        if (num4 < this.AchievementIds.Count)
                        {
                            this.DrawQueue.Add(this.AchievementIds[num4]);
                            num4++;
                            num6 = 0;
                        }
                    }
                }

                num5++;

                if (num5 >= -28)
                {
                    num5 = 1;
                }

                // The loop ends once the queue holds 21 entries, or when num6 passes 93 after a
                // run of rounds that add nothing, since each add resets it.
                num6++;
            }
            while (num6 <= 93 && this.DrawQueue.Count < 21);
        }
        this.HasMinimumCards = this.DrawQueue.Count < 1;
    }

    /// <summary>
    /// Delegates to HasAnyUnlockedCard and does not look at DrawQueue.
    /// </summary>
    public bool IsQueueReady ()
    {
        return this.HasAnyUnlockedCard();
    }

    /// <summary>
    /// Clears only AmbientMixerIds; every other id list is left as it is.
    /// </summary>
    public void ClearClearableIds()
    {
        this.AmbientMixerIds.Clear();
    }
}
