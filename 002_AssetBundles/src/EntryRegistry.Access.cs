/*
 * Other names the callers use for EntryRegistry's pass lookups; each calls the one it stands for.
 */
using SimpleJSON;

public partial class EntryRegistry
{
    // The pass of a category with the highest type (activeOnly: with time left).
    public static PassProductInfo FindEntryByKeyAlt(PassCategory category, bool activeOnly) { return FindActiveEntryByKey(category, activeOnly); }
    public static PassProductInfo FindEntryByKeyAndFlag(PassCategory category, bool activeOnly) { return FindActiveEntryByKey(category, activeOnly); }
    public static PassProductInfo FindEntryByKeyFlagged(PassCategory category, bool activeOnly) { return FindActiveEntryByKey(category, activeOnly); }
    public static PassProductInfo FindEntryByKeyOrAlt(PassCategory category, bool activeOnly) { return FindActiveEntryByKey(category, activeOnly); }
    public static PassProductInfo FindEntryByKeyOrDefault(PassCategory category, bool activeOnly) { return FindActiveEntryByKey(category, activeOnly); }
    public static PassProductInfo FindLatestEntryByKey(PassCategory category, bool activeOnly) { return FindActiveEntryByKey(category, activeOnly); }
    public static PassProductInfo GetGamePassProgress(PassCategory category, bool activeOnly) { return FindActiveEntryByKey(category, activeOnly); }

    // The pass of a category, preferring one with time left.
    public static PassProductInfo FindEntryOrActiveByKey(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo GetActiveEntryByKey(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo GetEnabledEntryByKey(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo GetEntryByKey(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo GetEntryByKeyFallbackAlt(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo GetEntryByKeyFallbackFlag(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo GetEntryByKeyFromAlt(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo GetEntryByKeyOrFallback(PassCategory category) { return GetEntryByKeyWithFallback(category); }
    public static PassProductInfo ResolveEntryByKey(PassCategory category) { return GetEntryByKeyWithFallback(category); }

    // The pass that sells a sku.
    public static PassProductInfo FindEntryByNameFromStart(string sku) { return FindEntryByStringKey(sku); }
    public static PassProductInfo FindEntryByTag(string sku) { return FindEntryByStringKey(sku); }
    public static PassProductInfo FindEntryByTagFirst(string sku) { return FindEntryByStringKey(sku); }

    // The pass of a type.
    public static PassProductInfo GetEntryById(PassProductType productType) { return FindEntryById(productType); }
    public static PassProductInfo GetEntryByIdFirst(PassProductType productType) { return FindEntryById(productType); }

    // An empty entry array.
    public static JSONArray CreateEmptyRewardArray() { return CreateEmptyEntryArray(); }
}
