/// <summary>
/// Two customization modes; avatarCustomizationDefault is 0 and therefore the default.
/// </summary>
public enum AvatarCustomizationMode
{
    avatarCustomizationDefault,
    avatarCustomizationAutoSuffixAndSync
}
