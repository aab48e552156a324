/*
 * Holds a player's save state as public fields and lists, with helpers that keep paired lists
 * index-aligned and free of duplicate names. Methods that take a wardrobe index (0, 1, 2) pick one
 * of three sets of avatar lists; any other index is logged through GameUtils.LogError2 and handled
 * as wardrobe 0. Snapshots are DialogEntry objects with six Lines slots: SetAvatarParts fills one
 * from the active avatar, and ApplySnapshotToActive or CommitAvatarSnapshot later copy its
 * non-empty slots back. The toggle methods check an opposing list first, so a name found there is
 * removed instead of being added.
 */
using SimpleJSON;
using System.Collections.Generic;

public partial class StorySaveBody
{
    public int ItemId = -1;
    public string AvatarName = "";
    public string AvatarId = "";
    public string AvatarName2 = "";
    public string CompositeKey = "";
    public string AudioTrack = "";
    public string EyeStyle = "";
    public string ConfirmLabel = "";
    public string Category = "";
    public string Signature = "";
    public string Background = "";

    public int FallbackIndex = -1;
    /// <summary>
    /// This list and the other wardrobe and effect lists start empty rather than null, so the
    /// linear scans below need no null checks on a fresh save.
    /// </summary>
    public List<string> EquippedItems = new List<string>();
    public List<string> GlassesItems = new List<string>();
    public List<string> HiddenVideoLayers = new List<string>();
    public List<string> HiddenSecondaryItems = new List<string>();
    public List<string> EnabledVideoLayers = new List<string>();
    public List<string> BlurredFocusItems = new List<string>();
    public List<string> DisabledEffects = new List<string>();
    public List<string> EnabledEffects = new List<string>();
    /// <summary>
    /// PackNames and PackIds are parallel lists for wardrobe 0, filled together by AddWardrobeItem,
    /// so position i of one matches position i of the other.
    /// </summary>
    public List<string> PackNames = new List<string>();
    /// <summary>
    /// BottomItemPaths and BottomIds form the parallel pair for wardrobe 1.
    /// </summary>
    public List<string> BottomItemPaths = new List<string>();
    /// <summary>
    /// ShoesItemPaths and ShoesItemIds form the parallel pair for wardrobe 2.
    /// </summary>
    public List<string> ShoesItemPaths = new List<string>();
    public List<string> PinnedTags = new List<string>();
    public List<string> BottomExtraPaths = new List<string>();
    public List<string> LockedTags = new List<string>();
    public List<int> ExposedPackIds0 = new List<int>();
    public List<int> ExposedPackIds1 = new List<int>();
    public List<int> ExposedPackIds2 = new List<int>();
    public List<int> PackIds = new List<int>();
    public List<int> BottomIds = new List<int>();
    public List<int> ShoesItemIds = new List<int>();
    public List<int> FavoriteIds = new List<int>();
    public List<int> PackSlots = new List<int>();
    public List<int> OwnedIds = new List<int>();
    public JSONObject PackJson = new JSONObject();
    public List<string> AcquiredItems = new List<string>();

    public JSONObject ColorJson = new JSONObject();
    public float CanvasHeight = 1f;
    public string LocaleName = "";
    public string LanguageCode = "en";
    public int QualityLevel = 1;
    
    public List<int> UnlockedIds = new List<int>(); 
    public int PendingIndex = -1;                
    /// <summary>
    /// SettingKeys and SettingValues are parallel lists that SetSettingValue keeps at equal length.
    /// </summary>
    public List<string> SettingKeys = new List<string>();   
    public List<string> SettingValues = new List<string>();    

    private List<DialogEntry> Avatars = new List<DialogEntry>();

    public List<string> Favorites = new List<string>();
    public List<string> BlockedNames = new List<string>();
    public List<string> ColorTags = new List<string>();
    /// <summary>
    /// AliasFrom[i] maps to AliasTo[i]; RemoveAlias deletes both halves of a pair together.
    /// </summary>
    public List<string> AliasFrom = new List<string>();
    public List<string> AliasTo = new List<string>();
    public List<string> LobbyAssetNames = new List<string>();
    public List<string> LobbyAssetIds = new List<string>();
    public List<string> PropNames = new List<string>();
    public List<string> SoundNames = new List<string>();
    public int ActiveSlot = -1;
    public List<string> CodeNames = new List<string>();
    public List<int> CodeValues = new List<int>();
    public string LastSceneName = "";
    public List<int> LastSceneIds = new List<int>();
    public List<string> RecentItems = new List<string>();

