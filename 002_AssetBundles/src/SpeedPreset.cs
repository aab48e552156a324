/// <summary>
/// Slow is 0, so the default value is Slow, not Normal.
/// </summary>
public enum SpeedPreset
{
    Slow,
	Normal,
    Fast
}
