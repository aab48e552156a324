/*
 * Holds the hand-edited settings for one story series as a Unity asset, and answers read-only
 * lookups over them. Story order comes from availableStories, so the position, previous-story and
 * capacity checks all walk that list. Per-wardrobe pack lists are chosen by a wardrobe index from
 * 0 to 2; any other index is logged and answers false. Avatar override checks match a filtering
 * rule against the component's filter and part slot, then use the story flag or the lobby flag
 * depending on whether a story is given. No method changes state, so they can be called in any
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0109, CS0162, IDE1006, IDE0044, IDE0060
[CreateAssetMenu(menuName = "ROMANCE/Create assetAnthologyXHeader", fileName = "assetAnthologyXHeader", order = 1)]
public partial class AssetAnthologyHeader : ScriptableObject
{
    public int index;
    /// <summary>
    /// A value of -1 means unset, and ResolveAssetIndexNonNegative then falls back to index.
    /// </summary>
    public int assetsIndex = -1;
    public int prequelIndex = -1;
    public int completedStoryIndexRequirement = -1;

    public bool syncWithPrequel;
    public int maxStories = 5;
    public List<int> availableStories;
    //AVATAR:
    //default avatar packs per wardrobe, on the component level
    public List<int> defaultAvatarPacks;
    public List<int> defaultAvatarPacks1;
    public List<int> defaultAvatarPacks2;
    //avatar packs that will be visible in the avatar customization screen
    public List<int> avatarScreenAvatarPacks;
    public List<int> avatarScreenAvatarPacks1;
    public List<int> avatarScreenAvatarPacks2;
    public List<int> avatarScreenAvatarExtensionPacks;
    //CUSTOM FILTERING OPTIONS:
    public int plannedChaptersPerSeason = 10;
    public List<CustomAvatarFilteringOptions> customAvatarFilteringOptions = new List<CustomAvatarFilteringOptions>();
    public int maxPersistentChatHistorySize = 16;
    public List<CustomWardrobeSettings> customWardrobeSettings = new List<CustomWardrobeSettings>();
    //INK STATS
    //these lists need to be populated with the same number of elements
    public List<string> inkStatVariables; 
    public List<int> inkStatVariablesDefaultValues; 
    public List<int> inkStatVariablesMinChapter;
    public List<int> inkStatVariablesMinStory;
    public List<CustomFaderSettings> customFaderSettings = new List<CustomFaderSettings>();
    public List<int> customEffectsLoad = new List<int>();
    [CommandType(CharacterEventKind.characterTransition)]
    public string defaultChoiceTransition = "";
    [CommandType(CharacterEventKind.characterTransition)]
    public string defaultLoungeChoiceTransition = "";
    [CommandType(CharacterEventKind.characterAcknowledge)]
    public string defaultAcknowledgeEffect = "";
    [CommandType(CharacterEventKind.characterAcknowledge)]
    public string defaultLoungeAcknowledgeEffect = "";
    public bool addSpaceBeforeStatTitle = true;
    public List<int> rewardSceneIndices;
    public bool ambientFreeAudio;
    public bool enablePostEffects;
    public bool ignoreAvatarFilterForLobby;
    public bool enableSplashScreenAudio;
    public bool enableIconsPack;
    public AvatarCustomizationMode avatarCustomizationType;
    public int autoSuffixAndSyncAvatarsCount;
    public bool syncWithPrequelAvatarSnapshots;
    public bool enableVoiceOverOptionInSettigs;
    public bool shortGemsNumberFormat;

    /// <summary>
    /// Returns assetsIndex unless it is below zero. For example, assetsIndex -1 with index 3 gives
    /// 3. The result is non-negative only as long as index is.
    /// </summary>
    public int ResolveAssetIndexNonNegative()
    {
        if (assetsIndex < 0)
            return index;
        return assetsIndex;
    }

    /// <summary>
    /// Gives the position of storyIndex in availableStories, where the first match wins. A story
    /// missing from the list also gives 0, the same as the first story, so callers cannot tell the
    /// two cases apart.
    /// </summary>
    public int FindStoryIndexDefaultZero(int storyIndex)
    {
        for (int i = 0; i < availableStories.Count; i++)
        {
            if (availableStories[i] == storyIndex)
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Returns the story value listed just before storyIndex. With availableStories {4,7,9}, the
    /// value 7 gives 4, the value 4 gives -1 because it is first, and the value 5 gives -1 because
    /// it is absent.
    /// </summary>
    public int GetPreviousStoryValue(int storyIndex)
    {
        for (int i = 0; i < availableStories.Count; i++)
        {
            if (availableStories[i] == storyIndex)
            {
                if (i > 0)
                    return availableStories[i - 1];
                return -1;
            }
        }
        return -1;
    }

    public bool IsStoryBeyondCapacity(int storyIndex)
    {
        // True only when the list holds exactly maxStories entries and storyIndex is at or past
        // its end. With maxStories 5 and five stories, 5 counts as beyond and 4 does not. A list
        // shorter or longer than maxStories never reports a story as beyond.
        return availableStories.Count == maxStories && storyIndex >= availableStories.Count;
    }

    public bool HasFaderSettings()
    {
        // The null check means an asset with no fader list answers false instead of throwing.
        return customFaderSettings != null && customFaderSettings.Count > 0;
    }

    /// <summary>
    /// Matches on each entry's index field, not on its list position, and returns the first match.
    /// It returns null when nothing matches or when the list is null.
    /// </summary>
    public CustomFaderSettings LookUpFaderSetting(int faderIndex)
    {
        if (customFaderSettings != null)
        {
            for (int i = 0; i < customFaderSettings.Count; i++)
            {
                if (customFaderSettings[i].index == faderIndex)
                    return customFaderSettings[i];
            }
        }
        return null;
    }

    public bool IsDefaultPackListedByWardrobe(int packIndex, int wardrobeIndex)
    {
        List<int> packs;
        // Wardrobe 0 uses the unsuffixed list and wardrobes 1 and 2 use the lists with the
        // matching suffix; the method returns true on the first equal entry.
        if (wardrobeIndex == 0)
            packs = defaultAvatarPacks;
        else if (wardrobeIndex == 1)
            packs = defaultAvatarPacks1;
        else if (wardrobeIndex == 2)
            packs = defaultAvatarPacks2;
        else
        {
            GameUtils.LogDebugIfOn("AssetAnthologyHeader.IsDefaultAvatarPack(), unsupported wardrobe index:" + wardrobeIndex.ToString());
            return false;
        }
        for (int i = 0; i < packs.Count; i++)
        {
            if (packs[i] == packIndex)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Chooses its list by wardrobe the same way as IsDefaultPackListedByWardrobe.
    /// avatarScreenAvatarExtensionPacks is never consulted here.
    /// </summary>
    public bool IsAvatarScreenPackPresent(int packIndex, int wardrobeIndex)
    {
        List<int> packs;
        if (wardrobeIndex == 0)
            packs = avatarScreenAvatarPacks;
        else if (wardrobeIndex == 1)
            packs = avatarScreenAvatarPacks1;
        else if (wardrobeIndex == 2)
            packs = avatarScreenAvatarPacks2;
        else
        {
            GameUtils.LogDebugIfOn("AssetAnthologyHeader.IsAvatarScreenAvatarPack(), unsupported wardrobe index:" + wardrobeIndex.ToString());
            return false;
        }
        for (int i = 0; i < packs.Count; i++)
        {
            if (packs[i] == packIndex)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A rule applies when its avatarFilter equals the given filter and one of its targeted filters
    /// equals the component's filter. The component's slot must also be enabled in that rule. The
    /// first rule that passes returns true, and a null component always gives false.
    /// </summary>
    public bool CanApplyAvatarOverride(AssetAvatarComponent component, AssetStoryHeader story, int avatarFilter)
    {
        try
        {
            if (component == null)
                return false;
            for (int i = 0; i < customAvatarFilteringOptions.Count; i++)
            {
                CustomAvatarFilteringOptions options = customAvatarFilteringOptions[i];
                if (options.avatarFilter != avatarFilter)
                    continue;
                for (int j = 0; j < options.targetedAvatarFilters.Count; j++)
                {
                    if (options.targetedAvatarFilters[j] != component.avatarFilter)
                        continue;
                    bool targetsPart;
                    switch (component.type)
                    {
                        case AvatarPartSlot.body: targetsPart = options.appliesForTargetBody; break;
                        case AvatarPartSlot.face: targetsPart = options.appliesForTargetFace; break;
                        case AvatarPartSlot.clothes: targetsPart = options.appliesForTargetClothes; break;
                        case AvatarPartSlot.hair: targetsPart = options.appliesForTargetHair; break;
                        case AvatarPartSlot.trinket: targetsPart = options.appliesForTargetTrinket; break;
                        case AvatarPartSlot.overlay: targetsPart = options.appliesForTargetOverlay; break;
                        // Slots other than the six listed are never targeted by any rule.
                        default: targetsPart = false; break;
                    }
                    // A null story means the avatar is shown in the lobby, so applyInsideLobby
                    // decides instead of applyInsideStory.
                    bool appliesHere = story != null ? options.applyInsideStory : options.applyInsideLobby;
                    if (targetsPart && appliesHere)
                        return true;
                }
            }
            return false;
        }
        catch (System.Exception e)
        {
            // Any exception, such as a null list inside a rule, is logged and turned into false,
            // so the caller never sees it thrown.
            GameUtils.LogException3(e);
            return false;
        }
    }
}
#pragma warning restore CS0109, CS0162, IDE1006, IDE0044, IDE0060
