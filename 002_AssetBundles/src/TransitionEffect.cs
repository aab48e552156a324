/// <summary>
/// none is 0 and the default, followed by four effects numbered 1 to 4.
/// </summary>
public enum TransitionEffect
{
    none,
    dissolve,
    noise,
    wipe,
    lum
}
