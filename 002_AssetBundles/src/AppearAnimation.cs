/// <summary>
/// Three appear modes numbered 0 to 2; the names and values match PopupAppearMode.
/// </summary>
public enum AppearAnimation
{
    appearImmediate,
    appearImmediateFade,
    appearDelayed
}
