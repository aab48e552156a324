/*
 * Turns one in-memory save state into two JSON objects, a local form and a cloud form, and holds
 * the few methods that change or read that same state. BuildSaveJson and BuildCloudJson walk the
 * same fields in the same order. Each uses its own keys, omission thresholds, starting indices and
 * entry serializers, so the two outputs are not interchangeable. The includeUserData flag adds the
 * name lists, component keys and a few scalar values to either form. The other methods change what
 * those builders later write: they set counters, toggle tags, advance the rotating CycleIndex and
 * rename stored names, and they pick dialog entries by WardrobeIndex.
 */
using SimpleJSON;
using System.Collections.Generic;

public partial class AnthologySave
{
    /// <summary>
    /// Builds the local form. Every number is stored as a string through ToString. Most keys are
    /// left out when their value is at or below a small threshold, so a reader must treat a missing
    /// key as the default value rather than as corrupt data.
    /// </summary>
    public JSONObject BuildSaveJson(bool includeUserData)
    {
        // Start buidling the JSON
        JSONObject saveJson = new JSONObject();

        // AnthologyIndex is written with no condition, so the returned object always has at least
        // this one key.
        saveJson["rev"] = AnthologyIndex.ToString();

        // ApkCount needs at least 1 here; 0 and negative values leave the key out.
        if (ApkCount >= 1)
        {
            saveJson["eml"] = ApkCount.ToString();
        }
        // The loop starts at 1, so Progress[0] is not written by it. Each later slot gets a key
        // with its index appended; for example, Progress[3] = 5 gives a key ending in 3 with the
        // value "5".
        for (int i = 1; i < Progress.Length; i++)
        {
            if (i == 0)
            {
                saveJson["OnPopupCardOptionsEditClick"] = Progress[i].ToString();
            }
            else
            {
                // A slot is written only when it is above 1, so stored values of 0 and 1 both
                // vanish from the output.
                if (Progress[i] > 1)
                {
                    saveJson["digitalglitch" + i] = Progress[i].ToString();
                }
            }
        }
        // When includeUserData is false, the object keeps only progress, slot names, entries,
        // index lists, tag lists and scalar counters.
        if (includeUserData)
        {
            // Extra slots follow the progress rule: element 0 is skipped and the value must exceed
            // 1.
            for (int i = 1; i < ExtraSlots.Length; i++)
            {
                if (ExtraSlots[i] > 1)
                {
                    saveJson["XXX" + i] = ExtraSlots[i].ToString();
                }
            }

            // Each scalar has its own threshold: AccessoryId and AbsoluteValue need to be above 0,
            // while AdValue needs to be above 1.
            if (AccessoryId > 0)
            {
                saveJson["preview"] = AccessoryId.ToString();
            }
            if (AdValue > 1)
            {
                saveJson["OnBackendUndoPremiumChoiceSuccess"] = AdValue.ToString();
            }
            if (AbsoluteValue > 0)
            {
                saveJson["epi"] = AbsoluteValue.ToString();
            }
        }

        // Looks for any non-empty name from index 1 on. The cast relies on SimpleJSON converting
        // each node to a string, and the first hit ends the scan early.
        bool allSlotsEmpty = true;
        for (int i = 1; i < SlotNames.Count; i++)
        {
            if (((string)SlotNames[i]).Length > 0)
            {
                allSlotsEmpty = false;
                break;
            }
        }
        // The whole SlotNames node is attached, element 0 included, once any later name is
        // non-empty.
        if (!allSlotsEmpty)
        {
            saveJson["sto"] = SlotNames;
        }

        // The three entry arrays are built here but attached after the index lists. PrimaryEntries
        // skips element 0 and uses ToJsonWithTag; the other two start at 0 and use
        // ToJsonThirteenth.
        JSONArray primaryArray = new JSONArray();
        for (int i = 1; i < PrimaryEntries.Count; i++)
        {
            primaryArray.Add(PrimaryEntries[i].ToJsonObject());
        }

        JSONArray secondaryArray = new JSONArray();
        for (int i = 0; i < SecondaryEntries.Count; i++)
        {
            secondaryArray.Add(SecondaryEntries[i].ToJsonObject());
        }

        JSONArray tertiaryArray = new JSONArray();
        for (int i = 0; i < TertiaryEntries.Count; i++)
        {
            tertiaryArray.Add(TertiaryEntries[i].ToJsonObject());
        }

        if (includeUserData)
        {
            // PrimaryNames and TertiaryNames need at least two elements, because element 0 is
            // never copied. A list holding only element 0 therefore writes nothing.
            if (PrimaryNames.Count > 1)
            {
                JSONArray primaryNamesArray = new JSONArray();
                for (int i = 1; i < PrimaryNames.Count; i++)
                {
                    primaryNamesArray.Add(PrimaryNames[i]);
                }
                saveJson["app42error"] = primaryNamesArray;
            }

            // This guard passes with a single element, but the loop skips element 0, so
            // SecondaryNames of Count 1 writes an empty array.
            if (SecondaryNames.Count > 0)
            {
                JSONArray secondaryNamesArray = new JSONArray();
                for (int i = 1; i < SecondaryNames.Count; i++)
                {
                    secondaryNamesArray.Add(SecondaryNames[i]);
                }
                saveJson["sfxtimeoutwarning"] = secondaryNamesArray;
            }

            if (TertiaryNames.Count > 1)
            {
                JSONArray tertiaryNamesArray = new JSONArray();
                for (int i = 1; i < TertiaryNames.Count; i++)
                {
                    tertiaryNamesArray.Add(TertiaryNames[i]);
                }
                saveJson["ok"] = tertiaryNamesArray;
            }

            // Component keys are integers stored as strings. ComponentKeys skips element 0, while
            // BlockedLevels and ComponentKeysSlot2 copy from 0.
            if (ComponentKeys.Count > 0)
            {
                JSONArray componentKeysArray = new JSONArray();
                for (int i = 1; i < ComponentKeys.Count; i++)
                {
                    componentKeysArray.Add(ComponentKeys[i].ToString());
                }
                saveJson["spr"] = componentKeysArray;
            }

            if (BlockedLevels.Count > 0)
            {
                JSONArray blockedLevelsArray = new JSONArray();
                for (int i = 0; i < BlockedLevels.Count; i++)
                {
                    blockedLevelsArray.Add(BlockedLevels[i].ToString());
                }
                saveJson[" bundle"] = blockedLevelsArray;
            }

            if (ComponentKeysSlot2.Count > 1)
            {
                JSONArray componentKeysSlot2Array = new JSONArray();
                for (int i = 0; i < ComponentKeysSlot2.Count; i++)
                {
                    componentKeysSlot2Array.Add(ComponentKeysSlot2[i].ToString());
                }
                saveJson["XXX"] = componentKeysSlot2Array;
            }
        }

        // These three index lists are written whether or not includeUserData is set, and each
        // copies every element from index 0.
        if (AbsoluteIndices.Count > 0)
        {
            JSONArray absoluteIndicesArray = new JSONArray();
            for (int i = 0; i < AbsoluteIndices.Count; i++)
            {
                absoluteIndicesArray.Add(AbsoluteIndices[i].ToString());
            }
            saveJson["currentbonusday"] = absoluteIndicesArray;
        }

        if (AbTestIndices.Count > 1)
        {
            JSONArray abTestIndicesArray = new JSONArray();
            for (int i = 0; i < AbTestIndices.Count; i++)
            {
                abTestIndicesArray.Add(AbTestIndices[i].ToString());
            }
            saveJson["OnStoryInterfaceHeaderHideComplete"] = abTestIndicesArray;
        }
        if (AcliValuesSlot2.Count > 1)
        {
            JSONArray acliValuesArray = new JSONArray();
            for (int i = 0; i < AcliValuesSlot2.Count; i++)
            {
                acliValuesArray.Add(AcliValuesSlot2[i].ToString());
            }
            saveJson["spectrumovr"] = acliValuesArray;
        }

        // This needs two serialized entries. Element 0 never enters primaryArray, so
        // PrimaryEntries of Count 3 gives 2 entries and is written, while Count 2 gives 1 entry
        // and is left out.
        if (primaryArray.Count > 1)
        {
            saveJson["ok"] = primaryArray;
        }
        if (secondaryArray.Count > 0)
        {
            saveJson["OnStoryCurrencyInfoClick"] = secondaryArray;
        }

        if (tertiaryArray.Count > 0)
        {
            saveJson["OnBackendGetUserSketchesException"] = tertiaryArray;
        }

        // ActiveMarkers, ActiveTags and ActiveBadges skip element 0 when copied; DisabledNames
        // copies all of its elements.
        if (ActiveMarkers.Count > 1)
        {
            JSONArray activeMarkersArray = new JSONArray();
            for (int i = 1; i < ActiveMarkers.Count; i++)
            {
                activeMarkersArray.Add(ActiveMarkers[i]);
            }
            saveJson["Starting non-parallel download:"] = activeMarkersArray;
        }
        if (DisabledNames.Count > 1)
        {
            JSONArray disabledNamesArray = new JSONArray();
            for (int i = 0; i < DisabledNames.Count; i++)
            {
                disabledNamesArray.Add(DisabledNames[i]);
            }
            saveJson["sfav"] = disabledNamesArray;
        }
        if (ActiveTags.Count > 0)
        {
            JSONArray activeTagsArray = new JSONArray();
            for (int i = 1; i < ActiveTags.Count; i++)
            {
                activeTagsArray.Add(ActiveTags[i]);
            }
            saveJson["ert"] = activeTagsArray;
        }
        if (ActiveBadges.Count > 1)
        {
            JSONArray activeBadgesArray = new JSONArray();
            for (int i = 1; i < ActiveBadges.Count; i++)
            {
                activeBadgesArray.Add(ActiveBadges[i]);
            }
            saveJson[" "] = activeBadgesArray;
        }

        // The remaining scalar counters each appear only above their threshold, so a zero value is
        // never present in this part of the output.
        if (AindasCounter > 0)
        {
            saveJson["App was minimized"] = AindasCounter.ToString();
        }
        if (ActiveSaveSlot > 1)
        {
            saveJson["layervideo"] = ActiveSaveSlot.ToString();
        }
        if (PrimaryIndex > 0)
        {
            saveJson["Delete Value For {0}"] = PrimaryIndex.ToString();
        }
        if (SecondaryIndex > 1)
        {
            saveJson["skinshopinfodual"] = SecondaryIndex.ToString();
        }
        if (TertiaryIndex > 1)
        {
            saveJson["acomp1"] = TertiaryIndex.ToString();
        }
        if (WardrobeIndex > 0)
        {
            saveJson["\""] = WardrobeIndex.ToString();
        }
        if (AsIndexFirst > 1)
        {
            saveJson["importanttitle"] = AsIndexFirst.ToString();
        }
        if (AsIndexSecond > 1)
        {
            saveJson["var"] = AsIndexSecond.ToString();
        }
        if (AsIndexThird > 1)
        {
            saveJson["OnBackendPrepareOfferwallSuccess"] = AsIndexThird.ToString();
        }
        if (Favorite > 0)
        {
            saveJson["〉"] = Favorite.ToString();
        }
        if (EffectCount > 0)
        {
            saveJson["htmeo"] = EffectCount.ToString();
        }
        if (AnthologyCounter > 0)
        {
            saveJson["Warning. Import variable not found in ink file:"] = AnthologyCounter.ToString();
        }
        // CycleIndex is the value that AdvanceRotation moves. Because it wraps to 1, it is above 0
        // after an advance from a non-negative start, and so it is written.
        if (CycleIndex > 0)
        {
            saveJson["?uid="] = CycleIndex.ToString();
        }
        return saveJson;
    }
    /// <summary>
    /// Adds one to CycleIndex. Once it passes AppConfig.MaxMessageLength it restarts at 1, not 0.
    /// With a limit of 3 the sequence runs 1, 2, 3, 1, and the limit itself is a kept value.
    /// </summary>
    public void AdvanceRotation()
    {
        CycleIndex++;
        if (CycleIndex > AppConfig.MaxMessageLength)
        {
            CycleIndex = 1;
        }
    }

