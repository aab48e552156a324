/*
 * Describes one avatar part as a Unity asset: its slot type, layer order, visibility, offsets,
 * sprites, animation frames, emotions, parent and mapping names, and the components it depends on.
 * Many methods are alternative names for the same three actions. The setters all overwrite one
 * pack header reference, and the getters return either that reference or avatarFilter. The
 * FindDependency methods run the same search through dependantComponents. ParseFaceEmotionE is a
 * static helper that turns an emotion name into a CharacterEmotion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets new instances be created from the editor's Create menu under ROMANCE, with the given
/// default file name.
/// </summary>
[CreateAssetMenu(fileName = "assetAvatarComponentX", menuName = "ROMANCE/Create assetAvatarComponentX",
        order = 1)]
public class AssetAvatarComponent : ScriptableObject
{
    /// <summary>
    /// Private with no SerializeField, so Unity does not save it with the asset; it holds only what
    /// one of the setter methods assigned at runtime and is null until then.
    /// </summary>
    private AssetAvatarPackHeader avatarPackHeader;

    /// <summary>
    /// Both filters start at -1 in new assets; every GetFilter-style method returns avatarFilter
    /// unchanged.
    /// </summary>
    public int anthologyFilter = -1;

    public int avatarFilter = -1;

    public AssetAvatarPackHeader GetPackHeader()
    {
        return avatarPackHeader;
    }

    public void SetPackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    public void SetPackHeaderAlt(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    public int GetAvatarFilter()
    {
        return avatarFilter;
    }

    public void AssignPackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    /// <summary>
    /// Linear search comparing dstComponentId with componentId by exact, case-sensitive string
    /// equality; returns the first match in list order, or null when none matches or the list is
    /// empty.
    /// </summary>
    public AvatarComponentDependencyDesc FindDependencyA(string componentId)
    {
        for (int i = 0; i < dependantComponents.Count; i++)
        {
            if (dependantComponents[i].dstComponentId.Equals(componentId))
            {
                return dependantComponents[i];
            }
        }

        return null;
    }

    public int GetAvatarFilterAlt()
    {
        return avatarFilter;
    }

    /// <summary>
    /// Same search as FindDependencyA: first exact match on dstComponentId, else null.
    /// </summary>
    public AvatarComponentDependencyDesc FindDependencyC(string componentId)
    {
        for (int i = 0; i < dependantComponents.Count; i++)
        {
            if (dependantComponents[i].dstComponentId.Equals(componentId))
            {
                return dependantComponents[i];
            }
        }

        return null;
    }

    public AvatarComponentDependencyDesc FindDependencyD(string componentId)
    {
        for (int i = 0; i < dependantComponents.Count; i++)
        {
            if (dependantComponents[i].dstComponentId.Equals(componentId))
            {
                return dependantComponents[i];
            }
        }

        return null;
    }

    public int ReadAvatarFilter()
    {
        return avatarFilter;
    }

    public AssetAvatarPackHeader GetCurrentPackHeader()
    {
        return avatarPackHeader;
    }

    public AssetAvatarPackHeader GetOwningPackHeader()
    {
        return avatarPackHeader;
    }

    public AssetAvatarPackHeader GetLinkedPackHeader()
    {
        return avatarPackHeader;
    }

    public AvatarComponentDependencyDesc FindDependencyH(string componentId)
    {
        for (int i = 0; i < dependantComponents.Count; i++)
        {
            if (dependantComponents[i].dstComponentId.Equals(componentId))
            {
                return dependantComponents[i];
            }
        }

        return null;
    }

    public void AttachPackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    /// <summary>
    /// Starts at AvatarLayerOrder.unchanged in new assets.
    /// </summary>
    public AvatarLayerOrder hierarchyPosition = AvatarLayerOrder.unchanged;

    public VisibilityState exposition;

    public ClothesFlags flag;

    public AvatarPartSlot type;

    public List<AssetAvatarComponent> frames;

    /// <summary>
    /// Interval paired with the frames list; defaults to 0.05.
    /// </summary>
    public float frameChangeInterval = 0.05f;

    public bool useAvatarComponentSpriteAsFirstFrame;

    public List<AssetAvatarComponentEmotionDesc> emotions;

    public bool neutralEmotionIsDifferentFromBody;

    public int offsetWhenCenteredX;

    public int offsetWhenCenteredY;

    public int offsetX;

    public int offsetY;

    public List<string> parents;

    public List<AvatarComponentDependencyDesc> dependantComponents;

    public int additionalHierarchiPositionIncrement;

    public List<string> mappings;

    public string id;

    public string alias;

    public bool doNotRenderTrinket;

    public bool doNotRenderClothes;

    public bool doNotRenderOverlay;

    public bool doNotRenderHair;

    public bool doNotRenderBody;

    public bool doNotRenderFace;

    public Sprite sprite;

    public bool showOverlayOutsideStory;

    /// <summary>
    /// Separate alpha sprite, stored with its original width and height and with flags for whether
    /// it applies to DefSD and DefHD.
    /// </summary>
    public Sprite spriteEtc1Alpha;

    public bool spriteEtc1AlphaApplyToDefSD;

    public bool spriteEtc1AlphaApplyToDefHD;

    public int spriteEtc1AlphaOriginalWidth;

    public int spriteEtc1AlphaOriginalHeight;

    public bool sharedEmotionsBetweenSameBodyVariations;

    public void BindPackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    public AssetAvatarPackHeader GetAssignedPackHeader()
    {
        return avatarPackHeader;
    }

    public int GetFilterValue()
    {
        return avatarFilter;
    }

    public void LinkPackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    public void RegisterPackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    public AssetAvatarPackHeader GetParentPackHeader()
    {
        return avatarPackHeader;
    }

    public int GetFilterIndex()
    {
        return avatarFilter;
    }

    public AssetAvatarPackHeader GetSourcePackHeader()
    {
        return avatarPackHeader;
    }

    public void AdoptPackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    /// <summary>
    /// Tries enum values 0 through 26 in order and returns the first whose ToString() equals value
    /// exactly, so matching is case-sensitive and a differently cased name falls through.
    /// </summary>
    public static CharacterEmotion ParseFaceEmotionE(string value)
    {
        for (int i = 0; i < 27; i++)
        {
            if (value.Equals(((CharacterEmotion)i).ToString()))
            {
                return (CharacterEmotion)i;
            }
        }

        // Any name with no match gets a debug log and falls back to neutral.
        GameUtils.LogDebugIfOn("AssetAvatarComponent.StringToAssetFaceEmotionType() - unknown value");
        return CharacterEmotion.neutral;
    }

    public int GetFilterCode()
    {
        return avatarFilter;
    }

    public AssetAvatarPackHeader GetHostPackHeader()
    {
        return avatarPackHeader;
    }

    public AssetAvatarPackHeader GetBoundPackHeader()
    {
        return avatarPackHeader;
    }

    public int GetFilterKey()
    {
        return avatarFilter;
    }

    public int GetFilterNumber()
    {
        return avatarFilter;
    }

    public int GetFilterLevel()
    {
        return avatarFilter;
    }

    public int GetFilterOrder()
    {
        return avatarFilter;
    }

    public int GetFilterRank()
    {
        return avatarFilter;
    }

    public void ReplacePackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    public int GetFilterTag()
    {
        return avatarFilter;
    }

    public void UpdatePackHeader(AssetAvatarPackHeader header)
    {
        avatarPackHeader = header;
    }

    public int GetFilterSlot()
    {
        return avatarFilter;
    }
}
