/// <summary>
/// Two shapes; square is 0 and therefore the default.
/// </summary>
public enum AspectShape
{
	square,
	wide
}
