/*
 * Turns a slot's fields into a JSONObject and back. Each chapter hands its own fields to
 * SaveRecord2, and the snapshot list goes through GameUtils helpers. The chapter and snapshot
 * arrays are written only when non-empty and read only when present, so an empty slot omits those
 * keys and loading it keeps the defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class AnthologySave2
{
    public int SlotId;
    public string Title = "";
    public List<SaveRecord2> Chapters = new List<SaveRecord2>();
    public string Summary = "";
    public List<string> Snapshots = new List<string>();

    /// <summary>
    /// Scans the chapters in order and returns true on the first whose Index matches; an empty list
    /// gives false.
    /// </summary>
    public bool HasChapterPart07(int chapterIndex)
    {
        for (int i = 0; i < Chapters.Count; i++)
        {
            if (Chapters[i].Index == chapterIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Read chapters are appended to the current Chapters list rather than replacing it, while
    /// Snapshots is replaced only when its key is present.
    /// </summary>
    public void LoadFromJsonPart09(JSONObject json)
    {
        SlotId = json["sid"].AsInt;
        Title = json["suid"];
        Summary = json["ttl"];
        if (json["afs"] != null)
        {
            JSONArray array = json["afs"].AsArray;
            for (int i = 0; i < array.Count; i++)
            {
                JSONObject chapterJson = array[i].AsObject;
                SaveRecord2 chapter = new SaveRecord2();
                chapter.ReadJsonFields(chapterJson);
                Chapters.Add(chapter);
            }
        }
        if (json["cnd"] != null)
        {
            Snapshots = GameUtils.JsonToStringList(json["cnd"].AsArray);
        }
    }

    public JSONObject BuildJsonPart10()
    {
        JSONObject json = new JSONObject();
        json.Add("sid", SlotId);
        json.Add("suid", Title);
        json.Add("ttl", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Summary)));
        // ToLowerInvariant makes this copy independent of the current culture's casing rules.
        json.Add("ttlfind", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Summary.ToLowerInvariant())));
        if (Chapters.Count > 0)
        {
            JSONArray chaptersArray = new JSONArray();
            for (int i = 0; i < Chapters.Count; i++) {
                chaptersArray.Add(Chapters[i].ToJsonFid());
            }
            json.Add("afs", chaptersArray);
        }
        if (Snapshots.Count > 0)
        {
            json.Add("cnd", GameUtils.ListStringsToJson(Snapshots, 32));
        }
        return json;
    }

    /// <summary>
    /// Same linear scan as HasChapterPart07, with the same result for any index.
    /// </summary>
    public bool HasChapterPart16(int chapterIndex)
    {
        for (int i = 0; i < Chapters.Count; i++)
        {
            if (Chapters[i].Index == chapterIndex)
            {
                return true;
            }
        }
        return false;
    }

}
