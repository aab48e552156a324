/// <summary>
/// Each value is the number itself; doNotOverride is 233, and the default 0 matches no member.
/// </summary>
public enum AspectRatioPreset
{
	doNotOverride = 233,
	aspectRatio225 = 225,
	aspectRatio220 = 220,
	aspectRatio216 = 216
}
