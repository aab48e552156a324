/*
 * keeps at most one loading theme in the player prefs as a JSON registry, held in a static copy
 * that LoadRegistry fills on first use and that every method then changes in place before
 * SaveRegistry writes it back. TrySetLoadingTheme describes the bundle chain of a theme through
 * the AssetBundleManager, records the cache file of each bundle under the current cache root and
 * makes it the single stored entry. PickReadyEntry, at a later boot, drops entries that are
 * invalid or no longer cached, refreshes chains from the folder manifest and randomly returns one
 * whose bundles are ready. SetAttemptMarker, RecordUncleanExitOnStart and ClearAttemptMarker keep
 * a count of boots that died on the theme, while the crash, lite and drop flags park, restore or
 * report it. Most public methods catch and log their own exceptions and return a neutral value
 * such as false or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using AssetBundles;

// remembers the last loading theme so the next boot can build it inside the bootstrap: every bundle of the chain is read out of the disk cache instead of being downloaded. two records live in the player prefs: the registry with the described chain, and one attempt record written at boot start and erased only after the boot finished, a leftover of it means the previous run died mid-boot
public static class LoadingEnvironmentCache
{
    /// <summary>
    /// the registry is stored under this key as the JSON text of a LoadingEnvironmentRegistryData
    /// </summary>
    const string RegistryKey = "lsenvreg";
    /// <summary>
    /// holds the key string of the entry a boot started with, from SetAttemptMarker until
    /// ClearAttemptMarker or RegisterUncleanExit erases it
    /// </summary>
    const string AttemptKey = "lsenvattempt";
    /// <summary>
    /// a stored registry is kept only at this version, version 2 is relabelled on load and any
    /// other version is read as an empty registry
    /// </summary>
    const int RegistryVersion = 3;
    /// <summary>
    /// with a limit of 1 the first counted unclean exit parks the theme: uncleanExits goes from 0
    /// to 1 and 1 &gt;= 1 holds
    /// </summary>
    const int UncleanExitLimit = 1;
    const string LogPrefix = "[LoadingEnv] ";
    /// <summary>
    /// in-memory copy filled by LoadRegistry on first use and replaced by ResetRegistry, every
    /// reader and SaveRegistry work on this same instance
    /// </summary>
    static LoadingEnvironmentRegistryData registry;
    /// <summary>
    /// holds 1 while the lite mode flag is on, 0 or no key otherwise
    /// </summary>
    const string LiteModeKey = "lsenvlite";

    /// <summary>
    /// set by PickReadyEntry and reset to false at the start of every pick, so it only ever
    /// describes the latest one
    /// </summary>
    static bool sceneBundleSkipped;
    static bool skippedWhileCacheNotReady;

    /// <summary>
    /// name of the file looked for inside cacheRoot/folder/hash by FindCacheFile
    /// </summary>
    const string CacheDataFileName = "__data";
    /// <summary>
    /// holds 1 after a drop was flagged, until ClearDropFlag deletes the key
    /// </summary>
    const string DropKey = "lsenvdrop";

    // full mode back unless the platform flag says otherwise
    public static void TryRestoreFullMode()
    {
        try
        {
            // while the platform flag is set the theme stays parked for lite mode; RestoreFullMode
            // itself does nothing unless liteParked is set and an entry exists
            if (PlatformChecks.IsDisabledFlag())
            {
                return;
            }

            RestoreFullMode();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // the theme dropped from this device, the reason stays on the device
    public static void DropStoredThemeIfAny(string reason)
    {
        // with no stored theme nothing is flagged, with one only the drop flag is raised and the
        // entry itself stays in the registry
        if (GetStoredEntryCount() <= 0)
        {
            return;
        }

        MarkDropped(reason);
    }

    // how many loading themes this device carries right now, 0 or 1
    public static int GetStoredEntryCount()
    {
        // the first call loads the registry from the player prefs, and since TrySetLoadingTheme
        // clears all entries before adding one the count stays 0 or 1
        return LoadRegistry().entries.Count;
    }

    // true when the last pick skipped a theme whose scene bundle is loaded right now
    public static bool WasSceneBundleSkipped()
    {
        return sceneBundleSkipped;
    }

    // boot start, an attempt record left over means the previous run ended uncleanly
    public static void RecordUncleanExitOnStart()
    {
        try
        {
            if (RegisterUncleanExit(LoadRegistry()))
            {
                SaveRegistry();
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // the chain is described again from the folder manifest, a changed chain replaces the stored one and its cache files are recorded again, true when it changed
    static bool RefreshChainFromManifest(LoadingEnvironmentRegistryEntry entry)
    {
        try
        {
            // before the folder manifest is loaded the stored chain is kept unchanged and false is
            // returned, so the caller does not save for it
            if (!AssetBundleManager.ManifestInitialized(entry.folderIndex))
            {
                return false;
            }
            List<string> names = new List<string>();
            List<Hash128> hashes = new List<Hash128>();
            List<string> urls = new List<string>();
            if (!DescribeChain(entry.bundleName, entry.folderIndex, names, hashes, urls))
            {
                return false;
            }
            // the chain counts as unchanged only when the length and every name, hash text and url
            // match in order; hashes compare as the strings ReplaceChain stores
            bool unchanged = names.Count == entry.chainNames.Count;
            for (int i = 0; unchanged && i < names.Count; i++)
            {
                unchanged = names[i].Equals(entry.chainNames[i]) &&
                    hashes[i].ToString().Equals(entry.chainHashes[i]) &&
                    urls[i].Equals(entry.chainUrls[i]);
            }
            if (unchanged)
            {
                return false;
            }
            GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] chain of " + entry.envId + " refreshed from the folder manifest");
            // the new chain invalidates the recorded files, so RecordCacheFiles looks them up
            // again and on success resets directFailures; the caller saves the registry
            ReplaceChain(entry, names, hashes, urls);
            RecordCacheFiles(entry);
            return true;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // the recorded cache files of a usable entry are on disk
    public static bool IsEntryAvailable(LoadingEnvironmentRegistryEntry entry, List<string> loadedBundles)
    {
        // an entry with a direct failure or without recorded files is refused before any file on
        // disk is touched
        if (!IsEntryUsable(entry))
        {
            return false;
        }
        return AreChainFilesPresent(entry, loadedBundles);
    }

    // the direct cache files of an entry may be used while they never failed
    public static bool IsEntryUsable(LoadingEnvironmentRegistryEntry entry)
    {
        if (entry == null)
        {
            return false;
        }
        // one failure is enough to refuse the direct files, and directFailures goes back to 0 only
        // when RecordCacheFiles succeeds
        if (entry.directFailures > 0)
        {
            return false;
        }
        return HasChainFiles(entry);
    }

    public static bool HasParkedCrashedTheme()
    {
        try
        {
            LoadingEnvironmentRegistryData data = LoadRegistry();
            // a crash park with no entry left, as after the entry was removed by a pick, reports
            // false
            return data.crashParked && data.entries.Count > 0;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    static void SaveRegistry()
    {
        try
        {
            // serializes the cached instance returned by LoadRegistry, so changes made through any
            // data or entry object taken from it are exactly what gets written
            PlayerPrefs.SetString(RegistryKey, JsonUtility.ToJson(LoadRegistry()));
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    static string JoinNames(List<string> names)
    {
        // for names a and b the result is "a, b", an empty list gives an empty string; it only
        // feeds the log line of TrySetLoadingTheme
        string joined = "";
        for (int i = 0; i < names.Count; i++)
        {
            if (i > 0)
            {
                joined += ", ";
            }
            joined += names[i];
        }
        return joined;
    }

    // the stored theme was built from the same record
    public static bool MatchesRegistryEntry(TextRecord record)
    {
        try
        {
            if (record == null)
            {
                return false;
            }
            LoadingEnvironmentRegistryData data = LoadRegistry();
            if (data.entries.Count == 0)
            {
                return false;
            }
            // only the first entry is compared, the registry holds at most one entry once
            // TrySetLoadingTheme has run
            LoadingEnvironmentRegistryEntry entry = data.entries[0];
            // each check mirrors a field TrySetLoadingTheme copied from the record, so a record
            // that set the stored theme and is unchanged since then matches
            if (entry.bundleName != record.Detail || entry.envId != record.Title)
            {
                return false;
            }
            // ambientDrift stores only whether Placement was present, so two records with
            // different non-null placements still match here
            if (entry.ambientDrift != (record.Placement != null))
            {
                return false;
            }
            if (entry.layersSystemVersion != record.SectionCount)
            {
                return false;
            }
            // the enum values are compared as the ints TrySetLoadingTheme stored, the cast on both
            // sides keeps the comparison in the stored form
            if (entry.envPos != (int)record.HorizontalAlign || entry.envMove != (int)record.VerticalAlign ||
                entry.envPosVertical != (int)record.HorizontalMode || entry.envMoveVertical != (int)record.VerticalMode)
            {
                return false;
            }
            // tags and items are compared in order, a reordered list counts as a different theme
            if (!AreSameLists(entry.layersShow, record.Tags) || !AreSameLists(entry.layersHide, record.Items))
            {
                return false;
            }
            return true;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    public static void ClearDropFlag()
    {
        try
        {
            // returning when the key is absent avoids a needless PlayerPrefs.Save
            if (!PlayerPrefs.HasKey(DropKey))
            {
                return;
            }

            PlayerPrefs.DeleteKey(DropKey);
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public static void ClearLiteParkNotice()
    {
        try
        {
            LoadingEnvironmentRegistryData data = LoadRegistry();
            // the registry is written only when the notice was actually up
            if (!data.liteParkNotice)
            {
                return;
            }

            data.liteParkNotice = false;
            SaveRegistry();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // the management entry, cleaning the game cache is the players own doing, no reason recorded
    public static void ForgetStoredTheme()
    {
        try
        {
            if (GetStoredEntryCount() > 0)
            {
                GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] cache clean requested by the player, stored theme forgotten");
            }

            // ResetRegistry also erases the attempt record; the drop flag is cleared rather than
            // raised, so this forgetting is not reported as a drop
            ResetRegistry();
            ClearDropFlag();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // lite game mode: a leftover theme gets parked and the loading environment is destroyed
    public static bool EnterLiteMode()
    {
        try
        {
            // lite mode here follows PlatformChecks.IsDisabledFlag, not the player prefs flag that
            // TryEnterLiteModeFromFlag reads
            if (!PlatformChecks.IsDisabledFlag())
            {
                return false;
            }

            // the park result is ignored, true is returned also when no active theme was there to
            // park, and the live loading environment is destroyed either way
            ParkForLiteMode("lite game mode on");
            LoadingEnvironmentManager.DestroyIfAlive();
            return true;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // lifts the crash park, true when a stored theme was parked
    public static bool ResumeFromCrashPark()
    {
        try
        {
            LoadingEnvironmentRegistryData data = LoadRegistry();
            if (!data.crashParked)
            {
                return false;
            }
            // active is left as it is and RegisterUncleanExit set it false when parking, so
            // HasActiveEntry stays false until SetThemeActive(true) or a new TrySetLoadingTheme
            data.crashParked = false;
            SaveRegistry();
            // with the park lifted but no entry left the result is false
            return data.entries.Count > 0;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // the theme is adopted for boots: the described chain replaces the stored one, the parks lift and the active flag is set
    public static AssetLoadIssue TrySetLoadingTheme(TextRecord record, StoryEnvironmentManager environment, StoryEnvironmentManager pairedEnvironment)
    {
        try
        {
            if (record == null || null == environment)
            {
                return AssetLoadIssue.environmentMissing;
            }
            // checked before anything else because IsDisabledByBalance itself drops the stored
            // theme and destroys a live environment when the balance switches the feature off
            if (IsDisabledByBalance())
            {
                return AssetLoadIssue.disabled;
            }
            // both environment trees are searched, an active video layer in either one refuses the
            // theme
            if (HasActiveVideoLayer(environment.transform) ||
                null != pairedEnvironment && HasActiveVideoLayer(pairedEnvironment.transform))
            {
                GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] not usable: " + environment.gameObject.name +
                    " carries an active video layer");
                return AssetLoadIssue.videoLayer;
            }
            // the RecordVersion of the record serves as the folder index, DescribeChain refuses
            // values outside 0 to 80 and the theme is then notResolvable
            int folderIndex = record.RecordVersion;
            List<string> names = new List<string>();
            List<Hash128> hashes = new List<Hash128>();
            List<string> urls = new List<string>();
            if (!DescribeChain(record.Detail, folderIndex, names, hashes, urls))
            {
                GameUtils.LogDebugIfEnabled("[LoadingEnv] not usable: cache chain of " + record.Detail +
                    " not resolvable");
                return AssetLoadIssue.notResolvable;
            }
            LoadingEnvironmentRegistryEntry entry = new LoadingEnvironmentRegistryEntry();
            entry.bundleName = record.Detail;
            entry.folderIndex = folderIndex;
            entry.sceneName = TextFormatter.BuildSceneName(AssetGroup.SceneStoryAssetPack,
                record.ParseMglBeforeAsp(), record.ParseMglAfterAsp(), -1);
            entry.envId = environment.gameObject.name;
            // the chain and its cache files are filled while the entry is still local, so any
            // refusal up to the ready check leaves the stored theme untouched
            ReplaceChain(entry, names, hashes, urls);
            RecordCacheFiles(entry);
            for (int i = 0; i < record.Tags.Count; i++)
            {
                entry.layersShow.Add(record.Tags[i]);
            }
            for (int j = 0; j < record.Items.Count; j++)
            {
                entry.layersHide.Add(record.Items[j]);
            }
            entry.layersSystemVersion = record.SectionCount;
            entry.envPos = (int)record.HorizontalAlign;
            entry.envMove = (int)record.VerticalAlign;
            entry.envPosVertical = (int)record.HorizontalMode;
            entry.envMoveVertical = (int)record.VerticalMode;
            entry.ambientDrift = record.Placement != null;
            // a newly set theme starts with no counted unclean exits
            entry.uncleanExits = 0;
            if (!entry.IsEntryReadyF())
            {
                return AssetLoadIssue.notResolvable;
            }
            LoadingEnvironmentRegistryData data = LoadRegistry();
            // clearing before adding keeps a single stored theme, and setting one lifts every park
            // and selects it for boots
            data.entries.Clear();
            data.entries.Add(entry);
            data.active = true;
            data.crashParked = false;
            data.liteParked = false;
            data.liteParkNotice = false;
            SaveRegistry();
            // a drop flag left by an earlier theme no longer applies once a new one is stored
            ClearDropFlagAfterSet();
            GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] loading theme set: " + entry.envId +
                " (" + entry.bundleName + ", " + names.Count + " bundles: " +
                JoinNames(names) + ")");
            return AssetLoadIssue.@set;
        }
        catch (Exception e)
        {
            // any exception is reported as notResolvable, the caller cannot tell it from a chain
            // that failed to resolve
            GameUtils.LogException3(e);
            return AssetLoadIssue.notResolvable;
        }
    }

    // the unclean exit ledger: the record left at boot start means the previous run died mid-boot, the stored theme takes a count and at the limit it is parked, true when a record was found
    static bool RegisterUncleanExit(LoadingEnvironmentRegistryData data)
    {
        if (!PlayerPrefs.HasKey(AttemptKey))
        {
            return false;
        }
        // the record is consumed here, so the same leftover is counted once; the erase stays in
        // memory until a PlayerPrefs.Save
        string attempt = PlayerPrefs.GetString(AttemptKey, "");
        PlayerPrefs.DeleteKey(AttemptKey);
        bool found = false;
        for (int i = 0; i < data.entries.Count; i++)
        {
            LoadingEnvironmentRegistryEntry entry = data.entries[i];
            // only the entry whose key equals the record takes the count, a record left by a theme
            // that was replaced since counts against nothing
            if (entry == null || !entry.BuildPipeSeparatedKey().Equals(attempt))
            {
                continue;
            }
            entry.uncleanExits++;
            found = true;
            GameUtils.LogDebugIfEnabled("[LoadingEnv] previous run ended uncleanly with " + entry.envId +
                " up (" + entry.uncleanExits + "/" + UncleanExitLimit + ")");
            // with UncleanExitLimit 1 the first counted exit parks: active goes false and
            // crashParked true, while the entry itself is kept for HasParkedCrashedTheme and
            // ResumeFromCrashPark
            if (entry.uncleanExits >= UncleanExitLimit)
            {
                data.active = false;
                data.crashParked = true;
                GameUtils.LogDebugIfEnabled("[LoadingEnv] stored theme parked after the unclean exit");
            }
        }
        return found;
    }

    public static bool HasStoredEntries()
    {
        return GetStoredEntryCount() > 0;
    }

    // the lite mode flag of the player prefs, written only when it changes
    public static void SetLiteModeFlag(bool enabled)
    {
        try
        {
            int value = enabled ? 1 : 0;
            // an unset key reads as 0, so turning the flag off on a fresh device writes nothing
            if (value == PlayerPrefs.GetInt(LiteModeKey, 0))
            {
                return;
            }

            PlayerPrefs.SetInt(LiteModeKey, value);
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // true when the last pick skipped a theme because the caching system was not ready and no direct cache files were usable
    public static bool WasSkippedWhileCacheNotReady()
    {
        return skippedWhileCacheNotReady;
    }

    public static bool HasLiteParkNotice()
    {
        try
        {
            LoadingEnvironmentRegistryData data = LoadRegistry();
            // the notice set by ParkForLiteMode counts only while an entry remains
            return data.liteParkNotice && data.entries.Count > 0;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // boot completed on the theme, the attempt record proves a run died mid-boot, its disappearance is the proof of that run having finished
    public static void ClearAttemptMarker()
    {
        try
        {
            if (!PlayerPrefs.HasKey(AttemptKey))
            {
                return;
            }

            // the record is read before it is erased so the entry it names can be found below
            string attempt = PlayerPrefs.GetString(AttemptKey, "");
            PlayerPrefs.DeleteKey(AttemptKey);
            LoadingEnvironmentRegistryData data = LoadRegistry();
            bool changed = false;
            for (int i = 0; i < data.entries.Count; i++)
            {
                // only the named entry gets its count reset, and only if it had counted exits, so
                // an ordinary clean boot does not rewrite the registry
                if (data.entries[i] != null && data.entries[i].BuildPipeSeparatedKey().Equals(attempt) &&
                    data.entries[i].uncleanExits != 0)
                {
                    data.entries[i].uncleanExits = 0;
                    changed = true;
                }
            }
            if (changed)
            {
                SaveRegistry();
            }
            else
            {
                // nothing changed in the registry, still persist the attempt key erase
                PlayerPrefs.Save();
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // describes the cached chain of a bundle in a folder, false for an unknown folder index
    static bool DescribeChain(string bundleName, int folderIndex,
        List<string> names, List<Hash128> hashes, List<string> urls)
    {
        // indexes outside 0 to 80 are refused before the cast, and the name of the resulting
        // AnthologyKind then serves as the folder name
        if (folderIndex < 0 || folderIndex >= 81)
        {
            return false;
        }
        string folderName = ((AnthologyKind)folderIndex).ToString();
        // the three lists are read by index in step afterwards, as ReplaceChain and
        // RefreshChainFromManifest do, so entry i of each describes the same bundle
        return AssetBundleManager.DescribeCachedAssetBundleChain(bundleName, folderName,
            folderIndex, false, names, hashes, urls);
    }

    // every bundle of the chain that is not loaded right now must be in the cache with its hash
    static bool IsChainVersionCached(LoadingEnvironmentRegistryEntry entry, List<string> loadedBundles)
    {
        // without a ready caching system nothing can be confirmed, so the chain counts as not
        // cached; PickReadyEntry only calls this when the system is ready
        if (!Caching.ready)
        {
            return false;
        }
        for (int i = 0; i < entry.chainNames.Count; i++)
        {
            // a bundle named in loadedBundles is not checked, with null every bundle of the chain
            // must be cached
            if (loadedBundles != null && loadedBundles.Contains(entry.chainNames[i]))
            {
                continue;
            }
            // a stored hash text that does not parse to a valid Hash128 fails the whole chain
            Hash128 hash = Hash128.Parse(entry.chainHashes[i]);
            if (!hash.isValid)
            {
                return false;
            }
            // the first missing bundle ends the check, so later missing ones are neither checked
            // nor logged
            if (!Caching.IsVersionCached(entry.chainUrls[i], hash))
            {
                GameUtils.LogDebugIfEnabledFlag(LogPrefix + DescribeMissingBundle(entry, i));
                return false;
            }
        }
        return true;
    }

    public static bool HasActiveEntry()
    {
        LoadingEnvironmentRegistryData data = LoadRegistry();
        // a parked theme keeps its entry but has active false, so it reports false here
        return data.entries.Count > 0 && data.active;
    }

    // selecting the stored theme lifts all parks
    public static void SetThemeActive(bool active)
    {
        try
        {
            LoadingEnvironmentRegistryData data = LoadRegistry();
            // no write and no log happen when the state already is the requested one
            if (data.active == active)
            {
                return;
            }

            data.active = active;
            // deactivating leaves the park flags as they are, only selecting lifts them
            if (active)
            {
                data.crashParked = false;
                data.liteParked = false;
                data.liteParkNotice = false;
            }
            SaveRegistry();
            GameUtils.LogDebugIfEnabledFlag(LogPrefix +
                (active ? "stored theme selected" : "stored theme parked"));
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public static bool IsEntryCached(LoadingEnvironmentRegistryEntry entry, List<string> loadedBundles)
    {
        try
        {
            // a null entry is refused here, IsChainVersionCached reads the entry fields without a
            // check
            return entry != null && IsChainVersionCached(entry, loadedBundles);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // true while the caching system is not ready or the files were recorded under the current cache root
    static bool IsCacheRootCurrent(LoadingEnvironmentRegistryEntry entry)
    {
        try
        {
            // returning true when the cache cannot be asked keeps EnsureCacheRecorded from
            // re-recording on that alone
            if (!Caching.ready)
            {
                return true;
            }
            string cacheRoot = Caching.currentCacheForWriting.path;
            // a recorded root that differs from the current writing cache makes
            // EnsureCacheRecorded look the files up again
            return cacheRoot != null && cacheRoot.Equals(entry.cacheRoot);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return true;
        }
    }

    // replaces the whole chain description of a registry entry with the described one, every other field is kept
    static void ReplaceChain(LoadingEnvironmentRegistryEntry entry, List<string> names,
        List<Hash128> hashes, List<string> urls)
    {
        // the hashes are kept as text, the form RefreshChainFromManifest compares and
        // IsChainVersionCached parses back; chainFiles is not touched, so callers follow with
        // RecordCacheFiles
        entry.chainNames = new List<string>();
        entry.chainHashes = new List<string>();
        entry.chainUrls = new List<string>();
        for (int i = 0; i < names.Count; i++)
        {
            entry.chainNames.Add(names[i]);
            entry.chainHashes.Add(hashes[i].ToString());
            entry.chainUrls.Add(urls[i]);
        }
    }

    // the recorded cache files exist, bundles loaded right now are skipped
    static bool AreChainFilesPresent(LoadingEnvironmentRegistryEntry entry, List<string> loadedBundles)
    {
        try
        {
            if (!HasChainFiles(entry))
            {
                return false;
            }
            // HasChainFiles guarantees that chainFiles and chainNames have the same count, so
            // chainNames[i] names the bundle of chainFiles[i]
            for (int i = 0; i < entry.chainFiles.Count; i++)
            {
                // a bundle named in loadedBundles is not checked, with null every recorded file
                // must exist
                if (loadedBundles != null && loadedBundles.Contains(entry.chainNames[i]))
                {
                    continue;
                }
                if (!File.Exists(entry.chainFiles[i]))
                {
                    GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] cache file of " + entry.chainNames[i] +
                        " missing: " + entry.chainFiles[i]);
                    return false;
                }
            }
            return true;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // null counts as an empty list
    static bool AreSameLists(List<string> first, List<string> second)
    {
        // order matters: the lists x, y and y, x differ, while null and an empty list count as
        // equal
        int firstCount = first == null ? 0 : first.Count;
        int secondCount = second == null ? 0 : second.Count;
        if (firstCount != secondCount)
        {
            return false;
        }
        for (int i = 0; i < firstCount; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }
        return true;
    }

    public static void ClearAttemptIfMatches(LoadingEnvironmentRegistryEntry entry)
    {
        try
        {
            if (entry == null || !PlayerPrefs.HasKey(AttemptKey))
            {
                return;
            }
            // a record naming another theme is left in place for the next boot's
            // RegisterUncleanExit
            if (!PlayerPrefs.GetString(AttemptKey, "").Equals(entry.BuildPipeSeparatedKey()))
            {
                return;
            }
            ClearAttemptMarker();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    static bool HasChainFiles(LoadingEnvironmentRegistryEntry entry)
    {
        // a file count differing from the chain length, as after a chain was described but its
        // files were not found, makes the entry unusable
        if (entry == null || entry.chainFiles == null ||
            entry.chainFiles.Count == 0 || entry.chainFiles.Count != entry.chainNames.Count)
        {
            return false;
        }
        for (int i = 0; i < entry.chainFiles.Count; i++)
        {
            // any null or empty path fails the whole entry, the files are only used as a complete
            // set
            if (entry.chainFiles[i] == null || entry.chainFiles[i].Length == 0)
            {
                return false;
            }
        }
        return true;
    }

    // the cache file of a bundle with the given hash, looked up under the url file name without and with its extension and under the bundle name, null when none exists
    static string FindCacheFile(string cacheRoot, string bundleName, string url, string hash)
    {
        // for the url a/b/env.bundle?v=7 the query is cut, then everything up to the last slash,
        // leaving env.bundle; the candidates are env, env.bundle and the bundle name
        string fileName = url;
        int query = fileName.IndexOf('?');
        if (query >= 0)
        {
            fileName = fileName.Substring(0, query);
        }
        int slash = fileName.LastIndexOf('/');
        if (slash >= 0)
        {
            fileName = fileName.Substring(slash + 1);
        }
        // the candidate folders are tried in this order and the first existing data file wins
        List<string> folders = new List<string>();
        folders.Add(Path.GetFileNameWithoutExtension(fileName));
        folders.Add(fileName);
        folders.Add(bundleName);
        for (int i = 0; i < folders.Count; i++)
        {
            // an empty candidate, as for a url ending in a slash or a bundle name of length 0, is
            // skipped
            if (folders[i] == null || folders[i].Length == 0)
            {
                continue;
            }
            // the layout searched is cacheRoot, then the candidate folder, then the hash text,
            // then the data file
            string path = Path.Combine(Path.Combine(Path.Combine(cacheRoot, folders[i]), hash), CacheDataFileName);
            if (File.Exists(path))
            {
                return path;
            }
        }
        return null;
    }

    static string DescribeMissingBundle(LoadingEnvironmentRegistryEntry entry, int index)
    {
        return entry.envId + ": " + entry.chainNames[index] + " (" + entry.chainHashes[index] + ") is not in the disk cache";
    }

    // records the cache file of every chain bundle under the current cache root, nothing when one is missing
    static void RecordCacheFiles(LoadingEnvironmentRegistryEntry entry)
    {
        // cleared first so every early return leaves the entry with no files, which HasChainFiles
        // and IsEntryUsable then refuse
        entry.cacheRoot = "";
        entry.chainFiles = new List<string>();
        try
        {
            if (!Caching.ready)
            {
                GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] cache files of " + entry.envId +
                    " not recorded: caching system not ready");
                return;
            }
            string cacheRoot = Caching.currentCacheForWriting.path;
            if (cacheRoot == null || cacheRoot.Length == 0 || !Directory.Exists(cacheRoot))
            {
                GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] cache files of " + entry.envId + " not recorded: no cache root");
                return;
            }
            List<string> files = new List<string>();
            for (int i = 0; i < entry.chainNames.Count; i++)
            {
                string file = FindCacheFile(cacheRoot, entry.chainNames[i],
                    entry.chainUrls[i], entry.chainHashes[i]);
                if (file == null)
                {
                    GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] cache files of " + entry.envId +
                        " not recorded: no cache folder for " + entry.chainNames[i]);
                    // all or nothing: one missing bundle discards the files found so far and
                    // leaves the cleared fields
                    return;
                }
                files.Add(file);
            }
            entry.cacheRoot = cacheRoot;
            entry.chainFiles = files;
            // freshly recorded files lift the earlier direct failures, so IsEntryUsable accepts
            // the entry again
            entry.directFailures = 0;
            GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] cache files of " + entry.envId +
                " recorded under " + cacheRoot);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            // an exception also leaves the entry without files instead of with a partial set
            entry.cacheRoot = "";
            entry.chainFiles = new List<string>();
        }
    }

    // every bundle of the chain gets a fresh used time in the cache
    public static void MarkChainUsed(LoadingEnvironmentRegistryEntry entry)
    {
        try
        {
            if (entry == null || !Caching.ready)
            {
                return;
            }
            for (int i = 0; i < entry.chainNames.Count; i++)
            {
                // a hash text that does not parse is skipped rather than ending the loop, so the
                // other bundles of the chain are still marked
                Hash128 hash = Hash128.Parse(entry.chainHashes[i]);
                if (hash.isValid)
                {
                    Caching.MarkAsUsed(entry.chainUrls[i], hash);
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // the balance can switch the feature off, the stored theme is dropped then and a live environment destroyed
    public static bool IsDisabledByBalance()
    {
        try
        {
            // before the balance data is there the feature counts as on and nothing is dropped
            if (!GameBalance.Instance.HasBalanceData())
            {
                return false;
            }
            bool disabled = GameBalance.Instance.IsFdlseSet();
            if (disabled)
            {
                // the drop is flagged before the reset, and ResetRegistry leaves the drop key
                // alone, so the flag survives the cleared registry
                if (GetStoredEntryCount() > 0)
                {
                    GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] feature disabled by balance, registry cleared");
                    MarkDropped("feature disabled by balance");
                    ResetRegistry();
                }
                // the live environment is destroyed on every call while the feature is off, with
                // or without a stored theme
                LoadingEnvironmentManager.DestroyIfAlive();
            }
            return disabled;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // forgets the stored theme and the attempt record
    public static void ResetRegistry()
    {
        try
        {
            // a fresh empty instance replaces the cached one, so readers see no entries without
            // the player prefs being read again
            registry = new LoadingEnvironmentRegistryData();
            registry.version = RegistryVersion;
            PlayerPrefs.DeleteKey(RegistryKey);
            // the attempt record is erased too, so it cannot count against a theme stored later
            PlayerPrefs.DeleteKey(AttemptKey);
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public static bool IsFirstEntryAvailable()
    {
        try
        {
            if (!HasActiveEntry())
            {
                return false;
            }
            // HasActiveEntry guarantees an entry at index 0; passing null as loadedBundles
            // requires every recorded file to be on disk
            return IsEntryAvailable(LoadRegistry().entries[0], null);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    public static bool IsDropFlagSet()
    {
        try
        {
            return 1 == PlayerPrefs.GetInt(DropKey, 0);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // the attempt record names the theme the boot starts with
    public static void SetAttemptMarker(LoadingEnvironmentRegistryEntry entry)
    {
        try
        {
            if (entry == null)
            {
                return;
            }
            // saved at once, because the record must already be on disk if the boot dies, for
            // RecordUncleanExitOnStart to find it at the next start
            PlayerPrefs.SetString(AttemptKey, entry.BuildPipeSeparatedKey());
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public static bool TryEnterLiteModeFromFlag()
    {
        try
        {
            if (!IsLiteModeFlagged())
            {
                return false;
            }
            // unlike EnterLiteMode no live environment is destroyed, and true is returned whenever
            // the flag is set, whether a theme was parked or not
            ParkForLiteMode("lite game mode flagged");
            return true;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    // the direct cache files failed, the cache api is used until the chain is described again
    public static void RecordDirectFailure(LoadingEnvironmentRegistryEntry entry)
    {
        try
        {
            if (entry == null)
            {
                return;
            }
            // SaveRegistry writes the cached registry, so the count persists when entry is one of
            // its entries, as the ones PickReadyEntry returns; from then on IsEntryUsable refuses
            // the direct files
            entry.directFailures = entry.directFailures + 1;
            SaveRegistry();
            GameUtils.LogDebugIfEnabled("[LoadingEnv] direct cache files of " + entry.envId + " struck out (" +
                entry.directFailures + "), cache-api path until re-described");
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // the cache files are recorded again when they are missing or lie under another cache root
    public static void EnsureCacheRecorded(LoadingEnvironmentRegistryEntry entry)
    {
        try
        {
            if (entry == null)
            {
                return;
            }
            // an entry with direct failures whose files still exist under the current root is left
            // alone, because recording again would reset directFailures and bring the failed files
            // back
            if (entry.directFailures > 0 && AreChainFilesPresent(entry, null) && IsCacheRootCurrent(entry))
            {
                return;
            }
            // a usable entry whose files are present under the current root needs nothing
            if (IsEntryUsable(entry) && AreChainFilesPresent(entry, null) && IsCacheRootCurrent(entry))
            {
                return;
            }
            RecordCacheFiles(entry);
            // the registry is written only when the recording produced a usable set of files
            if (IsEntryUsable(entry))
            {
                SaveRegistry();
                GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] cache files of " + entry.envId + " recorded for the next boot");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    static LoadingEnvironmentRegistryData LoadRegistry()
    {
        // after the first call the player prefs are not read again, a later write to the key other
        // than through SaveRegistry is not seen
        if (registry != null)
        {
            return registry;
        }

        // this empty default stays when the key is missing, empty, unparsable or of another
        // version, and it reaches the player prefs only with the next save
        registry = new LoadingEnvironmentRegistryData();
        registry.version = RegistryVersion;
        try
        {
            if (PlayerPrefs.HasKey(RegistryKey))
            {
                string json = PlayerPrefs.GetString(RegistryKey, "");
                if (json.Length > 0)
                {
                    LoadingEnvironmentRegistryData data = JsonUtility.FromJson<LoadingEnvironmentRegistryData>(json);
                    // version 2 records are read as the current version
                    if (data != null && data.version == 2 && data.entries != null)
                    {
                        data.version = RegistryVersion;
                    }
                    // a record of version 1 or 4, or one without an entries list, is ignored
                    // rather than upgraded
                    if (data != null && data.version == RegistryVersion && data.entries != null)
                    {
                        registry = data;
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return registry;
    }

    // the random choice over the stored themes whose bundles are cached, null when none qualifies
    public static LoadingEnvironmentRegistryEntry PickReadyEntry(List<string> loadedBundles)
    {
        List<LoadingEnvironmentRegistryEntry> candidates = new List<LoadingEnvironmentRegistryEntry>();
        // the skip flags describe only this pick, their getters report them afterwards
        sceneBundleSkipped = false;
        skippedWhileCacheNotReady = false;
        try
        {
            LoadingEnvironmentRegistryData data = LoadRegistry();
            // when RecordUncleanExitOnStart already consumed the attempt record this finds nothing
            // and returns false
            bool changed = RegisterUncleanExit(data);
            for (int i = 0; i < data.entries.Count; i++)
            {
                LoadingEnvironmentRegistryEntry entry = data.entries[i];
                if (entry == null || !entry.IsEntryReadyF())
                {
                    MarkDropped("invalid registry entry");
                    // stepping i back after RemoveAt keeps the next entry from being passed over:
                    // with entries A and B and A removed at 0, i goes to -1 and the loop then
                    // reads B at 0
                    data.entries.RemoveAt(i);
                    i--;
                    changed = true;
                    continue;
                }
                // the refresh runs before the cache check because a new chain changes the hashes
                // and files that are checked below
                if (RefreshChainFromManifest(entry))
                {
                    changed = true;
                }

                // without a ready caching system the recorded cache files are checked directly
                bool cached = false;
                // when the caching system is ready it alone decides and the recorded files are not
                // consulted
                if (Caching.ready)
                {
                    cached = IsChainVersionCached(entry, loadedBundles);
                }
                else if (IsEntryUsable(entry) && IsEntryAvailable(entry, loadedBundles))
                {
                    cached = true;
                }
                else
                {
                    GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] skipping " + entry.envId +
                        " this time, caching system not ready and no direct cache files");
                    skippedWhileCacheNotReady = true;
                    // a skipped entry stays in the registry, only a confirmed miss drops it
                    continue;
                }

                if (!cached)
                {
                    GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] dropping " + entry.envId +
                        ", bundles no longer cached");
                    MarkDropped("bundles no longer cached");
                    data.entries.RemoveAt(i);
                    i--;
                    changed = true;
                    continue;
                }
                // an entry whose scene bundle is loaded stays stored but is not offered this time
                if (IsSceneBundleLoaded(entry, loadedBundles))
                {
                    GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] skipping " + entry.envId +
                        " this time, its scene bundle is currently loaded");
                    sceneBundleSkipped = true;
                    continue;
                }
                candidates.Add(entry);
            }

            // one save covers all removals, refreshed chains and unclean exit counts of this pick
            if (changed)
            {
                SaveRegistry();
            }
        }
        catch (Exception e)
        {
            // after an exception the candidates collected so far are still used for the choice
            GameUtils.LogException3(e);
        }

        if (candidates.Count == 0)
        {
            return null;
        }
        // Range with ints excludes the upper bound, so with 3 candidates the index is 0, 1 or 2
        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

    // lite game mode flag of the player prefs
    public static bool IsLiteModeFlagged()
    {
        try
        {
            return 1 == PlayerPrefs.GetInt(LiteModeKey, 0);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    public static void ClearDropFlagAfterSet()
    {
        // the same as ClearDropFlag, called by TrySetLoadingTheme once a new theme is stored
        ClearDropFlag();
    }

    // parks an active stored theme until the full mode returns
    static bool ParkForLiteMode(string reason)
    {
        LoadingEnvironmentRegistryData data = LoadRegistry();
        // an inactive theme, such as one already crash parked, is not lite parked, so
        // RestoreFullMode will not select it later
        if (data.entries.Count == 0 || !data.active)
        {
            return false;
        }

        data.active = false;
        data.liteParked = true;
        // the notice stays up until ClearLiteParkNotice, SetThemeActive(true), RestoreFullMode or
        // a new TrySetLoadingTheme lowers it
        data.liteParkNotice = true;
        SaveRegistry();
        GameUtils.LogDebugIfEnabledFlag(LogPrefix + reason +
            ", stored theme parked until the full mode returns");
        return true;
    }

    // flags the drop in the player prefs
    static void MarkDropped(string reason)
    {
        try
        {
            // only the value 1 is stored, the reason reaches only the debug log
            PlayerPrefs.SetInt(DropKey, 1);
            PlayerPrefs.Save();
            GameUtils.LogDebugIfEnabledFlag("[LoadingEnv] theme dropped from this device: " + reason);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    // a tree carrying an active video layer is out
    const string VideoLayerMark = "layervideo";

    // true when the scene bundle, the last of the chain, is loaded right now
    static bool IsSceneBundleLoaded(LoadingEnvironmentRegistryEntry entry, List<string> loadedBundles)
    {
        if (loadedBundles == null || entry.chainNames.Count == 0)
        {
            return false;
        }
        // a chain with no names never counts as loaded
        return loadedBundles.Contains(entry.chainNames[entry.chainNames.Count - 1]);
    }

    static bool HasActiveVideoLayer(Transform node)
    {
        // an inactive object hides its whole subtree, the children under it are not searched
        if (!node.gameObject.activeSelf)
        {
            return false;
        }
        // names are matched in lower case
        if (node.gameObject.name.ToLowerInvariant().Contains(VideoLayerMark))
        {
            return true;
        }
        // the search goes depth first and the first hit ends it
        for (int i = 0; i < node.childCount; i++)
        {
            if (HasActiveVideoLayer(node.GetChild(i)))
            {
                return true;
            }
        }
        return false;
    }

    // full mode back, a theme parked for lite mode is selected again
    public static void RestoreFullMode()
    {
        try
        {
            LoadingEnvironmentRegistryData data = LoadRegistry();
            // only a lite park is lifted here, a theme parked by a crash alone stays parked
            if (data.entries.Count == 0 || !data.liteParked)
            {
                return;
            }

            data.liteParked = false;
            data.liteParkNotice = false;
            data.active = true;
            // the crash park is lifted together with the lite park, so the theme is selected again
            // as a whole
            data.crashParked = false;
            SaveRegistry();
            // this runs only when a lite park was actually lifted
            Account.Instance2.LossCount = 1;
            GameUtils.LogDebugIfEnabledFlag(LogPrefix + "full mode back, stored theme selected again");
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
}
