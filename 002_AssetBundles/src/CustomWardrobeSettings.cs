/// <summary>
/// Serializable wardrobe settings record, so Unity can store it in assets and show it in the
/// inspector.
/// </summary>
[System.Serializable]
public class CustomWardrobeSettings
{
    public int index;
    public string hint;
    public AvatarCustomizationMode avatarCustomizationType;
    public int autoSuffixAndSyncAvatarsCount;
    public int rangeStart;
    public int rangeEnd;
    public string avatarOverlayDefault;
    public string avatarTrinketDefault;
}
