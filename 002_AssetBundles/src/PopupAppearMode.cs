/// <summary>
/// Three appear modes numbered 0 to 2; the names and values match AppearAnimation.
/// </summary>
public enum PopupAppearMode
{
    appearImmediate,
    appearImmediateFade,
    appearDelayed
}
