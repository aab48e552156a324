/*
 * Shared static storage for IntRange entries and a filtered list, with a limit of thirty; each of
 * the clearing methods empties Entries in the same way.
 */
using System.Collections.Generic;
using SimpleJSON;

public partial class EntryLoader {
    /// <summary>
    /// Public and not readonly, so any caller can change this limit at runtime.
    /// </summary>
    public static int EntryLimit = 30;
    public static List<IntRange> Entries = new List<IntRange>();
    public static List<IntRange> FilteredEntries = new List<IntRange>();
    public static void ClearEntries() {
        Entries.Clear();
    }
    public static void ClearEntryList() {
        Entries.Clear();
    }
    public static void ResetEntryList() {
        Entries.Clear();
    }
    public static void EmptyEntryList() {
        Entries.Clear();
    }
    public static IntRange FindEntryOrDefaultZeroFilteredPlaceholder;
}