    /// <summary>
    /// HasFlag searches this list.
    /// </summary>
    private List<string> CandidateItems = new List<string>();
    private List<string> PendingRemovals = new List<string>();
    private List<MessageLog> Overlays = new List<MessageLog>();
    private List<MessageLog> SecondaryEntries = new List<MessageLog>();

    /// <summary>
    /// Avatars for wardrobes 0, 1 and 2, read and extended by GetOrCreateAvatar and counted by
    /// GetAvatarCountForWardrobe.
    /// </summary>
    private List<DialogEntry> EquippedAvatars0 = new List<DialogEntry>();
    private List<DialogEntry> EquippedAvatars1 = new List<DialogEntry>();
    private List<DialogEntry> EquippedAvatars2 = new List<DialogEntry>();

    /// <summary>
    /// Snapshot lists counted per wardrobe by GetSnapshotCountForWardrobe: this one for 0,
    /// AltSlotItems for 1, StoredAvatars2 for 2.
    /// </summary>
    private List<DialogEntry> DefaultSlotItems = new List<DialogEntry>();
    private List<DialogEntry> AltSlotItems = new List<DialogEntry>();
    private List<DialogEntry> StoredAvatars2 = new List<DialogEntry>();

    public List<string> PendingLogs = new List<string>();
    public List<int> TimelineIds = new List<int>();
    public List<int> TimelineStarts = new List<int>();
    public List<int> TimelineEnds = new List<int>();
    public List<TextJoiner> Effects = new List<TextJoiner>();

    private List<string> FilteredItems = new List<string>();

    public StorySaveBody()
    {
        // Field initializers have already run, so InitComponents sees every list allocated.
        InitComponents();
    }

    /// <summary>
    /// Makes a single pass over the alias table. A match replaces the current name and the scan
    /// continues, so a later pair can map the new name again: with A→B at index 0 and B→C at index
    /// 1, "A" resolves to "C". A name with no matching entry comes back unchanged.
    /// </summary>
    private string ResolveAlias2(string sceneName)
    {
        int tries = 5;
        string result = sceneName;
        while(tries-- > 0)
        {
            for(int i=0; i<AliasFrom.Count; ++i)
                if (AliasFrom[i].Equals(result))
                    result = AliasTo[i];
            break;
        }
        return result;
    }

    /// <summary>
    /// Returns true only on an exact, case-sensitive match in CandidateItems.
    /// </summary>
    public bool HasFlag(string name)
    {
        for(int i=0; i<CandidateItems.Count; ++i)
            if(CandidateItems[i].Equals(name))
                return true;
        return false;
    }

    /// <summary>
    /// Deletes every pair whose source equals sceneName. After each RemoveAt the scan restarts from
    /// zero, because removal shifts the later indices. The AliasTo.Count check keeps the paired
    /// removal in range.
    /// </summary>
    public void RemoveAlias(string sceneName)
    {
        bool done;
        do
        {
            done = true;
            for (int i = 0; i < AliasFrom.Count; ++i)
                if (AliasFrom[i].Equals(sceneName) && AliasTo.Count > i)
                {
                    AliasFrom.RemoveAt(i);
                    AliasTo.RemoveAt(i);
                    done = false;
                    break;
                }
        } while (!done);
    }

