/*
 * Keeps per-story wardrobe save state and the rules for changing it. There are three wardrobes,
 * numbered 0 to 2, and each has its own list of owned items with parallel pack ids, its own
 * avatars and snapshots, and its own set of exposed packs. Some methods take the wardrobe number
 * as an argument, while SetAvatarIndex, HasAvatarComponent and AddAvatarComponent read the
 * WardrobeIndex field, so that field must be set before calling them. Lookups by avatar or
 * snapshot create and store an empty DialogEntry on a miss, so they never return null but do grow
 * the saved lists. Any other wardrobe number is logged and either falls back to wardrobe 0 or does
 * nothing.
 */
using UnityEngine;
using Debug = GameUtils;

public partial class StorySaveBody
{
    public int GetActiveSlot2()
    {
        return this.ActiveSlot2;
    }
    public void SetDefaultSlot(int value)
    {
        this.DefaultSlot = value;
    }
    public void SetActiveSlot3(int value)
    {
        this.ActiveSlot3 = value;
    }
    public void SetApiLevel(int value)
    {
        this.ApiLevel = value;
    }
    public void SetCurrentPage(int value)
    {
        this.CurrentPage = value;
    }
    public void InitComponents()
    {
        // Replaces the whole array, so any counts held by earlier SafeCounter instances are
        // dropped rather than reset in place.
        this.Components = new SafeCounter[7];
        for (int i = 0; i < 7; i = i + 1)
        {
            this.Components[i] = new SafeCounter(0);
        }
    }
    public void ToggleEntry(string itemName, bool secondary = false)
    {
        // Chooses the handler by ApiVersion: 2 or above goes to the video-layer toggle, and lower
        // versions go to the pack-entry toggle.
        if (this.ApiVersion >= 2)
        {
            this.ToggleVideoLayer(itemName, secondary);
            return;
        }
        this.TogglePackEntry(itemName, secondary);
    }
    public void SetFallbackIndex(int index)
    {
        this.FallbackIndex = index;
    }
    public void CopyLoadoutParts(int sourceIndex, int targetIndex, bool copyPart1, bool copyPart0, bool copyPart2, bool copyPart3, bool copyPart4, bool copyPart5)
    {
        // Each flag copies one Lines slot from 0 to 5, so both Lines arrays need at least six
        // elements or the indexing throws. Slots whose flag is false keep the target's current
        // value.
        DialogEntry source = this.GetOrCreateLoadout(sourceIndex);
        DialogEntry target = this.GetOrCreateLoadout(targetIndex);
        if (copyPart1 == true)
        {
            target.Lines[1] = source.Lines[1];
        }
        if (copyPart0 == true)
        {
            target.Lines[0] = source.Lines[0];
        }
        if (copyPart2 == true)
        {
            target.Lines[2] = source.Lines[2];
        }
        if (copyPart3 == true)
        {
            target.Lines[3] = source.Lines[3];
        }
        if (copyPart4 == true)
        {
            target.Lines[4] = source.Lines[4];
        }
        if (copyPart5 == true)
        {
            target.Lines[5] = source.Lines[5];
        }
    }
    public DialogEntry GetAvatarSnapshotWithIndexInListWardrobe(int index, int wardrobeIndex)
    {
        // Looks up snapshots by list position, whereas GetAvatar matches on PrimaryId. On a miss
        // the new entry is appended at the end. For example, with 2 entries and index 2 it is
        // stored at position 2 with PrimaryId 2, and later calls return that same entry.
        if (wardrobeIndex == 0)
        {
            if (index < this.DefaultSlotItems.Count)
            {
                return this.DefaultSlotItems[index];
            }
            DialogEntry loadout = new DialogEntry();
            loadout.PrimaryId = index;
            this.DefaultSlotItems.Add(loadout);
            return loadout;
        }
        else if (wardrobeIndex == 1)
        {
            if (index < this.AltSlotItems.Count)
            {
                return this.AltSlotItems[index];
            }
            DialogEntry loadout2 = new DialogEntry();
            loadout2.PrimaryId = index;
            this.AltSlotItems.Add(loadout2);
            return loadout2;
        }
        else if (wardrobeIndex == 2)
        {
            if (index < this.StoredAvatars2.Count)
            {
                return this.StoredAvatars2[index];
            }
            DialogEntry loadout3 = new DialogEntry();
            loadout3.PrimaryId = index;
            this.StoredAvatars2.Add(loadout3);
            return loadout3;
        }
        else
        {
            // Any unknown wardrobe number falls back to the wardrobe 0 snapshot list after
            // logging.
            Debug.LogDebugIfOn("StorySaveBody.GetAvatarSnapshotWithIndexInListWardrobe(), unsupported wardrobe index:" + wardrobeIndex.ToString());
            if (index < this.DefaultSlotItems.Count)
            {
                return this.DefaultSlotItems[index];
            }
            DialogEntry loadout4 = new DialogEntry();
            loadout4.PrimaryId = index;
            this.DefaultSlotItems.Add(loadout4);
            return loadout4;
        }
    }
    public void UpdateCompositeKey()
    {
        // Joins the three values with "+" in a fixed order, so parts A, G and T give "A+G+T". This
        // must be called again after any of the three values changes.
        this.CompositeKey = this.AvatarName2 + "+" + this.Gender.ToString() + "+" + this.AudioTrack;
    }
    public void SetAvatarIndex(int avatarIndex)
    {
        // Stores the index for the wardrobe currently chosen by the WardrobeIndex field.
        // GetActiveAvatar reads these three fields back.
        if (this.WardrobeIndex == 0)
        {
            this.ActiveAvatarIndex0 = avatarIndex;
            return;
        }
        if (this.WardrobeIndex == 1)
        {
            this.ActiveAvatarIndex1 = avatarIndex;
            return;
        }
        if (this.WardrobeIndex == 2)
        {
            this.ActiveAvatarIndex2 = avatarIndex;
            return;
        }
        // For an unknown wardrobe the call is only logged, and no index is stored.
        Debug.LogDebugIfOn("StorySaveBody.SetAvatarIndex(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
    }
    public System.Collections.Generic.List<string> GetItemsWithPrefix(string prefix)
    {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        // An empty prefix returns an empty list rather than every item.
        if (prefix.Length > 0)
        {
            for (int i = 0; i < this.EquippedItems.Count; i++)
            {
                // The "layervideo" filter is tested on the raw name, before any alias mapping.
                if (this.EquippedItems[i].Contains("layervideo") == false)
                {
                    string text = this.EquippedItems[i];
                    // From data version 3 onward, names are mapped through ResolveItemAlias before
                    // the prefix test, so it is the resolved name that must match and be returned.
                    if (this.GetDataVersion() >= 3)
                    {
                        text = this.ResolveItemAlias(this.EquippedItems[i]);
                    }
                    // Prevents duplicates after aliasing. If two raw items resolve to the same
                    // name it appears once, and equipped items come before hidden layers in the
                    // result.
                    if (text.StartsWith(prefix) == true && list.Contains(text) == false)
                    {
                        list.Add(text);
                    }
                }
            }
            for (int j = 0; j < this.HiddenVideoLayers.Count; j ++)
            {
                if (this.HiddenVideoLayers[j].Contains("layervideo") == false)
                {
                    string text2 = this.HiddenVideoLayers[j];
                    if (this.GetDataVersion() >= 3)
                    {
                        text2 = this.ResolveItemAlias(this.HiddenVideoLayers[j]);
                    }
                    if (text2.StartsWith(prefix) == true && list.Contains(text2) == false)
                    {
                        list.Add(text2);
                    }
                }
            }
        }
        return list;
    }
    public void AddRecentItem(string item)
    {
        // A null or empty item is ignored, and RecentItems is created on first use.
        if (item == null || item.Length == 0)
        {
            return;
        }
        if (this.RecentItems == null)
        {
            this.RecentItems = new System.Collections.Generic.List<string>();
        }
        // Removing the item before adding it moves an existing entry to the end instead of storing
        // it twice.
        this.RecentItems.Remove(item);
        this.RecentItems.Add(item);
        // Caps the list at 93 by removing the entry at index 1 each time, so index 0 is never
        // removed here. A list of 93 that gains a new item reaches 94, then loses its second
        // element and returns to 93.
        while (this.RecentItems.Count > 93)
        {
            this.RecentItems.RemoveAt(1);
        }
    }
    public string GetLobbyAssetKey(string key)
    {
        // Forwards the key to FindLobbyAssetKey unchanged, the same as LookupLobbyAssetKey.
        return this.FindLobbyAssetKey(key);
    }
    public bool HasAvatarComponent(string itemName)
    {
        // A null or empty name always gives false, whichever wardrobe is chosen.
        if (itemName == null || itemName.Length == 0)
        {
            return false;
        }
        // The WardrobeIndex field chooses the owned list: 0 uses PackNames, 1 uses BottomItemPaths
        // and 2 uses ShoesItemPaths. Names are compared with string Equals.
        if (this.WardrobeIndex == 0)
        {
            for (int i = 0; i < this.PackNames.Count; i ++)
            {
                if (this.PackNames[i].Equals(itemName))
                {
                    return true;
                }
            }
        }
        else if (this.WardrobeIndex == 1)
        {
            for (int j = 0; j < this.BottomItemPaths.Count; j ++)
            {
                if (this.BottomItemPaths[j].Equals(itemName))
                {
                    return true;
                }
            }
        }
        else if (this.WardrobeIndex == 2)
        {
            for (int k = 0; k < this.ShoesItemPaths.Count; k = k + 1)
            {
                if (this.ShoesItemPaths[k].Equals(itemName))
                {
                    return true;
                }
            }
        }
        else
        {
            Debug.LogDebugIfOn("StorySaveBody.HasAvatarComponent(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
            return false;
        }
        return false;
    }
    public void AddAvatarComponent(string itemName, int packId)
    {
        // Each name list runs in parallel with its id list, so index i in the names matches index
        // i in the ids. AvatarPackIsUsedByAnyAvatarWardrobe depends on that pairing.
        if (this.WardrobeIndex == 0)
        {
            for (int i = 0; i < this.PackNames.Count; i = i + 1)
            {
                // A name already present stops the add, even if packId differs, so the first id
                // stored for that name is kept.
                if (this.PackNames[i].Equals(itemName))
                {
                    return;
                }
            }
            this.PackNames.Add(itemName);
            this.PackIds.Add(packId);
            return;
        }
        else if (this.WardrobeIndex == 1)
        {
            for (int j = 0; j < this.BottomItemPaths.Count; j = j + 1)
            {
                if (this.BottomItemPaths[j].Equals(itemName))
                {
                    return;
                }
            }
            this.BottomItemPaths.Add(itemName);
            this.BottomIds.Add(packId);
            return;
        }
        else if (this.WardrobeIndex == 2)
        {
            for (int k = 0; k < this.ShoesItemPaths.Count; k = k + 1)
            {
                if (this.ShoesItemPaths[k].Equals(itemName))
                {
                    return;
                }
            }
            this.ShoesItemPaths.Add(itemName);
            this.ShoesItemIds.Add(packId);
            return;
        }
        else
        {
            Debug.LogDebugIfOn("StorySaveBody.AddAvatarComponent(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
            return;
        }
    }
    public string ResolveItemAlias(string key)
    {
        string text = "";
        // ApiLevel chooses which alias resolver gives the intermediate name.
        if (this.ApiLevel >= 2)
        {
            text = this.ResolveAssetAlias(key);
        }
        else
        {
            text = this.ResolveAlias2(key);
        }
        // Tries to map the resolved name to a lobby key. If k resolves to a and a maps to L, this
        // records (k, a, L) and returns L. If no lobby key is found, it returns a.
        string text2 = this.FindLobbyAssetKey(text);
        if (text2.Length > 0)
        {
            this.RecordEvent(key, text, text2);
            return text2;
        }
        return text;
    }
    public bool AvatarPackIsUsedByAnyAvatarWardrobe(int packId, int wardrobeIndex)
    {
        // Takes the wardrobe as an argument rather than reading WardrobeIndex. It checks every
        // owned name stored with packId, since several names can share one id.
        if (wardrobeIndex == 0)
        {
            for (int i = 0; i < this.PackIds.Count; i ++)
            {
                if (this.PackIds[i] == packId)
                {
                    // For each matching name it scans every Lines slot of the equipped avatars
                    // first and then the snapshots. It returns true on the first match and skips
                    // null slots and null names.
                    for (int j = 0; j < this.EquippedAvatars0.Count; j ++)
                    {
                        for (int k = 0; k < this.EquippedAvatars0[j].Lines.Length; k ++)
                        {
                            if (this.EquippedAvatars0[j].Lines[k] != null && this.PackNames[i] != null && this.EquippedAvatars0[j].Lines[k].Equals(this.PackNames[i]))
                            {
                                return true;
                            }
                        }
                    }
                    for (int j = 0; j < this.DefaultSlotItems.Count; j ++)
                    {
                        for (int k = 0; k < this.DefaultSlotItems[j].Lines.Length; k ++)
                        {
                            if (this.DefaultSlotItems[j].Lines[k] != null && this.PackNames[i] != null && this.DefaultSlotItems[j].Lines[k].Equals(this.PackNames[i]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        else if (wardrobeIndex == 1)
        {
            // Wardrobe 1 follows the same steps using BottomIds and BottomItemPaths, against
            // EquippedAvatars1 and AltSlotItems.
            for (int i = 0; i < this.BottomIds.Count; i ++)
            {
                if (this.BottomIds[i] == packId)
                {
                    for (int j = 0; j < this.EquippedAvatars1.Count; j ++)
                    {
                        for (int k = 0; k < this.EquippedAvatars1[j].Lines.Length; k ++)
                        {
                            if (this.EquippedAvatars1[j].Lines[k] != null && this.BottomItemPaths[i] != null && this.EquippedAvatars1[j].Lines[k].Equals(this.BottomItemPaths[i]))
                            {
                                return true;
                            }
                        }
                    }
                    for (int j = 0; j < this.AltSlotItems.Count; j ++)
                    {
                        for (int k = 0; k < this.AltSlotItems[j].Lines.Length; k ++)
                        {
                            if (this.AltSlotItems[j].Lines[k] != null && this.BottomItemPaths[i] != null && this.AltSlotItems[j].Lines[k].Equals(this.BottomItemPaths[i]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        else if (wardrobeIndex == 2)
        {
            // Wardrobe 2 follows the same steps using ShoesItemIds and ShoesItemPaths, against
            // EquippedAvatars2 and StoredAvatars2.
            for (int i = 0; i < this.ShoesItemIds.Count; i ++)
            {
                if (this.ShoesItemIds[i] == packId)
                {
                    for (int j = 0; j < this.EquippedAvatars2.Count; j ++)
                    {
                        for (int k = 0; k < this.EquippedAvatars2[j].Lines.Length; k ++)
                        {
                            if (this.EquippedAvatars2[j].Lines[k] != null && this.ShoesItemPaths[i] != null && this.EquippedAvatars2[j].Lines[k].Equals(this.ShoesItemPaths[i]))
                            {
                                return true;
                            }
                        }
                    }
                    for (int j = 0; j < this.StoredAvatars2.Count; j ++)
                    {
                        for (int k = 0; k < this.StoredAvatars2[j].Lines.Length; k ++)
                        {
                            if (this.StoredAvatars2[j].Lines[k] != null && this.ShoesItemPaths[i] != null && this.StoredAvatars2[j].Lines[k].Equals(this.ShoesItemPaths[i]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            Debug.LogDebugIfOn("StorySaveBody.AvatarPackIsUsedByAnyAvatarWardrobe(), unsupported wardrobe index:" + wardrobeIndex.ToString());
        }
        return false;
    }
    public void AddAvatarPackHiddenExposedWardrobe(int packId, int wardrobeIndex)
    {
        if (wardrobeIndex == 0)
        {
            // Treats each exposed-pack list as a set, so adding an id already present does
            // nothing.
            for (int i = 0; i < this.ExposedPackIds0.Count; i = i + 1)
            {
                if (this.ExposedPackIds0[i] == packId)
                {
                    return;
                }
            }
            this.ExposedPackIds0.Add(packId);
            return;
        }
        else if (wardrobeIndex == 1)
        {
            for (int j = 0; j < this.ExposedPackIds1.Count; j = j + 1)
            {
                if (this.ExposedPackIds1[j] == packId)
                {
                    return;
                }
            }
            this.ExposedPackIds1.Add(packId);
            return;
        }
        else if (wardrobeIndex == 2)
        {
            for (int k = 0; k < this.ExposedPackIds2.Count; k = k + 1)
            {
                if (this.ExposedPackIds2[k] == packId)
                {
                    return;
                }
            }
            this.ExposedPackIds2.Add(packId);
            return;
        }
        else
        {
            Debug.LogDebugIfOn("StorySaveBody.AddAvatarPackHiddenExposedWardrobe(), unsupported wardrobe index:" + wardrobeIndex.ToString());
            return;
        }
    }
    public void ClearAvatarPacksHiddenExposedWardrobe(int wardrobeIndex)
    {
        // Clears only the given wardrobe's exposed packs and leaves the other two untouched.
        if (wardrobeIndex == 0)
        {
            this.ExposedPackIds0.Clear();
            return;
        }
        if (wardrobeIndex == 1)
        {
            this.ExposedPackIds1.Clear();
            return;
        }
        if (wardrobeIndex == 2)
        {
            this.ExposedPackIds2.Clear();
            return;
        }
        Debug.LogDebugIfOn("StorySaveBody.ClearAvatarPacksHiddenExposedWardrobe(), unsupported wardrobe index:" + wardrobeIndex.ToString());
    }
    public void AddLastSceneIds(System.Collections.Generic.List<int> sceneIds)
    {
        // Ignores null input and creates LastSceneIds on first use.
        if (sceneIds == null)
        {
            return;
        }
        if (this.LastSceneIds == null)
        {
            this.LastSceneIds = new System.Collections.Generic.List<int>();
        }
        for (int i = 0; i < sceneIds.Count; i = i + 1)
        {
            // Skips negative ids and any id already stored, including repeats within the same
            // input, and keeps the first-seen order. Adding [3, -1, 3, 5] to an empty list gives
            // [3, 5].
            if (sceneIds[i] >= 0 && !this.LastSceneIds.Contains(sceneIds[i]))
            {
                this.LastSceneIds.Add(sceneIds[i]);
            }
        }
    }
    public void DisableVideoLayer(string itemName)
    {
        // When ContentTier is below 2, video layer names that do not end in "loop" are left
        // unchanged.
        if (this.ContentTier < 2 && itemName.Contains("layervideo") == true && itemName.EndsWith("loop") == false)
        {
            return;
        }
        for (int i = 0; i < this.EnabledVideoLayers.Count; i ++)
        {
            // An enabled layer is simply removed, only its first occurrence, and is not added to
            // BlurredFocusItems.
            if (this.EnabledVideoLayers[i].Equals(itemName))
            {
                this.EnabledVideoLayers.RemoveAt(i);
                return;
            }
        }
        // A name that was not enabled is added to BlurredFocusItems once, and repeat calls leave
        // it unchanged.
        for (int j = 0; j < this.BlurredFocusItems.Count; j = j + 1)
        {
            if (this.BlurredFocusItems[j].Equals(itemName))
            {
                return;
            }
        }
        this.BlurredFocusItems.Add(itemName);
    }
    public string LookupLobbyAssetKey(string key)
    {
        return this.FindLobbyAssetKey(key);
    }
    public System.Collections.Generic.List<string> GetFilteredItems()
    {
        // Rebuilds the same shared list each call and returns that instance, so a reference kept
        // by a caller changes on the next call.
        this.FilteredItems.Clear();
        for (int i = 0; i < this.CandidateItems.Count; i ++)
        {
            // Keeps the candidates for which ContainsEntry is false, in their original order.
            if (this.ContainsEntry(this.CandidateItems[i]) == false)
            {
                this.FilteredItems.Add(this.CandidateItems[i]);
            }
        }
        return this.FilteredItems;
    }
    public DialogEntry GetActiveAvatar(int wardrobeIndex)
    {
        if (wardrobeIndex == 0)
        {
            // Resolves the stored active index for the wardrobe through GetAvatar, so the result
            // is never null.
            return this.GetAvatar(this.ActiveAvatarIndex0, wardrobeIndex);
        }
        if (wardrobeIndex == 1)
        {
            return this.GetAvatar(this.ActiveAvatarIndex1, wardrobeIndex);
        }
        if (wardrobeIndex == 2)
        {
            return this.GetAvatar(this.ActiveAvatarIndex2, wardrobeIndex);
        }
        Debug.LogDebugIfOn("StorySaveBody.GetActiveAvatar(), unsupported wardrobe index:" + wardrobeIndex.ToString());
        // For an unknown wardrobe it uses ActiveAvatarIndex0. GetAvatar then logs again and
        // searches the wardrobe 0 list.
        return this.GetAvatar(this.ActiveAvatarIndex0, wardrobeIndex);
    }
    public DialogEntry GetAvatar(int index, int wardrobeIndex)
    {
        if (wardrobeIndex == 0)
        {
            // Searches linearly for a matching PrimaryId rather than a list position. On a miss it
            // appends a new empty avatar with that id, so each unseen index adds one saved entry.
            int n = 0;
            while (n < this.EquippedAvatars0.Count)
            {
                if (this.EquippedAvatars0[n].PrimaryId == index)
                {
                    return this.EquippedAvatars0[n];
                }
                n += 1;
            }
            DialogEntry avatar = new DialogEntry();
            avatar.PrimaryId = index;
            this.EquippedAvatars0.Add(avatar);
            return avatar;
        }
        else if (wardrobeIndex == 1)
        {
            int i = 0;
            while (i < this.EquippedAvatars1.Count)
            {
                if (this.EquippedAvatars1[i].PrimaryId == index)
                {
                    return this.EquippedAvatars1[i];
                }
                i += 1;
            }
            DialogEntry avatar2 = new DialogEntry();
            avatar2.PrimaryId = index;
            this.EquippedAvatars1.Add(avatar2);
            return avatar2;
        }
        else if (wardrobeIndex == 2)
        {
            int j = 0;
            while (j < this.EquippedAvatars2.Count)
            {
                if (this.EquippedAvatars2[j].PrimaryId == index)
                {
                    return this.EquippedAvatars2[j];
                }
                j += 1;
            }
            DialogEntry avatar3 = new DialogEntry();
            avatar3.PrimaryId = index;
            this.EquippedAvatars2.Add(avatar3);
            return avatar3;
        }
        else
        {
            // Any unknown wardrobe number uses the wardrobe 0 avatar list, searching and creating
            // the same way.
            Debug.LogDebugIfOn("StorySaveBody.GetAvatar(), unsupported wardrobe index:" + wardrobeIndex.ToString());
            int k = 0;
            while (k < this.EquippedAvatars0.Count)
            {
                if (this.EquippedAvatars0[k].PrimaryId == index)
                {
                    return this.EquippedAvatars0[k];
                }
                k += 1;
            }
            DialogEntry avatar4 = new DialogEntry();
            avatar4.PrimaryId = index;
            this.EquippedAvatars0.Add(avatar4);
            return avatar4;
        }
    }
}