    /// <summary>
    /// If tag equals an element of ActiveTags, the first such element is removed and nothing else
    /// happens. Only when no element matches is tag added to ActiveBadges, and then only if it is
    /// not already present.
    /// </summary>
    public void ToggleTag2(string tag)
    {
        for (int i = 0; i < ActiveTags.Count; i++)
        {
            if (ActiveTags[i].Equals(tag))
            {
                ActiveTags.RemoveAt(i);
                return;
            }
        }
        // The badge check starts at index 1, the element both builders skip, so a match that sits
        // only at index 0 does not stop another add.
        for (int i = 1; i < ActiveBadges.Count; i++)
        {
            if (ActiveBadges[i].Equals(tag))
            {
                // Already registered
                return;
            }
        }
        ActiveBadges.Add(tag);
    }
    /// <summary>
    /// The default index of -1, and any index at or past Progress.Length, sends the write to
    /// Progress[ActiveSaveSlot]. For example, with Progress of length 4, index 9 writes to the
    /// active slot. ActiveSaveSlot itself is not range-checked here.
    /// </summary>
    public void SetCounter(int value, int index = -1)
    {
        if (index < 0 || index >= Progress.Length)
        {
            Progress[ActiveSaveSlot] = value;
        }
        else
        {
            Progress[index] = value;
        }
    }

