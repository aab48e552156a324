/// <summary>
/// Has a single curve, lerpFadeToZeroAtEndpoints, with value 0.
/// </summary>
public enum FadeCurve
{
    lerpFadeToZeroAtEndpoints
}
