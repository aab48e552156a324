/*
 * Holds one avatar's chosen indices, a text tag and, for each of face, hair, clothes and trinket,
 * two id lists: owned ids and pending ids. AddComponent and RemoveComponent edit these lists, and
 * FromJson and ToJson convert them to and from JSON. ValidateComponents moves owned ids whose
 * assets AssetLookup cannot find into the pending lists. ApplyStyleVariant swaps owned ids for
 * variant ids where such assets exist. The index fields also build the key and file name under
 * which the data is saved, and static helpers match file names against part of that key.
 */
using System;
using SimpleJSON;

public class AvatarSaveData
{
    public string Tag = "";

    public const int SmallLimit = 10;

    public SimpleJSON.JSONArray FaceIds = new SimpleJSON.JSONArray();

    public SimpleJSON.JSONArray HairIds = new SimpleJSON.JSONArray();

    public SimpleJSON.JSONArray ClothesIds = new SimpleJSON.JSONArray();

    public SimpleJSON.JSONArray TrinketIds = new SimpleJSON.JSONArray();

    public SimpleJSON.JSONArray FacePending = new SimpleJSON.JSONArray();

    public SimpleJSON.JSONArray HairPending = new SimpleJSON.JSONArray();

    public SimpleJSON.JSONArray ClothesPending = new SimpleJSON.JSONArray();

    public SimpleJSON.JSONArray TrinketPending = new SimpleJSON.JSONArray();

    public int ItemStyleIndex;

    public const int MediumLimit = 150;

    public int AccessoryIndex;

    public int AvatarIndex;

    public int SlotIndex;

    public int WardrobeIndex;

    public int ColorIndex;

    public const int LargeLimit = 200;

    /// <summary>
    /// Returns the live field, not a copy, so callers that add to or remove from the result change
    /// this object. Any slot other than the four listed, such as body, gives null.
    /// </summary>
    public SimpleJSON.JSONArray GetOwnedIds(AvatarPartSlot slot)
    {
        SimpleJSON.JSONArray result;
        switch (slot)
        {
            case AvatarPartSlot.face:
                result = this.FaceIds;
                break;
            case AvatarPartSlot.hair:
                result = this.HairIds;
                break;
            case AvatarPartSlot.clothes:
                result = this.ClothesIds;
                break;
            case AvatarPartSlot.trinket:
                result = this.TrinketIds;
                break;
            default:
                result = null;
                break;
        }
        return result;
    }

    /// <summary>
    /// Same mapping as GetOwnedIds, but over the pending lists. Slots outside the four give null.
    /// </summary>
    public SimpleJSON.JSONArray GetPendingIds(AvatarPartSlot slot)
    {
        SimpleJSON.JSONArray result;
        switch (slot)
        {
            case AvatarPartSlot.face:
                result = this.FacePending;
                break;
            case AvatarPartSlot.hair:
                result = this.HairPending;
                break;
            case AvatarPartSlot.clothes:
                result = this.ClothesPending;
                break;
            case AvatarPartSlot.trinket:
                result = this.TrinketPending;
                break;
            default:
                result = null;
                break;
        }
        return result;
    }

    /// <summary>
    /// Searches only the owned list, never the pending one. It removes just the first matching id
    /// and then returns true. It returns false on a null or empty id, on an unmapped slot, or when
    /// no entry matches.
    /// </summary>
    public bool RemoveComponent(AvatarPartSlot slot, string componentId)
    {
        bool result;
        if (componentId == null || componentId.Length == 0)
        {
            result = false;
        }
        else
        {
            SimpleJSON.JSONArray jsonarray = this.GetOwnedIds(slot);
            bool flag;
            if (null == jsonarray)
            {
                flag = false;
            }
            else
            {
                for (int i = 0; i < jsonarray.Count; i++)
                {
                    if (componentId.Equals(jsonarray[i].Value))
                    {
                        jsonarray.Remove(i);
                        return true;
                    }
                }
                flag = false;
            }
            result = flag;
        }
        return result;
    }

