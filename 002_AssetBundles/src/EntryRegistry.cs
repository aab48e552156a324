/*
 * Holds the pass products in a shared static list that ReplaceEntriesFromJson rebuilds from a JSON
 * table, keeping only rows whose minRevision the app revision reaches. Each new entry is offered
 * the earlier entries with a matching auto or manual SKU through ReportResourcesChanged. Every
 * rebuild after the first dispatches a reinitialized event. The lookups scan the list by pass
 * type, SKU or category.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;

public partial class EntryRegistry
{
    public const string BackendPassesReinitializedEvent = "OnBackendPassesReinitialized";

    public static List<PassProductInfo> Entries = new List<PassProductInfo>();
    static bool isParsed = false;

    public static void ReplaceEntriesFromJson(JSONArray tableArray)
    {
        // The old list is kept in a local because ClearEntries assigns a fresh list instead of
        // clearing this one, so the old entries stay readable for matching below.
        List<PassProductInfo> prevEntries = Entries;
        ClearEntries();

        for (int i = 0; i < tableArray.Count; i++)
        {
            JSONObject item = tableArray[i].AsObject;

            // A row is kept when revision >= minRevision: with revision 12, a row with minRevision
            // 15 is skipped and one with 12 is kept.
            int minRevision = item["minRevision"].AsInt;

            if (AppManager.Instance.GetRevision() >= minRevision)
            {
                Entries.Add(new PassProductInfo());
                Entries[Entries.Count - 1].LoadFromJson(item);

                for (int j = 0; j < prevEntries.Count; j++)
                {
                    // Entries match when both auto SKUs are non-empty and agree after
                    // StripSkuSuffix, or the same holds for the manual SKUs, so an empty SKU on
                    // either side never matches.
                    if ((prevEntries[j].AutoSku.Length > 0 && Entries[Entries.Count - 1].AutoSku.Length > 0 && PassProductInfo.StripSkuSuffix(prevEntries[j].AutoSku).Equals(PassProductInfo.StripSkuSuffix(Entries[Entries.Count - 1].AutoSku))) ||
                        (prevEntries[j].ManualSku.Length > 0 && Entries[Entries.Count - 1].ManualSku.Length > 0 && PassProductInfo.StripSkuSuffix(prevEntries[j].ManualSku).Equals(PassProductInfo.StripSkuSuffix(Entries[Entries.Count - 1].ManualSku))))
                    {
                        // When ReportResourcesChanged returns false the search goes on, so a later
                        // earlier entry with a matching SKU is still offered.
                        if (Entries[Entries.Count - 1].ReportResourcesChanged(prevEntries[j]))
                        {
                            break; // go to next entry in the table
                        }
                    }
                }
            }
        }

        if (isParsed)
        {
            EventDispatcher.Instance.Dispatch(BackendPassesReinitializedEvent, 0f);
        }
        isParsed = true; // event is raised only after the first call
    }

    private static void ClearEntries()
    {
        // Timers of the outgoing entries are released before the list is swapped, while the
        // entries themselves stay reachable through the caller's local copy.
        for (int i = 0; i < Entries.Count; i++)
        {
            Entries[i].ReleaseAllTimers();
        }
        Entries = new List<PassProductInfo>();
    }

    public static bool IsSyncComplete()
    {
        return isParsed;
    }

    public static JSONArray CreateEmptyEntryArray()
    {
        return new JSONArray();
    }

    public static PassProductInfo FindEntryById(PassProductType productType)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            if (Entries[i].PassType == (int)productType)
            {
                return Entries[i];
            }
        }
        return null;
    }

    public static PassProductInfo FindEntryByStringKey(string sku)
    {
        if (sku == null || sku.Length == 0)
        {
            return null;
        }
        for (int i = 0; i < Entries.Count; i++)
        {
            if (Entries[i].MatchesAnySku(sku))
            {
                return Entries[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Only the first entry with this type is consulted, and its IsNearExpiry result is returned.
    /// </summary>
    public static bool IsEntryActiveById(PassProductType productType)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            if (Entries[i].PassType == (int)productType)
            {
                return Entries[i].IsNearExpiry();
            }
        }
        return false;
    }

    public static bool IsEntryEnabledById(PassProductType productType)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            if (Entries[i].PassType == (int)productType)
            {
                return Entries[i].HasAnyTimeLeft();
            }
        }
        return false;
    }

    public static PassProductInfo FindActiveEntryByKey(PassCategory category, bool activeOnly)
    {
        PassProductInfo result = null;
        for (int i = 0; i < Entries.Count; i++)
        {
            // By operator precedence this reads: the category matches, and when activeOnly is true
            // HasAnyTimeLeft must also hold.
            if (Entries[i].GetPassTier() == category & activeOnly && Entries[i].HasAnyTimeLeft() || Entries[i].GetPassTier() == category && !activeOnly)
            {
                // The highest PassType wins, and on a tie the earlier entry stays because the
                // comparison is strict.
                if (result == null || result != null && Entries[i].PassType > result.PassType)
                {
                    result = Entries[i];
                }
            }
        }
        return result;
    }

    public static PassProductInfo GetEntryByKeyWithFallback(PassCategory category)
    {
        // Prefers an entry with time left and otherwise takes any entry of the category, returning
        // null only when the category has none.
        PassProductInfo result = FindActiveEntryByKey(category, true);
        if (result == null)
        {
            return FindActiveEntryByKey(category, false);
        }
        return result;
    }

    public static bool HasActiveEntryForKeyCheck(PassCategory category)
    {
        return FindActiveEntryByKey(category, true) != null;
    }

    public static void OnOrderReceived(UnityEngine.Purchasing.Order order)
    {
    }
}
