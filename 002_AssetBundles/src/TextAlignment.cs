/// <summary>
/// Side of the screen a story character stands on; unset when no side was chosen.
/// </summary>
public enum TextAlignment
{
	unset,
	left,
	center
}
