/*
 * Holds the player's account state and the operations that read and change it: unlock flags,
 * per-slot story saves, pending and excluded name lists, trading and wished card arrays, server
 * time offset and theme. Story saves are found through the active anthology index first and then
 * the current story index. Loaded JSON can have its "sto" story array split into per-slot arrays
 * before use. Saving dispatches the save event and then writes the serialized account to
 * account.json. A reset clears PlayerPrefs and the progress stores, then replaces the static
 * instance with a fresh account and saves that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public partial class Account {
    public const string SaveEventName = "OnAccountSave";
    public const string AccountFileName = "account.json";

    /// <summary>
    /// Number of save slots that ResolveSaveSlots can split stories into; slot indices 0 through 9
    /// are kept.
    /// </summary>
    public const int MaxIterations = 10;

    /// <summary>
    /// ResetAll replaces this with a fresh Account, so a reference to the previous object no longer
    /// points at the saved account after a reset.
    /// </summary>
    private static Account Instance;

    JSONObject accountJson;
    bool isLoaded;

    public const float DefaultScale = 1f;

    public bool IsSyncPending;
    public bool HasMinimumCards;
    public int CoinCount;
    public int GemCount;
    public int TicketCount;
    public int StoryFlagsA;
    public int StoryFlagsB;
    public int StoryFlagsC;
    public int RankPoints;
    public int WinCount;
    public int LossCount;
    public int DeckSlotCount;
    public int CurrentDeckIndex;
    public int StoryProgress;
    public int LastPlayedStage;
    public int DailyRewardCount;
    public int CardBackIndex;
    public int AvatarIndex;
    public int FriendCount;
    public int MessageCount;
    public int ReceivedGiftCount;
    public int SentGiftCount;
    public int ExperiencePoints;
    public BuildVariant SeasonState;
    public int SeasonPoints;
    public int SeasonRank;
    public int SeasonWins;
    public int SeasonLosses;
    public HolidayMode DailyTimer;
    public int TutorialStep;
    public int ShopRefreshCount;
    public int BattleCount;

    /// <summary>
    /// One list of story saves per chapter list; HasAnyUnlockedCard scans all of them and
    /// HasChapterEntries indexes into them.
    /// </summary>
    System.Collections.Generic.List<StorySaveData>[] ChapterLists;
    public int LoginStreak;
    /// <summary>
    /// Seconds to add to local Unix time to get server time; set by SetServerTime and read by
    /// GetCurrentServerTime.
    /// </summary>
    public long ServerTimeOffset;
    public bool IsTimeSynced;
    public int SyncAttempts;
    public bool IsTradeEnabled;
    public int MaxFriendCount;
    public int PendingRequestCount;
    public bool IsMuted;
    public int ThemeIndex;
    public bool IsSketchEnabled;
    public int SketchCount;
    public int ThumbnailCount;
    public int DuplicateCount;
    public int SlotIndex;
    public int CardLimit;
    public int CoinLimit;
    public int RefreshInterval;
    public bool IsPendingCommit;

    public LobbyStoryData PreviousStory;
    public LobbyStoryData Profile;
    public LobbyStoryData OtherUserProfile;
    public JSONObject ProfileData;

    public double GetSecondsSinceSessionStart() {
        // Uses local wall-clock time, so the result can jump if the device clock changes.
        return (DateTime.Now - LastSaveTime).TotalSeconds;
    }

    public AnthologySave GetActiveEntry() {
        // The test reads this account's ActiveAnthologyIndex, but the lookup uses Instance2's
        // indices; an index of 1 or more gets a record through GetOrCreateRecord, otherwise the
        // current story's anthology gets an entry through GetOrCreateEntry.
        if(ActiveAnthologyIndex >= 1) {
            return GetOrCreateRecord( (AssetLookup.GetAnthologyByStorySafe(Instance2.ActiveAnthologyIndex).header.index));
        } else {
            return GetOrCreateEntry( (AssetLookup.GetAnthologyByStorySafe(Instance2.CurrentStoryIndex).header.index));
        }
    }

    public System.Collections.Generic.List<int> FilterAvailableEntryIds(System.Collections.Generic.List<AssetAnthology> anthologies) {
        System.Collections.Generic.List<int> result = new System.Collections.Generic.List<int>();
        // Starts at index 1, so the first anthology entry is never returned; an entry qualifies
        // only when its Favorite value is above 1 and its anthology index matches a non-null
        // anthology in the given list.
        for (int entryIndex = 1; entryIndex < AnthologyEntries.Count; entryIndex++) {
            if (AnthologyEntries[entryIndex].Favorite > 1) {
                for (int anthologyIndex = 0; anthologyIndex < anthologies.Count; anthologyIndex++) {
                    if (null != anthologies[anthologyIndex] && anthologies[anthologyIndex].header.index == AnthologyEntries[entryIndex].AnthologyIndex) {
                        result.Add(AnthologyEntries[entryIndex].AnthologyIndex);
                        // Stops at the first match, so each qualifying entry adds its id once even
                        // if the list holds that anthology twice.
                        break;
                    }
                }
            }
        }
        return result;
    }


    public bool ContainsProfileFor(LanguageCode language) {
        // Returns true as soon as any stored profile has the given language; an empty list gives
        // false.
        foreach (LobbyStoryData story in Anthologies) {
            if (story.Language == language) {
                return true;
            }
        }
        return false;
    }

    public StorySaveData GetCurrentStory() {
        // An active anthology takes priority over the current story index; with neither set (both
        // negative) the result is null.
        if (ActiveAnthologyIndex >= 0) {
            return GetActiveStory2(-1);
        }
        if (CurrentStoryIndex < 0) {
            return null;
        }
        return GetStorySaveSafe(CurrentStoryIndex, -1);
    }

    void ResolveSaveSlots(JSONObject target) {
        GameUtils.LogDebugIfEnabledFlag("Account.ResolveSaveSlots(): Start");

        try {
            // Splitting only happens when at least one story has a save slot index above 0; if all
            // stories are in slot 0 the JSON is left untouched.
            if (target["sto"] != null) {
                JSONArray stories = target["sto"].AsArray;
                bool storiesContainSaveSlot = false;
                for (int i = 0; i < stories.Count; i++) {
                    JSONObject storyData = stories[i].AsObject;
                    int saveSlotIndex = 0;
                    if (storyData["sslind"] != null) {
                        saveSlotIndex = storyData["sslind"].AsInt;
                    }
                    if (saveSlotIndex > 0) {
                        storiesContainSaveSlot = true;
                        break;
                    }
                }
                if (!storiesContainSaveSlot) {
                    GameUtils.LogDebugIfEnabledFlag("Account.ResolveSaveSlots(): Slots sharing not needed");
                    return;
                }

                // The original array is removed first and rebuilt per slot, so empty slots get no
                // key at all.
                target.Remove("sto");
                JSONArray[] new_stories = new JSONArray[Account.MaxIterations];
                for (int j = 0; j < new_stories.Length; j++) {
					new_stories[j] = new JSONArray ();
                }

                for (int i = 0; i < stories.Count; i++) {
                    JSONObject storyData = stories[i].AsObject;
                    int saveSlotIndex = 0;
                    if (storyData["sslind"] != null) {
                        saveSlotIndex = storyData["sslind"].AsInt;
                    }
                    // Slot indices of 10 or more are logged and dropped rather than kept.
                    if (saveSlotIndex < new_stories.Length) {
                        new_stories[saveSlotIndex].Add(storyData);
                    }
                    else {
                        GameUtils.LogDebugIfOn("Account.ResolveSaveSlots(): saveSlotIndex is bigger than max slots count.");
                    }
				}

                int total_counter = 0;
                for (int j = 0; j < new_stories.Length; j++) {
                    if (new_stories[j].Count > 0) {
                        // Slot 0 goes back under "sto" and slot j under "sto" followed by j; for
                        // example stories with slots 0, 2 and 2 give "sto" with 1 entry and "sto2"
                        // with 2, and the log reports in:3, out:3.
                        if(j == 0) {
                            target.Add("sto", new_stories[j]);
                            GameUtils.LogDebugIfEnabledFlag("Account.ResolveSaveSlots(): out sto:" + new_stories[j].Count);
                        }
                        else {
                            target.Add("sto" + j, new_stories[j]);
                            GameUtils.LogDebugIfEnabledFlag("Account.ResolveSaveSlots(): out sto" + j + ":" + new_stories[j].Count);
                        }
                        total_counter += new_stories[j].Count;
                    }
                }
                GameUtils.LogDebugIfEnabledFlag("Account.ResolveSaveSlots(): in:" + stories.Count + ", out:" + total_counter);
            }
            else {
                GameUtils.LogDebugIfOn ("Account.ResolveSaveSlots(): _target is missing 'sto'");
            }
        }
        catch (Exception e) {
            GameUtils.LogException3(e);
        }
        
        GameUtils.LogDebugIfEnabledFlag("Account.ResolveSaveSlots(): End");
    }

    public void ResetAll() {
        // Clears every PlayerPrefs key and flushes to disk before the progress stores and copy
        // marker are reset.
        PlayerPrefs.DeleteAll ();
        PlayerPrefs.Save ();
        NewSkinCounter.ResetProgress ();
        global::StoryProgress.ResetProgress ();
        SaveSlotsItem.ClearCopyMarker ();
        // The fresh account is the one saved, so account.json is overwritten with default values
        // rather than with this object's data.
        Account.Instance = new Account ();
        Account.Instance.SaveAll ();
    }

    public void SaveAll() {
        // The save event is dispatched before the account is serialized, and the SketchStore hook
        // runs only after the file has been written.
        EventDispatcher.Instance.Dispatch(Account.SaveEventName, 0f);
        PersistentFileHelper.PublishTextToPersistent(ToJsonObject(true).ToString(), Account.AccountFileName);
        SketchStore.Instance.OnSaveHook();
    }

    public void SetUnlockBit(int id) {
        // Picks the flag word by id range: below 48 uses StoryFlagsA at the same bit, below 103
        // uses StoryFlagsB at id plus 11, and the rest use StoryFlagsC at id minus 126.
        if (id < 48) {
            GameUtils.SetBit(ref StoryFlagsA, id);
        } else if (id < 103) {
            GameUtils.SetBit(ref StoryFlagsB, (id - -11));
        } else {
            GameUtils.SetBit(ref StoryFlagsC, (id - 126));
        }
    }

    public bool OwnsGamePass() {
        // Owning the SKU returned by GameBalance is enough; otherwise an active gamePass entry is
        // needed whose PassType is exactly 1.
        if(!HasEntry( GameBalance.Instance.GetFpsku(), true)) {
            PassProductInfo perkData = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
            if(null == perkData || 1 != perkData.PassType) {
                return false;
            }
        }
        return true;
    }

    public void RemoveExcludedNames(JSONArray names) {
        try {
            System.Collections.Generic.List<string> removed = GameUtils.JsonToStringList(names);
            System.Collections.Generic.List<string> kept = new System.Collections.Generic.List<string>();
            // Builds a new list of keys not named in the input, keeping their order; every copy of
            // a named key is dropped.
            for (int i = 0; i < ExcludedKeys.Count; i++) {
                if (false == removed.Contains(ExcludedKeys[i])) {
                    kept.Add(ExcludedKeys[i]);
                }
            }
            // The list is only replaced after the filter finishes, so an exception leaves
            // ExcludedKeys unchanged.
            ExcludedKeys = kept;
        }
        catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }

    public void SetServerTime(long serverTime) {
        // Zero or negative times are ignored and the previous offset stays.
        if (0 >= serverTime) {
            return;
        }

        // For example a server time of 1000 with a local time of 990 stores 10, so
        // GetCurrentServerTime returns local time plus 10.
        ServerTimeOffset = serverTime - GetUnixTimeSeconds();
        IsTimeSynced = true;
    }

    public long GetCurrentServerTime() {
        return GetUnixTimeSeconds() + ServerTimeOffset;
    }

    public void ClearFavorites() {
        FavoriteIds.Clear ();
    }

    public void SetBonusIds(JSONArray ids) {
        BonusIds = GameUtils.JsonToIntListSkipFirst(ids);
    }

    public StorySaveData GetActiveStory2(int chapterIndex = -1) {
        // A negative active index logs and returns null instead of looking up a save.
        if (ActiveAnthologyIndex < 0) {
            GameUtils.LogDebugIfOn("Error. GetActiveStory(), activeStory is negative.");
            return null;
        }

        return GetStorySaveSafe(ActiveAnthologyIndex, chapterIndex);
    }

    public int GetScoreDifference(CurrencyType2 type) {
        // The default currency type compares the current score with its baseline; any other type
        // compares the best score with its baseline.
        if (type == default(CurrencyType2)) {
            return CurrentScore.Value() - CurrentScoreBaseline.Value();
        }
        return BestScore.Value() - BestScoreBaseline.Value();
    }

    public bool TryClaimNextBonus() {
        try {
            if (Profile != null && Profile.IsIndexValid()) {
                // Claims at most one bonus per call, taking the first of flags 47, 48 and 49 that
                // is not set; once all three are set it returns false.
                if (!Instance2.IsStoryFlagSet(47)) {
                    AddToBucket(47);
                } else if (!Instance2.IsStoryFlagSet(48)) {
                    AddToBucket(48);
                } else if (!Instance2.IsStoryFlagSet(49)) {
                    AddToBucket(49);
                } else {
                    return false;
                }
                return true;
            }
            return false;
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return false;
        }
    }

    public System.Collections.Generic.List<int> GetCompletedIds() {
        return CompletedIds;
    }

    public bool HasAnyPendingRequest() {
        // Each value is negative when unset; one value at 0 or more is enough for true.
        return OverdueAmount >= 0 || PendingQuestId >= 0 || DiscountLevel >= 0 || MinimumStock >= 0;
    }

    public bool HasAnyUnlockedCard() {
        try {
            for (int listIndex = 0; listIndex < ChapterLists.Length; listIndex++) {
                for (int storyIndex = 0; storyIndex < ChapterLists[listIndex].Count; storyIndex++) {
                    // Only bits 0 through 30 of each story's UnlockedCardBits are checked, and the
                    // scan stops at the first set bit in any list.
                    for (int bit = 0; bit < 31; bit++) {
                        if (GameUtils.IsBitSet(ChapterLists[listIndex][storyIndex].Header.CachedChoice, bit)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return false;
        }
    }

    public bool IsUserProfileEmpty() {
        // True only when a profile exists and its MinLevel is 0; a missing profile gives false.
        return Profile != null && Profile.MinLevel == 0;
    }

    public StorySaveData ResolveCurrentStory() {
        if (ActiveAnthologyIndex >= 0) {
            return GetActiveStory2(-1);
        }
        if (CurrentStoryIndex < 0) {
            return null;
        }
        return GetStorySaveSafe(CurrentStoryIndex, -1);
    }

    public bool HasChapterEntries(int listIndex) {
        // An out-of-range index falls back to list 0 with a debug log; for example index 12 with
        // 10 lists checks list 0.
        if (listIndex < 0 || listIndex > ChapterLists.Length - 1) {
            listIndex = 0;
            GameUtils.LogDebugTextIfEnabled("ach");
        }
        return ChapterLists[listIndex].Count > 0;
    }

    public void RemoveTradingCard(int cardId) {
        // An empty array returns early, so the profile is never marked modified.
        if (PremiumChoices.Count == 0) {
            return;
        }
        JSONArray updated = new JSONArray();
        // Every occurrence of the card is dropped; for example [3, 5, 3] with card 3 becomes [5].
        for (int i = 0; i < PremiumChoices.Count; i++) {
            if (PremiumChoices[i].AsInt != cardId) {
                updated.Add(PremiumChoices[i].AsInt);
            }
        }
        try {
            // Comparing the serialized arrays marks the public profile as modified only when
            // something was actually removed.
            if (!PremiumChoices.ToString().Equals(updated.ToString()) && Profile != null) {
                GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");
                Profile.IsModified = true;
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        PremiumChoices = updated;
    }

    public void RequestThemeSubscription() {
        try {
            PersistentFileHelper.DeletePersistentDirRecursiveFlag("onLoadingThemeSubscribeRequested");
        } catch (Exception e) {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    public void AddRecentId(int id) {
        // The oldest id is dropped only when the count is already above 32, so the list settles at
        // 33 entries: 33 becomes 32 after removal and 33 again after the add.
        if (RecentIds.Count > 32) {
            RecentIds.RemoveAt(0);
        }
        RecentIds.Add(id);
    }

    public AnthologySave FindEntryById(int id) {
        // Linear search that returns the first entry with that anthology index, or null when there
        // is none.
        for (int i = 0; i < AnthologyEntries.Count; i++) {
            if (AnthologyEntries[i].AnthologyIndex == id) {
                return AnthologyEntries[i];
            }
        }
        return null;
    }

    public bool IsMilestone(int value, int remainder) {
        // True only for a zero remainder and a value divisible by 5; for example (10, 0) is true,
        // while (10, 1) and (7, 0) are false.
        if (remainder == 0 && value % 5 == 0) {
            return true;
        }
        return false;
    }

    public void RemovePendingNames(JSONArray names) {
        try {
            System.Collections.Generic.List<string> removed = GameUtils.JsonToStringList(names);
            System.Collections.Generic.List<string> kept = new System.Collections.Generic.List<string>();
            // Same filtering as RemoveExcludedNames, applied to PendingNames; the list is replaced
            // only after the loop completes.
            for (int i = 0; i < PendingNames.Count; i++) {
                if (!removed.Contains(PendingNames[i])) {
                    kept.Add(PendingNames[i]);
                }
            }
            PendingNames = kept;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }

    public void RemoveMatchedNames(StorySaveData story) {
        if (story == null || PendingNames.Count == 0) {
            return;
        }
        // If the story's anthology cannot be found, PendingNames is left as it is.
        AssetAnthology anthology = AssetLookup.GetAnthologyByStoryUnsafe(story.Header.Index, false);
        try {
            if (null != anthology) {
                System.Collections.Generic.List<string> kept = new System.Collections.Generic.List<string>();
                for (int i = 0; i < PendingNames.Count; i++) {
                    // Drops every pending name that the story check matches for this anthology and
                    // chapter, and keeps all others in order.
                    if (!AvatarSaveData.MatchesKey(PendingNames[i], 0, anthology.header.index, story.ChapterIndex)) {
                        kept.Add(PendingNames[i]);
                    }
                }
                PendingNames = kept;
            }
        } catch (Exception e) {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    public System.Collections.Generic.List<int> GetPendingIds() {
        return AchievementIds;
    }

    public bool IsUnlocked(int id) {
        // Ids below 48 are read from StoryFlagsA at the same bit position.
        if (id < 48) {
            return GameUtils.IsBitSet(StoryFlagsA, id);
        }
        if (id < 103) {
            return GameUtils.IsBitSet(StoryFlagsB, id - 86);
        }
        return GameUtils.IsBitSet(StoryFlagsC, id - -115);
    }

    public void RemoveUnmatchedNames(StorySaveData story) {
        if (story == null || PendingNames.Count == 0) {
            return;
        }
        AssetAnthology anthology = AssetLookup.GetAnthologyByStoryUnsafe(story.Header.Index, false);
        try {
            if (null != anthology) {
                System.Collections.Generic.List<string> kept = new System.Collections.Generic.List<string>();
                for (int i = 0; i < PendingNames.Count; i++) {
                    // Like RemoveMatchedNames, but uses the chapter check, so only names tied to
                    // this anthology and chapter are dropped.
                    if (!AvatarSaveData.MatchesKey(PendingNames[i], 0, anthology.header.index, story.ChapterIndex)) {
                        kept.Add(PendingNames[i]);
                    }
                }
                PendingNames = kept;
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }

    public JSONArray BuildThumbnailPositions() {
        JSONArray positions = new JSONArray();
        // Copies the ids from index 1 onward, so the first entry is always left out.
        for (int i = 1; i < AmbientMixerIds.Count; i++) {
            positions.Add(AmbientMixerIds[i]);
        }
        GameUtils.LogDebugLineIfEnabled("OnSketchThumbnailDuplicatePositive" + positions.ToString());
        return positions;
    }

    public void RemoveWishedCard(int cardId) {
        // Same removal and modified-flag logic as RemoveTradingCard, applied to
        // PendingProfileUpdates.
        if (PendingProfileUpdates.Count == 0) {
            return;
        }
        JSONArray updated = new JSONArray();
        for (int i = 0; i < PendingProfileUpdates.Count; i++) {
            if (PendingProfileUpdates[i].AsInt != cardId) {
                updated.Add(PendingProfileUpdates[i].AsInt);
            }
        }
        try {
            if (!PendingProfileUpdates.ToString().Equals(updated.ToString()) && Profile != null) {
                GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");
                Profile.IsModified = true;
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        PendingProfileUpdates = updated;
    }

    public void SetProgressIds(JSONArray ids) {
        CompletedChapterIds = GameUtils.JsonToIntList(ids);
    }

    public void ResetStoryProgress(StorySaveData story) {
        if (story == null) {
            return;
        }
        // These three body values are zeroed even when there are no pending names to prune.
        story.Body.Priority = 0;
        story.Body.Weight = 0;
        story.Body.Tick = 0;
        if (PendingNames.Count == 0) {
            return;
        }
        AssetAnthology anthology = AssetLookup.GetAnthologyByStoryUnsafe(story.Header.Index, false);
        try {
            if (null != anthology) {
                System.Collections.Generic.List<string> ownedKeys = new System.Collections.Generic.List<string>();
                // Slot 0 reads AbsoluteIndices, slot 1 AbTestIndices and slot 2 AcliValuesSlot2;
                // each stored index is decoded into an item id and variant and composed into the
                // same key format the pending names use.
                for (int slot = 0; slot < 3; slot++) {
                    System.Collections.Generic.List<int> indices = story.Body.TimelineIds;
                    if (slot == 1) {
                        indices = story.Body.TimelineStarts;
                    } else if (slot == 2) {
                        indices = story.Body.TimelineEnds;
                    }
                    if (indices != null) {
                        for (int i = 0; i < indices.Count; i++) {
                            ownedKeys.Add(AvatarSaveData.BuildKey(0, anthology.header.index, AvatarSaveData.GetMajorIndex(indices[i]), story.ChapterIndex, slot, AvatarSaveData.GetMinorIndex(indices[i])));
                        }
                    }
                }
                System.Collections.Generic.List<string> kept = new System.Collections.Generic.List<string>();
                for (int i = 0; i < PendingNames.Count; i++) {
                    // A name is kept if it belongs to another chapter or matches an item the story
                    // still holds, so only this chapter's names without a matching item are
                    // removed.
                    if (!AvatarSaveData.MatchesKey(PendingNames[i], 0, anthology.header.index, story.ChapterIndex) || ownedKeys.Contains(PendingNames[i])) {
                        kept.Add(PendingNames[i]);
                    }
                }
                PendingNames = kept;
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }

    public ThemeVariant GetBrightness() {
        return Theme;
    }

    public static int ComposeId(int id, int group) {
        // Ids stay distinct only while id is below 100000; for example id 42 in group 3 gives
        // 300042.
        return group * 100000 + id;
    }

    public bool IsVolumeSilent() {
        // Volumes below 0.001 count as silent, so tiny float values are treated as zero.
        return MusicVolume < 0.001f;
    }

    public void ApplyBonusIds(JSONArray ids) {
        BonusIds = GameUtils.JsonToIntList(ids);
    }

    public void RefreshUserProfile() {
        // Without the pending flag this does nothing; with it, the current profile moves to
        // PreviousStory, Profile becomes null and the flag is cleared, so a second call has no
        // effect.
        if (IsPendingCommit) {
            PreviousStory = Profile;
            Profile = null;
            IsPendingCommit = false;
            GameUtils.LogDebugIfEnabled("RequestGetUserPublicProfile(): userPublicProfileRefreshRequired");
        }
    }

    public ThemeVariant CycleBrightness() {
        // Steps to the next variant, and any value reaching 2 or above is replaced by
        // ThemeVariant.bright.
        Theme++;
        if ((int)Theme >= 2) {
            Theme = ThemeVariant.bright;
        }
        return Theme;
    }
}
