/// <summary>
/// Maps offerwall reward slots 0 to 4 to display names, item ids and subtitles, and builds
/// localized text that holds a day count read from GameBalance. The index constants must match
/// positions in OfferwallItemNames. IndexOfOfferwallItem and GetOfferwallItemId convert between an
/// item id and its position. Indexes outside the handled range return an empty string instead of
/// throwing.
/// </summary>
public static class OfferwallRewards
{
    public const int RewardTypeCount = 5;
    public const int SpinsIndex = 3;
    public const int PartnerPointsIndex = 4;
    public const int LastRewardIndex = 4;
    public const int SunSparksIndex = 2;

    public static readonly string[] OfferwallItemNames = { "Offerwall_HeartFlames", "Offerwall_TearCrystals", "Offerwall_SunSparks", "Offerwall_Spins", "Offerwall_PartnerPoints" };

    public static string GetRewardName(int rewardIndex)
    {
        switch (rewardIndex)
        {
            case 0:
                return AppConfig.Asset2EmojiIndex109;
            case 1:
                return AppConfig.Asset2EmojiIndex77;
            case 2:
                return AppConfig.Asset2EmojiIndex69;
            case 3:
                return AppConfig.Asset2EmojiIndex21;
            case 4:
                return AppConfig.Asset4EmojiIndex21;
            default:
                return "";
        }
    }

    public static string GetOfferwallSubtitle(int offerIndex)
    {
        switch (offerIndex)
        {
            case 0:
                return AppConfig.Asset4EmojiIndex9;
            case 1:
                return AppConfig.Asset4EmojiIndex8;
            default:
                return "";
        }
    }

    public static string GetLocalizedDaysText(int textId, int offerIndex)
    {
        // Stays 0 when GameBalance has no instance, so the text then shows 0 days.
        int numberOfDays = 0;
        if (GameBalance.Instance != null)
        {
            numberOfDays = GameBalance.Instance.GetOwpgdValue(offerIndex);
        }

        string message = null;
        string messageId = LocalizationManager2.Instance.ReadTextById(textId);
        // An empty id skips the formatted lookup, and if that lookup is skipped or returns null,
        // the plain text for textId is used instead.
        if (messageId.Length > 0)
        {
            message = LocalizationHelper.GetLocalizedString(messageId, numberOfDays);
        }

        if (message == null)
        {
            message = LocalizationManager2.Instance.GetLocalizedTextById(textId);
        }

        // The {days} token is replaced on both paths, so the plain text can show the count too.
        return message.Replace("{days}", numberOfDays.ToString());
    }

    public static int IndexOfOfferwallItem(string itemName)
    {
        for (int i = 0; i < OfferwallItemNames.Length; i++)
        {
            if (OfferwallItemNames[i] == itemName)
            {
                return i;
            }
        }
        // -1 marks a name that is not in the list, and names must match exactly, case included.
        return -1;
    }

    public static string GetOfferwallItemId(int rewardIndex)
    {
        if (rewardIndex < 0 || rewardIndex >= OfferwallItemNames.Length)
        {
            return "";
        }

        return OfferwallItemNames[rewardIndex];
    }

    public static string PlatformFallback
    {
        get { return GetPlatformFallback(); }
    }

    private static string GetPlatformFallback()
    {
        return "unexpected_platform";
    }
}