    /// <summary>
    /// Builds the cloud form from the same fields in the same order. Its keys differ, some
    /// thresholds drop from above 1 to above 0, and some lists start at index 0. Entries are
    /// serialized with ToJsonAlt, ToJsonObject and ToJsonFifteenth.
    /// </summary>
    public JSONObject BuildCloudJson(bool includeUserData)
    {
        // Start buidling the JSON
        JSONObject cloudJson = new JSONObject();

        cloudJson["OnLobbyStartFireworksEffect"] = AnthologyIndex.ToString();

        // Unlike the local form, ApkCount is written whenever it is non-negative, zero included.
        if (ApkCount >= 0)
        {
            cloudJson["<space=-0.46em> "] = ApkCount.ToString();
        }
        for (int i = 1; i < Progress.Length; i++)
        {
            if (i == 0)
            {
                cloudJson["rand"] = Progress[i].ToString();
            }
            else
            {
                // Progress slots from index 1 are written here when they are above 0, so a slot
                // holding 1 appears in this form but not in the local one.
                if (Progress[i] > 0)
                {
                    cloudJson["CameraEnvironmentsFront" + i] = Progress[i].ToString();
                }
            }
        }
        if (includeUserData)
        {
            // Extra slots here include element 0, still under the above-1 rule.
            for (int i = 0; i < ExtraSlots.Length; i++)
            {
                if (ExtraSlots[i] > 1)
                {
                    cloudJson["yes" + i] = ExtraSlots[i].ToString();
                }
            }

            if (AccessoryId > 1)
            {
                cloudJson["OnMissingPreview2CdnSuccess"] = AccessoryId.ToString();
            }
            if (AdValue > 1)
            {
                cloudJson["randomprofclickcut"] = AdValue.ToString();
            }
            if (AbsoluteValue > 0)
            {
                cloudJson["epi"] = AbsoluteValue.ToString();
            }
        }

        bool allSlotsEmpty = true;
        // The scan starts at element 0, so a name present only at index 0 is enough to attach
        // SlotNames in this form.
        for (int i = 0; i < SlotNames.Count; i++)
        {
            if (((string)SlotNames[i]).Length > 0)
            {
                allSlotsEmpty = false;
                break;
            }
        }
        if (!allSlotsEmpty)
        {
            cloudJson[""] = SlotNames;
        }

        // PrimaryEntries and SecondaryEntries both skip element 0 here; TertiaryEntries starts at
        // 0.
        JSONArray primaryArray = new JSONArray();
        for (int i = 1; i < PrimaryEntries.Count; i++)
        {
            primaryArray.Add(PrimaryEntries[i].ToJsonObject());
        }

        JSONArray secondaryArray = new JSONArray();
        for (int i = 1; i < SecondaryEntries.Count; i++)
        {
            secondaryArray.Add(SecondaryEntries[i].ToJsonObject());
        }

        JSONArray tertiaryArray = new JSONArray();
        for (int i = 0; i < TertiaryEntries.Count; i++)
        {
            tertiaryArray.Add(TertiaryEntries[i].ToJsonObject());
        }

        if (includeUserData)
        {
            // Name lists skip element 0 as in the local form, but SecondaryNames now needs two
            // elements and TertiaryNames needs one.
            if (PrimaryNames.Count > 1)
            {
                JSONArray primaryNamesArray = new JSONArray();
                for (int i = 1; i < PrimaryNames.Count; i++)
                {
                    primaryNamesArray.Add(PrimaryNames[i]);
                }
                cloudJson["favcut"] = primaryNamesArray;
            }

            if (SecondaryNames.Count > 1)
            {
                JSONArray secondaryNamesArray = new JSONArray();
                for (int i = 1; i < SecondaryNames.Count; i++)
                {
                    secondaryNamesArray.Add(SecondaryNames[i]);
                }
                cloudJson["OnLobbyStartFireworksEffectAutoHide"] = secondaryNamesArray;
            }

            if (TertiaryNames.Count > 0)
            {
                JSONArray tertiaryNamesArray = new JSONArray();
                for (int i = 1; i < TertiaryNames.Count; i++)
                {
                    tertiaryNamesArray.Add(TertiaryNames[i]);
                }
                cloudJson[" "] = tertiaryNamesArray;
            }

            if (ComponentKeys.Count > 0)
            {
                JSONArray componentKeysArray = new JSONArray();
                for (int i = 1; i < ComponentKeys.Count; i++)
                {
                    componentKeysArray.Add(ComponentKeys[i].ToString());
                }
                cloudJson[" "] = componentKeysArray;
            }

            if (BlockedLevels.Count > 0)
            {
                JSONArray blockedLevelsArray = new JSONArray();
                for (int i = 0; i < BlockedLevels.Count; i++)
                {
                    blockedLevelsArray.Add(BlockedLevels[i].ToString());
                }
                cloudJson["aind"] = blockedLevelsArray;
            }

            if (ComponentKeysSlot2.Count > 1)
            {
                JSONArray componentKeysSlot2Array = new JSONArray();
                for (int i = 1; i < ComponentKeysSlot2.Count; i++)
                {
                    componentKeysSlot2Array.Add(ComponentKeysSlot2[i].ToString());
                }
                cloudJson["sfxitemreceived"] = componentKeysSlot2Array;
            }
        }

        // AbsoluteIndices skips element 0 in this form, so Count 1 passes the guard and writes an
        // empty array.
        if (AbsoluteIndices.Count > 0)
        {
            JSONArray absoluteIndicesArray = new JSONArray();
            for (int i = 1; i < AbsoluteIndices.Count; i++)
            {
                absoluteIndicesArray.Add(AbsoluteIndices[i].ToString());
            }
            cloudJson["abs"] = absoluteIndicesArray;
        }

        // AbTestIndices and AcliValuesSlot2 need only one element here, and both copy from index
        // 0.
        if (AbTestIndices.Count > 0)
        {
            JSONArray abTestIndicesArray = new JSONArray();
            for (int i = 0; i < AbTestIndices.Count; i++)
            {
                abTestIndicesArray.Add(AbTestIndices[i].ToString());
            }
            cloudJson["abtp"] = abTestIndicesArray;
        }
        if (AcliValuesSlot2.Count > 0)
        {
            JSONArray acliValuesArray = new JSONArray();
            for (int i = 0; i < AcliValuesSlot2.Count; i++)
            {
                acliValuesArray.Add(AcliValuesSlot2[i].ToString());
            }
            cloudJson["serversync"] = acliValuesArray;
        }

        // The same two-entry minimum as the local form applies: PrimaryEntries needs three items.
        if (primaryArray.Count > 1)
        {
            cloudJson["CameraBundlesVFXTopMost"] = primaryArray;
        }
        if (secondaryArray.Count > 0)
        {
            cloudJson[" not found, skipping saving this story to cloud. This can happen when user changes from a language where the story is avaiable to where it is not."] = secondaryArray;
        }

        if (tertiaryArray.Count > 0)
        {
            cloudJson["ok"] = tertiaryArray;
        }

        // ActiveMarkers, DisabledNames and ActiveTags are copied from index 0 here; ActiveBadges
        // still skips element 0.
        if (ActiveMarkers.Count > 0)
        {
            JSONArray activeMarkersArray = new JSONArray();
            for (int i = 0; i < ActiveMarkers.Count; i++)
            {
                activeMarkersArray.Add(ActiveMarkers[i]);
            }
            cloudJson["OnAchievementSyncException"] = activeMarkersArray;
        }
        if (DisabledNames.Count > 0)
        {
            JSONArray disabledNamesArray = new JSONArray();
            for (int i = 0; i < DisabledNames.Count; i++)
            {
                disabledNamesArray.Add(DisabledNames[i]);
            }
            cloudJson[""] = disabledNamesArray;
        }
        if (ActiveTags.Count > 1)
        {
            JSONArray activeTagsArray = new JSONArray();
            for (int i = 0; i < ActiveTags.Count; i++)
            {
                activeTagsArray.Add(ActiveTags[i]);
            }
            cloudJson["ERROR: GetAvatarComponentAssetGivenAlias(), could not find asset with parent constraint:"] = activeTagsArray;
        }
        if (ActiveBadges.Count > 1)
        {
            JSONArray activeBadgesArray = new JSONArray();
            for (int i = 1; i < ActiveBadges.Count; i++)
            {
                activeBadgesArray.Add(ActiveBadges[i]);
            }
            cloudJson["@"] = activeBadgesArray;
        }

        // ActiveSaveSlot, SecondaryIndex and AsIndexSecond need only to be above 0 in this form.
        // AnthologyCounter needs to be above 1.
        if (AindasCounter > 0)
        {
            cloudJson["socialcardhintoncopiesv2"] = AindasCounter.ToString();
        }
        if (ActiveSaveSlot > 0)
        {
            cloudJson["importanttitle"] = ActiveSaveSlot.ToString();
        }
        if (PrimaryIndex > 1)
        {
            cloudJson[""] = PrimaryIndex.ToString();
        }
        if (SecondaryIndex > 0)
        {
            cloudJson["aind2"] = SecondaryIndex.ToString();
        }
        if (TertiaryIndex > 1)
        {
            cloudJson["cdnerror"] = TertiaryIndex.ToString();
        }
        if (WardrobeIndex > 0)
        {
            cloudJson["%"] = WardrobeIndex.ToString();
        }
        if (AsIndexFirst > 1)
        {
            cloudJson["\""] = AsIndexFirst.ToString();
        }
        if (AsIndexSecond > 0)
        {
            cloudJson["specialcurrencyoptionna"] = AsIndexSecond.ToString();
        }
        if (AsIndexThird > 1)
        {
            cloudJson[" color=#000000>"] = AsIndexThird.ToString();
        }
        if (Favorite > 0)
        {
            cloudJson["wdc"] = Favorite.ToString();
        }
        if (EffectCount > 0)
        {
            cloudJson["id"] = EffectCount.ToString();
        }
        if (AnthologyCounter > 1)
        {
            cloudJson["exchangeGems"] = AnthologyCounter.ToString();
        }
        if (CycleIndex > 0)
        {
            cloudJson[", "] = CycleIndex.ToString();
        }
        return cloudJson;
    }
    /// <summary>
    /// Stores value in one counter chosen by kind: 0 sets AsIndexFirst, 1 sets AsIndexSecond and 4
    /// sets AsIndexThird. Any other kind is only logged through LogDebugIfOn, and no field changes.
    /// </summary>
    public void SetCounterByKind(int value, int kind)
    {
        if (kind == 0)
        {
            AsIndexFirst = value;
            return;
        }
        if (kind == 1)
        {
            AsIndexSecond = value;
            return;
        }
        if (kind == 4)
        {
            AsIndexThird = value;
            return;
        }
        GameUtils.LogDebugIfOn("spns" + kind);
    }

