/*
 * Other names the callers use for AssetAnthologyHeader's lookups; each calls the one it stands for.
 */

public partial class AssetAnthologyHeader
{
    public bool HasWardrobeSettings()
    {
        return customWardrobeSettings != null && customWardrobeSettings.Count > 0;
    }

    // The anthology's asset index (assetsIndex, else index).
    public int GetAnthologyId() { return ResolveAssetIndexNonNegative(); }
    public int GetAnthologyNumber() { return ResolveAssetIndexNonNegative(); }
    public int GetAvatarConstraints() { return ResolveAssetIndexNonNegative(); }
    public int GetBundleIndex() { return ResolveAssetIndexNonNegative(); }
    public int GetIconsPackAssetIndex() { return ResolveAssetIndexNonNegative(); }
    public int GetUniqueId() { return ResolveAssetIndexNonNegative(); }
    public int GetLoungeIndex() { return ResolveAssetIndexNonNegative(); }
    public int ResolveAssetIndex() { return ResolveAssetIndexNonNegative(); }
    public int ResolveAssetIndexNegative() { return ResolveAssetIndexNonNegative(); }
    public int ResolveAssetIndexOne() { return ResolveAssetIndexNonNegative(); }

    // Position of a story in availableStories (0 when absent).
    public int GetChapterOrder(int storyIndex) { return FindStoryIndexDefaultZero(storyIndex); }
    public int GetStoryOrder(int storyIndex) { return FindStoryIndexDefaultZero(storyIndex); }
    public int GetChapterPosition(int storyIndex) { return FindStoryIndexDefaultZero(storyIndex); }
    public int GetStoryPosition(int storyIndex) { return FindStoryIndexDefaultZero(storyIndex); }
    public int IndexOfStory(int storyIndex) { return FindStoryIndexDefaultZero(storyIndex); }

    // True when the saved story index is past the last of a full list of stories.
    public bool IsUnlocked(int storyIndex) { return IsStoryBeyondCapacity(storyIndex); }
    public bool IsChapterOverTotalStrict(int storyIndex) { return IsStoryBeyondCapacity(storyIndex); }
    public bool IsCompletedAt(int storyIndex) { return IsStoryBeyondCapacity(storyIndex); }
    public bool IsRomanticHeaderAccessible(int storyIndex) { return IsStoryBeyondCapacity(storyIndex); }
    public bool IsSlotUnlocked(int storyIndex) { return IsStoryBeyondCapacity(storyIndex); }

    // True when the anthology defines custom faders.
    public bool HasCustomFader() { return HasFaderSettings(); }
    public bool HasCustomFaders() { return HasFaderSettings(); }
    public bool HasFaderSettingsNotOne() { return HasFaderSettings(); }
    public bool HasFaderSettingsPresent() { return HasFaderSettings(); }

    // The custom fader with that index, or null.
    public CustomFaderSettings FindCustomFaderEntry(int faderIndex) { return LookUpFaderSetting(faderIndex); }
    public CustomFaderSettings GetCustomFader(int faderIndex) { return LookUpFaderSetting(faderIndex); }
    public CustomFaderSettings GetCustomFaderConfigured(int faderIndex) { return LookUpFaderSetting(faderIndex); }
    public CustomFaderSettings GetCustomFaderEntry(int faderIndex) { return LookUpFaderSetting(faderIndex); }
    public CustomFaderSettings GetCustomFaderSettings(int faderIndex) { return LookUpFaderSetting(faderIndex); }
    public CustomFaderSettings GetFader(int faderIndex) { return LookUpFaderSetting(faderIndex); }

    // True when the anthology defines custom wardrobes.
    public bool HasCustomWardrobe() { return HasWardrobeSettings(); }
    public bool HasCustomWardrobeSettings() { return HasWardrobeSettings(); }
    public bool HasExtraWardrobeSettings() { return HasWardrobeSettings(); }
    public bool HasMultipleWardrobeSettings() { return HasWardrobeSettings(); }
    public bool HasWardrobeSettingsOrNone() { return HasWardrobeSettings(); }

    // Whether a pack is among the wardrobe's default (free) packs, and among its avatar-screen packs.
    public bool IsAvatarOnFreeList(int packIndex, int wardrobeIndex) { return IsDefaultPackListedByWardrobe(packIndex, wardrobeIndex); }
    public bool IsAvatarOnFreeListExtraData(int packIndex, int wardrobeIndex) { return IsAvatarScreenPackPresent(packIndex, wardrobeIndex); }
}