    /// <summary>
    /// Returns false for a null or empty id, an unmapped slot, or an id that is already owned, so
    /// the owned list gains no duplicates. If the id is waiting in the pending list, it is moved
    /// from there to owned instead of being copied, so it never sits in both lists.
    /// </summary>
    public bool AddComponent(AvatarPartSlot slot, string componentId)
    {
        bool result;
        if (componentId == null || componentId.Length == 0)
        {
            result = false;
        }
        else
        {
            SimpleJSON.JSONArray jsonarray = this.GetOwnedIds(slot);
            bool flag;
            if (null == jsonarray)
            {
                flag = false;
            }
            else
            {
                for (int i = 0; i < jsonarray.Count; i++)
                {
                    if (componentId.Equals(jsonarray[i].Value))
                    {
                        return false;
                    }
                }
                SimpleJSON.JSONArray jsonarray2 = this.GetPendingIds(slot);
                if (null != jsonarray2)
                {
                    for (int j = 0; j < jsonarray2.Count; j++)
                    {
                        if (componentId.Equals(jsonarray2[j].Value))
                        {
                            jsonarray2.Remove(j);
                            jsonarray.Add(componentId);
                            return true;
                        }
                    }
                }
                jsonarray.Add(componentId);
                flag = true;
            }
            result = flag;
        }
        return result;
    }

    /// <summary>
    /// Counts owned and pending entries together. ValidateComponents counts owned entries only.
    /// </summary>
    public int GetTotalCount()
    {
        return this.FaceIds.Count + this.FacePending.Count + this.HairIds.Count + this.HairPending.Count + this.ClothesIds.Count + this.ClothesPending.Count + this.TrinketIds.Count + this.TrinketPending.Count;
    }

    /// <summary>
    /// Splits a combined index at LargeLimit (200). For example, 405 gives minor 5, and
    /// GetMajorIndex gives major 2. C# remainder keeps the sign, so -1 gives major 0 and minor -1.
    /// </summary>
    public static int GetMinorIndex(int combinedIndex)
    {
        return combinedIndex % LargeLimit;
    }

    public static int GetMajorIndex(int combinedIndex)
    {
        return combinedIndex / LargeLimit;
    }

    /// <summary>
    /// The inverse of the two getters only while 0 &lt;= minorIndex &lt; 200. For example,
    /// CombineIndex(2, 5) is 405, but CombineIndex(0, 250) is also 250 and splits back as major 1,
    /// minor 50.
    /// </summary>
    public static int CombineIndex(int majorIndex, int minorIndex)
    {
        return majorIndex * LargeLimit + minorIndex;
    }

    /// <summary>
    /// The key depends only on the six index fields, never on Tag or on the id lists.
    /// </summary>
    public string GetKey()
    {
        return AvatarSaveData.BuildKey(this.ItemStyleIndex, this.AccessoryIndex, this.AvatarIndex, this.SlotIndex, this.WardrobeIndex, this.ColorIndex);
    }

    public string GetFileName()
    {
        return this.GetKey() + ".json";
    }

    public static string BuildFileName(int itemStyleIndex, int accessoryIndex, int avatarIndex, int slotIndex, int wardrobeIndex, int colorIndex)
    {
        return AvatarSaveData.BuildKey(itemStyleIndex, accessoryIndex, avatarIndex, slotIndex, wardrobeIndex, colorIndex) + ".json";
    }

    /// <summary>
    /// Each index follows its own letter. For example, (1, 2, 3, 4, 5, 6) gives "A1B2C3D4E5F6". The
    /// letters separate numbers of any length, and the later prefix matching relies on them.
    /// </summary>
    public static string BuildKey(int itemStyleIndex, int accessoryIndex, int avatarIndex, int slotIndex, int wardrobeIndex, int colorIndex)
    {
        return "A" + itemStyleIndex.ToString() + "B" + accessoryIndex.ToString() + "C" + avatarIndex.ToString() + "D" + slotIndex.ToString() + "E" + wardrobeIndex.ToString() + "F" + colorIndex.ToString();
    }

    /// <summary>
    /// The trailing "C" is kept so a prefix built from (1, 2) gives "A1B2C". That prefix does not
    /// match keys for accessory index 23, which start "A1B23C".
    /// </summary>
    public static string BuildKeyPrefix(int itemStyleIndex, int accessoryIndex)
    {
        return "A" + itemStyleIndex.ToString() + "B" + accessoryIndex.ToString() + "C";
    }

