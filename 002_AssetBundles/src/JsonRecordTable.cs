/*
 * Holds one JSON array of records and answers reads by index: each reader checks that an array is
 * assigned, pulls one key from that record as an int, string or comparison, and otherwise returns
 * a fixed fallback. Static accessors lazily share one instance, and each assignment method swaps
 * the whole array, so readers see whichever was assigned last. Collectors scan the array, drop
 * records an AppManager check flags, and gather one field from records matching a filter. Parsers
 * split delimited strings into scored LookupRecord entries, returning null on malformed input.
 * Localized helpers skip the array and query AssetLookup.
 */
using SimpleJSON;
using System.Collections.Generic;

public class JsonRecordTable
{
    /// <summary>
    /// The loaded array stays null until an assignment method runs. Every Has* check tests only
    /// this reference, so an empty array still counts as loaded and readers will index into it.
    /// </summary>
    private JSONArray records;
    /// <summary>
    /// Backing field for all the static accessors. It is only assigned while null and never
    /// cleared, so every accessor hands out the same object once the first call has created it.
    /// </summary>
    private static JsonRecordTable sharedInstance;

    /// <summary>
    /// Returns 0 when no array is loaded. Otherwise the index goes straight to the array with no
    /// range check in this class.
    /// </summary>
    public int ReadLoadedInt(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject[""].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// Reads the 'var' string of the record and returns a fixed string rather than null when
    /// nothing is loaded.
    /// </summary>
    public string ReadLoadedText(int index)
    {
        if (HasRecords())
        {
            return (string)records[index].AsObject["var"];
        }
        return "dceoiv";
    }

    public int ReadPresentInt(int index)
    {
        if (HasContent())
        {
            return records[index].AsObject[""].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// Lazily creates the shared instance. The other static accessors use the same field, so
    /// whichever is called first creates the object that all of them return afterwards.
    /// </summary>
    public static JsonRecordTable GetInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    public string ReadResidentText(int index)
    {
        if (HasLoadedRecords())
        {
            return (string)records[index].AsObject[" resident="];
        }
        return "%";
    }

    /// <summary>
    /// The fallback here is 1 rather than 0, so with nothing loaded callers receive the flag as
    /// set.
    /// </summary>
    public int ReadConfirmFlag(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["areyousure"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// Reads 'rar', which is the same key CollectSupportedIds compares against its filter. The
    /// fallback is 0.
    /// </summary>
    public int ReadRarityInt(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["rar"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// True only when a record is loaded and its 'p' value is strictly greater than threshold. For
    /// threshold 2, p of 3 gives true and p of 2 gives false. With nothing loaded the result is
    /// false.
    /// </summary>
    public bool IsPriorityAbove(int index, int threshold)
    {
        return HasRecords() && ((records[index].AsObject["p"].AsInt > threshold) ? 1 : 0) == 1;
    }

    public int ReadCrossCount(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["XXX"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// Replaces the loaded array reference. Passing null sends every reader back to its fallback
    /// value.
    /// </summary>
    public void SetRecords(JSONArray newRecords)
    {
        records = newRecords;
    }

    public static JsonRecordTable GetSharedInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    /// <summary>
    /// Does the same assignment as SetRecords and the other loader methods; whichever of them ran
    /// last decides what all readers see.
    /// </summary>
    public void ReplaceRecords(JSONArray newRecords)
    {
        records = newRecords;
    }

    /// <summary>
    /// False when nothing is loaded, so a missing table is never reported as priority zero.
    /// </summary>
    public bool IsPriorityZero(int index)
    {
        return HasTable() && records[index].AsObject["p"].AsInt == 0;
    }

    /// <summary>
    /// Defaults to 1 when nothing is loaded, unlike most int readers here, which default to 0.
    /// </summary>
    public int ReadDuplicateLimit(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["skduplicatecant0"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// A record counts only when 'isv' is exactly 1. Any other number, such as 2, gives false, and
    /// so does an unloaded table.
    /// </summary>
    public bool IsValidEntry(int index)
    {
        if (HasRecords())
        {
            JSONObject entry = records[index].AsObject;
            return 1 == entry["isv"].AsInt;
        }
        return false;
    }

    public int ReadMpsValue(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["mps"].AsInt;
        }
        return 0;
    }

    public int ReadChoiceMetaValue(int index)
    {
        if (HasEntries())
        {
            return records[index].AsObject["ERROR: ChoiceExtendedManager.InputDataIsValid() - step.choiceMeta is null."].AsInt;
        }
        return 0;
    }

    public string ReadRequestLabel(int index)
    {
        if (HasLoadedRecords())
        {
            return (string)records[index].AsObject["CLIENT.POSTEFFECTS.SPECTRUM.OVR"];
        }
        return "BackendRequestType.collectDailyRewardCalendar, exception, failing safe:";
    }

    /// <summary>
    /// Looks up the 'cardstitle' text for the index in the selected language. It never reads the
    /// loaded array, so its result does not depend on whether records are assigned.
    /// </summary>
    public string LocalizedCardsTitle(int index)
    {
        return AssetLookup.LookupLocalizedText(index, "cardstitle", LanguageManager.Instance.GetSelectedLanguage());
    }

    /// <summary>
    /// Reads the same 'XXX' key as ReadCrossCount but falls back to 1 instead of 0.
    /// </summary>
    public int ReadFallbackInt(int index)
    {
        if (HasEntries())
        {
            return records[index].AsObject["XXX"].AsInt;
        }
        return 1;
    }

    public int ReadEnglishFlag(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["eng"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// Property form of the same lazy accessor. Reading it creates the shared instance if none
    /// exists yet.
    /// </summary>
    public static JsonRecordTable Instance
    {
        get
        {
            if (sharedInstance == null)
            {
                sharedInstance = new JsonRecordTable();
            }
            return sharedInstance;
        }
    }

    /// <summary>
    /// Gives the number of records, or 0 when nothing is loaded, so a loop bounded by it runs zero
    /// times without a table.
    /// </summary>
    public int CountWhenLoaded()
    {
        if (HasRecords())
        {
            return records.Count;
        }
        return 0;
    }

    /// <summary>
    /// Reads the 'ok' key with a fallback of 1. ReadOkInt and ReadOkOrZero read the same key but
    /// fall back to 0.
    /// </summary>
    public int ReadOkFlag(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["ok"].AsInt;
        }
        return 1;
    }

    public int ReadAutoReaderFlag(int index)
    {
        if (HasData())
        {
            return records[index].AsObject["OnStoryInterfaceAutoReaderActivate"].AsInt;
        }
        return 0;
    }

    public void LoadRecords(JSONArray newRecords)
    {
        records = newRecords;
    }

    public string ReadFullscreenOption(int index)
    {
        if (HasEntries())
        {
            return (string)records[index].AsObject["OnFullscreenCardOptionClickLobby"];
        }
        return "update";
    }

    public int ReadMpiValue(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["mpi"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// True only when an array is loaded and the field equals 0. Unlike the negated checks such as
    /// IsAbsentOrZero, an unloaded table gives false here.
    /// </summary>
    public bool IsNonParallelDownload(int index)
    {
        return HasContent() && records[index].AsObject["Starting non-parallel download:"].AsInt == 0;
    }

    /// <summary>
    /// Turns the 'cind' value into a one-based label: a stored 4 yields "5". With nothing loaded,
    /// ReadCindIndex returns 1, so the label is "2".
    /// </summary>
    public string FormatNextIndex(int index)
    {
        int value = ReadCindIndex(index) + 1;
        return value.ToString() ?? "skinshopinfobonus";
    }

    public string ReadCanvasGroupNote(int index)
    {
        if (HasData())
        {
            return (string)records[index].AsObject["AnimationCanvasGroupAlpha - no canvas group attached."];
        }
        return "";
    }

    /// <summary>
    /// One of several identical null checks on records. Readers use them interchangeably, so all of
    /// them switch from fallback to real data at the same moment.
    /// </summary>
    public bool HasData()
    {
        return records != null;
    }

    public int ReadBlankIntOrOne(int index)
    {
        if (HasData())
        {
            return records[index].AsObject[""].AsInt;
        }
        return 1;
    }

    public int ReadHrdValue(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["hrd"].AsInt;
        }
        return 0;
    }

    public string ReadBlankText(int index)
    {
        if (HasData())
        {
            return (string)records[index].AsObject[""];
        }
        return "dceoiv";
    }

    /// <summary>
    /// Defaults to 1 when nothing is loaded.
    /// </summary>
    public int ReadServerSyncFlag(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject["serversync"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// Reads the same 'ok' key as ReadOkFlag but returns 0 when nothing is loaded.
    /// </summary>
    public int ReadOkInt(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["ok"].AsInt;
        }
        return 0;
    }

    public int ReadLoadedBundleFlag(int index)
    {
        if (HasRecordList())
        {
            return records[index].AsObject["Loaded asset bundle:"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// Walks every record in order. It keeps records for which IsBuildAboveNever returns false on
    /// 'pid' and whose category field equals filter, and adds one int from each kept record.
    /// Duplicates are kept in record order, and an unloaded table gives an empty list rather than
    /// null.
    /// </summary>
    public List<int> CollectUnownedIds(int filter)
    {
        List<int> list = new List<int>();
        if (HasLoadedRecords())
        {
            for (int i = 0; i < records.Count; i++)
            {
                JSONObject entry = records[i].AsObject;
                // A record must pass both tests: the AppManager check must return false and the
                // category value must equal filter exactly.
                if (!AppManager.GetInstanceOrWarnEmpty().IsBuildAboveNever(entry["pid"].AsInt) && entry["OnBackendGetUserSketchesException"].AsInt == filter)
                {
                    list.Add(entry["ProfileItem2.ReapplyStoredPublicProfileTheme(): the stored theme "].AsInt);
                }
            }
        }
        return list;
    }

    public static JsonRecordTable GetDefaultInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    public bool HasContent()
    {
        return records != null;
    }

    public string LocalizedAnthologyTitle(int index)
    {
        return AssetLookup.LookupLocalizedText(index, "anthology", LanguageManager.GetInstanceEight().GetCurrentLanguageThree());
    }

    public string ReadSpaceText(int index)
    {
        if (HasEntries())
        {
            return (string)records[index].AsObject[" "];
        }
        return "vhspauseovr";
    }

    public string ReadAnthologyNote(int index)
    {
        if (HasRecordList())
        {
            return (string)records[index].AsObject["ReleaseTimelineHub.Populate() - anthology "];
        }
        return "sketchtitles";
    }

    /// <summary>
    /// Runs the same scan as the other collectors, but the loop begins at index 1, so the record at
    /// index 0 is never considered. An unloaded table gives an empty list.
    /// </summary>
    public List<int> CollectUnclaimedValues(int filter)
    {
        List<int> list = new List<int>();
        if (HasTable())
        {
            for (int i = 1; i < records.Count; i++)
            {
                JSONObject entry = records[i].AsObject;
                // Records whose '{card}' value makes IsBuildBelowB return true are skipped
                // whatever their filter field holds.
                if (!AppManager.GetInstanceOrWarnNotFound().IsBuildBelowB(entry["{card}"].AsInt) && entry["sraogv2"].AsInt == filter)
                {
                    list.Add(entry["lightmodeintrobody2"].AsInt);
                }
            }
        }
        return list;
    }

    public int ReadContentSize(int index)
    {
        if (HasEntries())
        {
            return records[index].AsObject[" : content size "].AsInt;
        }
        return 0;
    }

    public bool HasEntries()
    {
        return records != null;
    }

    /// <summary>
    /// Reports hidden when nothing is loaded; once a table is loaded, it reports hidden only when
    /// 'h' is exactly 1.
    /// </summary>
    public bool IsHiddenFlag(int index)
    {
        if (HasEntries())
        {
            JSONObject entry = records[index].AsObject;
            return 1 == entry["h"].AsInt;
        }
        return true;
    }

    public int ReadThemeDownloadFlag(int index)
    {
        if (HasEntries())
        {
            return records[index].AsObject["OnLoadingThemeSelectorDownloadSuccess"].AsInt;
        }
        return 1;
    }

    public bool HasRecords()
    {
        return records != null;
    }

    public int ReadEposValue(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject["eposv"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// Gives the same result as CountWhenLoaded: the record count, or 0 with no array.
    /// </summary>
    public int CountIfData()
    {
        if (HasData())
        {
            return records.Count;
        }
        return 0;
    }

    /// <summary>
    /// True when a loaded record's 'rev' is at most threshold. With threshold 10, rev 10 gives true
    /// and rev 11 gives false. An unloaded table gives false.
    /// </summary>
    public bool IsRevisionWithin(int index, int threshold)
    {
        return HasRecords() && !(records[index].AsObject["rev"].AsInt > threshold);
    }

    public int ReadAvatarTutorialFlag(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["avatarcollectionstutor6body"].AsInt;
        }
        return 1;
    }

    public int ReadLiveThemesStop(int index)
    {
        if (HasData())
        {
            return records[index].AsObject["OnLiveProfileThemesLoaderStop"].AsInt;
        }
        return 0;
    }

    public int ReadAntCount(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["ant"].AsInt;
        }
        return 0;
    }

    public int ReadUpdateFlag(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject["update"].AsInt;
        }
        return 1;
    }

    public int ReadLayerChangeFlag(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["OnChoiceExtendedLayerChange"].AsInt;
        }
        return 1;
    }

    public static JsonRecordTable GetCachedInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    /// <summary>
    /// Uses the same at-most comparison as IsRevisionWithin, on a different key. With threshold 0,
    /// a stored 0 gives true and a stored 1 gives false.
    /// </summary>
    public bool IsExitSyncPending(int index, int threshold)
    {
        return HasRecords() && !(records[index].AsObject["OnSceneLobbyManagerExitSyncSuccess"].AsInt > threshold);
    }

    /// <summary>
    /// Reads the same 'var' key as ReadLoadedText; only the string returned with nothing loaded
    /// differs.
    /// </summary>
    public string ReadImportantVarText(int index)
    {
        if (HasContent())
        {
            return (string)records[index].AsObject["var"];
        }
        return "importanttitle";
    }

    public string ReadMidText(int index)
    {
        if (HasRecords())
        {
            return (string)records[index].AsObject["mid"];
        }
        return "";
    }

    public int ReadSnapshotFetchFlag(int index)
    {
        if (HasRecordList())
        {
            return records[index].AsObject["OnChapterSnapshotsBackendFetchException"].AsInt;
        }
        return 1;
    }

    public string ReadPopupHideText(int index)
    {
        if (HasContent())
        {
            return (string)records[index].AsObject["OnGenericPopupManagerHide"];
        }
        return "passpremiumunlockeddescX";
    }

    public bool IsFlagOne(int index)
    {
        return HasTable() && records[index].AsObject[""].AsInt == 1;
    }

    /// <summary>
    /// Excludes records for which MeetsRevisionOrAlways returns true on their 'author' value, so
    /// matches come only from records that check rejects. Scanning starts at index 0.
    /// </summary>
    public List<int> CollectAuthorMatches(int filter)
    {
        List<int> list = new List<int>();
        if (HasTable())
        {
            for (int i = 0; i < records.Count; i++)
            {
                JSONObject entry = records[i].AsObject;
                if (!AppManager.GetInstanceLogged().MeetsRevisionOrAlways(entry["author"].AsInt) && entry["OnApplicationFocusBasicSyncSuccess"].AsInt == filter)
                {
                    list.Add(entry["OnFriendsGiftPopulCollectPart2"].AsInt);
                }
            }
        }
        return list;
    }

    public int ReadPresentIntOrZero(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject[""].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// Returns true when nothing is loaded, or when the field is strictly greater than threshold.
    /// With threshold 5, a value of 7 gives true and a value of 5 gives false.
    /// </summary>
    public bool IsBelowThreshold(int index, int threshold)
    {
        return !HasContent() || (((records[index].AsObject[" not found, replacing with "].AsInt > threshold) ? 1 : 0) == 1);
    }

    public string ReadThemeText(int index)
    {
        if (HasEntries())
        {
            return (string)records[index].AsObject["ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): theme "];
        }
        return "voiceover";
    }

    /// <summary>
    /// True when nothing is loaded or when 'acomp' is 0, so an unloaded table reads as zero.
    /// </summary>
    public bool IsAbsentOrZero(int index)
    {
        return !HasRecords() || records[index].AsObject["acomp"].AsInt == 0;
    }

    /// <summary>
    /// Returns 1 rather than 0 when nothing is loaded. A loop bounded by it would then call readers
    /// with index 0, and those return their own fallbacks because the same null check applies.
    /// </summary>
    public int CountOrOne()
    {
        if (HasEntries())
        {
            return records.Count;
        }
        return 1;
    }

    public bool HasRecordList()
    {
        return records != null;
    }

    public int ReadLoadedIntOrZero(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject[""].AsInt;
        }
        return 0;
    }

    public void UpdateRecords(JSONArray newRecords)
    {
        records = newRecords;
    }

    /// <summary>
    /// Builds a one-based label from the '$' sort key: key 0 gives "1". With nothing loaded the key
    /// is 0, so the label is also "1".
    /// </summary>
    public string FormatPageLabel(int index)
    {
        int value = ReadSortKey(index) + 1;
        return value.ToString() ?? "cdtk";
    }

    /// <summary>
    /// Backs both FormatPageLabel and FormatSortLabel, so its fallback of 0 sets the unloaded value
    /// of both labels.
    /// </summary>
    public int ReadSortKey(int index)
    {
        if (HasRecordList())
        {
            return records[index].AsObject["$"].AsInt;
        }
        return 0;
    }

    public bool HasLoadedRecords()
    {
        return records != null;
    }

    public int ReadErtValue(int index)
    {
        if (HasContent())
        {
            return records[index].AsObject["ert"].AsInt;
        }
        return 1;
    }

    public string ReadTitleText(int index)
    {
        if (HasEntries())
        {
            return (string)records[index].AsObject["drcwmemotitle"];
        }
        return "ok";
    }

    public int ReadSlotOneInt(int index)
    {
        if (HasRecordList())
        {
            return records[index].AsObject["1"].AsInt;
        }
        return 0;
    }

    public static JsonRecordTable GetLazyInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    /// <summary>
    /// True when nothing is loaded; once a table is loaded, true only when the field is exactly 1.
    /// </summary>
    public bool IsMarkupFlagSet(int index)
    {
        return !HasLoadedRecords() || records[index].AsObject[")</nobr>"].AsInt == 1;
    }

    public string LocalizedEmptyKey(int index)
    {
        return AssetLookup.LookupLocalizedText(index, "", LanguageManager.GetInstanceEleven().GetSelectedLanguage());
    }

    public int ReadCutsceneShowFlag(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["OnCutsceneViewShow"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// This is the third reader of 'ok', identical to ReadOkInt except for which null check it
    /// calls.
    /// </summary>
    public int ReadOkOrZero(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject["ok"].AsInt;
        }
        return 0;
    }

    public void ApplyRecords(JSONArray newRecords)
    {
        records = newRecords;
    }

    public int ReadHoursShort(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["hoursshort"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// False with nothing loaded; otherwise true only when 'rev' is 0. The same key drives
    /// IsRevisionWithin and CollectSupportedIds.
    /// </summary>
    public bool IsRevZero(int index)
    {
        if (HasContent())
        {
            JSONObject entry = records[index].AsObject;
            return 0 == entry["rev"].AsInt;
        }
        return false;
    }

    public bool IsShareGroupAbove(int index, int threshold)
    {
        return HasEntries() && ((records[index].AsObject["socialrequestsharegr"].AsInt > threshold) ? 1 : 0) == 1;
    }

    public int ReadVolume(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["vol"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// An unloaded table counts as 1 here, so the result is true until an array is assigned.
    /// </summary>
    public bool IsAnthologyTitleOne(int index)
    {
        return !HasRecords() || records[index].AsObject["anthologiestitle"].AsInt == 1;
    }

    public bool IsDeleteClickZero(int index)
    {
        if (HasRecordList())
        {
            JSONObject entry = records[index].AsObject;
            return 0 == entry["OnFriendsPopupDeleteClick"].AsInt;
        }
        return false;
    }

    /// <summary>
    /// Localized lookup under 'timeoutwarning'. The language comes from GetSelectedLanguage on the
    /// GetInstanceFive accessor.
    /// </summary>
    public string LocalizedTimeoutWarning(int index)
    {
        return AssetLookup.LookupLocalizedText(index, "timeoutwarning", LanguageManager.GetInstanceFive().GetSelectedLanguage());
    }

    public int ReadTitleInt(int index)
    {
        if (HasEntries())
        {
            return records[index].AsObject["title"].AsInt;
        }
        return 1;
    }

    public string ReadPopupExceptionText(int index)
    {
        if (HasData())
        {
            return (string)records[index].AsObject["EmotionLoopManager.RegisterEmotionLoop(): Input data is invalid."];
        }
        return "OnBackendRequestSendGiftCardException";
    }

    public int ReadOvrFlag(int index)
    {
        if (HasData())
        {
            return records[index].AsObject["CLIENT.POSTEFFECTS.OLDVHS.OVR"].AsInt;
        }
        return 0;
    }

    public bool HasTable()
    {
        return records != null;
    }

    public int ReadLoadingBonusCount(int index)
    {
        if (HasRecordList())
        {
            return records[index].AsObject["[LoadingTheme] bonus free change spent, "].AsInt;
        }
        return 0;
    }

    public void ReplaceAllRecords(JSONArray newRecords)
    {
        records = newRecords;
    }

    public int ReadNotFoundFlag(int index)
    {
        if (HasContent())
        {
            return records[index].AsObject["_not_found"].AsInt;
        }
        return 0;
    }

    public int ReadCustServiceFlag(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["contactcustservice"].AsInt;
        }
        return 0;
    }

    public string ReadUnsubscribeText(int index)
    {
        if (HasContent())
        {
            return (string)records[index].AsObject["OnEmailUnsubscribeSuccess"];
        }
        return "rwt";
    }

    public int ReadFreeSpinsFlag(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject["OnRewardFreeSpinsClick"].AsInt;
        }
        return 0;
    }

    public List<int> CollectContinueMatches(int filter)
    {
        List<int> list = new List<int>();
        if (HasRecords())
        {
            for (int i = 1; i < records.Count; i++)
            {
                JSONObject entry = records[i].AsObject;
                if (!AppManager.GetInstanceOrLogCdn().AlwaysMeetsBuildME(entry["continue"].AsInt) && entry["p"].AsInt == filter)
                {
                    list.Add(entry["ok"].AsInt);
                }
            }
        }
        return list;
    }

    public string ReadLobbyEnvText(int index)
    {
        if (HasData())
        {
            return (string)records[index].AsObject["SceneLobbyManager2.LobbyLoungePart2(), lounge environment not found:"];
        }
        return " is already on its way";
    }

    /// <summary>
    /// Reads 'YYY' with a fallback of 0; ReadYyyOrOne reads the same key with a fallback of 1.
    /// </summary>
    public int ReadYyyValue(int index)
    {
        if (HasContent())
        {
            return records[index].AsObject["YYY"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// Builds LookupRecord entries from one record. The string under 'nomorediamonds' is split into
    /// parts, and each part from index 1 onward must split into exactly six pieces: piece 1 becomes
    /// Title and piece 0 becomes Description. Returns null when nothing is loaded, when the guard
    /// key is absent, when the text is empty, when any part has the wrong piece count, or when
    /// anything throws.
    /// </summary>
    public List<LookupRecord> ParseRecordsFromPrimary(int index)
    {
        try
        {
            if (HasRecordList())
            {
                JSONObject entry = records[index].AsObject;
                // Parsing proceeds only when this key is present on the record.
                if (entry[", increasing m_ReferencedCount."] != null)
                {
                    string text = (string)entry["nomorediamonds"];
                    if (text.Length > 0)
                    {
                        List<LookupRecord> list = new List<LookupRecord>();
                        // Part 0 never becomes a record, because the loop below starts at 1.
                        List<string> parts = GameUtils.SplitLinesTrimmed(text, 'K');
                        List<int> positions = new List<int>();
                        // Positions are optional. Without this key, or with an empty position
                        // string, the list stays empty and every record gets Position -1.
                        if (entry["areyousure"] != null)
                        {
                            string positionText = (string)entry["..."];
                            if (positionText.Length > 0)
                            {
                                positions = GameUtils.ParseIntList(positionText, unchecked((char)(-65)));
                            }
                        }
                        // Every record from one call shares a single score. It is 1 unless 'oid'
                        // is present and the checked string is longer than one character, in which
                        // case 'uen' supplies it.
                        int score = 1;
                        if (entry["oid"] != null && ((string)entry["OnAccountSignInRequestSuccess"]).Length > 1)
                        {
                            score = entry["uen"].AsInt;
                        }
                        // Positions are matched by part index. With parts 0 to 3 and a position
                        // list of length 3, parts 1 and 2 take positions[1] and positions[2],
                        // while part 3 gets -1.
                        for (int i = 1; i < parts.Count; i++)
                        {
                            string[] array = GameUtils.SplitRemoveEmpty(parts[i], unchecked((char)(-85)));
                            // A part that does not split into exactly six pieces makes the whole
                            // parse return null; it is not simply skipped.
                            if (array != null && array.Length == 6)
                            {
                                LookupRecord record = new LookupRecord();
                                record.Title = array[1];
                                record.Description = array[0];
                                if (i < positions.Count)
                                {
                                    record.Position = positions[i];
                                }
                                else
                                {
                                    record.Position = -1;
                                }
                                record.Score = score;
                                list.Add(record);
                                continue;
                            }
                            return null;
                        }
                        return list;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }
        catch (System.Exception ex)
        {
            // Any exception during reading or splitting is logged and turned into null, so callers
            // see the same result as for missing data.
            GameUtils.LogException3(ex);
            return null;
        }
    }

    /// <summary>
    /// Leaves records null, so a table built directly answers every read with its fallback until an
    /// array is assigned. It is a separate object from the shared instance.
    /// </summary>
    public JsonRecordTable()
    {
    }

    public string LocalizedCardsDesc(int index)
    {
        return AssetLookup.LookupLocalizedText(index, "cardsdesc", LanguageManager.Instance.GetSelectedLanguage());
    }

    /// <summary>
    /// Keeps records whose 'rev' is not reported unsupported by AppManager and whose 'rar' equals
    /// filter, and collects their 'id'. With filter 2, a record with rev 3, rar 2 and id 10 adds 10
    /// if UnsupportedRevision(3) is false; a record with rar 1 is skipped whatever its rev.
    /// </summary>
    public List<int> CollectSupportedIds(int filter)
    {
        List<int> list = new List<int>();
        if (HasRecords())
        {
            for (int i = 0; i < records.Count; i++)
            {
                JSONObject entry = records[i].AsObject;
                if (!AppManager.Instance.UnsupportedRevision(entry["rev"].AsInt) && entry["rar"].AsInt == filter)
                {
                    list.Add(entry["id"].AsInt);
                }
            }
        }
        return list;
    }

    public int ReadPValue(int index)
    {
        if (HasContent())
        {
            return records[index].AsObject["p"].AsInt;
        }
        return 0;
    }

    public int ReadEmptyKeyInt(int index)
    {
        if (HasRecordList())
        {
            return records[index].AsObject[""].AsInt;
        }
        return 0;
    }

    public string ReadDailyPopupHideText(int index)
    {
        if (HasLoadedRecords())
        {
            return (string)records[index].AsObject["OnDailyRewardPopupHide"];
        }
        return "OnResolutionChanged";
    }

    /// <summary>
    /// Reads the same 'XXX' key as ReadCrossCount and ReadFallbackInt, with a fallback of 1.
    /// </summary>
    public int ReadXxxIntOrOne(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["XXX"].AsInt;
        }
        return 1;
    }

    public static JsonRecordTable GetOrCreateInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    public int ReadWshcds(int index)
    {
        if (HasRecordList())
        {
            return records[index].AsObject["wshcds"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// Scans from index 0 and excludes records for which MeetsRevisionOrAlways returns true, then
    /// matches the category field against filter and collects 'no'.
    /// </summary>
    public List<int> CollectOverlayIds(int filter)
    {
        List<int> list = new List<int>();
        if (HasRecordList())
        {
            for (int i = 0; i < records.Count; i++)
            {
                JSONObject entry = records[i].AsObject;
                if (!AppManager.GetInstanceOrWarnEmpty().MeetsRevisionOrAlways(entry["CLIENT.AVATAR.OVERLAY"].AsInt) && entry["CanvasEnvironmentsFront"].AsInt == filter)
                {
                    list.Add(entry["no"].AsInt);
                }
            }
        }
        return list;
    }

    public int ReadSearchMoreCount(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["coverSearchMore"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// True when nothing is loaded; once a table is loaded, true only when 'sparkles' is 0.
    /// </summary>
    public bool IsSparklesZero(int index)
    {
        return !HasRecordList() || records[index].AsObject["sparkles"].AsInt == 0;
    }

    /// <summary>
    /// Same shape as ParseRecordsFromPrimary, but reads 'pt' and accepts parts that split into
    /// exactly two pieces. Piece 1 becomes Title and piece 0 becomes Description.
    /// </summary>
    public List<LookupRecord> ParseRecordsFromEng(int index)
    {
        try
        {
            if (HasLoadedRecords())
            {
                JSONObject entry = records[index].AsObject;
                if (entry["eng"] != null)
                {
                    string text = (string)entry["pt"];
                    // Text of one character or less is rejected here, whereas the other parsers
                    // reject only empty text.
                    if (text.Length > 1)
                    {
                        List<LookupRecord> list = new List<LookupRecord>();
                        List<string> parts = GameUtils.SplitLinesTrimmed(text, unchecked((char)(-59)));
                        List<int> positions = new List<int>();
                        // Here the presence check and the position string use the same 'saveSync'
                        // key.
                        if (entry["saveSync"] != null)
                        {
                            string positionText = (string)entry["saveSync"];
                            if (positionText.Length > 0)
                            {
                                positions = GameUtils.ParseIntList(positionText, 'f');
                            }
                        }
                        int score = 1;
                        // Score stays 1 unless '<color=' is present and the other checked string
                        // is non-empty; in that case the long 'areyousure…' key supplies it.
                        if (entry["<color="] != null && ((string)entry["OnBackendGetIncentRewardAdSuccess"]).Length > 0)
                        {
                            score = entry["areyousurerestartepbody0newcur"].AsInt;
                        }
                        for (int i = 1; i < parts.Count; i++)
                        {
                            string[] array = GameUtils.SplitString(parts[i], unchecked((char)(-73)));
                            if (array != null && array.Length == 2)
                            {
                                LookupRecord record = new LookupRecord();
                                record.Title = array[1];
                                record.Description = array[0];
                                if (i < positions.Count)
                                {
                                    record.Position = positions[i];
                                }
                                else
                                {
                                    record.Position = -1;
                                }
                                record.Score = score;
                                list.Add(record);
                                continue;
                            }
                            return null;
                        }
                        return list;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
            return null;
        }
    }

    /// <summary>
    /// The label is 'vol' plus one, so volume 0 gives "1". With nothing loaded, ReadVolume returns
    /// 0, so the label is also "1".
    /// </summary>
    public string FormatSequenceLabel(int index)
    {
        int value = ReadVolume(index) + 1;
        return value.ToString() ?? "";
    }

    public int ReadEpsValue(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["eps"].AsInt;
        }
        return 0;
    }

    public int ReadNewSaveFlag(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["NEWSAVE: Using new save system."].AsInt;
        }
        return 0;
    }

    public string ReadKillTimeText(int index)
    {
        if (HasRecordList())
        {
            return (string)records[index].AsObject["MonitorAndKillInfiniteRequest() time to kill request:"];
        }
        return "cat";
    }

    /// <summary>
    /// Returns 1 rather than 0 when nothing is loaded, matching CountOrOne.
    /// </summary>
    public int CountIfLoadedOrOne()
    {
        if (HasRecords())
        {
            return records.Count;
        }
        return 1;
    }

    /// <summary>
    /// Its fallback of 1 is what FormatNextIndex builds on when nothing is loaded.
    /// </summary>
    public int ReadCindIndex(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject["cind"].AsInt;
        }
        return 1;
    }

    public static JsonRecordTable GetSingletonInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    public string ReadBodyText(int index)
    {
        if (HasTable())
        {
            return (string)records[index].AsObject["body"];
        }
        return ";";
    }

    public string ReadExceptionText(int index)
    {
        if (HasRecordList())
        {
            return (string)records[index].AsObject["PlayerCharacterManager.UpdateAvatarGraphicsV2() - exception raised:"];
        }
        return "...";
    }

    /// <summary>
    /// Adds 0, so the label is the raw sort key. Key 3 gives "3", whereas FormatPageLabel gives "4"
    /// for the same record.
    /// </summary>
    public string FormatSortLabel(int index)
    {
        int value = ReadSortKey(index) + 0;
        return value.ToString() ?? "socialpremgiftcollecttitle";
    }

    /// <summary>
    /// True when nothing is loaded; once a table is loaded, true only when '_StripeNoise' is
    /// exactly 1.
    /// </summary>
    public bool IsStripeNoiseOne(int index)
    {
        return !HasData() || records[index].AsObject["_StripeNoise"].AsInt == 1;
    }

    public bool IsMvsOne(int index)
    {
        return HasRecords() && records[index].AsObject["mvs"].AsInt == 1;
    }

    public bool IsLoungeOpenZero(int index)
    {
        return HasLoadedRecords() && records[index].AsObject["OnLobbyLoungeOpenRequested"].AsInt == 0;
    }

    public string ReadEnText(int index)
    {
        if (HasRecordList())
        {
            return (string)records[index].AsObject["en"];
        }
        return "lastFilterTapped";
    }

    public int ReadIndexValue(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["i"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// Begins at index 1, like CollectUnclaimedValues, so the first record is never collected.
    /// HasMinimumVersionKF returning true excludes a record, and 'sig' must equal filter.
    /// </summary>
    public List<int> CollectSslIndices(int filter)
    {
        List<int> list = new List<int>();
        if (HasContent())
        {
            for (int i = 1; i < records.Count; i++)
            {
                JSONObject entry = records[i].AsObject;
                if (!AppManager.GetInstanceOrWarnEmpty().HasMinimumVersionKF(entry[""].AsInt) && entry["sig"].AsInt == filter)
                {
                    list.Add(entry["sslind"].AsInt);
                }
            }
        }
        return list;
    }

    public static JsonRecordTable GetCreatedInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new JsonRecordTable();
        }
        return sharedInstance;
    }

    public int ReadUidValue(int index)
    {
        if (HasTable())
        {
            return records[index].AsObject["uid"].AsInt;
        }
        return 0;
    }

    public int ReadXValue(int index)
    {
        if (HasData())
        {
            return records[index].AsObject["x"].AsInt;
        }
        return 1;
    }

    public int CountIfHasRecords()
    {
        if (HasContent())
        {
            return records.Count;
        }
        return 0;
    }

    public int ReadYyyOrOne(int index)
    {
        if (HasData())
        {
            return records[index].AsObject["YYY"].AsInt;
        }
        return 1;
    }

    public string ReadEnvText(int index)
    {
        if (HasRecords())
        {
            return (string)records[index].AsObject["env"];
        }
        return "";
    }

    public int ReadDailyRewardCount(int index)
    {
        if (HasData())
        {
            return records[index].AsObject["SceneLobbyManager2: daily return rewards collected, reward types paid: "].AsInt;
        }
        return 0;
    }

    public string LocalizedDrcwNextPage(int index)
    {
        return AssetLookup.LookupLocalizedText(index, "drcwnextpage", LanguageManager.GetInstanceFive().GetCurrentLanguageFive());
    }

    public int ReadEpiValue(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["epi"].AsInt;
        }
        return 0;
    }

    /// <summary>
    /// 'bv' holds the entries, 'epiv' the positions and 'w' the score. Every part from index 0 is
    /// used, with piece 0 as Title and piece 1 as Description. For example, if the split yields
    /// 'a+b' and 'c+d' and 'epiv' holds only 3, the result is (a, b, 3) and (c, d, -1), both with
    /// the 'w' score.
    /// </summary>
    public List<LookupRecord> ParseRecordsFromBv(int index)
    {
        try
        {
            if (HasRecords())
            {
                JSONObject entry = records[index].AsObject;
                if (entry["bv"] != null)
                {
                    string text = (string)entry["bv"];
                    if (text.Length > 0)
                    {
                        List<LookupRecord> list = new List<LookupRecord>();
                        List<string> parts = GameUtils.SplitLinesTrimmed(text, ',');
                        List<int> positions = new List<int>();
                        if (entry["epiv"] != null)
                        {
                            string positionText = (string)entry["epiv"];
                            if (positionText.Length > 0)
                            {
                                positions = GameUtils.ParseIntList(positionText, ',');
                            }
                        }
                        // Score defaults to 0 here, not 1 as in the other parsers, and is taken
                        // from 'w' only when that string is non-empty.
                        int score = 0;
                        if (entry["w"] != null && ((string)entry["w"]).Length > 0)
                        {
                            score = entry["w"].AsInt;
                        }
                        for (int i = 0; i < parts.Count; i++)
                        {
                            string[] array = GameUtils.SplitString(parts[i], '+');
                            // Exactly two pieces are required. A part with any other piece count,
                            // such as three, makes the whole call return null.
                            if (array != null && array.Length == 2)
                            {
                                LookupRecord record = new LookupRecord();
                                record.Title = array[0];
                                record.Description = array[1];
                                if (i < positions.Count)
                                {
                                    record.Position = positions[i];
                                }
                                else
                                {
                                    record.Position = -1;
                                }
                                record.Score = score;
                                list.Add(record);
                                continue;
                            }
                            return null;
                        }
                        // If the split yields no parts, the loop is skipped and an empty list is
                        // returned, not null.
                        return list;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }
        catch (System.Exception ex)
        {
            // Failures are logged and reported as null, the same as absent or malformed data.
            GameUtils.LogException3(ex);
            return null;
        }
    }

    public int ReadColorDriftValue(int index)
    {
        if (HasRecords())
        {
            return records[index].AsObject["_ColorDrift"].AsInt;
        }
        return 1;
    }

    /// <summary>
    /// Localized lookup under 'analogglitch_1'. The language comes from GetCurrentLanguageFour on
    /// the GetInstanceEleven accessor, not GetSelectedLanguage.
    /// </summary>
    public string LocalizedGlitchLabel(int index)
    {
        return AssetLookup.LookupLocalizedText(index, "analogglitch_1", LanguageManager.GetInstanceEleven().GetCurrentLanguageFour());
    }

    /// <summary>
    /// Defaults to 1 when nothing is loaded.
    /// </summary>
    public int ReadAlphaTexValue(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject["_AlphaTex"].AsInt;
        }
        return 1;
    }

    public int ReadEmptyKeyIntOrOne(int index)
    {
        if (HasLoadedRecords())
        {
            return records[index].AsObject[""].AsInt;
        }
        return 1;
    }
}