    /// <summary>
    /// Adds name and itemIndex to the name/id pair for the chosen wardrobe. A name already present
    /// returns early, so its stored index keeps its first value.
    /// </summary>
    public void AddWardrobeItem(string name, int itemIndex, int wardrobe)
    {
        if(wardrobe==0)
        {
            for(int i=0; i<PackNames.Count; ++i)
                if (PackNames[i].Equals(name))
                    return;
            PackNames.Add(name);
            PackIds.Add(itemIndex);
        }
        else if (wardrobe == 1)
        {
            for (int i = 0; i < BottomItemPaths.Count; ++i)
                if (BottomItemPaths[i].Equals(name))
                    return;
            BottomItemPaths.Add(name);
            BottomIds.Add(itemIndex);
        }
        else if (wardrobe == 2)
        {
            for (int i = 0; i < ShoesItemPaths.Count; ++i)
                if (ShoesItemPaths[i].Equals(name))
                    return;
            ShoesItemPaths.Add(name);
            ShoesItemIds.Add(itemIndex);
        }
        else
            GameUtils.LogError2("StorySaveBody.AddAvatarComponentWardrobe(), unsupported wardrobe index:" + wardrobe.ToString());
    }

    /// <summary>
    /// Appends name to Favorites unless the scan, which begins at index 0, finds an equal entry.
    /// </summary>
    public void AddUniqueTag(string name)
    {
        for (int i=0; i<Favorites.Count; ++i)
            if (Favorites[i].Equals(name))
                return;
        Favorites.Add(name);
    }

    /// <summary>
    /// Names containing "layervideo" that don't end in "loop" are ignored while ContentTier is
    /// below 2. Otherwise a name listed in BlurredFocusItems is removed from there and not enabled,
    /// and only a name absent from both lists is appended to EnabledVideoLayers.
    /// </summary>
    public void ToggleVideoLayer(string name)
    {
        if (ContentTier < 2 && name.Contains("layervideo") && !name.EndsWith("loop"))
            return;
        for (int i = 0; i < BlurredFocusItems.Count; ++i)
            if (BlurredFocusItems[i].Equals(name))
            {
                BlurredFocusItems.RemoveAt(i);
                return;
            }

        for (int i = 0; i < EnabledVideoLayers.Count; ++i)
            if (EnabledVideoLayers[i].Equals(name))
                return;

        EnabledVideoLayers.Add(name);
    }

    /// <summary>
    /// Works like ToggleVideoLayer, using DisabledEffects as the opposing list and EnabledEffects
    /// as the target.
    /// </summary>
    public void ToggleVideoLoop(string name)
    {
        if (ContentTier < 2 && name.Contains("layervideo") && !name.EndsWith("loop"))
            return;
        for (int i = 0; i < DisabledEffects.Count; ++i)
            if (DisabledEffects[i].Equals(name))
            {
                DisabledEffects.RemoveAt(i);
                return;
            }

        for (int i = 0; i < EnabledEffects.Count; ++i)
            if (EnabledEffects[i].Equals(name))
                return;

        EnabledEffects.Add(name);
    }

    /// <summary>
    /// Overwrites the value of an existing key, or appends key and value together so both lists
    /// stay aligned.
    /// </summary>
    public void SetSettingValue(string name, string value)
    {
        for(int i=0; i<SettingKeys.Count; ++i)
            if(SettingKeys[i].Equals(name))
            {
                SettingValues[i] = value;
                return;
            }
        SettingKeys.Add(name);
        SettingValues.Add(value);
    }
    
    /// <summary>
    /// Assigns new lists instead of clearing them, so any caller still holding the old lists keeps
    /// their previous contents.
    /// </summary>
    public void ResetSceneState()
    {
        ActiveSlot = -1;
        CodeNames = new List<string>();
        CodeValues = new List<int>();
        LastSceneName = "";
        LastSceneIds = new List<int>();
        RecentItems = new List<string>();
    }

