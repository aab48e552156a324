/// <summary>
/// Each member's value is its number, so a cast gives 1536 for two rather than an ordinal; no
/// member is 0.
/// </summary>
public enum DisplayScaleStep
{
	one = 1080, 
	oneandhalf = 1152, 
	two = 1536, 
	twoandhalf = 1920, 
	three = 2304
}
