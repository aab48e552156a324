/// <summary>
/// Six live-event reward kinds numbered 0 to 5; liveEventMessage is the default.
/// </summary>
public enum LiveEventRewardKind
{
    liveEventMessage,
    liveEventFreeTea,
    liveEventFreeDiamonds,
    liveEventFreeStory,
    liveEventBonusStory,
    liveEventFreeAvatar
};