    /// <summary>
    /// Passes each name of one list through GameUtils.InsertBeforePlusOrMakeup together with
    /// replacement. When the result differs, it calls AddComponent2 with the new name, the key at
    /// the same position and the same kind. Kind 0 pairs PrimaryNames with ComponentKeys, kind 1
    /// pairs SecondaryNames with BlockedLevels, and kind 2 pairs TertiaryNames with
    /// ComponentKeysSlot2.
    /// </summary>
    public void ApplyReplacement(string replacement, int kind)
    {
        if (kind == 0)
        {
            // Iterating over new List copies keeps the loop's view fixed even if AddComponent2
            // changes the source lists. The key list must be at least as long as the name list, or
            // keys[i] throws ArgumentOutOfRangeException.
            List<string> names = new List<string>(PrimaryNames);
            List<int> keys = new List<int>(ComponentKeys);
            for (int i = 0; i < names.Count; i++)
            {
                // Read var name from story
                string name = names[i];                
                int key = keys[i];
                // Replace old name with new one, if needed
                name = GameUtils.InsertBeforePlusOrMakeup(name, replacement);
                // Names that come back unchanged are skipped, so AddComponent2 is called only for
                // entries that were actually renamed.
                if (!names[i].Equals(name))
                {
                    AddComponent2(name, key, kind);
                }
            }
        }
        else if (kind == 1)
        {
            List<string> names = new List<string>(SecondaryNames);
            List<int> keys = new List<int>(BlockedLevels);
            for (int i = 0; i < names.Count; i++)
            {
                // Read var name from story
                string name = names[i];                
                int key = keys[i];
                // Replace old name with new one, if needed
                name = GameUtils.InsertBeforePlusOrMakeup(name, replacement);
                if (!names[i].Equals(name))
                {
                    AddComponent2(name, key, kind);
                }
            }
        }
        else if (kind == 2)
        {
            List<string> names = new List<string>(TertiaryNames);
            List<int> keys = new List<int>(ComponentKeysSlot2);
            for (int i = 0; i < names.Count; i++)
            {
                // Read var name from story
                string name = names[i];                
                int key = keys[i];
                // Replace old name with new one, if needed
                name = GameUtils.InsertBeforePlusOrMakeup(name, replacement);
                if (!names[i].Equals(name))
                {
                    AddComponent2(name, key, kind);
                }
            }
        }
        else
        {
            GameUtils.LogDebugIfOn("AnthologySave.AddAvatarComponent(), unsupported wardrobe index:" + kind);
        }
    }

