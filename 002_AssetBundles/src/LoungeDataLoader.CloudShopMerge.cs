/*
 * Serves lounge and shop lookups from lazily loaded data. Each public getter first runs a load
 * when isLoaded is false, then reads the shared Groups list or the propsByKey dictionary. Offer
 * lookups walk groups, then their registries, then entries, and stop at the first entry whose
 * label matches. Cloud shop rows held by JsonArrayHolder are merged over downloaded mapping rows
 * by id. A cache key is built from the selected language and a balance value.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class LoungeDataLoader {
    /// <summary>
    /// Returns the first matching entry in group, registry, entry order, or null when none matches;
    /// a previewIndex of 1 or more limits the search to groups with that PreviewIndex.
    /// </summary>
    public ShopOfferRules GetOfferByLabel(string label, int previewIndex = -1) {
        if (!isLoaded) {
            LoadLoungeData3();
        } for (int i = 0; i < Groups.Count; i++) {
            if (previewIndex >= 1 && Groups[i].PreviewIndex != previewIndex) {
                continue;
            }

            for (int j = 0; j < Groups[i].Registries.Count; j++) {
                for (int k = 0; k < Groups[i].Registries[j].Entries.Count; k++) {
                    // Exact, case-sensitive comparison; a null label argument never matches.
                    if (Groups[i].Registries[j].Entries[k].Label.Equals(label)) {
                        return Groups[i].Registries[j].Entries[k];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Yields an empty string when the holder has no array data or its raw array is null, otherwise
    /// the array serialized as text.
    /// </summary>
    private static string GetCloudShopJson() {
        if (!JsonArrayHolder.Instance.HasArrayData() || null == (object)JsonArrayHolder.Instance.GetRawArray()) {
            return "";
        }

        return JsonArrayHolder.Instance.GetRawArray().ToString();
    }

    /// <summary>
    /// Turns a missing asset into an empty string instead of a null.
    /// </summary>
    private static string GetTextAssetText(TextAsset asset) {
        if (null == asset) {
            return "";
        }

        return asset.text;
    }

    public bool IsOfferPurchasable(string label, int previewIndex = -1) {
        if (!isLoaded) {
            LoadLoungeData3();
        }

        for (int i = 0; i < Groups.Count; i++) {
            // Here a previewIndex of 0 or more filters groups; the default -1 searches all of
            // them.
            if (previewIndex >= 0 && Groups[i].PreviewIndex != previewIndex) {
                continue;
            }

            for (int j = 0; j < Groups[i].Registries.Count; j++) {
                for (int k = 0; k < Groups[i].Registries[j].Entries.Count; k++) {
                    if (Groups[i].Registries[j].Entries[k].Label.Equals(label)) {
                        // Only the first label match decides: both its group and the entry must
                        // allow purchase, and later entries with the same label are never checked.
                        return Groups[i].IsPurchasable && Groups[i].Registries[j].Entries[k].IsPurchasableForOwner();
                    }
                }
            }
        }

        return false;
    }

    public List<LoungeGroup> GetAllGroups() {
        if (!isLoaded) {
            LoadLoungeData3();
        }

        return Groups;
    }

    /// <summary>
    /// Returns cdnRows unchanged when it is null, when the holder has no data, when the cloud array
    /// is null or empty, or when any step throws.
    /// </summary>
    private static SimpleJSON.JSONArray MergeCloudShopRows(SimpleJSON.JSONArray cdnRows) {
        try {
            if (null == (object)cdnRows || !JsonArrayHolder.Instance.HasArrayData()) {
                return cdnRows;
            }

            SimpleJSON.JSONArray cloudRows = JsonArrayHolder.Instance.GetRawArray();
            if (null == (object)cloudRows || cloudRows.Count == 0) {
                return cdnRows;
            }

            // Ids are compared with all spaces removed, so "a 1" and "a1" count as the same; rows
            // that are not objects or have a blank id add nothing.
            HashSet<string> cloudIds = new HashSet<string>();
            for (int i = 0; i < cloudRows.Count; i++) {
                SimpleJSON.JSONObject cloudRow = cloudRows[i].AsObject;
                string id = (null != (object)cloudRow) ? cloudRow["id"] : null;
                if (id != null && id.Replace(" ", "").Length > 0) {
                    cloudIds.Add(id.Replace(" ", ""));
                }
            }

            SimpleJSON.JSONArray merged = new SimpleJSON.JSONArray();
            int overridden = 0;
            int j;
            for (j = 0; j < cdnRows.Count; j++) {
                SimpleJSON.JSONObject cdnRow = cdnRows[j].AsObject;
                string cdnId = (null != (object)cdnRow) ? cdnRow["id"] : null;
                // CDN rows whose id matches a cloud id are dropped, while rows without an id are
                // kept; for CDN ids a, b, c and cloud ids b, d the result is a, c, b, d with
                // overridden 1 and appended 2.
                if (cdnId != null && cloudIds.Contains(cdnId.Replace(" ", ""))) {
                    overridden++;
                    continue;
                } merged.Add(cdnRows[j]);
            }

            int appended = 0;
            for (int k = 0; k < cloudRows.Count; k++) {
                SimpleJSON.JSONObject cloudRow = cloudRows[k].AsObject;
                string cloudId = (null != (object)cloudRow) ? cloudRow["id"] : null;
                // Cloud rows follow the kept CDN rows in their own order; those without a
                // non-blank id are skipped, so they neither replace nor get added.
                if (cloudId != null && cloudId.Replace(" ", "").Length != 0) {
                    merged.Add(cloudRows[k]);
                    appended++;
                }
            }

            GameUtils.LogInfo2("LoveInterestsLoungesHub - " + appended + " cloud shop row(s) appended to " + cdnRows.Count + " CDN mapping row(s)" + ((overridden > 0) ? (", " + overridden + " CDN row(s) overridden by id") : ""));
            return merged;
        } catch (System.Exception exception) {
            GameUtils.LogException2(exception);
            return cdnRows;
        }
    }
}