    /// <summary>
    /// Returns the existing entry when index is below the list's Count. Otherwise it appends a new
    /// entry with PrimaryId = index, which lands at position Count: with Count 2, index 5 creates
    /// an entry at position 2 whose PrimaryId is 5.
    /// </summary>
    public DialogEntry GetOrCreateAvatar(int index, int wardrobe)
    {
        if (wardrobe == 0)
        {
            if (index < EquippedAvatars0.Count)
                return EquippedAvatars0[index]; 
            DialogEntry avatar = new DialogEntry();
            avatar.PrimaryId = index;
            EquippedAvatars0.Add(avatar);
            return avatar;
        }
        if (wardrobe == 1)
        {
            if (index < EquippedAvatars1.Count)
                return EquippedAvatars1[index];
            DialogEntry avatar = new DialogEntry();
            avatar.PrimaryId = index;
            EquippedAvatars1.Add(avatar);
            return avatar;
        }
        if (wardrobe == 2)
        {
            if (index < EquippedAvatars2.Count)
                return EquippedAvatars2[index];
            DialogEntry avatar = new DialogEntry();
            avatar.PrimaryId = index;
            EquippedAvatars2.Add(avatar);
            return avatar;
        }
        // An unsupported wardrobe falls through to the same lookup on wardrobe 0.
        GameUtils.LogError2("StorySaveBody.GetAvatarWithIndexInListWardrobe(), unsupported wardrobe index:" + wardrobe.ToString());
        
        if (index < EquippedAvatars0.Count)
            return EquippedAvatars0[index];
        DialogEntry fallbackAvatar = new DialogEntry();
        fallbackAvatar.PrimaryId = index;
        EquippedAvatars0.Add(fallbackAvatar);
        return fallbackAvatar;
    }

    public int GetAvatarCountForWardrobe(int wardrobe)
    {
        if (wardrobe == 0)
            return EquippedAvatars0.Count;
        if (wardrobe == 1)
            return EquippedAvatars1.Count;
        if (wardrobe == 2)
            return EquippedAvatars2.Count;
        GameUtils.LogError2("StorySaveBody.GetAvatarsCountWardrobe(), unsupported wardrobe index:" + wardrobe.ToString());
        return EquippedAvatars0.Count;
    }

    public int GetSnapshotCountForWardrobe(int wardrobe)
    {
        if (wardrobe == 0)
            return DefaultSlotItems.Count;
        if (wardrobe == 1)
            return AltSlotItems.Count;
        if (wardrobe == 2)
            return StoredAvatars2.Count;
        GameUtils.LogError2("StorySaveBody.GetAvatarsSnapshotsCountWardrobe(), unsupported wardrobe index:" + wardrobe.ToString());
        return DefaultSlotItems.Count;
    }

    public void SetActiveSlot(int value)
    {
        ActiveSlot = value;
    }

    /// <summary>
    /// The value is stored in ContentTier, which the two toggle methods compare against 2.
    /// </summary>
    public void SetQualityLevel(int value)
    {
        ContentTier = value;
    }

    public int GetMode()
    {
        return Mode;
    }

    public int GetRank()
    {
        return DefaultSlot;
    }

    public void SetStage(int value)
    {
        ExtraCount = value;
    }

    public int GetVersion()
    {
        return CurrentPage;
    }

    /// <summary>
    /// Returns the last entry of RecentItems, or "" when the list is null or empty.
    /// </summary>
    public string GetLastScene()
    {
        if (RecentItems == null || RecentItems.Count == 0)
            return "";
        return RecentItems[RecentItems.Count - 1];
    }

    /// <summary>
    /// The cast enum value indexes Components; a null array or an out-of-range stat yields 0.
    /// </summary>
    public int GetSectionValue(PlayerStat stat)
    {
        if(Components != null && (int)stat < Components.Length)
            return Components[(int)stat].Value();
        return 0;
    }

    /// <summary>
    /// Returns the first Avatars entry whose Title matches exactly, or null when none does.
    /// </summary>
    public DialogEntry FindAvatarByName(string title)
    {
        for(int i=0; i<Avatars.Count; ++i)
            if (Avatars[i].Title.Equals(title))
                return Avatars[i];
        return null;
    }

    /// <summary>
    /// Selects the snapshot for the current WardrobeIndex through that wardrobe's active index,
    /// falling back to wardrobe 0.
    /// </summary>
    public DialogEntry GetActiveAvatarSnapshot()
    {
        if (WardrobeIndex == 0)
            return GetOrCreateSnapshot(ActiveAvatarIndex0); 
        if (WardrobeIndex == 1)
            return GetOrCreateSnapshot(ActiveAvatarIndex1);
        if (WardrobeIndex == 2)
            return GetOrCreateSnapshot(ActiveAvatarIndex2);

        GameUtils.LogError2("StorySaveBody.GetActiveAvatarSnapshot(), unsupported wardrobe index:" + WardrobeIndex.ToString());
        return GetOrCreateSnapshot(ActiveAvatarIndex0);
    }

