/*
 * Turns one story collection's saved state into a SimpleJSON object and edits that state in place.
 * ToJson writes each field under a short key, leaving out most values that are zero or empty, and
 * writes the wardrobe-only fields only when asked. The other methods change the same lists and
 * counters that ToJson reads: the avatar item lists, the parallel name and key lists, environment
 * toggles, per-slot progress and Base64-encoded slot names. Slot-aware methods fall back to
 * ActiveSaveSlot when given -1 or an index out of range. GetWardrobeValue2 reads the avatar index
 * from the story save that AssetLookup and Account.Instance2 find.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Security.Cryptography;

public partial class AnthologySave
{
    /// <summary>
    /// Numbers are stored as strings. Most optional fields are written only when positive, so an
    /// absent key means the value was zero or less. When includeWardrobe is false, ExtraSlots, the
    /// accessory values and the name and key lists are left out. Progress, slot names, avatar
    /// items, environment lists, indices and counters are always considered.
    /// </summary>
    public SimpleJSON.JSONObject ToJson (bool includeWardrobe)
    {
        JSONObject json = new SimpleJSON.JSONObject ();
        json ["ind"] = AnthologyIndex.ToString ();
        // Unlike the other counters, zero is kept here and only negative values are omitted.
        if (ApkCount >= 0) {
            json ["find2"] = ApkCount.ToString ();
        }
        for (int i = 0; i < Progress.Length; i++) {
            // Slot 0 is always written under the bare "prgr" key, even when it is zero. Later
            // slots get the index as a suffix and are written only when positive. Example:
            // Progress {0,3,0} gives prgr "0" and prgr1 "3", and no prgr2.
            if (i == 0) {
                json ["prgr"] = Progress [i].ToString ();
            } else {
                if (Progress [i] > 0) {
                    json ["prgr" + i.ToString ()] = Progress [i].ToString ();
                }
            }
        }
        if (includeWardrobe == true) {
            for (int i = 0; i < ExtraSlots.Length; i++) {
                if (ExtraSlots [i] > 0) {
                    json ["csnffb" + i.ToString ()] = ExtraSlots [i].ToString ();
                }
            }

            if (AccessoryId > 0) {
                json ["acliffbw20"] = AccessoryId.ToString ();
            }
            if (AdValue > 0) {
                json ["acliffbw21"] = AdValue.ToString ();
            }
            if (AbsoluteValue > 0) {
                json ["acliffbw22"] = AbsoluteValue.ToString ();
            }

        }
        // Slot names are written only if at least one entry has text. A list made entirely of
        // empty strings is dropped, while a single named slot saves the whole array.
        bool allSlotsEmpty = true;
        for (int i = 0; i < SlotNames.Count; i++) {
            if (SlotNames [i].Value.Length > 0) {
                allSlotsEmpty = false;
                break;
            }
        }
        if (allSlotsEmpty == false) {
            // Entries are stored exactly as held. SetSlotNameTen puts them there already
            // Base64-encoded, and GetSlotName decodes them.
            json ["sslt"] = SlotNames;
        }
       

        // The three avatar lists are serialized whether or not includeWardrobe is set. Each is
        // attached below only when it has at least one entry.
        JSONArray primaryAvatars = new JSONArray ();
        for (int i = 0; i < PrimaryEntries.Count; i++) {
            primaryAvatars.Add (PrimaryEntries [i].ToJsonObject ());
        }
        JSONArray secondaryAvatars = new JSONArray ();
        for (int i = 0; i < SecondaryEntries.Count; i++) {
            secondaryAvatars.Add (SecondaryEntries [i].ToJsonObject ());
        }

        JSONArray tertiaryAvatars = new JSONArray ();
        for (int i = 0; i < TertiaryEntries.Count; i++) {
            tertiaryAvatars.Add (TertiaryEntries [i].ToJsonObject ());
        }


        // Each name list has a key list of matching order: acomp with apks, acomp1 with apks1, and
        // acomp2 with apks2. AddComponent2 fills each pair together.
        if (includeWardrobe == true) {
            if (PrimaryNames.Count > 0) {
                SimpleJSON.JSONArray primaryNamesArray = new SimpleJSON.JSONArray ();
                for (int i = 0; i < PrimaryNames.Count; i++) {
                    primaryNamesArray.Add (PrimaryNames [i]);
                }
                json ["acomp"] = primaryNamesArray;
            }
        }

        if (includeWardrobe == true) {
            if (SecondaryNames.Count > 0) {
                SimpleJSON.JSONArray secondaryNamesArray = new SimpleJSON.JSONArray ();
                for (int i = 0; i < SecondaryNames.Count; i++) {
                    secondaryNamesArray.Add (SecondaryNames [i]);
                }
                json ["acomp1"] = secondaryNamesArray;
            }
        }
        if (includeWardrobe == true) {
            if (TertiaryNames.Count > 0) {
                SimpleJSON.JSONArray tertiaryNamesArray = new SimpleJSON.JSONArray ();
                for (int i = 0; i < TertiaryNames.Count; i++) {
                    tertiaryNamesArray.Add (TertiaryNames [i]);
                }
                json ["acomp2"] = tertiaryNamesArray;
            }
        }


        if (includeWardrobe == true) {
            if (ComponentKeys.Count > 0) {
                SimpleJSON.JSONArray componentKeysArray = new SimpleJSON.JSONArray ();
                for (int i = 0; i < ComponentKeys.Count; i++) {
                    componentKeysArray.Add (ComponentKeys [i].ToString());
                }
                json ["apks"] = componentKeysArray;
            }
        }

        if (includeWardrobe == true) {
            if (BlockedLevels.Count > 0) {
                SimpleJSON.JSONArray blockedLevelsArray = new SimpleJSON.JSONArray ();
                for (int i = 0; i < BlockedLevels.Count; i++) {
                    blockedLevelsArray.Add (BlockedLevels [i].ToString());
                }
                json ["apks1"] = blockedLevelsArray;
            }
        }

        if (includeWardrobe == true) {
            if (ComponentKeysSlot2.Count > 0) {
                SimpleJSON.JSONArray componentKeysSlot2Array = new SimpleJSON.JSONArray ();
                for (int i = 0; i < ComponentKeysSlot2.Count; i++) {
                    componentKeysSlot2Array.Add (ComponentKeysSlot2 [i].ToString());
                }
                json ["apks2"] = componentKeysSlot2Array;
            }
        }


        // These three lists are saved even without includeWardrobe.
        if (AbsoluteIndices.Count > 0) {
            SimpleJSON.JSONArray absoluteIndicesArray = new SimpleJSON.JSONArray ();
            for (int i = 0; i < AbsoluteIndices.Count; i++) {
                absoluteIndicesArray.Add (AbsoluteIndices [i].ToString());
            }
            json ["acli20"] = absoluteIndicesArray;
        }
        if (AbTestIndices.Count > 0) {
            SimpleJSON.JSONArray abTestIndicesArray = new SimpleJSON.JSONArray ();
            for (int i = 0; i < AbTestIndices.Count; i++) {
                abTestIndicesArray.Add (AbTestIndices [i].ToString());
            }
            json ["acli21"] = abTestIndicesArray;
        }
        if (AcliValuesSlot2.Count > 0) {
            SimpleJSON.JSONArray acliValuesSlot2Array = new SimpleJSON.JSONArray ();
            for (int i = 0; i < AcliValuesSlot2.Count; i++) {
                acliValuesSlot2Array.Add (AcliValuesSlot2 [i].ToString());
            }
            json ["acli22"] = acliValuesSlot2Array;
        }



        if (primaryAvatars.Count > 0) {
            json ["avts"] = primaryAvatars;
        }
        if (secondaryAvatars.Count > 0) {
            json ["avts1"] = secondaryAvatars;
        }
        if (tertiaryAvatars.Count > 0) {
            json ["avts2"] = tertiaryAvatars;
        }

        // The "sav" and "hav" keys hold ActiveTags and ActiveBadges, which ToggleEnvRemove moves
        // names between.
        if (ActiveMarkers.Count > 0) {
            SimpleJSON.JSONArray activeMarkersArray = new SimpleJSON.JSONArray ();
            for (int i = 0; i < ActiveMarkers.Count; i++) {
                activeMarkersArray.Add (ActiveMarkers [i]);
            }
            json ["envlsrw"] = activeMarkersArray;
        }
        if (DisabledNames.Count > 0) {
            SimpleJSON.JSONArray disabledNamesArray = new SimpleJSON.JSONArray ();
            for (int i = 0; i < DisabledNames.Count; i++) {
                disabledNamesArray.Add (DisabledNames [i]);
            }
            json ["envlhrw"] = disabledNamesArray;
        }
        if (ActiveTags.Count > 0) {
            SimpleJSON.JSONArray activeTagsArray = new SimpleJSON.JSONArray ();
            for (int i = 0; i < ActiveTags.Count; i++) {
                activeTagsArray.Add (ActiveTags [i]);
            }
            json ["envlsav"] = activeTagsArray;
        }
        if (ActiveBadges.Count > 0) {
            SimpleJSON.JSONArray activeBadgesArray = new SimpleJSON.JSONArray ();
            for (int i = 0; i < ActiveBadges.Count; i++) {
                activeBadgesArray.Add (ActiveBadges [i]);
            }
            json ["envlhav"] = activeBadgesArray;
        }
       

        // AindasCounter is the value that AddBits and RemoveBits change by reference.
        if (AindasCounter > 0) {
            json ["bits"] = AindasCounter.ToString();
        }
        if (ActiveSaveSlot > 0) {
            json ["assli"] = ActiveSaveSlot.ToString();
        }
        

        // PrimaryIndex, SecondaryIndex and TertiaryIndex are omitted at zero. So is WardrobeIndex,
        // and zero is also the value that makes FindOrCreateAvatarItem use PrimaryEntries.
        if (PrimaryIndex > 0) {
            json ["aind"] = PrimaryIndex.ToString();
        }
        if (SecondaryIndex > 0) {
            json ["aind1"] = SecondaryIndex.ToString();
        }
        if (TertiaryIndex > 0) {
            json ["aind2"] = TertiaryIndex.ToString();
        }
        if (WardrobeIndex > 0) {
            json ["wind"] = WardrobeIndex.ToString();
        }
        if (AsIndexFirst > 0) {
            json ["aindas"] = AsIndexFirst.ToString();
        }
        if (AsIndexSecond > 0) {
            json ["aindas1"] = AsIndexSecond.ToString();
        }
        if (AsIndexThird > 0) {
            json ["aindas2"] = AsIndexThird.ToString();
        }


        if (Favorite > 0) {
            json ["fvrt"] = Favorite.ToString();
        }
        if (EffectCount > 0) {
            json ["laebs"] = EffectCount.ToString();
        }
        if (AnthologyCounter > 0) {
            json ["plht"] = AnthologyCounter.ToString();
        }
        if (CycleIndex > 0) {
            json ["vwht"] = CycleIndex.ToString();
        }

        return json;
    }

    public void AddBits(int bits)
    {
        // The counter is passed by reference, so GameUtils changes the stored field directly.
        GameUtils.SetBit (ref AindasCounter, bits);
    }

    /// <summary>
    /// A name found in ActiveBadges is only removed from there and is not added anywhere. Otherwise
    /// it is added to ActiveTags unless it is already present, so ActiveTags never gets a duplicate
    /// from this method. Matching uses string Equals, which is case-sensitive.
    /// </summary>
    public void ToggleEnvRemove(string name)
    {
        for (int i = 0; i < ActiveBadges.Count; i++) {
            if (ActiveBadges [i].Equals (name)) {
                ActiveBadges.RemoveAt (i);
                return;
            }
        }
        for (int i = 0; i < ActiveTags.Count; i++) {
            if (ActiveTags [i].Equals (name)) {
                return;
            }
        }
        ActiveTags.Add (name);
    }

    /// <summary>
    /// -1, or any index past the end of SlotNames, falls back to ActiveSaveSlot. Example: with 10
    /// names, slot 12 decodes SlotNames[ActiveSaveSlot].
    /// </summary>
    public string GetSlotName(int slot = -1)
    {
        if (slot < 0 || slot > SlotNames.Count - 1) {
            return GameUtils.DecodeBase64Utf8 (SlotNames [ActiveSaveSlot]);
        } else {
            return GameUtils.DecodeBase64Utf8 (SlotNames [slot]);
        }
    }
    public void RemoveBits(int bits)
    {
        GameUtils.ClearBit (ref AindasCounter, bits);
    }
    /// <summary>
    /// Returns -1 in three cases: the collection's first story index is below 1, no story save is
    /// found for the slot, or any exception is thrown. The exception is logged and not rethrown.
    /// The slot value is passed straight to FindStorySave2, which decides how -1 is handled.
    /// </summary>
    public int GetWardrobeValue2(int slot = -1)
    {

        try {
            int storyIndex = AssetLookup.GetFirstStoryIndex (AnthologyIndex);
            if (storyIndex >= 1) {
                StorySaveData storySave = Account.Instance2.FindStorySave2 (storyIndex, slot);
                if (storySave != null) {
                    // WardrobeIndex chooses which avatar the story save reports.
                    return storySave.Body.GetWardrobeIndex (WardrobeIndex);
                }
            }
        } catch (Exception ex) {
            GameUtils.LogExceptionWithPrefix (ex);

        }
        return -1;
    }
    /// <summary>
    /// Builds a new array of exactly ten entries and replaces SlotNames with it. Only the matching
    /// position gets the newly encoded name, and the rest are copied from the current list. A slot
    /// outside 0 to 9 replaces nothing, so the list is only rebuilt.
    /// </summary>
    public void SetSlotNameTen(int slot, string name)
    {
        SimpleJSON.JSONArray slotNames = new SimpleJSON.JSONArray ();
        for (int i = 0; i < 10; i++) {
            if (i == slot) {
                slotNames.Add (GameUtils.EncodeBase64Utf8 (name));
            } else {
                slotNames.Add (SlotNames [i]);
            }
        }
        SlotNames = slotNames;
    }

    /// <summary>
    /// WardrobeIndex 0, 1 or 2 selects PrimaryEntries, SecondaryEntries or TertiaryEntries. The
    /// first entry whose PrimaryId equals id is returned. If none matches, a new entry is appended,
    /// so a second call with the same id returns that same object. Example: WardrobeIndex 1 with id
    /// 7 absent adds one entry to SecondaryEntries, which ToJson later writes under "avts1".
    /// </summary>
    public DialogEntry FindOrCreateAvatarItem(int id)
    {
        if (WardrobeIndex == 0) {
            for (int i = 0; i < PrimaryEntries.Count; i++) {
                if (PrimaryEntries [i].PrimaryId == id) {
                    return PrimaryEntries [i];
                }
            }
            DialogEntry entry = new DialogEntry ();
            entry.PrimaryId = id;
            PrimaryEntries.Add (entry);
            return entry;
        } else if (WardrobeIndex == 1) {
            for (int i = 0; i < SecondaryEntries.Count; i++) {
                if (SecondaryEntries [i].PrimaryId == id) {
                    return SecondaryEntries [i];
                }
            }
            DialogEntry entry = new DialogEntry ();
            entry.PrimaryId = id;
            SecondaryEntries.Add (entry);
            return entry;
        } else if (WardrobeIndex == 2) {
            for (int i = 0; i < TertiaryEntries.Count; i++) {
                if (TertiaryEntries [i].PrimaryId == id) {
                    return TertiaryEntries [i];
                }
            }
            DialogEntry entry = new DialogEntry ();
            entry.PrimaryId = id;
            TertiaryEntries.Add (entry);
            return entry;
        }
        // Any other WardrobeIndex is logged and then handled like wardrobe 0, so a new item can
        // still be added, to PrimaryEntries.
        GameUtils.LogDebugIfOn ("AnthologySave.GetAvatar(), unsupported wardrobe index:" + WardrobeIndex.ToString ());

        for (int i = 0; i < PrimaryEntries.Count; i++) {
            if (PrimaryEntries [i].PrimaryId == id) {
                return PrimaryEntries [i];
            }
        }
        DialogEntry fallbackEntry = new DialogEntry ();
        fallbackEntry.PrimaryId = id;
        PrimaryEntries.Add (fallbackEntry);
        return fallbackEntry;
    }


    /// <summary>
    /// Out-of-range slots write to the active slot. Example: with three progress slots, slot 5 sets
    /// Progress[ActiveSaveSlot]. A valid slot is written directly.
    /// </summary>
    public void SetProgressValue(int value, int slot = -1)
    {
        if (slot < 0 || slot > Progress.Length - 1) {
            Progress [ActiveSaveSlot] = value;
        } else {
            Progress [slot] = value;
        }
    }
    /// <summary>
    /// Names and keys are appended as pairs, so position i in a name list matches position i in its
    /// key list: PrimaryNames with ComponentKeys, SecondaryNames with BlockedLevels, TertiaryNames
    /// with ComponentKeysSlot2. If the name already exists, the method returns early and the stored
    /// key is not replaced.
    /// </summary>
    public void AddComponent2(string name, int key, int wardrobe)
    {
        if (wardrobe == 0) {
            for (int i = 0; i < PrimaryNames.Count; i++) {
                if (PrimaryNames [i].Equals (name)) {
                    return;
                }
            }
            PrimaryNames.Add (name);
            ComponentKeys.Add (key);
        } else if (wardrobe == 1) {
            for (int i = 0; i < SecondaryNames.Count; i++) {
                if (SecondaryNames [i].Equals (name)) {
                    return;
                }
            }
            SecondaryNames.Add (name);
            BlockedLevels.Add (key);
        } else if (wardrobe == 2) {
            for (int i = 0; i < TertiaryNames.Count; i++) {
                if (TertiaryNames [i].Equals (name)) {
                    return;
                }
            }
            TertiaryNames.Add (name);
            ComponentKeysSlot2.Add (key);
        } else {
            // An unknown wardrobe value changes nothing and is only logged.
            GameUtils.LogDebugIfOn ("AnthologySave.AddAvatarComponentWardrobe(), unsupported wardrobe index:" + wardrobe.ToString ());
        }
    }
}
