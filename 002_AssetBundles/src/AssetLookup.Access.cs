/*
 * Other names the callers use for AssetLookup's lookups; each calls the one it stands for.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AssetLookup
{
    public static AssetStoryHeader FindStoryHeader(int index) { return FindStoryHeaderByIndex(index); }

    public static AssetStoryHeader FindStoryHeaderFromOne(int index) { return FindStoryHeaderByIndex(index); }

    public static AssetStoryHeader FindStoryHeaderSkippingFirst(int index) { return FindStoryHeaderByIndex(index); }

    public static AssetAnthologyHeader FindAnthologyHeader(int anthologyIndex) { return FindAnthologyHeaderForIndex(anthologyIndex); }

    public static AssetAnthology GetAnthologyByStoryFromOne(int storyIndex) { return GetAnthologyByStorySafe(storyIndex); }

    public static AssetPublicProfileThemePreview FindPublicProfileThemePreviewSkippingFirst(int index) { return FindPublicProfileThemePreview(index); }

    public static List<Sprite> GetAchievementSpritesFromOne(List<string> achievementIds, bool sortedByNewestFirst = true) { return GetAchievementSprites(achievementIds, sortedByNewestFirst); }

    public static string LookupLocalizedHint(string key, string tableName, LanguageCode language) { return LookupLocalizedText(key, tableName, language); }
}
