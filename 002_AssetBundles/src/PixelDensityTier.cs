/// <summary>
/// Each value is the number itself (1920, 2048, 2731), in ascending order; no member is 0.
/// </summary>
public enum PixelDensityTier
{
	one = 1920, 
	oneandhalf = 2048, 
	two = 2731
}