    /// <summary>
    /// The letters on both sides pin the slot number, so slot 4 gives "D4E". That string does not
    /// match "D14E" or "D45E".
    /// </summary>
    public static string BuildSlotMarker(int slotIndex)
    {
        return "D" + slotIndex.ToString() + "E";
    }

    /// <summary>
    /// Checks the style and accessory by prefix and the slot by a substring anywhere in the name,
    /// so avatar, wardrobe and colour indices can be anything. For example, "A1B2C9D4E0F0.json"
    /// matches (1, 2, 4). Throws if fileName is null.
    /// </summary>
    public static bool MatchesKey(string fileName, int itemStyleIndex, int accessoryIndex, int slotIndex)
    {
        return fileName.StartsWith(AvatarSaveData.BuildKeyPrefix(itemStyleIndex, accessoryIndex)) && fileName.Contains(AvatarSaveData.BuildSlotMarker(slotIndex));
    }

    /// <summary>
    /// Each field is reset to its default before its key is read. A missing key therefore gives 0,
    /// "" or an empty list rather than leaving a value from an earlier load. If an exception is
    /// thrown, it is logged and fields after the failing step keep their earlier values.
    /// </summary>
    public void FromJson(SimpleJSON.JSONObject json)
    {
        try
        {
            this.Tag = "";
            if (json["t"] != null)
            {
                this.Tag = GameUtils.DecodeBase64Text(json["t"]);
            }
            // ToJson writes the indices as strings. AsInt reads them back as numbers.
            this.ItemStyleIndex = 0;
            if (json["ias"] != null)
            {
                this.ItemStyleIndex = json["ias"].AsInt;
            }
            this.AccessoryIndex = 0;
            if (json["aind"] != null)
            {
                this.AccessoryIndex = json["aind"].AsInt;
            }
            this.AvatarIndex = 0;
            if (json["avind"] != null)
            {
                this.AvatarIndex = json["avind"].AsInt;
            }
            this.SlotIndex = 0;
            if (json["sltind"] != null)
            {
                this.SlotIndex = json["sltind"].AsInt;
            }
            this.WardrobeIndex = 0;
            if (json["wind"] != null)
            {
                this.WardrobeIndex = json["wind"].AsInt;
            }
            this.ColorIndex = 0;
            if (json["cind"] != null)
            {
                this.ColorIndex = json["cind"].AsInt;
            }
            // The owned lists take the arrays found in json directly.
            this.FaceIds = new SimpleJSON.JSONArray();
            if (json["fids"] != null)
            {
                this.FaceIds = json["fids"].AsArray;
            }
            this.HairIds = new SimpleJSON.JSONArray();
            if (json["hids"] != null)
            {
                this.HairIds = json["hids"].AsArray;
            }
            this.ClothesIds = new SimpleJSON.JSONArray();
            if (json["cids"] != null)
            {
                this.ClothesIds = json["cids"].AsArray;
            }
            this.TrinketIds = new SimpleJSON.JSONArray();
            if (json["tids"] != null)
            {
                this.TrinketIds = json["tids"].AsArray;
            }
            // Pending lists always start empty after a load, because ToJson writes pending ids
            // into the same owned keys. Any id pending at save time therefore comes back as owned.
            this.FacePending = new SimpleJSON.JSONArray();
            this.HairPending = new SimpleJSON.JSONArray();
            this.ClothesPending = new SimpleJSON.JSONArray();
            this.TrinketPending = new SimpleJSON.JSONArray();
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    public SimpleJSON.JSONObject ToJson()
    {
        SimpleJSON.JSONObject jsonobject = new SimpleJSON.JSONObject();
        // A null Tag is saved as the encoded empty string, so "t" is always present.
        if (this.Tag == null)
        {
            jsonobject["t"] = GameUtils.EncodeBase64Utf8("");
        }
        else
        {
            jsonobject["t"] = GameUtils.EncodeBase64Utf8(this.Tag);
        }
        jsonobject["ias"] = this.ItemStyleIndex.ToString();
        jsonobject["aind"] = this.AccessoryIndex.ToString();
        jsonobject["avind"] = this.AvatarIndex.ToString();
        jsonobject["sltind"] = this.SlotIndex.ToString();
        jsonobject["wind"] = this.WardrobeIndex.ToString();
        jsonobject["cind"] = this.ColorIndex.ToString();
        // Each slot's owned and pending ids are saved together. A slot with no ids at all gets no
        // key, and FromJson then yields an empty list for it.
        SimpleJSON.JSONArray jsonarray = AvatarSaveData.MergeIds(this.FaceIds, this.FacePending);
        if (jsonarray.Count > 0)
        {
            jsonobject["fids"] = jsonarray;
        }
        SimpleJSON.JSONArray jsonarray2 = AvatarSaveData.MergeIds(this.HairIds, this.HairPending);
        if (jsonarray2.Count > 0)
        {
            jsonobject["hids"] = jsonarray2;
        }
        SimpleJSON.JSONArray jsonarray3 = AvatarSaveData.MergeIds(this.ClothesIds, this.ClothesPending);
        if (jsonarray3.Count > 0)
        {
            jsonobject["cids"] = jsonarray3;
        }
        SimpleJSON.JSONArray jsonarray4 = AvatarSaveData.MergeIds(this.TrinketIds, this.TrinketPending);
        if (jsonarray4.Count > 0)
        {
            jsonobject["tids"] = jsonarray4;
        }
        return jsonobject;
    }

    /// <summary>
    /// Rebuilds each owned list, keeping ids whose assets exist and appending the rest to that
    /// slot's pending list. The return value is the number of owned ids left, summed over all four
    /// slots. If an exception is thrown, the result is 0, although slots already processed stay
    /// filtered.
    /// </summary>
    public int ValidateComponents()
    {
        int result = 0;
        try
        {
            this.FaceIds = AvatarSaveData.FilterAvailableIds(AvatarPartSlot.face, this.FaceIds, this.FacePending);
            this.HairIds = AvatarSaveData.FilterAvailableIds(AvatarPartSlot.hair, this.HairIds, this.HairPending);
            this.ClothesIds = AvatarSaveData.FilterAvailableIds(AvatarPartSlot.clothes, this.ClothesIds, this.ClothesPending);
            this.TrinketIds = AvatarSaveData.FilterAvailableIds(AvatarPartSlot.trinket, this.TrinketIds, this.TrinketPending);
            result = this.FaceIds.Count + this.HairIds.Count + this.ClothesIds.Count + this.TrinketIds.Count;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return result;
    }

    /// <summary>
    /// Owned lists only; pending ids keep their current form. An exception partway through leaves
    /// earlier slots converted and later ones untouched.
    /// </summary>
    public void ApplyStyleVariant(string variant)
    {
        try
        {
            this.FaceIds = AvatarSaveData.ApplyVariantToIds(this.FaceIds, variant, AvatarPartSlot.face);
            this.HairIds = AvatarSaveData.ApplyVariantToIds(this.HairIds, variant, AvatarPartSlot.hair);
            this.ClothesIds = AvatarSaveData.ApplyVariantToIds(this.ClothesIds, variant, AvatarPartSlot.clothes);
            this.TrinketIds = AvatarSaveData.ApplyVariantToIds(this.TrinketIds, variant, AvatarPartSlot.trinket);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Builds a new array of the values, owned first, then pending. Ids in both lists are not
    /// deduplicated. A null list adds nothing.
    /// </summary>
    private static SimpleJSON.JSONArray MergeIds(SimpleJSON.JSONArray ids, SimpleJSON.JSONArray pending)
    {
        SimpleJSON.JSONArray jsonarray = new SimpleJSON.JSONArray();
        if (null != ids)
        {
            for (int i = 0; i < ids.Count; i++)
            {
                jsonarray.Add(ids[i].Value);
            }
        }
        if (null != pending)
        {
            for (int j = 0; j < pending.Count; j++)
            {
                jsonarray.Add(pending[j].Value);
            }
        }
        return jsonarray;
    }

    /// <summary>
    /// Preserves order among kept ids. The pending array is changed in place, so it must not be
    /// null when any id fails the check.
    /// </summary>
    private static SimpleJSON.JSONArray FilterAvailableIds(AvatarPartSlot slot, SimpleJSON.JSONArray ids, SimpleJSON.JSONArray pending)
    {
        SimpleJSON.JSONArray jsonarray = new SimpleJSON.JSONArray();
        if (null == ids)
        {
            return jsonarray;
        }
        for (int i = 0; i < ids.Count; i++)
        {
            if (AvatarSaveData.IsComponentAvailable(slot, ids[i].Value))
            {
                jsonarray.Add(ids[i].Value);
            }
            else
            {
                pending.Add(ids[i].Value);
            }
        }
        return jsonarray;
    }

    /// <summary>
    /// A face id containing ";" is split at the first ";". For example, "x;y" checks "x" as a face
    /// and "y" as a body, and both must exist. Any other id is checked as one piece in the given
    /// slot.
    /// </summary>
    private static bool IsComponentAvailable(AvatarPartSlot slot, string componentId)
    {
        bool result;
        if (AvatarPartSlot.face == slot && componentId != null && componentId.Contains(";"))
        {
            string facePart = componentId.Substring(0, componentId.IndexOf(";"));
            string bodyPart = componentId.Substring(componentId.IndexOf(";") + 1);
            result = (AssetLookup.HasAvatarComponent(AvatarPartSlot.face, facePart) && AssetLookup.HasAvatarComponent(AvatarPartSlot.body, bodyPart));
        }
        else
        {
            result = AssetLookup.HasAvatarComponent(slot, componentId);
        }
        return result;
    }

    /// <summary>
    /// Null or empty values are dropped. Two ids that map to the same result after the variant is
    /// applied are stored once, in first-seen order. For example, if "a" becomes "a2" and "a2" is
    /// already listed, a single "a2" remains.
    /// </summary>
    private static SimpleJSON.JSONArray ApplyVariantToIds(SimpleJSON.JSONArray ids, string variant, AvatarPartSlot slot)
    {
        SimpleJSON.JSONArray jsonarray = new SimpleJSON.JSONArray();
        if (null == ids)
        {
            return jsonarray;
        }
        string value;
        for (int i = 0; i < ids.Count; i++)
        {
            value = ids[i].Value;
            if (value != null && value.Length != 0)
            {
                // The face part and the body part each fall back to their own original separately.
                // As a result, one half can change while the other keeps its old value.
                if (AvatarPartSlot.face == slot && value.Contains(";"))
                {
                    string facePart = value.Substring(0, value.IndexOf(";"));
                    string bodyPart = value.Substring(value.IndexOf(";") + 1);
                    value = AvatarSaveData.ApplyVariantIfAvailable(facePart, variant, AvatarPartSlot.face) + ";" + AvatarSaveData.ApplyVariantIfAvailable(bodyPart, variant, AvatarPartSlot.body);
                }
                else
                {
                    value = AvatarSaveData.ApplyVariantIfAvailable(value, variant, slot);
                }
                // A linear scan over the ids added so far, so the deduplication costs time that
                // grows with the square of the list length.
                bool flag = false;
                for (int j = 0; j < jsonarray.Count; j++)
                {
                    if (jsonarray[j].Value.Equals(value))
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    jsonarray.Add(value);
                }
            }
        }
        return jsonarray;
    }

    /// <summary>
    /// GameUtils.InsertBeforePlusOrMakeup builds the candidate id from the component id and the
    /// variant. The candidate is used only if AssetLookup has that component for the slot;
    /// otherwise the id is returned unchanged, so this never introduces an id that is missing from
    /// AssetLookup.
    /// </summary>
    private static string ApplyVariantIfAvailable(string componentId, string variant, AvatarPartSlot slot)
    {
        string text = GameUtils.InsertBeforePlusOrMakeup(componentId, variant);
        string result;
        if (AssetLookup.HasAvatarComponent(slot, text))
        {
            result = text;
        }
        else
        {
            result = componentId;
        }
        return result;
    }

    /// <summary>
    /// Whether the id is in the slot's owned or pending list.
    /// </summary>
    public bool ContainsAssetIDInCategory(AvatarPartSlot slot, string componentId)
    {
        SimpleJSON.JSONArray[] lists = { this.GetOwnedIds(slot), this.GetPendingIds(slot) };
        for (int l = 0; l < lists.Length; l++)
        {
            if (lists[l] == null)
            {
                continue;
            }
            for (int i = 0; i < lists[l].Count; i++)
            {
                if (lists[l][i].Value == componentId)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
