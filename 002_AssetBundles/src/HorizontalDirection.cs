/// <summary>
/// The values are +1, -1 and 0, so a cast to int gives a signed unit step.
/// </summary>
public enum HorizontalDirection
{
    right = 1,
    left = -1,

    center = 0
}
