/// <summary>
/// Holds the player's own sketches, their favourites and their hits, and also caches each server
/// page of sketches or creators. Only the first three lists are saved: ToJson writes them under the
/// keys "sprgr", "sfav" and "sshits", and LoadFromJson reads those same keys back.
/// ApplyPageCollection turns a server response into objects by parsing it into a scratch list and
/// then copying that list into the cache for the page. Every parse clears its target list first, so
/// a scratch list only ever holds the most recent page. One shared instance comes from Instance,
/// and every caller works on the same lists.
/// </summary>
public class SketchStore {
    public const string SketchesFileName = "sketches2.json";
    private static SketchStore instance;
    /// <summary>
    /// Returns null and adds nothing when a sketch already uses this slot id, so a slot id appears
    /// at most once. Otherwise the new sketch gets a six-character title from
    /// GameUtils.GenerateRandomSrcString(6), is added at the end of AllSketches and is returned.
    /// </summary>
    public AnthologySave2 AddSketchEntry(int slotId) {
        for (int a = 0; a < this.AllSketches.Count; a = a + 1) {
            if (this.AllSketches[a].SlotId == slotId) {
                return null;
            }
        }
        AnthologySave2 sketch = new AnthologySave2();
        sketch.SlotId = slotId;
        sketch.Title = GameUtils.GenerateRandomSrcString(6);
        this.AllSketches.Add(sketch);
        return sketch;
    }
    /// <summary>
    /// Also empties FavoriteSketches and SketchHits, even though ToJson saves them. AllSketches is
    /// the only list this call leaves alone.
    /// </summary>
    public void ClearAllCaches() {
        this.EditorPublishedCache.Clear();
        this.ExploreLatestCache.Clear();
        this.ExploreViewedCache.Clear();
        this.ExploreRatedCache.Clear();
        this.ExplorePicksCache.Clear();
        this.FavoriteSketches.Clear();
        this.SketchHits.Clear();
        this.CreatorsCache.Clear();
        this.UserCache.Clear();
        this.ScratchSketches.Clear();
        this.ScratchCreators.Clear();
    }
    /// <summary>
    /// A null object, or one without any of the three keys, leaves every list as it was. A key that
    /// is present replaces its whole list, because ParseSketches clears the list before adding to
    /// it.
    /// </summary>
    private void LoadFromJson(SimpleJSON.JSONObject json) {
        if (null != json) {
            if (json["sprgr"] != null) {
                this.ParseSketches(json["sprgr"].AsArray, this.AllSketches);
            }
            if (json["sfav"] != null) {
                this.ParseSketches(json["sfav"].AsArray, this.FavoriteSketches);
            }
            if (json["sshits"] != null) {
                this.ParseSketches(json["sshits"].AsArray, this.SketchHits);
            }
        }
    }
    public static readonly string EncodedBlob = "ENCODED_BLOB_PLACEHOLDER";
    public System.Collections.Generic.List<AnthologySave2> AllSketches = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> FavoriteSketches = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> SketchHits = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> EditorPublishedCache = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> ExploreLatestCache = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> ExploreViewedCache = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> ExploreRatedCache = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> ExplorePicksCache = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<SaveDataHandler> CreatorsCache = new System.Collections.Generic.List<SaveDataHandler>();
    public System.Collections.Generic.List<AnthologySave2> UserCache = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<AnthologySave2> ScratchSketches = new System.Collections.Generic.List<AnthologySave2>();
    public System.Collections.Generic.List<SaveDataHandler> ScratchCreators = new System.Collections.Generic.List<SaveDataHandler>();
    public SketchStore() {
    }
    /// <summary>
    /// Returns true as soon as any stored sketch has a slot id in the given list. An empty list, or
    /// an empty AllSketches, gives false.
    /// </summary>
    public bool ContainsSomeSketchId(System.Collections.Generic.List<int> slotIds) {
        for (int a = 0; a < this.AllSketches.Count; a = a + 1) {
            if (slotIds.Contains(this.AllSketches[a].SlotId)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// When clear is false, the page is added to the end of the existing cache. For example, a
    /// first call with clear true and 20 entries leaves 20 items, and a second call with clear
    /// false and 20 more leaves 40.
    /// </summary>
    public void ApplyPageCollection(SketchesPageId pageId, SimpleJSON.JSONObject response, bool clear) {
        int offset = response["coff"].AsInt;
        SimpleJSON.JSONArray sketches = response["sketches"].AsArray;
        // A page id that has no case here changes nothing.
        switch (pageId)
        {
            case SketchesPageId.sketchesPageEditorPublished:
                if (clear)
                {
                    this.EditorPublishedCache.Clear();
                }
                // ScratchSketches is emptied and filled again on each call, so AddRange copies
                // only this page's entries. The cache holds references to the same objects as the
                // scratch list.
                this.ParseSketches(sketches, this.ScratchSketches);
                if (this.ScratchSketches.Count > 0)
                {
                    this.EditorPublishedCache.AddRange(this.ScratchSketches);
                }
                break;
            case SketchesPageId.sketchesPageExploreLatest:
                if (clear)
                {
                    this.ExploreLatestCache.Clear();
                }
                this.ParseSketches(sketches, this.ScratchSketches);
                if (this.ScratchSketches.Count > 0)
                {
                    this.ExploreLatestCache.AddRange(this.ScratchSketches);
                }
                break;
            case SketchesPageId.sketchesPageExploreViewed:
                if (clear)
                {
                    this.ExploreViewedCache.Clear();
                }
                this.ParseSketches(sketches, this.ScratchSketches);
                if (this.ScratchSketches.Count > 0)
                {
                    this.ExploreViewedCache.AddRange(this.ScratchSketches);
                }
                break;
            case SketchesPageId.sketchesPageExploreRated:
                if (clear)
                {
                    this.ExploreRatedCache.Clear();
                }
                this.ParseSketches(sketches, this.ScratchSketches);
                if (this.ScratchSketches.Count > 0)
                {
                    this.ExploreRatedCache.AddRange(this.ScratchSketches);
                }
                break;
            case SketchesPageId.sketchesPageExplorePicks:
                if (clear)
                {
                    this.ExplorePicksCache.Clear();
                }
                this.ParseSketches(sketches, this.ScratchSketches);
                if (this.ScratchSketches.Count > 0)
                {
                    this.ExplorePicksCache.AddRange(this.ScratchSketches);
                }
                break;
            // The creators page comes from the same "sketches" array, but each entry is read as a
            // SaveDataHandler through ApplySection39.
            case SketchesPageId.sketchesPageCreators:
                if (clear)
                {
                    this.CreatorsCache.Clear();
                }
                this.ParseCreators(sketches, this.ScratchCreators);
                if (this.ScratchCreators.Count > 0)
                {
                    this.CreatorsCache.AddRange(this.ScratchCreators);
                }
                break;
            case SketchesPageId.sketchesPageUser:
                if (clear)
                {
                    this.UserCache.Clear();
                }
                this.ParseSketches(sketches, this.ScratchSketches);
                if (this.ScratchSketches.Count > 0)
                {
                    this.UserCache.AddRange(this.ScratchSketches);
                }
                break;
        }
    }
    /// <summary>
    /// Clears the target first, so the list holds exactly one entry per element of the array, in
    /// the same order.
    /// </summary>
    private void ParseCreators(SimpleJSON.JSONArray array, System.Collections.Generic.List<SaveDataHandler> target) {
        target.Clear();
        for (int a = 0; a < array.Count; a = a + 1) {
            SimpleJSON.JSONObject entry = array[a].AsObject;
            SaveDataHandler creator = new SaveDataHandler();
            creator.ApplySection39(entry);
            target.Add(creator);
        }
    }
    /// <summary>
    /// Clears the target first, then creates one AnthologySave2 per element and fills it with
    /// LoadFromJsonPart09. An empty array leaves the target empty.
    /// </summary>
    private void ParseSketches(SimpleJSON.JSONArray array, System.Collections.Generic.List<AnthologySave2> target) {
        target.Clear();
        for (int a = 0; a < array.Count; a = a + 1) {
            SimpleJSON.JSONObject entry = array[a].AsObject;
            AnthologySave2 sketch = new AnthologySave2();
            sketch.LoadFromJsonPart09(entry);
            target.Add(sketch);
        }
    }
    /// <summary>
    /// Always writes all three keys, with an empty array when a list is empty. The page caches and
    /// scratch lists are never written out.
    /// </summary>
    private SimpleJSON.JSONObject ToJson() {
        SimpleJSON.JSONObject result = new SimpleJSON.JSONObject();
        SimpleJSON.JSONArray items = new SimpleJSON.JSONArray();
        for (int a = 0; a < this.AllSketches.Count; a = a + 1) {
            items.Add(this.AllSketches[a].BuildJsonPart10());
        }
        result["sprgr"] = items;
        items = new SimpleJSON.JSONArray();
        for (int a = 0; a < this.FavoriteSketches.Count; a = a + 1) {
            items.Add(this.FavoriteSketches[a].BuildJsonPart10());
        }
        result["sfav"] = items;
        items = new SimpleJSON.JSONArray();
        for (int a = 0; a < this.SketchHits.Count; a = a + 1) {
            items.Add(this.SketchHits[a].BuildJsonPart10());
        }
        result["sshits"] = items;
        return result;
    }
    /// <summary>
    /// Writes the saved lists (ToJson) to SketchesFileName; Account.SaveAll calls it right after
    /// the account file is written.
    /// </summary>
    public void OnSaveHook() {
        PersistentFileHelper.PublishTextToPersistent(this.ToJson().ToString(), SketchesFileName);
    }
    /// <summary>
    /// Compares titles with string.Equals, which is case-sensitive. Only the first match is
    /// removed, so later sketches with the same title stay in the list.
    /// </summary>
    public bool RemoveSketchNameFirst(string title) {
        for (int a = 0; a < this.AllSketches.Count; a = a + 1) {
            if (this.AllSketches[a].Title.Equals(title)) {
                this.AllSketches.RemoveAt(a);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the same slot-id scan that AddSketchEntry uses to turn down duplicates, so a true
    /// result here means AddSketchEntry would return null for this id.
    /// </summary>
    public bool HasSketchIdAnyFromZero(int slotId) {
        for (int a = 0; a < this.AllSketches.Count; a = a + 1) {
            if (this.AllSketches[a].SlotId == slotId) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The instance is created on first access and reused after that, so every caller shares the
    /// same lists.
    /// </summary>
    public static SketchStore Instance {
        get {
            if (SketchStore.instance == null) {
                SketchStore.instance = new SketchStore();
            }
            return SketchStore.instance;
        }
    }
}
