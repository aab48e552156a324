/// <summary>
/// Seventeen reward sources, from rewardFreeTea at 0 to rewardSpinWheel at 16; the trailing comma
/// adds no member.
/// </summary>
public enum RewardSource
{
    rewardFreeTea,
    rewardFreeDiamonds,
    rewardDailyLogin,
    rewardFirstEpisode,
    rewardSubsequentEpisode,
    rewardReplayEpisode,
    rewardStoryComplete,
    rewardAchievements,
    rewardDiamondRush,
    rewardShoppingDay,
    rewardTeaParty,
    rewardOffer,
    rewardNewsletterSubscribe,
    rewardFreePass,
    rewardPromoCodes,
    rewardNewsletterUnsubscribe,
    rewardSpinWheel,
}
