/// <summary>
/// Ten rewards: gems 0, tea 1, the three sp rewards 2 to 4 and the five card rewards 5 to 9;
/// wofCount is 10.
/// </summary>
public enum WheelOfFortuneReward
{
    wofResourcesGems = 0,

    wofResourcesTea,
    wofResourcesSp0,
    wofResourcesSp1,
    wofResourcesSp2,

    wofResourcesCard0,
    wofResourcesCard1,
    wofResourcesCard2,
    wofResourcesCard3,
    wofResourcesCard4,

    wofCount
}
