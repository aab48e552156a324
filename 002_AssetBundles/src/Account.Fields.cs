/*
 * Holds one player's account state in a single object: save slots of story progress, currency
 * counters, cooldown timers, settings, recent events and queued error reports. Most queries work
 * by scanning ChapterLists, one list of story saves per save slot, and joining it with anthology
 * assets from AssetLookup and AssetsManager and with per-anthology AnthologySave records. Methods
 * that read asset data catch exceptions, log them and return whatever they had built so far.
 * ResetAll2 wipes stored preferences and the other progress stores, then swaps in a fresh Account
 * as the shared instance and saves it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using SimpleJSON;

public partial class Account {
    public List<int> CollectionIds = new List<int>();
    public List<int> DownloadedIds = new List<int>();
    private List<int> PendingIds = new List<int>();
    private List<int> QueuedIds = new List<int>();
    private List<int> SecondaryIds2 = new List<int>();
    public List<int> CompletedIds2 = new List<int>();
    private List<int> AchievementIds = new List<int>();
    private List<int> PrimaryIds = new List<int>();
    private List<int> SecondaryIds = new List<int>();
    private List<int> CompletedIds = new List<int>();
    private List<int> OrderedIds = new List<int>();
    private List<int> DrawQueue = new List<int>();
    private List<int> RecentDraws = new List<int>();
    public float CooldownSeconds = 1f;
    public float MusicVolume = 1f;
    public float ScrollPosition = 1f;
    public string Locale = "";
    private List<TextJoiner> OwnedCards = new List<TextJoiner>();
    private List<TextJoiner> WishedCards = new List<TextJoiner>();
    private List<TextJoiner> BackupEntries = new List<TextJoiner>();
    private List<TextJoiner> PendingEntries = new List<TextJoiner>();
    public int Level = 1;
    public int Revision = 1;
    public int Tier = 1;
    public ThemeVariant Theme = ThemeVariant.dark;
    public int Multiplier = 1;
    public int LastSlotIndex = -1;
    public int CurrentSlotIndex = -1;
    public string SessionToken = "";
    /// <summary>
    /// Returned only as a copy by GetEndedStories, so callers cannot change this list through that
    /// result.
    /// </summary>
    private List<int> AnthologyIndexIds = new List<int>();
    private List<AnthologySave> AnthologyEntries = new List<AnthologySave>();
    public string ClientVersion = "";
    public string DeviceId = "";
    private string pendingCode = "";
    public int ActiveAnthologyIndex = -1;
    public int PreviousAnthologyIndex = -1;
    public List<int> RecentStoryIds = new List<int>();
    public List<int> FavoriteIds = new List<int>();
    /// <summary>
    /// Filled by AddRecentEvent, which keeps at most 25 labels and drops the oldest first.
    /// </summary>
    public List<string> RecentEvents = new List<string>();
    public List<string> ErrorLog = new List<string>();
    public List<string> WarningLog = new List<string>();
    public List<int> RecentIds = new List<int>();
    public List<int> AmbientMixerIds = new List<int>();
    public int CurrentStoryIndex = -1;
    /// <summary>
    /// Set when the Account is constructed, so the fresh instance made by ResetAll2 starts the day
    /// count in GetDaysSinceInstall again from zero.
    /// </summary>
    public DateTime StartTime = DateTime.Now;
    public DateTime LastCheckTime = DateTime.Now;
    public DateTime LastActiveTime = DateTime.Now;
    public DateTime LastSaveTime = new DateTime(2025, 1, 1);
    /// <summary>
    /// Each entry is one base64-encoded report built by ReportError; that method stops adding once
    /// 20 entries are waiting.
    /// </summary>
    public List<string> PendingReports = new List<string>();
    public string ReferrerUrl = "";
    public string Campaign = "";
    public string ShareText = "";
    public string CountryCode = "";
    public List<string> ExcludedKeys = new List<string>();
    public List<string> PendingNames = new List<string>();
    public JSONArray PendingProfileUpdates = new JSONArray();
    /// <summary>
    /// Searched by HasPremiumChoice for integer choice ids.
    /// </summary>
    public JSONArray PremiumChoices = new JSONArray();
    public List<string> BannedNames = new List<string>();
    public List<int> SnapshotIds = new List<int>();
    /// <summary>
    /// IsStoryBlocked treats a story index as blocked when it appears in this list.
    /// </summary>
    public List<int> AvailableIds = new List<int>();
    public List<int> FavoriteIds2 = new List<int>();
    public List<int> BannedIds = new List<int>();
    public List<int> GiftBoxIds = new List<int>();
    public List<int> CompletedChapterIds = new List<int>();
    public List<int> BlockedIds = new List<int>();
    public string ProfileName = "";
    public List<string> PendingDeletes = new List<string>();
    public SafeCounter Gems = new SafeCounter(0);
    public SafeCounter Coins = new SafeCounter(0);
    public SafeCounter Tokens = new SafeCounter(0);
    public SafeCounter BestScore = new SafeCounter(0);
    public SafeCounter CurrentScore = new SafeCounter(0);
    public SafeCounter Keys = new SafeCounter(0);
    public SafeCounter Tickets = new SafeCounter(0);
    public SafeCounter BestScoreBaseline = new SafeCounter(0);
    public SafeCounter CurrentScoreBaseline = new SafeCounter(0);
    public List<int> OwnedSkins = new List<int>();
    public string PassCode = "";
    public List<JsonStringReader> ChapterRecords = new List<JsonStringReader>();
    public int LastPlayedSlot = -1;
    public int PendingSlot = -1;
    public int LastStoryIndex = -1;
    public string ShareUrl = "";
    /// <summary>
    /// OverdueAmount through ProgressValueE are read by slot number 0 to 4 in GetSlotAnthology.
    /// </summary>
    public int OverdueAmount = -1;
    public int PendingQuestId = -1;
    public int DiscountLevel = -1;
    public int MinimumStock = -1;
    public int ProgressValueE = -1;
    public SafeCounter Shards = new SafeCounter(0);
    /// <summary>
    /// CooldownBuffer, CooldownSeconds2 and CooldownStartTimes are parallel arrays of five timers,
    /// indexed the same way by SetCooldown and GetCooldownRemaining.
    /// </summary>
    [NonSerialized]
    public float[] CooldownBuffer = new float[5];
    /// <summary>
    /// A value of -1 marks a timer that was never set; GetCooldownRemaining passes non-positive
    /// values straight back to the caller.
    /// </summary>
    public int[] CooldownSeconds2 = new int[5] {-1, -1, -1, -1, -1};
    [NonSerialized]
    public float[] CooldownStartTimes = new float[5];
    public List<int> BonusIds = new List<int>();
    public int LastRewardIndex = -1;
    public int CurrentRankIndex = -1;
    public int BestScoreIndex = -1;
    public int HeartCount = -1;
    public int DrawRefreshSeconds = -1;
    public int NextMilestone = -1;
    /// <summary>
    /// Replaced wholesale by LoadStartedChapters; it is never merged with earlier contents.
    /// </summary>
    private List<string> startedChapters = new List<string>();
    public List<LobbyStoryData> Anthologies = new List<LobbyStoryData>();
    private List<string> SeenKeys = new List<string>();
    /// <summary>
    /// Creates MaxIterations save slots, each with an empty story list, so later code can index
    /// ChapterLists[slot] without null checks.
    /// </summary>
    public Account() {
        ChapterLists = new List<StorySaveData>[MaxIterations];
        for (int a = 0; a < ChapterLists.Length; a++) { ChapterLists[a] = new List<StorySaveData>(); }
    }
    /// <summary>
    /// An out-of-range index is logged and treated as slot 0 rather than throwing. For example, -3
    /// or a value equal to ChapterLists.Length both report on slot 0.
    /// </summary>
    public bool HasStoriesInSlot(int slotIndex) {
        if (slotIndex < 0 || slotIndex > ChapterLists.Length - 1) {
            slotIndex = 0;
            GameUtils.LogDebugIfOn("Account.StoriesAvailableAtSaveSlot(), _slotIndex out of bounds.");
        }
        if (ChapterLists[slotIndex].Count > 0) { return true; }
        return false;
    }
    /// <summary>
    /// Finds the last story, in the anthology's availableStories order, that shows any progress,
    /// and reports its position, story index, furthest chapter and chapter count. Each story that
    /// has progress overwrites the result, so the last such story wins.
    /// </summary>
    public SourceSpan GetStoryAvailability(int anthologyIndex) {
        SourceSpan result = new SourceSpan();
        try {
            AssetAnthology anthology = AssetLookup.FindAnthology(anthologyIndex);
            if (null == anthology || null == anthology.header) { return result; }
            AnthologySave anthologySave = FindAnthologyEntry(anthologyIndex);
            for (int i = 0; i < anthology.header.availableStories.Count; i++) {
                int storyIndex = anthology.header.availableStories[i];
                AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(storyIndex);
                int totalChapters = null != storyHeader ? storyHeader.totalChaptersCount : 0;
                bool found = false;
                int lastChapter = -1;
                int chapterCount = -1;
                // If any slot's default value in the anthology save is greater than the story's
                // position i, the whole story is counted as reached. Its last chapter is
                // totalChapters - 1, so a 10-chapter story gives 9 and a count of 10.
                if (null != anthologySave && totalChapters > 0) {
                    for (int slot = 0; slot < MaxIterations; slot++) {
                        if (anthologySave.GetDefaultSlotValue(slot) > i) {
                            found = true;
                            lastChapter = System.Math.Max(lastChapter, totalChapters - 1);
                            chapterCount = System.Math.Max(chapterCount, totalChapters);
                        }
                    }
                }
                // Then every save slot is checked for saves of this story, and the larger of the
                // two sources of evidence is kept.
                for (int slotIndex = 0; slotIndex < ChapterLists.Length; slotIndex++) {
                    for (int j = 0; j < ChapterLists[slotIndex].Count; j++) {
                        if (ChapterLists[slotIndex][j].Header.Index == storyIndex) {
                            int highestBit = -1;
                            // The highest set bit among bits 0 to 30 of CompletedMask is taken as
                            // the furthest completed chapter. For example, a mask of 0b1011 gives
                            // bit 3, so lastChapter is 3 and chapterCount is 4.
                            for (int bit = 0; bit < 31; bit++) { if (GameUtils.IsBitSet(ChapterLists[slotIndex][j].Header.CachedChoice, bit)) { highestBit = bit; } }
                            if (highestBit >= 0) {
                                found = true;
                                lastChapter = System.Math.Max(lastChapter, highestBit);
                                chapterCount = System.Math.Max(chapterCount, highestBit + 1);
                            }
                            if (ChapterLists[slotIndex][j].Header.Progress[0] >= 0) {
                                found = true;
                                lastChapter = System.Math.Max(lastChapter, ChapterLists[slotIndex][j].Header.Progress[0]);
                                chapterCount = System.Math.Max(chapterCount, ChapterLists[slotIndex][j].Header.GetCurrentProgressIndex());
                            }
                        }
                    }
                }
                if (found) {
                    result.HasValue = true;
                    result.StartLine = i;
                    result.EndLine = storyIndex;
                    result.StartColumn = lastChapter;
                    // The count is clamped at 0 because chapterCount stays -1 when progress came
                    // only from ChapterProgress with a non-positive chapter count.
                    result.EndColumn = System.Math.Max(0, chapterCount);
                }
            }
        } catch (Exception exception) { GameUtils.LogException3(exception); }
        return result;
    }
    /// <summary>
    /// Returns anthologies that are not fully available and whose first story has no unfinished
    /// save in any slot. Indexes already collected are skipped, so each appears once.
    /// </summary>
    public List<int> GetUnlockableAnthologies() {
        List<int> available = GetFullyAvailableAnthologies();
        List<int> result = new List<int>();
        try {
            for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++) {
                if (null != AssetsManager.Instance2.anthologyAssets[i] && !available.Contains(AssetsManager.Instance2.anthologyAssets[i].header.index)) {
                    bool started = false;
                    for (int slot = 0; slot < ChapterLists.Length; slot++) {
                        for (int j = 0; j < ChapterLists[slot].Count; j++) {
                            // Only the first entry of availableStories is checked. If that list is
                            // empty, the index throws, and the catch below ends the scan with the
                            // results gathered so far.
                            if (ChapterLists[slot][j].Header.Index == AssetsManager.Instance2.anthologyAssets[i].header.availableStories[0]) {
                                // A save that has ended does not count as started. The break only
                                // leaves the current slot, so an unfinished save of the same story
                                // in a later slot still marks it started.
                                if (ChapterLists[slot][j].Header.IsProgressUnset()) { break; }
                                started = true;
                                break;
                            }
                        }
                        if (started) { break; }
                    }
                    if (!started && !result.Contains(AssetsManager.Instance2.anthologyAssets[i].header.index)) { result.Add(AssetsManager.Instance2.anthologyAssets[i].header.index); }
                }
            }
        } catch (Exception exception) { GameUtils.LogException3(exception); }
        return result;
    }
    /// <summary>
    /// The order matters: stored preferences and the other progress stores are cleared before the
    /// new Account is created and saved, so SaveAll writes only defaults. Code still holding the
    /// old instance keeps its stale data.
    /// </summary>
    public void ResetAll2() {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        NewSkinCounter.ResetProgress();
        global::StoryProgress.ResetProgress();
        SaveSlotsItem.ClearCopyMarker();
        Account.Instance = new Account();
        Account.Instance.SaveAll();
    }
    /// <summary>
    /// Full-mode restoration runs only after the new state has been applied, and only for
    /// BuildVariant.full.
    /// </summary>
    public void SetSyncState(BuildVariant variant) {
        ApplySyncState(variant);
        if (BuildVariant.full == this.SeasonState) { LoadingEnvironmentCache.RestoreFullMode(); }
    }
    private void ApplySyncState(BuildVariant variant) {
        SeasonState = variant;
        PlatformChecks.CurrentServiceLevel = SeasonState;
        LoadingEnvironmentCache.SetLiteModeFlag(PlatformChecks.IsDisabledFlag());
    }
    /// <summary>
    /// An owned entry keyed by the SKU text from GameBalance is enough on its own. Otherwise access
    /// needs an active game pass whose PassType is 1.
    /// </summary>
    public bool HasPremiumAccess() {
        if (HasEntry(GameBalance.Instance.GetSsskuText(), true)) { return true; }
        PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        return null != passInfo && passInfo.PassType == 1;
    }
    public int GetDaysSinceInstall() {
        // Whole days since StartTime, rounded down. For example, 90000 seconds gives 90000 / 86400
        // = 1.04, which becomes 1.
        return (int)((DateTime.Now - StartTime).TotalSeconds / 86400d);
    }
    /// <summary>
    /// Marks the given extra slot on the anthology's save, if there is one, then writes each
    /// snapshot's json to a persistent file under Snapshots/. Entries whose name fails
    /// IsSnapshotFileName are skipped. An exception stops the loop, but files already written stay.
    /// </summary>
    public void ExportSnapshots(int anthologyIndex, int slotIndex, JSONArray snapshots) {
        try {
            AnthologySave anthologySave = FindAnthologyEntry(anthologyIndex);
            if (null != anthologySave) { anthologySave.ExtraSlots[slotIndex] = 1; }
            for (int i = 0; i < snapshots.Count; i++) {
                JSONObject json = snapshots[i]["json"].AsObject;
                string name = snapshots[i]["name"];
                if (null != json && IsSnapshotFileName(name)) { PersistentFileHelper.PublishTextToPersistent(json.ToString(), ("Snapshots/" + name)); }
            }
        } catch (Exception exception) { GameUtils.LogException3(exception); }
    }
    /// <summary>
    /// Rejects empty, rooted or colon-containing names and any path segment equal to "..",
    /// splitting on both slash kinds. For example, "ch1/a.json" passes, while "ch1/../x" and "C:x"
    /// do not.
    /// </summary>
    private static bool IsSnapshotFileName(string name) {
        if (string.IsNullOrEmpty(name) || System.IO.Path.IsPathRooted(name) || name.IndexOf(':') >= 0) { return false; }
        string[] parts = name.Split('/', '\\');
        for (int i = 0; i < parts.Length; i++) { if (".." == parts[i]) { return false; } }
        return true;
    }
    public bool IsStoryBlocked(int storyIndex) {
        return AvailableIds.Contains(storyIndex);
    }
    public void SetSfxVolume(float value) {
        ScrollPosition = value;
    }
    public bool HasPremiumChoice(int choiceId) {
        if (GameUtils.JsonArrayContainsInt(PremiumChoices, choiceId)) { return true; }
        return false;
    }
    public void MarkActive() {
        LastActiveTime = DateTime.Now;
    }
    public AnthologySave GetActiveSlot() {
        // With an active anthology index set, that index is passed to the anthology lookup.
        // Otherwise the current story index is used. Both read Instance2, not this object.
        if (ActiveAnthologyIndex >= 0) { return GetOrCreateEntry(AssetLookup.GetAnthologyByStorySafe(Instance2.ActiveAnthologyIndex).header.index); }
        return GetOrCreateEntry(AssetLookup.GetAnthologyByStorySafe(Instance2.CurrentStoryIndex).header.index);
    }
    /// <summary>
    /// Indexes outside the five timers are ignored. The start time uses real time since startup, so
    /// the countdown keeps running while the game is paused.
    /// </summary>
    public void SetCooldown(int index, int seconds) {
        if (index < 0 || index >= CooldownSeconds2.Length) { return; }
        CooldownSeconds2[index] = seconds;
        CooldownStartTimes[index] = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// Builds slot keys from the anthology's active save slot for saves that pass the checks below.
    /// When the anthology has no save record, the result is an empty array.
    /// </summary>
    public JSONArray GetAvailableChapters(int anthologyIndex) {
        JSONArray result = new JSONArray();
        AnthologySave anthologySave = FindAnthologyEntry(anthologyIndex);
        if (null != anthologySave) {
            for (int slot = anthologySave.ActiveSaveSlot < 0 ? 0 : anthologySave.ActiveSaveSlot,j=0;j<ChapterLists[slot].Count;j++) {
                if(AssetLookup.IsStoryInAnthology(ChapterLists[slot][j].Header.Index,anthologyIndex)&&ChapterLists[slot][j].Header.Progress[0]==ChapterLists[slot][j].Header.Progress[1] && ChapterLists[slot][j].Header.Progress[1]==-1 && ChapterLists[slot][j].Header.CachedChoice==0) { result.Add(ComposeSlotKey(ChapterLists[slot][j].Header.Index,slot)); }
            }
        } else { GameUtils.LogDebugTextIfEnabled("XXX"); }
        GameUtils.LogDebugTextIfEnabled(("errortitle" + result.ToString()));
        return result;
    }
    /// <summary>
    /// Uses the same choice of index as GetActiveSlot, but goes through the safe anthology lookup
    /// and GetOrCreateRecord.
    /// </summary>
    public AnthologySave GetFallbackSlot() {
        if (ActiveAnthologyIndex >= 0) { return GetOrCreateRecord(AssetLookup.GetAnthologyByStorySafe(Instance2.ActiveAnthologyIndex).header.index); }
        return GetOrCreateRecord(AssetLookup.GetAnthologyByStorySafe(Instance2.CurrentStoryIndex).header.index);
    }
    /// <summary>
    /// Current Unix seconds shifted by ServerTimeOffset.
    /// </summary>
    public long GetTotalPlayTime() { return GetUnixTimeSeconds() + this.ServerTimeOffset; }
    /// <summary>
    /// An anthology counts when all of its planned stories are listed and its last story has every
    /// chapter available. For example, maxStories 5 with 5 listed and a last story at 12 of 12
    /// chapters is included.
    /// </summary>
    public List<int> GetFullyReleasedAnthologies(List<AssetAnthology> anthologies) {
        List<int> result = new List<int>();
        try {
            for (int i = 0; i < anthologies.Count; i++) {
                if (anthologies[i].header.maxStories == anthologies[i].header.availableStories.Count) {
                    AssetStoryHeader lastStory = AssetLookup.FindStoryHeaderByIndex(anthologies[i].header.availableStories[anthologies[i].header.availableStories.Count - 1]);
                    if (null != lastStory && lastStory.availableChaptersCount == lastStory.totalChaptersCount) { result.Add(anthologies[i].header.index); }
                }
            }
        } catch (Exception exception) { GameUtils.LogDebugIfOn(("Account.SRAGetFullyReleasedAnthologies(), exception:" + exception.ToString())); }
        return result;
    }
    /// <summary>
    /// Maps slot numbers 0 to 4 to five separate fields. Any other slot gives -1.
    /// </summary>
    public int GetSlotAnthology(int slot) {
        if (0 == slot) { return OverdueAmount; }
        if (1 == slot) { return PendingQuestId; }
        if (2 == slot) { return DiscountLevel; }
        if (3 == slot) { return MinimumStock; }
        if (4 == slot) { return ProgressValueE; }
        return -1;
    }
    public List<int> GetEndedStories() { return new List<int>(AnthologyIndexIds); }
    /// <summary>
    /// Queues at most 20 reports. Empty or null inputs are replaced with default text, so every
    /// field is present. The fields are joined in a fixed order behind a random base64 prefix, and
    /// the whole report is base64-encoded before it is queued. The method always returns false,
    /// whether or not a report was added.
    /// </summary>
    public bool ReportError(string errorType, string message, List<string> stackLines, List<string> contextLines, int lineNumber, string source, ScreenSide sideA, ScreenSide sideB, string sceneName, string screenName, string platform, string url, string lastAction, string buildTag, VerticalPosition positionA, VerticalPosition positionB, int extraCode) {
        if (PendingReports.Count >= 20) { return false; }
        // An empty list gets one default line so that stackLines[0] below can be read safely. The
        // same applies to contextLines.
        if (null == stackLines || 0 == stackLines.Count) {
            stackLines = new List<string>();
            stackLines.Add("</nobr>");
        }
        if (null == contextLines || 0 == contextLines.Count) {
            contextLines = new List<string>();
            contextLines.Add("");
        }
        if (null == errorType || 0 == errorType.Length) { errorType = "_TrashTex"; }
        if (null == message || 0 == message.Length) { message = "XXX"; }
        if (null == source || 0 == source.Length) { source = "CLIENT.POSTEFFECTS.DIGITALGLITCH"; }
        if (null == sceneName || 0 == sceneName.Length) { sceneName = " caching system ready after "; }
        if (null == screenName || 0 == screenName.Length) { screenName = "Starting non-parallel download:"; }
        if (null == url || 0 == url.Length) { url = "http://www.ibuprogames.com/2015/07/02/video-glitches/ \u200E"; }
        if (null == platform || 0 == platform.Length) { platform = "spld"; }
        if (null == lastAction || 0 == lastAction.Length) { lastAction = "OnLobbySkinShopCdnFailed"; }
        if (null == buildTag || 0 == buildTag.Length) { buildTag = "congratstitle"; }
        string report = (GameUtils.GenerateRandomBase64() + "featurenotavailable");
        report = (report + errorType + "OnApplicationFocusBasicSyncSuccess");
        string joined = stackLines[0];
        for (int i = 1; i < stackLines.Count; i++) { joined = (joined + "prgr" + stackLines[i]); }
        report = (report + joined + "err");
        report = (report + source + "Starting non-parallel download:");
        report = (report + "OnBackendUndoPremiumChoiceSuccess");
        report = (report + sceneName + " ");
        report = (report + screenName + "p");
        report = (report + "errortitle");
        report = (report + platform + "sloh");
        report = (report + "OnSaveSlotsItemClose");
        report = (report + extraCode.ToString() + " skus cached. Total cached=");
        report = (report + "@SD");
        joined = contextLines[0];
        for (int i2 = 1; i2 < contextLines.Count; i2++) { joined = (joined + "Starting parallel download:" + contextLines[i2]); }
        report = (report + joined + "getPremiumChoicesHistory");
        report = (report + lineNumber.ToString() + "");
        report = (report + ((int)sideA).ToString() + "socialcollectedcardopenv2");
        report = (report + ((int)sideB).ToString() + "");
        report = (report + buildTag + "");
        report = (report + ((int)positionA).ToString() + "OnLobbyManInTheMiddleAttackDetected");
        report = (report + ((int)positionB).ToString() + "usynachtk");
        report = (report + url + "app42error");
        report = (report + lastAction + "PurchaseManagerUnity.OnProductsFetched(): ");
        report = (report + message);
        PendingReports.Add(GameUtils.EncodeBase64Utf8(report));
        return false;
    }
    /// <summary>
    /// Returns the active save slot of the story's anthology. It falls back to 0 when the anthology
    /// or its save record is missing.
    /// </summary>
    public int GetSaveSlotForStory(int storyIndex) {
        AssetAnthology anthology = AssetLookup.GetAnthologyByStoryUnsafe(storyIndex, true);
        if (null != anthology) {
            AnthologySave anthologySave = FindAnthologyEntry(anthology.header.index);
            if (null != anthologySave) { return anthologySave.ActiveSaveSlot; }
            return 0;
        } else {
            GameUtils.LogDebugIfOn("Account.GetSaveSlotForStory(), tempAnthologyAsset is null, using default slot index.");
            return 0;
        }
    }
    /// <summary>
    /// Returns the whole seconds left, never below 0. For example, a total of 60 set 15.7 seconds
    /// ago gives 45, and after 75 seconds it gives 0. An unset timer returns -1, and a bad index
    /// also returns -1.
    /// </summary>
    public int GetCooldownRemaining(int index) {
        if (index < 0 || index >= CooldownSeconds2.Length) { return -1; }
        int total = CooldownSeconds2[index];
        if (total <= 0) { return total; }
        int elapsed = (int)(Time.realtimeSinceStartup - CooldownStartTimes[index]);
        if (elapsed < 0) { elapsed = 0; }
        int remaining = total - elapsed;
        if (remaining < 0) { remaining = 0; }
        return remaining;
    }
    /// <summary>
    /// Steps DailyTimer to the next enum value. Once it reaches 2 or more, it is set to
    /// HolidayMode.vacation instead.
    /// </summary>
    public HolidayMode AdvanceSchedule() {
        DailyTimer = (HolidayMode)((int)DailyTimer + 1);
        if ((int)DailyTimer >= 2) { DailyTimer = HolidayMode.vacation; }
        return DailyTimer;
    }
    public void LoadStartedChapters(JSONArray chapters) {
        GameUtils.LogDebugIfEnabledFlag(("Account.InitStartedChapters():" + chapters.ToString()));
        startedChapters.Clear();
        for (int i = 0; i < chapters.Count; i++) { startedChapters.Add(chapters[i]); }
    }
    /// <summary>
    /// Primary returns the current score above its baseline. Every other currency returns the best
    /// score above its baseline.
    /// </summary>
    public int GetSlotBalance(CurrencyType2 currency) {
        if (CurrencyType2.Primary == currency) { return CurrentScore.ReadFallbackOne() - CurrentScoreBaseline.ReadFallbackOne(); }
        return BestScore.ReadFirst() - BestScoreBaseline.ReadCurrent();
    }
    /// <summary>
    /// The flags are spread over three integers of 30 bits each. For example, flag 45 reads bit 15
    /// of StoryFlagsB, and flag 70 reads bit 10 of StoryFlagsC.
    /// </summary>
    public bool IsStoryFlagSet(int flag) {
        if (flag < 30) { return GameUtils.IsBitSet(StoryFlagsA, flag); }
        if (flag < 60) { return GameUtils.IsBitSet(StoryFlagsB, (flag - 30)); }
        return GameUtils.IsBitSet(StoryFlagsC, (flag - 60));
    }
    public void SetAccountJson(JSONObject json) { accountJson = json; }
    public bool IsBelowScaleLimit() { return MusicVolume < 334f; }
    /// <summary>
    /// Only records whose SecondaryBucket value is below 1 are kept. Removing the oldest entry
    /// while the count is above 24, before adding, caps the list at 25.
    /// </summary>
    public void AddRecentEvent(RemoteConfigRecord record) {
        if (record.SecondaryBucket.GetValue() < 1f) {
            if (RecentEvents.Count > 24) { RecentEvents.RemoveAt(0); }
            RecentEvents.Add(record.Label);
        }
    }
    /// <summary>
    /// Replaces BlockedIds with a new list instead of adding to it.
    /// </summary>
    public void SetExcludedIds(JSONArray ids) { BlockedIds = GameUtils.JsonToIntList(ids); }
    public void SetChapterTitle(int storyIndex, string title) { GetStorySaveSafe(storyIndex, -1).Body.AvatarName = title; }
    /// <summary>
    /// Keeps only the pending names that are not in the unlocked array. The filtered list is
    /// swapped in only at the end, so an exception leaves PendingNames unchanged.
    /// </summary>
    public void RemoveUnlockedStories(JSONArray unlocked) {
        try {
            List<string> unlockedNames = GameUtils.JsonToStringList(unlocked);
            List<string> remaining = new List<string>();
            for (int i = 0; i < PendingNames.Count; i++) { if (!unlockedNames.Contains(PendingNames[i])) { remaining.Add(PendingNames[i]); } }
            PendingNames = remaining;
        } catch (Exception exception) { GameUtils.LogException3(exception); }
    }
}
