/*
 * Holds one story's saved state and fills it from a SimpleJSON object through LoadFromJson3, which
 * resets most scalars and lists to defaults before reading each optional key. Progress is an array
 * with one entry per save slot. GetProgress and SetProgress send out-of-range or omitted indices
 * to the entry chosen by ActiveSaveSlot, so they depend on that field being set by loading first.
 * Other members edit single fields: one wardrobe index per wardrobe, a bit in AindasCounter, the
 * wrapping CycleIndex, and one encoded entry in SlotNames.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public partial class AnthologySave
{
    public int AnthologyIndex;

    /// <summary>
    /// One value per save slot, indexed by ActiveSaveSlot when callers give no valid index.
    /// </summary>
    private int[] Progress;

    /// <summary>
    /// PrimaryIndex, SecondaryIndex and TertiaryIndex are written by SetWardrobeIndex for wardrobes
    /// 0, 1 and 2 and loaded from "aind", "aind1" and "aind2".
    /// </summary>
    private int PrimaryIndex;

    private int SecondaryIndex;

    private int TertiaryIndex;

    public int WardrobeIndex;

    private int AsIndexFirst;

    private int AsIndexSecond;

    private int AsIndexThird;

    public int Favorite;

    public int EffectCount;

    public int AnthologyCounter;

    public int CycleIndex;

    /// <summary>
    /// Used as a bit set: SetFlagBits sets bits in it, and loading replaces the whole value from
    /// "bits".
    /// </summary>
    public int AindasCounter;

    /// <summary>
    /// Loading resets values above 9 to 0 and reports them, so values 0 through 9 survive a load.
    /// </summary>
    public int ActiveSaveSlot;

    /// <summary>
    /// Filled only when LoadFromJson3 is called with includeExtras set; otherwise its entries are
    /// left unchanged.
    /// </summary>
    public int[] ExtraSlots;

    public int AccessoryId;

    public int AdValue;

    public int AbsoluteValue;

    /// <summary>
    /// Rebuilds SlotNames as a new 87-entry array rather than editing it in place. For index 3,
    /// entries 0–2 and 4–86 are copied from the current SlotNames and entry 3 becomes the Base64
    /// form of value. An index outside 0–86 yields an unchanged copy.
    /// </summary>
    public void SetSlotValue(int index, string value)
    {
        JSONArray jSONArray = new JSONArray();
        for (int i = 0; i < 87; i++)
        {
            if (i == index)
            {
                jSONArray.Add(GameUtils.EncodeBase64Utf8(value));
            }
            else
            {
                jSONArray.Add(SlotNames[i]);
            }
        }
        // Replacing the reference means anything still holding the old array keeps the old
        // contents.
        SlotNames = jSONArray;
    }

    public void SetFlagBits(int bit)
    {
        // Passed by ref so the helper changes the field itself, not a copy.
        GameUtils.SetBit(ref AindasCounter, bit);
    }

    /// <summary>
    /// The default index of -1, and any index past the last slot, write to the active save slot.
    /// For example, with three slots and ActiveSaveSlot 1, both SetProgress(7) and SetProgress(7,
    /// 5) set Progress[1] to 7.
    /// </summary>
    public void SetProgress(int value, int index = -1)
    {
        if (index < 0 || index > Progress.Length - 1)
        {
            Progress[ActiveSaveSlot] = value;
        }
        else
        {
            Progress[index] = value;
        }
    }

    public void AdvanceViewIndex()
    {
        CycleIndex++;
        // The comparison is strictly greater-than, so CycleIndex can equal MaxMessageLength; the
        // call after that wraps it to 0.
        if (CycleIndex > AppConfig.MaxMessageLength)
        {
            CycleIndex = 0;
        }
    }

    /// <summary>
    /// Fields are read in a fixed order inside one try block. If an exception occurs partway,
    /// fields already read keep their new values, later fields keep their old ones, and the error
    /// is only logged.
    /// </summary>
    public void LoadFromJson3(JSONObject json, bool includeExtras)
    {
        try
        {
            AnthologyIndex = json["ind"].AsInt;
            // Set to -1 first, so a save without "find2" is marked as -1 rather than 0.
            ApkCount = -1;
            if (json["find2"] != null)
            {
                ApkCount = json["find2"].AsInt;
            }
            // Slot 0 always reads "prgr" with no presence check. Later slots read "prgr1", "prgr2"
            // and so on only when the key exists. With three slots and only "prgr" and "prgr2"
            // present, Progress[1] keeps its previous value.
            for (int i = 0; i < Progress.Length; i++)
            {
                if (i == 0)
                {
                    Progress[i] = json["prgr"].AsInt;
                }
                else if (json["prgr" + i] != null)
                {
                    Progress[i] = json["prgr" + i].AsInt;
                }
            }
            // Unlike most fields below, these extras are not reset when their keys are absent;
            // they keep whatever they held before the call.
            if (includeExtras)
            {
                for (int j = 0; j < ExtraSlots.Length; j++)
                {
                    if (json["csnffb" + j] != null)
                    {
                        ExtraSlots[j] = json["csnffb" + j].AsInt;
                    }
                }
                if (json["acliffbw20"] != null)
                {
                    AccessoryId = json["acliffbw20"].AsInt;
                }
                if (json["acliffbw21"] != null)
                {
                    AdValue = json["acliffbw21"].AsInt;
                }
                if (json["acliffbw22"] != null)
                {
                    AbsoluteValue = json["acliffbw22"].AsInt;
                }
            }
            // When "sslt" is missing, SlotNames stays as it was instead of being cleared.
            if (json["sslt"] != null)
            {
                SlotNames = json["sslt"].AsArray;
            }
            // The three entry lists are replaced with new instances. A missing key therefore
            // yields an empty list, and references held elsewhere to the old lists are not
            // updated.
            PrimaryEntries = new List<DialogEntry>();
            if (json["avts"] != null)
            {
                JSONArray jSONArray = json["avts"].AsArray;
                for (int k = 0; k < jSONArray.Count; k++)
                {
                    DialogEntry entry = new DialogEntry();
                    entry.LoadFromJsonSixteenth(jSONArray[k].AsObject);
                    PrimaryEntries.Add(entry);
                }
            }
            SecondaryEntries = new List<DialogEntry>();
            if (json["avts1"] != null)
            {
                JSONArray jSONArray2 = json["avts1"].AsArray;
                for (int l = 0; l < jSONArray2.Count; l++)
                {
                    DialogEntry entry2 = new DialogEntry();
                    entry2.LoadFromJsonSixteenth(jSONArray2[l].AsObject);
                    SecondaryEntries.Add(entry2);
                }
            }
            TertiaryEntries = new List<DialogEntry>();
            if (json["avts2"] != null)
            {
                JSONArray jSONArray3 = json["avts2"].AsArray;
                for (int m = 0; m < jSONArray3.Count; m++)
                {
                    DialogEntry entry3 = new DialogEntry();
                    entry3.LoadFromJsonSixteenth(jSONArray3[m].AsObject);
                    TertiaryEntries.Add(entry3);
                }
            }
            // The name, key and marker lists below are cleared in place, so any reference held
            // elsewhere to these lists sees the new contents. Each list is left empty when its key
            // is absent.
            PrimaryNames.Clear();
            if (json["acomp"] != null)
            {
                JSONArray jSONArray4 = json["acomp"].AsArray;
                for (int n = 0; n < jSONArray4.Count; n++)
                {
                    PrimaryNames.Add((string)jSONArray4[n]);
                }
            }
            SecondaryNames.Clear();
            if (json["acomp1"] != null)
            {
                JSONArray jSONArray5 = json["acomp1"].AsArray;
                for (int num = 0; num < jSONArray5.Count; num++)
                {
                    SecondaryNames.Add((string)jSONArray5[num]);
                }
            }
            TertiaryNames.Clear();
            if (json["acomp2"] != null)
            {
                JSONArray jSONArray6 = json["acomp2"].AsArray;
                for (int num2 = 0; num2 < jSONArray6.Count; num2++)
                {
                    TertiaryNames.Add((string)jSONArray6[num2]);
                }
            }
            ComponentKeys.Clear();
            if (json["apks"] != null)
            {
                JSONArray jSONArray7 = json["apks"].AsArray;
                for (int num3 = 0; num3 < jSONArray7.Count; num3++)
                {
                    ComponentKeys.Add(jSONArray7[num3].AsInt);
                }
            }
            BlockedLevels.Clear();
            if (json["apks1"] != null)
            {
                JSONArray jSONArray8 = json["apks1"].AsArray;
                for (int num4 = 0; num4 < jSONArray8.Count; num4++)
                {
                    BlockedLevels.Add(jSONArray8[num4].AsInt);
                }
            }
            ComponentKeysSlot2.Clear();
            if (json["apks2"] != null)
            {
                JSONArray jSONArray9 = json["apks2"].AsArray;
                for (int num5 = 0; num5 < jSONArray9.Count; num5++)
                {
                    ComponentKeysSlot2.Add(jSONArray9[num5].AsInt);
                }
            }
            AbsoluteIndices.Clear();
            if (json["acli20"] != null)
            {
                JSONArray jSONArray10 = json["acli20"].AsArray;
                for (int num6 = 0; num6 < jSONArray10.Count; num6++)
                {
                    AbsoluteIndices.Add(jSONArray10[num6].AsInt);
                }
            }
            AbTestIndices.Clear();
            if (json["acli21"] != null)
            {
                JSONArray jSONArray11 = json["acli21"].AsArray;
                for (int num7 = 0; num7 < jSONArray11.Count; num7++)
                {
                    AbTestIndices.Add(jSONArray11[num7].AsInt);
                }
            }
            AcliValuesSlot2.Clear();
            if (json["acli22"] != null)
            {
                JSONArray jSONArray12 = json["acli22"].AsArray;
                for (int num8 = 0; num8 < jSONArray12.Count; num8++)
                {
                    AcliValuesSlot2.Add(jSONArray12[num8].AsInt);
                }
            }
            ActiveMarkers.Clear();
            if (json["envlsrw"] != null)
            {
                JSONArray jSONArray13 = json["envlsrw"].AsArray;
                for (int num9 = 0; num9 < jSONArray13.Count; num9++)
                {
                    ActiveMarkers.Add((string)jSONArray13[num9]);
                }
            }
            DisabledNames.Clear();
            if (json["envlhrw"] != null)
            {
                JSONArray jSONArray14 = json["envlhrw"].AsArray;
                for (int num10 = 0; num10 < jSONArray14.Count; num10++)
                {
                    DisabledNames.Add((string)jSONArray14[num10]);
                }
            }
            ActiveTags.Clear();
            if (json["envlsav"] != null)
            {
                JSONArray jSONArray15 = json["envlsav"].AsArray;
                for (int num11 = 0; num11 < jSONArray15.Count; num11++)
                {
                    ActiveTags.Add((string)jSONArray15[num11]);
                }
            }
            ActiveBadges.Clear();
            if (json["envlhav"] != null)
            {
                JSONArray jSONArray16 = json["envlhav"].AsArray;
                for (int num12 = 0; num12 < jSONArray16.Count; num12++)
                {
                    ActiveBadges.Add((string)jSONArray16[num12]);
                }
            }
            // From here on every scalar is reset to 0 before its optional key is read, so a key
            // missing from the save clears the field.
            AindasCounter = 0;
            if (json["bits"] != null)
            {
                AindasCounter = json["bits"].AsInt;
            }
            ActiveSaveSlot = 0;
            if (json["assli"] != null)
            {
                ActiveSaveSlot = json["assli"].AsInt;
                // Only values above 9 are caught. The analytics event and debug message are sent
                // before the reset so the log still shows the bad value.
                if (ActiveSaveSlot > 9)
                {
                    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.bugRep.ToString(), ClientEventCode.handBfix.ToString(), AnalyticsEventId.bugSltOutOfRng.ToString(), false, false);
                    GameUtils.LogDebugIfOn("(fixed) activeSaveSlotIndex out of range:" + ActiveSaveSlot + ", resetting to zero.");
                    ActiveSaveSlot = 0;
                }
            }
            // Wardrobe indices default to 0 when their keys are absent, matching the wardrobe
            // numbering used by SetWardrobeIndex.
            PrimaryIndex = 0;
            if (json["aind"] != null)
            {
                PrimaryIndex = json["aind"].AsInt;
            }
            SecondaryIndex = 0;
            if (json["aind1"] != null)
            {
                SecondaryIndex = json["aind1"].AsInt;
            }
            TertiaryIndex = 0;
            if (json["aind2"] != null)
            {
                TertiaryIndex = json["aind2"].AsInt;
            }
            WardrobeIndex = 0;
            if (json["wind"] != null)
            {
                WardrobeIndex = json["wind"].AsInt;
            }
            AsIndexFirst = 0;
            if (json["aindas"] != null)
            {
                AsIndexFirst = json["aindas"].AsInt;
            }
            AsIndexSecond = 0;
            if (json["aindas1"] != null)
            {
                AsIndexSecond = json["aindas1"].AsInt;
            }
            AsIndexThird = 0;
            if (json["aindas2"] != null)
            {
                AsIndexThird = json["aindas2"].AsInt;
            }
            Favorite = 0;
            if (json["fvrt"] != null)
            {
                Favorite = json["fvrt"].AsInt;
            }
            EffectCount = 0;
            if (json["laebs"] != null)
            {
                EffectCount = json["laebs"].AsInt;
            }
            AnthologyCounter = 0;
            if (json["plht"] != null)
            {
                AnthologyCounter = json["plht"].AsInt;
            }
            // Loaded as stored, with no range check; only AdvanceViewIndex applies the wrap.
            CycleIndex = 0;
            if (json["vwht"] != null)
            {
                CycleIndex = json["vwht"].AsInt;
            }
        }
        catch (Exception ex)
        {
            // Exceptions stop here; callers get no signal that loading ended early.
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Wardrobe 0, 1 or 2 selects PrimaryIndex, SecondaryIndex or TertiaryIndex. Any other number
    /// changes nothing and only writes a debug log.
    /// </summary>
    public void SetWardrobeIndex(int value, int wardrobe)
    {
        if (wardrobe == 0)
        {
            PrimaryIndex = value;
            return;
        }
        if (wardrobe == 1)
        {
            SecondaryIndex = value;
            return;
        }
        if (wardrobe == 2)
        {
            TertiaryIndex = value;
            return;
        }
        GameUtils.LogDebugIfOn("AnthologySave.SetAvatarIndex(), unsupported wardrobe index:" + wardrobe);
    }

    /// <summary>
    /// Mirrors SetProgress: an omitted or out-of-range index reads the active save slot's entry.
    /// With ActiveSaveSlot 2, both GetProgress() and GetProgress(-3) return Progress[2].
    /// </summary>
    public int GetProgress(int index = -1)
    {
        if (index < 0 || index > Progress.Length - 1)
        {
            return Progress[ActiveSaveSlot];
        }
        return Progress[index];
    }
}
