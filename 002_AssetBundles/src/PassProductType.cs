/// <summary>
/// Values are grouped by tens (0–1, 10–11, 20–21, 30, 40), so count is 41, not the eight products
/// it follows.
/// </summary>
public enum PassProductType
{
    premiumGamePass = 0,
    goldGamePass,

    dailyEventPass = 10,
    mothlyEventPass,

    timedEnergyPass = 20,
    timedHardPass,
    timedChoicesPass = 30,
    timedStoryPass = 40,

    count
}