    /// <summary>
    /// Picks the lookup by WardrobeIndex. Value 0 uses FindOrCreateAvatarItem with PrimaryIndex,
    /// value 1 uses it with SecondaryIndex, and value 8 uses FindOrAddEntry2 with TertiaryIndex.
    /// Any other value is logged and falls back to GetOrCreateItem with PrimaryIndex, so the caller
    /// always receives the result of one lookup.
    /// </summary>
    public DialogEntry GetPrimaryItem()
    {
        if (WardrobeIndex == 0)
        {
            return FindOrCreateAvatarItem(PrimaryIndex);
        }
        else if (WardrobeIndex == 1)
        {
            return FindOrCreateAvatarItem(SecondaryIndex);
        }
        else if (WardrobeIndex == 8)
        {
            return FindOrAddEntry2(TertiaryIndex);
        }
        else
        {
            GameUtils.LogDebugIfOn("timeoutwarning" + WardrobeIndex);
            return GetOrCreateItem(PrimaryIndex);
        }
    }
    /// <summary>
    /// Uses its own mapping. Value 0 calls FindOrAddEntry2 with PrimaryIndex, 1 calls FindOrCreateAvatarItem
    /// with SecondaryIndex and 7 calls FindOrAddEntry2 with TertiaryIndex. Any other value is
    /// logged and falls back to FindOrCreateAvatarItem with PrimaryIndex.
    /// </summary>
    public DialogEntry GetSecondaryItem()
    {
        if (WardrobeIndex == 0)
        {
            return FindOrAddEntry2(PrimaryIndex);
        }
        else if (WardrobeIndex == 1)
        {
            return FindOrCreateAvatarItem(SecondaryIndex);
        }
        else if (WardrobeIndex == 7)
        {
            return FindOrAddEntry2(TertiaryIndex);
        }
        else
        {
            GameUtils.LogDebugIfOn("sto" + WardrobeIndex);
            return FindOrCreateAvatarItem(PrimaryIndex);
        }
    }
    /// <summary>
    /// Returns the counter for kind: 0 gives AsIndexFirst, 1 gives AsIndexSecond and 4 or 8 gives
    /// AsIndexThird. Any other kind is logged and returns AsIndexFirst instead of failing, so to
    /// the caller an unknown kind looks the same as kind 0.
    /// </summary>
    public int ReadCounter(int kind)
    {
        if (kind == 0)
        {
            return AsIndexFirst;
        }
        else if (kind == 1)
        {
            return AsIndexSecond;
        }
        else if (kind == 4 || kind == 8)
        {
            return AsIndexThird;
        }
        else
        {
            GameUtils.LogDebugIfOn("OnApplicationFocusBasicSyncEcxeption" + kind);
            return AsIndexFirst;
        }
    }
}