    public DialogEntry GetActiveAvatar()
    {
        if (WardrobeIndex == 0)
            return GetOrCreateLoadout(ActiveAvatarIndex0);
        if (WardrobeIndex == 1)
            return GetOrCreateLoadout(ActiveAvatarIndex1);
        if(WardrobeIndex==2)
            return GetOrCreateLoadout(ActiveAvatarIndex2);

        GameUtils.LogError2("StorySaveBody.GetActiveAvatar(), unsupported wardrobe index:" + WardrobeIndex.ToString());
        return GetOrCreateLoadout(ActiveAvatarIndex0);
    }

    /// <summary>
    /// Only non-empty snapshot slots overwrite the avatar: a snapshot of {"", "x", "", "", "", ""}
    /// changes slot 1 alone. The snapshot is then reset to six empty strings, so applying it a
    /// second time changes nothing.
    /// </summary>
    public void ApplySnapshotToActive()
    {
        DialogEntry snapshot = GetActiveAvatarSnapshot();
        DialogEntry avatar = GetActiveAvatar();

        for (int part = 0; part < snapshot.Lines.Length; part++)
            if (snapshot.Lines[part].Length > 0)
                avatar.Lines[part] = snapshot.Lines[part];
        snapshot.Lines = new string[6] { "", "", "", "", "", "" };
    }

    /// <summary>
    /// Copies the same way as ApplySnapshotToActive, but from the snapshot at snapshotIndex. It
    /// clears the snapshot only when SecondaryId is 0, so a snapshot given a nonzero owner by
    /// SetAvatarParts survives repeated commits.
    /// </summary>
    public void CommitAvatarSnapshot(int snapshotIndex)
    {
        DialogEntry snapshot = GetOrCreateSnapshot(snapshotIndex);
        DialogEntry avatar = GetActiveAvatar();

        for (int part = 0; part < snapshot.Lines.Length; part++)
            if (snapshot.Lines[part].Length > 0)
                avatar.Lines[part] = snapshot.Lines[part];

        if (snapshot.SecondaryId == 0)
            snapshot.Lines = new string[6] { "", "", "", "", "", "" };
    }

    public int GetSelectedIndex()
    {
        return FallbackIndex;
    }

    /// <summary>
    /// Hands back the PendingLogs list itself, so changes made by the caller show up in the save.
    /// </summary>
    public System.Collections.Generic.List<string> GetRecordedVideoLayers()
    {
        return PendingLogs;
    }

    /// <summary>
    /// Resets the snapshot, tags it with ownerId, then copies only the flagged slots from the
    /// active avatar. The flags map to slots by name, not by parameter position: copyPart1 comes
    /// first but fills Lines[1]. Unflagged slots stay "", so a later apply or commit leaves those
    /// avatar slots untouched.
    /// </summary>
    public void SetAvatarParts(int ownerId, int snapshotIndex, bool copyPart1, bool copyPart0, bool copyPart2, bool copyPart3, bool copyPart4, bool copyPart5)
    {
        DialogEntry snapshot = GetOrCreateSnapshot(snapshotIndex);
        DialogEntry avatar = GetActiveAvatar();

        snapshot.Lines = new string[6] { "", "", "", "", "", "" };
        snapshot.SecondaryId = ownerId;

        if (copyPart1)
            snapshot.Lines[1] = avatar.Lines[1];
        if (copyPart0)
            snapshot.Lines[0] = avatar.Lines[0];
        if (copyPart2)
            snapshot.Lines[2] = avatar.Lines[2];
        if (copyPart3)
            snapshot.Lines[3] = avatar.Lines[3];
        if (copyPart4)
            snapshot.Lines[4] = avatar.Lines[4];
        if (copyPart5)
            snapshot.Lines[5] = avatar.Lines[5];
    }
}
