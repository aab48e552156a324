/// <summary>
/// Nine platform targets; the default value 0 is osGoogle, not osUnknown, which is last at 8.
/// </summary>
public enum PlatformTarget
{
    osGoogle,
    osAmazon,
    osXiaomi,
    osIos,
    osOsx,
    osAtv,
    osWin,
    osSteam,
    osUnknown
}
