/*
 * Story rankings (the "votes" of getStoryRankings): each entry is an IntRange with Minimum = the
 * anthology index ("aind") and Maximum = its rating ("value", the number the thumbnail shows).
 * FilteredEntries keeps, in the server's order, the entries whose anthology is loaded; the most
 * popular filter shows its first EntryLimit entries.
 */
using System.Collections.Generic;
using SimpleJSON;

public partial class EntryLoader {
    public static void ClearEntryBuffer() {
        Entries.Clear();
    }

    public static void LoadEntriesFromJsonAindValue(JSONArray votes) {
        if (null == votes) {
            return;
        }
        for (int i = 0; i < votes.Count; i++) {
            JSONNode vote = votes[i];
            if (null == vote || null == vote["aind"]) {
                continue;
            }
            IntRange entry = new IntRange();
            entry.Minimum = vote["aind"].AsInt;
            entry.Maximum = vote["value"].AsInt;
            Entries.Add(entry);
        }
    }

    public static void FilterEntriesByAnthologyZeroZero(List<AssetAnthology> anthologies) {
        FilteredEntries.Clear();
        if (null == anthologies) {
            return;
        }
        for (int i = 0; i < Entries.Count; i++) {
            for (int j = 0; j < anthologies.Count; j++) {
                if (null != anthologies[j] && null != anthologies[j].header && anthologies[j].header.index == Entries[i].Minimum) {
                    FilteredEntries.Add(Entries[i]);
                    break;
                }
            }
        }
    }

    /// <summary>The filtered entry of the anthology, or null when it has none.</summary>
    public static IntRange FindEntryOrDefaultZeroFiltered(int anthologyIndex) {
        for (int i = 0; i < FilteredEntries.Count; i++) {
            if (FilteredEntries[i].Minimum == anthologyIndex) {
                return FilteredEntries[i];
            }
        }
        return null;
    }

    /// <summary>True when the anthology is among the first EntryLimit filtered entries.</summary>
    public static bool HasEntryLimitedFromZero(int anthologyIndex) {
        for (int i = 0; i < FilteredEntries.Count && i < EntryLimit; i++) {
            if (FilteredEntries[i].Minimum == anthologyIndex) {
                return true;
            }
        }
        return false;
    }
}
